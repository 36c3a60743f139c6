using System;
using System.IO;
using System.Linq;
using SolnoLix.Core.Math;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeNo.Core;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace CydeNo.Components
{
	/// <summary>
	/// A component that draws a sprite, and plays animations on that sprite.
	/// </summary>
	public sealed class AvatarComponent : ComponentBase
	{
		#region Instance Fields

		// The texture to use as the sprite texture.
		private Texture2D spriteTexture;

		// The offset of the sprite.
		private Vector2 offset;

		// The frame delay between each frame.
		private float frameDelay;

		// The loop style of the animations.
		private LoopStyle loopStyle;

		// The current animation playing.
		private string currentAnimation;

		// The character action being performed.
		private CharacterAction currentAction;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the base texture of the sprite. 
		/// </summary>
		public Texture2D BaseTexture
		{
			get { return spriteTexture; }
			// Replacing the texture rebuilds all eight animations with the texture-derived offset
			// and fixed per-animation styles and delays. Offset, LoopStyle or FrameDelay must be
			// set again afterwards to change them.
			set 
			{ 
				// Set.
				spriteTexture = value;
				
				// Call.
				OnSpriteTextureChanged();
			}
		}

		/// <summary>
		/// Gets the animated sprite.
		/// </summary>
		public AnimatedSprite Sprite { get; private set; }

		/// <summary>
		/// Gets the animation controller.
		/// </summary>
		public AnimationController AnimationController { get; private set; }

		/// <summary>
		/// Gets or sets the offset of the sprite.
		/// </summary>
		public Vector2 Offset
		{
			get { return offset; }
			// Pushes the offset into every frame of every current animation. Animations built
			// later use the derived offset instead.
			set 
			{ 
				// Set.
				offset = value;
				
				// Call.
				OnOffsetChanged();
			}
		}

		/// <summary>
		/// Gets or sets the frame delay between each frame.
		/// </summary>
		public float FrameDelay
		{
			get { return frameDelay; }
			// One delay is written to every animation, replacing Idle's 0 and Walk's 0.125.
			set 
			{
				// Set.
				frameDelay = value;
				
				// Call.
				OnFrameDelayChanged();
			}
		}

		/// <summary>
		/// Gets or sets the loop style of the animations.
		/// </summary>
		public LoopStyle LoopStyle
		{
			get { return loopStyle; }
			// One style is written to every animation, replacing Idle's Normal and Walk's
			// PingPong.
			set 
			{
				// Set.
				loopStyle = value;
				
				// Call.
				OnLoopStyleChanged();
			}
		}

		/// <summary>
		/// Gets or sets the direction the character is facing.
		/// </summary>
		public Direction Facing { get; set; }

		/// <summary>
		/// Gets the character action.
		/// </summary>
		public CharacterAction CurrentAction
		{
			// Set only by OnAttack and OnDamageTaken, where a new action replaces an unfinished
			// one. Update clears it once IsFinished.
			get { return currentAction; }
		}

		/// <summary>
		/// Gets or sets a value indicating if the character is dead.
		/// </summary>
		public bool IsDead { get; set; }

		/// <summary>
		/// Gets or sets a value indicating if the local player is dead, and the dead client should not draw.
		/// </summary>
		public bool LocalPlayerIsDead { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new AvatarComponent instance.
		/// </summary>
		public AvatarComponent()
		{
			// Create the sprite.
			Sprite = new AnimatedSprite();

			// Create the animation controller.
			AnimationController = new AnimationController();

			// Set the default facing.
			Facing = Direction.South;
		}

		/// <summary>
		/// Creates a new AvatarComponent instance.
		/// </summary>
		/// <param name="baseTexture">The texture for the sprite.</param>
		public AvatarComponent(Texture2D baseTexture)
			: this()
		{
			// Set texture.
			BaseTexture = baseTexture;
		}

		/// <summary>
		/// Creates a new AvatarComponent instance.
		/// </summary>
		/// <param name="baseTexture">The texture for the sprite.</param>
		/// <param name="offset">The offset to put the sprite.</param>
		/// <param name="loopStyle">The style of looping for the animations.</param>
		/// <param name="frameDelay">The delay between each frame.</param>
		public AvatarComponent(Texture2D baseTexture, Vector2 offset, LoopStyle loopStyle, float frameDelay)
			: this(baseTexture)
		{
			// Set information.
			Offset = offset;
			// These run after the texture constructor has built the animations, so they overwrite
			// every animation's style and delay. With a null texture there is nothing to
			// overwrite.
			LoopStyle = loopStyle;
			FrameDelay = frameDelay;
		}

		#endregion

		#region Instance Methods

		// Gets the direction a row is.
		private Direction RowToDirection(int row)
		{
			// Declare the direction.
			var direction = Direction.South;

			// Switch the direction.
			switch (row)
			{
				// The sheet's rows are ordered South, West, East, North. Any other row falls back
				// to South.
				case 0:
					direction = Direction.South;
					break;
				case 1:
					direction = Direction.West;
					break;
				case 2:
					direction = Direction.East;
					break;
				case 3:
					direction = Direction.North;
					break;
			}

			// Return the direction.
			return direction;
		}

		// Called when the sprite texture of this component changes.
		private void OnSpriteTextureChanged()
		{
			// Store the current animation, and the current frame.
			var animation = AnimationController.CurrentAnimation != null ? AnimationController.CurrentAnimation.Name : string.Empty;
			// The name and frame are captured before the animations are cleared, so the same
			// animation and position can be restored after the rebuild.
			var frame = AnimationController.CurrentFrameIndex;

			// Clear the animations.
			Sprite.Animations.Clear();

			// If the texture is not null.
			if (BaseTexture != null)
			{
				// Get the width and height of a frame.
				int w = BaseTexture.Width / 4;
				// The sheet is 4 columns by 4 rows. A 128×192 texture gives 32×48 frames with the
				// offset at (16, 48), the bottom centre of the frame. Integer division drops any
				// remainder. The field is written directly, so OnOffsetChanged does not run.
				int h = BaseTexture.Height / 4;

				// Set the offset.
				this.offset = new Vector2(w / 2, h);

				// Create each idle animation.
				for (int a = 0; a < 4; a++)
				{
					// Get the direction based on row.
					var direction = RowToDirection(a);

					// Add this animation.
					Sprite.AddAnimation(new Animation()
					{
						Name = "Idle" + direction.ToString(),
						LoopStyle = LoopStyle.Normal,
						FrameDelay = 0.0f,
						Frames = new AnimationFrame[]
						{
							new AnimationFrame()
							{
								// An idle animation is the single frame in column 0 of its row.
								Texture = BaseTexture,
								TextureAssetName = string.Empty,
								TextureRegion = new Rectangle(0, h * a, w, h),
								Offset = offset,
							},
						},
					});
				}

				// Create each walk animation.
				for (int a = 0; a < 4; a++)
				{
					// Get the direction based on row.
					var direction = RowToDirection(a);

					// Add this animation.
					Sprite.AddAnimation(new Animation()
					{
						Name = "Walk" + direction.ToString(),
						LoopStyle = LoopStyle.PingPong,
						FrameDelay = 0.125f,
						Frames = new AnimationFrame[]
						{
							new AnimationFrame()
							{
								// A walk animation uses all four columns of its row, ping-ponging
								// at 0.125 seconds per frame.
								Texture = BaseTexture,
								TextureAssetName = string.Empty,
								TextureRegion = new Rectangle(0, h * a, w, h),
								Offset = offset,
							},
							new AnimationFrame()
							{
								Texture = BaseTexture,
								TextureAssetName = string.Empty,
								TextureRegion = new Rectangle(w, h * a, w, h),
								Offset = offset,
							},
							new AnimationFrame()
							{
								Texture = BaseTexture,
								TextureAssetName = string.Empty,
								TextureRegion = new Rectangle(w * 2, h * a, w, h),
								Offset = offset,
							},  
							new AnimationFrame()
							{
								Texture = BaseTexture,
								TextureAssetName = string.Empty,
								TextureRegion = new Rectangle(w * 3, h * a, w, h),
								Offset = offset,
							},

						},
					});
				}

				// Play the animation.
				if (!string.IsNullOrWhiteSpace(animation))
				{
					// The rebuilt animations keep the same names, so the lookup succeeds for any
					// previously playing animation.
					PlayAnimation(animation);
					// The frame index is restored after PlayAnimation so a texture swap keeps the
					// walk cycle position.
					AnimationController.CurrentFrameIndex = frame;
				}

				// Otherwise play the idle animation.
				else
					PlayAnimation("IdleSouth");
			}
		}

		// Called when the offset of this component changes.
		private void OnOffsetChanged()
		{
			// Iterate through each animation.
			foreach (var animation in Sprite.Animations)
			{
				// Iterate through each frame.
				foreach (var frame in animation.Frames)
				{
					// Set the offset.
					frame.Offset = offset;
				}
			}
		}

		// Called when the frame delay of this component changes.
		private void OnFrameDelayChanged()
		{
			// Iterate through each animation.
			foreach (var animation in Sprite.Animations)
			{
				// Set the frame delay.
				animation.FrameDelay = frameDelay;
			}
		}

		// Called when the loop style of this component changes.
		private void OnLoopStyleChanged()
		{
			// Iterate through each animation.
			foreach (var animation in Sprite.Animations)
			{
				// Set the loop style.
				animation.LoopStyle = loopStyle;
			}
		}

		/// <summary>
		/// Called when the component is updated.
		/// </summary>
		/// <param name="delta">The delta.</param>
		public override void Update(float delta)
		{
			// Call base.
			base.Update(delta);

			// If the current character action is not null.
			if (currentAction != null)
			{
				// Update it.
				currentAction.Update(delta);

				// If the action is complete, then remove it.
				if (currentAction.IsFinished)
					currentAction = null;
			}

			// Update the animation controller.
			AnimationController.Update(delta);
		}

		/// <summary>
		/// Draws resources of this component with the specified renderer.
		/// </summary>
		/// <param name="renderer">The renderer.</param>
		public override void Draw(Renderer renderer)
		{
			// If the sprite is not null and the animation is not null, draw the sprite.
			if (Sprite != null && AnimationController.CurrentFrame != null)
			{
				// If the player is not dead, or the local player is dead, draw.
				if (!IsDead || LocalPlayerIsDead)
				{
					// Get the draw position.
					var drawPosition = new Vector2(Parent.X, Parent.Y);

					// Get the frame stuff.
					var frame = AnimationController.CurrentFrame;
					// This is reached only when the avatar is alive or the local player is also
					// dead. Dead avatars are then drawn at alpha 128 of 255.
					var frameTexture = frame.Texture;
					// The frame offset is the origin, so the frame's bottom centre sits on the
					// parent's X, Y, scaled by ScaleZ.
					var frameRegion = frame.TextureRegion;

					// Get the color.
					var color = IsDead ? Color.FromNonPremultiplied(255, 255, 255, 128) : Color.White;

					// Get the scale origin.
					var scaleOrigin = frame.Offset;

					// Get the scale Z.
					var scaleZ = Parent.ScaleZ;

					// Get the sprite effects.
					var spriteEffects = SpriteEffects.None;

					// Draw the sprite.
					renderer.DrawTexture(frameTexture, drawPosition, frameRegion, color, 0.0f, scaleOrigin, scaleZ, spriteEffects, 0.0f);
				}
			}

			// Call base.
			base.Draw(renderer);
		}

		/// <summary>
		/// Plays the specified animation.
		/// </summary>
		/// <param name="animationName">The name of the animation to play.</param>
		public void PlayAnimation(string animationName)
		{
			// Play it.
			if (Sprite != null && Sprite.HasAnimation(animationName))
			{
				// Store the current animation name.
				currentAnimation = animationName;

				// Set the current animation, and play.
				AnimationController.CurrentAnimation = Sprite[animationName];
				// An unknown name leaves the current animation and currentAnimation unchanged.
				AnimationController.IsPlaying = true;
			}
		}

		/// <summary>
		/// Plays the specified animation.
		/// </summary>
		/// <param name="index">The index of the animation.</param>
		public void PlayAnimation(int index)
		{
			// Play it.
			if (Sprite != null && index < Sprite.Animations.Count)
			{
				// Get the animation.
				var animation = Sprite.Animations[index];

				// Store the current animation name.
				currentAnimation = animation.Name;

				// Set the current animation, and play.
				AnimationController.CurrentAnimation = animation;
				// Animations are numbered in build order: 0–3 are idle South, West, East, North,
				// and 4–7 are walk in the same order.
				AnimationController.IsPlaying = true;
			}
		}

		/// <summary>
		/// Called when the entity attacks.
		/// </summary>
		public void OnAttack(bool isRanged)
		{
			// Create the character action.
			currentAction = new CharacterAction()
			{
				ActionType = isRanged ? CharacterActionType.RangedAttack : CharacterActionType.MeleeAttack,
			};
		}

		/// <summary>
		/// Called when the entity takes damage.
		/// </summary>
		/// <param name="amount">The amount of damage taken.</param>
		public void OnDamageTaken(int amount)
		{
			// Create the character action.
			currentAction = new CharacterAction()
			{
				ActionType = CharacterActionType.Recovering,
			};
		}

		/// <summary>
		/// Makes the avatar face the specified world point.
		/// </summary>
		/// <param name="point">The world point of the AI.</param>
		public void Face(Vector2 point)
		{
			// Set the direction to the angle.
			Face(Lust.MathHelper.ToVector3(point, 0));
		}

		/// <summary>
		/// Makes the avatar face the specified world point.
		/// </summary>
		/// <param name="point">The world point of the AI.</param>
		public void Face(Vector3 point)
		{
			// Get their normalized difference.
			var direction = point - Parent.Position;

			// Set the direction to the angle.
			Facing = DirectionHelper.ToNSWE(DirectionHelper.FromAngle(new Angle(new Tuple<float, float>(direction.X, direction.Y)), null), false);
		}

		/// <summary>
		/// Gets if the are facing the specified point in the world.
		/// </summary>
		/// <param name="point">The point in the world.</param>
		/// <returns>True if they are facing; otherwise, false.</returns>
		public bool IsFacing(Vector2 point)
		{
			// Convert and return.
			return IsFacing(Lust.MathHelper.ToVector3(point, 0));
		}

		/// <summary>
		/// Gets if the are facing the specified point in the world.
		/// </summary>
		/// <param name="point">The point in the world.</param>
		/// <returns>True if they are facing; otherwise, false.</returns>
		public bool IsFacing(Vector3 point)
		{
			// Get their angle.
			var difference = point - Parent.Position;

			// Normalize the vector.
			difference.Normalize();

			// Get our angle.
			var angle = Angle.Normalize(new Angle(new Tuple<float, float>(difference.X, difference.Y)));

			// Get their angle.
			var ourAngle = Angle.Normalize(DirectionHelper.ToAngle(this.Facing));

			// Get the total angle of the viewing, and the half angle.
			var viewingAngle = GameEngine.EnemyViewingAngle;
			// The cone is split evenly around the facing. A viewing angle of 90 accepts angles
			// within 45 degrees either side.
			var halfAngle = viewingAngle / 2;

			// If our angle is between the two viewing edges.
			return (angle.IsInRange(new Angle(ourAngle.Degrees - halfAngle), new Angle(ourAngle.Degrees + halfAngle)));
		}

		/// <summary>
		/// Gets if this avatar can see the specified target.
		/// </summary>
		/// <param name="target">The target to check.</param>
		/// <returns>True if the avatar can see the target; otherwise, false.</returns>
		public bool CanSee(Entity target)
		{
			// If the distance is too far, return false.
			if ((target.Position - Parent.Position).Length() > GameEngine.EnemyViewDistance)
				return false;

			// Get the avatar component.
			var component = Parent.GetComponent<AvatarComponent>();

			// Get their angle.
			var difference = target.Position - Parent.Position;

			// Normalize the vector.
			difference.Normalize();

			// Get our angle.
			var angle = Angle.Normalize(new Angle(new Tuple<float, float>(difference.X, difference.Y)));

			// Get their angle.
			var ourAngle = Angle.Normalize(DirectionHelper.ToAngle(component.Facing));

			// Get the total angle of the viewing, and the half angle.
			var viewingAngle = GameEngine.EnemyViewingAngle;
			// Distance is rejected first. The cone test uses the Facing of the parent's
			// AvatarComponent.
			var halfAngle = viewingAngle / 2;

			// If our angle is between the two viewing edges.
			return (angle.IsInRange(new Angle(ourAngle.Degrees - halfAngle), new Angle(ourAngle.Degrees + halfAngle)));
		}

		/// <summary>
		/// Serializes this component's information to the specified IO writer.
		/// </summary>
		/// <param name="writer">The writer to write to.</param>
		public override void Serialize(BinaryWriter writer)
		{
		}

		/// <summary>
		/// Deserializes this component's information from the specified IO reader.
		/// </summary>
		/// <param name="reader">The reader to read from.</param>
		/// <param name="gameEngine">The game engine.</param>
		public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
		{
		}

		/// <summary>
		/// Clones this component.
		/// </summary>
		/// <returns>The cloned component.</returns>
		public override ComponentBase Clone()
		{
			// Clone and return.
			return new AvatarComponent(this.BaseTexture, this.Offset, this.LoopStyle, this.FrameDelay)
			{
				Facing = this.Facing,
			};
		}

		#endregion
	}
}
