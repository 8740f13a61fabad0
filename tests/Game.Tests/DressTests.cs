/*
 * Tests the dress-up scene: walking its steps, leaving for the map, makeup or the role scene, the
 * pet's silence, and putting items on and taking them off. The tests also cover colours, locks
 * opened by the store or a rewarded ad, gestures that turn and zoom the character, the drag limit,
 * and the scene's score. StartDress enters from the map and keeps the shared dress controller.
 * Settle follows each step change before the next check.
 */
using System;
using System.Linq;
using System.Reflection;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class DressTests : EngineTest
{
	/// <summary>
	/// The shared dress controller, taken after entering the scene so that its worn renderers and
	/// unlocks can be read.
	/// </summary>
	TallenorDressController mDressController;

	void StartDress()
	{
		StartMap();
		EnterScene<GameDressSceneManager>(GameButtonId.Map_Dressup);
		mDressController = TallenorDressController.SharedController;
		Settle();
	}

	[Fact]
	public void NextAndBackWalkTheStepsSkippingTheEmptyOneAndBackFromTheFirstGoesToTheMap()
	{
		// The steps show hair, then dress and suit, then shoes and accessory. Back from the hair
		// step leaves for the map and logs Back_to_Map.
		StartDress();
		Assert.Equal(new[] { "hair" }, Categories());
		Click(GameButtonId.Common_Next);
		Settle();
		Assert.Equal(new[] { "dress", "suit" }, Categories());
		Click(GameButtonId.Common_Next);
		Settle();
		Assert.Equal(new[] { "shoes", "accessory" }, Categories());
		Click(GameButtonId.Common_Back);
		Settle();
		Assert.Equal(new[] { "dress", "suit" }, Categories());
		Click(GameButtonId.Common_Back);
		Settle();
		Click(GameButtonId.Common_Back);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		Assert.Equal(GameSceneId.Map, mController.CurSceneId);
		Assert.Contains("Back_to_Map {From_Scene: Dress_Up}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void PastTheLastStepTheSceneGoesToMakeupTheFirstTimeAndToTheRoleSceneAfter()
	{
		StartDress();
		for (int i = 0; i < 2; i++) { Click(GameButtonId.Common_Next); Settle(); }
		// Next on the last step ends the dress-up. The first time, it goes to makeup and logs
		// Done.
		Click(GameButtonId.Common_Next);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMakeUpSceneManager));
		Assert.Equal(GameSceneId.Makeup, mController.CurSceneId);
		Assert.Contains("Done {From_Scene: Dress_Up}", PsdkAnalyticsLog.Events);

		// Once GroomDress is released and the dance scene has been entered, finishing the dress-up
		// goes to the role scene instead.
		GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.GroomDress }, true);
		Restart();
		StartMap();
		EnterScene<GameDanceSceneManager>(GameButtonId.Map_Dance, true);
		Restart();
		StartDress();
		for (int i = 0; i < 2; i++) { Click(GameButtonId.Common_Next); Settle(); }
		Click(GameButtonId.Common_Next);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameRoleSceneManager));
	}

	[Fact]
	public void ThePetIsSilentWhileDressingAndHasItsVolumeBackAfter()
	{
		StartDress();
		AudioSource sound = GamePetController.ShareController.CurPetRootTrans.GetComponentInChildren<AudioSource>(true);
		// The pet's sound is at volume 0 in the scene and back at 1 on the map.
		Assert.Equal(0f, sound.volume);
		Click(GameButtonId.Common_Back);
		WaitForMap();
		Assert.Equal(1f, sound.volume);
	}

	[Fact]
	public void TappingACategoryShowsItsItems()
	{
		StartDress();
		Click(GameButtonId.Common_Next);
		Settle();
		// The dress step lists its four dress items. Tapping suit lists suit_party, shows the
		// __Clear object and selects the suit frame.
		Assert.Equal(new[] { "dress_001", "dress_002", "dress_101", "dress_201" }, Icons().Select(b => b.ItemData.itemInfo.name));
		TapCategory("suit");
		Assert.Equal(new[] { "suit_party" }, Icons().Select(b => b.ItemData.itemInfo.name));
		Assert.NotNull(GameObject.Find("__Clear"));
		Assert.True(GameObject.FindWithTag("UIPanel_DressCategory").GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>().Single(b => b.ItemData.Name == "suit").Selected);
	}

	[Fact]
	public void TappingAnItemPutsItOnAndAgainTakesItOffASuitPutsOnItsPiecesAndClearTakesThemOff()
	{
		StartDress();
		// hair_001 is worn at the start. Tapping hair_002 parents its renderer to the character
		// and removes hair_001. Tapping hair_002 again takes it off and clears its selection.
		Assert.Equal("hair_001", Worn("hair"));
		Tap(Icon("hair_002"));
		Assert.Equal("hair_002", Worn("hair"));
		Assert.Same(mController.SceneCharacterTrans, mDressController.mDressedSytleItemLinkedRenderers["hair"].transform.parent);
		Assert.Null(mController.SceneCharacterTrans.Find("hair_001"));
		Assert.True(Icon("hair_002").selectTarget.gameObject.activeSelf);
		Tap(Icon("hair_002"));
		Assert.Null(Worn("hair"));
		Assert.False(Icon("hair_002").selectTarget.gameObject.activeSelf);

		Click(GameButtonId.Common_Next);
		Settle();
		TapCategory("suit");
		// The suit puts on dress_101 and shoes_101 and counts as dressed. Clear takes both off.
		Tap(Icon("suit_party"));
		Assert.Equal("dress_101", Worn("dress"));
		Assert.Equal("shoes_101", Worn("shoes"));
		Assert.True(mDressController.StyleItemIsDressed("suit_party"));
		TapClear();
		Assert.Null(Worn("dress"));
		Assert.Null(Worn("shoes"));
	}

	[Fact]
	public void AColourItemShowsItsColoursAColourTintsItAndALockedColourWaitsForTheColourButtonLock()
	{
		StartDress();
		// The hair step has no colours. The dress step has default, pink and blue.
		Assert.Empty(GameObject.Find("colorButton").GetComponentsInChildren<GameDressColorButton>());
		Click(GameButtonId.Common_Next);
		Settle();
		GameDressColorButton[] colours = GameObject.Find("colorButton").GetComponentsInChildren<GameDressColorButton>();
		Assert.Equal(new[] { "default", "pink", "blue" }, colours.Select(c => c.mainColorName));
		Material dress = mDressController.mDressedSytleItemLinkedRenderers["dress"].material;
		Tap(colours[1]);
		// Pink tints the dress (255, 128, 192) over 255. Blue is locked, so tapping it leaves the
		// pink until the dresses are bought.
		Assert.Equal(new Color(1f, 128f / 255f, 192f / 255f, 1f), dress.color);
		Assert.True(colours[1].Selected);
		Tap(colours[2]);
		Assert.Equal(new Color(1f, 128f / 255f, 192f / 255f, 1f), dress.color);

		BuyDresses();
		Tap(colours[2]);
		Assert.Equal(new Color(64f / 255f, 128f / 255f, 1f, 1f), dress.color);
	}

	[Fact]
	public void ALockedItemOpensTheDressesMiniStoreOrUnlocksByARewardedAdAndStaysLockedOtherwise()
	{
		StartDress();
		// Tapping a locked item with no ad ready opens the mini store for the Dresses product.
		// Closing the store leaves hair_001 on.
		Assert.True(Icon("hair_201").Locked);
		Tap(Icon("hair_201"));
		Assert.Equal(GameStoreProductId.Dresses, MiniStoreProduct().storeProductId);
		Click(GameButtonId.Store_Close);
		Assert.Equal("hair_001", Worn("hair"));

		PsdkTestControl.SetRewardedAdReady(true);
		// With an ad ready but not watched, the item stays locked. A watched ad unlocks it, the
		// next tap wears it, and it is recorded as reward-unlocked.
		Tap(Icon("hair_201"));
		Assert.True(Icon("hair_201").Locked);
		PsdkTestControl.SetNextRewardedAdWatched(true);
		Tap(Icon("hair_201"));
		Assert.False(Icon("hair_201").Locked);
		Tap(Icon("hair_201"));
		Assert.Equal("hair_201", Worn("hair"));
		Assert.True(mDressController.DressItemIsRewardUnlocked("hair_201"));
	}

	[Fact]
	public void BuyingAPackUnlocksItsItems()
	{
		StartDress();
		Assert.True(Icon("hair_201").Locked);
		BuyDresses();
		Assert.False(Icon("hair_201").Locked);
		Tap(Icon("hair_201"));
		Assert.Equal("hair_201", Worn("hair"));
	}

	[Fact]
	public void DragTurnsTheCharacterPinchZoomsWithinItsLimitsAndEachCategoryFocusesTheView()
	{
		StartDress();
		Transform content = mController.SceneRootTrans;
		// The view starts at a scale of 1.8 and a y of -1.
		Assert.Equal(1.8f, content.localScale.x, 3);
		Assert.Equal(-1.0f, content.localPosition.y, 3);
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, DeltaMove = new Vector2(10f, 2f) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = new Vector2(40f, 0f) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended });
		// The drag turns the character to -20 degrees, read through WrapAngle so that the angle is
		// signed.
		Assert.Equal(-20f, TallenorGlobalDefs.WrapAngle(mController.SceneCharacterTrans.localEulerAngles.y), 3);

		FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Started });
		FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = 100f });
		// Pinching out stops at SceneContentScaleMaxRatio, and pinching in stops at 1.
		Assert.Equal(mController.SceneContentScaleMaxRatio, content.localScale.x, 3);
		FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = -200f });
		Assert.Equal(1f, content.localScale.x, 3);

		for (int i = 0; i < 2; i++) { Click(GameButtonId.Common_Next); Settle(); }
		// On the shoes step, the view moves to a scale of 1.6, a y of 0.6 and a turn of -30
		// degrees, with a negative auto-yaw.
		Assert.Equal(1.6f, content.localScale.x, 3);
		Assert.Equal(0.6f, content.localPosition.y, 3);
		Assert.Equal(-30f, TallenorGlobalDefs.WrapAngle(mController.SceneCharacterTrans.localEulerAngles.y), 3);
		Assert.True(mController.SceneCharacterRootTrans.GetComponent<WindowAutoYaw>().xawAmount < 0f);
	}

	[Fact]
	public void ALongVerticalDragStopsWhereTheBackgroundOfTheContentMeetsItsStoredEdge()
	{
		StartDress();
		UITexture background = mController.SceneRootTrans.GetComponentInChildren<UITexture>();
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = new Vector2(683f, 384f), DeltaMove = new Vector2(0f, -5f) });
		// A drag far past the screen must stop where the background allows.
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = new Vector2(683f, -20000f) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended });
		// The stored edge is a private field, read by reflection from the scene manager.
		float stored = (float)typeof(GameDressSceneManager).GetField("mBackgroundUpperEdgeScreenPosY", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mController.CurSceneManager);
		// The upper edge is at 90% of the background's half height.
		Assert.Equal(stored, Camera.main.WorldToScreenPoint(background.transform.TransformPoint(0f, 0.9f * background.height / 2f, 0f)).y, 1);
	}

	[Fact]
	public void TheDressUpScoreCountsTheWornCategoriesByScoreconfig()
	{
		StartDress();
		// This wears hair, dress and shoes and both earrings and necklace.
		for (int i = 0; i < 2; i++) { Click(GameButtonId.Common_Next); Settle(); }
		Tap(Icon("shoes_001"));
		TapCategory("accessory");
		Tap(Icon("earrings_001"));
		Tap(Icon("necklace_001"));
		// hair 10 + dress 20 + shoes 10, and earrings and necklace share one bonus of 5.
		UnityEngine.Random.InitState(7);
		float factor = UnityEngine.Random.Range(.8f, 1.2f);
		UnityEngine.Random.InitState(7);
		Assert.Equal((int)(45 * factor), GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp));
	}
}
