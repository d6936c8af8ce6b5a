/*
 * Names the two choices, Self or Killer, for whom an action tied to a creature's death targets.
 */
using UnityEngine;

public enum ActionOnCreatureDeathTarget
{
	Self = 0,
	Killer = 1
}
