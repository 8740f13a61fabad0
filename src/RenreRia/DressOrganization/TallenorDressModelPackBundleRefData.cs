using UnityEngine;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The textures of a style pack's models.
	/// </summary>
	public class TallenorDressModelPackBundleRefData : TallenorAssetBundleRefData
	{
		public Object UseTexture(string pTextureName)
		{
			return UseAsset(pTextureName, typeof(Texture2D));
		}

		public void UnuseTexture(string pTextureName)
		{
			UnuseAsset(pTextureName);
		}
	}
}
