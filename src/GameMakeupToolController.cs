using System;
using UnityEngine;

/// <summary>
/// The makeup tool that the player drags over the face. It takes the look of the icon picked (the
/// icon's record), follows the finger while dragged and goes back to its place when let go; with
/// no icon picked it stays empty and takes no touch.
/// </summary>
public class GameMakeupToolController : MonoBehaviour
{
	public event Action<GameMakeupToolController> onDragStart;
	public event Action<GameMakeupToolController> onDragUpdate;
	public event Action<GameMakeupToolController> onDragEnd;
	public event Action<GameMakeupToolController, bool> onPress;

	private UISprite mSelfUISprite;
	private Vector3 mOriginPosition;
	private Vector3 mDragStartPosition;

	public GameUIButtonRecordScript TargetButtonRecord { get; set; }

	public UISprite SelfUISprite
	{
		get { return mSelfUISprite; }
	}

	void Awake()
	{
		mSelfUISprite = GetComponent<UISprite>();
		mOriginPosition = transform.localPosition;
	}

	// 放下所拿的工具，回到原处
	public void ResetSelfStatus()
	{
		TargetButtonRecord = null;
		mSelfUISprite.spriteName = null;
		transform.localPosition = mOriginPosition;
		transform.localScale = Vector3.one;
	}

	void OnPress(bool pIsPressed)
	{
		if (TargetButtonRecord != null && onPress != null) {
			onPress(this, pIsPressed);
		}
	}

	void OnDragStart()
	{
		if (TargetButtonRecord == null) {
			return;
		}
		mDragStartPosition = transform.localPosition;
		if (onDragStart != null) {
			onDragStart(this);
		}
	}

	// 工具跟着手指走
	void OnDrag(Vector2 pDelta)
	{
		if (TargetButtonRecord == null) {
			return;
		}
		transform.position = NGUITools.FindCameraForLayer(gameObject.layer).ScreenToWorldPoint(UICamera.currentTouch.pos);
		if (onDragUpdate != null) {
			onDragUpdate(this);
		}
	}

	void OnDragEnd()
	{
		if (TargetButtonRecord == null) {
			return;
		}
		transform.localPosition = mDragStartPosition;
		if (onDragEnd != null) {
			onDragEnd(this);
		}
	}
}
