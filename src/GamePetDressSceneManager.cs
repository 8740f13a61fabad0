/*
 * Runs the pet dress-up scene. It builds a wide background, shows the chosen pet, and takes the
 * player through an ordered list of dress category steps, each with a category panel and an icon
 * panel. mPlayStatus drives the frame loop: icon clicks, taps and step changes set a preparing
 * state, and PlayUpdate waits each frame until the dress controller reports its assets ready, then
 * applies the change and returns to DressPlay. Drag, rotate and pinch gestures move the content
 * root, which is kept inside background edges measured once at init. Popups for choosing a pet, a
 * timed think bubble and a download offer are loaded from resources, tweened in and out, and
 * reported through the PSDK helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;

public class GamePetDressSceneManager : GameSceneManagerBase {
    #region Data Type Definitions

    /// <summary>
    /// States read by PlayUpdate each frame. None is set in PlayEnd and makes ProcessButtonClick
    /// refuse buttons. Only DressPlay lets AllowSceneTouch and AllowUITouch pass to the base
    /// checks. The other three states wait for assets: style items, icon atlases or skin items.
    /// </summary>
    private enum PlayStatus {
        None,
        DressPrepare,
        DressIconPrepare,
        DressPlay,
        DressSkinSwitch,
    }

    #endregion


    #region Private Variables related to Game Flow

    /// <summary>
    /// Written by the click, tap and step handlers, and reset to DressPlay by ResumeDressPlayStatus
    /// once a pending change has been applied in PlayUpdate.
    /// </summary>
    private PlayStatus mPlayStatus;

    // Manager and Controller
    private GameData mData;
    private TallenorPetDressController mPetDressController;
    private TallenorDressAssetManager mDressAssetManager;


    #endregion

    #region Variables related to Character

    // Character mesh skin object
    private Transform mSceneMainCharacterTrans;

    #endregion

    #region Variables related to Background Design

    // Self references
    private UITexture mBackground;
    private Transform mBackgroundTrans;
    /// <summary>
    /// Loaded for the current device in InitUI. It is given to every UI sprite that has no atlas,
    /// and to each category button built by SwitchDressUiCategoryButtons.
    /// </summary>
    private UIAtlas mNeedMatchedUIAtlas;

    // Inspector Properties
    public string backgroundResourceName = "party_dress_background";
    public string makeupBackgroundResourceName = "star_dress_up_btn_kind_bg";
    public string needMatchedUIAtlasResourceName = "uiatlas_princess2_dressup";

    private string ItemLeftBg = "summer_dressup_yifudi_xu";
    private string ItemRightBg = "summer_dressup_yifudi_shi";

    #endregion

    #region Variables related to Dress Category

    // Self references
    public GameObject uiCategoryButtonObjectPrefab;

    private TallenorUITransitionPlayer mUiDressCategoryTransition;
    private UIPanel mUiDressCategoryPanel;
    private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton;
    /// <summary>
    /// Set by UpdateDressPanel. While it is true, PlayUpdate also waits for the category panel to
    /// hide, then makes it appear again; its appeared handler rebuilds the category buttons.
    /// </summary>
    private bool mUICategoryPanelShouldReload;
    /// <summary>
    /// Set after a tap selects an item in another category. PlayUpdate then re-highlights the
    /// matching category button through RefreshCategoryItems without rebuilding the buttons.
    /// </summary>
    private bool mUICategoryPanelShouldRefresh;
    /// <summary>
    /// Recorded in InitUI so each rebuild of the category buttons can put the panel back at its
    /// starting scroll position.
    /// </summary>
    private float mUiDressCategoryPanelOriginPosY;

    #endregion

    #region Variables related to Dress Icon

    // Self references
    public GameObject uiIconItemObjectPrefab;
    public GameObject uiIconItemEmptyObjectPrefab;
    public GameObject uiIconClearItemObjectPrefab;

    private TallenorUITransitionPlayer mUiDressIconTransition;
    private UIPanel mUiDressIconPanel;
    private float mUiDressIconPanelOriginPosY;
    /// <summary>
    /// Starts true and is cleared when the icon panel first appears; StartPetDress waits on it
    /// before opening the pet picker.
    /// </summary>
    private bool mIsPanelHide = true;

    /// <summary>
    /// Fixed at the start of a drag: a mostly horizontal first move rotates the pet for the whole
    /// drag, otherwise the content root moves.
    /// </summary>
    private bool mIsDragRotating;
    /// <summary>
    /// World point under the finger, with x pinned to the content root; mHitPointOffset is its
    /// distance from the root, so the root moves with that point kept under the finger.
    /// </summary>
    private Vector3 mHitPointPos;
    private Vector3 mHitPointOffset;

    #endregion

    #region Variables related to Scene Content
    /// <summary>
    /// Fraction of the scaled background height treated as the usable area; the two screen Y values
    /// are the edge positions measured in InitBackground and used as limits by
    /// FitToBackgroundEdges.
    /// </summary>
    private float mBackgroundEdgeRatio;
    private float mBackgroundUpperEdgeScreenPosY;
    private float mBackgroundLowerEdgeScreenPosY;

    /// <summary>
    /// True while a FocusSceneContent coroutine is animating; a newer focus waits on it.
    /// </summary>
    private bool mContentIsFocusing;
    /// <summary>
    /// Request to stop the running focus animation at its next frame; set by a new focus and at the
    /// start of a drag or pinch, so the gesture takes over at once.
    /// </summary>
    private bool mContentFocusForceStop;

    #endregion

    #region Variables related to System Menu

    private TallenorUITransitionPlayer mSystemMenuContainer;

    #endregion

    #region Variables related to Unlock

    // Self references
    public GameObject unlockEffectPrefab;
    public GameObject dressPoseEffect;

    #endregion

    // Current Dress UI Category Step
    private int mCurrDressUICategoryStepIndex;
    /// <summary>
    /// One entry per step of PetDressCategoryStepOrders(mCurPetType). The array is allocated on
    /// first use, and entries are filled as steps are reached, in order, since each step copies
    /// dressed slot info from the one before it.
    /// </summary>
    private GameDressUICategoryStepData[] mDressUICategoryStepDatas;
    private TallenorUIDressCategoryData mCurrUICategoryData;

    // Suit Datas
    private Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> mSuitDatas;
    /// <summary>
    /// Handed to ResumePetBasicDressData when a DressPrepare completes, then emptied. Removals set
    /// it to a "suit_" prefixed name, and only a name without "suit" makes the color buttons appear
    /// for mCurIconItem.
    /// </summary>
    private string mSuitIconName = string.Empty;

    // Score
    private GameScoreManager mScore;

    // Character Shadow
    private TallenorSceneObjectShadow mRoleShadow;

    //Pet Auto Yaw
    private WindowAutoYaw mCharacterAutoYaw;
    /// <summary>
    /// Yaw amount given to WindowAutoYaw in InitContent; FocusSceneContent eases xawAmount back
    /// toward it after CleanContent has set it to zero.
    /// </summary>
    private float mAutoYawX = 7;

    //Pet
    private Transform mPetTrans;
    private Transform mPetRootTrans;
    private PetType mCurPetType;
    private UISprite mCurPetNameSprite;
    private Transform mChangeColorParent;

    #region test
    public GameObject testGlass;
    #endregion

    #region paraments with icon

    /// <summary>
    /// Last suit button selected through OnSuitIconButtonClicked. Clicking the same button again
    /// undresses the suit, and picking a single item clears it.
    /// </summary>
    private GameUIDressIconSpriteButton mPreSuitButton;
    /// <summary>
    /// True after a single item is chosen. DressPrepare uses it for Kitty and Pony: a suit on the
    /// pet plus a single item means the cloth is cleared first.
    /// </summary>
    private bool mIsSingleDress;
    /// <summary>
    /// Passed to ResumePetBasicDressData; true when the last action removed items, false when it
    /// added them.
    /// </summary>
    private bool mIsResume;

    #endregion

    #region paraments with idle animation

    private int mUpdateIdleIndex;
    /// <summary>
    /// Last clicked icon; its ItemData is given to the color button controller when the
    /// DressPrepare for that click completes.
    /// </summary>
    private GameUIDressIconSpriteButton mCurIconItem;
    private bool mShouldPlayAppearAnim;
    private bool mShouldPlayDisappearAnim;

    #endregion

    #region paraments about petList

    /// <summary>
    /// True while the pet picker is open. It blocks the think bubble timer and makes the back key
    /// close the picker.
    /// </summary>
    private bool mIsSelectPet;
    private GameObject mSelectPetPopupObj;
    /// <summary>
    /// Time.time at which StartPetThinkPopupLife closes the think bubble; ShowPetThinkPopup sets it
    /// 3 s ahead.
    /// </summary>
    private float mThinkPopupLifeTime;
    /// <summary>
    /// Time.time after which PlayUpdate may show the think bubble. It is reset after each showing,
    /// after resuming play and after closing the picker.
    /// </summary>
    private float mThinkTime;
    private bool mIsShowPetThinkPopup;
    private GameObject mPetThinkPopupObj;

    private bool mIsShowDownloadPopup;
    private GameObject mShowDownloadPopupObj;

    /// <summary>
    /// Set when a locked pet button sends the player to the store, so OnMiniStoreFinished reopens
    /// the picker when the store closes.
    /// </summary>
    private bool ShouldOpenSelectPet;
    /// <summary>
    /// Pet button highlighted as current when the picker opens; it is cleared on the next pet
    /// choice.
    /// </summary>
    private GameSelectPetTextureIDButton mCurPetTextureButton;

    #endregion
    // Constructors

    public GamePetDressSceneManager() : base() {
    }

    public override ITallenorSceneManagerController MainController {
        set {
            base.MainController = value;
        }
    }


    // Life Time

    protected override void Init() {
        base.Init();

        // Init Controller and Manager
        mPetDressController = TallenorPetDressController.SharedController;
        mDressAssetManager = TallenorDressAssetManager.SharedManager;

        mData = GameData.SharedData;
        mSuitDatas = mDressAssetManager.SuitDatas;

        mScore = GameScoreManager.SharedScore;
    }

    protected override bool IsSceneReadyForInitialization {
        get {
            // Scene setup is held back until the dress controller has its basic dress assets, and
            // only then is the base check asked.
            if (!mPetDressController.AllBasicDressPrepareIsReady) {
                return false;
            }

            return base.IsSceneReadyForInitialization;
        }
    }


    // Scene Elements

    protected override void InitSceneElementTypes() {
        base.InitSceneElementTypes();
        // Adds UI, content and background to the element types the base scene handles for this
        // scene.
        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
    }


    // Background

    protected override void InitBackgroundDistance() {
        base.InitBackgroundDistance();
        // Brings the background closer by a factor of 1.5; for example a base distance of 15
        // becomes 10.
        mBackgroundDistance /= 1.5f;
    }


    /// <summary>
    /// Initializes the background.
    /// </summary>
    protected override void InitBackground() {
        base.InitBackground();

        // The texture is created from backgroundResourceName and then stretched to 1.5 times its
        // width before its UV rect is normalized, and it is shifted 0.3 to the right.
        mBackground = GenerateBackgroundUiTexture(new Vector3(1.2f, 1.0f, 1.0f)
                                                  , 0
                                                  , null
                                                  , backgroundResourceName);
        mBackground.transform.localScale = new Vector3(1.5f, 1.0f, 1.0f);
        TallenorGlobalDefs.NormalizeUITextureUVRect(mBackground, false);

        mBackgroundTrans = mBackground.transform;
        mBackgroundTrans.localPosition = new Vector3(0.3f, 0.0f, 0.0f);

        // With 0.9, the edges sit at 45% of the scaled texture height above and below its center;
        // a height of 1000 at y scale 1 gives an offset of 450 units each way.
        mBackgroundEdgeRatio = 0.9f;

        // Setup background edges while zoomming and dragging
        var hOffset = mBackgroundTrans.localScale.y * (mBackground.height) * mBackgroundEdgeRatio / 2.0f;
        // The upper edge point is moved into world space through the background root and projected
        // to screen Y; later checks compare against this value measured here, once.
        var hPos = mBackgroundTrans.localPosition;
        hPos.y += hOffset;
        hPos = mBackgroundRootTrans.TransformPoint(hPos);
        mBackgroundUpperEdgeScreenPosY = mMainCamera.WorldToScreenPoint(hPos).y;

        // Same projection for the lower edge, giving the other screen limit used by
        // FitToBackgroundEdges.
        hPos = mBackgroundTrans.localPosition;
        hPos.y -= hOffset;
        hPos = mBackgroundRootTrans.TransformPoint(hPos);
        mBackgroundLowerEdgeScreenPosY = mMainCamera.WorldToScreenPoint(hPos).y;
    }

    protected override void CleanBackground() {
        // The background object is destroyed and the field cleared before the base cleanup, so
        // nothing later in this class can reach the destroyed texture.
        if (mBackground != null) {
            Destroy(mBackground.gameObject);
            mBackground = null;
        }

        base.CleanBackground();
    }


    // Content

    protected override void InitContent() {
        base.InitContent();
        // 设置Pet可见
        GamePetController.ShareController.SetPetActive(true);
        // The pet type and transforms are read from GamePetController after the pet is made
        // visible; the name sprite is only updated here if InitUI has already found it.
        mCurPetType = GamePetController.ShareController.CurPetType;
        mPetRootTrans = GamePetController.ShareController.CurPetRootTrans;
        mPetTrans = GamePetController.ShareController.CurPetTrans;
        if (mCurPetNameSprite != null)
            mCurPetNameSprite.spriteName = GamePetController.ShareController.GetTargetPetSpriteName(mCurPetType);
        if (mPetRootTrans != null) {
            // The pet root gets a fixed offset, and ScalePetTrans sets the pet scale for its type:
            // 12 for Pony, 22 for others.
            mPetRootTrans.localPosition = new Vector3(-0.06f, 0.07f, 0f);
            ScalePetTrans();
            // The WindowAutoYaw component is added when missing, because MakeCharacterFaceToCamera
            // and FocusSceneContent read it on every frame of play.
            mCharacterAutoYaw = mPetRootTrans.GetComponent<WindowAutoYaw>();
            if (mCharacterAutoYaw == null) {
                mCharacterAutoYaw = mPetRootTrans.gameObject.AddComponent<WindowAutoYaw>();
            }
            Debug.Log(mCharacterAutoYaw);
            if (mCharacterAutoYaw != null) {
                mCharacterAutoYaw.enabled = true;
                mCharacterAutoYaw.xawAmount = mAutoYawX;
            }
            // The root is turned toward the camera once here; PlayUpdate repeats this every
            // DressPlay frame.
            MakeCharacterFaceToCamera();
            // The first shadow found under the pet root is re-centred on it.
            mRoleShadow = mPetRootTrans.gameObject.GetComponentInChildren<TallenorSceneObjectShadow>();
            if (mRoleShadow != null) {
                mRoleShadow.gameObject.transform.localPosition = Vector3.zero;
            }
        }

    }

    protected override void CleanContent() {
        // mCharacterTrans and mCharacterRootTrans come from the base class and are reset and
        // hidden here, separately from the pet.
        if (mCharacterTrans != null) {
            mCharacterTrans.localEulerAngles = Vector3.zero;
        }

        if (mCharacterRootTrans != null) {
            mCharacterRootTrans.gameObject.SetActive(false);
            mCharacterRootTrans.transform.localPosition = Vector3.zero;
            mCharacterRootTrans.transform.localScale = Vector3.one;
        }

        // The yaw component stays enabled but with a zero amount; the next focus animation eases
        // it back toward mAutoYawX.
        if (mCharacterAutoYaw != null) {
            mCharacterAutoYaw.enabled = true;
            mCharacterAutoYaw.xawAmount = 0;
        }
        // 设置Pet不可见
        GamePetController.ShareController.SetPetActive(false);
        if (mRoleShadow != null) {
            mRoleShadow.gameObject.transform.localPosition = Vector3.zero;
        }
        if (mPetRootTrans != null) {
            mPetRootTrans.localPosition = Vector3.zero;
        }
        if (mPetTrans != null) {
            mPetTrans.localScale = Vector3.one;
        }
        // Each popup still open at cleanup is closed through its own close method, so its button
        // events are removed and the screen mask is hidden.
        if (mIsShowPetThinkPopup) {
            ClosePetThinkPopup();
        }
        if (mIsSelectPet) {
            CloseSelectPetPopup();
        }
        if (mIsShowDownloadPopup) {
            CloseShowDownloadPopup();
        }
        base.CleanContent();
    }


    // UI

    protected override void InitUI() {
        base.InitUI();

        mUiRootTrans.gameObject.name = "UI Root (2D) - Dress";

        // Setup UI atlas
        mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);

        // If don't have assigned uiatlas, set it to the needed atlas
        var hUiSprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
        // Sprites that were saved without an atlas get the device atlas, including inactive ones,
        // since the search passes true.
        if (hUiSprites != null && hUiSprites.Length > 0) {
            foreach (var hUiSprite in hUiSprites) {
                if (hUiSprite.atlas == null) {
                    hUiSprite.atlas = mNeedMatchedUIAtlas;
                }
            }
        }

        // Setup UI Panel - Dress Category
        var hUIPanelDressCategory = GameObject.FindWithTag("UIPanel_DressCategory");
        // The scene must contain objects tagged UIPanel_DressCategory and UIPanel_DressIcon. The
        // category transition player is found in the parents of the tagged object, while the icon
        // transition player is on the tagged object itself.
        mUiDressCategoryPanel = hUIPanelDressCategory.GetComponent<UIPanel>();
        mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;
        mUiDressCategoryTransition = TallenorGlobalDefs.FindInParents<TallenorUITransitionPlayer>(hUIPanelDressCategory);
        mUiDressCategoryTransition.onUIAppeared += OnDressCategoryPanelAppeared;
        mUiDressCategoryTransition.onUIDisappeared += OnDressCategoryPanelDisappeared;

        var hSceneContentAutoEvade = mUiDressCategoryTransition.GetComponent<GameSceneContentAutoEvade>();
        // When the category panel has an evade component, it moves the content root only
        // horizontally.
        if (hSceneContentAutoEvade != null) {
            hSceneContentAutoEvade.evadedHorizontally = true;
            hSceneContentAutoEvade.evadedVertically = false;
            hSceneContentAutoEvade.EvadedRootTrans = mContentRootTrans;
        }

        // Setup UI Panel - Dress Icon
        var hUIPanelDressIcon = GameObject.FindWithTag("UIPanel_DressIcon");
        // The panel's y position is saved so each icon rebuild can reset the scroll.
        mUiDressIconPanel = hUIPanelDressIcon.GetComponentInChildren<UIPanel>();
        mUiDressIconPanelOriginPosY = mUiDressIconPanel.transform.localPosition.y;
        mUiDressIconTransition = hUIPanelDressIcon.GetComponent<TallenorUITransitionPlayer>();
        mUiDressIconTransition.onUIAppeared += OnDressIconPanelAppeared;
        mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
        // The icon panel uses this class's spring coroutines in place of the transition player's
        // own appear and disappear motion.
        mUiDressIconTransition.appearCoroutneFunc = DressIconPanelAppear;
        mUiDressIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;

        // Setup UI Widgets
        var hMusicIsOn = mMainController.MusicIsOn;

        // 1). UI Sprite Buttons
        var hGameUISpritButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        // Every sprite button under the UI root routes to the base click handlers; a button's
        // click sound is on only while music is on.
        foreach (var hGameUISpritButton in hGameUISpritButtons) {
            hGameUISpritButton.onWidgetClicked += OnSpriteButtonClicked;
            hGameUISpritButton.onWidgetPressed += OnSpriteButtonPressed;

            var hUIPlaySound = hGameUISpritButton.GetComponent<UIPlaySound>();
            if (hUIPlaySound != null) {
                hUIPlaySound.enabled = hMusicIsOn;
            }
        }

        // 2). UI Switch Sprite Buttons
        var hGameUISwitchSpritButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
        foreach (var hGameUISwitchSpritButton in hGameUISwitchSpritButtons) {
            hGameUISwitchSpritButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
            hGameUISwitchSpritButton.onWidgetPressed += OnSwitchSpriteButtonPressed;

            var hUIPlaySound = hGameUISwitchSpritButton.GetComponent<UIPlaySound>();
            if (hUIPlaySound != null) {
                hUIPlaySound.enabled = hMusicIsOn;
            }
        }
        // The Sprite_PetName and colorButton objects must exist in the scene, since their
        // components are used without a null check.
        DisableDressColorSlider();
        mCurPetNameSprite = GameObject.Find("Sprite_PetName").GetComponent<UISprite>();
        mChangeColorParent = GameObject.Find("colorButton").transform;
        if (mCurPetNameSprite != null)
            mCurPetNameSprite.spriteName = GamePetController.ShareController.GetTargetPetSpriteName(mCurPetType);
        // The store handler is removed in CleanUI; the ads refresh handler is removed in PlayEnd.
        mStoreController.onStoreEvent += OnMiniStoreFinished;
        TallenorAdRewardController.SharedController.OnAdsRefreshEvent += ProcessAdsRefreshEvent;
    }

    protected override void CleanUI() {
        // Cleanup UI Panel - Dress Icon
        if (mUiDressIconPanel != null) {
            // Passing null category data makes SwitchUiDressIconButtons only destroy the icons and
            // release their bundle data, with nothing rebuilt.
            SwitchUiDressIconButtons(mUiDressIconPanel, null);
            mUiDressIconPanel = null;
        }

        // Cleanup UI Panel - Dress Category
        if (mUiDressCategoryPanel != null) {
            // By now PlayEnd has set the step index to -1, so this call only destroys the category
            // buttons.
            SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
            mUiDressCategoryPanel = null;
        }
        // The prefab fields are cleared after both panels have been emptied, because the rebuild
        // methods instantiate from them.
        mStoreController.onStoreEvent -= OnMiniStoreFinished;
        uiCategoryButtonObjectPrefab = null;
        unlockEffectPrefab = null;
        dressPoseEffect = null;
        uiIconItemObjectPrefab = null;
        uiIconItemEmptyObjectPrefab = null;
        uiIconClearItemObjectPrefab = null;

        CleanUIRootTextures();

        base.CleanUI();
    }


    // Process

    protected override bool IsSceneReadyForExit {
        get {
            if (!base.IsSceneReadyForExit) {
                return false;
            }

            // Exit also waits for both panels to be hidden. PlayEnd starts this:
            // UpdateDressPanel(true) hides the icon panel, and its disappeared handler then hides
            // the category panel because the reload flag is set.
            return mUiDressIconTransition.IsHided
                   && mUiDressCategoryTransition.IsHided;
        }
    }

    protected override void ProcessWhenSceneInited() {
        base.ProcessWhenSceneInited();

    }


    // Audio

    public override void SwitchSceneSound(bool pEnabled) {
        base.SwitchSceneSound(pEnabled);

    }


    // Play State

    protected override void PlayStart() {
        base.PlayStart();

        // init background music
        GameMainController.SharedController.PlayBgMusic(
                GameData.SharedData.BgMusicResourceName(GameBgMusicType.DressupAndMakeup), true);

        // setup Dress UI Category Step
        mCurrDressUICategoryStepIndex = -1;
        // Starting from -1, one forward step lands on the first step that has icons, since
        // InitUICategoryStepData skips empty ones.
        SwitchDressUICategoryStep(true);

        // The pet picker opens only after the scene transition and the first showing of the icon
        // panel.
        StartCoroutine(StartPetDress());
    }

    protected override void PlayUpdate() {
        base.PlayUpdate();


        switch (mPlayStatus) {
            // In play, the pet faces the camera every frame. When the think timer expires and no
            // picker is open, the bubble shows and the next try is 10 s later; if the bubble or
            // download popup is already up, it retries in 8 to 15 s instead.
            case PlayStatus.DressPlay:
                //Make pet face to camera
                MakeCharacterFaceToCamera();
                // think
                if (!mIsSelectPet && mThinkTime < Time.time) {
                    if (!mIsShowPetThinkPopup && !mIsShowDownloadPopup) {
                        mThinkTime = Time.time + 10;
                        ShowPetThinkPopup();
                    }
                    else {
                        mThinkTime = Time.time + (UnityEngine.Random.Range(8f, 15f));
                    }
                }

                break;

            case PlayStatus.DressIconPrepare: {
                    // Each wait below uses break, so the check runs again next frame until the
                    // icon atlases are loaded and the panels that must move have finished hiding.
                    if (!mPetDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData)) {
                        break;
                    }

                    // On a reload the category panel must be hidden too, because it is shown again
                    // afterwards.
                    if (mUICategoryPanelShouldReload) {
                        if (!mUiDressCategoryTransition.IsHided) {
                            break;
                        }
                    }

                    if (!mUiDressIconTransition.IsHided) {
                        break;
                    }

                    // setup Dress UI Category Icons
                    SwitchUiDressIconButtons(mUiDressIconPanel, mCurrUICategoryData);
                    // Icons are rebuilt while both panels are hidden. On a reload the category
                    // panel appears and its appeared handler shows the icon panel; otherwise the
                    // selected category button is refreshed if asked and the icon panel is shown
                    // directly.
                    if (mUICategoryPanelShouldReload) {
                        mUiDressCategoryTransition.Appear();
                        mUICategoryPanelShouldReload = false;
                        mUICategoryPanelShouldRefresh = false;
                    }
                    else {
                        if (mUICategoryPanelShouldRefresh) {
                            RefreshCategoryItems();
                            mUICategoryPanelShouldRefresh = false;
                        }

                        mUiDressIconTransition.Appear();
                    }

                    // After the panel change the pet is focused for the new category and play
                    // resumes, which also restarts the think timer.
                    EnableDressColorSlider();

                    AutoFocusSceneContent();
                    ResumeDressPlayStatus();
                    break;
                }

            case PlayStatus.DressPrepare: {
                    // Waits until every style item queued by the click handlers is loaded.
                    if (!mPetDressController.AllWillAddedStyleItemsIsReady) {
                        break;
                    }
                    //if pony and kitty mesh switch,we should clear dress
                    if (mCurPetType == PetType.Kitty || mCurPetType == PetType.Pony) {
                        // For Kitty and Pony, choosing a single item while a suit is on clears all
                        // cloth first and drops both flags, so the item goes on a bare pet.
                        if (GamePetController.ShareController.IsSuitDress == true && mIsSingleDress == true) {
                            mPetDressController.CleanCharacterCloth(mPetTrans);
                            GamePetController.ShareController.IsSuitDress = false;
                            mIsSingleDress = false;
                        }
                    }
                    // The queued items are applied, the pet plays its animation and its basic
                    // dress parts are restored according to mSuitIconName and mIsResume.
                    mPetDressController.UpdateStyleItems(true);
                    GamePetController.ShareController.PlayAnimationByType(true);
                    // Resume Cur Pet Dress
                    GamePetController.ShareController.ResumePetBasicDressData(mSuitIconName, mIsResume);
                    // Color buttons are built only for names without "suit", so removal names,
                    // which get a "suit_" prefix, leave them hidden; the color rows are limited
                    // when the pet is a Puppy.
                    if (!mSuitIconName.Contains("suit")) {
                        GameIconColorButtonController.ShareController.SetTargetData(mCurIconItem.ItemData, mSuitIconName);
                        var hIsNotPuppy = mCurPetType != PetType.Puppy;
                        GameIconColorButtonController.ShareController.Create(mChangeColorParent, hIsNotPuppy);
                    }
                    // The name is emptied so a later DressPrepare does not reuse it, and unused
                    // assets are released once the new items are on.
                    mSuitIconName = string.Empty;
                    mGameMainController.RequestCleanAssets();
                    EnableDressColorSlider();
                    UpdateIdleAnimation();
                 
                    AutoFocusSceneContent();
                    ResumeDressPlayStatus();
                    break;
                }

            case PlayStatus.DressSkinSwitch: {
                    // Skin switches wait for their own assets and then apply; unlike style
                    // changes, they do not refocus the content.
                    if (!mPetDressController.AllWillSwitchSkinItemsIsReady) {
                        break;
                    }

                    mPetDressController.UpdateDressSkin();
                    mGameMainController.RequestCleanAssets();

                    EnableDressColorSlider();
                    ResumeDressPlayStatus();
                }
                break;
        }
    }

    protected override void PlayEnd() {
        TallenorAdRewardController.SharedController.OnAdsRefreshEvent -= ProcessAdsRefreshEvent;
        mCurrDressUICategoryStepIndex = -1;
        mCurrUICategoryData = null;
        mPlayStatus = PlayStatus.None;

        // The status is None before the panels start hiding, so clicks and touches are refused
        // during the exit.
        UpdateDressPanel(true);

        UpdatePopularValue();
        // The bubble is shrunk at once instead of tweening from full size.
        if (mPetThinkPopupObj != null) {
            mPetThinkPopupObj.transform.localScale = Vector3.one * 0.001f;
            ClosePetThinkPopup();
        }
        base.PlayEnd();
    }

    private void InitPet(PetType pTargetPetType) {
        // Choosing the pet already shown does nothing, so its dress and step survive.
        if (mCurPetType == pTargetPetType) {
            return;
        }
        GameIconColorButtonController.ShareController.HideColorBtn();
        mCurPetType = pTargetPetType;
        if (mCurPetNameSprite != null)
            mCurPetNameSprite.spriteName = GamePetController.ShareController.GetTargetPetSpriteName(mCurPetType);
        // Bones are rebuilt for the new type and the new pet transform is fetched before its cloth
        // is cleared, scaled and turned to face forward.
        GamePetController.ShareController.InitPetBoneData(mCurPetType, true);
        mPetTrans = GamePetController.ShareController.CurPetTrans;
        mPetDressController.CleanCharacterCloth(mPetTrans);
        GamePetController.ShareController.IsSuitDress = false;
        ScalePetTrans();
        mPetTrans.localEulerAngles = Vector3.zero;
        // The steps restart from the beginning in the new pet's step order, and the category panel
        // is hidden so it can be rebuilt.
        mCurrDressUICategoryStepIndex = -1;
        SwitchDressUICategoryStep(true);
        mUiDressCategoryTransition.Disappear();
    }

    private void ScalePetTrans() {
        // Pony uses scale 12 and every other pet type uses 22.
        Vector3 scale = Vector3.one;
        switch (mCurPetType) {
            case PetType.Pony:
                scale = Vector3.one * 12f;
                break;
            default:
                scale = Vector3.one * 22f;
                break;
        }
        mPetTrans.localScale = scale;
    }
    IEnumerator StartPetDress() {
        // Polls once per frame until the scene switch has finished and the icon panel has appeared
        // at least once.
        while (!mGameMainController.SceneSwitchTransitionFinished) {
            yield return new WaitForEndOfFrame();
        }
        while (mIsPanelHide) {
            yield return new WaitForEndOfFrame();
        }
        OpenSelectPetPopup();
    }
    protected override void InitSceneGestureTypes() {
        base.InitSceneGestureTypes();
        // Adds tap, drag and pinch to the gestures the base passes to this scene.
        mValidGestureTypes |= TallenorGestureType.Tap
                              | TallenorGestureType.Drag
                              | TallenorGestureType.Pinch;
    }

    protected override bool AllowSceneTouch {
        get {
            // Scene gestures are ignored outside DressPlay and while the store is updating product
            // info.
            if (mPlayStatus != PlayStatus.DressPlay ||
                mStoreController.StoreProductInfoIsUpdating) {
                return false;
            }

            return base.AllowSceneTouch;
        }
    }

    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture) {
        if (base.ProcessSceneTapAfterBase(pTapGesture)) { return true; }
        //click mirror download banner
        var ray = mMainCamera.ScreenPointToRay(pTapGesture.Position);
        RaycastHit hitInfo;
        // A hit within 100 units on an object holding a GameUIRandomTexture counts as the download
        // banner. It closes the think bubble, plays the click sound named in the call when music
        // is on, and opens the download popup.
        if (Physics.Raycast(ray, out hitInfo, 100.0f)) {
            var downloadBanner = hitInfo.transform.GetComponentInChildren<GameUIRandomTexture>();
            if (downloadBanner != null) {
                ClosePetThinkPopup();
                if (mMainController.MusicIsOn) {
                    NGUITools.PlaySound(Resources.Load("1.1", typeof(AudioClip)) as AudioClip);
                }
                OpenShowDownloadPopup();
                return true;
            }
        }
        // Store original content root scale
        var hOriginContentRootScale = mContentRootTrans.localScale;

        // Reset content root scale to avoid wrong on tap mesh position raycast
        mContentRootTrans.localScale = Vector3.one;

        // Create collectors for dressed items
            var hMeshColliders = new List<MeshCollider>();


        // Setup temp bakemesh colliders for dressed items to avoid wrong on tap object raycast
        foreach (var hLinkedRenderer in mPetDressController.mDressedSytleItemLinkedRenderers) {
            var hItemCategory = hLinkedRenderer.Key;
            var hItemData = mPetDressController.CurrStyleItemData(hItemCategory);
            if (hItemData == null) {
                continue;
            }


            // Only dressed items whose category allows color change get a collider, so only they
            // can be picked by a tap.
            if (!mData.GetDressSupportChangeColor(hItemData.StyleItemInfo.category)) {
                continue;
            }

            var hRenderer = hLinkedRenderer.Value;
            var hMeshCollider = hRenderer.gameObject.GetComponent<MeshCollider>();
            // Only colliders added here are kept in the list, so the cleanup below removes those
            // and leaves any existing collider in place.
            if (hMeshCollider == null) {
                hMeshCollider = hRenderer.gameObject.AddComponent<MeshCollider>();
                hMeshColliders.Add(hMeshCollider);
            }

            // An existing collider's earlier baked mesh is destroyed and replaced by a new bake of
            // the current pose, so the pick matches what is shown.
            var hMesh = hMeshCollider.sharedMesh;
            if (hMesh != null) {
                Destroy(hMesh);
            }

            hMesh = new Mesh();
            hRenderer.BakeMesh(hMesh);
            hMesh.name = hRenderer.sharedMesh.name;
            hMeshCollider.sharedMesh = hMesh;
        }

        // Resume content root scale
        mContentRootTrans.localScale = hOriginContentRootScale;

        // Disable capsule collider of character
        var hCapsuleCollider = mPetRootTrans.gameObject.GetComponent<CapsuleCollider>();
        // The pet root must carry a CapsuleCollider. It is turned off during the pick so the tap
        // reaches the clothing colliders, and is then set back to its earlier state.
        var hCapsuleColliderPrevIsOn = hCapsuleCollider.enabled;
        hCapsuleCollider.enabled = false;

        // Pick tapped game object
        var hPickedObject = TallenorGlobalDefs.PickObject(mMainCamera, pTapGesture.Position, mMainCamera.cullingMask);

        // Resume enabled states of capsule collider of character
        hCapsuleCollider.enabled = hCapsuleColliderPrevIsOn;

        // Cleanup temp bake mesh colliders
        foreach (var hMeshCollider in hMeshColliders) {
            // The temporary colliders are destroyed together with their baked meshes.
            Destroy(hMeshCollider.sharedMesh);
            Destroy(hMeshCollider);
        }

        // A tap on the pet that maps to an item other than the one the color button holds switches
        // the panels to that item's category and plays the tapped effect. A tap on the background
        // root refocuses to the origin at scale one, with the duration worked out automatically.
        if (hPickedObject != null) {
            Debug.Log("Tapped Object : " + hPickedObject.name);
            if (hPickedObject.transform != mMainController.SceneBackgroundRootTrans) {
                // Tap object is something of Character
                var hStyleItemData = mPetDressController.GetDressStyleCategoryItemData(hPickedObject);
                if (hStyleItemData != null) {
                    if (GetCollorButtonItemData() != hStyleItemData) {
                        DisableDressColorSlider();
                        SelectDressIconCategoryItemIcon(hStyleItemData);
                        mPetDressController.ShowTappedDressEffect(hStyleItemData);
                    }
                }
                else {
                    Debug.LogWarning("Get Tap Object CategoryItemData failed.");
                }
            }
            else {
                // Tap object is background
                // Restore content scale and position
                StartCoroutine(FocusSceneContent(Vector3.zero, Vector3.one, 0.0f, -1.0f));
            }
        }
        // Every path returns true, so a tap is never passed on once the base has declined it.
        return true;
    }

    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture) {
        if (base.ProcessSceneDragAfterBase(pDragGesture)) { return true; }


        switch (pDragGesture.Phase) {
            case ContinuousGesturePhase.Started: {
                    // A drag takes over from a running focus animation.
                    if (mContentIsFocusing) {
                        mContentFocusForceStop = true;
                    }

                    // Determine rotates or moves the content according to the first drag distance
                    mIsDragRotating = (Mathf.Abs(pDragGesture.DeltaMove.x)
                                       > Mathf.Abs(pDragGesture.DeltaMove.y));

                    // If it is moving, initialize the state
                    if (!mIsDragRotating) {
                        // For a move, the finger's world point at the root's depth is kept with x
                        // pinned to the root, so the drag moves the content vertically and in
                        // depth but never sideways.
                        mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mContentRootTrans.position.z);
                        mHitPointPos.x = mContentRootTrans.position.x;
                        mHitPointOffset = mHitPointPos - mContentRootTrans.position;
                    }
                    break;
                }

            case ContinuousGesturePhase.Updated: {
                    if (mIsDragRotating) {
                        // Rotation is half the horizontal drag, in degrees, with the sign flipped;
                        // a 20 pixel move to the right turns the pet by -10 degrees.
                        mPetTrans.Rotate(0.0f, -pDragGesture.DeltaMove.x / 2, 0.0f);
                    }
                    else {
                        // The root is placed so the remembered point stays under the finger, with
                        // x kept, and is then pulled back inside the background edges.
                        var hNewPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mHitPointPos.z) - mHitPointOffset;
                        hNewPos.x = mContentRootTrans.position.x;
                        mContentRootTrans.position = hNewPos;

                        FitToBackgroundEdges();
                    }

                    break;
                }

            case ContinuousGesturePhase.Ended: {
                    // At the end of a drag, the main controller is told the drag gesture has been
                    // used in this scene.
                    mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
                    break;
                }
        }

        return true;
    }

    protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture) {
        if (base.ProcessScenePinchAfterBase(pPinchGesture)) { return true; }

        switch (pPinchGesture.Phase) {
            case ContinuousGesturePhase.Started: {
                    if (mContentIsFocusing) {
                        mContentFocusForceStop = true;
                    }

                    // Setup drag state for after pinch
                    mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pPinchGesture.Position, mContentRootTrans.position.z);
                    // Pinch start records the same hit point and offset as a drag, so the zoom
                    // centres on the fingers.
                    mHitPointPos.x = mContentRootTrans.position.x;
                    mHitPointOffset = mHitPointPos - mContentRootTrans.position;
                    break;
                }

            case ContinuousGesturePhase.Updated: {

                    // Determine whether or near the origin scale
                    var hScale = Mathf.Clamp(mContentRootTrans.localScale.x * (1.0f + pPinchGesture.Delta * 0.008f), 1.0f, mGameMainController.SceneContentScaleMaxRatio);

                    // The zoom factor is 1 + Delta × 0.008, clamped between 1 and
                    // SceneContentScaleMaxRatio; a delta of 25 at scale 1 gives 1.2. The offset
                    // grows by the same ratio, so an offset of 0.5 becomes 0.6 and the point
                    // between the fingers stays in place.
                    mHitPointOffset *= hScale / mContentRootTrans.localScale.x;
                    mContentRootTrans.localScale = Vector3.one * hScale;

                    // Back at scale one, the root returns to its origin position (keeping x)
                    // instead of following the fingers.
                    if (mContentRootTrans.localScale == Vector3.one) {
                        var hNewPos = mContentRootOriginPos; 	// Reset Root Transform Position
                        hNewPos.x = mContentRootTrans.position.x;
                        mContentRootTrans.position = hNewPos;
                    }
                    else {
                        mContentRootTrans.position = mHitPointPos - mHitPointOffset;

                        FitToBackgroundEdges();
                    }

                    break;
                }

            case ContinuousGesturePhase.Ended: {
                    mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Pinch);
                    break;
                }
        }

        return true;
    }

    protected override bool AllowUITouch {
        get {
            // UI buttons, including the picker's pet buttons, only respond in DressPlay.
            if (mPlayStatus != PlayStatus.DressPlay) {
                return false;
            }

            return base.AllowUITouch;
        }
    }

    private void ProcessAdsRefreshEvent() {
        // After an ads refresh, each icon re-evaluates its lock flag and the color buttons update
        // their status.
        var hGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
        if (hGrid != null) {
            var hButtons = hGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
            foreach (var hButton in hButtons) {
                hButton.UpdateLockFlag();
            }
        }
        GameIconColorButtonController.ShareController.UpdateButtonsStatus();
    }

    /// <summary>
    /// on make up panel bg panel appeared.
    /// </summary>
    /// <param name="pPanel">P panel.</param>
    private void onMakeUpBGPanelAppeared(TallenorUITransitionPlayer pPanel) {

    }


    /// <summary>
    /// on make up panel bg panel dis appeared.
    /// </summary>
    /// <param name="pPanel">P panel.</param>
    private void onMakeUpBGPanelDisappeared(TallenorUITransitionPlayer pPanel) {

    }


    // UI Dress Category Panel

    /// <summary>
    /// dress set clothes appeared
    /// </summary>
    private void OnDressCategoryPanelAppeared(TallenorUITransitionPlayer pPanel) {
        // The icon panel is shown first if hidden, then the category buttons are rebuilt for the
        // current step.
        if (mUiDressIconTransition.IsHided) {
            mUiDressIconTransition.Appear();
        }

        SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
    }

    /// <summary>
    /// dress set clothes dis appeared
    /// </summary>
    private void OnDressCategoryPanelDisappeared(TallenorUITransitionPlayer pPanel) {

    }

    private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem) {
        if (!AllowUITouch) {
            return;
        }

        if (!mUiDressCategoryTransition.IsShowed) {
            return;
        }

        // Clicking the selected category again does nothing. Otherwise the icon panel hides
        // without a category reload, and PlayUpdate rebuilds the icons for the new category.
        if (pItem == mCurrSelectedCategoryButton) {
            return;
        }

        SwitchUICategoryButton(pItem as GameUIDressCategoryFrameSpriteButton);
        UpdateDressPanel(false);
        GameIconColorButtonController.ShareController.HideColorBtn();
        mPlayStatus = PlayStatus.DressIconPrepare;

    }

    private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown) {

    }


    // UI Dress Icon Panel

    private void OnDressIconPanelAppeared(TallenorUITransitionPlayer pPanel) {
        mIsPanelHide = false;
    }

    private void OnDressIconPanelDisappeared(TallenorUITransitionPlayer pPanel) {
        // When a reload is pending, the category panel hides after the icons, which lets
        // PlayUpdate wait for both.
        if (mUICategoryPanelShouldReload) {
            mUiDressCategoryTransition.Disappear();
        }
        mIsPanelHide = true;
    }

    private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem) {
        if (!AllowUITouch) {
            return;
        }

        if (!mUiDressIconTransition.IsShowed) {
            return;
        }
        var iconItem = pItem as GameUIDressIconSpriteButton;
        // A locked icon never dresses. If the free-by-ad option is showing, a rewarded ad runs
        // through an unlock controller that is added on first use; otherwise the pets store opens.
        if (iconItem.Locked) {
            if (iconItem.IsGetFreeShowed) {

                var hGameUnlockItemController = iconItem.GetComponent<GameUnlockItemController>();
                if (hGameUnlockItemController == null) {
                    hGameUnlockItemController = iconItem.gameObject.AddComponent<GameUnlockItemController>();
                    hGameUnlockItemController.unlockEffectObjectPrefab = unlockEffectPrefab;
                }
                // The ads event is refreshed whatever the result; only a successful ad unlocks the
                // icon and records the item's icon as unlocked by reward.
                StartCoroutine(hGameUnlockItemController.ShowRewardAdsUnlockItem((bool pResult) => {
                    TallenorAdRewardController.SharedController.RefreshAdsEvent();
                    if (pResult) {
                        iconItem.Locked = false;
                        var hData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
                        mPetDressController.AddRewardUnlockDressItem(hData.StyleItemInfo.icon);
                    }
                }));
            }
            else {
                StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Pets, true));
            }
            return;
        }

        if (iconItem.ItemData is TallenorDressStyleCategoryItemData) {
            var hCategoryItemData = iconItem.ItemData as TallenorDressStyleCategoryItemData;
            // Items whose category contains "pony_suit" or "kitty_suit" are whole suits and go
            // through OnSuitIconButtonClicked.
            if (hCategoryItemData.StyleItemInfo.category.Contains("pony_suit") || hCategoryItemData.StyleItemInfo.category.Contains("kitty_suit")) {
                OnSuitIconButtonClicked(iconItem);
            }
            else {
                mPreSuitButton = null;
                mIsSingleDress = true;
                var hStyleItemName = pItem.name;
                // Unlocked icons may carry a leading underscore in their object name from
                // SwitchUiDressIconButtons; it is removed to get the item name the controller
                // knows.
                if (hStyleItemName.StartsWith("_")) {
                    hStyleItemName = hStyleItemName.Remove(0, 1);
                }

                // Clicking an item already dressed queues its removal and hides the color buttons.
                // The "suit_" prefixed name stops DressPrepare from rebuilding them.
                if (mPetDressController.StyleItemIsDressed(hStyleItemName)) {
                    Debug.LogWarning(hStyleItemName);
                    mPetDressController.PrepareRemoveStyleItem(hStyleItemName
                                                              , hCategoryItemData);
                    mIsResume = true;
                    GameIconColorButtonController.ShareController.HideColorBtn();
                    mSuitIconName = "suit_" + hCategoryItemData.StyleItemInfo.icon;
                }
                else {
                    mIsResume = false;
                    // A first click on a new item clears its new-unlock flag in the pack data and
                    // on the icon.
                    mDressAssetManager.DressStylePackCancelNewUnlockFlag(hCategoryItemData
                            .linkedIconPackBundleData.IconPackInfo
                            , hCategoryItemData.StyleItemInfo.id);
                    iconItem.IsNew = false;
                    // An item that belongs to a suit dresses the whole suit, except the suit
                    // category entry itself, and then requests removal of every dressed item by
                    // its slot, which names no item, so the basic dress stays on.
                    if (hCategoryItemData.StyleItemInfo.inSuits.Length > 0) {
                        var hSuitName = hCategoryItemData.StyleItemInfo.inSuits[0];
                        mSuitIconName = hCategoryItemData.StyleItemInfo.icon;
                        StartCoroutine(SuitItemClicked(hCategoryItemData));
                        foreach (var hSuit in mSuitDatas[hSuitName]) {
                            if (hSuit.Value is TallenorDressStyleCategoryItemData) {
                                var hSuitItemData = (TallenorDressStyleCategoryItemData)hSuit.Value;
                                if (hSuitItemData.StyleItemInfo.category == mData.GetCategoryName(GameDressSubCategory.Suit)) {
                                    continue;
                                }
                            }
                            mPetDressController.PrepareAddStyleItem(hSuit.Key, (TallenorDressStyleCategoryItemData)hSuit.Value);
                        }
                        foreach (var hLinkedRenderer in mPetDressController.mDressedSytleItemLinkedRenderers) {
                            var hItemCategory = hLinkedRenderer.Key;
                            var hItemData = mPetDressController.CurrStyleItemData(hItemCategory);
                            if (hItemData == null) {
                                continue;
                            }
                            mPetDressController.PrepareRemoveStyleItem(hItemCategory, hItemData);
                        }
                    }
                    else {
                        mPetDressController.PrepareAddStyleItem(hStyleItemName, hCategoryItemData);
                        mSuitIconName = hCategoryItemData.StyleItemInfo.icon;

                    }

                }
                mCurIconItem = iconItem;
                // The item's category color is recorded as "default", then DressPrepare applies
                // the queued change on a later frame.
                mData.AddRecordDressColor(hCategoryItemData.StyleItemInfo.category
                                          , "default");

                mPlayStatus = PlayStatus.DressPrepare;
                SetFromDressup();
            }
        }
        // 皮肤设换
        else if (iconItem.ItemData is TallenorDressSkinCategoryItemData) {
            var hCategoryItemData = iconItem.ItemData as TallenorDressSkinCategoryItemData;
            // Clicking the skin already on the pet is ignored; any other skin waits in
            // DressSkinSwitch.
            if (mPetDressController.StyleItemIsSkinned(hCategoryItemData.SkinItemInfo.name)) {
                return;
            }


            mPlayStatus = PlayStatus.DressSkinSwitch;
        }
    }
    private void OnSuitIconButtonClicked(GameUIDressIconSpriteButton pStyleSuitItemButton) {
        // Clicking the same suit again clears all cloth, deselects it and turns the basic dress
        // back on.
        if (mPreSuitButton == pStyleSuitItemButton) {
            mPetDressController.CleanCharacterCloth(mPetTrans);
            pStyleSuitItemButton.Selected = false;
            GamePetController.ShareController.IsSuitDress = false;
            mIsSingleDress = false;
            mPreSuitButton = null;
            GamePetController.ShareController.SetPetBasicDressStatus(true);
            return;
        }
        // The previously selected suit button is deselected, so only one suit shows as selected.
        if (mPreSuitButton != null) {
            mPreSuitButton.Selected = false;
        }
        pStyleSuitItemButton.Selected = true;
        TallenorDressStyleCategoryItemData hCategoryItemData = (TallenorDressStyleCategoryItemData)pStyleSuitItemButton.ItemData;
        // The suit's items are looked up by its icon name. If no entry exists, nothing is queued
        // and the status does not change.
        Dictionary<string, string> suitData = mData.GetSuitDicData(hCategoryItemData.itemInfo.icon);
        if (suitData == null) {
            return;
        }
        //打开底层展示
        GamePetController.ShareController.IsSuitDress = true;
        mIsSingleDress = false;
        mIsResume = false;

        // The suit's items are queued, and DressPrepare puts them on once they are loaded.
        mPetDressController.PrepareDesignStyleItems(suitData);
        mSuitIconName = hCategoryItemData.itemInfo.icon;
        mPlayStatus = PlayStatus.DressPrepare;
        SetFromDressup();
        mPreSuitButton = pStyleSuitItemButton;
    }

    private void OnMiniStoreFinished(GameStoreController.EventState pState) {
        Debug.LogWarning(pState);
        // After a purchase, each icon's lock is recomputed: it stays locked only if the dress is
        // lockable, pets are not unlocked and the item was not unlocked by a reward.
        if (pState == GameStoreController.EventState.BuySuccessful) {
            var hGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
            if (hGrid != null) {
                var hButtons = hGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
                foreach (var hButton in hButtons) {
                    var hButtonData = hButton.ItemData;
                    if (hButtonData is TallenorDressStyleCategoryItemData) {
                        var hStyleItem = (hButtonData as TallenorDressStyleCategoryItemData).StyleItemInfo;
                        hButton.Locked = mData.GetLockedPetDress(hStyleItem.icon)
                                         && !mData.PetsIsUnlock && !mPetDressController.DressItemIsRewardUnlocked(hStyleItem.icon);
                    }
                }
            }
        }

        if (pState == GameStoreController.EventState.Closed) {
            // When the store closes, the picker reopens if a locked pet choice sent the player
            // there.
            if (ShouldOpenSelectPet) {
                OpenSelectPetPopup();
            }
            ShouldOpenSelectPet = false;
        }
    }

    private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown) {
        if (!AllowUITouch) {
            return;
        }

        if (!mUiDressIconTransition.IsShowed) {
            return;
        }
        if (pItem is GameUIDressIconSpriteButton) {
            GameUIDressIconSpriteButton hIconItem = pItem as GameUIDressIconSpriteButton;
            // Pressed state follows the finger, for visual feedback only.
            hIconItem.Pressed = pIsDown;
        }
    }

    private void OnDressIconClearItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown) {
        if (!AllowUITouch) {
            return;
        }

        if (!mUiDressIconTransition.IsShowed) {
            return;
        }
        if (pItem is GameUIDressIconSpriteButton) {
            GameUIDressIconSpriteButton hIconItem = pItem as GameUIDressIconSpriteButton;
            hIconItem.Pressed = pIsDown;
        }
    }

    private void OnDressIconClearItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem) {
        if (!AllowUITouch) {
            return;
        }

        if (!mUiDressIconTransition.IsShowed) {
            return;
        }
        // Removes every item of the current UI category; the "suit_" prefixed name makes
        // DressPrepare restore basic parts without color buttons.
        mPetDressController.PrepareRemoveStyleItemsByUICategory(mCurrUICategoryData);
        // As for one removed item: the basic parts come back and the color buttons go.
        mIsResume = true;
        mSuitIconName = "suit_" + mCurrUICategoryData.Name;
        GameIconColorButtonController.ShareController.HideColorBtn();

        mPlayStatus = PlayStatus.DressPrepare;
    }


    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {

        // No buttons are handled after PlayEnd has set the status to None.
        if (mPlayStatus == PlayStatus.None) {
            return false;
        }

        var hResult = true;

        switch (pButton.ButtonId) {
            case GameButtonId.Common_Back:
                SwitchDressUICategoryStep(false);
                break;

            case GameButtonId.Common_Next:
                SwitchDressUICategoryStep(true);
                break;
            case GameButtonId.SelectFace:
                OpenSelectPetPopup();
                break;
            case GameButtonId.Pet_SelectPetClose:
                CloseSelectPetPopup();
                break;
            case GameButtonId.Pet_DownloadClose:
                CloseShowDownloadPopup();
                break;
            case GameButtonId.Pet_Download:
                {
                    // The download button records the success event, closes the popup and opens
                    // the current pet's app link only when one is defined.
                    PSDKPromoSuccess();
                    CloseShowDownloadPopup();
                    var hAppUrl = GamePetController.ShareController.GetTargetPetAppUrl(mCurPetType);
                    if (!string.IsNullOrEmpty(hAppUrl)) {
                        Application.OpenURL(hAppUrl);
                    }

                    break;
                }
            default:
                hResult = false;
                break;
        }

        // Buttons not handled here go to the base class.
        if (!hResult) {
            hResult = base.ProcessButtonClick(pButton);
        }

        return hResult;
    }

    public override bool ProcessBackEvent() {
        if (base.ProcessBackEvent()) { return true; }
        // Back does nothing here outside DressPlay, after the base has had its turn.
        if (mPlayStatus != PlayStatus.DressPlay) {
            return false;
        }
        // Back closes an open popup first.
        if (mIsSelectPet) {
            CloseSelectPetPopup();
            return true;
        }
        if (mIsShowDownloadPopup) {
            CloseShowDownloadPopup();
            return true;
        }
        SwitchDressUICategoryStep(false);
        return true;
    }


    // others

    private void InitUICategoryStepData() {
        // Past the last step there is nothing to build.
        if (mCurrDressUICategoryStepIndex >= mData.PetDressCategoryStepOrders(mCurPetType).Length) {
            return;
        }

        // The array is sized from the current pet's step order the first time it is needed.
        if (mDressUICategoryStepDatas == null) {
            mDressUICategoryStepDatas = new GameDressUICategoryStepData[mData.PetDressCategoryStepOrders(mCurPetType).Length];
        }

        var hStepData = new GameDressUICategoryStepData();

        // Each step starts with the dressed slot info of the step before it, which must already be
        // built; IsCompatible then filters packs and items against it.
        if (mCurrDressUICategoryStepIndex > 0) {
            hStepData.AddDressedSlotInfo(mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex - 1].DressedSlotInfo);
        }

        // Only sub categories shown in the panel and having packs contribute; one list gathers the
        // usable items across all packs of a UI category.
        var hSubCategories = mData.DressUISubCategoryInfos(mData.PetDressCategoryStepOrders(mCurPetType)[mCurrDressUICategoryStepIndex]);
        foreach (var hSubCategoryName in hSubCategories.Values) {
            var hUICategoryData = mDressAssetManager.DressUICategoryData(hSubCategoryName);
            if (hUICategoryData == null
                    || !hUICategoryData.ShouldShowInPanel) {
                continue;
            }

            var hCategoryItemPacks = hUICategoryData.CategoryItemPackDatas;
            if (hCategoryItemPacks == null
                    || hCategoryItemPacks.Count <= 0) {
                continue;
            }

            var hIconItemDatas = new List<TallenorDressIconCategoryItemData>();
            foreach (var hPackData in hCategoryItemPacks) {
                // Packs incompatible with the slots dressed in earlier steps are skipped.
                if (!hStepData.IsCompatibleWithCategoryData(hPackData)) {
                    continue;
                }

                var hAllItems = hPackData.ItemDatas;
                foreach (var hItemData in hAllItems.Values) {
                    // Items without an icon name, without an icon in a UI atlas, incompatible with
                    // the step, or from a hidden model pack are left out.
                    if (string.IsNullOrEmpty(hItemData.itemInfo.icon)
                            || string.IsNullOrEmpty(hItemData.itemInfo.iconInUiAtlas)) {
                        continue;
                    }

                    if (!hStepData.IsCompatibleWithIconItemData(hItemData)) {
                        continue;
                    }

                    if ((hItemData is TallenorDressStyleCategoryItemData)
                            && mDressAssetManager.DressModelPackIsHidden((hItemData as TallenorDressStyleCategoryItemData).StyleItemInfo.modelPack)) {
                        continue;
                    }

                    hIconItemDatas.Add(hItemData);
                }

                hStepData.AddAvailableIconItemDatas(hUICategoryData, hIconItemDatas);
            }
        }

        // The step is stored even when empty, so the back navigation in SwitchDressUICategoryStep
        // can see that it has no icons.
        mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex] = hStepData;

        // An empty step moves the index on and builds the next one recursively; with three steps
        // and step 1 empty, building step 1 ends on step 2, and if every later step is empty the
        // index ends at the step count.
        if (!hStepData.HasAvailableIconItemData) {
            mCurrDressUICategoryStepIndex++;
            InitUICategoryStepData();
        }
    }

    private void SwitchDressUiCategoryButtons(UIPanel pUIPanel) {
        var hGrid = pUIPanel.GetComponentInChildren<UIGrid>();

        var hItems = hGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
        foreach (var hItem in hItems) {
            // Buttons are deactivated before the deferred Destroy so the grid stops counting them
            // on this frame.
            hItem.gameObject.SetActive(false); 	// Required to reflash the grid
            Destroy(hItem.gameObject);
        }

        // New buttons are built only for a valid step index; with -1 or past the end the panel is
        // left empty.
        if (mCurrDressUICategoryStepIndex >= 0
                && mCurrDressUICategoryStepIndex < mData.PetDressCategoryStepOrders(mCurPetType).Length) {
            var hMusicIsOn = mMainController.MusicIsOn;

            var hCateogryItemDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
            foreach (var hCategoryItemData in hCateogryItemDatas) {
                var hItemObj = TallenorGlobalDefs.AddChild(hGrid.gameObject, uiCategoryButtonObjectPrefab);
                if (hItemObj == null) {
                    continue;
                }

                var hItem = hItemObj.GetComponent<GameUIDressCategoryFrameSpriteButton>();
                hItem.onWidgetClicked += OnDressCategoryButtonClicked;
                hItem.onWidgetPressed += OnDressCategoryButtonPressed;
                hItem.ItemUiAtlas = mNeedMatchedUIAtlas;
                hItem.ItemData = hCategoryItemData;

                var hUiItemSound = hItem.GetComponent<UIPlaySound>();
                if (hUiItemSound != null) {
                    hUiItemSound.enabled = hMusicIsOn;
                }

                // The button for the current category is selected as it is created, which also
                // sets mCurrSelectedCategoryButton.
                if (mCurrUICategoryData == hCategoryItemData) {
                    SwitchUICategoryButton(hItem);
                }
            }

            // Reset Panel Clip Region after Reposition
            var hPosition = pUIPanel.transform.localPosition;
            // The panel goes back to its recorded y with a zero clip offset, and the grid is
            // repositioned on its next update.
            hPosition.y = mUiDressCategoryPanelOriginPosY;
            pUIPanel.transform.localPosition = hPosition;
            pUIPanel.clipOffset = Vector2.zero;

            hGrid.repositionNow = true;
        }
    }

    private void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData) {
        var hGrid = pUIPanel.GetComponentInChildren<UIGrid>();

        var hBundleDatas = new List<TallenorAssetBundleRefData>();
        // Before the old icons are destroyed, their bundle references are collected and their item
        // data cleared, so those bundles can be cleaned once the new icons exist.
        var hItems = hGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
        foreach (var hItem in hItems) {
            if (hItem.ItemData != null
                    && hItem.ItemData.linkedIconPackBundleData != null) {
                hBundleDatas.Add(hItem.ItemData.linkedIconPackBundleData);
                hItem.ItemData = null;
            }

            hItem.gameObject.SetActive(false);      // Required to reflash the grid
            Destroy(hItem.gameObject);
        }
        // Children are detached at once because Destroy only takes effect at the end of the frame,
        // and the grid would otherwise still lay out the old icons.
        hGrid.transform.DetachChildren();

        var hIconObjIndex = 0;

        if (pUICategoryData != null) {
            var hMusicIsOn = mMainController.MusicIsOn;
            // Categories that allow cleaning get a clear button first, which takes column index 0.
            if (mData.DressUICategoryAllowCleaned(pUICategoryData.Name)) {
                // Decoreate a clean button for makeup
                var hIconObj = TallenorGlobalDefs.AddChild(hGrid.gameObject, uiIconClearItemObjectPrefab);
                hIconObj.name = "__Clear";
                var hIconObjTrans = hIconObj.transform;
                var hIconPosition = hIconObjTrans.position;
                hIconPosition.y = 75.0f;
                var hIconItem = hIconObj.GetComponent<GameUIDressIconSpriteButton>();
                hIconItem.onWidgetClicked += OnDressIconClearItemClicked;
                hIconItem.onWidgetPressed += OnDressIconClearItemPressed;

                var hUiItemSound = hIconItem.GetComponent<UIPlaySound>();
                if (hUiItemSound != null) {
                    hUiItemSound.enabled = hMusicIsOn;
                }
                var hSprite = hIconObj.GetComponent<UISprite>();
                hSprite.autoResizeBoxCollider = true;
                hIconObjIndex++;
            }

            var hItemDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);
            for (var i = 0; i < hItemDatas.Count; i++) {
                var hItemData = hItemDatas[i];
                if (hItemData is TallenorDressStyleCategoryItemData) {
                    var styleData = (TallenorDressStyleCategoryItemData)hItemData;
                    // Items that belong to a suit are hidden unless the category allows suit items
                    // to show.
                    if (styleData.StyleItemInfo.inSuits.Length > 0 && !mData.DressAllowShowSuitUICategories(pUICategoryData.Name)) {
                        continue;
                    }
                }
                var hIconObj = TallenorGlobalDefs.AddChild(hGrid.gameObject, uiIconItemObjectPrefab);
                if (hIconObj == null) {
                    continue;
                }

                var hIconItem = hIconObj.GetComponent<GameUIDressIconSpriteButton>();
                hIconItem.onWidgetClicked += OnDressIconItemClicked;
                hIconItem.onWidgetPressed += OnDressIconItemPressed;
                hIconItem.ItemData = hItemData;
                // The object name is set from Locked before the lock is computed below;
                // OnDressIconItemClicked removes a leading underscore from it.
                hIconObj.name = (hIconItem.Locked ? string.Empty : "_") + hItemData.itemInfo.name;
                if (hItemData is TallenorDressStyleCategoryItemData) {
                    var hCategoryItemData = hItemData as TallenorDressStyleCategoryItemData;
                    var hStyleItem = (hItemData as TallenorDressStyleCategoryItemData).StyleItemInfo;
                    // Selection and lock follow the dress controller: the icon is locked only when
                    // the dress is lockable, pets are not unlocked and the item was not unlocked
                    // by a reward. Only unlocked items can show as new.
                    hIconItem.Selected = mPetDressController.StyleItemIsDressed(hItemData.itemInfo.name);
                    hIconItem.Locked = mData.GetLockedPetDress(hCategoryItemData.StyleItemInfo.icon)
                                       && !mData.PetsIsUnlock && !mPetDressController.DressItemIsRewardUnlocked(hCategoryItemData.StyleItemInfo.icon);
                    hIconItem.IsNew = !hIconItem.Locked
                                      && mDressAssetManager.DressStylePackIsItemNewUnlocked(hCategoryItemData
                                              .linkedIconPackBundleData.IconPackInfo
                                              , hStyleItem.id);
                    // An icon that is already dressed brings up the color buttons for that item,
                    // with limited rows for a Puppy.
                    if (hIconItem.Selected) {
                        //Show ChangeColorButton
                        GameIconColorButtonController.ShareController.SetTargetData(hItemData, hItemData.itemInfo.icon);
                        var hIsNotPuppy = mCurPetType != PetType.Puppy;
                        GameIconColorButtonController.ShareController.Create(mChangeColorParent, hIsNotPuppy);

                     }
                }
                else if (hItemData is TallenorDressSkinCategoryItemData) {
                    hIconItem.Selected = mPetDressController.StyleItemIsSkinned(hItemData.itemInfo.name);
                }

                var hUiItemSound = hIconItem.GetComponent<UIPlaySound>();
                if (hUiItemSound != null) {
                    hUiItemSound.enabled = hMusicIsOn;
                }

                var hSprite = hIconObj.GetComponent<UISprite>();
                hSprite.autoResizeBoxCollider = true;

                // Spliting column background for col 1
                if (hIconObjIndex % 2 == 1) {
                    // Odd column indexes hide their background, giving alternating columns; with a
                    // clear button at index 0, the first item is index 1 and has no background.
                    hIconItem.backgroundTarget.gameObject.SetActive(false);
                }
                hIconObjIndex++;
            }

            // No sorting, so the grid keeps the creation order: clear button first, then the items
            // in step order.
            hGrid.sorting = UIGrid.Sorting.None;
            hGrid.repositionNow = true;

            // Reset Panel Clip Region after Reposition
            var hPosition = pUIPanel.transform.localPosition;
            hPosition.y = mUiDressIconPanelOriginPosY;
            pUIPanel.transform.localPosition = hPosition;
            pUIPanel.clipOffset = Vector2.zero;
            if (pUICategoryData.IsNew == true) {
                // When the category is new, the panel is pushed up by rows * cellHeight, with rows
                // rounded up from item count over maxPerLine; 7 items at 3 per line and
                // cellHeight 100 gives 3 rows and an offset of 300.
                var line = (hItemDatas.Count + hGrid.maxPerLine - 1) / hGrid.maxPerLine;
                var value = line * hGrid.cellHeight;
                pUIPanel.transform.localPosition += new Vector3(0.0f, value, 0.0f);
                pUIPanel.clipOffset -= new Vector2(0.0f, value);
            }
        }

        // Bundle data of the old icons is cleaned only after the new icons have taken their data,
        // followed by unused UI atlases and a general asset clean.
        foreach (var hBundle in hBundleDatas) {
            hBundle.CleanAllUnusedDatas();
        }

        mDressAssetManager.CleanAllUnusedUiAtlasDatas();
        mGameMainController.RequestCleanAssets();
    }

    /// <summary>
    /// Switchs the UICategory button.
    /// </summary>
    /// <returns><c>true</c>, if UICategory button was switched, <c>false</c> otherwise.</returns>
    /// <param name="pCategoryButton">P category button.</param>
    private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton) {
        // The old button is deselected and the current category cleared. If the new button is null
        // the category stays null; otherwise it takes the button's data.
        if (mCurrSelectedCategoryButton != null) {
            mCurrSelectedCategoryButton.Selected = false;
            mCurrUICategoryData = null;
        }

        mCurrSelectedCategoryButton = pCategoryButton;

        if (mCurrSelectedCategoryButton != null) {
            mCurrSelectedCategoryButton.Selected = true;
            mCurrUICategoryData = mCurrSelectedCategoryButton.ItemData;
        }

        // Always reports true.
        return true;
    }

    private void UpdateIdleAnimation() {
        switch (mUpdateIdleIndex) {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
        }
    }

    private void SwitchDressUICategoryStep(bool pToNext) {
        if (pToNext) {
            // Moving forward builds the new step, and the build may move the index on past empty
            // steps.
            mCurrDressUICategoryStepIndex++;
            if (mCurrDressUICategoryStepIndex < mData.PetDressCategoryStepOrders(mCurPetType).Length) {
                InitUICategoryStepData();
            }

            if (mCurrDressUICategoryStepIndex >= mData.PetDressCategoryStepOrders(mCurPetType).Length) {
                // Past the last step the scene leaves: to GroomDress on a first visit, otherwise
                // to Photo.
                if (mData.IsFristEnterGroomDress) {
                    mGameMainController.WillSwitchNextScene(GameSceneId.GroomDress);
                }
                else {
                    mGameMainController.WillSwitchNextScene(GameSceneId.Photo);
                }
                PSDKDoneFromScene();
                PlayEnd();
                return;
            }
        }
        else {
            // Going back below step 0 leaves for the map; going back into an earlier step reuses
            // its stored data and does not rebuild it, and skips the empty steps that going forward
            // skipped.
            mCurrDressUICategoryStepIndex--;
            while (mCurrDressUICategoryStepIndex >= 0 && !mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].HasAvailableIconItemData) {
                mCurrDressUICategoryStepIndex--;
            }
            if (mCurrDressUICategoryStepIndex < 0) {
                mGameMainController.WillSwitchNextScene(GameSceneId.Map);
                PSDKBackToMapFromScene();
                PlayEnd();
                return;
            }
        }

        // Get Next UICategoryData
        var hUICategoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
        // The first category of the reached step becomes current, and the button reference is
        // dropped, because the rebuild selects the matching new button.
        mCurrUICategoryData = hUICategoryDatas[0];
        mCurrSelectedCategoryButton = null;

        // The status is set before the panels start hiding, so PlayUpdate begins waiting on them
        // at once, with a category reload.
        mPlayStatus = PlayStatus.DressIconPrepare;

        UpdateDressPanel(true);
        UpdateIdleAnimation();
    }

    private void UpdateDressPanel(bool pReloadCategory) {
        // Only the icon panel is hidden here; the category panel follows from
        // OnDressIconPanelDisappeared when the flag is true.
        mUICategoryPanelShouldReload = pReloadCategory;
        mUiDressIconTransition.Disappear();

        DisableDressColorSlider();
    }

    private IEnumerator DressIconPanelAppear(float pNormalizedTime, Action pEndAction) {
        // Disable scroll view
        var hScrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
        // Scrolling is off while the spring runs, so a drag cannot fight the motion.
        hScrollView.enabled = false;

        // Spring Move to Origin Poisition
        var panel = mUiDressIconTransition.GetComponent<UIPanel>();
        var pos = panel.transform.localPosition;
        // The target is the current y plus the clip offset, which brings the panel back to its
        // unscrolled position.
        pos.y += panel.clipOffset.y;
        // The spring uses strength 13, and the coroutine polls each frame until its finish
        // callback runs, then calls the transition's end action.
        var spring = SpringPanel.Begin(mUiDressIconTransition.gameObject, pos, 13f);
        var finished = false;
        spring.onFinished = () => {
            finished = true;
        };
        while (!finished) {
            yield return new WaitForEndOfFrame();
        }

        if (pEndAction != null) {
            pEndAction();
        }

        // Enable scroll view
        hScrollView.enabled = true;
    }

    private IEnumerator DressIconPanelDisappear(float pNormalizedTime, Action pEndAction) {
        // Disable scroll view
        var hScrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
        hScrollView.enabled = false;

        // Spring Move to Origin Poisition
        var panel = mUiDressIconTransition.GetComponent<UIPanel>();
        var pos = panel.transform.localPosition;
        // The target is also lowered by the clip height, so the panel slides down one full clip
        // region; with a height of 400 it ends 400 units below the appear target.
        pos.y += panel.clipOffset.y - panel.baseClipRegion.w;
        var spring = SpringPanel.Begin(mUiDressIconTransition.gameObject, pos, 13f);
        var finished = false;
        spring.onFinished = () => {
            finished = true;
        };
        while (!finished) {
            yield return new WaitForEndOfFrame();
        }

        if (pEndAction != null) {
            pEndAction();
        }

        // Enable scroll view
        hScrollView.enabled = true;
    }

    /// <summary>
    /// Selects the dress icon category item icon.
    /// </summary>
    /// <returns>The dress icon category item icon.</returns>
    /// <param name="pItemData">P item data.</param>
    protected void SelectDressIconCategoryItemIcon(TallenorDressStyleCategoryItemData pItemData) {
        var hFound = false;
        var hShouldUpdateCategory = false;

        // All steps of the current pet are searched, and only sub categories whose name equals the
        // item's category are checked.
        var hAllDressUiCategories = mData.PetDressCategoryStepOrders(mCurPetType);
        for (var uiCategoryStepIndex = 0; uiCategoryStepIndex < hAllDressUiCategories.Length; uiCategoryStepIndex++) {
            var hSubCategories = mData.DressUISubCategoryInfos(mData.PetDressCategoryStepOrders(mCurPetType)[uiCategoryStepIndex]);
            foreach (var hSubCategoryName in hSubCategories.Values) {
                var hUICategoryData = mDressAssetManager.DressUICategoryData(hSubCategoryName);
                if (hUICategoryData == null
                        || !hUICategoryData.ShouldShowInPanel) {
                    continue;
                }
                if (!pItemData.StyleItemInfo.category.Equals(hSubCategoryName)) {
                    continue;
                }
                var hCategoryItemPacks = hUICategoryData.CategoryItemPackDatas;
                if (hCategoryItemPacks == null
                        || hCategoryItemPacks.Count <= 0) {
                    continue;
                }
                foreach (var hPackData in hCategoryItemPacks) {
                    var hAllItems = hPackData.ItemDatas;
                    foreach (var hItemData in hAllItems.Values) {
                        // The match is by reference against the item data objects in the packs.
                        if (hItemData != pItemData) {
                            continue;
                        }

                        hFound = true;
                        // A category reload is needed only when the item is in a different step
                        // from the current one.
                        if (mCurrDressUICategoryStepIndex != uiCategoryStepIndex) {
                            hShouldUpdateCategory = true;
                        }

                        mCurrUICategoryData = hUICategoryData;
                        // The steps after the current one are built in order up to this one, as Next builds them.
                        while (mCurrDressUICategoryStepIndex < uiCategoryStepIndex) {
                            mCurrDressUICategoryStepIndex++;
                            InitUICategoryStepData();
                        }
                        // Steps after the current one are built before the jump, so they exist. A
                        // jump back only sets the index, because earlier steps were built on the
                        // way forward.
                        mCurrDressUICategoryStepIndex = uiCategoryStepIndex;
                        break;
                    }
                }

                if (hFound) {
                    break;
                }
            }

            if (hFound) {
                break;
            }
        }

        // A found item hides the icon panel, reloading categories if the step changed, and marks
        // the category buttons for a refresh; PlayUpdate then rebuilds the icons.
        if (hFound) {
            UpdateDressPanel(hShouldUpdateCategory);
            mUICategoryPanelShouldRefresh = true;
            mPlayStatus = PlayStatus.DressIconPrepare;
        }
        else {
            Debug.Log("Can't find Category - " + pItemData.itemInfo.name);
        }
    }

    private void RefreshCategoryItems() {
        var hGrid = mUiDressCategoryPanel.GetComponentInChildren<UIGrid>();
        var hItems = hGrid.gameObject.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();

        foreach (var hItem in hItems) {
            // Only the button whose data is the current category is selected; the buttons are not
            // rebuilt.
            if (hItem.ItemData != mCurrUICategoryData) {
                continue;
            }

            SwitchUICategoryButton(hItem);
            break;
        }
    }

    private TallenorDressIconCategoryItemData GetSelectedDressIconCategoryItem(TallenorUIDressCategoryData pUICategoryData) {
        if (pUICategoryData == null) {
            return null;
        }

        var hCategoryItemPacks = mCurrUICategoryData.CategoryItemPackDatas;
        if (hCategoryItemPacks != null && hCategoryItemPacks.Count > 0) {
            foreach (var hItemPack in hCategoryItemPacks) {
                var hAllItems = hItemPack.ItemDatas;
                foreach (var hItemData in hAllItems.Values) {
                    // Returns the first dressed item found, in pack order and then item order.
                    if (mPetDressController.StyleItemIsDressed(hItemData.itemInfo.name)) {
                        return hItemData;
                    }
                }
            }
        }

        return null;
    }

    private void EnableDressColorSlider() {
        if (mCurrUICategoryData == null) {
            return;
        }

        var hItemData = (TallenorDressStyleCategoryItemData)GetSelectedDressIconCategoryItem(mCurrUICategoryData);
        // Leaves if no item is dressed in this category or its category does not allow color
        // change.
        if (hItemData == null
                || !mData.GetDressSupportChangeColor(hItemData.StyleItemInfo.category)) {
            DisableDressColorSlider();
            return;
        }

         StartCoroutine(ActiveDressColorSlider());
    }

    private void DisableDressColorSlider() {

    }


    private IEnumerator ActiveDressColorSlider() {


        while (!mPetDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData)) {
            yield return new WaitForEndOfFrame();
        }

        yield break;
    }


    private void MakeCharacterFaceToCamera() {
        // The pet's viewport position is taken from the yaw component's UI camera, so the
        // component must already exist.
        var hCharacterPosition = mCharacterAutoYaw.uiCamera.WorldToViewportPoint(mPetRootTrans.position);

        // Pitch is 10 divided by the pet's world scale, about 0.45 degrees at scale 22. Yaw is (2
        // × viewport x − 1) × yawAmount, so at viewport x 0.75 with yawAmount 10 the pet turns 5
        // degrees.
        mPetRootTrans.localRotation = Quaternion.Euler(10 / mPetRootTrans.lossyScale.x
                                        , (hCharacterPosition.x * 2 - 1) * mCharacterAutoYaw.yawAmount
                                        , 0.0f);
    }


    private void UpdatePopularValue() {
        var hDressedItemCategory = new List<string>();

        foreach (var hLinkedRenderer in mPetDressController.mDressedSytleItemLinkedRenderers) {
            var hItemCategory = hLinkedRenderer.Key;
            var hItemData = mPetDressController.CurrStyleItemData(hItemCategory);
            if (hItemData != null) {
                hDressedItemCategory.Add(hItemData.StyleItemInfo.category);
            }
        }


    }

    private void AutoFocusSceneContent() {
        if (mCurrUICategoryData == null) {
            return;
        }

        // Focus applies only to style categories and uses the info of the category's first entry.
        if (mCurrUICategoryData is TallenorUIDressStyleCategoryData) {
            var hItemCategory = mCurrUICategoryData.Categories[0];
            var hGlobalItemCategoryInfo = mDressAssetManager.GetDressCategoryInfo(hItemCategory);
            StartCoroutine(FocusSceneContent(hGlobalItemCategoryInfo.focusPos
                                             , Vector3.one * hGlobalItemCategoryInfo.focusScale
                                             , hGlobalItemCategoryInfo.focusAngle
                                             , -1.0f));
        }
    }

    private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle, float pDuration) {
        // A running animation is told to stop, and this one waits until it has, so two never move
        // the content at once.
        if (mContentIsFocusing) {
            mContentFocusForceStop = true;
        }

        while (mContentIsFocusing) {
            yield return new WaitForEndOfFrame();
        }

        mContentIsFocusing = true;

        // The content's x is never changed by focus.
        pPosition.x = mContentRootTrans.localPosition.x;
        var hEulerAngles = mPetTrans.localEulerAngles;
        // Both angles go through WrapAngle, and the target becomes the current angle plus the
        // wrapped difference.
        hEulerAngles.y = TallenorGlobalDefs.WrapAngle(hEulerAngles.y);
        pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
        var hEulerAngleDistance = TallenorGlobalDefs.WrapAngle(pCharacterAngle - hEulerAngles.y);
        pCharacterAngle = hEulerAngles.y + hEulerAngleDistance;

        // A negative duration asks for an automatic one: a quarter of the move distance, plus the
        // scale change, plus the turn over 90 degrees, clamped to 1–2 s. A move of 2 with no scale
        // change and a 45 degree turn gives 0.5 + 0 + 0.5 = 1 s.
        if (pDuration < 0.0f) {
            pDuration = Vector3.Distance(pPosition, mContentRootTrans.localPosition) / 4;
            pDuration += Vector3.Distance(pScale, mContentRootTrans.localScale);
            pDuration += Mathf.Abs(hEulerAngleDistance) / 90;
            pDuration = Mathf.Clamp(pDuration, 1.0f, 2.0f);
        }

        var t = 0.0f;
        // Each frame lerps from the current value toward the target by t/duration, so motion slows
        // near the end and the factor reaches 1 by the last frame.
        while (t < pDuration) {
            yield return new WaitForEndOfFrame();

            t += Time.deltaTime;
            pPosition.x = mContentRootTrans.localPosition.x;
            // x is pinned again each frame.
            mContentRootTrans.localPosition = Vector3.Lerp(mContentRootTrans.localPosition, pPosition, t / pDuration);
            mContentRootTrans.localScale = Vector3.Lerp(mContentRootTrans.localScale, pScale, t / pDuration);
            hEulerAngles.y = Mathf.Lerp(hEulerAngles.y, pCharacterAngle, t / pDuration);
            hEulerAngles.x = mPetTrans.localEulerAngles.x;
            hEulerAngles.z = mPetTrans.localEulerAngles.z;
            mPetTrans.localEulerAngles = hEulerAngles;

            FitToBackgroundEdges();
            mCharacterAutoYaw.xawAmount = Mathf.Lerp(mCharacterAutoYaw.xawAmount, mAutoYawX, Time.deltaTime * 3);

            // When a stop is requested, the animation ends where it is without the final snap.
            if (mContentFocusForceStop) {
                mContentFocusForceStop = false;
                mContentIsFocusing = false;
                yield break;
            }
        }

        // After the loop the exact target is set, hiding any small gap left by the frame steps.
        pPosition.x = mContentRootTrans.localPosition.x;
        mContentRootTrans.localPosition = pPosition;
        mContentRootTrans.localScale = pScale;
        hEulerAngles.y = pCharacterAngle;
        hEulerAngles.x = mPetTrans.localEulerAngles.x;
        hEulerAngles.z = mPetTrans.localEulerAngles.z;
        mPetTrans.localEulerAngles = hEulerAngles;

        FitToBackgroundEdges();

        mContentIsFocusing = false;
    }


    private void FitToBackgroundEdges() {
        // Does nothing before the background or content root exists.
        if (mBackgroundTrans == null || mContentRootTrans == null) {
            return;
        }

        var hOffset = mBackgroundTrans.localScale.y * (mBackground.height) * mBackgroundEdgeRatio / 2.0f;
        var hPos = mBackgroundTrans.localPosition;
        hPos.y += hOffset;
        hPos = mBackgroundRootTrans.TransformPoint(hPos);
        var hScreenPos = mMainCamera.WorldToScreenPoint(hPos);
        // If the upper edge has come below its measured screen Y, the content is moved up by the
        // world distance between the two. Only y changes, and the lower edge is not checked in
        // that case.
        if (hScreenPos.y < mBackgroundUpperEdgeScreenPosY) {
            hPos = TallenorGlobalDefs.GetWorldPos(mMainCamera
                                              , new Vector2(Screen.width / 2, mBackgroundUpperEdgeScreenPosY)
                                              , hPos.z) - hPos;
            hPos.x = 0.0f;
            hPos.z = 0.0f;

            mContentRootTrans.position += hPos;
            return;
        }

        hPos = mBackgroundTrans.localPosition;
        hPos.y -= hOffset;
        hPos = mBackgroundRootTrans.TransformPoint(hPos);
        hScreenPos = mMainCamera.WorldToScreenPoint(hPos);
        // Otherwise, if the lower edge has come above its measured screen Y, the content is moved
        // down by the same kind of vertical shift.
        if (hScreenPos.y > mBackgroundLowerEdgeScreenPosY) {
            hPos = TallenorGlobalDefs.GetWorldPos(mMainCamera
                                              , new Vector2(Screen.width / 2, mBackgroundLowerEdgeScreenPosY)
                                              , hPos.z) - hPos;
            hPos.x = 0.0f;
            hPos.z = 0.0f;

            mContentRootTrans.position += hPos;
        }
    }

    private void ResumeDressPlayStatus() {
        // The first think bubble after any change waits 4 to 8 s.
        mPlayStatus = PlayStatus.DressPlay;
        mThinkTime = Time.time + (UnityEngine.Random.Range(4f, 8f));
    }

    private void PlayAnimAudio(TallenorRoleIdleAnimAudioData pAudioData) {
        if (!TallenorGlobalDefs.Settings_MusicIsOn) {
            return;
        }

        if (GetComponent<AudioSource>() == null) {
            this.gameObject.AddComponent<AudioSource>();
            GetComponent<AudioSource>().playOnAwake = false;
        }

        if (GetComponent<AudioSource>() == null
                || pAudioData == null
                || !GetComponent<AudioSource>().enabled) {
            return;
        }

        if (string.IsNullOrEmpty(pAudioData.AudioResourceName)) {
            return;
        }

        if (GetComponent<AudioSource>().clip != null
                && GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName) {
            if (GetComponent<AudioSource>().loop
                    && pAudioData.AudioIsLoop) {
                return;
            }
            else if (GetComponent<AudioSource>().loop) {
                GetComponent<AudioSource>().loop = false;
            }
            else {
                GetComponent<AudioSource>().loop = true;
                if (!GetComponent<AudioSource>().isPlaying) {
                    GetComponent<AudioSource>().Play();
                }
            }
        }

        if (GetComponent<AudioSource>().clip != null) {
            Resources.UnloadAsset(GetComponent<AudioSource>().clip);
            GetComponent<AudioSource>().clip = null;
        }

        var hAudioClip = Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip)) as AudioClip;
        if (hAudioClip == null) {
            return;
        }

        GetComponent<AudioSource>().clip = hAudioClip;
        GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;
        GetComponent<AudioSource>().Play();
    }

    IEnumerator SuitItemClicked(TallenorDressStyleCategoryItemData pStyleItemData) {
        // Highlights the item's icon for 2.5 s; the item must have a linked icon.
        pStyleItemData.linkedUiIconItem.Selected = true;
        yield return new WaitForSeconds(2.5f);
        pStyleItemData.linkedUiIconItem.Selected = false;
    }

    #region Pet Selection and Promo
    private void SetFromDressup() {
        // Sets mData.FromPet each time a dress change is queued from an icon.
        mData.FromPet = true;
    }

    public void ShowColorButtons(bool status) {
        // Shows or hides every color button under the UI root.
        var colorBtns = mUiRootTrans.GetComponentsInChildren<GameDressColorButton>();
        foreach (var colorBtn in colorBtns) {
            colorBtn.ShowColorButton(status);
        }
    }

    public TallenorDressIconCategoryItemData GetCollorButtonItemData() {
        // Returns the item of the first color button only; the tap handler compares the tapped
        // item with it.
        var colorBtn = mUiRootTrans.GetComponentInChildren<GameDressColorButton>();
        if (colorBtn != null && colorBtn.ItemData != null) {
            return colorBtn.ItemData;
        }
        return null;
    }

    private void OpenSelectPetPopup() {
        // The picker opens at most once at a time, and an open think bubble is closed first.
        if (mIsSelectPet) {
            return;
        }
        if (mIsShowPetThinkPopup) {
            ClosePetThinkPopup();
        }
        PSDKCharacterSelectionOpen("pets");
        mIsSelectPet = true;
        var hScreenRoot = GameMainController.SharedController.ScreenRootTrans.gameObject;
        // The picker prefab is loaded from resources under the screen root, with the screen mask
        // shown behind it.
        var hResourcePopup_SelectPet = Resources.Load("PetHouse/Popup-SelectPet", typeof(GameObject)) as GameObject;
        mSelectPetPopupObj = TallenorGlobalDefs.AddChild(hScreenRoot, string.Empty, hResourcePopup_SelectPet);
        mGameMainController.ShowScreenMask(true, 0.3f);
        var scaleParent = mSelectPetPopupObj.transform.Find("ScaleParent");
        var texture_Bg = mSelectPetPopupObj.transform.Find("Texture_Bg");
        // The background is moved under ScaleParent so it grows with the popup, from 0.001 to full
        // size over 0.3 s.
        texture_Bg.SetParent(scaleParent);
        scaleParent.localScale = Vector3.one * 0.001f;
        iTween.ScaleTo(scaleParent.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));

        var hTextureButtons = mSelectPetPopupObj.GetComponentsInChildren<GameSelectPetTextureIDButton>();
        foreach (var hButton in hTextureButtons) {
            hButton.mClickEvent += OnTextureButtonClicked;
            // The current pet's button starts selected and is remembered for deselection when
            // another pet is chosen.
            if (hButton.petType == mCurPetType) {
                mCurPetTextureButton = hButton;
                hButton.IsSelect = true;
            }
        }
        var hButtons = mSelectPetPopupObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (var hButton in hButtons) {
            hButton.onWidgetClicked += OnSpriteButtonClicked;
            hButton.onWidgetPressed += OnSpriteButtonPressed;
        }
    }

    private void CloseSelectPetPopup() {
        if (mSelectPetPopupObj == null) {
            return;
        }

        PSDKCharacterSelectionClose("pets");
        var scaleParent = mSelectPetPopupObj.transform.Find("ScaleParent");
        var hTextureButtons = mSelectPetPopupObj.GetComponentsInChildren<GameSelectPetTextureIDButton>();
        foreach (var hButton in hTextureButtons) {
            hButton.mClickEvent -= OnTextureButtonClicked;
        }
        var hButtons = mSelectPetPopupObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (var hButton in hButtons) {
            hButton.onWidgetClicked -= OnSpriteButtonClicked;
            hButton.onWidgetPressed -= OnSpriteButtonPressed;
        }
        // The popup shrinks over 0.5 s and is destroyed after the same delay, so the tween can
        // finish.
        iTween.ScaleTo(scaleParent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
        mGameMainController.ShowScreenMask(false, 0.2f);
        Destroy(mSelectPetPopupObj.gameObject, 0.5f);
        // The think bubble may come back 4 s after the picker closes.
        mThinkTime = Time.time + (4);
        ShouldOpenSelectPet = false;
        mIsSelectPet = false;
    }

    private void ShowPetThinkPopup() {
        if (mIsShowPetThinkPopup) {
            return;
        }
        mIsShowPetThinkPopup = true;
        // The bubble is placed under the parent of the scene character root and follows the
        // current pet's head.
        var hSceneCharacterRoot = GameMainController.SharedController.SceneCharacterRootTrans.parent.gameObject;
        var hResourcePopup_PetThink = Resources.Load("PetHouse/Popup_PetThink_3D", typeof(GameObject)) as GameObject;
        mPetThinkPopupObj = TallenorGlobalDefs.AddChild(hSceneCharacterRoot, string.Empty, hResourcePopup_PetThink);
        GameUIPetThinkTool tool = mPetThinkPopupObj.GetComponent<GameUIPetThinkTool>();
        if (tool != null) {
            tool.SetFollowTargetTrans(GamePetController.ShareController.GetPetHeadTrans(), mCurPetType);
        }
        var scaleParent = mPetThinkPopupObj.transform.GetChild(0).Find("ScaleParent");
        scaleParent.localScale = Vector3.one * 0.001f;
        iTween.ScaleTo(scaleParent.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
        var hTextureButtons = mPetThinkPopupObj.GetComponentsInChildren<GameSelectPetTextureIDButton>();
        foreach (var hButton in hTextureButtons) {
            hButton.mClickEvent += OnTextureButtonClicked;
        }
        // The bubble lives 3 s; the life coroutine reads the field every frame, so any change to
        // it takes effect.
        mThinkPopupLifeTime = Time.time + (3);
        StartCoroutine(StartPetThinkPopupLife());
        PSDKPromoLink();
    }

    private void ClosePetThinkPopup() {
        if (mPetThinkPopupObj == null) {
            return;
        }
        var scaleParent = mPetThinkPopupObj.transform.GetChild(0).Find("ScaleParent");
        iTween.ScaleTo(scaleParent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easetype", iTween.EaseType.easeInBack));
        var hTextureButtons = mPetThinkPopupObj.GetComponentsInChildren<GameSelectPetTextureIDButton>();
        foreach (var hButton in hTextureButtons) {
            hButton.mClickEvent -= OnTextureButtonClicked;
        }
        // The bubble shrinks for 0.2 s and is destroyed after that delay.
        mThinkPopupLifeTime = Time.time + 0.2f;
        mIsShowPetThinkPopup = false;
        Destroy(mPetThinkPopupObj, 0.2f);
    }

    IEnumerator StartPetThinkPopupLife() {
        // Polls each frame and closes the bubble once its life time has passed.
        while (mThinkPopupLifeTime > Time.time) {
            yield return new WaitForEndOfFrame();
        }
        ClosePetThinkPopup();
    }

    private void OpenShowDownloadPopup() {
        if (mIsShowDownloadPopup) {
            return;
        }
        mIsShowDownloadPopup = true;
        mGameMainController.ShowScreenMask(true, 0.3f);

        var hScreenRoot = GameMainController.SharedController.ScreenRootTrans.gameObject;
        var hResourcePopup_PetDownload = Resources.Load("PetHouse/Popup-PetDownload", typeof(GameObject)) as GameObject;
        mShowDownloadPopupObj = TallenorGlobalDefs.AddChild(hScreenRoot, string.Empty, hResourcePopup_PetDownload);
        var scaleParent = mShowDownloadPopupObj.transform.Find("ScaleParent");
        UITexture content = scaleParent.GetChild(0).FindChild("Texture_Content").GetComponent<UITexture>();
        // The content texture and the title key follow the current pet; for Pony the key is
        // "txt_pet_download_title_pony". Any other type gets an empty texture name.
        content.mainTexture = (Texture)Resources.Load(GetResTextureNameByType(mCurPetType), typeof(Texture2D));
        UILabel title = scaleParent.GetChild(0).FindChild("Label_Title").GetComponent<UILabel>();
        string hKey = "txt_pet_download_title_" + mCurPetType.ToString().ToLower();
        title.text = Localization.Get(hKey);
        var hTextureButtons = mShowDownloadPopupObj.GetComponentsInChildren<GameSelectPetTextureIDButton>();
        foreach (var hButton in hTextureButtons) {
            hButton.mClickEvent += OnTextureButtonClicked;
        }
        var hButtons = mShowDownloadPopupObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (var hButton in hButtons) {
            hButton.onWidgetClicked += OnSpriteButtonClicked;
            hButton.onWidgetPressed += OnSpriteButtonPressed;
        }

        // The popup grows from 0.001 to full size over 0.3 s, and one offer impression is
        // recorded.
        scaleParent.localScale = Vector3.one * 0.001f;
        iTween.ScaleTo(scaleParent.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        PSDKPromoOfferImpression();
    }

    private void CloseShowDownloadPopup() {
        if (mShowDownloadPopupObj == null) {
            return;
        }
        PSDKPromoOfferClose();
        var scaleParent = mShowDownloadPopupObj.transform.Find("ScaleParent");
        var hTextureButtons = mShowDownloadPopupObj.GetComponentsInChildren<GameSelectPetTextureIDButton>();
        foreach (var hButton in hTextureButtons) {
            hButton.mClickEvent -= OnTextureButtonClicked;
        }
        var hButtons = mShowDownloadPopupObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (var hButton in hButtons) {
            hButton.onWidgetClicked -= OnSpriteButtonClicked;
            hButton.onWidgetPressed -= OnSpriteButtonPressed;
        }
        iTween.ScaleTo(scaleParent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        mGameMainController.ShowScreenMask(false, 0.2f);
        mIsShowDownloadPopup = false;
        Destroy(mShowDownloadPopupObj, 0.3f);
    }

    private void OnTextureButtonClicked(GameSelectPetTextureIDButton pButton) {
        if (!AllowUITouch) {
            return;
        }
        if (pButton == null) {
            return;
        }

        // A locked pet closes the picker and opens the store; the flag makes the store's close
        // event reopen the picker.
        if (pButton.shouldCheckLock && pButton.IsLocked) {
            CloseSelectPetPopup();
            ShouldOpenSelectPet = true;
            StartCoroutine(GameStoreController.SharedController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Pets, true));
            return;
        }

        // The last remembered pet button is deselected before the clicked one is selected.
        if (mCurPetTextureButton != null) {
            mCurPetTextureButton.IsSelect = false;
        }
        pButton.IsSelect = true;
        string hPetType = string.Empty;
        // Role_A to Role_D pick Pony, Bunny, Puppy and Kitty, each closing the picker;
        // Role_Confirm swaps the think bubble for the download popup.
        switch (pButton.buttonId) {
            case GameButtonId.Role_A:
                InitPet(PetType.Pony);
                CloseSelectPetPopup();
                hPetType = "Pony";
                break;
            case GameButtonId.Role_B:
                InitPet(PetType.Bunny);
                CloseSelectPetPopup();
                hPetType = "Bunny";
                break;
            case GameButtonId.Role_C:
                InitPet(PetType.Puppy);
                CloseSelectPetPopup();
                hPetType = "Puppy";
                break;
            case GameButtonId.Role_D:
                InitPet(PetType.Kitty);
                CloseSelectPetPopup();
                hPetType = "Kitty";
                break;
            case GameButtonId.Role_Confirm:
                ClosePetThinkPopup();
                OpenShowDownloadPopup();
                break;
            default:
                break;
        }

        // A selection event is recorded only when a pet was picked.
        if (!string.IsNullOrEmpty(hPetType)) {
            PSDKCharacterSelectionId("pets", hPetType);
        }
    }

    private string GetResTextureNameByType(PetType pTargetPetType) {
        // Unknown pet types get an empty texture name.
        var hPetBgName = string.Empty;
        switch (pTargetPetType) {
            case PetType.Pony:
                hPetBgName = "game_pony_01";
                break;
            case PetType.Bunny:
                hPetBgName = "game_bunny_01";
                break;
            case PetType.Kitty:
                hPetBgName = "game_kitty_01";
                break;
            case PetType.Puppy:
                hPetBgName = "game_puppy_01";
                break;
            default:
                break;
        }
        return hPetBgName;
    }

    void PSDKPromoLink() {
        var petController = GamePetController.ShareController;
        var appUrl = petController.GetTargetPetAppUrl(petController.CurPetType);
        // Nothing is recorded when the current pet has no app link; the same rule holds for the
        // offer name in the three helpers below.
        if (string.IsNullOrEmpty(appUrl)) {
            return;
        }
        var controller = TallenorAdRewardController.SharedController;
        var foldName = "Promo_Link";
        // Each helper records one count in its folder, keyed by the event name with the link or
        // offer name as the value.
        var hDic = new Dictionary<string, string>();
        hDic.Add("Impression", appUrl);
        controller.ActivitiesNumberCount(foldName, hDic);
    }

    void PSDKPromoOfferImpression() {
        var petController = GamePetController.ShareController;
        string hOffer = petController.GetPetPromoOfferName(petController.CurPetType);
        if (string.IsNullOrEmpty(hOffer)) {
            return;
        }
        var controller = TallenorAdRewardController.SharedController;
        var foldName = "Promo_Offer";
        var hDic = new Dictionary<string, string>();
        hDic.Add("Impression", hOffer);
        controller.ActivitiesNumberCount(foldName, hDic);
    }

    void PSDKPromoOfferClose() {
        var petController = GamePetController.ShareController;
        string hOffer = petController.GetPetPromoOfferName(petController.CurPetType);
        if (string.IsNullOrEmpty(hOffer)) {
            return;
        }
        var controller = TallenorAdRewardController.SharedController;
        var foldName = "Promo_Offer";
        var hDic = new Dictionary<string, string>();
        hDic.Add("Close", hOffer);
        controller.ActivitiesNumberCount(foldName, hDic);
    }

    void PSDKPromoSuccess() {
        var petController = GamePetController.ShareController;
        string hOffer = petController.GetPetPromoOfferName(petController.CurPetType);
        if (string.IsNullOrEmpty(hOffer)) {
            return;
        }
        var controller = TallenorAdRewardController.SharedController;
        var foldName = "Promo_Success";
        var hDic = new Dictionary<string, string>();
        hDic.Add("Accepted", hOffer);
        controller.ActivitiesNumberCount(foldName, hDic);
    }
    #endregion

}
