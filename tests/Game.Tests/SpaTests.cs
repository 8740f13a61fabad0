using System.Linq;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class SpaTests : EngineTest
{
	GameMainController mController;

	void StartSpa(bool pReleased = true)
	{
		PlayerPrefs.SetInt("FirstInvitation", 0);
		if (pReleased) GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.Spa }, true);
		mController = SceneContent.StartGame();
		Assert.True(Host.RunUntil(() => mController.CurSceneManager != null && mController.CurSceneManager.CurrSceneStatus == SceneStatus.ScenePlay));
		Click(GameButtonId.Main_Start);
		WaitForScene(GameSceneId.Map);
		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa);
	}

	void WaitForScene(GameSceneId pId)
	{
		Assert.True(Host.RunUntil(() => mController.CurSceneId == pId && mController.SceneSwitchTransitionFinished
			&& mController.CurSceneManager.CurrSceneStatus == SceneStatus.ScenePlay, 2000));
		Host.RunFrames(Seconds(0.5f));
	}

	static void Click(GameButtonId pId)
	{
		UICamera.Click(SceneContent.FindButton(pId));
		Host.RunFrame();
	}

	static string[] Names<T>(string pPanelTag) where T : Component
	{
		return GameObject.FindWithTag(pPanelTag).GetComponentsInChildren<T>().Select(c => c.name).ToArray();
	}

	static void TapCategory(string pName)
	{
		UICamera.Click(GameObject.Find(pName));
		Host.RunFrame();
	}

	static GameUIMakeUpDragButton Prop(string pName)
	{
		return GameObject.FindWithTag("UIPanel_DressIcon").GetComponentsInChildren<GameUIMakeUpDragButton>().Single(b => b.name == pName);
	}

	/// <summary>Where a point of the face's texture is on the screen.</summary>
	static Vector2 FaceOnScreen(float pU, float pV)
	{
		BoxCollider face = TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["face"].GetComponent<BoxCollider>();
		Vector3 local = face.center + Vector3.Scale(face.size, new Vector3(pU - 0.5f, pV - 0.5f, 0f));
		return Camera.main.WorldToScreenPoint(face.transform.TransformPoint(local));
	}

	/// <summary>Drags a prop from its place to a screen point and lets it go there.</summary>
	static void Drop(string pProp, Vector2 pScreenPos)
	{
		GameObject prop = Prop(pProp).gameObject;
		UICamera.DragStart(prop, pScreenPos + new Vector2(-100f, 0f));
		Host.RunFrame();
		UICamera.DragTo(prop, pScreenPos);
		Host.RunFrame();
		UICamera.DragEnd(prop);
		Host.RunFrames(Seconds(0.2f));
	}

	/// <summary>The face's makeup canvas at a point of its texture.</summary>
	static Color Face(float pU, float pV)
	{
		Texture2D canvas = (Texture2D)TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["face"].material.GetTexture("_DetailTex3");
		return canvas.GetPixel((int)(pU * canvas.width), (int)(pV * canvas.height));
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
		Drop("facemask_001", FaceOnScreen(0.5f, 0.6f));
		Assert.Equal(Color.green, Face(0.5f, 0.6f));
		Assert.Equal(Color.green, Face(0.3f, 0.4f));
		Assert.Equal(Color.clear, Face(0.5f, 0.2f));

		TapCategory("cream");
		Drop("cream_001", FaceOnScreen(0.5f, 0.45f));
		Assert.Equal(Color.white, Face(0.5f, 0.45f));
		Assert.Equal(Color.green, Face(0.5f, 0.7f));
		Drop("cream_towel", FaceOnScreen(0.5f, 0.45f));
		Assert.Equal(Color.green, Face(0.5f, 0.45f));

		TapCategory("facemask");
		Drop("facemask_sponge", FaceOnScreen(0.5f, 0.6f));
		Assert.Equal(Color.clear, Face(0.5f, 0.6f));
		Assert.Equal(Color.clear, Face(0.3f, 0.4f));
		Drop("facemask_001", FaceOnScreen(0.5f, 0.6f));
		Assert.Equal(Color.green, Face(0.5f, 0.6f));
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
		Drop("cream_001", new Vector2(200f, 600f));
		Click(GameButtonId.Common_Next);
		WaitForScene(GameSceneId.Makeup);
		Assert.Equal(100, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
		Assert.Contains("Done {From_Scene: SPA}", PsdkAnalyticsLog.Events);

		Restart();
		StartSpa();
		Host.PressKey(KeyCode.Escape);
		Host.RunFrame();
		WaitForScene(GameSceneId.Map);
		Assert.Contains("Back_to_Map {From_Scene: SPA}", PsdkAnalyticsLog.Events);
		Assert.Equal(0, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
		Click(GameButtonId.Map_SPA);
		WaitForScene(GameSceneId.Spa);
		Click(GameButtonId.Common_Back);
		WaitForScene(GameSceneId.Map);
	}
}
