using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// Unity's part: builds in code the objects of the first scene (the main controller's object and
/// its roots) and registers the prefabs of the scenes this host holds, with just the objects and
/// components the game looks up.
/// </summary>
public static class SceneContent
{
	/// <summary>Builds the first scene and registers the scenes held, then runs the first frame.</summary>
	public static GameMainController StartGame()
	{
		RegisterTransition();
		RegisterPets();
		RegisterTitle();
		RegisterDress();
		GameMainController controller = BuildMainController();
		Host.RunFrame();
		return controller;
	}

	public static GameMainController BuildMainController()
	{
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		cameraObject.transform.position = new Vector3(0f, 1f, -10f);

		GameObject root = new GameObject("Game Main Controller");
		root.SetActive(false);
		GameMainController controller = root.AddComponent<GameMainController>();
		controller.screenRootTrans = Child(root.transform, "Screen Root").transform;
		controller.sceneUIRootTrans = Child(root.transform, "UI Root (2D)").transform;
		controller.sceneUIRootTrans.gameObject.AddComponent<Camera>();
		controller.sceneUIRootTrans.gameObject.AddComponent<UICamera>();
		controller.sceneBackgroundRootTrans = Child(root.transform, "Scene Background Root").transform;
		GameObject contentRoot = Child(root.transform, "Scene Content Root");
		contentRoot.tag = "Scene_Content_Root";
		controller.sceneRootTrans = contentRoot.transform;
		controller.sceneCharacterRootTrans = Child(contentRoot.transform, "Character Root").transform;
		controller.sceneCharacterRootTrans.gameObject.AddComponent<WindowAutoYaw>().uiCamera = cameraObject.GetComponent<Camera>();
		GameObject character = Child(controller.sceneCharacterRootTrans, "doll");
		character.tag = "Player";
		character.AddComponent<Animation>();
		character.AddComponent<TallenorRoleIdleAnimationPlayer>();
		controller.sceneCharacterTrans = character.transform;
		root.SetActive(true);
		return controller;
	}

	/// <summary>The pets' models, with their sound and idle animation.</summary>
	public static void RegisterPets()
	{
		foreach (string pet in new[] { "pony", "bunny", "puppy", "kitty" })
		{
			GameObject model = Host.CreatePrefab("PetHouse/" + pet);
			model.AddComponent<Animation>();
			model.AddComponent<TallenorRoleIdleAnimationPlayer>();
			Child(model.transform, "sound").AddComponent<AudioSource>();
		}
	}

	/// <summary>The scene transition: an animation that covers the screen, then uncovers it.</summary>
	public static void RegisterTransition()
	{
		GameObject transition = Host.CreatePrefab("common_scene_transition");
		Animation anim = transition.AddComponent<Animation>();
		foreach (string clip in new[] { "transition_in", "transition_idle", "transition_out" })
			anim.AddClip(new AnimationClip { name = clip, length = 0.4f }, clip);
		transition.AddComponent<UITexture>();
	}

