using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using RenreRia;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using RenreRia.DressOrganization;

public class GameRoleSceneManager : GameSceneManagerBase {
	// 各UI分类图标对象Prefab
	public GameObject uiCategoryButtonObjectPrefab = null;
	// 各UI着装图标对象Prefab
	public GameObject uiIconItemObjectPrefab = null;
	/// <summary>
	/// Prefab used instead of uiIconItemObjectPrefab for categories whose first name contains
	/// "dress", with taller 170-unit grid cells instead of 120.
	/// </summary>
	public GameObject uiIconItemHeadObjectPrefab = null;
	// 需要绑定UI着装部分的Panel
	private UIPanel mRoleIconPanel = null;
	// 需要绑定UI左侧着装分类部分的Panel
	private UIPanel mRoleCategoryPanel = null;
	// 各UI着装过渡
	private TallenorUITransitionPlayer mUiRoleCategoryTransition = null;
	private TallenorUITransitionPlayer mUiRoleIconTransition = null;
	// 各UI着装部分本来的localPosition.y
	private float mUiDressIconPanelOriginPosY = 0f;
	// 各UI左侧分类部分本来的localPosition.y
	private float mUiDressCategoryPanelOriginPosY = 0f;

	// 依赖的UIAtlas
	public string needMatchedUIAtlasResourceName = "ice_uiatlas_home";
	private UIAtlas mNeedMatchedUIAtlas = null;
	// 播放状态
	private PlayStatus mPlayStatus = PlayStatus.None;
	// 播放状态的分类
	private enum PlayStatus {
		None, // 其他非穿衣状态
		DressPlay, // 穿衣状态
		RoleIconPrepare, // 边界状态，准备加载指定分类的数据（如果加载数据发现该分类没有可用的选项，则跳过，直接进入下一阶段）
	}
	// 游戏数据
	private GameData mData = null;
	// 场景角色控制器
	private TallenorDressController mDressController = null;
	// 场景背景Texture
	private UITexture mBackground = null;
	public string backgroundResourceName = "bride_spa_background";
	// 场景背景Transform
	private Transform mBackgroundTrans = null;
	// 修正缩放并贴合背景上下边缘所用的特殊比例
	private float mBackgroundEdgeRatio;
	// 修正偏移并贴合背景上下边缘所用的屏幕Y位置
	private float mBackgroundUpperEdgeScreenPosY;
	private float mBackgroundLowerEdgeScreenPosY;
	// 专用于拖拽值检测的rect，确保不会在拖动的过程中触发角色动画
	Rect uiRect = new Rect(Screen.width - 376 * ((float)Screen.height / 768), 0,376 * ((float)Screen.height / 768), Screen.height);
	// 当前选中的过度角色表现值和状态
	private bool mContentIsFocusing = false;
	/// <summary>
	/// Set to ask a running FocusSceneContent to stop where it is; the coroutine clears it together
	/// with mContentIsFocusing when it obeys.
	/// </summary>
	private bool mContentFocusForceStop = false;
	/// <summary>
	/// Decided once per drag at its Started phase: true means the drag rotates the character, false
	/// means it triggers a look-up or bow animation.
	/// </summary>
	private bool mIsDragRotating = false;
	// 记录拖动时的巅簸值
	private float mDelataMoveY = 0;
	/// <summary>
	/// Ensures the look-up or bow animation starts only once per vertical drag, and tells the Ended
	/// phase whether a return animation must be played.
	/// </summary>
	private bool mAniPlayed = false;
	// 当前着装选项，角色表现ID
	private int mCurrRoleUICategoryStepIndex;
	/// <summary>
	/// Per-step filtered data, allocated to the step count on first load and filled as steps are
	/// reached going forward; each entry carries the dressed slot info that the next step builds
	/// on.
	/// </summary>
	private GameDressUICategoryStepData[] mRoleUICategoryStepDatas = null;
    /// <summary>
    /// Category whose icons PlayUpdate builds next. It is set from the step's first category on a
    /// step change, and from the selected button on a category click.
    /// </summary>
    private TallenorUIDressCategoryData mCurrUICategoryData = null;
	/// <summary>
	/// When true, the next icon refresh also hides and rebuilds the left category panel, not just
	/// the icon panel.
	/// </summary>
	private bool mUICategoryPanelShouldReload = false;
	private bool mUICategoryPanelShouldRefresh = false;
	/// <summary>
	/// First category name of the current selection, used to pick the focus pose in
	/// SetRoleOritation.
	/// </summary>
	private string mCurCategory = string.Empty;
	// 材质相关
	private Material mBodyMaterial = null;
	/// <summary>
	/// Instanced materials of the current body and face renderers, tinted directly when a skin
	/// color is chosen; CleanContent only drops the references.
	/// </summary>
	private Material mFaceMaterial = null;

	// 着装资源管理单例引用
	private TallenorDressAssetManager mDressAssetManager = null;
	// 解锁保服装特效
	public GameObject unlockEffectPrefab = null;
	// 当前选中的分类按钮和着装图标按钮
	private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton = null;
	/// <summary>
	/// Icon button last marked Selected, so the previous one can be deselected on the next click.
	/// </summary>
	private GameUIDressIconSpriteButton mCurrIconSpriteButton = null;

	public override ITallenorSceneManagerController MainController {
		// Besides storing the controller in the base class, caches the scene character transforms
		// and the character's idle animation player. In this class those fields are assigned only
		// here, and Init uses them without null checks, so the controller is expected to be
		// assigned before Init runs.
		set {
			base.MainController = value;
			if(mGameMainController != null) {
				mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
				mCharacterTrans = mGameMainController.SceneCharacterTrans;
				mCharacterAnimationPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
			}
		}
	}

	protected override void Init() {
		base.Init();

		mData = GameData.SharedData;

		mDressController = TallenorDressController.SharedController;
		mDressAssetManager = TallenorDressAssetManager.SharedManager;

		// Character objects are shown on entering the scene and hidden again in CleanContent.
		mCharacterRootTrans.gameObject.SetActive(true);
		mCharacterTrans.gameObject.SetActive(true);
	}

	protected override bool IsSceneReadyForInitialization {
		get {
			// Initialization waits until the dress controller reports its basic dress data ready,
			// on top of the base class's own conditions.
			if(!mDressController.AllBasicDressPrepareIsReady) {
				return false;
			}
			return base.IsSceneReadyForInitialization;
		}
	}

	protected override void InitSceneElementTypes() {
		base.InitSceneElementTypes();
		// Adds UI, content and background to the element types this scene owns.
		mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
	}

	protected override void InitBackgroundDistance() {
		base.InitBackgroundDistance();
		mBackgroundDistance /= 1.5f;// slight trick。因为对应模型远近关系调整了sortradio，导致背景原先对应的距离太远了，看起来背景过小
	}

