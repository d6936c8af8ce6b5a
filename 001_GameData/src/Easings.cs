/*
 * The easing curves named by EasingType, each going from start to end as value runs 0 to 1;
 * easings maps every EasingType to the method of the same name.
 */
using System;
using System.Collections.Generic;

public static class Easings
{
	/// <summary>
	/// One delegate per EasingType value, filled by the static constructor.
	/// </summary>
	public static readonly Dictionary<EasingType, EasingFunc> easings = new Dictionary<EasingType, EasingFunc>();

	static Easings()
	{
		// Each enum name must match a public static method of EasingFunc's shape; otherwise
		// GetMethod returns null, CreateDelegate throws and the type fails to initialize.
		foreach (EasingType type in Enum.GetValues(typeof(EasingType)))
			easings[type] = (EasingFunc)Delegate.CreateDelegate(typeof(EasingFunc), typeof(Easings).GetMethod(type.ToString()));
	}

	const float PI = MathF.PI;

	public static float linear(float start, float end, float value) { return start + (end - start) * value; }

	/// <summary>Angles in degrees, along the shorter way round.</summary>
	public static float clerp(float start, float end, float value)
	{
		// C#'s % keeps the dividend's sign, so adding 540 before the second % keeps diff within
		// -180 to 180; start 350, end 10 gives diff 20, heading to 370.
		float diff = ((end - start) % 360f + 540f) % 360f - 180f;
		return start + diff * value;
	}

	public static float spring(float start, float end, float value)
	{
		// At 0 and 1 the factor is exactly 0 and 1; between them it overshoots, e.g. value 0.5
		// gives about 1.05 of the way.
		value = Math.Clamp(value, 0f, 1f);
		value = (MathF.Sin(value * PI * (0.2f + 2.5f * value * value * value)) * MathF.Pow(1f - value, 2.2f) + value) * (1f + 1.2f * (1f - value));
		return start + (end - start) * value;
	}

	public static float easeInQuad(float start, float end, float value) { return start + (end - start) * value * value; }
	/// <summary>
	/// Equal to start + d·value·(2 − value), so the slope falls to zero at value 1.
	/// </summary>
	public static float easeOutQuad(float start, float end, float value) { return start - (end - start) * value * (value - 2f); }
	public static float easeInOutQuad(float start, float end, float value) { return InOut(easeInQuad, start, end, value); }

	public static float easeInCubic(float start, float end, float value) { return start + (end - start) * value * value * value; }
	/// <summary>
	/// Shifting value down by one makes the cubic end flat at 1; value 0.5 gives -0.125 + 1 = 0.875
	/// of the way.
	/// </summary>
	public static float easeOutCubic(float start, float end, float value) { value--; return start + (end - start) * (value * value * value + 1f); }
	public static float easeInOutCubic(float start, float end, float value) { return InOut(easeInCubic, start, end, value); }

	public static float easeInQuart(float start, float end, float value) { return start + (end - start) * MathF.Pow(value, 4f); }
	public static float easeOutQuart(float start, float end, float value) { return start + (end - start) * (1f - MathF.Pow(1f - value, 4f)); }
	public static float easeInOutQuart(float start, float end, float value) { return InOut(easeInQuart, start, end, value); }

	public static float easeInQuint(float start, float end, float value) { return start + (end - start) * MathF.Pow(value, 5f); }
	public static float easeOutQuint(float start, float end, float value) { return start + (end - start) * (1f - MathF.Pow(1f - value, 5f)); }
	public static float easeInOutQuint(float start, float end, float value) { return InOut(easeInQuint, start, end, value); }

	public static float easeInSine(float start, float end, float value) { return start + (end - start) * (1f - MathF.Cos(value * PI / 2f)); }
	public static float easeOutSine(float start, float end, float value) { return start + (end - start) * MathF.Sin(value * PI / 2f); }
	public static float easeInOutSine(float start, float end, float value) { return start + (end - start) * (1f - MathF.Cos(value * PI)) / 2f; }

