/*
 * Keeps the photo scene's background as either a picture or a live camera feed, each drawn on its
 * own full-screen UITexture that CreateBackground makes under mBackgroundRootTrans. LoadImage
 * loads a preset picture by index and ShowImage puts it on screen. An album picture replaces the
 * texture and is held in mAlbumTextureData until ReleaseAlbumPicture lets it go. The camera feed
 * is a WebCamTexture that SwitchCamera swaps between back and front while RotateBackground turns
 * the picture edge-on and back. SelectNextImage and the drag handlers act only while
 * CurrBackgroundMode is ImageMode, so the mode must be set before picture browsing takes effect.
 */
using System.Collections;
using UnityEngine;

using RenreRia.GlobalCommon;

/// <summary>
/// The photo scene's background: the preset pictures in turn (previous and next, or a drag or a
/// swipe on the background), a picture from the device's album, or the live camera, back or front,
/// with the turns between them. The photo scene manager on the same object drives it.
/// </summary>
[AddComponentMenu("Game/Photo/Photo Scene Background Controller")]
public class GamePhotoSceneBgController : MonoBehaviour
{
    /// <summary>
    /// Of these values, only ImageMode and CameraMode are tested in this class.
    /// </summary>
    public enum BackgroundMode
    {
        Non,
        ImageMode,
        CameraMode,
        ModeSwitch,
    }

    #region 变量
    //背景对象与背景根节点，由照片场景管理器设置
    public GameObject sceneBackgroundObjectPrefab;
    /// <summary>
    /// Parent of both background pictures; CreateBackground also measures its distance from the
    /// main camera to size them, so it must be set before any Init method runs.
    /// </summary>
    public Transform mBackgroundRootTrans;
    //后置与前置摄像头画面的Shader
    public Shader backCameraShader;
    public Shader frontCameraShader;
    //预置背景图片
    public string[] imageResourceNames = { "Photo/photo_background_01", "Photo/photo_background_02", "Photo/photo_background_03" };
    //拖动超过屏幕宽度的这一比例时切换图片
    public float dragSwitchRatio = 0.2f;

    /// <summary>
    /// Index into imageResourceNames; SelectNextImage keeps it between 0 and Length-1 by wrapping.
    /// </summary>
    private int mImageIndex = 0;
    /// <summary>
    /// Texture shown on the image background: either a loaded preset or the album picture's
    /// texture. It outlives the picture object, so InitPreloadedImageBackground can show it again
    /// after CleanPreloadedImageBackground.
    /// </summary>
    private Texture mImageTexture;
    /// <summary>
    /// Held so the album picture can be released when another picture replaces it; null while a
    /// preset is shown.
    /// </summary>
    private TallenorTextureRefData mAlbumTextureData;
    private UITexture mImageBackground;
    private UITexture mCameraBackground;
    private WebCamTexture mWebCamTexture;
    private bool mIsFrontCamera = false;
    #endregion

    #region 接口
    public BackgroundMode CurrBackgroundMode { get; set; }

    public bool AlbumPictureIsProcessing { get; set; }

    /// <summary>
    /// True after LoadImage finds its preset texture. SetImage leaves it unchanged, and
    /// CleanImageBackground clears it.
    /// </summary>
    public bool BackgroundImageIsUpdated { get; private set; }

    /// <summary>
    /// True for the whole of a SwitchCamera run, through both half turns. CleanCameraBackground
    /// also clears it, so a stopped switch does not leave it set.
    /// </summary>
    public bool CameraIsSwitching { get; private set; }

    public Transform CurrImageBackgroundTrans
    {
        get { return mImageBackground != null ? mImageBackground.transform : null; }
    }

    public Transform CurrCameraBackgroundTrans
    {
        get { return mCameraBackground != null ? mCameraBackground.transform : null; }
    }

