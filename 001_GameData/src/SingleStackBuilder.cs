/*
 * Builds a one-creature stack from the Creature on the same object. A boss gets boss indication
 * and no health bar. The builder then destroys itself.
 */
using UnityEngine;


public class SingleStackBuilder : CreatureStackBuilderBase {

public const string SingleUnitKey = "SingleUnit";

public override bool Configure() {
	return GetComponent<Creature>() != null;
}

public override Creature ConfigureStack(CreatureStack stack) {
	Creature creature = GetComponent<Creature>();
	stack.count = 1;
	stack.indicationType = creature.metadata.isBoss ? CreatureStackIndicationType.Boss : CreatureStackIndicationType.Count;
	stack.showHealthBar = !creature.metadata.isBoss;
	// Only the key's presence matters, and Player's difficulty scaling checks for it.
	stack.scriptData[SingleUnitKey] = null;
	Destroy(this);
	return creature;
}

}
