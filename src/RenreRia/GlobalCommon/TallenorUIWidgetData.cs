using System;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// The content a UI widget shows; each kind of widget has its own.
	/// </summary>
	[Serializable]
	public class TallenorUIWidgetData
	{
	}
}
