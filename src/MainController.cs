using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using RenreRia.SceneManagement;
using RenreRia.Downloading;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using LitJson;

// 游戏场景数据
internal class GameSceneData
{
	public GameSceneId sceneId;
	public string managerNameInResources;
	public bool isAdditive;
	
	public GameSceneData(GameSceneId pSceneId, string pManagerName, bool pIsAdditive = false)
	{
		sceneId = pSceneId;
		managerNameInResources = pManagerName;
		isAdditive = pIsAdditive;
	}
}

// 游戏转场动画数据
internal class GameTransitionData
{
	public string nameInResources;
	public string inAnimationName;
	public string idleAnimationName;
	public string outAnimationName;

	public GameTransitionData(string pName, string pInAnim, string pIdleAnim, string pOutAnim)
	{
		nameInResources = pName;
		inAnimationName = pInAnim;
		idleAnimationName = pIdleAnim;
		outAnimationName = pOutAnim;
	}
}

// 游戏主场景
[AddComponentMenu("Game/Global/Scene Manager - Main")]
public class GameMainSceneManager : GameSceneManagerBase
{
	#region 游戏设定-可配置参数
	
	// 标题场景
	// 加载背景名称
	public string backgroundResourceName = "cover_page_bg";
	#endregion
	
	// 播放状态
	private enum PlayStatus
	{
		None = 0,
		Play,
		VerifyParentalGate
	}
	
	/// <summary>
	/// Defaults to None, so clicks are ignored until PlayStart sets the status to Play.
	/// </summary>
	private PlayStatus mPlayStatus = new PlayStatus();

	// 开始按钮音效
	public AudioClip startAudio = null;

	private GameUISwitchSpriteIDButton mMusicButton = null;
	private TallenorUITransitionPlayer mStartButtonTransPlayer = null;

	#region 场景初始化
	protected override void InitSceneElementTypes ()
	{
		base.InitSceneElementTypes ();
		
		mOwnedSceneElementTypes |= SceneElementType.UI;
	}
	
	protected override void InitUI ()
	{
		base.InitUI ();
		
		// 初始化背景
		Transform backgroundTransform = GameObject.Find ("BackGround").transform;
		if (backgroundTransform != null) {
			Texture backgroundTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture> (backgroundResourceName);
			if (backgroundTexture != null) {
				backgroundTransform.GetComponent<UITexture> ().mainTexture = backgroundTexture;
				backgroundTransform.GetComponent<UITexture> ().uvRect = new Rect (0, 0, 1, 1);
				backgroundTransform.GetComponent<UITexture> ().SetDimensions (1366, 768);
			}
		}
		
		mMusicButton = mUiRootTrans.GetComponentInChildren<GameUISwitchSpriteIDButton> ();
		mMusicButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
		mMusicButton.onWidgetPressed += OnSwitchSpriteButtonPressed;
		
		// 如果开启了家长关卡，将音乐按钮整体向内添加少许空间
		if (GamePluginManager.ShareManager.IsParentalGateEnabled) {
			Vector3 pMusicPosition = mMusicButton.transform.localPosition;
			// Shrinks the distance from centre by a twentieth while keeping the side, so the
			// button moves inward. Example: x = 400 becomes 380, x = -400 becomes -380; x = 0
			// stays 0.
			float parentalGateOffsetXValue = Mathf.Abs (pMusicPosition.x) * 19f / 20f;
			if (pMusicPosition.x > 0) {
				pMusicPosition.x = parentalGateOffsetXValue;
			} else {
				pMusicPosition.x = -parentalGateOffsetXValue;
			}
			
			mMusicButton.transform.localPosition = pMusicPosition;
		}

		GameUISpriteIDButton[] spriteButtonArray = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton> ();
		foreach (GameUISpriteIDButton spriteButton in spriteButtonArray) {
			switch (spriteButton.buttonId) {
			case GameButtonId.Main_MoreGame:
			case GameButtonId.Main_Facebook:
				spriteButton.gameObject.SetActive (false);
				// Skips the handler subscription below, so hidden buttons never get click or press
				// events.
				continue;
			// Contest and music buttons are pulled inward whether or not the parental gate is
			// enabled. The music button is handled above as well, so with the gate on it moves
			// inward twice (400 to 380 to 361).
			case GameButtonId.Main_Contest:
			case GameButtonId.Common_Music:
				Vector3 pButtonPosition = spriteButton.transform.localPosition;
				float parentalGateOffsetXValue = Mathf.Abs (pButtonPosition.x) * 19f / 20f;
				if (pButtonPosition.x > 0) {
					pButtonPosition.x = parentalGateOffsetXValue;
				} else {
					pButtonPosition.x = -parentalGateOffsetXValue;
				}
				spriteButton.transform.localPosition = pButtonPosition;
				break;
			}

			if (spriteButton.buttonId == GameButtonId.Main_Start) {
				mStartButtonTransPlayer = spriteButton.GetComponent <TallenorUITransitionPlayer> ();
				if (mStartButtonTransPlayer != null) {
					// The start button stays hidden until PlayStart activates it and plays its
					// appear transition.
					mStartButtonTransPlayer.gameObject.SetActive (false);
				}
			}
			
			spriteButton.onWidgetClicked += OnSpriteButtonClicked;
			spriteButton.onWidgetPressed += OnSpriteButtonPressed;
		}

		// 隐藏主题娃娃
		// 停止角色的Idle动画循环
		TallenorDressController.SharedController.StopCharacterIdleAnimation (true);
		// 隐藏根节点
		GameMainController.SharedController.SceneCharacterRootTrans.gameObject.SetActive (false); 
	}
	
