/*
 * Parses switches that begin with '/' or '-' into a dictionary keyed by lowercased name, and
 * ignores other arguments. Lookups lowercase the key too, so matching is case-insensitive.
 * GetNumber and GetBoolean go through GetString and return the default when the value is missing,
 * blank or does not parse.
 */
using System.Collections.Generic;

namespace SolnoLix.Core.Utilities
{
	public sealed class CommandLine
	{
		private Dictionary<string, string> arguments = null;
		public int ArgumentCount { get { return arguments.Count; } }

		public CommandLine(string[] arguments)
		{
			this.arguments = new Dictionary<string, string>();

			// Populate the parameters.
			for (int i = 0; i < arguments.Length; ++i)
			{
				var argument = arguments[i];

				// Identify potential argument.
				if (argument[0] == '/' || argument[0] == '-')
				{
					// Split argument into key:value.
					int index = argument.IndexOf(':');
					// With no colon, or a colon as the last character, all text after the prefix
					// becomes the key with an empty value; "-v:" gives key "v:". Otherwise
					// "/Out:File.txt" gives key "out" and value "File.txt" with its case kept. A
					// repeated key makes Add throw.
					if (index < 0 || index >= argument.Length - 1)
						this.arguments.Add(argument.Substring(1).ToLower(), string.Empty);
					else
						this.arguments.Add(argument.Substring(1, index - 1).ToLower(), argument.Substring(index + 1));
				}
			}
		}

		public bool ContainsKey(string key)
		{
			return arguments.ContainsKey(key.ToLower());
		}

		public string GetString(string key, string defaultValue = null)
		{
			var value = string.Empty;
			var result = arguments.TryGetValue(key.ToLower(), out value);
			return result ? value : defaultValue;
		}

		public int GetNumber(string key, int defaultValue)
		{
			var input = GetString(key, null);
			var value = 0;
			// A bare switch such as "-v" stores an empty value, so it returns defaultValue here.
			return (string.IsNullOrWhiteSpace(input) || !int.TryParse(input, out value)) ? defaultValue : value;
		}

		public bool GetBoolean(string key, bool defaultValue)
		{
			var input = GetString(key, null);
			var value = false;
			// bool.TryParse accepts "true" or "false" in any letter case, and anything else falls
			// back to the default.
			return (string.IsNullOrWhiteSpace(input) || !bool.TryParse(input, out value)) ? defaultValue : value;
		}
	}
}
