using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Dradetro.AddinFramework;
using Dradetro.Reports.Interface;

namespace Dradetro.Reports.Base
{
    /// <summary>
    /// Abstract base class for all report selector addins inside the dradetro.Reports namespace.
    /// Provides functionality to select lists of reports.
    /// </summary>
    public abstract class ReportSelector : Addin, IReportSelector
    {
        /// <summary>
        /// Get or sets the ReportLayoutConfig.
        /// </summary>
        public ReportLayoutConfig Config { get; set; }

        /// <summary>
        /// Initializes a new instance of the ReportSelector abstract base class.
        /// </summary>
        /// <param name="name">The name of the Addin.</param>
        /// <param name="description">The description of the Addin.</param>
        /// <param name="addinNamespace">The namespace to which the Addin belongs to.</param>
        public ReportSelector(string name, string description, string addinNamespace)
            : base(name, description, addinNamespace)
        {
            // Every selector starts with its own empty layout config, so Config is never null
            // after construction unless a caller assigns null. The config is not shared with other
            // selectors or reports.
            Config = new ReportLayoutConfig();
        }

        /// <summary>
        /// Seclect reports from input object.
        /// </summary>
        /// <param name="input">The input object for the report selection algorithm.</param>  
        /// <param name="title">A title for the message boxes shown to the user.</param>     
        /// <param name="owner">The window used for child windows to be startup centered relative to..</param>        
        /// <param name="style">Style applied to title.</param>
        /// <param name="icon">Image source used to specify the icon to be shown on the title.</param>
        /// <returns>An IList interface with the instances of the selected reports.</returns>
        public abstract IList Select(object input, string title, Window owner, Style style, ImageSource icon);
    }
}
