/*
 * Shared helpers: six grid neighbour offsets with a static queue for breadth-first walks, and a
 * lookup that treats missing dictionary keys as false. It also provides quadratic Bezier points
 * and tangents, plus a capped slow-frame check.
 */
using System.Collections.Generic;
using RalteNex;
using UnityEngine;

public static class Utilities
{
	public const int DirectionCount = 6;
	/// <summary>
	/// Four axis steps plus the (1,1) and (−1,−1) diagonals; (1,−1) and (−1,1) are absent, which
	/// gives six neighbours per cell.
	/// </summary>
	public static readonly IntVector2[] Directions = {
		new IntVector2(1, 0),
		new IntVector2(0, 1),
		new IntVector2(1, 1),
		new IntVector2(-1, 0),
		new IntVector2(-1, -1),
		new IntVector2(0, -1)
	};
	/// <summary>
	/// This is static, so every caller shares one queue and sees whatever another caller left in
	/// it.
	/// </summary>
	public static readonly Queue<IntVector2> BreadthQueue = new Queue<IntVector2>();

	public static bool True<T>(this Dictionary<T, bool> dic, T key)
	{
		// Returns false both for a missing key and for a stored false.
		return dic.TryGetValue(key, out bool value) && value;
	}

	/// <summary>
	/// Вычисляет точку на кривой Безье.
	/// </summary>
	/// <param name="t">Значение в интервале [0,1].</param>
	/// <param name="p0">Точка P0 кривой.</param>
	/// <param name="p1">Точка P1 кривой.</param>
	/// <param name="p2">Точка P2 кривой.</param>
	public static Vector2 Bezier(float t, Vector2 p0, Vector2 p1, Vector2 p2)
	{
		float ti = 1 - t;
		// For t = 0.5, p0 = (0,0), p1 = (1,2) and p2 = (2,0): 0.25·p0 + 0.5·p1 + 0.25·p2 = (1,1).
		return ti * ti * p0 + 2 * ti * t * p1 + t * t * p2;
	}

	/// <summary>
	/// Вычисляет точку на кривой Безье.
	/// </summary>
	/// <param name="t">Значение в интервале [0,1].</param>
	/// <param name="p0">Точка P0 кривой.</param>
	/// <param name="p1">Точка P1 кривой.</param>
	/// <param name="p2">Точка P2 кривой.</param>
	public static Vector3 Bezier(float t, Vector3 p0, Vector3 p1, Vector3 p2)
	{
		float ti = 1 - t;
		// z is interpolated linearly between p0.z and p2.z; p1.z is not used.
		return new Vector3(ti * ti * p0.x + 2 * ti * t * p1.x + t * t * p2.x,
				ti * ti * p0.y + 2 * ti * t * p1.y + t * t * p2.y,
				ti * p0.z + t * p2.z);
	}

	/// <summary>
	/// Вычисляет производную на кривой Безье.
	/// </summary>
	/// <param name="t">Значение в интервале [0,1].</param>
	/// <param name="p0">Точка P0 кривой.</param>
	/// <param name="p1">Точка P1 кривой.</param>
	/// <param name="p2">Точка P2 кривой.</param>
	public static Vector2 BezierDerivative(float t, Vector2 p0, Vector2 p1, Vector2 p2)
	{
		float ti = 1 - t;
		return 2 * (ti * (p1 - p0) + t * (p2 - p1));
	}

	/// <summary>
	/// Вычисляет производную на кривой Безье.
	/// </summary>
	/// <param name="t">Значение в интервале [0,1].</param>
	/// <param name="p0">Точка P0 кривой.</param>
	/// <param name="p1">Точка P1 кривой.</param>
	/// <param name="p2">Точка P2 кривой.</param>
	public static Vector3 BezierDerivative(float t, Vector3 p0, Vector3 p1, Vector3 p2)
	{
		float ti = 1 - t;
		// The z of the derivative is always 0.
		return new Vector3(2 * (ti * (p1.x - p0.x) + t * (p2.x - p1.x)),
				2 * (ti * (p1.y - p0.y) + t * (p2.y - p1.y)),
				0);
	}

	/// <summary>
	/// Leads to at most 5 frames below 25 FPS. Does not flood.
	/// </summary>
	/// <param name="counter">default is 0.</param>
	/// <returns><c>true</c> if deltaTime is exceptionally high (e.g. 20 FPS).</returns>
	public static bool WaitFps(ref int counter)
	{
		// With counter at 0, five frames slower than 0.04 s return true and the sixth returns
		// false; nothing here resets counter.
		if (counter < 5 && Time.deltaTime > 0.04f)
		{
			counter++;
			return true;
		}
		return false;
	}
}
