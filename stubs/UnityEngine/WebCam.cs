// Stand-in for the Unity engine's device cameras (UnityEngine.WebCamTexture, WebCamDevice). There
// is no camera: the devices are the ones the host says exist (none unless it says so), and a
// playing camera's texture takes the device's size, with blank pixels.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct WebCamDevice
	{
		/// <summary>The host's part: a camera of the device.</summary>
		public WebCamDevice(string name, bool isFrontFacing, int width = 1280, int height = 720)
		{
			this.name = name; this.isFrontFacing = isFrontFacing; mWidth = width; mHeight = height;
		}

		internal readonly int mWidth, mHeight;
		public string name { get; }
		public bool isFrontFacing { get; }
	}

	public class WebCamTexture : Texture
	{
		static readonly List<WebCamDevice> sDevices = new List<WebCamDevice>();

		/// <summary>The cameras the device has.</summary>
		public static WebCamDevice[] devices { get { return sDevices.ToArray(); } }

		/// <summary>The host's part: the cameras the device has, in place of those before.</summary>
		public static void SetDevices(params WebCamDevice[] pDevices) { sDevices.Clear(); sDevices.AddRange(pDevices); }

		internal static void Reset() { sDevices.Clear(); }

		public WebCamTexture(string deviceName) { this.deviceName = deviceName; mWidth = mHeight = 16; }

		public string deviceName { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>The device turns no picture: it stands upright and unmirrored.</summary>
		public int videoRotationAngle { get { return 0; } }
		public bool videoVerticallyMirrored { get { return false; } }

		/// <summary>Starts the named camera, when the device has it; the texture takes its size.</summary>
		public void Play()
		{
			foreach (WebCamDevice device in sDevices)
			{
				if (device.name != deviceName) continue;
				isPlaying = true; mWidth = device.mWidth; mHeight = device.mHeight;
			}
		}

		public void Stop() { isPlaying = false; }
	}
}
