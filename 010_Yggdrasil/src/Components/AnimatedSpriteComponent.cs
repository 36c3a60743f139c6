using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Yggdrasil.Core;

namespace Yggdrasil.Components
{
    /// <summary>
    /// Represents an animated sprite component which allows the owner to be animated.
    /// </summary>
    public sealed class AnimatedSpriteComponent : ComponentBase
    {
        #region Public Properties

        /// <summary>
        /// This is the name written by Serialize and used by Deserialize to reload the sprite
        /// through the content manager. Assigning Sprite does not update it.
        /// </summary>
        public string SpriteAssetName { get; set; }

        /// <summary>
        /// Gets or sets the sprite to be animated.
        /// </summary>
        public AnimatedSprite Sprite
        {
            get { return sprite; }
            // A new sprite picks its animation in this order: the stored name, "default" when no
            // name is stored, then the first animation. A null sprite, or one with no animations,
            // leaves the controller's animation as it was.
            set
            {
                sprite = value;

                if( sprite == null )
                    return;

                // A blank name is replaced and stored, so CurrentAnimation reads "default"
                // afterwards even when the sprite has no such animation.
                if( string.IsNullOrWhiteSpace( currentAnimation ) )
                    currentAnimation = "default";

                if( sprite.HasAnimation( currentAnimation ) )
                    AnimationController.CurrentAnimation = sprite[ currentAnimation ];
                else if( sprite.Animations.Count > 0 )
                    AnimationController.CurrentAnimation = sprite.Animations[ 0 ];
            }
        }

        /// <summary>
        /// Gets the animation controller.
        /// </summary>
        public AnimationController AnimationController { get; private set; }

        /// <summary>
        /// Gets or sets the tint to render with the sprite.
        /// </summary>
        public Color Tint { get; set; }

        /// <summary>
        /// Gets or sets the animation currently being played.
        /// </summary>
        public string CurrentAnimation
        {
            get { return currentAnimation; }
            // The name is stored even when PlayAnimation ignores it because there is no sprite or
            // no matching animation. The returned name and the playing animation can then differ.
            set
            {
                currentAnimation = value;
                PlayAnimation( currentAnimation );
            }
        }

        #endregion

        #region Fields

        private AnimatedSprite sprite = null;
        /// <summary>
        /// This starts empty, so the first sprite assigned falls back to "default".
        /// </summary>
        private string currentAnimation = string.Empty;

        #endregion

        #region Construction

        /// <summary>
        /// Create a new AnimatedSpriteComponent.
        /// </summary>
        public AnimatedSpriteComponent()
        {
            Tint = Color.White;
            AnimationController = new AnimationController();
        }

        public AnimatedSpriteComponent( AnimatedSprite sprite, string defaultAnimation, Color tint )
        {
            // The controller must exist before Sprite is assigned, because the Sprite setter uses
            // it. Sprite must be set before CurrentAnimation, or PlayAnimation finds no sprite and
            // does nothing.
            AnimationController = new AnimationController();
            Sprite = sprite;
            Tint = tint;
            CurrentAnimation = defaultAnimation;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles updating animation.
        /// </summary>
        /// <param name="delta">The amount of time which has passed since the last frame.</param>
        public override void Update( float delta )
        {
            if( Sprite != null )
                AnimationController.Update( delta );

            base.Update( delta );
        }

        /// <summary>
        /// Handles drawing the animated sprite.
        /// </summary>
        /// <param name="renderer">The renderer to use in drawing the component.</param>
        public override void Draw( Renderer renderer )
        {
            if( Sprite != null && AnimationController.CurrentFrame != null )
                renderer.DrawTexture( AnimationController.CurrentFrame.Texture, AnimationController.CurrentFrame.TextureRegion, Tint );

            base.Draw( renderer );
        }

        /// <summary>
        /// Plays the given animation.
        /// </summary>
        /// <param name="animationName">The name of the animation to be played.</param>
        public void PlayAnimation( string animationName )
        {
            if( Sprite != null && Sprite.HasAnimation( animationName ) )
            {
                currentAnimation = animationName;
                AnimationController.CurrentAnimation = Sprite[ animationName ];
            }
        }

        /// <summary>
        /// Plays the animation at the given index.
        /// </summary>
        /// <param name="index">The index of the animation to be played.</param>
        public void PlayAnimation( int index )
        {
            if( Sprite != null && index < Sprite.Animations.Count )
            {
                Animation animation = Sprite.Animations[ index ];
                // The chosen name is stored so CurrentAnimation reports the animation picked by
                // index.
                currentAnimation = animation.Name;
                AnimationController.CurrentAnimation = animation;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Serializes the component into a binary writer.
        /// </summary>
        /// <param name="writer">The binary writer to which to serialize the component.</param>
        public override void Serialize( BinaryWriter writer )
        {
            // The record layout is the asset name, then the animation name, with an empty string
            // when nothing plays. Deserialize reads the same order. BinaryWriter cannot write a
            // null string, so SpriteAssetName must be set first.
            writer.Write( SpriteAssetName );

            if( AnimationController.CurrentAnimation != null )
                writer.Write( AnimationController.CurrentAnimation.Name );
            else
                writer.Write( string.Empty );
        }

        /// <summary>
        /// Deserializes a component from a binary reader.
        /// </summary>
        /// <param name="reader">The binary reader containing the data for a serialized component.</param>
        /// <param name="gameEngine">The game engine instance performing the deserialization.</param>
        public override void Deserialize( BinaryReader reader, GameEngineBase gameEngine )
        {
            SpriteAssetName = reader.ReadString();
            Sprite = gameEngine.Content.Load<AnimatedSprite>( SpriteAssetName );

            string animationName = reader.ReadString();
            // An empty name means the first animation, so the loaded sprite needs at least one
            // animation.
            if( string.IsNullOrWhiteSpace( animationName ) )
                animationName = Sprite.Animations[0].Name;

            AnimationController.CurrentAnimation = Sprite[animationName];
            // A deserialized component starts playing at once.
            AnimationController.IsPlaying = true;
        }

        /// <summary>
        /// Clones the component instance.
        /// </summary>
        /// <returns>A copy of the component.</returns>
        public override ComponentBase Clone()
        {
            // Initializer assignments run in the order written. Sprite precedes CurrentAnimation
            // so the name can resolve. The clone shares the same sprite object.
            return new AnimatedSpriteComponent()
            {
                Parent = Parent,
                SpriteAssetName = SpriteAssetName,
                Sprite = Sprite,
                CurrentAnimation = CurrentAnimation,
                Tint = Tint
            };
        }

        #endregion
    }
}
