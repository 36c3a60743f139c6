using System;
using System.Text;

namespace SolnoLix.Core.Utilities.Reporting
{
	/// <summary>
	/// Base class that implements the logic necessary to generate HTML reports.
	/// </summary>
	public abstract class HtmlReportGeneratorBase : IHtmlReportGenerator, IDisposable
	{
		/// <summary>
		/// When overriden in a derived class, gets the title shown on the web-browser.
		/// </summary>
		public abstract string ReportTitle { get; }

		/// <summary>
		/// When overriden in a derived class, writes the body of the report.
		/// </summary>
		/// <param name="stringBuilder"></param>
		protected abstract void WriteContent(StringBuilder stringBuilder);

		/// <summary>
		/// Gets the output format.
		/// </summary>
		/// 
		/// <value>The output format.</value>
		public string OutputFormat { get { return "html"; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlReportGeneratorBase"/> class.
		/// </summary>
		protected HtmlReportGeneratorBase()
		{
		}

		/// <summary>
		/// Writes the style.
		/// </summary>
		protected virtual void WriteStyle(StringBuilder stringBuilder)
		{
			// WriteStyle output lands inside the style element opened by GenerateHtmlDocument, so
			// overrides must emit plain CSS only.
			stringBuilder.AppendLine("body\r\n{\r\n\tfont-family: 'verdana';\r\n\tfont-size: 14px;\r\n}");

			stringBuilder.AppendLine("legend\r\n{\r\n\tfont-size: 24px;\r\n\tfont-weight: bold;\r\n\tborder-style: solid;\r\n\tborder-width-bottom: 1px;\r\n\tborder-color: black;\r\n}");
		}

		/// <summary>
		/// Writes the head section.
		/// </summary>
		/// <param name="stringBuilder">The string builder.</param>
		protected virtual void WriteHeadSection(StringBuilder stringBuilder)
		{
			// ReportTitle is inserted as-is; any markup characters in it must already be escaped.
			stringBuilder.AppendLine(String.Format("<title>{0}</title>", ReportTitle));
		}

		/// <summary>
		/// Generates the HTML document.
		/// </summary>
		/// <returns></returns>
		public string GenerateHtmlDocument()
		{
			StringBuilder stringBuilder = new StringBuilder();

			stringBuilder.AppendLine("<!DOCTYPE HTML>");
			stringBuilder.AppendLine("<html>");
			stringBuilder.AppendLine("<head>");

			// The head section is written before the style block, and both are written before the
			// head element closes.
			WriteHeadSection(stringBuilder);

			stringBuilder.AppendLine("<style>");

			WriteStyle(stringBuilder);

			stringBuilder.AppendLine("</style>");
			stringBuilder.AppendLine("</head>");

			// No body element is emitted here, so WriteContent overrides must write their own body
			// tags.
			WriteContent(stringBuilder);

			stringBuilder.AppendLine("</html>");

			return stringBuilder.ToString();
		}

		/// <summary>
		/// This does nothing by default; derived generators override it to release their own
		/// resources.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}
}
