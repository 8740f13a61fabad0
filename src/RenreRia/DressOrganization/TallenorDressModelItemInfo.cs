using System.Collections.Generic;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The model of a style item in its model pack, with its materials.
	/// </summary>
	public class TallenorDressModelItemInfo
	{
		public string name;
		public List<TallenorDressMaterialInfo> materialInfos = new List<TallenorDressMaterialInfo>();
	}
}
