/*
 * Runs the dress-up scene: a sequence of wardrobe steps from GameData, each showing a panel of
 * category buttons over a panel of item icons for the character. Icon clicks queue additions or
 * removals on the shared TallenorDressController and set mPlayStatus. PlayUpdate then polls that
 * state each frame until the needed assets are ready, applies the change, rebuilds the icon panel
 * and returns to DressPlay, the only state that accepts touches. The two panels are chained
 * through transition callbacks: the icon panel hides first and, when a reload is pending, the
 * category panel follows; showing works the other way round. Drag and pinch gestures rotate, pan
 * and zoom the content root, and a focus coroutine moves it per category, all kept inside the
 * background's stored screen edges.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using RenreRia.DressOrganization;
using System.Collections;
using System.Collections.Generic;

public class GameDressSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// Per-frame state read by PlayUpdate. The prepare and switch states wait on assets and panel
	/// transitions before resuming DressPlay, and AllowSceneTouch and AllowUITouch reject input in
	/// every state other than DressPlay.
	/// </summary>
	private enum PlayStatus
	{
		None = 0,
		DressPrepare = 1,
		DressIconPrepare = 2,
		DressPlay = 3,
		DressSkinSwitch = 4
	}
	
	// Custom
	public string backgroundResourceName = "ice_dress_background";
	/// <summary>
	/// Loaded in InitUI for the current device; it fills every UI sprite that has no atlas and is
	/// handed to each generated category button.
	/// </summary>
	public string needMatchedUIAtlasResourceName = "ice_uiatlas_dress";
	private PlayStatus mPlayStatus;
	private GameData mData;
	private TallenorDressController mDressController;
	private TallenorDressAssetManager mDressAssetManager;
	private Transform mSceneMainCharacterTrans;
	private string ItemLeftBg = "summer_dressup_yifudi_xu";
	private string ItemRightBg = "summer_dressup_yifudi_shi";

	
	// Background
	private UITexture mBackground;
	private Transform mBackgroundTrans;
	
	// UI
	private UIAtlas mNeedMatchedUIAtlas;
	public GameObject uiCategoryButtonObjectPrefab;
	private TallenorUITransitionPlayer mUiDressCategoryTransition;
	private UIPanel mUiDressCategoryPanel;
	private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton;
	/// <summary>
	/// Set by UpdateDressPanel and consumed in PlayUpdate's DressIconPrepare branch: when true, the
	/// category panel is hidden and shown again with rebuilt buttons rather than kept.
	/// </summary>
	private bool mUICategoryPanelShouldReload;
	/// <summary>
	/// Set by SelectDressIconCategoryItemIcon so PlayUpdate reselects the category button that
	/// matches mCurrUICategoryData when the category panel is kept.
	/// </summary>
	private bool mUICategoryPanelShouldRefresh;
	/// <summary>
	/// Recorded once in InitUI; each rebuild of the category buttons puts the panel back at this Y
	/// so it starts unscrolled.
	/// </summary>
	private float mUiDressCategoryPanelOriginPosY;
	public GameObject uiIconItemObjectPrefab;
	public GameObject uiIconItemEmptyObjectPrefab;
	public GameObject uiIconClearItemObjectPrefab;
	private TallenorUITransitionPlayer mUiDressIconTransition;
	private UIPanel mUiDressIconPanel;
	/// <summary>
	/// Same as the category origin, restored by SwitchUiDressIconButtons before any new-category
	/// offset is applied.
	/// </summary>
	private float mUiDressIconPanelOriginPosY;
	
	// Content
	private bool mIsDragRotating;
	/// <summary>
	/// Drag and pinch record where the finger hit the content and its offset from the content root,
	/// so the content follows the finger without jumping.
	/// </summary>
	private Vector3 mHitPointPos, mHitPointOffset;

	/// <summary>
	/// Fraction of the background height treated as its usable span; InitBackground sets it to 0.9,
	/// so the edges sit 90% of the half-height above and below the centre.
	/// </summary>
	private float mBackgroundEdgeRatio = 0;
	/// <summary>
	/// Screen Y values of those edges as first laid out; FitToBackgroundEdges pushes the content
	/// back whenever an edge drifts inside these values.
	/// </summary>
	private float mBackgroundUpperEdgeScreenPosY = 0;
	private float mBackgroundLowerEdgeScreenPosY = 0;
	/// <summary>
	/// True while FocusSceneContent runs. Setting mContentFocusForceStop makes the running focus
	/// stop at its next frame, which gestures do so the user's input wins.
	/// </summary>
	private bool mContentIsFocusing;
	private bool mContentFocusForceStop;
	private TallenorUITransitionPlayer mSystemMenuContainer = null;
	/// <summary>
	/// -1 before the first step; PlayStart and PlayEnd reset it, and
	/// SwitchDressUICategoryStep(true) moves it to 0 or past any empty steps.
	/// </summary>
	private int mCurrDressUICategoryStepIndex;
	/// <summary>
	/// One entry per step in DressCategoryStepOrders, created lazily by InitUICategoryStepData.
	/// Going back reads the stored entries, so a step keeps the filtering it got when first
	/// entered.
	/// </summary>
	private GameDressUICategoryStepData[] mDressUICategoryStepDatas;
	private TallenorUIDressCategoryData mCurrUICategoryData;
	public GameObject unlockEffectPrefab;
	public GameObject dressPoseEffect;
	private Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> mSuitDatas;
	private GameScoreManager mScore;
	private TallenorSceneObjectShadow mRoleShadow;
	private GameAnimPlayerController mAnimPlayerController;
	private WindowAutoYaw mCharacterAutoYaw;
	private GameObject mPlayerDoll;
	private Transform mChangeColorParent;
	private WindowAutoYaw mPetWindowAutoYaw;
	/// <summary>
	/// Tilt amount given to the character's auto-yaw in InitContent. AutoFocusSceneContent sets
	/// mAutoYawX to it, negated for shoes categories, and the focus coroutine eases toward that
	/// target.
	/// </summary>
	private float mWindowAutoYawXawAmount = 6.5f;
	private float mAutoYawX;
	
	private bool mShouldPlayAppearAnim;
	private bool mShouldPlayDisappearAnim;
	
	public override ITallenorSceneManagerController MainController
	{
		set
		{
			base.MainController = value;
		}
	}
	
	/// <summary>
	/// Caches the shared controllers and data. IsSceneReadyForInitialization reads
	/// mDressController, so this must run before that check.
	/// </summary>
	protected override void Init ()
	{
		base.Init ();
		
		mDressController = TallenorDressController.SharedController;
		mDressAssetManager = TallenorDressAssetManager.SharedManager;
		mData = GameData.SharedData;
		mSuitDatas = mDressAssetManager.SuitDatas;
		mScore = GameScoreManager.SharedScore;
	}
	
	/// <summary>
	/// Scene setup is held back until the dress controller reports its basic dress assets are
	/// ready, and only then does the base class decide.
	/// </summary>
	protected override bool IsSceneReadyForInitialization
	{
		get
		{
			if(!mDressController.AllBasicDressPrepareIsReady)
				return false;
			
			return base.IsSceneReadyForInitialization;
		}
	}
	
	protected override void InitSceneElementTypes ()
	{
		base.InitSceneElementTypes ();
		
		// OR-ing keeps any element types the base already registered and adds UI, content and
		// background.
		mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
	}
	
	protected override void InitBackgroundDistance ()
	{
		base.InitBackgroundDistance ();
		
		// Brings the background closer than the base distance, e.g. a base distance of 15 becomes
		// 10.
		mBackgroundDistance /= 1.5f;
	}
	
	protected override void InitBackground ()
	{
		base.InitBackground ();
		
		// The background is then stretched to 1.5 times its width, shifted 0.3 to the right, and
		// its UV rect normalised.
		mBackground = GenerateBackgroundUiTexture (new Vector3 (1.2f, 1.0f, 1.0f), 0, null, backgroundResourceName);
		mBackground.transform.localScale=new Vector3(1.5f, 1.0f, 1.0f);
		TallenorGlobalDefs.NormalizeUITextureUVRect (mBackground, false);
		mBackgroundTrans = mBackground.transform;

		mBackgroundTrans.localPosition = new Vector3 (0.3f, 0.0f, 0.0f);
		
		mBackgroundEdgeRatio = 0.9f;
		// Half the scaled height times the edge ratio. For example, a height of 1000 at y-scale 1
		// gives 1000 * 0.9 / 2 = 450, so the reference edges lie 450 units above and below the
		// background centre rather than at the full 500.
		float edgeOffsetWorld = mBackgroundTrans.localScale.y * mBackground.height*mBackgroundEdgeRatio / 2;

		Vector3 worldPos = mBackgroundTrans.localPosition;

		worldPos.y += edgeOffsetWorld;
		// Edge points are local to the background root, so they go through its transform to world
		// space and then through the main camera to screen space.
		worldPos = mBackgroundRootTrans.TransformPoint (worldPos);
		mBackgroundUpperEdgeScreenPosY = mMainCamera.WorldToScreenPoint (worldPos).y;

		worldPos = mBackgroundTrans.localPosition;
		worldPos.y -= edgeOffsetWorld;
		worldPos = mBackgroundRootTrans.TransformPoint (worldPos);
		mBackgroundLowerEdgeScreenPosY = mMainCamera.WorldToScreenPoint (worldPos).y;
	}
 
	/// <summary>
	/// Destroys the background texture this scene created before the base cleanup runs, and drops
	/// the reference.
	/// </summary>
	protected override void CleanBackground ()
	{
		if (mBackground != null) {
			
			Destroy (mBackground.gameObject);
			mBackground = null;
		}
  
		base.CleanBackground ();
	}
	
	/// <summary>
	/// Shows the character and applies its current style items. It places the character slightly
	/// below the origin, gives its auto-yaw the scene tilt, turns it toward the camera and lowers
	/// the shadow a little. It also enlarges the object tagged Player tenfold and places the pet.
	/// CleanContent undoes most of these settings.
	/// </summary>
	protected override void InitContent()
	{
		base.InitContent();

		mCharacterRootTrans.gameObject.SetActive(true);
		mCharacterTrans.gameObject.SetActive(true);

		// PlayUpdate makes the same call once queued style changes have loaded.
		mDressController.UpdateStyleItems( true, true, true);
		mDressController.StopCharacterIdleAnimation(false);

		if(mCharacterRootTrans!=null)
		{
			mCharacterRootTrans.transform.localPosition = new Vector3 (0, -0.05f, 0);
			mCharacterRootTrans.transform.localScale = new Vector3 (1, 1, 1);
			mCharacterAutoYaw = mCharacterRootTrans.GetComponent<WindowAutoYaw> ();
			Debug.Log(mCharacterAutoYaw);
			if (mCharacterAutoYaw != null) {
				
				mCharacterAutoYaw.enabled = true;
				mCharacterAutoYaw.xawAmount = mWindowAutoYawXawAmount;
			}		
			// Reads mCharacterAutoYaw without checking it, so the character root is expected to
			// carry a WindowAutoYaw component.
			MakeCharacterFaceToCamera ();

			mRoleShadow= mCharacterRootTrans.gameObject.GetComponentInChildren<TallenorSceneObjectShadow>();
			if(mRoleShadow!=null)
			{
				mRoleShadow.gameObject.transform.localPosition = new Vector3 (0, -0.002f, 0);
			}
		}
		mPlayerDoll = GameObject.FindWithTag ("Player");
		if(mPlayerDoll!=null)
		{
			mPlayerDoll.transform.localScale=Vector3.one*10f;
		}

		// pet
		GamePetController.ShareController.SetPetActive(true);
		// The pet's own auto-yaw is switched off while this scene runs; CleanContent switches it
		// back on.
		mPetWindowAutoYaw = GamePetController.ShareController.CurPetRootTrans.GetComponentInChildren<WindowAutoYaw>();
		if (mPetWindowAutoYaw != null) {
						mPetWindowAutoYaw.enabled = false;
				}

		// The pet sits at a fixed spot beside the character, and its angle and scale are chosen by
		// pet type.
		GamePetController.ShareController.CurPetRootTrans.localPosition = new Vector3 (0.276f, 0.222f, -0.3f);
		if (GamePetController.ShareController.CurPetType == PetType.Puppy)
		{
						GamePetController.ShareController.CurPetRootTrans.localEulerAngles = new Vector3(5f, -30f, 0f);
						GamePetController.ShareController.CurPetRootTrans.localScale = Vector3.one*5f;
				} 
		else if(GamePetController.ShareController.CurPetType == PetType.Kitty)
		{
						GamePetController.ShareController.CurPetRootTrans.localEulerAngles = new Vector3(5f, -31f, 0f);
						GamePetController.ShareController.CurPetRootTrans.localScale = Vector3.one*7f;
				}	else if(GamePetController.ShareController.CurPetType == PetType.Puppy)
		{
						GamePetController.ShareController.CurPetRootTrans.localEulerAngles = new Vector3(5f, -35f, 0f);
						GamePetController.ShareController.CurPetRootTrans.localScale = Vector3.one*7f;
				}

		// Pet audio is muted in this scene; PlayEnd turns it up again.
		GamePetController.ShareController.curAudioSourceVolume = 0f;
	}
	
	/// <summary>
	/// Removes the animation controller that PlayStart added and re-enables the character's own
	/// animation player. It stops the idle animation, hides the character and resets its root to
	/// identity position, scale and rotation. Auto-yaw is left enabled with zero tilt, the shadow
	/// and Player doll go back to their defaults, and the pet's auto-yaw is re-enabled.
	/// </summary>
	protected override void CleanContent()
	{
		if(mAnimPlayerController!=null)
		{
			Destroy (mAnimPlayerController);
			mCharacterAnimationPlayer.enabled = true;
		}

		if(mDressController!=null)
			mDressController.StopCharacterIdleAnimation(true);
		
		if(mCharacterTrans!=null)
		{
			mCharacterTrans.gameObject.SetActive(false);
			mCharacterTrans.localEulerAngles=Vector3.zero;
		}
		if(mCharacterRootTrans!=null)
		{
			mCharacterRootTrans.gameObject.SetActive(false);
			mCharacterRootTrans.transform.localPosition=Vector3.zero;
			mCharacterRootTrans.transform.localScale=Vector3.one;
		}
		if (mCharacterAutoYaw != null) {
			
			mCharacterAutoYaw.enabled = true;
			mCharacterAutoYaw.xawAmount = 0;
		}

		if(mRoleShadow!=null)
		{			
			mRoleShadow.gameObject.transform.localPosition = Vector3.zero;
		}
		if(mPlayerDoll!=null)
		{			
			mPlayerDoll.transform.localScale=Vector3.one;
			mPlayerDoll=null;
		}
		if (mPetWindowAutoYaw != null) {
						mPetWindowAutoYaw.enabled = true;
				}
		base.CleanContent();
	}
	
	/// <summary>
	/// Finds the two tagged panels and wires their transition events. The icon panel gets its own
	/// appear and disappear coroutines. Click and press handlers go on every sprite button, and
	/// store, ad and colour-button events are subscribed; the store event is removed in CleanUI,
	/// the ad and colour events in PlayEnd.
	/// </summary>
	protected override void InitUI ()
	{
		base.InitUI ();
		
		mUiRootTrans.gameObject.name = "UI Root (2D) - Dress";
		
		mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);

		// Passing true includes inactive sprites, so hidden widgets also receive the atlas before
		// they are first shown.
		UISprite[] sprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
		if(sprites!=null && sprites.Length>0)
		{
			foreach(UISprite sprite in sprites)
			{
				if(sprite.atlas==null)
				{
					sprite.atlas = mNeedMatchedUIAtlas;
				}
			}
		}

		// UIPanel - Dress
		GameObject uiDressCategoryPanelObj = GameObject.FindWithTag ("UIPanel_DressCategory");
		mUiDressCategoryPanel = uiDressCategoryPanelObj.GetComponent<UIPanel>();
		mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;
		
		// The transition player sits on a parent of the tagged category panel, so it is searched
		// upward rather than on the object itself.
		mUiDressCategoryTransition = TallenorGlobalDefs.FindInParents<TallenorUITransitionPlayer>(uiDressCategoryPanelObj);
		mUiDressCategoryTransition.onUIAppeared += OnDressCategoryPanelAppeared;
		mUiDressCategoryTransition.onUIDisappeared += OnDressCategoryPanelDisappeared;
		
		// When the category panel evades, it moves the content root sideways only.
		GameSceneContentAutoEvade contentAutoEvade = mUiDressCategoryTransition.GetComponent<GameSceneContentAutoEvade>();
		if(contentAutoEvade!=null)
		{
			contentAutoEvade.evadedHorizontally = true;
			contentAutoEvade.evadedVertically = false;
			contentAutoEvade.EvadedRootTrans = mContentRootTrans;
		}
		
		// UIPanel - DressIcon
		GameObject uiDressIconPanelObj = GameObject.FindWithTag ("UIPanel_DressIcon");
		mUiDressIconPanel = uiDressIconPanelObj.GetComponentInChildren<UIPanel>();
		mUiDressIconPanelOriginPosY = mUiDressIconPanel.transform.localPosition.y;
		
		mUiDressIconTransition = uiDressIconPanelObj.GetComponent<TallenorUITransitionPlayer>();
		mUiDressIconTransition.onUIAppeared += OnDressIconPanelAppeared;
		mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
		// The icon panel's transition player runs DressIconPanelAppear and DressIconPanelDisappear
		// as its animations, and these call back its end action when the spring finishes.
		mUiDressIconTransition.appearCoroutneFunc = DressIconPanelAppear;
		mUiDressIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;

		// Button click sounds follow the music setting; the same rule is applied to every category
		// and icon button built later.
		bool soundIsOn = mMainController.MusicIsOn;

		GameUISpriteIDButton[] spriteIDButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach(GameUISpriteIDButton button in spriteIDButtons)
		{
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
			UIPlaySound uiPlaySound = button.GetComponent<UIPlaySound>();
			if(uiPlaySound!=null)
				uiPlaySound.enabled = soundIsOn;
		}
		
		GameUISwitchSpriteIDButton[] switchSpriteIDButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
		foreach(GameUISwitchSpriteIDButton button in switchSpriteIDButtons)
		{
			button.onWidgetClicked += OnSwitchSpriteButtonClicked;
			button.onWidgetPressed += OnSwitchSpriteButtonPressed;
			UIPlaySound uiPlaySound = button.GetComponent<UIPlaySound>();
			if(uiPlaySound!=null)
				uiPlaySound.enabled = soundIsOn;
		}

		mStoreController.onStoreEvent += OnMiniStoreFinished;
		TallenorAdRewardController.SharedController.OnAdsRefreshEvent += ProcessAdsRefreshEvent;
		GameIconColorButtonController.ShareController.OnColorButtonClicked += ProcessColorButtonClicked;

		// An object named colorButton must exist, because its transform is used at once. Colour
		// buttons stay hidden until a dressed item in a colour-capable category is shown.
		mChangeColorParent = GameObject.Find("colorButton").transform;
		GameIconColorButtonController.ShareController.HideColorBtn(mChangeColorParent);
	}
	
	/// <summary>
	/// Passing a null category makes SwitchUiDressIconButtons destroy the icons and release their
	/// asset data without building new ones. With the step index at -1, as PlayEnd leaves it,
	/// SwitchDressUiCategoryButtons only destroys the category buttons.
	/// </summary>
	protected override void CleanUI()
	{
		if(mUiDressIconPanel!=null)
		{
			SwitchUiDressIconButtons(mUiDressIconPanel, null);
			mUiDressIconPanel=null;
		}
		if(mUiDressCategoryPanel!=null)
		{
			SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
			mUiDressCategoryPanel=null;
		}

		mStoreController.onStoreEvent -= OnMiniStoreFinished;

		uiCategoryButtonObjectPrefab=null;
		unlockEffectPrefab=null;
		dressPoseEffect=null;
		uiIconItemObjectPrefab=null;
		uiIconItemEmptyObjectPrefab=null;
		uiIconClearItemObjectPrefab=null;
		if(mChangeColorParent!=null)
		{
			mChangeColorParent = null;
		}
		CleanUIRootTextures();
	
		base.CleanUI();
	}
	
	/// <summary>
	/// Exit waits for both panels to finish hiding. PlayEnd hides the icon panel with a reload
	/// pending, and OnDressIconPanelDisappeared then hides the category panel.
	/// </summary>
	protected override bool IsSceneReadyForExit
	{
		get
		{
			if(!base.IsSceneReadyForExit)
				return false;
			
			return mUiDressIconTransition.IsHided && mUiDressCategoryTransition.IsHided;
		}
	}
	
	protected override void ProcessWhenSceneInited()
	{
		base.ProcessWhenSceneInited();

	}
	
	public override void SwitchSceneSound(bool pEnabled)
	{
		base.SwitchSceneSound(pEnabled);
	}
	
	/// <summary>
	/// Starts the dress music and adds the animation controller that CleanContent removes. It then
	/// enters the first step with available items.
	/// </summary>
	protected override void PlayStart()
	{
		base.PlayStart();

		GameMainController.SharedController.PlayBgMusic(
			GameData.SharedData.BgMusicResourceName(GameBgMusicType.DressupAndMakeup), true);

		mAnimPlayerController = mCharacterTrans.gameObject.AddComponent<GameAnimPlayerController> ();
		mAnimPlayerController.InitAnimationCompoment (mCharacterTrans);

		// Starting from -1 lets the forward step land on index 0.
		mCurrDressUICategoryStepIndex = -1;
		SwitchDressUICategoryStep(true);
	}
	
	/// <summary>
	/// Advances the state machine. The waiting branches break out early and are simply retried on
	/// the next frame until their condition holds.
	/// </summary>
	protected override void PlayUpdate()
	{
		base.PlayUpdate();
		
		switch(mPlayStatus)
		{
		case PlayStatus.DressPlay:
			// In DressPlay the character is turned to face the camera again every frame.
			MakeCharacterFaceToCamera();
			break;
		case PlayStatus.DressIconPrepare:
			// Waits for the icon atlases of the selected category, then for the category panel to
			// finish hiding when a reload is pending, then for the icon panel to be hidden.
			if(!mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData))
				break;
			
			if(mUICategoryPanelShouldReload && !mUiDressCategoryTransition.IsHided)
				break;
			if(!mUiDressIconTransition.IsHided)
				break;

			// The icon grid is rebuilt while hidden. On a reload, showing the category panel
			// triggers OnDressCategoryPanelAppeared, which shows the icon panel and rebuilds the
			// category buttons; otherwise the icon panel is shown here, after reselecting the
			// category button if requested.
			SwitchUiDressIconButtons(mUiDressIconPanel, mCurrUICategoryData);
			if(mUICategoryPanelShouldReload)
			{
				mUiDressCategoryTransition.Appear();
				mUICategoryPanelShouldReload = false;
				mUICategoryPanelShouldRefresh = false;
			}
			else
			{
				if(mUICategoryPanelShouldRefresh)
				{
					RefreshCategoryItems();
					mUICategoryPanelShouldRefresh = false;
				}
				mUiDressIconTransition.Appear();
			}
			
			// Play Idle Animation
			UpdateIdleAnimation();
			AutoFocusSceneContent();
			ResumeDressPlayStatus();
			RefreshItemsIconAndShowColotButton();
			break;
		case PlayStatus.DressPrepare:
			// Waits until every style item queued by PrepareAddStyleItem or PrepareRemoveStyleItem
			// is loaded before applying them to the character.
			if(!mDressController.AllWillAddedStyleItemsIsReady)
				break;
			
			mDressController.UpdateStyleItems( true, true, true);
			mGameMainController.RequestCleanAssets();
			
			// Play Idle Animation
			UpdateIdleAnimation();
			AutoFocusSceneContent();
			ResumeDressPlayStatus();
			RefreshItemsIconAndShowColotButton();
			break;
		case PlayStatus.DressSkinSwitch:
			// Same wait-then-apply pattern for a skin switch, but without a pose or focus change.
			if(!mDressController.AllWillSwitchSkinItemsIsReady)
				break;
			mDressController.UpdateDressSkin();
			mGameMainController.RequestCleanAssets();

			ResumeDressPlayStatus();
			break;
		}
	}
	
	/// <summary>
	/// Setting the state to None makes ProcessButtonClick ignore buttons and blocks all touch.
	/// UpdateDressPanel(true) starts hiding both panels, which IsSceneReadyForExit waits for, and
	/// the pet volume muted in InitContent is restored.
	/// </summary>
	protected override void PlayEnd()
	{
		TallenorAdRewardController.SharedController.OnAdsRefreshEvent -= ProcessAdsRefreshEvent;
		GameIconColorButtonController.ShareController.OnColorButtonClicked -= ProcessColorButtonClicked;

		mCurrDressUICategoryStepIndex = -1;
		mCurrUICategoryData = null;
		mPlayStatus = PlayStatus.None;
		
		UpdateDressPanel(true);
		UpdatePopularValue();
		GamePetController.ShareController.curAudioSourceVolume = 1f;
		
		base.PlayEnd();
	}
	
	#region custom
	/// <summary>
	/// Re-reads the lock flag of every icon in the grid, then updates the colour buttons.
	/// RefreshAdsEvent is called after each reward-ad unlock attempt in OnDressIconItemClicked.
	/// </summary>
	private void ProcessAdsRefreshEvent()
	{
		UIGrid uiGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
		if(uiGrid!=null)
		{
			GameUIDressIconSpriteButton[] buttons = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
			foreach(GameUIDressIconSpriteButton button in buttons)
			{
				button.UpdateLockFlag();
			}
		}
		GameIconColorButtonController.ShareController.UpdateButtonsStatus();
	}

	/// <summary>
	/// A colour change replays the pose for the current category and the pet animation.
	/// </summary>
	private void ProcessColorButtonClicked()
	{
		UpdateIdleAnimation();
	}
	#endregion
	
	protected override void InitSceneGestureTypes ()
	{
		base.InitSceneGestureTypes ();

		// Adds tap, drag and pinch to whatever gestures the base already accepts.
		mValidGestureTypes |= TallenorGestureType.Tap
			| TallenorGestureType.Drag | TallenorGestureType.Pinch;
	}

	/// <summary>
	/// Scene gestures are refused outside DressPlay and while store product info is updating.
	/// </summary>
	protected override bool AllowSceneTouch
	{
		get
		{
			if(mPlayStatus!=PlayStatus.DressPlay || mStoreController.StoreProductInfoIsUpdating)
				return false;
			
			return base.AllowSceneTouch;
		}
	}
	
	protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
	{
		if(base.ProcessSceneTapAfterBase (pTapGesture))
			return true;

		return false;
	}
	
	protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
	{
		if(base.ProcessSceneDragAfterBase (pDragGesture))
			return true;
		
		// Whenever the base does not consume the drag, it is always consumed here, because the
		// method returns true after the switch.
		switch(pDragGesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			// A drag cancels a running focus move so it does not fight the finger.
			if(mContentIsFocusing)
				mContentFocusForceStop = true;
			
			// The first movement decides the mode for the whole drag. A delta of (10, 3) rotates
			// the character, while (3, 10) pans the content.
			mIsDragRotating = Mathf.Abs (pDragGesture.DeltaMove.x) > Mathf.Abs (pDragGesture.DeltaMove.y);
			if(!mIsDragRotating)
			{
				mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mContentRootTrans.position.z);
				// Forcing the hit point's x to the root's x leaves the offset with no x part, so
				// panning moves the content only vertically.
				mHitPointPos.x=mContentRootTrans.position.x;
				mHitPointOffset = mHitPointPos - mContentRootTrans.position;
			}
			break;
		case ContinuousGesturePhase.Updated:
			if(mIsDragRotating)
			{
				// Turns half a degree per unit of horizontal movement, against the drag: moving 20
				// to the right turns the character -10 degrees.
				mCharacterTrans.Rotate (0, -pDragGesture.DeltaMove.x/2.0f, 0);
			}
			else
			{
				Vector3 pos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mHitPointPos.z)
					- mHitPointOffset;
				
				pos.x= mContentRootTrans.position.x;
				mContentRootTrans.position = pos;
				
				// Each pan step is clamped so the background edges never come inside their
				// starting screen positions.
				FitToBackgroundEdges();
			}
			break;
		case ContinuousGesturePhase.Ended:
			mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
			break;
		}
		
		return true;
	}
	
	protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
	{
		if(base.ProcessScenePinchAfterBase(pPinchGesture))
			return true;
		
		switch(pPinchGesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			if(mContentIsFocusing)
				mContentFocusForceStop = true;
			
			mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pPinchGesture.Position, mContentRootTrans.position.z);
			mHitPointPos.x=mContentRootTrans.position.x;
			mHitPointOffset = mHitPointPos - mContentRootTrans.position;
			break;
		case ContinuousGesturePhase.Updated:
			// Each update scales by 1 + delta * 0.008; a delta of 25 multiplies the scale by 1.2.
			// The result is clamped between 1 and the controller's maximum ratio.
			float newScale = Mathf.Clamp(mContentRootTrans.localScale.x * (1+pPinchGesture.Delta*0.008f), 
			                             1f, mGameMainController.SceneContentScaleMaxRatio);
			
			// The hit offset is scaled by the same ratio so the pinched point stays under the
			// fingers. For example, an offset of 2 at scale 1 going to scale 1.2 becomes 2.4.
			mHitPointOffset *= newScale / mContentRootTrans.localScale.x;
			mContentRootTrans.localScale = Vector3.one * newScale;
			
			// At the minimum scale the content snaps back to its original y and z, keeping only
			// the current x.
			if(mContentRootTrans.localScale == Vector3.one)
			{
				Vector3 pos = mContentRootOriginPos;
				pos.x= mContentRootTrans.position.x;
				mContentRootTrans.position = pos;
			}
			else
			{
				mContentRootTrans.position = mHitPointPos - mHitPointOffset;
				
				FitToBackgroundEdges();
			}
			break;
		case ContinuousGesturePhase.Ended:
			mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Pinch);
			break;
		}
		
		return true;
	}
	
	/// <summary>
	/// UI buttons work only in DressPlay, so clicks during loading or panel transitions are
	/// ignored.
	/// </summary>
	protected override bool AllowUITouch
	{
		get
		{
			if(mPlayStatus!=PlayStatus.DressPlay)
				return false;
			
			return base.AllowUITouch;
		}
	}
	
	private void onMakeUpBGPanelAppeared(TallenorUITransitionPlayer pPanel)
	{
	}
	
	private void onMakeUpBGPanelDisappeared(TallenorUITransitionPlayer pPanel)
	{
	}
	
	/// <summary>
	/// The category panel shows first on a reload, then brings in the icon panel if it is hidden
	/// and rebuilds the category buttons for the current step.
	/// </summary>
	private void OnDressCategoryPanelAppeared (TallenorUITransitionPlayer pPanel)
	{
		if(mUiDressIconTransition.IsHided)
		{
			mUiDressIconTransition.Appear();
		}
		
		SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
	}
	
	private void OnDressCategoryPanelDisappeared (TallenorUITransitionPlayer pPanel)
	{
	}
	
	/// <summary>
	/// Ignores clicks while UI touch is blocked, while the category panel is mid-transition, or on
	/// the already-selected button. Otherwise it selects the new category, hides the icon panel
	/// without reloading categories and hides the colour buttons, leaving PlayUpdate to rebuild the
	/// icons.
	/// </summary>
	private void OnDressCategoryButtonClicked (TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem)
	{
		if(!AllowUITouch)
			return;
		
		if(!mUiDressCategoryTransition.IsShowed)
			return;
		
		if(pItem == mCurrSelectedCategoryButton)
			return;
		
		SwitchUICategoryButton((GameUIDressCategoryFrameSpriteButton)pItem);
		UpdateDressPanel(false);
		GameIconColorButtonController.ShareController.HideColorBtn(null);

		mPlayStatus = PlayStatus.DressIconPrepare;
	}
	
	private void OnDressCategoryButtonPressed (TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown)
	{
	}
	
	private void OnDressIconPanelAppeared (TallenorUITransitionPlayer pPanel)
	{
	}
	
	/// <summary>
	/// When icons finish hiding with a reload pending, the category panel hides too; PlayUpdate
	/// waits for it before rebuilding.
	/// </summary>
	private void OnDressIconPanelDisappeared (TallenorUITransitionPlayer pPanel)
	{
		if(mUICategoryPanelShouldReload)
		{
			mUiDressCategoryTransition.Disappear();
		}
	}
	
	/// <summary>
	/// Locked items either offer a reward-ad unlock or open the mini store. Unlocked style items
	/// toggle: a dressed item is queued for removal, an undressed one has its new flag cleared and
	/// is queued for addition. Either way the state moves to DressPrepare so PlayUpdate applies the
	/// change once loaded.
	/// </summary>
	private void OnDressIconItemClicked (TallenorUIWidget<TallenorUISpriteButtonData> pItem)
	{
		if(!AllowUITouch)
			return;
		if(!mUiDressIconTransition.IsShowed)
			return;
		
		GameUIDressIconSpriteButton iconItem = (GameUIDressIconSpriteButton)pItem;
		if(iconItem.Locked)
		{
			if(iconItem.IsGetFreeShowed)
			{
				// The unlock controller is added to the button only once and reused on later
				// clicks.
				GameUnlockItemController unlockController = iconItem.GetComponent<GameUnlockItemController> ();
				if (unlockController == null) {
						unlockController = iconItem.gameObject.AddComponent<GameUnlockItemController> ();
						unlockController.unlockEffectObjectPrefab = unlockEffectPrefab;
			
				}
				StartCoroutine (unlockController.ShowRewardAdsUnlockItem (
							(bool pResult) => {
								TallenorAdRewardController.SharedController.RefreshAdsEvent();	
								if (pResult) {
								
									iconItem.Locked = false;

										TallenorDressStyleCategoryItemData itemData=(TallenorDressStyleCategoryItemData)iconItem.ItemData;
										mDressController.AddRewardUnlockDressItem(itemData.StyleItemInfo.modelItem);

									}
								return;
							}));
			}
			else
			{
				// Without a free offer, the store opens on the dress products; a purchase comes
				// back through OnMiniStoreFinished.
				StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
			}
			return;
		}
		
		if(iconItem.ItemData is TallenorDressStyleCategoryItemData)
		{
			TallenorDressStyleCategoryItemData iconItemData=(TallenorDressStyleCategoryItemData)iconItem.ItemData;
			// SwitchUiDressIconButtons names unlocked icons with a leading underscore, which is
			// stripped here to get the style item name, e.g. "_item" becomes "item".
			string iconName = iconItem.name;
			if(iconName.StartsWith("_"))
			{
				iconName=iconName.Remove(0, 1);
			}
			if(mDressController.StyleItemIsDressed(iconName))
			{
				mDressController.PrepareRemoveStyleItem(iconName, iconItemData);
				
				GameIconColorButtonController.ShareController.HideColorBtn(null);
			}
			else
			{
				mDressAssetManager.DressStylePackCancelNewUnlockFlag(
					iconItemData.linkedIconPackBundleData.IconPackInfo, iconItemData.StyleItemInfo.id);
				iconItem.IsNew = false;
				mDressController.PrepareAddStyleItem(iconName, iconItemData);
			}
			
			mPlayStatus = PlayStatus.DressPrepare;

			SetFromDressup();

			// Any dress change through an icon resets the recorded colour of that item's category
			// to "default".
			mData.AddRecordDressColor(iconItemData.StyleItemInfo.category, "default");
		}
	}
	
	/// <summary>
	/// Only a successful purchase changes anything. Each style icon is then locked only while its
	/// model pack is locked and the item was not unlocked by a reward ad.
	/// </summary>
	private void OnMiniStoreFinished(GameStoreController.EventState pState)
	{
		if(pState==GameStoreController.EventState.BuySuccessful)
		{
			UIGrid uiGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
			if(uiGrid!=null)
			{
				GameUIDressIconSpriteButton[] iconButtons = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
				foreach(GameUIDressIconSpriteButton iconButton in iconButtons)
				{
					TallenorDressIconCategoryItemData item=iconButton.ItemData;
					if(item is TallenorDressStyleCategoryItemData)
					{
						 TallenorDressStyleCategoryItemData iconItemData=(TallenorDressStyleCategoryItemData)item;
						 TallenorDressStyleItemInfo itemInfo=((TallenorDressStyleCategoryItemData)item).StyleItemInfo;
						iconButton.Locked = mDressAssetManager.DressModelPackIsLocked(itemInfo.modelPack) && !mDressController.DressItemIsRewardUnlocked(iconItemData.StyleItemInfo.modelItem);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Mirrors the finger state on the icon's pressed look, subject to the same touch and panel
	/// checks as clicks.
	/// </summary>
	private void OnDressIconItemPressed (TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
	{
		if(!AllowUITouch)
			return;
		if(!mUiDressIconTransition.IsShowed)
			return;
		
		if(pItem is GameUIDressIconSpriteButton)
		{
			GameUIDressIconSpriteButton iconItem = (GameUIDressIconSpriteButton) pItem;
			iconItem.Pressed = pIsDown;
		}
	}
	
	private void OnDressIconClearItemPressed (TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
	{
		if(!AllowUITouch)
			return;
		if(!mUiDressIconTransition.IsShowed)
			return;
		
		if(pItem is GameUIDressIconSpriteButton)
		{
			GameUIDressIconSpriteButton iconItem = (GameUIDressIconSpriteButton) pItem;
			iconItem.Pressed = pIsDown;
		}
	}
	
	/// <summary>
	/// Queues removal of every style item in the current category; PlayUpdate applies it in
	/// DressPrepare.
	/// </summary>
	private void OnDressIconClearItemClicked (TallenorUIWidget<TallenorUISpriteButtonData> pItem)
	{
		if(!AllowUITouch)
			return;
		if(!mUiDressIconTransition.IsShowed)
			return;
		
		mDressController.PrepareRemoveStyleItemsByUICategory(mCurrUICategoryData);

		mPlayStatus = PlayStatus.DressPrepare;
	}
	
	/// <summary>
	/// In None, after PlayEnd, all buttons are refused without asking the base. Back and Next move
	/// one wardrobe step; any other id goes to the base.
	/// </summary>
	protected override bool ProcessButtonClick (IGameUIButtonIdentifier pButton)
	{
		if(mPlayStatus == PlayStatus.None)
			return false;
		
		bool returnValue = true;
		
		switch(pButton.ButtonId)
		{
		case GameButtonId.Common_Back:
				SwitchDressUICategoryStep(false);
			break;
			
		case GameButtonId.Common_Next:
				SwitchDressUICategoryStep(true);
			break;
		default:
			returnValue = false;
			break;
		}
		
		if(!returnValue)
			returnValue = base.ProcessButtonClick (pButton);
		
		return returnValue;
	}

	/// <summary>
	/// The system back key is offered to the base first, then steps back only while in DressPlay.
	/// </summary>
	public override bool ProcessBackEvent ()
	{
		if(base.ProcessBackEvent ())
			return true;
		
		if(mPlayStatus!= PlayStatus.DressPlay) 
			return false;
		
		SwitchDressUICategoryStep(false);
		
		return true;
	}
	
	/// <summary>
	/// Builds the step data for the current index. It starts from the previous step's dressed slot
	/// info and, for each UI sub-category, keeps icons that pass these checks: the category is
	/// shown and has packs, the pack and item are compatible with the step, both icon names are
	/// set, and the model pack is not hidden. A step with no items is still stored, and the index
	/// moves on recursively until a step has items or the index reaches the array length, where the
	/// first check stops.
	/// </summary>
	private void InitUICategoryStepData ()
	{
		if(mCurrDressUICategoryStepIndex>=mData.DressCategoryStepOrders.Length)
			return;
		
		if(mDressUICategoryStepDatas==null)
		{
			mDressUICategoryStepDatas = new GameDressUICategoryStepData[mData.DressCategoryStepOrders.Length];
		}
		
		GameDressUICategoryStepData stepData = new GameDressUICategoryStepData();
		// Every index below the current one already holds data, because forward moves go one index
		// at a time and empty steps are stored before being skipped.
		if(mCurrDressUICategoryStepIndex>0)
		{
			stepData.AddDressedSlotInfo(mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex-1].DressedSlotInfo);
		}
		
		Dictionary<GameDressSubCategory, string> subCategoryInfos = mData.DressUISubCategoryInfos(mData.DressCategoryStepOrders[mCurrDressUICategoryStepIndex]);
		
		foreach(string categoryName in subCategoryInfos.Values)
		{
			TallenorUIDressCategoryData categoryData = mDressAssetManager.DressUICategoryData(categoryName);
			if(categoryData==null || !categoryData.ShouldShowInPanel)
				continue;
			
			List<TallenorDressCategoryItemPackData> itemPacks = categoryData.CategoryItemPackDatas;
			if(itemPacks==null || itemPacks.Count<=0)
				continue;
			
			List<TallenorDressIconCategoryItemData> itemIconDatas = new List<TallenorDressIconCategoryItemData>();
			foreach(TallenorDressCategoryItemPackData itemPack in itemPacks)
			{
				if(!stepData.IsCompatibleWithCategoryData(itemPack))
					continue;
				
				Dictionary<string, TallenorDressIconCategoryItemData> itemDatas = itemPack.ItemDatas;
				foreach(TallenorDressIconCategoryItemData itemData in itemDatas.Values)
				{
					if(string.IsNullOrEmpty(itemData.itemInfo.icon)||string.IsNullOrEmpty(itemData.itemInfo.iconInUiAtlas))
						continue;
					
					if(!stepData.IsCompatibleWithIconItemData(itemData))
						continue;

					if (itemData is TallenorDressStyleCategoryItemData && 
						mDressAssetManager.DressModelPackIsHidden(((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo.modelPack))
					{
						continue;
					}
					
					itemIconDatas.Add(itemData);
				}
				
				// The list is shared across the packs of one category, so each call passes every
				// item gathered so far for that category.
				stepData.AddAvailableIconItemDatas(categoryData, itemIconDatas);
			}
		}
		
		mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex] = stepData;
		
		if(!stepData.HasAvailableIconItemData)
		{
			mCurrDressUICategoryStepIndex++;
			InitUICategoryStepData();
		}
	}
	
	/// <summary>
	/// Replaces the category buttons with one per available category of the current step. It
	/// selects the button whose data matches mCurrUICategoryData, then resets the panel's position
	/// and clip offset and asks the grid to reposition. Outside a valid step index it only removes
	/// the old buttons.
	/// </summary>
	private void SwitchDressUiCategoryButtons(UIPanel pUIPanel)
	{
		UIGrid uiGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		
		GameUIDressCategoryFrameSpriteButton[] oldItems = uiGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		foreach(GameUIDressCategoryFrameSpriteButton item in oldItems)
		{
			// Destroy takes effect at the end of the frame, so the buttons are deactivated first
			// to drop them from view and from the grid at once.
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
		
		if(mCurrDressUICategoryStepIndex<0 || mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
			return;
		
		bool soundIsOn = mMainController.MusicIsOn;
		
		List<TallenorUIDressCategoryData> categoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
		foreach(TallenorUIDressCategoryData categoryData in categoryDatas)
		{
			GameObject itemObj = TallenorGlobalDefs.AddChild(uiGrid.gameObject, uiCategoryButtonObjectPrefab);
			if(itemObj==null)
				continue;
			
			GameUIDressCategoryFrameSpriteButton uiItem = itemObj.GetComponent<GameUIDressCategoryFrameSpriteButton>();
			uiItem.onWidgetClicked += OnDressCategoryButtonClicked;
			uiItem.onWidgetPressed += OnDressCategoryButtonPressed;
			
			uiItem.ItemUiAtlas = mNeedMatchedUIAtlas;
			uiItem.ItemData = categoryData;
			
			UIPlaySound uiPlaySound = uiItem.GetComponent<UIPlaySound>();
			if(uiPlaySound!=null)
				uiPlaySound.enabled = soundIsOn;
			
			if(mCurrUICategoryData==categoryData)
			{
				SwitchUICategoryButton(uiItem);
			}
		}

		Vector3 panelPos = pUIPanel.transform.localPosition;
		panelPos.y = mUiDressCategoryPanelOriginPosY;
		pUIPanel.transform.localPosition = panelPos;
		
		pUIPanel.clipOffset = Vector2.zero;
		uiGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Destroys the old icons, remembering their bundle references, and builds the icons for the
	/// given category. The optional clear-all item comes first, then one icon per available item,
	/// an optional filler to even out the count, and blank cells up to 12. A null category only
	/// clears the grid and releases assets.
	/// </summary>
	private void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData)
	{
		UIGrid uiGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		
		List<TallenorAssetBundleRefData> iconUsedAssetRefs = new List<TallenorAssetBundleRefData>();
		
		GameUIDressIconSpriteButton[] oldItems = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
		foreach(GameUIDressIconSpriteButton item in oldItems)
		{
			if(item.ItemData!=null && item.ItemData.linkedIconPackBundleData!=null)
			{
				iconUsedAssetRefs.Add(item.ItemData.linkedIconPackBundleData);
				item.ItemData = null;
			}
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
		// Destroyed children linger until the end of the frame, so they are detached now to keep
		// the childCount reads below from counting them.
		uiGrid.transform.DetachChildren();
		
		int itemCount = 0;
		
		// Add Clean All Category Item
		if(pUICategoryData!=null)
		{
			bool soundIsOn = mMainController.MusicIsOn;
			if(mData.DressUICategoryAllowCleaned(pUICategoryData.Name))
			{
				GameObject itemObj = TallenorGlobalDefs.AddChild(uiGrid.gameObject, uiIconClearItemObjectPrefab);
				
				itemObj.name = "__Clear";
				
				GameUIDressIconSpriteButton uiItem = itemObj.GetComponent<GameUIDressIconSpriteButton>();
				
				Vector3 itemPos = itemObj.transform.position;
				itemPos.y = 75;
				uiItem.onWidgetClicked += OnDressIconClearItemClicked;
				uiItem.onWidgetPressed += OnDressIconClearItemPressed;
				UIPlaySound uiPlaySound = uiItem.GetComponent<UIPlaySound>();
				if(uiPlaySound!=null)
					uiPlaySound.enabled = soundIsOn;
				
				UISprite uiSprite=itemObj.GetComponent<UISprite>();
				uiSprite.autoResizeBoxCollider=true;
				
				itemCount++;
			}
			
			List<TallenorDressIconCategoryItemData> itemDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex]
				.GetAvailableIconItemDatas(pUICategoryData);
			
			for(int i=0; i<itemDatas.Count; ++i)
			{
				TallenorDressIconCategoryItemData itemData = itemDatas[i];
				
				GameObject itemObj = TallenorGlobalDefs.AddChild(uiGrid.gameObject, uiIconItemObjectPrefab);
				if(itemObj==null)
					continue;
				
				GameUIDressIconSpriteButton uiItem = itemObj.GetComponent<GameUIDressIconSpriteButton>();
				uiItem.onWidgetClicked += OnDressIconItemClicked;
				uiItem.onWidgetPressed += OnDressIconItemPressed;
				
				uiItem.ItemData = itemData;
				// Unlocked icons get an underscore prefix that OnDressIconItemClicked strips off.
				itemObj.name = (uiItem.Locked ? string.Empty:"_") + itemData.itemInfo.name;

				if (itemData is TallenorDressStyleCategoryItemData)
				{
						TallenorDressStyleCategoryItemData styleData= (TallenorDressStyleCategoryItemData)itemData;
						TallenorDressStyleItemInfo itemInfo=((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo;
						uiItem.Selected = mDressController.StyleItemIsDressed(itemData.itemInfo.name);
						uiItem.Locked = mDressAssetManager.DressModelPackIsLocked(itemInfo.modelPack) && !mDressController.DressItemIsRewardUnlocked(styleData.StyleItemInfo.modelItem);
						uiItem.IsNew = !uiItem.Locked && mDressAssetManager.DressStylePackIsItemNewUnlocked(styleData.linkedIconPackBundleData.IconPackInfo, itemInfo.id);
				}
				
				UIPlaySound uiPlaySound = uiItem.GetComponent<UIPlaySound>();
				if(uiPlaySound!=null)
					uiPlaySound.enabled = soundIsOn;
				
				UISprite uiSprite=itemObj.GetComponent<UISprite>();
				uiSprite.autoResizeBoxCollider = true;
				
				// itemCount includes the clear item, so alternate cells hide their background.
				// With a clear item at position 0, the first real icon is at 1 and loses its
				// background.
				if(itemCount%2 == 1)
				{
					uiItem.backgroundTarget.gameObject.SetActive(false);
				}

				itemCount++;
			}
			
			int activeItemCount = uiGrid.transform.childCount;
			// An odd count gets a filler cell with its collider off and its background turned 180
			// degrees to close the last row.
			if(itemCount%2 == 1)
			{
				var itemObj = TallenorGlobalDefs.AddChild(uiGrid.gameObject, "yEmpty", uiIconItemObjectPrefab);
					var emptyCollider = itemObj.GetComponent<BoxCollider>();
					if(emptyCollider != null)
					{
						emptyCollider.enabled = false;
					}
					var uiItem = itemObj.GetComponent<GameUIDressIconSpriteButton>();
					uiItem.backgroundTarget.transform.localEulerAngles = new Vector3(0, -180, 0);
			}

			activeItemCount = uiGrid.transform.childCount;
			// Blank cells pad the grid to 12. For example, a clear item and 4 icons make 5, the
			// filler makes 6, and 6 blanks are added.
			if(activeItemCount<12)
			{					
				for(int i=0; i<12-activeItemCount; ++i)
				{
					TallenorGlobalDefs.AddChild(uiGrid.gameObject, "zEmpty", uiIconItemEmptyObjectPrefab);
				}
			}
			
			// No sorting keeps the creation order of clear item, icons, filler and blanks.
			uiGrid.sorting = UIGrid.Sorting.None;
			uiGrid.repositionNow = true;
			
			Vector3 panelPos = pUIPanel.transform.localPosition;
			panelPos.y = mUiDressIconPanelOriginPosY;
			pUIPanel.transform.localPosition = panelPos;
			
			pUIPanel.clipOffset = Vector2.zero;
			// For a new category the panel is shifted up by the height of all its rows and the
			// clip offset shifted down by the same amount. DressIconPanelAppear targets position
			// plus clip offset, so the panel springs from the shifted spot back to its origin.
			if(pUICategoryData.IsNew)
			{
				// Row count is rounded up, e.g. 13 items with maxPerLine 2 gives 7 rows; the
				// offset is rowN times cellHeight, so 7 rows of cellHeight 100 shift the
				// panel by 700.
				int rowN = (itemDatas.Count + uiGrid.maxPerLine - 1)/uiGrid.maxPerLine;
				float offset = rowN * uiGrid.cellHeight;
				pUIPanel.transform.localPosition += new Vector3(0, offset, 0);
				pUIPanel.clipOffset -= new Vector2(0, offset);
			}          
		}
		
		// The old icons' bundle data and unused atlases are cleaned only after the new icons have
		// been built, followed by a general asset cleanup request.
		foreach(TallenorAssetBundleRefData assetRef in iconUsedAssetRefs)
		{
			assetRef.CleanAllUnusedDatas();
		}
		mDressAssetManager.CleanAllUnusedUiAtlasDatas();
		mGameMainController.RequestCleanAssets();
	}
	
	/// <summary>
	/// Deselects the previous button and selects the given one, taking its category as current; a
	/// null button leaves no current category. It always returns true.
	/// </summary>
	private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton)
	{
		if(mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected = false;
			mCurrUICategoryData = null;
		}
		
		mCurrSelectedCategoryButton = pCategoryButton;
		
		if(mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected = true;
			mCurrUICategoryData = mCurrSelectedCategoryButton.ItemData;
		}
		
		return true;
	}
	
	/// <summary>
	/// For style categories, it picks the shoes pose when the first category name contains "shoes"
	/// and the general dress pose otherwise. The pet animation plays in every case.
	/// </summary>
	private void UpdateIdleAnimation()
	{
		if(mCurrUICategoryData is TallenorUIDressStyleCategoryData)
		{
			string categoriesName = mCurrUICategoryData.Categories[0];
			
			if(categoriesName.Contains("shoes"))
			{
				mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterDressShoesPoseAnimPlayerData, true, true);
			}
			else
			{
				mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterDressPoseAnimPlayerData, true, true);
			}
		}
	
		GamePetController.ShareController.PlayAnimationByType(true);
	}
	
	
	/// <summary>
	/// Going forward past the last step leaves for the makeup scene on the first groom dress entry
	/// and for the role scene otherwise. Going back before step 0 leaves for the map. In both cases
	/// PlayEnd runs. For example, with steps 0 to 3 and step 2 empty, Next from 1 lands on 3 and
	/// Back from 3 lands on 1.
	/// </summary>
	private void SwitchDressUICategoryStep(bool pToNext)
	{
		if(pToNext)
		{
			mCurrDressUICategoryStepIndex++;
			
			if(mCurrDressUICategoryStepIndex<mData.DressCategoryStepOrders.Length)
			{
				InitUICategoryStepData();
			}
			
			if(mCurrDressUICategoryStepIndex>=mData.DressCategoryStepOrders.Length)
			{
				if(mData.IsFristEnterGroomDress)
				{
					mGameMainController.WillSwitchNextScene(GameSceneId.Makeup);
					
				}
				else
				{
					mGameMainController.WillSwitchNextScene(GameSceneId.Role);
				}
				PSDKDoneFromScene();
				PlayEnd();
				return;
			}
		}
		else
		{
			// Going back reuses the step data stored earlier instead of rebuilding it, and skips
			// the empty steps that going forward skipped.
			mCurrDressUICategoryStepIndex--;
			while(mCurrDressUICategoryStepIndex>=0 && !mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].HasAvailableIconItemData)
				mCurrDressUICategoryStepIndex--;
			
			if(mCurrDressUICategoryStepIndex<0)
			{
				mGameMainController.WillSwitchNextScene(GameSceneId.Map);
				PSDKBackToMapFromScene(string.Empty);
				PlayEnd();
				return;
			}
		}
		
		List<TallenorUIDressCategoryData> categoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
		// The step reached here always has icon items, because InitUICategoryStepData skips empty
		// steps and the back loop skips them too, so its first category is taken as current.
		mCurrUICategoryData = categoryDatas[0];
		// Clearing the button keeps SwitchUICategoryButton from touching a button about to be
		// destroyed; the rebuild selects the new one through mCurrUICategoryData.
		mCurrSelectedCategoryButton = null;
		
		mPlayStatus = PlayStatus.DressIconPrepare;
		UpdateDressPanel(true);
		UpdateIdleAnimation();
	}
	
	/// <summary>
	/// Always hides the icon panel first. The flag decides whether the category panel follows it
	/// out and back in, or stays while only the icons change.
	/// </summary>
	private void UpdateDressPanel(bool pReloadCategory)
	{
		mUICategoryPanelShouldReload = pReloadCategory;
		
		mUiDressIconTransition.Disappear();
	}
	
	/// <summary>
	/// The scroll view is off during the spring so drags cannot fight it. The target is the current
	/// position plus the clip offset's y, which removes any offset applied for a new category, and
	/// the spring runs at strength 13. The coroutine polls each frame until the spring reports it
	/// has finished, then signals the transition player.
	/// </summary>
	private IEnumerator DressIconPanelAppear(float pNormalizedTime, System.Action pEndAction )
	{
		UIScrollView scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		scrollView.enabled = false;
		
		UIPanel panel = mUiDressIconTransition.GetComponent<UIPanel>();
		Vector3 pos = panel.transform.localPosition;
		pos.y += panel.clipOffset.y;
		
		SpringPanel springPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, pos, 13);
		
		bool finished = false;
		springPanel.onFinished=delegate(){finished=true;};
		while(!finished)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(pEndAction != null) pEndAction();
		
		scrollView.enabled = true;
	}
	
	private IEnumerator DressIconPanelDisappear(float pNormalizedTime, System.Action pEndAction )
	{
		UIScrollView scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		scrollView.enabled = false;
		
		UIPanel panel = mUiDressIconTransition.GetComponent<UIPanel>();
		Vector3 pos = panel.transform.localPosition;
		// Also subtracts the clip region's height, so the panel slides down by its visible height;
		// a height of 600 moves it 600 units down.
		pos.y += panel.clipOffset.y - panel.baseClipRegion.w;
		
		SpringPanel springPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, pos, 13);
		
		bool finished = false;
		springPanel.onFinished=delegate(){finished=true;};
		while(!finished)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(pEndAction != null) pEndAction();
		
		scrollView.enabled = true;
	}
	
	/// <summary>
	/// Finds the step and UI category whose packs hold exactly this item object, looking only in
	/// categories named like the item's own category. It makes them current and rebuilds the panels
	/// through DressIconPrepare. The category panel reloads only when the step changes; otherwise
	/// the refresh flag just reselects its button.
	/// </summary>
	protected void SelectDressIconCategoryItemIcon(TallenorDressStyleCategoryItemData pItemData)
	{
		bool find = false;
		bool categoryChanged = false;
		
		GameDressMainCategory[] mainCategoryIds = mData.DressCategoryStepOrders;
		for(int i=0; i<mainCategoryIds.Length; ++i)
		{
			Dictionary<GameDressSubCategory, string> subCategoryInfos = mData.DressUISubCategoryInfos(mData.DressCategoryStepOrders[i]);
			
			foreach(string categoryName in subCategoryInfos.Values)
			{
				TallenorUIDressCategoryData categoryData = mDressAssetManager.DressUICategoryData(categoryName);
				if(categoryData==null || !categoryData.ShouldShowInPanel)
					continue;

				if(!pItemData.StyleItemInfo.category.Equals(categoryName))
					continue;
				
				List<TallenorDressCategoryItemPackData> itemPacks = categoryData.CategoryItemPackDatas;
				if(itemPacks==null || itemPacks.Count<=0)
					continue;
				
				foreach(TallenorDressCategoryItemPackData itemPack in itemPacks)
				{
					Dictionary<string, TallenorDressIconCategoryItemData> itemDatas = itemPack.ItemDatas;
					foreach(TallenorDressIconCategoryItemData itemData in itemDatas.Values)
					{
						if(itemData==pItemData)
						{
							find = true;
							
							if(mCurrDressUICategoryStepIndex!=i)
							{
								categoryChanged = true;
							}
							
							mCurrUICategoryData = categoryData;
							mCurrDressUICategoryStepIndex=i;
							// The break leaves only the item loop; the find checks below stop the
							// category and step loops.
							break;
						}
					}
				}
				if(find)
					break;
			}
			if(find)
				break;
		}
		
		if(find)
		{
			UpdateDressPanel(categoryChanged);
			mUICategoryPanelShouldRefresh = true;
			
			mPlayStatus = PlayStatus.DressIconPrepare;
		}
		else
		{
			Debug.Log ("Can't find Category - " + pItemData.itemInfo.name);
		}
	}
	
	/// <summary>
	/// Selects the category button whose data is the current category, stopping at the first match.
	/// </summary>
	private void RefreshCategoryItems()
	{
		UIGrid uiGrid=mUiDressCategoryPanel.GetComponentInChildren<UIGrid>();
		GameUIDressCategoryFrameSpriteButton[] categoryItemButtons = uiGrid.gameObject.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		foreach(GameUIDressCategoryFrameSpriteButton categoryItemButton in categoryItemButtons)
		{
			if(categoryItemButton.ItemData==mCurrUICategoryData)
			{
				SwitchUICategoryButton(categoryItemButton);
				break;
			}
		}
	}

	/// <summary>
	/// Runs each time a prepare state finishes. Each style icon's selection mark follows whether
	/// the item is dressed, and a dressed item in a colour-capable category gets colour buttons
	/// created under mChangeColorParent.
	/// </summary>
	private void RefreshItemsIconAndShowColotButton()
	{
		UIGrid uiGrid=mUiDressIconPanel.GetComponentInChildren<UIGrid>();
		GameUIDressIconSpriteButton[] items = uiGrid.gameObject.GetComponentsInChildren<GameUIDressIconSpriteButton>();
		foreach(GameUIDressIconSpriteButton item in items)
		{
			if(!(item.ItemData is TallenorDressStyleCategoryItemData))
				continue;

			TallenorDressStyleCategoryItemData itemData=(TallenorDressStyleCategoryItemData)item.ItemData;
						
			bool dressed = mDressController.StyleItemIsDressed(itemData.itemInfo.name);
			item.selectTarget.gameObject.SetActive(dressed);

			if(dressed && mData.GetDressSupportChangeColor(mCurrUICategoryData.Categories[0]))
			{
				GameIconColorButtonController.ShareController.SetTargetData(item.ItemData,itemData.itemInfo.icon,true);
				GameIconColorButtonController.ShareController.Create(mChangeColorParent, false);
			}
		}
	}
	
	private TallenorDressIconCategoryItemData GetSelectedDressIconCategoryItem(TallenorUIDressCategoryData pUICategoryData)
	{
		if(pUICategoryData == null)
			return null;
		
		List<TallenorDressCategoryItemPackData> itemPacks = pUICategoryData.CategoryItemPackDatas;
		if(itemPacks!=null && itemPacks.Count>0)
		{
			foreach(TallenorDressCategoryItemPackData itemPack in itemPacks)
			{
				Dictionary<string, TallenorDressIconCategoryItemData> itemDatas = itemPack.ItemDatas;
				foreach(TallenorDressIconCategoryItemData itemData in itemDatas.Values)
				{
					if(mDressController.StyleItemIsDressed(itemData.itemInfo.name))
					{
						return itemData;
					}
				}
			}
		}
		
		return null;
	}
	
	private void MakeCharacterFaceToCamera()
	{
		// The viewport x of the character root runs from 0 at the left edge to 1 at the right.
		// Mapped to -1..1 and multiplied by the yaw amount, x = 0.75 with a yaw amount of 20 gives
		// a 10 degree turn. The 10 degree pitch is divided by the root's world scale, so a scale
		// of 2 pitches 5 degrees.
		Vector3 viewPos = mCharacterAutoYaw.uiCamera.WorldToViewportPoint(mCharacterRootTrans.position);
		mCharacterRootTrans.localRotation = Quaternion.Euler(10/mCharacterRootTrans.lossyScale.x,
		                                                     (viewPos.x*2-1f)*mCharacterAutoYaw.yawAmount, 0f);
	}
	
	private void UpdatePopularValue()
	{
		List<string> dressClusterIds = new List<string>();
		
		foreach(string itemLinkName in mDressController.mDressedSytleItemLinkedRenderers.Keys)
		{
			TallenorDressStyleCategoryItemData itemData=mDressController.CurrStyleItemData(itemLinkName);
			if(itemData != null)
			{
				dressClusterIds.Add(itemData.StyleItemInfo.category);
			}
		}
	}
	
	/// <summary>
	/// Only style categories have a focus target. Shoes flip the tilt target's sign, and the
	/// category info supplies the focus position, uniform scale and character angle, with the
	/// duration left to FocusSceneContent.
	/// </summary>
	private void AutoFocusSceneContent()
	{
		if(mCurrUICategoryData==null)
			return;
		if(mCurrUICategoryData is TallenorUIDressStyleCategoryData)
		{
			string categoryname=mCurrUICategoryData.Categories[0];
			if(categoryname.Contains("shoes"))
			{
				mAutoYawX=-mWindowAutoYawXawAmount;
			}
			else
			{
				mAutoYawX=mWindowAutoYawXawAmount;
			}
			TallenorDressGlobalCatetoryInfo categoryInfo=mDressAssetManager.GetDressCategoryInfo(categoryname);
			StartCoroutine(FocusSceneContent(categoryInfo.focusPos, Vector3.one*categoryInfo.focusScale, categoryInfo.focusAngle, -1f));
		}	
	}
	
	private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle, float pDuration = -1f)
	{
		// Only one focus runs at a time: a running one is told to stop, and this one waits until
		// it has exited.
		if(mContentIsFocusing)
			mContentFocusForceStop = true;
		
		while(mContentIsFocusing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		mContentIsFocusing = true;
		
		// The content's current x is kept, so focusing moves the content only in y and z.
		pPosition.x = mContentRootTrans.localPosition.x;
		
		Vector3 characterEulerAngles = mCharacterTrans.localEulerAngles;
		characterEulerAngles.y = TallenorGlobalDefs.WrapAngle(characterEulerAngles.y);
		pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
		float angle = TallenorGlobalDefs.WrapAngle(pCharacterAngle-characterEulerAngles.y);
		// The target lies the wrapped difference away, so the turn takes the short way round.
		pCharacterAngle = characterEulerAngles.y + angle;
		
		if(pDuration<0)
		{
			// When no duration is given it is derived from the work to do. For example, a distance
			// of 2 gives 0.5, a scale change of 0.5 adds 0.5 and a 45 degree turn adds 0.5, for
			// 1.5 seconds; results are clamped to 1 to 2 seconds.
			pDuration = Vector3.Distance(pPosition, mContentRootTrans.localPosition)/4;
			pDuration += Vector3.Distance(pScale, mContentRootTrans.localScale);
			pDuration += Mathf.Abs(angle)/90f;
			pDuration = Mathf.Clamp(pDuration, 1.0f, 2.0f);
		}
		
		float time = 0;
		while(time<pDuration)
		{
			yield return new WaitForEndOfFrame();
			
			time += Time.deltaTime;
			
			pPosition.x= mContentRootTrans.localPosition.x;
			// Lerping from the current value with a rising fraction closes in faster each frame
			// and reaches the target when time equals the duration.
			mContentRootTrans.localPosition = Vector3.Lerp(mContentRootTrans.localPosition, pPosition, time / pDuration);
			mContentRootTrans.localScale = Vector3.Lerp(mContentRootTrans.localScale, pScale, time / pDuration);
			characterEulerAngles.y = Mathf.Lerp(characterEulerAngles.y, pCharacterAngle, time / pDuration);
			characterEulerAngles.x=mCharacterTrans.localEulerAngles.x;
			characterEulerAngles.z=mCharacterTrans.localEulerAngles.z;
			mCharacterTrans.localEulerAngles = characterEulerAngles;
			
			// Each frame's step is clamped to the background edges, so the focus target may not be
			// reached exactly.
			FitToBackgroundEdges();

			// The tilt eases toward the category's target at a rate of three times the frame time,
			// independently of the focus duration.
			mCharacterAutoYaw.xawAmount= Mathf.Lerp(mCharacterAutoYaw.xawAmount, mAutoYawX, Time.deltaTime * 3.0f);
			// A force stop leaves the content wherever this frame put it and clears both flags,
			// letting a waiting focus start.
			if(mContentFocusForceStop)
			{
				mContentFocusForceStop = false;
				mContentIsFocusing = false;
				yield break;
			}
		}
		
		// After the loop the final values are set exactly, because the last lerp step can fall
		// short of the target.
		pPosition.x = mContentRootTrans.localPosition.x;
		mContentRootTrans.localPosition = pPosition;
		mContentRootTrans.localScale = pScale;
		characterEulerAngles.y = pCharacterAngle;
		characterEulerAngles.x=mCharacterTrans.localEulerAngles.x;
		characterEulerAngles.z=mCharacterTrans.localEulerAngles.z;
		mCharacterTrans.localEulerAngles = characterEulerAngles;
		
		FitToBackgroundEdges();
		
		mContentIsFocusing = false;
	}
	
	/// <summary>
	/// Recomputes the screen Y of the background's upper edge. If that edge sits lower than the
	/// value InitBackground stored, the content root moves in y by the world distance to the stored
	/// line and the lower edge is not checked. Otherwise, if the lower edge sits higher than its
	/// stored value, the content root moves the same way.
	/// </summary>
	private void FitToBackgroundEdges()
	{
		if(mBackgroundTrans==null || mContentRootTrans==null)
			return;
		
		float edgeOffsetWorld = mBackgroundTrans.localScale.y * mBackground.height*mBackgroundEdgeRatio / 2;
		
		Vector3 worldPos = mBackgroundTrans.localPosition;
		
		worldPos.y += edgeOffsetWorld;
		worldPos = mBackgroundRootTrans.TransformPoint (worldPos);
		Vector3 screenPos = mMainCamera.WorldToScreenPoint (worldPos);
		if(screenPos.y<mBackgroundUpperEdgeScreenPosY)
		{
			Vector3 adjustPos = TallenorGlobalDefs.GetWorldPos(mMainCamera,
			                                               new Vector2(Screen.width/2, mBackgroundUpperEdgeScreenPosY),
			                                               worldPos.z) - worldPos;
			// Only the vertical part is applied, so the correction never changes the content's x
			// or depth.
			adjustPos.x=0;
			adjustPos.z=0;
			mContentRootTrans.position += adjustPos;
			return;
		}
		
		worldPos = mBackgroundTrans.localPosition;
		worldPos.y -= edgeOffsetWorld;
		worldPos = mBackgroundRootTrans.TransformPoint (worldPos);
		screenPos = mMainCamera.WorldToScreenPoint (worldPos);
		if(screenPos.y>mBackgroundLowerEdgeScreenPosY)
		{
			Vector3 adjustPos = TallenorGlobalDefs.GetWorldPos(mMainCamera,
			                                               new Vector2(Screen.width/2, mBackgroundLowerEdgeScreenPosY),
			                                               worldPos.z) - worldPos;
			adjustPos.x=0;
			adjustPos.z=0;
			mContentRootTrans.position += adjustPos;
		}
	}
	
	private void ResumeDressPlayStatus()
	{
		mPlayStatus = PlayStatus.DressPlay;
	}

	private void PlayAnimAudio(TallenorRoleIdleAnimAudioData pAudioData)
	{
		if(!TallenorGlobalDefs.Settings_MusicIsOn)
			return;

		if(GetComponent<AudioSource>() == null)
		{
			this.gameObject.AddComponent<AudioSource>();
			GetComponent<AudioSource>().playOnAwake = false;
		}
		
		if(GetComponent<AudioSource>() == null || pAudioData ==null || !(GetComponent<AudioSource>().enabled))
			return;
		
		if(string.IsNullOrEmpty(pAudioData.AudioResourceName))
			return;
		
		if(GetComponent<AudioSource>().clip!=null && GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName)
		{
			if(GetComponent<AudioSource>().loop && pAudioData.AudioIsLoop)
				return;
			else if(GetComponent<AudioSource>().loop)
				GetComponent<AudioSource>().loop = false;
			else
			{
				GetComponent<AudioSource>().loop =  true;
				if(!GetComponent<AudioSource>().isPlaying)
					GetComponent<AudioSource>().Play();
			}
		}
		
		if(GetComponent<AudioSource>().clip!=null)
		{
			Resources.UnloadAsset(GetComponent<AudioSource>().clip);
			GetComponent<AudioSource>().clip = null;
		}
		AudioClip audio = Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip) ) as AudioClip;
		if(audio == null)
			return;
		GetComponent<AudioSource>().clip = audio;
		GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;
		GetComponent<AudioSource>().Play();
	}

	void  SetFromDressup()
	{
		mData.FromDressup=true;
	}
}
