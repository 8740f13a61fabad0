namespace RenreRia.DressOrganization
{
	/// <summary>
	/// An item of the dress catalogue as its icon shows it: its name, and its icon sprite in an
	/// icon atlas.
	/// </summary>
	public class TallenorDressIconItemInfo
	{
		public string name;
		public string icon;
		public string iconInUiAtlas;
	}
}
