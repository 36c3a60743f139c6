using System;
using System.Collections.Generic;

namespace SolnoLix.Core
{
	/// <summary>
	/// Records messages logged while the program runs.
	/// </summary>
	public static class RuntimeLog
	{
		private static readonly List<RuntimeLogEntry> entries = new List<RuntimeLogEntry>();

		/// <summary>
		/// Gets the entries logged so far.
		/// </summary>
		public static RuntimeLogEntry[] Entries
		{
			get { lock (entries) return entries.ToArray(); }
		}

		/// <summary>
		/// Logs an information message.
		/// </summary>
		/// <param name="message">The message.</param>
		public static void LogInformation(String message)
		{
			lock (entries)
				entries.Add(new RuntimeLogEntry(RuntimeLogEntryType.Information, message, DateTime.Now, null));
		}
	}
}
