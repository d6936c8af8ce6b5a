/*
 * Bit flags for target kinds, so values combine with |; for example Enemy | Ally is 3.
 */
using UnityEngine;

[System.FlagsAttribute]
public enum ActionTargetType
{
	None = 0,
	
	Enemy = 1 << 0,
	Ally = 1 << 1,
	FreeTile = 1 << 2,
	AnyTile = 1 << 3,
}
