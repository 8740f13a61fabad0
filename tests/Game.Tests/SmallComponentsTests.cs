/*
 * Exercises small standalone components by building them on bare GameObjects and stepping the host
 * frame by frame. Several setups keep the GameObject inactive until the fields are filled. Unity
 * delays Awake and OnEnable on an inactive object until it is activated, so the component starts
 * with its configuration already in place.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SmallComponentsTests : EngineTest
{
	[Fact]
	public void MarksResultIsAllFinishedOnlyOnceEveryStepHasThenResets()
	{
		// With three steps, marking 0 and 2 is not enough, and marking 1 completes the set.
		// AllFinished then reports true once and false on the next call, because the marks reset
		// after a full report.
		MarksResult marks = new MarksResult(3);
		marks.SomeFinished(0);
		marks.SomeFinished(2);
		Assert.False(marks.AllFinished());
		marks.SomeFinished(1);
		Assert.True(marks.AllFinished());
		Assert.False(marks.AllFinished());
	}

	[Fact]
	public void ToggleSpriteAndToggleTextureShowTheSelectedOrNormalState()
	{
		ToggleSprite toggle = Make<UISprite>("toggle").gameObject.AddComponent<ToggleSprite>();
		toggle.normal = "btn_off";
		toggle.selected = "btn_on";
		toggle.IsSelected = true;
		Assert.Equal("btn_on", toggle.GetComponent<UISprite>().spriteName);
		Host.RunFrame();
		toggle.IsSelected = false;
		Assert.Equal("btn_off", toggle.GetComponent<UISprite>().spriteName);

		ToggleTexture texture = Make<MeshRenderer>("card").gameObject.AddComponent<ToggleTexture>();
		texture.normal = new Texture2D(2, 2);
		texture.selected = new Texture2D(2, 2);
		texture.lightTrans = new GameObject("light").transform;
		texture.IsSelected = true;
		// Selecting turns the light object on. Deselecting turns it off and puts the normal
		// texture back on the renderer's material.
		Assert.True(texture.IsSelected);
		Assert.True(texture.lightTrans.gameObject.activeSelf);
		texture.IsSelected = false;
		Assert.Same(texture.normal, texture.GetComponent<Renderer>().material.mainTexture);
		Assert.False(texture.lightTrans.gameObject.activeSelf);
	}

	[Fact]
	public void GameDelayTestActivatesItsTargetAfterTheScaledTime()
	{
		GameObject target = new GameObject("target");
		target.SetActive(false);
		GameDelayTest delay = Make<GameDelayTest>("delay");
		delay.targetObj = target;
		delay.targetTime = 1f;
		// Worked timing: 0.9 s at scale 1 falls short of the 1 s target, and 2 s at scale 0 adds
		// nothing. The later 0.2 s brings the scaled total to 1.1 s, so the target activates only
		// then.
		Host.RunFrames(Seconds(0.9f));
		Assert.False(target.activeSelf);
		Time.timeScale = 0f;
		Host.RunFrames(Seconds(2f));
		Assert.False(target.activeSelf);
		Time.timeScale = 1f;
		Host.RunFrames(Seconds(0.2f));
		Assert.True(target.activeSelf);
	}

	[Fact]
	public void LocalisedLabelRandomTextureAndLocalisedTextureTakeTheirContent()
	{
		UILabel label = Make<UILabel>("label");
		label.gameObject.AddComponent<GameUILabelLocalization>().mTextTitleStr = "txt_prompt_button_ok";

		UITexture random = Make<UITexture>("banner");
		random.gameObject.AddComponent<GameUIRandomTexture>().targetTexNames = new[] { "banner_a", "banner_b" };
		// One frame lets both components fill in their content. The key resolves to OK, and the
		// random texture is one of the two listed names.
		Host.RunFrame();
		Assert.Equal("OK", label.text);
		Assert.Contains(random.mainTexture.name, new[] { "banner_a", "banner_b" });

		Texture2D title = new Texture2D(4, 4);
		Host.Register("cover_title_en", title);
		GameObject titleObject = new GameObject("title");
		titleObject.SetActive(false);
		titleObject.AddComponent<UITexture>();
		// The key tex_cover_title resolves to the texture registered under cover_title_en, and
		// that texture is assigned when the object is activated.
		titleObject.AddComponent<TextureMultipleLanguage>().languageKey = "tex_cover_title";
		titleObject.SetActive(true);
		Assert.Same(title, titleObject.GetComponent<UITexture>().mainTexture);
	}

	[Fact]
	public void PopupContentsTakeTheTextureAndTitleAndThePhotoKeepsItsAspect()
	{
		UITexture photo = Make<UITexture>("photo");
		photo.SetDimensions(200, 100);
		UITexture background = Make<UITexture>("frame");
		GameUIPopupPhotoContent photoContent = photo.gameObject.AddComponent<GameUIPopupPhotoContent>();
		photoContent.photoBackground = background.gameObject;
		Texture2D wide = new Texture2D(400, 100);
		// The photo takes the 400 by 100 texture at height 100, so its width becomes 400. The
		// background is widened by 846/748, which in integer arithmetic gives 400 * 846 / 748 =
		// 452.
		photoContent.TextureContent = wide;
		Assert.Same(wide, photo.mainTexture);
		Assert.Equal(400, photo.width);
		Assert.Equal(400 * 846 / 748, background.width);

		GameUIPopupStoreProductContent product = Make<GameUIPopupStoreProductContent>("product");
		Make<UITexture>("preview", product.transform);
		Make<UILabel>("title", product.transform);
		product.ContentTexture = new Texture2D(300, 150);
		product.ContentTitle = "Pets";
		Assert.Equal(300, product.previewTexture.width);
		Assert.Equal(150, product.previewTexture.height);
		Assert.Equal("Pets", product.titleLabel.text);
	}

	[Fact]
	public void MapFrameAnimationStepsThroughItsFrames()
	{
		UIAtlas atlas = Make<UIAtlas>("atlas");
		foreach (string frame in new[] { "smoke_2", "smoke_1", "smoke_3", "cloud_1" }) atlas.spriteList.Add(new UISpriteData { name = frame });
		GameObject go = new GameObject("smoke");
		go.SetActive(false);
		go.AddComponent<UISprite>().atlas = atlas;
		GameUIMapFrameAnimManager anim = go.AddComponent<GameUIMapFrameAnimManager>();
		anim.mmPrefix = "smoke_";
		anim.mmFPS = 10;
		go.SetActive(true);
		List<string> shown = new List<string>();
		for (int i = 0; i < Seconds(0.4f); i++)
		{
			Host.RunFrame();
			string name = go.GetComponent<UISprite>().spriteName;
			// Consecutive frames showing the same sprite are recorded once, so the list holds the
			// sequence of changes.
			if (name != null && (shown.Count == 0 || shown[shown.Count - 1] != name)) shown.Add(name);
		}
		// Only sprites starting with smoke_ take part, so cloud_1 is left out. The expected order
		// smoke_2, smoke_3, smoke_1 matches neither the atlas order nor the numeric order.
		Assert.Equal(new[] { "smoke_2", "smoke_3", "smoke_1" }, shown.GetRange(0, 3));
	}

	[Fact]
	public void RingProgressBarFillsByTimeAndByCountAndFinishesOnce()
	{
		RingProgressBar timed = MakeRing(RingProgressBar.CountType.TimeCount);
		int finished = 0;
		timed.RingProgressBarFinlshed += () => finished++;
		Host.RunFrames(Seconds(2.5f) + 1);
		// Timed mode fills over 5 s, so at 2.5 s the fill is about half, and the range absorbs
		// frame rounding. After 5 s more the fill stays at 1 and the finished event has been
		// raised just once.
		Assert.InRange(timed.ForeGround.GetComponent<UISprite>().fillAmount, 0.49f, 0.52f);
		Host.RunFrames(Seconds(5f));
		Assert.Equal(1f, timed.ForeGround.GetComponent<UISprite>().fillAmount);
		Assert.Equal(1, finished);

		RingProgressBar counted = MakeRing(RingProgressBar.CountType.NumCount);
		int countFinished = 0;
		counted.RingProgressBarFinlshed += () => countFinished++;
		counted.mStartNum = 3;
		Host.RunFrames(2);
		// Count mode shows count over total: 3 gives 0.6, so the total is 5. Raising the count to
		// 5 finishes the bar once and leaves it in Stop.
		Assert.Equal(0.6f, counted.ForeGround.GetComponent<UISprite>().fillAmount, 3);
		counted.mStartNum = 5;
		Host.RunFrames(3);
		Assert.Equal(1, countFinished);
		Assert.Equal(RingProgressBar.RingStatus.Stop, counted.Status);
	}

	static RingProgressBar MakeRing(RingProgressBar.CountType type)
	{
		GameObject go = new GameObject("ring");
		go.SetActive(false);
		RingProgressBar ring = go.AddComponent<RingProgressBar>();
		// The foreground is created as a child and the type is set before activation, so both are
		// in place when the ring starts.
		ring.ForeGround = Make<UISprite>("fore", go.transform).gameObject;
		ring.mType = type;
		go.SetActive(true);
		return ring;
	}

	[Fact]
	public void BallFallsBouncesAndTheStretchFollows()
	{
		GameObject ball = new GameObject("ball");
		ball.AddComponent<MegaModifyObject>();
		MegaStretch stretch = ball.AddComponent<MegaStretch>();
		BallBounce bounce = ball.AddComponent<BallBounce>();
		// Dropped from 1 m, the ball reaches the ground within half a second, as under gravity.
		Host.RunFrames(Seconds(0.5f));
		// py is the simulated height, and the test expects it to dip below ground when the ball
		// lands.
		Assert.True(bounce.py < bounce.ground);
		float lowest = bounce.py, lowestStretch = 0f;
		bool rose = false;
		for (int i = 0; i < Seconds(8f); i++)
		{
			Host.RunFrame();
			if (bounce.py < lowest) { lowest = bounce.py; lowestStretch = stretch.amount; }
			if (lowest < bounce.ground && bounce.vel > 0f) rose = true;
		}
		Assert.True(lowest < bounce.ground);
		// At the deepest point the stretch amount equals the depth below ground divided by the
		// radius. For example, 0.1 below ground with a radius of 0.5 gives -0.2.
		Assert.Equal((lowest - bounce.ground) / bounce.radius, lowestStretch, 4);
		Assert.True(rose);
		// The transform ends at or above ground even though py went below it.
		Assert.True(ball.transform.position.y >= bounce.ground);
	}

	[Fact]
	public void ScoreShowsAsDigitSpritesThatPopAndHides()
	{
		GameUIScoreEffects effects = Make<GameUIScoreEffects>("score");
		effects.mFirstObj = Make<UISprite>("d1", effects.transform).gameObject;
		effects.mSecondObj = Make<UISprite>("d2", effects.transform).gameObject;
		effects.mThirdObj = Make<UISprite>("d3", effects.transform).gameObject;
		effects.addScoreEffect(120);
		Assert.Equal("1", effects.mFirstObj.GetComponent<UISprite>().spriteName);
		Assert.Equal("2", effects.mSecondObj.GetComponent<UISprite>().spriteName);
		Assert.Equal("0", effects.mThirdObj.GetComponent<UISprite>().spriteName);
		// Digits are written hundreds first, so 120 gives 1, 2, 0. The two lower digit sprites
		// start at double scale while the first stays at 1.
		Assert.Equal(Vector3.one * 2, effects.mThirdObj.transform.localScale);
		Assert.Equal(Vector3.one * 2, effects.mSecondObj.transform.localScale);
		Assert.Equal(Vector3.one, effects.mFirstObj.transform.localScale);
		Host.RunFrames(Seconds(0.3f));
		Assert.Equal(Vector3.one, effects.mThirdObj.transform.localScale);
		// Within 0.3 s the last digit has shrunk back to scale 1 while the effect is still
		// showing.
		Assert.True(effects.IsEffectShowing());

		effects.addScoreEffect(7);
		// A one-digit score hides the second digit sprite, and a score of 0 hides the effect
		// altogether.
		Assert.False(effects.mSecondObj.activeSelf);
		Assert.Equal("7", effects.mFirstObj.GetComponent<UISprite>().spriteName);
		effects.addScoreEffect(0);
		Assert.False(effects.IsEffectShowing());
	}
}
