using UnityEngine;
using RenreRia.GlobalCommon;

/// <summary>
/// On a UI panel with a transition: while the panel shows, the scene content it covers moves
/// aside by evadeDistance (horizontally, vertically or both), and moves back when it hides.
/// </summary>
[AddComponentMenu("Game/UI/Scene Content Auto-Evade")]
public class GameSceneContentAutoEvade : MonoBehaviour
{
	public bool evadedHorizontally = true;
	public bool evadedVertically = false;
	public Vector2 evadeDistance = new Vector2(0.5f, 0.5f);

	private Transform mEvadedRootTrans;
	private Vector3 mEvadedOffset;

	public Transform EvadedRootTrans
	{
		set
		{
			mEvadedRootTrans = value;
			mEvadedOffset = Vector3.zero;
		}
	}

	void LateUpdate()
	{
		if (mEvadedRootTrans == null) {
			return;
		}
		TallenorUITransitionPlayer transition = GetComponent<TallenorUITransitionPlayer>();
		bool evade = transition != null && !transition.IsHided;
		Vector3 offset = new Vector3(evade && evadedHorizontally ? evadeDistance.x : 0f, evade && evadedVertically ? evadeDistance.y : 0f, 0f);
		mEvadedRootTrans.position += offset - mEvadedOffset;
		mEvadedOffset = offset;
	}
}
