using System;

namespace Yggdrasil.Mapping {
  /// <summary>
  /// The edges of a tile group.
  /// </summary>
  [Flags]
  public enum GroupEdges {
    None = 0,
    /// <summary>
    /// Each edge is its own bit, so edges combine with |. For example, Top | Left is 0x0082.
    /// </summary>
    TopLeft = 0x0001,
    Top = 0x0002,
    TopRight = 0x0004,
    Right = 0x0008,
    BottomRight = 0x0010,
    Bottom = 0x0020,
    BottomLeft = 0x0040,
    Left = 0x0080
  }
}
