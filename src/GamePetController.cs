/*
 * Keeps one pet alive across scenes: it loads a pet prefab by type under a shared root object,
 * sizes a collider on that root for the type, and has the shared dress controller put on the pet's
 * basic outfit over several frames before it starts the pose animation and fits the shadow. Awake
 * registers the single instance and fills the lookup tables. Start creates the root and loads the
 * first pet, and later calls to InitPetBoneData swap the pet in place. Callers show or hide the
 * pet with SetPetActive, swap ear, tail and hair parts when suits change, and read per-type names,
 * links and the head bone.
 */
using System.Collections;
using System.Collections.Generic;
using RenreRia.DressOrganization;
using UnityEngine;

public class GamePetController : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later instance removes its own component and leaves this
    /// value alone.
    /// </summary>
    private static GamePetController gamePetController = null;

    /// <summary>
    /// Fetched in Start rather than Awake, so InitPetBoneData with dressing must not run before
    /// this object's Start.
    /// </summary>
    private TallenorPetDressController mPetDressController;

    /// <summary>
    /// Only InitPetBoneData changes this, so the pet that Start loads is always a puppy.
    /// </summary>
    private PetType mCurPetType = PetType.Puppy;

    /// <summary>
    /// Lives on the root, not on the pet, so it survives pet swaps and is only reshaped for each
    /// type.
    /// </summary>
    private CapsuleCollider mRootCollider;

    private Transform mCurPetTrans;

    private AudioSource mCurAudioSource;

    /// <summary>
    /// Created once in Start and parent of every pet instance; SetPetActive toggles it together
    /// with the pet.
    /// </summary>
    private Transform mCurPetRootTrans;

    private Dictionary<PetType, string> dicPetResourcePath;

    /// <summary>
    /// For each pet type, maps a slot key to the item name that is handed to the dress controller
    /// as the basic outfit.
    /// </summary>
    private Dictionary<PetType, Dictionary<string, string>> dicPetBasicDress;

    private Dictionary<PetType, string> dicPetPromoOffName;

    /// <summary>
    /// Lets only the first completed dressing hide the pet; later loads leave it visible.
    /// </summary>
    private bool mIsPetHaveInit;

    /// <summary>
    /// Reset to true on every load and chooses between the stand and seat poses for the kitty and
    /// the puppy.
    /// </summary>
    private bool mIsStand = true;

    /// <summary>
    /// False from the start of a dressed load until its coroutine ends, so callers can poll
    /// IsPetInitFinished and wait for the outfit.
    /// </summary>
    private bool mIsPetInitFinished;

    private Dictionary<PetType, string> dicAppUrls;

    private Dictionary<PetType, string> dicPetSpriteName;

    private GameData mData;

    private GameAnimPlayerController mAnimPlayerController;

    private RenreRia.GlobalCommon.TallenorRoleIdleAnimationPlayer mCharacterAnimPlayer;

    /// <summary>
    /// Set only for the kitty and the puppy when their pose is applied.
    /// </summary>
    private bool mNeedPlayAnim;

    public static GamePetController ShareController
    {
        get
        {
            return gamePetController;
        }
    }

    public Transform CurPetTrans
    {
        get { return mCurPetTrans; }
    }

    public float curAudioSourceVolume
    {
        set
        {
            // The source is looked up again on every set, because the pet may have been swapped.
            // The lookup skips inactive objects, so while the pet is hidden no source is found and
            // the volume is not changed.
            mCurAudioSource = CurPetRootTrans.GetComponentInChildren<AudioSource>();
            // Out-of-range input is clamped, not rejected: 1.4 becomes 1.0 and -0.2 becomes 0.
            var vol = Mathf.Clamp(value, 0.0f, 1.0f);
            if (mCurAudioSource != null)
            {
                mCurAudioSource.volume = vol;
            }
        }
    }

    public Transform CurPetRootTrans
    {
        get { return mCurPetRootTrans; }
    }

    public PetType CurPetType
    {
        get { return mCurPetType; }
    }

    void Awake()
    {
        if (gamePetController != null)
        {
            // Only this component is removed, and the return skips the registration and table
            // setup below for the duplicate.
            Destroy(this);
            return;
        }

        gamePetController = this;

        // Keeps the controller across scene loads. The pet root is parented under scene content
        // and is not covered by this call.
        DontDestroyOnLoad(gameObject);

        // Filled in Awake so the tables exist before any Start, including this one, asks for a
        // pet.
        InitBasicData();
    }

    // Use this for initialization
    void Start()
    {
        mPetDressController = TallenorPetDressController.SharedController;

        // The root is built only once, under the object tagged Scene_Content_Root, which must
        // exist when Start runs.
        if (mCurPetRootTrans == null)
        {
            var petRootObject = new GameObject("PetParentRoot");

            mCurPetRootTrans = petRootObject.transform;

            mCurPetRootTrans.parent = GameObject.FindWithTag("Scene_Content_Root").transform;

            mCurPetRootTrans.localPosition = Vector3.zero;
            mCurPetRootTrans.localEulerAngles = Vector3.zero;
            mCurPetRootTrans.localScale = Vector3.one;
        }

        // The first pet is dressed in its basic outfit at once, then hidden until a scene shows it.
        InitPetBoneData(mCurPetType);
    }

    private void InitBasicData()
    {
        dicPetResourcePath = new Dictionary<PetType, string>();
        dicPetResourcePath.Add(PetType.Pony, "PetHouse/pony");
        dicPetResourcePath.Add(PetType.Puppy, "PetHouse/puppy");
        dicPetResourcePath.Add(PetType.Kitty, "PetHouse/kitty");
        dicPetResourcePath.Add(PetType.Bunny, "PetHouse/bunny");

        dicPetBasicDress = new Dictionary<PetType, Dictionary<string, string>>();
        Dictionary<string, string> curDressDic = new Dictionary<string, string>();
        curDressDic.Add("pony_body", "basic_pony_body");
        curDressDic.Add("pony_horn", "basic_pony_horn");
        curDressDic.Add("pony_eyecolor", "basic_pony_eyecolor");
        curDressDic.Add("pony_eyelash", "basic_pony_eyelash");
        curDressDic.Add("pony_tail", "basic_pony_tail");
        curDressDic.Add("pony_basichair", "basic_pony_hair");
        dicPetBasicDress.Add(PetType.Pony, curDressDic);

        curDressDic = new Dictionary<string, string>();
        curDressDic.Add("bunny_body", "basic_bunny_body");
        curDressDic.Add("bunny_ear", "basic_bunny_ear");
        curDressDic.Add("bunny_tail", "basic_bunny_tail");
        dicPetBasicDress.Add(PetType.Bunny, curDressDic);

        curDressDic = new Dictionary<string, string>();
        curDressDic.Add("puppy_body", "basic_puppy_body");
        curDressDic.Add("puppy_ear", "basic_puppy_ear");
        curDressDic.Add("puppy_tail", "basic_puppy_tail");
        dicPetBasicDress.Add(PetType.Puppy, curDressDic);

        curDressDic = new Dictionary<string, string>();
        curDressDic.Add("kitty_body", "basic_kitty_body");
        curDressDic.Add("kitty_ear", "basic_kitty_ear");
        curDressDic.Add("kitty_tail", "basic_kitty_tail");
        dicPetBasicDress.Add(PetType.Kitty, curDressDic);

        dicPetPromoOffName = new Dictionary<PetType, string>();
        dicPetPromoOffName.Add(PetType.Pony, "tallenor_pony");
        dicPetPromoOffName.Add(PetType.Puppy, "tallenor_puppy");
        dicPetPromoOffName.Add(PetType.Kitty, "tallenor_kitty");
        dicPetPromoOffName.Add(PetType.Bunny, "tallenor_bunny");

        dicAppUrls = new Dictionary<PetType, string>();
        string url = string.Empty;
        url = "https://play.google.com/store/apps/details?id=com.zenmenia.cocopony";
        dicAppUrls.Add(PetType.Pony, url);
        url = "https://play.google.com/store/apps/details?id=com.zenmenia.cocobunny";
        dicAppUrls.Add(PetType.Bunny, url);
        url = "https://play.google.com/store/apps/details?id=com.zenmenia.cocopuppy";
        dicAppUrls.Add(PetType.Puppy, url);
        url = "https://play.google.com/store/apps/details?id=com.zenmenia.cocokitty";
        dicAppUrls.Add(PetType.Kitty, url);

        mData = GameData.SharedData;

        dicPetSpriteName = new Dictionary<PetType, string>();
        dicPetSpriteName.Add(PetType.Pony, "horse_x");
        dicPetSpriteName.Add(PetType.Bunny, "rabbit_x");
        dicPetSpriteName.Add(PetType.Kitty, "Kitty_x");
        dicPetSpriteName.Add(PetType.Puppy, "bella_x");
    }

    public bool IsSuitDress { get; set; }

    public bool IsPetInitFinished
    {
        get { return mIsPetInitFinished; }
    }

    public void InitPetBoneData(PetType pTargetPetType, bool pIsInitDress = true)
    {
        // An unknown type returns before anything is touched, so the current pet stays in place.
        if (!dicPetResourcePath.ContainsKey(pTargetPetType)) return;

        if (mCurPetTrans != null)
        {
            // The old pet is destroyed before the new prefab is loaded, so only one pet is ever
            // parented under the root.
            Destroy(mCurPetTrans.gameObject);
        }

        GameObject petPrefab = Resources.Load(dicPetResourcePath[pTargetPetType], typeof(GameObject)) as GameObject;
        if (petPrefab == null) return;

        // The root may have been hidden by SetPetActive(false), so it is shown again before the
        // new pet goes under it.
        mCurPetRootTrans.gameObject.SetActive(true);

        mCurPetTrans = Instantiate(petPrefab).transform;
        // Strips the "(Clone)" suffix Unity adds on Instantiate, so the name given to the dress
        // controller matches the prefab name.
        int cloneSuffixIndex = mCurPetTrans.name.LastIndexOf("(");
        mCurPetTrans.name = mCurPetTrans.name.Substring(0, cloneSuffixIndex);
        mCurPetTrans.parent = mCurPetRootTrans;
        mCurPetTrans.localPosition = Vector3.zero;
        mCurPetType = pTargetPetType;
        // Taken on every load, so a pet loaded without its outfit has its player too.
        mCharacterAnimPlayer = mCurPetTrans.GetComponent<RenreRia.GlobalCommon.TallenorRoleIdleAnimationPlayer>();

        // Reshapes the root collider for the type that was just set in mCurPetType.
        SetPetCapsuleCollider();

        mIsStand = true;

        // Without dressing, the finished flag keeps its last value and no coroutine starts.
        if (!pIsInitDress)
        {
            return;
        }

        mIsPetInitFinished = false;
        // The dress controller is pointed at the new pet first; the coroutine then loads and
        // applies the basic items for mCurPetType.
        mPetDressController.SetDressCharacter(mCurPetTrans, mCurPetTrans.name);
        StartCoroutine(InitPetBasicDressData());
    }

    private IEnumerator InitPetBasicDressData()
    {
        Dictionary<string, string> basicDress;
        if (dicPetBasicDress.TryGetValue(mCurPetType, out basicDress))
        {
            mPetDressController.PrepareDesignStyleItems(basicDress);
            // Polled once per frame until every prepared item is ready; only then does
            // UpdateStyleItems apply them all at once.
            while (!mPetDressController.AllWillAddedStyleItemsIsReady)
            {
                yield return new WaitForEndOfFrame();
            }

            mPetDressController.UpdateStyleItems();
        }

        // Looked up again after the outfit is applied, and the pose starts only once dressing is
        // done.
        mCharacterAnimPlayer = mCurPetTrans.GetComponent<RenreRia.GlobalCommon.TallenorRoleIdleAnimationPlayer>();
        PlayAnimationByType();

        RenreRia.GlobalCommon.TallenorSceneObjectShadow petShadow =
            mCurPetTrans.gameObject.GetComponentInChildren<RenreRia.GlobalCommon.TallenorSceneObjectShadow>();
        if (petShadow != null)
        {
            Debug.LogWarning(mCurPetType);
            // Every type starts at half scale with the shadow just under the ground; the pony then
            // widens to 0.8. Kitty, puppy and pony follow their pelvis bone, while the bunny keeps
            // the default with no follow root.
            petShadow.gameObject.transform.localPosition = Vector3.zero;
            petShadow.transform.localScale = Vector3.one * 0.5f;
            petShadow.targetScale = Vector3.one*0.5f;
            petShadow.ShadowPositionY = -0.0001f;
            switch (mCurPetType)
            {
                case PetType.Pony:
                    petShadow.targetScale = Vector3.one * 0.8f;
                    petShadow.transform.localScale = Vector3.one * 0.8f;
                    petShadow.followingRootTrans = mCurPetTrans.Find("Horse001Pelvis/Horse001Spine1");
                    break;
                case PetType.Kitty:
                    petShadow.followingRootTrans = mCurPetTrans.Find("Bip001/Bip001 Pelvis");
                    break;
                case PetType.Puppy:
                    petShadow.followingRootTrans = mCurPetTrans.Find("puppy/puppy Pelvis");
                    break;
            }
        }

        if (!mIsPetHaveInit)
        {
            SetPetActive(false);
            mIsPetHaveInit = true;
        }

        // Set last, after the pose, the shadow and the first-time hide are all done.
        mIsPetInitFinished = true;
    }

    /// <summary>
    /// True shows the pet and false hides it.
    /// </summary>
    public void SetPetActive(bool pIsShow)
    {
        if (mCurPetRootTrans != null)
        {
            mCurPetRootTrans.gameObject.SetActive(pIsShow);
        }

        if (mCurPetTrans != null)
        {
            mCurPetTrans.gameObject.SetActive(pIsShow);
        }

        // Hiding also resets the root and the pet to zero position and rotation and unit scale, so
        // the next scene that shows the pet starts from a clean placement. Showing keeps whatever
        // placement the scene sets.
        if (!pIsShow)
        {
            mCurPetRootTrans.localScale = Vector3.one;
            mCurPetRootTrans.localPosition = Vector3.zero;
            mCurPetRootTrans.localEulerAngles = Vector3.zero;

            mCurPetTrans.localScale = Vector3.one;
            mCurPetTrans.localPosition = Vector3.zero;
            mCurPetTrans.localEulerAngles = Vector3.zero;
        }
    }

    public void ResumePetBasicDressData(string pSuitName, bool pIsResume = false)
    {
        if (mCurPetTrans == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(pSuitName))
        {
            return;
        }

        // Only the bunny, the puppy and the pony react; for any other type the call does nothing.
        switch (mCurPetType)
        {
            case PetType.Bunny:
                Transform bunnyEarTrans = mCurPetTrans.Find("asset_bunny_ear");
                Transform bunnyTailTrans = mCurPetTrans.Find("asset_bunny_tail");

                // A suit hides the basic ear and tail; passing pIsResume brings them back even for
                // a suit name.
                if (pSuitName.Contains("bunny_suit") && !pIsResume)
                {
                    bunnyEarTrans.gameObject.SetActive(false);
                    bunnyTailTrans.gameObject.SetActive(false);
                }
                else
                {
                    bunnyEarTrans.gameObject.SetActive(true);
                    bunnyTailTrans.gameObject.SetActive(true);
                }
                break;
            case PetType.Puppy:
                Transform puppyEarTrans = mCurPetTrans.Find("asset_puppy_ear");
                Transform puppyTailTrans = mCurPetTrans.Find("asset_puppy_tail");

                if (pSuitName.Contains("puppy_suit") && !pIsResume)
                {
                    puppyEarTrans.gameObject.SetActive(false);
                    puppyTailTrans.gameObject.SetActive(false);
                    // Suit names containing "_004" keep the puppy's own tail; for example
                    // "puppy_suit_004" hides only the ear.
                    if (pSuitName.Contains("_004"))
                    {
                        puppyTailTrans.gameObject.SetActive(true);
                    }
                }
                else
                {
                    puppyEarTrans.gameObject.SetActive(true);
                    puppyTailTrans.gameObject.SetActive(true);
                }
                break;
            case PetType.Pony:
                // Pony suits and pony hair items both cover the basic hair, so either one hides it
                // unless the call is a resume.
                if (pSuitName.Contains("pony_suit") || pSuitName.Contains("pony_hair"))
                {
                    if (!pIsResume)
                    {
                        SetPetBasicDressStatus(false);
                    }
                    else
                    {
                        SetPetBasicDressStatus(true);
                    }
                }
                else
                {
                    SetPetBasicDressStatus(true);
                }
                    
                break;
        }
    }

    public void SetPetBasicDressStatus(bool pIsShow)
    {
        int hairCount = 0;
        switch (mCurPetType)
        {
            case PetType.Pony:
                if (pIsShow)
                {
                    // Gathers only active transforms, since GetComponentsInChildren skips inactive
                    // ones by default. When hiding, no count is made and hairCount stays 0.
                    Transform[] petTransforms = mCurPetTrans.GetComponentsInChildren<Transform>();
                    foreach (var trans in petTransforms)
                    {
                        if (trans.name.Contains("asset_pony_hair_001_item"))
                        {
                            hairCount++;
                        }
                    }
                }
                Debug.LogWarning("pNum " + hairCount);
                // The basic hair is switched only when no active item of that hair family exists.
                // For example, with the basic piece inactive and no other such item, the count is
                // 0 and it is shown again; if another active item matches, showing leaves
                // everything as it is.
                if (hairCount < 1)
                {
                    var basicHairTrans = mCurPetTrans.Find("asset_pony_hair_001_item_009");
                    basicHairTrans.gameObject.SetActive(pIsShow);
                }
                break;
        }
    }

    /// <summary>
    /// An unknown type returns null, as TryGetValue clears the empty string it was given.
    /// </summary>
    public string GetTargetPetAppUrl(PetType pTargetPetType)
    {
        string appUrl = string.Empty;
        if (dicAppUrls.TryGetValue(pTargetPetType, out appUrl))
        {
            return appUrl;
        }

        return appUrl;
    }

    /// <summary>
    /// An unknown type returns null, as TryGetValue clears the empty string it was given.
    /// </summary>
    public string GetTargetPetSpriteName(PetType pTargetPetType)
    {
        string spriteName = string.Empty;
        if (dicPetSpriteName.TryGetValue(pTargetPetType, out spriteName))
        {
            return spriteName;
        }

        return spriteName;
    }

    private void SetPetCapsuleCollider()
    {
        if (mRootCollider == null)
        {
            // Added once to the root on the first load and reused after that.
            mRootCollider = mCurPetRootTrans.gameObject.AddComponent<CapsuleCollider>();
        }

        switch (mCurPetType)
        {
            case PetType.Pony:
                // The capsule is centred 0.22 up with height 0.45, so it spans about -0.005 to
                // 0.445. The other types use height 0.2 centred at 0.1, which spans 0 to 0.2.
                mRootCollider.center = Vector3.up*0.22f;
                mRootCollider.radius = 0.14f;
                mRootCollider.height = 0.45f;
                break;
            case PetType.Bunny:
                mRootCollider.center = Vector3.up * 0.1f;
                mRootCollider.radius = 0.06f;
                mRootCollider.height = 0.2f;
                break;
            case PetType.Kitty:
                mRootCollider.center = Vector3.up * 0.1f;
                mRootCollider.radius = 0.08f;
                mRootCollider.height = 0.2f;
                break;
            case PetType.Puppy:
                mRootCollider.center = Vector3.up * 0.1f;
                mRootCollider.radius = 0.1f;
                mRootCollider.height = 0.2f;
                break;
        }
    }

    public Transform GetPetHeadTrans()
    {
        GameObject headObject = null;
        // GameObject.Find searches the whole scene for active objects by name, so this returns
        // null while the pet is hidden. It also returns the first match when more than one object
        // has the same bone name, which matters because the bunny and the kitty share "Bip001
        // Head".
        switch (mCurPetType)
        {
            case PetType.Pony:
                headObject = GameObject.Find("Horse001Neck4");
                break;
            case PetType.Bunny:
                headObject = GameObject.Find("Bip001 Head");
                break;
            case PetType.Kitty:
                headObject = GameObject.Find("Bip001 Head");
                break;
            case PetType.Puppy:
                headObject = GameObject.Find("puppy Head");
                break;
        }

        if (headObject != null)
        {
            return headObject.transform;
        }
        return null;
    }

    public GameAnimPlayerController AnimPlayerController { get { return mAnimPlayerController; } }

    public RenreRia.GlobalCommon.TallenorRoleIdleAnimationPlayer CharacterAnimPlayer
    {
        get { return mCharacterAnimPlayer; }
    }

    public void PlayAnimationByType(bool pIsSpecial = true)
    {
        // Nothing plays while the pet object is inactive, and no pose is queued for later.
        if (!mCurPetTrans.gameObject.activeSelf)
        {
            return;
        }

        if (mCharacterAnimPlayer == null)
        {
            return;
        }

        // The pony and the bunny have a single pose; the kitty and the puppy pick stand or seat
        // data from mIsStand and raise mNeedPlayAnim.
        mNeedPlayAnim = false;

        switch (mCurPetType)
        {
            case PetType.Pony:
                mCharacterAnimPlayer.UpdateAnimationDatas(mData.PonyDressPoseAnimPlayerData, true, pIsSpecial);
                break;
            case PetType.Bunny:
                mCharacterAnimPlayer.UpdateAnimationDatas(mData.BunnyDressPoseAnimPlayerData, true, pIsSpecial);
                break;
            case PetType.Kitty:
                mNeedPlayAnim = true;
                if (mIsStand)
                {
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.KittyStandDressPoseAnimPlayerData, true, pIsSpecial);
                }
                else
                {
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.KittySeatDressPoseAnimPlayerData, true, pIsSpecial);
                }
                break;
            case PetType.Puppy:
                mNeedPlayAnim = true;
                if (mIsStand)
                {
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.PuppyStandDressPoseAnimPlayerData, true, pIsSpecial);
                }
                else
                {
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.PuppySeatDressPoseAnimPlayerData, true, pIsSpecial);
                }
                break;
        }
    }

    void Update()
    {
        if (!mNeedPlayAnim)
        {
            return;
        }

        if (mCharacterAnimPlayer == null)
        {
            return;
        }
    }

    /// <summary>
    /// Unknown types give an empty string here, while the link and sprite getters give null.
    /// </summary>
    public string GetPetPromoOfferName(PetType pPetType)
    {
        if (dicPetPromoOffName.ContainsKey(pPetType))
        {
            return dicPetPromoOffName[pPetType];
        }

        return string.Empty;
    }
}
