// Test helper: a fresh engine, Steam store and data folder per test, and the start program (GameHost) to drive
// scenes with the same commands a player types.
using System;
using System.IO;
using System.Reflection;
using GameData;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter Output = new StringWriter();
	protected readonly GameHost Host;

	protected GameTest()
	{
		Host = new GameHost(DataFolder);
		FreshStart();
	}

	/// <summary>What a new launch starts with; the game keeps these in statics, and the tests share one process:
	/// slot 0 and the achievements record of this data folder, not yet reported to Steam.</summary>
	protected static void FreshStart()
	{
		typeof(AchievementManager).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		SaveManager.current.currentSlot = 0;
		SaveManager.current.ReloadSlotData();
		SaveManager.current.Load(Achievements.Current);
	}

	/// <summary>Starts the game at <paramref name="scene"/> as the start program does.</summary>
	protected void Start(string scene)
	{
		Host.Start(scene, Output);
	}

	/// <summary>Runs command lines (tap, key, wait, show ...) as typed at the start program.</summary>
	protected string Run(params string[] commands)
	{
		var from = Output.GetStringBuilder().Length;
		foreach (var command in commands)
		{
			Host.Execute(command);
		}
		return Output.ToString().Substring(from);
	}

	protected static void NoErrors()
	{
		Assert.DoesNotContain(EngineHost.Log, e => e.Type == LogType.Exception || e.Type == LogType.Error);
	}

	public void Dispose()
	{
		EngineHost.Shutdown();
		try
		{
			Directory.Delete(DataFolder, true);
		}
		catch (IOException)
		{
		}
	}
}
