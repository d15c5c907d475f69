using System.Windows;
using System.Windows.Controls;

using Dradetro.AddinFramework;
using Dradetro.Reports.Interface;

namespace Dradetro.Reports.Base
{
    /// <summary>
    /// Abstract base class for all added in inside the dradetro.Reports namespace.
    /// Provides functionality to generate single reports and lists of reports.
    /// </summary>
    public abstract class Report : Addin, IReport
    {
        /// <summary>
        /// Gets or sets a string specifiing the path to the image used to
        /// show the report in application button of the ribbon.
        /// </summary>
        public string ReportSmallImageSource { get; set; }

        /// <summary>
        /// Gets or sets a string specifiing the path to the image used to
        /// show the report in ribbon group.
        /// </summary>
        public string ReportLargeImageSource { get; set; }

        /// <summary>
        /// Get or sets the ReportLayoutConfig.
        /// </summary>
        public ReportLayoutConfig Config { get; set; }

        /// <summary>
        /// Gets or sets the report group name. In this way it is possible agreagate a number of reports into
        /// the same report group.
        /// </summary>
        public string ReportGroupName { get; set; }    

        /// <summary>
        /// Initializes a new instance of the Report abstract base class.
        /// </summary>
        /// <param name="name">The name of the Addin.</param>
        /// <param name="description">The description of the Addin.</param>
        /// <param name="addinNamespace">The namespace to which the Addin belongs to.</param>
        public Report(string name, string description, string addinNamespace)
            : base(name, description, addinNamespace)
        {
            // Each report gets its own layout config instance, so changes to one report's settings
            // never leak into another report. Callers can read Config right after construction
            // without a null check.
            Config = new ReportLayoutConfig();
        }

        /// <summary>
        /// Generate a report.
        /// </summary>
        /// <param name="input">The input object for the report.</param>
        /// <param name="reportLayoutPath">The report layout path.</param>
        /// <param name="title">The report title.</param>
        /// <param name="owner">The window used for child windows to be startup centered relative to..</param>  
        public abstract void GenerateReport(object input, string reportLayoutPath, string title, Window owner);
    }
}
