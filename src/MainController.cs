/*
 * Runs the game's scene flow from one persistent object. Awake fills a table from scene id to a
 * manager prefab in Resources and makes sure the global controllers exist, and Start builds the
 * first scene. A switch has two steps: WillSwitchNextScene stores the target and plays a covering
 * transition, and once the current scene manager reports its end, SwitchScene waits for the cover,
 * instantiates the next manager prefab, then plays the transition out. The same controller owns
 * the background music source, the back key, interstitial and app-shelf ads, the screen mask and
 * the gesture-prompt icons. GameMainSceneManager is the title scene: its PlayStatus gates touches,
 * clicks and the back key, and its start button asks the controller to switch to the map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using RenreRia.SceneManagement;
using RenreRia.Downloading;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using LitJson;

// 游戏场景数据
internal class GameSceneData
{
	public GameSceneId sceneId;
	public string managerNameInResources;
	public bool isAdditive;
	
	public GameSceneData(GameSceneId pSceneId, string pManagerName, bool pIsAdditive = false)
	{
		sceneId = pSceneId;
		managerNameInResources = pManagerName;
		isAdditive = pIsAdditive;
	}
}

// 游戏转场动画数据
internal class GameTransitionData
{
	/// <summary>
	/// nameInResources is the prefab loaded through TallenorPrefabLoader; the other three are clip
	/// names on that prefab's Animation component, played in the order in, idle, out.
	/// </summary>
	public string nameInResources;
	public string inAnimationName;
	public string idleAnimationName;
	public string outAnimationName;

	public GameTransitionData(string pName, string pInAnim, string pIdleAnim, string pOutAnim)
	{
		nameInResources = pName;
		inAnimationName = pInAnim;
		idleAnimationName = pIdleAnim;
		outAnimationName = pOutAnim;
	}
}

// 游戏主控制器
[AddComponentMenu("Game/Global/Main Controller")]
public class GameMainController : MonoBehaviour, ITallenorSceneManagerController
{
	#region 游戏设定-可配置参数
	// 场景各层的根节点
	public Transform screenRootTrans;
	public Transform sceneRootTrans;
	public Transform sceneBackgroundRootTrans;
	public Transform sceneUIRootTrans;
	public Transform sceneCharacterRootTrans;
	public Transform sceneCharacterTrans;
	public string characterName = "doll";

	// 游戏启动后的第一个场景
	public GameSceneId firstSceneId = GameSceneId.Main;
	#endregion

	/// <summary>
	/// Set in Awake, so each new instance overwrites the previous one; DontDestroyOnLoad keeps this
	/// one alive across loads.
	/// </summary>
	private static GameMainController mSharedController;

	// 场景表：每个场景的管理器在Resources中的名称
	private Dictionary<GameSceneId, GameSceneData> mSceneDatas = new Dictionary<GameSceneId, GameSceneData>();
	private GameTransitionData mTransitionData = new GameTransitionData("common_scene_transition", "transition_in", "transition_idle", "transition_out");

	private GameSceneId mCurSceneId = GameSceneId.None;
	/// <summary>
	/// Written by WillSwitchNextScene and read by OnSceneManagerEnded, so the target must be set
	/// before the current scene manager ends.
	/// </summary>
	private GameSceneId mNextSceneId = GameSceneId.None;
	private GameSceneManagerBase mCurSceneManager;
	/// <summary>
	/// Non-null only from PlayTransitionIn until SwitchScene has played the out clip and destroyed
	/// it; a second PlayTransitionIn while it exists adds no new cover.
	/// </summary>
	private GameObject mTransitionObject;
	private bool mSceneSwitchTransitionFinished;
	/// <summary>
	/// True once the in clip has finished, or at once when there is no transition prefab;
	/// SwitchScene polls it while a cover object exists.
	/// </summary>
	private bool mSceneSwitchTransitionCovered;

	private AudioSource mBgMusicSource;

	public static GameMainController SharedController
	{
		get { return mSharedController; }
	}

	#region 初始化
	void Awake()
	{
		mSharedController = this;
		DontDestroyOnLoad(gameObject);

		// Filled before Start so the first SwitchScene can find its entry; AddSceneData uses the
		// indexer, so a repeated id replaces the earlier entry instead of throwing.
		AddSceneData(new GameSceneData(GameSceneId.Main, "GameMainSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.Map, "GameMapSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.Dress, "GameDressSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.Dress01, "GameSeniorDressSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.Makeup, "GameMakeUpSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.Spa, "GameSpaSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.Role, "GameRoleSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.PetHouse, "GamePetDressSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.Photo, "GamePhotoSceneManager"));
		AddSceneData(new GameSceneData(GameSceneId.GroomDress, "GameDanceSceneManager"));
		// PlayerChoose reuses the Role manager prefab, so both ids build the same manager and
		// differ only in the SceneId assigned in SwitchScene.
		AddSceneData(new GameSceneData(GameSceneId.PlayerChoose, "GameRoleSceneManager"));

		// The music source sits on this persistent object, so a clip keeps playing while scene
		// managers are destroyed and rebuilt.
		mBgMusicSource = gameObject.AddComponent<AudioSource>();
		mBgMusicSource.playOnAwake = false;

		// 创建没有其他对象创建的全局单例
		CreateSingleton<GamePluginManager>(GamePluginManager.ShareManager);
		CreateSingleton<GameStoreController>(GameStoreController.SharedController);
		CreateSingleton<GamePetController>(GamePetController.ShareController);
		CreateSingleton<TallenorDressController>(TallenorDressController.SharedController);
		CreateSingleton<TallenorPetDressController>(TallenorPetDressController.SharedController);
		// Runs after the dress controller component has been created if it was missing, and hands
		// it the character transform and name set in the inspector.
		TallenorDressController.SharedController.SetDressCharacter(sceneCharacterTrans, characterName);
	}

	void Start()
	{
		TallenorAdRewardController.SharedController.InitAdReward();
		// Unity runs every Awake of the loaded scene before any Start, so the first scene is built
		// only after the singletons above exist.
		StartCoroutine(SwitchScene(firstSceneId));
	}

	private void AddSceneData(GameSceneData pSceneData)
	{
		mSceneDatas[pSceneData.sceneId] = pSceneData;
	}

	/// <summary>
	/// The argument is the type's current shared instance; only when it is null is a new GameObject
	/// named after the type, e.g. "GamePetController", created with T added to it.
	/// </summary>
	private void CreateSingleton<T>(T pInstance) where T : Component
	{
		if (pInstance == null) {
			new GameObject(typeof(T).Name).AddComponent<T>();
		}
	}
	#endregion

	#region 场景切换
	public GameSceneId CurSceneId
	{
		get { return mCurSceneId; }
	}

	public GameSceneManagerBase CurSceneManager
	{
		get { return mCurSceneManager; }
	}

	public string CurSceneName
	{
		get
		{
			string sceneName;
			// Prefers the display name kept in GameData; an id without an entry falls back to its
			// enum name, e.g. GameSceneId.Map gives "Map".
			if (GameData.SharedData.mSceneName.TryGetValue(mCurSceneId, out sceneName)) {
				return sceneName;
			}
			return mCurSceneId.ToString();
		}
	}

	public bool SceneSwitchTransitionFinished
	{
		get { return mSceneSwitchTransitionFinished; }
	}

	// 预先设定下一个场景，当前场景结束后切换过去，期间播放转场动画
	public void WillSwitchNextScene(GameSceneId pSceneId)
	{
		mNextSceneId = pSceneId;
		// Cleared here and set again only at the end of SwitchScene, so readers see false for the
		// whole switch, from cover through out clip.
		mSceneSwitchTransitionFinished = false;
		StartCoroutine(PlayTransitionIn());
		ShowInterstitial();
	}

	// 当前场景结束
	public void OnSceneManagerEnded(TallenorSceneManagerBase pSceneManager)
	{
		// The ended manager's object is destroyed first; the current reference is cleared only
		// when it is that same manager, so a stale report does not drop a newer scene.
		Destroy(pSceneManager.gameObject);
		if (pSceneManager == mCurSceneManager) {
			mCurSceneManager = null;
		}
		StartCoroutine(SwitchScene(mNextSceneId));
	}

	private IEnumerator PlayTransitionIn()
	{
		mSceneSwitchTransitionCovered = false;
		GameObject transitionPrefab = TallenorPrefabLoader.LoadPrefab(mTransitionData.nameInResources);
		// With no prefab, or with a cover already on screen, nothing is played and covered is set
		// at once, so SwitchScene does not wait.
		if (transitionPrefab != null && mTransitionObject == null) {
			mTransitionObject = TallenorGlobalDefs.AddChild(screenRootTrans.gameObject, transitionPrefab);
			yield return StartCoroutine(PlayTransitionAnimation(mTransitionData.inAnimationName));
			// The idle clip is started without waiting, so covered becomes true right after the in
			// clip, while idle keeps looping until the out clip replaces it.
			StartCoroutine(PlayTransitionAnimation(mTransitionData.idleAnimationName));
		}
		mSceneSwitchTransitionCovered = true;
	}

	/// <summary>
	/// Waits exactly the clip's length; without a cover object or Animation component it ends
	/// immediately, which lets the callers run on without a transition.
	/// </summary>
	private IEnumerator PlayTransitionAnimation(string pAnimationName)
	{
		Animation anim = mTransitionObject != null ? mTransitionObject.GetComponent<Animation>() : null;
		if (anim != null) {
			anim.Play(pAnimationName);
			yield return new WaitForSeconds(anim[pAnimationName].length);
		}
	}

	private IEnumerator SwitchScene(GameSceneId pSceneId)
	{
		// On the first scene there is no cover object, so the loop exits at once; during a switch
		// it holds the build until the in clip has hidden the screen.
		while (mTransitionObject != null && !mSceneSwitchTransitionCovered) {
			yield return null;
		}
		// Unused assets are released while the old manager is gone and before the next manager
		// prefab is loaded.
		RequestCleanAssets();

		GameSceneData sceneData;
		GameObject managerPrefab = null;
		if (mSceneDatas.TryGetValue(pSceneId, out sceneData)) {
			managerPrefab = TallenorPrefabLoader.LoadPrefab(sceneData.managerNameInResources);
		}
		// An id missing from the table and a prefab missing from Resources end the same way:
		// logged, with mCurSceneId left at its previous value.
		if (managerPrefab == null) {
			Debug.LogError("GameMainController: the scene " + pSceneId + " has no manager in Resources");
			yield break;
		}

		GameObject managerObject = Instantiate(managerPrefab);
		// Id, manager and back-reference are set right after instantiation, so the new manager can
		// reach this controller through MainController.
		mCurSceneId = pSceneId;
		mCurSceneManager = managerObject.GetComponent<GameSceneManagerBase>();
		mCurSceneManager.SceneId = pSceneId;
		mCurSceneManager.MainController = this;

		// The out clip plays over the already built scene, then the cover is destroyed and the
		// field cleared so the next PlayTransitionIn can add a new one.
		if (mTransitionObject != null) {
			yield return StartCoroutine(PlayTransitionAnimation(mTransitionData.outAnimationName));
			Destroy(mTransitionObject);
			mTransitionObject = null;
		}
		mSceneSwitchTransitionFinished = true;
	}

	public void RequestCleanAssets()
	{
		TallenorGlobalDefs.CleanUnusedAssets();
	}
	#endregion

	#region 场景根节点
	public Transform ScreenRootTrans
	{
		get { return screenRootTrans; }
	}

	public Transform SceneRootTrans
	{
		get { return sceneRootTrans; }
	}

	public Transform SceneBackgroundRootTrans
	{
		get { return sceneBackgroundRootTrans; }
	}

	public Transform SceneUIRootTrans
	{
		get { return sceneUIRootTrans; }
	}

	public Transform SceneCharacterRootTrans
	{
		get { return sceneCharacterRootTrans; }
	}

	public Transform SceneCharacterTrans
	{
		get { return sceneCharacterTrans; }
	}
	#endregion

	#region 声音
	// 音乐开关，保存在PlayerPrefs中，下次启动时依然有效
	public bool MusicIsOn
	{
		get { return TallenorGlobalDefs.Settings_MusicIsOn; }
		// The setting is stored first, then music is resumed or paused, and the current scene is
		// told so it can update its own sounds and buttons.
		set
		{
			TallenorGlobalDefs.Settings_MusicIsOn = value;
			if (value) {
				ResumeBgMusic();
			}
			else {
				PauseBgMusic();
			}
			if (mCurSceneManager != null) {
				mCurSceneManager.SwitchSceneSound(value);
			}
		}
	}

	public string BgMusicName
	{
		get { return mBgMusicSource.clip != null ? mBgMusicSource.clip.name : string.Empty; }
	}

	public bool BgMusicIsPlaying
	{
		get { return mBgMusicSource.isPlaying; }
	}

	/// <summary>
	/// Loads the clip each call; a different clip stops and unloads the old one before it is
	/// assigned, and the same clip keeps playing with only its loop flag updated.
	/// </summary>
	public void PlayBgMusic(string pResourceName, bool pLoop)
	{
		AudioClip clip = Resources.Load(pResourceName, typeof(AudioClip)) as AudioClip;
		if (mBgMusicSource.clip != clip) {
			mBgMusicSource.Stop();
			if (mBgMusicSource.clip != null) {
				Resources.UnloadAsset(mBgMusicSource.clip);
			}
			mBgMusicSource.clip = clip;
		}
		mBgMusicSource.loop = pLoop;
		// With music off the clip is still assigned, so a later ResumeBgMusic can start it once
		// music is switched on.
		if (MusicIsOn && !mBgMusicSource.isPlaying) {
			mBgMusicSource.Play();
		}
	}

	public void PauseBgMusic()
	{
		mBgMusicSource.Pause();
	}

	public void ResumeBgMusic()
	{
		// Needs a clip from an earlier PlayBgMusic; a source that is already playing is left
		// untouched.
		if (MusicIsOn && mBgMusicSource.clip != null && !mBgMusicSource.isPlaying) {
			mBgMusicSource.Play();
		}
	}
	#endregion

	#region 广告
	public void ShowOrHideAppShelf(bool pShow)
	{
		if (pShow) {
			TallenorAdRewardController.SharedController.AppShelfShow();
		}
		else {
			TallenorAdRewardController.SharedController.AppShelfClose();
		}
	}
	#endregion

	#region 返回按钮
	// 场景没有处理返回按钮时退出游戏
	void Update()
	{
		// The Escape key is also the Android back button in Unity; while no scene manager exists,
		// between two scenes, the key does nothing.
		if (Input.GetKeyDown(KeyCode.Escape) && mCurSceneManager != null) {
			if (!mCurSceneManager.ProcessBackEvent()) {
				Application.Quit();
			}
		}
	}
	#endregion

	#region 插屏广告
	// 切换场景时显示插屏广告：去除广告后不再显示，上一个关闭后要等到GameData记下的时间
	private void ShowInterstitial()
	{
		if (!GameData.SharedData.AdsIsRemoved && Time.time >= GameData.SharedData.mInterstitialsFinishedTime) {
			TallenorAdRewardController.SharedController.InterstitialShow();
		}
	}
	#endregion

	#region 屏幕遮罩、弹窗与手势提示
	// The mask over the whole screen, and the prompt whose icons, named after the gesture types,
	// show the gestures a scene takes.
	public TallenorUIScreenMask mainScreenMask;
	public Transform gesturePromptTrans;

	public TallenorUIScreenMask MainScreenMask
	{
		get { return mainScreenMask; }
	}

	// Set while a popup is on screen, so the next one waits for it.
	public bool ScreenPopupIsShowing { get; set; }

	public void ScreenFadeMask(Color pColor, float pTime)
	{
		// Stops any fade in progress so the new one starts from the mask's current colour instead
		// of two coroutines setting it in turn.
		mainScreenMask.StopAllCoroutines();
		mainScreenMask.StartCoroutine(mainScreenMask.FadeMask(pColor, pTime));
	}

	// Once the player used a gesture, its icon leaves the prompt.
	public void GesturePromptGestureUsed(GameSceneId pSceneId, TallenorGestureType pGestureType)
	{
		// Icons are found by child name equal to the gesture's enum name; a missing prompt or icon
		// leaves everything unchanged.
		Transform icon = gesturePromptTrans != null ? gesturePromptTrans.Find(pGestureType.ToString()) : null;
		if (icon != null) {
			icon.gameObject.SetActive(false);
		}
	}
	#endregion

	#region 场景手势
	// 场景内容放大的最大倍数
	public float sceneContentScaleMaxRatio = 2f;

	public float SceneContentScaleMaxRatio
	{
		get { return sceneContentScaleMaxRatio; }
	}
	#endregion

	#region 手势提示的重置
	// The prompt shows again the icons of the gestures the scene names, and only those.
	public void GesturePromptResetIcons(GameSceneId pSceneId, TallenorGestureType[] pGestureTypes)
	{
		if (gesturePromptTrans == null) {
			return;
		}
		foreach (Transform icon in gesturePromptTrans) {
			// Each child is shown exactly when its name matches one of the given types, so an
			// empty array hides them all; the array must not be null, since Array.Exists throws on
			// null.
			icon.gameObject.SetActive(System.Array.Exists(pGestureTypes, pType => pType.ToString() == icon.name));
		}
	}
	#endregion

	#region 弹窗遮罩
	// A popup over the scene dims the screen and takes the touches outside it; pTime is the fade.
	public void ShowScreenMask(bool pShow, float pTime)
	{
		mainScreenMask.ColliderEnabled = pShow;
		// Showing fades to black at half alpha with the collider on; hiding fades to fully clear
		// and turns the collider off.
		ScreenFadeMask(pShow ? new Color(0f, 0f, 0f, 0.5f) : Color.clear, pTime);
	}
	#endregion

	#region 舞会
	// 舞会场景的角色（新娘、新郎、宠物）已经就位
	public bool CopyDressStartPrepared { get; set; }
	#endregion
}

// 游戏主场景
[AddComponentMenu("Game/Global/Scene Manager - Main")]
public class GameMainSceneManager : GameSceneManagerBase
{
	#region 游戏设定-可配置参数
	
	// 标题场景
	// 加载背景名称
	public string backgroundResourceName = "cover_page_bg";
	#endregion
	
	// 播放状态
	private enum PlayStatus
	{
		None = 0,
		Play,
		VerifyParentalGate
	}
	
	/// <summary>
	/// new PlayStatus() is the zero value, None, so clicks and touches stay off until PlayStart
	/// sets Play.
	/// </summary>
	private PlayStatus mPlayStatus = new PlayStatus();

	// 开始按钮音效
	public AudioClip startAudio = null;

	private GameUISwitchSpriteIDButton mMusicButton = null;
	private TallenorUITransitionPlayer mStartButtonTransPlayer = null;

	#region 场景初始化
	protected override void InitSceneElementTypes ()
	{
		base.InitSceneElementTypes ();
		
		// Adds UI to the element flags gathered by the base class; the bitwise OR keeps whatever
		// the base already set.
		mOwnedSceneElementTypes |= SceneElementType.UI;
	}
	
	protected override void InitUI ()
	{
		base.InitUI ();
		
		// 初始化背景
		Transform backgroundTransform = GameObject.Find ("BackGround").transform;
		if (backgroundTransform != null) {
			Texture backgroundTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture> (backgroundResourceName);
			if (backgroundTexture != null) {
				backgroundTransform.GetComponent<UITexture> ().mainTexture = backgroundTexture;
				backgroundTransform.GetComponent<UITexture> ().uvRect = new Rect (0, 0, 1, 1);
				// The background texture is chosen for the device, shown with its full UV rect and
				// sized to 1366 by 768.
				backgroundTransform.GetComponent<UITexture> ().SetDimensions (1366, 768);
			}
		}
		
		mMusicButton = mUiRootTrans.GetComponentInChildren<GameUISwitchSpriteIDButton> ();
		mMusicButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
		mMusicButton.onWidgetPressed += OnSwitchSpriteButtonPressed;
		
		// 如果开启了家长关卡，将音乐按钮整体向内添加少许空间
		if (GamePluginManager.ShareManager.IsParentalGateEnabled) {
			Vector3 musicPosition = mMusicButton.transform.localPosition;
			// Moves the button toward the centre to 19/20 of its distance while keeping its side,
			// e.g. x = 400 becomes 380 and x = -400 becomes -380.
			float parentalGateOffsetXValue = Mathf.Abs (musicPosition.x) * 19f / 20f;
			if (musicPosition.x > 0) {
				musicPosition.x = parentalGateOffsetXValue;
			} else {
				musicPosition.x = -parentalGateOffsetXValue;
			}
			
			mMusicButton.transform.localPosition = musicPosition;
		}

		GameUISpriteIDButton[] spriteButtonArray = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton> ();
		foreach (GameUISpriteIDButton spriteButton in spriteButtonArray) {
			switch (spriteButton.buttonId) {
			case GameButtonId.Main_MoreGame:
			case GameButtonId.Main_Facebook:
				spriteButton.gameObject.SetActive (false);
				// continue skips the handler subscription below, so the hidden buttons never get
				// click or press handlers.
				continue;
			case GameButtonId.Main_Contest:
			case GameButtonId.Common_Music:
				// Unlike the music button above, these two are moved inward by the same 19/20
				// ratio whether or not the parental gate is on.
				Vector3 buttonPosition = spriteButton.transform.localPosition;
				float parentalGateOffsetXValue = Mathf.Abs (buttonPosition.x) * 19f / 20f;
				if (buttonPosition.x > 0) {
					buttonPosition.x = parentalGateOffsetXValue;
				} else {
					buttonPosition.x = -parentalGateOffsetXValue;
				}
				spriteButton.transform.localPosition = buttonPosition;
				break;
			}

			if (spriteButton.buttonId == GameButtonId.Main_Start) {
				mStartButtonTransPlayer = spriteButton.GetComponent <TallenorUITransitionPlayer> ();
				if (mStartButtonTransPlayer != null) {
					// The transition player sits on the start button's own object, so this hides
					// the button itself until PlayStart makes it appear.
					mStartButtonTransPlayer.gameObject.SetActive (false);
				}
			}
			
			spriteButton.onWidgetClicked += OnSpriteButtonClicked;
			spriteButton.onWidgetPressed += OnSpriteButtonPressed;
		}

		// 隐藏主题娃娃
		// 停止角色的Idle动画循环
		TallenorDressController.SharedController.StopCharacterIdleAnimation (true);
		// 隐藏根节点
		GameMainController.SharedController.SceneCharacterRootTrans.gameObject.SetActive (false); 
	}
	
	protected override void CleanUI ()
	{
		if (mUiRootTrans != null) {
			mMusicButton.onWidgetClicked -= OnSwitchSpriteButtonClicked;
			mMusicButton.onWidgetPressed -= OnSwitchSpriteButtonPressed;
			
			// GetComponentsInChildren skips inactive objects, so buttons hidden at this point are
			// not visited; removing a handler that was never added is a no-op in C#.
			GameUISpriteIDButton[] spriteButtonArray = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton> ();
			foreach (GameUISpriteIDButton spriteButton in spriteButtonArray) {
				spriteButton.onWidgetClicked -= OnSpriteButtonClicked;
				spriteButton.onWidgetPressed -= OnSpriteButtonPressed;
			}
		}
		
		base.CleanUI ();
	}
	#endregion
	
	#region 场景属性设置
	public override void SwitchSceneSound (bool pEnabled)
	{
		base.SwitchSceneSound (pEnabled);

		mMusicButton.IsOn = pEnabled;
		// The button's click sound component is enabled only when scene sound is off.
		mMusicButton.GetComponent<UIPlaySound> ().enabled = !pEnabled;
	}
	#endregion
	
	#region 场景展示序列
	protected override void PlayStart ()
	{
		base.PlayStart ();
		
		// From here ProcessButtonClick handles clicks and AllowUITouch defers to the base class.
		mPlayStatus = PlayStatus.Play;

		// The title scene plays the Spa track looped; PlayBgMusic keeps it going without restart
		// if that clip is already playing.
		GameMainController.SharedController.PlayBgMusic (GameData.SharedData.BgMusicResourceName (GameBgMusicType.Spa), true);
		GamePluginManager.ShareManager.ShowMoreApps (true);
		mGameMainController.ShowOrHideAppShelf (true);
		if (mStartButtonTransPlayer != null) {
			mStartButtonTransPlayer.gameObject.SetActive (true);
			mStartButtonTransPlayer.Appear();
		}
	}
	
	protected override void PlayEnd ()
	{
		// Set before the base call, so further clicks return false and touches are refused while
		// the scene exits.
		mPlayStatus = PlayStatus.None;

		// 播放声音
		if (mMainController.MusicIsOn && startAudio != null && GetComponent<AudioSource>() != null) {
			GetComponent<AudioSource>().PlayOneShot (startAudio);
		}

		base.PlayEnd ();
	}
	#endregion
	
	#region 事件处理
	// 处理返回按钮点击事件
	// 返回true，表示我们处理了这个事件
	// 返回false，表示返回按钮推出游戏
	public override bool ProcessBackEvent ()
	{
		if (base.ProcessBackEvent ()) {
			return true;
		}
		
		// Back quits the game only on the idle title screen; while the parental gate or the scene
		// exit is running, the back press is swallowed.
		if (mPlayStatus != PlayStatus.Play) {
			return true;
		}
		
		// Returning true after Quit keeps the controller's Update from calling Quit a second time.
		Application.Quit ();
		return true;
	}
	
	// 处理按钮点击事件
	protected override bool ProcessButtonClick (IGameUIButtonIdentifier pButton)
	{
		// With status None no button is handled here and the base class is not asked either.
		if (mPlayStatus == PlayStatus.None) {
			return false;
		}
		
		bool handled = true;
		switch (pButton.ButtonId) {
		// 开始游戏
		case GameButtonId.Main_Start:
			// The target is stored in the controller before PlayEnd, since OnSceneManagerEnded
			// switches to the stored next scene id.
			GameMainController.SharedController.WillSwitchNextScene (GameSceneId.Map);
			TallenorAdRewardController.SharedController.ActivitiesNumberCount ("Cover_Page", new Dictionary<string, string>(){{"Clicks", "Play"}});
			PlayEnd ();
			break;
		case GameButtonId.Main_Contest:
			GamePluginManager.ShareManager.WebViewShowContest();
			break;
		case GameButtonId.Main_ForParents:
			StartCoroutine (VerifyParentalGateAndProcessAction (GamePluginManager.ShareManager.ShowForParents));
			TallenorAdRewardController.SharedController.ActivitiesNumberCount ("Cover_Page", new Dictionary<string, string>(){{"Clicks", "For_Parents"}});
			break;
		case GameButtonId.Main_Facebook:
			// Facebook counts as handled with no action, so the base class never sees it.
			break;
		default:
			handled = false;
			break;
		}
		
		if (!handled) {
			handled = base.ProcessButtonClick (pButton);
		}
		
		return handled;
	}
	#endregion
	
	#region 功能及属性
	// 验证家长关卡，并处理某种操作
	private IEnumerator VerifyParentalGateAndProcessAction (Action pAction)
	{
		// A null action returns before the status changes, so the scene stays in Play.
		if (pAction == null) {
			yield break;
		}
		
		// Changing the status here makes AllowUITouch false and ProcessBackEvent swallow the back
		// press until verification ends.
		mPlayStatus = PlayStatus.VerifyParentalGate;
		
		// With the gate off isVerifyed starts true and the action runs at once; with it on, the
		// callback's result decides.
		bool isVerifyed = !GamePluginManager.ShareManager.IsParentalGateEnabled;
		if (!isVerifyed) {
			yield return StartCoroutine (GamePluginManager.ShareManager.ShowParentalGate (delegate (bool pIsverified) {
				isVerifyed = pIsverified;
			}));
		}
		
		if (isVerifyed) {
			pAction.Invoke ();
		}
		
		// Play is restored whether verification passed or failed, so the title screen takes input
		// again either way.
		mPlayStatus = PlayStatus.Play;
	}
	
	protected override bool AllowUITouch {
		get {
			// Any status other than Play refuses touches, e.g. during verification or after
			// PlayEnd, before the base class rules are checked.
			if (mPlayStatus != PlayStatus.Play) {
				return false;
			}
			
			return base.AllowUITouch;
		}
	}
	#endregion
}
