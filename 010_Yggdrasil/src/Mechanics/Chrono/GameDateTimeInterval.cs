namespace Yggdrasil.Mechanics.Chrono {
  /// <summary>
  /// Represents a date and time interval.
  /// </summary>
  public enum GameDateTimeInterval {
    /// <summary>
    /// A single tick.
    /// </summary>
    Tick,

    /// <summary>
    /// A minute of time.
    /// </summary>
    Minute,

    /// <summary>
    /// An hour of time.
    /// </summary>
    Hour,

    /// <summary>
    /// A day.
    /// </summary>
    Day,

    /// <summary>
    /// A month.
    /// </summary>
    Month,

    /// <summary>
    /// A year.
    /// </summary>
    Year,
  }
}
