using System.Collections.Generic;
using UnityEngine;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// Dresses the pet, as TallenorDressController dresses the character; a pet's cloth comes off
	/// all at once, leaving its basic dress, and a tapped item is found by its renderer.
	/// </summary>
	public class TallenorPetDressController : TallenorDressController
	{
		private static TallenorPetDressController mSharedPetController;

		public static new TallenorPetDressController SharedController
		{
			get { return mSharedPetController; }
		}

		protected override void Awake()
		{
			mSharedPetController = this;
			DontDestroyOnLoad(gameObject);
		}

		// 脱下角色身上基本装扮以外的款式；准备换上的款式不变
		public void CleanCharacterCloth(Transform pCharacterTrans)
		{
			if (pCharacterTrans != mCharacterTrans) {
				return;
			}
			Dictionary<string, string> basicItems = TallenorDressAssetManager.SharedManager.BasicDressItems(mCharacterName);
			foreach (string slot in new List<string>(mDressedStyleItems.Keys)) {
				string basicItem;
				if (basicItems != null && basicItems.TryGetValue(slot, out basicItem) && basicItem == mDressedStyleItems[slot].itemInfo.name) {
					continue;
				}
				RemoveStyleItemRenderer(slot);
				mDressedStyleItems.Remove(slot);
				mWillRemovedStyleItems.Remove(slot);
			}
		}

		// 点中的款式弹跳一下
		public void ShowTappedDressEffect(TallenorDressStyleCategoryItemData pItemData)
		{
			SkinnedMeshRenderer linkedRenderer;
			if (!mDressedSytleItemLinkedRenderers.TryGetValue(pItemData.StyleItemInfo.category, out linkedRenderer) || linkedRenderer == null) {
				return;
			}
			linkedRenderer.transform.localScale = Vector3.one * 1.2f;
			iTween.ScaleTo(linkedRenderer.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
		}
	}
}
