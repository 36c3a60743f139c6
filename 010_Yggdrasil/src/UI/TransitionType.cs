using Lust;

namespace Yggdrasil.UI {
  /// <summary>
  /// Describes the transition types available to animate some styles.
  /// </summary>
  public enum TransitionType {
    /// <summary>
    /// The instant (no animation) transition type.
    /// </summary>
    Instant,

    /// <summary>
    /// The slide transition type.
    /// </summary>
    Slide
  }
}
