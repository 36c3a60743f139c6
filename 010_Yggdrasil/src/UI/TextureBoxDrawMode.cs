using Lust;

namespace Yggdrasil.UI {
  /// <summary>
  /// Describes the rendering mode of TextureBoxes.
  /// </summary>
  public enum TextureBoxDrawMode {
    /// <summary>
    /// Draw the image normally using wither source or desitantion rectangle.
    /// </summary>
    Normal,
    
    /// <summary>
    /// Draw the image using aspect ratio, while pushing out the source rectangle on the Y axis if possible.
    /// </summary>
    Zoom,

    /// <summary>
    /// Draw the image using aspect ratio, while shrinking the destination rectangle on the Y axis if necessary.
    /// </summary>
    Scale,

    /// <summary>
    /// Draw the image using aspect ratio, while centering the destination rectangle on the X and Y axis if necessary.
    /// </summary>
    Center
  }
}
