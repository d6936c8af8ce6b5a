/*
 * Sprite visual that shows at full opacity, plays an appear animation, waits until it finishes,
 * and then loops a persistent animation. On stop it fades out over disappearTime and destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteEffectVisualObject : EffectVisualObject
{
    public PPSprite sprite;
    [PPSpritePropertyAttribute("@sprite")]
    public string appearAnimation;
    [PPSpritePropertyAttribute("@sprite")]
    public string persistentAnimation;
    public PPOpacityController opacityController;
	
	public float disappearTime;

	PPSpriteAnimationCookie _cookie;

	// -----------------------------------------------------------------------

	public override void StartVisualization(CreatureStack stack)
	{
		StartCoroutine("Appear");
	}

	// -----------------------------------------------------------------------
	
	public override void StopVisualization(CreatureStack stack)
	{
		StopAllCoroutines();
		if (_cookie != null)
		{
			_cookie.Release();
			_cookie = null;
		}
		StartCoroutine("Hide");
	}

	// -----------------------------------------------------------------------

	private IEnumerator Appear()
	{
	    // Opacity is set at once; only hiding fades.
	    opacityController.opacity = 1;

        sprite.Play(appearAnimation);

	    // If the sprite returns no cookie, the persistent animation starts right away.
	    var cookie = _cookie = sprite.GetCookie();
	    if (cookie != null)
	    {
            // The cookie is retained while this coroutine waits on it and released after
            // isFinished becomes true, or by StopVisualization if that comes first.
            cookie.Retain();
            while (!cookie.isFinished)
	        {
                yield return null;
	        }
	        cookie.Release();
	        _cookie = null;
	    }
        sprite.Play(persistentAnimation);
	}

	private IEnumerator Hide()
	{
		// A disappearTime of zero or less hides and destroys at once, which also avoids dividing
		// by zero.
		if (disappearTime <= float.Epsilon)
		{
			opacityController.opacity = 0;
			Destroy(gameObject);
			yield break;
		}

		// For example, disappearTime 0.25 lowers opacity by 4 per second.
		var opacityPerSec = 1f / disappearTime;
		while (opacityController.opacity > 0)
		{
			yield return null;
			opacityController.opacity -= Time.deltaTime * opacityPerSec;
		}

		Destroy(gameObject);
	}
}
