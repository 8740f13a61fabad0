// Stand-in for the iTween tweening library: MoveTo, ScaleTo and ScaleFrom tween a transform over
// time on the engine's frame loop, with the ease types the game names.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutExpo, linear, easeOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInOutElastic }

	string mType;
	Vector3 mFrom, mTo;
	float mTime = 1f, mDelay, mElapsed;
	EaseType mEase = EaseType.easeOutExpo;
	bool mLocal, mStopped;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[((string)args[i]).ToLower()] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool local = args.Contains("islocal") && (bool)args["islocal"];
		Transform t = target.transform;
		object p = args["position"];
		Vector3 to = p is Transform pt ? (local ? pt.localPosition : pt.position) : (Vector3)p;
		Launch(target, "move", local ? t.localPosition : t.position, to, local, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, "scale", target.transform.localScale, (Vector3)args["scale"], true, args);
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 to = target.transform.localScale;
		target.transform.localScale = (Vector3)args["scale"];
		Launch(target, "scale", target.transform.localScale, to, true, args);
	}

	/// <summary>
	/// Only the keys position, islocal, scale, time, delay and easetype are read in this stub.
	/// iTween also takes keys such as speed, looptype and oncomplete, and these are ignored here.
	/// </summary>
	static void Launch(GameObject target, string type, Vector3 from, Vector3 to, bool local, Hashtable args)
	{
		foreach (iTween running in target.GetComponents<iTween>())
			if (running.mType == type && !running.mStopped) { running.mStopped = true; Destroy(running); }
		iTween tween = target.AddComponent<iTween>();
		tween.mType = type; tween.mFrom = from; tween.mTo = to; tween.mLocal = local;
		if (args.Contains("time")) tween.mTime = System.Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween.mDelay = System.Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) tween.mEase = args["easetype"] is EaseType e ? e : (EaseType)System.Enum.Parse(typeof(EaseType), (string)args["easetype"]);
	}

	void Update()
	{
		if (mStopped) return;
		mElapsed += Time.deltaTime;
		if (mElapsed < mDelay) return;
		float t = mTime <= 0f ? 1f : Mathf.Clamp01((mElapsed - mDelay) / mTime);
		Apply(Vector3.LerpUnclamped(mFrom, mTo, Ease(mEase, t)));
		if (t >= 1f) { mStopped = true; Destroy(this); }
	}

	void Apply(Vector3 v)
	{
		if (mType == "scale") transform.localScale = v;
		else if (mLocal) transform.localPosition = v;
		else transform.position = v;
	}

	static float Ease(EaseType ease, float t)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
			case EaseType.easeInOutBack:
				float s2 = s * 1.525f;
				return t < 0.5f ? 2f * t * t * ((s2 + 1f) * 2f * t - s2) : 0.5f * ((2f * t - 2f) * (2f * t - 2f) * ((s2 + 1f) * (2f * t - 2f) + s2) + 2f);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t;
				float p = 0.45f, q = p / 4f, u = 2f * t - 1f;
				if (u < 0f) return -0.5f * Mathf.Pow(2f, 10f * u) * Mathf.Sin((u - q) * 2f * Mathf.PI / p);
				return 0.5f * Mathf.Pow(2f, -10f * u) * Mathf.Sin((u - q) * 2f * Mathf.PI / p) + 1f;
		}
		return t;
	}
}
