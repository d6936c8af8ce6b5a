/*
 * Launches the object along its right axis at speed, then accelerates it by Gravity on every
 * unpaused frame.
 */
using UnityEngine;

public class MoveGravity : Mover
{
	public Vector3 Gravity;

	public Vector3 Velocity;
	
	void Start()
	{
		Velocity = speed*transform.right;
	}
	
	void Update()
	{
	    if (time.IsPaused)
	        return;

        totalElapsed += time.dt;

		// Velocity is updated before position, so each step moves with the new velocity.
		Velocity += time.dt*Gravity;
		transform.position += time.dt*Velocity;
	}
}
