// Stand-in for the Unity engine's WWW downloads: file:// paths and servers on this machine
// (http://127.0.0.1, http://localhost) answer; every other address fails, as this machine's network
// is closed.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly byte[] mBytes;

		public WWW(string url)
		{
			this.url = url;
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile) mBytes = File.ReadAllBytes(uri.LocalPath);
				else if (uri.IsLoopback)
				{
					HttpResponseMessage response = sClient.GetAsync(uri).GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
					else mBytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				}
				else error = "Cannot resolve destination host";
			}
			catch (Exception e) { error = e.Message; }
		}

		public string url { get; private set; }
		public string error { get; private set; }
		public override bool keepWaiting { get { return false; } }
		public byte[] bytes { get { return mBytes ?? new byte[0]; } }
		public string text { get { return mBytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(mBytes).TrimStart('\uFEFF'); } }

		/// <summary>The downloaded PNG as a texture; a blank one when it can't be read.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(mBytes);
				return t;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		public void Dispose() { }
	}
}
