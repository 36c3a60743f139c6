/*
 * Disposable report generator that returns an HTML document as a string.
 */
using System;

namespace SolnoLix.Core.Utilities.Reporting
{
	public interface IHtmlReportGenerator : IDisposable
	{
		string OutputFormat { get; }
		string GenerateHtmlDocument();
	}
}
