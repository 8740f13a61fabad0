/*
 * Scores dressed-up scenes from the scoreconfig XML resource. GameScoreManager is a lazily created
 * singleton that loads categories, suits and suit items on first access. Each SceneScore call
 * drops every scene record holding items and rebuilds it from what the dress controller currently
 * has on. It then asks the requested scene's GameSceneScore to sum category points and scale them
 * randomly. Scenes without items keep a fixed score set through setModelWithoutItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using ZenmeNia;
using RenreRia.DressOrganization;



/// <summary>
/// A config row: the scene a dress category belongs to, given as text, the category's name and the
/// points it adds; the style name stays empty unless given.
/// </summary>
public class GameCategoryModel
{
// 类别所属的场景
private string mSceneName;
// 类别名 
private string mCategoryName;
// 增加的分数
private int mScore;
// 分类所属的风格
private string mStyleName;


public GameCategoryModel(string pSceneName, string pCategoryName, int pScore, string pStyleName = "")
{
mSceneName = pSceneName;
mCategoryName = pCategoryName;
mScore = pScore;
mStyleName = pStyleName;
}

public string SceneName
{
get { return mSceneName; }
}

public string CategoryName
{
get { return mCategoryName; }
}

public int Score
{
get { return mScore; }
}

public string StyleName
{
get { return mStyleName; }
}
}

/// <summary>
/// A per-scene record: either a fixed score, or the worn category and item names from which
/// GetSceneScore sums points.
/// </summary>
public class GameSceneScore
{
// 场景名称
private GameSceneNames mSceneName;
// 场景得分
private int mSceneScore;
// 场景中分类 
private List<string> mSceneCategory;
// 场景中物品
private List<string> mSceneItem;
// 场景中套装
private List<GameSuitNum> mSuitNum;

public GameSceneScore(GameSceneNames pSceneName, int pSceneScore = 0)
{
mSceneName = pSceneName;
mSceneScore = pSceneScore;
mSceneCategory = new List<string>();
mSceneItem = new List<string>();
mSuitNum = new List<GameSuitNum>();
}

/// <summary>
/// A set-only appender that skips names already present, so each category counts once and the list
/// keeps the order items were added in.
/// </summary>
public string AddSceneCategary
{
set
{
if(!mSceneCategory.Contains(value))
{
mSceneCategory.Add(value);
}
}
}

public string AddSceneItem
{
set
{
if(!mSceneItem.Contains(value))
{
mSceneItem.Add(value);
}
}
}

/// <summary>
/// With no categories and no items, the stored fixed score returns unchanged and without the random
/// factor. Otherwise the sum is rebuilt from zero on each call, and names missing from pCategorys
/// add nothing.
/// </summary>
public int GetSceneScore(Dictionary<string, GameCategoryModel> pCategorys)
{
if(mSceneCategory.Count == 0 && mSceneItem.Count == 0)
{
return mSceneScore;
}
mSceneScore = 0;

bool fIsEarring = false;

SkinnedMeshRenderer[] fCharacterSkins = GameMainController.SharedController.SceneCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
foreach(string fCategoryKeyWord in mSceneCategory)
{
if(pCategorys.ContainsKey(fCategoryKeyWord))
{
// These are substring tests, so any category name containing dress, hair or shoes takes the
// renderer branch below.
if(!fCategoryKeyWord.Contains("dress") && !fCategoryKeyWord.Contains("hair") && !fCategoryKeyWord.Contains("shoes"))
{
// Earrings, necklace and gloves share one bonus, and only the first of them in list order adds its
// score. For example, earrings 3, necklace 4 and bag 2, in that order, give 3 + 2 = 5.
if(fCategoryKeyWord.Contains("earrings") || fCategoryKeyWord.Contains("necklace") || fCategoryKeyWord.Contains("gloves"))
{
if(!fIsEarring)
{
fIsEarring = true;
mSceneScore += pCategorys[fCategoryKeyWord].Score;
}
continue;
}
else
{
mSceneScore += pCategorys[fCategoryKeyWord].Score;
}
}
else
{
// Only the first renderer whose name contains the category counts, because of the break; with no
// matching renderer the category adds nothing.
foreach(SkinnedMeshRenderer skinRenderer in fCharacterSkins)
{
if(skinRenderer.name.Contains(fCategoryKeyWord))
{
int skinscore = 0;
// These textures carry fixed points that replace the config score: dress_004 gives 10, and
// hair_005 and shoes_003 give 5.
if (skinRenderer.sharedMaterial.mainTexture.name.Contains("dress_004"))
{
skinscore = 10;
}
else if (skinRenderer.sharedMaterial.mainTexture.name.Contains("hair_005"))
{
skinscore= 5;
}
else if (skinRenderer.sharedMaterial.mainTexture.name.Contains("shoes_003"))
{
skinscore= 5;
}

skinscore = (skinscore == 0) ? pCategorys[fCategoryKeyWord].Score : skinscore;

mSceneScore += skinscore;
break;
}
}

}
Debug.LogWarning(fCategoryKeyWord + "  name " + mSceneScore);
}
}

// Random.Range on floats includes both ends, and the cast truncates. A sum of 5 gives 4 at 0.8, 5
// at 1.1 and 6 at 1.2.
return (int)(mSceneScore * UnityEngine.Random.Range (.8f, 1.2f));
}

public GameSceneNames SceneName
{
get{return mSceneName;}
}

public int SceneScore
{
set{mSceneScore = value;}
}

/// <summary>
/// SceneScore drops and rebuilds every record for which this is true.
/// </summary>
public bool hasItem
{
get{return mSceneItem.Count > 0;}
}
}

public class GameSuitNum
{
public string name;
public GameSuitModel model;
public int count;
public GameSuitNum(string pName, GameSuitModel pModel)
{
name = pName;
model = pModel;
count = 1;
}
}

public class GameScoreManager
{
// GameScoreManager的唯一实例对象
private static GameScoreManager mSharedInstance;

// 服装控制器
private TallenorDressController mDressController;

// 保存场景分类信息的字典
private Dictionary<string,GameCategoryModel> mCategorys;
// 保存套装信息的字典
private Dictionary<string,GameSuitModel> mSuits;
// 保存套装内部物品的信息字典
private Dictionary<string,GameSuitItemModel> mSuitItems;

// 保存相应场景的分数
private Dictionary<GameSceneNames,GameSceneScore> mSceneScores;

private static string ConfigFilePath = "scoreconfig";

// 获取GameScoreManager实例的静态方法
public static GameScoreManager SharedScore
{
get
{            
// Init runs before the instance is first returned, so the config is loaded by the time any caller
// uses the manager.
if (mSharedInstance == null)
{
mSharedInstance = new GameScoreManager();
mSharedInstance.Init();
}            
return mSharedInstance;
}
}

private void Init()
{
Debug.Log("Score manager init");

mCategorys = new Dictionary<string, GameCategoryModel> ();
mSuits = new Dictionary<string, GameSuitModel> ();
mSuitItems = new Dictionary<string, GameSuitItemModel> ();
mSceneScores = new Dictionary<GameSceneNames, GameSceneScore>();

// 读取配置文件
LoadScoreInfoDataFromXmlFile(ConfigFilePath);
//获得服装控制器

mDressController = TallenorDressController.SharedController;
}

//读取配置并初始化
private void LoadScoreInfoDataFromXmlFile(string pPath)
{
if(string.IsNullOrEmpty(pPath))
{
Debug.LogError("score config file path is empty");
}

Debug.Log("pPath: " + pPath);

// 读取xml配置
string tStringBuf = Resources.Load(pPath).ToString();
XmlDocument doc = new XmlDocument();
// With no resolver, external entities and DTDs referenced by the config are not fetched.
doc.XmlResolver = null;
doc.LoadXml(tStringBuf);

XmlElement tXmlRootElement = null;
tXmlRootElement = doc.DocumentElement;

XmlNodeList tXmlNodeList = null;

// 分类信息
tXmlNodeList = tXmlRootElement.SelectNodes("/score_config/categorys/category");
foreach( XmlNode tXmlNode in tXmlNodeList )
{
string tSceneName = tXmlNode.Attributes["scene_name"].Value;
string tCategoryName = tXmlNode.Attributes["category_name"].Value;
int tScore = int.Parse(tXmlNode.Attributes["score"].Value);				

GameCategoryModel tCategoryModel = new GameCategoryModel(tSceneName, tCategoryName, tScore);

mCategorys.Add(tCategoryName, tCategoryModel);
}
//套装信息
tXmlNodeList = tXmlRootElement.SelectNodes("/score_config/suits/suit");
foreach(XmlNode tSuitXmlNode in tXmlNodeList)
{
string tSceneName = tSuitXmlNode.Attributes["scene_name"].Value;
string tSuitName = tSuitXmlNode.Attributes["suit_name"].Value;
int tScore = int.Parse(tSuitXmlNode.Attributes["score"].Value);
int tLimit = int.Parse(tSuitXmlNode.Attributes["limit"].Value);

GameSuitModel tSuitModel = new GameSuitModel(tSceneName, tSuitName, tScore, tLimit);

mSuits.Add(tSuitName, tSuitModel);

//套装中的物品
XmlNodeList tItemList = null;
tItemList = tSuitXmlNode.SelectNodes("item");
foreach(XmlNode tItemXmlNode in tItemList)
{
string tItemName = tItemXmlNode.Attributes["model_item"].Value;
string tCategoryName = tItemXmlNode.Attributes["category_name"].Value;

// An item whose category is missing is only logged; it is still added.
if(!mCategorys.ContainsKey(tCategoryName))
{
Debug.LogError(tItemName + " has no appropriate category");
}

// Each item copies its suit's scene, score and limit and adds its own model name.
GameSuitItemModel tItemModel = new GameSuitItemModel(tSceneName, tSuitName, tScore, tLimit, tItemName);

// A repeated model_item is logged, then Add throws on the duplicate key, so item names must be
// unique across all suits.
if(mSuitItems.ContainsKey(tItemName))
{
Debug.LogError(tItemName);
}
mSuitItems.Add(tItemName, tItemModel);
}
}
}

// 统计场景的分数
public int SceneScore(GameSceneNames pGameScemeName)
{
// 装扮场景需要根据装备时的情况修正场景得分。
List<GameSceneNames> fChangeList = new List<GameSceneNames>();

// Keys are gathered first and removed in a second loop, because a Dictionary can't change while it
// is enumerated. Records without items, set through setModelWithoutItem, survive this step.
foreach(KeyValuePair<GameSceneNames, GameSceneScore> fSceneScore in mSceneScores)
{
if(fSceneScore.Value.hasItem)
{
fChangeList.Add(fSceneScore.Key);
}
}

foreach(GameSceneNames myGameScense in fChangeList)
{
mSceneScores.Remove(myGameScense);
}

//逐一遍历每一件已穿戴的服装，执行setModelItem函数，以记录服装类型
foreach(KeyValuePair<string, SkinnedMeshRenderer> fDressedItemInfo in mDressController.mDressedSytleItemLinkedRenderers)
{
string fCategoryName = fDressedItemInfo.Key;
TallenorDressStyleCategoryItemData fTallenorDressStyleDataItemSet = mDressController.CurrStyleItemData(fCategoryName);
if(fTallenorDressStyleDataItemSet != null)
{
setModelItem(fTallenorDressStyleDataItemSet);
}
}

// A scene with no record scores 0.
if(mSceneScores.ContainsKey(pGameScemeName))
{
return mSceneScores[pGameScemeName].GetSceneScore(mCategorys);
}

return 0;
}

//设定当前的模型
private bool setModelItem(TallenorDressStyleCategoryItemData pStyleCategoryItemData)
{
string fCategoryName = pStyleCategoryItemData.StyleItemInfo.category;
string fItemName = pStyleCategoryItemData.linkedModelItemInfo.name;

GameSceneNames fGameSceneName = GameSceneNames.None;

// The scene comes from the category's config text. An unknown category, or any text other than
// dressup or makeup, gives None, and the item is ignored.
if(mCategorys.ContainsKey(fCategoryName))
{
fGameSceneName = StringToGameSceneNames(mCategorys[fCategoryName].SceneName);
}

if(fGameSceneName == GameSceneNames.None)
{
return false;
}

if(mSceneScores.ContainsKey(fGameSceneName))
{
mSceneScores[fGameSceneName].AddSceneCategary = fCategoryName;
mSceneScores[fGameSceneName].AddSceneItem = fItemName;
}
else
{
GameSceneScore fNewSceneInfo = new GameSceneScore(fGameSceneName);
fNewSceneInfo.AddSceneCategary = fCategoryName;
fNewSceneInfo.AddSceneItem = fItemName;
mSceneScores.Add(fGameSceneName, fNewSceneInfo);
}

return true;
}

public void setModelWithoutItem(GameSceneNames pSceneName, int pScore)
{
// Overwrites or creates the record's fixed score, which survives SceneScore's rebuild as long as
// no items are added to that record.
if(mSceneScores.ContainsKey(pSceneName))
{
mSceneScores[pSceneName].SceneScore = pScore;
}
else
{
GameSceneScore tNewSceneInfo = new GameSceneScore(pSceneName, pScore);
mSceneScores.Add(pSceneName, tNewSceneInfo);
}
}

private GameSceneNames StringToGameSceneNames(string pStringSceneName)
{
switch(pStringSceneName)
{
case "dressup":
return GameSceneNames.DressUp;
case "makeup":
return GameSceneNames.MakeUp;
}
return GameSceneNames.None;
}
}

public class GameSuitModel
{
// 套装所属的场景
protected string mSceneName;
// 套装的名字
protected string mSuitName;
// 套装的分数
protected int mScore;
// 穿戴套装中物品获得奖励的个数
protected int mLimit;

public GameSuitModel(string pSceneName, string pSuitName, int pScore, int pLimit)
{
mSceneName = pSceneName;
mSuitName = pSuitName;
mScore = pScore;
mLimit = pLimit;
}

public string SceneName
{
get { return mSceneName; }
}

public string SuitName
{
get { return mSuitName; }
}

public int Score
{
get { return mScore; }
}

public int Limit
{
get { return mLimit; }
}
}

/// <summary>
/// One item of a suit, carrying the suit's data plus the item's model name.
/// </summary>
public class GameSuitItemModel : GameSuitModel
{
// 保存套装内部物品的名称
private string mItemName;

public GameSuitItemModel(string pSceneName, string pSuitName, int pScore, int pLimit, string pItemName) : base(pSceneName, pSuitName, pScore, pLimit)
{
mSceneName = pSceneName;
mSuitName = pSuitName;
mScore = pScore;
mLimit = pLimit;
mItemName = pItemName;
}

public string ItemName
{
get{return mItemName;}
}
}
