using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A button that is on or off and shows the sprite of its state.
	/// </summary>
	public class TallenorUISwitchSpriteButton : TallenorUIWidget<TallenorUISwitchSpriteButtonData>
	{
		public UISprite target;

		private bool mIsOn = true;

		public bool IsOn
		{
			get { return mIsOn; }
			set
			{
				mIsOn = value;
				UpdateWidget();
			}
		}

		protected override void UpdateWidget()
		{
			if (target != null) {
				target.spriteName = mIsOn ? contentData.onSprite : contentData.offSprite;
			}
		}
	}
}
