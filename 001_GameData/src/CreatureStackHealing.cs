/*
 * Three healing modes, numbered 0 to 2: hit points only, resurrect, spawn more.
 */
using UnityEngine;

public enum CreatureStackHealing
{
	HitPointsOnly, Resurrect, SpawnMore
}
