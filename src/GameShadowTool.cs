using UnityEngine;

/// <summary>
/// Keeps a shadow under its target at a fixed height: it follows the target's x and z.
/// </summary>
public class GameShadowTool : MonoBehaviour
{
	public Transform targetTrans;
	public float targetPosY;

	void LateUpdate()
	{
		if (targetTrans == null) {
			return;
		}
		transform.position = new Vector3(targetTrans.position.x, targetPosY, targetTrans.position.z);
	}
}
