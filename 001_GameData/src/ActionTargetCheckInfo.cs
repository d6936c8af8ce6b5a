/*
 * Labels outcomes of an action target check, numbered implicitly from None at 0.
 */
using System;
using UnityEngine;

public enum ActionTargetCheckInfo
{
	None,
	Action,
	MoveAndAction,
	ActionHalf,
	Hint,
}
