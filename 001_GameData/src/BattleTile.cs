using UnityEngine;
using System;

public enum BattleTileType
{
	None,
	
	Self,
	Move,
	MoveLast,
	Action,
	Activate,
	MoveActivate,
}

public struct BattleTile
{
	public bool marked;
	public int value;
	public BattleTileType type;
	public bool hint;
}
