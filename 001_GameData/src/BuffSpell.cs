/*
 * Applies each configured effect builder to the creature on the target tile, passing the casting
 * stack's count to AddEffect, or 1 when there is no owner. An empty tile or effect list does
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Adds effects to a creature
/// </summary>
public class BuffSpell : Spell
{
    public CreatureStackEffectBuilder[] effects;

    public override void Apply()
    {
        var target = targetTile.creature;
        if (target == null)
            return;

        if (effects == null || effects.Length == 0)
            return;

        for (var i = 0; i < effects.Length; i++)
        {
            SingletonBehaviour<BattleScene>.current.AddEffect(
                effects[i],
                target,
                owner != null ? owner.count : 1);
        }
    }
}
