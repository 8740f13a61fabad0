namespace ZenmeNia
{
	/// <summary>
	/// How urgent a popup message is.
	/// </summary>
	public enum PopupMessagePriority
	{
		Default = 0
	}
}
