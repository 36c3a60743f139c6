using System.IO;
using System.Xml.Linq;

namespace Yggdrasil.Mechanics.Loot
{
    /// <summary>
    /// Represents a single item entry in a loot pool.
    /// </summary>
    public sealed class LootPoolEntry
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the id of the item referenced by this loot pool entry.
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// Gets or sets the minimum quantity of this item to generate.
        /// </summary>
        public int MinimumQuantity { get; set; }

        /// <summary>
        /// Gets or sets the maximum quantity of this item to generate.
        /// </summary>
        public int MaximumQuantity { get; set; }

        /// <summary>
        /// Gets or sets the percent chance that this item will be generated.
        /// </summary>
        public float Chance { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new loot pool entry.
        /// </summary>
        /// <param name="itemId">The id of the item referenced by this loot pool entry.</param>
        /// <param name="minimumQuantity">The minimum quantity of this item to generate.</param>
        /// <param name="maximumQuantity">The maximum quantity of this item to generate.</param>
        /// <param name="chance">The percent chance that this item will be generated</param>
        public LootPoolEntry( string itemId, int minimumQuantity, int maximumQuantity, float chance )
        {
            ItemId = itemId;
            MinimumQuantity = minimumQuantity;
            MaximumQuantity = maximumQuantity;
            Chance = chance;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the string representation of a loot pool entry.
        /// </summary>
        /// <returns>The string representation of the loot pool entry.</returns>
        public override string ToString()
        {
            // Chance is printed with a percent sign, so a value of 25 renders as "Potion [1 - 3]
            // 25%".
            return string.Format( "{0} [{1} - {2}] {3}%", ItemId, MinimumQuantity, MaximumQuantity, Chance );
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Deserializes a loot pool entry from an XML element.
        /// </summary>
        /// <param name="element">The element to deserialize.</param>
        /// <returns>The deserialized loot pool entry.</returns>
        public static LootPoolEntry FromXml( XElement element )
        {
            // The explicit XElement casts throw if a numeric child element is missing. A missing
            // ItemId yields null instead. Only the first child with each name is read.
            return new LootPoolEntry( ( string )element.Element( "ItemId" ), ( int )element.Element( "MinimumQuantity" ),
                ( int )element.Element( "MaximumQuantity" ), ( float )element.Element( "Chance" ) );
        }

        /// <summary>
        /// Serializes a loot pool entry to an XML element.
        /// </summary>
        /// <param name="entry">The loot pool entry to serialize.</param>
        /// <param name="element">The optional element to which to serialize the entry.</param>
        /// <returns>The resulting XML element.</returns>
        public static XElement ToXml( LootPoolEntry entry, XElement element = null )
        {
            // When an element is passed in, the children are appended to it. Any children already
            // present stay, so reusing an element that holds an entry produces duplicates.
            element = element ?? new XElement( "LootPoolEntry" );

            element.Add(
                new XElement( "ItemId", entry.ItemId ),
                new XElement( "MinimumQuantity", entry.MinimumQuantity ),
                new XElement( "MaximumQuantity", entry.MaximumQuantity ),
                new XElement( "Chance", entry.Chance ) );

            return element;
        }

        /// <summary>
        /// Deserializes a loot pool entry from a binary reader.
        /// </summary>
        /// <param name="reader">The binary reader from which to deserialize the loot pool entry.</param>
        /// <returns>The deserialized loot pool entry.</returns>
        public static LootPoolEntry FromBinary( BinaryReader reader )
        {
            // C# evaluates arguments left to right, so the reads happen in constructor order:
            // string, Int32, Int32, Single. This order must match ToBinary exactly.
            return new LootPoolEntry( reader.ReadString(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadSingle() );
        }

        /// <summary>
        /// Serializes a loot pool entry to a binary writer.
        /// </summary>
        /// <param name="writer">The binary writer to which to serialize the entry.</param>
        /// <param name="entry">The entry to serialize.</param>
        public static void ToBinary( BinaryWriter writer, LootPoolEntry entry )
        {
            // BinaryWriter writes the string with a length prefix and throws on null, so ItemId
            // must be set before writing.
            writer.Write( entry.ItemId );
            writer.Write( entry.MinimumQuantity );
            writer.Write( entry.MaximumQuantity );
            // Written as a 4-byte float; FromBinary reads it back with ReadSingle.
            writer.Write( entry.Chance );
        }

        #endregion
    }
}
