// Stand-in for the Unity engine's assets (UnityEngine): textures with real pixels, audio clips,
// materials, text assets, and Resources.Load, which finds the data files copied from src/Resources
// (a .png there is a texture), the objects the host registered, and else a blank placeholder for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int mWidth, mHeight;
		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
	}

	public class Texture2D : Texture
	{
		Color[] mPixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width; mHeight = height; this.format = format;
			mPixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates outside the texture are clamped to its edge here; Unity clamps or
			// repeats them according to the texture's wrap mode.
			x = Mathf.Clamp(x, 0, mWidth - 1); y = Mathf.Clamp(y, 0, mHeight - 1);
			return mPixels[y * mWidth + x];
		}

		/// <summary>
		/// Returns the single pixel the coordinates fall in, with no blending, unlike Unity, which
		/// interpolates between neighbouring pixels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * mWidth), (int)(v * mHeight)); }

		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) mPixels[y * mWidth + x] = c; }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		public bool Resize(int width, int height)
		{
			mWidth = width; mHeight = height; mPixels = new Color[width * height];
			return true;
		}

		/// <summary>No renderer draws here, so the screen reads as blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
		}

		/// <summary>A real PNG: 8-bit RGBA, rows from the top.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = mHeight - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < mWidth; x++)
				{
					Color32 c = mPixels[y * mWidth + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, mWidth); WriteInt(header, 4, mHeight);
			header[8] = 8; header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Reads a PNG (8-bit grey, RGB or RGBA, not interlaced) into the texture's pixels.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is read here; Unity's LoadImage also decodes JPG.
			if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
			int pos = 8, w = 0, h = 0, colorType = 0;
			MemoryStream idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR") { w = ReadInt(data, pos + 8); h = ReadInt(data, pos + 12); colorType = data[pos + 17]; }
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				pos += 12 + len;
			}
			// Bit depth is never read, and any other colour type, palette included, counts as one
			// grey channel, so such files load differently here than in Unity, which decodes them
			// fully.
			int channels = colorType == 6 ? 4 : colorType == 2 ? 3 : colorType == 4 ? 2 : 1;
			idat.Position = 0;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
			byte[] bytes = raw.ToArray();
			int stride = w * channels;
			byte[] prev = new byte[stride], row = new byte[stride];
			Resize(w, h);
			for (int y = 0; y < h; y++)
			{
				int filter = bytes[y * (stride + 1)];
				Array.Copy(bytes, y * (stride + 1) + 1, row, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? row[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
					row[i] = (byte)(row[i] + add);
				}
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					byte r = row[o], g = channels >= 3 ? row[o + 1] : r, bl = channels >= 3 ? row[o + 2] : r;
					byte al = channels == 4 ? row[o + 3] : channels == 2 ? row[o + 1] : (byte)255;
					mPixels[(h - 1 - y) * w + x] = new Color32(r, g, bl, al);
				}
				byte[] t = prev; prev = row; row = t;
			}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}

		static int ReadInt(byte[] d, int o) { return d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]; }

		static void WriteInt(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }

		static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] len = new byte[4]; WriteInt(len, 0, body.Length);
			s.Write(len, 0, 4);
			byte[] typed = new byte[4 + body.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
			Array.Copy(body, 0, typed, 4, body.Length);
			s.Write(typed, 0, typed.Length);
			byte[] crc = new byte[4]; WriteInt(crc, 0, (int)Crc32(typed));
			s.Write(crc, 0, 4);
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		public TextAsset(byte[] bytes) { mBytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(mBytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// A clip lasts one second unless set, unlike Unity, where the length is read-only and
		/// comes from the clip's data.
		/// </summary>
		public float length { get; set; } = 1f;
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class Mesh : Object
	{
		/// <summary>The mesh's bounds in its own space; the stand-in keeps no vertices.</summary>
		public Bounds bounds { get; set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a shader here, unlike Unity, which returns null for a name it does not
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name; shader = source.shader;
			foreach (var t in source.mTextures) mTextures[t.Key] = t.Value;
			foreach (var c in source.mColors) mColors[c.Key] = c.Value;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture GetTexture(string prop) { Texture t; return mTextures.TryGetValue(prop, out t) ? t : null; }
		public void SetTexture(string prop, Texture t) { mTextures[prop] = t; }
		public Color GetColor(string prop) { Color c; return mColors.TryGetValue(prop, out c) ? c : Color.white; }
		public void SetColor(string prop, Color c) { mColors[prop] = c; }
		/// <summary>
		/// Always true here, while Unity answers from the material's shader.
		/// </summary>
		public bool HasProperty(string prop) { return true; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		[NonSerialized] Material mInstance;
		public bool enabled { get; set; } = true;

		/// <summary>Like Unity, the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (mInstance == null) { mInstance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); sharedMaterial = mInstance; }
				return mInstance;
			}
			set { mInstance = value; sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		/// <summary>The skinned mesh in its current pose; the stand-in's mesh has no pose, so its bounds are copied.</summary>
		public void BakeMesh(Mesh mesh) { mesh.bounds = sharedMesh != null ? sharedMesh.bounds : new Bounds(); }
	}

	public static class Resources
	{
		static readonly string[] sDataExtensions = { ".txt", ".json", ".xml", ".csv", ".bytes", ".html", ".htm", ".yaml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>A registered object first, then a data file from src/Resources as a TextAsset, then a blank placeholder for art.</summary>
		public static Object Load(string path, Type type)
		{
			Object registered = Host.LoadRegistered(path);
			if (registered != null && type.IsInstanceOfType(registered)) return registered;
			if (registered is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			string image = Path.Combine(root, path + ".png");
			if ((type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D)) && File.Exists(image))
			{
				Texture2D texture = new Texture2D(1, 1) { name = Path.GetFileName(path) };
				texture.LoadImage(File.ReadAllBytes(image));
				return texture;
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				foreach (string ext in sDataExtensions)
				{
					string file = Path.Combine(root, path + ext);
					if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
			}
			// An art type that is not found gets a blank placeholder and other types get null,
			// while Unity's Resources.Load returns null whenever nothing is at the path.
			return Placeholder(path, type);
		}

		internal static Object Placeholder(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(64, 64) { name = name };
			if (type == typeof(AudioClip) || type == typeof(AnimationClip) || type == typeof(Material) || type == typeof(Mesh))
			{
				Object o = (Object)Activator.CreateInstance(type);
				o.name = name;
				return o;
			}
			if (type.Name == "UIAtlas")
			{
				GameObject atlas = new GameObject(name);
				Host.Register(path, atlas);
				return atlas.AddComponent(type);
			}
			return null;
		}

		/// <summary>
		/// Neither method unloads anything here, unlike Unity, which frees the assets' memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// Nothing reads these attributes here, so RequireComponent adds no component, unlike Unity,
	/// which adds the required one along with the component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
