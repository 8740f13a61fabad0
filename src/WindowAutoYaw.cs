using UnityEngine;

/// <summary>
/// Turns the object toward the camera by where it stands in the camera's view: yawAmount degrees
/// of yaw at the view's edges, and xawAmount degrees of pitch at its top and bottom.
/// </summary>
[AddComponentMenu("Game/Global/Window Auto-Yaw")]
public class WindowAutoYaw : MonoBehaviour
{
	public Camera uiCamera;
	public float yawAmount = 20f;
	public float xawAmount = 0f;

	void Update()
	{
		if (uiCamera == null) {
			return;
		}
		Vector3 viewPos = uiCamera.WorldToViewportPoint(transform.position);
		transform.localRotation = Quaternion.Euler((viewPos.y * 2f - 1f) * xawAmount, (viewPos.x * 2f - 1f) * yawAmount, 0f);
	}
}
