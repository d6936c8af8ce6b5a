/*
 * Rocks a transform about the z axis between -angle and +angle, doing times shakes of timePerShake
 * seconds each, then restores the original rotation. Play restarts a running shake through Stop.
 * Stop and ReleaseAnimationSequence put back the rotation captured when the shake began.
 */
using UnityEngine;
using System.Collections;

public class ShakeAnimation : AnimationBase
{
	public Transform targetTransform;
	public float angle;
	public int times;
	public float timePerShake;
	public string finishEvent = "apply";

	private bool _isFinished;
	private string _currentEvent;
	private bool _isPlaying;
	
	private Quaternion _originalRotation;
	
	public override string currentEvent { get { return _currentEvent; } }
	public override bool isFinished { get { return _isFinished; } }
	
	public override void Play()
	{
		_isFinished = false;
		_currentEvent = null;
		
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
		targetTransform.rotation = _originalRotation;
	}

 	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
 	{
 		Stop();
 	}
 	
	IEnumerator Animate ()
	{
		_isPlaying = true;
		
		_originalRotation = targetTransform.rotation;
		
		// Over one shake of length T, PingPong shifted by T/4 makes curAngle go 0, +angle, 0,
		// -angle and back to 0. For example, at t = T/4 the input is T/2, giving 2 - 1 = +1.
		float period = timePerShake * 0.5f;
		float halfPeriod = timePerShake * 0.25f;
		
		// A times value of zero or less skips shaking and finishes on the next step.
		for (int i = 0; i < times; i++)
		{
			for (float t = 0; t < timePerShake; t += Time.deltaTime)
			{
				var curAngle = angle * (Mathf.PingPong(t + halfPeriod, period) / halfPeriod - 1);
				// The swing is applied on top of the saved rotation, so repeated shakes do not
				// drift.
				targetTransform.rotation =  Quaternion.AngleAxis(curAngle, Vector3.forward) * _originalRotation;
				yield return null;
			}
		}
		
		targetTransform.rotation = _originalRotation;
		
		// An empty finishEvent is reported as null.
		_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
		_isFinished = true;
		_isPlaying = false;
	}
}
