namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A skin item: the part of the character (a child of its model) it covers, and its texture.
	/// </summary>
	public class TallenorDressSkinItemInfo : TallenorDressIconItemInfo
	{
		public string part;
		public string texture;
	}
}
