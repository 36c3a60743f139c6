namespace Yggdrasil.UI {
  /// <summary>
  /// Represents an alignment value.
  /// </summary>
  public enum Alignment {
    /// <summary>
    /// Represents the top-left alignment.
    /// </summary>
    TopLeft,
    /// <summary>
    /// Represents the top-center alignment;
    /// </summary>
    TopCenter,
    /// <summary>
    /// Represents the top-right alignment.
    /// </summary>
    TopRight,
    /// <summary>
    /// Represents the center-left alignment.
    /// </summary>
    Left,
    /// <summary>
    /// Represents the center alignment.
    /// </summary>
    Center,
    /// <summary>
    /// Represents the center-right alignment.
    /// </summary>
    Right,
    /// <summary>
    /// Represents the bottom-left alignment.
    /// </summary>
    BottomLeft,
    /// <summary>
    /// Represents the bottom-center alignment.
    /// </summary>
    BottomCenter,
    /// <summary>
    /// Represents the bottom-right alignment.
    /// </summary>
    BottomRight
  }
}
