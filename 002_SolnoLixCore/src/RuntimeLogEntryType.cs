/*
 * Severity levels for log entries, with Information as the zero default.
 */
namespace SolnoLix.Core
{
	public enum RuntimeLogEntryType
	{
		Information = 0,
		Warning, Error
	}
}
