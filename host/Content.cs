// The game's content as the code loads it by path (Creatures/, Spells/, Items/ ...), built in code with blank art.
using UnityEngine;

public partial class GameHost
{
	static void RegisterContent()
	{
	}
}
