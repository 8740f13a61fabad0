using System;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A switch button's sprites for on and off.
	/// </summary>
	[Serializable]
	public class TallenorUISwitchSpriteButtonData : TallenorUIWidgetData
	{
		public string onSprite;
		public string offSprite;
	}
}
