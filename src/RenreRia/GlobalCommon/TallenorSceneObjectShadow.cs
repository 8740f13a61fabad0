using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A shadow under a scene object: it follows the root's x and z at a fixed height and scale.
	/// </summary>
	public class TallenorSceneObjectShadow : MonoBehaviour
	{
		public Transform followingRootTrans;
		public Vector3 targetScale = Vector3.one;
		public float mShadowPositionY;

		public float ShadowPositionY
		{
			get { return mShadowPositionY; }
			set { mShadowPositionY = value; }
		}

		private void LateUpdate()
		{
			if (followingRootTrans == null) {
				return;
			}
			Vector3 pos = followingRootTrans.position;
			pos.y = transform.parent != null ? transform.parent.TransformPoint(Vector3.up * mShadowPositionY).y : mShadowPositionY;
			transform.position = pos;
			transform.localScale = targetScale;
		}
	}
}
