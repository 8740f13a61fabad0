using System;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A sprite button's sprites: the normal one, and the one shown while it is pressed.
	/// </summary>
	[Serializable]
	public class TallenorUISpriteButtonData : TallenorUIWidgetData
	{
		public string normalSprite;
		public string selectedSprite;
	}
}
