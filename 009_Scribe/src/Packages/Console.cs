using System;
using System.Linq;

namespace Scribe.Packages {
	/// <summary>
	/// Provides common methods for writing to and reading from the console.
	/// </summary>
	public sealed class Console : PackageBase {
		#region Constructors
		/// <summary>
		/// Initializes a new Console package with the provided virtual machine.
		/// </summary>
		/// <param name="virtualMachine"><see cref="Scribe.VirtualMachine"/> The VirtualMachine this package is attached to.</param>
		public Console(VirtualMachine virtualMachine)
			: base(virtualMachine) {
		}
		#endregion

		#region Commands
		/// <summary>
		/// Calls System.Console.Clear.
		/// Script definition: Console.Clear
		/// </summary>
		[ScriptCommand("Console.Clear")]
		public void Clear() {
			System.Console.Clear();
		}
		/// <summary>
		/// Calls System.Console.Write with the supplied values if any were supplied.
		/// Script definition: Console.Write
		/// </summary>
		/// <param name="values">The values to write to the console.</param>
		[ScriptCommand("Console.Write")]
		public void Write(params object[] values) {
			// Values are written back to back with no separator. A null value writes nothing, and
			// no values writes nothing.
			foreach(object value in values)
				System.Console.Write(value);
		}
		/// <summary>
		/// Calls System.Console.WriteLine after writing all the supplied values.
		/// Script definition: Console.WriteLine
		/// </summary>
		/// <param name="values">The values to write before the line break.</param>
		[ScriptCommand("Console.WriteLine")]
		public void WriteLine(params object[] values) {
			// With no values this writes just an empty line.
			foreach(object value in values)
				System.Console.Write(value);

			System.Console.WriteLine();
		}
		/// <summary>
		/// Calls System.Console.ReadKey and places the KeyChar in the supplied literal.
		/// Script definition: Console.ReadKeyChar 'destinationLiteralName' [True|False]
		/// </summary>
		/// <param name="destinationLiteralName">The name of the literal to store the KeyChar in.</param>
		/// <param name="intercept">True if the character should be intercepted, false otherwise. Defaulted to True.</param>
		[ScriptCommand("Console.ReadKeyChar")]
		public void ReadKeyChar(string destinationLiteralName = null, bool intercept = true) {
			// The key is read even without a destination, so the command can simply wait for a key
			// press. Intercept true keeps the key from being echoed.
			ConsoleKeyInfo info = System.Console.ReadKey(intercept);

			// A null or whitespace-only name means the key is discarded. The KeyChar is stored as
			// a string, not a char.
			if(!string.IsNullOrWhiteSpace(destinationLiteralName))
				this.VirtualMachine.SetLiteral(destinationLiteralName, info.KeyChar.ToString());
		}
		/// <summary>
		/// Calls System.Console.ReadKey and places the Key in the supplied literal.
		/// Script definition: Console.ReadKeyCode 'destinationLiteralName' [True|False]
		/// </summary>
		/// <param name="destinationLiteralName">The name of the literal to store the Key in.</param>
		/// <param name="intercept">True if the key press should be intercepted, false otherwise. Defaulted to True.</param>
		[ScriptCommand("Console.ReadKeyCode")]
		public void ReadKeyCode(string destinationLiteralName = null, bool intercept = true) {
			// The ConsoleKey enum value is stored, not its text.
			ConsoleKeyInfo info = System.Console.ReadKey(intercept);

			if(!string.IsNullOrWhiteSpace(destinationLiteralName))
				this.VirtualMachine.SetLiteral(destinationLiteralName, info.Key);
		}
		/// <summary>
		/// Calls System.Console.ReadLine and places value in the supplied literal.
		/// Script definition: Console.ReadLine 'destinationLiteralName'
		/// </summary>
		/// <param name="destinationLiteralName">The name of the literal to store the returned value in.</param>
		[ScriptCommand("Console.ReadLine")]
		public void ReadLine(string destinationLiteralName) {
			// ReadLine returns null at end of input, and that null is stored as is.
			string value = System.Console.ReadLine();
			this.VirtualMachine.SetLiteral(destinationLiteralName, value);
		}
		/// <summary>
		/// Assigns the console a new background color.
		/// Script definition: Console.SetBackgroundColor 'name'
		/// </summary>
		/// <param name="name">The name of the color to use.</param>
		[ScriptCommand("Console.SetBackgroundColor")]
		public void SetBackgroundColor(string name) {
			// Enum.Parse is case-sensitive and throws on an unknown name. A numeric string is also
			// accepted.
			ConsoleColor Color = (ConsoleColor)Enum.Parse(typeof(ConsoleColor), name);
			System.Console.BackgroundColor = Color;
		}
		/// <summary>
		/// Assigns the console a new text color.
		/// Script definition: Console.SetTextColor 'name'
		/// </summary>
		/// <param name="name">The name of the color to use.</param>
		[ScriptCommand("Console.SetTextColor")]
		public void SetTextColor(string name) {
			// Same parsing rules as SetBackgroundColor.
			ConsoleColor Color = (ConsoleColor)Enum.Parse(typeof(ConsoleColor), name);
			System.Console.ForegroundColor = Color;
		}
		#endregion

		/// <summary>
		/// Initializes the package and registers all custom commands on the supplied virtual machine.
		/// </summary>
		/// <param name="virtualMachine"><see cref="Scribe.VirtualMachine"/> The virtual machine to register the commands on.</param>
		public static void Register(VirtualMachine virtualMachine) {
			Console package = new Console(virtualMachine);
			Helper.RegisterTaggedMethods(package, virtualMachine);
		}
	}
}
