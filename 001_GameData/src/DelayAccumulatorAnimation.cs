/*
 * A shared clock for DelayAnimation: each GetDelay call adds a step to a running total that Play
 * resets, so with minDelay and maxDelay both 0.2, successive calls return 0.2, 0.4 and 0.6.
 */
using UnityEngine;

public class DelayAccumulatorAnimation : AnimationBase
{
	public string signalEvent;
	public float minDelay;
	public float maxDelay;

	private float _accumulatedDelay;

	public override string currentEvent {
		get {
			return signalEvent;
		}
	}

	public override bool isFinished {
		get {
			return true;
		}
	}

	public override void Play()
	{
		_accumulatedDelay = 0;
	}

	public float GetDelay()
	{
		if (minDelay == maxDelay)
		{
			return _accumulatedDelay += maxDelay;
		}
		return _accumulatedDelay += Random.Range(minDelay, maxDelay);
	}
}
