using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A texture the game made itself (an album picture), held by the one who shows it, who
	/// releases it when it is no longer shown.
	/// </summary>
	public class TallenorTextureRefData
	{
		private Texture2D mTexture;

		public TallenorTextureRefData(Texture2D pTexture)
		{
			mTexture = pTexture;
		}

		public Texture2D Texture
		{
			get { return mTexture; }
		}

		public void Release()
		{
			if (mTexture != null) {
				Object.Destroy(mTexture);
				mTexture = null;
			}
		}
	}
}
