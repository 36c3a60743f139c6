using System;

namespace SolnoLix.Core.Math
{
	/// <summary>
	/// Represents an inclusive range of comparable values.
	/// </summary>
	/// <typeparam name="T">The type of the values.</typeparam>
	public struct Range<T>
		where T : IComparable
	{
		/// <summary>
		/// Gets or sets the minimum (inclusive) value.
		/// </summary>
		public T Minimum { get; set; }

		/// <summary>
		/// Gets or sets the maximum (inclusive) value.
		/// </summary>
		public T Maximum { get; set; }

		/// <summary>
		/// Determines whether the value lies within the inclusive range [minimum, maximum].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="minimum">The minimum (inclusive) value.</param>
		/// <param name="maximum">The maximum (inclusive) value.</param>
		/// <returns>True if the value is within the range; otherwise, false.</returns>
		public static bool Contains(T value, T minimum, T maximum)
		{
			// Assumes minimum <= maximum; with reversed bounds no value is contained. The
			// comparisons go through IComparable.CompareTo(object), so a null reference value
			// throws.
			return value.CompareTo(minimum) >= 0 && value.CompareTo(maximum) <= 0;
		}

		/// <summary>
		/// Constrains the value to the inclusive range [minimum, maximum].
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="minimum">The minimum (inclusive) value.</param>
		/// <param name="maximum">The maximum (inclusive) value.</param>
		/// <returns>The minimum if the value is below it, the maximum if the value is above it; otherwise, the value.</returns>
		public static T Constrain(T value, T minimum, T maximum)
		{
			// The minimum is checked first, so with reversed bounds Constrain(5, 10, 0) returns
			// 10.
			if (value.CompareTo(minimum) < 0)
				return minimum;

			if (value.CompareTo(maximum) > 0)
				return maximum;

			return value;
		}
	}
}
