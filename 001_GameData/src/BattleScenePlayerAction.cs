/*
 * Enumerates commands a player can issue in the battle scene, numbered implicitly from None at 0.
 */
using UnityEngine;

public enum BattleScenePlayerAction
{
	None,
	
	Exit,

	Move,
	Wait,
	Defend,
	Action,
	
	SelectSpecialAction,
	SelectDefaultAction,
	SelectSpell,
	Activate,
	
	HintMode,
	
	Skip,
	
	KillAll
}
