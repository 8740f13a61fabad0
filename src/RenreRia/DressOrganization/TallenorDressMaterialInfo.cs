namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A material of a style item's model, with the properties that every material has.
	/// </summary>
	public class TallenorDressMaterialInfo
	{
		public TallenorDressMaterialPropertyInfo commonPropertyInfo = new TallenorDressMaterialPropertyInfo();
	}
}
