/*
 * Drives the photo scene by clicking its buttons and raising swipes, taps, drags and pinches. It
 * then checks the background picture, the camera mode, the characters shown, the effects and the
 * saved screenshot. StartPhoto opens the photo scene in GameData, leaves the title and enters from
 * the map. EnterFromMap stores the scene's background controller in mBackground, and Picture and
 * CameraPicture read it, so EnterFromMap must run before either of them. Every gesture goes
 * through Raise, which runs one frame after each event, so each phase of a drag or pinch is
 * handled before the next phase is sent.
 */
using System.IO;
using System.Linq;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;

public class PhotoTests : EngineTest
{
	/// <summary>
	/// Set on each entry by EnterFromMap, because the controller belongs to the scene manager that
	/// the entry creates.
	/// </summary>
	GamePhotoSceneBgController mBackground;

	void StartPhoto()
	{
		// The photo scene is released for entry in GameData before the title is left.
		GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.Photo }, true);
		LeaveTheTitle();
		EnterFromMap();
	}

	/// <summary>Once the map has come, into the photo scene until its preset picture shows.</summary>
	void EnterFromMap()
	{
		WaitForMap();
		EnterScene<GamePhotoSceneManager>(GameButtonId.Map_Photo, pSwitchFinished: true);
		mBackground = mController.CurSceneManager.GetComponent<GamePhotoSceneBgController>();
		// Image mode being reached means the first preset picture is showing.
		Assert.True(Host.RunUntil(() => mBackground.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.ImageMode));
	}

	static void Raise(Gesture pGesture)
	{
		FingerGestures.Raise(pGesture);
		Host.RunFrame();
	}

	/// <summary>A continuous gesture from one point: started there, moved by pMove, ended.</summary>
	static void Drag(Vector2 pFrom, Vector2 pMove, int pFingers = 1)
	{
		// StartPosition stays at the origin through every phase while Position moves; the
		// two-finger form is used to turn a character.
		Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = pFrom, StartPosition = pFrom, Fingers = pFingers });
		Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = pFrom + pMove, StartPosition = pFrom, DeltaMove = pMove, Fingers = pFingers });
		Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = pFrom + pMove, StartPosition = pFrom, Fingers = pFingers });
	}

	static void Pinch(Vector2 pAt, float pDelta)
	{
		Raise(new PinchGesture { Phase = ContinuousGesturePhase.Started, Position = pAt });
		Raise(new PinchGesture { Phase = ContinuousGesturePhase.Updated, Position = pAt, Delta = pDelta });
		Raise(new PinchGesture { Phase = ContinuousGesturePhase.Ended, Position = pAt });
	}

	/// <summary>Where the middle of the object's collider shows on the screen.</summary>
	static Vector2 ScreenOf(Transform pTrans)
	{
		CapsuleCollider collider = pTrans.GetComponent<CapsuleCollider>();
		// Throws if the object has no CapsuleCollider; the collider's local centre goes to world
		// space and then to the screen, and the implicit Vector2 conversion drops the depth.
		return Camera.main.WorldToScreenPoint(pTrans.TransformPoint(collider.center));
	}

	/// <summary>
	/// Used as a screen point on the background away from the characters: swipes and drags that
	/// start here change the picture.
	/// </summary>
	static readonly Vector2 BackgroundPoint = new Vector2(100f, 100f);

	string Picture()
	{
		// Preset pictures are named by their texture, such as photo_background_01.
		return mBackground.CurrImageBackgroundTrans.GetComponent<UITexture>().mainTexture.name;
	}

	static bool Shows(GameButtonId pId)
	{
		return SceneContent.FindButton(pId) != null;
	}

	Transform Groom()
	{
		// The groom is found by name as a sibling under the bride's parent; Find gives null if it
		// is missing.
		return mController.SceneCharacterTrans.parent.Find("Prince");
	}

	static string PlayingClip(Animation pAnimation)
	{
		// Gives the name of the first clip the Animation is playing, or null when none is.
		return pAnimation.Cast<AnimationState>().Where(s => pAnimation.IsPlaying(s.name)).Select(s => s.name).FirstOrDefault();
	}

	[Fact]
	public void PreviousAndNextButtonsAndSwipesOnTheBackgroundChangeThePresetPictureInTurn()
	{
		StartPhoto();
		Assert.Equal("photo_background_01", Picture());
		Click(GameButtonId.Photo_ImageNext);
		Assert.Equal("photo_background_02", Picture());
		Click(GameButtonId.Photo_ImagePrev);
		Click(GameButtonId.Photo_ImagePrev);
		// The buttons wrap around: 01, Next gives 02, Prev gives 01, and Prev again gives the last
		// preset, 03.
		Assert.Equal("photo_background_03", Picture());

		Raise(new SwipeGesture { StartPosition = BackgroundPoint, Direction = FingerGestures.SwipeDirection.Left });
		// A left swipe acts as Next, wrapping 03 to 01, and a right swipe acts as Prev, going back
		// to 03.
		Assert.Equal("photo_background_01", Picture());
		Raise(new SwipeGesture { StartPosition = BackgroundPoint, Direction = FingerGestures.SwipeDirection.Right });
		Assert.Equal("photo_background_03", Picture());
		// A swipe that starts on the character leaves the picture.
		Raise(new SwipeGesture { StartPosition = ScreenOf(mController.SceneCharacterRootTrans), Direction = FingerGestures.SwipeDirection.Left });
		Assert.Equal("photo_background_03", Picture());
	}

	[Fact]
	public void DraggingTheBackgroundFarEnoughTurnsThePictureAndHidesTheTipForGood()
	{
		StartPhoto();
		GameObject tip = GameObject.FindWithTag("Tips_MoveBackground");
		Drag(BackgroundPoint, new Vector2(-100f, 0f));
		// A 100-pixel drag is too short: the picture stays and snaps back to its resting position,
		// while 400 pixels changes it.
		Assert.Equal("photo_background_01", Picture());
		Assert.Equal(Vector3.zero, mBackground.CurrImageBackgroundTrans.localPosition);
		Drag(BackgroundPoint, new Vector2(-400f, 0f));
		Assert.Equal("photo_background_02", Picture());
		Drag(BackgroundPoint, new Vector2(400f, 0f));
		Assert.Equal("photo_background_01", Picture());
		Assert.False(tip.activeSelf);
		// The tip's hidden state is saved in PlayerPrefs as 1, which is why it stays hidden later.
		Assert.Equal(1, PlayerPrefs.GetInt("moveBackgroundTip"));
	}

	WebCamTexture CameraPicture()
	{
		// The cast throws when the camera background shows no WebCamTexture.
		return (WebCamTexture)mBackground.CurrCameraBackgroundTrans.GetComponent<UITexture>().mainTexture;
	}

	[Fact]
	public void ModeSwitchTurnsToTheBackCameraTheCameraSwitchToTheFrontAndModeSwitchBackToThePicture()
	{
		// Two devices are listed, back first; only the second is marked true, and the test checks
		// that it is the front camera.
		WebCamTexture.SetDevices(new WebCamDevice("Back Camera", false), new WebCamDevice("Front Camera", true));
		StartPhoto();
		// The picture is moved to 02 first, so the return to image mode can show that the chosen
		// picture was kept.
		Click(GameButtonId.Photo_ImageNext);
		Click(GameButtonId.Photo_ModeSwitch);
		Assert.True(Host.RunUntil(() => mBackground.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.CameraMode));
		// In camera mode the image background is removed and the album button gives way to the
		// camera switch button.
		Assert.Null(mBackground.CurrImageBackgroundTrans);
		Assert.Equal("Back Camera", CameraPicture().deviceName);
		Assert.True(CameraPicture().isPlaying);
		Assert.False(Shows(GameButtonId.Photo_ImageAlbum));
		Assert.True(Shows(GameButtonId.Photo_CameraSwitch));

		Click(GameButtonId.Photo_CameraSwitch);
		Assert.True(Host.RunUntil(() => !mBackground.CameraIsSwitching));
		Assert.Equal("Front Camera", CameraPicture().deviceName);
		// After switching to the front camera, the camera background uses the mirrored shader.
		Assert.Equal("Camera/Front Mirrored", mBackground.CurrCameraBackgroundTrans.GetComponent<UITexture>().shader.name);

		Click(GameButtonId.Photo_ModeSwitch);
		Assert.True(Host.RunUntil(() => mBackground.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.ImageMode));
		Assert.Null(mBackground.CurrCameraBackgroundTrans);
		Assert.Equal("photo_background_02", Picture());
		Assert.True(Shows(GameButtonId.Photo_ImageAlbum));
		Assert.False(Shows(GameButtonId.Photo_CameraSwitch));
	}

	[Fact]
	public void WithNoCameraTheAlertShowsAndThePictureStaysAndWithOneCameraItCannotBeSwitched()
	{
		StartPhoto();
		// No devices have been listed in this test, so the mode switch shows the alert within 2.5
		// seconds and the scene stays on the first picture.
		Click(GameButtonId.Photo_ModeSwitch);
		Host.RunFrames(Seconds(2.5f));
		Assert.Equal(new[] { "The camera is not available." }, DeviceAlertView.ShownMessages);
		Assert.Equal(GamePhotoSceneBgController.BackgroundMode.ImageMode, mBackground.CurrBackgroundMode);
		Assert.Equal("photo_background_01", Picture());

		WebCamTexture.SetDevices(new WebCamDevice("Front Camera", true));
		Click(GameButtonId.Photo_ModeSwitch);
		Assert.True(Host.RunUntil(() => mBackground.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.CameraMode));
		Assert.Equal("Front Camera", CameraPicture().deviceName);
		// With only one camera, even a front one, there is nothing to switch to, so no switch
		// button is shown.
		Assert.False(Shows(GameButtonId.Photo_CameraSwitch));
	}

	[Fact]
	public void AnAlbumPictureBecomesTheBackgroundAndAClosedPickerKeepsTheOneThere()
	{
		StartPhoto();
		string file = Path.Combine(Path.GetTempPath(), "photo_album_picture.png");
		// A 30 by 20 PNG is written to the temp folder so the picked picture can be told apart
		// from the presets by its width.
		File.WriteAllBytes(file, new Texture2D(30, 20).EncodeToPNG());
		DevicePhotoAlbum.PickedImagePath = file;
		Click(GameButtonId.Photo_ImageAlbum);
		Host.RunFrame();
		Assert.Equal(30, mBackground.CurrImageBackgroundTrans.GetComponent<UITexture>().mainTexture.width);

		// A null path acts like a picker closed without a choice: the album picture stays.
		DevicePhotoAlbum.PickedImagePath = null;
		Click(GameButtonId.Photo_ImageAlbum);
		Host.RunFrame();
		Assert.Equal(30, mBackground.CurrImageBackgroundTrans.GetComponent<UITexture>().mainTexture.width);
		// The scene takes touch again: the next preset picture comes.
		Click(GameButtonId.Photo_ImageNext);
		Assert.Equal("photo_background_02", Picture());
	}

	[Fact]
	public void SingleToDoubleShowsTheGroomThenGroomAndPetThenTheBrideAlone()
	{
		StartPhoto();
		Transform pet = GamePetController.ShareController.CurPetRootTrans;
		UISprite sprite = SceneContent.FindButton(GameButtonId.Photo_SingleToDouble).GetComponent<UISprite>();
		Assert.False(Groom().gameObject.activeSelf);
		Assert.False(pet.gameObject.activeSelf);

		// The cycle is bride alone, then bride with groom, then bride, groom and pet, then bride
		// alone again. The sprite names the state the next click gives, so after the first click
		// it reads double_pet.
		Click(GameButtonId.Photo_SingleToDouble);
		Assert.True(Groom().gameObject.activeSelf);
		Assert.False(pet.gameObject.activeSelf);
		Assert.Equal("double_pet", sprite.spriteName);
		Host.RunFrames(5);
		Assert.NotNull(PlayingClip(Groom().GetComponent<Animation>()));
		// After five frames the groom plays the same clip as the bride.
		Assert.Equal(PlayingClip(mController.SceneCharacterTrans.GetComponent<Animation>()), PlayingClip(Groom().GetComponent<Animation>()));

		Click(GameButtonId.Photo_SingleToDouble);
		Assert.True(Groom().gameObject.activeSelf);
		Assert.True(pet.gameObject.activeSelf);
		Assert.Equal("single", sprite.spriteName);

		Click(GameButtonId.Photo_SingleToDouble);
		Assert.False(Groom().gameObject.activeSelf);
		Assert.False(pet.gameObject.activeSelf);
		Assert.Equal("double", sprite.spriteName);
	}

	[Fact]
	public void SnowEffectsNeverPlayTheSameTwiceInARowAndTheEffectButtonShowsTheSuitThenEachItem()
	{
		StartPhoto();
		ParticleSystem[] snows = mController.SceneRootTrans.GetComponentsInChildren<ParticleSystem>().Where(p => p.name.StartsWith("photo_effect")).ToArray();
		Assert.Equal(3, snows.Length);
		ParticleSystem last = null;
		for (int i = 0; i < 8; i++)
		{
			// Each click plays exactly one of the three snow systems and never the one played
			// last, checked over eight clicks.
			Click(GameButtonId.Photo_Effect);
			ParticleSystem playing = snows.Single(p => p.isPlaying);
			Assert.NotSame(last, playing);
			last = playing;
			// Stopping the system leaves only the next click's system playing, so Single does not
			// find two.
			playing.Stop();
		}

		// The first effect click plays the suit effect on the bride; the second plays an effect on
		// every dressed item's renderer.
		Click(GameButtonId.Common_Effect);
		Assert.True(mController.SceneCharacterTrans.Find("photo_suit_effect").GetComponent<ParticleSystem>().isPlaying);
		Click(GameButtonId.Common_Effect);
		var dressed = TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.Values;
		Assert.NotEmpty(dressed);
		Assert.All(dressed, r => Assert.True(r.transform.Find("photo_dressed_effect").GetComponent<ParticleSystem>().isPlaying));
	}

	[Fact]
	public void ShootBlocksTouchUntilTheScreenIsSavedToTheAlbumAsAPngOfTheScreensSize()
	{
		StartPhoto();
		Click(GameButtonId.Common_Shoot);
		Assert.NotNull(Object.FindObjectOfType(typeof(GameScreenshotCapture)));
		// While the capture exists, touch is blocked: neither the Next button nor a swipe changes
		// the picture from 01.
		Click(GameButtonId.Photo_ImageNext);
		Raise(new SwipeGesture { StartPosition = BackgroundPoint, Direction = FingerGestures.SwipeDirection.Left });
		Assert.Equal("photo_background_01", Picture());

		// Waits until one photo has been saved and the plugin manager reports that saving is
		// finished.
		Assert.True(Host.RunUntil(() => DevicePhotoAlbum.SavedPhotos.Count == 1 && !GamePluginManager.ShareManager.IsSavingToAlbum));
		// LoadImage resizes the texture to the PNG's own size, so the starting 2 by 2 size does
		// not matter.
		Texture2D photo = new Texture2D(2, 2);
		photo.LoadImage(File.ReadAllBytes(DevicePhotoAlbum.SavedPhotos[0]));
		Assert.Equal(new[] { Screen.width, Screen.height }, new[] { photo.width, photo.height });
		// The back key closes the preview, and the scene stays.
		Host.PressKey(KeyCode.Escape);
		Host.RunFrames(2);
		Assert.Null(Object.FindObjectOfType(typeof(GameScreenshotCapture)));
		Assert.IsType<GamePhotoSceneManager>(mController.CurSceneManager);
		Click(GameButtonId.Photo_ImageNext);
		Assert.Equal("photo_background_02", Picture());
	}

	[Fact]
	public void GesturesMoveScaleAndTurnTheBrideAndThePetWithinLimits()
	{
		StartPhoto();
		Transform bride = mController.SceneCharacterRootTrans;
		// A tap on the background shows the focus effect, and within 0.6 seconds it is no longer
		// active or found by tag.
		Raise(new TapGesture { Position = BackgroundPoint });
		Assert.True(GameObject.FindWithTag("Photo_Focus_Effect").activeSelf);
		Host.RunFrames(Seconds(0.6f));
		Assert.Null(GameObject.FindWithTag("Photo_Focus_Effect"));

		Vector2 before = ScreenOf(bride);
		Drag(before, new Vector2(150f, 30f));
		// A one-finger drag moves the bride on screen by exactly the drag.
		Assert.Equal(before + new Vector2(150f, 30f), ScreenOf(bride));
		float x = bride.position.x;
		// A pinch of +100 scales the bride to 10 without moving her x position, and a pinch of
		// -100 brings her back to 5.
		Pinch(ScreenOf(bride), 100f);
		Assert.Equal(10f, bride.localScale.x, 3);
		Assert.Equal(x, bride.position.x, 3);
		Pinch(ScreenOf(bride), -100f);
		Assert.Equal(5f, bride.localScale.x, 3);
		Drag(ScreenOf(bride), new Vector2(40f, 0f), 2);
		// A two-finger drag of 40 pixels turns the bride's parent to -20 degrees, compared to
		// whole degrees.
		Assert.Equal(-20f, TallenorGlobalDefs.WrapAngle(mController.SceneCharacterTrans.parent.localEulerAngles.y), 0);

		// Two clicks reach the state with the pet shown, so the pet can be dragged and pinched.
		Click(GameButtonId.Photo_SingleToDouble);
		Click(GameButtonId.Photo_SingleToDouble);
		Transform pet = GamePetController.ShareController.CurPetRootTrans;
		Vector2 petAt = ScreenOf(pet);
		Drag(petAt, new Vector2(-60f, 0f));
		Assert.Equal(petAt + new Vector2(-60f, 0f), ScreenOf(pet));
		Pinch(ScreenOf(pet), 200f);
		Assert.Equal(2.5f, pet.localScale.x, 3);
		// Pinching the pet to 2.5 leaves the bride at 5, so only the touched character scales.
		Assert.Equal(5f, bride.localScale.x, 3);
	}

	[Fact]
	public void BackGoesToTheMapAndNextToTheDance()
	{
		StartPhoto();
		// Back leaves for the map, and EnterFromMap waits for the map before entering the scene
		// again.
		Back();
		EnterFromMap();
		Click(GameButtonId.Common_Next);
		// Next goes to the dance scene with GroomDress as the current scene id.
		Assert.True(Host.RunUntil(() => mController.CurSceneId == GameSceneId.GroomDress && mController.CurSceneManager is GameDanceSceneManager));
	}
}
