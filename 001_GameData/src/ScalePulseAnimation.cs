/*
 * Pulses a transform's scale from its current value to the scale field and back over time seconds,
 * each half taking time / 2. Play restarts a running pulse through Stop. Stop and
 * ReleaseAnimationSequence restore the scale captured when the pulse began. When the pulse ends
 * normally, the scale is also restored and finishEvent is reported.
 */
using UnityEngine;
using System.Collections;

public class ScalePulseAnimation : AnimationBase
{
	public Transform targetTransform;
	public Vector3 scale = Vector3.one;
	public float time;
	public string finishEvent = "apply";

	private bool _isFinished;
	private string _currentEvent;
	private bool _isPlaying;
	
	private Vector3 _originalScale;
	
	public override string currentEvent { get { return _currentEvent; } }
	public override bool isFinished { get { return _isFinished; } }
	
	public override void Play()
	{
		_isFinished = false;
		_currentEvent = null;
		
		// Stopping first restores the original scale before Animate captures it again. Otherwise a
		// mid-pulse scale would become the new baseline.
		if (_isPlaying)
			Stop();
		
		StartCoroutine("Animate");
	}
	
	public override void Stop()
	{
		if (!_isPlaying)
			return;
		StopCoroutine("Animate");
		_isPlaying = false;
		targetTransform.localScale = _originalScale;
	}

 	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
 	{
 		Stop();
 	}
 	
	IEnumerator Animate ()
	{
		_isPlaying = true;
		
		_originalScale = targetTransform.localScale;
		
		float t = time * 0.5f;
		
		while (t > 0)
		{
			// The lerp factor falls from 1 to 0 over the first half. With time 1 and t 0.25, the
			// factor is 0.5, halfway to the target scale.
			targetTransform.localScale = Vector3.Lerp(scale, _originalScale, t * 2 / time);
			
			yield return null;
			t -= Time.deltaTime;
		}
		
		t = time * 0.5f;
		
		while (t > 0)
		{
			targetTransform.localScale = Vector3.Lerp(_originalScale, scale, t * 2 / time);
			
			yield return null;
			t -= Time.deltaTime;
		}
	
		targetTransform.localScale = _originalScale;
		
		// An empty finishEvent is reported as null.
		_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
		_isFinished = true;
		_isPlaying = false;
	}
}
