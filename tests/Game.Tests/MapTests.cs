using System;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using TabTale.Plugins.PSDK;
using TallenorPlay;
using UnityEngine;
using Xunit;

public class MapTests : EngineTest
{
	/// <summary>The map, Start clicked as soon as it shows.</summary>
	void StartMap(bool pFirstInvitationDone = true)
	{
		// Hides the base StartMap so every test here clicks Start the moment it appears rather
		// than after the title plays.
		base.StartMap(pFirstInvitationDone, pUntilStartShows: true);
	}

	GameSceneId NextScene()
	{
		// Waits for a scene other than the map whose manager is playing, not merely created.
		Assert.True(Host.RunUntil(() => mController.CurSceneId != GameSceneId.Map && mController.CurSceneManager != null && mController.CurSceneManager.CurrSceneStatus == SceneStatus.ScenePlay));
		return mController.CurSceneId;
	}

	static Transform MapRoot { get { return GameObject.Find("Map").transform; } }

	static bool Greyed(GameButtonId id)
	{
		GameObject building = SceneContent.FindButton(id);
		// A building counts as locked only when it has both the grey tint and its frame animation
		// turned off.
		return building.GetComponent<UISprite>().color == new Color(0.61f, 0.61f, 0.61f) && !building.GetComponentInChildren<GameUIMapFrameAnimManager>().enabled;
	}

	static void Gesture(ContinuousGesture gesture, ContinuousGesturePhase phase, Vector2 position, float delta = 0f)
	{
		// Each gesture object is reused across phases, so its phase, position and pinch delta are
		// set again before every raise.
		gesture.Phase = phase;
		gesture.Position = position;
		if (gesture is PinchGesture pinch) pinch.Delta = delta;
		FingerGestures.Raise(gesture);
	}

	static void SetUnlockTime(TimeSpan fromNow)
	{
		// The unlock time is saved as UTC ticks written as a string.
		PlayerPrefs.SetString("InvitationUnlockTime", (DateTime.UtcNow + fromNow).Ticks.ToString());
	}

	static GameInvitationPresent Popup { get { return UnityEngine.Object.FindObjectOfType<GameInvitationPresent>(); } }

	static bool Showing(string variant)
	{
		GameObject go = GameObject.Find(variant);
		// Popup variants are told apart by object name and count only once their transition has
		// finished showing.
		return go != null && go.GetComponentInParent<TallenorUITransitionPlayer>().IsShowed;
	}

	[Theory]
	[InlineData(GameButtonId.Map_SPA, GameSceneId.Spa, 2.5f)]
	[InlineData(GameButtonId.Map_Makeup, GameSceneId.Makeup, 3f)]
	[InlineData(GameButtonId.Map_Dressup, GameSceneId.Dress, 2f)]
	[InlineData(GameButtonId.Map_Dressup01, GameSceneId.Dress01, 2f)]
	[InlineData(GameButtonId.Map_Dance, GameSceneId.GroomDress, 2f)]
	[InlineData(GameButtonId.Map_Role, GameSceneId.Role, 2f)]
	[InlineData(GameButtonId.Map_PetHouse, GameSceneId.PetHouse, 2.4f)]
	[InlineData(GameButtonId.Map_Photo, GameSceneId.Photo, 3f)]
	[InlineData(GameButtonId.Map_PlayerChoose, GameSceneId.PlayerChoose, 1f)]
	public void EachBuildingZoomsTowardItselfAndEntersItsScene(GameButtonId building, GameSceneId scene, float zoom)
	{
		StartMap();
		Transform map = MapRoot;
		// Holds the last scale seen while the map still exists; once the map is destroyed, Unity's
		// null check fails and the value stops changing.
		float reached = 1f;
		Click(building);
		// Clicking a building hides the For Parents button at once.
		Assert.Null(SceneContent.FindButton(GameButtonId.Main_ForParents));
		Assert.True(Host.RunUntil(() => { if (map) reached = map.localScale.x; return mController.CurSceneId != GameSceneId.Map; }));
		// Compared to two decimals, since the zoom animation's last frame may not land exactly on
		// its target.
		Assert.Equal(zoom, reached, 2);
		Assert.Equal(scene, NextScene());
	}

