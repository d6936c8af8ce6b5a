/*
 * Creates one EffectVisualObject per visualized stack from a prefab, and the instance acts as the
 * cookie for stopping it later.
 */
using UnityEngine;

public class EffectVisualFactory : CreatureStackEffectVisual
{
	public EffectVisualObject prototype;
    public bool onTop;

    public override object StartVisualization(CreatureStack stack)
	{
        var transform = stack.creature.transform;
        var position = transform.position;
        // When onTop is set, the object is raised by the creature's visual height.
        if(onTop) position.y += stack.creature.visualHeight;
		var effect = (EffectVisualObject)Instantiate(prototype, position, Quaternion.identity);
		// Parenting to the creature makes the visual follow the creature's movement.
		effect.transform.parent = transform;
		effect.StartVisualization(stack);
		
		return effect;
	}

	public override void StopVisualization(object cookie, CreatureStack stack)
	{
		var effect = cookie as EffectVisualObject;
		if (effect != null)
			effect.StopVisualization(stack);
	}
}
