using System;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Components;

namespace Yggdrasil.Mapping {
  /// <summary>
  /// Describes the graphical states of a map tile.
  /// </summary>
  [Flags]
  public enum MapNodeFlags {
    None = 0,
    /// <summary>
    /// Flags are single bits, so both flips can be set at once (0x0003).
    /// </summary>
    FlipHorizontally = 0x0001,
    FlipVertically = 0x0002
  }
}
