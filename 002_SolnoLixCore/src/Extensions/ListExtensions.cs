/*
 * Copies a contiguous range of a list into a new list. The one-argument overload copies from
 * startIndex to the end by passing Count minus startIndex as the count.
 */
using System.Collections.Generic;

namespace SolnoLix.Core.Extensions
{
    public static class ListExtensions
    {
        public static List<TElement> SubList<TElement>(this List<TElement> target, int startIndex)
        {
            return SubList(target, startIndex, target.Count - startIndex);
        }

        public static List<TElement> SubList<TElement>(this List<TElement> target, int startIndex, int count)
        {
            var result = new List<TElement>(count);
            // Elements are copied one at a time. For example, startIndex 2 with count 3 copies
            // indices 2, 3 and 4.
            for (int i = startIndex; i < startIndex + count; ++i)
                result.Add(target[i]);

			return result;
        }
    }
}
