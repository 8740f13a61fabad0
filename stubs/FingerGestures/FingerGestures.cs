// Stand-in for the FingerGestures input library: the gesture and finger event types the game reads,
// and the event through which a recognised gesture reaches its listeners. There is no touch screen:
// the host's part raises a gesture, as the recognisers would on a device.
using System;
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public abstract class Gesture
{
	public Vector2 Position { get; set; }
	public Vector2 StartPosition { get; set; }
}

public class TapGesture : Gesture { }

public abstract class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase { get; set; }
}

public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove { get; set; }
	/// <summary>One finger, or two for a two-finger drag.</summary>
	public int Fingers { get; set; } = 1;
}

public class PinchGesture : ContinuousGesture
{
	public float Delta { get; set; }
}

public class SwipeGesture : Gesture
{
	public FingerGestures.SwipeDirection Direction { get; set; }
}

public abstract class FingerEvent { }

public class FingerDownEvent : FingerEvent { }

public static class FingerGestures
{
	public enum SwipeDirection { None = 0, Right = 1, Left = 2, Up = 4, Down = 8 }

	/// <summary>A recognised gesture, sent to every listener.</summary>
	public static event Action<Gesture> OnGestureEvent;

	/// <summary>A finger going down or up, sent to every listener.</summary>
	public static event Action<FingerEvent> OnFingerEvent;

	/// <summary>The host's part: a gesture recognised on the screen.</summary>
	public static void Raise(Gesture pGesture)
	{
		if (OnGestureEvent != null) OnGestureEvent(pGesture);
	}

	/// <summary>The host's part: a finger event on the screen.</summary>
	public static void Raise(FingerEvent pEvent)
	{
		if (OnFingerEvent != null) OnFingerEvent(pEvent);
	}
}
