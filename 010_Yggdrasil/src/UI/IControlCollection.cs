using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.UI {
  /// <summary>
  /// A collection of controls, accessible by index or by key.
  /// </summary>
  public interface IControlCollection : IEnumerable<Control> {
    /// <summary>
    /// Gets the number of items in the collection.
    /// </summary>
    int Count {
      // Count includes every control, whether it was added by index or by key.
      get;
    }

    /// <summary>
    /// Gets or sets the <see cref="Control" /> at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    Control this[int index] {
      // Both indexers are settable. Whether setting an unknown index or key adds or throws is up
      // to each implementation.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the <see cref="Control" /> with the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    Control this[string key] {
      // Key lookup shares its keys with Remove(string) and Contains(string). Remove returns false
      // when nothing matched.
      get;
      set;
    }

    /// <summary>
    /// Adds the specified control to the collection.
    /// </summary>
    /// <param name="item">The control to add.</param>
    void Add(Control item);

    /// <summary>
    /// Removes a control by key.
    /// </summary>
    /// <param name="key">The key.</param>
    bool Remove(string key);

    /// <summary>
    /// Removes the specified control from the collection.
    /// </summary>
    /// <param name="item">The item to remove.</param>
    bool Remove(Control item);

    /// <summary>
    /// Clears the collection.
    /// </summary>
    void Clear();

    /// <summary>
    /// Determines whether the collection contains the specified control by key.
    /// </summary>
    /// <param name="key">The control key.</param>
    /// <returns><c>true</c> if the collection contains the key; otherwise, <c>false</c>.</returns>
    bool Contains(string key);

    /// <summary>
    /// Determines whether the collection contains the specified control instance.
    /// </summary>
    /// <param name="item">The item to find.</param>
    /// <returns><c>true</c> if the collection contains the specified item; otherwise, <c>false</c>.</returns>
    bool Contains(Control item);
  }
}