	/// <summary>The title scene: its manager, and its UI with the background and the buttons.</summary>
	public static void RegisterTitle()
	{
		GameObject ui = Host.CreatePrefab("ui_root_main");
		Child(ui.transform, "BackGround").AddComponent<UITexture>();
		GameUISwitchSpriteIDButton music = Button<GameUISwitchSpriteIDButton>(ui.transform, "Button - Music", new Vector3(400f, 300f, 0f));
		music.buttonId = GameButtonId.Common_Music;
		music.contentData.onSprite = "btn_music_on";
		music.contentData.offSprite = "btn_music_off";
		music.gameObject.AddComponent<UIPlaySound>();
		GameUISpriteIDButton start = SpriteButton(ui.transform, "Button - Start", GameButtonId.Main_Start);
		start.gameObject.AddComponent<TallenorUITransitionPlayer>();
		SpriteButton(ui.transform, "Button - Contest", GameButtonId.Main_Contest).transform.localPosition = new Vector3(-400f, 300f, 0f);
		SpriteButton(ui.transform, "Button - For Parents", GameButtonId.Main_ForParents);
		SpriteButton(ui.transform, "Button - More Games", GameButtonId.Main_MoreGame);
		SpriteButton(ui.transform, "Button - Facebook", GameButtonId.Main_Facebook);

		GameObject manager = Host.CreatePrefab("GameMainSceneManager");
		manager.AddComponent<AudioSource>();
		manager.AddComponent<GameMainSceneManager>().uiRootPrefab = ui;
	}

	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	public static T Button<T>(Transform parent, string name, Vector3 position) where T : Component
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = position;
		UISprite sprite = go.AddComponent<UISprite>();
		T button = go.AddComponent<T>();
		if (button is TallenorUISpriteButton spriteButton) spriteButton.target = sprite;
		if (button is TallenorUISwitchSpriteButton switchButton) switchButton.target = sprite;
		return button;
	}

	public static GameUISpriteIDButton SpriteButton(Transform parent, string name, GameButtonId id)
	{
		GameUISpriteIDButton button = Button<GameUISpriteIDButton>(parent, name, Vector3.zero);
		button.buttonId = id;
		return button;
	}

	/// <summary>The active button with the id, under any root; null when none shows.</summary>
	public static GameObject FindButton(GameButtonId id)
	{
		foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour)))
			if (o is IGameUIButtonIdentifier button && button.ButtonId == id) return ((Component)o).gameObject;
		return null;
	}

	/// <summary>The items' models of the dress catalogue (pack/model), each a renderer with its texture.</summary>
	public static readonly string[] DressItemModels = {
		"basic/hair_001", "basic/hair_002", "basic/dress_001", "basic/dress_002", "basic/shoes_001", "basic/earrings_001",
		"basic/necklace_001", "party/dress_101", "party/shoes_101", "princess/dress_201", "princess/hair_201", "winter/bag_001" };

	/// <summary>
	/// The dress scene: its manager with the prefabs of its buttons, its UI (the category and icon
	/// panels with their grids, Back and Next, the colour buttons' place), the items' models, and
	/// the colour-button controller, which lives in the first scene.
	/// </summary>
	public static void RegisterDress()
	{
		foreach (string item in DressItemModels)
		{
			GameObject model = Host.CreatePrefab(item);
			model.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { mainTexture = new Texture2D(4, 4) { name = model.name } };
		}

		GameObject ui = Host.CreatePrefab("ui_root_dress");
		GameObject categoryTransition = Child(ui.transform, "Panel - Dress Category");
		categoryTransition.AddComponent<TallenorUITransitionPlayer>();
		categoryTransition.AddComponent<GameSceneContentAutoEvade>();
		GameObject categoryPanel = Child(categoryTransition.transform, "Panel");
		categoryPanel.tag = "UIPanel_DressCategory";
		categoryPanel.AddComponent<UIPanel>();
		Child(categoryPanel.transform, "Grid").AddComponent<UIGrid>();
		GameObject iconPanel = Child(ui.transform, "Panel - Dress Icon");
		iconPanel.tag = "UIPanel_DressIcon";
		iconPanel.AddComponent<TallenorUITransitionPlayer>();
		iconPanel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 240f, 600f);
		iconPanel.AddComponent<UIScrollView>();
		UIGrid iconGrid = Child(iconPanel.transform, "Grid").AddComponent<UIGrid>();
		iconGrid.maxPerLine = 2;
		iconGrid.cellHeight = 120f;
		SpriteButton(ui.transform, "Button - Back", GameButtonId.Common_Back);
		SpriteButton(ui.transform, "Button - Next", GameButtonId.Common_Next);
		Child(ui.transform, "colorButton");

		GameObject categoryButton = Host.CreatePrefab("dress_category_button");
		GameUIDressCategoryFrameSpriteButton category = categoryButton.AddComponent<GameUIDressCategoryFrameSpriteButton>();
		category.target = categoryButton.AddComponent<UISprite>();
		category.frameTarget = Child(categoryButton.transform, "Frame").AddComponent<UISprite>();

		GameObject iconItem = Host.CreatePrefab("dress_icon_item");
		GameUIDressIconSpriteButton icon = iconItem.AddComponent<GameUIDressIconSpriteButton>();
		icon.target = iconItem.AddComponent<UISprite>();
		iconItem.AddComponent<BoxCollider>();
		icon.backgroundTarget = Child(iconItem.transform, "Background").AddComponent<UISprite>();
		icon.selectTarget = Child(iconItem.transform, "Select").AddComponent<UISprite>();
		icon.lockTarget = Child(iconItem.transform, "Lock").AddComponent<UISprite>();
		icon.getFreeTarget = Child(iconItem.transform, "Get Free").AddComponent<UISprite>();
		icon.newTarget = Child(iconItem.transform, "New").AddComponent<UISprite>();

		GameObject clearItem = Host.CreatePrefab("dress_icon_clear");
		GameUIDressIconSpriteButton clear = clearItem.AddComponent<GameUIDressIconSpriteButton>();
		clear.target = clearItem.AddComponent<UISprite>();
		clear.contentData.normalSprite = clear.contentData.selectedSprite = "dress_icon_clear";

		GameObject emptyItem = Host.CreatePrefab("dress_icon_empty");
		emptyItem.AddComponent<UISprite>();

		GameObject manager = Host.CreatePrefab("GameDressSceneManager");
		GameDressSceneManager dress = manager.AddComponent<GameDressSceneManager>();
		dress.uiRootPrefab = ui;
		dress.uiCategoryButtonObjectPrefab = categoryButton;
		dress.uiIconItemObjectPrefab = iconItem;
		dress.uiIconClearItemObjectPrefab = clearItem;
		dress.uiIconItemEmptyObjectPrefab = emptyItem;

		GameObject colorButton = Host.CreatePrefab("dress_color_button");
		colorButton.AddComponent<GameDressColorButton>().target = colorButton.AddComponent<UISprite>();
		new GameObject("Icon Color Button Controller").AddComponent<GameIconColorButtonController>().IconColorBtnPerfab = colorButton;
	}
}
