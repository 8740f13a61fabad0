namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A widget that shows an item's icon in a dress scene's grid.
	/// </summary>
	public interface ITallenorUIDressIconWidget
	{
		UIAtlas ItemUiAtlas { get; set; }
		TallenorDressIconCategoryItemData ItemData { get; set; }
		bool Selected { get; set; }
		bool IsNew { get; set; }
	}
}
