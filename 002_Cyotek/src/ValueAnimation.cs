/*
 * Added by Animate/AnimateTime: moves Value from StartValue to StopValue over Duration seconds of
 * Time (the master controller unless set), calls ValueCallback each frame it moves and
 * FinalCallback once Value reached StopValue, then removes itself.
 */
using System;
using UnityEngine;

public class ValueAnimation : MonoBehaviour
{
	public TimeController Time;
	public float StartValue;
	public float StopValue;
	public float Duration;
	public Action<ValueAnimation> ValueCallback;
	public Action<ValueAnimation> FinalCallback;

	float _elapsed;

	public float Value { get; private set; }

	void Update()
	{
		var time = Time ?? (Time = TimeManager.current.DefaultController);
		if (time.IsPaused)
			return;
		_elapsed += time.dt;
		var done = _elapsed >= Duration;
		Value = done ? StopValue : Mathf.Lerp(StartValue, StopValue, _elapsed / Duration);
		if (ValueCallback != null)
			ValueCallback(this);
		if (!done)
			return;
		if (FinalCallback != null)
			FinalCallback(this);
		Destroy(this);
	}
}
