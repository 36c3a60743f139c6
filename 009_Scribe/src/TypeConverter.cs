using System;
using System.Collections.Generic;
using System.Linq;

namespace Scribe {
	/// <summary>
	/// Maps each destination type to a function that converts any object into it. Types are keyed
	/// by their runtime type handle as a 64-bit number.
	/// </summary>
	internal static class TypeConverter {
		/// <summary>
		/// A set of registered type converter functions.
		/// </summary>
		private static Dictionary<long, Func<object, object>> converters = null;

		/// <summary>
		/// The static constructor runs before any member is used, so the built-in converters are
		/// always registered before Convert can look one up.
		/// </summary>
		static TypeConverter() {
			converters = new Dictionary<long, Func<object, object>>();
			// Any value already is an object, so this converter returns its input unchanged.
			RegisterConverter(typeof(object), obj => obj);
			RegisterConverter(typeof(Int16), obj => System.Convert.ToInt16(obj));
			RegisterConverter(typeof(Int32), obj => System.Convert.ToInt32(obj));
			RegisterConverter(typeof(Int64), obj => System.Convert.ToInt64(obj));
			RegisterConverter(typeof(float), obj => System.Convert.ToSingle(obj));
			RegisterConverter(typeof(double), obj => System.Convert.ToDouble(obj));
			RegisterConverter(typeof(decimal), obj => System.Convert.ToDecimal(obj));
			RegisterConverter(typeof(string), obj => System.Convert.ToString(obj));
			RegisterConverter(typeof(bool), obj => ToBoolean(obj));
		}

		/// <summary>
		/// This method differs from C#'s Convert.ToBoolean(Object) function in that it is much more lenient,
		/// while the standard version does not accept string values other than true/false.
		/// </summary>
		private static bool ToBoolean(object obj) {
			if(obj == null)
				return false;
			else {
				if(obj is string) {
					string str = (string)obj;

					if(string.IsNullOrWhiteSpace(str))
						return false;

					// These words match case-sensitively. "True" falls through to
					// Convert.ToBoolean, which accepts it. "YES" also falls through, and there it
					// throws a FormatException.
					if(str == "true" || str == "yes" || str == "on")
						return true;
					else if(str == "false" || str == "no" || str == "off")
						return false;

					int value;

					// Any integer string other than zero counts as true, so "2" and "-1" both give
					// true.
					if(int.TryParse(str, out value))
						return value == 0 ? false : true;
				}

				// Non-string values, and strings not matched above, go to the standard conversion.
				return System.Convert.ToBoolean(obj);
			}
		}

		/// <summary>
		/// Returns the given object as the supplied destination type, if a converter is registered that supports the destination type.
		/// </summary>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <param name="value">The value to convert.</param>
		/// <returns>The object converted to the destination type.</returns>
		// The type being converted to.
		// The value we are converting to destType, value can be null.
		public static object Convert(Type destinationType, object value) {
			// Nullable<T> is a value type, so it only gets a null through the GetUnderlyingType
			// test.
			if(value == null) {
				// If we can accept a null value return null otherwise throw an error.
				if(destinationType.IsClass || !destinationType.IsValueType || Nullable.GetUnderlyingType(destinationType) != null)
					return null;
				else
					throw new ArgumentException(string.Format("Cannot convert null to the type {0} as it is not nullable.", destinationType.Name));
			}

			// Comparing handles, not names, means only the exact runtime type skips conversion. A
			// derived type still goes through the converter.
			long destType = destinationType.TypeHandle.Value.ToInt64();
			long valueType = value.GetType().TypeHandle.Value.ToInt64();
			Func<object, object> converter;

			// There is no need to convert a value to its current type, return as-is.
			if(valueType == destType)
				return value;

			// Try to look up the converter in the dictionary and see if it exists. If so, execute it returning the value.
			// Otherwise, there is no converter available to perform the requested conversion, return null.
			if(!converters.TryGetValue(destType, out converter))
				return null;
			else
				return converter(value);
		}

		/// <summary>
		/// Registers a new converter for the specified destination type with the type converter.
		/// </summary>
		// The destination type the registered converter supports.
		// The type of converter to register.
		public static void RegisterConverter(Type destinationType, Func<object, object> converter) {
			// Registering a type again replaces the earlier converter, so built-in ones can be
			// overridden.
			converters[destinationType.TypeHandle.Value.ToInt64()] = converter;
		}
	}
}
