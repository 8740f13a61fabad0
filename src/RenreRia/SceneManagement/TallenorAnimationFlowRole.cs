using UnityEngine;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// A role of a scene's animation flow: its object, and the animation of its root bone (the
	/// object itself when it is the root bone, or its child of that name).
	/// </summary>
	public class TallenorAnimationFlowRole
	{
		public GameObject RoleObject { get; private set; }
		public Animation RoleAnimation { get; private set; }

		public TallenorAnimationFlowRole(GameObject pRole, string pRootBoneName)
		{
			RoleObject = pRole;
			Transform rootBone = pRole.name == pRootBoneName ? pRole.transform : pRole.transform.Find(pRootBoneName);
			RoleAnimation = (rootBone != null ? rootBone : pRole.transform).GetComponent<Animation>();
		}
	}
}
