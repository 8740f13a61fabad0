using System.Collections.Generic;
using UnityEngine;
using RenreRia.GlobalCommon;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// Dresses a character: style items are prepared by slot, then put on together; it also starts
	/// and stops the character's idle animation.
	/// </summary>
	public class TallenorDressController : MonoBehaviour
	{
		private static TallenorDressController mSharedController;

		protected Transform mCharacterTrans;
		protected string mCharacterName;
		// 已穿着与准备穿着的款式，按部位
		protected Dictionary<string, string> mDressedStyleItems = new Dictionary<string, string>();
		protected Dictionary<string, string> mWillAddedStyleItems = new Dictionary<string, string>();

		public static TallenorDressController SharedController
		{
			get { return mSharedController; }
		}

		protected virtual void Awake()
		{
			mSharedController = this;
			DontDestroyOnLoad(gameObject);
		}

		public void SetDressCharacter(Transform pCharacterTrans, string pCharacterName)
		{
			mCharacterTrans = pCharacterTrans;
			mCharacterName = pCharacterName;
			mDressedStyleItems.Clear();
			mWillAddedStyleItems.Clear();
		}

		public void PrepareDesignStyleItems(Dictionary<string, string> pStyleItems)
		{
			foreach (KeyValuePair<string, string> item in pStyleItems) {
				mWillAddedStyleItems[item.Key] = item.Value;
			}
		}

		public bool AllWillAddedStyleItemsIsReady
		{
			get { return true; }
		}

		public void UpdateStyleItems(bool pUpdateStyle = true, bool pUpdateSkin = true, bool pUpdateAll = true)
		{
			foreach (KeyValuePair<string, string> item in mWillAddedStyleItems) {
				mDressedStyleItems[item.Key] = item.Value;
			}
			mWillAddedStyleItems.Clear();
		}

		// 停止或恢复角色的Idle动画循环
		public void StopCharacterIdleAnimation(bool pStop)
		{
			if (mCharacterTrans == null) {
				return;
			}
			TallenorRoleIdleAnimationPlayer player = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
			if (player == null) {
				return;
			}
			if (pStop) {
				player.StopAnimation();
			}
			player.enabled = !pStop;
		}
	}
}
