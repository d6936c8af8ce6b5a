/*
 * Picks which side an action may target; Any is 3, the value of Enemy and Ally combined.
 */
using UnityEngine;

public enum ActionTargetSide
{
	None = 0,
	
	Enemy = 1,
	Ally = 2,
	Any = 3,
}
