/*
 * Draws a TextureStyle's texture into a rectangle in one of three ways, stretched whole, split
 * into three vertical slices, or split into nine patches, and draws text inside the area those
 * patches leave free. Each method returns without drawing when the style is null or the relevant
 * color's alpha is below the shared TransparencyThreshold. Slicing treats the source, the whole
 * texture or StyleTextureRegion, as an edge, a one-pixel stretchable strip and a second edge, so a
 * size of 9 splits as 4 + 1 + 4.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lust;

namespace Yggdrasil.UI
{
	public sealed class TextureStyleRenderer
	{
		/// <summary>
		/// Static, so changing it affects every caller in the process.
		/// </summary>
		private static int transparencyThreshold = 8;

		/// <summary>
		/// Gets or sets the transparency threshold needed to either draw the texture style or not.
		/// </summary>
		public static int TransparencyThreshold
		{
			get
			{
				return transparencyThreshold;
			}
			set
			{
				transparencyThreshold = value;
			}
		}

		public static void DrawStretched(Renderer renderer, Rectangle bounds, TextureStyle style)
		{
			if (style == null || style.BackgroundColor.A < TransparencyThreshold)
				return;
			// The texture, or its region, is scaled to fill bounds with no edge preservation,
			// tinted by BackgroundColor.
			renderer.DrawTexture(style.StyleTexture, bounds, style.StyleTextureRegion, style.BackgroundColor);
		}

		public static void DrawGrid3(Renderer renderer, Rectangle bounds, TextureStyle style)
		{
			if (style == null || style.BackgroundColor.A < TransparencyThreshold)
				return;

			int startX = 0, startY = 0, edgeWidth = 0, edgeHeight = 0;
			// Without a region the whole texture is sliced; with a region its offset shifts every
			// source rectangle. Only the width is split here, and each slice takes the full height
			// of the source.
			if (!style.StyleTextureRegion.HasValue)
			{
				edgeWidth = (style.StyleTexture.Width - 1) / 2;
				edgeHeight = style.StyleTexture.Height;
			}
			else
			{
				startX = style.StyleTextureRegion.Value.X;
				startY = style.StyleTextureRegion.Value.Y;
				edgeWidth = (style.StyleTextureRegion.Value.Width - 1) / 2;
				edgeHeight = style.StyleTextureRegion.Value.Height;
			}

			// The left and right slices keep their source width edgeWidth while the middle slice
			// is stretched across bounds.Width - 2 * edgeWidth; e.g. a 7-wide source gives
			// edgeWidth 3, and 100-wide bounds get slices of 3, 94 and 3.
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Y, edgeWidth, bounds.Height), new Rectangle(startX, startY, edgeWidth, edgeHeight), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + edgeWidth, bounds.Y, bounds.Width - (edgeWidth * 2), bounds.Height), new Rectangle(startX + edgeWidth + 1, startY, 1, edgeHeight), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - edgeWidth, bounds.Y, edgeWidth, bounds.Height), new Rectangle(startX + edgeWidth + 1, startY, edgeWidth, edgeHeight), style.BackgroundColor);
		}

		public static void DrawGrid9(Renderer renderer, Rectangle bounds, TextureStyle style)
		{
			if (style == null || style.BackgroundColor.A < TransparencyThreshold)
				return;

			int startX = 0, startY = 0, edgeWidth = 0, edgeHeight = 0;
			if (!style.StyleTextureRegion.HasValue)
			{
				startX = 0;
				startY = 0;
				edgeWidth = (style.StyleTexture.Width - 1) / 2;
				edgeHeight = (style.StyleTexture.Height - 1) / 2;
			}
			else
			{
				startX = style.StyleTextureRegion.Value.X;
				startY = style.StyleTextureRegion.Value.Y;
				edgeWidth = (style.StyleTextureRegion.Value.Width - 1) / 2;
				edgeHeight = (style.StyleTextureRegion.Value.Height - 1) / 2;
			}

			// Corners are copied at source size in the order top-left, top-right, bottom-right,
			// bottom-left; right and bottom pieces start one pixel past the edge, so a 9x9 source
			// takes 4x4 corners from (0,0), (5,0), (5,5) and (0,5).
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Y, edgeWidth, edgeHeight), new Rectangle(startX, startY, edgeWidth, edgeHeight), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - edgeWidth, bounds.Y, edgeWidth, edgeHeight), new Rectangle(startX + edgeWidth + 1, startY, edgeWidth, edgeHeight), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - edgeWidth, bounds.Bottom - edgeHeight, edgeWidth, edgeHeight), new Rectangle(startX + edgeWidth + 1, startY + edgeHeight + 1, edgeWidth, edgeHeight), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Bottom - edgeHeight, edgeWidth, edgeHeight), new Rectangle(startX, startY + edgeHeight + 1, edgeWidth, edgeHeight), style.BackgroundColor);
			// The centre is filled by stretching the single pixel at (edgeWidth, edgeHeight); the
			// four edges follow, each stretched along its length from a one-pixel strip.
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + edgeWidth, bounds.Y + edgeHeight, bounds.Width - (edgeWidth * 2), bounds.Height - (edgeHeight * 2)), new Rectangle(startX + edgeWidth, startY + edgeHeight, 1, 1), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + edgeWidth, bounds.Y, bounds.Width - (edgeWidth * 2), edgeHeight), new Rectangle(startX + edgeWidth, startY, 1, edgeHeight), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + edgeWidth, bounds.Bottom - edgeHeight, bounds.Width - (edgeWidth * 2), edgeHeight), new Rectangle(startX + edgeWidth, startY + edgeHeight + 1, 1, edgeHeight), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Y + edgeHeight, edgeWidth, bounds.Height - (edgeHeight * 2)), new Rectangle(startX, startY + edgeHeight, edgeWidth, 1), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - edgeWidth, bounds.Y + edgeHeight, edgeWidth, bounds.Height - (edgeHeight * 2)), new Rectangle(startX + edgeWidth + 1, startY + edgeHeight, edgeWidth, 1), style.BackgroundColor);
		}

		public static StringBatch DrawText(Renderer renderer, BitmapFont font, string text, Rectangle bounds, TextureStyle style, TextureStyleDrawingMode drawMode, TextFormatFlags formatFlags, BitmapFontFormatter formatter, params IStringEffect[] effects)
		{
			if (style == null || font == null)
				return null;

			if (string.IsNullOrWhiteSpace(text) || style.TextColor.A < TransparencyThreshold)
				return null;

			// Edge sizes are worked out as for DrawGrid9 in every mode; Stretch ignores them and
			// Grid3 uses only edgeWidth.
			int edgeWidth = 0, edgeHeight = 0;
			if (!style.StyleTextureRegion.HasValue)
			{
				edgeWidth = (style.StyleTexture.Width - 1) / 2;
				edgeHeight = (style.StyleTexture.Height - 1) / 2;
			}
			else
			{
				edgeWidth = (style.StyleTextureRegion.Value.Width - 1) / 2;
				edgeHeight = (style.StyleTextureRegion.Value.Height - 1) / 2;
			}

			var textBounds = Rectangle.Empty;
			// Any other drawMode leaves textBounds as Rectangle.Empty.
			if (drawMode == TextureStyleDrawingMode.Stretch)
				textBounds = bounds;
			else if (drawMode == TextureStyleDrawingMode.Grid3)
				textBounds = new Rectangle(bounds.X + edgeWidth, bounds.Y, bounds.Width - (edgeWidth * 2), bounds.Height);
			else if (drawMode == TextureStyleDrawingMode.Grid9)
				textBounds = new Rectangle(bounds.X + edgeWidth, bounds.Y + edgeHeight, bounds.Width - (edgeWidth * 2), bounds.Height - (edgeHeight * 2));

			var batch = font.CreateBatch(text, textBounds, style.TextColor, formatFlags, false);
			// The formatter runs before the effects, and the effects apply in array order, all
			// before the batch is drawn; the batch is then returned to the caller.
			if (formatter != null)
				formatter.Apply(batch);
			if (effects != null)
			{
				foreach (var effect in effects)
					effect.Apply(batch);
			}
			batch.Draw(renderer);

			return batch;
		}
	}
}
