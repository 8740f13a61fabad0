// Stand-in for the TabTale PSDK (TabTale.Plugins.PSDK), the ads and analytics service. It is not
// rebuilt: it only lets the game's code run. No rewarded ad and no location (interstitial, more
// apps, session start) is ever ready unless a test's own call makes it so (PsdkTestControl, the
// test's part). Analytics events are printed to the console and kept in PsdkAnalyticsLog.Events.
// Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace TabTale.Plugins.PSDK
{
	public enum AppLifeCycleResumeState { ALCRS_NONE, ALCRS_NEW_SESSION, ALCRS_RESUME, ALCRS_RESTART_APP }

	public interface IPsdkRewardedAds
	{
		bool IsAdReady();
		bool IsAdPlaying();
		/// <summary>False when no ad is ready or one plays. Otherwise raises the will-show event and, unless PsdkTestControl.HoldRewardedAds, the closed-with-result event, before it returns true.</summary>
		bool ShowAd();
	}

	public interface IPsdkLocationManagerService
	{
		bool IsLocationReady(string location);
		/// <summary>0 when nothing was shown; otherwise the shown location's attributes (not 0).</summary>
		long Show(string location);
	}

	public interface IPsdkAnalytics
	{
		void LogEvent(string eventName, Dictionary<string, string> eventParams, bool timed = false);
		void EndLogEvent(string eventName, Dictionary<string, string> eventParams = null);
	}

	public interface IPsdkParentalGate
	{
		bool Show();
		bool IsShowing { get; }
		bool Passed { get; }
	}

	public interface IPsdkAppsFlyer
	{
	}

	public interface IPsdkAppLifeCycleManager
	{
		void SetConfigParams(int first, int second, int third);
	}

	/// <summary>One instance of T for the run; PsdkTestControl.Reset drops it.</summary>
	public static class PsdkSingleton<T> where T : class, new()
	{
		static T sInstance;

		public static T Instance
		{
			get
			{
				if (sInstance == null) sInstance = new T();
				return sInstance;
			}
		}

		internal static void Reset() { sInstance = null; }
	}

	/// <summary>The events the PSDK raises. Nothing raises them by itself: the services below and the test's calls do.</summary>
	public class PsdkEventSystem
	{
		public event Action onPsdkReady;
		public event Action onConfigurationLoadedEvent;

		public event Action onRewardedAdIsReadyEvent;
		public event Action onRewardedAdIsNotReadyEvent;
		public event Action onRewardedAdWillShowEvent;
		public event Action<bool> onRewardedAdDidClosedWithResultEvent;

		public event Action<string, long> onLocationLoadedEvent;
		public event Action<string, string> onLocationFailedEvent;
		public event Action<string, long> onShownEvent;
		public event Action<string, long> onClosedEvent;

		public event Action<AppLifeCycleResumeState> onResumeEvent;

		internal void RaisePsdkReady() { if (onPsdkReady != null) onPsdkReady(); }
		internal void RaiseConfigurationLoaded() { if (onConfigurationLoadedEvent != null) onConfigurationLoadedEvent(); }
		internal void RaiseRewardedAdIsReady() { if (onRewardedAdIsReadyEvent != null) onRewardedAdIsReadyEvent(); }
		internal void RaiseRewardedAdIsNotReady() { if (onRewardedAdIsNotReadyEvent != null) onRewardedAdIsNotReadyEvent(); }
		internal void RaiseRewardedAdWillShow() { if (onRewardedAdWillShowEvent != null) onRewardedAdWillShowEvent(); }
		internal void RaiseRewardedAdDidClosedWithResult(bool shouldReward) { if (onRewardedAdDidClosedWithResultEvent != null) onRewardedAdDidClosedWithResultEvent(shouldReward); }
		internal void RaiseLocationLoaded(string location, long attributes) { if (onLocationLoadedEvent != null) onLocationLoadedEvent(location, attributes); }
		internal void RaiseLocationFailed(string location, string message) { if (onLocationFailedEvent != null) onLocationFailedEvent(location, message); }
		internal void RaiseShown(string location, long attributes) { if (onShownEvent != null) onShownEvent(location, attributes); }
		internal void RaiseClosed(string location, long attributes) { if (onClosedEvent != null) onClosedEvent(location, attributes); }
		internal void RaiseResume(AppLifeCycleResumeState state) { if (onResumeEvent != null) onResumeEvent(state); }
	}

	public class PSDKMgr
	{
		static readonly PSDKMgr sInstance = new PSDKMgr();

		readonly PsdkRewardedAds mRewardedAds = new PsdkRewardedAds();
		readonly PsdkLocationManagerService mLocationManager = new PsdkLocationManagerService();
		readonly PsdkAnalytics mAnalytics = new PsdkAnalytics();
		readonly PsdkAppsFlyer mAppsFlyer = new PsdkAppsFlyer();
		readonly PsdkAppLifeCycleManager mAppLifeCycleManager = new PsdkAppLifeCycleManager();
		readonly PsdkParentalGate mParentalGate = new PsdkParentalGate();

		public static PSDKMgr Instance { get { return sInstance; } }

		/// <summary>Always succeeds, and raises onConfigurationLoadedEvent, then onPsdkReady, before it returns.</summary>
		public bool Setup(string configJson, string language)
		{
			PsdkSingleton<PsdkEventSystem>.Instance.RaiseConfigurationLoaded();
			PsdkSingleton<PsdkEventSystem>.Instance.RaisePsdkReady();
			return true;
		}

		public IPsdkRewardedAds GetRewardedAdsService() { return mRewardedAds; }
		public IPsdkLocationManagerService GetLocationManagerService() { return mLocationManager; }
		public IPsdkAppsFlyer GetAppsFlyerService() { return mAppsFlyer; }
		public IPsdkAnalytics GetAnalyticsService(bool create) { return mAnalytics; }
		public IPsdkAppLifeCycleManager GetAppLifecycleManager() { return mAppLifeCycleManager; }
		public IPsdkParentalGate GetParentalGateService() { return mParentalGate; }

		public void AppIsReady() { }

		/// <summary>The PSDK shows nothing that would take the back key.</summary>
		public bool OnBackPressed() { return false; }
	}

	/// <summary>The gate shows until the test answers it.</summary>
	class PsdkParentalGate : IPsdkParentalGate
	{
		public bool Show()
		{
			if (PsdkTestControl.sParentalGateShowing) return false;
			PsdkTestControl.sParentalGateShowing = true;
			PsdkTestControl.sParentalGatePassed = false;
			return true;
		}

		public bool IsShowing { get { return PsdkTestControl.sParentalGateShowing; } }
		public bool Passed { get { return PsdkTestControl.sParentalGatePassed; } }
	}

	class PsdkRewardedAds : IPsdkRewardedAds
	{
		public bool IsAdReady() { return PsdkTestControl.sRewardedAdReady; }

		public bool IsAdPlaying() { return PsdkTestControl.sRewardedAdPlaying; }

		public bool ShowAd()
		{
			if (!PsdkTestControl.sRewardedAdReady || PsdkTestControl.sRewardedAdPlaying) return false;
			PsdkTestControl.sRewardedAdPlaying = true;
			PsdkSingleton<PsdkEventSystem>.Instance.RaiseRewardedAdWillShow();
			if (!PsdkTestControl.HoldRewardedAds) PsdkTestControl.CloseRewardedAd();
			return true;
		}
	}

	class PsdkLocationManagerService : IPsdkLocationManagerService
	{
		public bool IsLocationReady(string location) { return PsdkTestControl.sReadyLocations.Contains(location); }

		/// <summary>Only one location shows at a time; it stays shown until the test closes it with PsdkTestControl.CloseLocation.</summary>
		public long Show(string location)
		{
			if (PsdkTestControl.sShownLocation != null || !IsLocationReady(location)) return 0L;
			PsdkTestControl.sShownLocation = location;
			PsdkSingleton<PsdkEventSystem>.Instance.RaiseShown(location, PsdkTestControl.ShownAttributes);
			return PsdkTestControl.ShownAttributes;
		}
	}

	class PsdkAnalytics : IPsdkAnalytics
	{
		public void LogEvent(string eventName, Dictionary<string, string> eventParams, bool timed = false)
		{
			PsdkAnalyticsLog.Add((timed ? "timed start " : string.Empty) + eventName, eventParams);
		}

		public void EndLogEvent(string eventName, Dictionary<string, string> eventParams = null)
		{
			PsdkAnalyticsLog.Add("timed end " + eventName, eventParams);
		}
	}

	class PsdkAppsFlyer : IPsdkAppsFlyer
	{
	}

	class PsdkAppLifeCycleManager : IPsdkAppLifeCycleManager
	{
		public void SetConfigParams(int first, int second, int third) { }
	}

	/// <summary>
	/// Every analytics event, one string each, in the order logged, as printed without the
	/// "[analytics] " prefix: "Cover_Page {Clicks: Play}", "Done" (no parameters),
	/// "timed start Dance {…}" and "timed end Dance {…}" for a timed event.
	/// </summary>
	public static class PsdkAnalyticsLog
	{
		public static readonly List<string> Events = new List<string>();

		internal static void Add(string head, Dictionary<string, string> eventParams)
		{
			StringBuilder line = new StringBuilder(head);
			if (eventParams != null && eventParams.Count > 0)
			{
				line.Append(" {");
				bool first = true;
				foreach (KeyValuePair<string, string> pair in eventParams)
				{
					if (!first) line.Append(", ");
					line.Append(pair.Key).Append(": ").Append(pair.Value);
					first = false;
				}
				line.Append("}");
			}
			string text = line.ToString();
			Events.Add(text);
			Console.WriteLine("[analytics] " + text);
		}
	}

	/// <summary>
	/// The test's part: the only way an ad or a location becomes ready, an ad gets watched, a shown
	/// location closes or the app resumes. Host.Reset calls Reset.
	/// </summary>
	public static class PsdkTestControl
	{
		/// <summary>The attributes a shown location reports (Show's result and the shown/closed events).</summary>
		public const long ShownAttributes = 1L;

		internal static bool sRewardedAdReady;
		internal static bool sRewardedAdPlaying;
		internal static bool sNextRewardedAdWatched;
		internal static readonly HashSet<string> sReadyLocations = new HashSet<string>();
		internal static string sShownLocation;
		internal static bool sParentalGateShowing;
		internal static bool sParentalGatePassed;

		/// <summary>Nothing ready, nothing shown, the analytics log empty, and every PSDK event handler dropped.</summary>
		public static void Reset()
		{
			sRewardedAdReady = false;
			sRewardedAdPlaying = false;
			sNextRewardedAdWatched = false;
			sReadyLocations.Clear();
			sShownLocation = null;
			sParentalGateShowing = false;
			sParentalGatePassed = false;
			HoldRewardedAds = false;
			PsdkAnalyticsLog.Events.Clear();
			PsdkSingleton<PsdkEventSystem>.Reset();
		}

		/// <summary>Rewarded ads stay as set (showing one does not use it up); raises onRewardedAdIsReadyEvent or onRewardedAdIsNotReadyEvent.</summary>
		public static void SetRewardedAdReady(bool ready)
		{
			sRewardedAdReady = ready;
			if (ready) PsdkSingleton<PsdkEventSystem>.Instance.RaiseRewardedAdIsReady();
			else PsdkSingleton<PsdkEventSystem>.Instance.RaiseRewardedAdIsNotReady();
		}

		/// <summary>Whether the next rewarded ad shown ends watched (reward) or not; after that ad it is not watched again.</summary>
		public static void SetNextRewardedAdWatched(bool watched) { sNextRewardedAdWatched = watched; }

		/// <summary>A location ("moreApps", "sceneTransitions", "sessionStart") stays as set; raises onLocationLoadedEvent, or onLocationFailedEvent when not ready.</summary>
		public static void SetLocationReady(string location, bool ready)
		{
			if (ready)
			{
				sReadyLocations.Add(location);
				PsdkSingleton<PsdkEventSystem>.Instance.RaiseLocationLoaded(location, ShownAttributes);
			}
			else
			{
				sReadyLocations.Remove(location);
				PsdkSingleton<PsdkEventSystem>.Instance.RaiseLocationFailed(location, "not ready");
			}
		}

		/// <summary>The location being shown, or null.</summary>
		public static string ShownLocation { get { return sShownLocation; } }

		/// <summary>Closes the shown location and raises onClosedEvent; false when none is shown.</summary>
		public static bool CloseLocation()
		{
			string location = sShownLocation;
			if (location == null) return false;
			sShownLocation = null;
			PsdkSingleton<PsdkEventSystem>.Instance.RaiseClosed(location, ShownAttributes);
			return true;
		}

		/// <summary>Whether the parental gate is showing, waiting for an answer.</summary>
		public static bool ParentalGateShowing { get { return sParentalGateShowing; } }

		/// <summary>Answers the parental gate that is showing: passed or failed. False when none is showing.</summary>
		public static bool AnswerParentalGate(bool passed)
		{
			if (!sParentalGateShowing) return false;
			sParentalGateShowing = false;
			sParentalGatePassed = passed;
			return true;
		}

		/// <summary>Raises onResumeEvent, as the app life cycle does when the app comes back.</summary>
		public static void RaiseResume(AppLifeCycleResumeState state) { PsdkSingleton<PsdkEventSystem>.Instance.RaiseResume(state); }

		/// <summary>While true, a rewarded ad shown keeps playing until CloseRewardedAd; otherwise it closes before ShowAd returns. Reset sets it false.</summary>
		public static bool HoldRewardedAds;

		/// <summary>Ends the rewarded ad playing, watched as SetNextRewardedAdWatched said, and raises the closed-with-result event; false when none plays.</summary>
		public static bool CloseRewardedAd()
		{
			if (!sRewardedAdPlaying) return false;
			bool watched = sNextRewardedAdWatched;
			sNextRewardedAdWatched = false;
			sRewardedAdPlaying = false;
			PsdkSingleton<PsdkEventSystem>.Instance.RaiseRewardedAdDidClosedWithResult(watched);
			return true;
		}
	}
}
