/*
 * Represents one owned copy of an item: a base Item plus the modifications applied to it and the
 * modification slots it carries. The stat, attack and defense totals each pass a base value
 * together with both arrays to FormulaHelper.CalculateStatTotal. WriteToFile and ReadFromFile
 * share one fixed binary layout. ReadFromFile leaves Data and each slot's Data holding only an
 * ItemId, so LateLoad must run with the engine before anything reads other Item fields. Equals
 * compares the item id and then both arrays element by element.
 */
using System;
using System.IO;
using CydeNo.Utilities;

namespace CydeNo.Core
{
    public sealed class ItemInstance
    {
        public Item Data
        {
            get;
            set;
        }

        public ItemModificationSlot[] Slots
        {
            get;
            set;
        }

        public ItemModification[] Modifications
        {
            get;
            set;
        }

        /// <summary>
        /// Starts with empty arrays rather than null, so a fresh instance reports zero slots and
        /// zero modifications.
        /// </summary>
        public ItemInstance()
        {
            Slots = new ItemModificationSlot[0];
            Modifications = new ItemModification[0];
        }

        /// <summary>
        /// Builds a new StatSet on every call. Each of the four stats starts from the matching
        /// value in Data.StatModifiers and goes through the same helper with the slots and
        /// modifications. If Data came from ReadFromFile, run LateLoad first.
        /// </summary>
        public StatSet GetTotalStatModifications()
        {
            return new StatSet()
            {
                Strength = FormulaHelper.CalculateStatTotal(CharacterStat.Strength, Data.StatModifiers.Strength, Slots, Modifications),
                Intelligence = FormulaHelper.CalculateStatTotal(CharacterStat.Intelligence, Data.StatModifiers.Intelligence, Slots, Modifications),
                Dexterity = FormulaHelper.CalculateStatTotal(CharacterStat.Dexterity, Data.StatModifiers.Dexterity, Slots, Modifications),
                Endurance = FormulaHelper.CalculateStatTotal(CharacterStat.Endurance, Data.StatModifiers.Endurance, Slots, Modifications)
            };
        }

        public int GetTotalAttack()
        {
            // Attack has no base value on the item, so only slots and modifications contribute.
            // Defense below starts from Data.ArmorDefense instead.
            return FormulaHelper.CalculateStatTotal(CharacterStat.Attack, 0, Slots, Modifications);
        }

        public int GetTotalDefense()
        {
            return FormulaHelper.CalculateStatTotal(CharacterStat.Defense, Data.ArmorDefense, Slots, Modifications);
        }

        /// <summary>
        /// Compares values, not references. Two instances match when their ItemIds compare equal by
        /// CompareTo and their slot and modification arrays hold equal entries in the same order. A
        /// null array counts the same as an empty one.
        /// </summary>
        public bool Equals(ItemInstance other)
        {
            if (other == null)
            {
                return false;
            }
            int comparison = Data.ItemId.CompareTo(other.Data.ItemId);
            if (comparison != 0)
            {
                return false;
            }
            // These four checks reject the case where exactly one side has slots, or exactly one
            // side has modifications, treating null and empty alike.
            if ((Slots == null || Slots.Length == 0) && other.Slots != null && other.Slots.Length != 0)
            {
                return false;
            }
            if (Slots != null && Slots.Length > 0 && (other.Slots == null || other.Slots.Length == 0))
            {
                return false;
            }
            if ((Modifications == null || Modifications.Length == 0) && other.Modifications != null && other.Modifications.Length != 0)
            {
                return false;
            }
            if (Modifications != null && Modifications.Length > 0 && (other.Modifications == null || other.Modifications.Length == 0))
            {
                return false;
            }
            // Neither side carries anything beyond the id, so they are equal without walking any
            // array.
            if ((Slots == null || Slots.Length == 0) && (Modifications == null || Modifications.Length == 0) &&
                (other.Slots == null || other.Slots.Length == 0) && (other.Modifications == null || other.Modifications.Length == 0))
            {
                return true;
            }
            // Lengths are compared before the loop so other.Slots[i] cannot run past the other
            // array; for example, 2 slots against 3 returns false here.
            if ((Slots == null ? 0 : Slots.Length) != (other.Slots == null ? 0 : other.Slots.Length))
            {
                return false;
            }
            // Order matters: the same two slots stored in swapped positions compare unequal.
            for (int i = 0; Slots != null && i < Slots.Length; i++)
            {
                if (!Slots[i].Equals(other.Slots[i]))
                {
                    return false;
                }
            }
            if ((Modifications == null ? 0 : Modifications.Length) != (other.Modifications == null ? 0 : other.Modifications.Length))
            {
                return false;
            }
            for (int i = 0; Modifications != null && i < Modifications.Length; i++)
            {
                if (!Modifications[i].Equals(other.Modifications[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public void LateLoad(GameEngine engine)
        {
            // Data is replaced by whatever Item.LateLoad returns rather than updated in place, so
            // the id-only Item made by ReadFromFile is dropped here.
            Data = Data.LateLoad(engine);
            if (Slots != null && Slots.Length > 0)
            {
                // Each slot's Data is reloaded the same way, while the Modifications array is left
                // as it was read.
                foreach (ItemModificationSlot slot in Slots)
                {
                    slot.Data = slot.Data.LateLoad(engine);
                }
            }
        }

        public void WriteToFile(BinaryWriter writer)
        {
            // Layout is the item id string, then the modification count and each modification,
            // then the slot count and each slot. ReadFromFile reads in exactly this order, so a
            // change to one side needs the same change to the other.
            writer.Write(Data.ItemId);

            writer.Write(Modifications == null ? 0 : Modifications.Length);
            for (int i = 0; i < Modifications.Length; i++)
            {
                Modifications[i].WriteToFile(writer);
            }

            writer.Write(Slots == null ? 0 : Slots.Length);
            for (int i = 0; i < Slots.Length; i++)
            {
                Slots[i].WriteToFile(writer);
            }
        }

        public static ItemInstance ReadFromFile(BinaryReader reader)
        {
            ItemInstance item = new ItemInstance();

            // Only the id is known from the stream; the rest of the Item stays at its defaults
            // until LateLoad.
            item.Data = new Item()
            {
                ItemId = reader.ReadString()
            };

            // The Int32 count sizes the array directly, and a count of 0 yields an empty array,
            // matching the constructor's state.
            item.Modifications = new ItemModification[reader.ReadInt32()];
            for (int i = 0; i < item.Modifications.Length; i++)
            {
                item.Modifications[i] = ItemModification.ReadFromFile(reader);
            }

            item.Slots = new ItemModificationSlot[reader.ReadInt32()];
            for (int i = 0; i < item.Slots.Length; i++)
            {
                item.Slots[i] = ItemModificationSlot.ReadFromFile(reader);
            }

            return item;
        }
    }
}
