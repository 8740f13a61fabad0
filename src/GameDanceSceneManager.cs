/*
 * Runs the dance stage of the game: it loads a separate dance level into the current scene, poses
 * the bride, groom and pet, plays an entrance, runs a timed tap-button dance, then shows the award
 * effects and a score card. ChangePlayStatus is the only writer of mPlayStatus and starts each
 * phase's coroutine. Several coroutines poll that status to stop, so moving to None ends them.
 * Hits arrive through the static DanceSceneButton.sendScore event into AddScore.
 * CalculateBrideScore combines the dance score with the other scenes' scores for the award and
 * score card. CleanContent undoes every change made to the shared character and pet, then loads
 * the "Empty" level.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using RenreRia.DressOrganization;
using RenreRia.EmbeddedAdvertising;
using RenreRia.SceneManagement;
using RenreRia.GlobalCommon;


/// <summary>
/// Scene manager for the dance scene. It overrides the base class's hooks for init, UI, content,
/// play updates, touch and back-key handling, and shares its state across those hooks and its
/// coroutines.
/// </summary>
[AddComponentMenu("Game/Global/Scene Manager - Main")]
public class GameDanceSceneManager : GameSceneManagerBase
{
    // dynamic load dance scene
    private GameObject m3DSceneRoot = null;
    public GameObject dancerPrefab = null;
	/// <summary>
	/// Name of the level that Init loads additively. It must contain the objects found by tag
	/// later, such as "DanceScene", "CameraDance", "CameraDance_Pos", "CameraDance_Focus",
	/// "DanceButtonPos", "DanceShowTime" and "DanceScorePos".
	/// </summary>
	public string DanceLevelName = "Dance" ;

    /// <summary>
    /// Popup prefabs set in the inspector. ShowDanceTutorial and ShowPausePopup instantiate them
    /// under the screen root, and CleanUI clears these references.
    /// </summary>
    public GameObject mPopupDanceTutorial = null;
    public GameObject mPopupDancePause = null;
    /// <summary>
    /// Live popup instances. A non-null value means that popup is open, and ProcessBackEvent uses
    /// this to decide whether the back key closes the popup.
    /// </summary>
    private GameObject mDanceTutorialObj = null;
    private GameObject mDancePauseObj = null;

    /// <summary>
    /// While true, AddScore keeps the combo display hidden even when a combo builds.
    /// </summary>
    private bool mIsShowTimed = false;
    // dancer's data
    private int mDancerNumber = 1;
    /// <summary>
    /// Guards ShowPausePopup against opening a second popup. The pause switch's IsOn is always set
    /// to the negation of this flag.
    /// </summary>
    private bool mPaused = false;

    // camera
    private Transform mCameraDanceTrans = null;
    /// <summary>
    /// Marker transforms inside the dance level's camera rig. The rig's clips move these markers,
    /// and PlayCameraEntrance, MoveCameraPos and StartDance copy the position onto the main camera
    /// each frame and aim it at the focus marker.
    /// </summary>
    private Transform mCameraDancePosTrans = null;
    private Transform mCameraDanceFocusTrans = null;

    // animation flow
    private TallenorDanceButtonIndexData mDanceIndexData = null;
    /// <summary>
    /// Dance clock state. DanceDataDownloadFinished resets it, and StartDance sets mStartDanceTime
    /// to Time.time. mCurDanceBtnIndex is the next chart entry whose buttons have not spawned yet.
    /// </summary>
    private bool mIsDancing = false;
    private int mCurDanceBtnIndex = 0;
    private float mStartDanceTime = 0;

    /// <summary>
    /// Buttons spawned during the dance are parented here. InitDanceData finds this object by the
    /// "DanceButtonPos" tag.
    /// </summary>
    private GameObject mDancePositionObj = null; // 放场景的箭头的父物体

    // Show status
    private GameObject mShowTime = null;
    private ParticleSystem[] mShowTimeParticles = null;

    // Score
    private GameObject mScorePositionObj = null; // 放分数界面的父物体
    /// <summary>
    /// Set to the bride's role object when the score card is built.
    /// </summary>
    private GameObject mFirstScore = null;
    /// <summary>
    /// Running dance score label, found by name in InitUI and rewritten by each AddScore call.
    /// </summary>
    private UILabel mTallenorScoreLabel = null;
    private UILabel mDancer1ScoreLabel = null;
    private UILabel mDancer2ScoreLabel = null;

    /// <summary>
    /// Current phase of the scene. Only ChangePlayStatus assigns it, and MoveCameraPos, StartDance,
    /// ProcessButtonClick and the tap handler all read it.
    /// </summary>
    private PlayStatus mPlayStatus = PlayStatus.None;

    /// <summary>
    /// Shared game data, taken in Init. The score, first-time flags and character data all come
    /// from it.
    /// </summary>
    private GameData mData = null;
    
    // dance animations
    private TallenorRoleIdleAnimationPlayer[] mCharacterAnimPlayers = null;

    private GameObject mRoleRingObj = null;
    
    /// <summary>
    /// mAnimFlowRoles is sized by mDancerNumber. Slot 0 is the bride's role wrapper built in
    /// InitCharacters, and CleanContent drops the array.
    /// </summary>
    private TallenorSceneRoleAnimationFlowController mAnimFlowController = null;
    private List<TallenorSceneRoleAnimFlowClipInfo[]> mCurrAnimFlowInfos = null;
    private TallenorAnimationFlowRole[] mAnimFlowRoles = null;
    
    private TallenorSceneObjectFollow mCameraFollow = null;
    private NavMeshAgent mCharacterRootAgent = null;
    private bool mCharacterIsWalking = false;
    private bool mCharacterIsStoping = false;
    
    private UIAtlas mNeedMatchedUIAtlas = null;
    
    private TallenorUILockSwitchSpriteButtonWithStringID[] mRingButtons = null;
    private GameUISpriteIDButton mRingNextButton = null;

    // The screenshot capturing
    private GameScreenshotCapture mGameScreenshotCapture = null;
    /// <summary>
    /// Resources path of the screenshot capture prefab. ShowAward and the timer in PlayUpdate
    /// instantiate it, and only while mGameScreenshotCapture is null.
    /// </summary>
    [SerializeField]
    public string screenshotCaptureObjectPrefabName = "common_screenshot_capture";
    /// <summary>
    /// True from creating a capture until OnScreenshotProcessFinished. While true, AllowSceneTouch
    /// returns false and the back key is sent to the capture.
    /// </summary>
    private bool mIsScreenshotCapturing = false;

    // The environment objects
    private GameObject mEnvironmentRootObj = null;

    // to check whether the content is waiting for asset downloading
    private bool mHasWaitingContent = false;

    private Vector3 mExpectedMovePoint = Vector3.zero;
    
    // Datas
    private TallenorDressController mDressController = null;

    private Transform mDanceStarTrans = null;
    private GameObject mBackground = null;
    private GameObject mBackground2 = null;
    private GameObject mHall = null;
    
    /// <summary>
    /// After the base setter stores the controller, this builds one idle animation player per
    /// dancer. It reuses the player already on the character or adds one, then disables it so idle
    /// clips do not override the dance clips. With mDancerNumber at 1 the array has a single slot.
    /// </summary>
    public override RenreRia.SceneManagement.ITallenorSceneManagerController MainController
    {
        set
        {
            base .MainController = value;
            if (mGameMainController != null)
            {
                mCharacterAnimPlayers = new TallenorRoleIdleAnimationPlayer[mDancerNumber];
                mCharacterAnimPlayers[0] = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
                if (mCharacterAnimPlayers[0] == null)
                {
                    mCharacterAnimPlayers[0] = mCharacterTrans.gameObject.AddComponent<TallenorRoleIdleAnimationPlayer>();
                }
                mCharacterAnimPlayers[0].enabled = false;
            }
        }
    }
    
    /// <summary>
    /// StartEntrance draws one entry as mRecordTime, and PlayUpdate creates a screenshot capture
    /// once its per-second counter reaches that value. For example, a draw of 38 fires about 38
    /// ticks after the entrance starts. 72 appears twice, so it is drawn with twice the odds of
    /// each other value.
    /// </summary>
    private float[] mRandomTimeGroup = new float[]{
        29, 30, 38, 50, 60,
        72, 65, 66, 72, 77,
        93,100,111,125};
    
    /// <summary>
    /// Sets the status first, then starts that phase's work. Init, None, ShowScoreFinished,
    /// ShowFinishedScore and DanceFinished only record the value. ShowDressScore is started by its
    /// string name so the try-again path can stop it with StopCoroutine("ShowDressScore").
    /// </summary>
    private void ChangePlayStatus( PlayStatus pPlayStatus )
    {
        mPlayStatus = pPlayStatus;
        switch( mPlayStatus )
        {
        case PlayStatus.ShowStart:
            StartCoroutine(StartEntrance());
            break;
        case PlayStatus.ShowScore:
            StartCoroutine("ShowDressScore");
            break;
        case PlayStatus.SelectDanceHard:
            // The mask stays up until the Dance_Beginner or Dance_Master button hides it.
            mDanceMask.SetActive(true);
            break;
        case PlayStatus.Dance:
            // The chart loads asynchronously, so the dance itself begins in
            // DanceDataDownloadFinished and not here.
            InitDanceData();
            break;
        case PlayStatus.ShowFinishedScore:

            break;
        case PlayStatus.GetAwards:
            StartCoroutine(ShowAward());
            break;

        }
    }
    
    /// <summary>
    /// CopyDressStartPrepared is cleared here and set back to true by CreateDancers once the
    /// dancers are ready.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        mData = GameData.SharedData;
        mData.IsFristEnterGroomDress = false;
        mDressController = TallenorDressController.SharedController;
        mGameMainController.CopyDressStartPrepared = false;
		// The dance set is loaded additively as its own level. InitContent then looks up its
		// tagged objects, so those must exist once it has loaded.
		Application.LoadLevelAdditive(DanceLevelName);
    }
    
    protected override void Clean()
    {
        base.Clean();
    }
    
    protected override void InitSceneElementTypes()
    {
        base.InitSceneElementTypes();
        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content;
    }
    
    protected override bool IsSceneReadyForExit
    {
        get
        {
            return base.IsSceneReadyForExit;
        }
    }


    /// <summary>
    /// Resets the result, then finds the effect objects by name in the loaded dance level and hides
    /// them until PlayDanceEffect shows them. It also subscribes to the hit event, builds the
    /// bridesmaid table and the event time table, and binds the camera markers. The camera entrance
    /// and the characters start last, because both need those markers.
    /// </summary>
    protected override void InitContent()
    {
        
        base.InitContent();
		mDanceResult = false;
		ChangePlayStatus( PlayStatus.Init );
        // dynamic load dance scene
        m3DSceneRoot = GameObject.Find("3D_Scene_Root");
        mDanceScene = GameObject.FindWithTag("DanceScene");
        EffectIce = GameObject.Find("Effect_Ice");
        EffectFloor = GameObject.Find("Effect_Floor");
        EffectScene = GameObject.Find("Effect_Scene");
        if(EffectIce != null)
        {
            EffectIce.SetActive(false);
        }
         if(EffectScene != null)
        {
            EffectScene.SetActive(false);
        }
		if(EffectFloor != null)
        {
            EffectFloor.SetActive(false);
        }
        if (mAwardEffects!=null)
        {
            mAwardEffects.SetActive(false);
        }


        // Static event: CleanContent must remove this handler. A second subscription without a
        // removal would call AddScore twice for every hit.
        DanceSceneButton.sendScore += AddScore;

        string[] tempArray = new string[mBridemaidsdress.Length];
        int index = UnityEngine.Random.Range(0, mBridemaidsdress.Length);
        for (int i = 0; i < mBridemaidsdress.Length; i++)
        {
            tempArray[i] = mBridemaidsdress[index];
        }
        // Rotates the hair list by a random offset: slot i takes entry (i - index2) wrapped into
        // range. For example, with 3 entries and index2 = 1, the order becomes hair3, hair1,
        // hair2.
        string[] tempArray2 = new string[mBridemaidshair.Length];
        int index2 = UnityEngine.Random.Range(0, mBridemaidshair.Length);
        for (int i = 0; i < mBridemaidshair.Length; i++)
        {
            int tempIndex = i - index2;
            if (tempIndex < 0)
            {
                tempIndex = tempIndex + mBridemaidshair.Length;
            }
            tempArray2[i] = mBridemaidshair[tempIndex];
        }
        // The fixed count of 3 matches the first dimension of mBridemaidsCloth and the lengths of
        // both source arrays. Column 0 holds the dress and column 1 holds the hair.
        for (int i = 0; i < 3; i++)
        {
            mBridemaidsCloth[i, 0] = tempArray[i];
            mBridemaidsCloth[i, 1] = tempArray2[i];
        }
        // Seconds after the dance starts at which StartDance fires each one-shot event. The key
        // must match the lookup string exactly, spelling included.
        mEventTimes = new Dictionary<string, float>();
        mEventTimes.Add("firsShowtRead321", 0.5f);


        // FindWithTag returns null when no object carries the tag, and reading .transform then
        // throws. So the dance level must already be loaded at this point.
        mCameraDanceTrans = GameObject.FindWithTag("CameraDance").transform;

        mCameraDancePosTrans = GameObject.FindWithTag("CameraDance_Pos").transform;
        
        mCameraDanceFocusTrans = GameObject.FindWithTag("CameraDance_Focus").transform;
        
        StartCoroutine(PlayCameraEntrance());
        
        InitCharacters();
    }
    
    /// <summary>
    /// Plays the rig's "entrance_00" clip and makes the main camera follow the rig's markers every
    /// frame until the clip stops.
    /// </summary>
    private IEnumerator PlayCameraEntrance()
    {
        mCameraDanceTrans.GetComponent<Animation>().Play("entrance_00");
        while (mCameraDanceTrans.GetComponent<Animation>().isPlaying)
        {
            mMainCamera.transform.position = mCameraDancePosTrans.position;
            mMainCamera.transform.LookAt(mCameraDanceFocusTrans.position);
            
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Setting the status to None first ends StartDance's loop and MoveCameraPos before the roles
    /// they read are dropped. The rest reverses InitCharacters and InitContent in turn. It reports
    /// the result, restores map music, destroys the trails, re-shows the capes and hidden dress
    /// parts, re-enables the idle and yaw components, resets the character transform and
    /// unsubscribes the hit event.
    /// </summary>
    protected override void CleanContent()
    {
        ChangePlayStatus(PlayStatus.None);
		mData.DanceSceneResult(mDanceResult);
        StopAnimFlowAudio();
        
        mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.CoverAndMap), true);
        
        if (mAnimFlowRoles != null)
        {
            mAnimFlowRoles = null;
        }

        if( singleClickBtn != null )
        {
            singleClickBtn = null;
        }
        
        if( doubleClickBtn != null )
        {
            doubleClickBtn = null;
        }
        
        if (mLHandTrail != null)
        {
            GameObject.Destroy(mLHandTrail);
            mLHandTrail = null;
        }
        
        if (mRHandTrail != null)
        {
            GameObject.Destroy(mRHandTrail);
            mRHandTrail = null;
        }
        
        // Reverses the cape hiding in InitCharacters. Every child whose name contains "cape" must
        // have a SkinnedMeshRenderer, or GetComponent returns null and the assignment throws.
        Transform[] children = mCharacterTrans.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name.Contains("cape"))
            {
                child.GetComponent<SkinnedMeshRenderer>().enabled = true;
            }
        }
        
        if (mCharacterAnimPlayers[0] != null)
        {
            mCharacterAnimPlayers[0].enabled = true;
        }
        if (mCharacterRootTrans != null)
        {
            mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = true;
        }
        if (mCharacterTrans != null)
        {
            mCharacterTrans.localPosition = Vector3.zero;
            mCharacterTrans.localRotation = Quaternion.identity;
            mCharacterTrans.localScale = Vector3.one;
        }
        
        DanceSceneButton.sendScore -= AddScore;
        // Re-activates exactly the renderers that InitCharacters hid and recorded.
        foreach (SkinnedMeshRenderer tempRender in mHideCategorys)
        {
            if (tempRender != null)
            {
                tempRender.gameObject.SetActive(true);
            }
            
        }

        GamePetController.ShareController.CharacterAnimPlayer.enabled = true;
        // GameObject.Find only returns active objects, so this line throws if no active shadow
        // object with that name exists.
        GameObject.Find("doll_yinying(Clone)").GetComponent<MeshRenderer>().enabled = true;
        
        ResumeShadows();
        
        // Unloading runs after every reference above has been cleared, so the dance assets can be
        // freed before the next level.
        TallenorGlobalDefs.CleanUnusedAssets();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        
        base.CleanContent();
        
        // A non-additive load replaces the loaded levels, including the additively loaded dance
        // level.
        Application.LoadLevel("Empty");
    }
    
    /// <summary>
    /// Prepares the shared character for dancing. It shows the pet, disables the shared idle player
    /// and auto-yaw, zeroes the transform, hides the capes and the configured dress categories,
    /// builds the role wrapper and name label, and spawns the groom. It then sets up shadows and
    /// hand trails, offsets the bride and pet for the entrance, and starts CreateDancers.
    /// </summary>
    private void InitCharacters()
    {
        GamePetController.ShareController.SetPetActive(true);

        GamePetController.ShareController.CharacterAnimPlayer.enabled = false;

        mCharacterRootTrans.gameObject.SetActive(true);
        mCharacterTrans.localPosition = new Vector3(0, 0, 0);
        mCharacterTrans.localRotation = Quaternion.identity;
        mCharacterTrans.localScale = Vector3.one;
        mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = false;
        mCharacterTrans.gameObject.SetActive(true);
        
        Transform[] children = mCharacterTrans.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name.Contains("cape"))
            {
                child.GetComponent<SkinnedMeshRenderer>().enabled = false;
            }
        }

        // Rebuilt on every call, holding only the renderers actually found, so CleanContent
        // restores just what was hidden here.
        mHideCategorys = new List<SkinnedMeshRenderer>();
        foreach (string category in mData.danceHideCategorys)
        {
            SkinnedMeshRenderer tempRender = FindCurDressedStyleMeshRenderer(category);
            if (tempRender != null)
            {
                tempRender.gameObject.SetActive(false);
                mHideCategorys.Add(tempRender);
            }
        }



        mPlayerName = string.Empty;
        mAnimFlowRoles = new TallenorAnimationFlowRole[mDancerNumber];
        mDanceNameObjects = new GameObject();
        mCharacterTrans.position = new Vector3(0, 0, 0);
        mAnimFlowRoles[0] = new TallenorAnimationFlowRole(mCharacterTrans.gameObject, mData.CharacterRootBoneName);
        mDanceNameObjects = TallenorGlobalDefs.AddChild(m3DSceneRoot, null, danceNamePrefab);
        // The player name is read here, but the label text is set to empty.
        mPlayerName = mData.CurrentPlayerDatas(mData.CurrentPlayerType).playerName;
        mDanceNameObjects.GetComponentInChildren<UILabel>().text = string.Empty;
        mDanceNameObjects.transform.localPosition = new Vector3(mDanceNameObjects.transform.localPosition.x, mDanceNameObjects.transform.localPosition.y, 0.5f);
        
        // Loads the groom prefab for the current groom dress from Resources, then tints the
        // groom's "head" and "body" renderers with that groom's skin colour.
        GroomData tGroomData = mData.GetGroomDatas()[mData.CurrentGroomDress];
        mGroomTrans = this.AddDynamicChildObject<Transform>(m3DSceneRoot, Resources.Load(tGroomData.groomPerfab) as GameObject);
        SetSkinnedMeshRendererMainTextureColor(mGroomTrans, "head", tGroomData.groomSkinColor);
        SetSkinnedMeshRendererMainTextureColor(mGroomTrans, "body", tGroomData.groomSkinColor);
        mGroomTrans.localPosition = new Vector3(0, 0, 0);
        mGroomTrans.name = "groom";
        
        
        // If the bride carries a shadow child, it is enabled and held just above the floor at y
        // 0.001.
        if(mCharacterTrans.transform.Find("doll_yinying(Clone)") != null)
        {
            mCharacterTrans.transform.Find("doll_yinying(Clone)").GetComponent<MeshRenderer>().enabled = true;
            mCharacterTrans.transform.Find("doll_yinying(Clone)").GetComponent<TallenorSceneObjectShadow>().mShadowPositionY = 0.001f;

            // 避免阴影在地板下
			mCharacterTrans.transform.Find("doll_yinying(Clone)").localPosition = new Vector3(mCharacterTrans.transform.Find("doll_yinying(Clone)").localPosition.x, 0.001f,
			                                                                                  mCharacterTrans.transform.Find("doll_yinying(Clone)").localPosition.z);

        }

        if (mGroomTrans.transform.Find("doll_yinying(Clone)") != null)
        {
            mGroomTrans.transform.Find("doll_yinying(Clone)").GetComponent<MeshRenderer>().enabled = true;
            
        }
        
        //Hand Effect Init
        mLHand = GameObject.Find("doll L Finger4");
        mRHand = GameObject.Find("doll R Finger4");
        
        mLHandTrail = TallenorGlobalDefs.AddChild(mLHand, Resources.Load("TrailBox", typeof(GameObject)) as GameObject);
        mRHandTrail = TallenorGlobalDefs.AddChild(mRHand, Resources.Load("TrailBox", typeof(GameObject)) as GameObject);
        mLHandTrail.SetActive(false);
        mRHandTrail.SetActive(false);
        
        // The bride and pet start 5 units to the left. Step 2 of StartEntrance moves both to the
        // origin.
        mAnimFlowRoles[0].RoleObject.transform.localPosition = new Vector3(-5, 0, 0);
        mGroomTrans.GetComponent<Animation>().Play("entrance_00");

        GamePetController.ShareController.CurPetTrans.localPosition = new Vector3(-5, 0, 0);
       
        SetShadows();
        
        StartCoroutine(CreateDancers());

    }
   
    
    /// <summary>
    /// Waits one frame for each dancer after the first. With mDancerNumber at 1 the loop never
    /// yields, so the flag is set and ShowStart begins inside the StartCoroutine call, while
    /// InitCharacters is still running.
    /// </summary>
    private IEnumerator CreateDancers()
    {
        for (int i = 1; i < mDancerNumber; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        mGameMainController.CopyDressStartPrepared = true;
        ChangePlayStatus(PlayStatus.ShowStart);
    }
    
    /// <summary>
    /// For a dancer index of 1 or more, the entrance data arrays are read at pIndex - 1 (dancer 1
    /// reads entry 0). The method plays the entrance clip, waits its length, then switches to the
    /// looping clip.
    /// </summary>
    private IEnumerator PlayCharacterEntanceAnimation(int pIndex)
    {
        int tIndex = pIndex - 1;
        mCharacterAnimPlayers[pIndex].StopAnimation();
        mCharacterAnimPlayers[pIndex].enabled = false;
        
        mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().Play(mData.mCharacterDanceEntanceAnimDatas[tIndex].AnimName);
        float animDuration = mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().GetClip(mData.mCharacterDanceEntanceAnimDatas[tIndex].AnimName).length;
        yield return new WaitForSeconds(animDuration);
        
        mAnimFlowRoles[pIndex].RoleObject.GetComponent<Animation>().Play(mData.mCharacterDanceEntanceCycleAnimDatas[tIndex].AnimName);
    }
    /// <summary>
    /// Waits for the scene-switch transition, then stops the pet's auto-yaw, draws the screenshot
    /// time and starts entrance music. It runs five steps, entrance_01 to entrance_05, each lasting
    /// as long as that step's camera clip. The bride, groom and pet play a same-named clip only
    /// when they have one.
    /// </summary>
    private IEnumerator StartEntrance()
    {
        while( !mGameMainController.SceneSwitchTransitionFinished )
        {
            yield return new WaitForEndOfFrame();
        }

        if (GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>() != null)
        {
            GamePetController.ShareController.CurPetRootTrans.GetComponent<WindowAutoYaw>().enabled = false;
        }
        // The integer Random.Range excludes its upper bound, so the index falls between 0 and 13.
        mRecordTime = mRandomTimeGroup[Random.Range(0,mRandomTimeGroup.Length)];
        Debug.LogWarning("xxxx "+ mRecordTime);
        mTestStart = true;
        // The first tick of the PlayUpdate counter comes one second from now.
        mTestTime = Time.time + 1;
        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Entrance), true);
        
        float tAnimClipLength = 0;

        StartCoroutine(MoveCameraPos());

        for (int i = 1; i < 6; i++)
        {
            // At step 2 the bride and pet move to the origin and the floor effect plays once.
            if( i == 2 )
            {
                mAnimFlowRoles[0].RoleObject.transform.localPosition = Vector3.zero;
                GamePetController.ShareController.CurPetTrans.localPosition = Vector3.zero;
                StartCoroutine(PlayDanceEffectForPrincess());
                
            }

            // The pet is lowered slightly on every step. ResumeShadows puts its height back to 0.
            Vector3 tPetPos = GamePetController.ShareController.CurPetTrans.localPosition;
            tPetPos.y = -0.0011f;
            GamePetController.ShareController.CurPetTrans.localPosition = tPetPos;

            tAnimClipLength = StartDesignAnim(i.ToString());
            string name = "entrance_0" + i.ToString();
            if (mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().GetClip(name) != null)
            {
                mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play(name);
            }

            if (mGroomTrans.GetComponent<Animation>().GetClip(name) != null)
            {
                mGroomTrans.GetComponent<Animation>().Play(name);
            }
            if (GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().GetClip(name) != null)
            {
                GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().clip = GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().GetClip(name);
                GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().Play();
            }
            
            // WaitForSeconds uses scaled time, so a pause that sets timeScale to 0 also halts the
            // entrance.
            yield return new WaitForSeconds(tAnimClipLength);
        }
        
        mHomeBtn.SetActive(false);
        
        iTween.MoveTo(mHomeBtn, iTween.Hash(
            "position", new Vector3(-67f, mHomeBtn.transform.localPosition.y, mHomeBtn.transform.localPosition.z),
            "islocal", true,
            "time", 0.2f,
            "easetype", iTween.EaseType.easeInOutElastic));
        
        mIsEntranceAnimating = false;
        
        // While the scene is locked, the dance (its tutorial or the choice of beginner or master)
        // does not start here. OnStoreProcessEvent restarts the entrance after a purchase or
        // restore unlocks it.
        if (!mSceneIsLocking)
        {
            mGroomTrans.localPosition = new Vector3(0, 0, 0);
            mCharacterTrans.localPosition = new Vector3(0, 0, 0);
            // On the first invitation the tutorial appears. Closing it goes straight to Dance with
            // the current chart, so the difficulty choice is skipped.
            if (mData.isFristOpenInvitation)
            {
                ShowDanceTutorial();
            }
            else
            {
				ChangePlayStatus( PlayStatus.SelectDanceHard );
            }
        }
    }
    
    /// <summary>
    /// Builds "entrance_0" plus the step number, for example "entrance_03", and returns that camera
    /// clip's length. The indexer returns null for a missing clip, and reading .clip then throws.
    /// </summary>
    private float StartDesignAnim(string pAnimName)
    {
        string tName = "entrance_0" + pAnimName;
        
        mCameraDanceTrans.GetComponent<Animation>().Play(tName);
        
        return mCameraDanceTrans.GetComponent<Animation>()[tName].clip.length; 
    }
    
    /// <summary>
    /// Keeps the main camera on the rig markers only while the status stays ShowStart. Any status
    /// change ends the loop.
    /// </summary>
    private IEnumerator MoveCameraPos()
    {
        while( mPlayStatus == PlayStatus.ShowStart )
        {
            mMainCamera.transform.position = mCameraDancePosTrans.transform.position;
            mMainCamera.transform.LookAt(mCameraDanceFocusTrans.transform.position);
            yield return new WaitForEndOfFrame();
        }
    }
    
    /// <summary>
    /// Plays "photo_02_001" on the groom and bride, waits for the bride's clip length, then
    /// switches both to "photo_001".
    /// </summary>
    private IEnumerator BrideAndGroomEntranceAnim()
    {
        mGroomTrans.localPosition = new Vector3(0, 0, 0);
        mCharacterTrans.localPosition = new Vector3(0, 0, 0);

        mGroomTrans.GetComponent<Animation>().Play("photo_02_001");
        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("photo_02_001");

        AnimationClip tClip = mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().GetClip("photo_02_001");
        yield return new WaitForSeconds(tClip.length);

        mGroomTrans.GetComponent<Animation>().Play("photo_001");
        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("photo_001");
    }
    /// <summary>
    /// Instantiates the tutorial popup and scales it in from 1% over one second. Its buttons are
    /// wired to the shared handlers so Dance_Tutorial_Close reaches ProcessButtonClick. The screen
    /// mask is set to half-transparent black with its collider on, which blocks touches behind the
    /// popup.
    /// </summary>
    private void ShowDanceTutorial()
    {
        mDanceTutorialObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, mPopupDanceTutorial);
        iTween.ScaleFrom(mDanceTutorialObj, iTween.Hash(
            "scale", Vector3.one * 0.01f,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutBack));
        GameUISpriteIDButton[] tempButtons = mDanceTutorialObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in tempButtons)
        {
            button.onWidgetClicked += OnSpriteButtonClicked;
            button.onWidgetPressed += OnSpriteButtonPressed;
        }

        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0, 0, 0, .5f), 0.2f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
        }

    }
    
    /// <summary>
    /// Safe to call with no popup open. The mask is always cleared and its collider turned off.
    /// </summary>
    private void HideDanceTutorial()
    {
        if (mDanceTutorialObj != null)
        {
            GameObject.Destroy(mDanceTutorialObj);
            mDanceTutorialObj = null;
        }

        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0, 0, 0, 0), 0f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Computes the bride's totals, then plays the bow clip on the bride and groom, and on the pet
    /// if it has that clip. At a score level of 0.45 or more it shows the effects and creates a
    /// screenshot capture. After 0.2 s the mask clears if no capture exists, and after 6.7 s more
    /// the score card phase starts.
    /// </summary>
    IEnumerator ShowAward()
    {

		CalculateBrideScore();
		
        mAnimFlowRoles[0].RoleAnimation.GetComponent<Animation>().Play("dance_xiemu");

        mGroomTrans.GetComponent<Animation>().Play("dance_xiemu");
        if (GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().GetClip("dance_xiemu")!=null)
        {
            GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().Play("dance_xiemu"); 
        }

        // The level is the total divided by the sum of the four maxima. For example, with a dance
        // maximum of 360 the sum is 900, so 405 points or more unlock the effects.
        if (mBrideScoreLevel >= 0.45f)
        {
            if (mAwardEffects!=null)
            {
                // When music is off, each effect's own AudioSource is muted before the effect is
                // activated.
                if (!(mGameMainController.MusicIsOn))
                {
                    if(mAwardEffects.GetComponent<AudioSource>()!=null)
					{
						mAwardEffects.GetComponent<AudioSource>().mute = true;
					}
                }
                mAwardEffects.SetActive(true);
            }
            
            if(mCongratulationEffects!=null)
            {
                if(!(mGameMainController.MusicIsOn))
                {
                    if(mCongratulationEffects.GetComponent<AudioSource>()!=null)
                    {
                        mCongratulationEffects.GetComponent<AudioSource>().mute = true;
                    }
                }
                mCongratulationEffects.SetActive(true);
            }
            
            if (mFireWorkEffects!=null)
            {
                if (!(mGameMainController.MusicIsOn))
                {
                    if(mFireWorkEffects.GetComponent<AudioSource>()!=null)
                    {
                        mFireWorkEffects.GetComponent<AudioSource>().mute = true;
                    }
                }
                
                mFireWorkEffects.SetActive(true);
            }

        }

        if (mBrideScoreLevel >= 0.45f)
        {
            // PlayUpdate's timed capture may already exist. In that case no second capture is
            // created, and the existing one handles this round.
            if (mGameScreenshotCapture != null)
            {
                Debug.LogWarning("mGameScreenshotCapture is not null !!");
            }
            else
            {
                GameObject screenshotCaptureObj =
                    UnityEngine.Object.Instantiate(Resources.Load(screenshotCaptureObjectPrefabName)) as GameObject;
                if (screenshotCaptureObj != null)
                {
                    mGameScreenshotCapture = screenshotCaptureObj.GetComponent<GameScreenshotCapture>();
                    // Delayed capture holds the shot until PlayGoOn clears this flag. The finish
                    // event then leads to OnScreenshotProcessFinished and the map.
                    mGameScreenshotCapture.delayShotCapture = true;
                    mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
                    mIsScreenshotCapturing = true;
                }
            }
        }

        
        yield return new WaitForSeconds(0.2f);
		if( mGameScreenshotCapture == null )
        {
            yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.0f));
        }
        
        yield return new WaitForSeconds(6.7f);
        
        ChangePlayStatus( PlayStatus.ShowScore );
        
    }
    
    

    /// <summary>
    /// Builds and animates the score card. It hides the award effects, waits briefly, plays the
    /// finished music and instantiates the card at "DanceScorePos". It then decides whether
    /// try-again is offered, reveals the four part scores one by one and counts up the total.
    /// Stars, a comment and any new high score follow, and the status ends at ShowScoreFinished.
    /// </summary>
    IEnumerator ShowDressScore()
    {
        
        // The first finish only clears the first-time flag. Every later finish sets
        // IsEndFromDance.
        if (mData.IsFirstEndFromDance)
        {
            mData.IsFirstEndFromDance = false;
        }
        else
        {
            mData.IsEndFromDance = true;
        }

        if (mBrideScoreLevel >= 0.45f)
        {
            if (mAwardEffects != null)
            {
                mAwardEffects.SetActive(false);
            }
            if (mCongratulationEffects != null)
            {
                mCongratulationEffects.SetActive(false);
            }
            if (mFireWorkEffects != null)
            {
                mFireWorkEffects.SetActive(false);
            }
        }
        // Starts at index 1, so with a single dancer no idle player is re-enabled here.
        for (int i = 1; i < mDancerNumber; i++)
        {
            mCharacterAnimPlayers[i].enabled = true;
            mCharacterAnimPlayers[i].UpdateAnimationDatas(mData.CharacterDancePoseAnimPlayerData, true, true);
        }
        
        yield return new WaitForSeconds(0.3f);
        
        mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.Dance_Finished), true);
        
		if( mGameScreenshotCapture == null )
        {
            yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.2f));
        }
        
        
        mFirstScore = mAnimFlowRoles[0].RoleObject;
        
        mScorePositionObj = GameObject.FindWithTag("DanceScorePos");
        
        mNo1ScoreTotalObj = TallenorGlobalDefs.AddChild(mScorePositionObj,Resources.Load("UI - GameObject - ScoreTotal - NO1", typeof(GameObject)) as GameObject);
        
        // Try-again is offered when a reward ad is ready or all content is obtained, but only on
        // the first dance. After one retry isFristDance is false, so the next card greys the
        // button out.
        isTryAgainGame=TallenorAdRewardController.SharedController.IsAdReady();

		if (GameData.SharedData.IsAllContentsObtained()) 
		{
			isTryAgainGame = true;
		}
		if (!isFristDance) 
		{
			isTryAgainGame = false;
		}

		// Greys the button and disables its collider, so Dance_TryAgain never fires from this
		// card. Each GameObject.Find needs an active object named "try_again".
		if (!isTryAgainGame) 
		{
						GameObject.Find ("try_again").GetComponent<GameUISpriteIDButton> ().contentData.normalSprite = "btn_try_again_rv_hui";
						GameObject.Find ("try_again").GetComponent<GameUISpriteIDButton> ().contentData.selectedSprite = "btn_try_again_rv_hui";
						GameObject.Find ("try_again").GetComponent<UISprite> ().spriteName = "btn_try_again_rv_hui";
				GameObject.Find ("try_again").GetComponent<UISprite> ().MakePixelPerfect ();
						GameObject.Find ("try_again").GetComponent<BoxCollider> ().enabled = false;

		} 
		else
		{
			GameObject.Find("try_again").GetComponent<UISprite>().spriteName = "btn_try_again_rv";
		}

        GameUISpriteIDButton[] buttons = mNo1ScoreTotalObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in buttons)
        {
            button.onWidgetClicked += OnSpriteButtonClicked;
            button.onWidgetPressed += OnSpriteButtonPressed;
        }
        
        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            mNo1ScoreTotalObj.GetComponent<AudioSource>().Play();
        }

        // Child names must match the card prefab's hierarchy exactly. FindChild returns null for a
        // missing name, and the next member access then throws.
        GameObject tContentsObj = mNo1ScoreTotalObj.transform.FindChild("UI - GameObject - Contents").gameObject;


		GameObject tHighScoreObj = tContentsObj.transform.FindChild("UI - Sprite - NewHigh").gameObject;
		tHighScoreObj.SetActive(false);

        UILabel tDance = tContentsObj.transform.FindChild("UI - Label - ScoreDance").GetComponent<UILabel>();
        UILabel tDressUp = tContentsObj.transform.FindChild("UI - Label - ScoreDressUp").GetComponent<UILabel>();
        UILabel tMakeUp = tContentsObj.transform.FindChild("UI - Label - ScoreMakeUp").GetComponent<UILabel>();
        UILabel tSpa = tContentsObj.transform.FindChild("UI - Label - ScoreSpa").GetComponent<UILabel>();
        UILabel tTotal = tContentsObj.transform.FindChild("UI - Label - ScoreTotal").GetComponent<UILabel>();

		GameObject tPeopleTalk = GameObject.Find ("Texture - Talk - BG");

		// Chooses the groom portrait by groom dress. Any other dress value leaves the texture as
		// it is.
		if (GameData.SharedData.CurrentGroomDress ==	GroomDreesType.Groom_Default)
		{
			GameObject.Find("people").GetComponent<UITexture>().mainTexture = Resources.Load("ice_prince01", typeof(Texture)) as Texture;
		}
		else if (GameData.SharedData.CurrentGroomDress == GroomDreesType.Groom1)
		{
			GameObject.Find("people").GetComponent<UITexture>().mainTexture = Resources.Load("ice_prince02", typeof(Texture)) as Texture;
		}
		else if (GameData.SharedData.CurrentGroomDress == GroomDreesType.Groom2)
		{
			GameObject.Find("people").GetComponent<UITexture>().mainTexture = Resources.Load("ice_prince03", typeof(Texture)) as Texture;
		}


        // The labels are filled in and hidden first, then shown one by one 0.3 s apart after a 1.3
        // s pause. The total starts at "0".
        tDance.text = mBrideDanceScore.ToString();
        tDressUp.text = mBrideDressScore.ToString();
        tMakeUp.text = mBrideMakeupScore.ToString();
        tSpa.text = mBrideSPAScore.ToString();
        tTotal.text = 0.ToString();

        tDance.enabled = false;
        tDressUp.enabled = false;
        tMakeUp.enabled = false;
        tSpa.enabled = false;
        tTotal.enabled = false;

        yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(0.3f);
        tDance.enabled = true;
        yield return new WaitForSeconds(0.3f);
        tDressUp.enabled = true;
        yield return new WaitForSeconds(0.3f);
        tMakeUp.enabled = true;
        yield return new WaitForSeconds(0.3f);
        tSpa.enabled = true;
        tTotal.enabled = true;
        float tBrideScore = (float)mBrideTotalScore;
        float tCountScore = 0;
        AudioSource tAudioSource = tTotal.transform.GetComponentInChildren<AudioSource>();
        if (TallenorGlobalDefs.Settings_MusicIsOn)
        {
            tAudioSource.Play();
        }
        // Each frame adds deltaTime × total / 1.8, so the count reaches any total in about 1.8 s
        // of scaled time. For example, a total of 3600 rises by 2000 per second, about 33 per
        // frame at 60 fps. A total of 0 skips the loop.
        while (tCountScore < tBrideScore)
        {
            tCountScore += Time.deltaTime * tBrideScore / 1.8f;
            if (tCountScore > tBrideScore)
            {
                tCountScore = tBrideScore;
            }


            tTotal.text = ((int)tCountScore).ToString();
            yield return new WaitForEndOfFrame();
        }
        tAudioSource.Stop();

        yield return new WaitForSeconds(0.3f);
        
        Animation tFristStarAni = tContentsObj.transform.FindChild("UI - Obj - Stars").GetComponent<Animation>();
		DanceShowPopelTalk tDanceShowPopelTalk = tContentsObj.GetComponentInChildren<DanceShowPopelTalk>();
        // Boundaries are exclusive: over 5000 gives 5 stars, over 4000 gives 4, over 2000 gives 3,
        // over 1000 gives 2, and anything else gives 1, so exactly 5000 earns 4. At 4 or 5 stars,
        // Random.Range(0,2) picks the perfect or awesome comment with even odds.
        if (mBrideTotalScore > 5000)
        {
            tFristStarAni.Play("Dance_UI_Star5");
			if (Random.Range(0,2) == 0)
			{
			  tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mPerfectTalk);
			}
			else
			{
				tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mAwesomeTalk);
			}
        }
        else if (mBrideTotalScore > 4000)
        {
            tFristStarAni.Play("Dance_UI_Star4");
			if (Random.Range(0,2) == 0)
			{
				tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mPerfectTalk);
			}
			else
			{
				tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mAwesomeTalk);
			}
        }
        else if (mBrideTotalScore > 2000)
        {
            tFristStarAni.Play("Dance_UI_Star3");
			tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mGoodTalk);
        }
        else if (mBrideTotalScore > 1000)
        {
            tFristStarAni.Play("Dance_UI_Star2");
			tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mGoodTalk);
        }
        else
        {
            tFristStarAni.Play("Dance_UI_Star1");
			tDanceShowPopelTalk.setTalkActive(tDanceShowPopelTalk.mGoodTalk);
        }
        
        yield return new WaitForSeconds(1);
        // GetInt returns 0 for a missing key, so the first positive total is always a new high. A
        // tie with the stored high does not count.
        int tHighScoreN = PlayerPrefs.GetInt("HighScore");
        if (mBrideTotalScore > tHighScoreN)
        {
            tHighScoreObj.SetActive(true);
            if (TallenorGlobalDefs.Settings_MusicIsOn)
            {
				tHighScoreObj.GetComponent<AudioSource>().Play();
            }
            // The badge shrinks from 10 times its size over 0.3 s. The new high is saved only
            // after that animation.
            iTween.ScaleFrom(tHighScoreObj, iTween.Hash("scale", Vector3.one * 10, "time", 0.3f, "easetype", iTween.EaseType.easeOutCubic));
            yield return new WaitForSeconds(0.3f);
            PlayerPrefs.SetInt("HighScore",mBrideTotalScore);

			mData.SaveRecord();
        }

		// Slides the comment bubble to x 260 over one second, then waits for it to land.
		iTween.MoveTo (tPeopleTalk, iTween.Hash ("position", new Vector3 (260, tPeopleTalk.transform.localPosition.y, tPeopleTalk.transform.localPosition.z),
		                                         "islocal", true,
		                                         "time", 1f,
		                                         "easetype", iTween.EaseType.easeInOutElastic));
		yield return new WaitForSeconds (1f);


        if (mGameScreenshotCapture == null)
        {
            yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.2f));
        }
		// In ShowScoreFinished, a tap on the scene replays the award and a new score card (see
		// ProcessSceneTapAfterBase).
		ChangePlayStatus( PlayStatus.ShowScoreFinished );
    }   
    	
	/// <summary>
	/// A total of 2000 or more releases any held screenshot and marks the dance as won, which
	/// CleanContent reports to the game data. A lower total skips the capture and goes straight to
	/// OnScreenshotProcessFinished, which switches to the map.
	/// </summary>
	public void PlayGoOn()
    	{
		mDanceMask.SetActive (false);
			if( mBrideTotalScore >= 2000 )
        {
            if (mGameScreenshotCapture != null)
            {
            mGameScreenshotCapture.delayShotCapture = false;
            }
			mDanceResult = true;    
        }
		else
		{
			OnScreenshotProcessFinished();
		}
    }
    
    /// <summary>
    /// Waits one frame, plays "photo_001" on the groom and bride, then "photo_003" after the
    /// bride's clip length.
    /// </summary>
    private IEnumerator PlayAnimOnScoreLink()
    {
        yield return new WaitForEndOfFrame();
        
        mGroomTrans.GetComponent<Animation>().Play("photo_001");
        mCharacterTrans.GetComponent<Animation>().Play("photo_001");
        
        AnimationClip tAnimclip = mCharacterTrans.GetComponent<Animation>().GetClip("photo_001");
        yield return new WaitForSeconds(tAnimclip.length);
        
        mGroomTrans.GetComponent<Animation>().Play("photo_003");
        mCharacterTrans.GetComponent<Animation>().Play("photo_003");
    }
    
    /// <summary>
    /// Projects the dancer onto the screen with the main camera, keeping only the horizontal screen
    /// coordinate. It maps that back through the UI camera and zeroes the height. Roles 1 and 2 are
    /// then shifted 0.1 left and right so their markers do not overlap.
    /// </summary>
    private Vector3 MainCameraWordPosToUiCameraWordPos(Transform pDancerTrans)
    {
        Vector3 tPlayerPos = pDancerTrans.position;
        Vector3 tPlayerToScreenPointPos = mMainCamera.WorldToScreenPoint(pDancerTrans.position);
        tPlayerToScreenPointPos.y = 0;
        tPlayerToScreenPointPos.z = 0;
        
        Camera tUiCamera = mMainController.SceneUIRootTrans.GetComponent<Camera>();
        
        Vector3 tPosInSceneUi = tUiCamera.ScreenToWorldPoint(tPlayerToScreenPointPos);
        tPosInSceneUi.y = 0;
        
        if( pDancerTrans == mAnimFlowRoles[1].RoleObject.transform )
        {
            tPosInSceneUi.x -= 0.1f;
        }
        else if( pDancerTrans == mAnimFlowRoles[2].RoleObject.transform )
        {
            tPosInSceneUi.x += 0.1f;
        }
        
        return tPosInSceneUi;
    }
    
    /// <summary>
    /// Binds the show-time and button-parent objects and shows the current score. It then loads the
    /// chart named by mDanceDataFile from StreamingAssets, and the loader calls
    /// DanceDataDownloadFinished when done.
    /// </summary>
    private void InitDanceData()
    {
        mShowTime = GameObject.FindWithTag("DanceShowTime");
        mTallenorScoreLabel.text = mDancerScores[0].ToString();
        mDancePositionObj = GameObject.FindWithTag("DanceButtonPos");
        TallenorDanceDataManager tManager = new TallenorDanceDataManager();
        string tPath = Path.Combine(Application.streamingAssetsPath, mDanceDataFile);
        
        StartCoroutine(tManager.DownloadDanceData(tPath, DanceDataDownloadFinished));
    }
    
    /// <summary>
    /// A null result or a chart with no entries logs a warning and returns, so no dance starts and
    /// the status stays Dance. Otherwise the dance maximum becomes three points per entry. For
    /// example, 120 entries give 360, which CalculateBrideScore adds into the award threshold.
    /// </summary>
    private void DanceDataDownloadFinished(TallenorDanceButtonIndexData pIndexData)
    {
        if (pIndexData == null)
        {
            Debug.LogWarning(GetType() + "->DanceDataDownloadFinished: index data download failed.");
            return;
        }
        
        if (pIndexData.AppDatas == null ||
            pIndexData.AppDatas.Length <= 0)
        {
            Debug.LogWarning(GetType() + "->DanceDataDownloadFinished: can NOT get app datas.");
            return;
        }
        
        mDanceIndexData = pIndexData;
        mIsDancing = false;
        mStartDanceTime = 0;
        mCurDanceBtnIndex = 0;
        
        mDanceHighScore = mDanceIndexData.AppDatas.Length * 3;

        StartCoroutine(StartDance());
    }
    
    /// <summary>
    /// Clears the first-time flags in memory and in PlayerPrefs, and slides the pause button in.
    /// The first run also resets the dance state and starts the music and camera. Every ~0.01 s it
    /// advances the clip order, spawns due buttons and fires timed events. When the order is
    /// exhausted and the last clip has ended, it hides the dance HUD and moves on to GetAwards.
    /// </summary>
    private IEnumerator StartDance()
    {
        if (mData.isFristOpenInvitation)
        {
			mData.FirstFromDance = true;
            mData.isFristOpenInvitation = false;
            PlayerPrefs.SetInt("isFristOpenInvitation", 0);

			mData.FirstFromCover = false;
			PlayerPrefs.SetInt("FirstFromCover", 0); 
        }
        iTween.MoveTo(mPauseDance.gameObject, iTween.Hash(
            "position", new Vector3(67, mPauseDance.transform.localPosition.y, mPauseDance.transform.localPosition.z),
            "islocal", true,
            "time", 0.2f,
            "easetype", iTween.EaseType.easeInOutElastic));


        // Only slot 0 is used, as the bride's position in the clip order.
        int[] tCurDanceOrderNumber = new int[2] { 0, 0 };

        if (!mIsDancing)
        {

            mCurDanceOrder = mDanceOrder1;

            // The dance music plays once and does not loop.
            GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Music), false); 

            for (int i = 0; i < mDancerNumber; i++)
            {
                mCharacterAnimPlayers[i].StopAnimation();
                mCharacterAnimPlayers[i].enabled = false;
            }
            
            StartCoroutine(PlayCameraAnimation());
            mIsDancing = true;
            mStartDanceTime = Time.time;
            mCurDanceBtnIndex = 0;
            mFristShowTime = false;
            mFristShowTimeEnd = false;
            mSecondShowTime = false;
            mSecondShowTimeEnd = false;
            mSecondShowRead321 = false;
            mThirdShowRead321 = false;
            mFristRead321 = false;
            mReadGo = false;
            isAngery = false;
            mMissCount = 0;
            mCombo = 0;
			mDanceResult = false;
            mDanceRanking.SetActive(true);
            mLHandTrail.SetActive(false);
            mRHandTrail.SetActive(false);
            
        }
        
        // Keeps running until every clip has started and the last one has finished. For example,
        // with 3 names the third clip starts when the counter reaches 2, and the loop still waits
        // until that clip stops playing.
        while (tCurDanceOrderNumber[0] < mCurDanceOrder.Length || mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().isPlaying)
        {
            mMainCamera.transform.position = mCameraDancePosTrans.position;
            mMainCamera.transform.LookAt(mCameraDanceFocusTrans.position);
            
            if (!mReadGoObj.GetComponent<Animation>().isPlaying)
            {
                mReadGoObj.SetActive(false);
            }
            if (!mRead321Obj.GetComponent<Animation>().isPlaying)
            {
                mRead321Obj.SetActive(false);
            }
            
            // When the bride's clip ends, the next name in the order starts on both the bride and
            // the groom. A name the bride lacks does not play, so the next pass moves on to the
            // following name.
            if (!mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().isPlaying)
            {
                mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play(mCurDanceOrder[tCurDanceOrderNumber[0]]);
                mGroomTrans.GetComponent<Animation>().Play(mCurDanceOrder[tCurDanceOrderNumber[0]]);
                tCurDanceOrderNumber[0]++;
            }
            
            // 提前一秒显示按钮
			while (mCurDanceBtnIndex < mDanceIndexData.AppDatas.Length && mDanceIndexData.AppDatas[mCurDanceBtnIndex].
				ShowTime - DanceSceneButton.BeatDelay <= Time.time - mStartDanceTime - MiniStoreShowTime )
			{
				// The enclosing loop spawns every entry whose ShowTime minus
				// DanceSceneButton.BeatDelay has passed on the dance clock (elapsed time minus
				// MiniStoreShowTime). So one pass can spawn several entries after a long frame.
				// For example, ShowTime 12 with BeatDelay 1 spawns once 11 s have elapsed.
				if (mDanceIndexData.AppDatas[mCurDanceBtnIndex].oneButtonClickDatas != null)
				{
					foreach (TallenorDanceOneButtonClickData oneBtnClickData in mDanceIndexData.AppDatas[mCurDanceBtnIndex].oneButtonClickDatas)
					{
						// Each button is created under the button parent and initialised before it
						// is positioned. Its second argument is the inverse of isAngery. When
						// music is off, each button's click sounds are disabled.
						GameObject tOneClickObj = TallenorGlobalDefs.AddChild(mDancePositionObj, singleClickBtn);
						
						DanceSceneButtonClick tButton = tOneClickObj.GetComponent<DanceSceneButtonClick>();
						tButton.Init();

						tButton.SetButtonPosition(oneBtnClickData, !isAngery);
						
						if (!TallenorGlobalDefs.Settings_MusicIsOn)
						{
							UIPlaySound[] tSounds = tButton.GetComponentsInChildren<UIPlaySound>();
							foreach (UIPlaySound tSound in tSounds)
							{
								tSound.enabled = false;
							}
						}
					}
					
				}
				
				
				if (mDanceIndexData.AppDatas[mCurDanceBtnIndex].twoButtonClickDatas != null)
				{
					foreach (TallenorDanceTwoButtonClickData tTwoBtnClickData in mDanceIndexData.AppDatas[mCurDanceBtnIndex].twoButtonClickDatas)
					{
						GameObject tTwoClickObj = TallenorGlobalDefs.AddChild(mDancePositionObj.gameObject, doubleClickBtn);
						DanceSceneButtonDoubleClick tButton = tTwoClickObj.GetComponent<DanceSceneButtonDoubleClick>();
						tButton.init();

                        tButton.setButtonPosition(tTwoBtnClickData, !isAngery);
						
						if (!TallenorGlobalDefs.Settings_MusicIsOn)
						{
							UIPlaySound[] tSounds = tButton.GetComponentsInChildren<UIPlaySound>();
							foreach (UIPlaySound tSound in tSounds)
							{
								tSound.enabled = false;
							}
						}
					}
					
				}
				
				// Advancing the cursor guarantees each chart entry spawns its buttons only once.
				mCurDanceBtnIndex++;
			  }
            
            
            // One-shot: the flag stops the countdown from restarting on later passes.
            if (Time.time - mStartDanceTime >= mEventTimes["firsShowtRead321"] && !mFristRead321)
            {
                mFristRead321 = true;
                mRead321Obj.SetActive(true);
                mRead321Obj.GetComponent<Animation>().Play();
            }
            
            
            // This wait and Time.time both use scaled time, so while paused (timeScale 0) the
            // chart clock and clip order stop together.
            yield return new WaitForSeconds(0.01f);
            // Leaving the scene (status None) ends the dance here, before its cleaned roles are read.
            if (mPlayStatus != PlayStatus.Dance)
            {
                yield break;
            }
        }
        
        mDanceRanking.SetActive(false);
        mLHandTrail.SetActive(false);
        mRHandTrail.SetActive(false);
        mComboObj.SetActive(false);



        iTween.MoveTo(mPauseDance.gameObject, iTween.Hash(
            "position", new Vector3(-67, mPauseDance.transform.localPosition.y, mPauseDance.transform.localPosition.z),
            "islocal", true,
            "time", 0.2f,
            "easetype", iTween.EaseType.easeInOutElastic));

        yield return new WaitForEndOfFrame();        
        // This status change starts the award phase.
        ChangePlayStatus( PlayStatus.GetAwards );
        
    }
    
    /// <summary>
    /// Runs camera phases dance_001 to dance_008, each lasting until its camera clip stops. Every
    /// phase also starts the pet's same-named clip and that phase's effect schedule. The heart
    /// particles play only during phase 4.
    /// </summary>
    private IEnumerator PlayCameraAnimation()
    {
        for (int i = 1; i < 9; i++)
        {
            mCameraDanceTrans.GetComponent<Animation>().Play("dance_00" + i);
            PlayPetAnimation(i);
            // The string overload passes i as the coroutine's single argument.
            StartCoroutine("StartEffect", i);
            if (i == 4 && mHeartsPartticleParentObj != null)
            {
                ParticleSystem[] tParticles = mHeartsPartticleParentObj.GetComponentsInChildren<ParticleSystem>();
                for (int j = 0; j < tParticles.Length; ++j)
                    tParticles[j].Play();
            }
            while (mCameraDanceTrans.GetComponent<Animation>().isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            if (i == 4 && mHeartsPartticleParentObj != null)
            {
                ParticleSystem[] tParticles = mHeartsPartticleParentObj.GetComponentsInChildren<ParticleSystem>();
                for (int j = 0; j < tParticles.Length; ++j)
                    tParticles[j].Stop();
            }
        }
    }
    
    /// <summary>
    /// Switches the pet to the given phase's clip only when the pet has that clip.
    /// </summary>
    private void PlayPetAnimation(int index)
    {
        if (GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().GetClip("dance_00" + index) != null)
        {
            GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().clip = GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().GetClip("dance_00" + index);
            GamePetController.ShareController.CurPetTrans.GetComponent<Animation>().Play();
        }
    }
    
    /// <summary>
    /// Empty handlers. They exist so the mini-store opener can subscribe to the store events, and
    /// the later handlers can unsubscribe them again.
    /// </summary>
    private void OnStoreProductButtonClick(string pBtnName)
    {

    }

    private void OnStoreProcressButtonClick(GameStoreController.EventState pStatus)
    {

    }

    /// <summary>
    /// Pauses the music and clears the first-time flag in memory and in PlayerPrefs. It then
    /// subscribes to the store buttons and opens a lock mask set to show the mini store first. The
    /// coroutine finishes only after isShowMiniStore turns false.
    /// </summary>
    private IEnumerator FristShowTimeEndOpenMiniStore()
    {
        mGameMainController.PauseBgMusic();
        mData.isFristShowTimeEndOpenMiniStore = false;
        PlayerPrefs.SetInt("isFristShowTimeEndOpenMiniStore", 0);
        
        GameStoreController.SharedController.onStoreProductButtonClickEvent += OnStoreProductButtonClick;
        GameStoreController.SharedController.onStoreProcressButtonClickEvent += OnStoreProcressButtonClick;
        
        
        GameObject sceneLockMaskObject =
            UnityEngine.Object.Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
        if (sceneLockMaskObject != null)
        {
            mGameSceneLockMask = sceneLockMaskObject.GetComponent<GameSceneLockMask>();
            mGameSceneLockMask.OwenerSceneId = GameSceneId.Dance;
            mGameSceneLockMask.mSelfLockMaskType = GameSceneLockMaskType.ShowMiniStoreFirst;
            mGameSceneLockMask.onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
        }
        
        while (isShowMiniStore)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Removes the store subscriptions and drops the mask. The Map button leaves for the map, and a
    /// successful purchase ends the mini-store wait.
    /// </summary>
    protected override void OnSceneLockMaskProcessFinished(GameButtonId pButtonId)
    {
        GameStoreController.SharedController.onStoreProductButtonClickEvent -= OnStoreProductButtonClick;
        GameStoreController.SharedController.onStoreProcressButtonClickEvent -= OnStoreProcressButtonClick;
        mGameSceneLockMask = null;

        mGameMainController.RequestCleanAssets();
        
        switch (pButtonId)
        {
        case GameButtonId.Common_Map:
            EnterGameScene(GameSceneId.Map);
            break;
        case GameButtonId.Store_Mini_BuySucceed:
            isShowMiniStore = false;
            break;
        }
    }

    /// <summary>
    /// The maximum is 180 + 180 + 180 + the dance maximum. For example, with a dance maximum of 360
    /// the sum is 900, and part scores of 150, 160 and 170 plus a dance score of 400 give a total
    /// of 880 and a level of about 0.98. Hits score up to 50 against 3 per entry in the maximum, so
    /// the level can exceed 1.
    /// </summary>
    private void CalculateBrideScore()
    {
        int tHigh = mSpaHighScore + mMakeupHighScore + mDressupHighScore + mDanceHighScore;

        mBrideSPAScore = GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA);
        mBrideMakeupScore = GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp);
        mBrideDressScore = GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp);
        mBrideTotalScore = mBrideSPAScore + mBrideMakeupScore + mBrideDressScore + mBrideDanceScore;
        mBrideScoreLevel = (float)mBrideTotalScore / tHigh;
    }
    
    
    /// <summary>
    /// Called through DanceSceneButton.sendScore. A score of 0 is a miss. It counts in mMissCount
    /// only when pCanClick is true, and it always breaks the combo. Any hit clears the miss count,
    /// so mMissCount counts consecutive misses. Hits of 10, 30 and 50 add to the good, cool and
    /// perfect tallies. For example, 50, 30, 0 gives a score of 80, with the combo going 1, 2, then
    /// 0.
    /// </summary>
    private void AddScore(int pScore, bool pCanClick)
    {
        if (pScore == 0)
        {
			if(pCanClick )
			{
				mMissCount++;
			}
			
			mCombo = 0;
			mComboObj.SetActive(false);
        }
		else
		{			
			if (pScore == 10)
				mGoodCount++;
			if (pScore == 30)
				mCoolCount++;
			if (pScore == 50)
				mPerfectCount++;
			
			mMissCount = 0;
			mCombo++;
			// The combo display appears from the second hit in a row onward.
			if (mCombo > 1 && !mComboObj.gameObject.activeSelf && !mIsShowTimed)
			{
				mComboObj.gameObject.SetActive(true);
			}
			ComboLabel.text = mCombo.ToString();
		}
		mDancerScores [0] += pScore;
		mBrideDanceScore = mDancerScores [0];
		mTallenorScoreLabel.text = mDancerScores[0].ToString();
    }
    
    /// <summary>
    /// Saves the camera pose for CleanUI to restore. It finds the HUD objects by exact name (Find
    /// needs them active at this point), then hides them until their phase. It also wires the pause
    /// switch, every sprite button and the store events.
    /// </summary>
    protected override void InitUI()
    {
        base.InitUI();

        CameraPos_Enter = mMainCamera.transform.position;
        CameraAnl_Enter = mMainCamera.transform.localRotation;
        mFinalScoreMenuObj = GameObject.Find("UI Panel - Popup DanceContinue");
        mDanceRanking = GameObject.Find("UI - Texture - Score BG");

        mTallenorScoreLabel = GameObject.Find("Label - Tallenor - Score").GetComponent<UILabel>();

        mDanceRanking.SetActive(false);
        mReadGoObj = GameObject.Find("UI - Texture - Read GO");
        mRead321Obj = GameObject.Find("UI - Texture - 321");
        mHomeBtn = GameObject.Find("UI - Sprite Button (map)");
        mDanceMask = GameObject.Find ("UI - Texture - Mask");
        mCongratulationEffects = GameObject.Find("CongratulationParticle");
        mFireWorkEffects = GameObject.Find("Puppy_fireworks_001");

        if (mCongratulationEffects != null)
        {
            mCongratulationEffects.SetActive(false);
        }
        if (mFireWorkEffects != null)
        {
            mFireWorkEffects.SetActive(false);
        }

        mDanceMask.SetActive(false);
        mComboObj = GameObject.Find("Sprite - Combo");
        ComboLabel = GameObject.Find("Label - Number").GetComponent<UILabel>();
        
        mPauseDance = mUiRootTrans.GetComponentInChildren<GameUISwitchSpriteIDButton>();
        mPauseDance.onWidgetClicked += OnSwitchSpriteButtonClicked;
        mPauseDance.onWidgetPressed += OnSwitchSpriteButtonPressed;
        
        // includeInactive is true, so buttons on panels that are hidden now also get the handlers.
        GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>(true);
        foreach (GameUISpriteIDButton button in buttons)
        {
            button.onWidgetClicked += OnSpriteButtonClicked;
            button.onWidgetPressed += OnSpriteButtonPressed;
        }
        
        mFinalScoreMenuObj.SetActive(false);
        mReadGoObj.SetActive(false);
        mRead321Obj.SetActive(false);
        mComboObj.gameObject.SetActive(false);
        
        mStoreController.onStoreEvent += OnStoreProcessEvent;

        mHeartsPartticleParentObj = GameObject.Find("Particle_light_004");
    }
    
    /// <summary>
    /// Restores the camera pose saved in InitUI and zeroes every dancer score. It then drops the
    /// store subscription and prefab references and re-enables the shared animation player and
    /// shadow before the base cleanup.
    /// </summary>
    protected override void CleanUI()
    {
        mMainCamera.transform.position = CameraPos_Enter;
        mMainCamera.transform.localRotation = CameraAnl_Enter; 

        for (int i = 0; i < mDancerScores.Length; i++)
        {
            mDancerScores[i] = 0;
        }

        
        mStoreController.onStoreEvent -= OnStoreProcessEvent;
        singleClickBtn = null;
        doubleClickBtn = null;
        danceNamePrefab = null;
        dancerPrefab = null;
        
        mPopupDanceTutorial = null;
        mPopupDancePause = null;
        
        GamePetController.ShareController.CharacterAnimPlayer.enabled = true;
        GameObject.Find("doll_yinying(Clone)").GetComponent<MeshRenderer>().enabled = true;

        CleanUIRootTextures();
        base.CleanUI();
    }
    
    /// <summary>
    /// When music is off, stops each play-on-awake source under the environment root.
    /// </summary>
    public override void SwitchSceneSound(bool pEnabled)
    {
        base.SwitchSceneSound(pEnabled);
        
        if ( mEnvironmentRootObj != null && !TallenorGlobalDefs.Settings_MusicIsOn)
        {
            AudioSource[] tAudioSources = mEnvironmentRootObj.GetComponentsInChildren<AudioSource>(); 
            if (tAudioSources != null)
            {
                foreach (AudioSource tAudioSource in tAudioSources)
                {
                    if (tAudioSource.playOnAwake)
                    {
                        tAudioSource.Stop();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Ticks a one-second counter once the entrance has started. When the count equals the drawn
    /// mRecordTime, it creates a delayed screenshot capture if none exists. A value of -1 turns the
    /// timer off, and since mSceond only counts whole numbers the equality check can match.
    /// </summary>
    protected override void PlayUpdate()
    {
        base.PlayUpdate();

        if(mTestStart)
        {
            if (mRecordTime != -1 && mTestTime < Time.time)
            {
                mTestTime = Time.time + 1;
                mSceond++;
                if (mRecordTime == mSceond)
                {

                    Debug.LogWarning("ssss ScreenShot");

                    if (mGameScreenshotCapture == null)
                    {
                        GameObject screenshotCaptureObj =
                            UnityEngine.Object.Instantiate(Resources.Load(screenshotCaptureObjectPrefabName)) as GameObject;
                        if (screenshotCaptureObj != null)
                        {
                            mGameScreenshotCapture = screenshotCaptureObj.GetComponent<GameScreenshotCapture>();
                            mGameScreenshotCapture.delayShotCapture = true;
                            mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
                            mIsScreenshotCapturing = true;
                        }
                    }


                }
            }
        }
    }
    
    protected override void PlayStart()
    {
        PSDKAnimationScene("Dance_Scene_Started");
        
        base.PlayStart();
    }
    
    /// <summary>
    /// Setting None first stops the status-polling coroutines and makes ProcessButtonClick ignore
    /// further presses.
    /// </summary>
    protected override void PlayEnd()
    {
        ChangePlayStatus(PlayStatus.None);

        base.PlayEnd();
    }	
    
    /// <summary>
    /// Gives the back key to the most specific open thing first: the base class, a running store
    /// process, the mini store, the tutorial (closing it starts the dance), then the pause popup.
    /// After that it pauses during the entrance or the dance and otherwise leaves for the map. The
    /// key is always reported as handled.
    /// </summary>
    public override bool ProcessBackEvent()
    {
        if (base.ProcessBackEvent())
        {
            return true;
        }
        
        if (mStoreController.StoreIsProcessing)
        {
            GameStoreController.SharedController.ProcessBackEvent();
            return true;
        }
        if (isShowMiniStore)
        {
            GameStoreController.SharedController.onStoreProductButtonClickEvent -= OnStoreProductButtonClick;
            GameStoreController.SharedController.onStoreProcressButtonClickEvent -= OnStoreProcressButtonClick;
            FindObjectOfType<GameSceneLockMask>().ProcessBackEvent();
            return true;
        }
        
        if (mDanceTutorialObj != null)
        {
            HideDanceTutorial();
			ChangePlayStatus( PlayStatus.Dance );
            return true;
        }
        if (mDancePauseObj != null)
        {
            mPaused = false;
            mPauseDance.IsOn = !mPaused;
            mGameMainController.ResumeBgMusic();
            // ShowPausePopup froze time, so timeScale must be restored here or the scene would
            // stay frozen.
            Time.timeScale = 1;
            
            HidePausePopup();
            return true;
        }
        
        Debug.LogWarning(mPlayStatus);
        if (mPlayStatus == PlayStatus.Dance ||
            mPlayStatus == PlayStatus.ShowStart)
        {
            ShowPausePopup();
        }
        else
        {
            PSDKAnimationScene("Dance_Click_Home_through_Pause");
            PSDKBackToMapFromScene("DancePause");
            mGameMainController.WillSwitchNextScene(GameSceneId.Map);
            PlayEnd();
        }
        
        if (mPlayStatus == PlayStatus.ShowScore)
        {
            PlayGoOn();
            return true;
        }
        
        if (mIsScreenshotCapturing)
        {
			if( mGameScreenshotCapture != null )
            {
            	mGameScreenshotCapture.ProcessBackEvent();
			}
            return true;
        }
        
        return true;
    }
    
    protected override bool AllowUITouch
    {
        get
        {
            // UI touches are refused outside the ScenePlay status, whatever the base class allows.
            if (mSceneStatus != SceneStatus.ScenePlay) return false; 
            return base.AllowUITouch;
        }
    }
    
    /// <summary>
    /// Effect schedule for each camera phase, with its delays counted from the start of the phase.
    /// For example, phase 3 runs the floor effect for 3.5 s, then ice from 3.5 s to 9.5 s, then the
    /// scene effect from 9.5 s to 22.5 s. Phase 4 has no entry because PlayCameraAnimation plays
    /// the hearts instead.
    /// </summary>
    private IEnumerator StartEffect(int index)
    {
        switch (index)
        {
        case 1:
            PlayDanceEffect(5, 3);
            break;
        case 2:
            yield return new WaitForSeconds(5f);
            PlayDanceEffect(3.5f, 2);
            break;
        case 3:
            PlayDanceEffect(3.5f, 2);
            yield return new WaitForSeconds(3.5f);
            PlayDanceEffect(6, 1);
            yield return new WaitForSeconds(6);
            PlayDanceEffect(13, 3);
            break;
        case 4:
            break;
        case 5:
            PlayDanceEffect(6, 1);
            break;
        case 6:
            PlayDanceEffect(6, 1);
            yield return new WaitForSeconds(6);
            PlayDanceEffect(3.5f, 2);
            break;
        case 7:
            yield return new WaitForSeconds(4f);
            PlayDanceEffect(3.5f, 2);
            break;
        case 8:
            yield return new WaitForSeconds(6f);
            PlayDanceEffect(3.5f, 2);
            break;
        }
    }
    /// <summary>
    /// Saves the floor effect's position and active state, moves it to a fixed spot under the bride
    /// and plays its sound and animation. After 3.5 s it rewinds the animation and restores the
    /// saved state, so the effect ends hidden, as InitContent left it.
    /// </summary>
    private IEnumerator PlayDanceEffectForPrincess()
    {
        Vector3 tPos =  EffectFloor.transform.localPosition;
        bool tIsActive = EffectFloor.activeSelf;

        EffectFloor.transform.localPosition = new Vector3(0.055f, 0.05f,-0.62f);
           
        EffectFloor.SetActive(true);
        if ((EffectFloor.GetComponent<AudioSource>() != null) && TallenorGlobalDefs.Settings_MusicIsOn)
        {
            EffectFloor.GetComponent<AudioSource>().Play();
        }
        EffectFloor.GetComponentInChildren<Animation>().Play();
        yield return new WaitForSeconds(3.5f);

        if (EffectFloor.GetComponentInChildren<Animation>() != null)
        {
            EffectFloor.GetComponentInChildren<Animation>().Rewind();
        }
       EffectFloor.transform.localPosition = tPos;
        EffectFloor.SetActive(tIsActive);
    }
    /// <summary>
    /// Index 1 is the ice effect, 2 the floor and 3 the scene. The chosen effect is activated, its
    /// sound plays only when music is on, and its particles or animations start. Each call
    /// schedules its own StopDanceEfeect after the given time.
    /// </summary>
    private void PlayDanceEffect(float time, int index)
    {
        switch (index)
        {
        case 1:
            EffectIce.SetActive(true);
            if ((EffectIce.GetComponent<AudioSource>() != null) && TallenorGlobalDefs.Settings_MusicIsOn)
            {
                EffectIce.GetComponent<AudioSource>().Play();
            }
            ParticleSystem[] tParticlSys = EffectIce.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem temp in tParticlSys)
            {
                temp.Play();
            }
            break;
        case 2:
            EffectFloor.SetActive(true);
            if ((EffectFloor.GetComponent<AudioSource>() != null) && TallenorGlobalDefs.Settings_MusicIsOn)
            {
                EffectFloor.GetComponent<AudioSource>().Play();
            }
            EffectFloor.GetComponentInChildren<Animation>().Play();
            break;
        case 3:
            EffectScene.SetActive(true);
            if ((EffectScene.GetComponent<AudioSource>() != null) && TallenorGlobalDefs.Settings_MusicIsOn)
            {
                EffectScene.GetComponent<AudioSource>().Play();
            }
            // Plays the scene object's own animations. StopDanceEfeect stops the same set.
            Animation[] tAnimations = EffectScene.GetComponentsInChildren<Animation>();
            foreach (Animation temp in tAnimations)
            {
                temp.Play();
            }
            break;
        }
        
        StartCoroutine(StopDanceEfeect(time, index));
        
    }
    
    /// <summary>
    /// Each effect (1 ice, 2 floor, 3 scene) stops after its time.
    /// </summary>
    private IEnumerator StopDanceEfeect(float time, int index)
    {
        // Any other index ends at once without waiting.
        switch (index)
        {
        case 1:
            yield return new WaitForSeconds(time);
            EffectIce.SetActive(false);
            break;
        case 2:
            yield return new WaitForSeconds(time);
            EffectFloor.SetActive(false);
            
            break;
        case 3:
            yield return new WaitForSeconds(time);
            // The scene effect stops its child animations before it is deactivated.
            Animation[] tAnimations = EffectScene.GetComponentsInChildren<Animation>();
            foreach (Animation temp in tAnimations)
            {
                temp.Stop();
            }
            EffectScene.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// While the status is None, every button is refused, and false is returned without consulting
    /// the base class. Ids this switch does not handle fall through to base.ProcessButtonClick.
    /// Dance_Photo and Dance_Start are consumed with no action.
    /// </summary>
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        if (mPlayStatus == PlayStatus.None)
        {
            return false;
        }
        
        bool tIsProcessed = true;
        
        switch (pButton.ButtonId)
        {
        case (GameButtonId.Dance_Photo):
            break;
        case (GameButtonId.Dance_Start):
            break;
        case (GameButtonId.Dance_GoOn):
			PlayGoOn();
            break;
        // Ignored unless the score card offered a retry. Once the groom dress scene is released
        // the retry resets at once. Otherwise a reward video must finish with a success result
        // first. The reset clears isFristDance, stops the card coroutine, destroys the card after
        // unhooking its buttons, zeroes tallies and scores, and re-enters Dance, which reloads the
        // chart.
        case (GameButtonId.Dance_TryAgain):
            if( !isTryAgainGame )
            {
                break;
            }
            if (mData.IsSceneReleasedAllowEnter(GameSceneId.GroomDress))
                    {
					isFristDance = false;
                    StopCoroutine("ShowDressScore");
					mDanceMask.SetActive (false);
                    if (mNo1ScoreTotalObj != null)
                    {
                        GameUISpriteIDButton[] buttons = mNo1ScoreTotalObj.GetComponentsInChildren<GameUISpriteIDButton>();
                        foreach (GameUISpriteIDButton button in buttons)
                        {
                            button.onWidgetClicked -= OnSpriteButtonClicked;
                            button.onWidgetPressed -= OnSpriteButtonPressed;    
                        }
                        GameObject.Destroy(mNo1ScoreTotalObj);
                    }
                    
                    mFinalScoreMenuObj.SetActive(false);
                    
                    mDanceNameObjects.SetActive(true);
                    mGoodCount = 0;
					mCoolCount = 0;
					mPerfectCount = 0;
                    mMissCount = 0;
                    mCombo = 0;
                    
                    for (int i = 0; i < mDancerScores.Length; i++)
                    {
                        mDancerScores[i] = 0;
                    }

						ChangePlayStatus( PlayStatus.Dance );
					
                }
                else
                {
                    
        
                    StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo(delegate(bool pResult) 
                    {
                        if (pResult)
                        {
                            isFristDance = false;  
                            StopCoroutine("ShowDressScore");
														mDanceMask.SetActive (false);
                            if (mNo1ScoreTotalObj != null)
                            {
                                GameUISpriteIDButton[] buttons = mNo1ScoreTotalObj.GetComponentsInChildren<GameUISpriteIDButton>();
                                foreach (GameUISpriteIDButton button in buttons)
                                {
                                    button.onWidgetClicked -= OnSpriteButtonClicked;
                                    button.onWidgetPressed -= OnSpriteButtonPressed;    
                                }
                                GameObject.Destroy(mNo1ScoreTotalObj);
                            }
                            
                            mFinalScoreMenuObj.SetActive(false);
                            
                            mDanceNameObjects.SetActive(true);
                            mGoodCount = 0;
							mCoolCount = 0;
							mPerfectCount = 0;
                            mMissCount = 0;
                            mCombo = 0;
                            for (int i = 0; i < mDancerScores.Length; i++)
                            {
                                mDancerScores[i] = 0;
                            }
                            
							ChangePlayStatus( PlayStatus.Dance );
							
                        }
                    }
                        ));
                    
                    
                }
                
                break;
            case (GameButtonId.Dance_Pause):
                ShowPausePopup();
                break;
            // Reverses ShowPausePopup: it clears the flag, resumes the music and restores time
            // before removing the popup.
            case (GameButtonId.Dance_Continue):
                Debug.LogWarning("GameButtonId.Dance_Continue");
                mPaused = false;
                mPauseDance.IsOn = !mPaused;
                mGameMainController.ResumeBgMusic();
                Time.timeScale = 1;
                HidePausePopup();
                break;
            // Time is restored before leaving, so the next scene does not start with timeScale at
            // 0.
            case (GameButtonId.Dance_Map):
                mPaused = false;
                mPauseDance.IsOn = !mPaused;
                mGameMainController.ResumeBgMusic();
                Time.timeScale = 1;   
                HidePausePopup();
                PSDKAnimationScene("Dance_Click_Home_through_Pause");
                PSDKBackToMapFromScene("DancePause");
                mGameMainController.WillSwitchNextScene(GameSceneId.Map);
                PlayEnd();
                break;

            // Picks the normal chart. On the first invitation the tutorial shows first, and
            // closing it starts the dance.
            case (GameButtonId.Dance_Beginner):
                
                mDanceMask.SetActive (false);
                mDanceDataFile = "dance_normal.json";
                if (mData.isFristOpenInvitation)
                {
                    ShowDanceTutorial();
                }
                else
                {
					ChangePlayStatus( PlayStatus.Dance );
                }
                break;
            // Picks the hard chart and starts at once, with no tutorial check.
            case (GameButtonId.Dance_Master):
                
                mDanceMask.SetActive (false);
                mDanceDataFile = "dance_hard.json";
                ChangePlayStatus( PlayStatus.Dance );
                break;
            // Starts the dance with whichever chart mDanceDataFile already holds, which is the
            // normal chart unless a difficulty button set it.
            case (GameButtonId.Dance_Tutorial_Close):
                mDanceMask.SetActive (false);
                HideDanceTutorial();
				ChangePlayStatus( PlayStatus.Dance );
                break;

                
            default:
                tIsProcessed = false;
                break;
        }
        
        if (!tIsProcessed)
        {
            tIsProcessed = base.ProcessButtonClick(pButton);
        }
        return tIsProcessed;
    }
    
    protected override void InitSceneGestureTypes()
    {
        base.InitSceneGestureTypes();
        // Drag and pinch are enabled, but their handlers below consume the gestures without acting
        // on them.
        mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;
    }
    
    protected override bool AllowSceneTouch
    {
        get
        {
            // Touches on the scene are blocked while a screenshot capture runs.
            if( mIsScreenshotCapturing )
            {
                return false;
            }
            return base.AllowSceneTouch;
        }
    }
    
    /// <summary>
    /// Until the card finishes (ShowScoreFinished) every tap is consumed. After that, a tap
    /// destroys the card and re-enters GetAwards, which plays the award and builds a new card.
    /// </summary>
    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        if (base.ProcessSceneTapAfterBase(pTapGesture))
        {
            return true;
        }
        
        if( mPlayStatus != PlayStatus.ShowScoreFinished)
        {
            return true;
        }
        
        // The replay shows a new score card in place of this one.
        GameObject.Destroy(mNo1ScoreTotalObj);
        ChangePlayStatus( PlayStatus.GetAwards );
        
        return false;
    }
    
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneDragAfterBase(pDragGesture))
        {
            return true;
        }
        
        // Every phase is consumed without action, and true is always returned.
        switch (pDragGesture.Phase)
        {
        case ContinuousGesturePhase.Started:
            break;
        case ContinuousGesturePhase.Updated:
            break;
        case ContinuousGesturePhase.Ended:
            break;
        }
        
        return true;
    }
    
    protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
    {
        if (base.ProcessScenePinchAfterBase(pPinchGesture))
        {
            return true;
        }
        
        
        
        // Every pinch the base class leaves is consumed without action.
        return true;
    }
    
    /// <summary>
    /// Reached from the capture's finish event or directly from PlayGoOn. It drops the capture,
    /// allows scene touches again and leaves for the map.
    /// </summary>
    private void OnScreenshotProcessFinished()
    {
        mGameScreenshotCapture = null;
        
        mGameMainController.RequestCleanAssets();
        mIsScreenshotCapturing = false;
        
        EnterGameScene(GameSceneId.Map);
    }

    
    /// <summary>
    /// Stops either the explosion particle set or the heart particle set, chosen by the flag.
    /// </summary>
    void OnParticleFinished(bool pIsExplosion)
    {
        if (pIsExplosion)
        {
            foreach (ParticleSystem tParticle in mExplosionParticles)
            {
                tParticle.Stop();
            }
        }
        else
        {
            foreach (ParticleSystem tParticle in mHeartParticles)
            {
                tParticle.Stop();
            }
        }
    }
    
    /// <summary>
    /// Stops the chosen particles, fades the screen to white over 0.2 s, and only then ends play
    /// and leaves for the map.
    /// </summary>
    private IEnumerator OnSceneFinish(bool pIsExplosion)
    {
        OnParticleFinished(pIsExplosion);
        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.2f));
        mGameMainController.WillSwitchNextScene(GameSceneId.Map);
        PlayEnd();
    }
    
    /// <summary>
    /// Does nothing while music is off. Otherwise it adds a 2D audio source to the character if
    /// none exists, then loads the clip from Resources. A missing clip returns early and leaves the
    /// current clip in place.
    /// </summary>
    private void PlayAnimFlowAudio(string pAudioResName, bool pIsLooped = false)
    {
        if( !TallenorGlobalDefs.Settings_MusicIsOn )
        {
            return;
        }
        AudioSource tSourceAudio = mCharacterTrans.GetComponent<AudioSource>();
        if( tSourceAudio == null )
        {
            tSourceAudio = mCharacterTrans.gameObject.AddComponent<AudioSource>();
            tSourceAudio.spatialBlend = 0f;
        }
        AudioClip tAudio = Resources.Load( pAudioResName, typeof(AudioClip)) as AudioClip;
        if( tAudio == null )
        {
            return;
        }
        tSourceAudio.clip = tAudio;
        tSourceAudio.loop = pIsLooped;
        tSourceAudio.Play();
    }
    
    /// <summary>
    /// Each missing piece returns early, so this is safe after partial setup. It unloads the clip
    /// asset and clears the reference.
    /// </summary>
    private void StopAnimFlowAudio()
    {
        if( mCharacterTrans == null )
        {
            return;
        }
        AudioSource tSourceAudio = mCharacterTrans.GetComponent<AudioSource>();
        if( tSourceAudio == null )
        {
            return;
        }
        if( tSourceAudio.clip == null )
        {
            return;
        }
        tSourceAudio.Stop();
        tSourceAudio.loop = false;
        Resources.UnloadAsset(tSourceAudio.clip);
        tSourceAudio.clip = null;
    }
    
    /// <summary>
    /// Unity calls this with false when the app returns to the foreground. During the dance that
    /// return opens the pause popup.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (mPlayStatus == PlayStatus.Dance && !paused)
        {
            ShowPausePopup();
        }

    }

    /// <summary>
    /// Does nothing if already paused. It pauses the music, adds the popup in front at z -1, wires
    /// its buttons and raises the blocking mask. timeScale goes to 0 last. The scale tween ignores
    /// timeScale, so it still animates while everything else is frozen.
    /// </summary>
    private void ShowPausePopup()
    {
        if (mPaused)
        {
            return;
        }
        mPaused = true;
        mPauseDance.IsOn = !mPaused;
        mGameMainController.PauseBgMusic();
        mDancePauseObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, mPopupDancePause);
        mDancePauseObj.transform.localPosition = new Vector3(0, 0, -1);
        iTween.ScaleFrom(mDancePauseObj, iTween.Hash(
            "scale", Vector3.one * 0.01f,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutBounce,
            "ignoretimescale", true));
        GameUISpriteIDButton[] tempButtons = mDancePauseObj.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton button in tempButtons)
        {
            button.onWidgetClicked += OnSpriteButtonClicked;
            button.onWidgetPressed += OnSpriteButtonPressed;
        }

        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0, 0, 0, .5f), 0.2f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
        }
        Time.timeScale = 0;
    }

    /// <summary>
    /// Unhooks the popup's buttons and clears its textures so UnloadUnusedAssets can free them. It
    /// then destroys the popup and clears the mask. Callers restore timeScale themselves.
    /// </summary>
    private void HidePausePopup()
    {
        if (mDancePauseObj != null)
        {
            GameUISpriteIDButton[] tempButtons = mDancePauseObj.GetComponentsInChildren<GameUISpriteIDButton>();
            foreach (GameUISpriteIDButton button in tempButtons)
            {
                button.onWidgetClicked -= OnSpriteButtonClicked;
                button.onWidgetPressed -= OnSpriteButtonPressed;
            }
            
            UITexture[] tempUITextures = mDancePauseObj.GetComponentsInChildren<UITexture>();
            foreach (UITexture texture in tempUITextures)
            {
                texture.mainTexture = null;
            }
            Resources.UnloadUnusedAssets();
            GameObject.Destroy(mDancePauseObj);
            mDancePauseObj = null;
        }
        
        if (mGameMainController != null)
        {
            mGameMainController.ScreenFadeMask(new Color(0, 0, 0, .0f), 0f);
            mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// After a purchase or restore lifts the base's lock condition, the scene unlocks and re-enters
    /// ShowStart, which replays the whole entrance before the dance.
    /// </summary>
    private void OnStoreProcessEvent(GameStoreController.EventState pState)
    {
        if (pState == GameStoreController.EventState.BuySuccessful ||
            pState == GameStoreController.EventState.Restored)
        {
            if (mSceneIsLocking && !ShouldLockScene)
            {
                mSceneIsLocking = false;
				ChangePlayStatus( PlayStatus.ShowStart );
            }
        }
    }
    
    
    /// <summary>
    /// Returns the first dressed renderer whose item category matches categoryName, ignoring case.
    /// A null or empty name, or no match, returns null. If two renderers share a category, the
    /// collection's enumeration order decides which one is returned.
    /// </summary>
    private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
    {
        if (string.IsNullOrEmpty(categoryName))
        {
            return null;
        }
        foreach (KeyValuePair<string, SkinnedMeshRenderer> tKeyValue in mDressController.mDressedSytleItemLinkedRenderers)
        {
            SkinnedMeshRenderer tSkinnedMeshRender = tKeyValue.Value;
            if (tSkinnedMeshRender != null)
            {
                TallenorDressStyleCategoryItemData tDressStyleCategoryItemData =
                    mDressController.GetDressStyleCategoryItemData(tSkinnedMeshRender.gameObject);
                if (tDressStyleCategoryItemData != null &&
                    tDressStyleCategoryItemData.StyleItemInfo.category.Equals(categoryName,System.StringComparison.OrdinalIgnoreCase))
                {
                    return tSkinnedMeshRender;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces the pet's normal shadow behaviour for the dance. The shadow component is disabled
    /// and its mesh shown, and a shadow tool (added if missing) holds it at height 0.0005 under the
    /// followed root. ResumeShadows undoes this.
    /// </summary>
    private void SetShadows()
    {
        TallenorSceneObjectShadow tSceneObjShadow = GamePetController.ShareController.CurPetTrans.
            GetComponentInChildren<TallenorSceneObjectShadow>();    
        if (tSceneObjShadow != null)
        {
            tSceneObjShadow.enabled = false;
            tSceneObjShadow.GetComponent<MeshRenderer>().enabled = true;
            GameShadowTool tShadowTool = tSceneObjShadow.GetComponent<GameShadowTool>();
            if (tShadowTool == null)
            {
                tShadowTool = tSceneObjShadow.gameObject.AddComponent<GameShadowTool>();
            }
            tShadowTool.targetTrans = tSceneObjShadow.followingRootTrans;
            tShadowTool.targetPosY = 0.0005f;
        }
    }
    /// <summary>
    /// GetComponentInChildren skips inactive objects, so the pet is activated before the shadow is
    /// looked up. The pet's earlier active state is restored at the end. It also lowers the pet
    /// back to y 0, re-enables the shadow component and removes the tool.
    /// </summary>
    private void ResumeShadows()
    {
        bool tepRootHadActive = GamePetController.ShareController.CurPetRootTrans.
            gameObject.activeSelf;
        GamePetController.ShareController.SetPetActive(true);
        Vector3 tPetPos = GamePetController.ShareController.CurPetTrans.localPosition;
        tPetPos.y = 0;
        GamePetController.ShareController.CurPetTrans.localPosition = tPetPos;
        TallenorSceneObjectShadow tSceneObjShadow = GamePetController.ShareController.CurPetTrans.
            GetComponentInChildren<TallenorSceneObjectShadow>();
        if (tSceneObjShadow != null)
        {
            tSceneObjShadow.enabled = true;
            GameShadowTool tShadowTool = tSceneObjShadow.GetComponent<GameShadowTool>();
            if (tShadowTool != null)
            {
                Destroy(tShadowTool);
            }
        }
        GamePetController.ShareController.SetPetActive(tepRootHadActive);
    }
    /// <summary>
    /// In a normal run the status goes Init, ShowStart, SelectDanceHard (or the tutorial), Dance,
    /// GetAwards, ShowScore, ShowScoreFinished. Leaving the scene sets None.
    /// </summary>
    private enum PlayStatus : int
    {
        None = 0,
        Init,
        ShowStart,
        ShowScore,
        ShowScoreFinished,
        SelectDanceHard,
        Dance,
        ShowFinishedScore,
        GetAwards,
        DanceFinished,
    };


	private string[] mDanceName = {"Anna","Betty","Cindy","Diana","Emily","Jenny","Kate","Lisa","Susan","Tracy","Wendy"};
	private int mScondIndex = 1;
	private int mThirdIndex = 2;

	/// <summary>
	/// Bridesmaid items. InitContent copies one dress and one hair per bridesmaid into
	/// mBridemaidsCloth, with row = bridesmaid, column 0 = dress and column 1 = hair.
	/// </summary>
	private string[] mBridemaidsdress = {"bridemaidsdress1", "bridemaidsdress2", "bridemaidsdress3"};
	private string[] mBridemaidshair = {"bridemaidshair1", "bridemaidshair2", "bridemaidshair3"};
	private string[,] mBridemaidsCloth = new string[3,2];

    /// <summary>
    /// True on entering the scene, and cleared by the first retry. It limits the try-again offer to
    /// one per visit.
    /// </summary>
    private bool isFristDance = true;
	private GameObject mDanceDragEffect;
	private Mesh mCurLongDressMesh;
	private SkinnedMeshRenderer mCurSkinMeshRender;
    ParticleSystem[] mParticles;
    private GameObject mExplosionParticlesParentObj;
    private ParticleSystem[] mExplosionParticles;
    private GameObject mHeartsPartticleParentObj;
    private ParticleSystem[] mHeartParticles;
    private bool mFristShowTime = false;
    private bool mFristShowTimeEnd = false;
    private bool mSecondShowTime = false;
    private bool mSecondShowTimeEnd = false;
    private bool mReadGo = false;
    private bool mFristRead321 = false;
    private bool mSecondShowRead321 = false;
    private bool mThirdShowRead321 = false;
    private Dictionary<string, float> mEventTimes;

    public GameObject danceNamePrefab = null;


    private string mPlayerName = string.Empty;

    private GameObject mDanceNameObjects;

    private GameObject mCharacterShadowObject = null;

    private GameObject mPartyQueen;
    
    private GameObject mDanceRanking = null;
    private GameObject mFinalScoreMenuObj = null;
    
    private GameObject mAwardEffects = null;
    private GameObject mFireWorkEffects = null;
    private GameObject mCongratulationEffects = null;
    
    private GameObject mReadGoObj = null;
    private GameObject mRead321Obj = null;
    /// <summary>
    /// Inspector list of clip names that the bride and groom play one after another. StartDance
    /// copies it into mCurDanceOrder when a dance begins.
    /// </summary>
    public string[] mDanceOrder1;
    public string[] mCurDanceOrder;
    
    /// <summary>
    /// Passed inverted to each spawned button, and reset to false at the start of every dance.
    /// </summary>
    bool isAngery = false;
    
    /// <summary>
    /// Tallies kept by AddScore. The retry path and StartDance reset the miss and combo counts.
    /// </summary>
    private int mMissCount; 
    private int mPerfectCount;
    private int mCoolCount;
	private int mGoodCount;
    private int mCombo;
    
    private GameObject mLHand = null;
    private GameObject mRHand = null;
    private GameObject mLHandTrail = null;
    private GameObject mRHandTrail = null;
    private GameObject mDanceScene = null;
    private GameObject mDanceSceneEffect = null;
    
    /// <summary>
    /// Pause switch found in InitUI. Its IsOn is kept as the negation of mPaused, so on means
    /// playing.
    /// </summary>
    private GameUISwitchSpriteIDButton mPauseDance = null;
    
    private GameObject mHomeBtn = null;
    private GameObject mComboObj = null;
    private UILabel ComboLabel = null;
    
    // Final value
    private bool mDanceResult = false;

    int mFristIndex = 0;

    private GameObject EffectFloor = null;

    private Transform mGroomTrans = null;

    private List<SkinnedMeshRenderer> mHideCategorys;
    private GameObject EffectIce = null;

    private GameObject EffectScene = null;
	private Dictionary<string,string> mBridemaidsDesigndCloth;

	private GameObject mDanceMask = null;

	public GameObject singleClickBtn = null;
	public GameObject doubleClickBtn = null;

	/// <summary>
	/// Main camera pose captured in InitUI and put back in CleanUI.
	/// </summary>
	Vector3 CameraPos_Enter = Vector3.zero;
	Quaternion CameraAnl_Enter = new Quaternion();

	/// <summary>
	/// Set when the score card is built. It decides whether Dance_TryAgain does anything.
	/// </summary>
	bool isTryAgainGame = false;
    private bool mIsEntranceAnimating = false;

    private GameObject mNo1ScoreTotalObj = null;
	
	bool isShowMiniStore = false;
	/// <summary>
	/// Subtracted from the elapsed dance time before comparing with chart show times. At 0 the
	/// chart runs unshifted.
	/// </summary>
	float MiniStoreShowTime = 0;

	private GameSceneLockMask mGameSceneLockMask = null;

    /// <summary>
    /// Bride score parts. The dance part mirrors mDancerScores[0], and CalculateBrideScore fills
    /// the rest and the total.
    /// </summary>
    private int mBrideTotalScore = 0;
    private int mBrideDanceScore = 0;
    private int mBrideDressScore = 0;
    private int mBrideMakeupScore = 0;
    private int mBrideSPAScore = 0;
    private float mBrideScoreLevel = 0;

	bool mTestStart = false;
	float mTestTime = 0;
	float mSceond = 0;
	/// <summary>
	/// -1 turns off the screenshot timer in PlayUpdate. StartEntrance replaces it with a drawn
	/// value.
	/// </summary>
	private float mRecordTime = -1f;

	/// <summary>
	/// Maximum scores for the spa, makeup and dress-up scenes, added to the dance maximum in
	/// CalculateBrideScore.
	/// </summary>
	private int mSpaHighScore = 180;
	private int mMakeupHighScore = 180;
	private int mDressupHighScore = 180;
	/// <summary>
	/// Default dance maximum. DanceDataDownloadFinished replaces it with three points per chart
	/// entry.
	/// </summary>
	public int mDanceHighScore = 460;
	
	/// <summary>
	/// Chart file read from StreamingAssets. Dance_Beginner sets the normal chart and Dance_Master
	/// the hard one.
	/// </summary>
	private string mDanceDataFile = "dance_normal.json";

	/// <summary>
	/// Only slot 0 is written by AddScore. CleanUI and the retry path zero all three slots.
	/// </summary>
	int[] mDancerScores = new int[3];
}
