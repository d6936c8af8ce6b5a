/*
 * Serializable stack effect builder whose success chance is always 100 percent.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class ActionEffect {
  public CreatureStackEffectBuilder effect;

  public int successPercent {
    get {
      return 100;
    }
  }
}
