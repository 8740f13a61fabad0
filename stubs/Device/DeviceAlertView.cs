// Stand-in for the device's native alert, a message with one button. Nothing is shown: the alerts
// asked for can be read, and each is answered at once, as if its button were pressed.
using System.Collections.Generic;

public static class DeviceAlertView
{
	static readonly List<string> sShownMessages = new List<string>();

	/// <summary>The messages of the alerts shown so far, in order.</summary>
	public static IList<string> ShownMessages { get { return sShownMessages.AsReadOnly(); } }

	public static void Show(string pTitle, string pMessage, string pButton)
	{
		sShownMessages.Add(pMessage);
		System.Console.WriteLine("[alert] " + pTitle + ": " + pMessage + " [" + pButton + "]");
	}

	internal static void Reset() { sShownMessages.Clear(); }
}
