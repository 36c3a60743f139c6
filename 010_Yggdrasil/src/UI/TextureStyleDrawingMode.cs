using Lust;

namespace Yggdrasil.UI {
  /// <summary>
  /// Used to determine how the texture style is rendered onto the client.
  /// </summary>
  public enum TextureStyleDrawingMode {
    /// <summary>
    /// The texture is stretched to fit the target entirely.
    /// </summary>
    Stretch,
    /// <summary>
    /// TextBox insets Grid3 horizontally only and Grid9 on both axes.
    /// </summary>
    Grid3,
    Grid9
  }
}
