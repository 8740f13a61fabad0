using System;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// The gestures a scene accepts (mValidGestureTypes) and ranks against each other
	/// (mInferiorityGestureMaps).
	/// </summary>
	[Flags]
	public enum TallenorGestureType
	{
		None = 0,
		Tap = 1,
		Drag = 2,
		Pinch = 4,
		TwoFingerDrag = 8,
		Swipe = 16,
		Down = 32
	}
}
