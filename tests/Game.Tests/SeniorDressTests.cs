using System.Linq;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class SeniorDressTests : EngineTest
{
	GameMainController mController;

	/// <summary>Enters the senior dress scene, released, from the map's Dressup01 building.</summary>
	void StartSeniorDress()
	{
		PlayerPrefs.SetInt("FirstInvitation", 0);
		GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.Dress01 }, true);
		mController = SceneContent.StartGame();
		Assert.True(Host.RunUntil(() => mController.CurSceneManager != null && mController.CurSceneManager.CurrSceneStatus == SceneStatus.ScenePlay));
		Click(GameButtonId.Main_Start);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager && mController.SceneSwitchTransitionFinished));
		Host.RunFrames(Seconds(0.5f));
		Click(GameButtonId.Map_Dressup01);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameSeniorDressSceneManager));
		Settle();
	}

	/// <summary>Runs until both panels show again and the view has focused.</summary>
	static void Settle()
	{
		Assert.True(Host.RunUntil(() => GameObject.FindWithTag("UIPanel_DressIcon") != null
			&& GameObject.FindWithTag("UIPanel_DressIcon").FindInParents<TallenorUITransitionPlayer>().IsShowed
			&& GameObject.FindWithTag("UIPanel_DressCategory").FindInParents<TallenorUITransitionPlayer>().IsShowed));
		Host.RunFrames(Seconds(2.1f));
	}

	static void Click(GameButtonId pId)
	{
		UICamera.Click(SceneContent.FindButton(pId));
		Host.RunFrame();
	}

	static string[] Categories()
	{
		return GameObject.FindWithTag("UIPanel_DressCategory").GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>().Select(b => b.ItemData.Name).ToArray();
	}

	static GameUIDressIconSpriteButton Icon(string pItemName)
	{
		return GameObject.FindWithTag("UIPanel_DressIcon").GetComponentsInChildren<GameUIDressIconSpriteButton>().Single(b => b.ItemData != null && b.ItemData.itemInfo.name == pItemName);
	}

	static void Tap(Component pWidget)
	{
		UICamera.Click(pWidget.gameObject);
		Host.RunFrames(2);
	}

	static string Worn(string pSlot)
	{
		SkinnedMeshRenderer linked;
		return TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.TryGetValue(pSlot, out linked) ? linked.name : null;
	}

	[Fact]
	public void NextAndBackWalkTheSeniorStepsOverTheEmptyOneAndBackFromTheFirstGoesToTheMap()
	{
		StartSeniorDress();
		Assert.Equal(new[] { "dress", "suit" }, Categories());
		Click(GameButtonId.Common_Next);
		Settle();
		Assert.Equal(new[] { "shoes", "accessory" }, Categories());
		Click(GameButtonId.Common_Back);
		Settle();
		Assert.Equal(new[] { "dress", "suit" }, Categories());
		Click(GameButtonId.Common_Back);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		Assert.Contains("Back_to_Map {From_Scene: Dress_Up_Senior}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void PastTheLastStepTheSceneGoesToTheRoleSceneEvenTheFirstTime()
	{
		StartSeniorDress();
		Assert.True(GameData.SharedData.IsFristEnterGroomDress);
		Click(GameButtonId.Common_Next);
		Settle();
		Click(GameButtonId.Common_Next);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameRoleSceneManager));
		Assert.Equal(GameSceneId.Role, mController.CurSceneId);
		Assert.Contains("Done {From_Scene: Dress_Up_Senior}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void TappingItemsDressesAndUndressesShoesIncludedAndEveryColourIsFree()
	{
		StartSeniorDress();
		Assert.Equal("dress_001", Worn("dress"));
		GameDressColorButton[] colours = GameObject.Find("colorButton").GetComponentsInChildren<GameDressColorButton>();
		Assert.Equal(new[] { "default", "pink", "blue" }, colours.Select(c => c.mainColorName));
		Tap(colours[2]);
		Assert.Equal(new Color(64f / 255f, 128f / 255f, 1f, 1f), TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["dress"].material.color);
		Tap(Icon("dress_002"));
		Assert.Equal("dress_002", Worn("dress"));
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
	public void ALockedItemOpensTheDressesMiniStoreOrUnlocksByARewardedAd()
	{
		StartSeniorDress();
		Tap(Icon("dress_201"));
		Assert.Equal(GameStoreProductId.Dresses, Object.FindObjectsOfType<GameUIStoreProductSpriteButton>().Single().storeProductId);
		Click(GameButtonId.Store_Close);
		Assert.Equal("dress_001", Worn("dress"));

		PsdkTestControl.SetRewardedAdReady(true);
		PsdkTestControl.SetNextRewardedAdWatched(true);
		Tap(Icon("dress_201"));
		Assert.False(Icon("dress_201").Locked);
		Tap(Icon("dress_201"));
		Assert.Equal("dress_201", Worn("dress"));
	}
}
