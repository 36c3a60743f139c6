/*
 * Groups the strength, intelligence, dexterity and endurance modifiers, and clones, compares and
 * serializes them as one unit by delegating each to StatModifier. The binary layout is these four
 * modifiers in that fixed order, two ints each, so WriteToFile and ReadFromFile must keep the same
 * order.
 */
using System;
using System.IO;

namespace CydeNo.Core
{
	public sealed class StatModifierSet : ICloneable
	{
		#region <Properties>

		public StatModifier Strength { get; set; }
		public StatModifier Intelligence { get; set; }
		public StatModifier Dexterity { get; set; }
		public StatModifier Endurance { get; set; }
		#endregion

		#region <Constructors>

		public StatModifierSet() {}
		#endregion

		#region <Methods>

		/// <summary>
		/// The explicit ICloneable implementation forwards to the typed Clone, so callers that use
		/// the typed method get a StatModifierSet without a cast.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}

		public StatModifierSet Clone()
		{
			// Each modifier is rebuilt, so the copy shares no StatModifier objects with the
			// original. All four properties must be non-null, or a NullReferenceException is
			// thrown.
			return new StatModifierSet
			{
				Strength = new StatModifier(Strength.ModifierType, Strength.Value),
				Intelligence = new StatModifier(Intelligence.ModifierType, Intelligence.Value),
				Dexterity = new StatModifier(Dexterity.ModifierType, Dexterity.Value),
				Endurance = new StatModifier(Endurance.ModifierType, Endurance.Value)
			};
		}

		public bool Equals(StatModifierSet other)
		{
			if (other == null)
			{
				return false;
			}
			// Relies on StatModifier.Equals for each pair. A null modifier on this side throws,
			// while a null on the other side only yields false.
			return Strength.Equals(other.Strength) &&
				Intelligence.Equals(other.Intelligence) &&
				Dexterity.Equals(other.Dexterity) &&
				Endurance.Equals(other.Endurance);
		}

		public void WriteToFile(BinaryWriter writer)
		{
			Strength.WriteToFile(writer);
			Intelligence.WriteToFile(writer);
			Dexterity.WriteToFile(writer);
			Endurance.WriteToFile(writer);
		}

		public static StatModifierSet ReadFromFile(BinaryReader reader)
		{
			return new StatModifierSet
			{
				Strength = StatModifier.ReadFromFile(reader),
				Intelligence = StatModifier.ReadFromFile(reader),
				Dexterity = StatModifier.ReadFromFile(reader),
				Endurance = StatModifier.ReadFromFile(reader)
			};
		}
		#endregion
	}
}
