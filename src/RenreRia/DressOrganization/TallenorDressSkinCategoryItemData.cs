namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A skin item as a UI category lists it: a texture that a part of the character wears.
	/// </summary>
	public class TallenorDressSkinCategoryItemData : TallenorDressIconCategoryItemData
	{
		public TallenorDressSkinItemInfo SkinItemInfo
		{
			get { return (TallenorDressSkinItemInfo)itemInfo; }
		}
	}
}
