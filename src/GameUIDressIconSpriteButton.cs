using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

/// <summary>
/// An item's icon in a dress scene's grid: its item data (using the icon's atlas while it shows
/// it), and the locked, get-free, new and selected flags.
/// </summary>
[AddComponentMenu("Game/UI/Dress Item - (Button) Icon")]
public class GameUIDressIconSpriteButton : TallenorUISpriteButton, ITallenorUIDressIconWidget
{
	public UISprite backgroundTarget;
	public UISprite selectTarget;
	public UISprite lockTarget;
	public UISprite getFreeTarget;
	public UISprite newTarget;

	private TallenorDressIconCategoryItemData mItemData;
	private bool mLocked;
	private bool mIsNew;

	public UIAtlas ItemUiAtlas
	{
		get { return target.atlas; }
		set { target.atlas = value; }
	}

	public TallenorDressIconCategoryItemData ItemData
	{
		get { return mItemData; }
		set
		{
			// The old item's atlas is released and its back link cleared before the new one is bound.
			if (mItemData != null) {
				if (mItemData.linkedIconPackBundleData != null) {
					mItemData.linkedIconPackBundleData.UnuseUiAtlas(mItemData.itemInfo.iconInUiAtlas);
				}
				target.atlas = null;
				mItemData.linkedUiIconItem = null;
			}

			mItemData = value;
			if (mItemData != null) {
				if (mItemData.linkedIconPackBundleData != null) {
					target.atlas = mItemData.linkedIconPackBundleData.UseUiAtlas(mItemData.itemInfo.iconInUiAtlas);
				}
				contentData.normalSprite = mItemData.itemInfo.icon;
				contentData.selectedSprite = mItemData.itemInfo.icon;
				target.spriteName = mItemData.itemInfo.icon;
				mItemData.linkedUiIconItem = this;
			}
		}
	}

	public bool Selected
	{
		get { return Pressed; }
		set { Pressed = value; }
	}

	public bool IsNew
	{
		get { return mIsNew; }
		set
		{
			mIsNew = value;
			UpdateLockFlag();
		}
	}

	public bool Locked
	{
		get { return mLocked; }
		set
		{
			mLocked = value;
			UpdateLockFlag();
		}
	}

	// 锁着的款式有激励视频时可以看广告免费获得
	public bool IsGetFreeShowed
	{
		get { return mLocked && TallenorAdRewardController.SharedController.IsAdReady(); }
	}

	// 按锁、免费获得和新款式的状态显示各标记
	public void UpdateLockFlag()
	{
		SetFlagActive(lockTarget, mLocked && !IsGetFreeShowed);
		SetFlagActive(getFreeTarget, IsGetFreeShowed);
		SetFlagActive(newTarget, mIsNew && !mLocked);
	}

	private void SetFlagActive(UISprite pFlag, bool pActive)
	{
		if (pFlag != null) {
			pFlag.gameObject.SetActive(pActive);
		}
	}
}
