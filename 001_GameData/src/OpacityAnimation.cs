/*
 * Fades the opaque component's opacity from its current value to targetOpacity over time seconds,
 * then reports finishEvent. Stop leaves the opacity wherever the fade had reached.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class OpacityAnimation : AnimationBase
{
#region Public Members
	public float targetOpacity = 1;
	[InstanceOf(typeof(IPPOpaque))]	public UnityEngine.Component opaque;
	public float time;
	public string finishEvent = "apply";
#endregion

#region Private Members
	#region Runtime State
	private bool _isFinished;
	private string _currentEvent;
	private bool _isPlaying;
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
	}

	public override void ReleaseAnimationSequence(AnimationSequence animationSequence)
	{
		Stop();
	}
#endregion

#region Private Methods	
	private IEnumerator Animate()
	{
		IPPOpaque opaque = this.opaque as IPPOpaque;
		// Without a component implementing IPPOpaque, the animation finishes at once with its
		// event.
		if (opaque == null)
		{
			_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
			_isFinished = true;
			yield break;
		}
		_isPlaying = true;
		float originalOpacity = opaque.opacity;
		float t = time;
		while (t > 0)
		{
			// t runs from time down to 0, so the blend moves from the original toward the target:
			// with time 2 at t 1.5, an original of 1 and a target of 0 give 0.75.
			opaque.opacity = Mathf.Lerp(targetOpacity, originalOpacity, t / time);
			yield return null;
			t-= Time.deltaTime;
		}
		// Sets the exact target value, and covers time 0, where the loop is skipped.
		opaque.opacity = targetOpacity;
		_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
		_isFinished = true;
		_isPlaying = false;
	}
#endregion
}
