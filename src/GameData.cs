using ZenmeNia;
using UnityEngine;
using System.Collections.Generic;
using RenreRia.GlobalCommon;

using LitJson;

#if ZENMENIA_BILING_STORE && UNITY_ANDROID
using ZenmeNia.StoreLib;
#endif

/// <summary>
/// The game's data: scene names and locks, music, the first-time flags and the pose animations,
/// with what must last kept in PlayerPrefs.
/// </summary>
public class GameData
{
	private static GameData mSharedData;

	public static GameData SharedData
	{
		get
		{
			if (mSharedData == null) {
				mSharedData = new GameData();
			}
			return mSharedData;
		}
	}

	// The scenes' names in analytics.
	public Dictionary<GameSceneId, string> mSceneName = new Dictionary<GameSceneId, string>() {
		{GameSceneId.Main, "Cover_Page"},
		{GameSceneId.Map, "Map"},
		{GameSceneId.Dress, "Dress_Up"},
		{GameSceneId.Dress01, "Dress_Up_Senior"},
		{GameSceneId.Makeup, "Makeup"},
		{GameSceneId.Spa, "SPA"},
		{GameSceneId.Role, "Role"},
		{GameSceneId.PlayerChoose, "Role"},
		{GameSceneId.PetHouse, "Pet_House"},
		{GameSceneId.Photo, "Photo"},
		{GameSceneId.GroomDress, "Dance"}
	};

	// The scenes that stay locked until they are bought.
	private GameSceneId[] mLockedSceneIds = {GameSceneId.Dress01, GameSceneId.Spa, GameSceneId.Photo, GameSceneId.GroomDress};

	private Dictionary<GameBgMusicType, string> mBgMusicResourceNames = new Dictionary<GameBgMusicType, string>() {
		{GameBgMusicType.CoverAndMap, "Audio/bg_cover_and_map"},
		{GameBgMusicType.DressupAndMakeup, "Audio/bg_dressup_and_makeup"},
		{GameBgMusicType.Spa, "Audio/bg_spa"},
		{GameBgMusicType.PhotoAndRole, "Audio/bg_photo_and_role"},
		{GameBgMusicType.Dance_Entrance, "Audio/bg_dance_entrance"},
		{GameBgMusicType.Dance_Music, "Audio/bg_dance_music"},
		{GameBgMusicType.Dance_Finished, "Audio/bg_dance_finished"}
	};

	// The scenes played through since the start, for the rate-us popup.
	public List<GameSceneId> RateusSceneList = new List<GameSceneId>();

	// When the last interstitial closed, plus the pause before the next.
	public float mInterstitialsFinishedTime;

