/*
 * Loads report and report-selector add-ins through the add-in manager and keeps one add-in per
 * name. It also drops reports that the current license does not allow. It then turns lines of a
 * semicolon-separated configuration file into ReportItem entries, each pairing a report with a
 * selector and an optional layout template. Initialize must run before ReadConfiguration, because
 * the lookups by name search the lists it fills. Shutdown releases the add-in manager.
 * GetKnownTypes, named in the KnownType attribute, lets data-contract serialization resolve the
 * concrete report classes by calling the add-in manager's Initialize and Shutdown itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.IO;
using Dradetro.AddinFramework;
using Dradetro.Reports.Base;

namespace LanvoLor.GUI.Addins
{
    // Inside the namespace, "ReportSelector" would otherwise name the LanvoLor.ReportSelector namespace.
    using ReportSelector = Dradetro.Reports.Base.ReportSelector;

    [KnownType("GetKnownTypes")]
    public class ReportManagerPlugin
    { 
       #region fields
        IList<Report> _reports;
        /// <summary>
        /// Filled only by Initialize or the ReportSelectors setter; the constructor leaves it
        /// unassigned.
        /// </summary>
        IList<ReportSelector> _reportSelectors;
        IList<ReportItem> _reportItems;
        #endregion

        #region constructor
        public ReportManagerPlugin()
        {
            _reports = new List<Report>();
            _reportItems = new List<ReportItem>();
        }
        #endregion

        #region properties
        /// <summary>
        /// ReadConfiguration appends to whatever list this holds, so replacing it through the
        /// setter changes where later items go.
        /// </summary>
        public IList<ReportItem> ReportItems
        {
            get { return _reportItems; }
            set { _reportItems = value; }
        }
       #endregion

        #region methods

        public IList<Report> Reports
        {
            get { return _reports; }
            set { _reports = value; }
        }

        public IList<ReportSelector> ReportSelectors
        {
            get { return _reportSelectors; }
            set { _reportSelectors = value; }
        }

        public void Initialize()
        {
            AddinManager.Initialize();

            // Both lists come straight from the add-in manager and may hold several add-ins with
            // the same Name; the two loops below reduce them.
            _reports = AddinManager.GetAll<Report>(typeof(Report));
            _reportSelectors = AddinManager.GetAll<ReportSelector>(typeof(ReportSelector));

            //1.Se elimina reportes que se encuentran repetidos
            var licenseHelper = LicenseHelper.Helper;
            var licenseType = licenseHelper.Type;

            List<string> uniqueReportNames = new List<string>();

            IList<Report> reportAux = new List<Report>();
            foreach (var addIn in _reports)
            {
                // Names are compared with string equality, so the check is case-sensitive, and the
                // first add-in with a given name wins. A report rejected by the license check does
                // not reserve its name, so a later duplicate of it is checked again. Example: two
                // "DriverDutyReport" add-ins under a Trial license give one entry, the first.
                if (uniqueReportNames.Contains(addIn.Name) == false && CheckAddinByLicenseType(licenseType, addIn.Name))
                {
                    uniqueReportNames.Add(addIn.Name);
                    reportAux.Add(addIn);
                }
            }
            _reports = reportAux;

            // A fresh list lets a selector share a name with a report; selectors get no license
            // filter.
            uniqueReportNames = new List<string>();
            IList<ReportSelector> reportSelectorAux = new List<ReportSelector>();
            foreach (var addIn in _reportSelectors)
            {
                if (uniqueReportNames.Contains(addIn.Name) == false)
                {
                    uniqueReportNames.Add(addIn.Name);
                    reportSelectorAux.Add(addIn);
                }
            }
            _reportSelectors = reportSelectorAux;
        }

        /// <summary>
        /// Returns true at once for the eight listed report names under Trial, Academic,
        /// Professional and Advanced, and for seven of them under Standard. Any other name, or any
        /// other license type, is decided by PluginConfigFile.CheckConfigFile. Example:
        /// "PropertiesByDriverDutyReport" under Standard goes to the config file check, while under
        /// Professional it passes directly.
        /// </summary>
        private bool CheckAddinByLicenseType(LicenseHelper.LicenseType licenseType, string addInName)
        {
            bool standardLicense = false;

            switch (licenseType)
            {
                case LicenseHelper.LicenseType.Standard:

                    switch (addInName)
                    {
                        // Listed so that this name stays false under Standard and falls through to
                        // the config file check.
                        case "PropertiesByDriverDutyReport":
                            standardLicense = false;
                            break;
                        case "ScheduleByNodeReport":
                        case "ScheduleByLineReport":
                        case "DriverDutyWithDetailsReport":
                        case "VehicleDutyReport":
                        case "DriverDutyReport":
                        case "TripsByVehicleDutyReport":
                        case "TripsByDriverDutyReport":
                            standardLicense = true;
                            break;
                    }

                    break;

                case LicenseHelper.LicenseType.Trial:
                case LicenseHelper.LicenseType.Academic:
                case LicenseHelper.LicenseType.Professional:
                case LicenseHelper.LicenseType.Advanced:
                    switch (addInName)
                    {
                        case "ScheduleByNodeReport":
                        case "ScheduleByLineReport":
                        case "DriverDutyWithDetailsReport":
                        case "PropertiesByDriverDutyReport":
                        case "VehicleDutyReport":
                        case "DriverDutyReport":
                        case "TripsByVehicleDutyReport":
                        case "TripsByDriverDutyReport":
                            standardLicense = true;
                            break;
                    }

                    break;
            }

            if (standardLicense)
                return true;

            //if is not a report included on standard but is part of Professional, then 
            //there is a config file and there is no need to check if the property is enabled
            return PluginConfigFile.CheckConfigFile(addInName);
        }

        public void Shutdown()
        {
            AddinManager.Shutdown();
        }

        /// <summary>
        /// Expects each line as name;selector;itemLabel;layout;group; optionally followed by
        /// tooltipTitle; and tooltipDescription;, with every field ended by a semicolon.
        /// currentDirectory is joined to filePath with no separator added, so it must supply its
        /// own. Example: "R1;S1;Item;;Group;" yields report R1, selector S1, label Item, no layout,
        /// group Group and empty tooltips.
        /// </summary>
        public void ReadConfiguration(string currentDirectory, string filePath, ResourceDictionary resources)
        {
            try
            {
                StreamReader sr = new StreamReader(currentDirectory+filePath);
                string s = string.Empty;

                while ((s = sr.ReadLine()) != null)
                {
                    // A field with no following semicolon makes IndexOf return -1, and Substring
                    // then throws. The catch below ends reading, and items already added stay in
                    // the list.
                    string name = s.Substring(0, s.IndexOf(';'));
                    s = s.Substring(s.IndexOf(';') + 1);
                    string reportName = s.Substring(0, s.IndexOf(';'));
                    s = s.Substring(s.IndexOf(';') + 1);
                    string reportItemName = s.Substring(0, s.IndexOf(';'));
                    s = s.Substring(s.IndexOf(';') + 1);
                    // Label, group and tooltip fields are first tried as resource keys; a key
                    // missing from the dictionary leaves the raw text as the displayed value.
                    if (resources != null && resources[reportItemName] != null)
                        reportItemName = resources[reportItemName].ToString();
                    string layout = s.Substring(0, s.IndexOf(';'));
                    s = s.Substring(s.IndexOf(';') + 1);
                    string reportGroupName = s.Substring(0, s.IndexOf(';')) ;
                    if (resources != null && resources[reportGroupName] != null)
                        reportGroupName = resources[reportGroupName].ToString();
                    s = s.Substring(s.IndexOf(';') + 1);

                    string reportToolTipTitle = string.Empty;
                    // After the group field, s is empty when the line stops there, which is what
                    // makes the two tooltip fields optional.
                    if (s != string.Empty)
                    {
                        reportToolTipTitle = s.Substring(0, s.IndexOf(';'));
                        if (resources != null && resources[reportToolTipTitle] != null)
                            reportToolTipTitle = resources[reportToolTipTitle].ToString();
                        s = s.Substring(s.IndexOf(';') + 1);
                    }

                    string reportToolTipDescription = string.Empty;
                    if (s != string.Empty)
                    {
                        reportToolTipDescription = s.Substring(0, s.IndexOf(';'));
                        if (resources != null && resources[reportToolTipDescription] != null)
                            reportToolTipDescription = resources[reportToolTipDescription].ToString();
                    }

                    
                    Report report = GetReport(name);
                    ReportSelector reportSelector = GetReportSelector(reportName);
                    // Built even when layout is empty, in which case it is only the Layouts folder
                    // path and is still passed to ReportItem.
                    string templateFileName = currentDirectory + @"\Layouts\" + layout;

                    // A line whose report or selector name matches no loaded add-in, for example a
                    // report dropped by the license check, adds nothing.
                    if (report != null && reportSelector !=null)
                    {
                        // An empty layout is accepted without a file; a named layout must exist
                        // under Layouts or the line is skipped.
                        if (layout == string.Empty || File.Exists(templateFileName))
                        {
                            ReportItem item = new ReportItem(report, reportSelector, reportItemName, templateFileName);
                            item.ReportToolTipDescription = reportToolTipDescription;
                            item.ReportToolTipTitle = reportToolTipTitle;
                            item.ReportGroupNameLabel = reportGroupName;
                            _reportItems.Add(item);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Linear search by exact Name that returns the first match or null; after Initialize the
        /// names are unique, so the first match is the only one.
        /// </summary>
        private ReportSelector GetReportSelector(string reportSelectorName)
        {
            foreach (ReportSelector reportSelector in _reportSelectors)
            {
                if (reportSelector.Name == reportSelectorName)
                   return reportSelector;
            }

            return null;
        }

        /// <summary>
        /// Same search over the report list; it returns null for a report that never loaded or that
        /// Initialize filtered out.
        /// </summary>
        private Report GetReport(string reportName)
        {
            foreach (Report report in _reports)
            {
                if (report.Name == reportName)
                    return report;
            }

            return null;
        }


	   #endregion

        /// <summary>
        /// Called through the KnownType attribute on the class. It collects each distinct runtime
        /// type among the loaded reports, without the license or name filtering that Initialize
        /// applies, and calls AddinManager.Initialize and Shutdown around the lookup.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            List<Type> knownTypes = new List<Type>();
            //If report datasource is WorkingPlan.WorkingPLanAdapterPersistence, we need to initialize addinmanager
            AddinManager.Initialize();

            IList<Report> reports = AddinManager.GetAll<Report>(typeof(Report));

            foreach (Report report in reports)
            {
                Type type = report.GetType();
                if (!knownTypes.Contains(type))
                    knownTypes.Add(type);
            }

            AddinManager.Shutdown();
            return knownTypes;
        }

    }
}
