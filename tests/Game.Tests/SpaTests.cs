/*
 * Drives the spa scene from the map. Props are dragged onto the face through UICamera drag calls.
 * The tests read back the colour painted at face points, the categories and props listed, the
 * scene score and the analytics events. StartSpa(false) skips the release, so the scene opens
 * locked.
 */
using System.Globalization;
using System.Linq;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class SpaTests : EngineTest
{
	void StartSpa(bool pReleased = true)
	{
		if (pReleased) GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.Spa }, true);
		LeaveTheTitle();
		WaitForScene(GameSceneId.Map, 2000);
		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa, 2000);
	}

	static string[] Names<T>(string pPanelTag) where T : Component
	{
		// Names come back in hierarchy order under the panel with the given tag, so the list
		// assertions depend on that order.
		return GameObject.FindWithTag(pPanelTag).GetComponentsInChildren<T>().Select(c => c.name).ToArray();
	}

	/// <summary>The spa's categories are buttons found by name, given a frame.</summary>
	static new void TapCategory(string pName)
	{
		// The new keyword hides an inherited member of the same name. This version clicks the
		// category by object name and runs one frame so the click takes effect before the next
		// lookup.
		UICamera.Click(GameObject.Find(pName));
		Host.RunFrame();
	}

	static GameUIMakeUpDragButton Prop(string pName)
	{
		return GameObject.FindWithTag("UIPanel_DressIcon").GetComponentsInChildren<GameUIMakeUpDragButton>().Single(b => b.name == pName);
	}

	/// <summary>Drags a prop from its place to a screen point and lets it go there.</summary>
	static void Drop(string pProp, Vector2 pScreenPos)
	{
		GameObject prop = Prop(pProp).gameObject;
		// The drag starts 100 px left of the target and moves onto it, with one frame after each
		// step. The 0.2 s after release lets the drop settle before the face is sampled.
		UICamera.DragStart(prop, pScreenPos + new Vector2(-100f, 0f));
		Host.RunFrame();
		UICamera.DragTo(prop, pScreenPos);
		Host.RunFrame();
		UICamera.DragEnd(prop);
		Host.RunFrames(Seconds(0.2f));
	}

	[Fact]
	public void TheSpaOpensFromTheMapWithItsCategoriesAndTheFirstCategorysProps()
	{
		StartSpa();
		Assert.Equal(new[] { "facemask", "cream" }, Names<TallenorUISpriteButton>("UIPanel_DressCategory"));
		Assert.Equal(new[] { "facemask_001", "facemask_sponge" }, Names<GameUIMakeUpDragButton>("UIPanel_DressIcon"));
		Assert.Equal("spa_facemask_sponge", Prop("facemask_sponge").propIcon.spriteName);
		Assert.Equal("bg_spa", mController.GetComponent<AudioSource>().clip.name);

		TapCategory("cream");
		Assert.Equal(new[] { "cream_001", "cream_towel" }, Names<GameUIMakeUpDragButton>("UIPanel_DressIcon"));
		Assert.Equal("spa_cream_001", Prop("cream_001").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void APropOnTheFacePaintsItsMaskIntoItsLayerAndAnEraseItemRubsOutOnlyItsOwnLayer()
	{
		StartSpa();
		// The facemask paints green over an area that covers (0.5, 0.6) and (0.3, 0.4) but not
		// (0.5, 0.2).
		Drop("facemask_001", FaceOnScreen(0.5f, 0.6f));
		Assert.Equal(Color.green, Face(0.5f, 0.6f));
		Assert.Equal(Color.green, Face(0.3f, 0.4f));
		Assert.Equal(Color.clear, Face(0.5f, 0.2f));

		TapCategory("cream");
		Drop("cream_001", FaceOnScreen(0.5f, 0.45f));
		// Cream paints white on its own layer above the mask. The towel then erases only that
		// layer, so the green shows again.
		Assert.Equal(Color.white, Face(0.5f, 0.45f));
		Assert.Equal(Color.green, Face(0.5f, 0.7f));
		Drop("cream_towel", FaceOnScreen(0.5f, 0.45f));
		Assert.Equal(Color.green, Face(0.5f, 0.45f));

		TapCategory("facemask");
		Drop("facemask_sponge", FaceOnScreen(0.5f, 0.6f));
		// The sponge clears the facemask layer at both sampled points, and dropping the mask again
		// repaints it.
		Assert.Equal(Color.clear, Face(0.5f, 0.6f));
		Assert.Equal(Color.clear, Face(0.3f, 0.4f));
		Drop("facemask_001", FaceOnScreen(0.5f, 0.6f));
		Assert.Equal(Color.green, Face(0.5f, 0.6f));
	}

	[Fact]
	public void OnADeviceWithADecimalCommaAPropReadsItsBrushSizeAndPointAsWritten()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, yet the prop data must still read 4.5 and 0.5 as
		// written. The finally block restores the culture for later tests.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			StartSpa();
			SpaItemPropModel sponge = Prop("facemask_sponge").ItemData;
			Assert.Equal(4.5f, sponge.brushSize);
			Assert.Equal(new Vector3(0f, 0.5f, 0f), sponge.resPointPos);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void APropDroppedAwayFromTheFaceSpringsHomeAndChangesNothing()
	{
		StartSpa();
		GameUIMakeUpDragButton prop = Prop("facemask_001");
		UICamera.DragStart(prop.gameObject, new Vector2(200f, 600f));
		Host.RunFrame();
		UICamera.DragTo(prop.gameObject, new Vector2(1300f, 100f));
		Host.RunFrame();
		// While held, the icon sits at (409.8, -284, 0) at 1.3 times scale. After release it
		// returns to its local origin at scale 1, and the face stays clear.
		Assert.Equal(new Vector3(1092.8f - 683f, 100f - 384f, 0f), prop.propIcon.transform.position);
		Assert.Equal(Vector3.one * 1.3f, prop.propIcon.transform.localScale);
		UICamera.DragEnd(prop.gameObject);
		Host.RunFrames(Seconds(0.2f));
		Assert.Equal(Vector3.zero, prop.propIcon.transform.localPosition);
		Assert.Equal(Vector3.one, prop.propIcon.transform.localScale);
		Assert.Equal(Color.clear, Face(0.5f, 0.6f));
	}

	[Fact]
	public void ALockedSpaPaintsNothing()
	{
		StartSpa(false);
		Drop("facemask_001", FaceOnScreen(0.5f, 0.6f));
		// Without the release, the facemask paints nothing at a point it would otherwise cover.
		Assert.Equal(Color.clear, Face(0.5f, 0.6f));
	}

	[Fact]
	public void LeavingScores100ForEachCategoryPutOnTheFaceNextGoesToMakeupAndBackAndItsButtonToTheMap()
	{
		StartSpa();
		Drop("facemask_001", FaceOnScreen(0.5f, 0.6f));
		Drop("facemask_001", FaceOnScreen(0.5f, 0.6f));
		TapCategory("cream");
		Drop("cream_towel", FaceOnScreen(0.5f, 0.45f));
		// The facemask is dropped twice but counts once toward the expected 100. cream_001 is
		// dropped off the face at (200, 600).
		Drop("cream_001", new Vector2(200f, 600f));
		Click(GameButtonId.Common_Next);
		WaitForScene(GameSceneId.Makeup, 2000);
		Assert.Equal(100, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
		Assert.Contains("Done {From_Scene: SPA}", PsdkAnalyticsLog.Events);

		// After a restart, leaving with Back scores 0. Re-entering and using the Back button also
		// returns to the map.
		Restart();
		StartSpa();
		Back();
		WaitForScene(GameSceneId.Map, 2000);
		Assert.Contains("Back_to_Map {From_Scene: SPA}", PsdkAnalyticsLog.Events);
		Assert.Equal(0, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa, 2000);
		Click(GameButtonId.Common_Back);
		WaitForScene(GameSceneId.Map, 2000);
	}
}
