/*
 * Factory contract that creates a CreatureStackEffect and a CreatureStackEffectCookie.
 */
using UnityEngine;

public interface ICreatureStackEffectBuilder
{
	CreatureStackEffect CreateEffect();
	CreatureStackEffectCookie CreateEffectCookie();
}
