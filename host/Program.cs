// The start: does the engine's part for the built game. Starts at scene "start" (or the scene named),
// then reads commands from standard input and prints what the scene shows. See README.md.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		var host = new GameHost(GameHost.DefaultDataFolder());
		host.Start(args.Length > 0 ? args[0] : "start", Console.Out);
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			host.Execute(line);
		}
		host.Stop();
		return 0;
	}
}
