/*
 * Wraps device and ad-service calls in a single instance, reached through ShareManager, that
 * survives scene loads. The coroutines poll until the platform call finishes, then report through
 * a callback (ShowParentalGate, PhotoAlbumPickImage) or through a flag callers can watch
 * (IsSavingToAlbum). The photo background reads the camera name properties to choose and switch
 * cameras.
 */
using System;
using System.Collections;
using UnityEngine;
using TabTale.Plugins.PSDK;
using RenreRia.GlobalCommon;

/// <summary>
/// The device's and the ad service's features that the scenes call: the parental gate, the For
/// Parents and contest pages, the more-apps button, the native alert,
/// the photo album and the cameras.
/// </summary>
public class GamePluginManager : MonoBehaviour
{
	// 家长关卡
	public bool parentalGateEnabled = true;
	// 家长页面与比赛页面
	public string forParentsUrl = "for_parents";
	public string contestUrl = "contest";

	/// <summary>
	/// Set in Awake, so ShareManager is null until this object has woken; a later instance takes
	/// over as the shared one.
	/// </summary>
	private static GamePluginManager mShareManager;

	public static GamePluginManager ShareManager
	{
		get { return mShareManager; }
	}

	void Awake()
	{
		mShareManager = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool IsParentalGateEnabled
	{
		get { return parentalGateEnabled; }
	}

	// 显示家长关卡，结束后回报是否通过
	public IEnumerator ShowParentalGate(Action<bool> pResultAction)
	{
		// The result starts false, so a gate that fails to show counts as not passed. Otherwise
		// the coroutine waits a frame at a time until the gate closes, then reads its result.
		IPsdkParentalGate parentalGate = PSDKMgr.Instance.GetParentalGateService();
		bool passed = false;
		if (parentalGate.Show()) {
			while (parentalGate.IsShowing) {
				yield return null;
			}
			passed = parentalGate.Passed;
		}
		pResultAction(passed);
	}

	public void ShowForParents()
	{
		DeviceWebView.Show(forParentsUrl);
	}

	public void WebViewShowContest()
	{
		DeviceWebView.Show(contestUrl);
	}

	// 更多游戏按钮，由广告服务显示
	public void ShowMoreApps(bool pShow)
	{
		IPsdkLocationManagerService locationManager = PSDKMgr.Instance.GetLocationManagerService();
		// With pShow false nothing happens. The location is shown only once it reports ready.
		if (pShow && locationManager.IsLocationReady("moreApps")) {
			locationManager.Show("moreApps");
		}
	}

	// 地图场景的拖动与缩放
	public bool mapSceneAllowGesture = true;

	public bool MapSceneAllowGesture
	{
		get { return mapSceneAllowGesture; }
	}

	// 玩家久未操作时，登记一条唤回玩家的本地通知（同一条通知再次登记时替换前一条）
	public string notificationMessage = "txt_notification_come_back";
	/// <summary>
	/// 24 x 60 x 60 = 86400 seconds, one day.
	/// </summary>
	public float notificationDelay = 24 * 60 * 60;

	public void RegisterNotification()
	{
		DeviceLocalNotification.Schedule(notificationMessage, notificationDelay);
	}

	#region 提示框、相册与摄像头
	// 显示系统提示框，按下按钮后结束
	public IEnumerator AlertViewShow(string pTitle, string pMessage, string pButton)
	{
		DeviceAlertView.Show(pTitle, pMessage, pButton);
		yield break;
	}

	// 从系统相册选择图片，结束后回报图片，未选择时回报null
	public IEnumerator PhotoAlbumPickImage(Vector2 pAnchorPos, Action<TallenorTextureRefData> pPickedAction)
	{
		// An empty or null path means no picture was chosen, and the callback gets null at once.
		string imagePath = DevicePhotoAlbum.PickImage(pAnchorPos);
		if (string.IsNullOrEmpty(imagePath)) {
			pPickedAction(null);
			yield break;
		}
		// The file is loaded through WWW with the platform's local-path prefix. A load error also
		// reports null, so callers handle a failure the same way as a cancel.
		WWW www = new WWW(TallenorPlatformSpecialSettings.LocalPathProtocalHeader + imagePath);
		yield return www;
		pPickedAction(string.IsNullOrEmpty(www.error) ? new TallenorTextureRefData(www.texture) : null);
	}

	private bool mIsSavingToAlbum = false;

	public bool IsSavingToAlbum
	{
		get { return mIsSavingToAlbum; }
	}

	// 将照片保存到系统相册
	public IEnumerator SavePhotoToAlbum(Texture2D pPhoto)
	{
		// The flag stays true from the start of the save until the task completes, failed or not,
		// because only IsCompleted is polled.
		mIsSavingToAlbum = true;
		System.Threading.Tasks.Task saving = DevicePhotoAlbum.SavePhoto(pPhoto.EncodeToPNG());
		while (!saving.IsCompleted) {
			yield return null;
		}
		mIsSavingToAlbum = false;
	}

	// 后置与前置摄像头的名称，没有时为null
	public string BackWebCamDeviceName
	{
		get { return WebCamDeviceName(false); }
	}

	public string ForeWebCamDeviceName
	{
		get { return WebCamDeviceName(true); }
	}

	private string WebCamDeviceName(bool pIsFrontFacing)
	{
		// Returns the first device facing the requested way, or null when none does.
		foreach (WebCamDevice device in WebCamTexture.devices) {
			if (device.isFrontFacing == pIsFrontFacing) {
				return device.name;
			}
		}
		return null;
	}
	#endregion
}
