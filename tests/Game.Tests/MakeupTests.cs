using System.Linq;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.MakeupSalon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class MakeupTests : EngineTest
{
	/// <summary>The pet house, which the makeup scene leads to, held by this host.</summary>
	class HeldScene : GameSceneManagerBase { }

	void StartMakeup()
	{
		// Gives the pet house prefab a scene manager, so the Next button has a scene whose play
		// state WaitForScene can see.
		Host.CreatePrefab("GamePetDressSceneManager").AddComponent<HeldScene>();
		LeaveTheTitle();
		WaitForScene(GameSceneId.Map, 2000);
		Click(GameButtonId.Map_Makeup);
		WaitForScene(GameSceneId.Makeup, 2000);
		Settle();
	}

	/// <summary>Runs until the icon panel shows again and the view has focused.</summary>
	protected override void Settle()
	{
		// Checks only the icon panel, and reads the transition player from the tagged object
		// itself rather than from its parents as the base Settle does.
		Assert.True(Host.RunUntil(() => GameObject.FindWithTag("UIPanel_DressIcon").GetComponent<TallenorUITransitionPlayer>().IsShowed));
		Host.RunFrames(Seconds(2.1f));
	}

	/// <summary>A makeup item is given half a second.</summary>
	static void Tap(Component pWidget)
	{
		// Called through the base name because this Tap, taking one argument, hides the inherited
		// one.
		EngineTest.Tap(pWidget, Seconds(0.5f));
	}

	static GameMakeupToolController Tool()
	{
		// There is a single tool while a paintable item is chosen; the cast fails loudly if it is
		// missing.
		return (GameMakeupToolController)Object.FindObjectOfType(typeof(GameMakeupToolController));
	}

	/// <summary>Drags a tool across the face from one texture point to another, then lets it go.</summary>
	static void DragAcrossFace(Component pTool, Vector2 pFrom, Vector2 pTo)
	{
		// The drag begins on the tool's widget but at the face's screen point, and settles for 0.2
		// s before moving.
		UICamera.DragStart(pTool.gameObject, FaceOnScreen(pFrom.x, pFrom.y));
		Host.RunFrames(Seconds(0.2f));
		// Twenty-one steps, i from 0 through 20, so the last DragTo lands exactly on pTo; at 0.2
		// to 0.8 each step moves 0.03 of the texture.
		for (int i = 0; i <= 20; i++)
		{
			Vector2 uv = Vector2.Lerp(pFrom, pTo, i / 20f);
			UICamera.DragTo(pTool.gameObject, FaceOnScreen(uv.x, uv.y));
			Host.RunFrame();
		}
		UICamera.DragEnd(pTool.gameObject);
		Host.RunFrame();
	}

	// Past the corners of the lips, where the brush reaches but the lips mask takes no paint.
	static readonly Vector2 LipsLeft = new Vector2(0.3f, 0.25f), LipsRight = new Vector2(0.7f, 0.25f);

	[Fact]
	public void ACategoryShowsItsItemsAFaceItemTogglesOnAndOffAndClearTakesItOff()
	{
		StartMakeup();
		// Categories in panel order; the scene opens on eyebrow, so its two icons show first.
		Assert.Equal(new[] { "eyebrow", "lipstick", "lip_gloss", "cheek", "eyeshadow", "eyeliner", "eyelash", "eyecolor", "painting" }, Categories());
		Assert.Equal(new[] { "eyebrow_001", "eyebrow_002" }, Icons().Select(b => b.ItemData.itemInfo.name));
		// Face morph channel 2 is set to 20, and the eyelash must carry 20 on its channel 0 once
		// an eyebrow is worn.
		TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["face"].GetComponent<MegaMorph>().SetPercent(2, 20f);
		Tap(Icon("eyebrow_002"));
		Assert.Equal("eyebrow_002", Worn("eyebrow"));
		Assert.Equal(20f, TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["eyelash"].GetComponent<MegaMorph>().GetPercent(0));
		// A second tap on the worn icon takes it off.
		Tap(Icon("eyebrow_002"));
		Assert.Null(Worn("eyebrow"));
		Tap(Icon("eyebrow_001"));
		TapClear();
		Assert.Null(Worn("eyebrow"));

		TapCategory("lipstick");
		// Sorted by name, since only the set of lipstick icons is checked and not their order.
		Assert.Equal(new[] { "lipstick_001", "lipstick_002", "lipstick_201" }, Icons().Select(b => b.ItemData.itemInfo.name).OrderBy(n => n));
		Assert.NotNull(GameObject.Find("__lipstick_cleaner"));
	}

	[Fact]
	public void DraggingTheLipstickPaintsOnlyTheLipsTheEraserRubsItOutAndTheToolPaintsAgainAfterTheEraserOrAnotherCategory()
	{
		StartMakeup();
		TapCategory("lipstick");
		Tap(Icon("lipstick_001"));
		// The stroke runs from 0.3 to 0.7 at v 0.25: inside the lips (0.4, 0.5) turns red, the end
		// points past the lip corners stay clear, as does the untouched 0.5, 0.5.
		DragAcrossFace(Tool(), LipsLeft, LipsRight);
		Assert.Equal(Color.red, Face(0.5f, 0.25f));
		Assert.Equal(Color.red, Face(0.4f, 0.25f));
		Assert.Equal(Color.clear, Face(0.3f, 0.25f));
		Assert.Equal(Color.clear, Face(0.7f, 0.25f));
		Assert.Equal(Color.clear, Face(0.5f, 0.5f));
		// Paint goes only to the canvas, so lipstick never shows as a worn item.
		Assert.Null(Worn("lipstick"));

		DragAcrossFace(GameObject.Find("__lipstick_cleaner").transform, LipsLeft, LipsRight);
		Assert.Equal(Color.clear, Face(0.4f, 0.25f));
		Assert.Equal(Color.clear, Face(0.6f, 0.25f));

		Tap(Icon("lipstick_001"));
		// Stopping at 0.45 leaves 0.6 clear, which shows the next stroke's paint at 0.6 comes from
		// that stroke alone.
		DragAcrossFace(Tool(), LipsLeft, new Vector2(0.45f, 0.25f));
		Assert.Equal(Color.red, Face(0.4f, 0.25f));
		Assert.Equal(Color.clear, Face(0.6f, 0.25f));
		// Leaving for another category and wearing an item there must not stop the lipstick
		// painting on return.
		TapCategory("eyebrow");
		Tap(Icon("eyebrow_001"));
		Assert.Null(Worn("lipstick"));
		TapCategory("lipstick");
		Tap(Icon("lipstick_001"));
		DragAcrossFace(Tool(), new Vector2(0.5f, 0.25f), LipsRight);
		Assert.Equal(Color.red, Face(0.6f, 0.25f));
	}

	[Fact]
	public void TheEraserRubsOutTheLipsAfterACategorySwitch()
	{
		StartMakeup();
		TapCategory("lipstick");
		Tap(Icon("lipstick_001"));
		DragAcrossFace(Tool(), LipsLeft, LipsRight);
		TapCategory("cheek");
		TapCategory("lipstick");
		// The eraser is found again after the switch, since the panel rebuilds its icons.
		DragAcrossFace(GameObject.Find("__lipstick_cleaner").transform, LipsLeft, LipsRight);
		Assert.Equal(Color.clear, Face(0.5f, 0.25f));
	}

	[Fact]
	public void LipGlossEyeshadowAndEyelinerPaintTheirPartsOfTheFaceInTheirColours()
	{
		StartMakeup();
		// Each step paints a full-width stroke at its own row: gloss on the lips at 0.25, shadow
		// at 0.64, liner at 0.58.
		foreach (var (step, v) in new[] { ("lip_gloss", 0.25f), ("eyeshadow", 0.64f), ("eyeliner", 0.58f) })
		{
			TapCategory(step);
			Tap(Icon(step + "_001"));
			DragAcrossFace(Tool(), new Vector2(0.2f, v), new Vector2(0.8f, v));
		}
		Assert.Equal(new Color(1f, 20f / 255f, 147f / 255f, 1f), Face(0.4f, 0.25f));
		Color shadow = Face(0.3f, 0.64f);
		// The shadow's alpha is taken from the pixel itself, so only its colour is fixed.
		Assert.Equal(new Color(65f / 255f, 105f / 255f, 225f / 255f, shadow.a), shadow);
		Assert.Equal(Color.black, Face(0.3f, 0.58f));
		// Between the liner and shadow rows nothing is painted.
		Assert.Equal(Color.clear, Face(0.5f, 0.6f));
	}

	[Fact]
	public void NewEyelashesAndEyesTakeTheFacesMorphsAndAFacePaintingIsPutOn()
	{
		StartMakeup();
		// Face morph channel 3 at 30 must reach channel 1 of the new eyelash and eye colour.
		TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["face"].GetComponent<MegaMorph>().SetPercent(3, 30f);
		foreach (string step in new[] { "eyelash", "eyecolor", "painting" })
		{
			TapCategory(step);
			// Painting has only its first item picked; the others take their second.
			Tap(Icon(step + (step == "painting" ? "_001" : "_002")));
		}
		Assert.Equal("painting_001", Worn("painting"));
		foreach (string slot in new[] { "eyelash", "eyecolor" })
		{
			Assert.Equal(slot + "_002", Worn(slot));
			Assert.Equal(30f, TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers[slot].GetComponent<MegaMorph>().GetPercent(1));
		}
	}

	[Fact]
	public void ALockedLipstickPaintsOnlyOnceBoughtInTheDressesMiniStoreOrUnlockedByARewardedAd()
	{
		StartMakeup();
		TapCategory("lipstick");
		Assert.True(Icon("lipstick_201").Locked);
		Tap(Icon("lipstick_201"));
		// Tapping a locked item opens the Dresses mini store instead of arming the tool.
		Assert.Null(Tool().TargetButtonRecord);
		Assert.Equal(GameStoreProductId.Dresses, MiniStoreProduct().storeProductId);
		// A product clicked without PayNextPurchase is not paid, so after Back and Close the item
		// stays locked.
		UICamera.Click(MiniStoreProduct().gameObject);
		Host.RunFrames(2);
		Back();
		Click(GameButtonId.Store_Close);
		Assert.True(Icon("lipstick_201").Locked);

		Tap(Icon("lipstick_201"));
		PayInMiniStore();
		Assert.False(Icon("lipstick_201").Locked);
		Assert.True(Icon("lipstick_201").GetComponent<GameMakeupDragButton>().AllowDrag);
		Tap(Icon("lipstick_201"));
		DragAcrossFace(Tool(), LipsLeft, LipsRight);
		Assert.Equal(new Color(128f / 255f, 0f, 128f / 255f, 1f), Face(0.5f, 0.25f));

		// PlayerPrefs are cleared before Restart, which keeps them, so the bought unlock is gone
		// for the ad half.
		PlayerPrefs.DeleteAll();
		Restart();
		StartMakeup();
		TapCategory("lipstick");
		PsdkTestControl.SetRewardedAdReady(true);
		// With an ad ready but not yet watched, the first tap leaves the item locked.
		Tap(Icon("lipstick_201"));
		Assert.True(Icon("lipstick_201").Locked);
		PsdkTestControl.SetNextRewardedAdWatched(true);
		Tap(Icon("lipstick_201"));
		Assert.False(Icon("lipstick_201").Locked);
		Assert.True(TallenorDressController.SharedController.DressItemIsRewardUnlocked("lipstick_201"));
		Tap(Icon("lipstick_201"));
		DragAcrossFace(Tool(), LipsLeft, LipsRight);
		Assert.Equal(new Color(128f / 255f, 0f, 128f / 255f, 1f), Face(0.5f, 0.25f));
	}

	[Fact]
	public void ABoughtIconKeepsItsSelectFrameWhenDraggedAgainOrTapped()
	{
		StartMakeup();
		TapCategory("lipstick");
		Tap(Icon("lipstick_201"));
		PayInMiniStore();
		GameMakeupDragButton drag = Icon("lipstick_201").GetComponent<GameMakeupDragButton>();
		DragAcrossFace(drag, LipsLeft, LipsRight);
		DragAcrossFace(drag, LipsLeft, LipsRight);
		// One more frame lets the icon's select frame update after the second drag.
		Host.RunFrame();
		Assert.True(drag.selectTarget.gameObject.activeSelf);
		Tap(drag);
		Assert.True(drag.selectTarget.gameObject.activeSelf);
	}

	[Fact]
	public void LeavingScores100ForEachCategoryUsedAndNextGoesToThePetHouse()
	{
		StartMakeup();
		Tap(Icon("eyebrow_002"));
		TapCategory("lipstick");
		Tap(Icon("lipstick_001"));
		DragAcrossFace(Tool(), LipsLeft, LipsRight);
		TapCategory("cheek");
		Click(GameButtonId.Common_Next);
		WaitForScene(GameSceneId.PetHouse, 2000);
		// 200 is 100 each for eyebrow and lipstick; cheek was only opened, so it adds nothing.
		Assert.Equal(200, GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp));
		Assert.Contains("Done {From_Scene: Makeup}", PsdkAnalyticsLog.Events);
	}

	[Fact]
	public void BackGoesToTheDressSceneAndTheBackKeyToTheMap()
	{
		StartMakeup();
		Click(GameButtonId.Common_Back);
		WaitForScene(GameSceneId.Dress, 2000);
		Click(GameButtonId.Common_Back);
		WaitForScene(GameSceneId.Map, 2000);
		Click(GameButtonId.Map_Makeup);
		WaitForScene(GameSceneId.Makeup, 2000);
		// The back key, unlike the Back button, skips the dress scene and goes straight to the
		// map.
		Back();
		WaitForScene(GameSceneId.Map, 2000);
	}

	/// <summary>A texture of one colour, with a block of another at [x0, x1) x [y0, y1).</summary>
	static Texture2D Texture(int size, Color fill, Color block, int x0, int y0, int x1, int y1)
	{
		// Pixels are set one by one; the block bounds are half-open, so x1 and y1 themselves get
		// the fill.
		Texture2D texture = new Texture2D(size, size);
		for (int y = 0; y < size; y++)
			for (int x = 0; x < size; x++) texture.SetPixel(x, y, x >= x0 && x < x1 && y >= y0 && y < y1 ? block : fill);
		return texture;
	}

	/// <summary>
	/// An empty block range, so the four-pixel texture is all one colour.
	/// </summary>
	static Texture2D Solid(Color color) { return Texture(4, color, color, 0, 0, 0, 0); }

	[Fact]
	public void PaintKitLaysThePatternOnlyInsideTheMaskAndPutsLayersTogetherInOrder()
	{
		// A 16-pixel brush at the centre of a 64-pixel canvas reaches x 28 and 36 but not 20.
		TallenorMakeupPaintKit kit = new TallenorMakeupPaintKit(64, 64);
		kit.SetCurrentCanvasLayer(2);
		kit.CurrentBrush = new TallenorMakeupBrush(Solid(Color.white)) { Size = 16 };
		kit.CurrentPattern = new TallenorMakeupPattern(Solid(Color.blue), TallenorMakeupPattern.FillMode.CanvasArea);
		kit.Paint(new Vector2(0.5f, 0.5f));
		kit.SetCurrentCanvasLayer(1);
		// The mask lets paint through only for x below 32, so layer 1's red covers 28 but not 36.
		kit.CurrentPaintMask = new TallenorMakeupMask(Texture(64, Color.clear, Color.white, 0, 0, 32, 64));
		kit.CurrentPattern = new TallenorMakeupPattern(Solid(Color.red), TallenorMakeupPattern.FillMode.CanvasArea);
		kit.Paint(new Vector2(0.5f, 0.5f));

		Texture2D canvas = kit.CanvasTexture;
		// Layer 2's blue shows over layer 1's red, so the higher layer is drawn on top.
		Assert.Equal(Color.blue, canvas.GetPixel(28, 32));
		Assert.Equal(Color.blue, canvas.GetPixel(36, 32));
		Assert.Equal(Color.clear, canvas.GetPixel(20, 32));

		kit.SetCurrentCanvasLayer(2);
		kit.IsEraseMode = true;
		kit.CurrentPaintMask = null;
		// Erasing layer 2 with no mask uncovers the red below at 28, and leaves 36 clear because
		// the mask kept red off it.
		kit.Paint(new Vector2(0.5f, 0.5f));
		Assert.Equal(Color.red, canvas.GetPixel(28, 32));
		Assert.Equal(Color.clear, canvas.GetPixel(36, 32));
	}

	[Fact]
	public void BrushAreaSpreadsThePatternOverEachStampWhereCanvasAreaSpreadsItOverTheCanvas()
	{
		// Green fills the left half, x 0 and 1, of a four-pixel texture; red fills the right.
		Texture2D halves = Texture(4, Color.red, Color.green, 0, 0, 2, 4);
		foreach (TallenorMakeupPattern.FillMode mode in new[] { TallenorMakeupPattern.FillMode.BrushArea, TallenorMakeupPattern.FillMode.CanvasArea })
		{
			TallenorMakeupPaintKit kit = new TallenorMakeupPaintKit(64, 64);
			kit.SetCurrentCanvasLayer(0);
			kit.CurrentBrush = new TallenorMakeupBrush(Solid(Color.white)) { Size = 8 };
			kit.CurrentPattern = new TallenorMakeupPattern(halves, mode);
			// At 0.75 the stamp centres on x 48 and, with size 8, spans about 44 to 52: x 45 is in
			// the stamp's left half but the canvas's right half, so BrushArea gives green and
			// CanvasArea red, while 50 is red either way.
			kit.Paint(new Vector2(0.75f, 0.5f));
			Assert.Equal(mode == TallenorMakeupPattern.FillMode.BrushArea ? Color.green : Color.red, kit.CanvasTexture.GetPixel(45, 32));
			Assert.Equal(Color.red, kit.CanvasTexture.GetPixel(50, 32));
		}
	}
}