	protected override void InitBackground() {
		base.InitBackground();
		// Background texture is drawn at 1.2 scale and pushed 0.3 units forward along z;
		// CleanBackground destroys it before the base cleanup.
		mBackground = GenerateBackgroundUiTexture(new Vector3(1.2f, 1.2f, 1f), 0, null, backgroundResourceName);
		mBackground.transform.localPosition = Vector3.forward * 0.3f;
	}

	protected override void CleanBackground() {
		if(mBackground != null) {
			GameObject.Destroy(mBackground.gameObject);
			mBackground = null;
		}
		base.CleanBackground();
	}

	protected override void InitContent() {
		base.InitContent();
		// Refreshes the dressed style items and stops the dress controller's idle animation before
		// the role animation data is loaded into the character's own player.
		mDressController.UpdateStyleItems(true, true, true);
		mDressController.StopCharacterIdleAnimation(false);
		mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterRoleAnimPlayerData, true, true);
			
		#region 改变角色样式
		if(mCharacterRootTrans != null) {
			// Fixed pose for this scene: root at (0.16, -3.25, 0), scaled 6x, character facing
			// forward. CleanContent resets these to zero position and unit scale.
			mCharacterRootTrans.transform.localPosition = new Vector3(0.16f , -3.25f, 0f);
			mCharacterRootTrans.transform.localScale = new Vector3(6f, 6f, 6f);
			mCharacterTrans.transform.localEulerAngles = Vector3.zero;
		}
		#endregion


		// Body and face renderers are looked up by style category. Reading .material gives each
		// renderer its own material instance, so tinting them later affects only this character.
		SkinnedMeshRenderer bodySkin = FindCurDressedStyleMeshRenderer ("body");
		if (bodySkin != null) {
			mBodyMaterial = bodySkin.material;
		}

		SkinnedMeshRenderer faceSkin = FindCurDressedStyleMeshRenderer ("face");
		if (faceSkin != null) {
			mFaceMaterial = faceSkin.material;
		}

