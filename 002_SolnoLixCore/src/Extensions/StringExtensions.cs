using System;

namespace SolnoLix.Core.Extensions
{
	/// <summary>
	/// Extensions for <see cref="String"/>.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Ensures that the value starts with the prefix, prepending it if it does not.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="prefix">The prefix (e.g. "Textures/").</param>
		/// <param name="ignoreCase">Whether an existing prefix is recognised regardless of case.</param>
		/// <returns>The value, prefixed.</returns>
		public static string EnsurePrefixed(this string value, string prefix, bool ignoreCase = true)
		{
			if (value.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				return value;

			return prefix + value;
		}
	}
}
