namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A style item as a UI category lists it, with its model.
	/// </summary>
	public class TallenorDressStyleCategoryItemData : TallenorDressIconCategoryItemData
	{
		public TallenorDressModelItemInfo linkedModelItemInfo;

		public TallenorDressStyleItemInfo StyleItemInfo
		{
			get { return (TallenorDressStyleItemInfo)itemInfo; }
		}
	}
}
