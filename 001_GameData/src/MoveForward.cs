/*
 * Moves the object along its local right axis at speed units per controller second, counting
 * elapsed time.
 */
using UnityEngine;

public class MoveForward : Mover
{		
	void Start()
	{
		totalElapsed = 0;
	}
	
	void Update ()
	{
		totalElapsed += time.dt;

        transform.position += speed*time.dt*transform.right;
	}
}
