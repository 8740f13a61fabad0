using UnityEngine;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// How the scene shows a category: the content's position and scale, and the character's angle.
	/// </summary>
	public class TallenorDressGlobalCatetoryInfo
	{
		public Vector3 focusPos;
		public float focusScale = 1f;
		public float focusAngle;
	}
}
