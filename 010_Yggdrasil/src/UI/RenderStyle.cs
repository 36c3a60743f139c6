using Lust;

namespace Yggdrasil.UI {
  /// <summary>
  /// Determines how the control is rendered onto the client.
  /// </summary>
  public enum RenderStyle {
    /// <summary>
    /// The control is not rendered.
    /// </summary>
    None,

    /// <summary>
    /// The control is rendered as one piece.
    /// </summary>
    Simple,

    /// <summary>
    /// The control is rendered as nine separate pieces.
    /// </summary>
    Grid
  }
}
