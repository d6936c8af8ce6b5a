/*
 * Two anchor choices, Bottom and Top, for an animation placed on a creature stack.
 */
using UnityEngine;

public enum CreatureStackAnimationLocation
{
	Bottom,
	Top
}
