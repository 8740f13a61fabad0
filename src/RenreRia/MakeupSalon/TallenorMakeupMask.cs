using UnityEngine;

namespace RenreRia.MakeupSalon
{
	/// <summary>
	/// Where a canvas takes paint: the alpha of the mask texture spread over the whole canvas, so
	/// paint lands only where it is above 0 (the lips, the cheeks, the eyelids).
	/// </summary>
	public class TallenorMakeupMask
	{
		private Texture2D mCanvasMask;

		public TallenorMakeupMask(Texture2D pCanvasMask)
		{
			mCanvasMask = pCanvasMask;
		}

		// 画布上(pU, pV)处可上色的程度，0到1
		public float Coverage(float pU, float pV)
		{
			return mCanvasMask.GetPixelBilinear(pU, pV).a;
		}
	}
}
