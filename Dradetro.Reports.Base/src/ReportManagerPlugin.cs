/*
 * Finds Report and ReportSelector addins through AddinManager, keeps only the first addin for each
 * Name, and then reads a configuration file whose lines each pair a report with a selector and a
 * layout file, producing ReportItem entries. Initialize must run before ReadConfiguration, because
 * the lookups that resolve each line search the lists Initialize fills. GetKnownTypes separately
 * starts and shuts down AddinManager to list the concrete Report types named by the KnownType
 * attribute for data contract serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

using Dradetro.AddinFramework;
using Dradetro.Reports.Interface;

namespace Dradetro.Reports.Base
{
    /// <summary>
    /// Represents a report manager. 
    /// </summary>
    [KnownType("GetKnownTypes")]
    public class ReportManagerPlugin
    {
        #region Fields
        private IList<Report> _reports;
        /// <summary>
        /// Null until Initialize runs or the setter assigns it; the constructor does not create
        /// this list.
        /// </summary>
        private IList<ReportSelector> _reportSelectors;
        private IList<ReportItem> _reportItems;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ReportManagerPlugin object.
        /// </summary>
        public ReportManagerPlugin()
        {
            _reports = new List<Report>();
            _reportItems = new List<ReportItem>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the ReportItems.
        /// </summary>
        public IList<ReportItem> ReportItems
        {
            get { return _reportItems; }
            set { _reportItems = value; }
        }

        /// <summary>
        /// Gets or sets the Reports.
        /// </summary>
        public IList<Report> Reports
        {
            get { return _reports; }
            set { _reports = value; }
        }

        /// <summary>
        /// Gets or sets the report selectors.
        /// </summary>
        public IList<ReportSelector> ReportSelectors
        {
            get { return _reportSelectors; }
            set { _reportSelectors = value; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Loads and initializes the report manager.
        /// </summary>
        public void Initialize()
        {
            AddinManager.Initialize();
            // GetAll may return several addins with the same Name; the loops below keep the first
            // one per Name in discovery order, so the lookups by name are unambiguous.
            _reports= AddinManager.GetAll<Report>(typeof(Report));
            _reportSelectors = AddinManager.GetAll<ReportSelector>(typeof(ReportSelector));

            List<string> strList = new List<string>();
            IList<Report> rptList = new List<Report>();
            foreach (Report rpt in _reports)
            {
                if (!strList.Contains(rpt.Name))
                {
                    strList.Add(rpt.Name);
                    rptList.Add(rpt);
                }
            }
            // The lists are replaced, not filtered in place, so a list passed in earlier through
            // the setter is not changed.
            _reports = rptList;

            strList = new List<string>();
            IList<ReportSelector> rptSelectorList = new List<ReportSelector>();
            foreach (ReportSelector rptSelector in _reportSelectors)
            {
                if (!strList.Contains(rptSelector.Name))
                {
                    strList.Add(rptSelector.Name);
                    rptSelectorList.Add(rptSelector);
                }
            }
            _reportSelectors = rptSelectorList;
        }

        /// <summary>
        /// Shutdown the addin manager.
        /// </summary>
        public void Shutdown()
        {
            AddinManager.Shutdown();
        }


        /// <summary>
        /// Read ReportManagerPlugin configuration from text file.
        /// </summary>
        /// <param name="currentDirectory">The executing path of application.</param>
        /// <param name="filePath">The file path of configuration file.</param>
        public void ReadConfiguration(String currentDirectory, String filePath, ResourceDictionary resources)
        {
            // Any exception, from a missing file or a malformed line, is swallowed: items added
            // before it stay, and the lines after it are not read.
            try
            {
                // The path is a plain concatenation, so currentDirectory must end with a separator
                // or filePath must start with one.
                using (StreamReader sr = new StreamReader(currentDirectory + filePath))
                {
                    string line = String.Empty;
                    // Each field ends at the next ';'. Example:
                    // "Sales;ByDate;SalesLbl;sales.xaml;Main;" gives report "Sales", selector
                    // "ByDate", layout "sales.xaml" and group "Main", and leaves line empty, so
                    // both tooltip fields stay empty. If a required ';' is missing, IndexOf
                    // returns -1 and Substring throws.
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Report ; report selector ; label ; layout path ; group label ; tooltip title ; tooltip description
                        string reportName = line.Substring(0, line.IndexOf(';'));
                        line = line.Substring(line.IndexOf(';') + 1);

                        string reportSelector = line.Substring(0, line.IndexOf(';'));
                        line = line.Substring(line.IndexOf(';') + 1);

                        string reportItemName = line.Substring(0, line.IndexOf(';'));
                        line = line.Substring(line.IndexOf(';') + 1);
                        // The field is tried as a resource key; if the dictionary holds a value
                        // for it, that value's text replaces the field, otherwise the raw text is
                        // kept.
                        if (resources != null && resources[reportItemName] != null)
                            reportItemName = resources[reportItemName].ToString();

                        string layout = line.Substring(0, line.IndexOf(';'));
                        line = line.Substring(line.IndexOf(';') + 1);

                        string reportGroupName = line.Substring(0, line.IndexOf(';'));
                        if (resources != null && resources[reportGroupName] != null)
                            reportGroupName = resources[reportGroupName].ToString();
                        line = line.Substring(line.IndexOf(';') + 1);

                        string toolTipTitle = string.Empty;
                        if (line != String.Empty)
                        {
                            // An optional tooltip field must still end with ';'; without one,
                            // Substring throws and reading stops.
                            toolTipTitle = line.Substring(0, line.IndexOf(';'));
                            if (resources != null && resources[toolTipTitle] != null)
                                toolTipTitle = resources[toolTipTitle].ToString();
                            line = line.Substring(line.IndexOf(';') + 1);
                        }

                        string toolTipDescription = string.Empty;
                        if (line != String.Empty)
                        {
                            toolTipDescription = line.Substring(0, line.IndexOf(';'));
                            if (resources != null && resources[toolTipDescription] != null)
                                toolTipDescription = resources[toolTipDescription].ToString();
                        }

                        Report report = GetReport(reportName);
                        ReportSelector rptSelector = GetReportSelector(reportSelector);
                        // Layout names are resolved under the Layouts folder of currentDirectory,
                        // not relative to the configuration file.
                        string lay = currentDirectory + "\\Layouts\\" + layout;

                        // A line naming an unknown report or selector, or a layout file that does
                        // not exist, is dropped without notice.
                        if (report != null && rptSelector != null && File.Exists(lay))
                        {
                            ReportItem item = new ReportItem(report, rptSelector, reportItemName, lay);
                            item.ReportToolTipDescription = toolTipDescription;
                            item.ReportToolTipTitle = toolTipTitle;
                            item.ReportGroupNameLabel = reportGroupName;
                            // Items are only appended, so reading a configuration twice adds its
                            // entries again.
                            _reportItems.Add(item);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive Name; returns the first match or null.
        /// </summary>
        private ReportSelector GetReportSelector(String reportSelectorName)
        {
            foreach (ReportSelector reportSelector in _reportSelectors)
            {
                if (reportSelector.Name == reportSelectorName)
                    return reportSelector;
            }
            return null;
        }

        /// <summary>
        /// Same linear search as GetReportSelector, over the deduplicated reports; returns null
        /// when no name matches.
        /// </summary>
        private Report GetReport(String reportName)
        {
            foreach (Report report in _reports)
            {
                if (report.Name == reportName)
                    return report;
            }      
            return null;
        }

        /// <summary>
        /// Referenced by name in the KnownType attribute. It runs its own AddinManager Initialize
        /// and Shutdown pair, and adds each runtime type only once even when several addins share
        /// it.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            List<Type> list = new List<Type>();
            AddinManager.Initialize();
            IList<Report> reports = AddinManager.GetAll<Report>(typeof(Report));
            
            foreach(Report rpt in reports)
            {
                Type t = rpt.GetType();
                if (!list.Contains(t))
                    list.Add(t);
            }

            AddinManager.Shutdown();
            return list;
        }
        #endregion
   }
}
