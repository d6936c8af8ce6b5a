/*
 * Holds one battle's outcome in static fields, shared by any code that reads or writes them.
 */
using UnityEngine;

using GameData;

public static class BattleResult
{
	public static bool win;
	public static int goldPlus;
	public static int goldMinus;
	public static int gold;
	public static int xp;
}
