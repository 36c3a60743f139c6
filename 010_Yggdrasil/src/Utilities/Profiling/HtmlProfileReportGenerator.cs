namespace Yggdrasil.Utilities.Profiling
{
    /// <summary>
    /// Exports information about collected profile statistics as a simple HTML file
    /// at the file path given.
    /// </summary>
    public sealed class HtmlProfileReportGenerator
    {
        #region Construction

        /// <summary>
        /// Creates a new <see cref="HtmlProfileReportGenerator"/>.
        /// </summary>
        public HtmlProfileReportGenerator()
        {
        }

        #endregion
    }
}
