/*
 * Disposable report generator that builds its report as an XDocument.
 */
using System;
using System.Xml.Linq;

namespace SolnoLix.Core.Utilities.Reporting
{
	public interface IXmlReportGenerator : IDisposable
	{
		string OutputFormat { get; }
		XDocument GenerateXmlDocument();
	}
}
