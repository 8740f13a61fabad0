/*
 * Drives the senior dress scene from the map and checks what it shows. Each test releases Dress01,
 * enters through the Dressup01 building, then clicks buttons or taps item icons. It reads back the
 * categories shown, the item worn in each category and the analytics events logged.
 */
using System.Linq;
using RenreRia.DressOrganization;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class SeniorDressTests : EngineTest
{
	/// <summary>Enters the senior dress scene, released, from the map's Dressup01 building.</summary>
	void StartSeniorDress()
	{
		// The release comes before StartMap, so the building is entered with the scene already
		// released.
		GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.Dress01 }, true);
		StartMap();
		EnterScene<GameSeniorDressSceneManager>(GameButtonId.Map_Dressup01);
		Settle();
	}

	[Fact]
	public void NextAndBackWalkTheSeniorStepsOverTheEmptyOneAndBackFromTheFirstGoesToTheMap()
	{
		StartSeniorDress();
		Assert.Equal(new[] { "dress", "suit" }, Categories());
		// Next skips the empty step between the dress/suit step and the shoes/accessory step, and
		// Back crosses it again in the other direction.
		Click(GameButtonId.Common_Next);
		Settle();
		Assert.Equal(new[] { "shoes", "accessory" }, Categories());
		Click(GameButtonId.Common_Back);
		Settle();
		Assert.Equal(new[] { "dress", "suit" }, Categories());
		// A second Back from the first step leaves the scene. RunUntil keeps stepping frames until
		// the map manager is current.
		Click(GameButtonId.Common_Back);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		Assert.Contains("Back_to_Map {From_Scene: Dress_Up_Senior}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void PastTheLastStepTheSceneGoesToTheRoleSceneEvenTheFirstTime()
	{
		StartSeniorDress();
		// The first-entry flag is still set here, yet Next past the last step still leads to the
		// Role scene.
		Assert.True(GameData.SharedData.IsFristEnterGroomDress);
		Click(GameButtonId.Common_Next);
		Settle();
		Click(GameButtonId.Common_Next);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameRoleSceneManager));
		Assert.Equal(GameSceneId.Role, mController.CurSceneId);
		Assert.Contains("Done {From_Scene: Dress_Up_Senior}", PsdkAnalyticsLog.Events);
		// After the switch, the pet's audio source plays at full volume. The lookup passes true,
		// so an inactive child is also found.
		Assert.Equal(1f, GamePetController.ShareController.CurPetRootTrans.GetComponentInChildren<AudioSource>(true).volume);
	}

	[Fact]
	public void TappingItemsDressesAndUndressesShoesIncludedAndEveryColourIsFree()
	{
		StartSeniorDress();
		Assert.Equal("dress_001", Worn("dress"));
		// Colour buttons come back in hierarchy order, so index 2 is the one named blue.
		GameDressColorButton[] colours = GameObject.Find("colorButton").GetComponentsInChildren<GameDressColorButton>();
		Assert.Equal(new[] { "default", "pink", "blue" }, colours.Select(c => c.mainColorName));
		Tap(colours[2]);
		// Blue sets the renderer linked to the worn dress to RGB (64, 128, 255).
		Assert.Equal(new Color(64f / 255f, 128f / 255f, 1f, 1f), TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["dress"].material.color);
		Tap(Icon("dress_002"));
		Assert.Equal("dress_002", Worn("dress"));
		// Tapping the worn item a second time takes it off and leaves the category empty.
		Tap(Icon("dress_002"));
		Assert.Null(Worn("dress"));

		Click(GameButtonId.Common_Next);
		Settle();
		Tap(Icon("shoes_001"));
		Assert.Equal("shoes_001", Worn("shoes"));
		Assert.True(Icon("shoes_001").selectTarget.gameObject.activeSelf);
		Tap(Icon("shoes_001"));
		Assert.Null(Worn("shoes"));
	}

	[Fact]
	public void AnItemThatIsNoStyleItemStaysInTheListWhenADressChangeRefreshesIt()
	{
		// The skin entry is added to the first dress pack before the scene starts, so the list is
		// built with it. It reuses dress_001's icon data, which makes it a list item that is not a
		// style item.
		TallenorDressCategoryItemPackData pack = TallenorDressAssetManager.SharedManager.DressUICategoryData("dress").CategoryItemPackDatas[0];
		TallenorDressIconCategoryItemData dress = pack.ItemDatas["dress_001"];
		pack.ItemDatas["skin_001"] = new TallenorDressSkinCategoryItemData {
			itemInfo = new TallenorDressSkinItemInfo { name = "skin_001", icon = dress.itemInfo.icon, iconInUiAtlas = dress.itemInfo.iconInUiAtlas },
			linkedIconPackBundleData = dress.linkedIconPackBundleData };
		StartSeniorDress();
		Tap(Icon("dress_002"));
		Assert.Equal("dress_002", Worn("dress"));
		Assert.True(Icon("dress_002").selectTarget.gameObject.activeSelf);
		Assert.NotNull(Icon("skin_001"));
	}

	[Fact]
	public void ALockedItemOpensTheDressesMiniStoreOrUnlocksByARewardedAd()
	{
		StartSeniorDress();
		Tap(Icon("dress_201"));
		// A locked item opens a mini store holding only the Dresses product. Closing that store
		// leaves dress_001 worn.
		Assert.Equal(GameStoreProductId.Dresses, Object.FindObjectsOfType<GameUIStoreProductSpriteButton>().Single().storeProductId);
		Click(GameButtonId.Store_Close);
		Assert.Equal("dress_001", Worn("dress"));

		// With a rewarded ad ready and the next one counted as watched, the first tap only unlocks
		// dress_201. A second tap wears it.
		PsdkTestControl.SetRewardedAdReady(true);
		PsdkTestControl.SetNextRewardedAdWatched(true);
		Tap(Icon("dress_201"));
		Assert.False(Icon("dress_201").Locked);
		Tap(Icon("dress_201"));
		Assert.Equal("dress_201", Worn("dress"));
	}
}
