/*
 * Scene component that creates an effect and its cookies, names the effect and decides which
 * stacks it may affect.
 */
using UnityEngine;

public abstract class CreatureStackEffectBuilder : MonoBehaviour, ICreatureStackEffectBuilder
{
	public string className;

	public CreatureStackEffectVisual visualization;
	
	public abstract CreatureStackEffect CreateEffect();
	public abstract CreatureStackEffectCookie CreateEffectCookie();

	public virtual bool CanAffect(CreatureStack stack) { return true; }
}
