// Scene builder for the world map and its prefabs (the engine's part: objects and the fields the scripts look
// up, blank art).
using UnityEngine;

public partial class GameHost
{
	static void RegisterWorldMapScenes()
	{
	}

	static void RegisterWorldMapPrefabs()
	{
	}
}
