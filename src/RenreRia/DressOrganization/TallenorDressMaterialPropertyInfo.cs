using System.Collections.Generic;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The properties of a material: its textures, by their names in the model pack.
	/// </summary>
	public class TallenorDressMaterialPropertyInfo
	{
		public List<string> textures = new List<string>();
	}
}
