// Stand-in for the game engine (UnityEngine): Time, Application, Screen, Debug, SystemInfo, Display.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>A fixed step per frame (EngineHost.FrameTime); time is scaled by timeScale.</summary>
	public static class Time
	{
		public static float deltaTime { get { return Engine.DeltaTime; } }
		public static float smoothDeltaTime { get { return Engine.DeltaTime; } }
		public static float unscaledDeltaTime { get { return Engine.FrameStep; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return (float)Engine.Time; } }
		public static float timeSinceLevelLoad { get { return (float)Engine.Time; } }
		public static float unscaledTime { get { return (float)Engine.UnscaledTime; } }
		public static float realtimeSinceStartup { get { return (float)Engine.RealTime; } }
		public static int frameCount { get { return Engine.FrameCount; } }
		public static float timeScale
		{
			get { return Engine.TimeScale; }
			set { Engine.TimeScale = Math.Max(0f, value); }
		}
	}

	public static class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static LogCallback s_Registered;
		public static void RegisterLogCallback(LogCallback handler) { s_Registered = handler; }
		internal static void ClearLogHandlers() { s_Registered = null; logMessageReceived = null; }
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			s_Registered?.Invoke(condition, stackTrace, type);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static int levelCount { get { return Engine.SceneOrder.Count; } }
		public static bool isLoadingLevel { get { return Engine.PendingScene != null || Engine.LoadingDepth > 0; } }

		/// <summary>Switches at the end of the frame to the scene registered under that name.</summary>
		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		public static void LoadLevel(int index)
		{
			if (index >= 0 && index < Engine.SceneOrder.Count) Engine.RequestScene(Engine.SceneOrder[index]);
			else Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
		}

		/// <summary>Only sets EngineHost.QuitRequested.</summary>
		public static void Quit() { EngineHost.QuitRequested = true; }

		/// <summary>Logs the URL and records it in EngineHost.OpenedUrls.</summary>
		public static void OpenURL(string url)
		{
			EngineHost.s_OpenedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static string version { get { return EngineHost.Version; } }
		public static string unityVersion { get { return "4.6.0f1"; } }
		public static string productName { get { return EngineHost.ProductName; } }
		public static string companyName { get { return EngineHost.CompanyName; } }
		public static string bundleIdentifier { get { return EngineHost.BundleIdentifier; } }

		public static string persistentDataPath { get { return EngineHost.DataFolder; } }
		public static string temporaryCachePath { get { return Path.Combine(EngineHost.DataFolder, "Cache"); } }
		public static string dataPath { get { return EngineHost.ContentFolder; } }
		public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsFolder ?? Path.Combine(EngineHost.ContentFolder, "StreamingAssets"); } }

		public static void CaptureScreenshot(string filename) { }
	}

	public static class Screen
	{
		internal static int s_Width = 1024, s_Height = 768;
		internal static float s_Dpi = 96f;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return s_Dpi; } }
		public static bool showCursor { get; set; } = true;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width; s_Height = height; fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.GetHashCode().ToString("x8"); } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int maxTextureSize { get { return 4096; } }
	}

	public class Display
	{
		public static Display[] displays { get; } = { new Display() };
		public static Display main { get { return displays[0]; } }
		public int systemWidth { get { return Screen.width; } }
		public int systemHeight { get { return Screen.height; } }
		public int renderingWidth { get { return Screen.width; } }
		public int renderingHeight { get { return Screen.height; } }
		public bool active { get; private set; } = true;
		public void Activate() { active = true; }
		public void Activate(int width, int height, int refreshRate) { active = true; }
	}

	/// <summary>Logs go to EngineHost's log (list + event) and, unless EngineHost.EchoLog is off, to stderr.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { EngineHost.Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { EngineHost.Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { EngineHost.Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { EngineHost.Write(LogType.Warning, message, context); }
		public static void LogError(object message) { EngineHost.Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { EngineHost.Write(LogType.Error, message, context); }
		public static void LogException(Exception exception) { EngineHost.Write(LogType.Exception, exception, null); }
		public static void LogException(Exception exception, Object context) { EngineHost.Write(LogType.Exception, exception, context); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void Assert(bool condition) { if (!condition) EngineHost.Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) EngineHost.Write(LogType.Assert, message, null); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}

	/// <summary>Failures are logged as LogType.Assert (or thrown when raiseExceptions is set).</summary>
	public static class Assert
	{
		public static bool raiseExceptions = false;

		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			EngineHost.Write(LogType.Assert, message + (userMessage == null ? "" : "\n" + userMessage), null);
		}

		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition) { IsFalse(condition, null); }
		public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
		public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
		public static void IsNull<T>(T value, string message) where T : class
		{
			if (value is Object o ? o != null : value != null) Fail("Value was not Null", message);
		}
		public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
		public static void IsNotNull<T>(T value, string message) where T : class
		{
			if (value is Object o ? o == null : value == null) Fail("Value was Null", message);
		}
		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message);
		}
		public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message);
		}
		public static void AreApproximatelyEqual(float expected, float actual) { AreApproximatelyEqual(expected, actual, 1E-05f, null); }
		public static void AreApproximatelyEqual(float expected, float actual, float tolerance) { AreApproximatelyEqual(expected, actual, tolerance, null); }
		public static void AreApproximatelyEqual(float expected, float actual, string message) { AreApproximatelyEqual(expected, actual, 1E-05f, message); }
		public static void AreApproximatelyEqual(float expected, float actual, float tolerance, string message)
		{
			if (Math.Abs(expected - actual) > tolerance) Fail("Values are not close enough. Expected: " + expected + " ~ " + actual, message);
		}
	}
}
