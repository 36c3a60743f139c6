/*
 * Keyed collection of recipes, indexed by Id. Its binary round trip stores only the count and each
 * recipe's Id.
 */
using System.Collections.ObjectModel;
using System.IO;
using Yggdrasil.Core;
using Yggdrasil.UI;

namespace CydeNo.Core
{
	public sealed class RecipeCollection : KeyedCollection<string, Recipe>
	{
		#region <Constructors>

		public RecipeCollection() {}
		#endregion

		#region <Methods>

		protected override string GetKeyForItem(Recipe item)
		{
			return item.Id;
		}

		public bool TryGetValue(string key, out Recipe output)
		{
			// Contains is checked first because the indexer throws KeyNotFoundException for a
			// missing key. In that case output is null and the method returns false.
			output = Contains(key) ? this[key] : null;
			return output != null;
		}

		public void WriteToFile(BinaryWriter writer)
		{
			writer.Write(Count);
			foreach (var item in this)
			{
				writer.Write(item.Id);
			}
		}

		public static RecipeCollection ReadFromFile(BinaryReader reader)
		{
			RecipeCollection recipeCollection = new RecipeCollection();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// Recipes read here carry only their Id. Add throws on a repeated Id, because
				// KeyedCollection keys must be unique.
				recipeCollection.Add(new Recipe
				{
					Id = reader.ReadString(),
				});
			}
			return recipeCollection;
		}
		#endregion
	}
}
