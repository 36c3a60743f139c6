using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.Mapping {
  /// <summary>
  /// A callback delegate called for each tile cooridnate pairing within a map layer.
  /// </summary>
  public delegate MapNodeBase MapLayerForEachCallback(
  int column,
  int row,
  MapNodeBase existingInstance);

}
