/*
 * A keyed collection of NamedObject items indexed by Name, with lookup, add-or-update, and a
 * count-prefixed binary form.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace Yggdrasil.Utilities
{
	public sealed class NamedObjectCollection : KeyedCollection<string, NamedObject>
	{
		protected override string GetKeyForItem(NamedObject item)
		{
			return item.Name;
		}

		public bool TryGetValue(string key, out NamedObject output)
		{
			// Scans the items in order and returns the first one whose Name matches.
			foreach (var item in Items)
			{
				if (item.Name == key)
				{
					output = item;
					return true;
				}
			}

			output = null;
			return false;
		}

		public void UpdateOrAddValue(string key, object value)
		{
			NamedObject output = null;

			// Adds an entry for a new key, then sets the value on either the new or the existing
			// entry.
			if (!TryGetValue(key, out output))
				Add(output = new NamedObject(key));

			output.Value = value;
		}

		public static void Serialize(BinaryWriter writer, NamedObjectCollection values)
		{
			writer.Write(values.Count);

			foreach (var value in values)
				NamedObject.Serialize(writer, value);
		}

		public static NamedObjectCollection Deserialize(BinaryReader reader)
		{
			var count = reader.ReadInt32();
			var retVal = new NamedObjectCollection();

			// Add throws ArgumentException if two stored items share a name.
			for (var i = 0; i < count; i++)
				retVal.Add(NamedObject.Deserialize(reader));

			return retVal;
		}
	}
}