		// The object tagged "Player" is scaled up tenfold while this scene is active and set back
		// to unit scale in CleanContent.
		mPlayerDoll = GameObject.FindWithTag ("Player");
		if (mPlayerDoll != null) {
			mPlayerDoll.transform.localScale = Vector3.one *10;
		}

	}
		
	protected override void CleanContent() {
		if(mDressController != null) {
			mDressController.StopCharacterIdleAnimation(true);
		}
		if(mCharacterTrans != null) {
			mCharacterTrans.gameObject.SetActive(false);
			mCharacterTrans.localEulerAngles = Vector3.zero;
		}
		if(mCharacterRootTrans != null) {
			mCharacterRootTrans.gameObject.SetActive(false);
			mCharacterRootTrans.transform.localPosition = Vector3.zero;
			mCharacterRootTrans.transform.localScale = Vector3.one;
		}

		if (mBodyMaterial != null) {
			mBodyMaterial = null;
		}

		if (mFaceMaterial != null) {
			mFaceMaterial = null;
		}
		if (mPlayerDoll != null) {

			mPlayerDoll.transform.localScale =Vector3.one;

			mPlayerDoll = null;
		
		}

		base.CleanContent();
	}
		
	protected override void InitUI() {
		base.InitUI();
		mUiRootTrans.gameObject.name = "UI Root - Role";

		// Device-matched atlas is loaded by name and assigned to every sprite under the UI root,
		// inactive ones included, that has no atlas of its own; category buttons also use it.
		mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);
		UISprite[] sprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
		if(sprites != null && sprites.Length > 0) {
			foreach(UISprite sprite in sprites) {
				if(sprite.atlas == null) {
					sprite.atlas = mNeedMatchedUIAtlas;
				}
			}
		}

		// 记录UI着装分类部分的Panel，以及原localPosition.y信息
		GameObject dressCategoryPanelObj = GameObject.FindWithTag("UIPanel_RoleCategory");
		// Panels are found by tag, and their original local y is saved so each rebuild can snap
		// the panel back to it.
		mRoleCategoryPanel = dressCategoryPanelObj.GetComponent<UIPanel>();
		mUiDressCategoryPanelOriginPosY = mRoleCategoryPanel.transform.localPosition.y;

		// The category panel's transition player sits on a parent object, while the icon panel's
		// is on the tagged object itself.
		mUiRoleCategoryTransition = TallenorGlobalDefs.FindInParents<TallenorUITransitionPlayer>(dressCategoryPanelObj);
		mUiRoleCategoryTransition.onUIAppeared += OnDressCategoryPanelAppeared;
		mUiRoleCategoryTransition.onUIDisappeared += OnDressCategoryPanelDisappeared;

		#region 着装UI
		// 记录UI着装部分的Panel，以及原localPosition.y信息
		GameObject dressIconPanelObj = GameObject.FindWithTag("UIPanel_RoleIcon");
		mRoleIconPanel = dressIconPanelObj.GetComponentInChildren<UIPanel>();
		mUiDressIconPanelOriginPosY = mRoleIconPanel.transform.localPosition.y;

		mUiRoleIconTransition = dressIconPanelObj.GetComponent<TallenorUITransitionPlayer>();
		mUiRoleIconTransition.onUIAppeared += OnDressIconPanelAppeared;
		mUiRoleIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
		// The icon panel replaces the default transition animation with the spring coroutines
		// DressIconPanelAppear and DressIconPanelDisappear.
		mUiRoleIconTransition.appearCoroutneFunc = DressIconPanelAppear;
		mUiRoleIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;

		// Click sounds on all static buttons follow the music setting at the moment the UI is
		// built.
		bool isMusicOn = mMainController.MusicIsOn;
		GameUISpriteIDButton[] spriteButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach(GameUISpriteIDButton button in spriteButtons) {
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;

			UIPlaySound playSound = button.GetComponent<UIPlaySound>();
			if(playSound != null) {
				playSound.enabled = isMusicOn;
			}
		}
		GameUISwitchSpriteIDButton[] switchSpriteButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
		foreach(GameUISwitchSpriteIDButton button in switchSpriteButtons) {
			button.onWidgetClicked += OnSwitchSpriteButtonClicked;
			button.onWidgetPressed += OnSwitchSpriteButtonPressed;

			UIPlaySound playSound = button.GetComponent<UIPlaySound>();
			if(playSound != null) {
				playSound.enabled = isMusicOn;
			}
		}
		#endregion

		// 使用商店相关消息
		mStoreController.onStoreEvent += OnMiniStoreFinished;
	}
		
	protected override void CleanUI() {
		// 清理使用商店相关消息
		mStoreController.onStoreEvent -= OnMiniStoreFinished;

		// The store subscription made in InitUI is removed first; unused model data and the UI
		// root textures are then released before the base cleanup.
		unlockEffectPrefab = null;
		mDressAssetManager.CleanAllUnusedModelDatas();
		CleanUIRootTextures();
		base.CleanUI();
	}
		
	protected override void PlayStart() {
		base.PlayStart();

		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.PhotoAndRole), true);

		mPlayStatus = PlayStatus.DressPlay;
		// Starting from -1 lets the forward switch land on step 0, or on the first non-empty step
		// after it.
		mCurrRoleUICategoryStepIndex = -1;
		SwitchRoleUICategoryStep(true);
		
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterRoleAnimPlayerData, true, true);
	}


	protected override void PlayUpdate() {
		base.PlayUpdate();
		switch(mPlayStatus) {
		case PlayStatus.RoleIconPrepare:
			// 断定角色状态为未知时，立即刷新列表
			if(mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData)
				&& (!mUICategoryPanelShouldReload || (mUiRoleCategoryTransition.IsHided))
				&& mUiRoleIconTransition.IsHided
				)
			{
				// Reached only when the category's icon atlases are loaded, the icon panel has
				// fully hidden and, if the categories are being rebuilt, the category panel has
				// hidden too. Until then the status stays RoleIconPrepare and the check repeats
				// each frame.
				SwitchUiDressIconButtons(mRoleIconPanel, mCurrUICategoryData);

				// 配合角色状态切换UI过渡
				if(mUICategoryPanelShouldReload) {
					// Showing the category panel lets OnDressCategoryPanelAppeared rebuild its
					// buttons and bring the icon panel in, so only a plain category switch shows
					// the icon panel directly.
					mUiRoleCategoryTransition.Appear();
					mUICategoryPanelShouldReload = false;
					mUICategoryPanelShouldRefresh = false;
				} else {
					if(mUICategoryPanelShouldRefresh) {
						mUICategoryPanelShouldRefresh = false;
					}
					mUiRoleIconTransition.Appear();
				}
				// Status goes back to DressPlay right away, without waiting for the panels to
				// finish appearing, which re-enables scene touch.
				ResumeDressPlayStatus();
			}
			break;
		}
	}

	protected override void PlayEnd() {
		mPlayStatus = PlayStatus.None;
		// Resetting to -1 means a later PlayStart begins again at the first step.
		mCurrRoleUICategoryStepIndex = -1;
		base.PlayEnd();
	}

	// ------------------------------------------------------
	// -
	// - 注册场景手势
	// -
	// ------------------------------------------------------
	protected override void InitSceneGestureTypes() {
		base.InitSceneGestureTypes();
		// Tap, drag and pinch are enabled on top of the base gestures; drag drives the rotation
		// and look animations below.
		mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;
	}

	// ------------------------------------------------------
	// -
	// - 场景触碰/触摸处理
	// -
	// ------------------------------------------------------
	protected override bool AllowSceneTouch {
		get {
			// Scene gestures are ignored except in DressPlay, so drags cannot move the character
			// while panels are being rebuilt.
			if(mPlayStatus != PlayStatus.DressPlay) {
				return false;
			}
			return base.AllowSceneTouch;
		}
	}

	// ------------------------------------------------------
	// -
	// - UI触摸逻辑
	// -
	// ------------------------------------------------------
	protected override bool AllowUITouch {
		get {
			// Logs the play status on every read and otherwise defers to the base class.
			Debug.Log("mPlayStatus is:" + mPlayStatus);
			return base.AllowUITouch;
		}
		
	}

	protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture) {
		// Every tap is reported as handled, whether or not the base class processed it.
		if(base.ProcessSceneTapAfterBase(pTapGesture)) {
			return true;
		}

		return true;
	}

	protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture) {
		if(base.ProcessSceneDragAfterBase(pDragGesture)) {
			return true;
		}
		// Drags positioned over the UI strip return false, so they stay with the UI and do not
		// rotate or animate the character.
		if (uiRect.Contains (pDragGesture.Position)) {
			return false;
		}

		switch(pDragGesture.Phase) {
		case ContinuousGesturePhase.Started:
			if(mContentIsFocusing) {
				// A new drag interrupts any running focus so the two do not fight over the
				// character's transform.
				mContentFocusForceStop = true;
			}
			// Direction is chosen from the first delta only. For (5, 3) the drag rotates; for (3,
			// 5) or an exact tie it is a vertical gesture for the rest of the drag.
			mIsDragRotating = (Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y));
			mDelataMoveY = pDragGesture.DeltaMove.y;
			mAniPlayed = false;
			break;
		case ContinuousGesturePhase.Updated:
			if(mIsDragRotating) {
				// Yaw changes by half the horizontal delta with the sign flipped, so a 40-pixel
				// move to the right turns the character by -20 degrees.
				mCharacterTrans.Rotate(0f, -pDragGesture.DeltaMove.x / 2, 0f);
			}else if(!mAniPlayed){
				// The sign of the starting vertical delta picks the clip: zero or upward plays
				// look-up, downward plays bow.
				if(mDelataMoveY >= 0){
					StopAniPlayOperationAni(mData.mCharacterLookUp.AnimName);
				}else{
					StopAniPlayOperationAni(mData.mCharacterBow.AnimName);
				}
				mAniPlayed = true;
			}
			break;
		case ContinuousGesturePhase.Ended:
			// Drag use is reported to the gesture prompt on every ended drag, rotations included.
			mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
			// Only a vertical drag that actually started an animation gets the matching return
			// clip, which then hands control back to the idle player.
			if(!mIsDragRotating && mAniPlayed){
				if(mDelataMoveY >= 0){
					StartCoroutine(PalyOperationAnimation(mData.mCharacterReLookUp.AnimName));
				}else{
					StartCoroutine(PalyOperationAnimation(mData.mCharacterReBow.AnimName));
				}
			}
			break;
		}
		return true;
	}

	//playAniTimeDown
	private IEnumerator PalyOperationAnimation(string pAnimationName) {
		// Plays the clip on the character's Animation component and waits its length, then
		// re-enables the idle player and switches it back on, so idle animation resumes only after
		// the return clip ends.
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
		AnimationClip animationClip =  mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(animationClip.length);
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
	}
	//停止播放并播放其他动画
	void StopAniPlayOperationAni(string pAnimationName)
	{
		// The idle player is stopped and disabled so it does not override the clip played here;
		// PalyOperationAnimation or an icon click turns it back on.
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
	}

	public override bool ProcessBackEvent() {
		if(base.ProcessBackEvent()) {
			return true;
		}

		// Back always goes to the previous non-empty step and is reported as handled; from the
		// first step it leaves for the Map scene.
		SwitchRoleUICategoryStep(false);

		return true;
	}

	protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton) {
		// No button is handled while the status is None, which holds before PlayStart and after
		// PlayEnd.
		if(mPlayStatus == PlayStatus.None) {
			return false;
		}

		bool isProcessed = true;

		switch(pButton.ButtonId) {
		case GameButtonId.Common_Next:
			// Next leaves for the Spa scene at once and skips any remaining steps, the same exit
			// the step sequence takes after its last step.
			GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Spa);
			PSDKDoneFromScene();
			PlayEnd();			
			break;
		default:
			isProcessed = false;
			break;
		}

		if(!isProcessed)
		{
			isProcessed = base.ProcessButtonClick(pButton);
		}
			
		return isProcessed;
	}

	private void FitToBackgroundEdges() {
		// Returns early unless both the background transform and the content root are set.
		if(mBackgroundTrans == null || mContentRootTrans == null) {
			return;
		}
		// 贴合背景上边缘
		float bgDeltaY = mBackgroundTrans.localScale.y * mBackground.height * mBackgroundEdgeRatio / 2f;
		// bgDeltaY is half the background's scaled height times mBackgroundEdgeRatio. Adding it to
		// the local position gives the upper edge point, which is taken to world space and then to
		// screen space.
		Vector3 localPos = mBackgroundTrans.localPosition;
		localPos.y += bgDeltaY;

		localPos = mBackgroundRootTrans.TransformPoint(localPos);

		Vector3 bgScreenPos = mMainCamera.WorldToScreenPoint(localPos);
		// If the upper edge sits below its allowed screen y, the content root moves vertically by
		// the world distance between the edge and that screen line at the edge's depth, with x and
		// z zeroed. Only one edge is corrected per call, so the lower edge is checked only when
		// the upper one needs no fix.
		if(bgScreenPos.y < mBackgroundUpperEdgeScreenPosY) {
			Vector3 offset = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundUpperEdgeScreenPosY), localPos.z) - localPos;
			offset.x = 0;
			offset.z = 0;
			mContentRootTrans.position += offset;
			return;
		}

		// 贴合背景下边缘
		localPos = mBackgroundTrans.localPosition;
		localPos.y -= bgDeltaY;
		localPos = mBackgroundRootTrans.TransformPoint(localPos);

		bgScreenPos = mMainCamera.WorldToScreenPoint(localPos);
		// Mirror case: a lower edge above its allowed screen y shifts the content by the same kind
		// of vertical offset.
		if(bgScreenPos.y > mBackgroundLowerEdgeScreenPosY) {
			Vector3 offset = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundLowerEdgeScreenPosY), localPos.z) - localPos;
			offset.x = 0;
			offset.z = 0;
			mContentRootTrans.position += offset;
		}
	}

	private void ResumeDressPlayStatus() {
		mPlayStatus = PlayStatus.DressPlay;
	}

	private void SwitchRoleUICategoryStep(bool pToNext) {
		// 处理循环思路
		if(pToNext) {
			// Going forward, LoadRoleData may advance the index itself past empty steps, so the
			// end check below must run after it. With three steps where step 1 is empty, from 0
			// the index becomes 1, LoadRoleData stores the empty step and moves on to 2.
			mCurrRoleUICategoryStepIndex++;
			if(mCurrRoleUICategoryStepIndex < mData.RoleCategoryStepOrders.Length) {
				LoadRoleData();
			}
			// Past the last step, the scene hands off to Spa and returns without touching the
			// panels.
			if(mCurrRoleUICategoryStepIndex >= mData.RoleCategoryStepOrders.Length) {
				mGameMainController.WillSwitchNextScene(GameSceneId.Spa);
				PSDKDoneFromScene();
				PlayEnd();
				return;
			}
		} else {
			// Going back skips the empty steps that going forward skipped.
			mCurrRoleUICategoryStepIndex--;
			// Going back with the same steps, from 2 the index drops to 1, which has no items,
			// then to 0; stepping back from the first non-empty step leaves for the Map scene.
			while(mCurrRoleUICategoryStepIndex >= 0 && !mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex].HasAvailableIconItemData) {
				mCurrRoleUICategoryStepIndex--;
			}
			if(mCurrRoleUICategoryStepIndex < 0) {
				mGameMainController.WillSwitchNextScene(GameSceneId.Map);
				PlayEnd();
				return;
			}
		}
		// On the backward path this reads the step data saved earlier, so a step can only be
		// revisited if LoadRoleData filled it in. Both directions skip empty steps, so the step
		// lists at least one category; taking its name [0] assumes it has at least one.
		List<TallenorUIDressCategoryData> availableUICategoryDatas = mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex].AvailableUICategoryDatas;
		mCurrUICategoryData = availableUICategoryDatas[0];
		mCurCategory = mCurrUICategoryData.Categories [0];
		// The old selected button belongs to the category panel that is about to be rebuilt, so
		// the reference is dropped instead of deselected. The rebuild reselects the button
		// matching mCurrUICategoryData.
		mCurrSelectedCategoryButton = null;
		mPlayStatus = PlayStatus.RoleIconPrepare;
		// Passing true rebuilds the category column as well, since each step has its own
		// categories.
		UpdateDressPanel(true);
	}

	// 立刻更新左侧分类及着装图标面板
	private void UpdateDressPanel(bool pReloadCategory) {
		// Only starts a chain. Hiding the icon panel fires OnDressIconPanelDisappeared, which also
		// hides the category panel when a reload is asked for, and PlayUpdate rebuilds once both
		// are hidden.
		mUICategoryPanelShouldReload = pReloadCategory;
		mUiRoleIconTransition.Disappear();
	}

	private void LoadRoleData() {
		// Also stops the recursion below when every remaining step is empty.
		if(mCurrRoleUICategoryStepIndex >= mData.RoleCategoryStepOrders.Length) {
			return;
		}
		if(mRoleUICategoryStepDatas == null) {
			// Created once with one entry per step. Entries for skipped steps still hold their
			// empty step data, which the backward walk uses to skip them.
			mRoleUICategoryStepDatas = new GameDressUICategoryStepData[mData.RoleCategoryStepOrders.Length];
		}
		GameDressUICategoryStepData stepData = new GameDressUICategoryStepData();
		// Each step starts from the slots dressed in the previous step, so compatibility checks
		// see earlier choices; step 0 starts empty.
		if(mCurrRoleUICategoryStepIndex > 0) {
			stepData.AddDressedSlotInfo(mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex - 1].DressedSlotInfo);
		}
		Dictionary<GameDressSubCategory, string> dressUiCategoryInfos = mData.DressUISubCategoryInfos(GameDressMainCategory.Role);
		// Category names come from the role sub-category table. Categories that are unknown,
		// hidden from the panel or without item packs are left out.
		foreach(string subCategory in dressUiCategoryInfos.Values) {
			TallenorUIDressCategoryData uiCategoryData = TallenorDressAssetManager.SharedManager.DressUICategoryData(subCategory);
			if(uiCategoryData == null || !uiCategoryData.ShouldShowInPanel) {
				continue;
			}
			List<TallenorDressCategoryItemPackData> itemPackDatas = uiCategoryData.CategoryItemPackDatas;
			if(itemPackDatas == null || itemPackDatas.Count <= 0) {
				continue;
			}
			// This list is shared by all packs of one category and is passed to the step after
			// each pack, so by the last pack it holds the kept items of every compatible pack.
			List<TallenorDressIconCategoryItemData> availableIconItemDatas = new List<TallenorDressIconCategoryItemData>();
			foreach(TallenorDressCategoryItemPackData itemPackData in itemPackDatas) {
				if(!stepData.IsCompatibleWithCategoryData(itemPackData)) {
					continue;
				}
				Dictionary<string, TallenorDressIconCategoryItemData> itemDatas = itemPackData.ItemDatas;
				foreach(TallenorDressIconCategoryItemData itemData in itemDatas.Values) {
					// An item is kept only if it has both an icon name and an atlas icon name, is
					// compatible with the step's dressed slots, and, for style items, its model
					// pack is not hidden.
					if(string.IsNullOrEmpty(itemData.itemInfo.icon) || string.IsNullOrEmpty(itemData.itemInfo.iconInUiAtlas)) {
						continue;
					}
					if(!stepData.IsCompatibleWithIconItemData(itemData)) {
						continue;
					}
					// 跳过未找到的风格着装
					if((itemData is TallenorDressStyleCategoryItemData)
						&& TallenorDressAssetManager.SharedManager.DressModelPackIsHidden(((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo.modelPack)) {
						continue;
					}
					availableIconItemDatas.Add(itemData);
				}
				// 更新分类可用选项计数
                stepData.AddAvailableIconItemDatas(uiCategoryData, availableIconItemDatas);
            }
		}// end 筛选各分类的可用选项
		// Stored before the skip so the entry exists even for an empty step.
		mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex] = stepData;
		if(!stepData.HasAvailableIconItemData) {
			// 如果该阶段或该分类下没有可用选项，直接跳过
			mCurrRoleUICategoryStepIndex++;
			LoadRoleData();
		}
	}

	private void SwitchDressUiCategoryButtons(UIPanel pUIPanel) {
		// <1/3> 清空原有UICategoryButtons
		UIGrid uiGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		// Old buttons are deactivated right away because Destroy only takes effect later in the
		// frame.
		GameUIDressCategoryFrameSpriteButton[] uiCategoryBtns = uiGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		foreach(GameUIDressCategoryFrameSpriteButton button in uiCategoryBtns) {
			button.gameObject.SetActive(false);
			GameObject.Destroy(button.gameObject);
		}

		// <2/3> 重置UI着装按钮
		if(mCurrRoleUICategoryStepIndex >= 0 && mCurrRoleUICategoryStepIndex < mData.RoleCategoryStepOrders.Length) {
			bool isMusicOn = mMainController.MusicIsOn;

			List<TallenorUIDressCategoryData> availableCategoryDatas = mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex].AvailableUICategoryDatas;
			foreach(TallenorUIDressCategoryData categoryData in availableCategoryDatas) {
				// One button is made per available category of the step, in the order the
				// categories were added while loading.
				GameObject iconObject = TallenorGlobalDefs.AddChild(uiGrid.gameObject, uiCategoryButtonObjectPrefab);
				if(iconObject == null) {
					// 内部已做输出
					continue;
				}
				GameUIDressCategoryFrameSpriteButton iconButton = iconObject.GetComponent<GameUIDressCategoryFrameSpriteButton>();
				// 绑定事件
				iconButton.onWidgetClicked += OnDressCategoryButtonClicked;
				iconButton.onWidgetPressed += OnDressCategoryButtonPressed;
				// 赋值
				iconButton.ItemUiAtlas = mNeedMatchedUIAtlas;
				iconButton.ItemData = categoryData;
				// 设置音效播放开启状态
				UIPlaySound playSound = iconButton.GetComponent<UIPlaySound>();
				if(playSound != null) {
					playSound.enabled = isMusicOn;
				}

				// 切换并记录选中的分类按钮
				if(mCurrUICategoryData == categoryData) {
					SwitchUICategoryButton(iconButton);
				}
			}

			// 左侧UI着装分类归位
			Vector3 uiPos = pUIPanel.transform.localPosition;
			// The panel moves back to its saved y with zero clip offset, scrolling the column to
			// its start, and the grid is laid out again on its next update.
			uiPos.y = mUiDressCategoryPanelOriginPosY;
			pUIPanel.transform.localPosition = uiPos;
			pUIPanel.clipOffset = Vector2.zero;
			// 排版
			uiGrid.repositionNow = true;
		}
	}

	void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData) {
		// <1/3> 清空原有UI着装图标，以及其中的图集引用，并复位位置和裁剪
		UIGrid uiGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		// Bundle references of the buttons being removed are collected first and released only at
		// the end.
		List<TallenorAssetBundleRefData> icon_bundle_listOfItemData = new List<TallenorAssetBundleRefData>();
		GameUIDressIconSpriteButton[] uiIconBtns = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
		foreach(GameUIDressIconSpriteButton button in uiIconBtns) {
			if(button.ItemData != null && button.ItemData.linkedIconPackBundleData != null) {
				icon_bundle_listOfItemData.Add(button.ItemData.linkedIconPackBundleData);
				button.ItemData = null;
			}
			button.gameObject.SetActive(false);
			GameObject.Destroy(button.gameObject);
		}
		// DetachChildren unparents the destroyed icons at once so the new ones are laid out alone;
		// Destroy would only remove them at the end of the frame.
		uiGrid.transform.DetachChildren();
		// <2/3> 重置UI着装图标
		if(pUICategoryData != null) {
			bool isMusicOn = mMainController.MusicIsOn;
			// Icons come from the current step's filtered list for this category.
			List<TallenorDressIconCategoryItemData> availableIconItemDatas = mRoleUICategoryStepDatas[mCurrRoleUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);

			for(int i=0; i<availableIconItemDatas.Count; i++) {
				TallenorDressIconCategoryItemData itemData = availableIconItemDatas[i];

				GameObject iconObject;
				// If the category's first name contains "dress", the head prefab with 170-unit
				// cells is used; any other category uses the regular prefab with 120-unit cells.
				if (pUICategoryData.Categories [0].Contains ("dress")) {
					iconObject = TallenorGlobalDefs.AddChild (uiGrid.gameObject, uiIconItemHeadObjectPrefab);
					uiGrid.cellHeight = 170;
				} else {
					iconObject = TallenorGlobalDefs.AddChild (uiGrid.gameObject, uiIconItemObjectPrefab);
					uiGrid.cellHeight = 120;
				}


				if(iconObject == null) {
					// 内部已做输出
					continue;
				}
				GameUIDressIconSpriteButton iconButton = iconObject.GetComponent<GameUIDressIconSpriteButton>();
				// 绑定事件
				iconButton.onWidgetClicked += OnDressIconItemClicked;
				iconButton.onWidgetPressed += OnDressIconItemPressed;
				// 赋值（包括增加引用计数）（其中会更新mUiAtlasPackNameOnPanel以及mUIAtlasIconsOnPanel）
				iconButton.ItemData = itemData;
				iconObject.name = "_" + itemData.itemInfo.name;


				// RoleItemData tags the icon with the role type of its category and an index that
				// the click handler uses for the face type, skin color or morph.
				RoleItemData roleItemData = iconObject.AddComponent<RoleItemData> ();
					
				roleItemData.RoleType  = GetRoleItemType(pUICategoryData.Categories[0]);

				// Only the first six positions keep their own index: the seventh icon (i = 6) and
				// every later one get 0.
				if (i < 6) {
					roleItemData.index = i;	
				} else {
					roleItemData.index = 0;	
				}
				if(itemData is TallenorDressStyleCategoryItemData) {
					// 判断是否处于解锁状态
					TallenorDressStyleCategoryItemData styleItemData = (TallenorDressStyleCategoryItemData)itemData;
					TallenorDressStyleItemInfo styleItemInfo = ((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo;
					// A style item is locked when its model pack is locked and it has not been
					// unlocked by a reward. IsNew is shown only for unlocked items that the asset
					// manager reports as newly unlocked.
					iconButton.Locked = mDressAssetManager.DressModelPackIsLocked(styleItemInfo.modelPack) &&
						!mDressController.DressItemIsRewardUnlocked(styleItemInfo.modelItem);
					iconButton.IsNew = (!iconButton.Locked
						&& mDressAssetManager.DressStylePackIsItemNewUnlocked(styleItemData.linkedIconPackBundleData.IconPackInfo, styleItemInfo.id));
				}
				// 设置音效播放开启状态
				UIPlaySound playSound = iconButton.GetComponent<UIPlaySound>();
				if(playSound != null) {
					playSound.enabled = isMusicOn;
				}
				// 忽略深度，指定大小
				UISprite uiSprite = iconObject.GetComponent<UISprite>();
				uiSprite.autoResizeBoxCollider = true;
			}

			// 左侧UI着装归位
			Vector3 uiPos = pUIPanel.transform.localPosition;

			// 强制排版
			uiGrid.sorting = UIGrid.Sorting.None;

			// With sorting off, icons stay in list order. The panel then returns to its saved y
			// with a zero clip offset.
			uiGrid.repositionNow = true;
			uiPos.y = mUiDressIconPanelOriginPosY;
			pUIPanel.transform.localPosition = uiPos;
			pUIPanel.clipOffset = Vector2.zero;
			// 解决开始滚动时候被遗弃在上侧的图标排版问题
			if(pUICategoryData.IsNew) {
				// clamp position
				int hang = ( availableIconItemDatas.Count + uiGrid.maxPerLine - 1) / uiGrid.maxPerLine;
				var uiheight = hang * uiGrid.cellHeight;
				pUIPanel.transform.localPosition += new Vector3(0, uiheight, 0);
				// clamp clipOffset
				pUIPanel.clipOffset -= new Vector2(0, uiheight);
			}
		}// end if(pUICategoryData != null)

		// <3/3> 删除多余的图射资源
		foreach(TallenorAssetBundleRefData dataRef in icon_bundle_listOfItemData) {
			dataRef.CleanAllUnusedDatas();
		}


        TallenorDressAssetManager.SharedManager.CleanAllUnusedUiAtlasDatas();

        mGameMainController.RequestCleanAssets();
	}

	private RoleTypes GetRoleItemType(string pCategoryName){

		// Maps category names to role types; any unlisted name falls back to RoleTypes.Zui.
		switch (pCategoryName) {
		case "rolenose":
			return  RoleTypes.BiZi;
		case "roleface":
			return  RoleTypes.Lian;
		case "rolechain":
			return  RoleTypes.XiaBa;
		case "roleeye":
			return  RoleTypes.Yan;
		case "rolemouth":
			return  RoleTypes.Zui;
		case "roleskin":
			return  RoleTypes.SkinColor;
		case "roledress":
			return  RoleTypes.Dress;
		default:
			return  RoleTypes.Zui;
		}
	}

	//---------------------------------------------------OnDressCategoryPanel
	private void OnDressCategoryPanelAppeared(TallenorUITransitionPlayer pPanel) {
		// 激活对应类型的选项，立刻着装图标过渡
		if(mUiRoleIconTransition.IsHided) {
			// Entered after PlayUpdate shows the category panel. It brings the icon panel in if it
			// is still hidden, then rebuilds the category buttons.
			mUiRoleIconTransition.Appear();
		}
		SwitchDressUiCategoryButtons(mRoleCategoryPanel);
	}

	private void OnDressCategoryPanelDisappeared(TallenorUITransitionPlayer pPanel) {
	}

	private void OnDressIconPanelAppeared(TallenorUITransitionPlayer pPanel) {
	}

	private void OnDressIconPanelDisappeared(TallenorUITransitionPlayer pPanel) {
		// 立刻着装面板，以及分类面板完成离场
		if(mUICategoryPanelShouldReload) {
			mUiRoleCategoryTransition.Disappear();
		}
	}

	private IEnumerator DressIconPanelAppear(float pNormalizedTime, Action pEndAction) {
		// Scrolling is turned off while the spring runs.
		UIScrollView scrollView = mUiRoleIconTransition.GetComponent<UIScrollView>();
		scrollView.enabled = false;
		UIPanel panel = mUiRoleIconTransition.GetComponent<UIPanel>();
		Vector3 pos = panel.transform.localPosition;
		// Target y is the position plus the clip offset, which is the resting place where the
		// offset would be zero. After a 360-unit shift the panel sits at origin + 360 with clip
		// offset -360, so it springs back to the origin.
		pos.y += panel.clipOffset.y;
		// SpringPanel moves the panel toward the target at strength 13 and reports through
		// onFinished. The loop polls that flag once per frame before calling pEndAction.
		SpringPanel springPanel = SpringPanel.Begin(mUiRoleIconTransition.gameObject, pos, 13f);
		bool finished = false;
		springPanel.onFinished = () => {
			finished = true;
		};
		while(!finished) {
			yield return new WaitForEndOfFrame();
		}
		if(pEndAction != null) {
			pEndAction();
		}
		scrollView.enabled = true;
	}

	private IEnumerator DressIconPanelDisappear(float pNormalizedTime, Action pEndAction) {
		UIScrollView scrollView = mUiRoleIconTransition.GetComponent<UIScrollView>();
		scrollView.enabled = false;
		UIPanel panel = mUiRoleIconTransition.GetComponent<UIPanel>();
		Vector3 pos = panel.transform.localPosition;
		// Target is one clip-region height (baseClipRegion.w) below the resting place, moving the
		// icons out of view. With a zero offset and a 500-unit clip area, the panel springs 500
		// units down.
		pos.y += (panel.clipOffset.y - panel.baseClipRegion.w);
		SpringPanel springPanel = SpringPanel.Begin(mUiRoleIconTransition.gameObject, pos, 13f);
		bool finished = false;
		springPanel.onFinished = () => {
			finished = true;
		};
		while(!finished) {
			yield return new WaitForEndOfFrame();
		}
		if(pEndAction != null) {
			pEndAction();
		}
		scrollView.enabled = false;
	}

	/// <summary>
	/// Reselects the category button whose data matches mCurrUICategoryData, stopping at the first
	/// match.
	/// </summary>
	private void RefreshCategoryItems() {
		UIGrid uiGrid = mRoleCategoryPanel.GetComponentInChildren<UIGrid>();
		GameUIDressCategoryFrameSpriteButton[] categoryButtons = uiGrid.gameObject.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		foreach(GameUIDressCategoryFrameSpriteButton button in categoryButtons) {
			if(button.ItemData == mCurrUICategoryData) {
				SwitchUICategoryButton(button);
				break;
			}
		}
	}

	#region UICategoryItemEvent
	#region UICategoryButtonHandle

	// 所以请注意默认传参不要置null
    private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton) {
        // Deselecting the old button also clears mCurrUICategoryData, so it is non-null afterwards
        // only when a button is passed; passing null leaves no current category.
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

	private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem) {
		if(!AllowUITouch) {
			return;
		}
        // 进场中不允许切换分类
        if(!mUiRoleCategoryTransition.IsShowed) {
            return;
        }

        // 如果选中一样的分类不作修改处理
        if(pItem == mCurrSelectedCategoryButton) {
            return;
        }

		// 操作
		SwitchUICategoryButton((GameUIDressCategoryFrameSpriteButton)pItem);
		// False keeps the category column and replaces only the icon panel.
		UpdateDressPanel(false);

        // 附带资源加载操作
        mPlayStatus = PlayStatus.RoleIconPrepare;

		GameUIDressCategoryFrameSpriteButton sp_Btn = (GameUIDressCategoryFrameSpriteButton)pItem;
		// mCurCategory is updated and the character refocused for the new category before its
		// icons appear.
		mCurCategory = sp_Btn.ItemData.Categories[0];
		SetRoleOritation(mCurCategory);
	}

	private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown) {
	}
	#endregion
	#region Start Role Test
	private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem) {

		GameUIDressIconSpriteButton iconItem = (GameUIDressIconSpriteButton)pItem;
		// A locked icon is never applied. A reward-ad unlock runs if the free option is shown;
		// otherwise the dresses store opens.
		if(iconItem.Locked) {
			// 尝试解锁
			if(iconItem.IsGetFreeShowed) {
				// 多次解锁
				GameUnlockItemController controller = iconItem.GetComponent<GameUnlockItemController>();
				if(controller == null) {
					controller = iconItem.gameObject.AddComponent<GameUnlockItemController>();
					controller.unlockEffectObjectPrefab = unlockEffectPrefab;
				}
				
				// When the ad flow reports back, every icon in the same grid refreshes its lock
				// flag. On success this icon is unlocked and recorded as a reward unlock through
				// its style item data.
				StartCoroutine(controller.ShowRewardAdsUnlockItem(delegate (bool pResult) {
					// 刷新左侧分类列表
					UIGrid uiGrid = iconItem.GetComponentInParent<UIGrid>();
					if(uiGrid != null) {
						GameUIDressIconSpriteButton[] iconButtons = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
						foreach(GameUIDressIconSpriteButton button in iconButtons) {
							button.UpdateLockFlag();
							
						}
					}
					if(pResult) {
						iconItem.Locked = false;
						TallenorDressStyleCategoryItemData styleItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
						mDressController.AddRewardUnlockDressItem(styleItemData.StyleItemInfo.modelItem);
					}
				}));
			} else {
				// 尝试显示商店
				StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
			}
			return;
		}

		// Applying an item sets FromHome and resumes the idle animation, then moves the selection
		// highlight to this icon.
		mData.FromHome = true;
		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
		if(mCurrIconSpriteButton != null) {
			mCurrIconSpriteButton.Selected = false;
		}
		mCurrIconSpriteButton = pItem.GetComponent<GameUIDressIconSpriteButton>();
		mCurrIconSpriteButton.Selected = true;
		// Skin color tints both the body and the face material with the color at the icon's index.
		if ((pItem.GetComponent<RoleItemData>().RoleType) == RoleTypes.SkinColor) {
			Color skinColor = mData.GetRoleSkinColor(pItem.gameObject.GetComponent<RoleItemData> ().index);
			mBodyMaterial.color = skinColor;
			mFaceMaterial.color = skinColor;
		}else if(pItem.GetComponent<RoleItemData> ().RoleType == RoleTypes.Dress){
			// Dress icons at index 0 to 5 pick Face1 to Face6 and ask the face controller to
			// update; for any other index the player type stays as it was.
			if (pItem.GetComponent<RoleItemData> ().index == 0) {
				mData.CurrentPlayerType = GamePlayerTypes.Face1;
			}
			if (pItem.GetComponent<RoleItemData> ().index == 1) {
				mData.CurrentPlayerType = GamePlayerTypes.Face2;
			}
			if (pItem.GetComponent<RoleItemData> ().index == 2) {
				mData.CurrentPlayerType = GamePlayerTypes.Face3;
			}
			if (pItem.GetComponent<RoleItemData> ().index == 3) {
				mData.CurrentPlayerType = GamePlayerTypes.Face4;
			}
			if (pItem.GetComponent<RoleItemData> ().index == 4) {
				mData.CurrentPlayerType = GamePlayerTypes.Face5;
			}
			if (pItem.GetComponent<RoleItemData> ().index == 5) {
				mData.CurrentPlayerType = GamePlayerTypes.Face6;
			}
			GameFaceController.SharedController.ChanceFaceType = GameFaceController.PlayStatus.UpDate;
		} else {
			// Every other role type is passed with its index to the face controller's morph
			// setter.
			GameFaceController.SharedController.SetTypeMegaMorph(pItem.GetComponent<RoleItemData>().RoleType,pItem.gameObject.GetComponent<RoleItemData> ().index);
		}
		// The character is refocused for the current category after every applied choice.
		SetRoleOritation(mCurCategory);
	}


	private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown) {
	}
	#endregion
	#endregion
	private void SetRoleOritation(string pCategory) {
		if(string.IsNullOrEmpty(pCategory)) {
			return;
		}
		// Focus position, uniform scale and facing angle come from the category's global info; an
		// empty name does nothing.
		TallenorDressGlobalCatetoryInfo focusInfo = TallenorDressAssetManager.SharedManager.GetDressCategoryInfo(pCategory);
		StartCoroutine(FocusSceneContent(focusInfo.focusPos, Vector3.one * focusInfo.focusScale, focusInfo.focusAngle));
	}

	// pCharacterAngle == 0f（正对镜头）；pDuration < 0f (自动匹配时间）
	private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle, float pDuration = -1f) {
		// Waits for the character to exist, then stops any running focus and waits for it to end,
		// so only one focus drives the transform at a time.
		while(mCharacterTrans == null) {
			yield return new WaitForEndOfFrame();
		}
		// 先停下进行中的聚焦，同一时间只有一个聚焦
		if(mContentIsFocusing) {
			mContentFocusForceStop = true;
		}
		while(mContentIsFocusing) {
			yield return new WaitForEndOfFrame();
		}
		mContentIsFocusing = true;
		// The x position is taken from the root at every step, so focusing moves the character
		// only in y and z.
		pPosition.x = mCharacterRootTrans.localPosition.x;
		Vector3 characterEulerAngles  = mCharacterTrans.localEulerAngles;
		characterEulerAngles.y = TallenorGlobalDefs.WrapAngle(characterEulerAngles.y);
		pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
		float angle = TallenorGlobalDefs.WrapAngle(pCharacterAngle - characterEulerAngles.y);
		// The target lies the wrapped difference away, so the turn takes the short way round.
		pCharacterAngle = characterEulerAngles.y + angle;
		if(pDuration < 0f) {
			// The automatic duration adds a quarter of the position distance, the full scale
			// distance and the turn counted in quarter turns, then clamps to 1-2 seconds. Moving 2
			// units (0.5), scaling from 6 to 7 on all axes (about 1.73) and turning 90 degrees (1)
			// sum to about 3.23, which clamps to 2.
			pDuration = Vector3.Distance(pPosition, mCharacterRootTrans.localPosition) / 4;
			pDuration += Vector3.Distance(pScale, mCharacterRootTrans.localScale);
			pDuration += Mathf.Abs(angle) / 90;
			pDuration = Mathf.Clamp(pDuration, 1f, 2f);
		}
		float time = 0f;
		while(time < pDuration) {
			yield return new WaitForEndOfFrame();
			// 拖动或新的聚焦打断聚焦，停在当前位置
			if(mContentFocusForceStop) {
				// On a stop request the focus ends where it is and clears both flags.
				mContentFocusForceStop = false;
				mContentIsFocusing = false;
				yield break;
			}
			time += Time.deltaTime;
			pPosition.x = mCharacterRootTrans.localPosition.x;
			// Each frame lerps from the current value toward the target with t = time / duration,
			// so the motion eases out and reaches the target once t hits 1.
			mCharacterRootTrans.localPosition = Vector3.Lerp(mCharacterRootTrans.localPosition, pPosition, time / pDuration);
			mCharacterRootTrans.localScale = Vector3.Lerp(mCharacterRootTrans.localScale, pScale, time / pDuration);
			characterEulerAngles.y = Mathf.Lerp(characterEulerAngles.y, pCharacterAngle, time / pDuration);
			characterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
			characterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
			mCharacterTrans.localEulerAngles = characterEulerAngles;

			// 贴合背景边缘
			FitToBackgroundEdges();
		}
		// 最终校准
		pPosition.x = mCharacterRootTrans.localPosition.x;
		// Final values are set exactly and the content is fitted once more, since the last frame's
		// lerp may stop short.
		mCharacterRootTrans.localPosition = pPosition;
		mCharacterRootTrans.localScale = pScale;
		characterEulerAngles.y = pCharacterAngle;
		characterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
		characterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
		mCharacterTrans.localEulerAngles = characterEulerAngles;
		FitToBackgroundEdges();
		mContentIsFocusing = false;
	}

	private bool CheckItemHasRemainingCount(GameObject pGo) {
		// Returns true at once for unlocked icons. For a locked one it starts the reward-ad unlock
		// or opens the store and returns false without waiting for the result; a successful unlock
		// also allows dragging the icon.
		GameUIDressIconSpriteButton iconItem = pGo.GetComponent<GameUIDressIconSpriteButton>();
		if(!iconItem.Locked) {
			return true;
		}
		if(iconItem.IsGetFreeShowed) {
			// 多次解锁
			GameUnlockItemController controller = iconItem.GetComponent<GameUnlockItemController>();
			if(controller == null) {
				controller = iconItem.gameObject.AddComponent<GameUnlockItemController>();
				controller.unlockEffectObjectPrefab = unlockEffectPrefab;
			}
			StartCoroutine(controller.ShowRewardAdsUnlockItem(delegate (bool pResult) {
				// 刷新左侧分类列表
				UIGrid uiGrid = iconItem.GetComponentInParent<UIGrid>();
				if(uiGrid != null) {
					GameUIDressIconSpriteButton[] iconButtons = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
					foreach(GameUIDressIconSpriteButton button in iconButtons) {
						button.UpdateLockFlag();
					}
				}
				if(pResult) {
					iconItem.Locked = false;
					TallenorDressStyleCategoryItemData styleItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
					mDressController.AddRewardUnlockDressItem(styleItemData.StyleItemInfo.modelItem);

					// 特殊处理：dress开始拖拽
					GameMakeupDragButton dragButton = iconItem.GetComponent<GameMakeupDragButton>();
					if(dragButton != null) {
						dragButton.AllowDrag = true;
					}
				}
			}));
		} else {
			// 尝试显示商店
			StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
		}
		return false;
	}

	private void OnMiniStoreFinished(GameStoreController.EventState pState) {
		// After a successful purchase, every style icon in the icon panel recomputes its lock
		// state and drag permission; other store events are ignored.
		if(pState == GameStoreController.EventState.BuySuccessful) {
			// 更新UI着装列表check状态
			UIGrid uiGrid = mRoleIconPanel.GetComponentInChildren<UIGrid>();
			if(uiGrid != null) {
				GameUIDressIconSpriteButton[] iconButtons = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
				foreach(GameUIDressIconSpriteButton button in iconButtons) {
					TallenorDressIconCategoryItemData itemData = button.ItemData;
					if(itemData is TallenorDressStyleCategoryItemData) {
						TallenorDressStyleCategoryItemData styleItemData = (TallenorDressStyleCategoryItemData)itemData;
						TallenorDressStyleItemInfo styleItemInfo = ((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo;
						button.Locked = mDressAssetManager.DressModelPackIsLocked(styleItemInfo.modelPack) &&
							!mDressController.DressItemIsRewardUnlocked(styleItemData.StyleItemInfo.modelItem);
						Debug.LogWarning("XXXXXXXX " + button.Locked);
						// 特殊处理：dress开始拖拽
						GameMakeupDragButton dragButton = button.GetComponent<GameMakeupDragButton>();
						if(dragButton != null) {
							dragButton.AllowDrag = !button.Locked;
						}
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Object tagged "Player", found in InitContent and reset in CleanContent.
	/// </summary>
	private GameObject mPlayerDoll;

	private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName) {
		if(string.IsNullOrEmpty(categoryName)) {
			return null;
		}
		// Searches the renderers of the currently dressed style items and returns the first one
		// whose style category matches the name, ignoring case. Returns null when none matches or
		// the name is empty.
		foreach(KeyValuePair<string, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers) {
			SkinnedMeshRenderer meshRenderer = pair.Value;
			if(meshRenderer != null) {
				TallenorDressStyleCategoryItemData itemData = mDressController.GetDressStyleCategoryItemData(meshRenderer.gameObject);
				if(itemData != null && itemData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase)) {
					return meshRenderer;
				}
			}
		}
		return null;
	}
}