    /// <summary>
    /// 设备有前后两个摄像头时可以切换
    /// </summary>
    public bool CanSwitchCamera
    {
        get
        {
            // Each name is the first device facing that way in WebCamTexture.devices. A device
            // with one camera gets null for the other side and so false here.
            return !string.IsNullOrEmpty(GamePluginManager.ShareManager.BackWebCamDeviceName) &&
                !string.IsNullOrEmpty(GamePluginManager.ShareManager.ForeWebCamDeviceName);
        }
    }
    #endregion

    #region 图片背景
    public void InitFirstImageBackground()
    {
        // LoadImage only loads the texture, so the picture object must exist
        // (InitPreloadedImageBackground) before anything appears.
        mImageIndex = 0;
        LoadImage();
    }

    /// <summary>
    /// 显示已读取的图片
    /// </summary>
    public void InitPreloadedImageBackground()
    {
        // Pairs with CleanPreloadedImageBackground, which destroys this object; the texture in
        // mImageTexture survives that cleaning.
        mImageBackground = CreateBackground("Image Background");
        ShowImage();
    }

    public void CleanPreloadedImageBackground()
    {
        if (mImageBackground != null)
        {
            Destroy(mImageBackground.gameObject);
            mImageBackground = null;
        }
    }

    public void CleanImageBackground()
    {
        // Unlike CleanPreloadedImageBackground, this also drops the picture itself. A later
        // InitPreloadedImageBackground then shows no texture until an image is loaded or set.
        CleanPreloadedImageBackground();
        ReleaseAlbumPicture();
        mImageTexture = null;
        BackgroundImageIsUpdated = false;
    }

    /// <summary>
    /// 前一张或后一张预置图片，首尾相接
    /// </summary>
    public void SelectNextImage(bool pNext)
    {
        if (CurrBackgroundMode != BackgroundMode.ImageMode)
        {
            return;
        }
        // Adding Length-1 instead of subtracting 1 keeps the sum non-negative before the modulo.
        // With 3 presets, going back from index 0 gives (0+2)%3 = 2, and going forward from index
        // 2 gives (2+1)%3 = 0.
        mImageIndex = (mImageIndex + (pNext ? 1 : imageResourceNames.Length - 1)) % imageResourceNames.Length;
        // LoadImage releases any album picture first, so browsing the presets discards the album
        // choice.
        LoadImage();
        ShowImage();
    }

    /// <summary>
    /// 相册图片，未选择时保持原图片
    /// </summary>
    public void SetImage(TallenorTextureRefData pTextureData)
    {
        // A null picture (nothing chosen, or a failed load) keeps the current image and any album
        // picture already held.
        if (pTextureData == null)
        {
            return;
        }
        // The previous album picture is released before the new one is taken over.
        // BackgroundImageIsUpdated is not changed here.
        ReleaseAlbumPicture();
        mAlbumTextureData = pTextureData;
        mImageTexture = pTextureData.Texture;
        ShowImage();
    }

    private void LoadImage()
    {
        ReleaseAlbumPicture();
        // A missing resource leaves mImageTexture null and BackgroundImageIsUpdated false.
        mImageTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(imageResourceNames[mImageIndex]);
        BackgroundImageIsUpdated = mImageTexture != null;
    }

    private void ShowImage()
    {
        // Without an image object the texture is only kept for later. Once it is shown,
        // NormalizeUITextureUVRect is applied to the object for the new texture.
        if (mImageBackground != null)
        {
            mImageBackground.mainTexture = mImageTexture;
            TallenorGlobalDefs.NormalizeUITextureUVRect(mImageBackground, false);
        }
    }

    private void ReleaseAlbumPicture()
    {
        if (mAlbumTextureData != null)
        {
            mAlbumTextureData.Release();
            mAlbumTextureData = null;
        }
    }
    #endregion

