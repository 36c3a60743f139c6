using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Core;

namespace Yggdrasil.Mapping
{
    /// <summary>
    /// Represents a single tile brush which can be used to paint a tile map.
    /// </summary>
    public sealed class TileBrush : ITileBrush
    {
        #region Public Properties

        public string TextureAssetName { get; set; }

        /// <summary>
        /// Gets or sets the texture for this tile brush.
        /// </summary>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// Gets or sets the texture region for this tile brush.
        /// </summary>
        public Rectangle TextureRegion { get; set; }

        /// <summary>
        /// Gets or sets whether this tile brush is group brush.
        /// </summary>
        public bool IsGroupBrush { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Leaves Texture null, so it must be assigned before Draw is called.
        /// </summary>
        public TileBrush() { }

        /// <summary>
        /// Creates a new instance of a tile brush.
        /// </summary>
        /// <param name="texture">The texture of the tile brush.</param>
        /// <param name="textureRegion">The texture region of the tile brush.</param>
        public TileBrush( string textureAssetName, Texture2D texture, Rectangle textureRegion, bool isGroupBrush )
        {
            // Stores the asset name next to the loaded texture; the two are not checked against
            // each other.
            TextureAssetName = textureAssetName;
            Texture = texture;
            TextureRegion = textureRegion;
            IsGroupBrush = isGroupBrush;
        }

        #endregion

        #region Methods

        public void Draw(Renderer renderer, Rectangle destinationRectangle, SpriteEffects effects, Color color, float z)
        {
            // Rotation is always 0 and the origin zero, so the only variation between draws is the
            // destination, flip effects, colour and depth.
            renderer.DrawTexture(Texture, destinationRectangle, TextureRegion, color, 0, Vector2.Zero, effects, z);
        }

        #endregion
    }
}
