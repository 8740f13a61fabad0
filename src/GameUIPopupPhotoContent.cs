/*
 * Assigning TextureContent shows the texture and changes the widget's width to match the texture's
 * aspect ratio, keeping its height. A background widget can be widened in the same proportion.
 */
using UnityEngine;

[AddComponentMenu("Game/UI/Popup Photo - Content")]
public class GameUIPopupPhotoContent : MonoBehaviour 
{
	public GameObject photoBackground; // if needed, width will be updated according to texture.

	private UITexture mUITexture;
	
	public Texture TextureContent 
	{
		set 
		{
			if (null == mUITexture)
			{
				mUITexture = GetComponent<UITexture>();
			}
			
			mUITexture.mainTexture = value;
			
			float textureWidth;
			float textureHeight;
			
			if (value != null) 
			{
				textureWidth  = value.width;
				textureHeight = value.height;
			}
			else 
			{
				textureWidth  = Screen.width;
				textureHeight = Screen.height;
			}
			
			// The ratio is the texture aspect over the widget aspect: a 400x300 widget showing an
			// 800x400 texture gives 300*800/(400*400) = 1.5, so the width becomes 600. A null
			// texture uses the screen's aspect instead.
			StretchPopup(mUITexture.height * textureWidth / (mUITexture.width * textureHeight));            
        }
    }

    private void StretchPopup(float pStretchRatio)
    {
		if (pStretchRatio == 1)
		{
			return;
		}
        mUITexture.width = (int)(pStretchRatio * mUITexture.width);

        if (photoBackground)
        {
			UIWidget background = photoBackground.GetComponent<UIWidget>();

			// Keeps the background at 846/748 of the photo width, using integer math.
			background.width = mUITexture.width * 846 / 748;
        }
    }
}
