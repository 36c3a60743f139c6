using System;

namespace Scribe {
	/// <summary>
	/// Used to identify a method as a script command.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
	public sealed class ScriptCommandAttribute : Attribute {
		/// <summary>
		/// The name of the command in the script.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Initializes a new script command.
		/// </summary>
		/// <param name="name">The name of the command in the script.</param>
		public ScriptCommandAttribute(string name) {
			// AllowMultiple lets one method be exposed under several command names. Inherited
			// false means overriding methods are not tagged.
			this.Name = name;
		}
	}
}
