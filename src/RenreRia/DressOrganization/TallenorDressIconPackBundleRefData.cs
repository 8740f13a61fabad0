/*
 * Gives a style pack's icon atlases by name, through the base bundle's load, use and unuse asset
 * calls, typed as UIAtlas.
 */
namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The icon atlases of a style pack.
	/// </summary>
	public class TallenorDressIconPackBundleRefData : TallenorAssetBundleRefData
	{
		public TallenorDressStylePackInfo IconPackInfo;

		public TallenorDressIconPackBundleRefData(TallenorDressStylePackInfo pIconPackInfo)
		{
			IconPackInfo = pIconPackInfo;
		}

		public bool PrepareUiAtlas(string pAtlasName)
		{
			// True only when the load yields an asset; the atlas itself comes from UseUiAtlas.
			return LoadAsset(pAtlasName, typeof(UIAtlas)) != null;
		}

		public UIAtlas UseUiAtlas(string pAtlasName)
		{
			return UseAsset(pAtlasName, typeof(UIAtlas)) as UIAtlas;
		}

		public void UnuseUiAtlas(string pAtlasName)
		{
			UnuseAsset(pAtlasName);
		}
	}
}
