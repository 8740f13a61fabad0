namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A style item as a UI category lists it, with its model and its pack's model textures.
	/// </summary>
	public class TallenorDressStyleCategoryItemData : TallenorDressIconCategoryItemData
	{
		public TallenorDressModelItemInfo linkedModelItemInfo;
		public TallenorDressModelPackBundleRefData linkedModelPackBundleData;

		public TallenorDressStyleItemInfo StyleItemInfo
		{
			get { return (TallenorDressStyleItemInfo)itemInfo; }
		}
	}
}
