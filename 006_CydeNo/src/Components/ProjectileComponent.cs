/*
 * Moves its parent entity on each update by Velocity scaled by the frame delta, in the X/Y plane
 * only, and keeps a running total of the distance covered. Once that total reaches Range, the
 * projectile marks itself dead and flags the parent for deletion. Clone copies the settings but
 * starts the new copy at zero distance. Serialization in either direction throws.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace CydeNo.Components
{
    public sealed class ProjectileComponent : ComponentBase
    {
        public Entity Shooter { get; set; }
        public Vector2 Velocity { get; set; }
        public float Range { get; set; }
        public int Damage { get; set; }
        public bool IsDead { get; set; }

        private float distanceTravelled;

        public ProjectileComponent() { }

        public ProjectileComponent(Entity shooter, Vector2 velocity, float range, int damage)
        {
            Shooter = shooter;
            Velocity = velocity;
            Range = range;
            Damage = damage;
        }

        public override void Update(float delta)
        {
            if (IsDead)
                return;

            // The check runs before the move, so the last step can overshoot: with Range 10, speed
            // 4 and delta 1, the totals go 4, 8, 12, and the next update kills it.
            if (distanceTravelled < Range)
            {
                var movementVector = Velocity * delta;
                Parent.Position += new Vector3(movementVector.X, movementVector.Y, 0);
                distanceTravelled += movementVector.Length();
            }
            else if (!IsDead)
            {
                IsDead = true;
                Parent.NeedsToBeDeleted = true;
            }            

            base.Update(delta);
        }

        public override ComponentBase Clone()
        {
            return new ProjectileComponent(Shooter, Velocity, Range, Damage);
        }

        public override void Serialize(BinaryWriter writer)
        {
            throw new NotSupportedException("Projectiles cannot be serialized.");
        }

        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        {
            throw new NotSupportedException("Projectiles cannot be deserialized.");
        }
    }
}
