// Stand-in for the game engine (UnityEngine): cameras (orthographic math) and rendering data holders
// (renderers, meshes, materials, shaders, textures, text assets, fonts, text meshes). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>Orthographic camera math from the transform, orthographicSize, aspect and viewport rect.</summary>
	public class Camera : Behaviour
	{
		float m_Aspect = -1f;

		/// <summary>
		/// Cameras start orthographic here, while a new Unity camera starts in perspective.
		/// </summary>
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>Screen width/height (of the viewport) unless set.</summary>
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { m_Aspect = value; }
		}

		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			// The projection is always orthographic, whatever orthographic holds; Unity projects
			// through the field of view when orthographic is false.
			float h = orthographicSize, w = h * aspect;
			var local = new Vector3((p.x * 2f - 1f) * w, (p.y * 2f - 1f) * h, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize, w = h * aspect;
			return new Vector3((local.x / w + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		static IEnumerable<Camera> Enabled()
		{
			foreach (var go in Engine.SceneGameObjects())
				foreach (var c in go.m_Components)
					if (c is Camera cam && !cam.m_Destroyed && cam.m_Enabled) yield return cam;
		}

		/// <summary>The enabled camera tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var c in Enabled())
				{
					if (c.gameObject.tag == "MainCamera") return c;
					// If no enabled camera is tagged MainCamera, the first enabled camera is
					// returned; Unity returns null in that case.
					if ((object)first == null) first = c;
				}
				return first;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>(Enabled());
				var sorted = new List<Camera>();
				foreach (var c in list) { int i = sorted.FindLastIndex(s => s.depth <= c.depth); sorted.Insert(i + 1, c); }
				return sorted.ToArray();
			}
		}
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh
		{
			// Hands out the shared mesh itself, so edits through it reach every filter that shares
			// that mesh; Unity gives each filter its own copy on first access.
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	/// <summary>Keeps what is set; arrays are copied in and out as the engine does.</summary>
	public sealed class Mesh : Object, IDeepCopy
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_Triangles = new List<int[]> { new int[0] };

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = Copy(value); } }
		public Color32[] colors32
		{
			get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
			set { m_Colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
		}
		public int[] triangles
		{
			get { var all = new List<int>(); foreach (var t in m_Triangles) all.AddRange(t); return all.ToArray(); }
			set { m_Triangles = new List<int[]> { Copy(value) }; }
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0];
			m_Colors = new Color[0]; m_Triangles = new List<int[]> { new int[0] };
		}
		/// <summary>
		/// These bodies are empty and no bounds are kept, unlike Unity, which recomputes the mesh
		/// bounds.
		/// </summary>
		public void RecalculateBounds() { }
		public void MarkDynamic() { }
		public void Optimize() { }

		void IDeepCopy.DeepCopy() { m_Triangles = new List<int[]>(m_Triangles); }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader(string name) { this.name = name; }

		/// <summary>Every name answers with one shader object per name (no shader files here).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			// Unity returns null for a name that matches no shader.
			if (!s_Shaders.TryGetValue(name, out var s) || s == null) s_Shaders[name] = s = new Shader(name);
			return s;
		}
		internal static void ResetAll() { s_Shaders.Clear(); }
	}

	/// <summary>Keeps every texture set on it.</summary>
	public class Material : Object, IDeepCopy
	{
		Dictionary<string, object> m_Props = new Dictionary<string, object>();

		/// <summary>
		/// The shader argument is dropped and the material keeps no shader, unlike Unity's
		/// material.
		/// </summary>
		public Material(Shader shader) { }

		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string key, T fallback) { return m_Props.TryGetValue(key, out var v) && v is T t ? t : fallback; }

		public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }

		void IDeepCopy.DeepCopy() { m_Props = new Dictionary<string, object>(m_Props); }
	}

	public class Texture : Object
	{
		internal int m_Width;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	/// <summary>Knows its width (from LoadImage's PNG/JPEG header); nothing is decoded.</summary>
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			// Only the width is kept: height, format and mipmap are dropped, and SetPixel and both
			// Apply overloads below do nothing, so no pixel data is ever stored, unlike Unity's
			// texture.
			m_Width = width;
		}

		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// <summary>Takes the size from PNG/JPEG data; other data gives an 8x8 texture and false.</summary>
		public bool LoadImage(byte[] data)
		{
			if (TryReadImageSize(data, out int w, out int h)) { m_Width = w; return true; }
			m_Width = 8;
			return false;
		}

		internal static bool TryReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	/// <summary>Text or bytes served from a resource folder (or made by the host).</summary>
	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes ?? new byte[0]; this.name = name; }

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
	}

	[Serializable]
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public int size;
		public bool flipped;
	}

	/// <summary>A font answers GetCharacterInfo from the characterInfo it was given.</summary>
	public sealed class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		public Material material { get; set; }
		public FontTextureRebuildCallback textureRebuildCallback { get; set; }
		public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			foreach (var ci in characterInfo)
				if (ci.index == ch && (size == 0 || ci.size == 0 || ci.size == size)) { info = ci; return true; }
			info = default(CharacterInfo);
			return false;
		}
		public void RequestCharactersInTexture(string characters, int size) { }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public TextAnchor anchor { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