	/// <summary>
	/// The guard returns exactly start at 0, since 2 to the power -10 is not zero.
	/// </summary>
	public static float easeInExpo(float start, float end, float value) { return start + (end - start) * (value <= 0f ? 0f : MathF.Pow(2f, 10f * (value - 1f))); }
	/// <summary>
	/// Likewise the guard makes value 1 land exactly on end instead of 1 − 2^-10 of the way.
	/// </summary>
	public static float easeOutExpo(float start, float end, float value) { return start + (end - start) * (value >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * value)); }
	public static float easeInOutExpo(float start, float end, float value) { return InOut(easeInExpo, start, end, value); }

	public static float easeInCirc(float start, float end, float value) { return start + (end - start) * (1f - MathF.Sqrt(1f - value * value)); }
	public static float easeOutCirc(float start, float end, float value) { value--; return start + (end - start) * MathF.Sqrt(1f - value * value); }
	public static float easeInOutCirc(float start, float end, float value) { return InOut(easeInCirc, start, end, value); }

	public static float easeOutBounce(float start, float end, float value)
	{
		end -= start;
		// 7.5625 is 2.75 squared, so the first arc reaches the full distance at 1/2.75; later arcs
		// dip back to 0.75, 0.9375 and 0.984375 of it. Value 0.5 falls in the second: 0.5 − 0.545
		// = -0.045, giving 0.766.
		if (value < 1f / 2.75f) return start + end * 7.5625f * value * value;
		if (value < 2f / 2.75f) { value -= 1.5f / 2.75f; return start + end * (7.5625f * value * value + 0.75f); }
		if (value < 2.5f / 2.75f) { value -= 2.25f / 2.75f; return start + end * (7.5625f * value * value + 0.9375f); }
		value -= 2.625f / 2.75f;
		return start + end * (7.5625f * value * value + 0.984375f);
	}
	/// <summary>
	/// Runs the out curve backwards from the far end, so value 0 gives start and value 1 gives end.
	/// </summary>
	public static float easeInBounce(float start, float end, float value) { return end - easeOutBounce(0f, end - start, 1f - value); }
	public static float easeInOutBounce(float start, float end, float value) { return InOut(easeInBounce, start, end, value); }

	const float Back = 1.70158f;
	/// <summary>
	/// Dips below start before rising: value 0.5 gives 0.25 × (2.70158 × 0.5 − 1.70158) ≈ -0.088 of
	/// the distance.
	/// </summary>
	public static float easeInBack(float start, float end, float value) { return start + (end - start) * value * value * ((Back + 1f) * value - Back); }
	public static float easeOutBack(float start, float end, float value) { value--; return start + (end - start) * (value * value * ((Back + 1f) * value + Back) + 1f); }
	public static float easeInOutBack(float start, float end, float value) { return InOut(easeInBack, start, end, value); }

	/// <summary>Out to end and back to start along half a sine wave.</summary>
	public static float easePunchSinus(float start, float end, float value) { return start + (end - start) * MathF.Sin(value * PI); }

	public static float easeInElastic(float start, float end, float value)
	{
		// Bounds and anything beyond them return start or end exactly; the formula alone would not
		// be zero at value 0.
		if (value <= 0f || value >= 1f) return value <= 0f ? start : end;
		return start - (end - start) * MathF.Pow(2f, 10f * (value - 1f)) * MathF.Sin((value - 1.075f) * 2f * PI / 0.3f);
	}
	/// <summary>
	/// Point-mirrors the in curve, so the oscillation happens around end instead of start.
	/// </summary>
	public static float easeOutElastic(float start, float end, float value) { return end + start - easeInElastic(start, end, 1f - value); }
	public static float easeInOutElastic(float start, float end, float value) { return InOut(easeInElastic, start, end, value); }

	/// <summary>
	/// The first half runs the in curve to the midpoint, the second half mirrors it to end.
	/// </summary>
	static float InOut(EasingFunc easeIn, float start, float end, float value)
	{
		// Example with easeInQuad, start 0, end 10, value 0.75: mid 5, easeInQuad(5, 10, 0.5) =
		// 6.25, result 10 + 5 − 6.25 = 8.75.
		float mid = (start + end) / 2f;
		return value < 0.5f ? easeIn(start, mid, value * 2f) : end + mid - easeIn(mid, end, 2f - value * 2f);
	}
}
