using System.Collections;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A mask over the whole screen: its collider takes the touches while enabled, and its widget's
	/// colour fades to dim or clear the screen.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	public class TallenorUIScreenMask : MonoBehaviour
	{
		public UIWidget maskWidget;

		public bool ColliderEnabled
		{
			get { return GetComponent<BoxCollider>().enabled; }
			set { GetComponent<BoxCollider>().enabled = value; }
		}

		public IEnumerator FadeMask(Color pColor, float pTime)
		{
			Color startColor = maskWidget.color;
			for (float passedTime = 0; passedTime < pTime; passedTime += Time.deltaTime) {
				maskWidget.color = Color.Lerp(startColor, pColor, passedTime / pTime);
				yield return null;
			}
			maskWidget.color = pColor;
		}
	}
}
