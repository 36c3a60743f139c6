/*
 * Two script commands that check or convert a value's runtime type and store the result in a
 * virtual machine literal. Register builds the only instance and passes it to
 * Helper.RegisterTaggedMethods, which hooks up the methods tagged with ScriptCommand.
 */
using System;
using System.Text;

namespace Scribe.Packages
{
	public sealed class Type : PackageBase
	{
		#region Constructor

		/// <summary>
		/// Private, so instances come only from Register.
		/// </summary>
		private Type(VirtualMachine virtualMachine) : base(virtualMachine)
		{
		}

		#endregion
		
		#region ScriptCommand Declarations

		[ScriptCommand("Type.VariableIsType")]
		public void VariableIsType(string destinationLiteralName, object variable, DataType dataType)
		{
			switch (dataType)
			{
				case DataType.Null:
					{
						VirtualMachine.SetLiteral(destinationLiteralName, (variable == null));
						break;
					}
				
				// Only a boxed float counts as a Number here, so an int or double gives false.
				case DataType.Number:
					{
						VirtualMachine.SetLiteral(destinationLiteralName, (variable is float));
						break;
					}
				
				case DataType.Boolean:
					{
						VirtualMachine.SetLiteral(destinationLiteralName, (variable is bool));
						break;
					}

				case DataType.String:
					{
						VirtualMachine.SetLiteral(destinationLiteralName, (variable is string));
						break;
					}
				
				// A Literal test is always true, whatever the value.
				case DataType.Literal:
					{
						VirtualMachine.SetLiteral(destinationLiteralName, true);
						break;
					}
			}
		}

		[ScriptCommand("Type.Convert")]
		public void Convert(string destinationLiteralName, object variable, DataType targetDataType)
		{
			System.Type targetType = null;
			switch (targetDataType)
			{
				case DataType.Number:
					{
						targetType = typeof(float);
						break;
					}

				case DataType.Boolean:
					{
						targetType = typeof(bool);
						break;
					}

				case DataType.String:
					{
						targetType = typeof(string);
						break;
					}
				
				// A Literal target stores the value unchanged and returns before TypeConverter
				// runs.
				case DataType.Literal:
					{
						VirtualMachine.SetLiteral(destinationLiteralName, variable);
						return;
					}
				
				// Null, Operator and any other target type throw before any literal is written.
				default:
					{
						throw new ArgumentException(string.Format("Failed to set the variable {0}. Cannot convert to the type {1}.", destinationLiteralName, targetDataType), "targetDataType");
					}
			}

			VirtualMachine.SetLiteral(destinationLiteralName, TypeConverter.Convert(targetType, variable));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The new modifier hides the base Register method instead of overriding it.
		/// </summary>
		public static new void Register(VirtualMachine virtualMachine)
		{
			Type pckg = new Type(virtualMachine);
			Helper.RegisterTaggedMethods(pckg, virtualMachine);
		}

		#endregion
	}
}
