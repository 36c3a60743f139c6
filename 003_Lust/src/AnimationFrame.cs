/*
 * Holds one sprite frame: its texture, the region of that texture to use, and an offset. It draws
 * that frame through the Renderer. The shorter Draw overload passes SpriteEffects.None to the full
 * one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolnoLix.Core.Math;

namespace Lust
{
	public sealed class AnimationFrame
	{
		#region Public Properties
		public string TextureAssetName { get; set; }
		public Texture2D Texture { get; set; }
		public Rectangle TextureRegion { get; set; }
		public Vector2 Offset { get; set; }
		#endregion

		#region Public Constructor(s)
		public AnimationFrame()
		{
			this.Texture = null;
			this.TextureRegion = Rectangle.Empty;
			this.Offset = Vector2.Zero;
		}
		public AnimationFrame(string textureName, Texture2D texture, Rectangle textureRegion, Vector2 offset)
		{
			this.TextureAssetName = textureName;
			this.Texture = texture;
			this.TextureRegion = textureRegion;
			this.Offset = offset;
		}
		#endregion

		public void Draw(Renderer renderer, float x, float y, float z, float scale, float rotation, Color color)
		{
			this.Draw(renderer, x, y, z, scale, rotation, color, SpriteEffects.None);
		}
		public void Draw(Renderer renderer, float x, float y, float z, float scale, float rotation, Color color, SpriteEffects effects)
		{
			if (renderer == null) throw new ArgumentNullException("renderer");

			// An empty TextureRegion becomes a null source rectangle, so the renderer receives no
			// sub-region. Depth z is clamped to 0..1, e.g. 1.5 becomes 1 and -0.2 becomes 0.
			renderer.DrawTexture(this.Texture, new Vector2(x, y), this.TextureRegion.IsEmpty ? (Rectangle?)null : this.TextureRegion, color, rotation, this.Offset, scale, effects, Range<float>.Constrain(z, 0f, 1f));
		}
	}
}
