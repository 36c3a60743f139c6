/*
 * Value type holding four side insets, with Horizontal and Vertical giving the sums of opposite
 * sides, e.g. Padding(2, 3, 4, 5) has Horizontal 6 and Vertical 8. Equality compares all four
 * fields, both through Equals and through the == and != operators.
 */
using System;
using Microsoft.Xna.Framework;

namespace Yggdrasil.UI
{
	public struct Padding : IEquatable<Padding>
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
		public int Horizontal
		{
			get
			{
				return Left + Right;
			}
		}
		public int Vertical
		{
			get
			{
				return Top + Bottom;
			}
		}

		public static Padding Empty
		{
			get
			{
				return new Padding(0);
			}
		}

		public Padding(int all)
		{
			Left = all;
			Top = all;
			Right = all;
			Bottom = all;
		}

		public Padding(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		/// <summary>
		/// Equal paddings always produce equal hashes, since the hash is a sum over the same four
		/// fields.
		/// </summary>
		public override int GetHashCode()
		{
			return Left.GetHashCode() + Top.GetHashCode() + Right.GetHashCode() + Bottom.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			// Any object that is not a boxed Padding compares unequal.
			if (!(obj is Padding))
				return false;

			return this.Equals((Padding)obj);
		}

		public bool Equals(Padding other)
		{
			return (Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom);
		}

		public static bool operator !=(Padding a, Padding b)
		{
			return (a.Left != b.Left || a.Top != b.Top || a.Right != b.Right || a.Bottom != b.Bottom);
		}

		public static bool operator ==(Padding a, Padding b)
		{
			return (a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom);
		}
	}
}
