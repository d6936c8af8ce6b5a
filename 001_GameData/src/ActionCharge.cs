/*
 * Charges up another action: applying it places an effect on the target creature and stores that
 * effect in the linked ranged action. It also acts as its own effect builder.
 */
using UnityEngine;

public class ActionCharge : CreatureAction, ICreatureStackEffectBuilder
{
    public ActionRangedCharged chargedAction;
    public CreatureStackEffectVisual visualization;

    public override bool CanRetaliate()
    {
        return false;
    }

    public override bool CanProvokeRetaliation()
    {
        return false;
    }

    /// <summary>
    /// The battle scene builds the effect through this object's CreateEffect, and the result
    /// becomes the charge held by the linked action.
    /// </summary>
    public override void Apply()
    {
        CreatureStack creature = targetTile.creature;
        if (creature == null) return;

        chargedAction.charge = SingletonBehaviour<BattleScene>.current.AddEffect(this, creature, owner.count);
    }

    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        from = owner != null ? owner.tile : null;
        return 0;
    }

    /// <summary>
    /// Stays unavailable while the linked action holds a charge.
    /// </summary>
    public override bool IsAvailable()
    {
        return chargedAction.charge == null && base.IsAvailable();
    }


    public CreatureStackEffect CreateEffect()
    {
        return new Effect() { visual = visualization };
    }

    public CreatureStackEffectCookie CreateEffectCookie()
    {
        return null;
    }

    /// <summary>
    /// A marker effect with a null id that always reports itself active and positive and shows the
    /// configured visual.
    /// </summary>
    private class Effect : CreatureStackEffect
    {
        public CreatureStackEffectVisual visual;

        public override string id { get { return null; } }

        public override bool isActive { get { return true; } }

        public override CreatureStackEffectIndication GetIndication()
        {
            return CreatureStackEffectIndication.Positive;
        }

        public override CreatureStackEffectVisual GetVisualization()
        {
            return visual;
        }
    }
}
