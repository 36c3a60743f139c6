using System;
using Microsoft.Xna.Framework;
using Lust;
using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Defines a class that can render flat styles.
    /// </summary>
    public static class FlatStyleRenderer
    {
        /// <summary>
        /// The minimum alpha value of a color that must be reached before it
        /// will actually be drawn.  This increases the performance.
        /// </summary>
        private static Int32 transparencyThreshold = 8;

        /// <summary>
        /// Gets or sets the minimum alpha value of a color that must be reached before it
        /// will actually be drawn.  This increases the performance.
        /// </summary>
        public static Int32 TransparencyThreshold
        {
            // This threshold is static, so it is shared by every caller. Changing it affects all
            // flat-style drawing at once.
            get { return FlatStyleRenderer.transparencyThreshold; }
            // It is compared against alpha values from 0 to 255. The default of 8 skips alphas
            // 0–7; 0 draws everything, and anything above 255 draws nothing.
            set { FlatStyleRenderer.transparencyThreshold = value; }
        }
        
        /// <summary>
        /// Draws the border of the style on the specified bounds.
        /// </summary>
        /// <param name="renderer">The renderer used to render the border.</param>
        /// <param name="bounds">The bounds to draw the border upon.</param>
        /// <param name="style">The style used to draw the border.</param>
        public static void DrawBorder(Renderer renderer, Rectangle bounds, FlatStyle style)
        {
            // A nonzero BorderSize is only tested here, never passed to the renderer. Every
            // nonzero size draws the same outline.
            if (style == null || style.BorderSize == 0 || style.BorderColor.A < TransparencyThreshold)
                return;

            renderer.DrawRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, style.BorderColor);
        }

        /// <summary>
        /// Draws the background of the style on the specified bounds.
        /// </summary>
        /// <param name="renderer">The renderer used to draw the style.</param>
        /// <param name="bounds">The bounds to draw the background upon.</param>
        /// <param name="style">The style used to draw the background.</param>
        public static void DrawBackground(Renderer renderer, Rectangle bounds, FlatStyle style)
        {
            // A null style or a background alpha below the threshold draws nothing.
            if (style == null || style.BackgroundColor.A < TransparencyThreshold)
                return;

            renderer.DrawFilledRectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height, style.BackgroundColor);
        }

        /// <summary>
        /// Draws text on the bounds with the style.
        /// </summary>
        /// <param name="renderer">The renderer used to draw the text.</param>
        /// <param name="font">The font used to represent the text.</param>
        /// <param name="text">The text to draw</param>
        /// <param name="bounds">The bounds to draw the text upon.</param>
        /// <param name="style">The style used to draw the text.</param>
        /// <param name="formatFlags">The formatting flags of the text.</param>
        /// <param name="formatter">The bitmap font formatter to use.</param>
        /// <param name="effects">The effects to apply to the text, if any.</param>
        /// <returns>The <see cref="StringBatch"/> that was rendered.</returns>
        public static StringBatch DrawText(Renderer renderer, BitmapFont font, string text, Rectangle bounds, FlatStyle style,
            TextFormatFlags formatFlags, BitmapFontFormatter formatter, params IStringEffect[] effects)
        {
            // No point in drawing the text if the alpha is minimal
            if (style == null || String.IsNullOrWhiteSpace(text) || style.TextColor.A < TransparencyThreshold || font == null)
                return null;

            // The batch is built first, then the formatter runs, then the effects in array order,
            // and only then is it drawn. Effects therefore see the formatted layout, and
            // everything applied shows in the drawn result.
            StringBatch batch = font.CreateBatch(text, bounds, style.TextColor, formatFlags, false);

            if (formatter != null)
                formatter.Apply(batch);

            if (effects != null)
            {
                foreach (var effect in effects)
                    effect.Apply(batch);
            }

            batch.Draw(renderer);

            // This is null whenever drawing was skipped above, so callers must check before using
            // the batch.
            return batch;
        }
    }
}
