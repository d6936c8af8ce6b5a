// The start's core: the engine's part for the built game. It points the engine and Steam stand-ins at the
// data folder, registers the scenes and prefabs (built in code, blank art), sets going the services a first
// scene would, runs the frame loop and stands in for screen and touch through text commands.
using System;
using System.IO;
using Steamworks;
using UnityEngine;

public partial class GameHost
{
	static GameHost current;
	TextWriter output = TextWriter.Null;

	/// <summary>GAME_DATA_DIR, else a folder under the user's home.</summary>
	public static string DefaultDataFolder()
	{
		var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".strategy-game") : dir;
	}

	/// <summary>CROSS_PROMO_URL, else the manifest shipped beside the host (a local file).</summary>
	public static string CrossPromoUrl()
	{
		var url = Environment.GetEnvironmentVariable("CROSS_PROMO_URL");
		return string.IsNullOrEmpty(url) ? new Uri(Path.Combine(AppContext.BaseDirectory, "CrossPromo", "manifest.json")).AbsoluteUri : url;
	}

	public GameHost(string dataFolder)
	{
		Directory.CreateDirectory(dataFolder);
		EngineHost.Reset();
		SteamStandIn.Reset();
		EngineHost.DataFolder = SteamStandIn.DataFolder = dataFolder;
		EngineHost.AddResourceFolder(Path.Combine(AppContext.BaseDirectory, "Resources"));
		EngineHost.EchoLog = false;
		if (current == null)
		{
			EngineHost.LogReceived += e => current.output.WriteLine("[" + e.Type + "] " + e.Message);
		}
		current = this;
		RegisterScenes();
		RegisterPrefabs();
	}

	/// <summary>Sets going what the game's first scene would, then loads <paramref name="scene"/>.</summary>
	public void Start(string scene, TextWriter output = null)
	{
		this.output = output ?? TextWriter.Null;
		if (!SteamManager.current.isAvailable)
		{
			this.output.WriteLine("Steam is not available");
		}
		AchievementManager.Initialize();
		StatisticsManager.Initialize();
		CrossPromoManager.current.Configure(CrossPromoUrl());
		EngineHost.MouseMove(new Vector2(Screen.width / 2f, Screen.height / 2f));
		if (!EngineHost.LoadScene(scene))
		{
			this.output.WriteLine("no scene " + scene + "; scenes: " + string.Join(", ", EngineHost.SceneNames));
			return;
		}
		EngineHost.RunSeconds(1f);
		Show();
	}

	public void Stop()
	{
		EngineHost.Shutdown();
		output.Flush();
	}
}
