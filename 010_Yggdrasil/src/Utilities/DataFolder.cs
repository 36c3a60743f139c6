namespace Yggdrasil.Utilities {
  /// <summary>
  /// Describes the various system data folders.
  /// </summary>
  public enum DataFolder {
    /// <summary>
    /// The data folder for raw format files (XML, PNG, etc).
    /// </summary>
    Data,

    /// <summary>
    /// The screenshots folder for screenshots and video captures.
    /// </summary>
    Screenshots,

    /// <summary>
    /// The saves folder.
    /// </summary>
    Saves,

    /// <summary>
    /// Downloadable content folder.
    /// </summary>
    DownloadableContent
  }
}
