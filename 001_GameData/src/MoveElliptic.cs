/*
 * Moves an object along an ellipse with half-axes A and B around Center, treating totalElapsed as
 * an angle in degrees that grows by speed per controller second. With RelativeToParent the ellipse
 * is offset by the parent's position, and with setRotation the object is turned to follow the
 * curve.
 */
using UnityEngine;

public class MoveElliptic : Mover
{
	public float A;
	public float B;
	public float Phase;
	public Vector2 Center;
	public bool RelativeToParent;

    public bool SetZ;

	private Transform _t;
	private Transform _pt;
	
	void Start()
	{
		if (RelativeToParent)
		{
			// _t is assigned in Awake, which Unity runs before Start.
			_pt = _t.parent;
		}
		UpdatePosition(totalElapsed);
	}

	void Awake()
	{
		_t = transform;
	}
	
	void Update ()
	{
		Move(time.dt);
	}

	public static Vector2 GetPosition(float time, float a, float b, float phase, Vector2 center)
	{
		var t = time + phase;

		var x = a*Mathf.Cos(t*Mathf.Deg2Rad) + center.x;
        var y = b*Mathf.Sin(t*Mathf.Deg2Rad) + center.y;
		
		return new Vector2(x, y);
	}
	
	public static float GetAngle(float time, float a, float b, float phase, Vector2 center, float speed)
	{
		var pos = GetPosition(time, a, b, phase, center);
		// (a²·dy, −b²·dx) is a tangent of the ellipse at pos, pointing the object's x axis along
		// the curve; adding 180 when speed is positive makes it face the direction the angle
		// advances.
		var a1 = Mathf.Rad2Deg*Mathf.Atan2(-b*b*(pos.x - center.x), a*a*(pos.y - center.y));
		var zRot = a1 + (speed > 0 ? 180 : 0);

		return zRot;
	}
	
	public void UpdatePosition(float time)
	{
		var pos = GetPosition(time, A, B, Phase, Center);
		
		if (_pt != null)
		{
			var newPos = _pt.position;
			newPos.x += pos.x;
			newPos.y += pos.y;
		    // With SetZ, z is offset by the ellipse's y; otherwise the object's own z is kept.
		    newPos.z = SetZ ? newPos.z + pos.y : _t.position.z;

			_t.position = newPos;
		}
		else
		{
			_t.position = new Vector3(pos.x, pos.y, _t.position.z);
		}
		
		if (setRotation)
		{
			var zRot = GetAngle(time, A, B, Phase, Center, speed);
			_t.rotation = Quaternion.AngleAxis(zRot, Vector3.forward);
		}
	}

	void Move(float dt)
	{
		totalElapsed += speed*dt;

		UpdatePosition(totalElapsed);
	}

	void OnDrawGizmos()
	{
		// Draws the movement curve in the editor.

		var center = Center;
		if (RelativeToParent)
		{
			// Without a parent the gizmo centres on the object's own position.
			center += (Vector2) (transform.parent != null
				? transform.parent.position :
				transform.position);
		}

		// 32 segments of 11.25 degrees cover one full turn.
		for (var i = 0; i < 32; i++)
		{
			Gizmos.DrawLine(GetPosition(i*11.25f, A, B, Phase, center), GetPosition((i + 1)*11.25f, A, B, Phase, center));
		}
	}
}
