namespace Yggdrasil.UI {
  /// <summary>
  /// Describes the options for control style states.
  /// </summary>
  public enum ControlState {
    /// <summary>
    /// Describes the disabled control state.
    /// </summary>
    Disabled,

    /// <summary>
    /// Describes the normal control state.
    /// </summary>
    Normal,

    /// <summary>
    /// Describes the hover control state.
    /// </summary>
    Hover,

    /// <summary>
    /// Describes the active control state.
    /// </summary>
    Active,

    /// <summary>
    /// Describes the selected control state.
    /// </summary>
    Selected
  }
}
