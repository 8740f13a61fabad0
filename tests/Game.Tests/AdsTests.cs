/*
 * Tests the game's ads and analytics by driving the engine host frame by frame. The tests cover
 * rewarded videos that unlock an item, location ads shown only when PsdkTestControl marks them
 * ready, ad removal, the minute between interstitials, and the analytics log. They also cover
 * downloads of the ad index and ad images from a LocalServer, with a disk cache kept in
 * temporaryCachePath. Readiness and ad outcomes are set before the game asks for them. Downloads
 * go through Download, which runs frames until the coroutine's callback has fired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RenreRia.EmbeddedAdvertising;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class AdsTests : EngineTest
{
	[Fact]
	public void RewardedVideoEarnsTheItemWithItsEffectMutingMusicWhileItPlaysAndASecondCallGetsNoAnswer()
	{
		StartTitle();
		GameUnlockItemController unlock = Make<GameUnlockItemController>("icon");
		unlock.unlockEffectObjectPrefab = Host.CreatePrefab("unlock_effect");
		PsdkTestControl.SetRewardedAdReady(true);
		PsdkTestControl.SetNextRewardedAdWatched(true);
		// Holding keeps the ad open until CloseRewardedAd, so the muted music can be checked while
		// it plays.
		PsdkTestControl.HoldRewardedAds = true;
		bool? first = null, second = null;
		unlock.StartCoroutine(unlock.ShowRewardAdsUnlockItem(r => first = r));
		// This second request is made while the first ad is still held open, and the test expects
		// its callback never to run.
		unlock.StartCoroutine(unlock.ShowRewardAdsUnlockItem(r => second = r));
		Host.RunFrames(3);
		Assert.False(mController.MusicIsOn);
		Assert.False(mController.BgMusicIsPlaying);
		Assert.Null(first);

		PsdkTestControl.CloseRewardedAd();
		Host.RunFrames(2);
		Assert.True(first);
		Assert.Null(second);
		Assert.True(mController.MusicIsOn);
		Assert.True(mController.BgMusicIsPlaying);
		// The unlock effect is the icon's only child after the watched ad, and it is gone once
		// unlockEffectTime has passed.
		Assert.Equal(1, unlock.transform.childCount);
		// The extra frame puts the check just past the end of the effect's time.
		Host.RunFrames(Seconds(unlock.unlockEffectTime) + 1);
		Assert.Equal(0, unlock.transform.childCount);
	}

	[Fact]
	public void RewardedVideoWithNoAdReadyAnswersFalseWithNoEffect()
	{
		StartTitle();
		GameUnlockItemController unlock = Make<GameUnlockItemController>("icon");
		unlock.unlockEffectObjectPrefab = Host.CreatePrefab("unlock_effect");
		bool? result = null;
		unlock.StartCoroutine(unlock.ShowRewardAdsUnlockItem(r => result = r));
		Host.RunFrames(2);
		// With no ad ready, the callback answers false within two frames, and no effect or mute
		// follows.
		Assert.False(result);
		Assert.Equal(0, unlock.transform.childCount);
		Assert.True(mController.BgMusicIsPlaying);
	}

	[Fact]
	public void MoreAppsAndInterstitialShowOnlyWhenReadyAndTheInterstitialWaitsAMinuteAfterItsClose()
	{
		PlayerPrefs.SetInt("FirstInvitation", 0);
		StartTitle();
		// No location is ready yet, so the title shows nothing.
		Assert.Null(PsdkTestControl.ShownLocation);
		PsdkTestControl.SetLocationReady("sceneTransitions", true);
		Click(GameButtonId.Main_Start);
		// Start shows the interstitial only because sceneTransitions was made ready.
		Assert.Equal("sceneTransitions", PsdkTestControl.ShownLocation);
		Assert.True(Host.RunUntil(() => mController.SceneSwitchTransitionFinished));
		PsdkTestControl.CloseLocation();
		// Closing sets the earliest time for the next interstitial to one minute later. For
		// example, a close at time 10 gives 70.
		Assert.Equal(Time.time + 60, GameData.SharedData.mInterstitialsFinishedTime);
		Assert.True(TallenorAdRewardController.SharedController.mInterstitialEnd);

		Host.RunFrames(Seconds(0.5f));
		// Half a second after the close, Back shows nothing, because the minute has not run out.
		// After 60 more seconds, Start shows the interstitial again.
		Back();
		Assert.Null(PsdkTestControl.ShownLocation);
		Assert.True(Host.RunUntil(() => mController.CurSceneId == GameSceneId.Main && mController.SceneSwitchTransitionFinished));
		Host.RunFrames(Seconds(60));
		Click(GameButtonId.Main_Start);
		Assert.Equal("sceneTransitions", PsdkTestControl.ShownLocation);

		// After the restart with ads removed, moreApps still shows at the title, but
		// sceneTransitions no longer shows on Start.
		Restart();
		GameData.SharedData.RemoveAds();
		PsdkTestControl.SetLocationReady("moreApps", true);
		PsdkTestControl.SetLocationReady("sceneTransitions", true);
		StartTitle();
		Assert.Equal("moreApps", PsdkTestControl.ShownLocation);
		PsdkTestControl.CloseLocation();
		Click(GameButtonId.Main_Start);
		Assert.Null(PsdkTestControl.ShownLocation);
	}

	[Fact]
	public void SessionStartShowsOnANewSessionUnlessAdsAreRemovedAndBlocksInputUntilItCloses()
	{
		StartTitle();
		// A new session shows nothing while sessionStart is not ready. A plain resume shows
		// nothing even once it is ready.
		PsdkTestControl.RaiseResume(AppLifeCycleResumeState.ALCRS_NEW_SESSION);
		Host.RunFrames(3);
		Assert.Null(PsdkTestControl.ShownLocation);
		PsdkTestControl.SetLocationReady("sessionStart", true);
		PsdkTestControl.RaiseResume(AppLifeCycleResumeState.ALCRS_RESUME);
		Host.RunFrames(3);
		Assert.Null(PsdkTestControl.ShownLocation);

		PsdkTestControl.RaiseResume(AppLifeCycleResumeState.ALCRS_NEW_SESSION);
		Host.RunFrames(3);
		Assert.Equal("sessionStart", PsdkTestControl.ShownLocation);
		// While sessionStart is open, Contest opens no web page. After the close, the same click
		// opens exactly one.
		Click(GameButtonId.Main_Contest);
		Assert.Empty(DeviceWebView.ShownUrls);
		PsdkTestControl.CloseLocation();
		Click(GameButtonId.Main_Contest);
		Assert.Single(DeviceWebView.ShownUrls);

		// Once ads are removed, a restart of the app shows no sessionStart.
		GameData.SharedData.RemoveAds();
		PsdkTestControl.RaiseResume(AppLifeCycleResumeState.ALCRS_RESTART_APP);
		Host.RunFrames(3);
		Assert.Null(PsdkTestControl.ShownLocation);
	}

	[Fact]
	public void AnalyticsNumberTimeAndEndTimeEventsReachTheServiceWithTheirParameters()
	{
		PlayerPrefs.SetInt("FirstInvitation", 0);
		StartTitle();
		Click(GameButtonId.Main_Start);
		Assert.True(Host.RunUntil(() => mController.SceneSwitchTransitionFinished));
		Host.RunFrame();
		TallenorAdRewardController.SharedController.ActivitiesTimeCount("Dance", new Dictionary<string, string> { { "Song", "1" } });
		TallenorAdRewardController.SharedController.EndActivitiesTimeCount("Dance", new Dictionary<string, string> { { "Score", "90" } });
		// The order is checked exactly: the cover page's timing starts at the title and ends on
		// Play, then the map's timing starts. The activity events carry their dictionaries written
		// as {key: value}.
		Assert.Equal(new[] {
			"timed start Cover_Page_duration_unlocked", "Cover_Page {Clicks: Play}", "timed end Cover_Page_duration_unlocked",
			"timed start Map_duration_unlocked", "timed start Dance {Song: 1}", "timed end Dance {Score: 90}" }, PsdkAnalyticsLog.Events);
	}

	/// <summary>An HTTP server on 127.0.0.1 at a free port, answering the files set, else 404.</summary>
	sealed class LocalServer : IDisposable
	{
		readonly HttpListener mListener = new HttpListener();
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
		public readonly string Url;

		public LocalServer()
		{
			// Binding to port 0 makes the system pick a free port. The probe is stopped so that
			// HttpListener can take the same port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			mListener.Prefixes.Add(Url);
			mListener.Start();
			// GetContext blocks, so Serve runs on a pool thread and answers requests while the
			// test thread runs frames.
			Task.Run(Serve);
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = mListener.GetContext();
					byte[] body;
					// The key is the path without its leading slash, so "/pony.png" finds
					// Files["pony.png"]. A missing key gets a 404 with an empty body.
					if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body)) context.Response.OutputStream.Write(body, 0, body.Length);
					else context.Response.StatusCode = 404;
					context.Response.Close();
				}
			}
			catch (Exception) { }
		}

		public void Dispose() { mListener.Close(); }
	}

	/// <summary>
	/// The coroutine gets a callback that stores its answer and marks it done. RunUntil, given the
	/// limit 10, must see the answer, or the assert fails. A null answer is returned as null.
	/// </summary>
	static T Download<T>(Func<Action<T>, IEnumerator> pDownload) where T : class
	{
		T result = null;
		bool done = false;
		GamePluginManager.ShareManager.StartCoroutine(pDownload(r => { result = r; done = true; }));
		Assert.True(Host.RunUntil(() => done, 10));
		return result;
	}

	[Fact]
	public void AdIndexIsDownloadedAndCachedThenReadFromTheCacheAndWithNeitherIsNull()
	{
		// The index cache is deleted first, so the first download has to come from the server.
		string cache = Path.Combine(Application.temporaryCachePath, "ads_index_.json");
		File.Delete(cache);
		StartTitle();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		TallenorAdDownloadManager ads = new TallenorAdDownloadManager();
		string url = null;
		using (LocalServer server = new LocalServer())
		{
			// The index lists two ads, and the second has no version, which the test expects to be
			// read as 0.
			server.Files["ads_index.json"] = Encoding.UTF8.GetBytes("{\"ads\": [{\"image\": \"" + server.Url + "pony.png\", \"version\": 3}, {\"image\": \"" + server.Url + "kitty.png\"}]}");
			url = server.Url + "ads_index.json";
			TallenorAdIndexData index = Download<TallenorAdIndexData>(r => ads.DownloadIndexData(url, r));
			Assert.Equal(new[] { server.Url + "pony.png", server.Url + "kitty.png" }, index.ads.ConvertAll(a => a.imageUrl));
			Assert.Equal(new[] { 3, 0 }, index.ads.ConvertAll(a => a.imageVersion));
			Assert.True(File.Exists(cache));
		}
		// The server is gone here, so these 2 ads can only come from the cache. Once the cache is
		// deleted as well, the answer is null.
		Assert.Equal(2, Download<TallenorAdIndexData>(r => ads.DownloadIndexData(url, r)).ads.Count);
		File.Delete(cache);
		Assert.Null(Download<TallenorAdIndexData>(r => ads.DownloadIndexData(url, r)));
	}

	[Fact]
	public void AdImageBecomesATextureAndIsCachedByVersion()
	{
		// Images are cached under their name and version, such as pony_3.png, so both files are
		// removed before the test.
		foreach (string name in new[] { "pony_3.png", "pony_4.png" }) File.Delete(Path.Combine(Application.temporaryCachePath, name));
		StartTitle();
		// The served body is a 4 by 2 PNG with one red pixel, which the downloaded texture must
		// keep.
		Texture2D png = new Texture2D(4, 2);
		png.SetPixel(1, 1, Color.red);
		TallenorAdDownloadManager ads = new TallenorAdDownloadManager();
		string url = null;
		using (LocalServer server = new LocalServer())
		{
			server.Files["pony.png"] = png.EncodeToPNG();
			url = server.Url + "pony.png";
			Texture2D texture = Download<Texture2D>(r => ads.DownloadImage(url, 3, r));
			Assert.Equal(4, texture.width);
			Assert.Equal(Color.red, texture.GetPixel(1, 1));
		}
		// Without the server, version 3 still comes from its cached file. Version 4 has no file,
		// so it gives null.
		Assert.Equal(Color.red, Download<Texture2D>(r => ads.DownloadImage(url, 3, r)).GetPixel(1, 1));
		Assert.Null(Download<Texture2D>(r => ads.DownloadImage(url, 4, r)));
	}
}
