using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lust;
using Yggdrasil.Core;

namespace Yggdrasil.Components
{
    /// <summary>
    /// Defines an object that can draw a sprite involved with a game object.
    /// </summary>
    public sealed class SpriteComponent
        : ComponentBase
    {
        /// <summary>
        /// The texture used to draw the sprite.
        /// </summary>
        private Texture2D texture = null;

        /// <summary>
        /// Gets or sets the texture or spritesheet that the component draws from.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Gets or sets the tinting color.
        /// </summary>
        public Color Tint { get; set; }

        /// <summary>
        /// Gets or sets the texture region that is drawn.  If null, the entire texture is drawn.
        /// </summary>
        public Rectangle? TextureRegion { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteComponent" /> class.
        /// </summary>
        public SpriteComponent()
            : base()
        {
            Tint = Color.White;
            TextureRegion = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpriteComponent" /> class.
        /// </summary>
        /// <param name="texture">The texture to use when rendering the sprite.</param>
        /// <param name="textureRegion">The texture UV-space area to use when rendering.</param>
        /// <param name="tint">The color to tint the sprite with when rendering.</param>
        public SpriteComponent(Texture2D texture, Rectangle? textureRegion, Color tint)
        {
            this.Texture = texture;
            this.TextureRegion = textureRegion;
            this.Tint = tint;
        }

        /// <summary>
        /// Called when the component is to be updated.
        /// </summary>
        /// <param name="delta">The time since last update.</param>
        public override void Update(float delta)
        {
            base.Update(delta);
        }

        /// <summary>
        /// Called when the component is to be drawn.
        /// </summary>
        /// <param name="renderer">The renderer to draw the component with.</param>
        public override void Draw(Renderer renderer)
        {
            // A null texture skips only the sprite draw. base.Draw still runs, so base-class
            // drawing happens either way.
            if (Texture != null)
                renderer.DrawTexture(Texture, new Vector2(Parent.X, Parent.Y), TextureRegion, Tint, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, Parent.Z);

            base.Draw(renderer);
        }

        /// <summary>
        /// Serializes the component into a binary writer.
        /// </summary>
        /// <param name="writer">The binary writer to which to serialize the component.</param>
        public override void Serialize(BinaryWriter writer)
        {
            // The field order here must match Deserialize: name, packed tint, region flag, then
            // the optional region. A missing texture or a null Name is written as an empty string,
            // which Deserialize reads back as no texture.
            writer.Write(Texture != null ? Texture.Name ?? string.Empty : string.Empty);
            writer.Write(Tint.PackedValue);
            writer.Write(TextureRegion.HasValue);

            // The four region integers are written only when the flag is true. Deserialize reads
            // the flag first, then X, Y, Width, Height in this order.
            if (TextureRegion.HasValue)
            {
                writer.Write(TextureRegion.Value.X);
                writer.Write(TextureRegion.Value.Y);
                writer.Write(TextureRegion.Value.Width);
                writer.Write(TextureRegion.Value.Height);
            }
        }

        /// <summary>
        /// Deserializes a component from a binary reader.
        /// </summary>
        /// <param name="reader">The binary reader containing the data for a serialized component.</param>
        /// <param name="gameEngine">The game engine instance performing the deserialization.</param>
        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        {
            string textureAssetName = reader.ReadString();
            // An empty name gives a null texture without calling the content manager. Any other
            // name is loaded through gameEngine.Content.
            Texture = string.IsNullOrEmpty(textureAssetName) ? null : gameEngine.Content.Load<Texture2D>(textureAssetName);
            // The tint round-trips through its packed 32-bit value, so all four channels, alpha
            // included, are preserved.
            Tint = new Color(reader.ReadUInt32());
            TextureRegion = reader.ReadBoolean() ? new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()) : (Rectangle?)null;
        }

        /// <summary>
        /// Creates a copy of this component and returns it.
        /// </summary>
        /// <returns>Returns a <see cref="SpriteComponent" />
        /// that is a copy of this object.</returns>
        public override ComponentBase Clone()
        {
            // The clone shares the same Texture instance and Parent as this component.
            // TextureRegion and Tint are value types, so they are copied.
            return new SpriteComponent()
            {
                Parent = this.Parent,
                Texture = this.Texture,
                TextureRegion = this.TextureRegion,
                Tint = this.Tint
            };
        }
    }
}
