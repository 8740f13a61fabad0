namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A widget that shows a UI category of the dress catalogue.
	/// </summary>
	public interface ITallenorUIDressCategoryWidget
	{
		UIAtlas ItemUiAtlas { get; set; }
		TallenorUIDressCategoryData ItemData { get; set; }
		bool Selected { get; set; }
	}
}
