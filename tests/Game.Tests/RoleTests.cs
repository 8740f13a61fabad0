/*
 * Drives the role scene through its category and icon panels and through drags, then checks the
 * body and face materials, the face morph percents, the stored face type and the scene changes.
 * StartRole goes from the map into the role scene and waits in the base Settle, and the two tag
 * overrides make the panel lookups use the role scene's panels. Material and Morph both read the
 * renderer that the shared dress controller links to a slot, and Morph looks a MegaMorph channel
 * up by name and returns its percent. Some tests call Restart and then check what was kept or
 * lost.
 */
using System.Linq;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

public class RoleTests : EngineTest
{
	/// <summary>
	/// The role scene's icon panel carries this tag; it is also used below to find that panel
	/// directly.
	/// </summary>
	protected override string IconPanelTag { get { return "UIPanel_RoleIcon"; } }

	protected override string CategoryPanelTag { get { return "UIPanel_RoleCategory"; } }

	void StartRole()
	{
		StartMap();
		EnterScene<GameRoleSceneManager>(GameButtonId.Map_Role);
		Settle();
	}

	void Tap(string pItemName)
	{
		Tap(Icon(pItemName));
	}

	static Material Material(string pSlot)
	{
		return TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers[pSlot].material;
	}

	static float Morph(string pChannel)
	{
		MegaMorph morph = TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers["face"].GetComponent<MegaMorph>();
		// Percents read here range 0 to 100, for example 40 for lianda after a face item.
		return morph.GetPercent(morph.channels.FindIndex(c => c.name == pChannel));
	}

