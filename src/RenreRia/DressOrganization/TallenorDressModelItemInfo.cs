namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The model of a style item in its model pack.
	/// </summary>
	public class TallenorDressModelItemInfo
	{
		public string name;
	}
}
