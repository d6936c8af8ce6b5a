/*
 * Serializable reward record holding a gold amount.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleReward
{
	public int gold;
}
