/*
 * Lists three proximity cases for ranged actions, numbered implicitly from 0.
 */
using UnityEngine;

public enum ActionRangedProximity
{
	Allowed,
	Melee,
	Disallowed,
}
