/*
 * Fills a tile rectangle with one color per corner and can also draw an outline. The four corner
 * colors and the nullable All value are kept in step: All is set only while all four corners are
 * equal and is cleared otherwise. The public Draw first blends each corner over the tint passed
 * in. The private Draw then fills in missing corners, swaps corners to match the sprite flip
 * effects and hands the result to the renderer.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SolnoLix.Core.Math;

using Lust;

using MathHelper = SolnoLix.Core.Math.MathHelper;

namespace Yggdrasil.Mapping
{
	public sealed class ColorBrush : ITileBrush
	{
		/// <summary>
		/// Starts null even though all four corners start White; only the setters update it.
		/// </summary>
		private Color? all = null;

		private Color topLeft = Color.White, bottomLeft = Color.White, topRight = Color.White, bottomRight = Color.White;

		public Color? All
		{
			get
			{
				return all;
			}
			set
			{
				all = value;

				if (value.HasValue)
					topLeft = bottomLeft = topRight = bottomRight = value.Value;
			}
		}

		public Color TopLeftColor
		{
			get
			{
				return topLeft;
			}
			set
			{
				topLeft = value;

				if (topLeft == bottomLeft && topLeft == topRight && topLeft == bottomRight)
					all = value;
				else
					all = null;
			}
		}

		public Color BottomLeftColor
		{
			get
			{
				return bottomLeft;
			}
			set
			{
				bottomLeft = value;

				if (bottomLeft == topLeft && bottomLeft == topRight && bottomLeft == bottomRight)
					all = value;
				else
					all = null;
			}
		}

		public Color TopRightColor
		{
			get
			{
				return topRight;
			}
			set
			{
				topRight = value;

				if (topRight == topLeft && topRight == bottomLeft && topRight == bottomRight)
					all = value;
				else
					all = null;
			}
		}

		public Color BottomRightColor
		{
			get
			{
				return bottomRight;
			}
			set
			{
				bottomRight = value;

				if (bottomRight == topLeft && bottomRight == bottomLeft && bottomRight == topRight)
					all = value;
				else
					all = null;
			}
		}

		public bool DrawBorder
		{
			get; set;
		}

		public Color? BorderColor
		{
			get; set;
		}

		public ColorBrush()
		{
		}

		public ColorBrush(Color all) : this()
		{
			All = all;
		}

		public ColorBrush(Color topLeftColor, Color bottomLeftColor, Color topRightColor, Color bottomRightColor) : this()
		{
			TopLeftColor = topLeftColor;
			BottomLeftColor = bottomLeftColor;
			TopRightColor = topRightColor;
			BottomRightColor = bottomRightColor;
		}

		/// <summary>
		/// Composites source over destination. Alpha 0 on either side returns the other color, and
		/// a White destination returns the source unchanged. Example: red (1, 0, 0) at alpha 0.5
		/// over opaque blue (0, 0, 1) gives alpha 1, because destination.A is 255, and each channel
		/// is 0.5 times source plus 0.5 times destination, which gives (0.5, 0, 0.5).
		/// </summary>
		private static Color Blend(Color source, Color destination)
		{
			if (source.A == 0)
				return destination;
			else if (destination.A == 0)
				return source;
			else if (destination == Color.White)
				return source;

			var src = source.ToVector4();
			var dst = destination.ToVector4();

			var blendedAlpha = destination.A == 255 ? 1f : src.W + dst.W * (1f - src.W);

			var blendedColor = new Vector3(
				(src.X * src.W + dst.X * dst.W * (1f - src.W)) / blendedAlpha,
				(src.Y * src.W + dst.Y * dst.W * (1f - src.W)) / blendedAlpha,
				(src.Z * src.W + dst.Z * dst.W * (1f - src.W)) / blendedAlpha);

			return new Color(blendedColor.X, blendedColor.Y, blendedColor.Z, blendedAlpha);
		}

		private void Draw(Renderer renderer, Rectangle destinationRectangle, SpriteEffects effects, Color topLeftColor, Color? bottomLeftColor = null, Color? topRightColor = null, Color? bottomRightColor = null)
		{
			#region Select Color Values
			var tl = topLeftColor;
			// Each missing corner falls back along the chain top-left, bottom-left, top-right,
			// bottom-right, so when only topLeftColor is given the whole fill is that one color.
			var bl = bottomLeftColor ?? tl;
			var tr = topRightColor ?? bl;
			var br = bottomRightColor ?? tr;
			#endregion
			#region Handle Color Swapping for Effects
			// Swapping only matters when the corners can differ. A horizontal flip exchanges left
			// and right, a vertical flip exchanges top and bottom, and both together turn the
			// corners by 180 degrees.
			if (bottomLeftColor != null || topRightColor != null || bottomRightColor != null)
			{
				if (effects.HasFlag(SpriteEffects.FlipHorizontally))
				{
					MathHelper.Swap(ref tl, ref tr);
					MathHelper.Swap(ref bl, ref br);
				}

				if (effects.HasFlag(SpriteEffects.FlipVertically))
				{
					MathHelper.Swap(ref tl, ref bl);
					MathHelper.Swap(ref tr, ref br);
				}
			}
			#endregion

			topLeftColor = tl;
			bottomLeftColor = bl;
			topRightColor = tr;
			bottomRightColor = br;
			renderer.DrawFilledRectangle(destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height, topLeftColor, bottomLeftColor, topRightColor, bottomRightColor);

			if (DrawBorder)
				renderer.DrawRectangle(destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width - 1, destinationRectangle.Height - 1, BorderColor ?? Color.Black);
		}

		public void Draw(Renderer renderer, Rectangle destinationRectangle, SpriteEffects effects, Color color, float z)
		{
			// The corner colors are the source and the tint is the destination, so a White tint
			// leaves the corners as they are.
			Draw(renderer, destinationRectangle, effects, Blend(TopLeftColor, color), Blend(BottomLeftColor, color), Blend(TopRightColor, color), Blend(BottomRightColor, color));
		}
	}
}