    #region 摄像头背景
    /// <summary>
    /// 摄像头画面，侧立着等待SwitchCamera转入
    /// </summary>
    public void InitCameraBackground()
    {
        // 90 degrees about x turns the picture edge-on, so it stays hidden until SwitchCamera
        // turns it from this angle back to zero.
        mCameraBackground = CreateBackground("Camera Background");
        mCameraBackground.transform.localEulerAngles = Vector3.right * 90f;
    }

    public void CleanCameraBackground()
    {
        // The capture is stopped before its texture is destroyed, then the object goes, so the
        // next InitCameraBackground starts from nothing.
        if (mWebCamTexture != null)
        {
            mWebCamTexture.Stop();
            Destroy(mWebCamTexture);
            mWebCamTexture = null;
        }
        if (mCameraBackground != null)
        {
            Destroy(mCameraBackground.gameObject);
            mCameraBackground = null;
        }
        CameraIsSwitching = false;
    }

    /// <summary>
    /// 首次打开后置摄像头（没有时打开前置）并转入画面；之后在前后摄像头之间切换，画面转出再转入
    /// </summary>
    public IEnumerator SwitchCamera(float pDuration, bool pIsInit)
    {
        // The switch takes two halves of pDuration. On a switch the picture first turns from
        // face-on to edge-on, the feed changes while it is edge-on, then it turns back face-on. On
        // init InitCameraBackground has already left it edge-on, so only the second half runs;
        // InitCameraBackground must come first.
        CameraIsSwitching = true;
        Vector3 middleEulerAngle = Vector3.right * 90f;
        if (!pIsInit)
        {
            yield return RotateBackground(mCameraBackground.transform, pDuration / 2f, Vector3.zero, middleEulerAngle);
        }
        // On init the front camera is used only when there is no back camera; after that each call
        // flips between the two. A device with both cameras starts on the back one, and the next
        // switch picks the front.
        mIsFrontCamera = pIsInit ? string.IsNullOrEmpty(GamePluginManager.ShareManager.BackWebCamDeviceName) : !mIsFrontCamera;
        // The old texture is stopped and destroyed before the new one starts, so two captures
        // never run at once.
        if (mWebCamTexture != null)
        {
            mWebCamTexture.Stop();
            Destroy(mWebCamTexture);
        }
        mWebCamTexture = new WebCamTexture(mIsFrontCamera ? GamePluginManager.ShareManager.ForeWebCamDeviceName : GamePluginManager.ShareManager.BackWebCamDeviceName);
        mWebCamTexture.Play();
        mCameraBackground.mainTexture = mWebCamTexture;
        // Shader and texture change together, so the new feed never draws with the other camera's
        // shader.
        mCameraBackground.shader = mIsFrontCamera ? frontCameraShader : backCameraShader;
        yield return RotateBackground(mCameraBackground.transform, pDuration / 2f, middleEulerAngle, Vector3.zero);
        CameraIsSwitching = false;
    }

    /// <summary>
    /// 按摄像头画面的旋转与镜像摆正背景
    /// </summary>
    public void UpdateCameraBackgroundTextureDirection()
    {
        // Skips outside CameraMode, or when no feed or picture object exists yet.
        if (CurrBackgroundMode != BackgroundMode.CameraMode || mWebCamTexture == null || mCameraBackground == null)
        {
            return;
        }
        // Counter-rotates about z by the feed's reported rotation: a feed at 90 gives -90. It
        // flips vertically when the feed is mirrored.
        mCameraBackground.transform.localEulerAngles = Vector3.forward * -mWebCamTexture.videoRotationAngle;
        mCameraBackground.flip = mWebCamTexture.videoVerticallyMirrored ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
        TallenorGlobalDefs.NormalizeUITextureUVRect(mCameraBackground, false);
    }
    #endregion

