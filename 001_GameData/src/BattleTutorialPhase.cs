/// <summary>
/// Numbers tutorial phases 1 to 13, nesting turn phases inside round phases inside battle start and
/// end.
/// </summary>
public enum BattleTutorialPhase
{
	BattleStart = 1,

	RoundStart = 2,

	TurnStart = 3,
	Decide = 4,
	SelectStart = 5,
	RagePopupStart = 6,
	RagePopupEnd = 7,
	SelectEnd = 8,
	ActionStart = 9,
	ActionEnd = 10,
	TurnEnd = 11,

	RoundEnd = 12,

	BattleEnd = 13
}
