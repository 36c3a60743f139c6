using SolnoLix.Core.Math;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Yggdrasil.UI;

namespace CydeNo.UI
{
    public sealed class FloatingLabel : Label
    {
        private float lifeTime;

        /// <summary>
        /// Gets or sets the rise speed.
        /// </summary>
        public float Speed { get; set; }
        /// <summary>
        /// Gets or sets the area in which this FloatingLabel can rise.
        /// </summary>
        public Rectangle LifeBounds { get; set; }
        /// <summary>
        /// Gets or sets how long this FloatingLabel can live.
        /// </summary>
        public float MaxLifeTime { get; set; }
        /// <summary>
        /// Initializes a new instance of the FloatingLabel class.
        /// </summary>
        /// <param name="speed">The speed of the rise.</param>
        /// <param name="bounds">The area in which this FloatingLabel can rise.</param>
        /// <param name="maxLifeTime">How long this FloatingLabel can live.</param>
        public FloatingLabel(float speed, Rectangle bounds,float maxLifeTime)
        {
            this.Speed = speed;
            this.LifeBounds = bounds;
            this.MaxLifeTime = maxLifeTime;
        }

        public override void Update(float delta)
        {
            // The rise is truncated to whole pixels each frame. At Y 100 with Speed 30 and delta
            // 0.016, the new Y is (int)99.52 = 99.
            Y = (int)(Y - Speed * delta);
            lifeTime += delta;

            // The label is removed once its lifetime reaches MaxLifeTime or Bounds stop
            // intersecting GlobalBounds. A removed label skips base.Update.
            if (lifeTime >= MaxLifeTime || !Bounds.Intersects(GlobalBounds))
                UIEnvironment.RemoveControl(this);
            else
                base.Update(delta); // update other parts of the label.
        }

        public override void Draw(Lust.Renderer renderer)
        {
            base.Draw(renderer);
        }
    }
}
