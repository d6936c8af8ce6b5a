/*
 * Visual that fades in over appearTime on start and fades out over the same time on stop, then
 * destroys itself. Both fades change opacity by Time.deltaTime divided by appearTime each frame.
 */
using System.Collections;
using UnityEngine;

public class SimpleEffectVisualObject : EffectVisualObject
{
	public PPOpacityController opacityController;

	public float appearTime;

	// -----------------------------------------------------------------------

	public override void StartVisualization(CreatureStack stack)
	{
		StartCoroutine("Appear");
	}

	// -----------------------------------------------------------------------
	
	public override void StopVisualization(CreatureStack stack)
	{
		// Stops a fade-in that may still be running, so it cannot push opacity up against the
		// fade-out.
		StopAllCoroutines();
		StartCoroutine("Hide");
	}

	// -----------------------------------------------------------------------

	private IEnumerator Appear()
	{
		// An appearTime of zero or less shows the visual at once instead of dividing by zero.
		if (appearTime <= float.Epsilon)
		{
			opacityController.opacity = 1;
			yield break;
		}
		// For example, appearTime 0.5 changes opacity by 2 per second, so a full fade takes half a
		// second.
		var opacityPerSec = 1f / appearTime;
		while (opacityController.opacity < 1)
		{
			yield return null;
			opacityController.opacity += Time.deltaTime * opacityPerSec;
		}
	}

	/// <summary>
	/// Fades out at the same rate, and with no fade time it hides and destroys at once.
	/// </summary>
	private IEnumerator Hide()
	{
		if (appearTime <= float.Epsilon)
		{
			opacityController.opacity = 0;
			Destroy(gameObject);
			yield break;
		}

		var opacityPerSec = 1f / appearTime;
        while (opacityController.opacity > 0)
		{
			yield return null;
			opacityController.opacity -= Time.deltaTime * opacityPerSec;
		}

        Destroy(gameObject);
    }
}
