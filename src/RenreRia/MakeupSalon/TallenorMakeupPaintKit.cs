using System.Collections.Generic;
using UnityEngine;

namespace RenreRia.MakeupSalon
{
	/// <summary>
	/// A canvas of layers to paint makeup on. A stroke stamps the current brush into the current
	/// layer, only where the paint mask takes paint, in the colours of the pattern; in erase mode it
	/// rubs the layer out instead. The layers, put together in the order of their ids, are the canvas
	/// texture that the face shows.
	/// </summary>
	public class TallenorMakeupPaintKit
	{
		private int mWidth;
		private int mHeight;
		private SortedDictionary<int, Color[]> mCanvasLayers = new SortedDictionary<int, Color[]>();
		private Color[] mCurrentCanvasLayer;
		private Texture2D mCanvasTexture;

		public TallenorMakeupPaintKit(int pWidth, int pHeight)
		{
			mWidth = pWidth;
			mHeight = pHeight;
			mCanvasTexture = new Texture2D(pWidth, pHeight);
		}

		public TallenorMakeupBrush CurrentBrush { get; set; }
		public TallenorMakeupMask CurrentPaintMask { get; set; }
		public TallenorMakeupPattern CurrentPattern { get; set; }
		public bool IsEraseMode { get; set; }

		// 所有图层合成后的画布
		public Texture2D CanvasTexture
		{
			get { return mCanvasTexture; }
		}

		// 切换当前图层，没有则新建一个空白图层
		public void SetCurrentCanvasLayer(int pLayerId)
		{
			if (!mCanvasLayers.TryGetValue(pLayerId, out mCurrentCanvasLayer)) {
				mCurrentCanvasLayer = new Color[mWidth * mHeight];
				mCanvasLayers.Add(pLayerId, mCurrentCanvasLayer);
			}
		}

		/// <summary>
		/// One stamp of the current brush centred on a point of the canvas, given in texture
		/// coordinates (0 to 1). Nothing happens without a brush or a layer.
		/// </summary>
		public void Paint(Vector2 pCanvasUV)
		{
			if (CurrentBrush == null || mCurrentCanvasLayer == null) {
				return;
			}

			float tSize = CurrentBrush.Size;
			float tLeft = pCanvasUV.x * mWidth - tSize / 2f;
			float tBottom = pCanvasUV.y * mHeight - tSize / 2f;
			int tMinX = Mathf.Max(0, Mathf.FloorToInt(tLeft));
			int tMinY = Mathf.Max(0, Mathf.FloorToInt(tBottom));
			int tMaxX = Mathf.Min(mWidth - 1, Mathf.CeilToInt(tLeft + tSize));
			int tMaxY = Mathf.Min(mHeight - 1, Mathf.CeilToInt(tBottom + tSize));

			for (int y = tMinY; y <= tMaxY; y++) {
				for (int x = tMinX; x <= tMaxX; x++) {
					float tBrushU = (x + 0.5f - tLeft) / tSize;
					float tBrushV = (y + 0.5f - tBottom) / tSize;
					if (tBrushU < 0f || tBrushU >= 1f || tBrushV < 0f || tBrushV >= 1f) {
						continue;
					}
					float tCanvasU = (x + 0.5f) / mWidth;
					float tCanvasV = (y + 0.5f) / mHeight;
					float tStrength = CurrentBrush.Strength(tBrushU, tBrushV);
					if (CurrentPaintMask != null) {
						tStrength *= CurrentPaintMask.Coverage(tCanvasU, tCanvasV);
					}
					if (tStrength <= 0f) {
						continue;
					}

					int i = y * mWidth + x;
					Color tOld = mCurrentCanvasLayer[i];
					if (IsEraseMode) {
						tOld.a *= 1f - tStrength;
						mCurrentCanvasLayer[i] = tOld;
					} else {
						Color tPaint = CurrentPattern.ColorAt(tCanvasU, tCanvasV, tBrushU, tBrushV);
						tPaint.a *= tStrength;
						mCurrentCanvasLayer[i] = Over(tOld, tPaint);
					}
				}
			}

			ComposeCanvas(tMinX, tMinY, tMaxX, tMaxY);
		}

		// 合成区域内的各图层到画布贴图
		private void ComposeCanvas(int pMinX, int pMinY, int pMaxX, int pMaxY)
		{
			if (pMaxX < pMinX || pMaxY < pMinY) {
				return;
			}
			int tWidth = pMaxX - pMinX + 1;
			int tHeight = pMaxY - pMinY + 1;
			Color[] tBlock = new Color[tWidth * tHeight];
			for (int y = 0; y < tHeight; y++) {
				for (int x = 0; x < tWidth; x++) {
					Color tResult = Color.clear;
					foreach (Color[] layer in mCanvasLayers.Values) {
						tResult = Over(tResult, layer[(pMinY + y) * mWidth + pMinX + x]);
					}
					tBlock[y * tWidth + x] = tResult;
				}
			}
			mCanvasTexture.SetPixels(pMinX, pMinY, tWidth, tHeight, tBlock);
			mCanvasTexture.Apply();
		}

		// pTop叠在pBottom上
		private static Color Over(Color pBottom, Color pTop)
		{
			float tAlpha = pTop.a + pBottom.a * (1f - pTop.a);
			if (tAlpha <= 0f) {
				return Color.clear;
			}
			Color tResult = (pTop * pTop.a + pBottom * (pBottom.a * (1f - pTop.a))) * (1f / tAlpha);
			tResult.a = tAlpha;
			return tResult;
		}
	}
}
