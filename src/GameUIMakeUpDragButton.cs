/*
 * Drags a prop icon with the touch and then tweens it back to where it started. Init records the
 * icon's local position, scale and rotation. While the icon is pressed, OnPressItem swaps in the
 * target scale and rotation and puts the icon under the touch; on release it restores all three.
 * OnDragItemStart raises the dragging flag, OnDragItemUpdate moves the icon only while that flag
 * is set, and OnDragItemEnd starts a coroutine that returns the icon and then calls
 * onDragEndFinished. mAllowDrag gates the drag handlers and StopDrag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameUIMakeUpDragButton : MonoBehaviour {
	
	/// <summary>
	/// Init deactivates the icon when the status is Hidden; None leaves it as it is.
	/// </summary>
	public enum PropPressStatus
	{
		None,
		Hidden,

	}
	
	public delegate void VoidDelegate();

	public UISprite propIcon;

	public GameObject pointObj;

	/// <summary>
	/// Local position captured in Init; release, drag end and StopDrag all return the icon here.
	/// </summary>
	public Vector3 mOriginPos;

	public Vector3 mOriginLocalScale;
	public Vector3 targetLocalScale;

	public Vector3 mOriginLocalRotation; 
	public Vector3 targetLocalRotation; 
		
	private SpaItemPropModel mButtonData;
		
	private Camera mUICamera;
	private Vector3 mIconOriginPosition;
	
		
	private bool mIsDraging;
	private bool mDragIsBreaked;
	
	private bool mAllowDrag = true;
	
	public VoidDelegate onDragEndFinished;
	
	public PropPressStatus PropStatus;
	
	void Start()
	{
		Init();
	}
	
	// Update is called once per frame
	void Update () 
	{
	    
	}
	

	
	protected virtual void Init()
	{
		// Init looks for a camera in the parents only if none was assigned, so a camera set
		// through ObjectCamera before Start is kept.
		if(mUICamera == null)
		{
			mUICamera = this.gameObject.GetComponentInParent<Camera>();
		}
		
		if(propIcon != null)
		{
			mOriginLocalRotation = propIcon.transform.localEulerAngles;
			
			mOriginLocalScale = propIcon.transform.localScale;
			
			mOriginPos = propIcon.transform.localPosition;

			if(PropStatus == PropPressStatus.Hidden)
			{
				propIcon.gameObject.SetActive(false);
			}
		}
		
	}
	

	
	public virtual void OnPressItem(GameObject go, bool isPressed) 
	{
		if(isPressed)
		{
			mDragPositionOffset = Vector2.zero;
			
			propIcon.transform.localScale = targetLocalScale;
			propIcon.transform.localEulerAngles = targetLocalRotation;
			
			// The touch's screen position goes through the UI camera into world space, so the icon
			// jumps under the finger.
			propIcon.transform.position = mUICamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		}
		else
		{
			// Release restores the scale, rotation and position that Init captured.
			propIcon.transform.localScale = mOriginLocalScale;
			propIcon.transform.localEulerAngles = mOriginLocalRotation;

			propIcon.transform.localPosition = mOriginPos;
		}
	}

	/// <summary>
	/// Reset to zero on every press and added to the clamped touch position on each drag update.
	/// </summary>
	private Vector2 mDragPositionOffset;

	public Vector3 vecOffset;
	
	public virtual void OnDragItemStart(GameObject go)
	{
		if(!mAllowDrag)
		{
			return;
		}
			
		mIsDraging = true;
		
		mDragIsBreaked = false;
	}

	public virtual void OnDragItemUpdate(GameObject go, Vector2 delta)
	{	
		if(!mAllowDrag)
		{
			return;
		}
		
		// Updates that arrive before OnDragItemStart, or after the reset coroutine or StopDrag
		// clears the flag, are ignored.
		if(mIsDraging == false)
		{
			return;
		}
		
		Vector3 touchPos = UICamera.currentTouch.pos;
		
		// The touch is clamped to the lower-left region of the screen before conversion (see
		// LimitRange).
		Vector2 clampedPos = LimitRange(new Vector2(touchPos.x,touchPos.y));
		
		//移动点击到的icon
		propIcon.transform.position = mUICamera.ScreenToWorldPoint(mDragPositionOffset + clampedPos);
	}
	
	public virtual void OnDragItemEnd(GameObject go)
	{
		if(!mAllowDrag)
		{
			return;
		}
		
		// The reset runs in a coroutine so the flags can be cleared and the tween waited on.
		StartCoroutine(ResetDragIconPosition(go));
	}	


	protected virtual void InitTarget()
	{
		UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
	}
	
	public UISprite IconSprite 
	{
		get 
		{
			return null;
		}
	}
	
	public UIAtlas ItemUiAtlas 
	{
		get 
		{
			return IconSprite.atlas; 
		}
		set 
		{
			if (IconSprite != null && IconSprite.atlas != value) 
			{
				IconSprite.atlas = value;
			}
		}
	}
	
	public SpaItemPropModel ItemData 
	{
		get { return mButtonData;}
		set { mButtonData = value;}
	}
	
	public Camera ObjectCamera 
	{
		get { return mUICamera; }
		set { mUICamera = value; }
	}
	
	public bool AllowDragItem 
	{
		get { return mAllowDrag; }
		set { mAllowDrag = value; }
	}
	
	public bool IsDragingItem 
	{
		get { return mIsDraging; }
	}
	
	public bool DragIsBreaked 
	{
		get { return mDragIsBreaked; }
		set 
		{
			mDragIsBreaked = value;
			// Setting true stops the drag at once; setting false only clears the flag.
			if (mDragIsBreaked) 
			{
				StopDrag();
			}
		}
	}
	
	public void UpdateDragIconPosition(Vector3 pLocalPosition)
	{
		IconSprite.transform.localPosition = pLocalPosition;
	}
	
	private System.Collections.IEnumerator ResetDragIconPosition(GameObject pGo)
	{
		// The drag flags are cleared only after the current frame has finished rendering.
		yield return new WaitForEndOfFrame();
		
		mIsDraging = false;
		
		mDragIsBreaked = false;
		
		//按钮移动回位
		iTween.MoveTo(propIcon.gameObject, 
			iTween.Hash("position",mOriginPos,
				"islocal", true, 
				"time",0.1f));
		
		// Waits the tween's 0.1 s and then sets the exact origin, so the icon ends there even if
		// the tween did not.
		yield return new WaitForSeconds(0.1f);
		
		propIcon.transform.localPosition = mOriginPos;
		
		if(onDragEndFinished != null)
		{
			onDragEndFinished();
		}
		
		// The callback is cleared after one call, so it must be assigned again for each drag.
		onDragEndFinished = null;

	}
	
	private void StopDrag() {
		if (!mAllowDrag) {
			return;
		}
		
		mIsDraging = false;
		
		UpdateDragIconPosition(mOriginPos);
		
	}

	
	private Vector2 LimitRange(Vector2 pCurrentPosition)
	{
		// For a 1000x800 screen, x is clamped to 0..800 and y to 0..760, so a touch at (950, 10)
		// becomes (800, 10).
		pCurrentPosition.x = Mathf.Clamp (pCurrentPosition.x, Screen.width * 0.0f, Screen.width * 0.8f);
		pCurrentPosition.y = Mathf.Clamp (pCurrentPosition.y, Screen.height * 0.0f, Screen.height * 0.95f);
		
		return pCurrentPosition;
	}
}
