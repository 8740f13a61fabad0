using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

/// <summary>
/// A colour variant of a dressed item (made by GameIconColorButtonController): a tap tints the
/// item's renderer on the character (or the pet) with the colour and records it. A locked colour
/// does nothing until the colour-button lock is bought, unless it is forced open.
/// </summary>
[AddComponentMenu("Game/UI/Dress Item - (Button) Color")]
public class GameDressColorButton : TallenorUISpriteButton
{
	public TallenorDressIconCategoryItemData ItemData;
	public bool isPersonOrPet;
	public Color mainColor = Color.white;
	public string mainColorName;
	public bool FoceUnLock;

	private bool mIsLocked;

	// 设为锁着时按是否已买下颜色按钮的锁重新判断
	public bool isLocked
	{
		get { return mIsLocked; }
		set { mIsLocked = value && !GameData.SharedData.ColorButtonLockRemoved; }
	}

	public bool Selected
	{
		get { return Pressed; }
		set { Pressed = value; }
	}

	protected override void OnClick()
	{
		base.OnClick();

		if (isLocked && !FoceUnLock) {
			return;
		}

		TallenorDressStyleItemInfo itemInfo = ((TallenorDressStyleCategoryItemData)ItemData).StyleItemInfo;
		TallenorDressController dressController = isPersonOrPet ? TallenorDressController.SharedController : TallenorPetDressController.SharedController;
		SkinnedMeshRenderer itemRenderer;
		if (dressController.mDressedSytleItemLinkedRenderers.TryGetValue(itemInfo.category, out itemRenderer) && itemRenderer != null) {
			itemRenderer.material.color = mainColor;
		}
		GameData.SharedData.AddRecordDressColor(itemInfo.category, mainColorName);

		foreach (GameDressColorButton colorButton in transform.parent.GetComponentsInChildren<GameDressColorButton>()) {
			colorButton.Selected = colorButton == this;
		}
		GameIconColorButtonController.ShareController.ProcessColorButtonClick();
	}
}
