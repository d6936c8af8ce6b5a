// Scene builders for the battle missions and their prefabs (the engine's part: objects and the fields the
// scripts look up, blank art).
using UnityEngine;

public partial class GameHost
{
	static void RegisterBattleScenes()
	{
	}

	static void RegisterBattlePrefabs()
	{
	}
}
