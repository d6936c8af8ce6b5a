/*
 * Serializable damage roll range, damage type and critical hit percent.
 */
using System;
using UnityEngine;
using RalteNex;

[Serializable]
public sealed class ActionDamage {
  public int minValue;
  public int maxValue;
  public ActionDamageType type;

  public int criticalPercent;
}
