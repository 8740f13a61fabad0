namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A skin item as a UI category lists it: a texture put on a part of the character.
	/// </summary>
	public class TallenorDressSkinCategoryItemData : TallenorDressIconCategoryItemData
	{
		public TallenorDressIconItemInfo SkinItemInfo
		{
			get { return itemInfo; }
		}
	}
}
