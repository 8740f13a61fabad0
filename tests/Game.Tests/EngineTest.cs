using System;
using System.Linq;
using System.Reflection;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine stand-in afresh and fails on an exception the engine logged. The helpers that
/// several test files share live here: starting the game and going through the title and the map into a scene,
/// clicking and back, the panels of the dress-style scenes, the mini store and the face's canvas.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected GameMainController mController;

	protected EngineTest()
	{
		Restart();
		PlayerPrefs.DeleteAll();
		ZenmeNia.StoreLib.StoreTestControl.Reset();
	}

	public virtual void Dispose()
	{
		Exception[] logged = Host.Exceptions.ToArray();
		Host.Reset();
		if (logged.Length > 0) throw new AggregateException("the game logged exceptions", logged);
	}

	/// <summary>A new start of the player: objects and the game's singletons go, PlayerPrefs stay.</summary>
	protected static void Restart()
	{
		Host.Reset();
		foreach (Type type in typeof(GameData).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral) field.SetValue(null, null);
	}

	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	protected static int Seconds(float seconds) { return (int)Math.Ceiling(seconds / Time.Step); }

	/// <summary>Clicks the button with the id and runs a frame (or the frames asked).</summary>
	protected static void Click(GameButtonId pId, int pFrames = 1)
	{
		UICamera.Click(SceneContent.FindButton(pId));
		Host.RunFrames(pFrames);
	}

	/// <summary>Presses the back key and runs a frame.</summary>
	protected static void Back()
	{
		Host.PressKey(KeyCode.Escape);
		Host.RunFrame();
	}

	/// <summary>Clicks the widget and runs two frames (or the frames asked).</summary>
	protected static void Tap(Component pWidget, int pFrames = 2)
	{
		UICamera.Click(pWidget.gameObject);
		Host.RunFrames(pFrames);
	}

	/// <summary>Starts the game and runs until the title plays, or with pUntilStartShows until its Start button shows.</summary>
	protected void StartGame(bool pUntilStartShows = false)
	{
		mController = SceneContent.StartGame();
		if (pUntilStartShows) Assert.True(Host.RunUntil(() => SceneContent.FindButton(GameButtonId.Main_Start) != null));
		else Assert.True(Host.RunUntil(() => mController.CurSceneManager != null && mController.CurSceneManager.CurrSceneStatus == SceneStatus.ScenePlay));
	}

	/// <summary>Starts the game and lets the title play for half a second.</summary>
	protected void StartTitle()
	{
		StartGame();
		Host.RunFrames(Seconds(0.5f));
	}

	/// <summary>Starts the game, the first invitation done unless told, and clicks Start on the title: the map is on its way.</summary>
	protected void LeaveTheTitle(bool pFirstInvitationDone = true, bool pUntilStartShows = false)
	{
		if (pFirstInvitationDone) PlayerPrefs.SetInt("FirstInvitation", 0);
		StartGame(pUntilStartShows);
		Click(GameButtonId.Main_Start);
	}

	/// <summary>Runs until the map has come and its switch has finished, and half a second more.</summary>
	protected void WaitForMap()
	{
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager && mController.SceneSwitchTransitionFinished));
		Host.RunFrames(Seconds(0.5f));
	}

	/// <summary>From the title to the map, the first invitation done unless told.</summary>
	protected void StartMap(bool pFirstInvitationDone = true, bool pUntilStartShows = false)
	{
		LeaveTheTitle(pFirstInvitationDone, pUntilStartShows);
		WaitForMap();
	}

	/// <summary>Clicks the map's building and runs until the scene's manager has come (and, with pSwitchFinished, its switch has finished).</summary>
	protected void EnterScene<T>(GameButtonId pBuilding, bool pSwitchFinished = false) where T : GameSceneManagerBase
	{
		Click(pBuilding);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is T && (!pSwitchFinished || mController.SceneSwitchTransitionFinished)));
	}

	/// <summary>Runs until the scene with the id plays and its switch has finished, and half a second more.</summary>
	protected void WaitForScene(GameSceneId pId, int pMaxFrames = 3000)
	{
		Assert.True(Host.RunUntil(() => mController.CurSceneId == pId && mController.SceneSwitchTransitionFinished
			&& mController.CurSceneManager.CurrSceneStatus == SceneStatus.ScenePlay, pMaxFrames));
		Host.RunFrames(Seconds(0.5f));
	}

	/// <summary>The tag of the dress-style scene's panel of item icons.</summary>
	protected virtual string IconPanelTag { get { return "UIPanel_DressIcon"; } }

	/// <summary>The tag of the dress-style scene's panel of categories.</summary>
	protected virtual string CategoryPanelTag { get { return "UIPanel_DressCategory"; } }

	/// <summary>The controller that dresses the scene's character.</summary>
	protected virtual TallenorDressController DressController { get { return TallenorDressController.SharedController; } }

	/// <summary>Runs until both panels show again and the view has focused.</summary>
	protected virtual void Settle()
	{
		Assert.True(Host.RunUntil(() => GameObject.FindWithTag(IconPanelTag) != null && Transition(IconPanelTag).IsShowed && Transition(CategoryPanelTag).IsShowed));
		Host.RunFrames(Seconds(2.1f));
	}

	protected static TallenorUITransitionPlayer Transition(string pTag)
	{
		return TallenorGlobalDefs.FindInParents<TallenorUITransitionPlayer>(GameObject.FindWithTag(pTag));
	}

	protected GameUIDressCategoryFrameSpriteButton[] CategoryButtons()
	{
		return GameObject.FindWithTag(CategoryPanelTag).GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
	}

	protected string[] Categories()
	{
		return CategoryButtons().Select(b => b.ItemData.Name).ToArray();
	}

	/// <summary>Taps the category and runs until the panels settle.</summary>
	protected void TapCategory(string pName)
	{
		UICamera.Click(CategoryButtons().Single(b => b.ItemData.Name == pName).gameObject);
		Settle();
	}

	protected GameUIDressIconSpriteButton[] Icons()
	{
		return GameObject.FindWithTag(IconPanelTag).GetComponentsInChildren<GameUIDressIconSpriteButton>().Where(b => b.ItemData != null).ToArray();
	}

	protected GameUIDressIconSpriteButton Icon(string pItemName)
	{
		return Icons().Single(b => b.ItemData.itemInfo.name == pItemName);
	}

	/// <summary>Taps the panel's clear button and runs two frames.</summary>
	protected static void TapClear()
	{
		UICamera.Click(GameObject.Find("__Clear"));
		Host.RunFrames(2);
	}

	/// <summary>The name of what the character wears in the slot; null when nothing.</summary>
	protected string Worn(string pSlot)
	{
		SkinnedMeshRenderer linked;
		return DressController.mDressedSytleItemLinkedRenderers.TryGetValue(pSlot, out linked) ? linked.name : null;
	}

	/// <summary>The product of the mini store that shows; null when none.</summary>
	protected static GameUIStoreProductSpriteButton MiniStoreProduct()
	{
		return UnityEngine.Object.FindObjectsOfType<GameUIStoreProductSpriteButton>().SingleOrDefault();
	}

	/// <summary>Buys the mini store's product, paid by the billing stand-in.</summary>
	protected static void PayInMiniStore()
	{
		ZenmeNia.StoreLib.StoreTestControl.PayNextPurchase();
		UICamera.Click(MiniStoreProduct().gameObject);
		Host.RunFrames(2);
	}

	/// <summary>Buys the Dresses product in its mini store, paid by the billing stand-in.</summary>
	protected void BuyDresses()
	{
		mController.StartCoroutine(GameStoreController.SharedController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
		Host.RunFrames(2);
		PayInMiniStore();
	}

	/// <summary>Where a point of the face's texture is on the screen.</summary>
	protected static Vector2 FaceOnScreen(float pU, float pV)
	{
		BoxCollider face = TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["face"].GetComponent<BoxCollider>();
		Vector3 local = face.center + Vector3.Scale(face.size, new Vector3(pU - 0.5f, pV - 0.5f, 0f));
		return Camera.main.WorldToScreenPoint(face.transform.TransformPoint(local));
	}

	/// <summary>The face's makeup canvas at a point of its texture.</summary>
	protected static Color Face(float pU, float pV)
	{
		Texture2D canvas = (Texture2D)TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["face"].material.GetTexture("_DetailTex3");
		return canvas.GetPixel((int)(pU * canvas.width), (int)(pV * canvas.height));
	}
}
