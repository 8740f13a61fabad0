using System.Collections.Generic;
using RenreRia.GlobalCommon;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A category tab of a dress scene: its button, the categories (slots) it shows and their items,
	/// pack by pack.
	/// </summary>
	public class TallenorUIDressCategoryData
	{
		public string Name;
		public List<string> Categories = new List<string>();
		public bool ShouldShowInPanel = true;
		public bool IsNew;
		public TallenorUIWidgetData UIItemData;
		public List<TallenorDressCategoryItemPackData> CategoryItemPackDatas = new List<TallenorDressCategoryItemPackData>();
	}
}
