using System;
using System.Collections.Generic;

namespace Yggdrasil.Mechanics.Growth
{
    /// <summary>
    /// Implements a dice roll algorithm for calculating growth.
    /// </summary>
    /// <typeparam name="TKey">The type of the item's key.</typeparam>
    public sealed class DieRollGrowthHandler<TKey> : GrowthHandlerBase<TKey, object>
    {
        /// <summary>
        /// The random number generator.
        /// </summary>
        private Random random;

        /// <summary>
        /// The upper and lower bounds for the item.
        /// </summary>
        private Dictionary<TKey, Tuple<int, int>> itemBounds;

        /// <summary>
        /// Initializes a new instance of the <see cref="DieRollGrowthHandler{T}"/> class.
        /// </summary>
        /// <param name="random">The random number generator.</param>
        /// <param name="newBounds">The new bounds.</param>
        public DieRollGrowthHandler(Random random, params KeyValuePair<TKey, Tuple<int, int>>[] newBounds)
        {
            // A null generator is replaced with a fresh Random, so callers may pass null.
            this.random = random ?? new Random();

            this.itemBounds = new Dictionary<TKey, Tuple<int, int>>();
            // Dictionary.Add throws on a duplicate key, so each key may appear only once in
            // newBounds.
            foreach (var pair in newBounds)
                this.itemBounds.Add(pair.Key, pair.Value);
        }

        /// <summary>
        /// Returns a growth value for the given item.
        /// </summary>
        /// <param name="key">The item's key.</param>
        /// <param name="data">Any data which may be needed to caluclate the growth of the item.</param>
        /// <returns>
        /// A growth value for the given item.
        /// </returns>
        public override int CalculateGrowth(TKey key, object data)
        {
            // An unknown key throws KeyNotFoundException; no default bounds exist.
            var bounds = this.itemBounds[key];
            // Item1 is inclusive and Item2 exclusive, so bounds (1, 7) yield 1 to 6. Equal bounds
            // always return that value, and Item1 greater than Item2 throws.
            return this.random.Next(bounds.Item1, bounds.Item2);
        }
    }
}
