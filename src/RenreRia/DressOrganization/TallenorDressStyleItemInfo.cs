namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A style item: the category (the character's slot) it is worn in, its model in a model pack,
	/// and the suits it belongs to. A suit's own item names the suit as its model item.
	/// </summary>
	public class TallenorDressStyleItemInfo : TallenorDressIconItemInfo
	{
		public int id;
		public string category;
		public string modelPack;
		public string modelItem;
		public string[] inSuits = new string[0];
	}
}
