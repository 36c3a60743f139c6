using System;
using Microsoft.Xna.Framework;
using SolnoLix.Core.Math;

namespace Lust
{
	public static class MathHelper
	{
		/// <summary>
		/// Checks whether a Vector2 falls within the bounds of a given rectangle
		/// </summary>
		static public bool Contains(this Rectangle bounds, Vector2 value)
		{
			return !(value.X > bounds.Right || value.X < bounds.Left || value.Y > bounds.Bottom || value.Y < bounds.Top);
		}
		/// <summary>
		/// Clamps the specified value within a range.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="left">The min value. </param>
		/// <param name="right">The max value.</param>
		static public Vector2 Constrain(this Vector2 value, Int32 left, Int32 top, Int32 right, Int32 bottom)
		{
			return new Vector2(Range<Single>.Constrain(value.X, left, right), Range<Single>.Constrain(value.Y, top, bottom));
		}
		/// <summary>
		/// Clamps the specified value within a range.
		/// </summary>
		static public Vector3 Constrain(this Vector3 value, Int32 left, Int32 top, Int32 right, Int32 bottom, Int32 near, Int32 far)
		{
			return new Vector3(Range<Single>.Constrain(value.X, left, right), Range<Single>.Constrain(value.Y, top, bottom), Range<Single>.Constrain(value.Z, near, far));
		}
		/// <summary>
		/// Clamps the specified value within a range.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		/// <param name="left">The min value. </param>
		/// <param name="right">The max value.</param>
		static public Point Constrain(this Point value, Int32 left, Int32 top, Int32 right, Int32 bottom)
		{
			return new Point(Range<Int32>.Constrain(value.X, left, right), Range<Int32>.Constrain(value.Y, top, bottom));
		}
		/// <summary>
		/// Clamps the specified value within a range.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		static public Vector2 Constrain(this Vector2 value, Rectangle bounds)
		{
			return value.Constrain(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
		}
		static public Vector2 Constrain(this Vector2 value, Vector2 min, Vector3 max)
		{
			return new Vector2(Range<Single>.Constrain(value.X, min.X, max.X), Range<Single>.Constrain(value.Y, min.Y, max.Y));
		}
		/// <summary>
		/// Per-component clamp, used by Camera2D for its bounds.
		/// </summary>
		static public Vector3 Constrain(this Vector3 value, Vector3 min, Vector3 max)
		{
			return new Vector3(Range<Single>.Constrain(value.X, min.X, max.X), Range<Single>.Constrain(value.Y, min.Y, max.Y), Range<Single>.Constrain(value.Z, min.Z, max.Z));
		}
		/// <summary>
		/// Clamps the specified value within a range.
		/// </summary>
		/// <param name="value">The value to clamp.</param>
		static public Point Constrain(this Point value, Rectangle bounds)
		{
			return value.Constrain(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
		}
		static public Vector2 ToVector2(this Point value)
		{
			return new Vector2(value.X, value.Y);
		}
		/// <summary>
		/// Drops Z.
		/// </summary>
		static public Vector2 ToVector2(this Vector3 value)
		{
			return new Vector2(value.X, value.Y);
		}
		/// <summary>
		/// Drops Z and W.
		/// </summary>
		static public Vector2 ToVector2(this Vector4 value)
		{
			return new Vector2(value.X, value.Y);
		}
		/// <summary>
		/// The cast truncates toward zero: (1.7, -1.7) becomes (1, -1).
		/// </summary>
		static public Point ToPoint(this Vector2 value)
		{
			return new Point((int)value.X, (int)value.Y);
		}
		static public Vector3 ToVector3(this Point value, Single Z)
		{
			return new Vector3(value.X, value.Y, Z);
		}
		static public Vector3 ToVector3(this Vector2 value, Single Z)
		{
			return new Vector3(value.X, value.Y, Z);
		}
		static public Vector3 ToVector3(this Vector4 value)
		{
			return new Vector3(value.X, value.Y, value.Z);
		}
		static public Vector4 ToVector4(this Point value, Single Z, Single W)
		{
			return new Vector4(value.X, value.Y, Z, W);
		}
		static public Vector4 ToVector4(this Vector2 value, Single Z, Single W)
		{
			return new Vector4(value.X, value.Y, Z, W);
		}
		static public Vector4 ToVector4(this Vector3 value, Single W)
		{
			return new Vector4(value.X, value.Y, value.Z, W);
		}
	}
}
