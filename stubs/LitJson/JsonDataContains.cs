// Stand-in for the member that the game's build of LitJson has and the LitJson package names
// otherwise: JsonData.Contains(key), whether an object holds the key.
namespace LitJson
{
	public static class JsonDataContains
	{
		public static bool Contains(this JsonData pData, string pKey)
		{
			return pData.IsObject && pData.ContainsKey(pKey);
		}
	}
}
