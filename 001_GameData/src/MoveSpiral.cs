/*
 * Raises the object at speed along y while it swings sideways by a radius that grows by
 * radiusSpeed per second. It faces right or left by the sign of cos(angle).
 */
using UnityEngine;

public class MoveSpiral : Mover
{
	public float rotationSpeed;
	public float startRadius;
	public float radiusSpeed;

	Transform _t;
	Vector3 _origin;
	float _r;

	void Start()
	{
		totalElapsed = 0;

		_t = transform;
		_origin = transform.position;
		_r = startRadius;
	}

	void Update()
	{
		// This adds plain seconds, not scaled by speed, so rotationSpeed is in degrees per second.
		totalElapsed += time.dt;

		_r += time.dt * radiusSpeed;

		float angle = Mathf.PI / 180f * totalElapsed * rotationSpeed;

		var pos = _origin;
		pos.x += _r * Mathf.Sin(angle);
		pos.y += totalElapsed * speed;

		_t.rotation = Quaternion.LookRotation(Vector3.forward, (Mathf.Cos(angle) >= 0) ? Vector3.right : Vector3.left);
		_t.position = pos;
	}
}
