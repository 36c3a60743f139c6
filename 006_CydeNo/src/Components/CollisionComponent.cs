using System.IO;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CydeNo.Components
{
    /// <summary>
    /// A component that gives an entity a collision box.
    /// </summary>
    public sealed class CollisionComponent : ComponentBase
    {
        /// <summary>
        /// Gets or sets the Collision box to translate to the parent's position.
        /// </summary>
        public Rectangle CollisionBox { get; set; }

        /// <summary>
        /// CollisionBox X and Y are relative to the parent. Parent coordinates are truncated by the
        /// int cast, so parent (10.7, -3.4) with box (-8, -16, 16, 16) gives (2, -19, 16, 16).
        /// </summary>
        public Rectangle TranslatedCollisionBox
        {
            get
            {
                return new Rectangle((int)this.Parent.X + CollisionBox.X,
                                     (int)this.Parent.Y + CollisionBox.Y,
                                     CollisionBox.Width, CollisionBox.Height);
            }
        }

        /// <summary>
        /// Both constructors default this to true, and Clone copies it.
        /// </summary>
        public bool IsClippingEnabled { get; set; }

        /// <summary>
        /// Initializes a new instance of the CollisionComponent class.
        /// </summary>
        public CollisionComponent()
        {
            IsClippingEnabled = true;
        }

        /// <summary>
        /// Initializes a new instance of the CollisionComponent class.
        /// </summary>
        public CollisionComponent(Rectangle collisionBox)
        {
            this.CollisionBox = collisionBox;
            this.IsClippingEnabled = true;
        }

        /// <summary>
        /// Nothing is written here, so the box and the clipping flag come only from construction,
        /// setters or Clone.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
        }

        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        {
        }

        public override ComponentBase Clone()
        {
            return new CollisionComponent(CollisionBox) { IsClippingEnabled = IsClippingEnabled };
        }
    }
}
