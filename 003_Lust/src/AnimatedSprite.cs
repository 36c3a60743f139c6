using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Lust
{
	/// <summary>
	/// Represents an animated game sprite.
	/// </summary>
	public sealed class AnimatedSprite
	{
		/// <summary>
		/// Gets or sets the asset name of the source Texture2D.
		/// </summary>
		public String AssetName { get; set; }

		/// <summary>
		/// Gets or sets the animations this instance contains.
		/// </summary>
		public AnimationCollection Animations { get; set; }
		/// <summary>
		/// Gets the default animation.<br />
		/// If an animation in the collection is called "default" (case-insensitive), it will be returned;<br />
		/// otherwise, the first animation in the collection will be returned. If no animations exist, null is returned.
		/// </summary>
		public Animation DefaultAnimation {
			// Count is checked first so that an empty collection returns null instead of failing
			// on Animations[0].
			get
			{
				if (Animations.Count == 0)
					return null;
				else if (Animations.Contains("default"))
					return Animations["default"];
				else
					return Animations[0];
			}
		}
		/// <summary>
		/// Gets the animation with the specified name.
		/// </summary>
		/// <param name="animationName">Animation name (case-insensitive).</param>
		/// <returns>
		/// The animation with the specified name,<br />
		/// or null if no such animation exists.
		/// </returns>
		public Animation this[String animationName]
		{
			get {
				// A null or blank name never matches. As a result, AddAnimation never treats an
				// animation with such a name as a duplicate.
				if (String.IsNullOrWhiteSpace(animationName))
					return null;

				// This is a linear scan with ordinal, case-insensitive comparison, so "Walk" and
				// "WALK" count as the same name. The first match in collection order wins.
				foreach(var animation in Animations)
					if (String.Compare(animation.Name, animationName, StringComparison.OrdinalIgnoreCase) == 0)
						return animation;

				return null;
			}
		}
		private AnimationController animController = new AnimationController();

		/// <summary>
		/// Constructs a new AnimatedSprite instance, using an empty name, no animations, and no target texture.
		/// </summary>
		public AnimatedSprite()
		{
			// Created here so the lookups above never start from a null collection. The public
			// setter can still replace it.
			Animations = new AnimationCollection();
		}

		/// <summary>
		/// Adds the specified animation to this instance.
		/// </summary>
		/// <param name="animation">Animation to add.</param>
		/// <returns>True if the animation was able to be added, false otherwise (because the animation is null or because the name is already in use).</returns>
		public Boolean AddAnimation(Animation animation)
		{
			// The duplicate check goes through the case-insensitive indexer. A null animation, or
			// a name already present in any casing, leaves the collection unchanged.
			if (animation != null && this[animation.Name] == null)
			{
				Animations.Add(animation);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets a value indicating whether this instance has an AnimationFrame with the specified name.
		/// </summary>
		/// <param name="animationName">Animation name.</param>
		/// <returns>True if this instance contains an animation with the specified name, false otherwise.</returns>
		public Boolean HasAnimation(String animationName)
		{
			return this[animationName] != null;
		}

		/// <summary>
		/// Creates an AnimatedSprite instance from the specified Texture2D, without separate cells within the sprite.
		/// </summary>
		/// <param name="texture">Texture2D to use.</param>
		/// <param name="sourceRegion">Source region within the texture.</param>
		/// <returns>An AnimatedSprite instance, which only has one cell as specified by the sourceRegion parameter.</returns>
		public static AnimatedSprite CreateFromTexture(Texture2D texture, Rectangle? sourceRegion)
		{
			AnimatedSprite result = new AnimatedSprite();
			// The return value is ignored because a new instance has no animations, so "default"
			// is never already in use.
			result.AddAnimation(
				new Animation()
				{
					Name = "default",
					LoopStyle = LoopStyle.None,
					FrameDelay = 0.0f,
					Frames = new AnimationFrame[] {
						new AnimationFrame() {
							// The texture is only dereferenced when sourceRegion is null. For
							// example, a 64x32 texture then gives the region (0, 0, 64, 32).
							Texture = texture,
							TextureRegion = sourceRegion ?? new Rectangle(0, 0, texture.Width, texture.Height),
							Offset = new Vector2(0, 0)
						}
					}
				}
			);
			return result;
		}
	}
}
