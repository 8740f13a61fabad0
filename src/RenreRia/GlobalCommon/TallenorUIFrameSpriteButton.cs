using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A button drawn by a picture in a frame; while pressed it shows the selected picture, when it
	/// has one, and the selected frame.
	/// </summary>
	public class TallenorUIFrameSpriteButton : TallenorUIWidget<TallenorUIFrameSpriteButtonData>
	{
		public UISprite target;
		public UISprite frameTarget;
		public bool pixelSnap;

		protected override void UpdateWidget()
		{
			if (target == null || frameTarget == null) {
				return;
			}
			string sprite = Pressed && !string.IsNullOrEmpty(contentData.spriteSelectedName) ? contentData.spriteSelectedName : contentData.sprite;
			target.spriteName = sprite;
			frameTarget.spriteName = Pressed ? contentData.frameSelectedSprite : contentData.frameNormalSprite;
		}
	}
}
