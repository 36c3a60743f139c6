namespace Scribe {
	/// <summary>
	/// Provides helper methods for validating script-related items (such as variable names.)
	/// </summary>
	internal static class Validator {
		/// <summary>
		/// Ensures that the supplied value adheres to command naming conventions.
		/// A valid command name supports [a-z], [A-Z], [0-9], . (period), and _ (underscore)
		/// </summary>
		/// <param name="name">The name of command to check.</param>
		/// <returns>True if the command name follows conventions, false otherwise.</returns>
		public static bool ValidateCommandName(string name) {
			// char.IsLetterOrDigit accepts non-ASCII letters and digits such as 'é'. A null name
			// throws.
			foreach(char c in name) {
				if(c != '_' && c != '.' && !char.IsLetterOrDigit(c))
					return false;
			}

			// An empty name has no characters to reject and passes.
			return true;
		}
	}
}
