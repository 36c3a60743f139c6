using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.Components {
	/// <summary>
	/// Contains information about how an entity should move.
	/// </summary>
  public enum MovementType {
    /// <summary>
    /// Implicit values 0, 1 and 2 follow declaration order, so TileBased is the default.
    /// </summary>
    TileBased,
    SmoothTileBased,
    PixelBased
  }
}
