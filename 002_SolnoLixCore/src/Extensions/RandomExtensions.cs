using System;

using SolnoLix.Core.Math;

namespace SolnoLix.Core.Extensions
{
	/// <summary>
	/// Provides <see cref="System.Random"/> with additional random-number features
	/// for commonly-used data types.
	/// </summary>
	public static class RandomExtensions
	{
		/// <summary>
		/// Simulates rolling a number of gaming dice.
		/// </summary>
		/// <param name="random">The random number source.</param>
		/// <param name="dieCount">The number of dice to roll.</param>
		/// <param name="faceCount">The number of faces on each die; determines the value of a single die's roll.</param>
		/// <returns></returns>
		public static int NextDie(this Random random, int dieCount, int faceCount)
		{
			// Random.Next treats its upper bound as exclusive, so faceCount + 1 makes each die
			// yield 1..faceCount; for example, 2 dice of 6 faces give 2..12. A dieCount of zero or
			// less returns 0.
			int total = 0;
			for (int i = 0; i < dieCount; ++i)
				total += random.Next(1, faceCount + 1);
			return total;
		}

		/// <summary>
		/// Returns a random Angle within the range [0, 2pi].
		/// </summary>
		/// <param name="random">The random number source.</param>
		public static Angle NextAngle(this Random random)
		{
			return random.NextAngle(Angle.MinAngle, Angle.MaxAngle);
		}

		/// <summary>
		/// Returns a random Angle within the specified range.
		/// </summary>
		/// <param name="random">The random number source.</param>
		/// <param name="min">The inclusive minimum value.</param>
		/// <param name="max">The inclusive maximum value.</param>
		public static Angle NextAngle(this Random random, Angle min, Angle max)
		{
			// The raw value can fall outside the angle range when min or max lie outside it, so it
			// is normalized before the Angle is built.
			return new Angle(Angle.Normalize(random.NextFloat(min.Radians, max.Radians)));
		}

		/// <summary>
		/// Gets the next angle bounded by radii between a starting angle and a clock-wise offset
		/// and a counter-clock-wise offset.
		/// </summary>
		/// 
		/// <param name="random">The random number source.</param>
		/// <param name="start">The angle to serve as the start point; this angle will be normalized if required to be within the range [0,2pi].</param>
		/// <param name="clockwiseOffset">The clock-wise offset, in radians.</param>
		/// <param name="counterClockwiseOffset">The counter-clock-wise offset, in radians.</param>
		/// 
		/// <returns>An angle with a radian measurement between the supplied clock-wise and counter-clock-wise-wise ranges of an offset from the start radian measurement.</returns>
		public static Angle NextAngle(this Random random, Angle start, Angle clockwiseOffset, Angle counterClockwiseOffset)
		{
			// Normalize start value.
			float normalizedStart = Angle.Normalize(start.Radians);

			// Get clock-wise and counter-clock-wise angles, relative to the normalized start.
			float counterClockwiseEnd = normalizedStart + counterClockwiseOffset.Radians;
			// Both offsets are added to the start, and Min/Max below order the two ends, so the
			// range is the same whichever offset is the smaller.
			float clockwiseEnd = normalizedStart + clockwiseOffset.Radians;

			// Get min/max of the clock-wise and counter-clock-wise ranges.
			float min = System.Math.Min(clockwiseEnd, counterClockwiseEnd);
			float max = System.Math.Max(clockwiseEnd, counterClockwiseEnd);

			// The range can cross 2pi. For example, start 6.0, offsets -0.5 and 0.5 give [5.5,
			// 6.5], so a draw of 6.4 is normalized back into range.
			return new Angle(Angle.Normalize(random.NextFloat(min, max)));
		}

		/// <summary>
		/// Returns a random boolean value, true or false.
		/// </summary>
		/// <param name="random">The random number generator instance that generates the boolean.</param>
		/// 
		/// <returns></returns>
		public static bool NextBoolean(this Random random)
		{
			return random.Next() % 2 == 0;
		}

		/// <summary>
		/// Returns a random node in the array (a random index within the range of [0, Length - 1]).
		/// </summary>
		/// <param name="random">The random number generator instance that generates the node.</param>
		/// <param name="array">The array from which the node is to be selected by index.</param>
		/// <returns></returns>
		public static Object NextNode(this Random random, Array array)
		{
			return array.GetValue(random.Next(0, array.Length * random.Next(0, array.Length * 100)) % array.Length);
		}

		/// <summary>
		/// Returns a random float-value within the given range.
		/// </summary>
		/// <param name="random">The random number generator instance that generates the float-value.</param>
		/// <param name="min">The inclusive minimum value.</param>
		/// <param name="max">The inclusive maximum value.</param>
		public static float NextFloat(this Random random, float min, float max)
		{
			// NextDouble lies in [0, 1), so the result starts at min and moves toward max. For
			// example, min 2, max 6 and a draw of 0.25 give 3. If min > max, the span simply runs
			// downward.
			return (min + (max-min)*(float)random.NextDouble());
		}
	}
}
