using System.IO;
using Yggdrasil.Components;
using Yggdrasil.Core;
using CydeNo.Utilities;
using Microsoft.Xna.Framework;
using CydeNo.Core;

namespace CydeNo.Components
{
    /// <summary>
    /// Holds when and which script should run. Serialize and Deserialize write and read nothing, so
    /// an instance only exists where it was built, and its state never travels with the stream.
    /// </summary>
    public sealed class TriggerableComponent : ComponentBase
    {
        #region Instance Properties

        /// <summary>
        /// Gets or sets a value indicating when this <see cref="TriggerableComponent"/> should be triggered to activate.
        /// </summary>
        public ActivationType ActivationType { get; set; }

        /// <summary>
        /// Gets if this <see cref="TriggerableComponent"/> has finished its processing or has not yet been processed.
        /// </summary>
        public bool HasProcessingFinished { get; set; }

        public string ActivationScript { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves ActivationType at its default value and ActivationScript null until they are set.
        /// </summary>
        public TriggerableComponent() { }

        public TriggerableComponent(ActivationType activationType, string activationScript)
        {
            ActivationType = activationType;
            ActivationScript = activationScript;
            this.HasProcessingFinished = false;
        }

        #endregion

        #region Component Methods


        /// <summary>
        /// This component is serialized within the map creator only. Serializing it via network is therefore not required.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        { }

        /// <summary>
        /// This component is serialized within the map creator only. Deserializing it via network is therefore not required.
        /// </summary>
        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        { }

        public override ComponentBase Clone()
        {
            // The copy goes through the two-argument constructor, so it always starts with
            // HasProcessingFinished false. A clone of a finished component is therefore
            // unprocessed again.
            return new TriggerableComponent(this.ActivationType, this.ActivationScript);
        }

        #endregion        
    }
}
