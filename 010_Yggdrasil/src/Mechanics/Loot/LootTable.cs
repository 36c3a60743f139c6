using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Yggdrasil.Mechanics.Loot
{
    /// <summary>
    /// A set of independent loot pools. GenerateLoot rolls every pool in order and concatenates the
    /// results.
    /// </summary>
    public sealed class LootTable
    {
        public LootPool[] Pools { get; private set; }

        /// <summary>
        /// Slots start as null and must all be filled before GenerateLoot, ToXml or ToBinary, since
        /// each of those reads every pool.
        /// </summary>
        public LootTable(int poolCount)
        {
            this.Pools = new LootPool[poolCount];
        }

        /// <summary>
        /// Keeps the given array itself, so later changes to that array show through Pools.
        /// </summary>
        public LootTable(params LootPool[] pools)
        {
            this.Pools = pools;
        }

        /// <summary>
        /// Pass a shared Random to control seeding; without one, each call makes a fresh instance.
        /// Duplicate item ids produce separate pairs, not merged counts.
        /// </summary>
        public LootPair[] GenerateLoot(Random random = null)
        {
            random = random ?? new Random();

            var loot = new List<LootPair>();

            // Loop all loot pools.
            foreach (var pool in this.Pools)
            {
                // Create an Item Pool list
                var itemPool = new List<LootPoolEntry>(pool.Entries);

                // Loop loot pool items.
                var itemCount = 0;
                // Each pass removes exactly one entry from itemPool or breaks, so itemPool is
                // never empty when an index is drawn and no entry is picked twice. Quantity starts
                // at MinimumQuantity and gains one per successful roll up to MaximumQuantity. For
                // example, min 1, max 3 and chance 0.5 give 1 to 3. A chance above 1 skips the
                // rolls and takes the maximum.
                for (var j = 0; j < pool.Entries.Length; ++j)
                {
                    // Select random item from pool.
                    var itemIndex = random.Next(0, itemPool.Count);
                    var item = itemPool[itemIndex];

                    // If the chance for this item is 0, skip it.
                    if (item.Chance == 0F || string.IsNullOrWhiteSpace(item.ItemId))
                    {
                        // Entries with zero chance or no item id are dropped without counting
                        // toward the pool's item limit; so are entries that end with a quantity of
                        // zero.
                        itemPool.RemoveAt(itemIndex);
                        continue;
                    }

                    // Set initial quantity and check for minimum chance.
                    var quantity = item.MinimumQuantity;

                    // If the chance is 100% or more, use the maximum quantity.
                    if (item.Chance > 1)
                        quantity = item.MaximumQuantity;
                    else
                        for (var quantityIndex = quantity; quantityIndex < item.MaximumQuantity; ++quantityIndex)
                        {
                            // Get a random float and see if it is a hit.
                            var itemHit = (float)random.NextDouble() < item.Chance;

                            // Item was hit, increase quantity and continue this process.
                            if (itemHit)
                                quantity++;
                        }

                    // Check if we have a valid amount to add to the loot collection.
                    if (quantity > 0)
                    {
                        // Add valid loot item to be used in battle rewards.
                        loot.Add(new LootPair(item.ItemId, quantity));

                        // Increment table item count.
                        itemCount++;

                        // We have reached the pool's item limit, break.
                        if (itemCount >= pool.MaximumNumberOfItems)
                            break;
                    }

                    // Remove the item from the list as it cannot be selected again.
                    itemPool.RemoveAt(itemIndex);
                }
            }

            // Empty when no pool yields anything.
            return loot.ToArray();
        }

        #region Serialization

        #region Xml/XElement

        public static LootTable FromXml(XElement element)
        {
            // Requires a LootPools child; pools are read in document order.
            return new LootTable(element.Element("LootPools").Elements("LootPool").Select(poolElement => LootPool.FromXml(poolElement)).ToArray());
        }

        public static XElement ToXml(LootTable table, XElement element = null)
        {
            // Appends a LootPools child to the given element rather than replacing an existing
            // one.
            element = element ?? new XElement("LootTable");
            
            element.Add(new XElement("LootPools", table.Pools.Select(pool => LootPool.ToXml(pool))));
            
            return element;
        }

        #endregion

        #region Binary

        public static LootTable FromBinary(BinaryReader reader)
        {
            // Layout is an Int32 pool count followed by each pool as LootPool.FromBinary reads it,
            // so it must mirror ToBinary. A negative count throws when the array is created.
            var count = reader.ReadInt32();

            var pools = new LootPool[count];
            for (var i = 0; i < count; ++i)
                pools[i] = LootPool.FromBinary(reader);

            return new LootTable(pools);
        }

        public static void ToBinary(BinaryWriter writer, LootTable table)
        {
            writer.Write(table.Pools.Length);

            foreach (var pool in table.Pools)
                LootPool.ToBinary(writer, pool);
        }

        #endregion

        #endregion
    }
}
