// Stand-in for NGUI's panels and their helpers: the clipped panel, the grid that lays out its
// children, the scroll view and the spring that moves a panel to a position. Plain state; written
// from the game's calls.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] Vector2 mClipOffset;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 300f);

	/// <summary>How far the clipped content is scrolled.</summary>
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary>The clip region: centre x, y, width z, height w.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
}

/// <summary>Lays its active children out in cells, maxPerLine to a row, when repositionNow is set.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
			i++;
		}
	}
}

public class UIScrollView : MonoBehaviour { }

/// <summary>Moves a panel's object to a target position, moving its clip offset the other way so the content stays.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		// NGUI's spring: each millisecond closes 0.001 x strength of the distance.
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Pow(1f - 0.001f * strength, Time.deltaTime * 1000f));
		bool arrived = (target - after).sqrMagnitude < 0.01f;
		if (arrived) after = target;
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
		if (!arrived) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}
