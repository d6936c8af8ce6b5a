/*
 * Buffs a single creature: optional damage, then a stack effect on the creature at the target
 * tile. It also measures how far the owner must walk before the target is within range. That
 * measure runs two breadth-first passes over one pooled utility map from the battle scene: the
 * first marks every tile within range of the target, and the second walks out from the owner until
 * it meets a marked tile the owner can stand on.
 */
using UnityEngine;
using RalteNex;

public class ActionBuff : CreatureAction
{
    public ActionDamage damage;
    public CreatureStackEffectBuilder effect;

    public override bool CanRetaliate()
    {
        return false;
    }

    public override bool CanProvokeRetaliation()
    {
        return false;
    }

    /// <summary>
    /// Does nothing on an empty tile. Damage is dealt only when its maximum is above zero, and the
    /// effect is added afterwards, sized by the owner's stack count.
    /// </summary>
    public override void Apply()
    {
        CreatureStack creature = targetTile.creature;
        if (creature == null) return;

        if (damage.maxValue > 0) creature.TakeActionDamage(owner, this, damage, 1.0f, animationSequence);

        SingletonBehaviour<BattleScene>.current.AddEffect(effect, creature, owner.count);
    }

    /// <summary>
    /// Returns the steps the owner must move to get the target into range and outputs the tile to
    /// act from. It returns 0 with the owner's own tile when no move is needed, and -1 with null
    /// when no free, reachable tile is in range. A range of zero or less always acts from where the
    /// owner stands.
    /// </summary>
    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        if (range <= 0)
        {
            from = owner != null ? owner.tile : null;
            return 0;
        }

        BattleScene battle = SingletonBehaviour<BattleScene>.current;
        UtilityMap utilityMap = battle.AcquireUtilityMap();

        // A marked tile at distance d from the target holds -(d + 2), so every marked value is -2
        // or lower: the start holds -2 and its neighbours -3. Cells not yet visited are expected
        // to hold a non-negative value.
        utilityMap.map[tile.tileX, tile.tileY].value = -(1 + 1);
        utilityMap.queue.Enqueue(new IntVector2(tile.tileX, tile.tileY));
        while (utilityMap.queue.Count > 0)
        {
            IntVector2 bfsTile = utilityMap.queue.Dequeue();
            // Recovers d + 1 from the stored value; for the start this is -(-2) - 1 = 1.
            int tileH = -utilityMap.map[bfsTile.x, bfsTile.y].value - 1;
            for (int i = 0; i < Utilities.DirectionCount; i++)
            {
                IntVector2 testTile = bfsTile + Utilities.Directions[i];
                FieldTile test = battle.field.GetTileAtIndex(testTile);
                if (test == null || utilityMap.map[testTile.x, testTile.y].value < 0) continue;

                utilityMap.map[testTile.x, testTile.y].value = -(tileH + 1) - 1;
                // Neighbours are always marked but are expanded only while inside the range. With
                // range 2, distance-1 tiles are expanded and distance-2 tiles are only marked, so
                // the marked set is exactly the tiles within range. This pass ignores passability.
                if (range >= tileH + 1) utilityMap.queue.Enqueue(testTile);
            }
        }

        FieldTile from0 = owner.tile;
        int c = utilityMap.map[from0.tileX, from0.tileY].value;
        int h = -1;
        // Any value below -1 means the owner already stands within range.
        if (c < -1)
        {
            from = from0;
            h = 0;
        }
        else
        {
            from = null;

            // The second pass reuses the same map: it tracks visits with the marked flag and
            // overwrites value with the step count from the owner.
            utilityMap.map[from0.tileX, from0.tileY].marked = true;
            utilityMap.map[from0.tileX, from0.tileY].value = 0;
            utilityMap.queue.Enqueue(new IntVector2(from0.tileX, from0.tileY));
            while (h == -1 && utilityMap.queue.Count > 0)
            {
                IntVector2 bfsTile = utilityMap.queue.Dequeue();
                for (int i = 0; i < Utilities.DirectionCount; i++)
                {
                    IntVector2 testTile = bfsTile + Utilities.Directions[i];
                    FieldTile test = battle.field.GetTileAtIndex(testTile);
                    if (test == null || !test.isPassableThrough || utilityMap.map[testTile.x, testTile.y].marked) continue;

                    c = utilityMap.map[testTile.x, testTile.y].value;
                    // The first in-range tile the owner can occupy wins, at the expanding tile's
                    // count plus one; reached from a tile 2 steps out, it gives 3. The break,
                    // together with the h check on the while, ends both loops.
                    if (c < -1 && test.IsFreeFor(owner))
                    {
                        h = utilityMap.map[bfsTile.x, bfsTile.y].value + 1;
                        from = test;
                        break;
                    }
                    else
                    {
                        utilityMap.map[testTile.x, testTile.y].marked = true;
                        utilityMap.map[testTile.x, testTile.y].value = utilityMap.map[bfsTile.x, bfsTile.y].value + 1;
                        utilityMap.queue.Enqueue(testTile);
                    }
                }
            }
        }

        // The pooled map is handed back on every path through this method.
        battle.ReleaseUtilityMap(utilityMap);

        return h;
    }
}
