using Microsoft.Xna.Framework;
using Lust;

namespace Yggdrasil.Core {
  /// <summary>
  /// A base game screen with a self-referencing game engine property.
  /// </summary>
  public abstract class TypedGameScreenBase<TEngine> : GameScreenBase where TEngine : GameEngineBase {
    /// <summary>
    /// The game engine.
    /// </summary>
    private TEngine gameEngine;

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Core.TypedGameScreenBase`1"/> class.
    /// </summary>
    protected TypedGameScreenBase() {
    }

    /// <see cref="Yggdrasil.Core.GameScreenBase.GameEngine" />
    public new TEngine GameEngine {
      // This is null until OnEngineAssigned has run.
      get {
        return this.gameEngine;
      }
    }

    /// <see cref="Yggdrasil.Core.GameScreenBase.OnEngineAssigned"/>
    protected override void OnEngineAssigned() {
      base.OnEngineAssigned();

      // The base hook runs first. The cast throws InvalidCastException if the assigned engine is
      // not a TEngine.
      this.gameEngine = (TEngine)base.GameEngine;
    }
  }
}
