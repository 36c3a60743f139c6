using System.IO;
using Microsoft.Xna.Framework;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace Yggdrasil.Mechanics.Collision
{
    /// <summary>
    /// Defines a component that gives a Transform a collision box that can be cliped.
    /// </summary>
    public sealed class CollisionComponent : ComponentBase
    {
        /// <summary>
        /// Gets or sets the untransformed collision box of the owning transform.
        /// </summary>
        public Rectangle CollisionBox { get; set; }
        /// <summary>
        /// Gets the transformed position of the owning Transform.
        /// </summary>
        public Rectangle TranslatedCollisionBox { get { return new Rectangle((int)(Parent.X + (CollisionBox.X * Parent.ScaleX)), (int)(Parent.Y + (CollisionBox.Y * Parent.ScaleY)), (int)(CollisionBox.Width * Parent.ScaleX), (int)(CollisionBox.Height * Parent.ScaleY)); } }
        /// <summary>
        /// Gets or sets whether or not clipping is enabled for this component. This does not disable the quad tree manager's clipping.
        /// </summary>
        public bool IsClippingEnabled { get; set; }

        /// <summary>
        /// Base ctor.
        /// </summary>
        public CollisionComponent()
        {
            // Clipping is on by default.
            IsClippingEnabled = true;
        }
        /// <summary>
        /// Writes X, Y, Width and Height as Int32 and then the flag. Deserialize must read them
        /// back in this exact order.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(CollisionBox.X);
            writer.Write(CollisionBox.Y);
            writer.Write(CollisionBox.Width);
            writer.Write(CollisionBox.Height);
            writer.Write(IsClippingEnabled);
        }
        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        {
            // Arguments are evaluated left to right, so the four reads map to X, Y, Width and
            // Height.
            CollisionBox = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
            IsClippingEnabled = reader.ReadBoolean();
        }
        public override ComponentBase Clone()
        {
            // Only the box and the flag are copied. The clone has no parent until it is attached.
            return new CollisionComponent { CollisionBox = CollisionBox, IsClippingEnabled = IsClippingEnabled };
        }
    }
}
