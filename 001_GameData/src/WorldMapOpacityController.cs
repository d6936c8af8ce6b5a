/*
 * Opacity controller that can fade. After start, while WorldMap.animateOpacity is set, writing
 * opacity stores a clamped target. A coroutine then moves the base opacity toward that target each
 * frame. Before start, or with animation off, the value applies at once. After start, the getter
 * returns the target, not the value currently shown.
 */
using System.Collections;
using UnityEngine;

public class WorldMapOpacityController : PPOpacityController
{
	public const float AnimationTime = 1.0f;
	bool _animating = false;
	[System.NonSerialized]
	float _opacity = 1.0f;
	
	public override float opacity
	{
		get
		{
			return _started ? _opacity : base.opacity;
		}
		
		set
		{
			value = Mathf.Clamp01(value);
			if (!_started || !WorldMap.animateOpacity)
			{
				_opacity = value;
				base.opacity = value;
				return;
			}
			
			// A new target during a running fade needs no new coroutine, because the loop reads
			// _opacity each frame.
			if (value == _opacity)
				return;
			
			_opacity = value;
			
			if (!_animating)
				StartCoroutine(Animate());
		}
	}
	
	public override void Start()
	{
		// _started guards against running twice, so base setup and copying its opacity happen only
		// once.
		if (_started)
			return;
		
		base.Start();
		_opacity = base.opacity;
	}

	// Deactivation stops the fade; showing the object again goes on with it.
	void OnEnable()
	{
		if (_started && base.opacity != _opacity)
			StartCoroutine(Animate());
	}

	void OnDisable()
	{
		// Deactivation stops the coroutine, so the flag is cleared to let the setter or OnEnable
		// start a new one.
		_animating = false;
	}
	
	IEnumerator Animate()
	{
		_animating = true;
		yield return null;
		var o = base.opacity;
		while (o != _opacity) {
			// With AnimationTime 1 and deltaTime 0.02, each frame moves by 0.02, so a full 0-to-1
			// fade takes about 50 frames.
			var d = Time.deltaTime / AnimationTime;
			if (o > _opacity)
			{
				o -= d;
				if (o < _opacity)
					o = _opacity;
			}
			else
			{
				o += d;
				if (o > _opacity)
					o = _opacity;
			}
			
			base.opacity = o;
			yield return null;
			// Base opacity is read back each frame, so the next step starts from whatever base now
			// holds.
			o = base.opacity;
		}
		
		_animating = false;
	}
}
