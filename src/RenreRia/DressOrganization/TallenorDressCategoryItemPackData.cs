using System.Collections.Generic;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The items of one pack that a UI category lists, by item name.
	/// </summary>
	public class TallenorDressCategoryItemPackData
	{
		public Dictionary<string, TallenorDressIconCategoryItemData> ItemDatas = new Dictionary<string, TallenorDressIconCategoryItemData>();
	}
}
