/*
 * Hits every matching creature like AllTargetSpell, counts effect applications, and reports the
 * count to AchievmentHelper when the action finishes.
 */
using UnityEngine;

public class InspirationSpell : AllTargetSpell
{
    private int unitsAffected;

    protected override void StartAction(FieldTile target)
    {
        base.StartAction(target);
        // Reset after the base start so each cast counts from zero.
        unitsAffected = 0;
    }

    protected override void FinishAction()
    {
        AchievmentHelper.UnitsInspired(unitsAffected);
        
        base.FinishAction();
    }

    public override void Apply(FieldTile target)
    {
        if (target == null || target.creature == null)
            return;

        if (damage != null && damage.maxValue > 0)
        {
            target.creature.TakeActionDamage(owner, this, damage, 1, animationSequence);
        }

        if (effects != null && effects.Length > 0)
        {
            foreach (var item in effects)
            {
                if (item.successPercent <= 0)
                    continue;

                if (item.successPercent < 100 &&
                    Random.value * 100 > item.successPercent)
                    continue;

                // Counted per applied effect, so one creature that receives two effects adds 2.
                unitsAffected++;
                SingletonBehaviour<BattleScene>.current.AddEffect(item.effect, target.creature, owner != null ? owner.count : 1);
            }
        }
    }
}
