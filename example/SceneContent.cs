using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using TallenorPlay;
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
		RegisterMap();
		RegisterDress();
		RegisterSeniorDress();
		RegisterScreenshotCapture();
		RegisterRole();
		RegisterPetHouse();
		RegisterMakeup();
		RegisterSpa();
		GameMainController controller = BuildMainController();
		RegisterPhoto(controller);
		RegisterDance(controller);
		Host.RunFrame();
		return controller;
	}

	public static GameMainController BuildMainController()
	{
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>().cullingMask = ~(1 << UILayer | 1 << MailLayer);
		cameraObject.transform.position = new Vector3(0f, 1f, -10f);

		GameObject root = new GameObject("Game Main Controller");
		root.SetActive(false);
		GameMainController controller = root.AddComponent<GameMainController>();
		controller.screenRootTrans = Child(root.transform, "Screen Root").transform;
		controller.sceneUIRootTrans = Child(root.transform, "UI Root (2D)").transform;
		controller.sceneUIRootTrans.gameObject.layer = UILayer;
		Camera uiCamera = controller.sceneUIRootTrans.gameObject.AddComponent<Camera>();
		uiCamera.cullingMask = 1 << UILayer;
		uiCamera.orthographicSize = Screen.height / 2f;
		controller.sceneUIRootTrans.gameObject.AddComponent<UICamera>();
		GameObject contentRoot = Child(root.transform, "Scene Content Root");
		contentRoot.tag = "Scene_Content_Root";
		controller.sceneRootTrans = contentRoot.transform;
		controller.sceneBackgroundRootTrans = Child(contentRoot.transform, "Scene Background Root").transform;
		controller.sceneCharacterRootTrans = Child(contentRoot.transform, "Character Root").transform;
		controller.sceneCharacterRootTrans.gameObject.AddComponent<WindowAutoYaw>().uiCamera = cameraObject.GetComponent<Camera>();
		GameObject character = Child(controller.sceneCharacterRootTrans, "doll");
		character.tag = "Player";
		character.AddComponent<Animation>();
		character.AddComponent<TallenorRoleIdleAnimationPlayer>();
		character.AddComponent<GameFaceController>();
		controller.sceneCharacterTrans = character.transform;
		BuildScreenMasks(controller);
		root.SetActive(true);
		return controller;
	}

	/// <summary>The pets' models, with their sound and idle animation, their bones down to the head, and the basic parts a suit hides.</summary>
	public static void RegisterPets()
	{
		foreach (string pet in new[] { "pony", "bunny", "puppy", "kitty" })
		{
			GameObject model = Host.CreatePrefab("PetHouse/" + pet);
			model.AddComponent<Animation>();
			model.AddComponent<TallenorRoleIdleAnimationPlayer>();
			Child(model.transform, "sound").AddComponent<AudioSource>();
			string[] parts = pet == "pony" ? new[] { "Horse001Pelvis/Horse001Spine1/Horse001Neck4", "asset_pony_hair_001_item_009" }
				: pet == "puppy" ? new[] { "puppy/puppy Pelvis/puppy Head", "asset_puppy_ear", "asset_puppy_tail" }
				: new[] { "Bip001/Bip001 Pelvis/Bip001 Head", "asset_" + pet + "_ear", "asset_" + pet + "_tail" };
			foreach (string path in parts)
			{
				Transform part = model.transform;
				foreach (string name in path.Split('/')) part = part.Find(name) ?? Child(part, name).transform;
			}
		}
	}

	/// <summary>The scene transition: an animation that covers the screen, then uncovers it.</summary>
	public static void RegisterTransition()
	{
		GameObject transition = Host.CreatePrefab("common_scene_transition");
		Clips(transition, 0.4f, "transition_in", "transition_idle", "transition_out");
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

	/// <summary>A scene's manager: a prefab named as its type, with the scene's UI.</summary>
	static T Manager<T>(GameObject ui) where T : GameSceneManagerBase
	{
		T manager = Host.CreatePrefab(typeof(T).Name).AddComponent<T>();
		manager.uiRootPrefab = ui;
		return manager;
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

	// The layers of the UI and of the mail bird, each seen by its own camera (pixels as world units).
	public const int UILayer = 5;
	public const int MailLayer = 8;

	/// <summary>Over the screen: the mask that dims it and takes the touches, and the gesture prompt.</summary>
	public static void BuildScreenMasks(GameMainController controller)
	{
		GameObject mask = Child(controller.screenRootTrans, "Screen Mask");
		BoxCollider collider = mask.AddComponent<BoxCollider>();
		collider.size = new Vector3(Screen.width, Screen.height, 1f);
		collider.enabled = false;
		controller.mainScreenMask = mask.AddComponent<TallenorUIScreenMask>();
		controller.mainScreenMask.maskWidget = mask.AddComponent<UITexture>();
		controller.mainScreenMask.maskWidget.color = Color.clear;
		controller.gesturePromptTrans = Child(controller.screenRootTrans, "Gesture Prompt").transform;
		foreach (TallenorGestureType gesture in new[] { TallenorGestureType.Drag, TallenorGestureType.Pinch })
			Child(controller.gesturePromptTrans, gesture.ToString()).AddComponent<UISprite>();
	}

	/// <summary>
	/// The map: its manager with the invitation controller, the map to pan with its buildings, the
	/// mail bird, the invitation popup and the rate-us popup.
	/// </summary>
	public static void RegisterMap()
	{
		GameObject ui = Host.CreatePrefab("ui_root_map");
		GameObject map = Child(ui.transform, "Map");
		map.layer = UILayer;
		map.AddComponent<TallenorUITransitionPlayer>();
		Child(map.transform, "BackGround").AddComponent<UITexture>().SetDimensions(1366, 768);
		float x = -500f;
		foreach (GameButtonId id in new[] { GameButtonId.Map_SPA, GameButtonId.Map_Makeup, GameButtonId.Map_Dressup, GameButtonId.Map_Dressup01, GameButtonId.Map_Dance, GameButtonId.Map_Photo, GameButtonId.Map_Store })
		{
			GameUISpriteIDButton building = SpriteButton(map.transform, "Button - " + id, id);
			building.transform.localPosition = new Vector3(x += 150f, id == GameButtonId.Map_Dance ? 100f : -100f, 0f);
			Child(building.transform, "Frame Anim").AddComponent<UISprite>().gameObject.AddComponent<GameUIMapFrameAnimManager>();
		}
		Child(map.transform.Find("Button - Map_Dance"), "CardPosition");
		SpriteButton(map.transform, "Button - Role", GameButtonId.Map_Role).transform.localPosition = new Vector3(-300f, 250f, 0f);
		SpriteButton(map.transform, "Button - Pet House", GameButtonId.Map_PetHouse).transform.localPosition = new Vector3(300f, 250f, 0f);
		SpriteButton(map.transform, "Button - Phone News", GameButtonId.Map_PhoneNews);
		SpriteButton(ui.transform, "Button - Player Choose", GameButtonId.Map_PlayerChoose).transform.localPosition = new Vector3(-600f, 320f, 0f);
		SpriteButton(ui.transform, "Button - For Parents", GameButtonId.Main_ForParents).transform.localPosition = new Vector3(600f, 320f, 0f);

		GameMapSceneManager mapManager = Manager<GameMapSceneManager>(ui);
		mapManager.birdAndMail = BirdAndMail();
		GameInvitationController invitation = mapManager.gameObject.AddComponent<GameInvitationController>();
		invitation.remainTimePrefab = Host.CreatePrefab("map_remain_time");
		Child(invitation.remainTimePrefab.transform, "Label").AddComponent<UILabel>();
		invitation.dailyPresentObjectPrefab = Host.CreatePrefab("map_invitation_present");
		invitation.dailyPresentObjectPrefab.AddComponent<AudioSource>();
		invitation.dailyPresentObjectPrefab.AddComponent<GameInvitationPresent>().popupObjectPrefab = InvitationPopup();

		GameObject retaus = Host.CreatePrefab("common_retaus");
		GameRetaus retausPopup = retaus.AddComponent<GameRetaus>();
		retausPopup.rateButton = Button<TallenorUISpriteButton>(retaus.transform, "Button - Rate", new Vector3(-100f, -100f, 0f));
		retausPopup.laterButton = Button<TallenorUISpriteButton>(retaus.transform, "Button - Later", new Vector3(100f, -100f, 0f));
		retausPopup.rateUrl = "market://details";
	}

	/// <summary>The mail bird on its tree with the letter, seen by its own camera, and the hint that points at it.</summary>
	static GameObject BirdAndMail()
	{
		GameObject root = Host.CreatePrefab("map_bird_and_mail");
		GameMailController mail = root.AddComponent<GameMailController>();
		mail.mailCamera = Child(root.transform, "Mail Camera").AddComponent<Camera>();
		mail.mailCamera.cullingMask = 1 << MailLayer;
		mail.mailCamera.orthographicSize = Screen.height / 2f;
		mail.mailCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		mail.parentObj = Child(root.transform, "Mail Parent Object");
		GameObject bird = Child(mail.parentObj.transform, "Bird");
		bird.layer = MailLayer;
		mail.birdAnim = Clips(bird, 1f, "map_in", "map_stand", "map_out");
		bird.AddComponent<CapsuleCollider>();
		bird.AddComponent<AudioSource>();
		mail.mailParent = Child(mail.parentObj.transform, "Mail Parent").transform;
		mail.mailAnim = Clips(Child(mail.mailParent, "Mail"), 1f, "map_in", "map_stand", "map_open");
		GameObject prompt = Child(root.transform, "Brid Prompt");
		prompt.tag = "BridPrompt";
		prompt.AddComponent<GameBridPrompt>();
		Child(prompt.transform, "Hint").SetActive(false);
		return root;
	}

	/// <summary>The invitation popup: a variant or two for each message, its buttons, and the countdown.</summary>
	static GameObject InvitationPopup()
	{
		GameObject popup = Host.CreatePrefab("map_invitation_popup");
		Clips(popup, 0.3f, "appear", "disappear");
		popup.AddComponent<TallenorUITransitionPlayer>();
		GameUiInvitationAutoController auto = popup.AddComponent<GameUiInvitationAutoController>();
		SpriteButton(popup.transform, "Button - Close", GameButtonId.Invitation_Close);
		UILabel countdown = Child(popup.transform, "Label - classtime").AddComponent<UILabel>();
		auto.invitationCountTime = new[] { countdown };
		auto.allTransforms = new[] {
			Variants(popup, PopupMessageTypes.msg_FirstInvitation, new[] { "First Invitation" }, GameButtonId.Invitation_Go),
			Variants(popup, PopupMessageTypes.msg_FirstInvitationRemaind, new[] { "Reminder" }, GameButtonId.Invitation_Go),
			Variants(popup, PopupMessageTypes.msg_FinishedInviation, new[] { "Finished" }, GameButtonId.Invitation_Go),
			Variants(popup, PopupMessageTypes.msg_NewInviation, new[] { "New A", "New B" }, GameButtonId.Invitation_Dressup, GameButtonId.Invitation_Makeup),
		};
		return popup;
	}

	static MessageTypeTransform Variants(GameObject popup, PopupMessageTypes type, string[] names, params GameButtonId[] buttons)
	{
		MessageTypeTransform variants = new MessageTypeTransform { type = type, trans = new Transform[names.Length] };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject variant = Child(popup.transform, names[i]);
			Child(variant.transform, "Label - classcontent").AddComponent<UILabel>();
			foreach (GameButtonId id in buttons)
			{
				GameUISpriteIDButton button = SpriteButton(variant.transform, "Button - " + id, id);
				button.target.spriteName = "btn_ra_" + id;
				Child(button.transform, "Label - classbtn").AddComponent<UILabel>();
			}
			variants.trans[i] = variant.transform;
		}
		return variants;
	}

	/// <summary>A new animation on the object with the clips, each this long.</summary>
	static Animation Clips(GameObject go, float length, params string[] clips)
	{
		return AddClips(go.AddComponent<Animation>(), length, clips);
	}

	/// <summary>Adds to the animation the clips, each this long, under their names.</summary>
	static Animation AddClips(Animation anim, float length, params string[] clips)
	{
		foreach (string clip in clips) anim.AddClip(new AnimationClip { name = clip, length = length }, clip);
		return anim;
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
		foreach (string item in DressItemModels) ItemModel(item);

		GameObject ui = DressUI("ui_root_dress");
		ui.transform.Find("Panel - Dress Category").gameObject.AddComponent<GameSceneContentAutoEvade>();
		Child(ui.transform, "colorButton");

		GameObject categoryButton = Host.CreatePrefab("dress_category_button");
		GameUIDressCategoryFrameSpriteButton category = categoryButton.AddComponent<GameUIDressCategoryFrameSpriteButton>();
		category.target = categoryButton.AddComponent<UISprite>();
		category.frameTarget = Child(categoryButton.transform, "Frame").AddComponent<UISprite>();

		GameUIDressIconSpriteButton icon = IconItem("dress_icon_item", true);

		GameUIDressIconSpriteButton clear = SpriteButtonPrefab<GameUIDressIconSpriteButton>("dress_icon_clear");
		clear.contentData.normalSprite = clear.contentData.selectedSprite = "dress_icon_clear";

		GameObject emptyItem = Host.CreatePrefab("dress_icon_empty");
		emptyItem.AddComponent<UISprite>();

		GameDressSceneManager dress = Manager<GameDressSceneManager>(ui);
		dress.uiCategoryButtonObjectPrefab = categoryButton;
		dress.uiIconItemObjectPrefab = icon.gameObject;
		dress.uiIconClearItemObjectPrefab = clear.gameObject;
		dress.uiIconItemEmptyObjectPrefab = emptyItem;

		GameObject colorButton = SpriteButtonPrefab<GameDressColorButton>("dress_color_button").gameObject;
		new GameObject("Icon Color Button Controller").AddComponent<GameIconColorButtonController>().IconColorBtnPerfab = colorButton;
	}

	/// <summary>
	/// The senior dress scene: its manager, with the dress scene's UI and button prefabs (the same
	/// panels, buttons and icon items), which RegisterDress registered.
	/// </summary>
	public static void RegisterSeniorDress()
	{
		GameSeniorDressSceneManager senior = Manager<GameSeniorDressSceneManager>(Resources.Load<GameObject>("ui_root_dress"));
		senior.uiCategoryButtonObjectPrefab = Resources.Load<GameObject>("dress_category_button");
		senior.uiIconItemObjectPrefab = Resources.Load<GameObject>("dress_icon_item");
		senior.uiIconClearItemObjectPrefab = Resources.Load<GameObject>("dress_icon_clear");
		senior.uiIconItemEmptyObjectPrefab = Resources.Load<GameObject>("dress_icon_empty");
	}

	/// <summary>An item's model: a renderer whose material has a blank texture named as the model.</summary>
	static SkinnedMeshRenderer ItemModel(string pName)
	{
		GameObject model = Host.CreatePrefab(pName);
		SkinnedMeshRenderer renderer = model.AddComponent<SkinnedMeshRenderer>();
		renderer.sharedMaterial = new Material { mainTexture = new Texture2D(4, 4) { name = model.name } };
		return renderer;
	}

	/// <summary>
	/// The UI of the dress scene and of the pet house, registered under the name: the "Dress"
	/// panels, their icons 120 high, then Back and Next.
	/// </summary>
	static GameObject DressUI(string name)
	{
		GameObject ui = Host.CreatePrefab(name);
		DressPanels(ui.transform, "Dress").cellHeight = 120f;
		BackAndNext(ui.transform);
		return ui;
	}

	/// <summary>
	/// The dress-style panels of a UI, named and tagged for the kind ("Dress", "Role"): the category
	/// panel's transition "Panel - Dress Category" holding the category panel "Panel", tagged
	/// "UIPanel_DressCategory", and the icon panel "Panel - Dress Icon", tagged "UIPanel_DressIcon",
	/// two icons a row. Returns the icon panel's grid.
	/// </summary>
	static UIGrid DressPanels(Transform ui, string kind)
	{
		GameObject categoryTransition = Child(ui, "Panel - " + kind + " Category");
		categoryTransition.AddComponent<TallenorUITransitionPlayer>();
		CategoryPanel(categoryTransition.transform, "Panel", "UIPanel_" + kind + "Category");
		UIGrid iconGrid = IconPanel(ui, "Panel - " + kind + " Icon", "UIPanel_" + kind + "Icon");
		iconGrid.maxPerLine = 2;
		return iconGrid;
	}

	/// <summary>A category panel, tagged for the scene manager to find, with the grid of its buttons.</summary>
	static GameObject CategoryPanel(Transform parent, string name, string tag)
	{
		GameObject panel = Child(parent, name);
		panel.tag = tag;
		panel.AddComponent<UIPanel>();
		Grid(panel);
		return panel;
	}

	/// <summary>An icon panel, tagged for the scene manager to find, with its transition, its clip region, its scroll view and its grid; returns the grid.</summary>
	static UIGrid IconPanel(Transform ui, string name, string tag)
	{
		GameObject panel = Child(ui, name);
		panel.tag = tag;
		panel.AddComponent<TallenorUITransitionPlayer>();
		panel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 240f, 600f);
		panel.AddComponent<UIScrollView>();
		return Grid(panel);
	}

	/// <summary>The panel's grid, which lays out its buttons.</summary>
	static UIGrid Grid(GameObject panel)
	{
		return Child(panel.transform, "Grid").AddComponent<UIGrid>();
	}

	/// <summary>The Back and Next buttons of a scene's UI.</summary>
	static void BackAndNext(Transform ui)
	{
		SpriteButton(ui, "Button - Back", GameButtonId.Common_Back);
		SpriteButton(ui, "Button - Next", GameButtonId.Common_Next);
	}

	/// <summary>A prefab that is a sprite button, its own sprite the target.</summary>
	static T SpriteButtonPrefab<T>(string name) where T : TallenorUISpriteButton
	{
		GameObject go = Host.CreatePrefab(name);
		T button = go.AddComponent<T>();
		button.target = go.AddComponent<UISprite>();
		return button;
	}

	/// <summary>
	/// An icon item prefab: its sprite, the collider it is tapped on, and the sprites of its
	/// states, a background first when it has one.
	/// </summary>
	static GameUIDressIconSpriteButton IconItem(string name, bool withBackground)
	{
		GameUIDressIconSpriteButton icon = SpriteButtonPrefab<GameUIDressIconSpriteButton>(name);
		Transform item = icon.transform;
		item.gameObject.AddComponent<BoxCollider>();
		if (withBackground) icon.backgroundTarget = Child(item, "Background").AddComponent<UISprite>();
		icon.selectTarget = Child(item, "Select").AddComponent<UISprite>();
		icon.lockTarget = Child(item, "Lock").AddComponent<UISprite>();
		icon.getFreeTarget = Child(item, "Get Free").AddComponent<UISprite>();
		icon.newTarget = Child(item, "New").AddComponent<UISprite>();
		return icon;
	}

	/// <summary>The photo of the screen (the photo and dance scenes take it): its preview in a frame.</summary>
	public static void RegisterScreenshotCapture()
	{
		GameObject capture = Host.CreatePrefab("common_screenshot_capture");
		GameUIPopupPhotoContent preview = Child(capture.transform, "Photo").AddComponent<GameUIPopupPhotoContent>();
		preview.gameObject.AddComponent<UITexture>().SetDimensions(748, 420);
		preview.photoBackground = Child(preview.transform, "Frame").AddComponent<UISprite>().gameObject;
		capture.AddComponent<GameScreenshotCapture>().photoContent = preview;
	}

	/// <summary>
	/// The photo scene: its manager with the background controller, the snow effects and the
	/// cameras' shaders; its UI with the buttons, the focus ring and the move-background tip; the
	/// grooms and the dress effects. In the first scene: the character's root and the background
	/// root (far behind the photo's view) take touches.
	/// </summary>
	public static void RegisterPhoto(GameMainController controller)
	{
		GameObject ui = Host.CreatePrefab("ui_root_photo");
		foreach (GameButtonId id in new[] { GameButtonId.Photo_ImagePrev, GameButtonId.Photo_ImageNext, GameButtonId.Photo_ImageAlbum, GameButtonId.Photo_CameraSwitch,
			GameButtonId.Photo_SingleToDouble, GameButtonId.Photo_Effect, GameButtonId.Common_Effect, GameButtonId.Common_Shoot, GameButtonId.Common_Next })
			SpriteButton(ui.transform, "Button - " + id, id);
		Button<GameUISwitchSpriteIDButton>(ui.transform, "Button - Photo_ModeSwitch", Vector3.zero).buttonId = GameButtonId.Photo_ModeSwitch;
		GameObject focus = Child(ui.transform, "Focus Ring");
		focus.tag = "Photo_Focus_Effect";
		TweenScale focusTween = focus.AddComponent<TweenScale>();
		focusTween.from = Vector3.one * 2f;
		focusTween.duration = 0.5f;
		Child(ui.transform, "Tips - Move Background").tag = "Tips_MoveBackground";

		GamePhotoSceneManager photo = Manager<GamePhotoSceneManager>(ui);
		photo.gameObject.AddComponent<GamePhotoSceneBgController>();
		photo.backCameraShader = Shader.Find("Camera/Back");
		photo.frontCameraShader = Shader.Find("Camera/Front Mirrored");
		photo.snowEffects = new[] { Effect("photo_effect_snow"), Effect("photo_effect_star"), Effect("photo_effect_heart") };
		Effect("Effects/photo_suit_effect");
		Effect("Effects/photo_dressed_effect");

		foreach (string name in new[] { "Groom/groom_default", "Groom/groom_01", "Groom/groom_02" })
		{
			GameObject groom = Host.CreatePrefab(name);
			groom.AddComponent<Animation>();
			GameObject shadow = Child(groom.transform, "doll_yinying(Clone)");
			shadow.AddComponent<MeshRenderer>().enabled = false;
			shadow.AddComponent<TallenorSceneObjectShadow>();
		}

		CapsuleCollider character = controller.sceneCharacterRootTrans.gameObject.AddComponent<CapsuleCollider>();
		character.center = new Vector3(0f, 0.05f, 0f);
		character.height = 0.1f;
		character.radius = 0.03f;
		BoxCollider background = controller.sceneBackgroundRootTrans.gameObject.AddComponent<BoxCollider>();
		background.center = new Vector3(0f, 0f, -20f);
		background.size = new Vector3(100f, 100f, 0.1f);
	}

	static GameObject Effect(string name)
	{
		GameObject effect = Host.CreatePrefab(name);
		effect.AddComponent<ParticleSystem>();
		return effect;
	}

	/// <summary>The face's morph targets, named as the player data's face values.</summary>
	public static readonly string[] FaceMorphChannels = {
		"lianda", "lianxiao", "yanshang", "yanxia", "yankuan", "yanzhai", "bizishang", "bizixia", "bizikuan",
		"bizizhai", "bizigao", "bizidi", "zuibahou", "zuibabao", "zuibakuan", "zuibazhai", "xiabachang", "xiabaduan" };

	/// <summary>
	/// The role scene: its manager with the dress scene's button prefabs, its UI (the category and
	/// icon panels with their grids, Next), and the body and face models of the basic dress, the
	/// face with its morph targets.
	/// </summary>
	public static void RegisterRole()
	{
		Host.CreatePrefab("basic/body_001").AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material();
		GameObject face = Host.CreatePrefab("basic/face_001");
		face.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material();
		MegaMorph morph = face.AddComponent<MegaMorph>();
		foreach (string channel in FaceMorphChannels) morph.channels.Add(new MegaMorphChan { name = channel });

		GameObject ui = Host.CreatePrefab("ui_root_role");
		DressPanels(ui.transform, "Role");
		SpriteButton(ui.transform, "Button - Next", GameButtonId.Common_Next);

		GameRoleSceneManager role = Manager<GameRoleSceneManager>(ui);
		role.uiCategoryButtonObjectPrefab = Resources.Load<GameObject>("dress_category_button");
		role.uiIconItemObjectPrefab = role.uiIconItemHeadObjectPrefab = Resources.Load<GameObject>("dress_icon_item");
	}

	/// <summary>The pets' items' models of the dress catalogue (pack/model).</summary>
	public static readonly string[] PetItemModels = {
		"pet_basic/basic_pony_body", "pet_basic/basic_pony_horn", "pet_basic/basic_pony_eyecolor", "pet_basic/basic_pony_eyelash",
		"pet_basic/basic_pony_tail", "pet_basic/basic_pony_hair", "pet_basic/basic_bunny_body", "pet_basic/basic_bunny_ear",
		"pet_basic/basic_bunny_tail", "pet_basic/basic_puppy_body", "pet_basic/basic_puppy_ear", "pet_basic/basic_puppy_tail",
		"pet_basic/basic_kitty_body", "pet_basic/basic_kitty_ear", "pet_basic/basic_kitty_tail",
		"pet_pony/asset_pony_hair_001_item_001", "pet_pony/asset_pony_hair_001_item_002", "pet_pony/pony_cloth_001",
		"pet_suit_pieces/asset_pony_hair_001_item_003", "pet_suit_pieces/pony_suit_001_cloth", "pet_suit_pieces/kitty_suit_001_cloth",
		"pet_bunny/bunny_hat_001", "pet_bunny/bunny_cloth_001", "pet_bunny/bunny_suit_001_cloth",
		"pet_puppy/puppy_hat_001", "pet_puppy/puppy_hat_002", "pet_puppy/puppy_cloth_001", "pet_puppy/puppy_cloth_002",
		"pet_puppy/puppy_suit_001_cloth", "pet_puppy/puppy_suit_001_hat", "pet_kitty/kitty_hat_001", "pet_kitty/kitty_cloth_001" };

	/// <summary>
	/// The pet house: the pets' items' models (a hat or hair above the rest), its manager with the
	/// dress scene's button prefabs, its UI (the dress panels, Back, Next, the picker button, the
	/// pet's name, the colour buttons' place), and its popups: the pet picker, the
	/// think bubble and the download popup.
	/// </summary>
	public static void RegisterPetHouse()
	{
		foreach (string item in PetItemModels)
		{
			SkinnedMeshRenderer renderer = ItemModel(item);
			float height = item.Contains("hat") || item.Contains("hair") ? 0.15f : 0.05f;
			renderer.sharedMesh = new Mesh { name = renderer.name, bounds = new Bounds(Vector3.up * height, Vector3.one * 0.05f) };
		}

		GameObject ui = DressUI("ui_root_pet");
		SpriteButton(ui.transform, "Button - Select Pet", GameButtonId.SelectFace);
		Child(ui.transform, "Sprite_PetName").AddComponent<UISprite>();
		Child(ui.transform, "colorButton");

		GamePetDressSceneManager manager = Manager<GamePetDressSceneManager>(ui);
		manager.uiCategoryButtonObjectPrefab = Resources.Load<GameObject>("dress_category_button");
		manager.uiIconItemObjectPrefab = Resources.Load<GameObject>("dress_icon_item");
		manager.uiIconClearItemObjectPrefab = Resources.Load<GameObject>("dress_icon_clear");

		GameObject picker = Host.CreatePrefab("PetHouse/Popup-SelectPet");
		Transform pickerScale = Child(picker.transform, "ScaleParent").transform;
		Child(picker.transform, "Texture_Bg").AddComponent<UITexture>();
		GameButtonId[] roles = { GameButtonId.Role_A, GameButtonId.Role_B, GameButtonId.Role_C, GameButtonId.Role_D };
		for (int i = 0; i < roles.Length; i++)
		{
			GameSelectPetTextureIDButton pet = PetButton(pickerScale, roles[i]);
			pet.petType = (PetType)i;
			pet.shouldCheckLock = pet.petType == PetType.Bunny || pet.petType == PetType.Kitty;
			if (pet.shouldCheckLock) pet.lockTarget = Child(pet.transform, "Lock");
		}
		SpriteButton(pickerScale, "Button - Close", GameButtonId.Pet_SelectPetClose);

		GameObject think = Host.CreatePrefab("PetHouse/Popup_PetThink_3D");
		think.AddComponent<GameUIPetThinkTool>();
		PetButton(Child(Child(think.transform, "Bubble").transform, "ScaleParent").transform, GameButtonId.Role_Confirm);

		GameObject download = Host.CreatePrefab("PetHouse/Popup-PetDownload");
		Transform downloadScale = Child(download.transform, "ScaleParent").transform;
		Transform content = Child(downloadScale, "Content").transform;
		Child(content, "Texture_Content").AddComponent<UITexture>();
		Child(content, "Label_Title").AddComponent<UILabel>();
		SpriteButton(downloadScale, "Button - Download", GameButtonId.Pet_Download);
		SpriteButton(downloadScale, "Button - Close", GameButtonId.Pet_DownloadClose);
	}

	/// <summary>A picture button of the pet picker or the think bubble, with its normal and selected textures.</summary>
	static GameSelectPetTextureIDButton PetButton(Transform parent, GameButtonId id)
	{
		GameObject go = Child(parent, "Button - " + id);
		GameSelectPetTextureIDButton button = go.AddComponent<GameSelectPetTextureIDButton>();
		button.buttonId = id;
		button.targetUITextures = new[] { go.AddComponent<UITexture>() };
		button.normalTextures = new Texture[] { new Texture2D(4, 4) { name = "pet_" + id } };
		button.selectTextures = new Texture[] { new Texture2D(4, 4) { name = "pet_" + id + "_selected" } };
		return button;
	}

	/// <summary>
	/// The makeup scene: its manager with the dress scene's category button and clear prefabs, an
	/// icon prefab that carries its tool's look, the eraser; its UI (the category and icon panels,
	/// Back and Next, the makeup tool); the collider on the face (RegisterRole's) that takes the
	/// strokes, the eyes and eyelashes that follow its morphs, and the makeup items' models.
	/// </summary>
	public static void RegisterMakeup()
	{
		BoxCollider faceCollider = Resources.Load<GameObject>("basic/face_001").AddComponent<BoxCollider>();
		faceCollider.center = new Vector3(0f, 0.07f, 0f);
		faceCollider.size = new Vector3(0.02f, 0.02f, 0.001f);
		MakeupModel("basic/eyecolor_001", 4);
		MakeupModel("basic/eyelash_001", 4);
		MakeupModel("basic/eyecolor_002", 4);
		MakeupModel("basic/eyelash_002", 4);
		foreach (string item in new[] { "basic/eyebrow_001", "basic/eyebrow_002", "basic/lipstick_001", "basic/lipstick_002", "basic/cheek_001", "princess/lipstick_201",
			"basic/lip_gloss_001", "basic/eyeshadow_001", "basic/eyeliner_001", "basic/painting_001" })
			MakeupModel(item, 0);
		Host.CreatePrefab("Prop/spa@zuichun");
		Host.CreatePrefab("Prop/spa@saihong");
		Host.CreatePrefab("Prop/spa@yanying");
		Host.CreatePrefab("Prop/spa@yanxian");

		GameObject ui = Host.CreatePrefab("ui_root_makeup");
		CategoryPanel(ui.transform, "Panel - Makeup Category", "UIPanel_DressCategory");
		IconPanel(ui.transform, "Panel - Makeup Icon", "UIPanel_DressIcon").gameObject.layer = UILayer;
		BackAndNext(ui.transform);
		GameObject tool = Child(ui.transform, "Makeup Tool");
		tool.layer = UILayer;
		tool.AddComponent<UISprite>();
		tool.AddComponent<GameMakeupToolController>();

		GameUIDressIconSpriteButton icon = IconItem("makeup_icon_item", false);
		GameObject iconItem = icon.gameObject;
		iconItem.AddComponent<GameUIButtonRecordScript>();
		iconItem.AddComponent<GameMakeupDragButton>().selectTarget = icon.selectTarget;

		GameObject cleaner = Host.CreatePrefab("makeup_icon_cleaner");
		cleaner.AddComponent<UISprite>();
		cleaner.AddComponent<BoxCollider>();
		cleaner.AddComponent<GameMakeupCleanerController>().selectTarget = Child(cleaner.transform, "Select").AddComponent<UISprite>();

		GameMakeUpSceneManager makeup = Manager<GameMakeUpSceneManager>(ui);
		makeup.backgroundResourceName = "makeup_bg";
		makeup.uiCategoryButtonObjectPrefab = Resources.Load<GameObject>("dress_category_button");
		makeup.uiIconClearItemObjectPrefab = Resources.Load<GameObject>("dress_icon_clear");
		makeup.uiIconItemObjectPrefab_lipstick = makeup.uiIconItemObjectPrefab_rouge = makeup.uiIconItemObjectPrefab_eyebrows_shap = iconItem;
		makeup.uiIconItemObjectPrefab_lip_gloss = makeup.uiIconItemObjectPrefab_eyeshadow = makeup.uiIconItemObjectPrefab_eyeline = iconItem;
		makeup.uiIconItemObjectPrefab_eyelash = makeup.uiIconItemObjectPrefab_pupil = makeup.uiIconItemObjectPrefab_painting = iconItem;
		makeup.uiIconItemObjectPrefab_Cleaner = cleaner;
	}

	/// <summary>A makeup item's model, with a morph of that many channels when it has any.</summary>
	static GameObject MakeupModel(string pName, int pMorphChannels)
	{
		GameObject model = ItemModel(pName).gameObject;
		if (pMorphChannels > 0)
		{
			MegaMorph morph = model.AddComponent<MegaMorph>();
			for (int i = 0; i < pMorphChannels; i++) morph.channels.Add(new MegaMorphChan { name = "channel " + i, percent = i });
		}
		return model;
	}

	/// <summary>The bride's dance: the clips she plays in turn, each this long.</summary>
	public static readonly string[] DanceOrder = { "dance_01", "dance_02" };
	public const float DanceClipLength = 50f;

	/// <summary>
	/// The dance scene: its level (the set with the camera rig and its clips, the effects), built
	/// when the scene loads it, and the empty level that clears it; its manager with the popups, the
	/// dance buttons and the dancers' name; its UI with the running score, the combo, the countdown,
	/// the choice of beginner or master and the places of the buttons and of the score card; the
	/// score card, the hand trail. In the first scene: the bride's dance clips and finger bones, and
	/// the camera, which stays through the level loads.
	/// </summary>
	public static void RegisterDance(GameMainController controller)
	{
		Object.DontDestroyOnLoad(Camera.main.gameObject);
		Transform bride = controller.sceneCharacterTrans;
		AddClips(bride.GetComponent<Animation>(), DanceClipLength, DanceOrder);
		Child(bride, "doll L Finger4");
		Child(bride, "doll R Finger4");
		Host.CreatePrefab("TrailBox");

		Host.RegisterScene("Dance", () => {
			new GameObject("3D_Scene_Root").tag = "DanceScene";
			Child(new GameObject("Effect_Ice").transform, "Snow").AddComponent<ParticleSystem>();
			Clips(new GameObject("Effect_Floor"), 1f, "floor");
			new GameObject("Effect_Scene").AddComponent<Animation>().clip = new AnimationClip { name = "scene", length = 13f };
			GameObject rig = new GameObject("Camera Dance");
			rig.tag = "CameraDance";
			Clips(rig, 0.2f, "entrance_00", "entrance_01", "entrance_02", "entrance_03", "entrance_04", "entrance_05");
			AddClips(rig.GetComponent<Animation>(), 12.5f, "dance_001", "dance_002", "dance_003", "dance_004", "dance_005", "dance_006", "dance_007", "dance_008");
			Child(rig.transform, "Position").tag = "CameraDance_Pos";
			Child(rig.transform, "Focus").tag = "CameraDance_Focus";
			Child(new GameObject("CongratulationParticle").transform, "Stars").AddComponent<ParticleSystem>();
			Child(new GameObject("Puppy_fireworks_001").transform, "Sparks").AddComponent<ParticleSystem>();
			Child(new GameObject("Particle_light_004").transform, "Hearts").AddComponent<ParticleSystem>();
		});
		Host.RegisterScene("Empty", () => { });

		GameObject ui = Host.CreatePrefab("ui_root_dance");
		Button<GameUISwitchSpriteIDButton>(ui.transform, "Button - Pause", new Vector3(-67f, 300f, 0f)).buttonId = GameButtonId.Dance_Pause;
		SpriteButton(ui.transform, "UI - Sprite Button (map)", GameButtonId.Common_Map).transform.localPosition = new Vector3(67f, 300f, 0f);
		Child(Child(ui.transform, "UI - Texture - Score BG").transform, "Label - Tallenor - Score").AddComponent<UILabel>();
		Clips(Child(ui.transform, "UI - Texture - Read GO"), 1f, "read_go");
		Animation countdown = Clips(Child(ui.transform, "UI - Texture - 321"), 1.5f, "321");
		countdown.clip = countdown.GetClip("321");
		GameObject choice = Child(ui.transform, "UI - Texture - Mask");
		SpriteButton(choice.transform, "Button - Beginner", GameButtonId.Dance_Beginner);
		SpriteButton(choice.transform, "Button - Master", GameButtonId.Dance_Master);
		Child(Child(ui.transform, "Sprite - Combo").transform, "Label - Number").AddComponent<UILabel>();
		Child(ui.transform, "UI Panel - Popup DanceContinue");
		Child(ui.transform, "Dance Buttons").tag = "DanceButtonPos";
		Child(ui.transform, "Score Card").tag = "DanceScorePos";

		GameObject tutorial = Host.CreatePrefab("dance_popup_tutorial");
		SpriteButton(tutorial.transform, "Button - Close", GameButtonId.Dance_Tutorial_Close);
		GameObject pause = Host.CreatePrefab("dance_popup_pause");
		SpriteButton(pause.transform, "Button - Continue", GameButtonId.Dance_Continue);
		SpriteButton(pause.transform, "Button - Map", GameButtonId.Dance_Map);
		GameObject danceName = Host.CreatePrefab("dance_name");
		Child(danceName.transform, "Label").AddComponent<UILabel>();

		GameObject card = Host.CreatePrefab("UI - GameObject - ScoreTotal - NO1");
		card.AddComponent<AudioSource>();
		GameObject contents = Child(card.transform, "UI - GameObject - Contents");
		Child(contents.transform, "UI - Sprite - NewHigh").AddComponent<AudioSource>();
		foreach (string score in new[] { "Dance", "DressUp", "MakeUp", "Spa", "Total" })
			Child(contents.transform, "UI - Label - Score" + score).AddComponent<UILabel>();
		Child(contents.transform.Find("UI - Label - ScoreTotal"), "Sound").AddComponent<AudioSource>();
		Clips(Child(contents.transform, "UI - Obj - Stars"), 5f, "Dance_UI_Star1", "Dance_UI_Star2", "Dance_UI_Star3", "Dance_UI_Star4", "Dance_UI_Star5");
		GameObject talkBG = Child(contents.transform, "Texture - Talk - BG");
		Child(talkBG.transform, "people").AddComponent<UITexture>();
		DanceShowPopelTalk talk = talkBG.AddComponent<DanceShowPopelTalk>();
		talk.mPerfectTalk = Child(talkBG.transform, "Perfect");
		talk.mAwesomeTalk = Child(talkBG.transform, "Awesome");
		talk.mGoodTalk = Child(talkBG.transform, "Good");
		SpriteButton(card.transform, "try_again", GameButtonId.Dance_TryAgain).gameObject.AddComponent<BoxCollider>();
		SpriteButton(card.transform, "Button - Go On", GameButtonId.Dance_GoOn);

		GameDanceSceneManager dance = Manager<GameDanceSceneManager>(ui);
		dance.mPopupDanceTutorial = tutorial;
		dance.mPopupDancePause = pause;
		dance.danceNamePrefab = danceName;
		dance.singleClickBtn = DanceButton<DanceSceneButtonClick>("dance_button_single");
		dance.doubleClickBtn = DanceButton<DanceSceneButtonDoubleClick>("dance_button_double");
		dance.mDanceOrder1 = DanceOrder;
	}

	/// <summary>A dance button: its sprite, the collider it is tapped on and its tap sound.</summary>
	static GameObject DanceButton<T>(string name) where T : DanceSceneButton
	{
		GameObject button = Host.CreatePrefab(name);
		button.AddComponent<UISprite>();
		button.AddComponent<BoxCollider>();
		button.AddComponent<T>();
		Child(button.transform, "Sound").AddComponent<UIPlaySound>();
		return button;
	}

	/// <summary>
	/// The spa: its manager with the category button and prop prefabs (a prop icon that copies the
	/// prop's sprite and grows and tilts while held), and its UI (the category and prop panels with
	/// their grids, Back and Next).
	/// </summary>
	public static void RegisterSpa()
	{
		GameObject ui = Host.CreatePrefab("ui_root_spa");
		GameObject categoryPanel = Child(ui.transform, "Panel - Spa Category");
		categoryPanel.tag = "UIPanel_DressCategory";
		Grid(categoryPanel);
		GameObject propPanel = Child(ui.transform, "Panel - Spa Prop");
		propPanel.tag = "UIPanel_DressIcon";
		propPanel.transform.localPosition = new Vector3(-500f, 200f, 0f);
		Grid(propPanel).cellHeight = 150f;
		BackAndNext(ui.transform);

		GameObject categoryButton = SpriteButtonPrefab<TallenorUISpriteButton>("spa_category_button").gameObject;

		GameObject prop = Host.CreatePrefab("spa_prop_item");
		prop.AddComponent<UISprite>();
		prop.AddComponent<BoxCollider>();
		GameUIMakeUpDragButton drag = prop.AddComponent<GameUIMakeUpDragButton>();
		drag.propIcon = Child(prop.transform, "Prop Icon").AddComponent<UISprite>();
		drag.propIcon.gameObject.AddComponent<GameUiMakeupModifyUIScrpit>();
		drag.targetLocalScale = Vector3.one * 1.3f;
		drag.targetLocalRotation = new Vector3(0f, 0f, -20f);

		GameSpaSceneManager spa = Manager<GameSpaSceneManager>(ui);
		spa.backgroundResourceName = "spa_bg";
		spa.uiCategoryButtonObjectPrefab = categoryButton;
		spa.uiPropItemObjectPrefab = prop;
	}
}
