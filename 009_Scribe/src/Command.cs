using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Scribe {
	/// <summary>
	/// Represents a method that can be called from within the script.
	/// </summary>
	public sealed class Command {
		private MethodInfo methodInfo;
		private object instance;

		/// <summary>
		/// Creates a new script command.
		/// </summary>
		public Command(MethodInfo methodInfo, object instance) {
			this.methodInfo = methodInfo;
			this.instance = instance;
		}

		private bool IsParamsArray(ParameterInfo paramInfo) {
			return paramInfo.GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;
		}
		private bool IsNumeric(ParameterInfo paramInfo, object value) {
			try {
				Type t = paramInfo.ParameterType;

				// Only the listed integral types and char qualify for the numeric fallback.
				if((t == typeof(sbyte) || t == typeof(byte)) ||
				   (t == typeof(uint) || t == typeof(ushort)) ||
				   (t == typeof(int) || t == typeof(long)) ||
				   (t == typeof(ulong) || t == typeof(char))) {
					Convert.ToDouble(value);
					return true;
				}
			} finally { }

			return false;
		}
		/// <summary>
		/// A null value is accepted only when TypeConverter turns it into null for the parameter
		/// type.
		/// </summary>
		private bool IsTypeCorrect(ParameterInfo paramInfo, object value) {
			// If the supplied value is null do a special type check to ensure the parameter can be null.
			if(value == null)
				return TypeConverter.Convert(paramInfo.ParameterType, value) == null;
			else {
				// Check to see if value's type and paramInfo's type are the same.
				bool isAssignable = paramInfo.ParameterType.IsAssignableFrom(value.GetType());

				// If the types are not the same try to do a numeric check to see if one is a number type.
				if(isAssignable || (!isAssignable && IsNumeric(paramInfo, value)))
					return true;

				return false;
			}
		}
		/// <summary>
		/// Calls this method with the supplied parameters.
		/// </summary>
		/// <param name="parameters">The set of parameters to pass to the method.</param>
		/// <param name="debugState"><see cref="Scribe.DebugState"/> The debug state of the script (active file and column information.)</param>
		public void Call(object[] parameters, DebugState debugState) {
			ArrayList resolvedParameters = new ArrayList();
			List<int> outParams = new List<int>();
			int index = 0;
			ParameterInfo[] args = methodInfo.GetParameters();
			// On success, resolvedParameters holds exactly one entry per declared parameter, in
			// order, while index counts the supplied values consumed.
			bool success = true;

			// Loop through all the parameters defined on this method and check to see if the
			// values passed are appropriate. If so add them to the list. If not, bail.
			foreach(ParameterInfo param in args) {
				// If this is an out param then skip it as we have not received it yet.
				if(param.IsIn == false && param.IsOut)
					outParams.Add(resolvedParameters.Add(null));
				else if(index >= args.Length || index >= parameters.Length) {
					// This scenario is common when method overloads are used to hide
					// optional parameters. For this reason we need to add a placeholder to
					// the resolved parameters list and let it use its default value when
					// the call goes through.
					if(param.IsOptional)
						resolvedParameters.Add(param.DefaultValue);
					else if(Attribute.IsDefined(param, typeof(ParamArrayAttribute)))
						resolvedParameters.Add(Array.CreateInstance(param.ParameterType.GetElementType(), 0));
					else {
						// A required parameter with no value left stops resolution, and the
						// ArgumentException below reports it.
						success = false;
						break;
					}
				}
				// Handle the case where this is a parameter array (i.e. params object[] values.)
				else if(IsParamsArray(param)) {
					// Create an array to house the extra parameters.
					Type elementType = param.ParameterType.GetElementType();
					// The params array takes every remaining value. With 5 values and the array
					// starting at index 2 it holds 3, each converted to the element type.
					Array array = Array.CreateInstance(elementType, parameters.Length - index);
					int i;

					// Set the index to the starting position of the parameter array and use
					// that index to index into the resolved parameters while adding all
					// values from parameters.
					for(i = index; i < parameters.Length; i++)
						array.SetValue(TypeConverter.Convert(elementType, parameters[i]), i - index);

					// Add the array to resolved parameters.
					resolvedParameters.Add(array);

					// Move the index past all values consumed by the parameter array.
					index = i;
				} else if(IsTypeCorrect(param, parameters[index])) {
					resolvedParameters.Add(TypeConverter.Convert(param.ParameterType, parameters[index]));

					if(param.ParameterType.IsByRef)
						outParams.Add(index);

					// index only advances when a supplied value is used. If the type check fails
					// on an optional parameter, its default is taken and the same value is offered
					// to the next parameter.
					index++;
				} else if(param.IsOptional)
					resolvedParameters.Add(param.DefaultValue);
				else {
					success = false;
					break;
				}
			}

			// If 'index' is less than the number of parameters supplied then we had some left
			// over, we also got some number of missing values before we were able to call the
			// method. This is an error condition and the method should not be called.
			if(index < parameters.Length || !success)
				throw new ArgumentException(debugState.DebugMessage("Invalid number of parameters supplied. {0} is expecting {1} parameter(s), but {2} were supplied.", methodInfo.Name, args.Length, parameters.Length));

			// The return value is discarded. Invoke wraps exceptions from the target in
			// TargetInvocationException; rethrowing InnerException hands callers the script
			// method's own exception, with its stack trace restarted here.
			try {
				methodInfo.Invoke(instance, resolvedParameters.ToArray());
			} catch(TargetInvocationException tie) {
				throw tie.InnerException;
			}
		}
	}
}
