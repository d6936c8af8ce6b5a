// Scene builders for the start, main menu, comics, demo end and test screens (the engine's part: objects and
// the fields the scripts look up, blank art).
using UnityEngine;

public partial class GameHost
{
	static void RegisterMenuScenes()
	{
		EngineHost.RegisterScene("start", () =>
		{
			Build.MainCamera();
			var screen = Build.Add<StartScreen>("StartScreen");
			var levels = new[] { "mainmenu", "comics_start", "worldmap", "comics_end", "demo_end" };
			for (var i = 0; i < levels.Length; i++)
			{
				Build.SpriteButton("Level", screen.transform, -300f + 150f * i, 0f, 120f, 60f, null, b =>
				{
					b.Tag = levels[i];
					b.SendMessageOnTap = true;
				});
				Build.Text("Name", screen.transform.GetChild(i), levels[i]);
			}
		});
	}

	static void RegisterMenuPrefabs()
	{
	}
}
