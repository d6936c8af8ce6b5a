/*
 * 2D geometry helpers.
 */
using UnityEngine;

public static class PPGeometry
{
	/// <summary>
	/// Distance along the ray (direction of length 1) to where it first crosses the rectangle's
	/// edge: the exit point for an origin inside. False when the ray misses it.
	/// </summary>
	public static bool IntersectRayRect2D(Vector2 origin, Vector2 direction, Rect rect, out float distance)
	{
		float near = float.NegativeInfinity, far = float.PositiveInfinity;
		if (!Slab(origin.x, direction.x, rect.xMin, rect.xMax, ref near, ref far) || !Slab(origin.y, direction.y, rect.yMin, rect.yMax, ref near, ref far) || far < 0f)
		{
			distance = 0f;
			return false;
		}
		distance = near > 0f ? near : far;
		return true;
	}

	static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
	{
		if (direction == 0f)
			return origin >= min && origin <= max;
		float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
		near = Mathf.Max(near, Mathf.Min(t1, t2));
		far = Mathf.Min(far, Mathf.Max(t1, t2));
		return near <= far;
	}
}
