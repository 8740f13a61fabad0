// Stand-in for the Unity engine's legacy animation (UnityEngine.Animation): clips play for their
// length on the frame loop, and what is playing can be read. Nothing is posed: there is no renderer.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		internal float mStart;
		internal bool mPlaying;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length { get { return clip.length; } }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float time { get { return (Time.time - mStart) * speed; } set { mStart = Time.time - value / (speed == 0f ? 1f : speed); } }

		internal bool IsPlaying()
		{
			if (!mPlaying) return false;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode;
			return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever || time < length;
		}
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
		// The clips added, by name, which a copy of the object (Instantiate) holds too.
		List<string> mAddedNames = new List<string>();
		List<AnimationClip> mAddedClips = new List<AnimationClip>();
		public AnimationClip clip;
		public WrapMode wrapMode;

		/// <summary>Each clip the animation holds; a clip asked for by name and not held is a blank one second long.</summary>
		public AnimationState this[string name] { get { return State(name); } }

		AnimationState State(string name)
		{
			AnimationState state;
			if (!mStates.TryGetValue(name, out state))
			{
				int added = mAddedNames.LastIndexOf(name);
				AnimationClip c = added >= 0 ? mAddedClips[added] : clip != null && clip.name == name ? clip : new AnimationClip { name = name };
				state = new AnimationState { name = name, clip = c, wrapMode = wrapMode };
				mStates[name] = state;
			}
			return state;
		}

		public void AddClip(AnimationClip pClip, string name) { mAddedNames.Add(name); mAddedClips.Add(pClip); mStates[name] = new AnimationState { name = name, clip = pClip, wrapMode = wrapMode }; }
		public AnimationClip GetClip(string name) { AnimationState s; return mStates.TryGetValue(name, out s) || mAddedNames.Contains(name) ? State(name).clip : null; }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
		{
			foreach (AnimationState s in mStates.Values) s.mPlaying = false;
			AnimationState state = State(name);
			state.mPlaying = true;
			state.mStart = Time.time;
			return true;
		}

		public void CrossFade(string name, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(name, mode); }
		public void Stop() { foreach (AnimationState s in mStates.Values) s.mPlaying = false; }
		public bool IsPlaying(string name) { AnimationState s; return mStates.TryGetValue(name, out s) && s.IsPlaying(); }

		public bool isPlaying
		{
			get { foreach (AnimationState s in mStates.Values) if (s.IsPlaying()) return true; return false; }
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(mStates.Values).GetEnumerator(); }

		/// <summary>Puts every clip back at its start.</summary>
		public void Rewind() { foreach (AnimationState s in mStates.Values) s.mStart = Time.time; }
	}
}
