/*
 * Builds the dress catalogue once, on the first use of SharedManager, from a JSON text asset in
 * Resources, and then answers lookups by name from it. Loading gives each style item a link to its
 * pack's shared icon and model bundle data, to its model's info and to every suit it belongs to.
 * It then groups the items of each UI category by pack. Pack locks and the per-item new flags are
 * read and written in PlayerPrefs, under keys built from pack names and item ids. The two clean
 * methods pass release requests on to each pack's bundle data.
 */
using System.Collections.Generic;
using UnityEngine;
using RenreRia.GlobalCommon;
using LitJson;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The dress catalogue, read from Resources: the style packs and their items, the UI categories
	/// that list them, the suits, the characters' basic dress and each category's focus. The locks
	/// of the packs and the new-unlock flags of their items are kept in PlayerPrefs.
	/// </summary>
	public class TallenorDressAssetManager
	{
		private const string CatalogueResourceName = "dress_catalogue";

		/// <summary>
		/// Set only by the SharedManager getter and not replaced afterwards, so every caller shares
		/// one catalogue.
		/// </summary>
		private static TallenorDressAssetManager mSharedManager;

		private Dictionary<string, TallenorDressStylePackInfo> mStylePackInfos = new Dictionary<string, TallenorDressStylePackInfo>();
		private List<TallenorDressIconPackBundleRefData> mIconPackBundleDatas = new List<TallenorDressIconPackBundleRefData>();
		private List<TallenorDressModelPackBundleRefData> mModelPackBundleDatas = new List<TallenorDressModelPackBundleRefData>();
		private Dictionary<string, TallenorDressStyleCategoryItemData> mStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
		private Dictionary<string, TallenorUIDressCategoryData> mUICategoryDatas = new Dictionary<string, TallenorUIDressCategoryData>();
		private Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> mSuitDatas = new Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>>();
		private Dictionary<string, TallenorDressGlobalCatetoryInfo> mCategoryInfos;
		private Dictionary<string, Dictionary<string, string>> mBasicDressItems;

		public static TallenorDressAssetManager SharedManager
		{
			get
			{
				// The catalogue is parsed only on the first access; later accesses return the same
				// object without reloading it.
				if (mSharedManager == null) {
					mSharedManager = new TallenorDressAssetManager();
					mSharedManager.LoadCatalogue();
				}
				return mSharedManager;
			}
		}

		private void LoadCatalogue()
		{
			// The loaded asset's ToString gives its JSON text. The sections read from it are
			// categories, basicDresses, models, packs and uiCategories.
			JsonData catalogue = JsonMapper.ToObject(Resources.Load(CatalogueResourceName).ToString());
			mCategoryInfos = JsonMapper.ToObject<Dictionary<string, TallenorDressGlobalCatetoryInfo>>(catalogue["categories"].ToJson());
			mBasicDressItems = JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(catalogue["basicDresses"].ToJson());
			// 有材料资料的模型，按模型名
			Dictionary<string, TallenorDressModelItemInfo> modelItemInfos = JsonMapper.ToObject<Dictionary<string, TallenorDressModelItemInfo>>(catalogue["models"].ToJson());

			foreach (TallenorDressStylePackInfo pack in JsonMapper.ToObject<List<TallenorDressStylePackInfo>>(catalogue["packs"].ToJson())) {
				mStylePackInfos[pack.name] = pack;
				// Each pack gets one icon bundle data and one model bundle data, shared by all of
				// its items, so the clean methods below work pack by pack.
				TallenorDressIconPackBundleRefData iconPackBundleData = new TallenorDressIconPackBundleRefData(pack);
				mIconPackBundleDatas.Add(iconPackBundleData);
				TallenorDressModelPackBundleRefData modelPackBundleData = new TallenorDressModelPackBundleRefData();
				mModelPackBundleDatas.Add(modelPackBundleData);
				foreach (TallenorDressStyleItemInfo item in pack.items) {
					// Each item records its pack's name. The controller joins this name with
					// modelItem to form the Resources path of the model.
					item.modelPack = pack.name;
					TallenorDressStyleCategoryItemData itemData = new TallenorDressStyleCategoryItemData();
					itemData.itemInfo = item;
					itemData.linkedIconPackBundleData = iconPackBundleData;
					// An item whose model has no entry under models gets an empty info, so
					// linkedModelItemInfo is never null here. Its name is set from modelItem in
					// both cases.
					if (!modelItemInfos.TryGetValue(item.modelItem, out itemData.linkedModelItemInfo)) {
						itemData.linkedModelItemInfo = new TallenorDressModelItemInfo();
					}
					itemData.linkedModelItemInfo.name = item.modelItem;
					itemData.linkedModelPackBundleData = modelPackBundleData;
					mStyleItemDatas[item.name] = itemData;

					// 套装：套装本身和它的每一件
					foreach (string suitName in item.inSuits) {
						if (!mSuitDatas.ContainsKey(suitName)) {
							mSuitDatas[suitName] = new Dictionary<string, TallenorDressIconCategoryItemData>();
						}
						// An item listed in several suits is entered under each of them. Example:
						// inSuits ["bride"] on items A and B gives SuitDatas["bride"] = {A, B}.
						mSuitDatas[suitName][item.name] = itemData;
					}
				}
			}

			// 界面分类按包列出其分类中的款式
			foreach (JsonData uiCategory in catalogue["uiCategories"]) {
				// Every UI category is built as a style category. Its pack groups come from
				// scanning all the packs, not from the JSON entry.
				TallenorUIDressCategoryData categoryData = new TallenorUIDressStyleCategoryData();
				categoryData.Name = (string)uiCategory["name"];
				categoryData.Categories = JsonMapper.ToObject<List<string>>(uiCategory["categories"].ToJson());
				categoryData.UIItemData = JsonMapper.ToObject<TallenorUIFrameSpriteButtonData>(uiCategory["button"].ToJson());
				foreach (TallenorDressStylePackInfo pack in mStylePackInfos.Values) {
					TallenorDressCategoryItemPackData packData = new TallenorDressCategoryItemPackData();
					foreach (TallenorDressStyleItemInfo item in pack.items) {
						// An item joins the group when its own category is one of the UI
						// category's categories. Example: categories [top, skirt] take a skirt
						// item but not a shoes item.
						if (categoryData.Categories.Contains(item.category)) {
							packData.ItemDatas[item.name] = mStyleItemDatas[item.name];
						}
					}
					// A pack with no matching item adds no empty group, so a category lists only
					// the packs that have something to show.
					if (packData.ItemDatas.Count > 0) {
						categoryData.CategoryItemPackDatas.Add(packData);
					}
				}
				mUICategoryDatas[categoryData.Name] = categoryData;
			}
		}

		#region 目录
		public Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> SuitDatas
		{
			get { return mSuitDatas; }
		}

		public TallenorUIDressCategoryData DressUICategoryData(string pUICategoryName)
		{
			TallenorUIDressCategoryData categoryData;
			// An unknown name gives null rather than throwing. The three lookups below work the
			// same way.
			return mUICategoryDatas.TryGetValue(pUICategoryName, out categoryData) ? categoryData : null;
		}

		public TallenorDressStyleCategoryItemData GetDressStyleItemData(string pItemName)
		{
			TallenorDressStyleCategoryItemData itemData;
			return mStyleItemDatas.TryGetValue(pItemName, out itemData) ? itemData : null;
		}

		// 角色的基本装扮：部位 -> 款式
		public Dictionary<string, string> BasicDressItems(string pCharacterName)
		{
			Dictionary<string, string> items;
			return mBasicDressItems.TryGetValue(pCharacterName, out items) ? items : null;
		}

		public TallenorDressGlobalCatetoryInfo GetDressCategoryInfo(string pCategory)
		{
			TallenorDressGlobalCatetoryInfo categoryInfo;
			return mCategoryInfos.TryGetValue(pCategory, out categoryInfo) ? categoryInfo : null;
		}
		#endregion

		#region 包的锁与新解锁标记
		// 目录中锁着的包，在PlayerPrefs记下解锁之前一直锁着
		public bool DressModelPackIsLocked(string pModelPack)
		{
			TallenorDressStylePackInfo pack;
			// A pack that is missing from the catalogue, or not marked locked there, counts as
			// unlocked. A locked pack stays locked until its PlayerPrefs key holds exactly 1.
			if (!mStylePackInfos.TryGetValue(pModelPack, out pack) || !pack.locked) {
				return false;
			}
			return PlayerPrefs.GetInt("DressModelPackUnlocked_" + pModelPack, 0) != 1;
		}

		// 新买到的包，其中的款式都标为新解锁
		public void UnlockDressModelPack(string[] pModelPacks, bool pIsPurchasedNew)
		{
			foreach (string modelPack in pModelPacks) {
				// The unlock key is written even for a name not in the catalogue. Only known packs
				// get their items' new flags set.
				PlayerPrefs.SetInt("DressModelPackUnlocked_" + modelPack, 1);
				TallenorDressStylePackInfo pack;
				if (pIsPurchasedNew && mStylePackInfos.TryGetValue(modelPack, out pack)) {
					foreach (TallenorDressStyleItemInfo item in pack.items) {
						PlayerPrefs.SetInt(NewUnlockFlagKey(pack, item.id), 1);
					}
				}
			}
			// One PlayerPrefs.Save after the loop writes all the keys set here together.
			PlayerPrefs.Save();
		}

		public bool DressModelPackIsHidden(string pModelPack)
		{
			TallenorDressStylePackInfo pack;
			return mStylePackInfos.TryGetValue(pModelPack, out pack) && pack.hidden;
		}

		public bool DressStylePackIsItemNewUnlocked(TallenorDressStylePackInfo pPack, int pItemId)
		{
			return PlayerPrefs.GetInt(NewUnlockFlagKey(pPack, pItemId), 0) == 1;
		}

		public void DressStylePackCancelNewUnlockFlag(TallenorDressStylePackInfo pPack, int pItemId)
		{
			// This writes 0 without calling PlayerPrefs.Save, so the change is persisted by the
			// next save, such as the one in UnlockDressModelPack.
			PlayerPrefs.SetInt(NewUnlockFlagKey(pPack, pItemId), 0);
		}

		private string NewUnlockFlagKey(TallenorDressStylePackInfo pPack, int pItemId)
		{
			// Example: pack spring with item id 3 gives DressNewUnlocked_spring_3. The key uses
			// the item's id, not its name.
			return "DressNewUnlocked_" + pPack.name + "_" + pItemId;
		}
		#endregion

		// 释放各包不再使用的图集
		public void CleanAllUnusedUiAtlasDatas()
		{
			foreach (TallenorDressIconPackBundleRefData iconPackBundleData in mIconPackBundleDatas) {
				iconPackBundleData.CleanAllUnusedDatas();
			}
		}

		// 释放各包不再使用的模型贴图
		public void CleanAllUnusedModelDatas()
		{
			foreach (TallenorDressModelPackBundleRefData modelPackBundleData in mModelPackBundleDatas) {
				modelPackBundleData.CleanAllUnusedDatas();
			}
		}
	}
}
