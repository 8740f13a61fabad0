/*
 * Tests the dance scene from the map's Dance building through the entrance, the choice of level,
 * button timing and scoring, and pause. The tests also cover the timed effects, the awards, the
 * score card, retry, and reading dance files. StartDance must run before Choose, and the button
 * helpers only find something once the dance has started. The helpers look objects up by name on
 * every call, so a destroyed card or button shows up as null. DanceWell and RunToTheScoreCard run
 * frames until the awards or the card appear.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenreRia.EmbeddedAdvertising;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;
using ZenmeNia.StoreLib;

public class DanceTests : EngineTest
{
	/// <summary>Goes from the title through the map's Dance building into the dance, past its first visit unless told.</summary>
	void StartDance(bool pBought = true, bool pFirstVisit = false, bool pWholeDance = false)
	{
		// Storing 0 under this key makes the visit not the first, so no tutorial follows the
		// entrance.
		if (!pFirstVisit) PlayerPrefs.SetInt("isFristOpenInvitation", 0);
		// Releasing GroomDress for entry is what lets the dance start. Without it, the entrance
		// plays but no level choice appears.
		if (pBought) GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.GroomDress }, true);
		StartMap(pUntilStartShows: true);
		EnterScene<GameDanceSceneManager>(GameButtonId.Map_Dance, pSwitchFinished: true);
		// The dance ends with the bride's clips: unless the whole dance is asked, they are cut to its first 5 s.
		if (!pWholeDance) foreach (string clip in SceneContent.DanceOrder) mController.SceneCharacterTrans.GetComponent<Animation>().GetClip(clip).length = 2.5f;
	}

	/// <summary>Runs the entrance until the choice of beginner or master shows, and takes one.</summary>
	void Choose(GameButtonId pLevel)
	{
		// The level button must appear within 2 s of frames.
		Assert.True(Host.RunUntil(() => SceneContent.FindButton(pLevel) != null, Seconds(2f)));
		Click(pLevel);
	}

	/// <summary>A dance button is given one frame.</summary>
	static void Tap(DanceSceneButton pButton)
	{
		EngineTest.Tap(pButton, 1);
	}

	static DanceSceneButton[] Buttons()
	{
		// A fresh search on each call. The tests treat the first element as the next button to
		// tap.
		return Object.FindObjectsOfType(typeof(DanceSceneButton)).Cast<DanceSceneButton>().ToArray();
	}

	/// <summary>Taps each button on its beat, a second after it shows (a double tap twice), until the awards come.</summary>
	static void DanceWell()
	{
		// Each button is given a beat one second after the frame it was first seen. At that frame
		// it is clicked twice, which covers buttons that need a double tap. The loop ends at the
		// awards or after 110 s.
		Dictionary<DanceSceneButton, int> beats = new Dictionary<DanceSceneButton, int>();
		for (int frame = 0; !Awarded() && frame < Seconds(110f); frame++, Host.RunFrame())
			foreach (DanceSceneButton button in Buttons())
				if (!beats.ContainsKey(button)) beats[button] = frame + Seconds(1f);
				else if (beats[button] == frame) { UICamera.Click(button.gameObject); UICamera.Click(button.gameObject); }
	}

	static DanceSceneButton NextButton()
	{
		Assert.True(Host.RunUntil(() => Buttons().Length > 0, Seconds(2f)));
		return Buttons()[0];
	}

	static string Score() { return GameObject.Find("Label - Tallenor - Score").GetComponent<UILabel>().text; }

	static GameObject Card() { return GameObject.Find("UI - GameObject - ScoreTotal - NO1"); }

	static bool Awarded() { return GameObject.Find("CongratulationParticle") != null; }

	static GameScreenshotCapture Capture() { return (GameScreenshotCapture)Object.FindObjectOfType(typeof(GameScreenshotCapture)); }

	/// <summary>Runs the dance, the awards and the score card to its end, and returns the card.</summary>
	static GameObject RunToTheScoreCard()
	{
		// The card must appear within 15 s. The extra 7.5 s let its animations run out before it
		// is read.
		Assert.True(Host.RunUntil(() => Card() != null, Seconds(15f)));
		Host.RunFrames(Seconds(7.5f));
		return Card();
	}

	/// <summary>
	/// For example, CardLabel("Total") reads the label "UI - Label - ScoreTotal".
	/// </summary>
	static string CardLabel(string pName) { return Card().transform.Find("UI - GameObject - Contents/UI - Label - Score" + pName).GetComponent<UILabel>().text; }

	static bool CardShows(string pPath) { return Card().transform.Find("UI - GameObject - Contents/" + pPath).gameObject.activeSelf; }

	/// <summary>
	/// For example, StarsPlay(5) checks that the animation Dance_UI_Star5 is playing.
	/// </summary>
	static bool StarsPlay(int pStars) { return Card().transform.Find("UI - GameObject - Contents/UI - Obj - Stars").GetComponent<Animation>().IsPlaying("Dance_UI_Star" + pStars); }

	/// <summary>
	/// Each level puts its first button at its own place: beginner at (-300, 100), master at (-400,
	/// 150).
	/// </summary>
	[Theory]
	[InlineData(GameButtonId.Dance_Beginner, -300f, 100f)]
	[InlineData(GameButtonId.Dance_Master, -400f, 150f)]
	public void AfterTheEntranceBeginnerOrMasterLoadsItsDanceFileAndTheDanceStarts(GameButtonId pLevel, float pFirstX, float pFirstY)
	{
		StartDance();
		Assert.Equal("bg_dance_entrance", mController.BgMusicName);
		Assert.Null(SceneContent.FindButton(pLevel));
		Choose(pLevel);
		Assert.Null(SceneContent.FindButton(GameButtonId.Dance_Beginner));
		// Choosing a level switches the entrance music to the dance music.
		Assert.Equal("bg_dance_music", mController.BgMusicName);
		Assert.Equal(new Vector3(pFirstX, pFirstY, 0f), NextButton().transform.localPosition);
		Assert.Contains("Animation_Scene {Steps: Dance_Scene_Started}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void OnTheFirstVisitTheTutorialFollowsTheEntranceAndClosingItStartsTheBeginnerDance()
	{
		StartDance(pFirstVisit: true);
		Assert.True(Host.RunUntil(() => SceneContent.FindButton(GameButtonId.Dance_Tutorial_Close) != null, Seconds(2f)));
		// The tutorial keeps the screen mask's collider on. Closing it turns the collider off and
		// starts the beginner dance, whose first button is at (-300, 100).
		Assert.True(mController.MainScreenMask.ColliderEnabled);
		Click(GameButtonId.Dance_Tutorial_Close);
		Assert.False(mController.MainScreenMask.ColliderEnabled);
		Assert.Equal(new Vector3(-300f, 100f, 0f), NextButton().transform.localPosition);
		Assert.False(GameData.SharedData.isFristOpenInvitation);
	}

	[Fact]
	public void ALockedDanceShowsItsEntranceButNoDanceUntilTheDanceIsBought()
	{
		// While the dance is locked, the entrance plays for 2 s with the character left at the
		// origin, and no level choice or button appears.
		StartDance(pBought: false);
		Host.RunFrames(Seconds(2f));
		Assert.Equal("bg_dance_entrance", mController.BgMusicName);
		Assert.Equal(Vector3.zero, mController.SceneCharacterTrans.localPosition);
		Assert.Null(SceneContent.FindButton(GameButtonId.Dance_Beginner));
		Assert.Empty(Buttons());

		Click(GameButtonId.Common_Store);
		StoreTestControl.PayNextPurchase();
		// Single fails unless exactly one store button has the Dance product id.
		UICamera.Click(Object.FindObjectsOfType(typeof(GameUIStoreProductSpriteButton)).Cast<GameUIStoreProductSpriteButton>().Single(p => p.storeProductId == GameStoreProductId.Dance).gameObject);
		Choose(GameButtonId.Dance_Master);
		Assert.Equal(new Vector3(-400f, 150f, 0f), NextButton().transform.localPosition);
	}

	[Fact]
	public void TappedButtonsScoreByTimingAMissScoresNothingAndEndsTheCombo()
	{
		StartDance();
		Choose(GameButtonId.Dance_Beginner);
		DanceSceneButton single = NextButton();
		// The single button is tapped one second after it shows, which scores 50 but starts no
		// combo.
		Host.RunFrames(Seconds(1f));
		Tap(single);
		Assert.Equal("50", Score());
		Assert.Null(GameObject.Find("Sprite - Combo"));

		DanceSceneButton twice = NextButton();
		// The first tap of the double button adds nothing. The second, 0.75 s later less one
		// frame, brings the score to 80 and the combo to 2.
		Tap(twice);
		Assert.Equal("50", Score());
		Host.RunFrames(Seconds(0.75f) - 1);
		Tap(twice);
		Assert.Equal("80", Score());
		Assert.Equal("2", GameObject.Find("Sprite - Combo").GetComponentInChildren<UILabel>().text);

		Assert.True(Host.RunUntil(() => Buttons().Length == 2));
		// This button is tapped as soon as it shows, which adds only 10, for 90 and a combo of 3.
		// The other one is left to expire, which adds nothing and ends the combo.
		Tap(Buttons()[0]);
		Assert.Equal("90", Score());
		Assert.Equal("3", GameObject.Find("Sprite - Combo").GetComponentInChildren<UILabel>().text);
		Assert.True(Host.RunUntil(() => Buttons().Length == 0));
		Assert.Equal("90", Score());
		Assert.Null(GameObject.Find("Sprite - Combo"));
	}

	[Fact]
	public void PauseStopsTheDanceUntilContinueAndItsMapButtonLeavesForTheMap()
	{
		StartDance();
		Choose(GameButtonId.Dance_Master);
		DanceSceneButton button = NextButton();
		Click(GameButtonId.Dance_Pause);
		// Pause freezes time and stops the music, so the button is still there after 3 s.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(mController.BgMusicIsPlaying);
		Host.RunFrames(Seconds(3f));
		// The comparison with null goes through the engine's Object equality, which tracks whether
		// the button has been destroyed.
		Assert.True(button != null);
		Click(GameButtonId.Dance_Continue);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(mController.BgMusicIsPlaying);
		Assert.Null(SceneContent.FindButton(GameButtonId.Dance_Continue));
		Assert.True(Host.RunUntil(() => button == null));

		Click(GameButtonId.Dance_Pause);
		Click(GameButtonId.Dance_Map);
		// Leaving from the pause logs two events, removes the 3D scene root and keeps a main
		// camera.
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		Assert.Contains("Animation_Scene {Steps: Dance_Click_Home_through_Pause}", PsdkAnalyticsLog.Events);
		Assert.Contains("Back_to_Map {From_Scene: DancePause_Dance}", PsdkAnalyticsLog.Events);
		Assert.Null(GameObject.Find("3D_Scene_Root"));
		Assert.NotNull(Camera.main);
	}

	[Fact]
	public void EachEffectOfTheDanceStopsAfterItsTime()
	{
		StartDance(pWholeDance: true);
		Choose(GameButtonId.Dance_Beginner);
		// The camera's steps last 12.5 s: the scene effect plays 5 s from the first, the floor 3.5 s from 5 s into the
		// second, the ice 6 s from 3.5 s into the third.
		Assert.True(Host.RunUntil(() => GameObject.Find("Effect_Scene") != null));
		GameObject scene = GameObject.Find("Effect_Scene");
		Assert.True(scene.GetComponent<Animation>().isPlaying);
		// These waits are counted from when the scene effect shows. At 5.1 s it has just passed
		// its 5 s.
		Host.RunFrames(Seconds(5.1f));
		Assert.False(scene.activeSelf);
		Assert.False(scene.GetComponent<Animation>().isPlaying);
		Host.RunFrames(Seconds(13f));
		// At 18.1 s, the floor effect, due at 12.5 + 5 = 17.5 s, is on. By 21.6 s it has passed
		// its end at 21 s.
		GameObject floor = GameObject.Find("Effect_Floor");
		Host.RunFrames(Seconds(3.5f));
		Assert.False(floor.activeSelf);
		Host.RunFrames(Seconds(8f));
		// At 29.6 s, the ice effect, due at 25 + 3.5 = 28.5 s, is on. By 35.6 s it has passed its
		// end at 34.5 s.
		GameObject ice = GameObject.Find("Effect_Ice");
		Host.RunFrames(Seconds(6f));
		Assert.False(ice.activeSelf);
	}

	[Fact]
	public void AGoodTotalBringsTheAwardsAndAStarredCardWithANewHighScoreAndContinueTakesThePhotoToTheMap()
	{
		StartDance(pWholeDance: true);
		Choose(GameButtonId.Dance_Beginner);
		DanceWell();
		// Dancing well sets a delayed photo capture, which is later saved on continue.
		Assert.True(Capture().delayShotCapture);
		RunToTheScoreCard();
		Assert.Equal("5300", CardLabel("Dance"));
		Assert.Equal("0", CardLabel("Spa"));
		int total = int.Parse(CardLabel("Total"));
		// The total is the sum of the four scene parts, here 5300 from the dance and 0 from the
		// spa. A total from 5001 to 6000 plays five stars and is stored as the new high score.
		Assert.Equal(new[] { "Dance", "DressUp", "MakeUp", "Spa" }.Sum(s => int.Parse(CardLabel(s))), total);
		Assert.InRange(total, 5001, 6000);
		Assert.True(StarsPlay(5));
		Assert.True(CardShows("UI - Sprite - NewHigh"));
		Assert.Equal(total, PlayerPrefs.GetInt("HighScore"));
		// No rewarded ad is ready and not everything is owned: retry is greyed out.
		Assert.Equal("btn_try_again_rv_hui", GameObject.Find("try_again").GetComponent<UISprite>().spriteName);
		Assert.False(GameObject.Find("try_again").GetComponent<BoxCollider>().enabled);

		Click(GameButtonId.Dance_GoOn);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		// Continue goes to the map with exactly one photo saved.
		Assert.Single(DevicePhotoAlbum.SavedPhotos);
	}

	[Fact]
	public void ALowTotalBringsNoAwardsATapReplaysTheCardAndContinueGoesStraightToTheMap()
	{
		// The stored high score of 1000 is above what an untouched short dance scores, so the card
		// shows one star and no new high.
		PlayerPrefs.SetInt("HighScore", 1000);
		StartDance();
		Choose(GameButtonId.Dance_Beginner);
		Assert.True(Host.RunUntil(() => Awarded() || Card() != null, Seconds(15f)));
		Assert.False(Awarded());
		// No awards means no capture object is created.
		Assert.Null(Capture());
		GameObject card = RunToTheScoreCard();
		Assert.True(StarsPlay(1));
		Assert.False(CardShows("UI - Sprite - NewHigh"));

		// A tap anywhere removes the card within a frame, and a new card then runs to its end. The
		// high score stays 1000.
		FingerGestures.Raise(new TapGesture { Position = new Vector2(100f, 100f) });
		Host.RunFrame();
		Assert.True(card == null);
		Assert.True(RunToTheScoreCard() != null);
		Assert.Equal(1000, PlayerPrefs.GetInt("HighScore"));

		Click(GameButtonId.Dance_GoOn);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		Assert.Empty(DevicePhotoAlbum.SavedPhotos);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RetryIsFreeOnceTheDanceIsBoughtElseTakesARewardedAdAndDancesAgainFromZero(bool pBought)
	{
		// Not bought, the dance is open by the invitation; the ad is ready, and watched only when it must be.
		if (!pBought) GameData.SharedData.InvitationReleaseRemainingTimesLimitation();
		// With an ad ready, the retry button takes its active sprite in both cases. The ad is
		// watched only when the dance is not bought.
		PsdkTestControl.SetRewardedAdReady(true);
		PsdkTestControl.SetNextRewardedAdWatched(!pBought);
		StartDance(pBought);
		Choose(GameButtonId.Dance_Beginner);
		DanceSceneButton single = NextButton();
		Host.RunFrames(Seconds(1f));
		Tap(single);
		RunToTheScoreCard();
		Assert.Equal("50", CardLabel("Dance"));
		Assert.Equal("btn_try_again_rv", GameObject.Find("try_again").GetComponent<UISprite>().spriteName);

		Click(GameButtonId.Dance_TryAgain);
		Host.RunFrame();
		// Retry removes the card and restarts from a score of 0 with the dance music and new
		// buttons.
		Assert.Null(Card());
		Assert.Equal("0", Score());
		Assert.Equal("bg_dance_music", mController.BgMusicName);
		Assert.NotNull(NextButton());
	}

	[Fact]
	public void ADanceFileThatIsMissingOrNotJsonGivesNoData()
	{
		string broken = Path.Combine(Application.temporaryCachePath, "dance_broken.json");
		// A truncated JSON file. The other path is a dance file that the test expects to be
		// absent.
		File.WriteAllText(broken, "{\"AppDatas\": [");
		foreach (string path in new[] { Path.Combine(Application.streamingAssetsPath, "dance_none.json"), broken })
		{
			// The data starts non-null, so null after the loop shows that the callback gave null.
			TallenorDanceButtonIndexData data = new TallenorDanceButtonIndexData();
			IEnumerator download = new TallenorDanceDataManager().DownloadDanceData(path, pData => data = pData);
			// The coroutine is driven to its end on this thread by MoveNext, with no engine
			// frames.
			while (download.MoveNext()) { }
			Assert.Null(data);
		}
	}
}
