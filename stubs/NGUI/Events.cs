// Stand-in for NGUI's input side: UICamera sends press, click and drag to the widget touched, as the
// messages OnPress(bool), OnClick, OnDragStart, OnDrag(delta) and OnDragEnd, unless the UI cameras
// have touch and mouse turned off; UIPlaySound and NGUITools as the game calls them. There is no
// screen: the host's part names the object touched.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The object under the current touch, while NGUI sends it an event.</summary>
	public static GameObject hoveredObject;
	public bool useTouch = true;
	public bool useMouse = true;
	public bool allowMultiTouch = true;

	/// <summary>The host's part: a finger pressed on the object, then lifted: OnPress(true), OnPress(false), OnClick.</summary>
	public static void Click(GameObject pTarget)
	{
		Press(pTarget, true);
		Press(pTarget, false);
		Send(pTarget, "OnClick", null);
	}

	/// <summary>The host's part: a finger pressed on the object or lifted from it.</summary>
	public static void Press(GameObject pTarget, bool pIsDown)
	{
		Send(pTarget, "OnPress", pIsDown);
	}

	static void Send(GameObject pTarget, string pMessage, object pValue)
	{
		if (pTarget == null || !pTarget.activeInHierarchy || !TakesInput) return;
		hoveredObject = pTarget;
		pTarget.SendMessage(pMessage, pValue, SendMessageOptions.DontRequireReceiver);
		hoveredObject = null;
	}

	/// <summary>A touch reaches the widgets unless there are UI cameras and every one has touch and mouse turned off.</summary>
	static bool TakesInput
	{
		get
		{
			Object[] cameras = Object.FindObjectsOfType(typeof(UICamera));
			foreach (Object o in cameras)
				if (((UICamera)o).useTouch || ((UICamera)o).useMouse) return true;
			return cameras.Length == 0;
		}
	}

	/// <summary>The touch NGUI is handling and its id.</summary>
	public class MouseOrTouch { public Vector2 pos; }
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;

	/// <summary>The host's part: a finger pressed on the object at a screen point starts to drag it: OnPress(true), OnDragStart.</summary>
	public static void DragStart(GameObject pTarget, Vector2 pScreenPos)
	{
		currentTouchID = 0;
		currentTouch.pos = pScreenPos;
		Press(pTarget, true);
		Send(pTarget, "OnDragStart", null);
	}

	/// <summary>The host's part: the dragging finger moves to a screen point: OnDrag(delta).</summary>
	public static void DragTo(GameObject pTarget, Vector2 pScreenPos)
	{
		Vector2 delta = pScreenPos - currentTouch.pos;
		currentTouch.pos = pScreenPos;
		Send(pTarget, "OnDrag", delta);
	}

	/// <summary>The host's part: the dragging finger is lifted: OnDragEnd, OnPress(false).</summary>
	public static void DragEnd(GameObject pTarget)
	{
		Send(pTarget, "OnDragEnd", null);
		Press(pTarget, false);
	}
}

/// <summary>Plays its clip on click; the stand-in plays no sound.</summary>
public class UIPlaySound : MonoBehaviour { }

public static class NGUITools
{
	/// <summary>The first camera whose culling mask holds the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera c = (Camera)o;
			if ((c.cullingMask & (1 << layer)) != 0) return c;
		}
		return Camera.main;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab = null)
	{
		GameObject go = prefab != null ? Object.Instantiate(prefab) : new GameObject("GameObject");
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		if (prefab != null)
		{
			go.name = prefab.name;
			go.transform.localPosition = prefab.transform.localPosition;
			go.transform.localRotation = prefab.transform.localRotation;
			go.transform.localScale = prefab.transform.localScale;
		}
		return go;
	}

	/// <summary>Plays the clip once; the stand-in plays no sound.</summary>
	public static AudioSource PlaySound(AudioClip clip) { return null; }

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		return trans != null ? trans.GetComponentInParent<T>() : null;
	}
}
