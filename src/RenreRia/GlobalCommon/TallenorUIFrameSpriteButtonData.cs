using System;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A framed button's sprites: its picture and frame, and the ones shown while it is pressed.
	/// </summary>
	[Serializable]
	public class TallenorUIFrameSpriteButtonData : TallenorUIWidgetData
	{
		public string sprite;
		public string spriteSelectedName;
		public string frameNormalSprite;
		public string frameSelectedSprite;
	}
}
