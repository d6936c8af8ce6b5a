/*
 * Base for the movers: it holds speed, the rotation flag and progress, and fetches the time
 * controller for timeGroup once, on first use.
 */
using UnityEngine;

public class Mover : TimeControlledBehaviour
{
	public TimeGroupEnum timeGroup;
	public float speed;
	public bool setRotation = true;

	public float totalElapsed;

	TimeController _time;
	public override TimeController time
	{
		get { return _time ?? (_time = TimeManager.current.GetController((int)timeGroup)); }
		set { _time = value; }
	}
}
