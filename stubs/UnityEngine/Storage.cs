// Stand-in for the game engine (UnityEngine): Resources (host registry + resource folders), PlayerPrefs (file in
// the data folder) and WWW (file:// URLs only; no network here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Answers from what the host registered (path → object, or path → factory run once in an asset scope and cached),
	/// then from files under the registered resource folders ("Foo/bar" finds Foo/bar.&lt;any extension&gt;: images
	/// give a Texture2D, anything else a TextAsset). A missing path gives null.
	/// </summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Objects = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Func<Object>> s_Factories = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> s_Folders = new List<string>();

		internal static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { return Match(Get(Norm(path)), systemTypeInstance); }

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string prefix = Norm(path);
			var keys = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var k in s_Objects.Keys) if (Under(k, prefix)) keys.Add(k);
			foreach (var k in s_Factories.Keys) if (Under(k, prefix)) keys.Add(k);
			foreach (var folder in s_Folders)
			{
				string dir = Path.Combine(folder, prefix);
				if (!Directory.Exists(dir)) continue;
				foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(folder, f).Replace('\\', '/');
					keys.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
				}
			}
			var result = new List<Object>();
			foreach (var k in keys)
			{
				var o = Match(Get(k), systemTypeInstance);
				if (o != null) result.Add(o);
			}
			return result.ToArray();
		}

		static bool Under(string key, string prefix)
		{
			return prefix.Length == 0 || key.Equals(prefix, StringComparison.OrdinalIgnoreCase)
				|| key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase);
		}

		static Object Match(Object o, Type type)
		{
			if (o == null) return null;
			if (type == null || type.IsInstanceOfType(o)) return o;
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static Object Get(string key)
		{
			if (s_Objects.TryGetValue(key, out var direct) && direct != null) return direct;
			if (s_Cache.TryGetValue(key, out var cached) && cached != null) return cached;
			Object made = null;
			if (s_Factories.TryGetValue(key, out var factory))
			{
				Engine.AssetDepth++;
				try { made = factory(); }
				finally { Engine.AssetDepth--; }
				EngineHost.MarkAsset(made);
			}
			else made = FromFile(key);
			if (made != null) s_Cache[key] = made;
			return made;
		}

		static Object FromFile(string key)
		{
			string dirPart = Path.GetDirectoryName(key) ?? "", file = Path.GetFileName(key);
			foreach (var folder in s_Folders)
			{
				string dir = Path.Combine(folder, dirPart);
				if (!Directory.Exists(dir)) continue;
				foreach (var f in Directory.GetFiles(dir, file + ".*"))
				{
					if (!Path.GetFileNameWithoutExtension(f).Equals(file, StringComparison.OrdinalIgnoreCase)) continue;
					byte[] bytes = File.ReadAllBytes(f);
					string ext = Path.GetExtension(f).ToLowerInvariant();
					// Every file that is not one of these images becomes a TextAsset here, while
					// Unity imports only known text extensions (such as .txt, .json or .bytes) as
					// a TextAsset.
					if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
					{
						var tex = new Texture2D(2, 2) { name = file };
						tex.LoadImage(bytes);
						return tex;
					}
					return new TextAsset(bytes, file);
				}
			}
			return null;
		}

		/// <summary>Drops a factory- or file-made object from the cache, so the next Load makes it again.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var k in new List<string>(s_Cache.Keys))
				if (ReferenceEquals(s_Cache[k], assetToUnload)) s_Cache.Remove(k);
		}

		internal static void Clear()
		{
			foreach (var o in s_Objects.Values) Engine.DestroyNow(o);
			foreach (var o in s_Cache.Values) Engine.DestroyNow(o);
			s_Objects.Clear(); s_Factories.Clear(); s_Cache.Clear(); s_Folders.Clear();
		}
	}

	/// <summary>Kept in memory; Save (and EngineHost.Shutdown) writes them to PlayerPrefs.txt in the data folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		/// <summary>
		/// Keeps the prefs in a tab-separated text file in the data folder, unlike Unity's Windows
		/// player, which stores them in the registry.
		/// </summary>
		static string FilePath { get { return Path.Combine(EngineHost.DataFolder, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values != null && s_LoadedFrom == path) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = path;
				if (File.Exists(path))
					foreach (var line in File.ReadAllLines(path))
					{
						var parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Uri.UnescapeDataString(parts[1]), val = Uri.UnescapeDataString(parts[2]);
						switch (parts[0])
						{
							case "i": s_Values[key] = int.Parse(val, CultureInfo.InvariantCulture); break;
							case "f": s_Values[key] = float.Parse(val, CultureInfo.InvariantCulture); break;
							default: s_Values[key] = val; break;
						}
					}
				return s_Values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(val)).Append('\n');
			}
			Directory.CreateDirectory(EngineHost.DataFolder);
			File.WriteAllText(FilePath, sb.ToString());
		}

		/// <summary>Forgets unsaved values; the next read loads the file again.</summary>
		internal static void Forget() { s_Values = null; s_LoadedFrom = null; }
	}

	/// <summary>Serves file:// URLs at once (bytes, image into a texture); any other URL ends with an error.</summary>
	public class WWW : IDisposable
	{
		byte[] m_Bytes;

		/// <summary>
		/// Reads the file during construction, so isDone is true at once; in Unity the download
		/// runs in the background and isDone stays false until it finishes.
		/// </summary>
		public WWW(string url) { Fetch(url); }

		void Fetch(string url)
		{
			// Only file URLs are read; Unity's WWW also fetches http and https addresses, which
			// here end with an error and no bytes.
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(7).Split('?')[0]); // a query is no part of the file's path
				if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1); // file:///C:/...
				if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
				else error = "Couldn't open file " + path;
			}
			else error = "Cannot connect to destination host (no network: only file:// URLs are served)";
			m_Bytes = m_Bytes ?? new byte[0];
		}

		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public int size { get { return m_Bytes.Length; } }
		public byte[] bytes { get { return m_Bytes; } }

		public void LoadImageIntoTexture(Texture2D tex) { if (error == null) tex.LoadImage(m_Bytes); }

		/// <summary>
		/// Does nothing in this stub; Unity's Dispose aborts a download that is still running and
		/// releases its data.
		/// </summary>
		public void Dispose() { }
	}
}
