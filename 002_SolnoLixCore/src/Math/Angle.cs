using System;

namespace SolnoLix.Core.Math
{
	/// <summary>
	/// Represents an angle by storing its value as radians.
	/// </summary>
	public struct Angle : IEquatable<Angle>, IComparable
	{
		/// <summary>
		/// Degrees to radians conversion rate.
		/// </summary>
		private static readonly double degreesToRadiansConversionRate = System.Math.PI / 180.0;

		/// <summary>
		/// Radians to degrees conversion rate.
		/// </summary>
		private static readonly double radiansToDegreesConversionRate = 180.0 / System.Math.PI;

		/// <summary>
		/// Minimum angle.
		/// </summary>
		private static Angle minAngle = new Angle(0f);

		/// <summary>
		/// Maximum value of an angle
		/// </summary>
		private static Angle maxAngle = new Angle((float) (System.Math.PI * 2.0));

		/// <summary>
		/// One quarter of a circle (90 degrees, pi/2 radians).
		/// </summary>
		private static Angle quarterCircle = new Angle((float) (System.Math.PI / 2.0));

		/// <summary>
		/// One half of a circle (180 degrees, pi radians).
		/// </summary>
		private static Angle halfCircle = new Angle((float) System.Math.PI);

		/// <summary>
		/// Three quarters of a circle (270 degrees, (3pi)/2 radians).
		/// </summary>
		private static Angle threeQuarterCircle = new Angle((float) (System.Math.PI * 1.5));

		/// <summary>
		/// Value of angle in radians; internal storage methodology.
		/// </summary>
		private float radians;

		/// <summary>
		/// Value of angle in degrees; should always be kept in sync.
		/// </summary>
		private int degrees;

		/// <summary>
		/// Gets or sets the value of the angle in radians.
		/// </summary>
		/// 
		/// <value>
		/// The radians.
		/// </value>
		public float Radians
		{
			get { return radians; }

			set
			{
				// The degrees are truncated toward zero, so 0.5 radians stores 28 degrees, not 29.
				degrees = RadiansToDegrees(value);
				radians = value;
			}
		}

		/// <summary>
		/// Gets or sets the degrees.
		/// </summary>
		/// 
		/// <value>
		/// The degrees.
		/// </value>
		public int Degrees
		{
			get { return degrees; }

			set
			{
				degrees = value;
				// Radians are recomputed from the whole degree, so setting Degrees drops any
				// fractional part the angle had.
				radians = DegreesToRadians(value);
			}
		}

		/// <summary>
		/// Gets an angle equal to zero.
		/// </summary>
		/// <value>
		/// The minimum angle.
		/// </value>
		public static Angle MinAngle { get { return minAngle; } }

		/// <summary>
		/// Gets an angle equal to one quarter of a circle.
		/// </summary>
		/// <value>
		/// The quarter circle.
		/// </value>
		public static Angle QuarterCircle { get { return quarterCircle; } }

		/// <summary>
		/// Gets an angle equal to one half of a circle.
		/// </summary>
		/// <value>
		/// The half circle.
		/// </value>
		public static Angle HalfCircle { get { return halfCircle; } }

		/// <summary>
		/// Gets an angle equal to three quarters of a circle.
		/// </summary>
		/// <value>
		/// The three quarter circle.
		/// </value>
		public static Angle ThreeQuarterCircle { get { return threeQuarterCircle; } }

