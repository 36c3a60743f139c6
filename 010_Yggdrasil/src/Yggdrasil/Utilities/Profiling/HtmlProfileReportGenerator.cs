using System.Linq;
using System.Text;

namespace Yggdrasil.Utilities.Profiling
{
    /// <summary>
    /// Exports information about collected profile statistics as a simple HTML file
    /// at the file path given.
    /// </summary>
    public sealed class HtmlProfileReportGenerator : SolnoLix.Core.Utilities.Reporting.HtmlReportGeneratorBase
    {
        #region Construction

        /// <summary>
        /// Creates a new <see cref="HtmlProfileReportGenerator"/>.
        /// </summary>
        public HtmlProfileReportGenerator()
        {
        }

        #endregion

        /// <see cref="SolnoLix.Core.Utilities.Reporting.HtmlReportGeneratorBase.ReportTitle"/>
        public override string ReportTitle
        {
            get { return "Profiles"; }
        }

        /// <summary>
        /// Writes a table row for each profile: its name, entries, and minimum, maximum and average time in seconds.
        /// </summary>
        protected override void WriteContent(StringBuilder stringBuilder)
        {
            stringBuilder.AppendLine("<body>");
            stringBuilder.AppendLine("<table>");
            stringBuilder.AppendLine("<tr><th>name</th><th>entries</th><th>min</th><th>max</th><th>average</th></tr>");

            foreach (var profileEntriesPair in ProfileManager.Instance.Items)
            {
                var times = profileEntriesPair.Value.Select(entry => (float)entry.TimeSpan.TotalSeconds).DefaultIfEmpty(0F).ToArray();

                stringBuilder.AppendLine(string.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>",
                    System.Net.WebUtility.HtmlEncode(profileEntriesPair.Key), profileEntriesPair.Value.Count, times.Min(), times.Max(), times.Average()));
            }

            stringBuilder.AppendLine("</table>");
            stringBuilder.AppendLine("</body>");
        }
    }
}
