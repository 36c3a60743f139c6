using System;

namespace Yggdrasil.Mechanics.Loot {
  /// <summary>
  /// Describes a single item and quantity pair.
  /// </summary>
  public sealed class LootPair {
    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Mechanics.Loot.LootPair"/> class.
    /// </summary>
    /// <param name="itemId">The item identifier.</param>
    /// <param name="quantity">The quantity.</param>
    public LootPair(string itemId, int quantity) {
      // Nothing is validated: the id may be null and the quantity may be zero or negative.
      this.ItemId = itemId;
      this.Quantity = quantity;
    }

    /// <summary>
    /// Gets the item identifier.
    /// </summary>
    /// <value>The item.</value>
    public string ItemId {
      // Private setters make a pair fixed after construction.
      get;
      private set;
    }

    /// <summary>
    /// Gets the quantity.
    /// </summary>
    /// <value>The quantity.</value>
    public int Quantity {
      get;
      private set;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="Yggdrasil.Mechanics.Loot.LootPair"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="Yggdrasil.Mechanics.Loot.LootPair"/>.</returns>
    public override string ToString() {
      // Example: "Potion x3". A null id renders as empty text, giving " x3".
      return string.Format("{0} x{1}", this.ItemId, this.Quantity);
    }
  }
}
