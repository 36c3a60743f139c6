using System;
using System.Xml.Linq;

namespace SolnoLix.Core.Utilities.Reporting
{
	/// <summary>
	/// Base class that implements the logic necessary to generate XML reports.
	/// </summary>
	public abstract class XmlReportGeneratorBase : IXmlReportGenerator, IDisposable
	{
		/// <summary>
		/// When overriden in a derived class, generates the root element of the report.
		/// </summary>
		/// <returns>The root element.</returns>
		protected abstract XElement GenerateRoot();

		/// <summary>
		/// Gets the output format.
		/// </summary>
		/// 
		/// <value>The output format.</value>
		public string OutputFormat { get { return "xml"; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlReportGeneratorBase"/> class.
		/// </summary>
		protected XmlReportGeneratorBase()
		{
		}

		/// <summary>
		/// Generates the XML document.
		/// </summary>
		/// <returns></returns>
		public XDocument GenerateXmlDocument()
		{
			// GenerateRoot is called on every call, so each call builds a new document. The
			// encoding in the declaration only takes effect when the document is saved.
			return new XDocument(new XDeclaration("1.0", "utf-8", null), GenerateRoot());
		}

		/// <summary>
		/// Does nothing here; derived classes override it to release what they hold.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}
}
