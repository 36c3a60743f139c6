/*
 * Builds an AnimatedSprite from content data. It reads a count of animations, then for each one
 * its name, delay, loop style and a count of frames. Each frame has a texture name, a region and
 * an offset. The read order must match the order in which the data was written.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SolnoLix.Core.Extensions;
using Lust.Extensions;

namespace Lust.Content
{
	public sealed class AnimatedSpriteReader : ContentTypeReader<AnimatedSprite>
	{
		protected override AnimatedSprite Read(ContentReader reader, AnimatedSprite existingInstance)
		{
			existingInstance = existingInstance ?? new AnimatedSprite();
			var sprite = new AnimatedSprite();

			var animationCount = reader.ReadInt32();
			for (int i = 0; i < animationCount; i++)
			{
				var name = reader.ReadString();
				var delay = reader.ReadSingle();
				var loopStyle = (LoopStyle)reader.ReadInt32();

				var frameCount = reader.ReadInt32();
				var frames = new AnimationFrame[frameCount];
				for (int j = 0; j < frameCount; j++)
				{
					var textureName = reader.ReadString();
					// The texture name is passed through EnsurePrefixed with "Textures/" before it
					// is used as the asset name to load.
					textureName = textureName.EnsurePrefixed("Textures/", false);

					var textureRegion = reader.ReadXnaRectangle();
					var offset = reader.ReadVector2();

					// Each frame loads its texture through the reader's ContentManager, so frames
					// naming the same asset go through the same content manager.
					frames[j] = new AnimationFrame(textureName, reader.ContentManager.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(textureName), textureRegion, offset);
				}

				var animation = new Animation()
				{
					Name = name,
					FrameDelay = delay,
					LoopStyle = loopStyle,
					Frames = frames
				};

				sprite.AddAnimation(animation);
			}

			return sprite;
		}
	}
}
