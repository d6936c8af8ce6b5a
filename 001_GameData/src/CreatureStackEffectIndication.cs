/*
 * Bit values for effect indication; Both is Positive | Negative, which equals 3.
 */
using UnityEngine;

public enum CreatureStackEffectIndication
{
	None = 0,
	Positive = 1 << 0,
	Negative = 1 << 1,
	Both = Positive | Negative
}