	static void Drag(float pX, float pY, Vector2 pPosition = default(Vector2))
	{
		// Started and Updated both carry the same delta, and Position defaults to the screen's
		// bottom-left corner unless a point is given.
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = pPosition, DeltaMove = new Vector2(pX, pY) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = pPosition, DeltaMove = new Vector2(pX, pY) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = pPosition });
	}

	[Fact]
	public void ACategoryShowsItsItemsAndFocusesTheViewOnItsPart()
	{
		StartRole();
		Assert.Equal(new[] { "roleskin", "roledress", "rolenose", "roleface", "rolechain", "roleeye", "rolemouth" }, CategoryButtons().Select(b => b.ItemData.Name));
		// The first category, roleskin, is selected on entry, so its items are listed.
		Assert.Equal(new[] { "roleskin_01", "roleskin_02", "roleskin_03" }, Icons().Select(b => b.ItemData.itemInfo.name));
		TapCategory("rolenose");
		Assert.Equal(new[] { "rolenose_01", "rolenose_02" }, Icons().Select(b => b.ItemData.itemInfo.name));
		Assert.True(CategoryButtons().Single(b => b.ItemData.Name == "rolenose").Selected);
		Assert.True(GameObject.FindWithTag("UIPanel_RoleIcon").GetComponent<UIScrollView>().enabled);
		// Choosing rolenose focuses the view on that part by setting the character root's scale to
		// 12 and its height to -11.5.
		Assert.Equal(12f, mController.SceneCharacterRootTrans.localScale.x, 3);
		Assert.Equal(-11.5f, mController.SceneCharacterRootTrans.localPosition.y, 3);
		TapCategory("roleface");

		// A second category tapped while the view still moves to the first wins.
		UICamera.Click(CategoryButtons().Single(b => b.ItemData.Name == "rolenose").gameObject);
		Host.RunFrames(5);
		TapCategory("roleface");
		Assert.Equal(11f, mController.SceneCharacterRootTrans.localScale.x, 3);
		Assert.Equal(20f, TallenorGlobalDefs.WrapAngle(mController.SceneCharacterTrans.localEulerAngles.y), 3);
	}

	[Fact]
	public void ANewCategoryStartsItsIconsTheirRowsHighAboveTheirPlace()
	{
		StartRole();
		// Marking the category as new makes its icons drop in when it is chosen.
		TallenorDressAssetManager.SharedManager.DressUICategoryData("roledress").IsNew = true;
		UIPanel panel = GameObject.FindWithTag(IconPanelTag).GetComponent<UIPanel>();
		UICamera.Click(CategoryButtons().Single(b => b.ItemData.Name == "roledress").gameObject);
		float lowest = 0f;
		// The lowest clip offset is tracked over three seconds of frames.
		for (int i = 0; i < Seconds(3f); i++) {
			Host.RunFrame();
			lowest = Mathf.Min(lowest, panel.clipOffset.y);
		}
		// Two rows of 170 high: the list starts at most that far above its place (the spring has
		// moved it a step by the frame's end).
		Assert.InRange(lowest, -340f, -170f);
	}

	[Fact]
	public void ASkinItemColoursTheBodyAndTheFace()
	{
		StartRole();
		Tap("roleskin_02");
		// Tapping roleskin_02 colours both the body and the face with this colour, and its icon,
		// the second one, is shown as selected.
		Color skin = new Color(0.93f, 0.76f, 0.62f, 1f);
		Assert.Equal(skin, Material("body").color);
		Assert.Equal(skin, Material("face").color);
		Assert.True(Icons()[1].Selected);
	}

	[Fact]
	public void AFaceItemSwitchesTheFaceAndTheChoiceIsKeptForTheNextScenesAndStarts()
	{
		StartRole();
		TapCategory("roledress");
		Tap("roledress_02");
		// The dress item switches the player type to Face2 and sets its face morphs; after Restart
		// and a fresh map the lianda value is still 40.
		Assert.Equal(GamePlayerTypes.Face2, GameData.SharedData.CurrentPlayerType);
		Assert.Equal(40f, Morph("lianda"));
		Assert.Equal(60f, Morph("yankuan"));

		Restart();
		StartMap();
		Assert.Equal(40f, Morph("lianda"));
	}

	[Fact]
	public void AMorphItemSetsOnlyThatFeatureAndTheFaceKeepsIt()
	{
		StartRole();
		TapCategory("rolenose");
		Tap("rolenose_02");
		// A nose item sets only the nose channels, leaving lianda at 0; roleskin-like toggling
		// back to rolenose_01 sets bizigao back to 0.
		Assert.Equal(50f, Morph("bizigao"));
		Assert.Equal(20f, Morph("bizikuan"));
		Assert.Equal(0f, Morph("lianda"));
		Tap("rolenose_01");
		Assert.Equal(0f, Morph("bizigao"));

		TapCategory("rolemouth");
		Tap("rolemouth_02");
		// Forcing a face refresh and running a frame must leave the mouth morph that was set at
		// 30.
		GameFaceController.SharedController.ChanceFaceType = GameFaceController.PlayStatus.UpDate;
		Host.RunFrame();
		Assert.Equal(30f, Morph("zuibakuan"));
	}

	[Fact]
	public void ALockedItemOpensTheDressesMiniStoreOrUnlocksByARewardedAdAndBuyingUnlocksIt()
	{
		StartRole();
		Color before = Material("body").color;
		Assert.True(Icons()[2].Locked);
		Tap("roleskin_03");
		// With no ad ready, the locked skin opens the mini store for the Dresses product, and the
		// body colour does not change.
		Assert.Equal(GameStoreProductId.Dresses, Object.FindObjectsOfType<GameUIStoreProductSpriteButton>().Single().storeProductId);
		Click(GameButtonId.Store_Close);
		Assert.Equal(before, Material("body").color);

		PsdkTestControl.SetRewardedAdReady(true);
		PsdkTestControl.SetNextRewardedAdWatched(true);
		Tap("roleskin_03");
		Assert.False(Icons()[2].Locked);
		// Unlike the pet house, the reward unlock here is recorded under the plain item name.
		Assert.True(TallenorDressController.SharedController.DressItemIsRewardUnlocked("roleskin_03"));
		Tap("roleskin_03");
		Assert.Equal(new Color(0.6f, 0.42f, 0.3f, 1f), Material("body").color);

		// After PlayerPrefs are cleared and the game restarted, the item is locked again; buying
		// dresses then unlocks it.
		PlayerPrefs.DeleteAll();
		Restart();
		StartRole();
		Assert.True(Icons()[2].Locked);
		BuyDresses();
		Assert.False(Icons()[2].Locked);
	}

	[Fact]
	public void DragTurnsTheCharacterOrPlaysLookUpAndBowButNotOverTheIconStrip()
	{
		StartRole();
		Transform character = mController.SceneCharacterTrans;
		TallenorRoleIdleAnimationPlayer idle = character.GetComponent<TallenorRoleIdleAnimationPlayer>();
		Drag(40f, 0f);
		// A 40-pixel drag turns the character to -20 degrees; the same drag starting near the
		// right edge, over the icon strip, leaves the angle unchanged.
		Assert.Equal(-20f, TallenorGlobalDefs.WrapAngle(character.localEulerAngles.y), 3);
		Drag(40f, 0f, new Vector2(Screen.width - 10f, 300f));
		Assert.Equal(-20f, TallenorGlobalDefs.WrapAngle(character.localEulerAngles.y), 3);

		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, DeltaMove = new Vector2(0f, 10f) });
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = new Vector2(0f, 10f) });
		// An upward drag plays role_lookup and turns the idle player off. Ending the drag plays
		// role_relookup, and after 1.1 seconds idle is back on.
		Assert.True(character.GetComponent<Animation>().IsPlaying("role_lookup"));
		Assert.False(idle.enabled);
		FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended });
		Host.RunFrame();
		Assert.True(character.GetComponent<Animation>().IsPlaying("role_relookup"));
		Host.RunFrames(Seconds(1.1f));
		Assert.True(idle.enabled);
		// A downward drag plays role_rebow.
		Drag(0f, -10f);
		Assert.True(character.GetComponent<Animation>().IsPlaying("role_rebow"));
	}

	[Fact]
	public void NextGoesToSpaAndBackGoesToTheMap()
	{
		StartRole();
		UICamera.Click(SceneContent.FindButton(GameButtonId.Common_Next));
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameSpaSceneManager));
		Assert.Equal(GameSceneId.Spa, mController.CurSceneId);
		// Next goes to the spa scene and logs the Done event for Role.
		Assert.Contains("Done {From_Scene: Role}", PsdkAnalyticsLog.Events);

		Restart();
		StartRole();
		Host.PressKey(KeyCode.Escape);
		Assert.True(Host.RunUntil(() => mController.CurSceneManager is GameMapSceneManager));
		// Escape leads to the map, and exactly one timed end event for Role is logged.
		Assert.Single(PsdkAnalyticsLog.Events, e => e.StartsWith("timed end Role"));
	}
}
