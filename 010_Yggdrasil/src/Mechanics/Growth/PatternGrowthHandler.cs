using System.Collections.Generic;

namespace Yggdrasil.Mechanics.Growth
{
    public sealed class PatternGrowthHandler<TKey> : GrowthHandlerBase<TKey, object>
    {
        private Dictionary<TKey, int> pattern;

        /// <summary>
        /// A key repeated in newPattern makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public PatternGrowthHandler(params KeyValuePair<TKey, int>[] newPattern)
        {
            this.pattern = new Dictionary<TKey, int>();

            // Value does not need to be initialized to zero,
            // data must always be passed.
            foreach (var pair in newPattern)
                this.pattern.Add(pair.Key, pair.Value);
        }

        public override int CalculateGrowth(TKey key, object unused)
        {
            // A key absent from the pattern throws KeyNotFoundException; there is no default
            // growth.
            return this.pattern[key];
        }
    }
}
