/*
 * Small numeric helpers: opacity products kept in 0..1, integer lerps and a three-way sign pick.
 */
using UnityEngine;

public static class PPUtilities
{
	public static float Mul01(float a, float b)
	{
		return Mathf.Clamp01(a * b);
	}

	public static int LerpInt(int from, int to, float t)
	{
		return Mathf.RoundToInt(Mathf.Lerp(from, to, t));
	}

	/// <summary>
	/// Gives from or to only at t 0 or 1; any t between stays strictly inside, so a small non-zero
	/// volume still lights one step.
	/// </summary>
	public static int LerpIntStrict(int from, int to, float t)
	{
		if (t <= 0f || from == to) return from;
		if (t >= 1f) return to;
		int step = to > from ? 1 : -1;
		int value = LerpInt(from, to, t);
		if (value == from) return from + step;
		if (value == to) return to - step;
		return value;
	}

	public static T Sign<T>(float value, T negative, T zero, T positive)
	{
		return value < 0f ? negative : value > 0f ? positive : zero;
	}
}
