using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.Mapping {
  /// <summary>
  /// A callback delegate called for each tile cooridnate pairing within a map.
  /// </summary>
  public delegate MapNodeBase MapForEachCallback(
    int column,
    int row,
    int layer,
    MapNodeBase existingInstance);
}
