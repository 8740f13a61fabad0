// Stand-in for NGUI's NGUIMath: the world-space bounds of the widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>The box around the corners of every active widget under the transform, itself included.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			Vector2 offset = PivotOffset(w.pivot);
			for (int corner = 0; corner < 4; corner++)
			{
				Vector3 local = new Vector3(((corner & 1) - offset.x) * w.width, ((corner >> 1) - offset.y) * w.height, 0f);
				Vector3 world = w.transform.TransformPoint(local);
				min = Vector3.Min(min, world);
				max = Vector3.Max(max, world);
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>Where the pivot sits in the widget, from its bottom left (0,0) to its top right (1,1).</summary>
	static Vector2 PivotOffset(UIWidget.Pivot pivot)
	{
		int i = (int)pivot;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}
}
