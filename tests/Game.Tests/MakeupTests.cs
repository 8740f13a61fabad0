using RenreRia.MakeupSalon;
using UnityEngine;
using Xunit;

public class MakeupTests : EngineTest
{
	/// <summary>A texture of one colour, with a block of another at [x0, x1) x [y0, y1).</summary>
	static Texture2D Texture(int size, Color fill, Color block, int x0, int y0, int x1, int y1)
	{
		Texture2D texture = new Texture2D(size, size);
		for (int y = 0; y < size; y++)
			for (int x = 0; x < size; x++) texture.SetPixel(x, y, x >= x0 && x < x1 && y >= y0 && y < y1 ? block : fill);
		return texture;
	}

	static Texture2D Solid(Color color) { return Texture(4, color, color, 0, 0, 0, 0); }

	[Fact]
	public void PaintKitLaysThePatternOnlyInsideTheMaskAndPutsLayersTogetherInOrder()
	{
		TallenorMakeupPaintKit kit = new TallenorMakeupPaintKit(64, 64);
		kit.SetCurrentCanvasLayer(2);
		kit.CurrentBrush = new TallenorMakeupBrush(Solid(Color.white)) { Size = 16 };
		kit.CurrentPattern = new TallenorMakeupPattern(Solid(Color.blue), TallenorMakeupPattern.FillMode.CanvasArea);
		kit.Paint(new Vector2(0.5f, 0.5f));
		kit.SetCurrentCanvasLayer(1);
		kit.CurrentPaintMask = new TallenorMakeupMask(Texture(64, Color.clear, Color.white, 0, 0, 32, 64));
		kit.CurrentPattern = new TallenorMakeupPattern(Solid(Color.red), TallenorMakeupPattern.FillMode.CanvasArea);
		kit.Paint(new Vector2(0.5f, 0.5f));

		Texture2D canvas = kit.CanvasTexture;
		Assert.Equal(Color.blue, canvas.GetPixel(28, 32));
		Assert.Equal(Color.blue, canvas.GetPixel(36, 32));
		Assert.Equal(Color.clear, canvas.GetPixel(20, 32));

		kit.SetCurrentCanvasLayer(2);
		kit.IsEraseMode = true;
		kit.CurrentPaintMask = null;
		kit.Paint(new Vector2(0.5f, 0.5f));
		Assert.Equal(Color.red, canvas.GetPixel(28, 32));
		Assert.Equal(Color.clear, canvas.GetPixel(36, 32));
	}

	[Fact]
	public void BrushAreaSpreadsThePatternOverEachStampWhereCanvasAreaSpreadsItOverTheCanvas()
	{
		Texture2D halves = Texture(4, Color.red, Color.green, 0, 0, 2, 4);
		foreach (TallenorMakeupPattern.FillMode mode in new[] { TallenorMakeupPattern.FillMode.BrushArea, TallenorMakeupPattern.FillMode.CanvasArea })
		{
			TallenorMakeupPaintKit kit = new TallenorMakeupPaintKit(64, 64);
			kit.SetCurrentCanvasLayer(0);
			kit.CurrentBrush = new TallenorMakeupBrush(Solid(Color.white)) { Size = 8 };
			kit.CurrentPattern = new TallenorMakeupPattern(halves, mode);
			kit.Paint(new Vector2(0.75f, 0.5f));
			Assert.Equal(mode == TallenorMakeupPattern.FillMode.BrushArea ? Color.green : Color.red, kit.CanvasTexture.GetPixel(45, 32));
			Assert.Equal(Color.red, kit.CanvasTexture.GetPixel(50, 32));
		}
	}
}
