// Stand-in for the Steam client library (Steamworks): init, callbacks, user stats and achievements kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1
	}

	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct CGameID
	{
		public ulong m_GameID;
		public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId & 0xFFFFFFUL; }
		public static explicit operator ulong(CGameID that) { return that.m_GameID; }
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	/// <summary>A registered handler for callbacks of type T, run by SteamAPI.RunCallbacks.</summary>
	internal interface ICallbackHandler { Type DataType { get; } void Dispatch(object data); }

	public sealed class Callback<T> : IDisposable, ICallbackHandler where T : struct
	{
		public delegate void DispatchDelegate(T param);
		event DispatchDelegate m_Func;
		bool m_Registered;

		public Callback(DispatchDelegate func)
		{
			m_Func = func;
			SteamStandIn.s_Handlers.Add(this);
			m_Registered = true;
		}
		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }

		public void Dispose()
		{
			SteamStandIn.s_Handlers.Remove(this);
			m_Registered = false;
		}

		Type ICallbackHandler.DataType { get { return typeof(T); } }
		void ICallbackHandler.Dispatch(object data) { if (m_Registered) m_Func?.Invoke((T)data); }
	}

	/// <summary>Stand-in settings and state (not part of the Steam API): where achievements are stored, the app id
	/// and the game language.</summary>
	public static class SteamStandIn
	{
		/// <summary>Folder of SteamAchievements.txt; default as the engine stand-in's data folder.</summary>
		public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "game-standin-data");
		/// <summary>App id (environment variable STEAM_APPID, default 480).</summary>
		internal static uint AppId { get; set; } = uint.TryParse(Environment.GetEnvironmentVariable("STEAM_APPID"), out var id) ? id : 480u;
		/// <summary>Game language (environment variable STEAM_LANGUAGE, default "english").</summary>
		public static string Language { get; set; } = Environment.GetEnvironmentVariable("STEAM_LANGUAGE") is string l && l.Length > 0 ? l : "english";

		internal static bool Initialized { get; set; }
		internal static readonly List<ICallbackHandler> s_Handlers = new List<ICallbackHandler>();
		internal static readonly Queue<object> s_Queue = new Queue<object>();

		static List<KeyValuePair<string, bool>> s_Achievements;
		static string s_LoadedFrom;

		static string FilePath { get { return Path.Combine(DataFolder, "SteamAchievements.txt"); } }

		/// <summary>Achievements in the order first set: stored ones from the file, then changes not yet stored.</summary>
		internal static List<KeyValuePair<string, bool>> Achievements
		{
			get
			{
				if (s_Achievements != null && s_LoadedFrom == FilePath) return s_Achievements;
				s_LoadedFrom = FilePath;
				return s_Achievements = ReadFile();
			}
		}

		static List<KeyValuePair<string, bool>> ReadFile()
		{
			var list = new List<KeyValuePair<string, bool>>();
			if (File.Exists(FilePath))
				foreach (var line in File.ReadAllLines(FilePath))
				{
					var p = line.Split('\t');
					if (p.Length == 2 && p[0].Length > 0) list.Add(new KeyValuePair<string, bool>(p[0], p[1] == "1"));
				}
			return list;
		}

		internal static void Store()
		{
			var sb = new StringBuilder();
			foreach (var kv in Achievements) sb.Append(kv.Key).Append('\t').Append(kv.Value ? "1" : "0").Append('\n');
			Directory.CreateDirectory(DataFolder);
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Check()
		{
			if (!Initialized) throw new InvalidOperationException("Steamworks is not initialized.");
		}

		/// <summary>Achievements stored in the file (what a new session would read).</summary>
		public static IReadOnlyList<KeyValuePair<string, bool>> StoredAchievements
		{
			get { return ReadFile().AsReadOnly(); }
		}

		/// <summary>Shuts down, drops handlers, queued callbacks and unstored changes (tests call it between tests).</summary>
		public static void Reset()
		{
			Initialized = false;
			s_Handlers.Clear();
			s_Queue.Clear();
			s_Achievements = null;
		}
	}

	public static class SteamAPI
	{
		/// <summary>False: the game is taken as started through Steam.</summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }
		public static bool Init() { SteamStandIn.Initialized = true; return true; }
		public static void Shutdown() { SteamStandIn.Initialized = false; SteamStandIn.s_Queue.Clear(); }

		/// <summary>Delivers queued callbacks to the handlers registered for their type.</summary>
		public static void RunCallbacks()
		{
			if (!SteamStandIn.Initialized) return;
			int n = SteamStandIn.s_Queue.Count;
			for (int i = 0; i < n; i++)
			{
				object data = SteamStandIn.s_Queue.Dequeue();
				foreach (var h in SteamStandIn.s_Handlers.ToArray())
					if (h.DataType == data.GetType()) h.Dispatch(data);
			}
		}
	}

	public static class SteamClient
	{
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { SteamStandIn.Check(); }
	}

	public static class SteamApps
	{
		public static string GetCurrentGameLanguage() { SteamStandIn.Check(); return SteamStandIn.Language; }
	}

	public static class SteamUser
	{
		public static bool BLoggedOn() { SteamStandIn.Check(); return true; }
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() { SteamStandIn.Check(); return new AppId_t(SteamStandIn.AppId); }
	}

	public static class SteamUserStats
	{
		/// <summary>Queues a UserStatsReceived_t (this app, OK) for the next RunCallbacks.</summary>
		public static bool RequestCurrentStats()
		{
			SteamStandIn.Check();
			SteamStandIn.s_Queue.Enqueue(new UserStatsReceived_t
			{
				m_nGameID = (ulong)new CGameID(new AppId_t(SteamStandIn.AppId)),
				m_eResult = EResult.k_EResultOK
			});
			return true;
		}

		public static bool SetAchievement(string pchName) { return Set(pchName, true); }

		static bool Set(string name, bool achieved)
		{
			SteamStandIn.Check();
			if (string.IsNullOrEmpty(name)) return false;
			var list = SteamStandIn.Achievements;
			int i = list.FindIndex(kv => kv.Key == name);
			var entry = new KeyValuePair<string, bool>(name, achieved);
			if (i >= 0) list[i] = entry; else list.Add(entry);
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			SteamStandIn.Check();
			int i = SteamStandIn.Achievements.FindIndex(kv => kv.Key == pchName);
			pbAchieved = i >= 0 && SteamStandIn.Achievements[i].Value;
			return i >= 0;
		}

		/// <summary>Writes the achievements to the store file.</summary>
		public static bool StoreStats() { SteamStandIn.Check(); SteamStandIn.Store(); return true; }

		public static uint GetNumAchievements() { SteamStandIn.Check(); return (uint)SteamStandIn.Achievements.Count; }

		public static string GetAchievementName(uint iAchievement)
		{
			SteamStandIn.Check();
			var list = SteamStandIn.Achievements;
			return iAchievement < list.Count ? list[(int)iAchievement].Key : "";
		}

		/// <summary>No global statistics here.</summary>
		public static bool GetAchievementAchievedPercent(string pchName, out float pflPercent) { pflPercent = 0f; return false; }
	}
}
