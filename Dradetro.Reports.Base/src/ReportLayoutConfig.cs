using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Dradetro.Reports.Base
{
    /// <summary>
    /// Represents the Print Layout of the report.
    /// </summary>
    public class ReportLayoutConfig
    {
        /// <summary>
        /// These two settings are not set anywhere in this file. Their meaning is left to the code
        /// that reads the config.
        /// </summary>
        public bool BreakNewPage { get; set; }
        public string ReportImage { get; set; }
        /// <summary>
        /// Gets or sets the path to the report layout.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Gets or sets a value indicating if XPS Viewer should open after report generation.
        /// </summary>
        public bool IsToOpen { get; set; }
        /// <summary>
        /// Gets or sets the input object to the report.
        /// </summary>
        public object Input { get; set; }
        /// <summary>
        /// Gets or sets the parameters to the parameterized report.
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; }        
    }
}
