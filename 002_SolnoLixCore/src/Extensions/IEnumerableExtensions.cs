using System;
using System.Collections.Generic;
using System.Linq;

namespace SolnoLix.Core.Extensions {
    /// <summary>
    /// Extensions for the IEnumerable class.
    /// </summary>
    public static class IEnumerableExtensions {
        /// <summary>
        /// Distincts the specified target.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="target">The target.</param>
        /// <param name="keySelector">The key selector.</param>
        /// <returns>The distinct collection.</returns>
        public static IEnumerable<TValue> Distinct<TValue, TKey>(this IEnumerable<TValue> target, Func<TValue, TKey> keySelector) {
            // GroupBy yields groups in order of first key occurrence, so the first item per key is
            // kept in source order. For example, keys 1, 2, 1 keep the items at positions 0 and 1.
            return target.GroupBy(keySelector).Select(grps => grps).Select(e => e.First());
        }

        /// <summary>
        /// Randomizes a sequence into a new list.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="target">The target.</param>
        /// <returns>The randomized collection.</returns>
        public static IEnumerable<TValue> Shuffle<TValue>(this IEnumerable<TValue> target) {
            // The result is deferred, so each enumeration reruns OrderBy with fresh random keys
            // and can produce a different order.
            Random random = new Random();
            return target.OrderBy(x => random.Next());
        }

        /// <summary>
        /// Determines whether the sequence is null or empty.
        /// </summary>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="target">The target.</param>
        /// <returns>
        /// 	<c>true</c> if the specified target is null or empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNullOrEmpty<TValue>(this IEnumerable<TValue> target) {
            // The null test short-circuits before Any(), and Any() advances the sequence only to
            // its first element.
            return target == null || !target.Any();
        }
    }
}
