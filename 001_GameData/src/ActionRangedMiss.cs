/*
 * Ranged attack that can miss at range: a miss shows a miss marker, plays its own sound and skips
 * damage and effects, while a hit runs the base attack and plays the apply sound. Both sounds are
 * requested on Awake and released on destroy if the sound manager still exists.
 */
using System;
using UnityEngine;
using RalteNex;

public class ActionRangedMiss : ActionRanged {
  public float missChance;
  [PPSoundAlias]
  public string applySound;
  [PPSoundAlias]
  public string missSound;

  private PPSound _applySound;
  private PPSound _missSound;

  private void Awake() {
    _applySound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(applySound);
    _missSound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(missSound);
  }

  private void OnDestroy() {
    if(GlobalSingletonBehaviour<PPSoundManager>.current) {
      GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_applySound);
      GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_missSound);
    }
  }

  public override void Apply() {
    if (!inProximity && missChance > 0) {
      if (missChance >= 1 || UnityEngine.Random.value < missChance) {
        SingletonBehaviour<BattleScene>.current.ShowMiss(targetTile.creature, animationSequence);
        GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_missSound);
        return;
      }
    }
    base.Apply();
    if (!inProximity) {
      GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_applySound);
    }
  }

  public override float GetAverageDamage(CreatureStack enemy) {
    // Example: missChance 0.25 keeps 75 percent of the base average.
    return (1f - Mathf.Clamp01(missChance)) * base.GetAverageDamage(enemy);
  }
}
