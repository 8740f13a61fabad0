/*
 * Drives the pet house through the engine test host by clicking buttons, tapping icons and raising
 * finger gestures, then checks the shared pet controller, the worn items and the logged analytics
 * events. StartPetHouse goes from the title to the map and then into the pet picker. StartDressing
 * goes further: it closes the picker and waits in Settle, which here waits only for both dress
 * panels to report they are showing and then runs about two more seconds of frames. Most tests
 * begin with one of these two helpers, and the rest of the test depends on which one was used:
 * after StartPetHouse the picker is open, and after StartDressing the dress panels are showing.
 */
using System.Linq;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class PetTests : EngineTest
{
	/// <summary>
	/// Re-reads the shared controller on every access, so after a scene change or Restart it gives
	/// whichever instance is current at that moment.
	/// </summary>
	static GamePetController Pet { get { return GamePetController.ShareController; } }

	/// <summary>
	/// The pet house dresses through TallenorPetDressController, so the base's dress controller
	/// property returns that class's shared instance instead.
	/// </summary>
	protected override TallenorDressController DressController { get { return TallenorPetDressController.SharedController; } }

	/// <summary>From the title to the map and into the pet house, until its picker shows.</summary>
	void StartPetHouse()
	{
		StartMap();
		// On the map the pet root must still be inactive, so the later checks show the pet coming
		// from the pet house itself.
		Assert.False(Pet.CurPetRootTrans.gameObject.activeSelf);
		EnterPetHouse();
	}

	/// <summary>Clicks the map's pet house and runs until its picker shows.</summary>
	void EnterPetHouse()
	{
		Click(GameButtonId.Map_PetHouse);
		// The first pet button appearing is taken as the sign that the picker is built; the
		// assertion fails if RunUntil reports it never appeared.
		Assert.True(Host.RunUntil(() => SceneContent.FindButton(GameButtonId.Role_A) != null));
		Host.RunFrame();
	}

	/// <summary>Closes the picker and runs until the panels show again and the view has focused.</summary>
	void StartDressing()
	{
		StartPetHouse();
		// Closing the picker brings in the dress panels, which Settle then waits for.
		Click(GameButtonId.Pet_SelectPetClose);
		Settle();
	}

	/// <summary>The pet house's panels are there from its start: only their showing is waited for.</summary>
	protected override void Settle()
	{
		// The panels already exist when the house opens, so unlike a scene whose panels are
		// created later, only IsShowed on both transitions is polled.
		Assert.True(Host.RunUntil(() => Transition(IconPanelTag).IsShowed && Transition(CategoryPanelTag).IsShowed));
		// Seconds turns 2.1 seconds into a frame count, long enough for the view's focus move that
		// follows the panels showing.
		Host.RunFrames(Seconds(2.1f));
	}

	/// <summary>The pet house's buttons are given two frames.</summary>
	static void Click(GameButtonId pId)
	{
		// Runs the base click with two frames instead of its default count.
		EngineTest.Click(pId, 2);
	}

	static bool PartShows(string pPart)
	{
		// Transform.Find returns null for a missing child, so a part name the pet lacks throws
		// here instead of returning false.
		return Pet.CurPetTrans.Find(pPart).gameObject.activeSelf;
	}

	static string[] Colours()
	{
		// GameObject.Find and GetComponentsInChildren see only active objects, so the result lists
		// the colour names of the visible buttons in hierarchy order, and it is empty when an item
		// shows no colours.
		return GameObject.Find("colorButton").GetComponentsInChildren<GameDressColorButton>().Select(c => c.mainColorName).ToArray();
	}

	[Fact]
	public void ThePickerOpensAFreePetComesDressedInItsBasicPartsAndALockedOneOpensThePetsStoreThenThePickerAgain()
	{
		StartPetHouse();
		Assert.Equal(PetType.Puppy, Pet.CurPetType);
		Assert.Equal("basic_puppy_ear", Worn("puppy_ear"));
		Assert.Contains("Character_Selection {pets: Open}", PsdkAnalyticsLog.Events);
		// Role_A and Role_C have no Lock child, so they are the free pets, while Role_B is a
		// locked one.
		Assert.All(new[] { GameButtonId.Role_A, GameButtonId.Role_C }, id => Assert.Null(SceneContent.FindButton(id).transform.Find("Lock")));

		Click(GameButtonId.Role_B);
		// Gives the mini store 0.6 seconds to open before its product is read.
		Host.RunFrames(Seconds(0.6f));
		Assert.Equal(GameStoreProductId.Pets, MiniStoreProduct().storeProductId);
		// While the store is open the picker's buttons are gone, and closing the store brings them
		// back with the puppy still chosen.
		Assert.Null(SceneContent.FindButton(GameButtonId.Role_B));
		Click(GameButtonId.Store_Close);
		Assert.NotNull(SceneContent.FindButton(GameButtonId.Role_B));
		Assert.Equal(PetType.Puppy, Pet.CurPetType);

		// Role_A picks the pony: the pet object is swapped, the puppy's ear slot is emptied, and
		// the category panel lists only the pony hair step.
		Click(GameButtonId.Role_A);
		Settle();
		Assert.Equal(PetType.Pony, Pet.CurPetType);
		Assert.Equal("pony", Pet.CurPetTrans.name);
		Assert.Equal("basic_pony_hair", Worn("pony_basichair"));
		Assert.Null(Worn("puppy_ear"));
		Assert.Equal(new[] { "pony_hair" }, Categories());
		Assert.Contains("Character_Selection {pets: Pony}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void BuyingPetsUnlocksEveryPetAndTheLockedItems()
	{
		StartPetHouse();
		// Here the Lock child exists but is inactive-or-active per purchase state, so the check
		// reads activeSelf rather than testing for null as for the free pets.
		Assert.True(SceneContent.FindButton(GameButtonId.Role_D).transform.Find("Lock").gameObject.activeSelf);
		Click(GameButtonId.Role_D);
		Host.RunFrames(Seconds(0.6f));
		// Paying sets GameData.PetsIsUnlock, which hides the Lock on every locked pet button.
		PayInMiniStore();
		Assert.True(GameData.SharedData.PetsIsUnlock);
		Assert.False(SceneContent.FindButton(GameButtonId.Role_D).transform.Find("Lock").gameObject.activeSelf);
		Click(GameButtonId.Role_D);
		Settle();
		Assert.Equal(PetType.Kitty, Pet.CurPetType);
		// SelectFace reopens the picker and Role_C goes back to the puppy, whose puppy_hat_002 is
		// locked in the other tests but unlocked after this purchase.
		Click(GameButtonId.SelectFace);
		Click(GameButtonId.Role_C);
		Settle();
		Assert.False(Icon("puppy_hat_002").Locked);
	}

	[Fact]
	public void ItemsGoOnAndOffClearTakesTheCategoryOffAndColourItemsShowTheirColours()
	{
		StartDressing();
		Assert.Equal(new[] { "puppy_hat" }, Categories());
		// Tapping an icon that is not worn puts it on; tapping it again takes it off.
		Tap(Icon("puppy_hat_001"));
		Assert.Equal("puppy_hat_001", Worn("puppy_hat"));
		// The worn hat's renderer must be a child of the current pet transform, so it follows the
		// pet when it turns or moves.
		Assert.Same(Pet.CurPetTrans, TallenorPetDressController.SharedController.mDressedSytleItemLinkedRenderers["puppy_hat"].transform.parent);
		Assert.Equal(new[] { "default", "pink", "blue" }, Colours());
		Tap(Icon("puppy_hat_001"));
		Assert.Null(Worn("puppy_hat"));
		Tap(Icon("puppy_hat_001"));
		// Clear empties only the current category's slot; the basic body stays on.
		TapClear();
		Assert.Null(Worn("puppy_hat"));
		Assert.Equal("basic_puppy_body", Worn("puppy_body"));
		Host.RunFrames(Seconds(0.5f));
		// GameObject.Find finds only active objects, so the colour bar is still active after Clear
		// and is only shrunk toward zero scale.
		Assert.True(GameObject.Find("colorButton").transform.localScale.x < 0.01f);

		Click(GameButtonId.Common_Next);
		Settle();
		// Next moves to the second step, which has the cloth and suit categories.
		Assert.Equal(new[] { "puppy_cloth", "puppy_suit" }, Categories());
		Tap(Icon("puppy_cloth_002"));
		// Two frames run after the tap before the slot and the colour bar are read; this cloth
		// shows no colour buttons.
		Host.RunFrames(2);
		Assert.Equal("puppy_cloth_002", Worn("puppy_cloth"));
		Assert.Empty(Colours());
	}

	[Fact]
	public void ASuitDressesAllItsPiecesOverTheBasicPartsAndComesOffAgain()
	{
		StartDressing();
		Click(GameButtonId.Common_Next);
		Settle();
		TapCategory("puppy_suit");
		Tap(Icon("puppy_suit_001"));
		// A suit fills several slots at once, cloth and hat here, under the suit's own item names,
		// while the basic body stays.
		Assert.Equal("puppy_suit_001_cloth", Worn("puppy_cloth"));
		Assert.Equal("puppy_suit_001_hat", Worn("puppy_hat"));
		Assert.Equal("basic_puppy_body", Worn("puppy_body"));
		// The suit also hides the pet's own ear and tail parts; taking the suit off empties its
		// slots and shows the ear again.
		Assert.False(PartShows("asset_puppy_ear"));
		Assert.False(PartShows("asset_puppy_tail"));
		Tap(Icon("puppy_suit_001"));
		Assert.Null(Worn("puppy_cloth"));
		Assert.True(PartShows("asset_puppy_ear"));
	}

	[Fact]
	public void APonySuitHidesTheBasicHairClearBringsItBackAndASingleItemTakesTheSuitOff()
	{
		StartPetHouse();
		Click(GameButtonId.Role_A);
		Settle();
		Click(GameButtonId.Common_Next);
		Settle();
		TapCategory("pony_suit");
		Tap(Icon("pony_suit_001"));
		// The pony suit puts a hair item into pony_hair and hides the basic hair part
		// asset_pony_hair_001_item_009.
		Assert.Equal("asset_pony_hair_001_item_003", Worn("pony_hair"));
		Assert.Equal("pony_suit_001_cloth", Worn("pony_cloth"));
		Assert.False(PartShows("asset_pony_hair_001_item_009"));

		Click(GameButtonId.Common_Back);
		Settle();
		// Back on the hair step, Clear takes the suit's hair off and the basic hair shows again.
		TapClear();
		Assert.Null(Worn("pony_hair"));
		Assert.True(PartShows("asset_pony_hair_001_item_009"));

		Click(GameButtonId.Common_Next);
		Settle();
		TapCategory("pony_suit");
		Tap(Icon("pony_suit_001"));
		Assert.False(PartShows("asset_pony_hair_001_item_009"));
		// Wearing a single cloth while the suit is on replaces the whole suit: the suit's hair
		// goes too, and only the basic body remains.
		TapCategory("pony_cloth");
		Tap(Icon("pony_cloth_001"));
		Assert.Equal("pony_cloth_001", Worn("pony_cloth"));
		Assert.Null(Worn("pony_hair"));
		Assert.Equal("basic_pony_body", Worn("pony_body"));
	}

	[Fact]
	public void ALockedItemUnlocksByARewardedAdElseOpensThePetsStore()
	{
		StartDressing();
		Assert.True(Icon("puppy_hat_002").Locked);
		// With no rewarded ad ready, a locked item opens the pets mini store and nothing is worn.
		Tap(Icon("puppy_hat_002"));
		Assert.Equal(GameStoreProductId.Pets, MiniStoreProduct().storeProductId);
		Click(GameButtonId.Store_Close);
		Assert.Null(Worn("puppy_hat"));

		// With an ad ready and marked as watched, the first tap only unlocks the item; a second
		// tap is needed to wear it.
		PsdkTestControl.SetRewardedAdReady(true);
		PsdkTestControl.SetNextRewardedAdWatched(true);
		Tap(Icon("puppy_hat_002"));
		Assert.False(Icon("puppy_hat_002").Locked);
		// The reward unlock is recorded under the item's icon name, with the icon_ prefix.
		Assert.True(TallenorPetDressController.SharedController.DressItemIsRewardUnlocked("icon_puppy_hat_002"));
		Tap(Icon("puppy_hat_002"));
		Assert.Equal("puppy_hat_002", Worn("puppy_hat"));
	}

	[Fact]
	public void TheThinkBubbleFollowsThePetsHeadAndLeadsToTheDownloadPopupWhoseButtonOpensThePetsApp()
	{
		StartDressing();
		// The think bubble can take up to 8 seconds to appear; one more frame runs so its position
		// has been updated before it is read.
		Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<GameUIPetThinkTool>().Length > 0, Seconds(8f)));
		Host.RunFrame();
		GameUIPetThinkTool bubble = Object.FindObjectsOfType<GameUIPetThinkTool>().Single();
		// The expected point is the pet's head plus the bubble's offset, scaled by the scene
		// root's x scale, so the offset grows and shrinks with zoom.
		Vector3 head = Pet.GetPetHeadTrans().position + bubble.offestPos * mController.SceneRootTrans.localScale.x;
		Assert.True(Vector3.Distance(head, bubble.transform.position) < 0.001f);
		Assert.Contains("Promo_Link {Impression: https://play.google.com/store/apps/details?id=com.zenmenia.cocopuppy}", PsdkAnalyticsLog.Events);

		// Confirm opens the download popup; its Download button opens exactly one link and logs
		// the accepted promo event.
		Click(GameButtonId.Role_Confirm);
		Assert.Equal("Puppy Salon", Object.FindObjectsOfType<UILabel>().Single(l => l.name == "Label_Title").text);
		Click(GameButtonId.Pet_Download);
		Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.zenmenia.cocopuppy" }, DeviceBrowser.OpenedUrls);
		Assert.Contains("Promo_Success {Accepted: tallenor_puppy}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void TappingAWornItemJumpsToItsStep()
	{
		StartDressing();
		Click(GameButtonId.Common_Next);
		Settle();
		TapCategory("puppy_suit");
		Tap(Icon("puppy_suit_001"));
		// The view's focus move after the suit goes on is allowed 2.1 seconds, so the item is
		// tapped where it now shows.
		Host.RunFrames(Seconds(2.1f));
		TapWorn("puppy_hat");
		Assert.Equal(new[] { "puppy_hat" }, Categories());
		// Icon buttons with no ItemData are left out, so only the hat step's real items are
		// compared.
		Assert.Equal(new[] { "puppy_hat_001", "puppy_hat_002" }, GameObject.FindWithTag("UIPanel_DressIcon").GetComponentsInChildren<GameUIDressIconSpriteButton>().Where(b => b.ItemData != null).Select(b => b.ItemData.itemInfo.name));
	}

	/// <summary>Taps what the pet wears in the slot, on the screen, and runs until the panels settle.</summary>
	void TapWorn(string pSlot)
	{
		// Uses the renderer that the dress controller links to the slot, that is, the item worn
		// there now.
		SkinnedMeshRenderer item = TallenorPetDressController.SharedController.mDressedSytleItemLinkedRenderers[pSlot];
		// The mesh bounds centre is in the mesh's local space; it is moved to world space and then
		// to the screen, and the depth is dropped for the tap position.
		Vector3 screen = Camera.main.WorldToScreenPoint(item.transform.TransformPoint(item.sharedMesh.bounds.center));
		FingerGestures.Raise(new TapGesture { Position = new Vector2(screen.x, screen.y) });
		Settle();
	}

	[Fact]
	public void TappingAWornItemOfAStepNotBuiltInThisVisitShowsThatStepsIcons()
	{
		StartDressing();
		Click(GameButtonId.Common_Next);
		Settle();
		// The cloth is put on in one visit. The test then goes back twice to leave for the map and
		// re-enters, so in the new visit the cloth step has not yet been shown when its worn item
		// is tapped.
		Tap(Icon("puppy_cloth_001"));
		Click(GameButtonId.Common_Back);
		Settle();
		Click(GameButtonId.Common_Back);
		WaitForMap();
		EnterPetHouse();
		Click(GameButtonId.Pet_SelectPetClose);
		Settle();
		TapWorn("puppy_cloth");
		Assert.Equal(new[] { "puppy_cloth", "puppy_suit" }, Categories());
		// Icons of the cloth step must have been built on the jump, not left over from the hat
		// step.
		Assert.Equal(new[] { "puppy_cloth_001", "puppy_cloth_002" }, Icons().Select(b => b.ItemData.itemInfo.name));
	}

	[Fact]
	public void DragTurnsAndMovesThePetAndPinchZoomsWithinItsLimits()
	{
		StartDressing();
		Transform content = mController.SceneRootTrans;
		float angle = Pet.CurPetTrans.localEulerAngles.y;
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, DeltaMove = new Vector2(10f, 2f) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = new Vector2(40f, 0f) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended });
		// A horizontal drag turns the pet 20 degrees against its direction; both angles are
		// wrapped so a crossing of 0/360 does not fail the three-place comparison.
		Assert.Equal(TallenorGlobalDefs.WrapAngle(angle - 20f), TallenorGlobalDefs.WrapAngle(Pet.CurPetTrans.localEulerAngles.y), 3);

		float height = content.position.y;
		// The Updated position is 20 pixels lower on the screen than the start, and the content's
		// world height must drop with it.
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = new Vector2(683f, 384f), DeltaMove = new Vector2(0f, 5f) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = new Vector2(683f, 364f) });
		Assert.True(content.position.y < height);

		FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Started });
		// Pinching is clamped: +100 stops at SceneContentScaleMaxRatio, and -200 stops at a scale
		// of 1 rather than going below it.
		FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = 100f });
		Assert.Equal(mController.SceneContentScaleMaxRatio, content.localScale.x, 3);
		FingerGestures.Raise(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = -200f });
		Assert.Equal(1f, content.localScale.x, 3);
	}

	[Fact]
	public void BackClosesThePickerThenStepsBackThenGoesToTheMap()
	{
		StartPetHouse();
		// The first back only closes the picker, and it must not request that the app quit.
		Back();
		Assert.False(Host.QuitRequested);
		Settle();
		Click(GameButtonId.Common_Next);
		Settle();
		Host.PressKey(KeyCode.Escape);
		Settle();
		// Escape on the second step returns to the first one; Escape there leaves for the map and
		// logs the back event.
		Assert.Equal(new[] { "puppy_hat" }, Categories());
		Host.PressKey(KeyCode.Escape);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		Assert.Contains("Back_to_Map {From_Scene: Pet_House}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void BackOverAnEmptyFirstStepGoesToTheMap()
	{
		StartMap();
		// Hidden before the pet house is entered, so the hat step is left out when the steps are
		// built and cloth becomes the first step.
		TallenorDressAssetManager.SharedManager.DressUICategoryData("puppy_hat").ShouldShowInPanel = false;
		EnterPetHouse();
		Click(GameButtonId.Pet_SelectPetClose);
		Settle();
		Assert.Equal(new[] { "puppy_cloth", "puppy_suit" }, Categories());
		// Back on what is now the first step goes straight to the map, since there is no shown
		// step before it.
		Click(GameButtonId.Common_Back);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
	}

	[Fact]
	public void PastTheLastStepThePetHouseGoesToTheDanceTheFirstTimeAndToThePhotoAfter()
	{
		StartDressing();
		Click(GameButtonId.Common_Next);
		Settle();
		Click(GameButtonId.Common_Next);
		// The first pass past the last step goes to the dance scene with GroomDress as its scene
		// id.
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameDanceSceneManager));
		WaitForScene(GameSceneId.GroomDress);
		Assert.Contains("Done {From_Scene: Pet_House}", PsdkAnalyticsLog.Events);

		// After Restart the same route goes to the photo scene instead, so whatever records that
		// the dance was seen survives Restart.
		Restart();
		StartDressing();
		Click(GameButtonId.Common_Next);
		Settle();
		Click(GameButtonId.Common_Next);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GamePhotoSceneManager));
		Assert.Equal(GameSceneId.Photo, mController.CurSceneId);
	}
}
