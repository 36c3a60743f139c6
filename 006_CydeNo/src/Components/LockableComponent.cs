using System.IO;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace CydeNo.Components
{
    /// <summary>
    /// A component that makes an entity lockable.
    /// </summary>
    public sealed class LockableComponent : ComponentBase
    {
        /// <summary>
        /// Gets or sets whether or not this is locked.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Gets or sets the test script to determine if a player can unlock this.
        /// </summary>
        public string CanUnlockTestScript { get; set; }

        /// <summary>
        /// Leaves IsLocked false and CanUnlockTestScript null.
        /// </summary>
        public LockableComponent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the LockableComponent class.
        /// </summary>
        public LockableComponent(bool isLocked, string canUnlockTestScript)
        {
            this.IsLocked = isLocked;
            this.CanUnlockTestScript = canUnlockTestScript;
        }

        public override void Serialize(BinaryWriter writer)
        {
        }

        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        {
        }

        public override ComponentBase Clone()
        {
            // The copy gets the same locked flag and the same script string; strings are
            // immutable, so later changes to either component do not reach the other.
            return new LockableComponent(IsLocked, CanUnlockTestScript);
        }
    }
}
