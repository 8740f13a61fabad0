// Stand-in for NGUI's tweens and event delegates: a tween played forward runs its value from the
// start to the end over its duration, one step each frame, then calls its onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;

	public EventDelegate(Callback callback) { mCallback = callback; }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate d = new EventDelegate(callback);
		list.Add(d);
		return d;
	}

	public static void Execute(List<EventDelegate> list) { foreach (EventDelegate d in list.ToArray()) d.mCallback(); }
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	bool mPlaying;

	public void PlayForward() { mPlaying = true; }

	public void ResetToBeginning() { mFactor = 0f; OnUpdate(0f); }

	void Update()
	{
		if (!mPlaying) return;
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
		OnUpdate(mFactor);
		if (mFactor < 1f) return;
		mPlaying = false;
		EventDelegate.Execute(onFinished);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}
