using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A button drawn by one sprite, which shows the selected sprite while pressed.
	/// </summary>
	public class TallenorUISpriteButton : TallenorUIWidget<TallenorUISpriteButtonData>
	{
		public UISprite target;

		public override int Depth
		{
			get { return base.Depth; }
			set
			{
				base.Depth = value;
				if (target != null) {
					target.depth = value;
				}
			}
		}

		protected override void UpdateWidget()
		{
			if (target == null) {
				return;
			}
			string sprite = Pressed ? contentData.selectedSprite : contentData.normalSprite;
			if (!string.IsNullOrEmpty(sprite)) {
				target.spriteName = sprite;
			}
		}
	}
}
