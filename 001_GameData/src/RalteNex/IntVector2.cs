/*
 * A pair of whole numbers (tile indices and offsets), compared by value.
 */
using System;
using System.Collections.Generic;

namespace RalteNex
{
	public struct IntVector2 : IEquatable<IntVector2>
	{
		/// <summary>
		/// A static readonly struct; reading it gives a copy, so the shared value cannot be changed
		/// through it.
		/// </summary>
		public static readonly IntVector2 zero = new IntVector2(0, 0);
		/// <summary>
		/// The default comparer uses the IEquatable Equals below, so IntVector2 keys are compared
		/// without boxing.
		/// </summary>
		public static readonly IEqualityComparer<IntVector2> equalityComparer = EqualityComparer<IntVector2>.Default;

		public int x;
		public int y;

		public IntVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static IntVector2 operator +(IntVector2 a, IntVector2 b) { return new IntVector2(a.x + b.x, a.y + b.y); }
		public static IntVector2 operator -(IntVector2 a, IntVector2 b) { return new IntVector2(a.x - b.x, a.y - b.y); }
		public static bool operator ==(IntVector2 a, IntVector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(IntVector2 a, IntVector2 b) { return !(a == b); }

		public bool Equals(IntVector2 other) { return this == other; }
		/// <summary>
		/// Anything that is not a boxed IntVector2, including null, compares unequal.
		/// </summary>
		public override bool Equals(object obj) { return obj is IntVector2 && this == (IntVector2)obj; }
		/// <summary>
		/// Example: (1, 2) hashes to 397 ^ 2 = 399. An overflow in x × 397 wraps around in an
		/// unchecked context.
		/// </summary>
		public override int GetHashCode() { return x * 397 ^ y; }
	}
}
