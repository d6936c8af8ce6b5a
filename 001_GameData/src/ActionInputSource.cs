/*
 * Lists where an action's input comes from: nothing, its owner, or its target.
 */
using UnityEngine;

public enum ActionInputSource
{
	None = 0,
	
	Owner = 1,
	Target = 2,
}