	protected override void CleanUI ()
	{
		// Handlers are removed only when the UI root exists, matching the subscriptions made in
		// InitUI.
		if (mUiRootTrans != null) {
			mMusicButton.onWidgetClicked -= OnSwitchSpriteButtonClicked;
			mMusicButton.onWidgetPressed -= OnSwitchSpriteButtonPressed;
			
			GameUISpriteIDButton[] spriteButtonArray = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton> ();
			foreach (GameUISpriteIDButton spriteButton in spriteButtonArray) {
				spriteButton.onWidgetClicked -= OnSpriteButtonClicked;
				spriteButton.onWidgetPressed -= OnSpriteButtonPressed;
			}
		}
		
		base.CleanUI ();
	}
	#endregion
	
	#region 场景属性设置
	public override void SwitchSceneSound (bool pEnabled)
	{
		base.SwitchSceneSound (pEnabled);

		mMusicButton.IsOn = pEnabled;
		// The click sound on the music button is enabled only while scene sound is off, so it does
		// not play twice when sound is on.
		mMusicButton.GetComponent<UIPlaySound> ().enabled = !pEnabled;
	}
	#endregion
	
	#region 场景展示序列
	protected override void PlayStart ()
	{
		base.PlayStart ();
		
		mPlayStatus = PlayStatus.Play;

		GameMainController.SharedController.PlayBgMusic (GameData.SharedData.BgMusicResourceName (GameBgMusicType.Spa), true);
		GamePluginManager.ShareManager.ShowMoreApps (true);
		mGameMainController.ShowOrHideAppShelf (true);
		if (mStartButtonTransPlayer != null) {
			mStartButtonTransPlayer.gameObject.SetActive (true);
			mStartButtonTransPlayer.Appear();
		}
	}
	
	protected override void PlayEnd ()
	{
		mPlayStatus = PlayStatus.None;

		// 播放声音
		if (mMainController.MusicIsOn && startAudio != null && GetComponent<AudioSource>() != null) {
			GetComponent<AudioSource>().PlayOneShot (startAudio);
		}

		base.PlayEnd ();
	}
	#endregion
	
	#region 事件处理
	// 处理返回按钮点击事件
	// 返回true，表示我们处理了这个事件
	// 返回false，表示返回按钮推出游戏
	public override bool ProcessBackEvent ()
	{
		if (base.ProcessBackEvent ()) {
			return true;
		}
		
		// Back quits the game only on the idle title screen; while the parental gate or the scene
		// exit is running, returning false leaves the back press unhandled.
		if (mPlayStatus != PlayStatus.Play) {
			return false;
		}
		
		Application.Quit ();
		return true;
	}
	
	// 处理按钮点击事件
	protected override bool ProcessButtonClick (IGameUIButtonIdentifier pButton)
	{
		// After PlayEnd sets the status to None, further clicks are ignored, so Start cannot
		// trigger the scene switch twice.
		if (mPlayStatus == PlayStatus.None) {
			return false;
		}
		
		bool handled = true;
		switch (pButton.ButtonId) {
		// 开始游戏
		case GameButtonId.Main_Start:
			// The next scene is chosen before PlayEnd, which sets the status to None, plays the
			// start sound and runs the base end sequence.
			GameMainController.SharedController.WillSwitchNextScene (GameSceneId.Map);
			TallenorAdRewardController.SharedController.ActivitiesNumberCount ("Cover_Page", new Dictionary<string, string>(){{"Clicks", "Play"}});
			PlayEnd ();
			break;
		case GameButtonId.Main_Contest:
			GamePluginManager.ShareManager.WebViewShowContest();
			break;
		case GameButtonId.Main_ForParents:
			// The status stays VerifyParentalGate until the coroutine finishes, so touches and
			// back presses are blocked while the gate is showing.
			StartCoroutine (VerifyParentalGateAndProcessAction (GamePluginManager.ShareManager.ShowForParents));
			TallenorAdRewardController.SharedController.ActivitiesNumberCount ("Cover_Page", new Dictionary<string, string>(){{"Clicks", "For_Parents"}});
			break;
		case GameButtonId.Main_Facebook:
			break;
		default:
			handled = false;
			break;
		}
		
		if (!handled) {
			handled = base.ProcessButtonClick (pButton);
		}
		
		return handled;
	}
	#endregion
	
	#region 功能及属性
	// 验证家长关卡，并处理某种操作
	private IEnumerator VerifyParentalGateAndProcessAction (Action pAction)
	{
		if (pAction == null) {
			yield break;
		}
		
		// Changing the status here makes AllowUITouch false and ProcessBackEvent return false
		// until verification ends.
		mPlayStatus = PlayStatus.VerifyParentalGate;
		
		// When the gate is disabled the check counts as passed and the action runs at once.
		bool isVerifyed = !GamePluginManager.ShareManager.IsParentalGateEnabled;
		if (!isVerifyed) {
			// Waits for the gate coroutine to finish; the callback writes the result to isVerifyed
			// before the check below reads it.
			yield return StartCoroutine (GamePluginManager.ShareManager.ShowParentalGate (delegate (bool pIsverified) {
				isVerifyed = pIsverified;
			}));
		}
		
		if (isVerifyed) {
			pAction.Invoke ();
		}
		
		// The status always returns to Play, even when verification fails, so the title screen
		// accepts input again.
		mPlayStatus = PlayStatus.Play;
	}
	
	protected override bool AllowUITouch {
		get {
			// UI touches are refused unless the screen is idle in Play, on top of any condition
			// the base class sets.
			if (mPlayStatus != PlayStatus.Play) {
				return false;
			}
			
			return base.AllowUITouch;
		}
	}
	#endregion
}
