// Stand-in for the device's browser (or app store), which Application.OpenURL hands a page to.
// Nothing opens: the pages asked for can be read.
using System.Collections.Generic;

public static class DeviceBrowser
{
	static readonly List<string> sOpenedUrls = new List<string>();

	/// <summary>The pages opened so far, in order.</summary>
	public static IList<string> OpenedUrls { get { return sOpenedUrls.AsReadOnly(); } }

	internal static void Open(string pUrl)
	{
		sOpenedUrls.Add(pUrl);
		System.Console.WriteLine("[browser] " + pUrl);
	}

	internal static void Reset() { sOpenedUrls.Clear(); }
}
