// Stand-in for the device's local notifications, which the system posts later even when the game
// is closed. Nothing is posted: the notifications scheduled can be read.
using System.Collections.Generic;

public static class DeviceLocalNotification
{
	static readonly Dictionary<string, double> sScheduled = new Dictionary<string, double>();

	/// <summary>The scheduled notifications, by message, with their delay in seconds.</summary>
	public static IReadOnlyDictionary<string, double> Scheduled { get { return sScheduled; } }

	/// <summary>Schedules the message after the delay; the same message scheduled again replaces the first.</summary>
	public static void Schedule(string pMessage, double pDelaySeconds)
	{
		sScheduled[pMessage] = pDelaySeconds;
	}

	internal static void Reset() { sScheduled.Clear(); }
}