	[Fact]
	public void LockedBuildingsAreGreyedUntilTheirSceneIsReleased()
	{
		// Only the spa is released here; the others keep their default locks.
		GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.Spa }, true);
		StartMap();
		Assert.True(Greyed(GameButtonId.Map_Photo));
		Assert.True(Greyed(GameButtonId.Map_Dance));
		Assert.True(Greyed(GameButtonId.Map_Dressup01));
		Assert.False(Greyed(GameButtonId.Map_SPA));
		Assert.False(Greyed(GameButtonId.Map_Makeup));
		Assert.False(Greyed(GameButtonId.Map_Store));
	}

	[Fact]
	public void PanAndPinchFollowTheFingersWithinTheMapsBoundsAndZoomLimits()
	{
		StartMap();
		DragGesture drag = new DragGesture();
		Gesture(drag, ContinuousGesturePhase.Started, new Vector2(600, 400));
		Gesture(drag, ContinuousGesturePhase.Updated, new Vector2(700, 400));
		// At scale 1 the map has no room to pan, so a 100-pixel drag leaves it at the origin.
		Assert.Equal(Vector3.zero, MapRoot.localPosition);

		PinchGesture pinch = new PinchGesture();
		Gesture(pinch, ContinuousGesturePhase.Started, new Vector2(683, 384));
		// A pinch delta of 1000 is far past the limit, so the scale clamps at 2.
		Gesture(pinch, ContinuousGesturePhase.Updated, new Vector2(683, 384), 1000f);
		Assert.Equal(2f, MapRoot.localScale.x);
		// Moving the pinch centre 50 pixels right with no delta pans the map 50 to the right.
		Gesture(pinch, ContinuousGesturePhase.Updated, new Vector2(733, 384), 0f);
		Assert.Equal(50f, MapRoot.localPosition.x, 2);
		Gesture(pinch, ContinuousGesturePhase.Ended, new Vector2(733, 384));
		Assert.False(mController.gesturePromptTrans.Find("Pinch").gameObject.activeSelf);

		Gesture(drag, ContinuousGesturePhase.Started, new Vector2(600, 400));
		Gesture(drag, ContinuousGesturePhase.Updated, new Vector2(620, 370));
		// The 20 right, 30 up drag adds to the earlier 50, giving 70 and -30.
		Assert.Equal(new Vector3(70f, -30f, 0f), MapRoot.localPosition);
		Gesture(drag, ContinuousGesturePhase.Updated, new Vector2(5000, -5000));
		// An overlong drag stops at the scale-2 bound, 683 by 384, the same numbers as the pinch
		// centre.
		Assert.Equal(new Vector3(683f, -384f, 0f), MapRoot.localPosition);
		Gesture(drag, ContinuousGesturePhase.Ended, new Vector2(5000, -5000));
		Assert.False(mController.gesturePromptTrans.Find("Drag").gameObject.activeSelf);

		Gesture(pinch, ContinuousGesturePhase.Started, new Vector2(683, 384));
		Gesture(pinch, ContinuousGesturePhase.Updated, new Vector2(683, 384), -1000f);
		// Pinching back to scale 1 also pulls the map back to the origin, the only place its
		// bounds then allow.
		Assert.Equal(1f, MapRoot.localScale.x);
		Assert.Equal(Vector3.zero, MapRoot.localPosition);
	}

	[Fact]
	public void WithMapGesturesOffTheMapStaysAndBuildingsEnterWithoutZoom()
	{
		StartMap();
		Transform map = MapRoot;
		// With gestures off, a pinch changes nothing and the building click enters without the
		// zoom.
		GamePluginManager.ShareManager.mapSceneAllowGesture = false;
		PinchGesture pinch = new PinchGesture();
		Gesture(pinch, ContinuousGesturePhase.Started, new Vector2(683, 384));
		Gesture(pinch, ContinuousGesturePhase.Updated, new Vector2(683, 384), 1000f);
		Assert.Equal(1f, map.localScale.x);
		Click(GameButtonId.Map_Makeup);
		Assert.Equal(1f, map.localScale.x);
		// Right after the click the scene switch is already under way.
		Assert.False(mController.SceneSwitchTransitionFinished);
		Assert.Equal(GameSceneId.Makeup, NextScene());
	}

	[Fact]
	public void TheFirstInvitationOpensByItselfAndGoTakesThePlayerToTheDance()
	{
		// Passing false leaves the first invitation key unset, so the popup opens on its own.
		StartMap(false);
		Click(GameButtonId.Map_Makeup);
		Assert.True(Host.RunUntil(() => Showing("First Invitation")));
		Assert.Null(GameObject.Find("Reminder"));
		Assert.Contains("Invitation {Action: Impression}", PsdkAnalyticsLog.Events);
		// While the popup shows, the screen mask's collider blocks the map beneath it.
		Assert.True(mController.MainScreenMask.ColliderEnabled);
		Click(GameButtonId.Invitation_Go);
		Assert.Contains("Invitation_Click {Button: Go_Now}", PsdkAnalyticsLog.Events);
		Assert.Equal(GameSceneId.GroomDress, NextScene());
		Assert.False(mController.MainScreenMask.ColliderEnabled);
		Assert.False(GameData.SharedData.FirstInvitation);
		Assert.Equal(1, GameData.SharedData.InvitationRemainingTimes);
		// Go starts the invitation cycle: one remaining time and an unlock just under two hours
		// away.
		Assert.InRange(GameData.SharedData.UnlockRemainingTimespan.TotalHours, 1.99, 2);
	}

	[Fact]
	public void ClosingTheFirstInvitationAndLeavingBringsTheReminderBack()
	{
		StartMap(false);
		Assert.True(Host.RunUntil(() => Showing("First Invitation")));
		Click(GameButtonId.Invitation_Close);
		Assert.True(Host.RunUntil(() => Popup == null));
		Click(GameButtonId.Map_PlayerChoose);
		WaitForScene(GameSceneId.PlayerChoose);
		// The PlayerChoose scene is run by the role scene manager.
		Assert.IsType<GameRoleSceneManager>(mController.CurSceneManager);
		Back();
		// The bird must have landed and be standing before a tap on it counts.
		Assert.True(Host.RunUntil(() => GameMailController.ShareController != null && GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Standing));
		TapBird();
		Assert.True(Host.RunUntil(() => Showing("Reminder")));
	}

	void TapBird()
	{
		// The tap is raised at the bird's screen point, projected through the mail camera, not the
		// main one.
		Transform bird = GameMailController.ShareController.birdAnim.transform;
		Vector3 screen = GameMailController.ShareController.mailCamera.WorldToScreenPoint(bird.position);
		FingerGestures.Raise(new TapGesture { Position = screen });
		Host.RunFrame();
	}

	[Fact]
	public void TheBirdBringsANewMessageATapOpensItAndCloseGoesBackToTheMap()
	{
		PlayerPrefs.SetInt("InvitationRemainingTimes", 1);
		// One remaining time and an unlock time already past give the bird a new message to bring.
		SetUnlockTime(TimeSpan.FromSeconds(-1));
		StartMap();
		GameObject hint = GameObject.FindWithTag("BridPrompt").transform.Find("Hint").gameObject;
		Assert.True(Host.RunUntil(() => GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Standing));
		Host.RunFrame();
		Assert.True(hint.activeSelf);
		// A tap away from the bird opens nothing.
		FingerGestures.Raise(new TapGesture { Position = new Vector2(100, 100) });
		Host.RunFrames(Seconds(1f));
		Assert.Null(Popup);

		TapBird();
		Assert.False(hint.activeSelf);
		// The first tap on the bird is saved, so the key reads 0 rather than its default 1.
		Assert.Equal(0, PlayerPrefs.GetInt("isFristTouchBrid", 1));
		Assert.True(Host.RunUntil(() => Showing("Finished")));
		Assert.True(mController.ScreenPopupIsShowing);
		GameInvitationController invitation = mController.CurSceneManager.GetComponent<GameInvitationController>();
		Assert.True(invitation.DailyPresentIsProcessing);
		Click(GameButtonId.Invitation_Close);
		Assert.True(Host.RunUntil(() => Popup == null));
		Assert.False(mController.ScreenPopupIsShowing);
		Assert.False(invitation.DailyPresentIsProcessing);
		Assert.False(GameData.SharedData.HasNewMessage());
		Click(GameButtonId.Map_PlayerChoose);
		Assert.Equal(GameSceneId.PlayerChoose, NextScene());
	}

	[Fact]
	public void TheDanceCountdownRunsUntilTheUnlockAndThenTheDanceOpens()
	{
		PlayerPrefs.SetInt("InvitationRemainingTimes", 1);
		// The label shows hours, minutes and seconds without the one day, and has counted down a
		// second by the time it is read.
		SetUnlockTime(new TimeSpan(1, 2, 3, 4));
		StartMap();
		UILabel countdown = SceneContent.FindButton(GameButtonId.Map_Dance).GetComponentInChildren<UILabel>();
		Assert.Equal("02:03:03", countdown.text);
		Assert.True(Greyed(GameButtonId.Map_Dance));

		SetUnlockTime(TimeSpan.FromSeconds(-1));
		// Just over a second lets the countdown see the past unlock, remove its label and release
		// the dance.
		Host.RunFrames(Seconds(1.1f));
		Assert.True(countdown == null);
		Assert.False(Greyed(GameButtonId.Map_Dance));
		Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.GroomDress));
		Assert.True(Host.RunUntil(() => GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Standing));
	}

	[Fact]
	public void ABoughtInvitationLimitShowsNoCountdownAndOpensTheDance()
	{
		// A bought limit leaves no countdown label at all.
		GameData.SharedData.InvitationReleaseRemainingTimesLimitation();
		StartMap();
		Assert.Null(SceneContent.FindButton(GameButtonId.Map_Dance).GetComponentInChildren<UILabel>());
		Assert.False(Greyed(GameButtonId.Map_Dance));
	}

	[Fact]
	public void BackClosesRateUsThenTheInvitationThenLeavesForTheTitle()
	{
		GameData.SharedData.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Makeup, GameSceneId.Role });
		StartMap();
		GameRetaus retaus = UnityEngine.Object.FindObjectOfType<GameRetaus>();
		Assert.NotNull(retaus);
		// Showing rate-us empties the scene list it was triggered by.
		Assert.Empty(GameData.SharedData.RateusSceneList);
		Back();
		Assert.True(retaus == null);

		Assert.True(Host.RunUntil(() => GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Standing));
		TapBird();
		Assert.True(Host.RunUntil(() => Showing("New A") || Showing("New B")));
		Back();
		// The back key goes to the popup and does not quit the app.
		Assert.False(Host.QuitRequested);
		Assert.True(Host.RunUntil(() => GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Outing));
		Back();
		Assert.True(Host.RunUntil(() => Popup == null));
		Assert.Equal(GameSceneId.Map, mController.CurSceneId);
		Back();
		// With no popup left, the back key on the map returns to the title.
		Assert.True(Host.RunUntil(() => mController.CurSceneId == GameSceneId.Main));
	}

	[Fact]
	public void RatingEndsTheAskingAndNotRatingAsksAgain()
	{
		GameData.SharedData.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Makeup, GameSceneId.Role });
		StartMap();
		// Later stops the asking for now, but a new full list of three scenes makes it possible
		// again.
		UICamera.Click(UnityEngine.Object.FindObjectOfType<GameRetaus>().laterButton.gameObject);
		Host.RunFrame();
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameRetaus>());
		Assert.False(GameData.SharedData.canShowRateus);
		GameData.SharedData.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Makeup, GameSceneId.Role });
		Assert.True(GameData.SharedData.canShowRateus);

		Restart();
		GameData.SharedData.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Makeup, GameSceneId.Role });
		StartMap();
		// After Rate, even a new full list does not bring it back.
		UICamera.Click(UnityEngine.Object.FindObjectOfType<GameRetaus>().rateButton.gameObject);
		Host.RunFrame();
		GameData.SharedData.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Makeup, GameSceneId.Role });
		Assert.False(GameData.SharedData.canShowRateus);
	}

	[Fact]
	public void ABuildingTappedWhileRateUsShowsLeavesTheMapWhereItIs()
	{
		GameData.SharedData.RateusSceneList.AddRange(new[] { GameSceneId.Dress, GameSceneId.Makeup, GameSceneId.Role });
		StartMap();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameRetaus>());
		Click(GameButtonId.Map_Makeup, Seconds(1f));
		// While rate-us shows, a building click neither zooms nor leaves the map, even a second
		// later.
		Assert.Equal(1f, MapRoot.localScale.x);
		Assert.Equal(GameSceneId.Map, mController.CurSceneId);
	}

	[Fact]
	public void ForParentsOpensPastTheParentalGate()
	{
		StartMap();
		Click(GameButtonId.Main_ForParents);
		Assert.True(PsdkTestControl.ParentalGateShowing);
		Assert.Contains("Map {Clicks: For_Parents}", PsdkAnalyticsLog.Events);
		// Answering the gate opens the web view on the For Parents address only once it is passed.
		PsdkTestControl.AnswerParentalGate(true);
		Host.RunFrames(2);
		Assert.Equal(new[] { GamePluginManager.ShareManager.forParentsUrl }, DeviceWebView.ShownUrls);
	}

	[Fact]
	public void IdleWithTheBirdAwayRegistersTheComeBackNotification()
	{
		StartMap();
		// Five seconds short of the idle timeout nothing is scheduled; six seconds more passes it
		// and schedules exactly one notification.
		Host.RunFrames(Seconds(GameData.SharedData.IdleTimeoutTime - 5f));
		Assert.Empty(DeviceLocalNotification.Scheduled);
		Host.RunFrames(Seconds(6f));
		Assert.True(GameData.SharedData.IdleTimeout);
		Assert.Single(DeviceLocalNotification.Scheduled);
	}
}
