/*
 * Holds a damage range as float minimum and maximum, unlike the integer display struct.
 */
using UnityEngine;

public struct DamageData
{
	public float minValue;
	public float maxValue;
}
