/*
 * Abstract visual hook for an effect on a stack. Whatever object StartVisualization returns is
 * handed back to StopVisualization, so implementations can keep their own per-stack state in that
 * object.
 */
using UnityEngine;

public abstract class CreatureStackEffectVisual : MonoBehaviour
{
    /// <summary>
    /// Called when a stack gets a cookie.
    /// </summary>
    /// <param name="stack">Creature to visualize.</param>
    /// <returns>Visualization cookie to send to StopVisualization.</returns>
	public abstract object StartVisualization(CreatureStack stack);
	
    /// <summary>
    /// Called when a stack loses its last cookie.
    /// </summary>
    /// <param name="cookie">A value that StartVisualization returned.</param>
    /// <param name="stack">Creature being visualized.</param>
	public abstract void StopVisualization(object cookie, CreatureStack stack);
}
