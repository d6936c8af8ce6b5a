/*
 * Carries a base point along the starting z heading at speed, and offsets the object across that
 * heading by Ampliphy × sin((distance + Phase) / WaveLength). The object is tilted with the wave's
 * slope.
 */
using UnityEngine;

public class MoveWave : Mover
{
	public float	Ampliphy = 10.0f;
	public float	WaveLength = 30.0f;
	public float	Phase = 0.0f;
	Vector2			basePosition;
	float			baseAngle;
	Vector2			direction;
	Vector2			ortogonal;

	void Start()
	{
		this.basePosition = new Vector2(transform.position.x, transform.position.y);
		this.baseAngle = transform.eulerAngles.z;
		this.direction.x = Mathf.Cos(this.baseAngle * (Mathf.PI / 180.0f));
		this.direction.y = Mathf.Sin(this.baseAngle * (Mathf.PI / 180.0f));
		this.ortogonal = new Vector2(-this.direction.y, this.direction.x);
	}
	void Update()
	{
		this.basePosition.x += this.speed * this.direction.x * this.time.dt;
		this.basePosition.y += this.speed * this.direction.y * this.time.dt;
		// totalElapsed is the distance travelled, so one full wave spans 2π × WaveLength units:
		// about 188 with the default 30.
		this.totalElapsed += this.speed * this.time.dt;
		float t = this.totalElapsed + this.Phase;
		Vector2 pos = new Vector2(this.basePosition.x, this.basePosition.y);
		pos.x += this.Ampliphy * Mathf.Sin(t / this.WaveLength) * this.ortogonal.x;
		pos.y += this.Ampliphy * Mathf.Sin(t / this.WaveLength) * this.ortogonal.y;
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);

		float angle = baseAngle;
		// The defaults give a peak tilt of 0.7 × 10 / 30 × 57.3 ≈ 13.4 degrees, reached where the
		// wave crosses zero.
		angle += 0.7f * this.Ampliphy / this.WaveLength * (Mathf.Cos(t / this.WaveLength) * Mathf.Rad2Deg);
		transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
	}
}
