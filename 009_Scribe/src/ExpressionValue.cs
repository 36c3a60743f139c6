using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Scribe
{
	/// <summary>
	/// Holds a value as text together with its DataType. Every cast parses ParsedValue again; the
	/// result is not cached.
	/// </summary>
	public sealed class ExpressionValue
	{
		#region Private Fields

		/// <summary>
		/// Empty ExpressionValue array.
		/// </summary>
		private static ExpressionValue[] emptyArray = new ExpressionValue[0];

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the DataType enumeration for this ExpressionValue object.
		/// </summary>
		public DataType DataType { get; set; }
		
		/// <summary>
		/// Gets or sets the value held by this ExpressionValue object.
		/// </summary>
		public string ParsedValue { get; set; }

		/// <summary>
		/// Gets an ExpressionValue with no data (DataType = None, ParsedValue = empty string).
		/// </summary>
		public static ExpressionValue Empty
		{
			get
			{
				// Returns a new instance on each call, because both properties have public setters
				// and a shared instance could be altered.
				return new ExpressionValue(DataType.None, string.Empty);
			}
		}
		
		/// <summary>
		/// Gets an empty ExpressionValue array.
		/// </summary>
		public static ExpressionValue[] EmptyArray
		{
			get
			{
				return emptyArray;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new ExpressionValue object with the parameters specified.
		/// </summary>
		/// <param name="dataType">The DataType enumeration for the parsedValue parameter.</param>
		/// <param name="parsedValue">A string value corresponding to the DataType enumeration specified.</param>
		public ExpressionValue(DataType dataType, string parsedValue)
		{
			DataType = dataType;
			ParsedValue = parsedValue;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Casts the current value to the specified target type using a boolean as the source type.
		/// </summary>
		/// <param name="targetType">The type to cast to.</param>
		/// <returns>A new object holding the result of the cast operation. Null if the targetType parameter is 'Null'.</returns>
		private object CastBoolTo(VirtualMachine virtualMachine, DataType targetType)
		{
			switch (targetType)
			{
				case DataType.Boolean:
				case DataType.Literal:
					{
						return (bool)this;
					}
				case DataType.Number:
					{
						// Yields a double here, whereas number and string sources yield float.
						return ((bool)this) ? 1.0 : 0.0;
					}
				case DataType.String:
					{
						return ((bool)this).ToString();
					}
			}

			// Targets not listed above, including Null, Operator and None, throw here.
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Casts the current value to the specified target type using a number as the source type.
		/// </summary>
		/// <param name="targetType">The type to cast to.</param>
		/// <returns>A new object holding the result of the cast operation. Null if the targetType parameter is 'Null'.</returns>
		private object CastNumberTo(VirtualMachine virtualMachine, DataType targetType)
		{
			switch (targetType)
			{
				case DataType.Boolean:
					{
						// Goes through the int cast, which truncates, so 0.5 becomes false. A
						// string "0.5" cast further below becomes true.
						return (((int)this == 0) ? false : true);
					}
				case DataType.Number:
				case DataType.Literal:
					{
						return (float)this;
					}
				case DataType.String:
					{
						// Formatting here and parsing with float.TryParse both follow the current
						// culture.
						return ((float)this).ToString();
					}
			}

			throw new NotImplementedException();
		}

		/// <summary>
		/// Casts the current value to the specified target type using a string as the source type.
		/// </summary>
		/// <param name="targetType">The type to cast to.</param>
		/// <returns>A new object holding the result of the cast operation. Null if the targetType parameter is 'Null'.</returns>
		private object CastStringTo(VirtualMachine virtualMachine, DataType targetType)
		{
			switch (targetType)
			{
				case DataType.Boolean:
					{
						// Empty or whitespace text is false. The lower-cased copy is used for the
						// bool parse and the original for the number parse, where any nonzero
						// number is true: "2" gives true and "0" gives false.
						string normalized = ParsedValue.ToLower();
						
						if (string.IsNullOrWhiteSpace(normalized))
						{
							return false;
						}
						
						bool boolResult = false;
						if (bool.TryParse(normalized, out boolResult))
						{
							return boolResult;
						}
						
						float floatResult = 0.0f;
						if (float.TryParse(ParsedValue, out floatResult))
						{
							return (floatResult != 0.0f);
						}

						throw new CastFailureException(DataType.Boolean, ParsedValue);
					}
				case DataType.Number:
					{
						float floatResult = 0.0f;
						if (float.TryParse(ParsedValue, out floatResult))
						{
							return floatResult;
						}

						throw new CastFailureException(DataType.Number, ParsedValue);
					}
				case DataType.String:
				case DataType.Literal:
					{
						return ParsedValue;
					}
			}

			throw new System.NotImplementedException();
		}
		
		/// <summary>
		/// Casts the current value to the specified target type using a literal as the source type.
		/// </summary>
		/// <param name="targetType">The type to cast to.</param>
		/// <returns>A new object holding the result of the cast operation. Null if the targetType parameter is 'Null'.</returns>
		private object CastLiteralTo(VirtualMachine virtualMachine, DataType targetType, Dictionary<string, object> localLiterals)
		{
			// Local literals shadow virtual machine literals by name, even when the local entry
			// holds null.
			object literalValue = null;

			if ((localLiterals != null) && localLiterals.ContainsKey(ParsedValue))
			{
				literalValue = localLiterals[ParsedValue];
			}
			else
			{
				literalValue = virtualMachine.GetLiteral(ParsedValue);
			}

			switch (targetType)
			{
				case DataType.Boolean:
					{
						if (literalValue is bool)
						{
							return (bool)literalValue;
						}

						else if (literalValue is int)
						{
							return (((int)literalValue == 0) ? false : true);
						}

						else if (literalValue is float)
						{
							// Truncates like the int case, so 0.9 gives false while 1.2 gives
							// true.
							return (((int)(float)literalValue == 0) ? false : true);
						}

						else if (literalValue is double)
						{
							return (((int)(double)literalValue == 0) ? false : true);
						}

						else if (literalValue is string)
						{
							// Text follows the same rules as a String source: blank is false, then
							// bool is tried, then a nonzero number is true.
							string literalAsString = ((string)literalValue).ToLower();
							if (string.IsNullOrWhiteSpace(literalAsString))
							{
								return false;
							}

							bool boolResult = false;
							if (bool.TryParse(literalAsString, out boolResult))
							{
								return boolResult;
							}

							float floatResult = 0.0f;
							if (float.TryParse(literalAsString, out floatResult))
							{
								return (floatResult != 0.0f);
							}
						}

						// Null and any other object type end up here. The message reports the
						// literal name, not its value.
						throw new CastFailureException(DataType.Boolean, ParsedValue);
					}
				case DataType.Number:
					{
						if (literalValue is bool)
						{
							return ((bool)literalValue == false) ? 0.0f : 1.0f;
						}

						else if (literalValue is int)
						{
							return (float)(int)literalValue;
						}

						else if (literalValue is float)
						{
							return (float)literalValue;
						}

						else if (literalValue is double)
						{
							return (float)(double)literalValue;
						}
						
						else if (literalValue is string)
						{							
							string literalAsString = (string)literalValue;
							
							float floatResult = 0.0f;
							if (float.TryParse(literalAsString, out floatResult))
							{
								return floatResult;
							}
						}

						throw new CastFailureException(DataType.Number, ParsedValue);
					}
				case DataType.String:
					{
						// A null literal is rendered as "<null>", the same text
						// CastFailureException uses.
						if (literalValue == null)
						{
							return "<null>";
						}

						else
						{
							return literalValue.ToString();
						}
					}
				case DataType.Literal:
					{
						// Returns the stored object unconverted; it may be null.
						return literalValue;
					}
			}

			throw new System.NotImplementedException();
		}
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Casts the current value to the specified target type.
		/// </summary>
		/// <param name="targetType">The type to cast to.</param>
		/// <returns>A new object holding the result of the cast operation. Null if the targetType parameter is 'Null'.</returns>
		public object Cast(VirtualMachine virtualMachine, DataType targetType, Dictionary<string, object> localLiterals)
		{
			// Dispatches on the source type. None and any other source not listed reach the
			// ArgumentException at the end.
			switch (DataType)
			{
				case DataType.Null:
					{
						if (targetType == DataType.Null)
						{
							return null;
						}
					
						else
						{
							throw new InvalidOperationException("You cannot cast a null value to another type.");
						}
					}

				case DataType.Operator:
					{
						if (targetType == DataType.String)
						{
							return ParsedValue;
						}

						else if ((targetType == DataType.Number) || (targetType == DataType.Operator))
						{
							// Number and Operator targets both yield the parsed operator rather
							// than its text.
							return ArithmeticOperationHelper.Parse(ParsedValue, DebugState.Blank);
						}

						else
						{
							throw new InvalidOperationException("You cannot cast an operator to anything other than a string or an integer.");
						}
					}
				
				case DataType.Boolean:
					{
						return CastBoolTo(virtualMachine, targetType);
					}
					
				case DataType.Number:
					{
						return CastNumberTo(virtualMachine, targetType);
					}

				case DataType.String:
					{
						return CastStringTo(virtualMachine, targetType);
					}

				case DataType.Literal:
					{
						return CastLiteralTo(virtualMachine, targetType, localLiterals);
					}
			}
			
			throw new ArgumentException(string.Format("{0} is not a valid target data type.", targetType));
		}

		/// <summary>
		/// Checks to see if the value contained in this expression is null (DataType.Null).
		/// </summary>
		/// <returns>True if DataType is null, otherwise false.</returns>
		public bool IsNull(VirtualMachine virtualMachine)
		{
			switch (DataType)
			{
				case DataType.Null:
					{
						return true;
					}

				case DataType.Boolean:
				case DataType.Number:
				case DataType.String:
					{
						return false;
					}

				case DataType.Literal:
					{
						// Checks only the virtual machine's literals; the local literals that Cast
						// consults are not used here. Operator and None sources throw below.
						return (virtualMachine.GetLiteral(ParsedValue) == null);
					}
			}

			throw new NotImplementedException();
		}

		#endregion

		#region Operator Overloads

		/// <summary>
		/// Casts the current value contained in lvalue (left) to its corresponding boolean value.
		/// If the DataType of lvalue is not DataType.Bool, has a value of null or cannot be parsed by bool.TryParse, a CastingException is thrown.
		/// </summary>
		/// <param name="parameter">The ExpressionValue containing the value to be casted to a bool.</param>
		/// <returns>A boolean containing the casted value if successful, otherwise an exception is thrown.</returns>
		public static explicit operator bool(ExpressionValue parameter)
		{
			// Requires DataType Boolean exactly, so a String holding "true" throws
			// ExplicitCastException. A Boolean with null or unparsable text throws
			// CastFailureException.
			if (parameter.DataType != DataType.Boolean)
			{
				throw new ExplicitCastException(parameter.DataType, DataType.Boolean, parameter.ParsedValue);
			}
			
			if (parameter.ParsedValue != null)
			{
				bool boolValue = false;
				if (bool.TryParse(parameter.ParsedValue, out boolValue))
				{
					return boolValue;
				}
			}
			
			throw new CastFailureException(DataType.Boolean, parameter.ParsedValue);
		}
		
		/// <summary>
		/// Casts the current value contained in lvalue (left) to its corresponding 32 bit float value.
		/// If the DataType of lvalue is not DataType.Number, has a value of null or cannot be parsed by float.TryParse, a CastingException is thrown.
		/// </summary>
		/// <param name="parameter">The ExpressionValue containing the value to be casted to a float.</param>
		/// <returns>A float containing the casted value if successful, otherwise an exception is thrown.</returns>
		public static explicit operator float(ExpressionValue parameter)
		{
			if (parameter.DataType != DataType.Number)
			{
				throw new ExplicitCastException(parameter.DataType, DataType.Number, parameter.ParsedValue);
			}
			
			if (parameter.ParsedValue != null)
			{
				float floatValue = 0.0f;
				if (float.TryParse(parameter.ParsedValue, out floatValue))
				{
					return floatValue;
				}
			}
			
			throw new CastFailureException(DataType.Number, parameter.ParsedValue);
		}

		/// <summary>
		/// Casts the current value contained in lvalue (left) to its corresponding 64 bit double value.
		/// If the DataType of lvalue is not DataType.Number, has a value of null or cannot be parsed by float.TryParse, a CastingException is thrown.
		/// </summary>
		/// <param name="parameter">The ExpressionValue containing the value to be casted to a double.</param>
		/// <returns>A double containing the casted value if successful, otherwise an exception is thrown.</returns>
		public static explicit operator double(ExpressionValue parameter)
		{
			// Goes through float, so precision is float's: "0.1" yields about 0.10000000149, not
			// 0.1.
			return (float)parameter;
		}
		
		public static explicit operator int(ExpressionValue parameter)
		{
			// Truncates toward zero: "2.7" gives 2 and "-2.7" gives -2.
			return (int)(float)parameter;
		}

		/// <summary>
		/// Casts the current value contained in lvalue (left) to its corresponding string value.
		/// If the DataType of lvalue is not DataType.String or has a value of null, a CastingException is thrown.
		/// </summary>
		/// <param name="parameter">The ExpressionValue containing the value to be casted to a string.</param>
		/// <returns>A string containing the casted value if successful, otherwise an exception is thrown.</returns>
		public static explicit operator string(ExpressionValue parameter)
		{
			// Testing if the operation is legal in this case: there is different conditions for every type
			if (parameter.DataType != DataType.String)
			{
				throw new ExplicitCastException(parameter.DataType, DataType.String, parameter.ParsedValue);
			}
			
			// Practice operation with the specific conditions for the type:
			if (parameter.ParsedValue != null)
			{
				return parameter.ParsedValue;
			}
			
			throw new CastFailureException(DataType.String, parameter.ParsedValue);
		}
		
		#endregion
		
		#region Static Methods

		/// <summary>
		/// Creates a new ExpressionValue object from the given parameters.
		/// </summary>
		/// <param name="parsedValue">The value to be parsed into an ExpressionValue object.</param>
		/// <returns>An ExpressionValue object representing the value passed to the method.</returns>
		public static ExpressionValue Create(string parsedValue)
		{
			// Ignore empty values or 'null'
			if (string.IsNullOrWhiteSpace(parsedValue) || (parsedValue == "null"))
			{
				// The match is case-sensitive, so "NULL" is not a Null value and ends up as a
				// String.
				return new ExpressionValue(DataType.Null, null);
			}
			
			// Determine if the value is an operator.
			ArithmeticOperator operatorType;
			// Checked before quotes and numbers, so text that parses as an operator always becomes
			// an Operator.
			if (ArithmeticOperationHelper.TryParse(parsedValue, out operatorType))
			{
				return new ExpressionValue(DataType.Operator, parsedValue);
			}
			
			// See if the parsed value is a string. Strings are always expressed with double quotes
			// and should be inclusive (you can achieve embedded double quotes by using single quotes).
			if (((parsedValue.First() == '"') && (parsedValue.Last() == '"')) ||
				((parsedValue.First() == '\'') && (parsedValue.Last() == '\'')))
			{
				// Drops the enclosing quotes, so 'a b' becomes a b. Text that opens with one quote
				// kind and closes with the other is not stripped.
				return new ExpressionValue(DataType.String, parsedValue.Substring(1, parsedValue.Length - 2));
			}

			else if (parsedValue.First() == '@')
			{
				// The @ prefix marks a literal name; "@x" stores x.
				return new ExpressionValue(DataType.Literal, parsedValue.Substring(1));
			}

			else
			{
				bool boolResult;
				// Bool is tried before number, and the original text is kept, so "True" stays
				// "True" and is parsed again on each cast.
				if (bool.TryParse(parsedValue, out boolResult))
				{
					return new ExpressionValue(DataType.Boolean, parsedValue);
				}

				float floatResult;
				if (float.TryParse(parsedValue, out floatResult))
				{
					return new ExpressionValue(DataType.Number, parsedValue);
				}
				
				else
				{
					// Unquoted text that is neither a bool nor a number becomes a String, such as
					// abc.
					return new ExpressionValue(DataType.String, parsedValue);
				}
			}
		}
		
		/// <summary>
		/// Casts an array of ExpressionValue objects to their respective target types.
		/// </summary>
		/// <param name="values">The ExpressionValue objects to cast.</param>
		/// <returns>C# objects of their respective ScriptType.</returns>
		public static object[] DefaultCast(VirtualMachine virtualMachine, ExpressionValue[] values, Dictionary<string, object> localLiterals)
		{
			List<object> result = new List<object>(values.Length);
			
			foreach (ExpressionValue cur in values)
			{
				// Each value is cast to its own DataType, so literals resolve to their stored
				// objects and Null values to null. Output order matches input.
				result.Add(cur.Cast(virtualMachine, cur.DataType, localLiterals));
			}
			
			return result.ToArray();
		}
		
		/// <summary>
		/// Reads the data for an ExpressionValue from a BinaryReader and creates a new ExpressionValue object from it.
		/// </summary>
		/// <param name="reader">The BinaryReader containing the data to be read.</param>
		/// <returns>An ExpressionValue object containing the data read from a BinaryReader.</returns>
		public static ExpressionValue Read(BinaryReader reader)
		{
			// Reads the type as an Int32 and then the text, so the writer must use that order.
			// ReadString never returns null, so a Null value read back holds a string.
			return new ExpressionValue((DataType)reader.ReadInt32(), reader.ReadString());
		}

		/// <summary>
		/// Parses one or more values contained in a string into 0 or more ExpressionValue objects.
		/// </summary>
		/// <param name="input">The string value to parse.</param>
		/// <returns>An array of ExpressionValue objects coresponding to the values parsed from the input parameter.</returns>
		public static ExpressionValue[] Parse(string input)
		{
			// Trim leading and trailing white space
			input = input.Trim();
			
			// Create a generic list for storing our result
			List<ExpressionValue> result = new List<ExpressionValue>(10);
			
			// quoteCharacter is '\0' outside quotes and the opening quote otherwise. Inside a
			// quoted run the other quote kind is plain text. Quote characters stay in current so
			// that Create can recognise strings.
			string current = string.Empty;
			char quoteCharacter = '\0';
			
			// For the input 1, "a b" @x this yields Number 1, String a b and Literal x.
			for (int index = 0; index < input.Length; ++index)
			{
				// Get the current character
				char ch = input[index];
				
				// Check if this character is a quote or a single quote, then toggle the quote character accordingly
				if (ch == '\"')
				{
					// If the quote character is already a double quote, mark it as ended (\0).
					// Otherwise if quoteCharacter == '\0', mark it has having begun
					if (quoteCharacter == '\"')
					{
						quoteCharacter = '\0';
					}
					
					else if (quoteCharacter == '\0')
					{
						quoteCharacter = '\"';
					}
				}
				
				else if (ch == '\'')
				{
					// If the quote character is already a single quote, mark it as ended (\0).
					// Otherwise if quoteCharacter == '\0', mark it has having begun
					if (quoteCharacter == '\'')
					{
						quoteCharacter = '\0';
					}
					
					else if (quoteCharacter == '\0')
					{
						quoteCharacter = '\'';
					}
				}
				
				// A new line character ends the values. Outside a string, '//' starts a comment
				// and the rest of the line is ignored.
				if ((ch == '\n') || ((ch == '/') && (index < (input.Length - 2)) && (input[index + 1] == '/') && (quoteCharacter == '\0')))
				{
					// A newline stops parsing even inside an open quote; "//" stops it only
					// outside quotes.
					break;
				}
				
				// If we run into a comma or a space outside a string, the current value is complete
				if (((ch == ',') || (ch == ' ')) && (quoteCharacter == '\0'))
				{
					// Repeated separators add nothing, so "1,,2" gives two values.
					if (!string.IsNullOrWhiteSpace(current))
					{
						result.Add(Create(current));
					}

					current = string.Empty;
					quoteCharacter = '\0';
				}

				else
				{
					current += ch;
				}
			}
			
			// Check to see if there is still more value left to be processed
			if (!string.IsNullOrWhiteSpace(current))
			{
				// Flushes the last token. An unclosed quote such as "abc keeps its quote and
				// becomes a String.
				result.Add(Create(current));
			}
			
			return result.ToArray();
		}

		#endregion

		public override string ToString()
		{
			// Prints ParsedValue before DataType, for example "1.5:Number".
			return string.Format("{1}:{0}", DataType, ParsedValue);
		}
	}
}
