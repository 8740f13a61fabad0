// Stand-in for the Unity engine's player loop. The public members of Host are the host's part,
// which Unity keeps inside the engine: run frames, register what a scene or prefab holds under its
// name, load a level, press a key. Everything else here is internal to the engine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> sSceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Object> sRegistered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
		static string sPendingLevel;
		static bool sPendingAdditive;

		/// <summary>Exceptions that the engine caught and logged, as Unity does, while running the game's code.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Set when the game calls Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Called with the level's name when the game loads a level that no scene was registered for.</summary>
		public static Action<string> onMissingLevel;

		#region The host's part

		/// <summary>Destroys every object and forgets the engine's state, as a new start of the player; PlayerPrefs are kept, as on a device.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sSceneObjects.ToArray()) DestroyNow(go);
			sSceneObjects.Clear(); sBehaviours.Clear(); sCoroutines.Clear(); sDestroyQueue.Clear();
			sRegistered.Clear(); sScenes.Clear(); Exceptions.Clear();
			sPendingLevel = null; QuitRequested = false; onMissingLevel = null;
			Time.Reset(); Input.Reset(); Application.Reset();
			TabTale.Plugins.PSDK.PsdkTestControl.Reset(); DeviceWebView.Reset(); DeviceLocalNotification.Reset();
			WebCamTexture.Reset(); DevicePhotoAlbum.Reset(); DeviceAlertView.Reset(); DeviceBrowser.Reset();
		}

		/// <summary>Registers a prefab or asset under the name that Resources.Load asks for. A GameObject leaves the scene and becomes a prefab.</summary>
		public static void Register(string name, Object asset)
		{
			if (asset is GameObject go) { go.mIsAsset = true; sSceneObjects.Remove(go); }
			asset.name = asset.name == string.Empty ? name : asset.name;
			sRegistered[name] = asset;
		}

		/// <summary>A new, empty prefab registered under the name: its components don't wake until it is instantiated.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name.Substring(name.LastIndexOf('/') + 1));
			Register(name, go);
			return go;
		}

		/// <summary>Registers the builder of a scene (a level) by its name.</summary>
		public static void RegisterScene(string name, Action build) { sScenes[name] = build; }

		/// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame.</summary>
		public static void RunFrame()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour mb in Live()) if (!mb.mStarted && mb.isActiveAndEnabled) CallStart(mb);
			// FixedUpdate runs exactly once in every frame here, however far Time advanced. Unity
			// instead runs it on a fixed timestep, so it can be called zero, one or several times
			// in a single frame.
			foreach (MonoBehaviour mb in Live()) if (mb.isActiveAndEnabled && mb.mStarted) Invoke(mb, "FixedUpdate", null);
			foreach (MonoBehaviour mb in Live()) if (mb.isActiveAndEnabled && mb.mStarted) Invoke(mb, "Update", null);
			RunCoroutines(false);
			foreach (MonoBehaviour mb in Live()) if (mb.isActiveAndEnabled && mb.mStarted) Invoke(mb, "LateUpdate", null);
			RunCoroutines(true);
			ProcessDestroyQueue();
			if (sPendingLevel != null) DoLoadLevel();
			Input.EndFrame();
		}

		public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

		/// <summary>Runs frames until the condition holds or maxFrames have passed; returns whether it holds.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames && !condition(); i++) RunFrame();
			return condition();
		}

		/// <summary>Presses a key for the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.Press(key); }

		/// <summary>Loads a registered level now, as the player does at its start.</summary>
		public static void LoadLevel(string name, bool additive = false) { sPendingLevel = name; sPendingAdditive = additive; DoLoadLevel(); }

		#endregion

		internal static void RequestLevel(string name, bool additive) { sPendingLevel = name; sPendingAdditive = additive; }

		static void DoLoadLevel()
		{
			string name = sPendingLevel; bool additive = sPendingAdditive;
			sPendingLevel = null;
			Action build;
			if (!sScenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' is not held by this host");
				if (onMissingLevel != null) onMissingLevel(name);
				return;
			}
			if (!additive)
				foreach (GameObject go in sSceneObjects.ToArray())
					if (go.transform.parent == null && !go.mKeepOnLoad) DestroyNow(go);
			build();
			// OnLevelWasLoaded always receives 0 in this stub. Unity passes the build index of the
			// level that was just loaded.
			foreach (MonoBehaviour mb in Live()) if (mb.isActiveAndEnabled && !mb.mDestroyed) Invoke(mb, "OnLevelWasLoaded", 0);
		}

		static List<MonoBehaviour> Live()
		{
			sBehaviours.RemoveAll(b => b.mDestroyed);
			return new List<MonoBehaviour>(sBehaviours);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			sSceneObjects.RemoveAll(g => g.mDestroyed);
			return sSceneObjects.ToArray();
		}

		internal static void AddSceneObject(GameObject go) { sSceneObjects.Add(go); }

		internal static Object LoadRegistered(string name)
		{
			Object o;
			return sRegistered.TryGetValue(name, out o) && o ? o : null;
		}

		#region Messages

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo m;
			if (sMethods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name && candidate.GetParameters().Length <= 1 && (m == null || candidate.GetParameters().Length == 0)) m = candidate;
				if (m != null) break;
			}
			sMethods[(type, name)] = m;
			return m;
		}

		/// <summary>Calls a message method by name, as Unity does; an exception is logged, not thrown. Returns whether a receiver was found.</summary>
		internal static bool Invoke(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message that returns an IEnumerator is started as a coroutine here, Update
				// and Awake included. Unity allows this only for some messages, such as Start, and
				// not for Update.
				if (result is IEnumerator routine && !mb.mDestroyed) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { Log(e.InnerException); }
			return true;
		}

		internal static void Log(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static void CallStart(MonoBehaviour mb)
		{
			mb.mStarted = true;
			Invoke(mb, "Start", null);
		}

		#endregion

		#region Creation and destruction

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = go;
			go.mComponents.Add(c);
			return c;
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			sBehaviours.Add(mb);
			if (mb.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.mAwoken) { mb.mAwoken = true; Invoke(mb, "Awake", null); }
			if (mb.mEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", null);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(go, list);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.mDestroyed || mb.gameObject.activeInHierarchy != active) continue;
				if (active) Wake(mb);
				else
				{
					StopAllCoroutines(mb);
					if (mb.mEnabled && mb.mAwoken) Invoke(mb, "OnDisable", null);
				}
			}
		}

		static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
		{
			foreach (Component c in go.mComponents.ToArray()) if (c is MonoBehaviour mb) list.Add(mb);
			foreach (Transform child in go.transform.mChildren.ToArray()) CollectBehaviours(child.gameObject, list);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj == null) return;
			sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroyQueue()
		{
			foreach (KeyValuePair<Object, float> entry in sDestroyQueue.ToArray())
			{
				if (entry.Value > Time.time) continue;
				sDestroyQueue.Remove(entry);
				DestroyNow(entry.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c, go.activeInHierarchy);
				go.mDestroyed = true;
				Transform parent = go.transform.parent;
				if (parent != null) parent.mChildren.Remove(go.transform);
				sSceneObjects.Remove(go);
				foreach (var key in new List<string>(sRegistered.Keys)) if (ReferenceEquals(sRegistered[key], go)) sRegistered.Remove(key);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.mComponents.Remove(c);
			}
			else obj.mDestroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopAllCoroutines(mb);
				if (active && mb.mEnabled && mb.mAwoken) Invoke(mb, "OnDisable", null);
				if (mb.mAwoken) Invoke(mb, "OnDestroy", null);
			}
			c.mDestroyed = true;
		}

		/// <summary>Clones a hierarchy with its components: serialized fields are copied, and references into the hierarchy point at the copies.</summary>
		internal static GameObject Clone(GameObject original, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(original, parent, map);
			root.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component source && !(source is Transform)) CopyFields(source, (Component)pair.Value, map);
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(root, list);
			foreach (MonoBehaviour mb in list) sBehaviours.Add(mb);
			foreach (MonoBehaviour mb in list) if (!mb.mDestroyed && mb.gameObject.activeInHierarchy) Wake(mb);
			return root;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(original.name);
			go.mActiveSelf = original.mActiveSelf;
			go.tag = original.tag; go.layer = original.layer;
			map[original] = go; map[original.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.transform.localScale = original.transform.localScale;
			foreach (Component c in original.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				Component copy = CreateComponent(go, c.GetType());
				if (c is Behaviour b) ((Behaviour)copy).mEnabled = b.mEnabled;
				map[c] = copy;
			}
			foreach (Transform child in original.transform.mChildren) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every field declared by a type in the same assembly as Host counts as
					// serialized here, private ones too. Unity's Instantiate copies only public
					// fields and fields marked SerializeField.
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Host).Assembly;
					if (serialized && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(target, Remap(f.GetValue(source), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) { Object copy; return map.TryGetValue(o, out copy) ? copy : value; }
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// A [Serializable] class of the game's is copied by value, as Unity serializes it.
			if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().Assembly != typeof(object).Assembly)
			{
				object copy = Activator.CreateInstance(value.GetType());
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly) f.SetValue(copy, Remap(f.GetValue(value), map));
				return copy;
			}
			return value;
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			Step(c);
			if (!c.mDone) sCoroutines.Add(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
				if (c.mOwner == owner && c.mName == methodName) Stop(c);
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in sCoroutines.ToArray()) if (c.mOwner == owner) Stop(c);
		}

		static void Stop(Coroutine c) { c.mDone = true; sCoroutines.Remove(c); }

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone) { sCoroutines.Remove(c); continue; }
				if (c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy) { Stop(c); continue; }
				if (c.mEndOfFrame != endOfFrame || !c.Ready()) continue;
				Step(c);
				if (c.mDone) sCoroutines.Remove(c);
			}
		}

		static void Step(Coroutine c)
		{
			c.mWait = null; c.mResumeTime = 0f; c.mEndOfFrame = false;
			while (c.mStack.Count > 0 && !c.mDone)
			{
				IEnumerator top = c.mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Log(e); Stop(c); return; }
				if (c.mDone) return;
				if (!more) { c.mStack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { c.mStack.Push(nested); continue; }
				if (current is WaitForSeconds w) { c.mResumeTime = Time.time + w.mSeconds; c.mResumeFrame = Time.frameCount; return; }
				if (current is WaitForEndOfFrame) { c.mEndOfFrame = true; return; }
				if (current is Coroutine other) { if (other.mDone) continue; c.mWait = () => other.mDone; return; }
				if (current is CustomYieldInstruction custom) { c.mWait = () => !custom.keepWaiting; return; }
				if (current is AsyncOperation op) { c.mWait = () => op.isDone; return; }
				c.mResumeFrame = Time.frameCount;
				return;
			}
			c.mDone = true;
		}

		#endregion

		internal static bool LevelIsPending { get { return sPendingLevel != null; } }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly string mName;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal bool mDone;
		internal bool mEndOfFrame;
		internal float mResumeTime;
		internal int mResumeFrame;
		internal Func<bool> mWait;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			mOwner = owner;
			string typeName = routine.GetType().Name;
			mName = typeName.StartsWith("<") ? typeName.Substring(1, typeName.IndexOf('>') - 1) : typeName;
			mStack.Push(routine);
		}

		internal bool Ready()
		{
			if (mEndOfFrame) return true;
			if (mWait != null) return mWait();
			if (Time.frameCount <= mResumeFrame) return false;
			return Time.time >= mResumeTime;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// isDone is fixed at true in this stub, so a coroutine that yields an AsyncOperation
		/// resumes at its next check. In Unity, isDone stays false until the operation has
		/// finished.
		/// </summary>
		public bool isDone { get { return true; } }
	}
}
