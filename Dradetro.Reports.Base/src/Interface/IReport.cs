using System.Windows;

namespace Dradetro.Reports.Interface
{
    /// <summary>
    /// A report add-in: builds a report from an input object and shows it.
    /// Implemented by Dradetro.Reports.Base.Report.
    /// </summary>
    public interface IReport
    {
        /// <summary>
        /// Generate a report.
        /// </summary>
        /// <param name="input">The input object for the report.</param>
        /// <param name="reportLayoutPath">The report layout path.</param>
        /// <param name="title">The report title.</param>
        /// <param name="owner">The window used for child windows to be startup centered relative to.</param>
        void GenerateReport(object input, string reportLayoutPath, string title, Window owner);
    }
}
