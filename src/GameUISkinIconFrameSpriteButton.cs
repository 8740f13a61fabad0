/*
 * Frame-sprite button that shows a dress icon item. The icon's atlas is borrowed from the item's
 * linked icon pack, and the item is linked back to this button.
 */
using UnityEngine;
using RenreRia.DressOrganization;

public class GameUISkinIconFrameSpriteButton : RenreRia.GlobalCommon.TallenorUIFrameSpriteButton, ITallenorUIDressIconWidget {
	private TallenorDressIconCategoryItemData mItemData;
	
	public UIAtlas ItemUiAtlas {
		get {
			// Falls back to the frame's atlas when the icon has none.
			return (target.atlas ?? frameTarget.atlas);
		}
		set {
			if (target.atlas != value) {
				target.atlas = value;
			}
			if (frameTarget.atlas != value) {
				frameTarget.atlas = value;
			}
		}
	}
	
	public TallenorDressIconCategoryItemData ItemData {
		get {
			return mItemData;
		}
		set {
			// The outgoing item gives back its atlas through UnuseUiAtlas and is unlinked before
			// the new item calls UseUiAtlas. Each use is therefore paired with a release when the
			// item is replaced or set to null.
			if (mItemData != null) {
				if (mItemData.linkedIconPackBundleData != null) {
					mItemData.linkedIconPackBundleData.UnuseUiAtlas(mItemData.itemInfo.iconInUiAtlas);
				}
				target.atlas = null;
				target.spriteName = null;
				mItemData.linkedUiIconItem = null;
			}
			
			mItemData = value;
			if (mItemData != null) {
				if (mItemData.linkedIconPackBundleData != null) {
					target.atlas = mItemData.linkedIconPackBundleData.UseUiAtlas(mItemData.itemInfo.iconInUiAtlas);
				}
				target.spriteName = mItemData.itemInfo.icon;
				// Resizes the icon to the sprite's native pixel size.
				target.MakePixelPerfect();
				mItemData.linkedUiIconItem = this;
			}
		}
	}

    /// <summary>
    /// Selection state is stored as the base button's pressed state.
    /// </summary>
    public bool Selected {
        get {
            return Pressed;
        }
        set {
			Pressed = value;
        }
    }

    public bool IsNew {
		get;
		set;
	}
}
