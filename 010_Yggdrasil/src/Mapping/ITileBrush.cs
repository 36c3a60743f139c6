using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.Mapping {
  /// <summary>
  /// A tile brush used to select a tile region for batch and single drawing operations.
  /// </summary>
  public interface ITileBrush {
    /// <summary>
    /// Draws the brush to the display.
    /// </summary>
    /// <param name="renderer">The renderer.</param>
    /// <param name="destinationRectangle">The destination rectangle.</param>
    /// <param name="effects">The effects.</param>
    /// <param name="color">The color.</param>
    /// <param name="z">The Z-order.</param>
    void Draw(Renderer renderer, Rectangle destinationRectangle, SpriteEffects effects, Color color, float z);
  }
}
