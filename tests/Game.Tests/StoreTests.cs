/*
 * Drives the store from the map, the scene lock mask and the mini store, with StoreTestControl
 * deciding whether the next purchase is paid. Store events are recorded from StartOnTheMap on.
 * Products, message and mask are found by searching live objects, so results reflect what is on
 * screen after the frames run. Restart checks that unlocks persist to the next start.
 */
using System.Collections.Generic;
using System.Linq;
using RenreRia.DressOrganization;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;
using ZenmeNia.StoreLib;

public class StoreTests : EngineTest
{
	/// <summary>
	/// Holds the store events in order. The list is cleared at each StartOnTheMap, so events from
	/// before that start are dropped.
	/// </summary>
	readonly List<GameStoreController.EventState> mStoreEvents = new List<GameStoreController.EventState>();

	void StartOnTheMap()
	{
		LeaveTheTitle();
		WaitForScene(GameSceneId.Map);
		mStoreEvents.Clear();
		GameStoreController.SharedController.onStoreEvent += mStoreEvents.Add;
	}

	static GameUIStoreProductSpriteButton[] Products()
	{
		return Object.FindObjectsOfType(typeof(GameUIStoreProductSpriteButton)).Cast<GameUIStoreProductSpriteButton>().ToArray();
	}

	static GameUIStoreProductSpriteButton Product(GameStoreProductId id)
	{
		return Products().Single(p => p.storeProductId == id);
	}

	static string Message()
	{
		UILabel label = Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().FirstOrDefault(l => l.name == "Label - Message");
		// Returns null when no message label exists, so a dismissed message reads as null.
		return label != null ? label.text : null;
	}

	static GameSceneLockMask Mask()
	{
		// Returns null when no mask is present.
		return (GameSceneLockMask)Object.FindObjectOfType(typeof(GameSceneLockMask));
	}

	[Fact]
	public void StoreOpensFromTheStoreButtonWithEveryProductItsTitleAndPriceAndBackClosesIt()
	{
		StartOnTheMap();
		Click(GameButtonId.Map_Store);
		GameUIStoreProductSpriteButton[] products = Products();
		// There is one button per product id. Every price starts with $, and every title is
		// resolved text rather than a txt_ key.
		Assert.Equal(System.Enum.GetValues(typeof(GameStoreProductId)).Length, products.Length);
		Assert.All(products, p => Assert.StartsWith("$", p.priceLabel.text));
		Assert.All(products, p => Assert.DoesNotContain("txt_", p.titleLabel.text));
		Assert.Equal("$9.99", Product(GameStoreProductId.FullVersion).priceLabel.text);
		Assert.Equal("Spa", Product(GameStoreProductId.Spa).titleLabel.text);
		Assert.True(GameStoreController.SharedController.StoreIsProcessing);

		Back();
		Host.RunFrame();
		Assert.Empty(Products());
		Assert.False(Host.QuitRequested);
		// Back closes the store instead of quitting and raises exactly one Closed event.
		Assert.Equal(new[] { GameStoreController.EventState.Closed }, mStoreEvents);
		Assert.Equal(GameSceneId.Map, mController.CurSceneId);
	}

