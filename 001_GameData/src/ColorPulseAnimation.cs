/*
 * Pulses a sprite's color toward pulseColor and back over time seconds, then restores the original
 * color and reports finishEvent. Over each half, the blend factor runs from 1 down to 0 between
 * pulseColor and the original, in opposite directions, blending in HSB space. With time 0 neither
 * loop runs, and it finishes at once.
 */
using UnityEngine;
using System.Collections;

public class ColorPulseAnimation : AnimationBase
{
#region Public Members
	public PPSprite sprite;
	public Color pulseColor = Color.white;
	public float time;
	public string finishEvent = "apply";
#endregion

#region Private Members
	#region Runtime State
	private bool _isFinished;
	private string _currentEvent;
	private bool _isPlaying;
	private Color _originalColor;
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
		// Stopping a running pulse first restores the original color, so the new run captures that
		// color and not a blended one.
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
		sprite.color = _originalColor;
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
		_originalColor = sprite.color;
		HSBColor from = HSBColor.FromColor(_originalColor);
		HSBColor to = HSBColor.FromColor(pulseColor);
		float t = time * 0.5f;
		while (t > 0)
		{
			sprite.color = HSBColor.Lerp(to, from, t * 2 / time).ToColor();
			yield return null;
			t-= Time.deltaTime;
		}
		t = time * 0.5f;
		while (t > 0)
		{
			sprite.color = HSBColor.Lerp(from, to, t * 2 / time).ToColor();
			yield return null;
			t-= Time.deltaTime;
		}
		sprite.color = _originalColor;
		_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
		_isFinished = true;
		_isPlaying = false;
	}
#endregion
}
