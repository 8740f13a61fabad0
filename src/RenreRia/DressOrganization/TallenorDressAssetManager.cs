using UnityEngine;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The dress assets. Here, the model packs' lock: a pack that the store sells stays locked until
	/// it is bought or restored, and stays unlocked across starts.
	/// </summary>
	public class TallenorDressAssetManager : MonoBehaviour
	{
		// 需要购买才能使用的款式包
		public string[] lockedModelPacks = { "dress_pack_02", "dress_pack_03" };

		private static TallenorDressAssetManager mSharedManager;

		public static TallenorDressAssetManager SharedManager
		{
			get { return mSharedManager; }
		}

		protected virtual void Awake()
		{
			mSharedManager = this;
			DontDestroyOnLoad(gameObject);
		}

		#region 款式包锁
		public bool DressModelPackIsLocked(string pModelPack)
		{
			return System.Array.IndexOf(lockedModelPacks, pModelPack) >= 0 && PlayerPrefs.GetInt("DressModelPackUnlocked_" + pModelPack, 0) == 0;
		}

		public void UnlockDressModelPack(string[] pModelPacks, bool pIsPurchasedNew)
		{
			foreach (string modelPack in pModelPacks) {
				PlayerPrefs.SetInt("DressModelPackUnlocked_" + modelPack, 1);
			}
		}
		#endregion
	}
}
