using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// An object that follows another in the scene; the dance scene only declares one, for the camera.
	/// </summary>
	public class TallenorSceneObjectFollow : MonoBehaviour
	{
	}
}
