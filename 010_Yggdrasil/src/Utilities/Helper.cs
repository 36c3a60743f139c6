/*
 * Independent static helpers: exporting a texture as a PNG through System.Drawing, centering a
 * camera on one or more entities, and placing up to four player HUDs inside the engine's inner
 * safe area.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Drawing.Imaging;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace Yggdrasil.Utilities
{
    public static class Helper
    {
        #region Textures

        public static void Save(this Texture2D texture, string filePath)
        {
            Color[] pixels = new Color[texture.Width * texture.Height];
            // Texture data is row-major, so pixel (column, row) is at row * Width + column. Each
            // pixel is copied with alpha first, the order FromArgb expects.
            texture.GetData<Color>(pixels);

            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(texture.Width, texture.Height))
            {
                for (int row = 0; row < texture.Height; row++)
                {
                    for (int column = 0; column < texture.Width; column++)
                    {
                        Color pixel = pixels[row * texture.Width + column];
                        bitmap.SetPixel(column, row, System.Drawing.Color.FromArgb(pixel.A, pixel.R, pixel.G, pixel.B));
                    }
                }

                bitmap.Save(filePath, ImageFormat.Png);
            }
        }

        #endregion

        #region Camera

        public static Vector2 CalculateCameraPositionFromPlayers(Func<Entity, Rectangle> getEntityRectangle, params Entity[] entities)
        {
            // A single entity's X and Y are used directly. Several entities use the center of the
            // union of their rectangles, and an empty list gives Vector2.Zero.
            if (entities.Length == 1)
                return new Vector2(entities[0].X, entities[0].Y);
            else if (entities.Length > 1)
            {
                Rectangle bounds = Rectangle.Union(getEntityRectangle(entities[0]), getEntityRectangle(entities[1]));

                for (int i = 2; i < entities.Length; i++)
                    bounds = Rectangle.Union(bounds, getEntityRectangle(entities[i]));

                // For rectangles (0,0,10,10) and (20,0,10,10), the union is (0,0,30,10) and the
                // center is (15, 5). The halving uses integer division.
                return new Vector2(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            }
            else
                return Vector2.Zero;
        }

        #endregion

        #region HUD

        public static Point CalculateSafePlayerHudPositionUsingCorners(GameEngineBase engine, int hudWidth, int hudHeight, PlayerIndex playerIndex)
        {
            Rectangle safeArea = engine.InnerSafeArea;

            // Players One to Three get the top-left, top-right and bottom-left corners; any other
            // index gets bottom-right.
            if (playerIndex == PlayerIndex.One)
                return new Point(safeArea.Left, safeArea.Top);
            else if (playerIndex == PlayerIndex.Two)
                return new Point(safeArea.Right - hudWidth, safeArea.Top);
            else if (playerIndex == PlayerIndex.Three)
                return new Point(safeArea.Left, safeArea.Bottom - hudHeight);
            else
                return new Point(safeArea.Right - hudWidth, safeArea.Bottom - hudHeight);
        }

        public static Point CalculateSafePlayerHudPositionFromCenter(GameEngineBase engine, int hudWidth, int hudHeight, PlayerIndex playerIndex, bool placeAtBottom)
        {
            Rectangle safeArea = engine.InnerSafeArea;
            int slotWidth = safeArea.Width / 4;
            int slotOffset = Math.Max(0, (slotWidth - hudWidth) / 2);
            // The safe width is split into four equal slots, and any remainder is split evenly on
            // both sides. With Left 10, width 1002 and a 200-pixel HUD, slots are 250 wide, x
            // starts at 11, the in-slot offset is 25, and player Three lands at 536. A HUD wider
            // than a slot gets offset 0.
            int x = (safeArea.Width - 4 * slotWidth) / 2 + safeArea.Left;

            if (playerIndex == PlayerIndex.One)
                x += slotOffset;
            else if (playerIndex == PlayerIndex.Two)
                x = x + slotWidth + slotOffset;
            else if (playerIndex == PlayerIndex.Three)
                x = x + slotWidth * 2 + slotOffset;
            else
                x = x + slotWidth * 3 + slotOffset;

            if (placeAtBottom)
                return new Point(x, safeArea.Bottom - hudHeight);
            else
                return new Point(x, safeArea.Top);
        }

        #endregion
    }
}
