/*
 * Melee attack: damages the creature on the target tile and rolls optional effects. It finds the
 * shortest walk that puts the owner next to the target, and target checks use that distance to
 * choose between acting in place, moving first, or refusing.
 */
using UnityEngine;
using RalteNex;

public class ActionMelee : CreatureAction
{
    public bool canRetaliate = true;
    public bool canProvokeRetaliation = true;
    public ActionDamage damage;
    public ActionEffect[] effects;

     /// <summary>
     /// Damage is applied whenever it is set, with no check on its values. Effects are each rolled
     /// against their chance: 0 or less never applies, 100 or more always does.
     /// </summary>
     public override void Apply()
    {
        if (targetTile.creature == null) return;

        if (damage != null) targetTile.creature.TakeActionDamage(owner, this, damage, 1.0f, animationSequence);

        if (effects != null && effects.Length > 0)
        {
            foreach (ActionEffect e in effects)
            {
                if (e.successPercent <= 0) continue;
                if (e.successPercent < 100 && Random.value * 100.0f > e.successPercent) continue;

                SingletonBehaviour<BattleScene>.current.AddEffect(e.effect, targetTile.creature, owner != null ? owner.count : 1);
            }
        }
    }

    /// <summary>
    /// Falls back to the base info when there is no damage.
    /// </summary>
    public override ActionDamageDisplayInfo GetDamageDisplayInfo()
    {
        if (damage == null) return base.GetDamageDisplayInfo();
        return new ActionDamageDisplayInfo() { type = damage.type, minValue = damage.minValue, maxValue = damage.maxValue };
    }

    public override bool CanRetaliate()
    {
        return canRetaliate;
    }

    public override bool CanProvokeRetaliation()
    {
        return canProvokeRetaliation;
    }

    /// <summary>
    /// Takes the midpoint of the computed range and counts a critical as half again. With 10 to 20
    /// damage and 20% critical chance: 15 * 1.1 = 16.5.
    /// </summary>
    public override float GetAverageDamage(CreatureStack enemy)
    {
        DamageData data = CreatureStack.CalculateDamageData(enemy, owner, this, damage, 1.0f);

        float baseDamage = (data.minValue + data.maxValue) * 0.5f;
        return (1.0f + damage.criticalPercent * 0.01f * 0.5f) * baseDamage;
    }

    /// <summary>
    /// A breadth-first search from the owner over passable tiles. When a tile borders the target
    /// and the owner may stand on it, the search returns that tile's step count and outputs it; if
    /// the owner already borders the target, it returns 0. The target itself is never expanded. It
    /// returns -1 with null when there is no owner or no tile qualifies.
    /// </summary>
    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        if (owner == null)
        {
            from = null;
            return -1;
        }

        FieldTile startTile = owner.tile;

        BattleScene battle = SingletonBehaviour<BattleScene>.current;
        UtilityMap utilityMap = battle.AcquireUtilityMap();

        utilityMap.map[startTile.tileX, startTile.tileY].marked = true;
        utilityMap.map[startTile.tileX, startTile.tileY].value = 0;
        utilityMap.queue.Enqueue(new IntVector2(startTile.tileX, startTile.tileY));
        while (utilityMap.queue.Count > 0)
        {
            IntVector2 bfsTile = utilityMap.queue.Dequeue();
            for (int i = 0; i < Utilities.DirectionCount; i++)
            {
                IntVector2 testTile = bfsTile + Utilities.Directions[i];
                FieldTile test = battle.field.GetTileAtIndex(testTile);
                // Reaching the target through an occupied tile does not count, and the search goes
                // on to other tiles.
                if (test == tile)
                {
                    if (battle.field.GetTileAtIndex(bfsTile).IsFreeFor(owner))
                    {
                        int h = utilityMap.map[bfsTile.x, bfsTile.y].value;
                        from = battle.field.GetTileAtIndex(bfsTile);
                        // The pooled map is released before the early return as well as at the
                        // end.
                        battle.ReleaseUtilityMap(utilityMap);
                        return h;
                    }
                }
                else
                {
                    if (test == null || !test.isPassableThrough || utilityMap.map[testTile.x, testTile.y].marked) continue;

                    utilityMap.map[testTile.x, testTile.y].marked = true;
                    utilityMap.map[testTile.x, testTile.y].value = utilityMap.map[bfsTile.x, bfsTile.y].value + 1;
                    utilityMap.queue.Enqueue(testTile);
                }
            }
        }

        battle.ReleaseUtilityMap(utilityMap);

        from = null;
        return -1;
    }

    public override ActionTargetCheckInfo CheckTarget(FieldTile target)
    {
        CreatureStack creature = target.creature;
        Player side = null;
        int dist = 0;
        if (owner != null)
        {
            dist = GetDistanceToAct(target, out _);
            // Refuses unreachable targets and moves that would use up every action point. With 3
            // points, a distance of 2 is allowed and a distance of 3 is not.
            if (dist < 0 || (dist > 0 && dist >= owner.GetActionPoints())) return ActionTargetCheckInfo.None;
            side = owner.player;
        }

        
        if (creature == null)
        {
            // Empty tiles are accepted only with the FreeTile flag, and always as an in-place
            // action.
            if ((targetType & ActionTargetType.FreeTile) != 0 && target.IsFreeFor(null)) return ActionTargetCheckInfo.Action;
            return ActionTargetCheckInfo.None;
        }
        // Without an owner, side is null, so creatures never match and only free tiles can pass.
        if (side != null && side == creature.player && (targetType & ActionTargetType.Ally) != 0) return dist == 0 ? ActionTargetCheckInfo.Action : ActionTargetCheckInfo.MoveAndAction;
        if (side != null && side != creature.player && (targetType & ActionTargetType.Enemy) != 0) return dist == 0 ? ActionTargetCheckInfo.Action : ActionTargetCheckInfo.MoveAndAction;
        return ActionTargetCheckInfo.None;
    }
}
