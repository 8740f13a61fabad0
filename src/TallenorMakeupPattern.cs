using UnityEngine;

/// <summary>
/// The colours a brush lays on, from a texture: CanvasArea spreads the texture over the whole
/// canvas, BrushArea over each stamp of the brush.
/// </summary>
public class TallenorMakeupPattern
{
	public enum FillMode
	{
		CanvasArea,
		BrushArea
	}

	private Texture2D mPattern;
	private FillMode mFillMode;

	public TallenorMakeupPattern(Texture2D pPattern, FillMode pFillMode)
	{
		mPattern = pPattern;
		mFillMode = pFillMode;
	}

	// 画布(pCanvasU, pCanvasV)处、笔刷内(pBrushU, pBrushV)处的颜色
	public Color ColorAt(float pCanvasU, float pCanvasV, float pBrushU, float pBrushV)
	{
		if (mFillMode == FillMode.BrushArea) {
			return mPattern.GetPixelBilinear(pBrushU, pBrushV);
		}
		return mPattern.GetPixelBilinear(pCanvasU, pCanvasV);
	}
}
