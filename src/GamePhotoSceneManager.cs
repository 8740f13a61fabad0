/*
 * Composes a photo scene in which the dressed character, an optional prince and an optional pet
 * stand in front of a background. The background is either a preloaded or album image or a live
 * device camera feed, run by GamePhotoSceneBgController, and the player can drag, pinch and twist
 * these objects before taking a screenshot. The class overrides the base scene manager's init,
 * play and clean hooks, and later hooks use what earlier ones fill in, such as the background
 * controller, the cached buttons and the shared character parent. Gesture handlers share hit-point
 * and target flags across a gesture's Started, Updated and Ended phases. The background mode
 * blocks all touch while it is Non or ModeSwitch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;

public class GamePhotoSceneManager : GameSceneManagerBase
{

    #region 变量
    /// <summary>
    /// Resources name of the prefab instantiated on each shoot press. The code takes a
    /// GameScreenshotCapture component from it and relies on that component's finish event to clear
    /// the processing flag.
    /// </summary>
    public string screenshotCaptureObjectPrefabName = "common_screenshot_capture";
    private GamePluginManager mPluginManager;
    private GameData mData;
	private GamePhotoSceneBgController mBackgroundController;
	/// <summary>
	/// Read from the character when MainController is set. Init, InitContent and SwitchPhotoType
	/// use it without a null check, so the controller has to be assigned before they run.
	/// </summary>
	private TallenorRoleIdleAnimationPlayer mCharacterIdleAnimPlayer;
	/// <summary>
	/// Chooses which dress effect the Common_Effect button plays next. PlayStart sets it true and
	/// each press flips it, so presses alternate suit effect, dressed effect, suit effect, and so
	/// on.
	/// </summary>
	private bool mIsDressedEffectIsShowed = false;
    /// <summary>
    /// Swipe tip object, found by tag on first use and cached afterwards.
    /// </summary>
    private GameObject mMoveBackgroundTips;
    /// <summary>
    /// Last value read from the "moveBackgroundTip" preference; 1 means the tip stays hidden.
    /// </summary>
    private int mMoveBackgroundFlags = 0;
    /// <summary>
    /// Handed to the background controller in Init and set to null in CleanUI.
    /// </summary>
    public Shader backCameraShader;
    public Shader frontCameraShader;
    #endregion

    #region 拍照
    /// <summary>
    /// Not null only between a shoot press and the capture's finish callback, which is also how
    /// repeated shoot presses are ignored.
    /// </summary>
    private GameScreenshotCapture mGameScreenshotCapture;
    /// <summary>
    /// While set, scene and UI touch are refused and the back key goes to the capture object.
    /// </summary>
    private bool mScreenshotIsProcessing = false;
    #endregion

    #region 触摸操作
    /// <summary>
    /// For a character or pet drag, the touch point at Started. For a background drag, the last
    /// touch point in the background root's local space.
    /// </summary>
    protected Vector3 mHitPointPos = Vector3.zero;
    /// <summary>
    /// For a character or pet drag or a pinch, the fixed vector from the object's root to the touch
    /// point. For a background drag, the delta of each update.
    /// </summary>
    protected Vector3 mHitPointOffset = Vector3.zero;
    /// <summary>
    /// Also read by the swipe handler, which keeps the value left by the most recent drag, pinch or
    /// two-finger start.
    /// </summary>
    protected bool mIsDragCharacter = false;
    protected bool mIsDragPet = false;
    #endregion


    #region UI成员
    // UI: 背景缩略图
    private GameUISpriteIDButton mImageAlbumButton;
    //UI：摄像头切换按钮
    private GameUISpriteIDButton mCameraSwitchButton;
    //UI：模式切换按钮
    private GameUISwitchSpriteIDButton mModeSwitchButton;
    /// <summary>
    /// Shared dress controller. Used for style item updates, the dress effects and the cape lookup.
    /// </summary>
    private TallenorDressController mDressController;
    //UI：专注效果
    private TweenScale mFocusEffectTweenScale;
    #endregion
    #region 场景对象成员
    //新增对象：照片场景特效
    public GameObject[] snowEffects;//特效
    private GameObject photoSceneEffect;//全部特效
    /// <summary>
    /// One spawned copy per snowEffects prefab at the same index. Every copy stays stopped until
    /// photoSceneEffectController plays one.
    /// </summary>
    private ParticleSystem[] mPhotoSceneEffects;
    private TallenorSceneObjectShadow mCharacterShadow;
	/// <summary>
	/// Created new on each InitCharacter call. It holds the character and the prince, so the two
	/// turn and tilt together, while pinch scaling is applied to mCharacterRootTrans above it.
	/// </summary>
	private Transform mDoubleParentTrans;//双人容器Trans
	private UISprite mSingleToDoubleSprite; //双人按钮Sprite
    /// <summary>
    /// The character's collider, found by InitCharacter. Its shape is changed for the photo scene
    /// and restored in CleanContent.
    /// </summary>
    private CapsuleCollider mPlayerCapsuleCollider;//玩家碰撞体
    private Transform mPetTrans;//宠物Trans 
    //新增对象：王子Trans
    private Transform mPrinceTrans;//王子Trans 
    //新增对象：宠物根Trans
    private Transform mPetRootTrans;//宠物根容器Trans
    /// <summary>
    /// Set by PlayEnd. From then on ProcessButtonClick returns false for every button without
    /// trying the base.
    /// </summary>
    private bool mIsEndGame=false;
    //新增对象：披风
    //新增成员：披风对象
    private SkinnedMeshRenderer mCapeObj;
    //新增成员：照片场景类型
    public enum PhotoTypes
    {
        Single  , //与角色单人照片
        WithPrince, //与角色单人加王子照片
        All,//与角色单人加王子与宠物照片
    }
    /// <summary>
    /// Each Photo_SingleToDouble press cycles this Single → WithPrince → All → Single. Pinch and
    /// two-finger drag choose between character and pet only when it is All.
    /// </summary>
    private PhotoTypes mPhotoType;
    //新增的播放变量
    private Vector3 mPlayerCapsuleColliderCenter;
    /// <summary>
    /// Together with the center field above, holds the collider shape captured just before
    /// InitCharacter overwrites it; CleanContent writes these values back.
    /// </summary>
    private float mPlayerCapsuleColliderRadius;
    private float mPlayerCapsuleColliderHeight;
    private bool mIsDoubleMode;
    /// <summary>
    /// Time.time at which PlayUpdate next restarts the paired clip. It starts at 0, so the first
    /// update in a paired type plays the clip at once.
    /// </summary>
    private float mDoubleTimeDuration;
    private float mSingleTimeDuration;
    #endregion

    #region 接口
    /// <summary>
    /// Only the setter is overridden. After the base stores the controller, the idle-animation
    /// player is read from mCharacterTrans, so the base must already have set that transform.
    /// </summary>
    public override ITallenorSceneManagerController MainController
    {
        set
        {
            base.MainController = value;
            if (mGameMainController != null)
            {
                mCharacterIdleAnimPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
            }
        }
    }
    #endregion

    #region 方法
    #region 初始化
    /// <summary>
    /// Takes the shared plugin manager, game data and dress controller. Then it finds the
    /// background controller on this object and copies the prefab, root and shaders into it, puts
    /// it in Non mode (so SceneIsIdling blocks touch until an image mode is reached) and prepares
    /// the first image.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        mPluginManager = GamePluginManager.ShareManager;
        mData = GameData.SharedData;
        mDressController = TallenorDressController.SharedController;
        // The lookup and the copying happen only while nothing is cached, so later Init calls keep
        // the first controller and the settings it received then.
        if (mBackgroundController == null)
        {
            mBackgroundController = GetComponent<GamePhotoSceneBgController>();
            if (mBackgroundController != null)
            {
                mBackgroundController.sceneBackgroundObjectPrefab = sceneBackgroundObjectPrefab;
                mBackgroundController.mBackgroundRootTrans = mBackgroundRootTrans;
                mBackgroundController.backCameraShader = backCameraShader;
                mBackgroundController.frontCameraShader = frontCameraShader;
            }

        }
        //初始化照片背景类型
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.Non;
        //初始化第一张照片
        mBackgroundController.InitFirstImageBackground();
        // Zeroes the local rotation of the object that carries the idle-animation player before
        // the content is laid out.
        mCharacterIdleAnimPlayer.gameObject.transform.localRotation = Quaternion.identity;
    }
    /// <summary>
    /// 初始化照片场景背景
    /// </summary>
    protected override void InitBackground()
    {
        // Runs SwitchToImageMode as a coroutine because it waits for the end of the frame and
        // animates the background. Since the mode is still Non here, that coroutine finds no
        // camera background to tear down.
        base.InitBackground();
        // The background root is made by the base InitBackground, after Init handed the other
        // settings on, so it is handed on here.
        mBackgroundController.mBackgroundRootTrans = mBackgroundRootTrans;
        //初始化为图片相册模式
        StartCoroutine(SwitchToImageMode());
    }
    /// <summary>
    /// 释放照片场景背景
    /// </summary>
    protected override void CleanBackground()
    {
        // Stops every coroutine started from this component, including mode switches, camera
        // switches and album picks, so none of them touches a background after it is cleaned.
        StopAllCoroutines();
        mBackgroundController.CleanImageBackground();
        mBackgroundController.CleanCameraBackground();
        base.CleanBackground();
    }
    /// <summary>
    /// 场景要素类型定义
    /// </summary>
    protected override void InitSceneElementTypes()
    {
        // Adds UI, content and background to the element flags the base already set, with a
        // bitwise OR, so base flags are kept.
        base.InitSceneElementTypes();
        //装载UI场景层、场景背景层、场景内容层
        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
    }
    /// <summary>
    /// 初始化场景内容
    /// </summary>
    protected override void InitContent()
    {
        // Shows the character and resets its dress and pose. It then fixes the root and camera at
        // the photo framing, spawns the stopped effects and places the shadow, and finally runs
        // InitCharacter to build the prince and pet layout before starting the photo idle poses.
        base.InitContent();
        mCharacterRootTrans.gameObject.SetActive(true);
        mCharacterTrans.gameObject.SetActive(true);
        //保留配饰，显示配饰
        mDressController.UpdateStyleItems(false, true, true);
        //停止角色待机动作，复位到培训师加载后的待机状态
        mDressController.StopCharacterIdleAnimation(false);
        //初始化角色根节点的位置、旋转和缩放
        if (mCharacterRootTrans != null)
        {
            mCharacterRootTrans.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            mCharacterRootTrans.transform.eulerAngles = Vector3.zero;
            // A root scale of 9 lies inside the 5 to 10 range that the pinch handler clamps the
            // character to.
            mCharacterRootTrans.transform.localScale = Vector3.one * 9f;
            mCharacterTrans.transform.localEulerAngles = Vector3.zero;
        }
        // The camera is placed at local (0, 0.3, 1.2) with a world yaw of -180 degrees each time
        // content starts, which undoes any framing left from elsewhere.
        mMainCamera.transform.localPosition = new Vector3(0, 0.3f, 1.2f);
        mMainCamera.transform.eulerAngles = new Vector3(0, -180, 0);
        //实例化照片特效
        mPhotoSceneEffects = new ParticleSystem[snowEffects.Length];
        // Each prefab is cloned under the scene root and stopped at once. An empty snowEffects
        // array leaves mPhotoSceneEffects empty, and photoSceneEffectController checks for that.
        for (int i = 0; i < snowEffects.Length; i++)
        {
            mPhotoSceneEffects[i] = AddDynamicChildObject<ParticleSystem>(mSceneRootTrans.gameObject, snowEffects[i]);
            mPhotoSceneEffects[i].transform.localPosition = new Vector3(0f, 0.8f, 0f);
            mPhotoSceneEffects[i].transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            // A clone whose name contains "heart" replaces the default placement just set with its
            // own position and a flipped rotation.
            if (mPhotoSceneEffects[i].gameObject.name.Contains("heart"))
            {
                mPhotoSceneEffects[i].transform.localPosition = new Vector3(0f, -0.2f, -0.25f);
                mPhotoSceneEffects[i].transform.localEulerAngles = new Vector3(-90f, -180f, 0f);
            }
            mPhotoSceneEffects[i].Stop();
        }
        // The shadow is searched for among the character root's children. When none is found, its
        // placement is skipped.
        mCharacterShadow = mCharacterRootTrans.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (mCharacterShadow != null)
        {
            mCharacterShadow.transform.localPosition = new Vector3(0f, 0f, 0f);
            mCharacterShadow.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
        }
        //初始化角色
        InitCharacter();
        //更新待机动画
        UpdateIdleAnimation();
    }
    /// <summary>
    /// 释放场景内容
    /// </summary>
    protected override void CleanContent()
    {
        // Undoes InitContent and InitCharacter: it restores the shadow, the idle player and the
        // cape, moves the character back under its root, destroys the per-visit parent and prince,
        // resets the shared pet root and the collider shape, and then runs the base cleanup.
        if (mCharacterShadow != null)
        {
            mCharacterShadow.transform.localPosition = Vector3.zero;
            mCharacterShadow.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
        }
        if (mCharacterIdleAnimPlayer != null)
        {
            mCharacterIdleAnimPlayer.enabled = true;
        }
        if (mCharacterTrans != null)
        {
            //展示披风
            if (mCapeObj != null)
            {
                mCapeObj.gameObject.SetActive(true);
            }
            // The character has to be re-parented to the root before the shared parent is
            // destroyed below, because destroying a GameObject also destroys its children.
            mCharacterTrans.parent = mCharacterRootTrans;
            mCharacterTrans.gameObject.SetActive(false);
            mCharacterTrans.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
        if (mDoubleParentTrans != null)
        {
            // InitCharacter makes a new shared parent on each visit, so this one is destroyed.
            Destroy(mDoubleParentTrans.gameObject);
        }
        if (mCharacterRootTrans != null)
        {
            mCharacterRootTrans.gameObject.SetActive(false);
        }
        if (photoSceneEffect != null)
        {
            photoSceneEffect = null;
        }
        if (mPetTrans != null)
        {
            mPetTrans.gameObject.SetActive(false);
            mPetTrans = null;
        }
        // InitCharacter loads a new prince each visit, so this copy is destroyed and not just
        // hidden.
        if (mPrinceTrans != null)
        {
            mPrinceTrans.gameObject.SetActive(false);
            Destroy(mPrinceTrans.gameObject);
            mPrinceTrans = null;
        }
        // The pet root belongs to GamePetController and is shared, so it is reset and not
        // destroyed. Its scale is set to zero here, and InitCharacter sets it back to 1.3.
        if (mPetRootTrans != null)
        {
            mPetRootTrans.localPosition = Vector3.zero;
            mPetRootTrans.localEulerAngles = Vector3.zero;
            mPetRootTrans.localScale = Vector3.zero;
        }
        //复原碰撞体的数值
        if (mPlayerCapsuleCollider != null)
        {
            // Writes back the values captured in InitCharacter before it applied the photo shape.
            mPlayerCapsuleCollider.center = mPlayerCapsuleColliderCenter;
            mPlayerCapsuleCollider.radius = mPlayerCapsuleColliderRadius;
            mPlayerCapsuleCollider.height = mPlayerCapsuleColliderHeight;
        }
        base.CleanContent();
    }
    /// <summary>
    /// 初始化UI
    /// </summary>
    protected override void InitUI()
    {
        // Renames the UI root and applies the saved swipe-tip state. It then connects the click
        // and press events of every sprite button and switch button under the root and caches the
        // buttons that InitButtonSettings recognises. SwitchToImageMode and SwitchToCameraMode use
        // those cached buttons without null checks. Finally it resets the gesture prompts and
        // finds the focus effect.
        base.InitUI();
        //初始化为照片相机场景UIRoot2D
        mUiRootTrans.gameObject.name = "UI Root (2D) - Photo";
        //更新背景滑动提示
        UpdateMoveBackgroundTips(true, true);
        //注册UI按钮事件
        GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        // GetComponentsInChildren skips inactive children by default, so buttons that are inactive
        // at this point get no handlers and are not cached.
        foreach (GameUISpriteIDButton button in buttons)
        {
            button.onWidgetClicked += OnSpriteButtonClicked;
            button.onWidgetPressed += OnSpriteButtonPressed;
            InitButtonSettings(button);
        }
        GameUISwitchSpriteIDButton[] switchButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
        foreach (GameUISwitchSpriteIDButton button in switchButtons)
        {
            button.onWidgetClicked += OnSwitchSpriteButtonClicked;
            button.onWidgetPressed += OnSwitchSpriteButtonPressed;
            InitButtonSettings(button);
        }
        // These are the three gestures that the drag, two-finger drag and pinch handlers report as
        // used when they end.
        mGameMainController.GesturePromptResetIcons(SceneId, new TallenorGestureType[] { TallenorGestureType.Drag, TallenorGestureType.TwoFingerDrag, TallenorGestureType.Pinch });
        //获取聚焦特效
        GameObject focusEffect = GameObject.FindGameObjectWithTag("Photo_Focus_Effect");
        if (focusEffect != null)
        {
            focusEffect.SetActive(false);
            mFocusEffectTweenScale = focusEffect.GetComponent<TweenScale>();
            if (mFocusEffectTweenScale != null)
            {
                //聚焦特效播放完毕回调
                EventDelegate.Add(mFocusEffectTweenScale.onFinished, OnFocusEffectFinished);
            }
        }
    }
    /// <summary>
    /// 释放UI
    /// </summary>
    protected override void CleanUI()
    {
        //照片界面中的摄像头Shader
        backCameraShader = null;
        // Clears the second camera shader, matching the back camera shader line above.
        frontCameraShader = null;
        if (mSingleToDoubleSprite != null)
        {
            mSingleToDoubleSprite = null;
        }
        CleanUIRootTextures();
        base.CleanUI();
    }
    #endregion

    #region 场景对象构建

    /// <summary>
    /// 初始化角色
    /// </summary>
    private void InitCharacter()
    {
        //创建一换容器
		mDoubleParentTrans = new GameObject("DoubleCharacterParentTrans").transform;
		// When the character sits directly under the root, as CleanContent leaves it, the new
		// parent takes over its local position. The character, zeroed inside the parent, then
		// stays where it stood.
		mDoubleParentTrans.parent = mCharacterRootTrans;
		mDoubleParentTrans.localPosition = mCharacterTrans.localPosition;
		mDoubleParentTrans.localScale = Vector3.one;

		// From here on the character moves and rotates through this parent. Only CleanContent
		// returns it to the root.
		mCharacterTrans.parent = mDoubleParentTrans;
        //初始化角色的位置,角色根节点插在角色上面
        mCharacterTrans.transform.localScale = Vector3.one;
        mCharacterTrans.transform.localPosition = Vector3.zero;
        //实例化王子
        mPrinceTrans = AddDynamicChildObject<Transform>(mDoubleParentTrans.gameObject, Resources.Load(mData.GetGroomDatas()[mData.CurrentGroomDress].groomPerfab) as GameObject);
        mPrinceTrans.transform.localScale = Vector3.one;
		mPrinceTrans.name = "Prince";
        // Both lookups expect the prince prefab to contain a shadow component and a child named
        // "doll_yinying(Clone)" with a MeshRenderer. The shadow is set slightly below zero and
        // that renderer is forced on.
        mPrinceTrans.GetComponentInChildren<TallenorSceneObjectShadow>().ShadowPositionY = -0.002f;
		mPrinceTrans.Find("doll_yinying(Clone)").GetComponent<MeshRenderer>().enabled = true;
        //实例化后关闭王子
        mPrinceTrans.gameObject.SetActive(false);

        // The pet is switched on through its controller, but its root is hidden just below, so the
        // pet appears only once the type reaches All.
        GamePetController.ShareController.SetPetActive(true);    //强制开启宠物
        mPetRootTrans = GamePetController.ShareController.CurPetRootTrans;

        // The pet root gets a fixed local position beside the character on each visit. Any earlier
        // drag of the pet is reset here.
        mPetRootTrans.localPosition = new Vector3(-0.2f, 0.05f, 0.2f);
        mPetRootTrans.gameObject.SetActive(false);
      
        // The audio component is read twice. The volume is set to 1 only when an AudioSource
        // exists on the current pet.
        if (GamePetController.ShareController.CurPetTrans.GetComponent<AudioSource>() != null)
        {
            GamePetController.ShareController.CurPetTrans.GetComponent<AudioSource>().volume = 1;
        }
        //宠物缩放
        GamePetController.ShareController.CurPetTrans.transform.localScale = Vector3.one * 4f;
        // The model itself is scaled by 4 on the line above and its root by 1.3. A pet pinch later
        // keeps the root scale between 1 and 2.5.
        mPetRootTrans.transform.localScale = Vector3.one * 1.3f;
        //宠物面向是随角色
        WindowAutoYaw windowAutoYaw = GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>();
        // The component is added only when it is missing, so repeat visits reuse it. Its uiCamera
        // is the camera NGUI reports for layer 4.
        if (windowAutoYaw == null)
        {
            windowAutoYaw = GamePetController.ShareController.CurPetRootTrans.gameObject.AddComponent<WindowAutoYaw>();
        }
        windowAutoYaw.uiCamera = NGUITools.FindCameraForLayer(4);
        //角色场景_拍照优化后，将mDoubleParentTrans整个角色的绕x轴旋转10度，让整个角色的整体比例变小
        mDoubleParentTrans.localEulerAngles = Vector3.right * 10f;
        //获取角色碰撞体型号
        mPlayerCapsuleCollider = mCharacterRootTrans.GetComponentInChildren<CapsuleCollider>();
        // The original shape is saved before the photo shape (center y 0.038, radius 0.024, height
        // 0.08) is applied. SwitchPhotoType later changes only the radius: 0.02 for Single and
        // 0.024 for WithPrince.
        mPlayerCapsuleColliderCenter = mPlayerCapsuleCollider.center;
        mPlayerCapsuleColliderRadius = mPlayerCapsuleCollider.radius;
        mPlayerCapsuleColliderHeight = mPlayerCapsuleCollider.height;
        //更改碰撞体型号
        mPlayerCapsuleCollider.center = new Vector3(0, 0.038f, 0f);
        mPlayerCapsuleCollider.radius = 0.024f;
        mPlayerCapsuleCollider.height = 0.08f;
        //隐藏披风
        mCapeObj = FindCurDressedStyleMeshRenderer("normal_capes");
        // The cape renderer is the first dressed renderer in the "normal_capes" category. It is
        // hidden for the photo and shown again in CleanContent.
        if (mCapeObj != null)
        {
            mCapeObj.gameObject.SetActive(false);
        }
        //初始化照片类型
        mPhotoType = PhotoTypes.Single;
    }
    /// <summary>
    /// The background distance becomes two thirds of the base value; for example, a base distance
    /// of 3 becomes 2.
    /// </summary>
    protected override void InitBackgroundDistance()
    {
        base.InitBackgroundDistance();
        mBackgroundDistance /= 1.5f;
    }
    #endregion

    #region 场景逻辑

    /// <summary>
    /// 场景开关声音
    /// </summary>
    /// <param name="pEnabled"></param>
    public override void SwitchSceneSound(bool pEnabled)
    {
        base.SwitchSceneSound(pEnabled);
    }
    /// <summary>
    /// 开始播放
    /// </summary>
    protected override void PlayStart()
    {
        // Starts the photo-and-role background music and sets the effect toggle, so that the first
        // Common_Effect press plays the suit effect.
        base.PlayStart();
        //播放RoleAndPhotoScene背景音乐
        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.PhotoAndRole),true);
        //是否展示特色服饰OR美型套装的开关
        mIsDressedEffectIsShowed = true;
    }

    /// <summary>
    /// 结束播放
    /// </summary>
    protected override void PlayEnd()
    {
        // Switching to Non mode makes SceneIsIdling false, so touch is refused while the scene
        // ends, and mIsEndGame stops any further button handling.
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.Non;
        //结束游戏
        mIsEndGame = true;
        base.PlayEnd();
    }
    /// <summary>
    /// 播放更新
    /// </summary>
    protected override void PlayUpdate()
    {
        // Keeps the camera texture orientation current every frame. In the two paired types it
        // also replays the paired clip from game data on both the character and the prince each
        // time the stored end time passes.
        base.PlayUpdate();
        mBackgroundController.UpdateCameraBackgroundTextureDirection();
        //新增：照片模式牵动作播放
        if (mPhotoType == PhotoTypes.WithPrince || mPhotoType == PhotoTypes.All)
        {
            //双人牵动作播放
            if (mDoubleTimeDuration < Time.time)
            {
                // The end time set just below is the current time plus the clip length minus one
                // frame. For example, at Time.time 10 with a 3 s clip and a 0.02 s frame, the next
                // play is due after 12.98. Both models must have a clip with that name.
                var tmpDoubleBrideAnimDatas = mData.GamePhotoSceneDoubleBrideAnimDatas();
                //set the time
                mDoubleTimeDuration = Time.time + mCharacterTrans.GetComponent<Animation>()[tmpDoubleBrideAnimDatas.TargetAnimName].length - Time.deltaTime;
                // Only "photo_s_breath" is switched to loop, on both models. Other clips keep
                // their own wrap mode.
                if (tmpDoubleBrideAnimDatas.TargetAnimName == "photo_s_breath")
                {
                    mCharacterTrans.GetComponent<Animation>()[tmpDoubleBrideAnimDatas.TargetAnimName].wrapMode = WrapMode.Loop;
                    mPrinceTrans.GetComponent<Animation>()[tmpDoubleBrideAnimDatas.TargetAnimName].wrapMode = WrapMode.Loop;
                };

                mCharacterTrans.GetComponent<Animation>().Play(tmpDoubleBrideAnimDatas.TargetAnimName);
                mPrinceTrans.GetComponent<Animation>().Play(tmpDoubleBrideAnimDatas.TargetAnimName);
            }
        }
    }
    /// <summary>
    /// 处理Android设备的返回按键事件
    /// </summary>
    /// <returns></returns>
    public override bool ProcessBackEvent()
    {
        // Returns true when the back key is consumed: by the base, by a running screenshot (passed
        // on to the capture object when it exists), or by leaving for the map. In Non mode it
        // returns false and does nothing, which covers the time before the first image mode and
        // after PlayEnd.
        if (base.ProcessBackEvent())
        {
            return true;
        }
        //拍照过程中的返回响应由拍照管理器处理
        if (mScreenshotIsProcessing)
        {
            if (mGameScreenshotCapture != null)
            {
                mGameScreenshotCapture.ProcessBackEvent();
            }
            return true;
        }
        if (mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.Non)
        {
            return false;
        }
        // Names the map as the next scene, calls the platform hook with an empty string and then
        // ends play. Any mode other than Non, including ModeSwitch, takes this path.
        mGameMainController.WillSwitchNextScene(GameSceneId.Map);
        PSDKBackToMapFromScene(string.Empty);
        PlayEnd();
        return true;
    }

    /// <summary>
    /// 切换到图片模式
    /// </summary>
    /// <returns></returns>
    IEnumerator SwitchToImageMode()
    {
        // Waits for the end of the frame. It then puts the scene in ModeSwitch, which blocks
        // touch, and hides the camera button. When coming from camera mode it turns the camera
        // background from (0,0,0) to (90,0,0) about x over 1 and cleans it. It then loads the
        // preloaded image, turns it from 90 back to 0, shows the album button and settles in
        // ImageMode.
        yield return new WaitForEndOfFrame();
        // Read before the mode is overwritten with ModeSwitch. On the first entry from Non it is
        // false, so no camera cleanup runs.
        bool needCleaned = mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.CameraMode;
        Vector3 eulerAngle = Vector3.zero, middleEulerAngle = Vector3.zero;
        middleEulerAngle.x = 90f;
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.ModeSwitch;
        mCameraSwitchButton.gameObject.SetActive(false);

        if (needCleaned)
        {
            // Yielding on a nested StartCoroutine waits for the rotation to finish before the
            // camera background is cleaned.
            yield return StartCoroutine(
                mBackgroundController.RotateBackground(
                    mBackgroundController.CurrCameraBackgroundTrans, 1f, eulerAngle, middleEulerAngle));
            mBackgroundController.CleanCameraBackground();
        }

        mBackgroundController.InitPreloadedImageBackground();

        yield return StartCoroutine(
            mBackgroundController.RotateBackground(
                mBackgroundController.CurrImageBackgroundTrans, 1f, middleEulerAngle, eulerAngle));
        mImageAlbumButton.gameObject.SetActive(true);
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.ImageMode;
        // The switch button shows on for image mode and off for camera mode, which
        // SwitchToCameraMode sets.
        mModeSwitchButton.IsOn = true;
    }
    /// <summary>
    /// 切换到相机模式
    /// </summary>
    /// <returns></returns>
    IEnumerator SwitchToCameraMode()
    {
        // Mirrors SwitchToImageMode in the other direction, with the camera background shown
        // through SwitchCamera.
        yield return new WaitForEndOfFrame();

        // Without a camera device it waits on the alert coroutine and exits before any state
        // changes, so the scene stays in image mode.
        if (!TallenorPlatformSpecialSettings.CameraDeviceIsAvailable)
        {
            yield return StartCoroutine(mPluginManager.AlertViewShow(Localization.Get("txt_prompt_title_info"),
                Localization.Get("txt_prompt_info_camera_not_available"),
                Localization.Get("txt_prompt_button_ok")));
            yield break;
        }

        // Read before ModeSwitch is set. Only a switch that starts from ImageMode tears down the
        // preloaded image.
        bool needCleaned = mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.ImageMode;
        Vector3 eulerAngle = Vector3.zero, middleEulerAngle = Vector3.zero;
        middleEulerAngle.x = 90f;
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.ModeSwitch;
        mImageAlbumButton.gameObject.SetActive(false);
        if (needCleaned)
        {
            yield return StartCoroutine(
                mBackgroundController.RotateBackground(
                    mBackgroundController.CurrImageBackgroundTrans, 1f, eulerAngle, middleEulerAngle));
            mBackgroundController.CleanPreloadedImageBackground();
        }

        mBackgroundController.InitCameraBackground();

        // Waits for the camera switch to complete. The camera switch button is then shown only
        // when the background controller's CanSwitchCamera is true.
        yield return StartCoroutine(mBackgroundController.SwitchCamera(2f, true));
        if (mBackgroundController.CanSwitchCamera)
        {
            mCameraSwitchButton.gameObject.SetActive(true);

        }
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.CameraMode;
        mModeSwitchButton.IsOn = false;
    }
    /// <summary>
    /// 更新背景滑动动提示显示与隐藏
    /// </summary>
    /// <param name="bInit"></param>
    private void UpdateMoveBackgroundTips(bool bInit, bool bActive = true)
    {
        // Finds the tip by tag once and caches it. Without a tip the method does nothing.
        if (mMoveBackgroundTips == null)
        {
            mMoveBackgroundTips = GameObject.FindWithTag("Tips_MoveBackground");
        }
        if (mMoveBackgroundTips == null)
        {
            return;
        }
        if (bInit)
        {
            // 默认显示，用户滑动背景后隐藏该提示,新加的判断当两个场景间跳转时不进行显示判断
            mMoveBackgroundFlags = PlayerPrefs.GetInt("moveBackgroundTip");
            // PlayerPrefs.GetInt returns 0 for a missing key, so the tip shows on first use. With
            // bInit the tip can only be hidden, never shown.
            if (mMoveBackgroundFlags == 1)
                mMoveBackgroundTips.SetActive(false);
        }
        else
        {
            // Saves 0 when the tip stays visible and 1 when it is hidden, then saves the game
            // record. The end of a background drag passes false, which hides the tip for later
            // visits too.
            PlayerPrefs.SetInt("moveBackgroundTip", bActive ? 0 : 1);
            mData.SaveRecord();
            mMoveBackgroundTips.SetActive(bActive);
        }
    }
    #endregion

    #region 事件响应
    #region 手势事件

    #region 可用手势类型列表
    /// <summary>
    /// Adds Down, Tap, Swipe, Drag, Pinch and TwoFingerDrag to the base's valid gesture flags with
    /// bitwise OR.
    /// </summary>
    protected override void InitSceneGestureTypes()
    {
        base.InitSceneGestureTypes();
        //Down
        mValidGestureTypes |= TallenorGestureType.Down;
        //Tap Swipe Drag Pinch TwoFingerDrag
        mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Swipe |
            TallenorGestureType.Drag | TallenorGestureType.Pinch | TallenorGestureType.TwoFingerDrag;
    }
    #endregion
    #region 不同手势的相互替代关系表
    /// <summary>
    /// Records TwoFingerDrag as inferior to Pinch and Drag as inferior to Swipe in the base's map.
    /// </summary>
    protected override void InitSceneGestureMaps()
    {
        base.InitSceneGestureMaps();
        mInferiorityGestureMaps.Add(TallenorGestureType.Pinch, new TallenorGestureType[] { TallenorGestureType.TwoFingerDrag });
        mInferiorityGestureMaps.Add(TallenorGestureType.Swipe, new TallenorGestureType[] { TallenorGestureType.Drag });
    }
    #endregion

    #region 场景特定的手势事件处理，包括基础和被替代的手势事件
    /// <summary>
    /// Any tap the base does not take moves the focus effect to the tap point and plays its tween
    /// forward. The point is converted with the camera that renders the effect's layer.
    /// </summary>
    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        if (base.ProcessSceneTapAfterBase(pTapGesture))
        {
            return true;
        }
        if (mFocusEffectTweenScale != null)
        {
            //当前相机聚焦点
            Camera _FocusCamera = NGUITools.FindCameraForLayer(mFocusEffectTweenScale.gameObject.layer);
            if (_FocusCamera != null)
            {
                mFocusEffectTweenScale.gameObject.transform.position = _FocusCamera.ScreenToWorldPoint(pTapGesture.Position);
            }

            mFocusEffectTweenScale.gameObject.SetActive(true);
            mFocusEffectTweenScale.PlayForward();
        }
        // Returns true even when there is no focus effect, so no tap goes beyond this handler.
        return true;
    }
    /// <summary>
    /// 场景拖动手势事件
    /// </summary>
    /// <param name="pDragGesture"></param>
    /// <returns></returns>
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        // At Started it picks the object under the finger with the main camera's culling mask: the
        // character root, the pet root, or the background. Character and pet drags keep the
        // touch-to-root offset so the object does not jump. Background drags send only horizontal
        // steps to the background controller.
        if (base.ProcessSceneDragAfterBase(pDragGesture))
        {
            return true;
        }
        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                //拖动角色
                GameObject pickedObject = TallenorGlobalDefs.PickObject(mMainCamera, pDragGesture.Position, mMainCamera.cullingMask);
                // Both flags are recomputed at each drag start, so a drag that misses both objects
                // counts as a background drag.
                mIsDragCharacter = pickedObject == mCharacterRootTrans.gameObject;
                mIsDragPet = pickedObject == mPetRootTrans.gameObject;
                if (mIsDragCharacter)
                {
                    mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mCharacterRootTrans.position.z);
                    // For example, a touch at world (0.5, 1) on a root at (0.3, 0.2) gives an
                    // offset of (0.2, 0.8). Each update then sets root = touch − offset, which
                    // keeps that gap.
                    mHitPointOffset = mHitPointPos - mCharacterRootTrans.position;
                }
                else if (mIsDragPet)
                {
                    mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mPetRootTrans.position.z);
                    mHitPointOffset = mHitPointPos - mPetRootTrans.position;
                }
                else
                {
                    mBackgroundController.OnGestureStartDrag();
                    // The background start point is kept in the background root's local space with
                    // z zeroed, so later deltas do not depend on where that root has moved.
                    mHitPointPos = mBackgroundRootTrans.InverseTransformPoint(
                    TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mBackgroundRootTrans.position.z));
                    mHitPointPos.z = 0f;
                }
                break;
            case ContinuousGesturePhase.Updated:
                if (mIsDragCharacter)
                {
                    mCharacterRootTrans.position = TallenorGlobalDefs.GetWorldPos(
                        mMainCamera, pDragGesture.Position, mCharacterRootTrans.position.z) - mHitPointOffset;
                }
                else if (mIsDragPet)
                {
                    mPetRootTrans.position = TallenorGlobalDefs.GetWorldPos(
                        mMainCamera, pDragGesture.Position, mPetRootTrans.position.z) - mHitPointOffset;
                }
                else
                {
                    Vector3 vDragPos = mBackgroundRootTrans.InverseTransformPoint(
                        TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mBackgroundRootTrans.position.z));
                    vDragPos.z = 0f;
                    // y is copied from the previous point, so each delta is horizontal only. For
                    // example, a move from local x 1.0 to 1.4 sends (0.4, 0, 0).
                    vDragPos.y = mHitPointPos.y;
                    mHitPointOffset = vDragPos - mHitPointPos;
                    mHitPointPos = vDragPos;
                    mBackgroundController.OnGestureDraging(mHitPointOffset);
                }
                break;
            case ContinuousGesturePhase.Ended:
                if (mIsDragCharacter)
                {
                    mGameMainController.GesturePromptGestureUsed(this.SceneId, TallenorGestureType.Drag);
                }
                else if (mIsDragPet)
                {
                    mGameMainController.GesturePromptGestureUsed(this.SceneId, TallenorGestureType.Drag);
                }
                else
                {
                    mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
                    mBackgroundController.OnGestureEndDrag();
                    // The first finished background drag hides the swipe tip and saves that
                    // choice.
                    UpdateMoveBackgroundTips(false, false);
                }
                break;
        }
        //拖动角色的情况下不传递手势事件
        return mIsDragCharacter;
    }
    /// <summary>
    /// 场景缩放手势事件
    /// </summary>
    /// <param name="pPinchGesture"></param>
    /// <returns></returns>
    protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
    {
        // At Started it picks the pinch target and fixes an anchor at the target's own x and the
        // touch's z-plane y. Each update multiplies the scale by 1 + Delta × 0.008, clamps it,
        // scales the offset by the same ratio and places the root at anchor − offset. This keeps
        // the anchored point of the model still. The handler always returns true.
        if (base.ProcessScenePinchAfterBase(pPinchGesture))
        {
            return true;
        }

        switch (pPinchGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                //角色滑动或宠物
                GameObject pickedObject = TallenorGlobalDefs.PickObject(mMainCamera, pPinchGesture.Position, mMainCamera.cullingMask);
                mIsDragCharacter = pickedObject == mCharacterRootTrans.gameObject;
                mIsDragPet = pickedObject == mPetRootTrans.gameObject;
                //双人场景，宠物在滑动中不出屏幕
                if (mPhotoType == PhotoTypes.All && mIsDragPet)
                {
                    // This branch runs only in All mode with the pet picked. In every other case
                    // the anchor is taken from the character, even when the pet or the background
                    // was touched.
                    mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pPinchGesture.Position, mPetRootTrans.position.z);
                    mHitPointPos.x = mPetRootTrans.position.x;
                    mHitPointOffset = mHitPointPos - mPetRootTrans.position;
                }
                //正常滑动小于0.7f时角色不出屏幕
                else
                {
                    mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pPinchGesture.Position, mCharacterRootTrans.position.z);
                    // The horizontal anchor is fixed to the character's own x rather than the touch
                    // point, so scaling only shifts the character vertically.
                    mHitPointPos.x = mCharacterRootTrans.position.x;
                    mHitPointOffset = mHitPointPos - mCharacterRootTrans.position;
                }
                break;
            case ContinuousGesturePhase.Updated:
                //双人场景宠物进行速放
                if (mPhotoType == PhotoTypes.All && mIsDragPet)
                {
                    // Pet scale is clamped to 1 to 2.5. For example, a scale of 1.3 with Delta 100
                    // becomes 1.3 × 1.8 = 2.34.
                    float newPetScale = Mathf.Clamp(mPetRootTrans.localScale.x * (1f + pPinchGesture.Delta * .008f), 1f, 2.5f);
                    mHitPointOffset *= newPetScale / mPetRootTrans.localScale.x;
                    mPetRootTrans.localScale = Vector3.one * newPetScale;
                    mPetRootTrans.position = mHitPointPos - mHitPointOffset;
                }
                //双人场景主体角色进行缩放
                else if ((mPhotoType == PhotoTypes.All && mIsDragCharacter) || mPhotoType != PhotoTypes.All)
                {
                    // Character scale is clamped to 5 to 10. For example, a scale of 9 with Delta
                    // 50 gives 9 × 1.4 = 12.6, which is clamped to 10. Outside All mode the
                    // character scales whatever the pinch started on.
                    float newCharacterScale = Mathf.Clamp(mCharacterRootTrans.localScale.x * (1 + pPinchGesture.Delta * 0.008f), 5f, 10f);

                    // Scaling the offset by new/old scale (10/9 in the example) keeps the same
                    // point of the model under the fixed anchor.
                    mHitPointOffset *= newCharacterScale / mCharacterRootTrans.localScale.x;
                    mCharacterRootTrans.localScale = Vector3.one * newCharacterScale;
                    mCharacterRootTrans.position = mHitPointPos - mHitPointOffset;
                }
                break;
            case ContinuousGesturePhase.Ended:
                mGameMainController.GesturePromptGestureUsed(this.SceneId, TallenorGestureType.Pinch);
                break;
        }
        return true;
    }
    protected override bool ProcessSceneSwipeAfterBase(SwipeGesture pSwipeGesture)
    {
        if (base.ProcessSceneSwipeAfterBase(pSwipeGesture))
        {
            return true;
        }
        // Only a swipe that starts on the background root held by the main controller, and not
        // during a character drag, is handled. Left and right swipes go to the background
        // controller. Up and down swipes still return true.
        GameObject pickedObject = TallenorGlobalDefs.PickObject(mMainCamera, pSwipeGesture.StartPosition, mMainCamera.cullingMask);
        if (pickedObject != mMainController.SceneBackgroundRootTrans.gameObject)
        {
            return false;
        }
        if (mIsDragCharacter)
        {
            //不响应背景切换
            return false;
        }
        switch (pSwipeGesture.Direction)
        {
            case FingerGestures.SwipeDirection.Left:
            case FingerGestures.SwipeDirection.Right:
                mBackgroundController.OnGestureSwip(mMainCamera, pSwipeGesture);
                break;
        }
        return true;
    }
    protected override bool ProcessSceneTwoFingerDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneTwoFingerDragAfterBase(pDragGesture))
        {
            return true;
        }
        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                //拖动角色
                if (mPhotoType == PhotoTypes.All)
                {
                    // Targets are picked only in All mode. In the other types the shared parent
                    // turns, so the character and the prince rotate together.
                    GameObject pickedObject = TallenorGlobalDefs.PickObject(mMainCamera, pDragGesture.Position, mMainCamera.cullingMask);
                    mIsDragCharacter = pickedObject == mCharacterRootTrans.gameObject;
                    mIsDragPet = pickedObject == mPetRootTrans.gameObject;
                }
                break;
            case ContinuousGesturePhase.Updated:
                //双人场景并拖动宠物
                if (mPhotoType == PhotoTypes.All && mIsDragPet)
                {
                    // Rotates about y by half of the horizontal finger movement, with the sign
                    // reversed. For example, DeltaMove.x of 20 turns the pet model by −10 degrees.
                    // In All mode a start on neither object leaves both flags false, and nothing
                    // turns.
                    GamePetController.ShareController.CurPetTrans.Rotate(0f, -pDragGesture.DeltaMove.x / 2, 0f);
                }
                //单人照片场景或双人场景且拖动的角色
                else if ((mPhotoType == PhotoTypes.All && mIsDragCharacter) || mPhotoType != PhotoTypes.All)
                {
                    mDoubleParentTrans.Rotate(0f, -pDragGesture.DeltaMove.x / 2, 0f);
                }
                break;
            case ContinuousGesturePhase.Ended:
                mGameMainController.GesturePromptGestureUsed(this.SceneId, TallenorGestureType.TwoFingerDrag);
                break;
        }
        return true;
    }

    protected override bool AllowSceneTouch
    {
        get
        {
            // Scene gestures are refused unless the scene is playing, no screenshot is running and
            // SceneIsIdling is true. Only then does the base decide.
            if (mSceneStatus != SceneStatus.ScenePlay || mScreenshotIsProcessing)
            {
                return false;
            }
            if (!SceneIsIdling)
            { return false; }
            return base.AllowSceneTouch;
        }
    }
    #endregion

    #endregion

    #region 按钮事件
    protected void InitButtonSettings(IGameUIButtonIdentifier pButton)
    {
        // Caches the buttons that later code shows, hides or restyles, keyed by ButtonId. If two
        // buttons share an id, the one visited last is kept.
        switch (pButton.ButtonId)
        {
            case GameButtonId.Photo_CameraSwitch:
                mCameraSwitchButton = pButton as GameUISpriteIDButton;
                break;
            case GameButtonId.Photo_ImageAlbum:
                mImageAlbumButton = pButton as GameUISpriteIDButton;
                break;
            case GameButtonId.Photo_ModeSwitch:
                mModeSwitchButton = pButton as GameUISwitchSpriteIDButton;
                break;
                //新增：获取单人双人切换按钮
            case GameButtonId.Photo_SingleToDouble:
                mSingleToDoubleSprite = (pButton as GameUISpriteIDButton).gameObject.GetComponent<UISprite>();
                break;
        }
    }
    /// <summary>
    /// 处理UI按钮点击
    /// </summary>
    /// <param name="pButton"></param>
    /// <returns></returns>
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        // Handles the photo-scene buttons here and passes any other id to the base. After PlayEnd
        // every click returns false.
        if (mIsEndGame)
        {
            return false;
        }
        bool isProcessed = true;
        switch (pButton.ButtonId)
        {
            case GameButtonId.Photo_ImageAlbum:
                //如果当前插件管理器没有正在使用保存图片，允许读取图片库图片
                if (!mPluginManager.IsSavingToAlbum)
                {
                    SelectImageFromAlbum();
                }
                break;
            case GameButtonId.Photo_ModeSwitch:

                // A mode switch starts only from ImageMode or CameraMode. During ModeSwitch or Non
                // the press changes nothing but still counts as processed.
                switch (mBackgroundController.CurrBackgroundMode)
                {
                    //当前是图片模式
                    case GamePhotoSceneBgController.BackgroundMode.ImageMode:
                        StartCoroutine(SwitchToCameraMode());
                        break;
                    //当前是拍照模式
                    case GamePhotoSceneBgController.BackgroundMode.CameraMode:
                        StartCoroutine(SwitchToImageMode());
                        break;
                }
                break;
            //点击按钮播放个性服饰
            case GameButtonId.Common_Effect:
                // The toggle is flipped after each press, so the effect played alternates between
                // the two dress effects.
                if (mIsDressedEffectIsShowed)
                {
                    //播放个性套服效果
                    TallenorDressController.SharedController.DressShowPhotoSuitEffect();
                }
                else
                {
                    //播放个性装扮效果
                    TallenorDressController.SharedController.DressShowPhotoDressedEffect();
                }
                mIsDressedEffectIsShowed = !mIsDressedEffectIsShowed;
                break;
            //点击拍照按钮
            case GameButtonId.Common_Shoot:
                //检查GameScreenshotCapture是否为空
                if (mGameScreenshotCapture != null)
                {
                    break;
                }
                // Creates the capture object from Resources and subscribes to its finish event.
                // The processing flag set here blocks touch until OnScreenshotProcessFinished
                // clears it.
                GameObject _ScreenshotCaptureObject = Instantiate(Resources.Load(screenshotCaptureObjectPrefabName)) as GameObject;
                if (_ScreenshotCaptureObject != null)
                {
                    mGameScreenshotCapture = _ScreenshotCaptureObject.GetComponent<GameScreenshotCapture>();
                    //GameScreenshotCapture脚本的委托事件注册
                    mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
                    //修改拍照设置
                    mScreenshotIsProcessing = true;
                }
                break;
            //点击前一个照片按钮,切换背景
            case GameButtonId.Photo_ImagePrev:
                mBackgroundController.SelectNextImage(false);
                break;
            //点击后一个照片按钮,切换背景
            case GameButtonId.Photo_ImageNext:
                mBackgroundController.SelectNextImage(true);
                break;
            //摄像机切换按钮点击
            case GameButtonId.Photo_CameraSwitch:
                StartCoroutine(mBackgroundController.SwitchCamera(2f, false));
                break;
            //点击返回打开按钮
            case GameButtonId.Common_Next:
                //Platform代码 - 所有界面透出 - 从当前界面返回
                PSDKDoneFromScene();
                // Before this, the platform hook for leaving the scene is called; then the scene
                // switches to GroomDress.
                EnterGameScene(GameSceneId.GroomDress);
                break;
            //点击所有界面唯一特效
            case GameButtonId.Photo_Effect:
                photoSceneEffectController();
                break;
            //新增：点击按钮切换单人与多人照片场景
            case GameButtonId.Photo_SingleToDouble:
                SwitchPhotoType();
                //更换单人双人sprite
                string singlesprite = "double";
                if (mPhotoType == PhotoTypes.WithPrince)
                {
                    singlesprite = "double_pet";
                }
                if (mPhotoType == PhotoTypes.All)
                {
                    singlesprite = "single";
                }
                mSingleToDoubleSprite.spriteName = singlesprite;
                mSingleToDoubleSprite.MakePixelPerfect();
                break;
            default:
                isProcessed = false;
                break;
        }
        if (!isProcessed)
        {
            // Only ids this switch does not handle reach the base.
            isProcessed = base.ProcessButtonClick(pButton);
        }
        return isProcessed;
    }
    #endregion

    #region 拍照点击响应

    #region 随机播放照片特效
    /// <summary>
    /// Index of the effect played last. Because it starts at 0, the first pick also avoids index 0
    /// whenever there are two or more effects.
    /// </summary>
    private int mLastRandom = 0;

    private void photoSceneEffectController()
    {
        // Plays one effect chosen at random. With two or more effects it draws again until the
        // index differs from the last one; with a single effect it plays index 0 every time.
        if (mPhotoSceneEffects.Length == 0)
        {
            return;
        }
        // With int arguments, Random.Range excludes the upper bound, so the index runs from 0 to
        // Length − 1.
        int random = UnityEngine.Random.Range(0, mPhotoSceneEffects.Length);
        while (mLastRandom == random && mPhotoSceneEffects.Length > 1)
        {
            random = UnityEngine.Random.Range(0, mPhotoSceneEffects.Length);
        }
        mLastRandom = random;
        mPhotoSceneEffects[random].Play();
    }
    #endregion

    #region 打开系统相册操作
    /// <summary>
    /// 选择相册图片
    /// </summary>
    public void SelectImageFromAlbum()
    {
        //将正在读取相册标志置为true
        mBackgroundController.AlbumPictureIsProcessing = true;
        //屏幕上用于采样的图片位置点
        Vector2 pickedPos = Vector2.zero;
        //如果相册按钮对象不为空，将屏幕上的采样位置点更新到相册按钮处
        if (mImageAlbumButton != null)
        {
            // The screen point given to the album picker is the album button's position. It stays
            // at (0, 0) when the button or its NGUI camera is missing.
            Camera _ImageAlbumRayCastCamera = NGUITools.FindCameraForLayer(mImageAlbumButton.gameObject.layer);
            if (_ImageAlbumRayCastCamera != null)
            {
                pickedPos = _ImageAlbumRayCastCamera.WorldToScreenPoint(mImageAlbumButton.transform.position);
            }
        }
        // The album flag set above blocks touch through SceneIsIdling.
        // ImageBackgroundPickedFromPhotoAlbum is the only place in this class that clears it.
        StartCoroutine(GamePluginManager.ShareManager.PhotoAlbumPickImage(pickedPos, ImageBackgroundPickedFromPhotoAlbum));
    }
    /// <summary>
    /// Callback of the album picker. It gives the picked texture to the background controller and
    /// then releases the touch block.
    /// </summary>
    private void ImageBackgroundPickedFromPhotoAlbum(TallenorTextureRefData pTextureData)
    {
        mBackgroundController.SetImage(pTextureData);
        mBackgroundController.AlbumPictureIsProcessing = false;
    }
    #endregion
    #region 相机状态相关
    /// <summary>
    /// 当前插件管理器中摄像头是否可以进行切换
    /// </summary>
    private bool CanSwitchCamera
    {
        get
        {
            // True only when the plugin manager reports both a back and a front webcam device
            // name.
            return !string.IsNullOrEmpty(mPluginManager.BackWebCamDeviceName) &&
                !string.IsNullOrEmpty(mPluginManager.ForeWebCamDeviceName);
        }
    }
    #endregion
    #region 截图完成回调
    //截图完成回调
    private void OnScreenshotProcessFinished()
    {
        // Dropping the reference lets the next shoot press create a new capture. The main
        // controller is then asked to clean assets before touch is allowed again.
        mGameScreenshotCapture = null;
        mGameMainController.RequestCleanAssets();
        //修改拍照设置
        mScreenshotIsProcessing = false;
    }
    #endregion

    #endregion

    #region 响应触摸操作
    /// <summary>
    /// 是否允许响应触摸操作
    /// </summary>
    protected override bool AllowUITouch
    {
        // Uses the same three checks as AllowSceneTouch in a different order, and only then asks
        // the base.
        get
        {
            //场景不处于闲置状态中
            if (!SceneIsIdling)
            {
                return false;
            }
            if (mSceneStatus != SceneStatus.ScenePlay || mScreenshotIsProcessing)
            {
                return false;
            }
            return base.AllowUITouch;
        }
    }
    #endregion

    #endregion

    #region 重写方法
    /// <summary>
    /// 界面加载完成后的事件
    /// </summary>
    protected override bool IsSceneReadyForInitialization
    {
        get
        {
            // Holds initialization back until the background controller reports that its image is
            // updated. Without a controller, the base alone decides.
            if (mBackgroundController != null && !mBackgroundController.BackgroundImageIsUpdated)
            {
                return false;
            }
            return base.IsSceneReadyForInitialization;
        }
    }
    #region 自定义方法
    /// <summary>
    /// 场景对象是否闲置中
    /// </summary>
    private bool SceneIsIdling
    {
        // False in Non or ModeSwitch mode, and false while store product info is updating, an
        // album pick is running or the camera is switching. AllowSceneTouch and AllowUITouch both
        // require it.
        get
        {
            //背景模式为None
            if (mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.Non ||
                mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.ModeSwitch)
            {
                return false;
            }
            //正在更新商品信息
            //正在读取照片相册图片
            //正在切换摄像头
            if (mStoreController.StoreProductInfoIsUpdating ||
                mBackgroundController.AlbumPictureIsProcessing ||
                mBackgroundController.CameraIsSwitching)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// 关闭聚焦特效
    /// </summary>
    private void OnFocusEffectFinished()
    {
        if (mFocusEffectTweenScale != null)
        {
            // Rewinds the tween and hides the effect, so the next tap plays it again from the
            // start.
            mFocusEffectTweenScale.ResetToBeginning();
            mFocusEffectTweenScale.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 更新角色待机动画
    /// </summary>
    private void UpdateIdleAnimation()
    {
        //获取照片场景动画数据
        TallenorRoleIdleAnimPlayerData playerData = mData.CharacterPhotoPoseAnimPlayerData;
        // Turns the player back on, since SwitchPhotoType may have disabled it, and loads the
        // photo pose data from game data.
        mCharacterIdleAnimPlayer.enabled = true;
        mCharacterIdleAnimPlayer.UpdateAnimationDatas(playerData, true, true);
    }

    /// <summary>
    /// 切换照片场景中角色与王子
    /// </summary>
    private void SwitchPhotoType()
    {
        // Moves the type one step along Single → WithPrince → All → Single, then applies that
        // type's visibility, collider radius and animation owner.
        if (mPhotoType == PhotoTypes.Single)
        {
            mPhotoType = PhotoTypes.WithPrince;
        }
        else if (mPhotoType == PhotoTypes.WithPrince)
        {
            mPhotoType = PhotoTypes.All;
        }
        else
        {
            mPhotoType = PhotoTypes.Single;
        }
        //设置王子显示状态
        switch (mPhotoType)
        {
            // Single hides the prince and the pet and gives animation back to the idle player,
            // which starts again from its first default group.
            case PhotoTypes.Single:
                if (mPrinceTrans != null)
                {
                    mPrinceTrans.gameObject.SetActive(false);
                }
                if (mPetRootTrans != null)
                {
                    mPetRootTrans.gameObject.SetActive(false);
                }

                mPlayerCapsuleCollider.radius = 0.02f;
                //开启播放重新进入第一组默认待机动画
                mCharacterIdleAnimPlayer.enabled = true;
                mCharacterIdleAnimPlayer.SwitchAnimation(true);
                break;

            // WithPrince shows the prince, stops and disables the idle player and starts
            // "photo_s_breath" on both models. PlayUpdate then replays the game-data clip whenever
            // its end time passes.
            case PhotoTypes.WithPrince:
                if (mPrinceTrans != null)
                {
                    mPrinceTrans.gameObject.SetActive(true);
                }
                if (mPetRootTrans != null)
                {
                    mPetRootTrans.gameObject.SetActive(false);
                }
                mPlayerCapsuleCollider.radius = 0.024f;

                mCharacterIdleAnimPlayer.StopAnimation();
                mCharacterIdleAnimPlayer.enabled = false;
                mCharacterTrans.GetComponent<Animation>().Play("photo_s_breath");
                mPrinceTrans.GetComponent<Animation>().Play("photo_s_breath");
                break;
            // All only adds the pet. The collider radius and the disabled idle player stay as
            // WithPrince left them.
            case PhotoTypes.All:
                if (mPrinceTrans != null)
                {
                    mPrinceTrans.gameObject.SetActive(true);
                }
                if (mPetRootTrans != null)
                {
                    mPetRootTrans.gameObject.SetActive(true);
                }
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// 获取当前脱戴的服饰节点
    /// </summary>
    /// <param name="categoryName"></param>
    /// <returns></returns>
    private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
    {
        // Returns the first non-null dressed renderer whose style category equals categoryName,
        // ignoring case. It returns null for a null or empty name or when nothing matches. If
        // several match, the enumeration order decides which one is returned.
        if (string.IsNullOrEmpty(categoryName))
        {
            return null;
        }
        foreach (KeyValuePair<string, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers)
        {
            SkinnedMeshRenderer dressedRenderer = pair.Value;
            if (dressedRenderer != null)
            {
                TallenorDressStyleCategoryItemData styleCategoryItemData = mDressController.GetDressStyleCategoryItemData(dressedRenderer.gameObject);
                if (styleCategoryItemData != null)
                {
                    if (styleCategoryItemData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase))
                    {
                        return dressedRenderer;
                    }
                }
            }
        }
        return null;
    }
    #endregion

    #endregion
    #endregion
}
