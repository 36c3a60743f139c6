/*
 * Describes a loot pool: an item cap, a script string and an array of entries, with matching XML
 * and binary round-trip methods. Each reader builds the pool through the three-argument
 * constructor. Each writer emits fields in the same order its reader consumes them and hands every
 * entry to LootPoolEntry.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Yggdrasil.Mechanics.Loot
{
    public sealed class LootPool
    {
        #region Properties

        public int MaximumNumberOfItems
        {
            get;
            set;
        }

        public string TestScript
        {
            get;
            set;
        }

        public LootPoolEntry[] Entries
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves MaximumNumberOfItems at 0, TestScript null and every entry slot null until they
        /// are filled.
        /// </summary>
        public LootPool(int entryCount)
        {
            Entries = new LootPoolEntry[entryCount];
        }

        public LootPool(int maximumNumberOfItems, string testScript, params LootPoolEntry[] entries)
        {
            MaximumNumberOfItems = maximumNumberOfItems;
            TestScript = testScript;
            Entries = entries;
        }

        #endregion

        #region I/O

        public static LootPool FromXml(XElement element)
        {
            // The int cast throws on a missing MaximumNumberOfItems element, and the string cast
            // yields null for a missing TestScript. The LootPoolEntries element must exist,
            // because Elements is called on it.
            return new LootPool
            (
                (int)element.Element("MaximumNumberOfItems"),
                (string)element.Element("TestScript"),
                element.Element("LootPoolEntries").Elements("LootPoolEntry").Select(entryElement => LootPoolEntry.FromXml(entryElement)).ToArray()
            );
        }

        public static XElement ToXml(LootPool pool, XElement element = null)
        {
            // When the caller supplies an element, the new children are appended after its
            // existing content.
            element = element ?? new XElement("LootPool");

            element.Add
            (
                new XElement("MaximumNumberOfItems", pool.MaximumNumberOfItems),
                new XElement("TestScript", pool.TestScript),
                new XElement("LootPoolEntries", pool.Entries.Select(entry => LootPoolEntry.ToXml(entry, null)))
            );

            return element;
        }

        public static LootPool FromBinary(BinaryReader reader)
        {
            int maximumNumberOfItems = reader.ReadInt32();
            string testScript = reader.ReadString();
            int entryCount = reader.ReadInt32();

            LootPoolEntry[] entries = new LootPoolEntry[entryCount];

            for (int i = 0; i < entryCount; i++)
                entries[i] = LootPoolEntry.FromBinary(reader);

            return new LootPool(maximumNumberOfItems, testScript, entries);
        }

        public static void ToBinary(BinaryWriter writer, LootPool pool)
        {
            writer.Write(pool.MaximumNumberOfItems);
            // Binary layout: Int32 item cap, length-prefixed string, Int32 entry count, then each
            // entry. A null script is written as empty, so it reads back as an empty string.
            writer.Write(pool.TestScript ?? string.Empty);
            writer.Write(pool.Entries.Length);

            foreach (LootPoolEntry entry in pool.Entries)
                LootPoolEntry.ToBinary(writer, entry);
        }

        #endregion
    }
}
