using System.Collections.Generic;
using Yggdrasil.Utilities;

namespace Yggdrasil.Mechanics.Stats {
  /// <summary>
  /// A set of stat offsets.
  /// </summary>
  public sealed class StatModifierSet : IEnumerable<KeyValuePair<int, Offset>> {
    /// <summary>
    /// The stat offsets.
    /// </summary>
    private Dictionary<int, Offset> statOffsets = new Dictionary<int, Offset>();

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Mechanics.Stats.StatModifierSet"/> class.
    /// </summary>
    public StatModifierSet() {
    }

    /// <summary>
    /// Gets or sets the <see cref="Yggdrasil.Mechanics.Stats.StatModifierSet"/> at the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    public Offset this[int key] {
      // A missing key throws KeyNotFoundException.
      get {
        return this.statOffsets[key];
      }
      set {
        // The setter adds a new key or overwrites an existing one.
        this.statOffsets[key] = value;
      }
    }

    /// <see cref="System.Collections.IEnumerable.GetEnumerator()" />
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }

    /// <summary>
    /// Gets the enumerator.
    /// </summary>
    /// <returns>The enumerator.</returns>
    public IEnumerator<KeyValuePair<int, Offset>> GetEnumerator() {
      // The cast boxes the dictionary's enumerator. Order follows dictionary storage, not key
      // order.
      return (IEnumerator<KeyValuePair<int, Offset>>)this.statOffsets.GetEnumerator();
    }
  }
}
