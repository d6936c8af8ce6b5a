/*
 * Waits for a delay, taken from clock when one is set, and then reports finishEvent. isFinished is
 * true whenever no wait is running, including before Play.
 */
using UnityEngine;
using System.Collections;

public class DelayAnimation : AnimationBase
{
	public DelayAccumulatorAnimation clock;
	public float time;
	public float randomDelta;
	public string finishEvent;
	
	private bool _isPlaying;
	private string _currentEvent;
	
	public override string currentEvent {
		get {
			return _currentEvent;
		}
	}
	
	public override bool isFinished {
		get {
			return !_isPlaying;
		}
	}
	
	public override void Play()
	{
		if (_isPlaying)
		{
			StopCoroutine("DoWork");
			_isPlaying = false;
		}
		StartCoroutine("DoWork");
	}
	
	public override void Stop()
	{
		if (_isPlaying)
		{
			StopCoroutine("DoWork");
			_currentEvent = null;
			_isPlaying = false;
		}
	}
	
	private IEnumerator DoWork()
	{
		_isPlaying = true;
		_currentEvent = null;
		
		float time;
		if (clock != null)
		{
			time = clock.GetDelay();
		}
		else
		{
			time = this.time;
			if (randomDelta > 0)
			{
				// Random.value lies between 0 and 1, so the shift spans half of randomDelta either
				// way: time 1 with randomDelta 0.4 waits between 0.8 and 1.2 seconds.
				time += (0.5f - Random.value) * randomDelta;
			}
		}
		while (time > 0)
		{
			yield return null;
			time -= Time.deltaTime;
		}
		
		_currentEvent = !string.IsNullOrEmpty(finishEvent) ? finishEvent : null;
		_isPlaying = false;
	}
}
