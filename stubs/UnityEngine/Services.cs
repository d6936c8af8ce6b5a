// Stand-in for the game engine (UnityEngine): Time, Application, Screen, Debug, SystemInfo, Display.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>A fixed step of 1/30 s per frame.</summary>
	public static class Time
	{
		public static float deltaTime { get { return Engine.FrameStep; } }
		public static float realtimeSinceStartup { get { return (float)Engine.RealTime; } }
		public static int frameCount { get { return Engine.FrameCount; } }
	}

	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		/// <summary>Switches at the end of the frame to the scene registered under that name.</summary>
		public static void LoadLevel(string name) { Engine.RequestScene(name); }

		/// <summary>Only sets EngineHost.QuitRequested.</summary>
		public static void Quit() { EngineHost.QuitRequested = true; }

		/// <summary>Logs the URL and records it in EngineHost.OpenedUrls.</summary>
		public static void OpenURL(string url)
		{
			EngineHost.s_OpenedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static string version { get { return "1.0"; } }

		public static string persistentDataPath { get { return EngineHost.DataFolder; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool showCursor { get; set; } = true;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
	}

	public class Display
	{
		public static Display[] displays { get; } = { new Display() };
		public static Display main { get { return displays[0]; } }
	}

	/// <summary>Logs go to EngineHost's log (list + event) and, unless EngineHost.EchoLog is off, to stderr.</summary>
	public static class Debug
	{
		public static void Log(object message) { EngineHost.Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { EngineHost.Write(LogType.Warning, message, null); }
		public static void LogError(object message) { EngineHost.Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { EngineHost.Write(LogType.Error, message, context); }
		public static void LogException(Exception exception) { EngineHost.Write(LogType.Exception, exception, null); }
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>The code only names this namespace (a using directive); nothing calls into it.</summary>
	public static class Assert { }
}