	public TallenorRoleIdleAnimPlayerData PonyDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "pony_idle", "pony_idle_01", "pony_idle_02");
	public TallenorRoleIdleAnimPlayerData BunnyDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "bunny_idle", "bunny_idle_01", "bunny_idle_02");
	public TallenorRoleIdleAnimPlayerData KittyStandDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "kitty_stand_idle", "kitty_stand_idle_01");
	public TallenorRoleIdleAnimPlayerData KittySeatDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "kitty_seat_idle", "kitty_seat_idle_01");
	public TallenorRoleIdleAnimPlayerData PuppyStandDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "puppy_stand_idle", "puppy_stand_idle_01");
	public TallenorRoleIdleAnimPlayerData PuppySeatDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "puppy_seat_idle", "puppy_seat_idle_01");

	public string BgMusicResourceName(GameBgMusicType pType)
	{
		return mBgMusicResourceNames[pType];
	}

	public bool IsSceneAllowEnter(GameSceneId pSceneId)
	{
		if (pSceneId == GameSceneId.GroomDress && InvitationAllowsDance) {
			return true;
		}
		return IsSceneReleasedAllowEnter(pSceneId);
	}

	// A scene is released when it is free or has been bought.
	public bool IsSceneReleasedAllowEnter(GameSceneId pSceneId)
	{
		return System.Array.IndexOf(mLockedSceneIds, pSceneId) < 0 || PlayerPrefs.GetInt("SceneReleased_" + pSceneId, 0) == 1;
	}

	public void ReleaseSceneAllowEnter(GameSceneId[] pSceneIds, bool pSave)
	{
		foreach (GameSceneId sceneId in pSceneIds) {
			PlayerPrefs.SetInt("SceneReleased_" + sceneId, 1);
		}
		if (pSave) {
			PlayerPrefs.Save();
		}
	}

	public bool AdsIsRemoved
	{
		get { return PlayerPrefs.GetInt("AdsIsRemoved", 0) == 1; }
	}

	public void RemoveAds()
	{
		PlayerPrefs.SetInt("AdsIsRemoved", 1);
	}

	public bool isFristLockGroomScene
	{
		get { return PlayerPrefs.GetInt("isFristLockGroomScene", 1) == 1; }
		set { PlayerPrefs.SetInt("isFristLockGroomScene", value ? 1 : 0); }
	}

	public bool isFristOpenInvitation
	{
		get { return PlayerPrefs.GetInt("isFristOpenInvitation", 1) == 1; }
		set { PlayerPrefs.SetInt("isFristOpenInvitation", value ? 1 : 0); }
	}

	// The map was entered from the cover page.
	public bool FirstFromCover { get; set; }

	#region Store
	// What the store's products give, kept in PlayerPrefs so that it lasts to the next start.
	public bool PetsIsUnlock
	{
		get { return PlayerPrefs.GetInt("PetsIsUnlock", 0) == 1; }
	}

	public void UnlockPets()
	{
		PlayerPrefs.SetInt("PetsIsUnlock", 1);
	}

	public bool ColorButtonLockRemoved
	{
		get { return PlayerPrefs.GetInt("ColorButtonLockRemoved", 0) == 1; }
	}

	public void RemoveColorButtonLock()
	{
		PlayerPrefs.SetInt("ColorButtonLockRemoved", 1);
	}

	// Every product of the store is owned.
	public bool IsAllContentsObtained()
	{
		return GameStoreController.SharedController.IsAllContentsObtained;
	}
	#endregion

	#region Map: invitations, rate-us and first touches
	// The dance (GroomDress) opens by invitation: each invitation shown adds a time there, the first
	// starts the wait until it unlocks, and buying the invitation limit opens it at once.
	private static readonly System.TimeSpan InvitationUnlockWait = System.TimeSpan.FromHours(2);
	// The scenes played through before the rate-us popup may show.
	private const int RateusSceneCountLimit = 3;

	public string CharacterRootBoneName = "doll";

	// Seconds on the map with the bird away and no input before the game registers its notification.
	public float IdleTimeoutTime = 60f;
	public bool IdleTimeout { get; set; }

	// The messages of this session that wait for the bird, and the variant shown last.
	public bool NewInviation { get; set; }
	public bool FirstInvitationRemaind { get; set; }
	public bool nextDailyPresentMessageIsShowed;
	public string PreviousInvitationMessage = string.Empty;
	private bool mFinishedInviationWaiting;

	public bool FirstInvitation
	{
		get { return PlayerPrefs.GetInt("FirstInvitation", 1) == 1; }
	}

	public bool FinishedInviation
	{
		get { return PlayerPrefs.GetInt("FinishedInviation", 0) == 1; }
	}

	public bool InvitationTimesLimitationIsReleased
	{
		get { return PlayerPrefs.GetInt("InvitationTimesLimitationIsReleased", 0) == 1; }
	}

	public void InvitationReleaseRemainingTimesLimitation()
	{
		PlayerPrefs.SetInt("InvitationTimesLimitationIsReleased", 1);
	}

	public int InvitationRemainingTimes
	{
		get { return PlayerPrefs.GetInt("InvitationRemainingTimes", 0); }
	}

	public void InvitationAddRemainingTimes(int pTimes)
	{
		PlayerPrefs.SetInt("InvitationRemainingTimes", InvitationRemainingTimes + pTimes);
		if (InvitationRemainingTimes > 0 && !PlayerPrefs.HasKey("InvitationUnlockTime")) {
			PlayerPrefs.SetString("InvitationUnlockTime", (System.DateTime.UtcNow + InvitationUnlockWait).Ticks.ToString());
		}
	}

	// The time left until the dance unlocks; the whole wait until the first invitation starts it.
	public System.TimeSpan UnlockRemainingTimespan
	{
		get
		{
			string unlockTicks = PlayerPrefs.GetString("InvitationUnlockTime", string.Empty);
			if (unlockTicks == string.Empty) {
				return InvitationUnlockWait;
			}
			return new System.DateTime(long.Parse(unlockTicks), System.DateTimeKind.Utc) - System.DateTime.UtcNow;
		}
	}

	private bool InvitationAllowsDance
	{
		get { return InvitationTimesLimitationIsReleased || (InvitationRemainingTimes > 0 && UnlockRemainingTimespan.TotalSeconds <= 0); }
	}

	// Once the dance has opened to an invitation, the finished invitation waits for the bird, once.
	public bool HasNewMessage()
	{
		if (!FinishedInviation && InvitationRemainingTimes > 0 && IsSceneAllowEnter(GameSceneId.GroomDress)) {
			PlayerPrefs.SetInt("FinishedInviation", 1);
			mFinishedInviationWaiting = true;
		}
		return FirstInvitation || mFinishedInviationWaiting || FirstInvitationRemaind || NewInviation;
	}

	// Takes the next waiting message off the queue; none when nothing waits.
	public PopupMessageTypes GetNextMessageType()
	{
		if (FirstInvitation) {
			PlayerPrefs.SetInt("FirstInvitation", 0);
			return PopupMessageTypes.msg_FirstInvitation;
		}
		if (mFinishedInviationWaiting) {
			mFinishedInviationWaiting = false;
			return PopupMessageTypes.msg_FinishedInviation;
		}
		if (FirstInvitationRemaind) {
			FirstInvitationRemaind = false;
			return PopupMessageTypes.msg_FirstInvitationRemaind;
		}
		if (NewInviation) {
			NewInviation = false;
			nextDailyPresentMessageIsShowed = true;
			return PopupMessageTypes.msg_NewInviation;
		}
		return PopupMessageTypes.none;
	}

	// Rate-us shows once enough scenes were played through since it last showed, until it is rated.
	public bool isEnterThreeScene
	{
		get { return RateusSceneList.Count >= RateusSceneCountLimit; }
	}

	public bool canShowRateus
	{
		get { return isEnterThreeScene && !RateusIsRated; }
	}

	public bool RateusIsRated
	{
		get { return PlayerPrefs.GetInt("RateusIsRated", 0) == 1; }
		set { PlayerPrefs.SetInt("RateusIsRated", value ? 1 : 0); }
	}

	public void ClearRateusLimitData()
	{
		RateusSceneList.Clear();
	}

	// Read only by the map's first-game tutorial.
	public bool isFristOpenGame
	{
		get { return PlayerPrefs.GetInt("isFristOpenGame", 1) == 1; }
	}

	public bool IsSelectedBride
	{
		get { return PlayerPrefs.GetInt("IsSelectedBride", 0) == 1; }
	}

	public bool isFristTouchBrid
	{
		get { return PlayerPrefs.GetInt("isFristTouchBrid", 1) == 1; }
		set { PlayerPrefs.SetInt("isFristTouchBrid", value ? 1 : 0); }
	}
	#endregion

	#region Dress
	// 换装场景的步骤，每步的子分类对应换装目录中的界面分类
	public GameDressMainCategory[] DressCategoryStepOrders = {GameDressMainCategory.Hair, GameDressMainCategory.Clothes, GameDressMainCategory.Bag, GameDressMainCategory.Accessory};

	private Dictionary<GameDressMainCategory, Dictionary<GameDressSubCategory, string>> mDressUISubCategoryInfos = new Dictionary<GameDressMainCategory, Dictionary<GameDressSubCategory, string>>() {
		{GameDressMainCategory.Hair, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.hair, "hair"}}},
		{GameDressMainCategory.Clothes, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.dress, "dress"}, {GameDressSubCategory.Suit, "suit"}}},
		{GameDressMainCategory.Bag, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.bag, "bag"}}},
		{GameDressMainCategory.Accessory, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.shoes, "shoes"}, {GameDressSubCategory.accessory, "accessory"}}},
		{GameDressMainCategory.Role, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.roleskin, "roleskin"}, {GameDressSubCategory.roledress, "roledress"}, {GameDressSubCategory.rolenose, "rolenose"}, {GameDressSubCategory.roleface, "roleface"}, {GameDressSubCategory.rolechain, "rolechain"}, {GameDressSubCategory.roleeye, "roleeye"}, {GameDressSubCategory.rolemouth, "rolemouth"}}},
		{GameDressMainCategory.PonyHair, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.hair, "pony_hair"}}},
		{GameDressMainCategory.PonyClothes, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.dress, "pony_cloth"}, {GameDressSubCategory.Suit, "pony_suit"}}},
		{GameDressMainCategory.BunnyHat, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.accessory, "bunny_hat"}}},
		{GameDressMainCategory.BunnyClothes, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.dress, "bunny_cloth"}, {GameDressSubCategory.Suit, "bunny_suit"}}},
		{GameDressMainCategory.PuppyHat, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.accessory, "puppy_hat"}}},
		{GameDressMainCategory.PuppyClothes, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.dress, "puppy_cloth"}, {GameDressSubCategory.Suit, "puppy_suit"}}},
		{GameDressMainCategory.KittyHat, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.accessory, "kitty_hat"}}},
		{GameDressMainCategory.KittyClothes, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.dress, "kitty_cloth"}, {GameDressSubCategory.Suit, "kitty_suit"}}},
		{GameDressMainCategory.Makeup, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.eyebrow, "eyebrow"}, {GameDressSubCategory.lipstick, "lipstick"}, {GameDressSubCategory.lip_gloss, "lip_gloss"}, {GameDressSubCategory.cheek, "cheek"}, {GameDressSubCategory.eyeshadow, "eyeshadow"}, {GameDressSubCategory.eyeliner, "eyeliner"}, {GameDressSubCategory.eyelash, "eyelash"}, {GameDressSubCategory.eyecolor, "eyecolor"}, {GameDressSubCategory.painting, "painting"}}}
	};

	// 可以一键脱下的界面分类，可以换颜色的款式分类
	private List<string> mDressUICategoryAllowCleaned = new List<string>() {"accessory", "suit", "pony_hair", "bunny_hat", "puppy_hat", "kitty_hat", "eyebrow"};
	private List<string> mDressSupportChangeColorCategories = new List<string>() {"dress", "pony_cloth", "puppy_hat", "puppy_cloth"};

	// 各款式分类最近选择的颜色
	private Dictionary<string, string> mRecordDressColors = new Dictionary<string, string>();

	public TallenorRoleIdleAnimPlayerData CharacterDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "dress_idle", "dress_idle_01", "dress_idle_02");
	public TallenorRoleIdleAnimPlayerData CharacterDressShoesPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "dress_shoes_idle", "dress_shoes_idle_01");

	public Dictionary<GameDressSubCategory, string> DressUISubCategoryInfos(GameDressMainCategory pMainCategory)
	{
		return mDressUISubCategoryInfos[pMainCategory];
	}

	public bool DressUICategoryAllowCleaned(string pUICategoryName)
	{
		return mDressUICategoryAllowCleaned.Contains(pUICategoryName);
	}

	public bool GetDressSupportChangeColor(string pCategory)
	{
		return mDressSupportChangeColorCategories.Contains(pCategory);
	}

	public void AddRecordDressColor(string pCategory, string pColorName)
	{
		mRecordDressColors[pCategory] = pColorName;
	}

	// 还没有进入过新郎换装（舞会）场景
	public bool IsFristEnterGroomDress
	{
		get { return PlayerPrefs.GetInt("isFristEnterGroomDress", 1) == 1; }
		set { PlayerPrefs.SetInt("isFristEnterGroomDress", value ? 1 : 0); }
	}

	// 最近一次换装来自换装场景
	public bool FromDressup { get; set; }

	public GamePlayerTypes CurrentPlayerType
	{
		get { return (GamePlayerTypes)PlayerPrefs.GetInt("CurrentPlayerType", 0); }
		set { PlayerPrefs.SetInt("CurrentPlayerType", (int)value); }
	}
	#endregion

	#region Senior dress
	// The steps of the senior dress scene.
	public GameDressMainCategory[] SeniorDressCategoryStepOrders = {GameDressMainCategory.Clothes, GameDressMainCategory.Bag, GameDressMainCategory.Accessory};
	#endregion

	#region Photo
	public TallenorRoleIdleAnimPlayerData CharacterPhotoPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "photo_pose_idle", "photo_pose_01", "photo_pose_02");

	// 新郎：模型、肤色、对象标签和名字
	private Dictionary<GroomDreesType, GroomData> mGroomDatas = new Dictionary<GroomDreesType, GroomData>() {
		{GroomDreesType.Groom_Default, new GroomData {groomPerfab = "Groom/groom_default", groomSkinColor = new Color(1f, 0.87f, 0.77f), groomObjectTag = "Groom", name = "groom_default"}},
		{GroomDreesType.Groom1, new GroomData {groomPerfab = "Groom/groom_01", groomSkinColor = new Color(0.96f, 0.8f, 0.69f), groomObjectTag = "Groom", name = "groom_01"}},
		{GroomDreesType.Groom2, new GroomData {groomPerfab = "Groom/groom_02", groomSkinColor = new Color(0.76f, 0.57f, 0.45f), groomObjectTag = "Groom", name = "groom_02"}}
	};

	public Dictionary<GroomDreesType, GroomData> GetGroomDatas()
	{
		return mGroomDatas;
	}

	public GroomDreesType CurrentGroomDress
	{
		get { return (GroomDreesType)PlayerPrefs.GetInt("CurrentGroomDress", 0); }
		set { PlayerPrefs.SetInt("CurrentGroomDress", (int)value); }
	}

	// 双人照片中新娘与新郎一起做的动作，每次随机选一个
	private GameSceneSimpleAnimData[] mPhotoSceneDoubleBrideAnimDatas = {
		new GameSceneSimpleAnimData("photo_s_breath"),
		new GameSceneSimpleAnimData("photo_s_001"),
		new GameSceneSimpleAnimData("photo_s_002")
	};

	public GameSceneSimpleAnimData GamePhotoSceneDoubleBrideAnimDatas()
	{
		return mPhotoSceneDoubleBrideAnimDatas[Random.Range(0, mPhotoSceneDoubleBrideAnimDatas.Length)];
	}

	// 记录都在PlayerPrefs中，写入存储
	public void SaveRecord()
	{
		PlayerPrefs.Save();
	}
	#endregion

	#region Role
	// 角色场景的步骤，其子分类见DressUISubCategoryInfos
	public GameDressMainCategory[] RoleCategoryStepOrders = {GameDressMainCategory.Role};

	public TallenorRoleIdleAnimPlayerData CharacterRoleAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "role_idle", "role_idle_01", "role_idle_02");

	// 拖动角色时的抬头、低头，以及放开后的复原动画
	public GameCharacterAnimData mCharacterLookUp = new GameCharacterAnimData("role_lookup");
	public GameCharacterAnimData mCharacterBow = new GameCharacterAnimData("role_bow");
	public GameCharacterAnimData mCharacterReLookUp = new GameCharacterAnimData("role_relookup");
	public GameCharacterAnimData mCharacterReBow = new GameCharacterAnimData("role_rebow");

	// 最近一次在角色场景选了选项
	public bool FromHome { get; set; }

	// 各角色（脸型）的资料：名字、肤色和脸部变形值，按GamePlayerTypes的顺序；角色场景改的是这里的，原始资料不变
	private List<GamePlayerDataModel> mPlayerDatas;

	public List<GamePlayerDataModel> RolePlayerPresets()
	{
		return JsonMapper.ToObject<List<GamePlayerDataModel>>(Resources.Load("role_players").ToString());
	}

	public GamePlayerDataModel CurrentPlayerDatas(GamePlayerTypes pType)
	{
		if (mPlayerDatas == null) {
			mPlayerDatas = RolePlayerPresets();
		}
		return mPlayerDatas[(int)pType];
	}

	// 第几个肤色选项，即第几个角色的肤色
	public Color GetRoleSkinColor(int pIndex)
	{
		return CurrentPlayerDatas((GamePlayerTypes)pIndex).skinColor;
	}
	#endregion

	#region Pet
	// 宠物屋中各宠物的换装步骤
	private Dictionary<PetType, GameDressMainCategory[]> mPetDressCategoryStepOrders = new Dictionary<PetType, GameDressMainCategory[]>() {
		{PetType.Pony, new GameDressMainCategory[] {GameDressMainCategory.PonyHair, GameDressMainCategory.PonyClothes}},
		{PetType.Bunny, new GameDressMainCategory[] {GameDressMainCategory.BunnyHat, GameDressMainCategory.BunnyClothes}},
		{PetType.Puppy, new GameDressMainCategory[] {GameDressMainCategory.PuppyHat, GameDressMainCategory.PuppyClothes}},
		{PetType.Kitty, new GameDressMainCategory[] {GameDressMainCategory.KittyHat, GameDressMainCategory.KittyClothes}}
	};

	// 买下宠物前锁着的宠物款式（看广告也能解锁），按图标
	private List<string> mLockedPetDressIcons = new List<string>() {"icon_pony_hair_002", "icon_puppy_hat_002"};

	// 一次换上的小马、小猫套装，按套装图标：部位 -> 款式
	private Dictionary<string, Dictionary<string, string>> mPetSuitDicDatas = new Dictionary<string, Dictionary<string, string>>() {
		{"icon_pony_suit_001", new Dictionary<string, string>() {{"pony_hair", "asset_pony_hair_001_item_003"}, {"pony_cloth", "pony_suit_001_cloth"}}},
		{"icon_kitty_suit_001", new Dictionary<string, string>() {{"kitty_cloth", "kitty_suit_001_cloth"}}}
	};

	// 也列出套装中款式的界面分类
	private List<string> mDressAllowShowSuitUICategories = new List<string>() {"bunny_suit", "puppy_suit"};

	public GameDressMainCategory[] PetDressCategoryStepOrders(PetType pPetType)
	{
		return mPetDressCategoryStepOrders[pPetType];
	}

	public bool GetLockedPetDress(string pIcon)
	{
		return mLockedPetDressIcons.Contains(pIcon);
	}

	public Dictionary<string, string> GetSuitDicData(string pIcon)
	{
		Dictionary<string, string> suitData;
		return mPetSuitDicDatas.TryGetValue(pIcon, out suitData) ? suitData : null;
	}

	public bool DressAllowShowSuitUICategories(string pUICategoryName)
	{
		return mDressAllowShowSuitUICategories.Contains(pUICategoryName);
	}

	// 子分类对应的款式分类名
	public string GetCategoryName(GameDressSubCategory pSubCategory)
	{
		return pSubCategory.ToString().ToLower();
	}

	// 最近一次换装来自宠物屋
	public bool FromPet { get; set; }
	#endregion

	#region Makeup
	// 化妆场景中画上去的分类：画布图层与步骤类型，按款式分类
	public Dictionary<string, int> MakeupLayerIdDictionary = new Dictionary<string, int>() {
		{"lipstick", 1}, {"lip_gloss", 1}, {"cheek", 2}, {"eyeshadow", 3}, {"eyeliner", 4}
	};
	private Dictionary<string, MakeupStepType> mMakeupTypes = new Dictionary<string, MakeupStepType>() {
		{"lipstick", MakeupStepType.LipStick}, {"lip_gloss", MakeupStepType.LipGloss}, {"cheek", MakeupStepType.Rouge},
		{"eyeshadow", MakeupStepType.EyeShadow}, {"eyeliner", MakeupStepType.EyeLine}
	};

	// 化妆时先脱下的款式分类
	public string[] makeupHideCategorys = {"earrings"};

	// 本次化妆用过的分类：画的与穿的；上次选的面部彩绘
	public Dictionary<string, bool> makeupMakeOptionResult;
	public Dictionary<string, bool> makeupDressOptionResult;
	public Dictionary<string, string> lastMakeupPainting;

	public TallenorRoleIdleAnimPlayerData CharacterMakeupPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "makeup_idle", "makeup_idle_01");
	public TallenorRoleIdleAnimPlayerData CharacterSpaEyeAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "spa_eye_idle");
	// 画面部彩绘时角色看向镜头的动画
	public GameCharacterAnimData mCharacterFaceSee = new GameCharacterAnimData("makeup_face_see");

	// 最近一次装扮来自化妆场景
	public bool FromMakeup { get; set; }

	// 换装步骤各子分类的界面分类名
	public string[] DressStepCategoryNames(GameDressMainCategory pMainCategory)
	{
		return new List<string>(mDressUISubCategoryInfos[pMainCategory].Values).ToArray();
	}

	// 可以画上去的分类
	public bool DressUICategoryAllowMakeup(string pCategory)
	{
		return mMakeupTypes.ContainsKey(pCategory);
	}

	public MakeupStepType GetMakeupType(string pCategory)
	{
		MakeupStepType type;
		return mMakeupTypes.TryGetValue(pCategory, out type) ? type : MakeupStepType.None;
	}
	#endregion

	#region Dance
	// The dress categories hidden while the bride dances.
	public string[] danceHideCategorys = {"bag"};

	// The entrance of each dancer besides the bride, and the clip she loops after it.
	public GameCharacterAnimData[] mCharacterDanceEntanceAnimDatas = {new GameCharacterAnimData("entrance_dancer_01"), new GameCharacterAnimData("entrance_dancer_02")};
	public GameCharacterAnimData[] mCharacterDanceEntanceCycleAnimDatas = {new GameCharacterAnimData("entrance_dancer_idle_01"), new GameCharacterAnimData("entrance_dancer_idle_02")};
	public TallenorRoleIdleAnimPlayerData CharacterDancePoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(5f, "dance_idle", "dance_idle_01");

	// The first dance ended, a later one ended, the first return from the dance, the first show-time store.
	public bool IsFirstEndFromDance { get; set; } = true;
	public bool IsEndFromDance { get; set; }
	public bool FirstFromDance { get; set; }
	public bool isFristShowTimeEndOpenMiniStore { get; set; }

	// The last dance's result: its total was good enough for the photo on leaving.
	private bool mDanceSceneResult;

	public void DanceSceneResult(bool pResult)
	{
		mDanceSceneResult = pResult;
	}
	#endregion
}
