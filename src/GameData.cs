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

	#region Dress
	// 换装场景的步骤，每步的子分类对应换装目录中的界面分类
	public GameDressMainCategory[] DressCategoryStepOrders = {GameDressMainCategory.Hair, GameDressMainCategory.Clothes, GameDressMainCategory.Bag, GameDressMainCategory.Accessory};

	private Dictionary<GameDressMainCategory, Dictionary<GameDressSubCategory, string>> mDressUISubCategoryInfos = new Dictionary<GameDressMainCategory, Dictionary<GameDressSubCategory, string>>() {
		{GameDressMainCategory.Hair, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.hair, "hair"}}},
		{GameDressMainCategory.Clothes, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.dress, "dress"}, {GameDressSubCategory.Suit, "suit"}}},
		{GameDressMainCategory.Bag, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.bag, "bag"}}},
		{GameDressMainCategory.Accessory, new Dictionary<GameDressSubCategory, string>() {{GameDressSubCategory.shoes, "shoes"}, {GameDressSubCategory.accessory, "accessory"}}}
	};

	// 可以一键脱下的界面分类，可以换颜色的款式分类
	private List<string> mDressUICategoryAllowCleaned = new List<string>() {"accessory", "suit"};
	private List<string> mDressSupportChangeColorCategories = new List<string>() {"dress"};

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

	#region Store (the dress scene's colour buttons; the store issue's version of these replaces them)
	public bool ColorButtonLockRemoved
	{
		get { return PlayerPrefs.GetInt("ColorButtonLockRemoved", 0) == 1; }
	}

	public void RemoveColorButtonLock()
	{
		PlayerPrefs.SetInt("ColorButtonLockRemoved", 1);
	}
	#endregion
}
