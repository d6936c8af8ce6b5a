/*
 * Abstract instantiated visual that the factory starts once on creation and stops at the end, so
 * it can play, fade or destroy itself.
 */
using UnityEngine;

public abstract class EffectVisualObject : MonoBehaviour
{
    /// <summary>
    /// Called for a freshly instantiated prefab.
    /// </summary>
    /// <param name="stack">Visualization target.</param>
	public abstract void StartVisualization(CreatureStack stack);

    /// <summary>
    /// Called when the visualization ends, so that the object
    /// could do cleanup if needed.
    /// </summary>
    /// <param name="stack">Visualization target.</param>
	public abstract void StopVisualization(CreatureStack stack);
}
