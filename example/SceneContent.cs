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
		RegisterStore();
		RegisterSceneLockMask();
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

	/// <summary>
	/// The store: the full store with a button for each product, the mini store with its product's
	/// picture, title and button, both with close and restore, and the message popup.
	/// </summary>
	public static void RegisterStore()
	{
		GameObject store = Host.CreatePrefab("common_store");
		foreach (GameStoreProductId id in System.Enum.GetValues(typeof(GameStoreProductId)))
			ProductButton(store.transform, "Button - Product " + id).storeProductId = id;
		SpriteButton(store.transform, "Button - Close", GameButtonId.Store_Close);
		SpriteButton(store.transform, "Button - Restore", GameButtonId.Store_Restore);

		GameObject mini = Host.CreatePrefab("common_store_mini");
		GameUIPopupStoreProductContent content = Child(mini.transform, "Content").AddComponent<GameUIPopupStoreProductContent>();
		content.previewTexture = Child(content.transform, "Texture - Preview").AddComponent<UITexture>();
		content.titleLabel = Child(content.transform, "Label - Title").AddComponent<UILabel>();
		ProductButton(mini.transform, "Button - Buy");
		SpriteButton(mini.transform, "Button - Close", GameButtonId.Store_Close);
		SpriteButton(mini.transform, "Button - Restore", GameButtonId.Store_Restore);

		GameObject message = Host.CreatePrefab("common_store_message");
		Child(message.transform, "Label - Message").AddComponent<UILabel>();
		SpriteButton(message.transform, "Button - OK", GameButtonId.Store_Close);
	}

	/// <summary>The mask over a locked scene, with its map and store buttons.</summary>
	public static void RegisterSceneLockMask()
	{
		GameObject mask = Host.CreatePrefab("common_scene_lock_mask");
		mask.AddComponent<GameSceneLockMask>();
		SpriteButton(mask.transform, "Button - Map", GameButtonId.Common_Map);
		SpriteButton(mask.transform, "Button - Store", GameButtonId.Common_Store);
	}

	/// <summary>A product button with its price and title labels, found by their names.</summary>
	public static GameUIStoreProductSpriteButton ProductButton(Transform parent, string name)
	{
		GameUIStoreProductSpriteButton button = Button<GameUIStoreProductSpriteButton>(parent, name, Vector3.zero);
		Child(button.transform, "Label - Price").AddComponent<UILabel>();
		Child(button.transform, "Label - Title").AddComponent<UILabel>().gameObject.AddComponent<UILocalize>();
		return button;
	}
}