		/// <summary>
		/// Gets an angle equal to the maximum value of an angle.
		/// </summary>
		/// <value>
		/// The maximum angle.
		/// </value>
		public static Angle MaxAngle { get { return maxAngle; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="Angle" /> class using the specified angle in radians.
		/// </summary>
		/// 
		/// <param name="radians">The number of radians in the angle.</param>
		public Angle(float radians)
		{
			this.radians = radians;
			// The static angle constants run through this constructor during type initialization.
			// The conversion rates must stay declared above them, or the constants get zero
			// degrees.
			this.degrees = RadiansToDegrees(radians);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Angle" /> class using the specified angle in degrees.
		/// </summary>
		/// <param name="degrees">The number of degrees in the angle.</param>
		public Angle(int degrees)
		{
			this.radians = DegreesToRadians(degrees);
			this.degrees = degrees;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Angle" /> class using the supplied vector
		/// describing an angle's opposite and adjacent components in terms of SohCahToa.
		/// </summary>
		/// <param name="angleVector">The angle vector.</param>
		public Angle(Tuple<float, float> angleVector)
		{
			// Atan2 takes (y, x), so Item2 is y and Item1 is x. The result lies in [-pi, pi] and
			// is not normalized: (0, -1) gives -90 degrees.
			this.radians = (float) System.Math.Atan2(angleVector.Item2, angleVector.Item1);
			this.degrees = RadiansToDegrees(this.radians);
		}

		/// <summary>
		/// The compares to.
		/// </summary>
		/// <param name="value">
		/// The supplied value as an object; it is cast to <typeparamref name="Angle" /> before
		/// comparison within <see cref="CompareTo(Angle)"/>.</param>
		/// <returns>
		/// Less than zero if it precedes this instance; zero if it falls at the same ordinal position;
		/// otherwise, greater than zero.
		/// </returns>
		int IComparable.CompareTo(object value)
		{
			// A non-Angle argument throws InvalidCastException, and null throws
			// NullReferenceException when unboxed.
			return CompareTo((Angle) value);
		}

		/// <summary>
		/// Normalizes the angle onto the range [0, 2pi].
		/// </summary>
		public void Normalize()
		{
			// Goes through the Radians setter so the degrees stay in sync.
			Radians = Normalize(Radians);
		}

		/// <summary>
		/// Rotates this angle toward a target angle.
		/// </summary>
		/// 
		/// <param name="angle">The target angle, in radians.</param>
		/// <param name="units">The units in radians to rotate this angle by.</param>
		public void RotateToward(float angle, float units)
		{
			// If this angle must rotate counter-clockwise, then reduce this angle's radians.
			if (Normalize(this.Radians - angle) < (Angle.MaxAngle.Radians * 0.5f))
			{
				// A normalized difference below pi means the target lies less than half a turn in
				// the decreasing direction. The result is not normalized afterward.
				this.Radians -= units;
			}

			// Else this angle must rotate clockwise, and the radians are increased.
			else
			{
				this.Radians += units;
			}
		}

		/// <summary>
		/// Determines whether this angle is in the specified range, allowing for negative angle ranges via normalization.
		/// </summary>
		/// 
		/// <param name="low">The low, inclusive value.</param>
		/// 
		/// <param name="high">The high, inclusive value.</param>
		/// <returns></returns>
		public bool IsInRange(Angle low, Angle high)
		{
			// Works on the truncated whole degrees, not the radians.
			int inRangeTestValue = degrees;

			// This method is capable of allowing an angle range to be between -50 and 120 (which in actuality wraps around zero degrees);
			// however, the stored value here will never be negative, so a normalized Degrees value above the high bound is shifted down by a full circle.
			if (low.degrees < 0)
			{
				// Example: low -50, high 120. An angle of 330 degrees becomes -30 and is in range,
				// while 300 becomes -60 and is not.
				inRangeTestValue = Normalize(degrees);
				if (inRangeTestValue > high.degrees)
					inRangeTestValue -= 360;
			}

			// Bounds are inclusive at both ends.
			return Range<float>.Contains((float)inRangeTestValue, low.degrees, high.degrees);
		}

		/// <summary>
		/// Determines whether this angle is in the specified range, allowing for negative angle ranges via normalization.
		/// </summary>
		/// <param name="range">The range.</param>
		/// <returns></returns>
		public bool IsInRange(Range<Angle> range)
		{
			return IsInRange(range.Minimum, range.Maximum);
		}

		/// <summary>
		/// Determines whether this instance precedes, follows, or occurs in the same position in the sort order as the other object.
		/// </summary>
		/// <param name="angle">The angle being evaluated.</param>
		/// <returns></returns>
		public int CompareTo(Angle angle)
		{
			// Orders by truncated degrees while == compares exact radians. For example, 0.001 and
			// 0.01 radians both give 0 degrees and compare as 0, yet are not equal.
			return degrees.CompareTo(angle.degrees);
		}

		/// <summary>
		/// Determines whether this angle is equivalent to another angle.
		/// </summary>
		/// <param name="value">The value being compared to this instance.</param>
		/// <returns>
		/// True if the value is logically equivalent to this angle; otherwise, false.
		/// </returns>
		public override bool Equals(Object value)
		{
			return (value is Angle) ? Equals((Angle) value) : false;
		}

		/// <summary>
		/// Determines whether this angle is equivalent to another angle.
		/// </summary>
		/// <param name="other">The object being compared to this instance.</param>
		/// <returns>
		/// True if the angle is logically equivalent to this angle; otherwise, false.
		/// </returns>
		public bool Equals(Angle other)
		{
			// Exact float comparison: 0 and 2pi are different angles, as are values differing only
			// by rounding.
			return radians == other.Radians;
		}

		/// <summary>
		/// Returns a hash code for this Angle object.
		/// </summary>
		/// <returns>
		/// An integer hash code.
		/// </returns>
		public override int GetHashCode()
		{
			return radians.GetHashCode();
		}

		/// <summary>
		/// (A, a) vector where A is the value of the opposite side of a right triangle and a is the value of the adjacent side.
		/// </summary>
		/// <returns></returns>
		public Tuple<float, float> ToVector()
		{
			// Returns (x, y) in the same order the tuple constructor reads it, so a round trip
			// gives back the direction.
			return new Tuple<float, float>((float)System.Math.Cos(Radians), (float)System.Math.Sin(Radians));
		}

		/// <summary>
		/// Converts this instance to its equivalent cardinal/ordinal direction.
		/// </summary>
		/// <param name="ranges">The split range value to assign direction-ranges to each quadrant.</param>
		/// <returns>
		/// The equivalent direction.
		/// </returns>
		public Direction ToDirection(DirectionHelper.DirectionQuadrantRanges ranges = null)
		{
			// Null ranges fall back to the default 45 degree split.
			return DirectionHelper.FromAngle(this, ranges ?? DirectionHelper.DirectionQuadrantRanges.Default);
		}

		/// <summary>
		/// Returns a  <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return "{Radians:" + Radians + " Degrees:" + Degrees + "}";
		}

		public static bool operator ==(Angle value1, Angle value2)
		{
			return value1.Equals(value2);
		}

		public static bool operator !=(Angle value1, Angle value2)
		{
			return (!value1.Equals(value2));
		}

		public static bool operator <(Angle value1, Angle value2)
		{
			// Unlike CompareTo, the < and > operators compare exact radians.
			return (value1.Radians < value2.Radians);
		}

		public static bool operator >(Angle value1, Angle value2)
		{
			return (value1.Radians > value2.Radians);
		}

		/// <summary>
		/// Adds two angles together, normalizing the result onto the range [0, 2pi].
		/// </summary>
		/// <param name="value1"></param>
		/// <param name="value2"></param>
		/// <returns></returns>
		public static Angle operator +(Angle value1, Angle value2)
		{
			// The sum is normalized, so pi + 3pi/2 gives pi/2.
			return new Angle(Normalize(value1.Radians + value2.Radians));
		}

		/// <summary>
		/// Subtracts the second angle from the first angle, normalizing the result onto the range [0, 2pi].
		/// </summary>
		/// <param name="value1"></param>
		/// <param name="value2"></param>
		/// <returns></returns>
		public static Angle operator -(Angle value1, Angle value2)
		{
			return new Angle(Normalize(value1.Radians - value2.Radians));
		}

		/// <summary>
		/// Converts a degree measurement to it's corresponding radians value.
		/// </summary>
		/// <param name="degrees">The degree measurement.</param>
		/// <returns></returns>
		public static float DegreesToRadians(int degrees)
		{
			return (float) (degrees * degreesToRadiansConversionRate);
		}

		/// <summary>
		/// Converts a radians measurement to it's corresponding degrees value.
		/// </summary>
		/// <param name="radians">The radians measurement.</param>
		/// <returns></returns>
		public static int RadiansToDegrees(float radians)
		{
			// Rounding the product to float first lets a value within float precision of a whole
			// degree land on it before the int cast truncates toward zero.
			return (int) (float)(radians * radiansToDegreesConversionRate);
		}

		/// <summary>
		/// Normalizes the angle onto the range [0, 2pi].
		/// </summary>
		/// <param name="radians">The angle's value in radians.</param>
		public static float Normalize(float radians)
		{
			while (radians < MinAngle.Radians) radians += MaxAngle.Radians;
			while (radians > MaxAngle.Radians) radians -= MaxAngle.Radians;
			return radians;
		}

		/// <summary>
		/// Normalizes the angle onto the range [0, 360].
		/// </summary>
		/// <param name="degrees">The angle's value in degrees.</param>
		public static int Normalize(int degrees)
		{
			// Goes through float radians and back with truncation, so 360 stays 360 rather than
			// becoming 0.
			return RadiansToDegrees(Normalize(DegreesToRadians(degrees)));
		}

		/// <summary>
		/// Normalizes the angle onto the range [0, 2pi].
		/// </summary>
		/// <param name="angle">The angle being evaluated.</param>
		public static Angle Normalize(Angle angle)
		{
			return new Angle(Normalize(angle.Radians));
		}
	}
}
