/*
 * Stat modifier made of a modifier type and an integer amount. It is compared field by field and
 * stored in binary as two ints.
 */
using System;
using System.IO;

namespace CydeNo.Core
{
	public sealed class StatModifier
	{
		#region <Properties>

		public StatModifierType ModifierType { get; set; }
		public int Value { get; set; }
		#endregion

		#region <Constructors>

		public StatModifier() {}

		public StatModifier(StatModifierType modifierType, int value)
		{
			ModifierType = modifierType;
			Value = value;
		}
		#endregion

		#region <Methods>

		/// <summary>
		/// Returns true only when both the type and the value match. A null argument gives false.
		/// </summary>
		public bool Equals(StatModifier other)
		{
			if (other == null)
			{
				return false;
			}
			if (ModifierType.CompareTo(other.ModifierType) == 0)
			{
				return Value.CompareTo(other.Value) == 0;
			}
			return false;
		}

		public void WriteToFile(BinaryWriter writer)
		{
			writer.Write((int)ModifierType);
			writer.Write(Value);
		}

		public static StatModifier ReadFromFile(BinaryReader reader)
		{
			// Arguments are evaluated left to right, so the type int is read before the value, the
			// same order WriteToFile uses.
			return new StatModifier((StatModifierType)reader.ReadInt32(), reader.ReadInt32());
		}
		#endregion
	}
}
