/*
 * Holds a fixed-size, index-addressed set of tile brushes and draws any one of them into a
 * destination rectangle. Generate cuts a texture into a grid of equal tiles, skipping an outer
 * margin and per-tile padding, and fills the set in row-major order, so index = row * columns +
 * column. Drawing looks up a brush by index and hands the render call to that brush.
 */
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.Mapping
{
    public sealed class TileSet
    {
        #region Properties

        /// <summary>
        /// Gets the number of brushes.
        /// </summary>
        public int Count
        {
            get { return brushes.Length; }
        }

        /// <summary>
        /// Gets or sets the brush at the specified index.
        /// </summary>
        /// <param name="index">The index of the brush.</param>
        /// <returns>The brush at the specified index.</returns>
        public ITileBrush this[int index]
        {
            get { return brushes[index]; }
            set { brushes[index] = value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Slots start null. Generate fills every slot, but a set built with the public constructor
        /// needs each slot assigned before it is drawn.
        /// </summary>
        private ITileBrush[] brushes = null;
        #endregion

        #region Constructors

        public TileSet(int brushCount)
        {
            brushes = new ITileBrush[brushCount];
        }

        #endregion

        #region Drawing

        public void DrawBrush(Renderer renderer, int brushIndex, int destinationX, int destinationY, int destinationWidth, int destinationHeight, SpriteEffects effects, Color color, float z)
        {
            DrawBrush(renderer, brushIndex, new Rectangle(destinationX, destinationY, destinationWidth, destinationHeight), effects, color, z);
        }

        public void DrawBrush(Renderer renderer, int brushIndex, Rectangle destinationRectangle, SpriteEffects effects, Color color, float z)
        {
            ITileBrush brush = this[brushIndex];

            brush.Draw(renderer, destinationRectangle, effects, color, z);
        }

        #endregion

        #region Generation

        /// <summary>
        /// margin.Width and margin.Height serve as the right and bottom margins. padding.Width and
        /// padding.Height serve as the right and bottom padding around each tile, so one tile takes
        /// tileWidth plus its left and right padding.
        /// </summary>
        public static TileSet Generate(string textureAssetName, Microsoft.Xna.Framework.Graphics.Texture2D texture, int tileWidth, int tileHeight, Rectangle margin, Rectangle padding)
        {
            int availableWidth = texture.Width - margin.Left - margin.Width;
            int availableHeight = texture.Height - margin.Top - margin.Height;

            // Integer division drops any leftover strip. A 100-pixel-wide texture with 2-pixel
            // side margins leaves 96, and 16-pixel tiles with 1 pixel of padding on each side
            // (stride 18) give 5 columns, leaving the last 6 pixels unused.
            int tileCountX = availableWidth / (tileWidth + padding.Left + padding.Width);
            int tileCountY = availableHeight / (tileHeight + padding.Top + padding.Height);

            TileSet tileSet = new TileSet(tileCountX * tileCountY);

            for (int y = 0; y < tileCountY; y++)
            {
                for (int x = 0; x < tileCountX; x++)
                {
                    int index = y * tileCountX + x;

                    // The source X is the margin plus whole strides plus this tile's left padding.
                    // With the numbers above, column 1 starts at 2 + 18 + 1 = 21.
                    tileSet[index] = new TileBrush
                    (
                        textureAssetName,
                        texture,
                        new Rectangle
                        (
                            margin.Left + x * (tileWidth + padding.Left + padding.Width) + padding.Left,
                            margin.Top + y * (tileHeight + padding.Top + padding.Height) + padding.Top,
                            tileWidth,
                            tileHeight
                        ),
                        false
                    );
                }
            }

            return tileSet;
        }

        #endregion
    }
}
