/*
 * For time seconds, scales a particle system's emission rate and start speed by rateFactor and
 * speedFactor, then restores both and reports finishEvent. A rate of 20 with rateFactor 3 emits at
 * 60 during the effect.
 */
using UnityEngine;
using System.Collections;

public class ParticleEmissionAnimation : AnimationBase
{
#region Public Members
	public ParticleSystem particles;
	public float rateFactor = 1;
	public float speedFactor = 1;
	public float time;
	public string finishEvent = "apply";
#endregion

#region Private Members
	#region Runtime State
	private bool _isFinished;
	private string _currentEvent;
	private bool _isPlaying;
	private float _originalRate;
	private float _originalSpeed;
	#endregion
#endregion

#region IAnimation Interface
	public override string currentEvent {
		get {
			return _currentEvent;
		}
	}

	public override bool isFinished {
		get {
			return _isFinished;
		}
	}

	public override void Play()
	{
		_isFinished = false;
		_currentEvent = null;
		if (_isPlaying)
		{
			// Stopping a running effect first restores the original values, so the new run
			// captures those rather than already scaled ones, and the factors do not compound.
			Stop();
		}
		StartCoroutine("Animate");
	}

	public override void Stop()
	{
		if (!_isPlaying)
		{
			return;
		}
		StopCoroutine("Animate");
		_isPlaying = false;
		// An interrupted effect also restores the values captured at its start.
		particles.emissionRate = _originalRate;
		particles.startSpeed = _originalSpeed;
	}

	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		Stop();
	}
#endregion

#region Private Methods
	private IEnumerator Animate()
	{
		_isPlaying = true;
		_originalRate = particles.emissionRate;
		_originalSpeed = particles.startSpeed;
		particles.emissionRate *= rateFactor;
		particles.startSpeed *= speedFactor;
		float t = time;
		while (t > 0)
		{
			yield return null;
			t-= Time.deltaTime;
		}
		particles.emissionRate = _originalRate;
		particles.startSpeed = _originalSpeed;
		_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
		_isFinished = true;
		_isPlaying = false;
	}
#endregion
}
