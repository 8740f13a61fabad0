using System;
using UnityEngine;

/// <summary>
/// The eraser among a paint category's icons. Its presses go to the scene (OnPress), and letting it
/// go leaves it selected; dragged over the face, it rubs out the paint under it with the makeup
/// controller's eraser, then goes back to its place.
/// </summary>
public class GameMakeupCleanerController : MonoBehaviour
{
	public UISprite selectTarget;

	public event Action<GameObject, bool> OnPress;

	private Vector3 mOriginPosition;

	void Awake()
	{
		UIEventListener.Get(gameObject).onPress += OnSelfPressed;
		selectTarget.gameObject.SetActive(false);
	}

	public void ResetSelectStatus()
	{
		selectTarget.gameObject.SetActive(false);
	}

	private void OnSelfPressed(GameObject pObj, bool pIsPressed)
	{
		if (OnPress != null) {
			OnPress(pObj, pIsPressed);
		}
		if (!pIsPressed) {
			selectTarget.gameObject.SetActive(true);
		}
	}

	void OnDragStart()
	{
		mOriginPosition = transform.localPosition;
		GameMakeupController.SharedController.SwitchToEraser();
	}

	// 橡皮跟着手指走，擦去其下的妆
	void OnDrag(Vector2 pDelta)
	{
		Vector2 tTouchPos = UICamera.currentTouch.pos;
		transform.position = NGUITools.FindCameraForLayer(gameObject.layer).ScreenToWorldPoint(tTouchPos);
		GameMakeupController.SharedController.ProcessMakeupUpdate(tTouchPos);
	}

	void OnDragEnd()
	{
		transform.localPosition = mOriginPosition;
	}
}
