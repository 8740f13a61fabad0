/*
 * Base behaviour for the game's scenes, built on the Tallenor scene manager. When the main
 * controller is assigned, it picks up the character, character root and scene root transforms; it
 * snapshots them and the camera so they can be restored later. It sends sprite-button clicks and
 * presses to overridable ProcessButtonClick/ProcessButtonPress switches, and refuses touch while
 * the scene is locked or store prices are updating. PlayStart runs a coroutine that decides
 * whether the scene is locked and, once the scene transition finishes, spawns a lock-mask prefab
 * whose finish callback either leaves for the map or unlocks the scene after a purchase.
 * PlayUpdate and PlayEnd start and end an analytics duration timer whose event name carries a
 * locked or unlocked suffix. It also tracks spawned children for bulk destruction, plays
 * idle-animation audio, builds mirrored background textures and sends analytics events.
 */
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using UnityEngine;

public abstract class GameSceneManagerBase : TallenorSceneManagerBase
{
    protected GameMainController mGameMainController;
    protected GameStoreController mStoreController;
    /// <summary>
    /// Lock mask currently on screen. While set, CheckCreateSceneLockMask will not start a second
    /// mask and ProcessBackEvent routes back presses to it; OnSceneLockMaskProcessFinished clears
    /// it.
    /// </summary>
    private GameSceneLockMask mGameSceneLockMask;
    /// <summary>
    /// After PlayUpdate or PlayEnd this holds the analytics event name, i.e. the base name from
    /// GameData.SharedData.mSceneName plus "_duration_locked" or "_duration_unlocked", not the raw
    /// scene name.
    /// </summary>
    public string mSceneName;

    /// <summary>
    /// Keys the lock check, the event-name lookup and the rate-us list, so it should be set before
    /// PlayStart, where ShouldLockScene first reads it.
    /// </summary>
    public GameSceneId SceneId
    {
        get;
        set;
    }

