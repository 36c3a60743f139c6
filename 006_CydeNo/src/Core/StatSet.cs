/*
 * Holds four integer stats that can be copied and written or read as binary. SaveToFile, Serialize
 * and WriteToFile all write the same four Int32s in Strength, Intelligence, Dexterity, Endurance
 * order. Deserialize and ReadFromFile read them back in that order, which also matches
 * ContentHelper's StatSet format.
 */
namespace CydeNo.Core
{
    using System;
    using System.IO;

    public sealed class StatSet : ICloneable
    {
        public int Strength { get; set; }
        public int Intelligence { get; set; }
        public int Dexterity { get; set; }
        public int Endurance { get; set; }

        /// <summary>
        /// The explicit interface version returns the typed Clone boxed as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public void SaveToFile(BinaryWriter writer)
        {
            writer.Write(Strength);
            writer.Write(Intelligence);
            writer.Write(Dexterity);
            writer.Write(Endurance);
        }

        public StatSet Clone()
        {
            // All fields are ints, so the copy shares nothing with the original.
            return new StatSet { Strength = Strength, Intelligence = Intelligence, Dexterity = Dexterity, Endurance = Endurance };
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Strength);
            writer.Write(Intelligence);
            writer.Write(Dexterity);
            writer.Write(Endurance);
        }

        public void WriteToFile(BinaryWriter writer)
        {
            Serialize(writer);
        }

        public static StatSet Deserialize(BinaryReader reader)
        {
            // Object initializer assignments run in textual order, so the four reads happen in the
            // same order the writers use.
            return new StatSet { Strength = reader.ReadInt32(), Intelligence = reader.ReadInt32(), Dexterity = reader.ReadInt32(), Endurance = reader.ReadInt32() };
        }

        public static StatSet ReadFromFile(BinaryReader reader)
        {
            return Deserialize(reader);
        }
    }
}
