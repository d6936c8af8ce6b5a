/*
 * Vector helpers on the xy plane: length and direction ignoring z, and the rotation that turns
 * the x axis (right) along a vector.
 */
using UnityEngine;

public static class VectorExtensions
{
	public static float LengthV2(this Vector3 v)
	{
		return Mathf.Sqrt(v.x * v.x + v.y * v.y);
	}

	/// <summary>
	/// Returns the xy length and gives the xy direction of length 1 with z 0.
	/// </summary>
	public static float NormalizeV2(this Vector3 v, out Vector3 direction)
	{
		float length = v.LengthV2();
		direction = length > 0f ? new Vector3(v.x / length, v.y / length, 0f) : Vector3.zero;
		return length;
	}

	public static Quaternion RotationRight(this Vector2 v)
	{
		return Quaternion.AngleAxis(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg, Vector3.forward);
	}

	public static Quaternion RotationRightV2(this Vector3 v)
	{
		return ((Vector2)v).RotationRight();
	}
}
