using System;
using System.Collections.Generic;
using System.Linq;

namespace Scribe.Packages {
	/// <summary>
	/// Provides script commands for working with fixed-size arrays and lists.
	/// </summary>
	public sealed class Array : PackageBase {
		#region Constructors
		/// <summary>
		/// Initializes a new Array package and attaches it to the supplied VirtualMachine.
		/// </summary>
		/// <param name="virtualMachine"><see cref="Scribe.VirtualMachine"/> The VirtualMachine this package is attached to.</param>
		public Array(VirtualMachine virtualMachine)
			: base(virtualMachine) {
		}
		#endregion

		#region Commands
		/// <summary>
		/// Creates a new array (or resizable list) with the given size and fills it with the supplied values.
		/// Script definition: Array.Create 'destinationLiteralName' size canResize [arg1 ... arg? up to 'size']
		/// </summary>
		/// <param name="destinationLiteralName">The name of the literal to store the array in.</param>
		/// <param name="size">The size (or initial capacity for a list) of the array.</param>
		/// <param name="canResize">Pass true if the array is dynamic and can grow and shrink. Otherwise pass false.</param>
		/// <param name="values">The values to fill the array with.</param>
		[ScriptCommand("Array.Create")]
		public void Create(string destinationLiteralName, int size, bool canResize, params object[] values) {
			// For a list, size is only the initial capacity. The count equals the number of values
			// supplied and may exceed size.
			if(canResize) {
				List<object> list = new List<object>(size);

				foreach(object value in values)
					list.Add(value);

				this.VirtualMachine.SetLiteral(destinationLiteralName, list);
			} else {
				// Slots past the supplied values stay null: size 3 with one value gives [v, null,
				// null]. More values than size throws IndexOutOfRangeException.
				object[] array = new object[size];

				for(int i = 0; i < values.Length; i++)
					array[i] = values[i];

				this.VirtualMachine.SetLiteral(destinationLiteralName, array);
			}
		}
		/// <summary>
		/// Places the value contained by the array at the supplied index into the supplied literal.
		/// Script definition: Array.GetValue 'destinationLiteralName' 'arrayValue' '#'
		/// </summary>
		/// <param name="destinationLiteralName">The name to assign to the new literal.</param>
		/// <param name="array">The array to retrieve the value from.</param>
		/// <param name="index">The index of the value to retrieve.</param>
		[ScriptCommand("Array.GetValue")]
		public void GetValue(string destinationLiteralName, object array, int index) {
			// Only System.Array and List<object> are accepted; other list types throw. An
			// out-of-range index throws from the underlying collection.
			if(array is System.Array)
				this.VirtualMachine.SetLiteral(destinationLiteralName, ((System.Array)array).GetValue(index));
			else if(array is List<object>)
				this.VirtualMachine.SetLiteral(destinationLiteralName, ((List<object>)array)[index]);
			else
				throw new ArgumentException(string.Format("Could not assign value to {0}. The supplied variable is not an array or list.", destinationLiteralName), "array");
		}
		/// <summary>
		/// Assigns the supplied array at the specified index the specified value.
		/// Script definition: Array.SetValue 'array' '#' 'newValue'
		/// </summary>
		/// <param name="array">The array to assign the new value.</param>
		/// <param name="index">The index to assign the new value at.</param>
		/// <param name="newValue">The value to assign the array index to.</param>
		[ScriptCommand("Array.SetValue")]
		public void SetValue(object array, int index, object newValue) {
			// Same accepted types as GetValue. Assigning does not grow a list, so the index must
			// be below Count.
			if(array is System.Array)
				((System.Array)array).SetValue(newValue, index);
			else if(array is List<object>)
				((List<object>)array)[index] = newValue;
			else
				throw new ArgumentException(string.Format("Could not assign value to {0}. The supplied variable is not an array or list.", index), "array");
		}
		/// <summary>
		/// Adds a value to the end of the supplied array
		/// Script definition: Array.AddValue 'array' 'newValue'
		/// </summary>
		/// <param name="array">The array to get the new value.</param>
		/// <param name="newValue">The value to assign to the array.</param>
		[ScriptCommand("Array.AddValue")]
		public void AddValue(object array, object newValue) {
			// Only lists can grow. A fixed array is rejected here instead of being resized.
			if(array is List<object>)
				((List<object>)array).Add(newValue);
			else
				throw new ArgumentException("Could not add value as the supplied variable is not a list.", "array");
		}
		/// <summary>
		/// Fills the array with the specified value.
		/// Script definition: Array.Fill 'array' 'value'
		/// </summary>
		/// <param name="array">The array to fill.</param>
		/// <param name="value">The value to fill the array with.</param>
		[ScriptCommand("Array.Fill")]
		public void Fill(object array, object value) {
			// Filling never changes the length. An empty list stays empty because only existing
			// slots are overwritten.
			if(array is System.Array) {
				System.Array arr = (System.Array)array;

				for(int i = 0; i < arr.Length; i++)
					arr.SetValue(value, i);
			} else if(array is List<object>) {
				List<object> arr = (List<object>)array;

				for(int i = 0; i < arr.Count; i++)
					arr[i] = value;
			} else
				throw new ArgumentException("Failed to fill the array as the supplied variable is not an array or a list.", "array");
		}
		/// <summary>
		/// Clears the array.
		/// Script definition: Array.Clear 'array'
		/// In the case of a dynamic length array, all values are removed and count is set to zero.
		/// In the case of a fixed length array, all items in the array are set to Null.
		/// </summary>
		/// <param name="array">The array to clear.</param>
		[ScriptCommand("Array.Clear")]
		public void Clear(object array) {
			// A list drops to zero count, while a fixed array keeps its length with every slot set
			// to null.
			if(array is List<object>) {
				List<object> list = array as List<object>;
				list.Clear();
			} else if(array is System.Array) {
				System.Array arr = (System.Array)array;

				for(int i = 0; i < arr.Length; i++)
					arr.SetValue(null, i);
			} else
				throw new ArgumentException("Failed to clear the array as the supplied variable is not an array or a list.", "array");
		}
		/// <summary>
		/// Removes a value at the specified index of the array.
		/// Script definition: Array.Remove 'array' '#'
		/// </summary>
		/// <param name="array">The array to remove the value from.</param>
		/// <param name="index">The index of the value to remove. Defaulted to the last value in the array.</param>
		[ScriptCommand("Array.Remove")]
		public void RemoveValue(object array, int index = -1) {
			// Index -1 removes the last item. On an empty list that becomes RemoveAt(-1) and
			// throws ArgumentOutOfRangeException. Fixed arrays are rejected.
			if(array is List<object>) {
				List<object> list = (List<object>)array;

				if(index == -1)
					list.RemoveAt(list.Count - 1);
				else
					list.RemoveAt(index);
			} else
				throw new ArgumentException("Could not add value as the supplied variable is not a list.", "array");
		}
		/// <summary>
		/// Counts the length of the supplied array or list.
		/// Script definition: Array.Count 'destinationLiteralName' 'array'
		/// </summary>
		/// <param name="destinationLiteralName">The name of the literal to store the count in.</param>
		/// <param name="array">The array or list to count.</param>
		[ScriptCommand("Array.Count")]
		public void Count(string destinationLiteralName, object array) {
			// The count is stored as an int literal.
			if(array is System.Array)
				this.VirtualMachine.SetLiteral(destinationLiteralName, ((System.Array)array).Length);
			else if(array is List<object>)
				this.VirtualMachine.SetLiteral(destinationLiteralName, ((List<object>)array).Count);
			else
				throw new ArgumentException("Could not count array as the supplied variable is not an array or a list.", "array");
		}
		#endregion

		/// <summary>
		/// Initializes the package and registers all custom commands on the supplied virtual machine.
		/// </summary>
		/// <param name="virtualMachine"><see cref="Scribe.VirtualMachine"/> The virtual machine to register the commands on.</param>
		public static void Register(VirtualMachine virtualMachine) {
			// Each call builds a fresh package instance bound to the supplied machine.
			Array package = new Array(virtualMachine);
			Helper.RegisterTaggedMethods(package, virtualMachine);
		}
	}
}
