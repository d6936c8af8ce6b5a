/*
 * Numbers tutorial commands explicitly from 1 to 5, so no named command equals the default 0.
 */
using UnityEngine;

public enum BattleTutorialCommand
{
	Move = 1,
	Action = 2,
	Defense = 3,
	SelectSpecial = 4,
	EndTurn = 5
}