    #region 背景转场
    /// <summary>
    /// 在pDuration秒内将背景从一个角度转到另一个角度
    /// </summary>
    public IEnumerator RotateBackground(Transform pTrans, float pDuration, Vector3 pFromEulerAngle, Vector3 pToEulerAngle)
    {
        // Time advances by the frame time, so the Lerp factor time/pDuration stays below 1 inside
        // the loop and the last line sets the exact end angle. With pDuration zero or less the
        // loop is skipped and the end angle applies at once.
        for (float time = 0f; time < pDuration; time += Time.deltaTime)
        {
            pTrans.localEulerAngles = Vector3.Lerp(pFromEulerAngle, pToEulerAngle, time / pDuration);
            yield return null;
        }
        pTrans.localEulerAngles = pToEulerAngle;
    }

    /// <summary>
    /// 铺满屏幕的背景对象
    /// </summary>
    private UITexture CreateBackground(string pName)
    {
        // The picture is 2x2 units, then scaled by the camera's half extents so it spans the view
        // exactly. An orthographic camera of size 5 with aspect 1.6 gives a scale of (8, 5, 1),
        // which is 16x10 units.
        GameObject go = TallenorGlobalDefs.AddChild(mBackgroundRootTrans.gameObject, sceneBackgroundObjectPrefab);
        go.name = pName;
        UITexture uiTexture = go.GetComponent<UITexture>();
        if (uiTexture == null)
        {
            uiTexture = go.AddComponent<UITexture>();
        }
        uiTexture.width = 2;
        uiTexture.height = 2;
        Camera camera = Camera.main;
        // For a perspective camera the visible half height at the root's distance d is d times
        // tan(fov/2): at d = 10 and fov = 60 that is about 5.77.
        float halfHeight = camera.orthographic ? camera.orthographicSize :
            Vector3.Distance(camera.transform.position, mBackgroundRootTrans.position) * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        go.transform.localScale = new Vector3(halfHeight * camera.aspect, halfHeight, 1f);
        return uiTexture;
    }
    #endregion

    #region 手势
    /// <summary>
    /// 图片停在原处，随后随手指移动，无需准备
    /// </summary>
    public void OnGestureStartDrag()
    {
    }

    /// <summary>
    /// 图片随手指水平移动
    /// </summary>
    public void OnGestureDraging(Vector3 pOffset)
    {
        if (CurrBackgroundMode != BackgroundMode.ImageMode || mImageBackground == null)
        {
            return;
        }
        // Only x moves, by the offset as given; OnGestureEndDrag then measures the result in
        // screen space.
        mImageBackground.transform.localPosition += Vector3.right * pOffset.x;
    }

    /// <summary>
    /// 拖动足够远时切换到该方向的下一张图片，否则图片回到原处
    /// </summary>
    public void OnGestureEndDrag()
    {
        if (CurrBackgroundMode != BackgroundMode.ImageMode || mImageBackground == null)
        {
            return;
        }
        //图片在屏幕上移动的距离
        float dragDistance = Camera.main.WorldToScreenPoint(mImageBackground.transform.position).x -
            Camera.main.WorldToScreenPoint(mBackgroundRootTrans.position).x;
        // The picture snaps back after its distance has been measured. A drag to the left
        // (negative distance) goes to the next picture, a drag to the right to the previous one.
        mImageBackground.transform.localPosition = Vector3.zero;
        // On a screen 1080 pixels wide with ratio 0.2, the picture must have moved more than 216
        // pixels.
        if (Mathf.Abs(dragDistance) > dragSwitchRatio * Screen.width)
        {
            SelectNextImage(dragDistance < 0f);
        }
    }

    /// <summary>
    /// 向左滑动到后一张图片，向右滑动到前一张
    /// </summary>
    public void OnGestureSwip(Camera pCamera, SwipeGesture pSwipeGesture)
    {
        // Any direction other than Left, up and down included, selects the previous picture, and
        // the mode check in SelectNextImage still applies.
        SelectNextImage(pSwipeGesture.Direction == FingerGestures.SwipeDirection.Left);
    }
    #endregion
}
