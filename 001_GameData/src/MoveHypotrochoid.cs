/*
 * Moves an object along a hypotrochoid around Center and can turn it along the curve's tangent.
 * Start derives the circle ratios once, and Update advances totalElapsed by speed times the time
 * step. The editor gizmo rebuilds the same ratios to preview the path.
 */
using UnityEngine;

public partial class MoveHypotrochoid : Mover
{
	public float R1 = 100;
	public float D;
	public float Phase;
	public int R2Scale = 3;
	public float Eccentricity = 1;
	public Vector2 Center;
	public bool ScaleWithScreen;
	public int GizmoSteps = 500;
	public float GizmoStep = 0.25f;

	float r2;
	float r1r2;
	float r1r2r2;

	void Start()
	{
		if (this.ScaleWithScreen)
			this.Eccentricity *= 3f / 4f * Screen.width / Screen.height;
		// R1 is a float, so this is float division: the defaults give r2 ≈ 33.3, r1r2 ≈ 66.7 and
		// r1r2r2 = 2.
		this.r2 = this.R1 / this.R2Scale;
		this.r1r2 = this.R1 - r2;
		this.r1r2r2 = r1r2 / r2;
		this.UpdateTransform();
	}

	void Update()
	{
		this.totalElapsed += this.speed * this.time.dt;
		this.UpdateTransform();
	}

	void UpdateTransform()
	{
		Vector3 pos;
		float angle;
		this.GetTransform(this.totalElapsed, out pos, out angle);
		var tr = this.transform;
		tr.position = pos;
		if (this.setRotation)
		{
			tr.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}

	void GetTransform(float t, out Vector3 pos, out float angle)
	{
		// t runs from Phase, where the gizmo marks the start; the angle is the tangent heading in degrees.
		pos = this.GetPositionAt(Phase + t, this.r1r2, this.r1r2r2, this.transform.position.z);
		Vector3 heading = this.GetRotationAt(Phase + t, this.r1r2, this.r1r2r2) * Vector3.right;
		angle = Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;
	}

	Vector3 GetPositionAt(float t, float r1r2, float r1r2r2, float z)
	{
		float cosRT = r1r2 * Mathf.Cos(t);
		float sinRT = r1r2 * Mathf.Sin(t);
		float cosRRT = D * Mathf.Cos(r1r2r2 * t);
		float sinRRT = D * Mathf.Sin(r1r2r2 * t);
		// Eccentricity stretches x only; at t = 0 the point is Center.x + Eccentricity × (r1r2 +
		// D), level with Center.y.
		return new Vector3(Center.x + this.Eccentricity*(cosRT + cosRRT), Center.y + sinRT - sinRRT, z);
	}

	Quaternion GetRotationAt(float t, float r1r2, float r1r2r2)
	{
		float cosRT = r1r2 * Mathf.Cos(t);
		float sinRT = r1r2 * Mathf.Sin(t);
		float cosRRT = D * Mathf.Cos(r1r2r2 * t);
		float sinRRT = D * Mathf.Sin(r1r2r2 * t);
		// Atan2 of the y and x derivatives of GetPositionAt gives the tangent heading, converted
		// to degrees.
		return Quaternion.AngleAxis(Mathf.Atan2(cosRT - r1r2r2 * cosRRT, this.Eccentricity*(-sinRT - r1r2r2 * sinRRT)) * Mathf.Rad2Deg, Vector3.forward);
	}

	void OnDrawGizmos()
	{
		// These are rebuilt here because Start may not have run in the editor.
		float r2 = this.R1 / this.R2Scale;
		float r1r2 = this.R1 - r2;
		float r1r2r2 = r1r2 / r2;
		float z = this.transform.position.z;
		Vector3 current = this.GetPositionAt(Phase, r1r2, r1r2r2, z);
		Gizmos.color = Color.green;
		Vector3 prev = current;
		for (int i = 1; i < GizmoSteps; i++)
		{
			var pos = this.GetPositionAt(Phase + i * GizmoStep, r1r2, r1r2r2, z);
			Gizmos.DrawLine(prev, pos);
			prev = pos;
		}
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(current, 20);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(current, current + 50f * (this.GetRotationAt(Phase, r1r2, r1r2r2) * Vector3.right));
	}
}
