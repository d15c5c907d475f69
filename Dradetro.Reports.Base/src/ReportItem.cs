namespace Dradetro.Reports.Base
{
    /// <summary>
    /// Represents a report item in the report manager. 
    /// </summary>
    public class ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the ReportItem class.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="reportSelector">The selector of reports.</param>
        /// <param name="reportLabel">The label of the report to be shown in the ribbon group.</param>
        /// <param name="reportLayout">The report layout path.</param>
        public ReportItem(Report report, ReportSelector reportSelector, string reportLabel, string reportLayout)
        {
            // Layout is expected as a full path. ReadConfiguration passes the path already
            // resolved under the Layouts folder.
            this.Report = report;
            this.ReportSelector = reportSelector;
            this.ReportLayout = reportLayout;
            this.ReportLabel = reportLabel;
        }

        /// <summary>
        /// Gets or sets the Report.
        /// </summary>
        public Report Report { get; set; }

        /// <summary>
        /// Gets or sets the selector of reports.
        /// </summary>
        public ReportSelector ReportSelector { get; set; }

        /// <summary>
        /// Gets or sets the the report layout path.
        /// </summary>
        public string ReportLayout { get; set; }

        /// <summary>
        /// Gets or sets the label of the report to be shown in the ribbon group.
        /// </summary>
        public string ReportLabel { get; set; }

        /// <summary>
        /// Gets the report group.
        /// </summary>
        public string ReportGroupName { get { return this.Report.ReportGroupName; } }

        /// <summary>
        /// Gets or sets the label of the report group to be shown in the ribbon group.
        /// </summary>
        public string ReportGroupNameLabel { get; set; }

        /// <summary>
        /// Gets or sets the title of the tooltip.
        /// </summary>
        public string ReportToolTipTitle { get; set; }

        /// <summary>
        /// Gets or sets the description of the tooltip.
        /// </summary>
        public string ReportToolTipDescription { get; set; }
    }
}
