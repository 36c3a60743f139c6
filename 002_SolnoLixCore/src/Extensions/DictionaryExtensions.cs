using System;
using System.Collections.Generic;
using System.Reflection;

namespace SolnoLix.Core.Extensions
{
	/// <summary>
	/// Provides additional features for <see cref="Dictionary{TKey, TValue}"/>.
	/// </summary>
	public static class DictionaryExtensions
	{
		/// <summary>
		/// Converts the <see cref="Dictionary{TKey, TValue}"/> instance into an
		/// object whose public members are set from the dictionary's entries.
		/// </summary>
		public static TOutput ToObject<TOutput>(this Dictionary<string, object> target)
		{
			// TOutput needs a public parameterless constructor, since CreateInstance below uses it
			// and has no arguments to pass.
			Type type = typeof(TOutput);

			// Initialize an instance of the new TOutput object using default constructor.
			object output = Activator.CreateInstance(type);

			// Keys are matched case-sensitively against TOutput's public members, with properties
			// taking priority over fields of the same name.
			foreach (var kvp in target)
			{
				// Determine if a public property exists; otherwise, use the public field.
				var property = type.GetProperty(kvp.Key);
				if (property == null)
				{
					// A key that names neither a public property nor a public field leaves field
					// null, so SetValue throws here.
					var field = type.GetField(kvp.Key);
					field.SetValue(output, kvp.Value);
				}
				else
				{
					property.SetValue(output, kvp.Value, null);
				}
			}

			return (TOutput) output;
		}
	}
}
