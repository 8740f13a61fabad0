namespace RenreRia.DressOrganization
{
	/// <summary>
	/// An item as a UI category lists it: its info, the icon pack it draws its icon from, and the
	/// icon widget that shows it.
	/// </summary>
	public class TallenorDressIconCategoryItemData
	{
		public TallenorDressIconItemInfo itemInfo;
		public TallenorDressIconPackBundleRefData linkedIconPackBundleData;

		public ITallenorUIDressIconWidget linkedUiIconItem { get; set; }
	}
}
