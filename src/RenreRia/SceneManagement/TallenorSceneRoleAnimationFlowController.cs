using UnityEngine;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// The controller that plays a scene's roles through their animation flow; the dance scene only
	/// declares one.
	/// </summary>
	public class TallenorSceneRoleAnimationFlowController : MonoBehaviour
	{
	}
}
