/*
 * Ranged attack that, while a charge effect is assigned and the proximity flag is clear, uses a
 * separate animation, damage and effect list. Apply consumes the charge by removing that effect
 * from the battle scene and clearing the field, so later attacks use the normal damage until
 * charge is set again.
 */
using System;
using UnityEngine;
using RalteNex;

public class ActionRangedCharged : ActionRanged {
  public AnimationBase chargedAnimation;
  public ActionDamage chargedDamage;
  public ActionEffect[] chargedEffects;
  public CreatureStackEffect charge;

  protected override IAnimation ResolveAnimation() {
    if (!inProximity && charge != null && chargedAnimation != null) {
      var animation = AnimationBase.GetAnimation(chargedAnimation);
      if (animation != null)
        return animation;
    }
    return base.ResolveAnimation();
  }

  public override void Apply() {
    bool useCharge = !inProximity && charge != null;
    var actualDamage = useCharge ? chargedDamage : damage;
    var actualEffects = useCharge ? chargedEffects : effects;

    // Damage is skipped when the chosen damage is missing, has a maximum of 0 or there is no
    // creature on the target; the effects and charge removal still run.
    if (actualDamage != null && actualDamage.maxValue > 0 && targetTile != null && targetTile.creature != null) {
      float factor = 1;
      if (owner != null && rangeAccurate > 0) {
        int distance = SingletonBehaviour<BattleScene>.current.GetDistance(owner.tile.tileX, owner.tile.tileY, targetTile.tileX, targetTile.tileY, true);
        if (distance > rangeAccurate) {
          factor = 0.5f;
        }
      }
      if (inProximity) {
        factor = proximityDamageFactor;
      }
      targetTile.creature.TakeActionDamage(owner, this, actualDamage, factor, animationSequence);
    }
    //show effect
    if (actualEffects != null && actualEffects.Length > 0) {
      foreach (var effect in actualEffects) {
        if (effect.successPercent <= 0)
          continue;
        if (effect.successPercent < 100 && UnityEngine.Random.value * 100 > effect.successPercent)
          continue;
        SingletonBehaviour<BattleScene>.current.AddEffect(effect.effect, targetTile.creature, owner != null ? owner.count : 1);
      }
    }

    if(useCharge) {
      SingletonBehaviour<BattleScene>.current.RemoveEffect(charge);
      charge = null;
    }
  }

  public override float GetAverageDamage(CreatureStack enemy) {
    // Estimates with the uncharged damage whether or not a charge is held.
    var data = CreatureStack.CalculateDamageData(enemy, owner, this, damage, 1f);
    float average = 0.5f * (data.minValue + data.maxValue);
    const float criticalBonus = 0.5f;
    return (1f + damage.criticalPercent * 0.01f * criticalBonus) * average;
  }
}
