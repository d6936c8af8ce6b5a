// Stand-in for the game engine (UnityEngine): the host-facing control surface (not part of the engine's API).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>One entry of the engine log.</summary>
	public sealed class LogEntry
	{
		public LogType Type { get; }
		public string Message { get; }
		internal LogEntry(LogType type, string message)
		{
			Type = type; Message = message;
		}
		public override string ToString() { return Type + ": " + Message; }
	}

	/// <summary>
	/// What a host program (or a test) uses to run the stand-in engine: folders, scene and resource registries,
	/// the frame loop, input, and what the game asked of the engine (log, quit, opened URLs). See ENGINE_API.md.
	/// </summary>
	public static class EngineHost
	{
		static readonly string DefaultDataFolder = Path.Combine(Path.GetTempPath(), "game-standin-data");

		/// <summary>Application.persistentDataPath; PlayerPrefs.txt lives here.</summary>
		public static string DataFolder { get; set; } = DefaultDataFolder;

		/// <summary>Also write each log entry to stderr (default true).</summary>
		public static bool EchoLog { get; set; } = true;
		public static event Action<LogEntry> LogReceived;
		static readonly List<LogEntry> s_Log = new List<LogEntry>();
		public static IReadOnlyList<LogEntry> Log { get { return s_Log; } }

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; set; }
		internal static readonly List<string> s_OpenedUrls = new List<string>();
		/// <summary>The texts OnGUI drew in the last frame (labels and buttons).</summary>
		public static IReadOnlyList<string> GuiTexts { get { return GUI.s_Texts; } }
		/// <summary>Every URL passed to Application.OpenURL, in order.</summary>
		public static IReadOnlyList<string> OpenedUrls { get { return s_OpenedUrls; } }

		internal static void Write(LogType type, object message, Object context)
		{
			var ex = message as Exception;
			string text = ex != null ? ex.GetType().Name + ": " + ex.Message : (message == null ? "Null" : message.ToString());
			var entry = new LogEntry(type, text);
			s_Log.Add(entry);
			if (EchoLog)
			{
				try { Console.Error.WriteLine("[" + type + "] " + (ex != null ? ex.ToString() : text)); }
				catch (Exception) { }
			}
			LogReceived?.Invoke(entry);
		}

		// ---------------------------------------------------------------- resources
		/// <summary>Text/image files under this folder answer Resources.Load("dir/name") (any extension).</summary>
		public static void AddResourceFolder(string path) { if (!Resources.s_Folders.Contains(path)) Resources.s_Folders.Add(path); }

		/// <summary>Resources.Load(path) runs factory once (inside an asset scope) and caches the result.</summary>
		public static void RegisterResource(string path, Func<Object> factory)
		{
			string key = Resources.Norm(path);
			Resources.s_Factories[key] = factory;
			Resources.s_Cache.Remove(key);
		}

		/// <summary>Runs build inside an asset scope and returns what it made: GameObjects created inside are assets
		/// (prefabs): no messages, not found by lookups, kept across scenes.</summary>
		public static T BuildAsset<T>(Func<T> build) where T : Object
		{
			Engine.AssetDepth++;
			try { return build(); }
			finally { Engine.AssetDepth--; }
		}

		/// <summary>Marks a GameObject (or a component's GameObject) and its children as assets (a live one gets OnDisable first).</summary>
		internal static void MarkAsset(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if ((object)go == null) return;
			if (Engine.IsLive(go)) Engine.HierarchyActiveChanged(go, false);
			var all = new List<GameObject>();
			Engine.CollectAll(go, all);
			foreach (var g in all) g.m_IsAsset = true;
		}

		// ---------------------------------------------------------------- scenes
		/// <summary>Application.LoadLevel(name) builds the scene with builder (objects it creates are the scene).</summary>
		public static void RegisterScene(string name, Action builder)
		{
			if (!Engine.Scenes.ContainsKey(name)) Engine.SceneOrder.Add(name);
			Engine.Scenes[name] = builder;
		}
		public static IReadOnlyList<string> SceneNames { get { return Engine.SceneOrder; } }

		/// <summary>Switches to the scene now (false and an error logged for an unknown name).</summary>
		public static bool LoadScene(string name)
		{
			bool ok = Engine.SwitchScene(name);
			Engine.ProcessDestroys();
			return ok;
		}

		/// <summary>The scene's root objects (including kept ones, excluding assets), in creation order.</summary>
		public static GameObject[] GetRootObjects()
		{
			var list = new List<GameObject>();
			foreach (var go in Engine.GameObjects)
				if (!go.m_Destroyed && !go.m_IsAsset && (object)go.transform.m_Parent == null) list.Add(go);
			return list.ToArray();
		}

		// ---------------------------------------------------------------- frames
		/// <summary>One frame: input, pending Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines,
		/// deferred destroys, pending scene switch.</summary>
		public static void Step() { Engine.Step(); }
		public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Engine.Step(); }
		/// <summary>Runs frames until seconds of game time have passed, or quit.</summary>
		public static void RunSeconds(float seconds)
		{
			double end = Engine.Time + seconds - 1e-6;
			while (Engine.Time < end && !QuitRequested) Engine.Step();
		}
		/// <summary>Runs frames until condition holds (true) or maxFrames pass (false).</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Engine.Step();
			}
			return condition();
		}

		// ---------------------------------------------------------------- input (applies at the next Step)
		public static void KeyDown(KeyCode key) { Input.KeyDown(key); }
		public static void KeyUp(KeyCode key) { Input.KeyUp(key); }
		public static void MouseMove(Vector2 screenPoint) { Input.MouseMove(screenPoint); }
		public static void MouseDown(Vector2 screenPoint, int button = 0) { Input.MouseDown(screenPoint, button); }
		public static void MouseUp(Vector2 screenPoint, int button = 0) { Input.MouseUp(screenPoint, button); }
		public static void TouchDown(Vector2 screenPoint, int fingerId = 0) { Input.TouchChange(fingerId, screenPoint, TouchPhase.Began); }
		public static void TouchMove(Vector2 screenPoint, int fingerId = 0) { Input.TouchChange(fingerId, screenPoint, TouchPhase.Moved); }
		public static void TouchUp(Vector2 screenPoint, int fingerId = 0) { Input.TouchChange(fingerId, screenPoint, TouchPhase.Ended); }

		// ---------------------------------------------------------------- end / reset
		/// <summary>What the engine does when the application ends: OnApplicationQuit to every script, PlayerPrefs
		/// saved, then every object destroyed (OnDisable/OnDestroy).</summary>
		public static void Shutdown()
		{
			foreach (var c in Engine.Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) Engine.CallMessage(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
			Engine.DestroyAll();
		}

		/// <summary>
		/// Destroys everything (scene, kept objects, assets, registered resources), clears the scene and resource
		/// registries, resource folders, coroutines, log, opened URLs and input, sets time and frame count to 0,
		/// the random seed to 0, the quit flag off and forgets unsaved PlayerPrefs. The folder settings stay.
		/// </summary>
		public static void Reset()
		{
			Engine.DestroyAll();
			Resources.Clear();
			Engine.Scenes.Clear();
			Engine.SceneOrder.Clear();
			Shader.ResetAll();
			Application.s_LoadedLevelName = "";
			Engine.Time = Engine.RealTime = 0;
			Engine.FrameCount = 0;
			Input.Clear();
			PlayerPrefs.Forget();
			Random.InitState(0);
			QuitRequested = false;
			s_OpenedUrls.Clear();
			s_Log.Clear();
		}
	}
}
