/*
 * Holds what one item modification applies: a set of stat modifiers, separate attack and defense
 * modifiers, and an effect id with its value. WriteToFile and ReadFromFile store these in one
 * fixed binary order, so the reader must consume fields exactly as the writer emits them.
 */
namespace CydeNo.Core
{
    using System;
    using System.IO;

    public sealed class ItemModification
    {
        public StatModifierSet StatModifiers { get; set; }
        public StatModifier AttackModifier { get; set; }
        public StatModifier DefenseModifier { get; set; }

        public string EffectId { get; set; }
        public int EffectValue { get; set; }

        public bool Equals(ItemModification other)
        {
            if (other == null)
                return false;

            // All five parts must match. EffectId uses string.CompareTo, which is a
            // culture-sensitive comparison rather than an ordinal one.
            return
                this.StatModifiers.Equals(other.StatModifiers) &&
                this.AttackModifier.Equals(other.AttackModifier) &&
                this.DefenseModifier.Equals(other.DefenseModifier) &&
                this.EffectId.CompareTo(other.EffectId) == 0 &&
                this.EffectValue.CompareTo(other.EffectValue) == 0;
        }

        /// <summary>
        /// The order is the stat set, attack modifier, defense modifier, length-prefixed EffectId,
        /// then EffectValue as an Int32. This layout differs from
        /// ContentHelper.Serialize(ItemModification), which writes only the effect fields and the
        /// stat set, so the two formats cannot be read with each other's reader.
        /// </summary>
        public void WriteToFile(BinaryWriter writer)
        {
            this.StatModifiers.WriteToFile(writer);
            this.AttackModifier.WriteToFile(writer);
            this.DefenseModifier.WriteToFile(writer);
            writer.Write(this.EffectId);
            writer.Write(this.EffectValue);
        }

        public static ItemModification ReadFromFile(BinaryReader reader)
        {
            return new ItemModification()
            {
                StatModifiers = StatModifierSet.ReadFromFile(reader),
                AttackModifier = StatModifier.ReadFromFile(reader),
                DefenseModifier = StatModifier.ReadFromFile(reader),
                EffectId = reader.ReadString(),
                EffectValue = reader.ReadInt32()
            };
        }

    }
}
