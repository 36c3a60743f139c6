using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lust;

namespace Yggdrasil.UI
{
	public sealed class TextureStyleRenderer
	{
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
			renderer.DrawTexture(style.StyleTexture, bounds, style.StyleTextureRegion, style.BackgroundColor);
		}

		public static void DrawGrid3(Renderer renderer, Rectangle bounds, TextureStyle style)
		{
			if (style == null || style.BackgroundColor.A < TransparencyThreshold)
				return;

			int startX = 0, startY = 0, greatX = 0, greatY = 0;
			if (!style.StyleTextureRegion.HasValue)
			{
				greatX = (style.StyleTexture.Width - 1) / 2;
				greatY = style.StyleTexture.Height;
			}
			else
			{
				startX = style.StyleTextureRegion.Value.X;
				startY = style.StyleTextureRegion.Value.Y;
				greatX = (style.StyleTextureRegion.Value.Width - 1) / 2;
				greatY = style.StyleTextureRegion.Value.Height;
			}

			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Y, greatX, bounds.Height), new Rectangle(startX, startY, greatX, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + greatX, bounds.Y, bounds.Width - (greatX * 2), bounds.Height), new Rectangle(startX + greatX + 1, startY, 1, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - greatX, bounds.Y, greatX, bounds.Height), new Rectangle(startX + greatX + 1, startY, greatX, greatY), style.BackgroundColor);
		}

		public static void DrawGrid9(Renderer renderer, Rectangle bounds, TextureStyle style)
		{
			if (style == null || style.BackgroundColor.A < TransparencyThreshold)
				return;

			int startX = 0, startY = 0, greatX = 0, greatY = 0;
			if (!style.StyleTextureRegion.HasValue)
			{
				startX = 0;
				startY = 0;
				greatX = (style.StyleTexture.Width - 1) / 2;
				greatY = (style.StyleTexture.Height - 1) / 2;
			}
			else
			{
				startX = style.StyleTextureRegion.Value.X;
				startY = style.StyleTextureRegion.Value.Y;
				greatX = (style.StyleTextureRegion.Value.Width - 1) / 2;
				greatY = (style.StyleTextureRegion.Value.Height - 1) / 2;
			}

			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Y, greatX, greatY), new Rectangle(startX, startY, greatX, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - greatX, bounds.Y, greatX, greatY), new Rectangle(startX + greatX + 1, startY, greatX, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - greatX, bounds.Bottom - greatY, greatX, greatY), new Rectangle(startX + greatX + 1, startY + greatY + 1, greatX, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Bottom - greatY, greatX, greatY), new Rectangle(startX, startY + greatY + 1, greatX, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + greatX, bounds.Y + greatY, bounds.Width - (greatX * 2), bounds.Height - (greatY * 2)), new Rectangle(startX + greatX, startY + greatY, 1, 1), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + greatX, bounds.Y, bounds.Width - (greatX * 2), greatY), new Rectangle(startX + greatX, startY, 1, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X + greatX, bounds.Bottom - greatY, bounds.Width - (greatX * 2), greatY), new Rectangle(startX + greatX, startY + greatY + 1, 1, greatY), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.X, bounds.Y + greatY, greatX, bounds.Height - (greatY * 2)), new Rectangle(startX, startY + greatY, greatX, 1), style.BackgroundColor);
			renderer.DrawTexture(style.StyleTexture, new Rectangle(bounds.Right - greatX, bounds.Y + greatY, greatX, bounds.Height - (greatY * 2)), new Rectangle(startX + greatX + 1, startY + greatY, greatX, 1), style.BackgroundColor);
		}

		public static StringBatch DrawText(Renderer renderer, BitmapFont font, string text, Rectangle bounds, TextureStyle style, TextureStyleDrawingMode drawMode, TextFormatFlags formatFlags, BitmapFontFormatter formatter, params IStringEffect[] effects)
		{
			if (style == null || font == null)
				return null;

			if (string.IsNullOrWhiteSpace(text) || style.TextColor.A < TransparencyThreshold)
				return null;

			int greatX = 0, greatY = 0;
			if (!style.StyleTextureRegion.HasValue)
			{
				greatX = (style.StyleTexture.Width - 1) / 2;
				greatY = (style.StyleTexture.Height - 1) / 2;
			}
			else
			{
				greatX = (style.StyleTextureRegion.Value.Width - 1) / 2;
				greatY = (style.StyleTextureRegion.Value.Height - 1) / 2;
			}

			var textBounds = Rectangle.Empty;
			if (drawMode == TextureStyleDrawingMode.Stretch)
				textBounds = bounds;
			else if (drawMode == TextureStyleDrawingMode.Grid3)
				textBounds = new Rectangle(bounds.X + greatX, bounds.Y, bounds.Width - (greatX * 2), bounds.Height);
			else if (drawMode == TextureStyleDrawingMode.Grid9)
				textBounds = new Rectangle(bounds.X + greatX, bounds.Y + greatY, bounds.Width - (greatX * 2), bounds.Height - (greatY * 2));

			var batch = font.CreateBatch(text, textBounds, style.TextColor, formatFlags, false);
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
