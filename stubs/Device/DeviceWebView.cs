// Stand-in for the device's web view, which shows a web page over the game. Nothing is shown:
// the page asked for can be read.
using System.Collections.Generic;

public static class DeviceWebView
{
	static readonly List<string> sShownUrls = new List<string>();

	/// <summary>The pages shown so far, in order.</summary>
	public static IList<string> ShownUrls { get { return sShownUrls.AsReadOnly(); } }

	public static void Show(string pUrl)
	{
		sShownUrls.Add(pUrl);
		System.Console.WriteLine("[web view] " + pUrl);
	}

	internal static void Reset() { sShownUrls.Clear(); }
}
