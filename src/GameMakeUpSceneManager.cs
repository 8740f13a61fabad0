/*
 * Runs the makeup scene, where the character can be dressed from icon grids and painted with a
 * draggable tool. Init resets the per-category option results in the shared GameData, and the
 * Init* overrides build the background, the posed character and the UI panels. PlayStart enters
 * the first category step, and PlayUpdate then acts as a small state machine on mPlayStatus: it
 * waits for atlases, style items or skin items to load, applies them and returns to DressPlay, the
 * only status that lets scene or UI touches through. Icon clicks split on whether the category
 * allows makeup. Makeup items are loaded into the tool, whose drag events feed screen points to
 * GameMakeupController, while other items are dressed, removed or skinned directly. Each category
 * the player uses is marked in the option results, which CleanContent turns into the scene score.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using RenreRia;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;

public class GameMakeUpSceneManager : GameSceneManagerBase {
	/// <summary>
	/// Grid cell height for each category name, which is the first entry of a UI category's
	/// Categories. SwitchUiDressIconButtons reads it for the grid and for every icon collider, so a
	/// name missing here makes the Dictionary indexer throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, float>		 	mCategoryUiGridCellHeight 			= new Dictionary<string, float> ();
	/// <summary>
	/// Only the x of each vector is used. It becomes the icon panel's local x after the icon grid
	/// for that category is rebuilt.
	/// </summary>
	private Dictionary<string,Vector3>		 	mCategoryUiPanelSpringPosition		= new Dictionary<string,Vector3> ();
	
	private bool								mMakeUpMode							= false;
	/// <summary>
	/// Drives PlayUpdate. DressPlay is the only value that allows scene and UI touches, and None
	/// makes ProcessButtonClick ignore every button.
	/// </summary>
	private PlayStatus							mPlayStatus							= PlayStatus.None;
	
	private GameData							mData								= null;
	private TallenorDressController					mDressController					= null;
	private TallenorDressAssetManager				mDressAssetManager					= null;
	
	private GameMakeupController				mMakeupController					= null;
	
	/// <summary>
	/// Loaded per device in InitUI, then given to sprites that have no atlas and to every category
	/// button. Its texture is unloaded in CleanUI.
	/// </summary>
	public string								needMatchedUIAtlasResourceName		= "uiatlas_common";
	public string								backgroundResourceName				= null;
	private UITexture							mBackground							= null;
	private UIAtlas								mNeedMatchedUIAtlas					= null;
	
	public GameObject							uiCategoryButtonObjectPrefab		= null;
	private UIPanel								mUiDressCategoryPanel				= null;
	/// <summary>
	/// Kept paired with mCurrUICategoryData by SwitchUICategoryButton, and set back to null on a
	/// step switch so that the rebuilt grid can select the new button.
	/// </summary>
	private GameUIDressCategoryFrameSpriteButton	mCurrSelectedCategoryButton			= null;
	/// <summary>
	/// Set by UpdateDressPanel and used once in the DressIconPrepare case, so the category grid is
	/// rebuilt only when a step changes and not when another category of the same step is picked.
	/// </summary>
	private bool								mUICategoryPanelShouldUpdated		= false;
	/// <summary>
	/// Local y of the category panel, captured in InitUI. Each category rebuild moves the panel
	/// back to this y and zeroes its clip offset, so the list starts at the top again.
	/// </summary>
	private float								mUiDressCategoryPanelOriginPosY		= 0.0f;
	
	/// <summary>
	/// Icon prefabs per category, chosen by GetCategoryIconItemPrefab. They are set to null during
	/// teardown, so the grid cannot be rebuilt after CleanContent or CleanUI.
	/// </summary>
	public GameObject							uiIconItemObjectPrefab_eyebrows_shap	= null;
	public GameObject							uiIconItemObjectPrefab_eyelash			= null;
	public GameObject							uiIconItemObjectPrefab_eyeline			= null;
	public GameObject							uiIconItemObjectPrefab_eyeshadow		= null;
	public GameObject							uiIconItemObjectPrefab_lip_gloss		= null;
	public GameObject							uiIconItemObjectPrefab_lipstick			= null;
	public GameObject							uiIconItemObjectPrefab_painting			= null;
	public GameObject							uiIconItemObjectPrefab_pupil			= null;
	public GameObject							uiIconItemObjectPrefab_rouge			= null;
	public GameObject							uiIconClearItemObjectPrefab				= null;
	
	private TallenorUITransitionPlayer				mUiDressIconTransition					= null;
	private UIPanel								mUiDressIconPanel						= null;
	
	private UITexture					mLeftBgTexture							= null;
	private UITexture					mRightBgTexture							= null;
	private Vector3						mHitPointPos							= Vector3.zero;
	private Vector3						mHitPointOffset							= Vector3.zero;
	private float						mUiDressIconPanelOriginPosX				= 0.0f;
	
	/// <summary>
	/// Only one FocusSceneContent coroutine moves the character at a time. A new call sets
	/// mContentFocusForceStop, so the running one quits after its next frame and clears both flags,
	/// and then the new one starts. While this is true, AllowSceneTouch refuses touches.
	/// </summary>
	private bool						mContentIsFocusing						= false;
	private bool						mContentFocusForceStop					= false;
	
	/// <summary>
	/// Index into GameData.DressCategoryStepOrders. It is -1 before play and after PlayEnd, and
	/// SwitchDressUICategoryStep moves it by one per call.
	/// </summary>
	private int							mCurrDressUICategoryStepIndex			= -1;
	/// <summary>
	/// Per-step data is built lazily by InitUICategoryStepData. Stepping back reuses the stored
	/// entry instead of building it again.
	/// </summary>
	private GameDressUICategoryStepData[] mDressUICategoryStepDatas				= null;
	
	private TallenorUIDressCategoryData		mCurrUICategoryData						= null;
	
	private TallenorUITransitionPlayer				mMakeUpBGPanelTransition				= null;
	
	/// <summary>
	/// Hint animation objects spawned by CreateSigns, at most one at a time, because CleanSigns
	/// always runs just before CreateSigns.
	/// </summary>
	private GameObject					mEyelineAni								= null;
	private GameObject					mEyeshadowAni							= null;
	private GameObject					mRougeAni								= null;
	private GameObject					mLipStickAni							= null;
	private GameObject					mLipGlossAni							= null;
	
	/// <summary>
	/// Set by CleanSigns(true) when a drag starts while that category's hint is shown. From then on
	/// CreateSigns no longer spawns that hint for this scene instance.
	/// </summary>
	private bool						mEyelineCourse							= false;
	private bool						mEyeshadowCourse						= false;
	private bool						mRougeCourse							= false;
	private bool						mLipStickCourse							= false;
	private bool						mLipGlossCourse							= false;
	
	/// <summary>
	/// allowMultiTouch of the screen UI camera as it was before InitUI turned it off. CleanUI puts
	/// it back.
	/// </summary>
	private bool						mScreenUICameraMultiTouch				= false;
	
	/// <summary>
	/// Dressed renderers that InitContent deactivated for the makeup view. CleanContent activates
	/// them again.
	/// </summary>
	private List<SkinnedMeshRenderer>	mHideCategorys							= null;
	private MeshCollider				mMeshCollider							= null;
	
	private UICamera					mScreenUICamera							= null;
	
	private GameScoreManager			mGameScore								= null;
	
	private GameMakeupToolController	mMakeupToolController					= null;
	public GameObject					uiIconItemObjectPrefab_Cleaner			= null;
	public GameObject					unlockEffectPrefab						= null;
	
	private GameMakeupCleanerController mCurMakeupCleanerController				= null;
	
	private GameObject					mPlayerDoll								= null;
	
	#region Override TallenorSceneManagerBase
	#region Init
	/// <summary>
	/// Fills the shared-controller fields first, because every later Init* override and the play
	/// methods read them.
	/// </summary>
	protected override void Init() {
		base.Init();

		mDressController		= TallenorDressController.SharedController;
		mDressAssetManager		= TallenorDressAssetManager.SharedManager;

		mData					= GameData.SharedData;
		mMakeupController		= GameMakeupController.SharedController;
		
		mCharacterRootTrans.gameObject.SetActive (true);
		mCharacterTrans.gameObject.SetActive(true);
		
		// The option dictionaries survive in GameData between visits, so they are created here
		// only once.
		if(mData.makeupMakeOptionResult == null) mData.makeupMakeOptionResult = new Dictionary<string,bool>();
		if(mData.makeupDressOptionResult == null)mData.makeupDressOptionResult = new Dictionary<string,bool>();
		
		// Categories that allow makeup are reset to false on every entry, so they must be done
		// again each visit. The other categories are only added when missing, so a true result
		// from an earlier visit is kept.
		string[] allCategory = mData.DressStepCategoryNames(GameDressMainCategory.Makeup);
		foreach(string key in allCategory){
			if(mData.DressUICategoryAllowMakeup(key)){
				if(mData.makeupMakeOptionResult.ContainsKey(key)){
					mData.makeupMakeOptionResult[key] = false;
				}else{
					mData.makeupMakeOptionResult.Add(key, false);
				}
			}else{
				if(!mData.makeupDressOptionResult.ContainsKey(key)){
					mData.makeupDressOptionResult.Add(key, false);
				}
			}
		}
		
		mGameScore = GameScoreManager.SharedScore;
		
		// The keys must cover every first category name that the icon panel can show, because
		// SwitchUiDressIconButtons indexes both tables without a check.
		mCategoryUiGridCellHeight.Add("eyebrow", 145.0f);
		mCategoryUiGridCellHeight.Add("lipstick", 98.0f);
		mCategoryUiGridCellHeight.Add("lip_gloss", 98.0f);
		mCategoryUiGridCellHeight.Add("cheek", 145.0f);
		mCategoryUiGridCellHeight.Add("eyeshadow", 140.0f);
		mCategoryUiGridCellHeight.Add("eyeliner", 140.0f);
		mCategoryUiGridCellHeight.Add("eyelash", 140.0f);
		mCategoryUiGridCellHeight.Add("eyecolor", 145.0f);
		mCategoryUiGridCellHeight.Add("painting", 140.0f);

		mCategoryUiPanelSpringPosition.Add("eyebrow", new Vector3(-225f, 0f, 0));		
		mCategoryUiPanelSpringPosition.Add("lipstick", new Vector3(-215f, 0f, 0));	
		mCategoryUiPanelSpringPosition.Add("lip_gloss", new Vector3(-205f, 0f, 0));	
		mCategoryUiPanelSpringPosition.Add("cheek", new Vector3(-230f, 0f, 0));		
		mCategoryUiPanelSpringPosition.Add("eyeshadow", new Vector3(-225f, 0f, 0));	
		mCategoryUiPanelSpringPosition.Add("eyeliner", new Vector3(-225f, 0, 0));	
		mCategoryUiPanelSpringPosition.Add("eyelash", new Vector3(-225f, 0, 0));		
		mCategoryUiPanelSpringPosition.Add("eyecolor", new Vector3(-230f, 0, 0));	
		mCategoryUiPanelSpringPosition.Add("painting", new Vector3(-225f, 0, 0));		
	}
	
	/// <summary>
	/// Scene initialization waits until the dress controller reports all basic dress preparation
	/// ready, and only then defers to the base class rules.
	/// </summary>
	protected override bool IsSceneReadyForInitialization {
		get {
			if(!mDressController.AllBasicDressPrepareIsReady) {
				return false;
			}
			return base.IsSceneReadyForInitialization;
		}
	}
	#endregion
	#region InitSceneElementTypes
	protected override void InitSceneElementTypes() {
		base.InitSceneElementTypes();
		mOwnedSceneElementTypes |= TallenorSceneManagerBase.SceneElementType.UI | TallenorSceneManagerBase.SceneElementType.Content
								| TallenorSceneManagerBase.SceneElementType.Background;
	}
	#endregion
	#region InitBackgroundDistance
	protected override void InitBackgroundDistance() {
		base.InitBackgroundDistance();
		// Shortens the base distance by a factor of 1.5. For example, a base distance of 15
		// becomes 10.
		mBackgroundDistance = mBackgroundDistance / 1.5f;
	}
	#endregion
	#region InitBackground
	protected override void InitBackground() {
		base.InitBackground();
		// The background texture is scaled 1.7 in x and y and placed at local z 1.
		mBackground = GenerateBackgroundUiTexture(new Vector3(1.7f, 1.7f, 1.0f), 0, null, backgroundResourceName);
		mBackground.transform.localPosition = Vector3.forward * 1.0f;
	}
	#endregion
	#region CleanBackground
	/// <summary>
	/// Destroys the GameObjects and clears the fields before the base cleanup, so nothing keeps a
	/// reference to destroyed textures.
	/// </summary>
	protected override void CleanBackground() {
		if(mBackground != null) {
			GameObject.Destroy(mBackground.gameObject);
			mBackground = null;
		}
		
		if (mLeftBgTexture != null) {
			GameObject.Destroy (mLeftBgTexture.gameObject);
			mLeftBgTexture = null;
		}
		
		if (mRightBgTexture != null) {
			GameObject.Destroy (mRightBgTexture.gameObject);
			mRightBgTexture = null;
		}

		base.CleanBackground();
	}
	#endregion
	#region InitContent
	protected override void InitContent(){
		base.InitContent();
		// Applies the current style items, then freezes the character. The animation player stays
		// off until PlayStart turns it on again.
		mDressController.UpdateStyleItems(false, false, true);
		Debug.LogError("this is a test");
		
		mDressController.StopCharacterIdleAnimation(true);
		mCharacterAnimationPlayer.enabled = false;
		
		// The first MegaMorph under the character is the makeup target, and its skinned renderer
		// carries the face material.
		MegaMorph tCharacterMegaMorph = mCharacterTrans.GetComponentInChildren<MegaMorph>();
		SkinnedMeshRenderer tSkinnedMeshRenderer = tCharacterMegaMorph.GetComponentInChildren<SkinnedMeshRenderer>();
		
		// Reading .material gives this renderer its own material instance, so the empty texture
		// put into _DetailTex3 does not change the shared material.
		if(tSkinnedMeshRenderer .material.HasProperty("_DetailTex3")) {
			tSkinnedMeshRenderer.material.SetTexture("_DetailTex3", new Texture() );
		}
		
		mMakeupController.SetMakeupTarget(tCharacterMegaMorph.transform);
				
		mHideCategorys = new List<SkinnedMeshRenderer> ();
		// Each listed category whose dressed renderer can be found is hidden for this scene and
		// remembered, so CleanContent can show it again.
		foreach (string categoryName  in mData.makeupHideCategorys) {
			SkinnedMeshRenderer tRenderer = FindCurDressedStyleMeshRenderer(categoryName);
			if (tRenderer != null) {
				tRenderer.gameObject.SetActive(false);
				mHideCategorys.Add(tRenderer);
			}
		}
		
		// Initial pose. FocusSceneContent keeps the current x and only moves y, scale and angle,
		// so the x of 0.15 set here stays even after resetCharacterPos.
		mCharacterRootTrans.transform.position = new Vector3(0.15f,-3.25f,0);
		mCharacterRootTrans.transform.localScale = new Vector3(6f,6f,6f);
		mCharacterTrans.localPosition = Vector3.zero;
		mCharacterTrans.localEulerAngles = Vector3.zero;
		

		
		// A painting chosen on an earlier visit is stored in GameData.lastMakeupPainting and is
		// reapplied asynchronously.
		if (mData.lastMakeupPainting != null) {
			StartCoroutine(addLastPainting());
		}
		
		// The object tagged Player is scaled up 10 times for this scene, and CleanContent sets it
		// back to one.
		mPlayerDoll = GameObject.FindWithTag("Player");
		if (mPlayerDoll != null) {
			mPlayerDoll.transform.localScale = Vector3.one*10;
		}
	}
	
	/// <summary>
	/// Queues the saved painting items, polls once per frame until the controller reports them
	/// ready, then applies them with all three flags false.
	/// </summary>
	private IEnumerator addLastPainting(){
		
		mDressController.PrepareDesignStyleItems(mData.lastMakeupPainting);
		while(!mDressController.AllWillAddedStyleItemsIsReady){
			yield return new WaitForEndOfFrame();
		}
		mDressController.UpdateStyleItems(false, false, false);
	}
	
	#endregion
	#region CleanContent
	protected override void CleanContent() {
		// Each option marked true in either dictionary adds 100. For example, if lipstick and
		// eyeshadow are marked in the makeup results and nothing is marked in the dress results,
		// the score is 200.
		int tOptionCounts = 0;
		foreach(KeyValuePair<string,bool> kv in mData.makeupMakeOptionResult){
			if(kv.Value)tOptionCounts += 100;
		}
		foreach(KeyValuePair<string,bool> kv in mData.makeupDressOptionResult){
			if(kv.Value)tOptionCounts += 100;
		}

		Debug.LogWarning("tMakeUpScore : " +tOptionCounts);
		
		mGameScore.setModelWithoutItem(GameSceneNames.MakeUp, tOptionCounts);
		
		// Unity's == treats destroyed objects as null, so this check also skips renderers that
		// were destroyed after InitContent hid them.
		foreach(SkinnedMeshRenderer r in mHideCategorys){
			if (r != null) {
				r.gameObject.SetActive(true);
			}
		}
		
		if(mCharacterTrans != null) {
			mCharacterTrans.gameObject.SetActive(false);
		}
		
		uiIconItemObjectPrefab_eyebrows_shap = null;
		uiIconItemObjectPrefab_eyelash = null;
		uiIconItemObjectPrefab_eyeline = null;
		uiIconItemObjectPrefab_eyeshadow = null;
		uiIconItemObjectPrefab_lip_gloss = null;
		uiIconItemObjectPrefab_lipstick = null;
		uiIconItemObjectPrefab_painting = null;
		uiIconItemObjectPrefab_pupil = null;
		uiIconItemObjectPrefab_rouge = null;
		uiIconClearItemObjectPrefab = null;
		mLastIconItem = null;
		
		if (mPlayerDoll != null) {
			mPlayerDoll.transform.localScale = Vector3.one;
			mPlayerDoll = null;
		}
		
		// Releases the makeup textures and clears the makeup controller before the base class
		// tears down the content.
		CleanUsingAssets ();

		base.CleanContent();
	}
	#endregion
	#region InitUI
	protected override void InitUI() {
		base.InitUI();
		
		mUiRootTrans.gameObject.name = "UI Root (2D) - MakeUp";
		
		// Every sprite under the UI root, inactive ones included, that has no atlas gets the
		// device-matched common atlas.
		mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);
		UISprite[] tAllUiSprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
		if(tAllUiSprites != null && tAllUiSprites.Length > 0) {
			foreach (UISprite tUiSprite in tAllUiSprites) {
				if(tUiSprite.atlas == null) {
					tUiSprite.atlas = mNeedMatchedUIAtlas;
				}
			}
		}
		
		// Both panels are found by tag and must exist. The category panel's y is stored so
		// rebuilds can scroll back to the top.
		GameObject tUiDressCategoryPanelObj = GameObject.FindWithTag("UIPanel_DressCategory");
		mUiDressCategoryPanel = tUiDressCategoryPanelObj.GetComponent<UIPanel>();
		mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;
		
		GameObject tUiDressIconPanelObj = GameObject.FindWithTag("UIPanel_DressIcon");
		mUiDressIconPanel = tUiDressIconPanelObj.GetComponentInChildren<UIPanel>();
		Vector3 tUiDressIconPanelPos = mUiDressIconPanel.transform.localPosition;
		
		// The transition player hides and shows the icon panel with the spring coroutines below
		// and reports the end through these events. PlayUpdate checks its IsHided before
		// rebuilding the grid.
		mUiDressIconTransition = tUiDressIconPanelObj.GetComponentInParent<TallenorUITransitionPlayer>();
		mUiDressIconTransition.onUIAppeared += OnDressIconPanelAppeared;
		mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
		mUiDressIconTransition.appearCoroutneFunc = DressIconPanelAppear;
		mUiDressIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;

		// Button sounds follow the music setting at the time the UI is built. Buttons created
		// later copy the same setting when they are built.
		bool tMusicIsOn = mMainController.MusicIsOn;
		
		GameUISpriteIDButton[] tAllSpriteIdbuttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach(GameUISpriteIDButton btn in tAllSpriteIdbuttons) {
			btn.onWidgetClicked += OnSpriteButtonClicked;
			btn.onWidgetPressed += OnSpriteButtonPressed;
			UIPlaySound tPlaySound = btn.GetComponent<UIPlaySound>();
			if(tPlaySound != null) {
				tPlaySound.enabled = tMusicIsOn;
			}
		}

		GameUISwitchSpriteIDButton[] tAllSwitchSpriteIdButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
		foreach(GameUISwitchSpriteIDButton switchBtn in tAllSwitchSpriteIdButtons) {
			switchBtn.onWidgetClicked += OnSwitchSpriteButtonClicked;
			switchBtn.onWidgetPressed += OnSwitchSpriteButtonPressed;
			UIPlaySound tPlaySound = switchBtn.GetComponent<UIPlaySound>();
			if(tPlaySound != null) {
				tPlaySound.enabled = tMusicIsOn;
			}
		}
		mStoreController.onStoreEvent += OnMiniStoreFinished;
		
		// Multi-touch is turned off while this scene runs, so a second finger cannot disturb
		// dragging the makeup tool.
		mScreenUICamera = mGameMainController.ScreenRootTrans.GetComponent<UICamera>();

		if (mScreenUICamera != null) {
			mScreenUICameraMultiTouch = mScreenUICamera.allowMultiTouch;
			mScreenUICamera.allowMultiTouch = false;
		}
		
		// The makeup tool must exist under the UI root. Its drag events carry the whole painting
		// flow: start loads the step, update paints, end records the result.
		mMakeupToolController = mUiRootTrans.GetComponentInChildren<GameMakeupToolController>();
		mMakeupToolController.onDragStart += OnStartDragItem;
		mMakeupToolController.onDragUpdate += OnUpdateDragItem;
		mMakeupToolController.onDragEnd += OnEndDragItem;
		mMakeupToolController.onPress += OnPressItem;

	}
	#endregion
	#region CleanUI
	/// <summary>
	/// Unsubscribes the tool events in the same set as InitUI, then empties both grids. Passing
	/// null to SwitchUiDressIconButtons also unloads the category panel's textures and atlas
	/// textures. After PlayEnd the step index is -1, so SwitchDressUiCategoryButtons only destroys
	/// the buttons.
	/// </summary>
	protected override void CleanUI() {
		mMakeupToolController.onDragStart -= OnStartDragItem;
		mMakeupToolController.onDragUpdate -= OnUpdateDragItem;
		mMakeupToolController.onDragEnd -= OnEndDragItem;
		mMakeupToolController.onPress -= OnPressItem;
		mMakeupToolController = null;

		if (mScreenUICamera != null) {
			mScreenUICamera.allowMultiTouch = mScreenUICameraMultiTouch;
		}

		if (mUiDressIconPanel != null) {
			SwitchUiDressIconButtons(mUiDressIconPanel, null);
			mUiDressIconPanel = null;
		}
		if (mUiDressCategoryPanel != null) {
			SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
			mUiDressCategoryPanel = null;
		}
		
		mStoreController.onStoreEvent -= OnMiniStoreFinished;

		CleanUsingAssets();

		if(mNeedMatchedUIAtlas != null) {
			// Resources.UnloadAsset frees the atlas texture from memory. The sprites that still
			// use it are on their way out with the UI.
			Resources.UnloadAsset(mNeedMatchedUIAtlas.texture);
			mNeedMatchedUIAtlas = null;
		}
		uiCategoryButtonObjectPrefab = null;
		uiIconItemObjectPrefab_Cleaner = null;
		unlockEffectPrefab = null;
		
		uiIconItemObjectPrefab_eyebrows_shap = null;
		uiIconItemObjectPrefab_eyelash = null;
		uiIconItemObjectPrefab_eyeline = null;
		uiIconItemObjectPrefab_eyeshadow = null;
		uiIconItemObjectPrefab_lip_gloss = null;
		uiIconItemObjectPrefab_lipstick = null;
		uiIconItemObjectPrefab_painting = null;
		uiIconItemObjectPrefab_pupil = null;
		uiIconItemObjectPrefab_rouge = null;
		uiIconClearItemObjectPrefab = null;

		CleanUIRootTextures();
		base.CleanUI();
	}
	#endregion
	#region IsSceneReadyForExit
	protected override bool IsSceneReadyForExit {
		get {
			if(!base.IsSceneReadyForExit) {
				return false;
			}
			
			return true;
		}
	}
	#endregion
	#region ProcessWhenSceneInited
	protected override void ProcessWhenSceneInited() {
		base.ProcessWhenSceneInited();
	}
	#endregion
	#region SwitchSceneSound
	public override void SwitchSceneSound(bool pEnabled) {
		base.SwitchSceneSound(pEnabled);
	}
	#endregion
	#region PlayStart
	protected override void PlayStart() {
		base.PlayStart();

		// Starts the background music, sets the step to -1 so the next step switch lands on step
		// 0, and turns the animation player back on, which InitContent turned off.
		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.DressupAndMakeup), true);
		mCurrDressUICategoryStepIndex = -1;
		
		SwitchDressUICategoryStep(true);

		mCharacterAnimationPlayer.enabled = true;
	}
	#endregion
	#region PlayUpdate
	protected override void PlayUpdate() {
		base.PlayUpdate();
		
		// PlayStatus cases other than these three need no work per frame.
		switch (mPlayStatus) {
		case PlayStatus.DressIconPrepare:
			// The icon grid is rebuilt only after the category's icon atlases have loaded and the
			// hide transition has fully finished, so the grid is never swapped while it is on
			// screen.
			if(!mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData)) {
				break;
			}
			if(!mUiDressIconTransition.IsHided) {
				break;
			}
			// Icons are rebuilt before the categories. SwitchDressUiCategoryButtons then selects
			// again the button whose data matches mCurrUICategoryData.
			SwitchUiDressIconButtons(mUiDressIconPanel, mCurrUICategoryData);

			if (mUICategoryPanelShouldUpdated) {
				SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
				mUICategoryPanelShouldUpdated = false;
			}
			
			mUiDressIconTransition.Appear();
			resetCharacterPos();
			
			ResumeDressPlayStatus();
			break;
		case PlayStatus.DressPrepare:
			// Waits for the queued additions or removals, applies them, asks the main controller
			// to clean assets, and then copies the face morph values onto the newly dressed eye
			// and eyelash meshes one frame later.
			if(!mDressController.AllWillAddedStyleItemsIsReady) {
				break;
			}
			mDressController.UpdateStyleItems(true, false, true);
			mGameMainController.RequestCleanAssets();
			
			ResumeDressPlayStatus();
			
			StartCoroutine(ResetEyelashAndEyeMorph());
			break;
		case PlayStatus.DressSkinSwitch:
			// Same waiting pattern for a skin switch queued by PrepareSwitchSkin.
			if(!mDressController.AllWillSwitchSkinItemsIsReady) {
				break;
			}
			
			mDressController.UpdateDressSkin();
			mGameMainController.RequestCleanAssets();
			
			ResumeDressPlayStatus();
			break;
		}
	}
	#endregion
	
	private void iconClick() {
	}
	
	#region PlayEnd
	/// <summary>
	/// Setting the status to None blocks touches and buttons, and it also keeps PlayUpdate from
	/// rebuilding the icon panel that UpdateDressPanel is about to hide.
	/// </summary>
	protected override void PlayEnd() {
		mCurrDressUICategoryStepIndex = -1;
		mCurrUICategoryData = null;
		mPlayStatus = PlayStatus.None;
		
		UpdateDressPanel(true);

		base.PlayEnd();
	}
	#endregion
	
	#region InitSceneGestureTypes
	protected override void InitSceneGestureTypes() {
		base.InitSceneGestureTypes();
		mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch | TallenorGestureType.TwoFingerDrag;
	}
	#endregion
	#region InitSceneGestureMaps
	protected override void InitSceneGestureMaps() {
		base.InitSceneGestureMaps();
		// Adds TwoFingerDrag as the inferior gesture of Pinch in the base class gesture map.
		mInferiorityGestureMaps.Add(TallenorGestureType.Pinch, new TallenorGestureType[] { TallenorGestureType.TwoFingerDrag } );
	}
	#endregion
	#region AllowSceneTouch
	/// <summary>
	/// The character refuses touches outside DressPlay, while the store is updating product info,
	/// during a UI drag, and while a focus move is running, in that order, before the base rules
	/// apply.
	/// </summary>
	protected override bool AllowSceneTouch {
		get {
			if(mPlayStatus != PlayStatus.DressPlay || mStoreController.StoreProductInfoIsUpdating) {
				return false;
			}

			if (mUiDraging) {
				return false;
			}
			
			if(mContentIsFocusing) {
				return false;
			}
			
			return base.AllowSceneTouch;
		}
	}
	#endregion
	#region ProcessScenePress
	/// <summary>
	/// A press is reported as handled only when the scene allows touch. Otherwise false leaves it
	/// to other handlers.
	/// </summary>
	protected override bool ProcessScenePress(FingerDownEvent pDownEvent) {
		if(!AllowSceneTouch) {
			return false;
		}
		
		return true;
	}
	#endregion
	#region ProcessSceneTapAfterBase
	/// <summary>
	/// Reports the tap as handled whether the base handled it or not.
	/// </summary>
	protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture) {
		if(base.ProcessSceneTapAfterBase(pTapGesture)) {
			return true;
		}

		return true;
	}
	#endregion
	#region ProcessSceneDragAfterBase
	private float mDelataMoveY = 0.0f;
	/// <summary>
	/// Started removes any hint sign without marking its course as done and stores the y delta.
	/// Updated turns the character around y by half the x delta, against the drag: a DeltaMove.x of
	/// 40 turns it by -20 degrees.
	/// </summary>
	protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture) {
		if(base.ProcessSceneDragAfterBase(pDragGesture)) {
			return true;
		}
		
		switch (pDragGesture.Phase) {
		case ContinuousGesturePhase.Started:
			CleanSigns();
			mDelataMoveY = pDragGesture.DeltaMove.y;
			break;
		case ContinuousGesturePhase.Updated:
			mCharacterTrans.Rotate(0f, -pDragGesture.DeltaMove.x / 2f, 0f);
			break;
		case ContinuousGesturePhase.Ended:
			break;
		}

		return true;
	}
	#endregion
	#region ProcessScenePinchAfterBase
	/// <summary>
	/// Pinch is taken as handled without changing the scene.
	/// </summary>
	protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture) {
		if(base.ProcessScenePinchAfterBase(pPinchGesture)) {
			return true;
		}
		
		return true;
	}
	#endregion
	
	#region AllowUITouch
	/// <summary>
	/// UI widgets react only while the scene is in DressPlay.
	/// </summary>
	protected override bool AllowUITouch {
		get {
			if(mPlayStatus != PlayStatus.DressPlay) {
				return false;
			}
			return base.AllowUITouch;
		}
	}
	#endregion
	#endregion
	#region Panel BG Action
	private void onMakeUpBGPanelAppeared(TallenorUITransitionPlayer pPanel) {
		
	}
	
	private void onMakeUpBGPanelDisappeared(TallenorUITransitionPlayer pPanel) {
		
	}
	#endregion
	#region DressCategory Panel Action
	/// <summary>
	/// Shows the icon panel again if the category panel appears while the icon panel is hidden.
	/// </summary>
	private void OnDressCategoryPanelAppeared (TallenorUITransitionPlayer pPanel) {
		if(mUiDressIconTransition.IsHided) {
			mUiDressIconTransition.Appear();
		}
	}
	private void OnDressCategoryPanelDisappeared (TallenorUITransitionPlayer pPanel) {

	}

	/// <summary>
	/// Clicking the category that is already selected does nothing. Otherwise the new category
	/// becomes current, the icon panel starts hiding without rebuilding the categories, the tool is
	/// reset, and PlayUpdate rebuilds the icons once the panel is hidden.
	/// </summary>
	private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem) {
		if(!AllowUITouch) {
			return;
		}
		
		if(pItem == mCurrSelectedCategoryButton) {
			return;
		}
		
		SwitchUICategoryButton(pItem as GameUIDressCategoryFrameSpriteButton);

		UpdateDressPanel(false);
		mMakeupToolController.ResetSelfStatus();
		
		mPlayStatus = PlayStatus.DressIconPrepare;
	}
	private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown) {

	}
	#endregion
	#region DressIcon Panel Action
	private void OnDressIconPanelAppeared (TallenorUITransitionPlayer pPanel) {
	}
	
	private void OnDressIconPanelDisappeared (TallenorUITransitionPlayer pPanel) {
	}

	/// <summary>
	/// Gives back the texture references taken by GetMakeUpStepData: UnuseTexture on the first
	/// texture of each material info of the current makeup item. Then it drops the bundle's and the
	/// asset manager's unused data and clears the makeup controller. The grid teardown, category
	/// changes and scene cleanup all call it.
	/// </summary>
	private void CleanUsingAssets() {
		mSelectedIconItemData = null;
		
		if (mMakeupModeIconItemData != null) {
			TallenorDressModelPackBundleRefData rData = mMakeupModeIconItemData.linkedModelPackBundleData;
			foreach (TallenorDressMaterialInfo tMaterialinfo in mMakeupModeIconItemData.linkedModelItemInfo.materialInfos) {
				rData.UnuseTexture(tMaterialinfo.commonPropertyInfo.textures[0]);
			}
			rData.CleanAllUnusedDatas();
			mDressAssetManager.CleanAllUnusedModelDatas();
		}
		mMakeupModeIconItemData = null;

		mMakeupController.CleanAssets();
		// The makeup step goes with the assets, so the next drag of the tool loads it again.
		mLastIconName = string.Empty;
	}
	
	/// <summary>
	/// Dress items toggle. A dressed item is queued for removal. An undressed one loses its
	/// new-unlock flag and is queued for adding. Either way DressPrepare lets PlayUpdate apply it.
	/// Skin items are queued only when not already worn.
	/// </summary>
	private void OnDressupModeIconItemClicked(GameUIDressIconSpriteButton iconItem) {

		if (iconItem.ItemData is TallenorDressStyleCategoryItemData) {
			TallenorDressStyleCategoryItemData itemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
			string itemName = iconItem.name;

			Debug.LogWarning ("name " + itemName);
			// Grid names of unlocked items carry a leading underscore, which is removed here to
			// get the style item key.
			if (itemName.StartsWith("_")) {
				itemName = itemName.Remove(0, 1);
			}

			if (mDressController.StyleItemIsDressed(itemName)) {
				mDressController.PrepareRemoveStyleItem(itemName, itemData);
			} else {
				mDressAssetManager.DressStylePackCancelNewUnlockFlag((TallenorDressStylePackInfo)itemData.linkedIconPackBundleData.IconPackInfo, itemData.StyleItemInfo.id);
				iconItem.IsNew = false;
				
				mDressController.PrepareAddStyleItem(itemName, itemData);
			}
			
			mPlayStatus = PlayStatus.DressPrepare;
			
			// A painting replaces the stored painting with a single entry from category to icon,
			// which InitContent reapplies on the next visit. The character plays the face
			// animation named in GameData while other items only restart the animation player.
			if(itemData.StyleItemInfo.category == mData.GetCategoryName(GameDressSubCategory.painting)){
				if(mData.lastMakeupPainting == null) mData.lastMakeupPainting = new Dictionary<string, string>();
				else mData.lastMakeupPainting.Clear();
				mData.lastMakeupPainting.Add(mData.GetCategoryName(GameDressSubCategory.painting), itemData.StyleItemInfo.icon);
				
				StartCoroutine(StopPalyOperationAnimation(mData.mCharacterFaceSee.AnimName));
			}else{
				mCharacterAnimationPlayer.SwitchAnimation(true);
			}
			
			SetFromMakeup();
		}

		else if (iconItem.ItemData is TallenorDressSkinCategoryItemData) {
			
			TallenorDressSkinCategoryItemData skinItemData = (TallenorDressSkinCategoryItemData)iconItem.ItemData;
			if(mDressController.StyleItemIsSkinned(skinItemData.SkinItemInfo.name)) {
				return;
			}
			mDressController.PrepareSwitchSkin(skinItemData);
			mPlayStatus = PlayStatus.DressSkinSwitch;
		}
	}

	private void OnMakeupModeIconItemClicked(GameUIDressIconSpriteButton iconItem) {
		TallenorDressStyleCategoryItemData itemData	= (TallenorDressStyleCategoryItemData)iconItem.ItemData;
		MakeupStepType makeupType = GameData.SharedData.GetMakeupType(itemData.StyleItemInfo.category);
	}
	
	/// <summary>
	/// On release only, the makeup button's selection frame is hidden and both the tool and the
	/// current step type are reset, so the next stroke starts clean.
	/// </summary>
	private void OnMakeupCleanerPressed(GameObject pObj, bool pIsPress){
		if(!pIsPress){
			if (mMakeupModeIconItemData != null) {
				mMakeupModeIconButton.selectTarget.gameObject.SetActive(false);
			}
			
			if (mMakeupToolController != null) {
				mMakeupToolController.ResetSelfStatus();
			}
			
			if (mMakeupController != null) {
				mMakeupController.ResetCurrentStepType();
			}
		}
	}
	
	private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown) {
		if(!AllowUITouch) {
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed) {
			return;
		}
		if(pItem  is GameUIDressIconSpriteButton) {
			GameUIDressIconSpriteButton iconItem = pItem as GameUIDressIconSpriteButton;
			
			if(pIsDown){
				string tCategory = ((TallenorDressStyleItemInfo)iconItem.ItemData.itemInfo).category;
			}
		}
	}
	
	/// <summary>
	/// Locked items go through CheckItemHasRemainingCount, which starts an unlock or the store and
	/// stops the click. Items of categories that allow makeup are picked up by the tool, and the
	/// rest are dressed or undressed at once. Both paths then move the character to the category's
	/// focus point and mark the category's option result.
	/// </summary>
	private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem) {
		if(!AllowUITouch) {
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed) {
			return;
		}
		
		if(!CheckItemHasRemainingCount(pItem.gameObject)) {
			return;
		}
		
		GameUIDressIconSpriteButton iconItem = pItem  as GameUIDressIconSpriteButton;
		TallenorDressStyleCategoryItemData itemData	= (TallenorDressStyleCategoryItemData)iconItem.ItemData;
		
		if(GameData.SharedData.DressUICategoryAllowMakeup (itemData.StyleItemInfo.category)) {
			mCurMakeupModeIconName = itemData.itemInfo.icon;
			
			if (mMakeupModeIconItemData != null) {
				mMakeupModeIconItemData.linkedUiIconItem.Selected = false;
				mMakeupModeIconButton = null;
			}
			
			// A different button frees the assets of the old one and clears mLastIconName, so the
			// next tool drag loads the new step. Clicking the same button again keeps the loaded
			// step.
			if (mLastName != iconItem.name) {
				CleanUsingAssets();
				mLastName = iconItem.name;
				mLastIconName = string.Empty;
			}
			
			mMakeupModeIconItemData = itemData;
			mMakeupModeIconButton = iconItem;
			mMakeupModeIconItemData.linkedUiIconItem.Selected = true;
			
			OnMakeupModeIconItemClicked (iconItem);

			InitCurrentToolSpriteItem(iconItem);
		} else {
			if(mSelectedIconItemData != null) {
				mSelectedIconItemData.linkedUiIconItem.Selected	= false;
				mSelectedIconButton = null;
			}
			
			CleanUsingAssets();
			mSelectedIconItemData = itemData;
			mSelectedIconButton = iconItem;
			mSelectedIconItemData.linkedUiIconItem.Selected	= true;
			
			OnDressupModeIconItemClicked (iconItem);
		}
		Debug.LogWarning ("sss " + itemData.itemInfo.icon + " -- " + mCurMakeupModeIconName);
		
		// The focus uses the current UI category's first category name. A duration of -1 lets
		// FocusSceneContent work out the time from the distance.
		string tCategoryName = mCurrUICategoryData.Categories[0];
		TallenorDressGlobalCatetoryInfo catInfo = mDressAssetManager.GetDressCategoryInfo(tCategoryName);
		StartCoroutine(FocusSceneContent(catInfo.focusPos, Vector3.one * catInfo.focusScale, catInfo.focusAngle, -1f));
		
		SetOptionResult(itemData.StyleItemInfo.category);
	}
	
	/// <summary>
	/// After a purchase, every style icon's Locked is worked out again from its model pack lock and
	/// the reward unlocks, and dragging is allowed exactly for unlocked icons.
	/// </summary>
	private void OnMiniStoreFinished(GameStoreController.EventState pState) {
		if(pState == GameStoreController.EventState.BuySuccessful) {
			UIGrid tUiGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
			if(tUiGrid != null) {
				GameUIDressIconSpriteButton[] tIconButtons = tUiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
				foreach(GameUIDressIconSpriteButton iconItem in tIconButtons) {
					TallenorDressIconCategoryItemData tItemData = iconItem.ItemData;
					if(tItemData is TallenorDressStyleCategoryItemData) {
						TallenorDressStyleCategoryItemData styleItemData = tItemData as TallenorDressStyleCategoryItemData;
						TallenorDressStyleItemInfo styleItemInfo = (tItemData as TallenorDressStyleCategoryItemData).StyleItemInfo;
						iconItem.Locked = mDressAssetManager.DressModelPackIsLocked (styleItemInfo.modelPack) && !mDressController.DressItemIsRewardUnlocked(styleItemData.StyleItemInfo.modelItem);
						GameMakeupDragButton script =  iconItem.GetComponent<GameMakeupDragButton>();
						if(script != null){
							script.AllowDrag = !iconItem.Locked;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends the character back to the default y and scale with angle 0. The x is ignored because
	/// FocusSceneContent keeps the current x.
	/// </summary>
	private void resetCharacterPos(){
		StartCoroutine(FocusSceneContent(new Vector3(0.13f, -3.25f, 0f), Vector3.one * 6f, 0f, -1f));
	}
	
	private void OnDressIconClearItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown) {
		if(!AllowUITouch) {
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed) {
			return;
		}
		
		if(pItem is GameUIDressIconSpriteButton) {
			GameUIDressIconSpriteButton iconItem = pItem as GameUIDressIconSpriteButton;
			iconItem.Pressed = pIsDown;
		}
	}
	
	/// <summary>
	/// Queues removal of every style item in the current UI category, and PlayUpdate applies it
	/// through DressPrepare.
	/// </summary>
	private void OnDressIconClearItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem) {
		if(!AllowUITouch) {
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed) {
			return;
		}
		
		mDressController.PrepareRemoveStyleItemsByUICategory(mCurrUICategoryData);
		mMakeUpMode = false;
		mPlayStatus = PlayStatus.DressPrepare;
	}
		
	/// <summary>
	/// Back goes to the dress scene and Next goes to the pet house, each ending play. Any other id,
	/// or any id while the status is None, falls through unhandled here, and the former are passed
	/// to the base class.
	/// </summary>
	protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {
		if(mPlayStatus == PlayStatus.None) {
			return false;
		}
		
		bool tBtnIsProcessed = true;
		switch(pButton.ButtonId) {
		case GameButtonId.Common_Back:
			GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Dress);
			PlayEnd();
			break;
		case GameButtonId.Common_Next:
			GameMainController.SharedController.WillSwitchNextScene(GameSceneId.PetHouse);
			PSDKDoneFromScene();
			PlayEnd();
			break;
		default:
			tBtnIsProcessed = false;
			break;
		}
		
		if(!tBtnIsProcessed) {
			tBtnIsProcessed = base.ProcessButtonClick(pButton);
		}

		return tBtnIsProcessed;
	}
	
	/// <summary>
	/// The base class gets the first chance. Otherwise the back event steps one category step back,
	/// but only in DressPlay. From step 0 this leaves for the map.
	/// </summary>
	public override bool ProcessBackEvent() {
		if(base.ProcessBackEvent()) {
			return true;
		}
		
		if(mPlayStatus != PlayStatus.DressPlay) {
			return false;
		}

		SwitchDressUICategoryStep(false);
		return true;
	}
	#endregion
	#region Tool Method
	/// <summary>
	/// Builds the icon lists for the current step. It inherits the dressed slot info of the step
	/// before, then for each makeup UI category that shows in the panel it keeps items that have
	/// both icon names, are compatible with the step and whose model pack is not hidden.
	/// </summary>
	private void InitUICategoryStepData() {
		if(mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length) {
			return;
		}

		if(mDressUICategoryStepDatas == null) {
			mDressUICategoryStepDatas = new GameDressUICategoryStepData[mData.DressCategoryStepOrders.Length];
		}
		
		GameDressUICategoryStepData currStepData = new GameDressUICategoryStepData();
		if(mCurrDressUICategoryStepIndex > 0) {
			currStepData.AddDressedSlotInfo(mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex - 1].DressedSlotInfo);
		}

		Dictionary<GameDressSubCategory, string> tUiCategories = mData.DressUISubCategoryInfos(GameDressMainCategory.Makeup);
		foreach(string uiCategory in tUiCategories.Values) {
			TallenorUIDressCategoryData uiCategoryData = mDressAssetManager.DressUICategoryData(uiCategory);
			if(uiCategoryData == null || !uiCategoryData.ShouldShowInPanel) {
				continue;
			}
			
			List<TallenorDressCategoryItemPackData> tCategoryItemPackDatas = uiCategoryData.CategoryItemPackDatas;
			if(tCategoryItemPackDatas == null || tCategoryItemPackDatas.Count <= 0) {
				continue;
			}

			// One list serves all packs of a UI category, so each AddAvailableIconItemDatas call
			// gets the same list, grown by every pack handled so far.
			List<TallenorDressIconCategoryItemData> tIconCategoryItemDatas	= new List<TallenorDressIconCategoryItemData>();
			foreach(TallenorDressCategoryItemPackData tCategoryItemPackData in tCategoryItemPackDatas) {
				if(!currStepData.IsCompatibleWithCategoryData(tCategoryItemPackData)) {
					continue;
				}
				
				var tIconCategoryItemDataDictionary = tCategoryItemPackData.ItemDatas;
				foreach(TallenorDressIconCategoryItemData tIconCategoryItemData in tIconCategoryItemDataDictionary.Values) {
					if(string.IsNullOrEmpty(tIconCategoryItemData.itemInfo.icon) || string.IsNullOrEmpty(tIconCategoryItemData.itemInfo.iconInUiAtlas)) {
						continue;
					}
					
					if(!currStepData.IsCompatibleWithIconItemData(tIconCategoryItemData)) {
						continue;
					}

					if(tIconCategoryItemData is TallenorDressStyleCategoryItemData && 
					   mDressAssetManager.DressModelPackIsHidden((tIconCategoryItemData as TallenorDressStyleCategoryItemData).StyleItemInfo.modelPack)){
						continue;
					}

					tIconCategoryItemDatas.Add(tIconCategoryItemData);
				}
				
				currStepData.AddAvailableIconItemDatas(uiCategoryData, tIconCategoryItemDatas);
			}
		}
		
		mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex] = currStepData;
	}
	
	private void SwitchDressUiCategoryButtons(UIPanel pUIPanel) {
		// Destroy is deferred until the end of the frame, so buttons are deactivated first to drop
		// out of the grid at once. New buttons are made only for a valid step index.
		UIGrid tUiGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		resetCharacterPos();
		
		GameUIDressCategoryFrameSpriteButton[] tDressCategoryButtons = tUiGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		foreach(GameUIDressCategoryFrameSpriteButton button in tDressCategoryButtons) {
			button.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(button.gameObject);
		}
		
		if(mCurrDressUICategoryStepIndex >= 0 && mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length) {
			bool tMusicIsOn = mMainController.MusicIsOn;

			List<TallenorUIDressCategoryData> tUiCategoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
			foreach(TallenorUIDressCategoryData tUiCategoryData in tUiCategoryDatas) {
				GameObject tUiCategoryButtonObject = TallenorGlobalDefs.AddChild(tUiGrid.gameObject, uiCategoryButtonObjectPrefab);
				if (tUiCategoryButtonObject == null) {
					continue;
				}

				GameUIDressCategoryFrameSpriteButton tDressCategoryButton = tUiCategoryButtonObject.GetComponent<GameUIDressCategoryFrameSpriteButton>();
				tDressCategoryButton.onWidgetClicked += OnDressCategoryButtonClicked;
				tDressCategoryButton.onWidgetPressed += OnDressCategoryButtonPressed;
				tDressCategoryButton.ItemUiAtlas = mNeedMatchedUIAtlas;
				tDressCategoryButton.ItemData = tUiCategoryData;

				UIPlaySound tPlaySound = tDressCategoryButton.GetComponent<UIPlaySound>();
				if(tPlaySound != null) {
					tPlaySound.enabled = tMusicIsOn;
				}

				// Selects again the button that matches the current category, which also keeps
				// mCurrSelectedCategoryButton on a live object after the rebuild.
				if (mCurrUICategoryData == tUiCategoryData) {
					SwitchUICategoryButton(tDressCategoryButton);
				}
			}

			
			// Scrolls the category list back to the top: origin y, zero clip offset, and a grid
			// reposition on the next update.
			Vector3 panelPos = pUIPanel.transform.localPosition;
			panelPos.y = mUiDressCategoryPanelOriginPosY;

			pUIPanel.transform.localPosition = panelPos;
			pUIPanel.clipOffset = Vector2.zero;
			tUiGrid.repositionNow = true;
		}
	}

	/// <summary>
	/// Empties the icon grid and, given a category, fills it again. With null it runs teardown
	/// only, and it also unloads the textures used by the category panel.
	/// </summary>
	private void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData) {
		CleanUsingAssets ();

		UIGrid tUiGrid = pUIPanel.GetComponentInChildren<UIGrid>();

		GameMakeupDragButton firstItem = tUiGrid.GetComponentInChildren<GameMakeupDragButton> ();
		if (firstItem != null) {
			if (firstItem.pressedAtlas != null) {
				Resources.UnloadAsset (firstItem.pressedAtlas.texture);
			}
		}

		if (pUICategoryData == null) {
			GameObject tUiDressCategoryPanelObj = GameObject.FindWithTag("UIPanel_DressCategory");
			UITexture [] _UITextures = tUiDressCategoryPanelObj.GetComponentsInChildren<UITexture>();
			for(int i = 0; i < _UITextures.Length; i++) {
				if(_UITextures[i].mainTexture != null) {
					Resources.UnloadAsset(_UITextures[i].mainTexture);
				}
			}
			_UITextures = null;
			
			UISprite [] _UISprites = tUiDressCategoryPanelObj.GetComponentsInChildren<UISprite>();
			for(int i = 0; i < _UISprites.Length; i++) {
				if(_UISprites[i].atlas != null && _UISprites[i].atlas.texture != null) {
					Resources.UnloadAsset(_UISprites[i].atlas.texture);
				}
			}
			_UISprites = null;
		}

		// Bundle refs of the old icons are collected before the buttons go and are cleaned only
		// after the new grid is built, at the end of the method.
		List<TallenorAssetBundleRefData> tAssetBundleRefs = new List<TallenorAssetBundleRefData>();
		GameUIDressIconSpriteButton[] tDressIconButtons = tUiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
		foreach(GameUIDressIconSpriteButton button in tDressIconButtons) {
			if(button.ItemData != null && button.ItemData.linkedIconPackBundleData != null) {
				tAssetBundleRefs.Add(button.ItemData.linkedIconPackBundleData);
				button.ItemData = null;
			}
			button.gameObject.SetActive(false);
			Destroy(button.gameObject);
		}
		
		// The cleaner button is rebuilt per category, so its press handler is removed before its
		// object is destroyed.
		if(mCurMakeupCleanerController != null){
			mCurMakeupCleanerController.OnPress -= OnMakeupCleanerPressed;
			GameObject.Destroy(mCurMakeupCleanerController.gameObject);
			mCurMakeupCleanerController = null;
		}

		
		if (pUICategoryData != null) {
			bool tMusicIsOn = mMainController.MusicIsOn;
			
			if(GameData.SharedData.DressUICategoryAllowCleaned(pUICategoryData.Name)) {
				GameObject tClearIconItemObject = TallenorGlobalDefs.AddChild(tUiGrid.gameObject, uiIconClearItemObjectPrefab);
				tClearIconItemObject.name = "__Clear";
				GameUIDressIconSpriteButton tClearIconItemButton = tClearIconItemObject.GetComponent<GameUIDressIconSpriteButton>();
				Vector3 tIconItemPos = tClearIconItemObject.transform.position;
				tIconItemPos.y = 50f;
				tClearIconItemButton.onWidgetClicked += OnDressIconClearItemClicked;
				tClearIconItemButton.onWidgetPressed += OnDressIconClearItemPressed;
				UIPlaySound tIconItemPlaySound = tClearIconItemButton.GetComponent<UIPlaySound>();
				if(tIconItemPlaySound != null) {
					tIconItemPlaySound.enabled = tMusicIsOn;
				}
			}
			
			TallenorGlobalDefs.CleanUnusedAssets();
			string tDataName = pUICategoryData.Categories[0];
			// These five categories are painted. They switch the controller's canvas layer to the
			// id stored in GameData for the category and get a cleaner button. The other
			// categories are dressed by item only.
			switch(tDataName){
			case "lipstick":
			case "lip_gloss":
			case "eyeshadow":
			case "eyeliner":
			case "cheek":
				mMakeupController.SetCurrentCanvasLayerId(GameData.SharedData.MakeupLayerIdDictionary[tDataName]);
				
				GameObject tCleanerIconItemObject = TallenorGlobalDefs.AddChild(tUiGrid.gameObject, uiIconItemObjectPrefab_Cleaner);
				tCleanerIconItemObject.name = "__"+tDataName+"_cleaner";
				mCurMakeupCleanerController = tCleanerIconItemObject.GetComponent<GameMakeupCleanerController>();
				mCurMakeupCleanerController.OnPress += OnMakeupCleanerPressed;

				break;
			default:
				break;
			}

			GameObject tIconItemObjectPrefab = GetCategoryIconItemPrefab(tDataName);

			List<TallenorDressIconCategoryItemData> tIconItemDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);
			foreach(TallenorDressIconCategoryItemData tIconItemData in tIconItemDatas) {
				GameObject tIconItemObject = TallenorGlobalDefs.AddChild(tUiGrid.gameObject, tIconItemObjectPrefab);
				if(tIconItemObject == null) {
					continue;
				}
				
				GameUIDressIconSpriteButton tIconItemButton = tIconItemObject.GetComponent<GameUIDressIconSpriteButton>();
				tIconItemButton.onWidgetClicked += OnDressIconItemClicked;
				tIconItemButton.onWidgetPressed += OnDressIconItemPressed;
				// Depth -1 puts the selection frame below the icon sprite.
				tIconItemButton.selectTarget.depth = -1;
				tIconItemButton.ItemData = tIconItemData;

				if (tIconItemData is TallenorDressStyleCategoryItemData) {
					TallenorDressStyleCategoryItemData tStyleItemData = tIconItemData as TallenorDressStyleCategoryItemData;
					TallenorDressStyleItemInfo tStyleItemInfo = tStyleItemData.StyleItemInfo;
					
					// Marks each dressed item as selected and records it as the current makeup or
					// dress selection, so a later click can deselect it.
					tIconItemButton.Selected = mDressController.StyleItemIsDressed(tIconItemData.itemInfo.name);

					if (tIconItemButton.Selected) {
						if(GameData.SharedData.DressUICategoryAllowMakeup (tStyleItemData.StyleItemInfo.category)) {
							mMakeupModeIconItemData = tStyleItemData;
						} else {
							mSelectedIconItemData = tStyleItemData;
						}
					}
					// An item is locked while its model pack is locked and it has no reward
					// unlock, and the new-unlock mark is shown only on unlocked items.
					tIconItemButton.Locked	= mDressAssetManager.DressModelPackIsLocked(tStyleItemInfo.modelPack) 
						&& !mDressController.DressItemIsRewardUnlocked(tStyleItemData.StyleItemInfo.modelItem);
					tIconItemButton.IsNew	= !tIconItemButton.Locked && mDressAssetManager.DressStylePackIsItemNewUnlocked((TallenorDressStylePackInfo)tStyleItemData.linkedIconPackBundleData.IconPackInfo, tStyleItemInfo.id);
				}
				// Unlocked items get a leading underscore, and OnDressupModeIconItemClicked strips
				// it again before using the name as a style item key. With alphabetic grid sorting
				// the name also decides the position in the grid, so locked items come last.
				tIconItemButton.name = (tIconItemButton.Locked ? string.Empty : "_") + tIconItemData.itemInfo.name;
				
				// Starting collider size. It is replaced below by the sprite width and the
				// category's cell height.
				BoxCollider tBoxCollider = tIconItemButton.gameObject.GetComponent<BoxCollider> ();
				tBoxCollider.center = new Vector3 (0, 0, 0);
				tBoxCollider.size = new Vector3 (200, 114f, 0);
				UIPlaySound tPlaySound = tIconItemButton.GetComponent<UIPlaySound>();
				if(tPlaySound != null) {
					tPlaySound.enabled = tMusicIsOn;
				}
			}
			
			CleanSigns();
			
			// A category with a hint pending gets the spa eye animation data, and every other
			// category gets the makeup pose.
			if(CreateSigns(tDataName)){
				mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterSpaEyeAnimPlayerData, true, true);
				mCharacterAnimationPlayer.SwitchAnimation(true);
			}else{
				mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterMakeupPoseAnimPlayerData, true, true);
				mCharacterAnimationPlayer.SwitchAnimation(true);
			}
			
			// For example, lipstick gets cells 98 high, and every collider in the grid, including
			// the clear and cleaner buttons, becomes its sprite's width by 98.
			tUiGrid.cellHeight = mCategoryUiGridCellHeight[tDataName];
			BoxCollider[] tBoxColliders = tUiGrid.GetComponentsInChildren<BoxCollider>();
			foreach(BoxCollider item in tBoxColliders){
				UISprite tSprite = item.gameObject.GetComponent<UISprite>();
				Vector3 tSpriteBoxSize = item.size; 
				item.size = new Vector3(tSprite.localSize.x, mCategoryUiGridCellHeight[tDataName], tSpriteBoxSize.z);
			}
			tUiGrid.sorting = UIGrid.Sorting.Alphabetic;
			tUiGrid.repositionNow = true;
			
			Vector3 tGridLocalPos = tUiGrid.transform.localPosition;

			tGridLocalPos.x = 0;
			
			tUiGrid.transform.localPosition = tGridLocalPos;
			
			// The panel's x comes from mCategoryUiPanelSpringPosition, for example -215 for
			// lipstick, while the grid sits at x 0 inside it.
			Vector3 tUiDressIconPanelPos = pUIPanel.transform.localPosition;

			tUiDressIconPanelPos.x = mCategoryUiPanelSpringPosition[tDataName].x;

			pUIPanel.transform.localPosition = tUiDressIconPanelPos;
		}
		foreach (TallenorAssetBundleRefData rData in tAssetBundleRefs) {
			rData.CleanAllUnusedDatas();
		}
		mDressAssetManager.CleanAllUnusedUiAtlasDatas();
		mGameMainController.RequestCleanAssets();
	}
	
	/// <summary>
	/// Spawns the hint animation for one painted category whose course flag is still false, turns
	/// off the animation player so it does not fight the hint, and returns true. Other categories,
	/// or courses already done, return false.
	/// </summary>
	private bool CreateSigns(string pCategoryName) {
		if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.eyeliner) && !mEyelineCourse) {
			mEyelineAni = this.AddDynamicChildObject<Transform>(mCharacterTrans.gameObject, Resources.Load("Prop/spa@yanxian")as GameObject).gameObject;
			mCharacterAnimationPlayer.enabled = false;
			mEyelineAni.gameObject.transform.localEulerAngles = new Vector3(-90,0,0);
			mEyelineAni.gameObject.transform.localScale = Vector3.one;
			return true;
		} else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.eyeshadow) && !mEyeshadowCourse) {
			mEyeshadowAni = this.AddDynamicChildObject<Transform>(mCharacterTrans.gameObject, Resources.Load("Prop/spa@yanying")as GameObject).gameObject;
			mCharacterAnimationPlayer.enabled = false;
			mEyeshadowAni.gameObject.transform.localEulerAngles = new Vector3(-90,0,0);
			mEyeshadowAni.gameObject.transform.localScale = Vector3.one;
			return true;
		} else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.cheek) && !mRougeCourse) {
			mRougeAni  = this.AddDynamicChildObject<Transform>(mCharacterTrans.gameObject, Resources.Load("Prop/spa@saihong")as GameObject).gameObject;
			mCharacterAnimationPlayer.enabled = false;
			mRougeAni.gameObject.transform.localEulerAngles = new Vector3(-90,0,0);
			mRougeAni.gameObject.transform.localScale = Vector3.one;
			return true;
		} else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.lipstick) && !mLipStickCourse) {
			mLipStickAni = this.AddDynamicChildObject<Transform>(mCharacterTrans.gameObject, Resources.Load("Prop/spa@zuichun")as GameObject).gameObject;
			mCharacterAnimationPlayer.enabled = false;
			mLipStickAni.gameObject.transform.localEulerAngles = new Vector3(-90,0,0);
			mLipStickAni.gameObject.transform.localScale = Vector3.one;
			return true;
		} else if (pCategoryName == mData.GetCategoryName(GameDressSubCategory.lip_gloss) && !mLipGlossCourse) {
			mLipGlossAni = this.AddDynamicChildObject<Transform>(mCharacterTrans.gameObject, Resources.Load("Prop/spa@zuichun")as GameObject).gameObject;
			mCharacterAnimationPlayer.enabled = false;
			mLipGlossAni.gameObject.transform.localEulerAngles = new Vector3(-90,0,0);
			mLipGlossAni.gameObject.transform.localScale = Vector3.one;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Removes the first hint found in the order eyeline, eyeshadow, rouge, lipstick, lip gloss,
	/// and turns the animation player back on. With pStatus true that hint's course is marked done
	/// so it never spawns again.
	/// </summary>
	private void CleanSigns(bool pStatus = false) {
		if (mEyelineAni != null) {
			UnityEngine.Object.Destroy(mEyelineAni);
			mCharacterAnimationPlayer.enabled = true;
			mEyelineAni = null;
			if(pStatus)mEyelineCourse = true;
		} else if (mEyeshadowAni != null) {
			UnityEngine.Object.Destroy(mEyeshadowAni);
			mCharacterAnimationPlayer.enabled = true;
			mEyeshadowAni = null;
			if(pStatus)mEyeshadowCourse = true;
		} else if (mRougeAni != null) {
			UnityEngine.Object.Destroy(mRougeAni);
			mCharacterAnimationPlayer.enabled = true;
			mRougeAni = null;
			if(pStatus)mRougeCourse = true;
		} else if (mLipStickAni != null) {
			UnityEngine.Object.Destroy(mLipStickAni);
			mCharacterAnimationPlayer.enabled = true;
			mLipStickAni = null;
			if(pStatus)mLipStickCourse = true;
		} else if (mLipGlossAni != null) {
			UnityEngine.Object.Destroy(mLipGlossAni);
			mCharacterAnimationPlayer.enabled = true;
			mLipGlossAni = null;
			if(pStatus)mLipGlossCourse = true;
		}
	}
	
	/// <summary>
	/// Maps a category name to its icon prefab. Unknown names are logged and give null.
	/// </summary>
	private GameObject GetCategoryIconItemPrefab(string pItemDataName) {
		GameObject tUiIconItemObjectPrefab = null;
		switch (pItemDataName) {
		case "eyebrow":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyebrows_shap;
			break;
		case "eyelash":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyelash;
			break;
		case "eyeliner":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyeline;
			break;
		case "eyeshadow":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyeshadow;
			break;
		case "lip_gloss":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_lip_gloss;
			break;
		case "lipstick":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_lipstick;
			break;
		case "painting":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_painting;
			break;
		case "eyecolor":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_pupil;
			break;
		case "cheek":
			tUiIconItemObjectPrefab = uiIconItemObjectPrefab_rouge;
			break;
		default:
			Debug.LogError("[Makeup] UI Prefab is null : " + pItemDataName);
			break;
		}
		return tUiIconItemObjectPrefab;
	}
	
	/// <summary>
	/// Clears the old selection and its category data, then selects the new button and takes its
	/// data. Passing null leaves nothing selected. It always returns true.
	/// </summary>
	private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton) {
		if(mCurrSelectedCategoryButton != null) {
			mCurrSelectedCategoryButton.Selected = false;
			mCurrUICategoryData = null;
		}

		mCurrSelectedCategoryButton = pCategoryButton;

		if(mCurrSelectedCategoryButton != null) {
			mCurrSelectedCategoryButton.Selected = true;
			mCurrUICategoryData = mCurrSelectedCategoryButton.ItemData;
		}

		return true;
	}
	
	/// <summary>
	/// Going forward builds the step data and, past the last step, leaves for the pet house. Going
	/// back below step 0 leaves for the map. Otherwise the step's first available category becomes
	/// current, and the panel hides with a category rebuild so PlayUpdate fills both grids. For
	/// example, with one step order, PlayStart lands on 0, Next-step moves to 1 and ends play, and
	/// Back moves to -1.
	/// </summary>
	private void SwitchDressUICategoryStep(bool pToNext) {
		if(pToNext) {
			mCurrDressUICategoryStepIndex++;
			if(mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length) {
				InitUICategoryStepData();				
			}

			if(mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length) {
				mGameMainController.WillSwitchNextScene(GameSceneId.PetHouse);
				PSDKDoneFromScene();
				PlayEnd();
				return;
			}
		} else {
			mCurrDressUICategoryStepIndex--;
			if (mCurrDressUICategoryStepIndex < 0) {
				mGameMainController.WillSwitchNextScene(GameSceneId.Map);
				PlayEnd();
				return;
			}
		}
		
		List<TallenorUIDressCategoryData> tAvailableUICategoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
		mCurrUICategoryData = tAvailableUICategoryDatas[0];
		mCurrSelectedCategoryButton = null;

		
		mPlayStatus = PlayStatus.DressIconPrepare;
		
		UpdateDressPanel(true);
	}
	
	/// <summary>
	/// Hiding the icon panel is the first half of every panel change: PlayUpdate rebuilds only once
	/// IsHided is true.
	/// </summary>
	private void UpdateDressPanel (bool pUpdateCategory) {
		mUICategoryPanelShouldUpdated = pUpdateCategory;
		mUiDressIconTransition.Disappear();
	}
	
	/// <summary>
	/// Turns the scroll view off so touches do not fight the spring, then springs the panel to the
	/// current y plus the clip offset minus half a cell. For example, y 0, clip offset 0 and cell
	/// height 98 give -49. It waits for onFinished and calls the end action given by the transition
	/// player.
	/// </summary>
	private IEnumerator DressIconPanelAppear(float pNormalizedTime, Action pEndAction) {
		UIScrollView scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		scrollView.enabled = false;
		UIGrid tUiGrid = scrollView.GetComponentInChildren<UIGrid>();
		UIPanel panel = mUiDressIconTransition.GetComponent<UIPanel>();
		Vector3 pos = panel.transform.localPosition;
		pos.y = pos.y + panel.clipOffset.y - tUiGrid.cellHeight * 0.5f;
		SpringPanel springPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, pos, 13f);
		bool finished = false;
		springPanel.onFinished = () => { finished = true; };
		while (!finished) {
			yield return new WaitForEndOfFrame();
		}
		if (pEndAction != null) {
			pEndAction();
		}
		
		scrollView.enabled = true;
	}
	
	/// <summary>
	/// Springs the panel a full clip height and one cell below its visible place, so the icons
	/// leave the view. For example, y 0, clip offset 0, clip height 500 and cell height 140 give
	/// -640.
	/// </summary>
	private IEnumerator DressIconPanelDisappear(float pNormalizedTime, Action pEndAction) {
		UIScrollView scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		scrollView.enabled = false;
		UIGrid tUiGrid = scrollView.GetComponentInChildren<UIGrid>();
		UIPanel panel = mUiDressIconTransition.GetComponent<UIPanel>();
		Vector3 pos = panel.transform.localPosition;
		pos.y = pos.y + panel.clipOffset.y - panel.baseClipRegion.w - tUiGrid.cellHeight;
		SpringPanel springPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, pos, 13f);
		bool finished = false;
		springPanel.onFinished = () => { finished = true; };
		while (!finished) {
			yield return new WaitForEndOfFrame();
		}
		if (pEndAction != null) {
			pEndAction();
		}

		scrollView.enabled = true;
	}
	
	/// <summary>
	/// Moves the character root to a target y and scale and turns the character to a target angle.
	/// The x is always kept, so only vertical framing changes.
	/// </summary>
	private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle, float pDuration) {
		if(mContentIsFocusing) {
			mContentFocusForceStop = true;
		}
		
		while(mContentIsFocusing) {
			yield return new WaitForEndOfFrame();
		}
		
		mContentIsFocusing = true;

		pPosition.x = mCharacterRootTrans.localPosition.x;
		
		Vector3 tCharacterEulerAngles = mCharacterTrans.localEulerAngles;
		tCharacterEulerAngles.y = TallenorGlobalDefs.WrapAngle(tCharacterEulerAngles.y);
		pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
	     // Signed angle still to turn, used only for the automatic duration.
	     float  tCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle - tCharacterEulerAngles.y);
		// Automatic duration: position distance divided by 4, plus scale distance, plus turn angle
		// divided by 90, clamped to 1 to 2 seconds. For example, moving 2 units, no scale change
		// and 45 degrees give 0.5 + 0 + 0.5 = 1 second, and a scale change from 6 to 8 alone, a
		// distance of about 3.46, is clamped to 2.
		if(pDuration < 0f) {
			pDuration = Vector3.Distance(pPosition, mCharacterRootTrans.localPosition) / 4f;
			pDuration += Vector3.Distance(pScale, mCharacterRootTrans.localScale);
			pDuration += Mathf.Abs(tCharacterAngle) / 90f;
			pDuration = Mathf.Clamp(pDuration, 1f, 2f);
		}
		float tCurrentTime = 0;
		while(tCurrentTime < pDuration) {
			yield return new WaitForEndOfFrame();
			tCurrentTime += Time.deltaTime;
			pPosition.x = mCharacterRootTrans.localPosition.x;
			// Each frame lerps from the current value with t equal to elapsed over duration, so
			// the motion slows near the end and reaches the target when t reaches 1.
			mCharacterRootTrans.localPosition = Vector3.Lerp(mCharacterRootTrans.localPosition, pPosition, tCurrentTime / pDuration);
			mCharacterRootTrans.localScale = Vector3.Lerp(mCharacterRootTrans.localScale, pScale, tCurrentTime / pDuration);
			tCharacterEulerAngles.y = Mathf.Lerp(tCharacterEulerAngles.y, pCharacterAngle, tCurrentTime / pDuration);
			tCharacterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
			tCharacterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
			mCharacterTrans.localEulerAngles = tCharacterEulerAngles;
			
			// A newer focus request stops this one here and frees the flags so the waiting
			// coroutine can start.
			if(mContentFocusForceStop) {
				mContentFocusForceStop = false;
				mContentIsFocusing = false;
				yield break;
			}
		}
		// Snaps to the exact target in case the last frame's t stayed below 1.
		pPosition.x = mCharacterRootTrans.localPosition.x;
		mCharacterRootTrans.localPosition = pPosition;
		mCharacterRootTrans.localScale = pScale;
		tCharacterEulerAngles.y = pCharacterAngle;
		tCharacterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
		tCharacterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
		mCharacterTrans.localEulerAngles = tCharacterEulerAngles;
		mContentIsFocusing = false;
	}
	
	private void ResumeDressPlayStatus() {
		mPlayStatus = PlayStatus.DressPlay;
	}
	
	/// <summary>
	/// Rouge uses the full mask width. The other four types use half of it rounded up, for example
	/// a width of 9 gives (9 + 1) / 2 = 5. Other types are logged and give 0.
	/// </summary>
	private float GetMakeUpBrushSize(MakeupStepType pType){
		float tResult = 0.0f;
		switch(pType){
		case MakeupStepType.LipGloss:
			
			tResult = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
			break;
		case MakeupStepType.Rouge:
			tResult = mMakeupController.MakeupKit.CurrentBrush.MaskWidth;
			break;
		case MakeupStepType.EyeShadow:
			tResult = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
			break;
		case MakeupStepType.LipStick:
			tResult = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
			break;
		case MakeupStepType.EyeLine:
			tResult = (mMakeupController.MakeupKit.CurrentBrush.MaskWidth + 1) / 2;
			break;
		default:
			Debug.LogError("[Makeup] Error Makeup Type : " + pType);
			break;
		}
		return tResult;
	}
	
	/// <summary>
	/// Layer ids are 1 for lips, 2 for rouge, 3 for eyeshadow and 4 for eyeline. Every type fills
	/// its canvas area with the pattern from the item's first material's first texture, taken
	/// through UseTexture and given back in CleanUsingAssets. Any other type returns a step data
	/// with nothing set.
	/// </summary>
	private MakeupStepData GetMakeUpStepData(MakeupStepType pType, TallenorDressStyleCategoryItemData pItemData){
		MakeupStepData tResult = new MakeupStepData();
		switch (pType) {
		case MakeupStepType.LipGloss:
			tResult.stepType = MakeupStepType.LipGloss;
			
			tResult.layerId	 = 1;
			tResult.brushMask = Resources.Load("brush/brush") as Texture2D;
			tResult.eraseMask = Resources.Load("brush/brush") as Texture2D;
			tResult.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
			
			tResult.patternMask = pItemData.linkedModelPackBundleData.UseTexture(pItemData.linkedModelItemInfo.materialInfos[0].commonPropertyInfo.textures[0]) as Texture2D;
			tResult.patternFillMode    = TallenorMakeupPattern.FillMode.CanvasArea;
			break;
		case MakeupStepType.LipStick:
			tResult.stepType = MakeupStepType.LipStick;
			
			tResult.layerId	 = 1;
			tResult.brushMask = Resources.Load("brush/brush") as Texture2D;
			tResult.eraseMask = Resources.Load("brush/brush") as Texture2D;
			tResult.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
			tResult.patternMask = pItemData.linkedModelPackBundleData.UseTexture(pItemData.linkedModelItemInfo.materialInfos[0].commonPropertyInfo.textures[0]) as Texture2D;
			tResult.patternFillMode    = TallenorMakeupPattern.FillMode.CanvasArea;
			break;
		case MakeupStepType.Rouge:
			tResult.stepType = MakeupStepType.Rouge;
			tResult.layerId	 = 2;
			tResult.brushMask = Resources.Load("brush/brush") as Texture2D;
			tResult.eraseMask = Resources.Load("brush/brush") as Texture2D;
			tResult.canvasMask = Resources.Load("Makeup/cheek_mask") as Texture2D;
			tResult.patternMask = pItemData.linkedModelPackBundleData.UseTexture(pItemData.linkedModelItemInfo.materialInfos[0].commonPropertyInfo.textures[0]) as Texture2D;
			tResult.patternFillMode    = TallenorMakeupPattern.FillMode.CanvasArea;
			
			break;
		case MakeupStepType.EyeShadow:
			tResult.stepType = MakeupStepType.EyeShadow;
			tResult.layerId	 = 3;
			tResult.brushMask = Resources.Load("brush/brush_a10") as Texture2D;
			tResult.eraseMask = Resources.Load("brush/brush_a10") as Texture2D;
			tResult.canvasMask = Resources.Load("Makeup/eyeshadow_mask") as Texture2D;
			tResult.patternMask = pItemData.linkedModelPackBundleData.UseTexture(pItemData.linkedModelItemInfo.materialInfos[0].commonPropertyInfo.textures[0]) as Texture2D;
			tResult.patternFillMode    = TallenorMakeupPattern.FillMode.CanvasArea;
			break;
		case MakeupStepType.EyeLine:
			tResult.stepType = MakeupStepType.EyeLine;
			tResult.layerId	 = 4;
			tResult.brushMask = Resources.Load("brush/brush") as Texture2D;
			tResult.eraseMask = Resources.Load("brush/brush") as Texture2D;
			tResult.canvasMask = Resources.Load("Makeup/eyeline_mask") as Texture2D;
			tResult.patternMask = pItemData.linkedModelPackBundleData.UseTexture(pItemData.linkedModelItemInfo.materialInfos[0].commonPropertyInfo.textures[0]) as Texture2D;
			tResult.patternFillMode    = TallenorMakeupPattern.FillMode.CanvasArea;
			break;
		}
		return tResult;
	}
	
	/// <summary>
	/// Plays the named legacy Animation clip, waits its length, then gives control back to the
	/// animation player.
	/// </summary>
	private IEnumerator PalyOperationAnimation(string pAnimationName) {
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
		AnimationClip tAnimationClip =  mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(tAnimationClip.length);
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
	}
	
	/// <summary>
	/// Hands the character to the named clip and leaves the animation player off.
	/// </summary>
	private void StopAniPlayOperationAni(string pAnimationName) {
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
	}
	
	/// <summary>
	/// Like PalyOperationAnimation, but it first stops and turns off the animation player, so the
	/// clip is not overridden while it plays.
	/// </summary>
	private IEnumerator StopPalyOperationAnimation(string pAnimationName) {
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
		AnimationClip tAnimationClip =  mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(tAnimationClip.length);
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
	}
	
	#region Reset Eyelash Morph && Eye Morph
	/// <summary>
	/// Snapshot of the first 18 face morph percents, taken on the first ResetEyelashAndEyeMorph and
	/// reused by later calls.
	/// </summary>
	private float[] mFaceMegaMorphVal = null;
	/// <summary>
	/// Returns the first dressed renderer whose style category matches the name, ignoring case, in
	/// the order of the controller's dictionary. It gives null for an empty name or when nothing
	/// matches.
	/// </summary>
	private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName) {
		if (string.IsNullOrEmpty(categoryName)) {
			return null;
		}
		
		foreach(KeyValuePair<string,SkinnedMeshRenderer> kv in mDressController.mDressedSytleItemLinkedRenderers){
			SkinnedMeshRenderer skinnedMeshRenderer = kv.Value;
			if (skinnedMeshRenderer != null) {
				TallenorDressStyleCategoryItemData categoryItemData = mDressController.GetDressStyleCategoryItemData(skinnedMeshRenderer.gameObject);
				if (categoryItemData != null && categoryItemData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase)) {
					return skinnedMeshRenderer;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Takes the face snapshot once, waits a frame for the items just applied, then copies face
	/// channels 2 to 5 onto eye and eyelash channels 0 to 3, so that face channel 2 goes to channel
	/// 0 and channel 5 goes to channel 3.
	/// </summary>
	private IEnumerator ResetEyelashAndEyeMorph() {
		if (mFaceMegaMorphVal == null) {
			GameObject tFaceObj = FindCurDressedStyleMeshRenderer("face").gameObject;
			MegaMorph tFaceMegaMorph = tFaceObj.GetComponent<MegaMorph>();
			mFaceMegaMorphVal = new float[18];
			for(int i = 0; i < mFaceMegaMorphVal.Length; i++) {
				mFaceMegaMorphVal[i] = tFaceMegaMorph.GetPercent(i);
			}
		}

		yield return new WaitForEndOfFrame();
		
		GameObject tEyeObj = FindCurDressedStyleMeshRenderer(GameData.SharedData.GetCategoryName(GameDressSubCategory.eyecolor)).gameObject;
		GameObject tEyelashObj = FindCurDressedStyleMeshRenderer(GameData.SharedData.GetCategoryName(GameDressSubCategory.eyelash)).gameObject;
		
		MegaMorph tEyeMegaMorph = tEyeObj.GetComponent<MegaMorph>();
		MegaMorph tEyelashMegaMorph = tEyelashObj.GetComponent<MegaMorph>();
		
		for(int i = 2; i < 6; i++) {
			tEyeMegaMorph.SetPercent(i - 2, mFaceMegaMorphVal[i]);
			tEyelashMegaMorph.SetPercent(i-2, mFaceMegaMorphVal[i]);
		}
	}
	#endregion
	
	#endregion
	#region Logic Makeup Step
	
	private GameUIDressIconSpriteButton mLastIconItem = null;
	private bool mIsLoadMakeupStep = false;
	
	private string mLastName = string.Empty;
	private string mLastIconName = string.Empty;
	/// <summary>
	/// Loads a makeup step only when the button name differs from the last one loaded. It queues
	/// the item, waits for it and 0.1 seconds more, gives the controller the step data and brush
	/// size, then drops the pending add so the item is painted and not dressed.
	/// </summary>
	private IEnumerator LoadSwitchMakeupStep(GameUIDressIconSpriteButton iconItem) {
		if (mLastIconName == iconItem.name) {
			yield break;
		}
		mLastIconName = iconItem.name;

		Debug.LogWarning ("wwwwwww=" + mLastIconName);
		mIsLoadMakeupStep = true;
		mLastIconItem = iconItem;
		mMakeupController.ClearMakeupData();
		TallenorDressStyleCategoryItemData tItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
		mDressController.PrepareAddStyleItem(iconItem.name, tItemData);
		while(!mDressController.AllWillAddedStyleItemsIsReady){
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.1f);
		string tCategoryName = tItemData.StyleItemInfo.category;
		MakeupStepType tType = GameData.SharedData.GetMakeupType(tCategoryName);
		mMakeupController.SetMakeupData(GetMakeUpStepData(tType,tItemData));
		mMakeupController.UpdateBrushSize(GetMakeUpBrushSize(tType));
		mDressController.removePrepareAddStyleItem(tItemData.itemInfo.name);
		
		mIsLoadMakeupStep = false;
	}
	
	private void SetFromMakeup() {
		mData.FromMakeup = true;
	}
	
	/// <summary>
	/// A locked item stops the drag. Otherwise the current hint is removed and its course marked
	/// done, the step loads asynchronously and the eye pose starts.
	/// </summary>
	private void OnStartDragItem(GameMakeupToolController pGoController){
		GameObject tGo = pGoController.TargetButtonRecord.gameObject;
		if(!CheckItemHasRemainingCount(tGo)) {
			return;
		}
		CleanSigns(true);
		GameUIDressIconSpriteButton iconItem = tGo.GetComponent<GameUIDressIconSpriteButton>();
		
		StartCoroutine(LoadSwitchMakeupStep(iconItem));
		mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterSpaEyeAnimPlayerData, true, true);
	}
	
	/// <summary>
	/// The tool's work point is a local offset on the button record. It is moved to world space and
	/// then to screen space with the UI camera of the tool's layer, so the makeup controller gets a
	/// screen position.
	/// </summary>
	private void OnUpdateDragItem(GameMakeupToolController pGoController){
		Vector3 tTargetWorkPos = pGoController.transform.TransformPoint(pGoController.TargetButtonRecord.targetWorkPos);
		Camera tCamera = NGUITools.FindCameraForLayer(pGoController.gameObject.layer);
		tTargetWorkPos = tCamera.WorldToScreenPoint(tTargetWorkPos);
		mMakeupController.ProcessMakeupUpdate(tTargetWorkPos);
	}
	
	/// <summary>
	/// The end of a stroke restores the pose, sets GameData.FromMakeup and counts the category as
	/// done for the score.
	/// </summary>
	private void OnEndDragItem(GameMakeupToolController pGoController){

		mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterMakeupPoseAnimPlayerData, true, true);
		
		SetFromMakeup();
		
		TallenorDressStyleCategoryItemData tItemData = (TallenorDressStyleCategoryItemData)pGoController.TargetButtonRecord.GetComponent<GameUIDressIconSpriteButton>().ItemData;
		SetOptionResult(tItemData.StyleItemInfo.category);
	}
	
	/// <summary>
	/// Pressing the tool focuses the character on the current category. On both press and release
	/// every drag button updates its origin rotation.
	/// </summary>
	private void OnPressItem(GameMakeupToolController pGoController, bool isPressed){
		if(isPressed){
			mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterSpaEyeAnimPlayerData, true, true);
			if(mCurrUICategoryData != null) {
				string tCategoryName = mCurrUICategoryData.Categories[0];

					TallenorDressGlobalCatetoryInfo tCatInfo = mDressAssetManager.GetDressCategoryInfo(tCategoryName);
					StartCoroutine(FocusSceneContent(tCatInfo.focusPos, Vector3.one * tCatInfo.focusScale, tCatInfo.focusAngle, -1f));
			}
		}
		
		GameMakeupDragButton[] tMakeupBtns = mUiRootTrans.GetComponentsInChildren<GameMakeupDragButton>();
		foreach(GameMakeupDragButton btn in tMakeupBtns){
			btn.updateOriginRotation();
		}
		tMakeupBtns =  null;
		
	}
	
	/// <summary>
	/// Waits two frames before turning the colliders of the given buttons back on.
	/// </summary>
	private IEnumerator SetButtonsBoxCollider(GameMakeupDragButton[] buttons){
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		for(int i = 0; i < buttons.Length; i++){
			buttons[i].GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// Unlocked items pass. Locked items show a reward-ad unlock when it is offered, otherwise the
	/// dress store. Both return false at once, so the tap or drag that started this is dropped even
	/// if the unlock later succeeds.
	/// </summary>
	private bool CheckItemHasRemainingCount(GameObject pGo) {
		GameUIDressIconSpriteButton iconItem = pGo.GetComponent<GameUIDressIconSpriteButton>();
		if(!iconItem.Locked) {
			return true;
		}
		
		if(iconItem.IsGetFreeShowed){
			GameUnlockItemController unlockController = iconItem.GetComponent<GameUnlockItemController>();
			
			if(unlockController == null){
				
				unlockController = iconItem.gameObject.AddComponent<GameUnlockItemController>();
				unlockController.unlockEffectObjectPrefab = unlockEffectPrefab;
			}
			
			// The callback refreshes the lock flag of every icon in the same grid, and on success
			// unlocks this one, records the reward unlock and allows dragging it.
			StartCoroutine(unlockController.ShowRewardAdsUnlockItem((pResult) =>{
				UIGrid uiGrid = iconItem.GetComponentInParent<UIGrid>();
				if(uiGrid != null) {
					GameUIDressIconSpriteButton [] _iconItems = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
					foreach(GameUIDressIconSpriteButton _iconItem in _iconItems) {
						_iconItem.UpdateLockFlag();
					}
				}
				if(pResult) {
					iconItem.Locked = false;
					TallenorDressStyleCategoryItemData tItemData	= (TallenorDressStyleCategoryItemData)iconItem.ItemData;
					mDressController.AddRewardUnlockDressItem(tItemData.StyleItemInfo.modelItem);
					
					GameMakeupDragButton script =  iconItem.GetComponent<GameMakeupDragButton>();
					if(script != null){
						script.AllowDrag = true;
					}
				}
			}));
		}else{
			StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Only keys added in Init can be marked, so categories missing from both dictionaries never
	/// add to the score.
	/// </summary>
	private void SetOptionResult(string pCategory){
		if(string.IsNullOrEmpty(pCategory)) return;
		if(mData.makeupMakeOptionResult.ContainsKey(pCategory)){
			mData.makeupMakeOptionResult[pCategory] = true;
		}
		if(mData.makeupDressOptionResult.ContainsKey(pCategory)){
			mData.makeupDressOptionResult[pCategory] = true;
		}
	}
	
	/// <summary>
	/// Current selection for dress-mode icons. It is cleared by CleanUsingAssets and set again by
	/// clicks or by the grid rebuild.
	/// </summary>
	private TallenorDressStyleCategoryItemData mSelectedIconItemData			= null;
	private GameUIDressIconSpriteButton mSelectedIconButton					= null;
	
	private bool mLastIsMakeupMode											= false;
	/// <summary>
	/// Current item for the makeup tool. CleanUsingAssets uses it to give back its textures.
	/// </summary>
	private TallenorDressStyleCategoryItemData mMakeupModeIconItemData			= null;
	private string mCurMakeupModeIconName									= null;
	private GameUIDressIconSpriteButton mMakeupModeIconButton				= null;

	private bool mUiDraging													= false;

	/// <summary>
	/// Clears the cleaner's selection, points the tool at the button's record, copies its sprite
	/// with the replacement atlas, sizes it pixel-perfect and then scales it 1.3 times. It then
	/// tweens it from y 145 to x -480 in 0.4 seconds. A button without a record script is logged
	/// and ignored.
	/// </summary>
	private void InitCurrentToolSpriteItem(GameUIDressIconSpriteButton pItem){
		if(mCurMakeupCleanerController != null){
			mCurMakeupCleanerController.ResetSelectStatus();
		}
		
		GameUIButtonRecordScript btnRecord = pItem.GetComponent<GameUIButtonRecordScript>();
		if(btnRecord == null) {
			Debug.LogError(" InitCurrentToolSpriteItem -> GameUIButtonRecordScript -> NULL");
			return;
		}
		mMakeupToolController.transform.localPosition = Vector3.up * 145f;
		mMakeupToolController.TargetButtonRecord = btnRecord;
		mMakeupToolController.SelfUISprite.atlas = btnRecord.targetReplaceAtlas;
		mMakeupToolController.SelfUISprite.spriteName = btnRecord.SelfRecordUISprite.spriteName;
		mMakeupToolController.SelfUISprite.MakePixelPerfect();
		mMakeupToolController.transform.localScale = Vector3.one * 1.3f;
		iTween.MoveTo(mMakeupToolController.gameObject, iTween.Hash("position", new Vector3(-480, 145f, 0), "islocal", true, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuad));
	}
	#endregion
	#region Struct
	/// <summary>
	/// DressPlay is the interactive state. The prepare and switch states are waiting states that
	/// PlayUpdate resolves back to DressPlay.
	/// </summary>
	private enum PlayStatus {
		None = 0,
		DressPrepare = 1,
		DressIconPrepare = 2,
		DressPlay = 3,
		DressSkinSwitch = 4,
		DressMakeUpMode = 5,
	}
	#endregion
}
