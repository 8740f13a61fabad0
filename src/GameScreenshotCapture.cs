using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A photo of the screen: waits while the caller delays the shot, captures the screen, shows the
/// photo as a preview while it is saved to the album, then closes after a while or at the back
/// key, reports that it finished and destroys itself.
/// </summary>
[AddComponentMenu("Game/Common/Screenshot Capture")]
public class GameScreenshotCapture : MonoBehaviour
{
    //为true时推迟拍照，直到调用者将其置为false
    public bool delayShotCapture = false;
    //照片预览
    public GameUIPopupPhotoContent photoContent;
    //预览显示的时间
    public float previewDuration = 2f;

    public event Action onScreenshotProcessFinished;

    private bool mPreviewIsClosed = false;

    void Start()
    {
        photoContent.gameObject.SetActive(false);
        StartCoroutine(ProcessScreenshot());
    }

    private IEnumerator ProcessScreenshot()
    {
        while (delayShotCapture)
        {
            yield return null;
        }
        //等到画面绘制完成后截屏
        yield return new WaitForEndOfFrame();
        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();

        photoContent.gameObject.SetActive(true);
        photoContent.TextureContent = screenshot;
        yield return StartCoroutine(GamePluginManager.ShareManager.SavePhotoToAlbum(screenshot));

        float closeTime = Time.time + previewDuration;
        while (!mPreviewIsClosed && Time.time < closeTime)
        {
            yield return null;
        }
        if (onScreenshotProcessFinished != null)
        {
            onScreenshotProcessFinished();
        }
        Destroy(screenshot);
        Destroy(gameObject);
    }

    /// <summary>
    /// 返回键提前关闭预览
    /// </summary>
    public void ProcessBackEvent()
    {
        mPreviewIsClosed = true;
    }
}