	[Fact]
	public void UnpaidChangesNothingAndTellsAPaidPurchaseObtainsItsContentsAndLastsToTheNextStart()
	{
		StartOnTheMap();
		Click(GameButtonId.Map_Store);
		UICamera.Click(Product(GameStoreProductId.Pets).gameObject);
		Host.RunFrame();
		// Without PayNextPurchase the purchase fails: a message shows, Pets stays locked and no
		// store event is raised. Back then dismisses the message but leaves the store open.
		Assert.Equal("The purchase was not completed.", Message());
		Assert.False(GameData.SharedData.PetsIsUnlock);
		Assert.Empty(mStoreEvents);
		Back();
		Assert.Null(Message());
		Assert.NotEmpty(Products());

		StoreTestControl.PayNextPurchase();
		UICamera.Click(Product(GameStoreProductId.Pets).gameObject);
		Host.RunFrame();
		// A paid Pets purchase unlocks pets only, and its price label changes to Unlocked.
		Assert.True(GameData.SharedData.PetsIsUnlock);
		Assert.Equal("Unlocked", Product(GameStoreProductId.Pets).priceLabel.text);
		Assert.False(GameData.SharedData.AdsIsRemoved);
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa));
		Assert.False(GameData.SharedData.IsAllContentsObtained());

		StoreTestControl.PayNextPurchase();
		GameUIStoreProductSpriteButton full = Product(GameStoreProductId.FullVersion);
		UICamera.Click(full.gameObject);
		Host.RunFrame();
		// Two BuySuccessful events are recorded, Pets first and then the full version.
		Assert.Equal(new[] { GameStoreController.EventState.BuySuccessful, GameStoreController.EventState.BuySuccessful }, mStoreEvents);
		Assert.Equal("Thank you for buying everything!", full.titleLabel.text);
		Assert.False(full.priceLabel.gameObject.activeSelf);

		Restart();
		StartOnTheMap();
		GameData data = GameData.SharedData;
		// After Restart the full version's contents are still obtained: every listed scene can be
		// entered and all four flags are set.
		Assert.True(new[] { GameSceneId.Dress01, GameSceneId.Spa, GameSceneId.Photo, GameSceneId.GroomDress }.All(data.IsSceneAllowEnter));
		Assert.True(data.AdsIsRemoved && data.PetsIsUnlock && data.ColorButtonLockRemoved && data.InvitationTimesLimitationIsReleased);
		Assert.False(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("princess"));
		Assert.True(data.IsAllContentsObtained());
	}

	[Fact]
	public void RestoreObtainsWhatWasBoughtAndTellsWhenNothingWas()
	{
		StartOnTheMap();
		Click(GameButtonId.Map_Store);
		Click(GameButtonId.Store_Restore);
		Assert.Equal("There is nothing to restore.", Message());
		Back();

		StoreTestControl.PayNextPurchase();
		UICamera.Click(Product(GameStoreProductId.Dresses).gameObject);
		Host.RunFrame();
		Assert.False(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("princess"));

		// Deleting PlayerPrefs wipes the saved purchase, so after the restart the princess pack is
		// locked again. Restore brings back the Dresses contents, which include the colour buttons
		// but not pets.
		PlayerPrefs.DeleteAll();
		Restart();
		StartOnTheMap();
		Assert.True(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("princess"));
		Assert.False(GameData.SharedData.ColorButtonLockRemoved);
		Click(GameButtonId.Map_Store);
		Click(GameButtonId.Store_Restore);
		Assert.False(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("princess"));
		Assert.True(GameData.SharedData.ColorButtonLockRemoved);
		Assert.False(GameData.SharedData.PetsIsUnlock);
		Assert.Equal("Unlocked", Product(GameStoreProductId.Dresses).priceLabel.text);
		// The list was cleared at the second start, so only the Restored event remains.
		Assert.Equal(new[] { GameStoreController.EventState.Restored }, mStoreEvents);
	}

	[Fact]
	public void LockedSceneShowsTheMaskWhoseMapGoesBackAndWhosePaidMiniStoreUnlocksTheScene()
	{
		StartOnTheMap();
		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa);
		Assert.True(Mask().SceneLockMaskIsProcessing);
		Assert.Contains("timed start SPA_duration_locked", PsdkAnalyticsLog.Events);
		Click(GameButtonId.Common_Map);
		WaitForScene(GameSceneId.Map);
		Assert.Null(Mask());

		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa);
		Click(GameButtonId.Common_Store);
		// While the mini store is open, the mask's map button does nothing and the scene stays
		// Spa.
		Click(GameButtonId.Common_Map);
		Assert.Equal(GameSceneId.Spa, mController.CurSceneId);
		UICamera.Click(Product(GameStoreProductId.Spa).gameObject);
		Host.RunFrame();
		Assert.Equal("The purchase was not completed.", Message());
		Back();
		Assert.NotNull(Mask());

		StoreTestControl.PayNextPurchase();
		UICamera.Click(Product(GameStoreProductId.Spa).gameObject);
		// Three frames let the paid purchase close the store and remove the mask, leaving the spa
		// open and released.
		Host.RunFrames(3);
		Assert.Null(Mask());
		Assert.Empty(Products());
		Assert.Contains("timed start SPA_duration_unlocked", PsdkAnalyticsLog.Events);
		Assert.Equal(GameSceneId.Spa, mController.CurSceneId);
		Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa));
	}

	[Fact]
	public void BackOnTheMaskClosesItsMiniStoreFirstThenGoesToTheMapAsItsMapButton()
	{
		StartOnTheMap();
		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa);
		Click(GameButtonId.Common_Store);
		// The first Back closes only the mini store. The second Back acts like the mask's map
		// button.
		Back();
		Assert.Empty(Products());
		Assert.NotNull(Mask());
		Assert.Equal(GameSceneId.Spa, mController.CurSceneId);
		Back();
		WaitForScene(GameSceneId.Map);
		Assert.Null(Mask());
	}

	[Fact]
	public void RestoreThatDoesNotReleaseTheSceneLeavesItMasked()
	{
		StoreTestControl.PayNextPurchase();
		StartOnTheMap();
		Click(GameButtonId.Map_Store);
		UICamera.Click(Product(GameStoreProductId.RemoveAds).gameObject);
		Host.RunFrame();
		Back();
		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa);
		GameSceneLockMask first = Mask();
		Click(GameButtonId.Common_Store);
		Click(GameButtonId.Store_Restore);
		Host.RunFrames(3);
		// Unity's == reports the destroyed first mask as null. A new mask is processing, because
		// the restored RemoveAds does not release the spa.
		Assert.True(first == null);
		Assert.True(Mask().SceneLockMaskIsProcessing);
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa));
	}

	[Fact]
	public void MiniStoreOfALockedItemShowsOnlyItsProduct()
	{
		StartOnTheMap();
		// The coroutine runs directly with Pets and shows a mini store holding just that product,
		// with its price, title and preview.
		mController.StartCoroutine(GameStoreController.SharedController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Pets, true));
		Host.RunFrame();
		GameUIStoreProductSpriteButton product = Products().Single();
		Assert.Equal(GameStoreProductId.Pets, product.storeProductId);
		Assert.Equal("$1.99", product.priceLabel.text);
		GameUIPopupStoreProductContent content = (GameUIPopupStoreProductContent)Object.FindObjectOfType(typeof(GameUIPopupStoreProductContent));
		Assert.Equal("All Pets", content.titleLabel.text);
		Assert.Equal("store_preview_pets", content.previewTexture.mainTexture.name);
		Click(GameButtonId.Store_Close);
		Assert.Empty(Products());
		Assert.Equal(new[] { GameStoreController.EventState.Closed }, mStoreEvents);
	}
}
