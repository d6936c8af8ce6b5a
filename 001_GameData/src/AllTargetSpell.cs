/*
 * Picks every live creature on the battlefield that passes a side and class filter and hands their
 * tiles to the multi-target spell logic, which ignores the tile passed to Logic. IsAvailable uses
 * the same filter, so the spell is offered only while at least one creature would be hit.
 */
using System.Collections.Generic;

public class AllTargetSpell : MultiTargetSpell
{
    public ActionTargetSide targetSide;
    public CreatureMetadata[] targetTypes;

    public override bool IsAvailable()
    {
        if (targetSide == ActionTargetSide.None)
            return false;

        if (!base.IsAvailable())
            return false;

        foreach (var target in SingletonBehaviour<BattleScene>.current.aliveCreatures)
        {
            if (AppliesTo(target))
                return true;
        }

        return false;
    }

    public override bool RequiresTargeting()
    {
        return false;
    }

    protected override void GetTargets(List<FieldTile> list)
    {
        if (targetSide == ActionTargetSide.None)
            return;

        foreach (var creature in SingletonBehaviour<BattleScene>.current.aliveCreatures)
        {
            if (AppliesTo(creature))
                list.Add(creature.tile);
        }
    }

    /// <summary>
    /// Neutral creatures never match. Sides are compared by PlayerSide, not by Player reference,
    /// and a null or empty targetTypes accepts any creature class.
    /// </summary>
    private bool AppliesTo(CreatureStack c)
    {
        if (targetType == ActionTargetType.None)
            return false;

        if (c.player.side == PlayerSide.Neutral)
            return false;

        if (targetSide == ActionTargetSide.Ally && c.player.side != player.side)
            return false;

        if (targetSide == ActionTargetSide.Enemy && c.player.side == player.side)
            return false;

        if (targetTypes != null && targetTypes.Length > 0)
        {
            foreach (var type in targetTypes)
            {
                if (c.creature.metadata.className == type.className)
                    return true;
            }

            return false;
        }

        return true;
    }
}
