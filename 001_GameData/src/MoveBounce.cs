/*
 * Advances the object along its local right axis at speed per controller second and counts elapsed
 * time; each frame it also builds a direction vector from the z rotation, mirrors its components
 * against the left, right, top and bottom bounds (BounceBound around the start point) and turns
 * the object to the mirrored direction.
 */
using UnityEngine;

public class MoveBounce : Mover
{
	public float BounceBound;

	 float left;
	 float right;
	 float top;
	 float bottom;
		
	void Start()
	{
		totalElapsed = 0;
		left = transform.position.x - BounceBound;
		right = transform.position.x + BounceBound;
		top = transform.position.y - BounceBound;
		bottom = transform.position.y + BounceBound;
	}
	
	
	void Update ()
	{
		totalElapsed += time.dt;

		var dir = new Vector2();
		dir.x = Mathf.Cos(transform.eulerAngles.z * Mathf.Deg2Rad);
		dir.y = Mathf.Sin(transform.eulerAngles.z * Mathf.Deg2Rad);

		var coord = new Vector2();
		coord.x = transform.position.x;
		coord.y = transform.position.y;

		// A component is mirrored only when it still points further past the bound, so one already
		// heading back isn't flipped again.
		if (coord.x < left && dir.x < 0)
			dir.x = -dir.x;

		if (coord.x > right && dir.x > 0)
			dir.x = -dir.x;

		if (coord.y < top && dir.y < 0)
			dir.y = -dir.y;

		if (coord.y > bottom && dir.y > 0)
			dir.y = -dir.y;

		transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg, Vector3.forward);
        transform.position += speed*time.dt*transform.right;
	}
}
