/*
 * Stops every particle system and particle reference, then waits until none is still alive before
 * reporting finishEvent. Both arrays must be non-null, since their lengths are read without a
 * check.
 */
using UnityEngine;
using System.Collections;

public class ParticleStopAnimation : AnimationBase
{
	public ParticleSystem[] particles;
	public ParticleReference[] particleReferences;
	public string finishEvent = "apply";
	private bool _isFinished;
	private string _currentEvent;
	private bool _isPlaying;
	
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
			Stop();
		}
		StartCoroutine("Animate");
	}
	
	/// <summary>
	/// Interrupting the wait does not mark the animation finished or raise the event.
	/// </summary>
	public override void Stop()
	{
		if (!_isPlaying)
		{
			return;
		}
		StopCoroutine("Animate");
		_isPlaying = false;
	}
	
	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		Stop();
	}
	
	private IEnumerator Animate()
	{
		_isPlaying = true;
		for (int i = particles.Length - 1; i >= 0; i--)
		{
			particles[i].Stop();
		}
		for (int i = particleReferences.Length - 1; i >= 0; i--)
		{
			particleReferences[i].Stop();
		}
		// References are checked only when no system is alive; the loop yields one frame per check
		// until everything has died out.
		while (true)
		{
			bool alive = false;
			for (int i = particles.Length - 1; i >= 0; i --)
			{
				if (particles[i].IsAlive())
				{
					alive = true;
					break;
				}
			}
			if (!alive)
			{
				for (int i = particleReferences.Length - 1; i >= 0; i--)
				{
					if (particleReferences[i].IsAlive())
					{
						alive = true;
						break;
					}		
				}
			}
			if (!alive)
			{
				break;
			}
			yield return null;
		}
		_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
		_isFinished = true;
		_isPlaying = false;
	}
}
