using System.Collections.Generic;

namespace Yggdrasil.Utilities {
  /// <summary>
  /// Contains a table of locale-specific text.
  /// </summary>
  public sealed class StringTable : IEnumerable<KeyValuePair<string, string>> {
    /// <summary>
    /// Gets or sets the <see cref="Yggdrasil.Utilities.StringTable"/> at hte specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    public string this[string key] {
      get {
        // A missing key returns null instead of throwing, so null cannot tell a missing key from a
        // stored null. A null key still throws.
        if(this.values.ContainsKey(key))
          return this.values[key];
        else
          return null;
      }
      set {
        // Setting adds a new key or overwrites an existing one.
        this.values[key] = value;
      }
    }

    /// <summary>
    /// The internal storage container.
    /// </summary>
    private Dictionary<string, string> values = null;

    /// <summary>
    /// Initializes a new instance of this <see cref="Yggdrasil.Utilities.StringTable" /> class.
    /// </summary>
    public StringTable() {
      // The default string comparer is ordinal and case-sensitive, so "Title" and "title" are
      // separate keys.
      this.values = new Dictionary<string, string>();
    }

    /// <summary>
    /// Gets the number of items in the table.
    /// </summary>
    public int Count {
      get {
        return this.values.Count;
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
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
      // The cast boxes the dictionary enumerator. Iteration order follows dictionary storage.
      return (IEnumerator<KeyValuePair<string, string>>)this.values.GetEnumerator();
    }
  }
}
