namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A category tab whose items are style items worn on the character.
	/// </summary>
	public class TallenorUIDressStyleCategoryData : TallenorUIDressCategoryData
	{
	}
}
