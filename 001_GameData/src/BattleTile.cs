/*
 * Per-tile battle state: a marked flag, an integer value, a hint flag and one BattleTileType kind.
 */
using UnityEngine;
using System;

public enum BattleTileType
{
	None,
	
	Self,
	Move,
	MoveLast,
	Action,
	ActivatePlaceableNotPassable,
	ActivatePlaceablePassable,
}

public struct BattleTile
{
	public bool marked;
	public int value;
	public BattleTileType type;
	public bool hint;
}
