/*
 * Buffs up to a set number of randomly chosen living creatures that match a side and, optionally,
 * a list of creature types; the mass-buff base class animates and applies the action.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionBuffRandom : ActionBuffMass
{
    public ActionTargetSide targetSide;
    public CreatureMetadata[] targetTypes;
    public int maxTargets = 1;

    public override bool IsAvailable()
    {
        if (targetSide == ActionTargetSide.None) return false;

        if (!base.IsAvailable()) return false;

        List<CreatureStack> creatures = SingletonBehaviour<BattleScene>.current.aliveCreatures;
        foreach (CreatureStack c in creatures) if (AppliesTo(c)) return true;
        return false;
    }

    /// <summary>
    /// After collecting matches, it removes random entries until no more than maxTargets remain.
    /// With 5 matches and maxTargets 2, three removals leave two tiles in their original order. A
    /// maxTargets of 0 or less empties the list.
    /// </summary>
    protected override void GetTargets(List<FieldTile> list)
    {
        if (targetSide == ActionTargetSide.None) return;

        List<CreatureStack> creatures = SingletonBehaviour<BattleScene>.current.aliveCreatures;
        foreach (CreatureStack c in creatures) if (AppliesTo(c)) list.Add(c.tile);
        while (list.Count > 0 && list.Count > maxTargets) list.RemoveAt(Random.Range(0, list.Count));
    }

    /// <summary>
    /// Neutral creatures never qualify, and neither does anything when the target type is None.
    /// Ally keeps creatures on the owner's side and Enemy keeps the others. A null or empty type
    /// list accepts every type; otherwise class names must match.
    /// </summary>
    private bool AppliesTo(CreatureStack c)
    {
        if (targetType == ActionTargetType.None) return false;

        if (c.player.side == PlayerSide.Neutral) return false;
        if (targetSide == ActionTargetSide.Ally && c.player.side != player.side) return false;
        if (targetSide == ActionTargetSide.Enemy && c.player.side == player.side) return false;
        if (targetTypes != null && targetTypes.Length > 0)
        {
            foreach (CreatureMetadata t in targetTypes)
            {
                if (c.creature.metadata.className == t.className)
                {
                    return true;
                }
            }
            return false;
        }
        return true;
    }
}