    /// <summary>
    /// The base setter stores the value first. Only when it is a GameMainController are the
    /// character root, character and scene root transforms copied and the idle animation player
    /// fetched from the character. The store controller is taken from the shared instance whatever
    /// value was passed, including null.
    /// </summary>
    public override RenreRia.SceneManagement.ITallenorSceneManagerController MainController
    {
        set
        {
            base.MainController = value;
            if (mMainController != null)
            {
                if (mMainController is GameMainController)
                {
                    mGameMainController = (GameMainController)mMainController;
                    mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
                    mCharacterTrans = mGameMainController.SceneCharacterTrans;
                    mSceneRootTrans = mGameMainController.SceneRootTrans;
                    if (mCharacterTrans != null)
                    {
                        mCharacterAnimationPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
                    }
                }
            }
            mStoreController = GameStoreController.SharedController;
        }
    }
    /// <summary>
    /// Resets the one-shot timer guard and the lock flag so a replayed scene restarts its duration
    /// timer and counts as unlocked until CheckCreateSceneLockMask decides.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        mRecordedActivitiesTimeCount = false;
        mSceneIsLocking = false;
    }
    protected override void Clean()
    {
        // Tracked dynamic children are destroyed before the base cleanup runs.
        CleanDynamicChildObjects();
        base.Clean();
    }
    protected override void CleanUI()
    {
        base.CleanUI();
    }
    /// <summary>
    /// Unloads the atlas texture of each UISprite under the UI root; sprites that share an atlas
    /// reach Resources.UnloadAsset with the same texture, and the sprites keep their atlas
    /// references.
    /// </summary>
    public void CleanUIRootTextures()
    {
        if (mUiRootTrans != null)
        {
            UISprite[] sprites = mUiRootTrans.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < sprites.Length; i++)
            {
                if (sprites[i].atlas != null && sprites[i].atlas.texture != null)
                {
                    Resources.UnloadAsset(sprites[i].atlas.texture);
                }
            }
            sprites = null;
        }
    }
    /// <summary>
    /// Checked first by all four button handlers, so no button reacts while the scene is locked or
    /// the store is refreshing product info.
    /// </summary>
    protected virtual bool AllowUITouch
    {
        get
        {
            if (mSceneIsLocking)
            {
                return false;
            }
            return !mStoreController.StoreProductInfoIsUpdating;
        }
    }
    protected override bool AllowSceneTouch
    {
        get
        {
            if (mSceneIsLocking)
            {
                return false;
            }
            return base.AllowSceneTouch;
        }
    }

    /// <summary>
    /// The scene counts as locked when GameData refuses entry; read at the start of
    /// CheckCreateSceneLockMask and again after a mini-store purchase to see whether the scene has
    /// opened.
    /// </summary>
    protected virtual bool ShouldLockScene
    {
        get
        {
            return !GameData.SharedData.IsSceneAllowEnter(SceneId);
        }
    }

    protected virtual bool SceneIsLocking
    {
        get
        {
            return mSceneIsLocking;
        }
    }

    protected Transform mCharacterRootTrans;
    protected Transform mCharacterTrans;
    protected Transform mSceneRootTrans;
    protected TallenorRoleIdleAnimationPlayer mCharacterAnimationPlayer;
    /// <summary>
    /// Local-space snapshot written by RecordInitSceneInfos and applied by ResumeInitSceneInfos; a
    /// transform that was null at record time leaves its fields at their defaults.
    /// </summary>
    private Vector3 mCharacterRootOriginPos;
    private Vector3 mCharacterRootOriginScale;
    private Quaternion mCharacterRootOriginRotation;

    private Vector3 mCharacterOriginPos;
    private Vector3 mCharacterOriginScale;
    private Quaternion mCharacterOriginRotation;

    private Vector3 mMainCameraOriginPos;
    private Vector3 mMainCameraOriginScale;
    private Quaternion mMainCameraOriginRotation;

    /// <summary>
    /// Set from ShouldLockScene at the start of CheckCreateSceneLockMask, cleared by Init and by a
    /// purchase that unlocks the scene; it also picks the timer suffix.
    /// </summary>
    protected bool mSceneIsLocking;
    /// <summary>
    /// Records after the base call, while ResumeInitSceneInfos restores before calling the base, so
    /// the two mirror each other.
    /// </summary>
    protected override void RecordInitSceneInfos()
    {
        base.RecordInitSceneInfos();
        if (mCharacterRootTrans != null)
        {
            mCharacterRootOriginPos = mCharacterRootTrans.localPosition;
            mCharacterRootOriginScale = mCharacterRootTrans.localScale;
            mCharacterRootOriginRotation = mCharacterRootTrans.localRotation;
        }

        if (mCharacterTrans != null)
        {
            mCharacterOriginPos = mCharacterTrans.localPosition;
            mCharacterOriginScale = mCharacterTrans.localScale;
            mCharacterOriginRotation = mCharacterTrans.localRotation;
        }

        if (mMainCamera != null)
        {
            mMainCameraOriginPos = mMainCamera.transform.localPosition;
            mMainCameraOriginScale = mMainCamera.transform.localScale;
            mMainCameraOriginRotation = mMainCamera.transform.localRotation;
        }
    }
    protected override void ResumeInitSceneInfos()
    {
        if (mCharacterRootTrans != null)
        {
            mCharacterRootTrans.localPosition = mCharacterRootOriginPos;
            mCharacterRootTrans.localScale = mCharacterRootOriginScale;
            mCharacterRootTrans.localRotation = mCharacterRootOriginRotation;
        }

        if (mCharacterTrans != null)
        {
            mCharacterTrans.localPosition = mCharacterOriginPos;
            mCharacterTrans.localScale = mCharacterOriginScale;
            mCharacterTrans.localRotation = mCharacterOriginRotation;

        }
        if (mMainCamera != null)
        {
            mMainCamera.transform.localPosition = mMainCameraOriginPos;
            mMainCamera.transform.localScale = mMainCameraOriginScale;
            mMainCamera.transform.localRotation = mMainCameraOriginRotation;
        }

        base.ResumeInitSceneInfos();
    }

    /// <summary>
    /// Buttons that do not implement IGameUIButtonIdentifier are ignored here, so only identified
    /// buttons reach ProcessButtonClick.
    /// </summary>
    protected virtual void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        if (!AllowUITouch)
        {
            return;
        }
        if (pButton is IGameUIButtonIdentifier)
        {
            ProcessButtonClick((IGameUIButtonIdentifier)pButton);
        }
    }

    protected virtual void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        if (!AllowUITouch)
        {
            return;
        }
        if (pButton is IGameUIButtonIdentifier)
        {
            ProcessButtonPress((IGameUIButtonIdentifier)pButton, pIsDown);
        }
        // The pressed visual is updated after dispatch, and not at all while touch is refused.
        pButton.Pressed = pIsDown;
    }

    protected virtual void OnSwitchSpriteButtonClicked(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton)
    {
        if (!AllowUITouch)
        {
            return;
        }
        if (pButton is IGameUIButtonIdentifier)
        {
            ProcessButtonClick((IGameUIButtonIdentifier)pButton);
        }
    }

    /// <summary>
    /// Unlike the plain sprite button, a switch button's press is not dispatched to
    /// ProcessButtonPress; only its pressed visual changes.
    /// </summary>
    protected virtual void OnSwitchSpriteButtonPressed(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton, bool pIsDown)
    {
        if (!AllowUITouch)
        {
            return;
        }
        pButton.Pressed = pIsDown;
    }

    /// <summary>
    /// Returns true when the id was handled here, so overrides can call this first and handle their
    /// own ids when it returns false. Map logs Back_to_Map before leaving, and Store starts a
    /// coroutine that refreshes product info before opening the store.
    /// </summary>
    protected virtual bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool processed = true;
        switch (pButton.ButtonId)
        {
            case GameButtonId.Common_Home:
                EnterGameScene(GameSceneId.Main);
                break;
            case GameButtonId.Common_Map:
                PSDKBackToMapFromScene();
                EnterGameScene(GameSceneId.Map);
                break;
            case GameButtonId.Common_Store:
                StartCoroutine(mStoreController.UpdateProductInfosAndEnterStore(true));
                break;
            case GameButtonId.Common_Music:
                mMainController.MusicIsOn = !mMainController.MusicIsOn;
                
                // MusicIsOn is read after the flip, so the new state is logged; e.g. turning music
                // off in Main sends "Cover_Page" with Clicks=Sound_Off, while any other scene
                // reports "Map".
                TallenorAdRewardController.SharedController.ActivitiesNumberCount(SceneId == GameSceneId.Main ? "Cover_Page" : "Map", new Dictionary<string, string> { { "Clicks", (mMainController.MusicIsOn ? "Sound_On" : "Sound_Off") } });
                break;
            default:
                processed = false;
                break;
        }
        return processed;
    }
    public virtual void UpdateStoreProductItemPriceLabels()
    {
        mStoreController.UpdateStoreProductItemPriceLabels();
    }
    /// <summary>
    /// The base has no cases and always returns false; overrides add the ids they care about.
    /// </summary>
    protected virtual bool ProcessButtonPress(IGameUIButtonIdentifier pButton, bool pIsPressDown)
    {
        bool processed = true;
        switch (pButton.ButtonId)
        {
            default:
                processed = false;
                break;
        }

        return processed;
    }
    protected bool IsUIButtonClick { get; set; }

    /// <summary>
    /// The back event goes to the first handler that consumes it, with true meaning consumed. On
    /// Android PSDK gets it first. During an unfinished scene transition it is swallowed. An open
    /// lock mask is next, then the store, and only then the base.
    /// </summary>
    public override bool ProcessBackEvent()
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            if (PSDKMgr.Instance.OnBackPressed())
            {
                return true;
            }
        }
        if (!mGameMainController.SceneSwitchTransitionFinished)
        {
            return true;
        }
        if (mGameSceneLockMask != null && mGameSceneLockMask.SceneLockMaskIsProcessing)
        {
            mGameSceneLockMask.ProcessBackEvent();
            return true;
        }
		if (GameStoreController.SharedController.ProcessBackEvent()) {
			return true;
		}

        return base.ProcessBackEvent();
    }

    protected override void PlayStart()
    {
        base.PlayStart();
        // The coroutine sets mSceneIsLocking before its first yield, so the flag is already known
        // when StartCoroutine returns.
        StartCoroutine(CheckCreateSceneLockMask());
    }
    /// <summary>
    /// One-shot guard so the duration timer starts on the first PlayUpdate only; Init clears it.
    /// </summary>
    bool mRecordedActivitiesTimeCount;

    /// <summary>
    /// The timer starts in the first update rather than in PlayStart; the suffix comes from
    /// mSceneIsLocking, which PlayStart has already set. For example, if the lookup gives "Salon"
    /// for a locked scene, the event is "Salon_duration_locked". Scenes with no entry or an empty
    /// name start no timer.
    /// </summary>
    protected override void PlayUpdate()
    {
        base.PlayUpdate();
        if (!mRecordedActivitiesTimeCount)
        {
            mRecordedActivitiesTimeCount = true;
            if (GameData.SharedData.mSceneName.ContainsKey(SceneId))
            {
                mSceneName = GameData.SharedData.mSceneName[SceneId];
                if (!string.IsNullOrEmpty(mSceneName))
                {
                    if (mSceneIsLocking)
                    {
                        mSceneName += "_duration_locked";
                    }
                    else
                    {
                        mSceneName += "_duration_unlocked";
                    }
                    TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(mSceneName);
                }
            }
        }
    }
    /// <summary>
    /// Hides the app shelf and pet, then ends the duration timer using the same suffix rule. If a
    /// purchase unlocked the scene, OnSceneLockMaskProcessFinished has already swapped the timer to
    /// the unlocked name, and mSceneIsLocking is false here, so that unlocked name is the one
    /// ended.
    /// </summary>
    protected override void PlayEnd()
    {
        base.PlayEnd();
        GameMainController.SharedController.ShowOrHideAppShelf(false);
        GamePetController.ShareController.SetPetActive(false);
        
        if (GameData.SharedData.mSceneName.ContainsKey(SceneId))
        {
            mSceneName = GameData.SharedData.mSceneName[SceneId];
            if (mSceneName != string.Empty)
            {
                if (mSceneIsLocking)
                {
                    mSceneName += "_duration_locked";
                }
                else
                {
                    mSceneName += "_duration_unlocked";
                }
                TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(mSceneName);
            }
        }
        // Adds the scene to the rate-us list unless it is Main, Map, GroomDress or Wedding or is
        // not released for entry; the Contains check keeps each scene in the list once.
        if (SceneId != GameSceneId.Main && SceneId != GameSceneId.Map && SceneId != GameSceneId.GroomDress
            && SceneId != GameSceneId.Wedding && GameData.SharedData.IsSceneReleasedAllowEnter(SceneId) 
            && !GameData.SharedData.RateusSceneList.Contains(SceneId))
        {
            GameData.SharedData.RateusSceneList.Add(SceneId);
        }
    }

    /// <summary>
    /// Returns at once if the scene is unlocked or a mask already exists. Otherwise it waits frame
    /// by frame for the scene transition, then loops every frame until mIsNeedCreatLockMask is
    /// cleared, creating a mask whenever the scene is still closed and mNoLock is false. Because
    /// the finish callback resets mNoLock without always ending the loop, a mask closed while the
    /// scene stays locked is replaced by a new one on the next frame.
    /// </summary>
    protected virtual IEnumerator CheckCreateSceneLockMask()
    {
        mSceneIsLocking = ShouldLockScene;
        if (!mSceneIsLocking)
        {
            yield break;
        }
        if (mGameSceneLockMask != null)
        {
            yield break;
        }
        while (!mGameMainController.SceneSwitchTransitionFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        mIsNeedCreatLockMask = true;
        while (mIsNeedCreatLockMask)
        {
            if (!GameData.SharedData.IsSceneAllowEnter(SceneId) && !mNoLock)
            {
                // Flagged before instantiation so only one mask exists while the loop keeps
                // running.
                mNoLock = true;
                GameObject sceneLockMaskObject = Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
                if (sceneLockMaskObject != null)
                {
                    mGameSceneLockMask = sceneLockMaskObject.GetComponent<GameSceneLockMask>();
                    mGameSceneLockMask.OwenerSceneId = SceneId;
                    // Subscribing here is what lets the mask report its closing button back to
                    // this scene.
                    mGameSceneLockMask.onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Resources path of the lock mask prefab; a subclass can replace it before PlayStart.
    /// </summary>
    protected string sceneLockMaskObjectPrefabName = "common_scene_lock_mask";


    /// <summary>
    /// Invoked by the mask with the button that closed it; the reference is dropped and an asset
    /// cleanup requested first. Map ends the lock loop and leaves; a purchase ends it only when the
    /// scene is now enterable. Any other id leaves the loop running, so resetting mNoLock at the
    /// end makes a fresh mask appear if the scene is still locked.
    /// </summary>
    protected virtual void OnSceneLockMaskProcessFinished(GameButtonId pButtonId)
    {
        mGameSceneLockMask = null;
        mGameMainController.RequestCleanAssets();
        switch (pButtonId)
        {
            case GameButtonId.Common_Map:

                // The first-time flag is cleared in memory and persisted to PlayerPrefs so this
                // branch runs once across sessions.
                if (GameData.SharedData.isFristLockGroomScene && GameData.SharedData.isFristOpenInvitation)
                {
                    GameData.SharedData.FirstFromCover = true;
                    GameData.SharedData.isFristLockGroomScene = false;
                    PlayerPrefs.SetInt("isFristLockGroomScene", 0);
                }
                mIsNeedCreatLockMask = false;
                EnterGameScene(GameSceneId.Map);
                break;
            case GameButtonId.Store_Mini_BuySucceed:
                if (!ShouldLockScene)
                {
                    mSceneIsLocking = false;
                    mIsNeedCreatLockMask = false;
                    mSceneName = GameData.SharedData.mSceneName[SceneId];
                    if (mSceneName != string.Empty)
                    {
                        // Swaps timers on unlock: the locked-duration event is ended and an
                        // unlocked-duration event started, so PlayEnd later closes the unlocked
                        // one.
                        mSceneName = GameData.SharedData.mSceneName[SceneId] + "_duration_locked";
                        TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(mSceneName);
                        mSceneName = GameData.SharedData.mSceneName[SceneId] + "_duration_unlocked";
                        TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(mSceneName);
                    }
                }
                break;
        }
        mNoLock = false;
    }

    /// <summary>
    /// Announces the next scene to the main controller, then runs PlayEnd so the duration timer
    /// ends and rate-us bookkeeping happens before the switch.
    /// </summary>
    protected virtual void EnterGameScene(GameSceneId pSceneId)
    {
        GameMainController.SharedController.WillSwitchNextScene(pSceneId);
        PlayEnd();
    }

    /// <summary>
    /// Created lazily; it holds only roots made by AddDynamicChildObject.
    /// </summary>
    private List<GameObject> mDynamicGenerateObjects;
    /// <summary>
    /// Adds a child under pParent, tracks that root GameObject and returns the first T found on it
    /// or its children, which may be null. It is the root, not the component, that
    /// RemoveDynamicChildObject and CleanDynamicChildObjects destroy.
    /// </summary>
    protected T AddDynamicChildObject<T>(GameObject pParent, GameObject pPrefab = null) where T : Component
    {
        if (mDynamicGenerateObjects == null)
        {
            mDynamicGenerateObjects = new List<GameObject>();
        }

        GameObject go = TallenorGlobalDefs.AddChild(pParent, null, pPrefab);
        mDynamicGenerateObjects.Add(go);

        return go.GetComponentInChildren<T>();
    }
    /// <summary>
    /// Destroys only tracked objects; null or untracked arguments are ignored and stay alive.
    /// </summary>
    protected void RemoveDynamicChildObject(GameObject pObject)
    {
        if (pObject == null)
        {
            return;
        }
        if (mDynamicGenerateObjects == null)
        {
            return;
        }
        if (!mDynamicGenerateObjects.Contains(pObject))
        {
            return;
        }

        mDynamicGenerateObjects.Remove(pObject);

        Destroy(pObject);
    }
    /// <summary>
    /// Destroys every tracked root and empties the list; Clean calls it before the base cleanup.
    /// </summary>
    protected void CleanDynamicChildObjects()
    {
        if (mDynamicGenerateObjects == null)
        {
            return;
        }

        foreach (GameObject go in mDynamicGenerateObjects)
        {
            Destroy(go);
        }

        mDynamicGenerateObjects.Clear();

    }
    public GameObject sceneLeftMirrorBackgroundPrefab;
    public GameObject sceneRightMirrorBackgroundPrefab;

    /// <summary>
    /// Stays silent while music is off and lazily adds an AudioSource with playOnAwake disabled.
    /// When the same clip is loaded, it returns early only if both the source and the request loop.
    /// In every other case execution reaches the reload below, which unloads the old clip, loads
    /// the named one and plays it with the requested loop flag.
    /// </summary>
    public void PlayAudio(TallenorRoleIdleAnimAudioData pAudioData)
    {
        if (!TallenorGlobalDefs.Settings_MusicIsOn)
        {
            return;
        }

        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
            GetComponent<AudioSource>().playOnAwake = false;
        }
        if (GetComponent<AudioSource>() == null || pAudioData == null || !GetComponent<AudioSource>().enabled)
        {
            return;
        }

        if (string.IsNullOrEmpty(pAudioData.AudioResourceName))
        {
            return;
        }

        if (GetComponent<AudioSource>().clip != null && GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName)
        {
            if (GetComponent<AudioSource>().loop && pAudioData.AudioIsLoop)
            {
                return;
            }
            if (GetComponent<AudioSource>().loop)
            {
                GetComponent<AudioSource>().loop = false;
            }
            else
            {
                GetComponent<AudioSource>().loop = true;
                if (!GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().Play();
                }
            }
        }

        if (GetComponent<AudioSource>().clip != null)
        {
            Resources.UnloadAsset(GetComponent<AudioSource>().clip);
            GetComponent<AudioSource>().clip = null;
        }
        AudioClip audioClip = Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip)) as AudioClip;
        // If loading fails the source is left with no clip, since the previous one was already
        // unloaded.
        if (audioClip == null)
        {
            return;
        }
        GetComponent<AudioSource>().clip = audioClip;
        GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Stops only a playing source whose clip name matches the request, then unloads that clip so
    /// the next PlayAudio loads it again.
    /// </summary>
    public void StopAudio(TallenorRoleIdleAnimAudioData pAudioData)
    {
        if (GetComponent<AudioSource>() == null || pAudioData == null)
        {
            return;
        }

        if (!GetComponent<AudioSource>().isPlaying)
        {
            return;
        }

        if (string.IsNullOrEmpty(pAudioData.AudioResourceName))
        {
            return;
        }

        if (GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName)
        {
            GetComponent<AudioSource>().Stop();
            Resources.UnloadAsset(GetComponent<AudioSource>().clip);
            GetComponent<AudioSource>().clip = null;
        }
    }

    /// <summary>
    /// Adds the left or right mirror prefab under the background root. It returns null if the
    /// prefab is missing, creation fails or the object has no UITexture. The widget is 2 by 2, so
    /// halving the x scale makes it span pScale.x. For example, pScale (1024,768,1) on the right
    /// becomes x = -1024 (mirrored), localScale (-512,768,1) and, once a texture loads, local x =
    /// -1024 * -0.5 = 512; the left gives 512 and -512.
    /// </summary>
    protected UITexture GenerateMirrorBackgroundUiTexture(Vector3 pScale, int pDepth = 0, bool pLeft = true, string pTextureResName = null)
    {
        GameObject backgroundPrefab = pLeft ? sceneLeftMirrorBackgroundPrefab : sceneRightMirrorBackgroundPrefab;
        if (backgroundPrefab == null)
        {
            return null;
        }
        GameObject go = TallenorGlobalDefs.AddChild(mBackgroundRootTrans.gameObject, backgroundPrefab);
        if (!go)
        {
            return null;
        }
        pScale.x *= pLeft ? 1f : -1f;
        go.transform.localScale = new Vector3(pScale.x / 2f, pScale.y, pScale.z);
        UITexture uiTexture = go.GetComponent<UITexture>();
        if (!uiTexture)
        {
            return null;
        }
        uiTexture.mainTexture = null;
        uiTexture.depth = pDepth;
        uiTexture.width = 2;
        uiTexture.height = 2;
        if (!string.IsNullOrEmpty(pTextureResName))
        {
            // The texture is loaded through the device-matching loader; without a name or a loaded
            // texture the widget stays blank and unpositioned.
            Texture tex = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(pTextureResName);
            if (tex != null)
            {
                uiTexture.mainTexture = tex;
                TallenorGlobalDefs.NormalizeUITextureUVRect(uiTexture, false);

                float positionX = (pScale.x / 1f) * (-0.5f);
                uiTexture.transform.localPosition = new Vector3(positionX, 0f, 0f);
            }
        }

        return uiTexture;
    }
    /// <summary>
    /// Detaches textures and atlases from every widget under pGo without unloading the assets; pGo
    /// must not be null.
    /// </summary>
    protected void CleanObjectTextures(GameObject pGo)
    {
        UITexture[] textures = pGo.GetComponentsInChildren<UITexture>();
        UISprite[] sprites = pGo.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < textures.Length; i++)
        {
            textures[i].mainTexture = null;
        }
        for (int j = 0; j < sprites.Length; j++)
        {
            sprites[j].atlas = null;
        }
    }

    protected void SetSkinnedMeshRendererMainTextureColor(Transform pParentTrans, string pNodeName, Color pColor)
    {
        if (pParentTrans == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(pNodeName))
        {
            return;
        }

        // FindChild searches below pParentTrans by name or slash-separated path, not the whole
        // hierarchy.
        Transform node = pParentTrans.FindChild(pNodeName);

        if (node != null)
        {
            SkinnedMeshRenderer smr = node.GetComponentInChildren<SkinnedMeshRenderer>();
            if (smr != null)
            {
                // Reading Renderer.material gives this renderer its own material instance, so only
                // this mesh is tinted.
                smr.material.color = pColor;
            }
        }
    }

    protected void PSDKAnimationScene(string pValName)
    {
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		// An empty step name sends no event.
		if (string.IsNullOrEmpty (pValName)) {
			return;
		}
        parameters.Add("Steps", pValName);
        
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Animation_Scene", parameters);
    }
    protected void PSDKDoneFromScene()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("From_Scene", GameMainController.SharedController.CurSceneName);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Done", parameters);
    }

    /// <summary>
    /// An optional prefix is joined with an underscore, e.g. pName "Back" in scene "Salon" reports
    /// From_Scene "Back_Salon"; an empty pName reports just the scene name.
    /// </summary>
    protected void PSDKBackToMapFromScene(string pName = "")
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        var prefix = string.IsNullOrEmpty(pName) ? string.Empty : pName + "_";
        parameters.Add("From_Scene", prefix + GameMainController.SharedController.CurSceneName);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Back_to_Map", parameters);
    }

    /// <summary>
    /// The three Character_Selection helpers use the category as the key, with "Open", "Close" or
    /// the chosen id as its value.
    /// </summary>
    protected void PSDKCharacterSelectionOpen(string pCategory)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(pCategory, "Open");
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Character_Selection", parameters);
    }
    protected void PSDKCharacterSelectionId(string pCategory, string pId)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(pCategory, pId);
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Character_Selection", parameters);
    }

    protected void PSDKCharacterSelectionClose(string pCategory)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(pCategory, "Close");
        TallenorAdRewardController.SharedController.ActivitiesNumberCount("Character_Selection", parameters);
    }
    /// <summary>
    /// mIsNeedCreatLockMask keeps the lock coroutine's loop alive; mNoLock marks a mask that has
    /// been created and has not yet reported finishing.
    /// </summary>
    private bool mIsNeedCreatLockMask;
    private bool mNoLock;
}
