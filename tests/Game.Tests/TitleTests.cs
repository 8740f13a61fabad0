/*
 * Checks the title scene: what it shows at start, the switch to the map, and the parental gate in
 * front of the For Parents page. It also covers the web view pages, the music switch kept across
 * Restart, and what Back does.
 */
using System.Linq;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class TitleTests : EngineTest
{
	[Fact]
	public void TitleStartsWithItsMusicTheStartButtonAndNoMoreGamesOrFacebook()
	{
		StartTitle();
		Assert.Equal(GameSceneId.Main, mController.CurSceneId);
		Assert.IsType<GameMainSceneManager>(mController.CurSceneManager);
		Assert.Equal("bg_spa", mController.BgMusicName);
		Assert.True(mController.BgMusicIsPlaying);
		Assert.True(SceneContent.FindButton(GameButtonId.Main_Start).GetComponent<TallenorUITransitionPlayer>().IsShowed);
		// These buttons are not in the scene, so FindButton returns null for them.
		Assert.Null(SceneContent.FindButton(GameButtonId.Main_MoreGame));
		Assert.Null(SceneContent.FindButton(GameButtonId.Main_Facebook));
		Assert.NotNull(GameObject.Find("BackGround").GetComponent<UITexture>().mainTexture);
		Assert.False(mController.SceneCharacterRootTrans.gameObject.activeSelf);
	}

	[Fact]
	public void StartButtonEndsTheTitleAndSwitchesToTheMap()
	{
		StartTitle();
		GameSceneManagerBase title = mController.CurSceneManager;
		Click(GameButtonId.Main_Start);
		Assert.Contains("Cover_Page {Clicks: Play}", PsdkAnalyticsLog.Events);
		// The switch is not finished right after the click, and RunUntil steps frames until it is.
		Assert.False(mController.SceneSwitchTransitionFinished);
		Assert.True(Host.RunUntil(() => mController.SceneSwitchTransitionFinished));
		// The title manager has been destroyed by now, which Unity's == reports as null.
		Assert.True(title == null);
		Assert.Equal(GameSceneId.Map, mController.CurSceneId);
		Assert.IsType<GameMapSceneManager>(mController.CurSceneManager);
		Assert.Equal(GameSceneId.Map, mController.CurSceneManager.SceneId);
	}

	[Fact]
	public void ForParentsOpensOnlyPastTheParentalGateAndTouchesWaitForIt()
	{
		StartTitle();
		Click(GameButtonId.Main_ForParents);
		Assert.True(PsdkTestControl.ParentalGateShowing);
		// While the gate shows, Start and Back are ignored: nothing quits and no Play event is
		// logged.
		Click(GameButtonId.Main_Start);
		Back();
		Assert.False(Host.QuitRequested);
		Assert.DoesNotContain("Cover_Page {Clicks: Play}", PsdkAnalyticsLog.Events);
		// A refused gate opens no page, and an accepted gate shows the For Parents URL. Both taps
		// are logged, which makes 2 events.
		PsdkTestControl.AnswerParentalGate(false);
		Host.RunFrames(2);
		Assert.Empty(DeviceWebView.ShownUrls);

		Click(GameButtonId.Main_ForParents);
		PsdkTestControl.AnswerParentalGate(true);
		Host.RunFrames(2);
		Assert.Equal(new[] { GamePluginManager.ShareManager.forParentsUrl }, DeviceWebView.ShownUrls);
		Assert.Equal(2, PsdkAnalyticsLog.Events.Count(e => e == "Cover_Page {Clicks: For_Parents}"));

		// With the gate disabled, the tap shows no gate. The URL count is checked right after the
		// click, with no frames run.
		GamePluginManager.ShareManager.parentalGateEnabled = false;
		Click(GameButtonId.Main_ForParents);
		Assert.False(PsdkTestControl.ParentalGateShowing);
		Assert.Equal(2, DeviceWebView.ShownUrls.Count);
	}

	[Fact]
	public void ContestShowsInTheWebView()
	{
		StartTitle();
		Click(GameButtonId.Main_Contest);
		Assert.Equal(new[] { GamePluginManager.ShareManager.contestUrl }, DeviceWebView.ShownUrls);
	}

	[Fact]
	public void MusicSwitchTurnsMusicOffAndOnAndTheChoiceLastsToTheNextStart()
	{
		StartTitle();
		GameUISwitchSpriteIDButton music = SceneContent.FindButton(GameButtonId.Common_Music).GetComponent<GameUISwitchSpriteIDButton>();
		Click(GameButtonId.Common_Music);
		Assert.False(mController.MusicIsOn);
		Assert.False(mController.BgMusicIsPlaying);
		Assert.Equal("btn_music_off", music.target.spriteName);
		// The click sound stays enabled while the music is off.
		Assert.True(music.GetComponent<UIPlaySound>().enabled);
		Assert.Equal("Cover_Page {Clicks: Sound_Off}", PsdkAnalyticsLog.Events.Last());

		Restart();
		StartTitle();
		// The off choice survives Restart. Turning music on again restarts the background music
		// and logs Sound_On.
		Assert.False(mController.MusicIsOn);
		Assert.False(mController.BgMusicIsPlaying);
		Click(GameButtonId.Common_Music);
		Assert.True(mController.BgMusicIsPlaying);
		Assert.Equal("Cover_Page {Clicks: Sound_On}", PsdkAnalyticsLog.Events.Last());
	}

	[Fact]
	public void MusicSwitchShowsTheMusicOffAfterANewStart()
	{
		StartTitle();
		Click(GameButtonId.Common_Music);
		Restart();
		StartTitle();
		GameUISwitchSpriteIDButton music = SceneContent.FindButton(GameButtonId.Common_Music).GetComponent<GameUISwitchSpriteIDButton>();
		// After the new start the switch itself also shows off, not just the controller state.
		Assert.False(music.IsOn);
		Assert.Equal("btn_music_off", music.target.spriteName);
		Assert.True(music.GetComponent<UIPlaySound>().enabled);
	}

	[Fact]
	public void BackOnTheTitleQuitsAndDuringASceneSwitchIsSwallowed()
	{
		StartTitle();
		Click(GameButtonId.Main_Start);
		// Back during the switch to the map is swallowed, while Back on the idle title requests a
		// quit.
		Back();
		Assert.False(Host.QuitRequested);

		Restart();
		StartTitle();
		Back();
		Assert.True(Host.QuitRequested);
	}
}
