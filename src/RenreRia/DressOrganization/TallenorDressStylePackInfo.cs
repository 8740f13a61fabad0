using System.Collections.Generic;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A pack of style items: its items' icons and models, sold locked or hidden as a whole.
	/// </summary>
	public class TallenorDressStylePackInfo
	{
		public string name;
		public bool locked;
		public bool hidden;
		public List<TallenorDressStyleItemInfo> items = new List<TallenorDressStyleItemInfo>();
	}
}
