// Stand-in for NGUI's drag-and-drop item and the few NGUI types it holds: a widget that a drag
// (the message OnDrag) lifts out of its parent onto the drag root and moves, and that the release
// puts back. Written from the game's calls (GameMakeupDragButton).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected Transform mParent;
	protected UIRoot mRoot;
	protected UIGrid mGrid;
	protected UITable mTable;
	protected UIDragScrollView mDragScrollView;
	protected UIButton mButton;
	protected Collider mCollider;
	protected Collider2D mCollider2D;
	protected int mTouchID = int.MinValue;
	protected bool mDragging;

	protected virtual void Start()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mCollider2D = GetComponent<Collider2D>();
		mButton = GetComponent<UIButton>();
		mDragScrollView = GetComponent<UIDragScrollView>();
	}

	protected virtual void Update() { }

	protected void OnPress(bool isPressed)
	{
		if (!isPressed && mDragging) OnDragDropEnd();
	}

	void OnDrag(Vector2 delta)
	{
		if (!mDragging) StartDragging();
		if (mDragging) OnDragDropMove(delta);
	}

	protected virtual void StartDragging()
	{
		mDragging = true;
		OnDragDropStart();
	}

	protected virtual void OnDragDropStart()
	{
		if (mCollider != null) mCollider.enabled = false;
		mTouchID = UICamera.currentTouchID;
		mParent = mTrans.parent;
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += (Vector3)delta;
	}

	/// <summary>Back into the parent it was lifted from, touchable again.</summary>
	protected virtual void OnDragDropEnd()
	{
		mDragging = false;
		mTouchID = int.MinValue;
		mTrans.parent = mParent;
		if (mButton != null) mButton.isEnabled = true;
		else if (mCollider != null) mCollider.enabled = true;
		else if (mCollider2D != null) mCollider2D.enabled = true;
		if (mDragScrollView != null) mDragScrollView.enabled = true;
		if (mGrid != null) mGrid.repositionNow = true;
	}
}

/// <summary>Where dragged items are held while they move.</summary>
public class UIDragDropRoot : MonoBehaviour
{
	public static Transform root;

	void OnEnable() { root = transform; }
}

public class UIRoot : MonoBehaviour { }

public class UITable : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour { }

public class UIButton : MonoBehaviour
{
	public bool isEnabled { get { return enabled; } set { enabled = value; } }
}

namespace UnityEngine
{
	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
	}
}
