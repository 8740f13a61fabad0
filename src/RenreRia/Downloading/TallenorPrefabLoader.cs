using UnityEngine;

namespace RenreRia.Downloading
{
	/// <summary>
	/// Loads the prefabs that the game switches to by name, from Resources.
	/// </summary>
	public static class TallenorPrefabLoader
	{
		// The prefab of the name, or null when Resources holds none.
		public static GameObject LoadPrefab(string pName)
		{
			return Resources.Load(pName, typeof(GameObject)) as GameObject;
		}
	}
}
