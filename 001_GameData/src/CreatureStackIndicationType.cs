/*
 * Three indicator kinds for a stack, None, Count and Boss, numbered 0 to 2.
 */
using UnityEngine;

public enum CreatureStackIndicationType
{
	None,
	Count,
	Boss
}
