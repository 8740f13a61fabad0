namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A switch button that may be locked, named by a string; the dance scene only declares some.
	/// </summary>
	public class TallenorUILockSwitchSpriteButtonWithStringID : TallenorUISwitchSpriteButton
	{
	}
}
