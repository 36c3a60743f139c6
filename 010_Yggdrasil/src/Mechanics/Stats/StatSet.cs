/*
 * Holds integer stat values keyed by integer id, writes them to and reads them from binary
 * streams, and merges sets into new ones without changing the inputs. Combining with a StatSet
 * adds values per key, and combining with a StatModifierSet runs each value through
 * Offset.CalculateTotalValue.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;

using Yggdrasil.Utilities;

namespace Yggdrasil.Mechanics.Stats
{
	public sealed class StatSet : IEnumerable<KeyValuePair<int, int>>
	{
		private Dictionary<int, int> statValues = new Dictionary<int, int>();

		/// <summary>
		/// Reading a key that was never set throws KeyNotFoundException; writing adds the key or
		/// overwrites its value.
		/// </summary>
		public int this[int key]
		{
			get
			{
				return statValues[key];
			}
			set
			{
				statValues[key] = value;
			}
		}

		public StatSet() { }

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<KeyValuePair<int, int>> GetEnumerator()
		{
			return statValues.GetEnumerator();
		}

		public void Serialize(BinaryWriter writer)
		{
			writer.Write(statValues.Count);
			foreach (var pair in statValues)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
		}

		public static StatSet Deserialize(BinaryReader reader)
		{
			var statSet = new StatSet();

			var count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				statSet[reader.ReadInt32()] = reader.ReadInt32();

			return statSet;
		}

		/// <summary>
		/// Keys missing from either side count as 0, so {1:10, 2:5} and {2:3, 3:4} give {1:10, 2:8,
		/// 3:4}.
		/// </summary>
		public static StatSet Combine(StatSet statSet1, StatSet statSet2)
		{
			var statSet = new StatSet();

			foreach (var pair in statSet1.statValues)
				statSet.statValues.Add(pair.Key, pair.Value);
			foreach (var pair in statSet2.statValues)
			{
				int val;
				if (!statSet.statValues.TryGetValue(pair.Key, out val))
					val = 0;

				statSet.statValues[pair.Key] = val + pair.Value;
			}

			return statSet;
		}

		public static StatSet Combine(StatSet statSet, StatModifierSet statModifierSet)
		{
			var combinedStatSet = new StatSet();

			foreach (var pair in statSet.statValues)
				combinedStatSet.statValues.Add(pair.Key, pair.Value);

			foreach (var modifierPair in statModifierSet)
			{
				int val;
				// A key absent from the stats starts from 0, and the result is cast to int.
				if (!combinedStatSet.statValues.TryGetValue(modifierPair.Key, out val))
					val = 0;

				combinedStatSet.statValues[modifierPair.Key] = (int)Offset.CalculateTotalValue(val, modifierPair.Value);
			}

			return combinedStatSet;
		}
	}
}
