// Scene builders for the start, main menu, comics, demo end and test screens (the engine's part: objects and
// the fields the scripts look up, blank art).
using UnityEngine;

public partial class GameHost
{
	static void RegisterMenuScenes()
	{
	}

	static void RegisterMenuPrefabs()
	{
	}
}
