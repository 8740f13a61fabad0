/*
 * Adapts a frame sprite button to the wardrobe category widget. Setting ItemData copies sprite
 * names from the data into contentData and applies them to the content and frame sprites.
 * ItemUiAtlas reads or sets the atlas on both sprites, and Selected maps onto the button's Pressed
 * state.
 */
using UnityEngine;
using RenreRia.DressOrganization;

/// <summary>
/// 衣柜用的专属按钮类
/// </summary>
[AddComponentMenu("Game/UI/Dress Item - (Button) Category")]
public class GameUIDressCategoryFrameSpriteButton : RenreRia.GlobalCommon.TallenorUIFrameSpriteButton,
    ITallenorUIDressCategoryWidget
{
    public UIAtlas ItemUiAtlas
    {
        // Falls back to the frame's atlas only when the content sprite has none.
        get { return target.atlas ?? frameTarget.atlas; }
        set
        {
            if (target.atlas != value)
            {
                target.atlas = value;
            }
            if (frameTarget.atlas != value)
            {
                frameTarget.atlas = value;
            }
        }
    }

    private TallenorUIDressCategoryData mUICategoryData;

    public TallenorUIDressCategoryData ItemData
    {
        get { return mUICategoryData; }
        set
        {
            mUICategoryData = value;

            //将项目数据应用到控件的实际属性中
            var buttonData = (RenreRia.GlobalCommon.TallenorUIFrameSpriteButtonData) mUICategoryData.UIItemData;
            contentData.sprite = buttonData.sprite;
            contentData.frameNormalSprite = buttonData.frameNormalSprite;
            contentData.frameSelectedSprite = buttonData.frameSelectedSprite;
            contentData.spriteSelectedName = buttonData.spriteSelectedName;

            // Only the normal frame sprite is applied here; the selected names stay in
            // contentData.
            target.spriteName = contentData.sprite;
            frameTarget.spriteName = contentData.frameNormalSprite;
            if (pixelSnap)
            {
                target.MakePixelPerfect();
                frameTarget.MakePixelPerfect();
            }
        }
    }

    public bool Selected
    {
        get { return Pressed; }
        set { Pressed = value; }
    }
}
