/*
 * Stores a single integer level on an entity, starting at 1 unless the constructor is given
 * another value.
 */
using System.IO;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace CydeNo.Components
{
    public sealed class DummyComponent : ComponentBase
    {
        private int level = 1;

        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        public DummyComponent()
        {
        }

        public DummyComponent(int level)
        {
            this.level = level;
        }

        public override void Serialize(BinaryWriter writer)
        {
        }

        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        {
        }

        public override ComponentBase Clone()
        {
            // Clone passes the level through the constructor, so the copy starts with the same
            // value.
            return new DummyComponent(level);
        }
    }
}
