/*
 * Runs the map scene. InitUI loads the background, wires every sprite button's click and press
 * events, greys out locked buildings, plays the appear transition, dresses the character and
 * subscribes to store events, and CleanUI undoes those subscriptions. After PlayStart, InitPopup
 * waits for the scene switch to finish, may show the rate-us popup, and only then sets mPlayStatus
 * to Play, which gates clicks, Back and touch. Each frame the scene counts idle time and, when the
 * mail bird is out and a message is waiting, flies the bird in; tapping it flies it out and shows
 * the message. Building buttons zoom the map toward themselves before switching scenes, and drag
 * and pinch pan and zoom the map within limits taken from the screen size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallenorPlay;
using RenreRia.SceneManagement;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

/// <summary>
/// Scene manager of game scene "map".<br/>
/// Cat  -  <b>Game/Global</b><br/>
/// Name -  <b>Scene Manager - Map</b>
/// </summary>
[AddComponentMenu("Game/Global/Scene Manager - Map")]
public class GameMapSceneManager : GameSceneManagerBase {
    #region Set
    public override RenreRia.SceneManagement.ITallenorSceneManagerController MainController {
        set {
            base.MainController = value;
            if (mGameMainController != null) {
            }
        }
    }

    /// <summary>
    /// Initializes the scene.
    /// </summary>
    protected override void Init() {
        base.Init();
        // InitUI and most handlers use mDressController and mData without null checks, so these
        // caches must be filled here before the UI is built.
        mDressController = TallenorDressController.SharedController;
        mData = GameData.SharedData;
    }

    /// <summary>
    /// Initializes the scene element types.
    /// </summary>
    protected override void InitSceneElementTypes() {
        base.InitSceneElementTypes();
        // The bitwise OR adds UI to the element types without clearing the flags the base class
        // already set.
        mOwnedSceneElementTypes |= SceneElementType.UI;
    }
    #endregion

    /// <summary>
    /// Starts at None, so clicks, Back and touch are refused until InitPopup sets Play.
    /// Animationing (zoom transition) and VerifyParentalGate (parental gate) also take the scene
    /// out of Play for a while.
    /// </summary>
    private PlayStatus mPlayStatus = PlayStatus.None;

    /// <summary>
    /// Initializes the UI.
    /// </summary>
    protected override void InitUI() {
        base.InitUI();
        Transform bgTransform = GameObject.Find("BackGround").transform;
        if (bgTransform != null) {
            // The background is replaced only if a device-matched texture loads. When it does, the
            // UV rect is reset to the whole image and the widget is sized to 1366 by 768, the same
            // 768 height that TransitionEnterScene uses as its vertical clamp.
            Texture backgroundTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(backgroundResourceName);
            if (backgroundTexture != null) {
                bgTransform.GetComponent<UITexture>().mainTexture = backgroundTexture;
                bgTransform.GetComponent<UITexture>().uvRect = new Rect(0, 0, 1, 1);
                bgTransform.GetComponent<UITexture>().SetDimensions(1366, 768);
            }
        }

        // The invitation controller is set up before the button loop, because the Map_Dance case
        // below assigns its parent object and subscribes to its label event.
        mInvitationController = GetComponent<GameInvitationController>();
        mInvitationController.Init();
        mInvitationController.onInvitationFinished += OnInvitationFinished;

        //获取buttons
        GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in buttons) {
            // The Dance building hosts the invitation UI, and when its remaining-time label
            // finishes the lock status is rebuilt. The For Parents button stays hidden until
            // OnSceneTransitionAppeared shows it.
            switch (button.buttonId) {
                case GameButtonId.Map_Dance:
                    mInvitationController.InvitationParentObject = button.gameObject;
                    mInvitationController.onRemainingLabelFinished += OnRemainingLabelFinished;
                    break;
                case GameButtonId.Main_ForParents:
                    mForParentsButton = button.GetComponent<GameUISpriteIDButton>();
                    mForParentsButton.gameObject.SetActive(false);
                    break;
            }
            // Every button, the two special ones included, gets the shared click and press
            // handlers. CleanUI searches the root again and removes the same pair.
            button.onWidgetClicked += OnSpriteButtonClicked;
            button.onWidgetPressed += OnSpriteButtonPressed;
        }

        // Runs after the handlers are attached and before the transition starts, so locked
        // buildings already look grey when the map appears.
        UpdateMapBuildingLockStatus();

        // The transition player's transform is also the map that gets zoomed and panned. Appear
        // later raises onUIAppeared, which shows the For Parents button and the invitation card.
        mSceneTransPlayer = mUiRootTrans.GetComponentInChildren<TallenorUITransitionPlayer>();
        if (mSceneTransPlayer != null) {
            mSceneTransPlayer.onUIAppeared += OnSceneTransitionAppeared;
            mSceneTransPlayer.Appear();
        }

        // The gesture limits are measured from the transition player at whatever scale it has now,
        // so mFingerGestureTrans must be set before InitFingerGesture runs.
        mFingerGestureTrans = mSceneTransPlayer.transform;
        InitFingerGesture();

        mCharacterRootTrans.gameObject.SetActive(true);
        if (mCharacterTrans != null) {
            mCharacterTrans.gameObject.SetActive(true);
            mDressController.SetDressCharacter(mCharacterTrans, mData.CharacterRootBoneName); //将换装的Texture、智能地点等信息赋予新载入的模型
            mDressController.UpdateStyleItems(false, false, true);                            //进入场景，先将衣服穿好
        }
        GameFaceController.SharedController.ChanceFaceType = GameFaceController.PlayStatus.UpDate;

        mStoreController.onStoreEvent += OnStoreProcessEvent;

        // InitMapScene waits for the scene switch transition and then switches off the character
        // animation player.
        StartCoroutine(InitMapScene());
    }

    private TallenorDressController mDressController;
    private GameData mData;

    private GameUISpriteIDButton mForParentsButton;

    private TallenorUITransitionPlayer mSceneTransPlayer;

    private GameInvitationController mInvitationController;

    /// <summary>
    /// Cleans the UI.
    /// </summary>
    protected override void CleanUI() {
        // Handlers are removed from the buttons found under the root at this moment, which mirrors
        // how InitUI found them.
        if (mUiRootTrans != null) {
            GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
            foreach (GameUISpriteIDButton button in buttons) {
                button.onWidgetClicked -= OnSpriteButtonClicked;
                button.onWidgetPressed -= OnSpriteButtonPressed;
            }
        }
        
        if (mCharacterRootTrans != null) {
            mCharacterRootTrans.gameObject.SetActive(false);
        }
        if (mCharacterTrans != null) {
            mCharacterTrans.gameObject.SetActive(false);
        }

        mStoreController.onStoreEvent -= OnStoreProcessEvent;

        mInvitationController.onRemainingLabelFinished -= OnRemainingLabelFinished;

        // Only the cached bird reference is dropped. ProcessSceneTapAfterBase fetches it again
        // from the mail controller on the next tap.
        if (mBirdGO != null) {
            mBirdGO = null;
        }

        // Textures under the UI root are released before the base class cleans up the rest of the
        // UI.
        CleanUIRootTextures();
        base.CleanUI();
    }
    [UnityEngine.Header("Scene")]
    public string backgroundResourceName = "princess_map_bg";

    /// <summary>
    /// Call this function when a scene will begin to interact with user.
    /// </summary>
    protected override void PlayStart() {
        base.PlayStart();
        // Starts the cover-and-map background music; the second argument is passed as true.
        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.CoverAndMap), true);

        GamePluginManager.ShareManager.ShowMoreApps(true);

        mGameMainController.ShowOrHideAppShelf(true);

        if (this.mCharacterAnimationPlayer != null) {
            this.mCharacterAnimationPlayer.enabled = false;
        }

        // A mail controller is created under birdAndMail only when no shared instance exists, so
        // coming back to the map reuses the existing one. PlayUpdate and CheckPhoneMessage read
        // ShareController every frame after this point.
        if(null == GameMailController.ShareController)
        {
            this.AddDynamicChildObject<GameMailController>(null, this.birdAndMail);
        }

        // Clicks and touch stay blocked until this coroutine sets mPlayStatus to Play at its end.
        StartCoroutine(InitPopup());
    }

    /// <summary>
    /// Polls once per frame until the scene switch transition is done, then waits another 0.3
    /// seconds, so the popup opens over a map that is already visible.
    /// </summary>
    private IEnumerator InitPopup() {
        while (!mGameMainController.SceneSwitchTransitionFinished) {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.3f);
        if (mData.canShowRateus) {
            // Blocks touch while the rate-us popup shows; OnRetausProcessFinished clears it.
            mInitPopupCanShow = true;

            // A new invitation is flagged only when all three hold: the daily present message has
            // not been shown, GroomDress is still locked, and isEnterThreeScene is set.
            if(!mData.nextDailyPresentMessageIsShowed && !mData.IsSceneAllowEnter(GameSceneId.GroomDress) && mData.isEnterThreeScene)
            {
                mData.NewInviation = true;
            }
            ShowRateus();
        }
        mPlayStatus = PlayStatus.Play;
    }
    /// <summary>
    /// Call every frame when the scene is in play.
    /// </summary>
    protected override void PlayUpdate() {
        base.PlayUpdate();
        
        // The idle timer moves forward only while the bird is Outing and the screen mask collider
        // is off. ProcessButtonClick and ShowBird set it back to zero.
        if (GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Outing && !GameMainController.SharedController.MainScreenMask.ColliderEnabled) {
            mOperationIntervalTime += Time.deltaTime;
        }
        // Once the threshold is passed, IdleTimeout is set and the notification is registered
        // again on every frame until something resets the timer.
        if (mOperationIntervalTime > mData.IdleTimeoutTime) {
            mData.IdleTimeout = true;
            GamePluginManager.ShareManager.RegisterNotification();
        }

        CheckPhoneMessage();
    }

    /// <summary>
    /// Call this function when a scene end to interact with user.
    /// </summary>
    protected override void PlayEnd() {
        // Setting None first makes the touch gates and ProcessButtonClick refuse input at once.
        // StopCoroutine by name can stop ShowBird only because CheckPhoneMessage starts it with
        // its string name.
        mPlayStatus = PlayStatus.None;

        mCharacterTrans.gameObject.SetActive(true);
        mCharacterAnimationPlayer.enabled = true;
        mData.IdleTimeout = false;
        StopCoroutine("ShowBird");

		// The bird prompt is optional, so it is hidden only when an object with the BridPrompt tag
		// and its component are both found.
		GameObject bridPromptObj = GameObject.FindWithTag("BridPrompt");
		if(bridPromptObj != null)
		{
			GameBridPrompt bridPromptCmp = bridPromptObj.GetComponent<GameBridPrompt>();
			if(bridPromptCmp != null)	bridPromptCmp.setPrompt(false);
		}
        base.PlayEnd();
    }

    /// <summary>
    /// ProcessBackEvent.
    /// </summary>
    /// <returns>Return ture if event is processed.</returns>
    public override bool ProcessBackEvent() {
        // Back is offered in this order: base class, play status, rate-us popup, bird animation,
        // invitation controller, and only then the tutorial and a return to Main. For example,
        // with the rate-us popup open, Back goes to the popup and the scene stays.
        if (base.ProcessBackEvent()) {
            return true;
        }
        if (mPlayStatus != PlayStatus.Play) {
            return false;
        }

        if (mRetausIsProcessing && mGameRetaus != null) {
            mGameRetaus.ProcessBackEvent();
            return true;
        }
        // While the bird animation plays, the back event is swallowed.
        if (GameMailController.ShareController.PlayStatus == GameMailController.BirdStatus.Playing) {
            return true;
        }
        if (mInvitationController != null && mInvitationController.ProcessBackEvent()) {
            return true;
        }

		// Hiding the tutorial leaves mTutorialClickedButtonId as None, so ShowFirstGameTutorial
		// takes no follow-up action, and the Main scene switch below still happens.
		if(mFirstGameTutorialIsProcessing)
		{
			HideFirstGameTutorial();
		}

        EnterGameScene(GameSceneId.Main);
        return true;
    }

    #region private implementation
    /// <summary>
    /// mLimitWidth and mLimitHeight hold the map's on-screen size in pixels at the scale it had in
    /// InitFingerGesture. mClampScaleX and mClampScaleY hold the scale at which that size fills the
    /// screen on each axis.
    /// </summary>
    private UnityEngine.Transform mFingerGestureTrans;
    private float mLimitWidth;
    private float mLimitHeight;
    private float mClampScaleX;
    private float mClampScaleY;
    /// <summary>
    /// Projects the map's lower-left and upper-right world corners to the screen to get its pixel
    /// size. For example, a map 1000 pixels wide on a 1500 pixel wide screen gives mClampScaleX =
    /// 1.5, so UpdateFingerGestureTransform never shrinks the map below 1.5 and no screen edge
    /// shows.
    /// </summary>
    private void InitFingerGesture() {
        Camera camera = NGUITools.FindCameraForLayer(mFingerGestureTrans.gameObject.layer);
        Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds(mFingerGestureTrans);

        Vector3 worldLeftBottom = new Vector3(mFingerGestureTrans.position.x - bound.size.x / 2, mFingerGestureTrans.position.y - bound.size.y / 2, 0);
        Vector3 screenLeftBottom = camera.WorldToScreenPoint(worldLeftBottom);

        Vector3 worldRightTop = new Vector3(mFingerGestureTrans.position.x + bound.size.x / 2, mFingerGestureTrans.position.y + bound.size.y / 2, 0);
        Vector3 screenRightTop = camera.WorldToScreenPoint(worldRightTop);
        mLimitWidth = screenRightTop.x - screenLeftBottom.x;
        mLimitHeight = screenRightTop.y - screenLeftBottom.y;

        mClampScaleX = Screen.width / mLimitWidth;
        mClampScaleY = Screen.height / mLimitHeight;
    }
    /// <summary>
    /// A locked building tints every sprite to 0.61 grey and stops its frame animation. An unlocked
    /// one sets the sprites back to white and turns the animation on again. Both branches expect a
    /// GameUIMapFrameAnimManager under the button.
    /// </summary>
    private void ShowLockFlag(GameUISpriteIDButton pButton, bool pShow) {
        if (pShow) {
            UISprite[] sprites = pButton.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < sprites.Length; i++) {
                sprites[i].color = new Color(0.61f, 0.61f, 0.61f);
            }
            pButton.transform.GetComponentInChildren<GameUIMapFrameAnimManager>().enabled = false;
        } else {
            pButton.GetComponent<UISprite>().color = new Color(1, 1, 1);
            UISprite[] sprites = pButton.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < sprites.Length; i++) {
                sprites[i].color = new Color(1, 1, 1);
            }
            // Restoring white on the root sprite and then on all children undoes the locked look;
            // GetComponentsInChildren includes the button's own sprite.
            pButton.transform.GetComponentInChildren<GameUIMapFrameAnimManager>().enabled = true;
        }
    }

    /// <summary>
    /// Processes the button click.
    /// </summary>
    /// <returns><c>true</c>, if button click was processed, <c>false</c> otherwise.</returns>
    /// <param name="pButton">P button.</param>
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {
        // processed starts true, so the listed cases skip the base class. The idle timer is reset
        // before the status check, so even a refused click counts as activity.
        bool processed = true;
        mOperationIntervalTime = 0;

        // Only None and Animationing are refused here. During VerifyParentalGate, AllowUITouch is
        // what blocks input.
        if (mPlayStatus == PlayStatus.None || mPlayStatus == PlayStatus.Animationing) {
            return false;
        }

        switch (pButton.ButtonId) {
            case GameButtonId.Map_PlayerChoose:
                EnterGameScene(GameSceneId.PlayerChoose);
                break;
            case GameButtonId.Map_SPA:
                // The scale is how far the map zooms toward this building before the scene
                // changes: 2.5 here, 3 for Makeup and Photo, 2.4 for PetHouse, and 2 for the
                // others.
                StartCoroutine(TransitionEnterScene(GameSceneId.Spa, pButton, Vector3.one * 2.5f));
                break;
            case GameButtonId.Map_Makeup:
                StartCoroutine(TransitionEnterScene(GameSceneId.Makeup, pButton, Vector3.one * 3));
                break;
            case GameButtonId.Map_Dressup:
                StartCoroutine(TransitionEnterScene(GameSceneId.Dress, pButton, Vector3.one * 2));
                break;
            case GameButtonId.Map_Dressup01:
                StartCoroutine(TransitionEnterScene(GameSceneId.Dress01, pButton, Vector3.one * 2));
                break;
            case GameButtonId.Map_Dance:
                StartCoroutine(TransitionEnterScene(GameSceneId.GroomDress, pButton, Vector3.one * 2));
                break;
            case GameButtonId.Map_Role:
                StartCoroutine(TransitionEnterScene(GameSceneId.Role, pButton, Vector3.one * 2));
                break;
            case GameButtonId.Map_Store: {
                    // The store is opened from inside the map, with no zoom transition and no
                    // scene change here.
                    StartCoroutine(mStoreController.UpdateProductInfosAndEnterStore(true));
                    break;
                }
            case GameButtonId.Map_Photo:
                StartCoroutine(TransitionEnterScene(GameSceneId.Photo, pButton, Vector3.one * 3));
                break;
			case GameButtonId.Map_PetHouse:
				StartCoroutine(TransitionEnterScene(GameSceneId.PetHouse, pButton, Vector3.one * 2.4f));
				break;
            case GameButtonId.Main_ForParents:
                StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.ShowForParents));
                // Records a count under "Map" with Clicks set to For_Parents, whatever the
                // parental gate decides.
                TallenorAdRewardController.SharedController.ActivitiesNumberCount("Map", new Dictionary<string, string>(1) { { "Clicks", "For_Parents" } });
                break;
            // Consumed without any action, so the base class never sees this button.
            case GameButtonId.Map_PhoneNews:
                break;
            default:
                processed = false;
                break;
        }
        if (!processed) {
            processed = base.ProcessButtonClick(pButton);
        }
        return processed;
    }

    protected override void EnterGameScene(GameSceneId pSceneId) {
        // If the first-invitation reminder is pending and the player goes anywhere except
        // GroomDress, FirstInvitationRemaind is saved before the scene switch.
        if (pSceneId != GameSceneId.GroomDress && this.mFirstInvitationRemindTagWaiting) {
            this.mData.FirstInvitationRemaind = true;
        }
        base.EnterGameScene(pSceneId);
    }
    /// <summary>
    /// The For Parents button is hidden first. When map gestures are not allowed, the zoom is
    /// skipped and the scene is entered at once.
    /// </summary>
    private IEnumerator TransitionEnterScene(GameSceneId pEnterSceneId, IGameUIButtonIdentifier pButton, Vector3 targetScale) {
        mForParentsButton.gameObject.SetActive(false);
        if(GamePluginManager.ShareManager.MapSceneAllowGesture)
        {
            mPlayStatus = PlayStatus.Animationing;
            float targetTime = 4;
            Vector3 targetPosition = Vector3.zero;
            if (pButton != null) {
                GameUISpriteIDButton buttonItem = (GameUISpriteIDButton)pButton;
                // The button's local position is multiplied by the negative target scale, so after
                // zooming the button sits near the centre. For example, a button at (200, -100)
                // with scale 2 gives (-400, 200). The y value is then clamped to ±384, half the
                // 768 background height. Photo and Makeup use a fixed y of 700, and GroomDress
                // adds 70 before clamping.
                targetPosition = buttonItem.transform.localPosition;
                targetPosition.Scale(targetScale * -1);
                float backgroundHeight = 768;
                if (pEnterSceneId == GameSceneId.Photo ||
                    pEnterSceneId == GameSceneId.Makeup)
                {
                    targetPosition.y = 700;
                }
                else if (pEnterSceneId == GameSceneId.GroomDress)
                {
                  targetPosition.y = Mathf.Clamp(targetPosition.y + 70, -backgroundHeight / 2, backgroundHeight / 2);
                }
                else
                {
                    targetPosition.y = Mathf.Clamp(targetPosition.y, -backgroundHeight / 2, backgroundHeight / 2);
                }
               
            }

            float passedTime = 0;
            // Each frame lerps from the current value with t = passedTime / 4, so t reaches 1
            // within four seconds and Lerp then returns the target exactly, which ends the loop.
            // Before that, Unity's approximate Vector3 comparison can end it earlier. Because the
            // lerp starts from the moving current value each time, the zoom eases out.
            while (mSceneTransPlayer.transform.localScale != targetScale) {
                passedTime += Time.deltaTime;
                mSceneTransPlayer.transform.localScale = Vector3.Lerp(mSceneTransPlayer.transform.localScale, targetScale, passedTime / targetTime);

                mSceneTransPlayer.transform.localPosition = Vector3.Lerp(mSceneTransPlayer.transform.localPosition, targetPosition, passedTime / targetTime);


                yield return new WaitForEndOfFrame();
            }
        }
        EnterGameScene(pEnterSceneId);

    }

    /// <summary>
    /// Ignored while the zoom is playing or the scene is not active. Each invitation button maps to
    /// one scene; Stage goes to Dress01, Home to Role and Go to GroomDress. Close has no scene and
    /// instead moves the first-invitation flags along. mPopupFinished is set whichever button was
    /// pressed.
    /// </summary>
    private void OnInvitationFinished(GameButtonId pButtonId) {
        if (mPlayStatus == PlayStatus.None || mPlayStatus == PlayStatus.Animationing) {
            return;
        }
        Debug.LogWarning("pButtonId : " + pButtonId);
        switch (pButtonId) {
            case GameButtonId.Invitation_Dressup:
                EnterGameScene(GameSceneId.Dress);
                break;
            case GameButtonId.Invitation_Makeup:
                EnterGameScene(GameSceneId.Makeup);
                break;
            case GameButtonId.Invitation_Photo:
                EnterGameScene(GameSceneId.Photo);
                break;
            case GameButtonId.Invitation_Stage:
                EnterGameScene(GameSceneId.Dress01);
                break;
            case GameButtonId.Invitation_SPA:
                EnterGameScene(GameSceneId.Spa);
                break;
            case GameButtonId.Invitation_Home:
                EnterGameScene(GameSceneId.Role);
                break;
            case GameButtonId.Invitation_Go:
                EnterGameScene(GameSceneId.GroomDress);
                break;
            case GameButtonId.Invitation_Pet:
                EnterGameScene(GameSceneId.PetHouse);
                break;
            case GameButtonId.Invitation_Close: {
                    // The first Close after the first invitation bird turns "showed" into
                    // "reminder waiting". A later Close while the reminder is waiting clears it.
                    if (this.mFirstInvitationShowed)
                    {
                        this.mFirstInvitationShowed = false;
                        this.mFirstInvitationRemindTagWaiting = true;
                    }
                    else if(this.mFirstInvitationRemindTagWaiting)	this.mFirstInvitationRemindTagWaiting = false;
                }
                break;
        }
        mPopupFinished = true;
    }
    /// <summary>
    /// A null action does nothing. While the gate is showing, the status is VerifyParentalGate,
    /// which blocks touch. If the gate is disabled, the action counts as verified straight away.
    /// The action runs only when verified, and the status goes back to Play in both cases.
    /// </summary>
    private IEnumerator VerifyParentalGateAndProcessAction(System.Action pAction) {
        if (pAction == null) {
            yield break;
        }
        mPlayStatus = PlayStatus.VerifyParentalGate;
        bool isVerifyed = !GamePluginManager.ShareManager.IsParentalGateEnabled;
        if (!isVerifyed) {
            yield return StartCoroutine(GamePluginManager.ShareManager.ShowParentalGate(delegate(bool pIsverified) {
                isVerifyed = pIsverified;
            }));
        }
        if (isVerifyed) {
            pAction();
        }
        mPlayStatus = PlayStatus.Play;
    }

    /// <summary>
    /// Every check must pass before the base rule is consulted: the scene is playing, the rate-us
    /// popup is closed, the screen mask collider is off, no first invitation is pending, and the
    /// bird is not flying out. AllowSceneTouch applies the same list.
    /// </summary>
    protected override bool AllowUITouch {
        get {
            if (mPlayStatus != PlayStatus.Play) {
                return false;
            }
            if (mInitPopupCanShow) {
                return false;
            }
            if (GameMainController.SharedController.MainScreenMask.ColliderEnabled) {
                return false;
            }
            if (mData.FirstInvitation) {
                return false;
            }
            if (mIsHideingBird) {
                return false;
            }
            return base.AllowUITouch;
        }
    }
    /// <summary>
    /// Raised when the appear transition finishes, so the For Parents button and the invitation
    /// card show only once the map is in place.
    /// </summary>
    private void OnSceneTransitionAppeared(TallenorUITransitionPlayer pPanel) {
        mForParentsButton.gameObject.SetActive(true);
        mInvitationController.ShowInvitationCardOrRemainTime();
    }
    private enum PlayStatus {
        None,
        Play,
        Animationing,
        VerifyParentalGate,
    }
    /// <summary>
    /// True only while playing, with no store product update in progress and no daily present being
    /// handled.
    /// </summary>
    private bool SceneIsIdling {
        get {
            if (mPlayStatus != PlayStatus.Play) {
                return false;
            }
            if (mStoreController.StoreProductInfoIsUpdating) {
                return false;
            }
            if (mInvitationController != null && mInvitationController.DailyPresentIsProcessing) {
                return false;
            }
            return true;
        }
    }
    #endregion

    #region Gesture
    protected override void InitSceneGestureTypes() {
        base.InitSceneGestureTypes();
        // Tap, drag and pinch are added on top of the base gesture types.
        mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;    // comment this line to disable all gestures.
    }
    protected override bool AllowSceneTouch {
        get {
            if (mPlayStatus != PlayStatus.Play) {
                return false;
            }
            if (mInitPopupCanShow) {
                return false;
            }
            if (GameMainController.SharedController.MainScreenMask.ColliderEnabled) {
                return false;
            }
            if (mData.FirstInvitation) {
                return false;
            }
            if (mIsHideingBird) {
                return false;
            }
            return base.AllowSceneTouch;
        }
    }

    /// <summary>
    /// Always returns false after its own handling, so a tap on the bird is not reported as
    /// consumed.
    /// </summary>
    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture) {
        Debug.LogWarning("ProcessSceneTapAfterBase 1");
        if (base.ProcessSceneTapAfterBase(pTapGesture)) {
            return true;
        }
        Debug.LogWarning("ProcessSceneTapAfterBase 2");

        // The bird object is fetched lazily from the mail controller, because CleanUI drops the
        // cached reference.
        if (mBirdGO == null) {
            mBirdGO = GameMailController.ShareController.birdAnim.gameObject;
        }
        Debug.LogWarning("mBirdGO : " + mBirdGO.gameObject.name);

        if (mBirdGO != null) {
            Camera camera = NGUITools.FindCameraForLayer(mBirdGO.layer);
            RaycastHit hit;
            Vector3 lineStart = camera.ScreenToWorldPoint((Vector3)pTapGesture.Position);
            lineStart.z = lineStart.z - 100.0f;
            Vector3 lineEnd = camera.ScreenToWorldPoint((Vector3)pTapGesture.Position);
            lineEnd.z = lineEnd.z + 100.0f;
            if (Physics.Linecast(lineStart, lineEnd, out hit) && hit.transform != null && hit.transform.gameObject == mBirdGO) {
                Debug.LogWarning("tap brid");
				if(mData.isFristTouchBrid)
				{
					mData.isFristTouchBrid = false;
					// PlayerPrefs stores 0 so the first-touch prompt stays off in later sessions;
					// the prompt object is then hidden.
					PlayerPrefs.SetInt("isFristTouchBrid",0);	//点击第一次游戏提示更短文件中保存的数据，下次进入游戏不会再显示了
					GameBridPrompt bridPrompt = GameObject.FindWithTag("BridPrompt").GetComponent<GameBridPrompt>();
                    bridPrompt.setPrompt(false);
				}
                StartCoroutine(HideBird());

            }
        }
        return false;
    }

    /// <summary>
    /// When gestures are disallowed or a popup is showing, the drag is still returned as handled,
    /// so the base class never gets it. Started stores the touch point, each Updated moves the map
    /// by the change since the previous update at its current scale, and Ended reports that the
    /// drag gesture was used.
    /// </summary>
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture) {
        if (base.ProcessSceneDragAfterBase(pDragGesture)) {
            return true;
        }

        if (!GamePluginManager.ShareManager.MapSceneAllowGesture) {
            return true;
        }

        if (mGameMainController.ScreenPopupIsShowing) {
            return true;
        }

        switch (pDragGesture.Phase) {
            case ContinuousGesturePhase.Started:
                mHitPointPos = (Vector3)pDragGesture.Position;
                break;
            case ContinuousGesturePhase.Updated:
                Vector3 currentHitPointPos = (Vector3)pDragGesture.Position;
                Vector3 offset = currentHitPointPos - mHitPointPos;
                mHitPointPos = currentHitPointPos;
                UpdateFingerGestureTransform(offset, mFingerGestureTrans.localScale.x);
                break;
            case ContinuousGesturePhase.Ended:
                mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
                break;
        }
        return true;
    }

    /// <summary>
    /// Pinch returns true in the same way as drag when gestures are not allowed.
    /// </summary>
    protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture) {
        if (base.ProcessScenePinchAfterBase(pPinchGesture)) {
            return true;
        }

        if (!GamePluginManager.ShareManager.MapSceneAllowGesture) {
            return true;
        }

        switch (pPinchGesture.Phase) {
            case ContinuousGesturePhase.Started:
                mHitPointPos = (Vector3)pPinchGesture.Position;
                break;
            case ContinuousGesturePhase.Updated:
                // The scale changes by 0.2% per delta unit and is clamped to 0.5 to 2. For
                // example, scale 1 with delta 50 gives 1.1. UpdateFingerGestureTransform then
                // raises it to the cover scale if needed.
                float scale = Mathf.Clamp(mFingerGestureTrans.localScale.x * (1 + pPinchGesture.Delta * 0.002f), 0.5f, 2);
                Vector3 currentHitPointPos = (Vector3)pPinchGesture.Position;
                Vector3 offset = currentHitPointPos - mHitPointPos;
                mHitPointPos = currentHitPointPos;
                // The map moves with the pinch centre, as with a drag.
                UpdateFingerGestureTransform(offset, scale);
                break;
            case ContinuousGesturePhase.Ended:
                mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Pinch);
                break;
        }
        return true;
    }
    /// <summary>
    /// The last touch position in screen space, shared by drag and pinch so that each update only
    /// applies the movement since the previous one.
    /// </summary>
    private Vector3 mHitPointPos;
    /// <summary>
    /// The scale is never allowed below the cover scales. The map's screen centre may move only
    /// ±(scaled size − screen size) / 2 from the screen centre. For example, on a 1000 pixel screen
    /// with mLimitWidth 800 and scale 1.5, the scaled width is 1200 and centre x stays within 400
    /// to 600. The position is worked out in screen space and converted back with the projected
    /// depth.
    /// </summary>
    private void UpdateFingerGestureTransform(Vector3 pOffset, float pScale) {
        Camera camera = NGUITools.FindCameraForLayer(mFingerGestureTrans.gameObject.layer);       
        float scale = Mathf.Max(pScale, mClampScaleX, mClampScaleY);

        float limitWidth = mLimitWidth * scale;
        float limitHeight = mLimitHeight * scale;

        Vector3 topLeft = new Vector3(Screen.width / 2 - (limitWidth - Screen.width) / 2, Screen.height / 2 - (limitHeight - Screen.height) / 2, 0);
        Vector3 bottomRight = new Vector3(Screen.width / 2 + (limitWidth - Screen.width) / 2, Screen.height / 2 + (limitHeight - Screen.height) / 2, 0);

        Vector3 screenPos = camera.WorldToScreenPoint(mFingerGestureTrans.position) + pOffset;
        screenPos.x = Mathf.Clamp(screenPos.x, topLeft.x, bottomRight.x);
        screenPos.y = Mathf.Clamp(screenPos.y, topLeft.y, bottomRight.y);
        
        mFingerGestureTrans.localScale = Vector3.one * scale;
        mFingerGestureTrans.position = camera.ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// With timeScale 0, Time.deltaTime and WaitForSeconds stop, so the idle timer, the zoom lerp
    /// and the timed waits pause while the app is out of focus.
    /// </summary>
    void OnApplicationFocus(bool hasFocus) {
        Debug.Log("OnApplicationFocus " + hasFocus);        
        if (hasFocus) {
            Time.timeScale = 1;
        } else {
            Time.timeScale = 0;
        }
    }
    #endregion

    #region Store
    /// <summary>
    /// Called when store process happened.
    /// </summary>
    /// <param name="pState">P state.</param>
    private void OnStoreProcessEvent(GameStoreController.EventState pState) {
        // Only a purchase or a restore refreshes the building locks and the invitation's
        // remaining-time label.
        if (pState == GameStoreController.EventState.BuySuccessful || pState == GameStoreController.EventState.Restored) {
            UpdateMapBuildingLockStatus();
            mInvitationController.UpdateRemainingTimeLabelStatus();
        }
    }

    public override void UpdateStoreProductItemPriceLabels() {
        base.UpdateStoreProductItemPriceLabels();
        // Updating prices reuses the purchase path, so locks and the remaining-time label refresh
        // at the same time.
        OnStoreProcessEvent(GameStoreController.EventState.BuySuccessful);
    }

    /// <summary>
    /// Makeup, Dressup and Store are always shown as unlocked. Photo, SPA, Dance and Dressup01
    /// follow IsSceneAllowEnter, and all other buttons are left as they are.
    /// </summary>
    private void UpdateMapBuildingLockStatus() {
        bool allowEnter = false;
        GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in buttons) {
            switch (button.buttonId) {
                case GameButtonId.Map_Makeup:
                case GameButtonId.Map_Dressup:
                case GameButtonId.Map_Store:
                    ShowLockFlag(button, false);
                    break;
                case GameButtonId.Map_Photo:
                    allowEnter = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Photo);
                    ShowLockFlag(button, !allowEnter);
                    break;
                case GameButtonId.Map_SPA:
                    allowEnter = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa);
                    ShowLockFlag(button, !allowEnter);
                    break;
                case GameButtonId.Map_Dance:
                    allowEnter = GameData.SharedData.IsSceneAllowEnter(GameSceneId.GroomDress);
                    ShowLockFlag(button, !allowEnter);
                    break;
                case GameButtonId.Map_Dressup01:
                    allowEnter = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Dress01);
                    ShowLockFlag(button, !allowEnter);
                    break;
            }
        }
    }

    private void OnRemainingLabelFinished() {
        UpdateMapBuildingLockStatus();
    }

    #endregion

    #region First Game Tutorial
    public GameObject firstGameTutorialPrefab;

    /// <summary>
    /// The guard flag stops a second copy from running. The coroutine builds the tutorial under the
    /// screen root, wires its buttons, and turns each button's sound on or off to match the music
    /// setting. It then turns on the mask collider, fades the screen to half black and polls until
    /// a tutorial button or Back clears the flag. After that it restores the mask, destroys the
    /// tutorial and acts on the button that was clicked.
    /// </summary>
    private IEnumerator ShowFirstGameTutorial() {
        if (mFirstGameTutorialIsProcessing) {
            yield break;
        }
        mFirstGameTutorialIsProcessing = true;
        GameObject selectFaceButton = null;
        GameObject phoneNewsButton = null;

        GameObject tutorialObj = TallenorGlobalDefs.AddChild(mGameMainController.ScreenRootTrans.gameObject, firstGameTutorialPrefab);
        GameUISpriteIDButton[] buttons = tutorialObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in buttons) {
            if (button.buttonId == GameButtonId.Map_Tutorial_SelectRole) {
                selectFaceButton = button.gameObject;
            } else if (button.buttonId == GameButtonId.Map_Tutorial_PhoneNews) {
                phoneNewsButton = button.gameObject;
            }
            button.onWidgetClicked += OnTutorialButtonClicked;
            button.onWidgetPressed += OnTutorialButtonPressed;
            UIPlaySound buttonSound = button.GetComponent<UIPlaySound>();
            if (buttonSound != null) {
                buttonSound.enabled = mMainController.MusicIsOn;
            }
        }

        // On the first game launch only one path is offered: select role if no bride is selected
        // yet, otherwise phone news.
        if (mData.isFristOpenGame) {
            if (!mData.IsSelectedBride) {
                phoneNewsButton.SetActive(false);
            } else {
                selectFaceButton.SetActive(false);
            }
        }

        mGameMainController.MainScreenMask.ColliderEnabled = true;
        // The mask is brought forward to z 0.01 while the tutorial shows, and its saved position
        // is put back afterwards.
        Vector3 savedScreenMaskPos = mGameMainController.MainScreenMask.transform.localPosition;
        mGameMainController.MainScreenMask.transform.localPosition = new Vector3(0, 0, 0.01f);


        mGameMainController.ScreenFadeMask(new Color(0.0f, 0.0f, 0.0f, 0.5f), 0.3f);

        while (mFirstGameTutorialIsProcessing) {
            yield return new WaitForEndOfFrame();
        }
        mGameMainController.ScreenFadeMask(Color.clear, 0.3f);
        mGameMainController.ScreenPopupIsShowing = false;

        mGameMainController.MainScreenMask.ColliderEnabled = false;
        mGameMainController.MainScreenMask.transform.localPosition = savedScreenMaskPos;

        Destroy(tutorialObj);
        tutorialObj = null;

        // None, left there when Back closes the tutorial, runs no follow-up action.
        switch (mTutorialClickedButtonId) {
            case GameButtonId.Map_Tutorial_SelectRole:
                EnterGameScene(GameSceneId.PlayerChoose);
                break;
            case GameButtonId.Map_Tutorial_PhoneNews:
                mInvitationController.ShowInvitationCardOrRemainTime();
                UpdateMapBuildingLockStatus();
                break;
        }
    }
    private void HideFirstGameTutorial() {
        mFirstGameTutorialIsProcessing = false;
    }
    private bool mFirstGameTutorialIsProcessing = false;
    /// <summary>
    /// Keeps None when the tutorial is closed with Back, so no action runs afterward.
    /// </summary>
    private GameButtonId mTutorialClickedButtonId = GameButtonId.None;

    private void OnTutorialButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton) {
        IGameUIButtonIdentifier button = (IGameUIButtonIdentifier)pButton;
        // Only the two tutorial buttons end the tutorial; any other id keeps it open.
        switch (button.ButtonId) {
            case GameButtonId.Map_Tutorial_SelectRole:
                mFirstGameTutorialIsProcessing = false;
                mTutorialClickedButtonId = button.ButtonId;
                break;
            case GameButtonId.Map_Tutorial_PhoneNews:
                mFirstGameTutorialIsProcessing = false;
                mTutorialClickedButtonId = button.ButtonId;
                break;
        }
    }
    private void OnTutorialButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown) {
        // The pressed look follows the touch state directly.
        pButton.Pressed = pIsDown;
    }


    #endregion

    #region Rateus
    /// <summary>
    /// The limit data is cleared before the popup is instantiated from resources.
    /// mRetausIsProcessing sends Back to the popup until it reports that it has finished.
    /// </summary>
    private void ShowRateus() {
        mData.ClearRateusLimitData();
        GameObject retausObj = Instantiate(Resources.Load("common_retaus")) as GameObject;
        if (retausObj != null) {
            mGameRetaus = retausObj.GetComponent<GameRetaus>();
            mGameRetaus.onRetausProcessFinished += OnRetausProcessFinished;
            mRetausIsProcessing = true;
        }
    }

    /// <summary>
    /// Clearing mInitPopupCanShow here is what gives touch back to the map after the rate-us popup
    /// closes.
    /// </summary>
    private void OnRetausProcessFinished() {
        mRetausIsProcessing = false;
        mInitPopupCanShow = false;
    }
    #endregion

    /// <summary>
    /// Set in InitPopup and cleared only in OnRetausProcessFinished, it blocks both UI and scene
    /// touch.
    /// </summary>
    private bool mInitPopupCanShow = false;
    private bool mRetausIsProcessing = false;
    private GameRetaus mGameRetaus;

    private GameObject mBirdGO;

    public GameObject birdAndMail;

	/// <summary>
	/// Seconds of idle time counted in PlayUpdate and compared with IdleTimeoutTime.
	/// </summary>
	private float mOperationIntervalTime;

    #region Phone message
    /// <summary>
    /// Does anything only while the bird is out, the screen mask collider is off and the scene is
    /// playing.
    /// </summary>
    public void CheckPhoneMessage() {
        if (GameMailController.ShareController.PlayStatus != GameMailController.BirdStatus.Outing) {
            return;
        }

        if (GameMainController.SharedController.MainScreenMask.ColliderEnabled) {
            return;
        }

        if (mPlayStatus != PlayStatus.Play) {
            return;
        }

        // FinishedInviation is read before and after HasNewMessage, so if that call changes it
        // from false to true the building locks are rebuilt.
        bool finished = mData.FinishedInviation;
        if (mData.HasNewMessage()) {
            if (!finished && mData.FinishedInviation) {
                UpdateMapBuildingLockStatus();
            }
            // This is started by string name so that PlayEnd can stop it. It runs every frame
            // while a message waits, and the mIsShowingBird guard keeps copies from stacking.
            StartCoroutine("ShowBird");
        }
    }

    /// <summary>
    /// Resets the idle timer and waits two extra seconds for the first invitation, then plays the
    /// bird's fly-in animation. For the first invitation the bird is flown out again at once;
    /// otherwise the first-touch prompt appears if it is still due.
    /// </summary>
    private IEnumerator ShowBird() {
        if (mIsShowingBird) {
            yield break;
        }
        mIsShowingBird = true;

        this.mOperationIntervalTime = 0;

        if (mData.FirstInvitation)
        {
            yield return new WaitForSeconds(2);
        }
        yield return StartCoroutine(GameMailController.ShareController.PlayInAnim());
        // The reminder is saved only when the first-invitation reminder is waiting and the idle
        // timeout has already fired.
        if (mFirstInvitationRemindTagWaiting && mData.IdleTimeout)
        {
            mData.FirstInvitationRemaind = true;
        }
        if (mData.FirstInvitation) {
            mFirstInvitationShowed = true;
            yield return StartCoroutine(HideBird());
        } else {
			if(mData.isFristTouchBrid)
			{
				GameBridPrompt bridPrompt = GameObject.FindWithTag("BridPrompt").GetComponent<GameBridPrompt>();
                bridPrompt.setPrompt(true);
			}
        }
        mIsShowingBird = false;
    }

    /// <summary>
    /// The guard flag keeps overlapping taps from starting a second fly-out. While it is set, both
    /// touch gates refuse input until the animation ends and the message is shown.
    /// </summary>
    private IEnumerator HideBird() {
        Debug.LogWarning("mIsHideingBird 1 : " + mIsHideingBird);
        if (mIsHideingBird) {
            yield break;
        }
        Debug.LogWarning("mIsHideingBird 2 : " + mIsHideingBird);
        if (mGameMainController.MusicIsOn) {
            // The sound plays only when music is on.
            NGUITools.PlaySound(Resources.Load("2.2", typeof(AudioClip)) as AudioClip);
        }

        mIsHideingBird = true;
        yield return StartCoroutine(GameMailController.ShareController.PlayOutAnim());
        mInvitationController.ShowMessage();
        mIsHideingBird = false;
    }

    /// <summary>
    /// Disables the character animation only after the scene switch transition finishes, since
    /// PlayEnd turns it back on.
    /// </summary>
    private IEnumerator InitMapScene() {
        while (!mGameMainController.SceneSwitchTransitionFinished) {
            yield return new WaitForEndOfFrame();
        }
        mCharacterAnimationPlayer.enabled = false;
    }


    /// <summary>
    /// mPopupFinished is set by OnInvitationFinished. mFirstInvitationShowed is set when the first
    /// invitation bird flies out automatically. Close turns it into
    /// mFirstInvitationRemindTagWaiting, which EnterGameScene and ShowBird use to save
    /// FirstInvitationRemaind.
    /// </summary>
    private bool mPopupFinished = false;
    private bool mFirstInvitationShowed = false;
    private bool mFirstInvitationRemindTagWaiting = false;
    #endregion
    #region Private Implementation Parts

    /// <summary>
    /// Guards ShowBird against running again while its fly-in is still playing.
    /// </summary>
    private bool mIsShowingBird = false;

    /// <summary>
    /// Guards HideBird and blocks UI and scene touch during the fly-out animation.
    /// </summary>
    private bool mIsHideingBird = false;

    #endregion

}
