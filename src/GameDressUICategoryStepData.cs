using System.Collections.Generic;
using RenreRia.DressOrganization;

/// <summary>
/// What one step of a dress scene offers: the UI categories that have items here, and their items.
/// A slot (style category) offered by an earlier step is not offered again, so the step takes the
/// slots of the step before it.
/// </summary>
public class GameDressUICategoryStepData
{
	// 之前各步骤已经提供的部位，以及本步骤提供的部位
	private List<string> mEarlierSlots = new List<string>();
	private List<string> mDressedSlotInfo = new List<string>();
	private List<TallenorUIDressCategoryData> mAvailableUICategoryDatas = new List<TallenorUIDressCategoryData>();
	private Dictionary<TallenorUIDressCategoryData, List<TallenorDressIconCategoryItemData>> mAvailableIconItemDatas = new Dictionary<TallenorUIDressCategoryData, List<TallenorDressIconCategoryItemData>>();

	// 到本步骤为止提供的部位
	public List<string> DressedSlotInfo
	{
		get { return mDressedSlotInfo; }
	}

	public void AddDressedSlotInfo(List<string> pSlots)
	{
		foreach (string slot in pSlots) {
			if (!mEarlierSlots.Contains(slot)) {
				mEarlierSlots.Add(slot);
				mDressedSlotInfo.Add(slot);
			}
		}
	}

	public bool IsCompatibleWithCategoryData(TallenorDressCategoryItemPackData pItemPack)
	{
		foreach (TallenorDressIconCategoryItemData itemData in pItemPack.ItemDatas.Values) {
			if (IsCompatibleWithIconItemData(itemData)) {
				return true;
			}
		}
		return false;
	}

	public bool IsCompatibleWithIconItemData(TallenorDressIconCategoryItemData pItemData)
	{
		TallenorDressStyleCategoryItemData styleItemData = pItemData as TallenorDressStyleCategoryItemData;
		return styleItemData == null || !mEarlierSlots.Contains(styleItemData.StyleItemInfo.category);
	}

	/// <summary>
	/// The category's items so far; called again as more packs add to the same list, which then
	/// replaces the one kept.
	/// </summary>
	public void AddAvailableIconItemDatas(TallenorUIDressCategoryData pUICategoryData, List<TallenorDressIconCategoryItemData> pItemDatas)
	{
		if (pItemDatas.Count <= 0) {
			return;
		}
		if (!mAvailableIconItemDatas.ContainsKey(pUICategoryData)) {
			mAvailableUICategoryDatas.Add(pUICategoryData);
		}
		mAvailableIconItemDatas[pUICategoryData] = pItemDatas;
		foreach (TallenorDressIconCategoryItemData itemData in pItemDatas) {
			TallenorDressStyleCategoryItemData styleItemData = itemData as TallenorDressStyleCategoryItemData;
			if (styleItemData != null && !mDressedSlotInfo.Contains(styleItemData.StyleItemInfo.category)) {
				mDressedSlotInfo.Add(styleItemData.StyleItemInfo.category);
			}
		}
	}

	public bool HasAvailableIconItemData
	{
		get { return mAvailableUICategoryDatas.Count > 0; }
	}

	public List<TallenorUIDressCategoryData> AvailableUICategoryDatas
	{
		get { return mAvailableUICategoryDatas; }
	}

	public List<TallenorDressIconCategoryItemData> GetAvailableIconItemDatas(TallenorUIDressCategoryData pUICategoryData)
	{
		List<TallenorDressIconCategoryItemData> itemDatas;
		return mAvailableIconItemDatas.TryGetValue(pUICategoryData, out itemDatas) ? itemDatas : new List<TallenorDressIconCategoryItemData>();
	}
}
