/*
 * Keeps a TEngine-typed copy of the game engine in step with the base property; Engine is null
 * when the assigned engine is not a TEngine.
 */
using Lust;

namespace Yggdrasil.Core
{
    public abstract class TypedGameScreenBase<TEngine> : GameScreenBase
        where TEngine : GameEngineBase
    {
        public new TEngine Engine { get; private set; }

        public override GameEngineBase GameEngine 
        {
            get
            {
                return base.GameEngine;
            }
            protected set
            {
                base.GameEngine = value;
                this.Engine = value as TEngine;
            }
        }
    }
}
