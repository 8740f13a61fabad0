// Stand-in for the Unity engine's services (UnityEngine): time with a fixed step, the application
// (a desktop platform, with its paths under a folder of the run), PlayerPrefs, input, the screen,
// the log, cameras and audio sources. There is no renderer and no sound: what they would show or
// play is state that can be read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>The fixed step of a frame, in seconds.</summary>
		public const float Step = 0.02f;

		public static float timeScale { get; set; } = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get { return Step * timeScale; } }
		public static float fixedDeltaTime { get; set; } = Step;
		public static int frameCount { get; private set; }

		internal static void Advance() { frameCount++; time += deltaTime; }
		internal static void Reset() { timeScale = 1f; time = 0f; frameCount = 0; fixedDeltaTime = Step; Random.Reset(); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return RunFolder("cache"); } }

		/// <summary>This machine's network is closed: the game sees no internet unless a test says otherwise.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

		static string RunFolder(string name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "run", name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }

		public static void OpenURL(string url) { DeviceBrowser.Open(url); }

		public static void LoadLevel(string name) { Host.RequestLevel(name, false); }

		public static void LoadLevelAdditive(string name) { Host.RequestLevel(name, true); }

		internal static void Reset() { internetReachability = NetworkReachability.NotReachable; }

		/// <summary>A level asked for is still to load (it loads at the end of the frame).</summary>
		public static bool isLoadingLevel { get { return Host.LevelIsPending; } }
	}

	/// <summary>Kept in the file run/PlayerPrefs.json beside the program, as on a device from one start to the next: read at
	/// the first use, written when a value changes; DeleteAll empties it. Each value is kept with its type ("i:", "s:").</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues;

		static string FilePath { get { return Path.Combine(AppContext.BaseDirectory, "run", "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (sValues == null) sValues = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return sValues;
			}
		}

		static string Get(string key, string type) { string v; return Values.TryGetValue(key, out v) && v.StartsWith(type) ? v.Substring(type.Length) : null; }

		static void Set(string key, string value)
		{
			string v;
			if (Values.TryGetValue(key, out v) && v == value) return;
			sValues[key] = value;
			Write();
		}

		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(sValues));
		}

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "i:"); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Write(); }
		public static void Save() { }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }

	public static class Input
	{
		static readonly HashSet<KeyCode> sPending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

		internal static void Press(KeyCode key) { sPending.Add(key); }
		internal static void BeginFrame() { sDown.Clear(); sDown.UnionWith(sPending); sPending.Clear(); }
		internal static void EndFrame() { sDown.Clear(); }
		internal static void Reset() { sPending.Clear(); sDown.Clear(); }
	}

	public static class Screen
	{
		public static int width { get { return 1366; } }
		public static int height { get { return 768; } }
	}

	public static class Debug
	{
		/// <summary>Off by default; the host turns the game's log on to print it. Errors are always printed.</summary>
		public static bool Enabled { get; set; }

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("[Exception] " + e); }

		static void Write(string kind, object message)
		{
			if (Enabled) Console.WriteLine("[" + kind + "] " + message);
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		public bool orthographic = true;
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.SceneObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) return c;
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>An orthographic projection: the screen's height spans twice orthographicSize around the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = 2f * orthographicSize / Screen.height;
			Vector3 local = new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
			return transform.TransformPoint(Vector3.Scale(local, Inverse(transform.lossyScale)));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float unit = 2f * orthographicSize / Screen.height;
			Vector3 local = Vector3.Scale(transform.InverseTransformPoint(p), transform.lossyScale);
			return new Vector3(local.x / unit + Screen.width / 2f, local.y / unit + Screen.height / 2f, local.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward); }

		static Vector3 Inverse(Vector3 s) { return new Vector3(s.x == 0 ? 1 : 1 / s.x, s.y == 0 ? 1 : 1 / s.y, s.z == 0 ? 1 : 1 / s.z); }
	}

	/// <summary>Plays nothing: keeps what is playing, for how long, so the game can read it.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public bool mute;
		public float volume = 1f;
		bool mPlaying;
		float mStartTime;

		public bool isPlaying { get { return mPlaying && clip != null && (loop || Time.time - mStartTime < clip.length); } }

		public void Play() { mPlaying = true; mStartTime = Time.time; }
		public void Stop() { mPlaying = false; }
		public void Pause() { mPlaying = false; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { }
		public float spatialBlend;
	}
}
