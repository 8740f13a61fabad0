/*
 * Runs a dress-up scene in steps. For each step it gathers the compatible icon items for that
 * step's UI categories, shows them as category buttons and icon buttons in two transition-driven
 * panels, and lets the player tap icons to add or remove style items on the character. PlayUpdate
 * acts as a small state machine on mPlayStatus: clicks and step switches set a prepare status, and
 * each frame it waits until assets and panel transitions are ready before rebuilding or applying,
 * then returns to DressPlay. Drag and pinch gestures rotate the character or move and scale the
 * content root, and FitToBackgroundEdges keeps that root within screen rows measured once in
 * InitBackground. Moving past the last step or before the first hands off to another scene and
 * calls PlayEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;

public class GameSeniorDressSceneManager : GameSceneManagerBase
{
  public override ITallenorSceneManagerController MainController
  {
    set
    {
      // Only the setter is overridden, and it just forwards to the base; reads go to the base
      // getter unchanged.
      base.MainController = value;
    }
  }

  /// <summary>
  /// Runs the base init first, then caches the shared dress controller, asset manager, game data
  /// and score manager, which IsSceneReadyForInitialization and the play logic read directly.
  /// </summary>
  protected override void Init()
  {
    base.Init();
    mDressController = TallenorDressController.SharedController;
    mDressAssetManager = TallenorDressAssetManager.SharedManager;
    mData = GameData.SharedData;

    mSuitDatas = mDressAssetManager.SuitDatas;

    mScore = GameScoreManager.SharedScore;
  }

  protected override bool IsSceneReadyForInitialization
  {
    get
    {
      // Initialization is held back until the dress controller reports its basic dress assets
      // ready; only then do the base readiness checks decide.
      if (!mDressController.AllBasicDressPrepareIsReady) { return false; }

      return (base.IsSceneReadyForInitialization);
    }
  }


  #region Scene elements initialization and finalization.

  protected override void InitSceneElementTypes()
  {
    base.InitSceneElementTypes();

    // Adds UI, content and background to the owned element types with a bitwise OR, so any flags
    // the base already set are kept.
    mOwnedSceneElementTypes |= (TallenorSceneManagerBase.SceneElementType.UI
                                | TallenorSceneManagerBase.SceneElementType.Content
                                | TallenorSceneManagerBase.SceneElementType.Background
                                );
  }

  protected override void InitBackgroundDistance()
  {
    base.InitBackgroundDistance();
    // Divides whatever distance the base set by 1.5; a base distance of 3 becomes 2.
    mBackgroundDistance /= 1.5f;
  }

  protected override void InitBackground()
  {
    base.InitBackground();

    mBackground = GenerateBackgroundUiTexture(new Vector3(1.2f, 1f, 1f), 0,
                                              null, backgroundResourceName);
    // The final local scale widens the background 1.5 times horizontally and keeps the vertical
    // factor at 1, and the edge math below and in FitToBackgroundEdges multiplies that vertical
    // factor in.
    mBackground.transform.localScale = new Vector3(1.5f, 1f, 1f);

    TallenorGlobalDefs.NormalizeUITextureUVRect(mBackground, false);

    mBackgroundTrans = mBackground.transform;
    mBackgroundTrans.localPosition = new Vector3(0.3f, 0f, 0f);
    // Only the middle 90 percent of the background height counts as usable, so the edges measured
    // below sit at 0.9 of the half-height from the center.
    mBackgroundEdgeRatio = 0.9f;

    float yOffset;
    Vector3 localPos;
    Vector3 worldPos;
    // yOffset is half the scaled height times the ratio. With localScale.y 1 and height 1000 it is
    // 1 * 1000 * 0.9 / 2 = 450 local units above and below the center.
    yOffset = mBackgroundTrans.localScale.y * mBackground.height * mBackgroundEdgeRatio / 2f;
    localPos = mBackgroundTrans.localPosition;
    localPos.y += yOffset;
    // Each edge point goes through the background root to world space and then to a screen y.
    // These two screen rows are captured once here, and FitToBackgroundEdges uses them as fixed
    // limits when the content moves.
    worldPos = mBackgroundRootTrans.TransformPoint(localPos);
    mBackgroundUpperEdgeScreenPosY = mMainCamera.WorldToScreenPoint(worldPos).y;
    localPos = mBackgroundTrans.localPosition;
    localPos.y -= yOffset;
    worldPos = mBackgroundRootTrans.TransformPoint(localPos);
    mBackgroundLowerEdgeScreenPosY = mMainCamera.WorldToScreenPoint(worldPos).y;
  }

  protected override void CleanBackground()
  {
    // Destroys the generated background object before the base cleanup and nulls the reference, so
    // a repeated call skips the destroy.
    if (mBackground != null) {
      UnityEngine.Object.Destroy(mBackground.gameObject);
      mBackground = null;
    }

    base.CleanBackground();
  }

  protected override void InitContent()
  {
    base.InitContent();

    // The character objects are switched on here and switched off again in CleanContent.
    mCharacterRootTrans.gameObject.SetActive(true);
    mCharacterTrans.gameObject.SetActive(true);

    // All style items are applied with every flag true. StopCharacterIdleAnimation is called with
    // false here and with true in CleanContent.
    mDressController.UpdateStyleItems(true, true, true);
    mDressController.StopCharacterIdleAnimation(false);

    if (mCharacterRootTrans != null) {
      // The root is lowered slightly and reset to unit scale for this scene; CleanContent puts it
      // back at the origin.
      mCharacterRootTrans.transform.localPosition = new Vector3(0f, -0.05f, 0f);
      mCharacterRootTrans.transform.localScale = new Vector3(1f, 1f, 1f);

      //windowAutoYaw
      mCharacterAutoYaw = mCharacterRootTrans.GetComponent<WindowAutoYaw>();
      Debug.Log(mCharacterAutoYaw);
      // The sway component on the character root is enabled with the scene amount of 6.5.
      // UpdateIdleAnimation and AutoFocusSceneContent flip its sign for shoes, and CleanContent
      // sets it to 0.
      if (mCharacterAutoYaw != null) {
        mCharacterAutoYaw.enabled = true;
        mCharacterAutoYaw.xawAmount = mWindowAutoYawXawAmount;
      }

      // Turns the root toward the camera once now; PlayUpdate repeats this every frame while the
      // status is DressPlay.
      MakeCharacterFaceToCamera();

      mRoleShadow = mCharacterRootTrans.gameObject.GetComponentInChildren<TallenorSceneObjectShadow>();
      // The shadow found under the character is lowered a little, and CleanContent returns it to
      // zero.
      if (mRoleShadow != null) {
        mRoleShadow.gameObject.transform.localPosition = new Vector3(0f, -0.002f, 0f);
      }
    }

    // The object tagged Player is enlarged tenfold for this scene and reset to unit scale in
    // CleanContent.
    mPlayerDoll = GameObject.FindWithTag("Player");
    if (mPlayerDoll != null) {
      mPlayerDoll.transform.localScale = Vector3.one * 10f;
    }

    GamePetController.ShareController.SetPetActive(true);

    // The pet is shown but its own sway is disabled. Its root is placed at a fixed spot beside the
    // character, and its rotation and scale depend on the pet type.
    mPetWindowAutoYaw = GamePetController.ShareController.CurPetRootTrans.GetComponentInChildren<WindowAutoYaw>();
    if (mPetWindowAutoYaw != null) {
      mPetWindowAutoYaw.enabled = false;
    }
    GamePetController.ShareController.CurPetRootTrans.localPosition = new Vector3(0.276f, 0.222f, -0.3f);
    // A pet type that matches none of these branches keeps the position set above but its previous
    // rotation and scale.
    if (GamePetController.ShareController.CurPetType == PetType.Puppy) {
      GamePetController.ShareController.CurPetRootTrans.localEulerAngles = new Vector3(5f, -30f, 0f);
      GamePetController.ShareController.CurPetRootTrans.localScale = Vector3.one * 5f;
    } else if (GamePetController.ShareController.CurPetType == PetType.Kitty) {
      GamePetController.ShareController.CurPetRootTrans.localEulerAngles = new Vector3(5f, -31f, 0f);
      GamePetController.ShareController.CurPetRootTrans.localScale = Vector3.one * 7f;
    } else if (GamePetController.ShareController.CurPetType == PetType.Puppy) {
      GamePetController.ShareController.CurPetRootTrans.localEulerAngles = new Vector3(5f, -35f, 0f);
      GamePetController.ShareController.CurPetRootTrans.localScale = Vector3.one * 7f;
    }

    // Pet audio is muted for this scene and restored to 1 in PlayEnd.
    GamePetController.ShareController.curAudioSourceVolume = 0;
  }

  protected override void CleanContent()
  {
    // The animation controller added in PlayStart is destroyed here, and the character's own
    // animation player is enabled again.
    if (mAnimPlayerController != null) {
      Destroy(mAnimPlayerController);
      mCharacterAnimationPlayer.enabled = true;
    }

    if (mDressController != null) {
      mDressController.StopCharacterIdleAnimation(true);
    }

    // Rotation, position and scale of the character objects go back to identity values as they are
    // deactivated, undoing what InitContent and the gestures changed.
    if (mCharacterTrans != null) {
      mCharacterTrans.gameObject.SetActive(false);
      mCharacterTrans.localEulerAngles = Vector3.zero;
    }
    if (mCharacterRootTrans != null) {
      mCharacterRootTrans.gameObject.SetActive(false);
      mCharacterRootTrans.transform.localPosition = Vector3.zero;
      mCharacterRootTrans.transform.localScale = Vector3.one;
    }

    if (mCharacterAutoYaw != null) {
      // The sway stays enabled, but its amount is zeroed, undoing the value set in InitContent.
      mCharacterAutoYaw.enabled = true;
      mCharacterAutoYaw.xawAmount = 0f;
    }

    if (mRoleShadow != null) {
      mRoleShadow.gameObject.transform.localPosition = Vector3.zero;
    }

    if (mPlayerDoll != null) {
      mPlayerDoll.transform.localScale = Vector3.one;
      mPlayerDoll = null;
    }

    if (mPetWindowAutoYaw != null) {
      // Re-enables the pet sway that InitContent disabled.
      mPetWindowAutoYaw.enabled = true;
    }

    base.CleanContent();
  }

  protected override void InitUI()
  {
    base.InitUI();

    mUiRootTrans.gameObject.name = "UI Root (2D) - Dress";

    // Loads the device-matched atlas and gives it to every sprite under the UI root that has no
    // atlas yet, inactive sprites included; sprites that already have an atlas keep it.
    mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);
    UISprite[] tSprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
    if (tSprites != null && tSprites.Length > 0) {
      foreach (UISprite tSprite in tSprites) {
        if (tSprite.atlas == null) {
          tSprite.atlas = mNeedMatchedUIAtlas;
        }
      }
    }

    GameObject tDressCategoryPanelObj = GameObject.FindWithTag("UIPanel_DressCategory");
    mUiDressCategoryPanel = tDressCategoryPanelObj.GetComponent<UIPanel>();
    // The starting y is saved so that SwitchDressUiCategoryButtons can put the panel back there
    // each time the buttons are rebuilt.
    mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;
    mUiDressCategoryTransition = tDressCategoryPanelObj.FindInParents<TallenorUITransitionPlayer>();
    // These events chain the two panels. When the category panel has appeared, the icon panel is
    // shown and the category buttons are rebuilt. When the icon panel has disappeared and a reload
    // is pending, the category panel is hidden.
    mUiDressCategoryTransition.onUIAppeared += OnDressCategoryPanelAppeared;
    mUiDressCategoryTransition.onUIDisappeared += OnDressCategoryPanelDisappeared;
    // Set the UI to moving along with mContentRootTrans.
    var autoEvade = mUiDressCategoryTransition.GetComponent<GameSceneContentAutoEvade>();
    if (autoEvade != null) {
      // The auto-evade component follows the content root horizontally only.
      autoEvade.evadedHorizontally = true;
      autoEvade.evadedVertically = false;
      autoEvade.EvadedRootTrans = mContentRootTrans;
    }

    GameObject tDressIconPanelObj = GameObject.FindWithTag("UIPanel_DressIcon");
    // GetComponentInChildren also checks the tagged object itself, so its own UIPanel is found
    // first if it has one.
    mUiDressIconPanel = tDressIconPanelObj.GetComponentInChildren<UIPanel>();
    mUiDressIconPanelOriginPosY = mUiDressIconPanel.transform.localPosition.y;
    mUiDressIconTransition = tDressIconPanelObj.GetComponent<TallenorUITransitionPlayer>();
    mUiDressIconTransition.onUIAppeared += OnDressIconPanelAppeared;
    mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
    // The transition player is given these two coroutines for the icon panel's appear and
    // disappear motion, and each calls its end action when the spring finishes.
    mUiDressIconTransition.appearCoroutneFunc = DressIconPanelAppear;
    mUiDressIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;

    // Bind buttons.
    bool isMusicOn = mMainController.MusicIsOn;
    // Every sprite-ID button under the root is wired to the shared click and press handlers, and
    // its click sound is enabled only when music is on at this moment.
    GameUISpriteIDButton[] tButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
    foreach (GameUISpriteIDButton tButton in tButtons) {
      tButton.onWidgetClicked += OnSpriteButtonClicked;
      tButton.onWidgetPressed += OnSpriteButtonPressed;
      UIPlaySound tSound = tButton.GetComponent<UIPlaySound>();
      if (tSound != null) {
        tSound.enabled = isMusicOn;
      }
    }
    GameUISwitchSpriteIDButton[] tSwitchButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
    foreach (GameUISwitchSpriteIDButton tSwitchButton in tSwitchButtons) {
      tSwitchButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
      tSwitchButton.onWidgetPressed += OnSwitchSpriteButtonPressed;
      UIPlaySound tSound = tSwitchButton.GetComponent<UIPlaySound>();
      if (tSound != null) {
        tSound.enabled = isMusicOn;
      }
    }

    // The store subscription is removed in CleanUI. The ad and colour subscriptions below are
    // removed in PlayEnd.
    mStoreController.onStoreEvent += OnMiniStoreFinished;

    TallenorAdRewardController.SharedController.OnAdsRefreshEvent += ProcessAdsRefreshEvent;
    GameIconColorButtonController.ShareController.OnColorButtonClicked += ProcessColorButtonClicked;
    // GameObject.Find only finds an active object with this exact name. The colour buttons under
    // it start hidden.
    mChangeColorParent = GameObject.Find("colorButton").transform;
    GameIconColorButtonController.ShareController.HideColorBtn(mChangeColorParent);
  }

  protected override void CleanUI()
  {
    if (mUiDressIconPanel != null) {
      // A null category makes SwitchUiDressIconButtons clear the icon grid and free the bundle
      // data that the old icons referenced, without creating new icons.
      SwitchUiDressIconButtons(mUiDressIconPanel, null);
      mUiDressIconPanel = null;
    }

    if (mUiDressCategoryPanel != null) {
      // The old category buttons are always destroyed first. When the step index is out of range,
      // as after PlayEnd sets it to -1, no new buttons are created.
      SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
      mUiDressCategoryPanel = null;
    }

    mStoreController.onStoreEvent -= OnMiniStoreFinished;

    // The inspector prefab references are dropped, so they are no longer held after cleanup.
    uiCategoryButtonObjectPrefab = null;
    unlockEffectPrefab = null;
    dressPoseEffect = null;
    uiIconItemObjectPrefab = null;
    uiIconItemEmptyObjectPrefab = null;
    uiIconClearItemObjectPrefab = null;
    if (mChangeColorParent != null) {
      mChangeColorParent = null;
    }

    CleanUIRootTextures();

    base.CleanUI();
  }

  protected override bool IsSceneReadyForExit
  {
    get
    {
      if (!base.IsSceneReadyForExit) { return false; }

      // Exit waits until both panels report hidden. PlayEnd starts that through
      // UpdateDressPanel(true): the icon panel hides, and its disappear event hides the category
      // panel.
      return (mUiDressIconTransition.IsHided 
              && mUiDressCategoryTransition.IsHided);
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

  #endregion


  #region Scene overall logic playing.

  /*
   * PlayStart() / PlayUpdate() / PlayEnd()/CleanPlayStatus()
   * The playing entry, do initialization, updating, finalization;
   */
  protected override void PlayStart()
  {
    base.PlayStart();
    GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.DressupAndMakeup), true);
    // Adds an animation controller to the character for the length of the scene; CleanContent
    // destroys it.
    mAnimPlayerController = mCharacterTrans.gameObject.AddComponent<GameAnimPlayerController>();
    mAnimPlayerController.InitAnimationCompoment(mCharacterTrans);
    // Starting at -1 makes the forward switch below land on index 0 and build that step's data
    // first.
    mCurrDressUICategoryStepIndex = -1;
    SwitchDressUICategoryStep(true);
  }

  protected override void PlayUpdate()
  {
    base.PlayUpdate();

    // Each prepare status is a waiting state. A case returns to DressPlay through
    // ResumeDressPlayStatus only once its checks pass; otherwise it breaks and is tried again next
    // frame.
    switch (mPlayStatus) {
      case PlayStatus.DressPlay: {
        MakeCharacterFaceToCamera();
        break;
      }

      case PlayStatus.DressIconPrepare: {
        // Three gates must all pass: the category's icon atlases are loaded, the category panel is
        // hidden when it is to be reloaded, and the icon panel is hidden.
        if (!mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData)) {
          break;
        }
        if (mUICategoryPanelShouldReload && !mUiDressCategoryTransition.IsHided) {
          break;
        }
        if (!mUiDressIconTransition.IsHided) {
          break;
        }

        SwitchUiDressIconButtons(mUiDressIconPanel, mCurrUICategoryData);
        // With a reload, only the category panel is shown, and its appeared event then shows the
        // icon panel and rebuilds the category buttons. Without one, the icon panel is shown
        // directly, after the category button is reselected if a refresh was requested.
        if (mUICategoryPanelShouldReload) {
          mUiDressCategoryTransition.Appear();
          mUICategoryPanelShouldReload = false;
          mUICategoryPanelShouldRefresh = false;
        } else {
          if (mUICategoryPanelShouldRefresh) {
            RefreshCategoryItems();
            mUICategoryPanelShouldRefresh = false;
          }
          mUiDressIconTransition.Appear();
        }

        // Pose and camera focus follow the rebuild. The status becomes DressPlay before the
        // dressed icons in the new grid are marked.
        UpdateIdleAnimation();

        AutoFocusSceneContent();

        // At last.
        ResumeDressPlayStatus();
        RefreshItemsIconAndShowColotButton();
        break;
      }

      case PlayStatus.DressPrepare: {
        // Waits until every style item queued by the add or remove calls is ready, then applies
        // them all and asks the main controller to release unused assets.
        if (!mDressController.AllWillAddedStyleItemsIsReady) { break; }
        mDressController.UpdateStyleItems(true, true, true);
        mGameMainController.RequestCleanAssets();

        UpdateIdleAnimation();

        AutoFocusSceneContent();

        // At last.
        ResumeDressPlayStatus();
        RefreshItemsIconAndShowColotButton();
        break;
      }

      case PlayStatus.DressSkinSwitch: {
        // Skin switches wait for their items, then apply the skin and request asset cleanup before
        // input resumes.
        if (!mDressController.AllWillSwitchSkinItemsIsReady) { return; }
        mDressController.UpdateDressSkin();
        mGameMainController.RequestCleanAssets();

        // At last.
        ResumeDressPlayStatus();
        break;
      }
    }
  }

  protected override void PlayEnd()
  {
    // Removes the handlers added in InitUI and clears the step and category state. Status None
    // makes ProcessButtonClick ignore buttons and the touch checks refuse input while the panels
    // hide.
    TallenorAdRewardController.SharedController.OnAdsRefreshEvent -= ProcessAdsRefreshEvent;
    GameIconColorButtonController.ShareController.OnColorButtonClicked -= ProcessColorButtonClicked;
    mCurrDressUICategoryStepIndex = -1;
    mCurrUICategoryData = null;
    mPlayStatus = PlayStatus.None;

    // Reload true makes the icon panel's disappearance also hide the category panel, which
    // IsSceneReadyForExit waits for.
    UpdateDressPanel(true);

    UpdatePopularValue();
    // Restores the pet volume that InitContent set to 0.
    GamePetController.ShareController.curAudioSourceVolume = 1f;

    base.PlayEnd();
  }

  protected override void InitSceneGestureTypes()
  {
    base.InitSceneGestureTypes();
    // Tap, drag and pinch are added to the valid gestures without dropping any that the base
    // allows.
    mValidGestureTypes |= (TallenorGestureType.Tap | TallenorGestureType.Drag
                           | TallenorGestureType.Pinch
                          );
  }

  protected override bool AllowSceneTouch
  {
    get
    {
      // Scene gestures are refused in every status except DressPlay and while store product info
      // is updating, so the prepare states run without touch input.
      if (mPlayStatus != GameSeniorDressSceneManager.PlayStatus.DressPlay
          || mStoreController.StoreProductInfoIsUpdating) {
        return false;
      }

      return base.AllowSceneTouch;
    }
  }

  protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
  {
    if (base.ProcessSceneTapAfterBase(pTapGesture)) { return true; }

    return false;
  }

  protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
  {
    if (base.ProcessSceneDragAfterBase(pDragGesture)) { return true; }

    switch (pDragGesture.Phase) {
      case ContinuousGesturePhase.Started: {
        // A drag stops any running focus coroutine, which checks the stop flag once per frame.
        if (mContentIsFocusing) {
          mContentFocusForceStop = true;
        }
        // The mode is decided once, at drag start. Mostly horizontal motion rotates the character
        // and anything else pans: DeltaMove (5, 2) rotates, while (2, 5) and equal magnitudes pan.
        mIsDragRotating = (Math.Abs(pDragGesture.DeltaMove.x) > Math.Abs(pDragGesture.DeltaMove.y));
        if (!mIsDragRotating) {
          // The grab point is projected at the content root's depth, with x pinned to the root.
          // The stored offset therefore has no x part, and the root does not jump when the pan
          // starts.
          mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mContentRootTrans.position.z);
          mHitPointPos.x = mContentRootTrans.position.x;
          mHitPointOffset = mHitPointPos - mContentRootTrans.position;
        }

        break;
      }
      case ContinuousGesturePhase.Updated: {
        if (mIsDragRotating) {
          // Rotation is half the horizontal delta, reversed: a 10-pixel move to the right turns
          // the character by -5 degrees about y.
          mCharacterTrans.Rotate(0f, -(pDragGesture.DeltaMove.x) / 2f, 0f);
        } else {
          // The new position keeps the grab offset and the root's current x, so panning never
          // moves the root sideways. The result is then pulled back inside the background edges.
          Vector3 tNewPos = (TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mHitPointPos.z)
                             - mHitPointOffset);
          tNewPos.x = mContentRootTrans.position.x;
          mContentRootTrans.position = tNewPos;
          FitToBackgroundEdges();
        }
        break;
      }

      case ContinuousGesturePhase.Ended: {
        mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
        break;
      }
    }

    // Returns true in every phase, so the drag counts as handled here once the base has declined
    // it.
    return true;
  }

  protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
  {
    if (base.ProcessScenePinchAfterBase(pPinchGesture)) { return true; }

    switch (pPinchGesture.Phase) {
      case ContinuousGesturePhase.Started: {
        if (mContentIsFocusing) {
          mContentFocusForceStop = true;
        }
        mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pPinchGesture.Position, mContentRootTrans.position.z);
        mHitPointPos.x = mContentRootTrans.position.x;
        mHitPointOffset = mHitPointPos - mContentRootTrans.position;

        break;
      }

      case ContinuousGesturePhase.Updated: {
        // Each update scales by 1 plus 0.8 percent of the pinch delta, clamped between 1 and the
        // main controller's maximum. From scale 1.2 with a delta of 25, the new scale is 1.2 * 1.2
        // = 1.44, if that is within the maximum.
        float tCalcScale = Mathf.Clamp((mContentRootTrans.localScale.x * (1f + pPinchGesture.Delta * 0.008f)),
                                       1f, mGameMainController.SceneContentScaleMaxRatio);
        // The grab offset is scaled by the same ratio so the point under the fingers stays in
        // place. Going from 1.2 to 1.44 multiplies it by 1.2.
        mHitPointOffset *= tCalcScale / mContentRootTrans.localScale.x;
        mContentRootTrans.localScale = (Vector3.one * tCalcScale);
        // To avoid some math error.
        if (mContentRootTrans.localScale == Vector3.one) {
          // At the minimum scale the root returns to its original position, keeping its current x,
          // instead of following the grab point.
          Vector3 tNewPos = mContentRootOriginPos;
          tNewPos.x = mContentRootTrans.position.x;
          mContentRootTrans.position = tNewPos;
        } else {
          mContentRootTrans.position = (mHitPointPos - mHitPointOffset);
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

  private void ProcessAdsRefreshEvent()
  {
    // After an ad refresh, each icon in the current grid recomputes its lock flag, and the colour
    // buttons update their status.
    var uiGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
    if (uiGrid != null) {
      var tItems = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
      foreach (var tItem in tItems) {
        tItem.UpdateLockFlag();
      }
    }

    GameIconColorButtonController.ShareController.UpdateButtonsStatus();
  }

  private void ProcessColorButtonClicked()
  {
    // A colour change replays the pose for the current category, which also restarts the pet
    // animation.
    UpdateIdleAnimation();
  }

  protected override bool AllowUITouch
  {
    get
    {
      if (mPlayStatus != PlayStatus.DressPlay) { return false; }

      return base.AllowUITouch;
    }
  }

  #endregion

  #region UI elements logic
  void onMakeUpBGPanelAppeared(TallenorUITransitionPlayer pPanel)
  {
  }
  void onMakeUpBGPanelDisappeared(TallenorUITransitionPlayer pPanel)
  {
  }

  private void OnDressCategoryPanelAppeared(TallenorUITransitionPlayer pPanel)
  {
    // If the icon panel is still hidden when the category panel finishes appearing, it is shown
    // now. The category buttons are then rebuilt for the current step.
    if (mUiDressIconTransition.IsHided) {
      mUiDressIconTransition.Appear();
    }

    SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
  }

  private void OnDressCategoryPanelDisappeared(TallenorUITransitionPlayer pPanel)
  {
  }

  private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem)
  {
    // The click is ignored outside DressPlay, while the category panel is not fully shown, or when
    // the button is already selected.
    if (!AllowUITouch) { return; }
    if (!mUiDressCategoryTransition.IsShowed) { return; }
    if (pItem == mCurrSelectedCategoryButton) { return; }

    // Selecting the button makes its data the current category. UpdateDressPanel(false) then hides
    // only the icon panel, and DressIconPrepare rebuilds the icons for the new category.
    SwitchUICategoryButton((GameUIDressCategoryFrameSpriteButton)pItem);

    // Some process or change data.
    UpdateDressPanel(false);


    // At last.
    GameIconColorButtonController.ShareController.HideColorBtn(null);
    // The colour buttons are hidden before the status change hands the rest over to PlayUpdate.
    mPlayStatus = PlayStatus.DressIconPrepare;
  }

  private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown)
  {
  }

  private void OnDressIconPanelAppeared(TallenorUITransitionPlayer pPanel)
  {
  }

  private void OnDressIconPanelDisappeared(TallenorUITransitionPlayer pPanel)
  {
    // Only a pending reload hides the category panel after the icon panel; a plain category change
    // leaves the category panel showing.
    if (mUICategoryPanelShouldReload) {
      mUiDressCategoryTransition.Disappear();
    }
  }

  private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
  {
    if (!AllowUITouch) { return; }
    if (!mUiDressIconTransition.IsShowed) { return; }

    // A locked icon either offers a rewarded ad, when its free option is showing, or opens the
    // mini store for dresses. An unlocked style icon toggles that item on the character.
    var iconItem = (GameUIDressIconSpriteButton)pItem;
    if (iconItem.Locked) {
      if (iconItem.IsGetFreeShowed) {
        var unlockController = iconItem.GetComponent<GameUnlockItemController>();
        // The unlock controller is added once per icon with the unlock effect prefab and is reused
        // on later taps.
        if (unlockController == null) {
          unlockController = iconItem.gameObject.AddComponent<GameUnlockItemController>();
          unlockController.unlockEffectObjectPrefab = unlockEffectPrefab;
        }

        // Ads are refreshed whatever the result. On success the icon unlocks and its model item is
        // recorded as reward-unlocked, which the lock checks when icons are rebuilt or a purchase
        // finishes also read.
        StartCoroutine(unlockController.ShowRewardAdsUnlockItem((bool pResult) => {
          TallenorAdRewardController.SharedController.RefreshAdsEvent();
          if (pResult) {
            iconItem.Locked = false;
            var style = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
            mDressController.AddRewardUnlockDressItem(style.StyleItemInfo.modelItem);
          }
        }));
      } else {
        StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
      }
    }
    else if (iconItem.ItemData is TallenorDressStyleCategoryItemData) {
      TallenorDressStyleCategoryItemData tStyleItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
      string tItemName = pItem.name;
      // Icons built unlocked carry a leading underscore in their name, which is stripped here to
      // get the item name: "_itemA" becomes "itemA".
      if (tItemName.StartsWith("_")) {
        tItemName = tItemName.Remove(0, 1);
      }
      // Tapping a dressed item queues its removal and hides the colour buttons. Tapping an
      // undressed one clears its new flag, both in the asset manager and on the icon, and queues
      // it to be added.
      if (mDressController.StyleItemIsDressed(tItemName)) {
        mDressController.PrepareRemoveStyleItem(tItemName, tStyleItemData);
        GameIconColorButtonController.ShareController.HideColorBtn(null);
      } else {
        mDressAssetManager.DressStylePackCancelNewUnlockFlag(tStyleItemData.linkedIconPackBundleData.IconPackInfo, tStyleItemData.StyleItemInfo.id);
        iconItem.IsNew = false;

        mDressController.PrepareAddStyleItem(tItemName, tStyleItemData);
      }

      // DressPrepare makes PlayUpdate apply the queued change once its assets are ready. The
      // shared data is flagged as coming from dress-up, and the colour recorded for the item's
      // category is reset to default.
      mPlayStatus = PlayStatus.DressPrepare;
      SetFromDressup();
      mData.AddRecordDressColor(tStyleItemData.StyleItemInfo.category, "default");
    }
  }

  private void OnMiniStoreFinished(GameStoreController.EventState pState)
  {
    // Only a successful purchase re-evaluates the locks. An icon stays locked when its model pack
    // is still locked and its item was not reward-unlocked.
    if (pState == GameStoreController.EventState.BuySuccessful) {
      var uiGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
      if (uiGrid != null) {
        var tItems = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
        foreach (var tItem in tItems) {
          var itemData = tItem.ItemData;
          if (itemData is TallenorDressStyleCategoryItemData) {
            var styleItemData = (TallenorDressStyleCategoryItemData)itemData;
            var styleItemInfo = ((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo;
            tItem.Locked = mDressAssetManager.DressModelPackIsLocked(styleItemInfo.modelPack)
                && !mDressController.DressItemIsRewardUnlocked(styleItemData.StyleItemInfo.modelItem);
          }
        }
      }
    }
  }

  private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
  {
    if (!AllowUITouch) { return; }
    if (!mUiDressIconTransition.IsShowed) { return; }

    if (pItem is GameUIDressIconSpriteButton) {
      var tIconItem = (GameUIDressIconSpriteButton)pItem;
      // The press only toggles the icon's pressed look, under the same touch and panel checks as a
      // click.
      tIconItem.Pressed = pIsDown;
    }
  }

  private void OnDressIconClearItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
  {
    if (!AllowUITouch) { return; }
    if (!mUiDressIconTransition.IsShowed) { return; }

    if (pItem is GameUIDressIconSpriteButton) {
      var tIconItem = (GameUIDressIconSpriteButton)pItem;
      tIconItem.Pressed = pIsDown;
    }
  }

  private void OnDressIconClearItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
  {
    if (!AllowUITouch) { return; }
    if (!mUiDressIconTransition.IsShowed) { return; }

    // Queues removal of every style item in the current category; PlayUpdate applies it in
    // DressPrepare.
    mDressController.PrepareRemoveStyleItemsByUICategory(mCurrUICategoryData);

    mPlayStatus = PlayStatus.DressPrepare;
  }
  #endregion

  #region UI elements logic

  protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
  {
    // Buttons are ignored once PlayEnd has set the status to None.
    if (mPlayStatus == PlayStatus.None) { return false; }

    bool tProcessed = true;
    // Back and Next move between category steps, and any other ID is passed to the base handler.
    switch (pButton.ButtonId) {
      case GameButtonId.Common_Back: {
        SwitchDressUICategoryStep(false);
        break;
      }
      case GameButtonId.Common_Next: {
        SwitchDressUICategoryStep(true);
        break;
      }
      default: {
        tProcessed = false;
        break;
      }
    }

    if (!tProcessed) {
      tProcessed = base.ProcessButtonClick(pButton);
    }

    return tProcessed;
  }

  public override bool ProcessBackEvent()
  {
    // The base gets the first chance. After that, the back event steps back only in DressPlay; in
    // any other status it returns false and leaves the event unhandled.
    if (base.ProcessBackEvent()) { return true; }

    if (mPlayStatus != PlayStatus.DressPlay) { return false; }

    SwitchDressUICategoryStep(false);

    return true;
  }

  private void InitUICategoryStepData()
  {
    // Builds the data for the current step. It starts from the previous step's dressed slot info,
    // then, for each shown UI sub-category of the step, collects icon items that have both icon
    // names, pass the step's compatibility checks and are not in a hidden model pack. If none are
    // found, it advances and recurses, so runs of empty steps are skipped until the index reaches
    // the step count.
    if (mCurrDressUICategoryStepIndex >= mData.SeniorDressCategoryStepOrders.Length) { return; }
    // The array is sized once to the step count. Entries are filled as steps are reached, so
    // stepping back reads data built on the way forward.
    if (mDressUICategoryStepDatas == null) {
      mDressUICategoryStepDatas = new GameDressUICategoryStepData[mData.SeniorDressCategoryStepOrders.Length];
    }
    var tStepData = new GameDressUICategoryStepData();
    // Index 0 has no previous step. Later steps copy the previous step's dressed slots, which the
    // compatibility checks below consult.
    if (mCurrDressUICategoryStepIndex > 0) {
      tStepData.AddDressedSlotInfo(mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex - 1].DressedSlotInfo);
    }
    var tSubCategoryInfos = mData.DressUISubCategoryInfos(mData.SeniorDressCategoryStepOrders[mCurrDressUICategoryStepIndex]);
    foreach (string tUICategoryName in tSubCategoryInfos.Values) {
      var tCategoryData = mDressAssetManager.DressUICategoryData(tUICategoryName);

      if (tCategoryData == null || !tCategoryData.ShouldShowInPanel) { continue; }

      List<TallenorDressCategoryItemPackData> tItemPackDatas = tCategoryData.CategoryItemPackDatas;
      if (tItemPackDatas == null || tItemPackDatas.Count <= 0) { continue; }

      // The list is created once per category and shared by all of its packs, so each
      // AddAvailableIconItemDatas call gets everything gathered so far. For a pack A with 2 items
      // and a pack B with 3, it is called with 2 items and then with 5.
      var tAvailableCategoryItemDatas = new List<TallenorDressIconCategoryItemData>();
      foreach (var tItemPackData in tItemPackDatas) {
        if (!tStepData.IsCompatibleWithCategoryData(tItemPackData)) { continue; }

        var tIconItemDatas = tItemPackData.ItemDatas;
        foreach (var tItemData in tIconItemDatas.Values) {
          if (string.IsNullOrEmpty(tItemData.itemInfo.icon) || string.IsNullOrEmpty(tItemData.itemInfo.iconInUiAtlas)) { continue; }

          if (!tStepData.IsCompatibleWithIconItemData(tItemData)) { continue; }

          if (tItemData is TallenorDressStyleCategoryItemData && mDressAssetManager.DressModelPackIsHidden(((TallenorDressStyleCategoryItemData)tItemData).StyleItemInfo.modelPack)) { continue; }

          tAvailableCategoryItemDatas.Add(tItemData);
        }

        tStepData.AddAvailableIconItemDatas(tCategoryData, tAvailableCategoryItemDatas);
      }
    }

    // The step is stored even when it is empty, so the backward loop in SwitchDressUICategoryStep
    // can test it and skip past it.
    mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex] = tStepData;

    // If there isn't any available item, it will continue to init next category step data;
    if (!tStepData.HasAvailableIconItemData) {
      mCurrDressUICategoryStepIndex++;
      InitUICategoryStepData();
    }
  }

  private void SwitchDressUiCategoryButtons(UIPanel pUIPanel)
  {
    // Destroys every existing category button, then, for a valid step, creates one button per
    // available category, wires it up and selects the one that matches the current category.
    var tUIGrid = pUIPanel.GetComponentInChildren<UIGrid>();

    var tOldItems = tUIGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
    foreach (var tOldItem in tOldItems) {
      // Each old button is deactivated before Destroy, which only takes effect at the end of the
      // frame, so it vanishes at once.
      tOldItem.gameObject.SetActive(false);
      UnityEngine.Object.Destroy(tOldItem.gameObject);
    }

    if (mCurrDressUICategoryStepIndex < 0 || mCurrDressUICategoryStepIndex >= mData.SeniorDressCategoryStepOrders.Length) { return; }

    bool isMusicOn = mMainController.MusicIsOn;

    var tCategoryStepData = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
    foreach (TallenorUIDressCategoryData tCategoryData in tCategoryStepData) {
      var tItemObj = TallenorGlobalDefs.AddChild(tUIGrid.gameObject, uiCategoryButtonObjectPrefab);
      if (tItemObj == null) { continue; }

      var tItem = tItemObj.GetComponent<GameUIDressCategoryFrameSpriteButton>();
      tItem.onWidgetClicked += OnDressCategoryButtonClicked;
      tItem.onWidgetPressed += OnDressCategoryButtonPressed;


      tItem.ItemUiAtlas = mNeedMatchedUIAtlas;
      tItem.ItemData = tCategoryData;

      UIPlaySound tSound = tItem.GetComponent<UIPlaySound>();
      if (tSound != null) {
        tSound.enabled = isMusicOn;
      }

      // SwitchDressUICategoryStep nulls the selected button before a rebuild, so this match is
      // what selects the button for the current category.
      if (mCurrUICategoryData == tCategoryData) {
        SwitchUICategoryButton(tItem);
      }
    }

    // The panel y and clip offset go back to their starting values, so the rebuilt list is shown
    // from its initial scroll position.
    var tVector3 = pUIPanel.transform.localPosition;
    tVector3.y = mUiDressCategoryPanelOriginPosY;
    pUIPanel.transform.localPosition = tVector3;
    pUIPanel.clipOffset = Vector2.zero;

    tUIGrid.repositionNow = true;
  }

  private void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData)
  {
    // Clears the icon grid and, for a non-null category, fills it: an optional clear button, one
    // button per available item with alternating backgrounds, one filler to make the count even,
    // and empty cells up to 12. The bundle data of the removed icons is collected first, and its
    // unused data is cleaned at the end.
    var tUIGrid = pUIPanel.GetComponentInChildren<UIGrid>();

    var bundleRefDatas = new List<TallenorAssetBundleRefData>();
    var tOldItems = tUIGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
    foreach (var oldItem in tOldItems) {
      // The item data is detached before Destroy, and its bundle is remembered so its unused data
      // can be cleaned below.
      if (oldItem.ItemData != null && oldItem.ItemData.linkedIconPackBundleData != null) {
        bundleRefDatas.Add(oldItem.ItemData.linkedIconPackBundleData);
        oldItem.ItemData = null;
      }
      oldItem.gameObject.SetActive(false);
      UnityEngine.Object.Destroy(oldItem.gameObject);
    }
    // DetachChildren takes the destroyed icons off the grid's transform at once, so the childCount
    // read below counts only the new cells.
    tUIGrid.transform.DetachChildren();

    var tIconItemIndex = 0;
    if (pUICategoryData != null) {
      bool isMusicOn = mMainController.MusicIsOn;
      // When the category allows clearing, the clear button takes the first cell, so the item
      // icons start at index 1 and their background alternation shifts by one.
      if (mData.DressUICategoryAllowCleaned(pUICategoryData.Name)) {
        var iconItemObject = TallenorGlobalDefs.AddChild(tUIGrid.gameObject, uiIconClearItemObjectPrefab);
        iconItemObject.name = "__Clear";
        var tIconItem = iconItemObject.GetComponent<GameUIDressIconSpriteButton>();
        var pos = iconItemObject.transform.position;
        pos.y = 75f;
        tIconItem.onWidgetClicked += OnDressIconClearItemClicked;
        tIconItem.onWidgetPressed += OnDressIconClearItemPressed;
        UIPlaySound tSound = tIconItem.GetComponent<UIPlaySound>();
        if (tSound != null) {
          tSound.enabled = isMusicOn;
        }
        UISprite tIconItemSprite = iconItemObject.GetComponent<UISprite>();
        tIconItemSprite.autoResizeBoxCollider = true;
        tIconItemIndex++;
      }

      var tCategoryItems = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);
      for (int iconIndex = 0; iconIndex < tCategoryItems.Count; iconIndex++) {
        var tCategoryItem = tCategoryItems[iconIndex];
        var tIconItemGameObject = TallenorGlobalDefs.AddChild(tUIGrid.gameObject, uiIconItemObjectPrefab);
        if (tIconItemGameObject == null) { continue; }
        var tIconItem = tIconItemGameObject.GetComponent<GameUIDressIconSpriteButton>();
        tIconItem.onWidgetClicked += OnDressIconItemClicked;
        tIconItem.onWidgetPressed += OnDressIconItemPressed;
        tIconItem.ItemData = tCategoryItem;
        // An icon whose Locked reads false at this point gets a leading underscore, which
        // OnDressIconItemClicked strips to recover the item name.
        tIconItem.name = (tIconItem.Locked ? "" : "_") + tCategoryItem.itemInfo.name;
        if (tCategoryItem is TallenorDressStyleCategoryItemData) {
          var tStyleItemData = (TallenorDressStyleCategoryItemData)tCategoryItem;
          var tStyleItemInfo = ((TallenorDressStyleCategoryItemData)tCategoryItem).StyleItemInfo;
          tIconItem.Selected = mDressController.StyleItemIsDressed(tCategoryItem.itemInfo.name);
          // An item is locked only when its model pack is locked and it was not reward-unlocked.
          // Only an unlocked item can show the new flag.
          tIconItem.Locked = mDressAssetManager.DressModelPackIsLocked(tStyleItemInfo.modelPack)
              && !mDressController.DressItemIsRewardUnlocked(tStyleItemData.StyleItemInfo.modelItem);
          tIconItem.IsNew = !tIconItem.Locked && mDressAssetManager.DressStylePackIsItemNewUnlocked(tStyleItemData.linkedIconPackBundleData.IconPackInfo, tStyleItemInfo.id);
        }

        UIPlaySound tSound = tIconItem.GetComponent<UIPlaySound>();
        if (tSound != null) {
          tSound.enabled = isMusicOn;
        }

        UISprite tIconItemSprite = tIconItemGameObject.GetComponent<UISprite>();
        tIconItemSprite.autoResizeBoxCollider = true;

        // Cells at odd indices hide their background. With a clear button at 0, the items at
        // indices 1 and 3 hide it and the item at 2 keeps it.
        if ((tIconItemIndex) % 2 == 1) {
          tIconItem.backgroundTarget.gameObject.SetActive(false);
        }
        tIconItemIndex++;
      }

      /* Add empty logic. :*/
      var tOldChildrenCount = tUIGrid.transform.childCount;
      // An odd number of cells gets one filler built from the item prefab, with its collider off
      // and its background turned 180 degrees about y; 5 cells become 6.
      if (tIconItemIndex % 2 == 1) {
        var tEmptyGameObject = TallenorGlobalDefs.AddChild(tUIGrid.gameObject, "yEmpty", uiIconItemObjectPrefab);
        var tCollider = tEmptyGameObject.GetComponent<BoxCollider>();
        if (tCollider != null) {
          tCollider.enabled = false;
        }
        var tEmptyItem = tEmptyGameObject.GetComponent<GameUIDressIconSpriteButton>();
        tEmptyItem.backgroundTarget.transform.localEulerAngles = new Vector3(0f, -180f, 0f);
      }

      tOldChildrenCount = tUIGrid.transform.childCount;
      // The grid is then padded with empty cells up to 12: with 6 cells, 6 empties are added, and
      // with 12 or more, none.
      if (tOldChildrenCount < 12) {
        for (int j = 0; j < 12 - tOldChildrenCount; j++) {
          var tEmptyGameObject = TallenorGlobalDefs.AddChild(tUIGrid.gameObject, "zEmpty", uiIconItemEmptyObjectPrefab);
        }
      }

      // Sorting None keeps the cells in creation order when the grid repositions.
      tUIGrid.sorting = UIGrid.Sorting.None;
      tUIGrid.repositionNow = true;
      var tVector3 = pUIPanel.transform.localPosition;
      tVector3.y = mUiDressIconPanelOriginPosY;
      pUIPanel.transform.localPosition = tVector3;
      pUIPanel.clipOffset = Vector2.zero;
      // For a category flagged as new, the panel starts shifted up by the height of its item rows,
      // and the clip offset moves down by the same distance. The row count uses the item count
      // only, without the clear, filler or empty cells.
      if (pUICategoryData.IsNew) {
        // The row count is rounded up. For example, 7 items at 3 per line gives 3 rows. The offset
        // is rowCount times cellHeight.
        int rowCount = (tCategoryItems.Count + tUIGrid.maxPerLine - 1) / tUIGrid.maxPerLine;
        float distance = rowCount * tUIGrid.cellHeight;
        pUIPanel.transform.localPosition += new Vector3(0f, distance, 0f);
        pUIPanel.clipOffset -= new Vector2(0f, distance);
      }
    }

    // Only after the new icons exist is unused data in the old icons' bundles cleaned, followed by
    // unused UI atlases and a general asset cleanup request.
    foreach (var bundleRefData in bundleRefDatas) {
      bundleRefData.CleanAllUnusedDatas();
    }
    mDressAssetManager.CleanAllUnusedUiAtlasDatas();
    mGameMainController.RequestCleanAssets();
  }

  private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton)
  {
    // Deselects the previous button, selects the new one and copies its data into
    // mCurrUICategoryData. With null, the current category is cleared only if a button was
    // selected before. The result is always true.
    if (mCurrSelectedCategoryButton != null) {
      mCurrSelectedCategoryButton.Selected = false;
      mCurrUICategoryData = null;
    }
    mCurrSelectedCategoryButton = pCategoryButton;
    if (mCurrSelectedCategoryButton != null) {
      mCurrSelectedCategoryButton.Selected = true;
      mCurrUICategoryData = mCurrSelectedCategoryButton.ItemData;
    }
    return true;
  }

  private void UpdateIdleAnimation()
  {
    // Only style categories change the pose. A first category name containing "shoes" picks the
    // shoe pose and a negative sway, and any other name picks the normal pose and a positive sway;
    // AutoFocusSceneContent tests for the exact name instead. The pet animation plays in every
    // case.
    if (mCurrUICategoryData is TallenorUIDressStyleCategoryData) {
      var categoryName = mCurrUICategoryData.Categories[0];
      if (categoryName.Contains("shoes")) {
        mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterDressShoesPoseAnimPlayerData, true, true);
        if (mCharacterAutoYaw != null) {
          mCharacterAutoYaw.xawAmount = -mWindowAutoYawXawAmount;
        }
      } else {
        mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterDressPoseAnimPlayerData, true, true);
        if (mCharacterAutoYaw != null) {
          mCharacterAutoYaw.xawAmount = mWindowAutoYawXawAmount;
        }
      }
    }

    GamePetController.ShareController.PlayAnimationByType(true);
  }

  private void SwitchDressUICategoryStep(bool pToNext)
  {
    // Forward moves advance and build the step's data, and InitUICategoryStepData may advance
    // further past empty steps. Reaching the step count ends the scene toward the Role scene.
    if (pToNext) {
      mCurrDressUICategoryStepIndex++;
      if (mCurrDressUICategoryStepIndex < mData.SeniorDressCategoryStepOrders.Length) {
        InitUICategoryStepData();
      }
      if (mCurrDressUICategoryStepIndex >= mData.SeniorDressCategoryStepOrders.Length) {
        mGameMainController.WillSwitchNextScene(GameSceneId.Role);
        PSDKDoneFromScene();
        PlayEnd();
        return;
      }
    } else {
      // Going back skips the empty steps that going forward skipped.
      mCurrDressUICategoryStepIndex--;
      // Every index from 0 up to the current one was stored on the way forward, empty steps
      // included, so this loop can read them. Going below 0 ends the scene toward the map.
      while (mCurrDressUICategoryStepIndex >= 0 && !mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].HasAvailableIconItemData) {
        mCurrDressUICategoryStepIndex--;
      }
      if (mCurrDressUICategoryStepIndex < 0) {
        mGameMainController.WillSwitchNextScene(GameSceneId.Map);
        PSDKBackToMapFromScene(String.Empty);
        PlayEnd();
        return;
      }
    }

    var availableUICategoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
    // The first available category becomes current. Both directions skip empty steps, so the step
    // has at least one.
    mCurrUICategoryData = availableUICategoryDatas[0];
    // The selected button is cleared because the category buttons are about to be rebuilt, and the
    // rebuild reselects the one that matches mCurrUICategoryData.
    mCurrSelectedCategoryButton = null;
    mPlayStatus = PlayStatus.DressIconPrepare;
    // Reload true hides both panels, so PlayUpdate rebuilds the icons and then shows the category
    // panel again.
    UpdateDressPanel(true);
    UpdateIdleAnimation();
  }

  private void UpdateDressPanel(bool pReloadCategory)
  {
    // Records whether the category panel must be rebuilt and starts hiding the icon panel.
    // DressIconPrepare waits for the panel to be hidden before rebuilding.
    mUICategoryPanelShouldReload = pReloadCategory;
    mUiDressIconTransition.Disappear();
  }

  private IEnumerator DressIconPanelAppear(float pNormalizedTime, Action pEndAction)
  {
    var scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
    // Scrolling is off while the spring moves the panel. The coroutine polls at the end of each
    // frame until the spring reports finished, then runs the end action and turns scrolling back
    // on.
    scrollView.enabled = false;

    var panel = mUiDressIconTransition.GetComponent<UIPanel>();
    var pos = panel.transform.localPosition;
    // The target is the current y plus the clip offset: a panel at y 100 with a clip offset y of
    // -300 springs to -200.
    pos.y += panel.clipOffset.y;
    var springPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, pos, 13f);
    bool finished = false;
    springPanel.onFinished = () => {
      finished = true;
    };
    while (!finished) {
      yield return new WaitForEndOfFrame();
    }

    if (pEndAction != null) {
      pEndAction();
    }
    scrollView.enabled = true;
  }

  private IEnumerator DressIconPanelDisappear(float pNormalizedTime, Action pEndAction)
  {
    var scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
    scrollView.enabled = false;

    var panel = mUiDressIconTransition.GetComponent<UIPanel>();
    var pos = panel.transform.localPosition;
    // Disappearing aims one clip height (baseClipRegion.w) lower. With y 100, offset 0 and a clip
    // 400 high, the target is -300.
    pos.y += panel.clipOffset.y - panel.baseClipRegion.w;
    var springPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject,
                                        pos, 13f);
    bool finished = false;
    springPanel.onFinished = () => {
      finished = true;
    };
    while (!finished) {
      yield return new WaitForEndOfFrame();
    }

    if (pEndAction != null) {
      pEndAction();
    }
    scrollView.enabled = true;
  }

  protected void SelectDressIconCategoryItemIcon(TallenorDressStyleCategoryItemData pItemData)
  {
    // Searches every step's shown categories whose name equals the item's category for this exact
    // item object, compared by reference. A match makes that category current and that step the
    // current index.
    bool found = false;
    bool stepChanged = false;
    for (int i = 0; i < mData.SeniorDressCategoryStepOrders.Length; i++) {
      var tSubCategoryInfos = mData.DressUISubCategoryInfos(mData.SeniorDressCategoryStepOrders[i]);
      foreach (string tUICategoryName in tSubCategoryInfos.Values) {
        var tCategoryData = mDressAssetManager.DressUICategoryData(tUICategoryName);

        if (tCategoryData == null || !tCategoryData.ShouldShowInPanel) { continue; }

        if (!pItemData.StyleItemInfo.category.Equals(tUICategoryName)) { continue; }

        List<TallenorDressCategoryItemPackData> tItemPackDatas = tCategoryData.CategoryItemPackDatas;
        if (tItemPackDatas == null || tItemPackDatas.Count <= 0) { continue; }

        foreach (var tItemPackData in tItemPackDatas) {
          var tIconItemDatas = tItemPackData.ItemDatas;
          foreach (var tItemData in tIconItemDatas.Values) {
            if (tItemData == pItemData) {
              found = true;
              if (mCurrDressUICategoryStepIndex != i) {
                stepChanged = true;
              }
              mCurrUICategoryData = tCategoryData;
              mCurrDressUICategoryStepIndex = i;
              break;
            }
          }
        }

        if (found) {
          break;
        }
      }
      if (found) {
        break;
      }
    }

    // At last.
    if (found) {
      // On a match, the icon panel hides, and the category panel reloads too if the step changed.
      // The refresh flag makes PlayUpdate reselect the category button after the rebuild. With no
      // match, only a log line is written.
      UpdateDressPanel(stepChanged);
      mUICategoryPanelShouldRefresh = true;
      mPlayStatus = PlayStatus.DressIconPrepare;
    } else {
      Debug.Log("Can't find Category - " + pItemData.itemInfo.name);
    }
  }

  private void RefreshCategoryItems()
  {
    // Selects the first category button whose data is the current category; if none matches, the
    // selection stays as it was.
    var tUIGrid = mUiDressCategoryPanel.GetComponentInChildren<UIGrid>();
    var tItems = tUIGrid.gameObject.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
    foreach (var tItem in tItems) {
      if (tItem.ItemData == mCurrUICategoryData) {
        SwitchUICategoryButton(tItem);
        break;
      }
    }
  }

  private void RefreshItemsIconAndShowColotButton()
  {
    // Marks every dressed style item in the icon grid. When the current category supports colour
    // change, it creates colour buttons for each dressed item under mChangeColorParent.
    var tUIGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
    var tItems = tUIGrid.gameObject.GetComponentsInChildren<TallenorUIWidget<TallenorUISpriteButtonData>>();
    foreach (var tItem in tItems) {
      // Every grid child is cast to the dress icon button type without a check; items that are
      // not style items are skipped.
      var tIconItem = (GameUIDressIconSpriteButton)tItem;
      var styleItemData = tIconItem.ItemData as TallenorDressStyleCategoryItemData;
      if (styleItemData == null) { continue; }
      bool isDressed = mDressController.StyleItemIsDressed(styleItemData.itemInfo.name);
      tIconItem.selectTarget.gameObject.SetActive(isDressed);

      if (isDressed && mData.GetDressSupportChangeColor(mCurrUICategoryData.Categories[0])) {
        GameIconColorButtonController.ShareController.SetTargetData(tIconItem.ItemData, styleItemData.itemInfo.icon, true);
        GameIconColorButtonController.ShareController.Create(mChangeColorParent, true);
      }
    }
  }

  private TallenorDressIconCategoryItemData GetSelectedDressIconCategoryItem(TallenorUIDressCategoryData pUICategoryData)
  {
    // Returns the first item, in pack and dictionary order, whose name is currently dressed. It
    // returns null for a null category or when nothing is dressed.
    if (pUICategoryData == null) { return null; }
    List<TallenorDressCategoryItemPackData> tItemPackDatas = pUICategoryData.CategoryItemPackDatas;
    if (tItemPackDatas != null && tItemPackDatas.Count > 0) {
      foreach (var tItemPackData in tItemPackDatas) {
        var tIconItemDatas = tItemPackData.ItemDatas;
        foreach (var tItemData in tIconItemDatas.Values) {
          if (mDressController.StyleItemIsDressed(tItemData.itemInfo.name)) {
            return tItemData;
          }
        }
      }
    }

    return null;
  }
  #endregion

  #region Other

  private void MakeCharacterFaceToCamera()
  {
    // `x = 0.5` is the center, `x < 0.5` is the left, `x > 0.5` is the right.
    Vector3 tViewPos = mCharacterAutoYaw.uiCamera.WorldToViewportPoint(mCharacterRootTrans.position);

    // The pitch is 10 divided by the root's world x scale, and the yaw grows with horizontal
    // screen position. At viewport x 0.75 with a yawAmount of 20, the yaw is (1.5 - 1) * 20 = 10
    // degrees; at the center it is 0.
    mCharacterRootTrans.localRotation =
      Quaternion.Euler(10f / mCharacterRootTrans.lossyScale.x,
                       (tViewPos.x * 2f - 1f) * mCharacterAutoYaw.yawAmount, 0);
  }

  private void UpdatePopularValue()
  {
    var tCategoryStepNames = new List<string>();
    foreach (string tCategoryName in mDressController.mDressedSytleItemLinkedRenderers.Keys) {
      var tItemData = mDressController.CurrStyleItemData(tCategoryName);
      if (tItemData == null) { continue; }
      tCategoryStepNames.Add(tItemData.StyleItemInfo.category);
    }
  }

  private void AutoFocusSceneContent()
  {
    // Only style categories start a focus. The targets are the category's stored focus position,
    // uniform focus scale and angle, and a duration of -1 makes FocusSceneContent compute the
    // duration.
    if (mCurrUICategoryData == null) { return; }
    if (mCurrUICategoryData is TallenorUIDressStyleCategoryData) {
      var categoryName = mCurrUICategoryData.Categories[0];
      if (categoryName != "shoes") {
        // Non-shoe categories reset the target sway. Shoes reverse it, as their pose does.
        mAutoYawX = mWindowAutoYawXawAmount;
        mIsShoes = false;
      } else {
        mAutoYawX = -mWindowAutoYawXawAmount;
      }
      var categoryInfo = mDressAssetManager.GetDressCategoryInfo(categoryName);
      StartCoroutine(FocusSceneContent(categoryInfo.focusPos, Vector3.one * categoryInfo.focusScale,
                                       categoryInfo.focusAngle, -1f));
    }
  }

  private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle,
                                        float pDuration)
  {
    // mIsShoes is never set to true, so this override does not take effect.
    if (mIsShoes) {
      pScale = Vector3.one * 1.5f;
    }

    // A new focus stops any running one by setting the stop flag and waiting until that coroutine
    // clears mContentIsFocusing, so only one focus moves the content at a time.
    if (mContentIsFocusing) {
      mContentFocusForceStop = true;
    }
    while (mContentIsFocusing) {
      yield return new WaitForEndOfFrame();
    }
    mContentIsFocusing = true;
    // The focus never changes x: the target keeps the root's current x, and the frame loop reads
    // it again each frame.
    pPosition.x = mContentRootTrans.localPosition.x;

    var tFixedEulerAngles = mCharacterTrans.localEulerAngles;
    tFixedEulerAngles.y = TallenorGlobalDefs.WrapAngle(tFixedEulerAngles.y);
    pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
    // The wrapped difference estimates the duration and places the target, so the frame lerp
    // below turns the short way round.
    var tAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle - tFixedEulerAngles.y);
    pCharacterAngle = tFixedEulerAngles.y + tAngle;
    if (pDuration < 0f) {
      // The automatic duration adds distance / 4, the scale distance and angle / 90, then clamps
      // to between 1 and 2 seconds. Moving 2 units, scaling from 1 to 1.5 on all axes and turning
      // 45 degrees gives 0.5 + about 0.87 + 0.5, about 1.87 seconds.
      pDuration = Vector3.Distance(pPosition, mContentRootTrans.localPosition) / 4f;
      pDuration += Vector3.Distance(pScale, mContentRootTrans.localScale);
      pDuration += Mathf.Abs(tAngle) / 90f;
      pDuration = Mathf.Clamp(pDuration, 1f, 2f);
    }

    var tTime = 0f;
    while (tTime < pDuration) {
      yield return new WaitForEndOfFrame();

      tTime += Time.deltaTime;

      pPosition.x = mContentRootTrans.localPosition.x;
      // Each frame lerps from the current value with a growing factor tTime / pDuration, so the
      // motion eases out. The assignments after the loop then set the exact targets.
      mContentRootTrans.localPosition = Vector3.Lerp(mContentRootTrans.localPosition, pPosition,
                                                     tTime / pDuration);
      mContentRootTrans.localScale = Vector3.Lerp(mContentRootTrans.localScale, pScale,
                                                  tTime / pDuration);

      tFixedEulerAngles.y = Mathf.Lerp(tFixedEulerAngles.y, pCharacterAngle, tTime / pDuration);
      tFixedEulerAngles.x = mCharacterTrans.localEulerAngles.x;
      tFixedEulerAngles.z = mCharacterTrans.localEulerAngles.z;
      mCharacterTrans.localEulerAngles = tFixedEulerAngles;

      FitToBackgroundEdges();

      // The sway amount eases toward mAutoYawX on its own rate, which is independent of the focus
      // duration.
      mCharacterAutoYaw.xawAmount = Mathf.Lerp(mCharacterAutoYaw.xawAmount, mAutoYawX, Time.deltaTime * 3f);

      // A forced stop leaves the content where it is and skips the final assignments. The flag is
      // reset here so the next focus can run.
      if (mContentFocusForceStop) {
        mContentFocusForceStop = false;
        mContentIsFocusing = false;
        yield break;
      }
    }

    pPosition.x = mContentRootTrans.localPosition.x;
    mContentRootTrans.localPosition = pPosition;
    mContentRootTrans.localScale = pScale;
    tFixedEulerAngles.y = pCharacterAngle;
    tFixedEulerAngles.x = mCharacterTrans.localEulerAngles.x;
    tFixedEulerAngles.z = mCharacterTrans.localEulerAngles.z;
    mCharacterTrans.localEulerAngles = tFixedEulerAngles;

    FitToBackgroundEdges();

    mContentIsFocusing = false;
  }

  private void FitToBackgroundEdges()
  {
    // Recomputes where the usable upper and lower background edges now fall on screen and compares
    // them with the rows captured in InitBackground. If the upper edge has dropped below its row,
    // the content root is shifted in y by the world difference that returns it there; otherwise
    // the lower edge is checked the same way.
    if (mBackgroundTrans == null || mContentRootTrans == null) { return; }

    float yOffset;
    Vector3 localPos;
    Vector3 worldPos;
    yOffset = mBackgroundTrans.localScale.y * mBackground.height * mBackgroundEdgeRatio / 2f;
    localPos = mBackgroundTrans.localPosition;
    localPos.y += yOffset;
    worldPos = mBackgroundRootTrans.TransformPoint(localPos);
    Vector3 tScreenPos = mMainCamera.WorldToScreenPoint(worldPos);
    if (tScreenPos.y < mBackgroundUpperEdgeScreenPosY) {
      var tOffset = (TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundUpperEdgeScreenPosY), worldPos.z)
                     - worldPos);
      tOffset.x = 0;
      tOffset.z = 0;
      mContentRootTrans.position += tOffset;
      return;
    }
    localPos = mBackgroundTrans.localPosition;
    localPos.y -= yOffset;
    worldPos = mBackgroundRootTrans.TransformPoint(localPos);
    tScreenPos = mMainCamera.WorldToScreenPoint(worldPos);
    if (tScreenPos.y > mBackgroundLowerEdgeScreenPosY) {
      var tOffset = (TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundLowerEdgeScreenPosY), worldPos.z)
                     - worldPos);
      tOffset.x = 0;
      tOffset.z = 0;
      mContentRootTrans.position += tOffset;
    }
  }

  private void ResumeDressPlayStatus()
  {
    mPlayStatus = PlayStatus.DressPlay;
  }

  private void PlayAnimAudio(TallenorRoleIdleAnimAudioData pAudioData)
  {
    // Plays the given clip on an AudioSource created on demand, and only when music is on.
    if (!TallenorGlobalDefs.Settings_MusicIsOn) { return; }

    if (GetComponent<AudioSource>() == null) {
      gameObject.AddComponent<AudioSource>();
      GetComponent<AudioSource>().playOnAwake = false;
    }
    if (GetComponent<AudioSource>() == null || pAudioData == null || !GetComponent<AudioSource>().enabled) {
      return;
    }

    if (string.IsNullOrEmpty(pAudioData.AudioResourceName)) {
      return;
    }

    // When the current clip has the same name, a looping source with a looping request returns
    // here. In the other cases the loop flag is changed, and execution continues to unload and
    // reload the clip below.
    if (GetComponent<AudioSource>().clip != null && GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName) {
      if (GetComponent<AudioSource>().loop && pAudioData.AudioIsLoop) {
        return;
      } else if (GetComponent<AudioSource>().loop) {
        GetComponent<AudioSource>().loop = false;
      } else {
        GetComponent<AudioSource>().loop = true;
        if (!GetComponent<AudioSource>().isPlaying) {
          GetComponent<AudioSource>().Play();
        }
      }
    }

    if (GetComponent<AudioSource>().clip != null) {
      // The previous clip is unloaded from Resources before the new one is loaded. A missing
      // resource leaves the source with no clip.
      Resources.UnloadAsset(GetComponent<AudioSource>().clip);
      GetComponent<AudioSource>().clip = null;
    }
    var tClip = ((AudioClip)Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip)));
    if (tClip == null) { return; }

    GetComponent<AudioSource>().clip = tClip;
    GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;
    GetComponent<AudioSource>().Play();
  }

  private void SetFromDressup()
  {
    mData.FromDressup = true;
  }
  #endregion

  /// <summary>
  /// NonSerialized keeps these resource names out of serialization, so the values written here are
  /// the ones used.
  /// </summary>
  [NonSerialized]
  public string backgroundResourceName = "ice_dress_background";
  [NonSerialized]
  public string needMatchedUIAtlasResourceName = ("ice_uiatlas_dress_01");
  /// <summary>
  /// Prefabs assigned in the inspector for the category buttons, unlock effect and icon cells;
  /// CleanUI nulls them.
  /// </summary>
  public GameObject uiCategoryButtonObjectPrefab;
  public GameObject unlockEffectPrefab;
  public GameObject dressPoseEffect;
  public GameObject uiIconItemObjectPrefab;
  public GameObject uiIconItemEmptyObjectPrefab;
  public GameObject uiIconClearItemObjectPrefab;

  /// <summary>
  /// Drives PlayUpdate and gates input. Touch and UI input need DressPlay, while buttons only need
  /// a status other than None.
  /// </summary>
  private GameSeniorDressSceneManager.PlayStatus mPlayStatus = PlayStatus.None;

  #region UI elements define
  private TallenorUITransitionPlayer mUiDressCategoryTransition;
  private UIPanel mUiDressCategoryPanel;
  private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton;
  /// <summary>
  /// Set by UpdateDressPanel and by SelectDressIconCategoryItemIcon. Reload rebuilds and re-shows
  /// the category panel, and refresh only reselects its current button; DressIconPrepare clears
  /// both.
  /// </summary>
  private bool mUICategoryPanelShouldReload;
  private bool mUICategoryPanelShouldRefresh;
  /// <summary>
  /// Saved in InitUI and restored on every rebuild of the category buttons.
  /// </summary>
  private float mUiDressCategoryPanelOriginPosY;

  private TallenorUITransitionPlayer mUiDressIconTransition;
  private UIPanel mUiDressIconPanel;
  /// <summary>
  /// Saved in InitUI and restored on every rebuild of the icon grid.
  /// </summary>
  private float mUiDressIconPanelOriginPosY;
  #endregion

  #region ContentRoot manipulation
  /// <summary>
  /// Chosen at drag start and kept for the whole drag.
  /// </summary>
  private bool mIsDragRotating;
  /// <summary>
  /// Grab point in world space with x pinned to the root; the pinch scales the offset along with
  /// the root.
  /// </summary>
  private Vector3 mHitPointPos;
  private Vector3 mHitPointOffset;
  private float mBackgroundEdgeRatio;
  /// <summary>
  /// Screen rows of the usable background edges, measured once in InitBackground and compared by
  /// FitToBackgroundEdges.
  /// </summary>
  private float mBackgroundUpperEdgeScreenPosY;
  private float mBackgroundLowerEdgeScreenPosY;
  /// <summary>
  /// Focus coroutine state: at most one focus runs, and drags, pinches and new focuses set the stop
  /// flag.
  /// </summary>
  private bool mContentIsFocusing;
  private bool mContentFocusForceStop;
  #endregion
  private TallenorUITransitionPlayer mSystemMenuContainer;

  /// <summary>
  /// Reset to -1 at the start and in PlayEnd; while playing it indexes the step orders.
  /// </summary>
  private int mCurrDressUICategoryStepIndex;
  private GameData mData;
  /// <summary>
  /// One entry per step order, filled as the steps are reached.
  /// </summary>
  private GameDressUICategoryStepData[] mDressUICategoryStepDatas;

  private TallenorDressController mDressController;
  private TallenorDressAssetManager mDressAssetManager;
  private TallenorUIDressCategoryData mCurrUICategoryData;

  private Transform mSceneMainCharacterTrans;

  private UITexture mBackground;
  private Transform mBackgroundTrans;

  private UIAtlas mNeedMatchedUIAtlas;

  private Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> mSuitDatas;

  private GameScoreManager mScore;

  private TallenorSceneObjectShadow mRoleShadow;

  private GameAnimPlayerController mAnimPlayerController;
  private WindowAutoYaw mCharacterAutoYaw;
  private GameObject mPlayerDoll;

  private Transform mChangeColorParent;

  private WindowAutoYaw mPetWindowAutoYaw;

  /// <summary>
  /// Base sway amount; the shoe pose uses its negative.
  /// </summary>
  private float mWindowAutoYawXawAmount = 6.5f;
  /// <summary>
  /// Sway target that FocusSceneContent eases xawAmount toward, at 3 times deltaTime per frame.
  /// </summary>
  private float mAutoYawX;
  private bool mIsShoes;

  private bool mShouldPlayAppearAnim;
  private bool mShouldPlayDisappearAnim;
  string ItemLeftBg = "summer_dressup_yifudi_xu";
  string ItemRightBg = "summer_dressup_yifudi_shi";

  /// <summary>
  /// None means not playing. DressPrepare waits for queued style items, DressIconPrepare waits to
  /// rebuild the icons, DressSkinSwitch waits for skin items, and DressPlay accepts input.
  /// </summary>
  private enum PlayStatus
  {
    None,
    DressPrepare,
    DressIconPrepare,
    DressPlay,
    DressSkinSwitch
  }
}
