/*
 * String fallbacks and a vector split into length and direction.
 */
using UnityEngine;

namespace RalteNex
{
	public static class Extensions
	{
		public static string IfEmpty(this string text, string fallback)
		{
			return string.IsNullOrEmpty(text) ? fallback : text;
		}

		public static string IfWhiteSpace(this string text, string fallback)
		{
			return string.IsNullOrWhiteSpace(text) ? fallback : text;
		}

		public static bool IsNullOrWhiteSpace(this string text)
		{
			return string.IsNullOrWhiteSpace(text);
		}

		/// <summary>
		/// Returns the length of v and gives its direction of length 1 (zero for a zero vector).
		/// </summary>
		public static float Normalize(Vector2 v, out Vector2 direction)
		{
			float length = v.magnitude;
			direction = length > 0f ? v / length : Vector2.zero;
			return length;
		}
	}
}
