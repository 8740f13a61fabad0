using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// Settings that differ by device: resources made for the screen's size, the camera.
	/// </summary>
	public static class TallenorPlatformSpecialSettings
	{
		/// <summary>
		/// Resources of a device class stand beside the common one with its suffix; this screen
		/// takes the common one.
		/// </summary>
		public static string DeviceResourceSuffix
		{
			get { return string.Empty; }
		}

		public static T LoadResourceMatchDevice<T>(string pResourceName) where T : Object
		{
			T resource = null;
			if (DeviceResourceSuffix.Length > 0) {
				resource = Resources.Load(pResourceName + DeviceResourceSuffix, typeof(T)) as T;
			}
			if (resource == null) {
				resource = Resources.Load(pResourceName, typeof(T)) as T;
			}
			return resource;
		}

		/// <summary>
		/// What goes before a file's full path to read it with WWW.
		/// </summary>
		public static string LocalPathProtocalHeader
		{
			get { return "file://"; }
		}

		/// <summary>
		/// Whether the device has a camera to show.
		/// </summary>
		public static bool CameraDeviceIsAvailable
		{
			get { return WebCamTexture.devices.Length > 0; }
		}
	}
}
