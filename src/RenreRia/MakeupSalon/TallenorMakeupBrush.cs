using UnityEngine;

namespace RenreRia.MakeupSalon
{
	/// <summary>
	/// A brush stamped onto a canvas: the alpha of its texture is how much each spot of a stamp lays
	/// on, and the stamp is Size canvas pixels across.
	/// </summary>
	public class TallenorMakeupBrush
	{
		private Texture2D mBrushMask;

		public TallenorMakeupBrush(Texture2D pBrushMask)
		{
			mBrushMask = pBrushMask;
			Size = pBrushMask.width;
		}

		// 笔刷贴图的宽度（像素）
		public int MaskWidth
		{
			get { return mBrushMask.width; }
		}

		// 一次落笔在画布上的宽度（像素）
		public float Size { get; set; }

		// 落笔处(pU, pV)的力度，0到1
		public float Strength(float pU, float pV)
		{
			return mBrushMask.GetPixelBilinear(pU, pV).a;
		}
	}
}
