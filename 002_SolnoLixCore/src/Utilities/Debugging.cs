using System;
using System.Collections.Generic;
using System.Linq;

namespace SolnoLix.Core.Utilities
{
	/// <summary>
	/// Provides argument-validation features.
	/// </summary>
	public static class Debugging
	{
		/// <summary>
		/// Throws the specified exception if the condition is <code>true</code>.
		/// </summary>
		/// <param name="condition">The condition; if <code>false</code>, no exception is thrown.</param>
		/// <param name="exception">The exception.</param>
		public static void ThrowIfTrue<TException>(bool condition, TException exception)
			where TException : Exception
		{
			// The exception object is built by the caller before this call, even when the
			// condition is false.
			if (condition) throw exception;
		}

		/// <summary>
		/// Throws the specified exception if the condition is <code>false</code>.
		/// </summary>
		/// <param name="condition">The condition; if <code>true</code>, no exception is thrown.</param>
		/// <param name="exception">The exception.</param>
		public static void ThrowIfFalse<TException>(bool condition, TException exception)
			where TException : Exception
		{
			if (!condition) throw exception;
		}

		/// <summary>
		/// Throws an exception if the supplied value is null, using the supplied message and variable name.
		/// </summary>
		/// <typeparam name="T">The type of value being validated.</typeparam>
		/// <param name="value">The value being validated.</param>
		/// <param name="message">The message used in the exception, if thrown.</param>
		/// <param name="variableName">The name of the variable; optional when a message is supplied, but helpful for debugging.</param>
		public static void ThrowIfReferenceNull<T>(T value, string message, string variableName = null)
			where T : class
		{
			// ReferenceEquals compares references only. The variant without a name throws a plain
			// Exception; with a name it throws ArgumentException(message, name).
			if (ReferenceEquals(value, null))
			{
				if (variableName == null)
					throw new Exception(message);
				else
					throw new ArgumentException(message, variableName);
			}
		}

		/// <summary>
		/// Throws an exception if the supplied value is null, using the supplied message and variable name.
		/// </summary>
		/// <typeparam name="T">The type of value being validated.</typeparam>
		/// <param name="value">The value being validated.</param>
		/// <param name="message">The message used in the exception, if thrown.</param>
		/// <param name="variableName">The name of the variable; optional when a message is supplied, but helpful for debugging.</param>
		public static void ThrowIfNull<T>(T value, string message, string variableName = null)
			where T : class
		{
			// Unlike ThrowIfReferenceNull, this throws ArgumentNullException, whose constructor
			// takes the name first and the message second.
			if (value == null)
			{
				if (variableName == null)
					throw new Exception(message);
				else
					throw new ArgumentNullException(variableName, message);
			}
		}

		/// <summary>
		/// Throws an error if the index is less than the inclusive minimum or greater than the inclusive maximum.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="inclusiveMinimum">The inclusive minimum.</param>
		/// <param name="inclusiveMaximum">The inclusive maximum.</param>
		/// <param name="variableName">Name of the variable; omit to throw a general exception.</param>
		public static void ThrowIfOutOfRange(int index, int inclusiveMinimum, int inclusiveMaximum, string variableName = null)
		{
			// Both bounds are inclusive. For example, a range of [0, 9] accepts 0 and 9 but
			// rejects 10.
			if ((index < inclusiveMinimum) || (index > inclusiveMaximum))
			{
				if (variableName == null)
					throw new Exception("The supplied value " + index + " is out of the range [" + inclusiveMinimum + ", " + inclusiveMaximum + "].");
				else
					throw new ArgumentOutOfRangeException(variableName, "The supplied value " + index + " is out of the range [" + inclusiveMinimum + ", " + inclusiveMaximum + "].");
			}
		}

		/// <summary>
		/// Throws an error if the index is less than the inclusive minimum or greater than the inclusive maximum.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="inclusiveMinimum">The inclusive minimum.</param>
		/// <param name="inclusiveMaximum">The inclusive maximum.</param>
		/// <param name="variableName">Name of the variable; omit to throw a general exception.</param>
		public static void ThrowIfOutOfRange(float index, float inclusiveMinimum, float inclusiveMaximum, string variableName = null)
		{
			// Every comparison with NaN is false, so a NaN index passes this check.
			if ((index < inclusiveMinimum) || (index > inclusiveMaximum))
			{
				if (variableName == null)
					throw new Exception("The supplied value " + index + " is out of the range [" + inclusiveMinimum + ", " + inclusiveMaximum + "].");
				else
					throw new ArgumentOutOfRangeException(variableName, "The supplied value " + index + " is out of the range [" + inclusiveMinimum + ", " + inclusiveMaximum + "].");
			}
		}

		/// <summary>
		/// Throws an <see cref="System.ArgumentOutOfRangeException"/> if the supplied index is not in range for the given collection.
		/// </summary>
		/// <typeparam name="T">The type of the collection elements.</typeparam>
		/// <param name="index">The index to validate.</param>
		/// <param name="collection">The collection against which the index is to be validated.</param>
		/// <param name="variableName">Optionally, the name of the variable being validated for debugging purposes.</param>
		public static void ThrowIfOutOfRange<T>(int index, IEnumerable<T> collection, string variableName = null)
		{
			// Count() may enumerate the whole sequence. An empty collection gives the range [0,
			// -1], so every index throws.
			ThrowIfOutOfRange(index, 0, collection.Count() - 1, variableName);
		}

		/// <summary>
		/// Throws an <see cref="System.ArgumentException"/> with a message about the supplied invalid value.
		/// </summary>
		/// <typeparam name="T">The type of the supplied value.</typeparam>
		/// <param name="value">The invalid value.</param>
		/// <param name="variableName">Optionally, the name of the variable being validated for debugging purposes.</param>
		public static void ThrowInvalidValue<T>(T value, string variableName = null)
		{
			// This always throws, so callers still need a return statement after the call to
			// satisfy the compiler.
			if (variableName == null)
				throw new Exception(value + " is not a valid " + typeof(T).Name + " value.");
			else
				throw new ArgumentException(value + " is not a valid " + typeof(T).Name + " value.", variableName);
		}

		/// <summary>
		/// Throws an <see cref="System.ArgumentException"/> if the collection is null or empty.
		/// </summary>
		/// <typeparam name="T">The type of the collection elements.</typeparam>
		/// <param name="collection">The collection to validate.</param>
		/// <param name="variableName">Optionally, the name of the variable being validated for debugging purposes.</param>
		public static void ThrowIfNullOrEmpty<T>(IEnumerable<T> collection, string variableName = null)
		{
			// Null is tested first so that Count() is never called on a null collection.
			if ((collection == null) || (collection.Count() == 0))
			{
				if (variableName == null)
					throw new Exception("The supplied collection is null or empty.");
				else
					throw new ArgumentException("The supplied collection is null or empty.", variableName);
			}
		}

		/// <summary>
		/// Throws a <see cref="System.NotImplementedException"></see>.
		/// </summary>
		public static void ThrowNotImplemented()
		{
			throw new NotImplementedException("This feature has not been implemented yet.");
		}
	}
}
