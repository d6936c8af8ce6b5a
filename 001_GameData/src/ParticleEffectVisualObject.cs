/*
 * Particle visual that plays on start, stops emitting on stop, and destroys itself once the
 * remaining particles have died out.
 */
using System.Collections;
using UnityEngine;

public class ParticleEffectVisualObject : EffectVisualObject
{
    public ParticleSystem particles;
    
	public override void StartVisualization(CreatureStack stack)
	{
		particles.Play();
    }

    public override void StopVisualization(CreatureStack stack)
    {
        particles.Stop();
        StartCoroutine("MonitorDestroy");
    }

    private IEnumerator MonitorDestroy()
    {
        while (true)
        {
            // Also destroys the object if the particle system itself is already gone; otherwise it
            // checks again every frame.
            if (!particles || !particles.IsAlive())
            {
                Destroy(gameObject);
                break;
            }
            yield return null;
        }

    }
}
