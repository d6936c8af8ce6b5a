/*
 * Exposes the ordering values, kind and expiry of a creature or effect actor in battle.
 */
using UnityEngine;

public enum BattleSceneActorType
{
	Creature,
	Effect
}

public interface IBattleSceneActor
{
	int initiative { get; }
	float order { get; }
	int extraOrder { get; }
	bool isWaiting { get; }
	BattleSceneActorType type { get; }
	bool expired { get; }
}
