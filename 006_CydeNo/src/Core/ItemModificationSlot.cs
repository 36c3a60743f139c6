/*
 * Pairs an item with the one modification it holds inside an ItemInstance. Equality compares the
 * item id and the modification, and the binary form is the item id followed by the modification,
 * read back in the same order.
 */
using System;
using System.IO;

namespace CydeNo.Core
{
    public sealed class ItemModificationSlot
    {
        public Item Data
        {
            get;
            set;
        }

        public ItemModification Modification
        {
            get;
            set;
        }

        public ItemModificationSlot()
        {

        }

        public bool Equals(ItemModificationSlot other)
        {
            if (other == null)
            {
                return false;
            }
            // Only the item id is compared, not the rest of Data, so an id-only slot from
            // ReadFromFile matches its loaded counterpart.
            return Data.ItemId.CompareTo(other.Data.ItemId) == 0 &&
                   Modification.Equals(other.Modification);
        }

        public void WriteToFile(BinaryWriter writer)
        {
            writer.Write(Data.ItemId);
            Modification.WriteToFile(writer);
        }

        public static ItemModificationSlot ReadFromFile(BinaryReader reader)
        {
            return new ItemModificationSlot()
            {
                Data = new Item()
                {
                    ItemId = reader.ReadString()
                },
                Modification = ItemModification.ReadFromFile(reader)
            };
        }
    }
}
