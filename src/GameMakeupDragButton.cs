/*
 * An NGUI drag-and-drop button that, while pressed or dragged, shows a separate dragTarget sprite
 * under the touch. The sprite is tilted, rescaled and optionally given a pressed atlas, and
 * everything is restored on release. Start records the target's rotation, scale, atlas and parent,
 * and GetOriginPosition records its local position two end-of-frames later. The drag overrides
 * keep the sprite following the touch and raise onDragStart, onDragUpdate and onDragEnd. Selected
 * is set true after an allowed drag and shows selectTarget a frame later.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameMakeupDragButton : UIDragDropItem
{
    //控制target的鏡頭
    private Camera mUICamera;

    //目标是選中狀態的話打開selectTarget，反之關閉
    public UISprite selectTarget;
    public UISprite dragTarget;
    public Transform makeupPoint;
    public UIAtlas pressedAtlas;

    /// <summary>
    /// 拖动頭繩或者眼影的時候，按住之前要不要換button所用的圖片。
    /// </summary>
    public bool usePressedAtlas = true;
    public float dragScale = 1f;
    private Vector3 mOriginRotation;
    private Vector3 mOriginPosition;
    private Vector3 mOriginScale;
    private UIAtlas mOriginAtlas;
    /// <summary>
    /// Starts true so that Start's Selected = false counts as a change and hides selectTarget.
    /// </summary>
    private bool mSelected = true;
    private Transform mResetParentTrans;

    /// <summary>
    /// 用来控制当前按钮是否可以支持拖拽
    /// </summary>
    public bool AllowDrag { get; set; }

    public event System.Action<GameObject> onDragStart;

    public event System.Action<GameObject> onDragUpdate;

    public event System.Action<GameObject> onDragEnd;

    public event System.Action<GameObject, bool> onPress;

    #region 初始化
    //---------------------------------

    protected override void Start()
    {
        base.Start();
        if (dragTarget == null)
        {
            dragTarget = GetComponent<UISprite>();
        }

        // mTrans is pointed at dragTarget, so OnDragDropStart reparents that sprite rather than
        // this button.
        mTrans = dragTarget.GetComponent<Transform>();
        mOriginRotation = dragTarget.transform.localRotation.eulerAngles;
        mOriginScale = dragTarget.transform.localScale;
        mOriginAtlas = dragTarget.atlas;
        mResetParentTrans = mTrans.parent;
        Selected = false;

        //取得UICamera
        mUICamera = dragTarget.gameObject.GetComponentInParent<Camera>();
        StartCoroutine(GetOriginPosition());
    }

    IEnumerator GetOriginPosition()
    {
        // Waiting until the end of the second frame means the recorded position includes any
        // placement done in the first frames; release returns to this position.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        mOriginPosition = dragTarget.transform.localPosition;

        // Without a pressed atlas the drag sprite copies this button's sprite name, which needs a
        // UISprite on this GameObject.
        if (!usePressedAtlas)
        {
            dragTarget.spriteName = transform.GetComponent<UISprite>().spriteName;
        }
    }

    /// <summary>
    /// Takes the drag target's rotation now as the one a release puts back.
    /// </summary>
    public void updateOriginRotation()
    {
        mOriginRotation = dragTarget.transform.localRotation.eulerAngles;
    }

    #endregion
    #region 按下之前 - 按下 - 放開

    /// <summary>
    /// 按下的時候
    /// 放開的時候
    /// </summary>
    protected void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);

        if (!AllowDrag)
            return;

        // Listeners hear both press and release, and only when AllowDrag is true.
        if (onPress != null)
            onPress(gameObject, isPressed);

        if (isPressed)
        {
            //换成按下的图片
            if (usePressedAtlas)
            {
                dragTarget.atlas = pressedAtlas;
                dragTarget.MakePixelPerfect();
            }

            //隠藏SelectTarget
            selectTarget.gameObject.SetActive(false);

            //拖拽角度
            dragTarget.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 45));
            //拖拽缩放
            dragTarget.transform.localScale = mOriginScale * dragScale;

            //1 拖拽位置
            Vector3 pos = (Vector3)UICamera.currentTouch.pos;
            // The touch's screen position becomes a world position through the UI camera.
            // TransformPoint(0, 50, 0) then shifts the sprite 50 local units, times its scale,
            // along its own up axis. After the 45 degree tilt that direction points up-left, so
            // the sprite sits beside the finger.
            dragTarget.transform.position = mUICamera.ScreenToWorldPoint(pos);//現在設備上的position
            dragTarget.transform.position = dragTarget.transform.TransformPoint(0, 50, 0);
        }
        else
        {
            //如果按下的图片和拖拽的图片不是同一个图片-返回原来的图片
            if (usePressedAtlas)
            {
                // Release restores the atlas, rotation, scale and recorded position regardless of
                // where the drag ended, so the sprite snaps back.
                dragTarget.atlas = mOriginAtlas;
                dragTarget.MakePixelPerfect();
            }

            //返回原始角度
            dragTarget.transform.localRotation = Quaternion.Euler(mOriginRotation);
            //返回原始缩放
            dragTarget.transform.localScale = mOriginScale;
            //返回原始位置
            dragTarget.transform.localPosition = mOriginPosition;
            // The press hid selectTarget; a tool still selected shows it again.
            selectTarget.gameObject.SetActive(mSelected);
        }
    }

    #endregion
    #region Unity自带的方法 - Update

    protected override void Update()
    {
        base.Update();
    }

    #endregion
    #region 开始拖拽 - 拖拽方法

    protected override void StartDragging()
    {
        // onDragStart fires before the AllowDrag check, so listeners hear a start even when the
        // base drag is skipped.
        if (onDragStart != null)
            onDragStart(gameObject);

        if (!AllowDrag)
            return;

        base.StartDragging();
    }

    /// <summary>
    /// Replaces the base start without calling it: it records the touch, parent, root, grid and
    /// table, then moves dragTarget under UIDragDropRoot.root when one exists.
    /// </summary>
    protected override void OnDragDropStart()
    {
        if (mDragScrollView != null)
            mDragScrollView.enabled = false;

        // If we have a collider, disable it so that it doesn't hit other objects
        if (mButton != null)
            mButton.isEnabled = false;
        else if (mCollider != null)
            mCollider.enabled = false;
        else if (mCollider2D != null)
            mCollider2D.enabled = false;

        mTouchID = UICamera.currentTouchID;
        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);
        mGrid = NGUITools.FindInParents<UIGrid>(mParent);
        mTable = NGUITools.FindInParents<UITable>(mParent);

        if (UIDragDropRoot.root != null)
            mTrans.parent = UIDragDropRoot.root;

        // Deactivating and reactivating reruns the moved object's disable and enable callbacks
        // after the reparent.
        mTrans.gameObject.SetActive(false);
        mTrans.gameObject.SetActive(true);
    }

    /// <summary>
    /// 拖拽移动的时候，让拖拽目标跟随触摸点
    /// </summary>
    protected override void OnDragDropMove(Vector2 delta)
    {
        // The target follows the touch with the same offset as on press even when AllowDrag is
        // false; only the event is gated.
        Vector3 pos = (Vector3)UICamera.currentTouch.pos;
        dragTarget.transform.position = mUICamera.ScreenToWorldPoint(pos);//現在設備上的position
        dragTarget.transform.position = dragTarget.transform.TransformPoint(0, 50, 0);

        if (!AllowDrag)
            return;
        if (onDragUpdate != null)
            onDragUpdate(gameObject);
    }

    /// <summary>
    /// 拖拽结束后的回调
    /// </summary>
    protected override void OnDragDropEnd()
    {
        // Selected becomes true only after allowed drags, and only after the base end handling has
        // run.
        base.OnDragDropEnd();

        if (!AllowDrag)
            return;

        if (onDragEnd != null)
            onDragEnd(gameObject);

        Selected = true;
    }

    #endregion
    //外部獲取selected
    public bool Selected
    {
        set
        {
            //外部重复赋值时不处理
            if (mSelected == value)
                return;

            mSelected = value;

            StartCoroutine(UpdateActiveState());
        }
    }

    IEnumerator UpdateActiveState()
    {
        //等一帧
        yield return new WaitForEndOfFrame();

        //如果是选中 则显示selectTarget，否则隐藏
        selectTarget.gameObject.SetActive(mSelected);
    }
}
