/*
 * Provides static binary serializers for stat sets, stat modifiers, item modifications and item
 * instances, plus readers for rectangles, optional rectangles and enums from XNA content. Each
 * Serialize overload pairs with a Deserialize method that reads the same fields in the same order.
 * Larger values are built by calling the smaller overloads. Item instances are rebuilt by loading
 * their item data through a ContentManager, using the stored item id passed through EnsurePrefixed
 * with "Data/".
 */
namespace CydeNo.Utilities
{
    using SolnoLix.Core.Extensions;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using CydeNo.Core;
    using System;
    using System.IO;

    public static class ContentHelper
    {
        // Methods
        public static void Serialize(BinaryWriter writer, StatSet stats)
        {
            writer.Write(stats.Strength);
            writer.Write(stats.Intelligence);
            writer.Write(stats.Dexterity);
            writer.Write(stats.Endurance);
        }

        public static StatSet DeserializeStatSet(BinaryReader reader)
        {
            return new StatSet { Strength = reader.ReadInt32(), Intelligence = reader.ReadInt32(), Dexterity = reader.ReadInt32(), Endurance = reader.ReadInt32() };
        }

        public static void Serialize(BinaryWriter writer, StatModifier modifier)
        {
            // The modifier type is written as its Int32 value, followed by Value; the reader reads
            // both back as Int32s.
            writer.Write((int)modifier.ModifierType);
            writer.Write(modifier.Value);
        }

        public static StatModifier DeserializeStatModifier(BinaryReader reader)
        {
            // Casting an int to an enum does not check that the value is defined, so unknown type
            // numbers pass through unchanged.
            return new StatModifier { ModifierType = (StatModifierType)reader.ReadInt32(), Value = reader.ReadInt32() };
        }

        public static void Serialize(BinaryWriter writer, StatModifierSet modifiers)
        {
            // Written in Strength, Intelligence, Dexterity, Endurance order, which
            // DeserializeStatModifierSet must match.
            Serialize(writer, modifiers.Strength);
            Serialize(writer, modifiers.Intelligence);
            Serialize(writer, modifiers.Dexterity);
            Serialize(writer, modifiers.Endurance);
        }

        public static StatModifierSet DeserializeStatModifierSet(BinaryReader reader)
        {
            return new StatModifierSet
            {
                Strength = DeserializeStatModifier(reader),
                Intelligence = DeserializeStatModifier(reader),
                Dexterity = DeserializeStatModifier(reader),
                Endurance = DeserializeStatModifier(reader)
            };
        }

        public static void Serialize(BinaryWriter writer, ItemModification modification)
        {
            // Only EffectId, EffectValue and StatModifiers are written. AttackModifier and
            // DefenseModifier are not stored, so DeserializeItemModification leaves them null.
            writer.Write(modification.EffectId);
            writer.Write(modification.EffectValue);
            Serialize(writer, modification.StatModifiers);
        }

        public static ItemModification DeserializeItemModification(BinaryReader reader)
        {
            return new ItemModification
            {
                EffectId = reader.ReadString(),
                EffectValue = reader.ReadInt32(),
                StatModifiers = DeserializeStatModifierSet(reader)
            };
        }

        public static void Serialize(BinaryWriter writer, ItemInstance item)
        {
            // The layout is the item id, slot count, one entry per slot, then the modification
            // count and each modification. An empty slot is a single false; a filled slot is true,
            // the slot item's id and its modification. For example, two slots with the second
            // empty and one modification give: id, 2, true, slotId, mod, false, 1, mod.
            writer.Write(item.Data.ItemId);
            writer.Write(item.Slots.Length);
            foreach (ItemModificationSlot slot in item.Slots)
            {
                if (slot != null)
                {
                    writer.Write(true);
                    writer.Write(slot.Data.ItemId);
                    Serialize(writer, slot.Modification);
                }
                else
                    writer.Write(false);
            }
            writer.Write(item.Modifications.Length);
            foreach (ItemModification modification in item.Modifications)
                Serialize(writer, modification);
        }

        public static ItemInstance DeserializeItemInstance(BinaryReader reader, ContentManager content)
        {
            ItemInstance instance = new ItemInstance
            {
                Data = content.Load<Item>(reader.ReadString().EnsurePrefixed("Data/", false))
            };
            // The array is sized from the stream, and entries flagged false stay null by default.
            instance.Slots = new ItemModificationSlot[reader.ReadInt32()];
            for (int i = 0; i < instance.Slots.Length; i++)
            {
                if (reader.ReadBoolean())
                {
                    instance.Slots[i] = new ItemModificationSlot
                    {
                        Data = content.Load<Item>(reader.ReadString().EnsurePrefixed("Data/", false)),
                        Modification = DeserializeItemModification(reader)
                    };
                }
            }

            // The count is read only after every slot entry has been consumed, matching the
            // writer's order.
            instance.Modifications = new ItemModification[reader.ReadInt32()];
            for (int i = 0; i < instance.Modifications.Length; i++)
            {
                instance.Modifications[i] = DeserializeItemModification(reader);
            }

            return instance;
        }

        public static Rectangle ReadRectangle(ContentReader reader)
        {
            // Arguments are evaluated left to right, so the four Int32s are read as X, Y, Width
            // and Height.
            return new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
        }

        public static Rectangle? ReadNullableRectangle(ContentReader reader, Rectangle? defaultValue = null)
        {
            // A false flag means no rectangle follows, and the caller's default (null unless
            // given) is returned.
            if (!reader.ReadBoolean())
                return defaultValue;
            return new Rectangle?(ReadRectangle(reader));
        }

        public static TEnum ReadEnum<TEnum>(ContentReader reader, TEnum defaultValue)
        {
            string str = reader.ReadString();
            // An empty or whitespace string gives defaultValue. Otherwise Enum.Parse matches names
            // case-insensitively and throws ArgumentException for an unknown name or when TEnum is
            // not an enum.
            if (!string.IsNullOrWhiteSpace(str))
                return (TEnum)Enum.Parse(typeof(TEnum), str, true);
            return defaultValue;
        }
    }
}
