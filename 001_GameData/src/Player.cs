/*
 * Holds one battle side's rage, spells and creature stacks. LoadArmy turns each active,
 * configurable child builder into a new CreatureStack object that takes over the builder's
 * position and parent. For the enemy side it then rescales the army to the saved difficulty. After
 * that it copies every stack into aliveArmy and initializes it with a random sort key. AddCreature
 * appends one stack later in the same way. The difficulty pass spends a leadership budget one step
 * at a time: on the weakest stack when growing, on the strongest when shrinking.
 */
using UnityEngine;
using System.Collections.Generic;


public class Player : MonoBehaviour {

public int maxRage;
public int rage;
public bool hideRageButton;
public PlayerSide side;
public bool onRightSide;
public Spell[] availableSpells;

/// <summary>
/// Both lists are created here, so LoadArmy and AddCreature can fill them straight away.
/// </summary>
public Player() {
	totalArmy = new List<CreatureStack>();
	aliveArmy = new List<CreatureStack>();
}

public List<CreatureStack> totalArmy {get; private set;}
public List<CreatureStack> aliveArmy {get; private set;}
public bool spellCasted {get; set;}

public void LoadArmy() {
	totalArmy.Clear();
	CreatureStackBuilderBase[] builders = GetComponentsInChildren<CreatureStackBuilderBase>();
	for (int i = 0; i < builders.Length; i++) {
		CreatureStackBuilderBase builder = builders[i];
		// Inactive builders and builders whose Configure returns false produce no stack.
		if (!builder.gameObject.activeInHierarchy) continue;
		if (!builder.Configure()) continue;
		GameObject stackObject = new GameObject();
		CreatureStack stack = stackObject.AddComponent<CreatureStack>();
		stackObject.transform.position = builder.transform.position;
		// The stack object becomes a sibling of its builder, and the creature is then moved under
		// the stack.
		stackObject.transform.parent = builder.transform.parent;
		Creature creature = builder.ConfigureStack(stack);
		stackObject.name = creature.GetComponent<CreatureMetadata>().className;
		creature.transform.position = stackObject.transform.position;
		creature.transform.parent = stackObject.transform;
		stack.creature = creature;
		totalArmy.Add(stack);
	}

	// Scaling runs before aliveArmy is filled and before Initialize, so both see the adjusted
	// counts and hit points.
	if (side == PlayerSide.Enemy) {
		AdjustArmyForDifficulty();
	}

	aliveArmy.Clear();
	if (aliveArmy.Capacity < totalArmy.Count) aliveArmy.Capacity = totalArmy.Count;
	aliveArmy.AddRange(totalArmy);
	for (int i = 0; i < totalArmy.Count; i++) {
		CreatureStack stack = totalArmy[i];
		stack.Initialize(this);
		stack.randomSort = Random.value;
	}
}

/// <summary>
/// Unlike LoadArmy, this parents the stack under the player and applies no difficulty scaling.
/// </summary>
public void AddCreature(CreatureStack stack) {
	stack.transform.parent = transform;
	totalArmy.Add(stack);
	aliveArmy.Add(stack);
	stack.Initialize(this);
	stack.randomSort = Random.value;
}

void AdjustArmyForDifficulty() {
	GameData.Tables.DifficultyInfo[] difficulties = GameData.Tables.Difficulties;
	int diff = GameData.Save.Current.Progress.difficulty;
	float armyFactor = difficulties[diff].armyFactor;
	// A factor of exactly 1 leaves the army unchanged.
	if (armyFactor == 1f) return;

	int leadership = 0;
	for (int i = totalArmy.Count - 1; i >= 0; i--) {
		leadership += totalArmy[i].power;
	}

	// The factor gets a leadership-dependent extra. For example, with min and max leadership of
	// 100 and 300, extras of 0.2 and 0, and leadership 200, the extra is Lerp(0.2, 0, 0.5) = 0.1.
	if (leadership <= difficulties[diff].armyExtraMinLeadership) {
		armyFactor += difficulties[diff].armyExtraMinFactor;
	} else if (leadership >= difficulties[diff].armyExtraMaxLeadership) {
		armyFactor += difficulties[diff].armyExtraMaxFactor;
	} else {
		float meanFactor = Mathf.Lerp(difficulties[diff].armyExtraMinFactor, difficulties[diff].armyExtraMaxFactor, (leadership - difficulties[diff].armyExtraMinLeadership) / (float)(difficulties[diff].armyExtraMaxLeadership - difficulties[diff].armyExtraMinLeadership));
		armyFactor += meanFactor;
	}

	// The budget is rounded up to a multiple of 20. For example, a factor of 1.3 with leadership
	// 250 gives 75, which becomes 80.
	int budget = Mathf.RoundToInt(Mathf.Abs(armyFactor - 1f) * leadership);
	if (budget % 20 != 0) {
		budget += 20 - (budget % 20);
	}

	// Before any budget is spent, each boss stack's hitPoints is raised by its creature's
	// maxHitPoints.
	for (int i = totalArmy.Count - 1; i >= 0; i--) {
		CreatureStack stack = totalArmy[i];
		if (stack.creature.metadata.isBoss) {
			stack.hitPoints += stack.creature.attributes.maxHitPoints;
		}
	}

	// Each round invests in the stack with the lowest power whose cost fits the budget, with ties
	// going to the lower cost. A boss gains hitPoints in maxHitPoints, and any other stack gains
	// one creature. The loop stops when no cost fits.
	if (armyFactor > 1f) {
		for (;;) {
			int invested = -1;
			int investedPower = -1;
			int investedLeadership = -1;
			for (int i = totalArmy.Count - 1; i >= 0; i--) {
				CreatureStack investingStack = totalArmy[i];
				// Single-unit stacks only grow when they are bosses.
				if (investingStack.scriptData.ContainsKey(SingleStackBuilder.SingleUnitKey) && !investingStack.creature.metadata.isBoss) continue;
				int investingLeadership = investingStack.creature.metadata.leadership;
				if (investingStack.creature.metadata.isBoss) investingLeadership *= investingStack.count;
				if (investingLeadership > budget) continue;
				// A boss's cost scales with count, and its power uses integer division. For
				// example, 150 / 100 gives a multiplier of 1.
				int investingPower = investingStack.creature.metadata.isBoss ? (investingStack.creature.metadata.leadership * investingStack.count * (investingStack.creature.attributes.maxHitPoints / investingStack.hitPoints)) : investingStack.power;
				// The scan runs from the end with strict comparisons, so a full tie goes to the
				// stack latest in totalArmy.
				if (invested == -1 || investingPower < investedPower || (investingPower == investedPower && investingLeadership < investedLeadership)) {
					invested = i;
					investedPower = investingPower;
					investedLeadership = investingLeadership;
				}
			}

			if (invested == -1) break;

			budget -= investedLeadership;
			if (totalArmy[invested].creature.metadata.isBoss) {
				totalArmy[invested].creature.attributes.maxHitPoints += totalArmy[invested].hitPoints;
			} else {
				totalArmy[invested].count++;
			}
		}
	} else {
		// Each round removes one creature from the strongest eligible stack, with ties going to
		// the higher leadership.
		for (;;) {
			int invested = -1;
			int investedPower = -1;
			int investedLeadership = -1;
			for (int i = totalArmy.Count - 1; i >= 0; i--) {
				CreatureStack investingStack = totalArmy[i];
				if (investingStack.scriptData.ContainsKey(SingleStackBuilder.SingleUnitKey)) continue;
				if (investingStack.creature.metadata.isBoss) continue;
				int investingLeadership = investingStack.creature.metadata.leadership;
				if (investingLeadership > budget) continue;
				// A stack is never reduced below one creature.
				if (investingStack.count <= 1) continue;
				int investingPower = investingStack.power;
				if (invested == -1 || investingPower > investedPower || (investingPower == investedPower && investingLeadership > investedLeadership)) {
					invested = i;
					investedPower = investingPower;
					investedLeadership = investingLeadership;
				}
			}

			if (invested == -1) break;

			budget -= investedLeadership;
			totalArmy[invested].count--;
		}
	}
}

}
