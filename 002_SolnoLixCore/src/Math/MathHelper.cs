namespace SolnoLix.Core.Math
{
	/// <summary>
	/// Provides common interpolation and ordering operations.
	/// </summary>
	public static class MathHelper
	{
		/// <summary>
		/// Linearly interpolates between two values.
		/// </summary>
		/// <param name="start">The start value.</param>
		/// <param name="end">The end value.</param>
		/// <param name="amount">The amount, where 0 yields the start value and 1 the end value.</param>
		/// <returns>The interpolated value.</returns>
		public static float Lerp(float start, float end, float amount)
		{
			// The amount is not clamped. Values outside [0, 1] extrapolate: Lerp(10, 20, 1.5) is
			// 25.
			return start + (end - start) * amount;
		}

		/// <summary>
		/// Linearly interpolates between two values.
		/// </summary>
		/// <param name="start">The start value.</param>
		/// <param name="end">The end value.</param>
		/// <param name="amount">The amount, where 0 yields the start value and 1 the end value.</param>
		/// <returns>The interpolated value.</returns>
		public static double Lerp(double start, double end, float amount)
		{
			return start + (end - start) * amount;
		}

		/// <summary>
		/// Linearly interpolates between two values, rounding to the nearest integer.
		/// </summary>
		/// <param name="start">The start value.</param>
		/// <param name="end">The end value.</param>
		/// <param name="amount">The amount, where 0 yields the start value and 1 the end value.</param>
		/// <returns>The interpolated value.</returns>
		public static int Lerp(int start, int end, float amount)
		{
			// Computed in double and rounded with Math.Round's default to-even midpoint rule:
			// Lerp(0, 5, 0.5) is 2.5, which rounds to 2.
			return (int)System.Math.Round(start + (end - start) * (double)amount);
		}

		/// <summary>
		/// Swaps the two values.
		/// </summary>
		/// <typeparam name="T">The type of the values.</typeparam>
		/// <param name="first">The first value.</param>
		/// <param name="second">The second value.</param>
		public static void Swap<T>(ref T first, ref T second)
		{
			T temporary = first;
			first = second;
			second = temporary;
		}

		/// <summary>
		/// Verifies that the minimum does not exceed the maximum, swapping them if it does.
		/// </summary>
		/// <param name="minimum">The value that should be the smaller.</param>
		/// <param name="maximum">The value that should be the larger.</param>
		public static void Verify(ref int minimum, ref int maximum)
		{
			// Afterward minimum <= maximum. Equal values are left as they are.
			if (minimum > maximum)
				Swap(ref minimum, ref maximum);
		}
	}
}
