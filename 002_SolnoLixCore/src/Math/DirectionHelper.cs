using System;

namespace SolnoLix.Core.Math
{
	/// <summary>
	/// Converts between <see cref="Direction"/> values, angles and vectors. Angles follow screen coordinates:
	/// East is 0 degrees, South 90, West 180 and North 270 (the y-axis points down).
	/// </summary>
	public static class DirectionHelper
	{
		/// <summary>
		/// Splits each quadrant of the circle between its two cardinal directions and the ordinal direction between them.
		/// </summary>
		public sealed class DirectionQuadrantRanges
		{
			/// <summary>
			/// With 45, every cardinal and ordinal direction covers an equal share of the circle.
			/// </summary>
			private static readonly DirectionQuadrantRanges defaultRanges = new DirectionQuadrantRanges(45);

			/// <summary>
			/// Gets the default ranges, which give all eight directions an equal 45 degree range.
			/// </summary>
			public static DirectionQuadrantRanges Default { get { return defaultRanges; } }

			/// <summary>
			/// Gets the range, in degrees, centred on each cardinal direction that maps to that direction;
			/// the rest of each quadrant maps to its ordinal direction.
			/// </summary>
			public int CardinalRange { get; private set; }

			/// <summary>
			/// Initializes a new instance of the <see cref="DirectionQuadrantRanges"/> class.
			/// </summary>
			/// <param name="cardinalRange">The range, in degrees, centred on each cardinal direction.</param>
			public DirectionQuadrantRanges(int cardinalRange)
			{
				CardinalRange = cardinalRange;
			}
		}

		/// <summary>
		/// Converts the angle to its cardinal/ordinal direction.
		/// </summary>
		/// <param name="angle">The angle.</param>
		/// <param name="ranges">The quadrant ranges; null uses <see cref="DirectionQuadrantRanges.Default"/>.</param>
		/// <returns>The direction.</returns>
		public static Direction FromAngle(Angle angle, DirectionQuadrantRanges ranges)
		{
			// Integer division: the default 45 gives a half range of 22, so a cardinal covers its
			// angle plus or minus 22 degrees, inclusive.
			int halfRange = (ranges ?? DirectionQuadrantRanges.Default).CardinalRange / 2;
			// Normalize can return 360, and % 360 folds that onto 0. Negative angles from Atan2
			// are brought into range first.
			int degrees = Angle.Normalize(angle.Degrees) % 360;

			// East straddles 0 degrees, so it needs one test at each end of the circle.
			if (degrees <= halfRange || degrees >= 360 - halfRange) return Direction.East;
			if (System.Math.Abs(degrees - 90) <= halfRange) return Direction.South;
			if (System.Math.Abs(degrees - 180) <= halfRange) return Direction.West;
			if (System.Math.Abs(degrees - 270) <= halfRange) return Direction.North;

			// Any angle reaching here lies between two cardinal ranges. With y pointing down, the
			// quadrants run SouthEast, SouthWest, NorthWest, NorthEast.
			if (degrees < 90) return Direction.SouthEast;
			if (degrees < 180) return Direction.SouthWest;
			if (degrees < 270) return Direction.NorthWest;
			return Direction.NorthEast;
		}

		/// <summary>
		/// Converts the vector components to their direction.
		/// </summary>
		/// <param name="x">The x component.</param>
		/// <param name="y">The y component (positive is South).</param>
		/// <returns>The direction, or <see cref="Direction.None"/> for a zero vector.</returns>
		public static Direction FromXY(float x, float y)
		{
			if (x == 0 && y == 0)
				return Direction.None;

			// Null selects the default ranges.
			return FromAngle(new Angle(new Tuple<float, float>(x, y)), null);
		}

		/// <summary>
		/// Converts the direction to its angle.
		/// </summary>
		/// <param name="direction">The direction.</param>
		/// <returns>The angle; zero for <see cref="Direction.None"/>.</returns>
		public static Angle ToAngle(Direction direction)
		{
			switch (direction)
			{
				case Direction.SouthEast: return new Angle(45);
				case Direction.South: return new Angle(90);
				case Direction.SouthWest: return new Angle(135);
				case Direction.West: return new Angle(180);
				case Direction.NorthWest: return new Angle(225);
				case Direction.North: return new Angle(270);
				case Direction.NorthEast: return new Angle(315);
				// East, None and any undefined value all map to 0 degrees.
				default: return new Angle(0);
			}
		}

		/// <summary>
		/// Converts the direction to a vector of the given length.
		/// </summary>
		/// <param name="direction">The direction.</param>
		/// <param name="length">The length of the vector.</param>
		/// <returns>The (x, y) vector; (0, 0) for <see cref="Direction.None"/>.</returns>
		public static Tuple<float, float> ToVector(Direction direction, float length)
		{
			// Needed because ToAngle maps None to 0, which would otherwise yield an East vector.
			if (direction == Direction.None)
				return new Tuple<float, float>(0f, 0f);

			Tuple<float, float> unit = ToAngle(direction).ToVector();
			// Rounding to 6 places before scaling turns the tiny cosine left at 90 degrees into 0,
			// so South gives exactly (0, length).
			return new Tuple<float, float>((float)System.Math.Round(unit.Item1, 6) * length, (float)System.Math.Round(unit.Item2, 6) * length);
		}

		/// <summary>
		/// Reduces the direction to one of North, South, West or East.
		/// </summary>
		/// <param name="direction">The direction.</param>
		/// <param name="preferNorthSouth">Whether an ordinal direction becomes its North/South part; otherwise its West/East part.</param>
		/// <returns>The cardinal direction (or <see cref="Direction.None"/>).</returns>
		public static Direction ToNSWE(Direction direction, bool preferNorthSouth)
		{
			switch (direction)
			{
				case Direction.NorthWest: return preferNorthSouth ? Direction.North : Direction.West;
				case Direction.NorthEast: return preferNorthSouth ? Direction.North : Direction.East;
				case Direction.SouthWest: return preferNorthSouth ? Direction.South : Direction.West;
				case Direction.SouthEast: return preferNorthSouth ? Direction.South : Direction.East;
				default: return direction;
			}
		}
	}
}
