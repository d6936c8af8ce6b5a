/*
 * Pairs a damage kind with an integer minimum and maximum for display; None is -1.
 */
using UnityEngine;

public enum ActionDamageType
{
	None = -1,
	
	Physical = 0,
	Magical = 1,
	Raw = 2,
}

public struct ActionDamageDisplayInfo
{
	public ActionDamageType type;
	public int minValue;
	public int maxValue;
}
