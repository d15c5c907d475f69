/*
 * Builds a Crystal Reports document that lists the properties of each driver duty in the input,
 * and shows it in a modal viewer window. For each duty, AddElementsToTable writes rows in a fixed
 * order. First come the base system values from DefineSystemParameters, then each parameter value,
 * then the per-run figures from DefineRuns, then the validation state, and last the rule messages
 * wrapped near 120 characters. Every row goes through CreateRow into MainTable. The numeric
 * prefixes "1.", "2.", "3.x." and "4." in the group text name the sections. GenerateReport sets
 * the elements field before the layout is built. The static SetReportLayoutConfig is the only
 * layout config this report applies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;
using LanvoLor.Reports.DriverDuties.DataSet;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.Reports.DriverDuties
{
    /// <summary>
    /// Class PropertiesByDriverDutyReport that define the PropertiesByDriverDutyReport.
    /// </summary>
    public class PropertiesByDriverDutyReport : Report
    {
        #region Private Variables

        /// <summary>
        /// The elements list.
        /// </summary>
        private IEnumerable elements;

        #endregion Private Variables

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesByDriverDutyReport"/> class.
        /// </summary>
        public PropertiesByDriverDutyReport()
            : base("PropertiesByDriverDutyReport", "Report that display information about properties by Driver Duty", "LanvoLor.Reports")
        {
            this.IsActive = true;
            Utils.SetResources();
            // The dictionary is chosen once, from the UI culture current at construction. All
            // section titles, the rule caption and the validation texts are read from it.
            this.Resources = this.GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            this.ReportGroupName = "Duties";
            // These are resource key names for the report's images, not file paths.
            this.ReportSmallImageSource = "Image_ReportImage32";
            this.ReportLargeImageSource = "Image_ReportImage64";
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets or sets the resources.
        /// </summary>
        /// <value>The resources.</value>
        public ResourceDictionary Resources { get; set; }
        #endregion Public Properties

        #region Private Methods
        /// <summary>
        /// Gets the resources.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns>ResourceDictionary.</returns>
        private ResourceDictionary GetResources(string language)
        {
            switch (language)
            {
                case "pt-PT":
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/pt-PT/DutyReportResources.xaml", UriKind.Relative);
                case "en-US":
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/DutyReportResources.xaml", UriKind.Relative);
                default:
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/DutyReportResources.xaml", UriKind.Relative);
            }
        }

        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Gereates the report.
        /// </summary>
        /// <param name="input">The elements List.</param>
        /// <param name="reportLayoutPath">The report layout path.</param>
        /// <param name="title">The title.</param>
        /// <param name="owner">The owner.</param>
        public override void GenerateReport(object input, string reportLayoutPath, string title, Window owner)
        {
            // A non-enumerable input makes this cast throw, and each element must be a DriverDuty
            // for the loop in AddElementsToTable. The field must be set before GetReportLayout
            // reads it.
            this.elements = (IEnumerable)input;

            ReportViewerWindow viewer = new ReportViewerWindow();
            viewer.Owner = owner;
            viewer.Title = title;
            viewer.CrystalReportViewer.ParameterFieldInfo = this.GetParameterFieldInfo();
            viewer.CrystalReportViewer.ReportSource = this.GetReportLayout(reportLayoutPath);
            viewer.ShowDialog();
        }
        #endregion Public Methods

        /// <summary>
        /// Gets the report layout.
        /// </summary>
        /// <returns>The report document.</returns> 
        private object GetReportLayout(string reportLayoutPath)
        {
            PropertiesByDriverDutyDataSet propertiesByDriverDutyDataSet = new PropertiesByDriverDutyDataSet();
            CrystalDecisions.CrystalReports.Engine.ReportDocument report = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            report.Load(reportLayoutPath);
            // This class's own static method is called here, not Utils.SetReportLayoutConfig. The
            // only config applied is the page break setting.
            PropertiesByDriverDutyReport.SetReportLayoutConfig(report, this.Config);
            this.AddElementsToTable(propertiesByDriverDutyDataSet.Tables["MainTable"]);
            report.SetDataSource(propertiesByDriverDutyDataSet.Tables["MainTable"]);
            return report;
        }

        /// <summary>
        ///  Sets the report layout configuration.
        /// </summary>
        /// <param name="report">The Report Document.</param>
        public static void SetReportLayoutConfig(CrystalDecisions.CrystalReports.Engine.ReportDocument report, Dradetro.Reports.Base.ReportLayoutConfig config)
        {
            // Only an area that is both named "GroupFooterArea1" and of GroupFooter kind is
            // changed. Each of its sections gets EnableNewPageAfter set from config.BreakNewPage.
            // A layout without such an area is left unchanged.
            foreach (CrystalDecisions.CrystalReports.Engine.Area area in report.ReportDefinition.Areas)
            {
                if (area.Name == "GroupFooterArea1" && area.Kind == CrystalDecisions.Shared.AreaSectionKind.GroupFooter)
                {
                    foreach (CrystalDecisions.CrystalReports.Engine.Section section in area.Sections)
                    {
                        section.SectionFormat.EnableNewPageAfter = config.BreakNewPage;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the elements to table.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        private void AddElementsToTable(DataTable dataTable)
        {
            // The group and label variables are declared outside the loops and reassigned for each
            // parameter value and rule.
            string group   = string.Empty;
            string label = string.Empty;
            string ruleMessage = string.Empty;
            IntTimeConverter converter;
            foreach (DriverDuty item in this.elements)
            {
                // System parameters are written first, so they head section 1 of each duty.
                this.DefineSystemParameters(dataTable, item);
                foreach (ParameterValue pv in item.ParametersValues)
                {
                    // Base parameters share the "1. <Base>" group text used by
                    // DefineSystemParameters, so both land in the same section. All other
                    // parameters go under "2.".
                    if (pv.Parameter.IsBaseParameter)
                    {
                        group = string.Format("{0}. {1}", 1, this.Resources["dutyReport_Base"].ToString());
                    }
                    else
                    {
                        group = string.Format("{0}. {1}", 2, this.Resources["dutyReport_OthersProperties"].ToString());
                    }
                    converter = new IntTimeConverter();
                    // For time parameters, the nullable value is read through Value and cast to
                    // int before it is formatted as "hh:mm".
                    if (pv.Parameter.IsTime && pv.Value != null)
                    {
                        label = converter.ConvertIntToTime(
                            (int)pv.Value.Value, "hh:mm");
                    }
                    else if (pv.Parameter.UseType == (int)LanvoLor.Domain.ParameterUseType.Enumerator
                        && pv.Value != null)
                    {
                        // The loop does not stop at the first match, so when several enumerators
                        // share the value, the last match supplies the label.
                        foreach (ParameterEnumerator e in pv.Parameter.Enumerators)
                        {
                            if (e.Value.Value == (int)pv.Value.Value)
                            {
                                label = e.Name;
                            }
                        }
                    }
                    else if (pv.Value == null)
                    {
                        label = string.Empty;
                    }
                    else
                    {
                        // Any other non-null value is shown through its ToString.
                        label = pv.Value.ToString();
                    }

                    this.CreateRow(dataTable, item, group, pv.Parameter.Name, label, string.Empty, string.Empty);
                }

                // Run rows come after the parameter values. The rules section uses the prefix "4."
                // so it follows runs "3.x.".
                this.DefineRuns(dataTable, item);
                group = string.Format("{0}. {1}", 4, this.Resources["dutyReport_Rules"].ToString());
                // The rule caption text fills the Label column of every row in the rules section.
                ruleMessage = this.Resources["dutyReport_Rules"].ToString();

                // The first row of the rules section carries the validation state from
                // GetValidationState in its Rule column.
                this.CreateRow(dataTable, item, group, string.Empty, string.Empty, ruleMessage, this.GetValidationState(item));

                foreach (var rule in item.DutyStateContent)
                {
                    // Rules of 120 characters or more are split into chunks, each written as its
                    // own row. While the remainder is at least 120 long, a space at index 119 cuts
                    // exactly 120 characters. Otherwise the loop scans back from index 119 to 1
                    // for a space and cuts just after it, or cuts at 120 if there is none. For
                    // example, a 130-character rule with its last space within the first 120 at
                    // index 99 gives a 100-character row and then a 30-character tail.
                    if (rule.Length >= 120)
                    {
                        string ruleTemp = rule;
                        string ruleToAdd = string.Empty;
                        while (ruleTemp.Length >= 120)
                        {
                            string caracter = ruleTemp.Substring(119, 1);
                            int nStep = 120;
                            if (caracter != " ")
                            {
                                for (int i = 119; i > 0; i--)
                                {
                                    char c = ruleTemp.ToCharArray()[i];
                                    if (c == ' ')
                                    {
                                        nStep = i + 1;
                                        break;
                                    }
                                }
                            }
                            // The space at a cut point stays at the end of the chunk, so the next
                            // chunk starts with the following character.
                            ruleToAdd = ruleTemp.Substring(0, nStep);
                            this.CreateRow(dataTable, item, group, string.Empty, string.Empty, ruleMessage, ruleToAdd);
                            ruleTemp = ruleTemp.Substring(nStep);

                        }

                        // The tail shorter than 120 characters gets its own row. An empty tail,
                        // such as after an exact 120-character rule cut at a space, adds no row.
                        if (ruleTemp.Length >0)
                        {
                            this.CreateRow(dataTable, item, group, string.Empty, string.Empty, ruleMessage, ruleTemp);
                        }
                    }
                    else
                    {
                        this.CreateRow(dataTable, item, group, string.Empty, string.Empty, ruleMessage, rule);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the state of the validation.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetValidationState(DriverDuty selectedDriverDuty)
        {
            // Green, Red and Yellow map to the valid, not valid and warning texts. Any other state
            // gives an empty string.
            switch (selectedDriverDuty.DutyState)
            {
                case Domain.States.Green:
                    return this.Resources["dutyReport_Valid"].ToString();
                case Domain.States.Red:
                    return this.Resources["dutyReport_NotValid"].ToString();
                case Domain.States.Yellow:
                    return this.Resources["dutyReport_Warning"].ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Defines the runs.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="selectedDriverDuty">The selected driver duty.</param>
        private void DefineRuns(DataTable dataTable, DriverDuty selectedDriverDuty)
        {
            IntTimeConverter converter = new IntTimeConverter();
            // The loop runs D_NumberRuns times. D_RunsStartTimes, D_RunsEndTimes and
            // D_RunsDurations are indexed without checks, so each needs at least that many entries
            // or an out-of-range exception is thrown. The other per-run lists are checked and fall
            // back to "0" or "00:00".
            for (int i = 0, n = selectedDriverDuty.Parameters.D_NumberRuns; i < n; i++)
            {
                // For the second run (i = 1) the group is "3.2. <Runs>:2", so each run forms its
                // own subsection of section 3.
                string group = string.Format("{0}.{1}. {2}:{3}", 3, i + 1, this.Resources["dutyReport_Runs"].ToString(), i + 1);
                // The resource text is used as a format string, with the one-based run number in
                // place of {0}.
                string label = string.Format(this.Resources["dutyReport_RunNumber"].ToString(), i + 1);
                // Parameter names come from the application-wide Application.Current.Resources,
                // not from this.Resources. A missing key yields null from a ResourceDictionary,
                // and ToString would then throw.
                this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_RunsStartTimes"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_RunsStartTimes[i], "hh:mm"), label, string.Empty);
                this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_RunsEndTimes"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_RunsEndTimes[i], "hh:mm"), label, string.Empty);
                this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_RunsDurations"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_RunsDurations[i], "hh:mm"), label, string.Empty);

                string labelOfObject = "0";
                if (selectedDriverDuty.Parameters.D_NumberSmallInterruptionsByRun != null && selectedDriverDuty.Parameters.D_NumberSmallInterruptionsByRun.Count > i)
                {
                    int value = selectedDriverDuty.Parameters.D_NumberSmallInterruptionsByRun[i];
                    labelOfObject = value.ToString();
                }
                this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NumberSmallInterruptionsByRun"].ToString(), labelOfObject, label, string.Empty);

                labelOfObject = "00:00";
                if (selectedDriverDuty.Parameters.D_SmallInterruptionsDurations != null && selectedDriverDuty.Parameters.D_SmallInterruptionsDurations.Count > i)
                {
                    labelOfObject = converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_SmallInterruptionsDurations[i], "hh:mm");
                }
                this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_SmallInterruptionsDurations"].ToString(), labelOfObject, label, string.Empty);

                labelOfObject = "0";
                if (selectedDriverDuty.Parameters.D_NumberVehicleChangesByRun != null && selectedDriverDuty.Parameters.D_NumberVehicleChangesByRun.Count > i)
                {
                    labelOfObject = selectedDriverDuty.Parameters.D_NumberVehicleChangesByRun[i].ToString();
                }
                this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NumberVehicleChangesByRun"].ToString(), labelOfObject, label, string.Empty);

                // Between runs, but not after the last one, a blank separator row is written,
                // followed by the break duration at the same index. With 3 runs, breaks 0 and 1
                // are listed, in the groups of runs 1 and 2.
                if (i < n - 1)
                {
                    this.CreateRow(dataTable, selectedDriverDuty, group, string.Empty, string.Empty, string.Empty, string.Empty);

                    labelOfObject = "00:00";
                    if (selectedDriverDuty.Parameters.D_BreaksDurations != null && selectedDriverDuty.Parameters.D_BreaksDurations.Count > i)
                    {
                        labelOfObject = converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_BreaksDurations[i], "hh:mm");
                    }
                    this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_BreaksDurations"].ToString(), labelOfObject, label, string.Empty);
               }
            }
        }

        /// <summary>
        /// Defines the system parameters.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="selectedDriverDuty">The selected driver duty.</param>
        private void DefineSystemParameters(DataTable dataTable, DriverDuty selectedDriverDuty)
        {
            IntTimeConverter converter = new IntTimeConverter();
            // The group text matches the base parameter group in AddElementsToTable, and
            // string.Format applies ToString to the resource itself.
            string group = string.Format("{0}. {1}", 1, this.Resources["dutyReport_Base"]);
            string label = this.Resources["dutyReport_Properties"].ToString();
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NumberRuns"].ToString(), selectedDriverDuty.Parameters.D_NumberRuns.ToString(), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_WorkBlocksStartTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_WorkBlocksStartTime, "hh:mm"), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_WorkBlocksEndTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_WorkBlocksEndTime, "hh:mm"), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_DriveTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_DriveTime, "hh:mm"), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NormalWorkTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_NormalWorkTime, "hh:mm"), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_OvertimeWorkTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_OvertimeWorkTime, "hh:mm"), label, string.Empty);

            // The overtime start time is listed only when there is positive overtime.
            if (selectedDriverDuty.Parameters.D_OvertimeWorkTime > 0)
            {
                this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_OvertimeWorkTimeStartTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_OvertimeWorkTimeStartTime, "hh:mm"), label, string.Empty);
            }

            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NightNormalWorkTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_NightNormalWorkTime, "hh:mm"), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NightOvertimeWorkTime"].ToString(), converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_NightOvertimeWorkTime, "hh:mm"), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NumberSmallInterruptions"].ToString(), selectedDriverDuty.Parameters.D_NumberSmallInterruptions.ToString(), label, string.Empty);
            this.CreateRow(dataTable, selectedDriverDuty, group, Application.Current.Resources["D_NumberVehicleChanges"].ToString(), selectedDriverDuty.Parameters.D_NumberVehicleChanges.ToString(), label, string.Empty);

            // Meal durations are optional. A null list adds no rows; otherwise each entry is
            // labelled "<MealDuration> 1", "<MealDuration> 2" and so on.
            if (selectedDriverDuty.Parameters.D_MealsDurations != null)
            {
                for (int i = 0, n = selectedDriverDuty.Parameters.D_MealsDurations.Count; i < n; i++)
                {
                    this.CreateRow(
                        dataTable,
                        selectedDriverDuty,
                        group,
                        string.Format("{0} {1}", this.Resources["dutyReport_MealDuration"].ToString(), i + 1),
                        converter.ConvertIntToTime(selectedDriverDuty.Parameters.D_MealsDurations[i], "hh:mm"),
                        label,
                        string.Empty);
                }
            }
        }

        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="driverDuty">The driver duty.</param>
        /// <param name="group">The group.</param>
        /// <param name="parametername">The parametername.</param>
        /// <param name="parametervalue">The parametervalue.</param>
        /// <param name="label">The label.</param>
        /// <param name="rule">The rule.</param>
        private void CreateRow(DataTable table, DriverDuty driverDuty, string group, string parametername, string parametervalue, string label, string rule)
        {
            // Every row repeats the duty caption "Name (TypeName)", for example "D1 (T)", so the
            // duty's DriverDutyType must be non-null.
            DataRow row = table.NewRow();
            row["Duty"] = string.Format("{0} ({1})", driverDuty.Name, driverDuty.DriverDutyType.Name);
            row["DescriptionGroup"] = group;
            row["Label"] = label;
            row["ParameterName"] = parametername;
            row["ParameterValue"] = parametervalue;
            row["Rule"] = rule;
            table.Rows.Add(row);
        }

        /// <summary>
        /// Gets the parameter field info.
        /// </summary>
        /// <returns>ParameterFields.</returns>
        private CrystalDecisions.Shared.ParameterFields GetParameterFieldInfo()
        {
            CrystalDecisions.Shared.ParameterFields fields = Utils.GetParameterFields(this.GetFields());
            // A colon is appended to the DriverDuty parameter here, while GetFields supplies the
            // same label without one.
            fields.Add(Utils.GetParameterField("DriverDuty", this.Resources["dutyReport_DriverDuty"].ToString() + ":"));
            fields.Add(Utils.GetParameterField("Title", this.Resources["dutyReport_TitleDriverDuty"].ToString()));
            fields.Add(Utils.GetParameterField("ImageLocation", this.Config.ReportImage));
            return fields;
        }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <returns>System.Collections.Generic.Dictionary&lt;System.String, System.String&gt;.</returns>
        private Dictionary<string, string> GetFields()
        {
            // Only the driver duty caption is passed through Utils.GetParameterFields. The other
            // captions in this report are written into the rows themselves.
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("DriverDuty", this.Resources["dutyReport_DriverDuty"].ToString());
            return fields;
        }
    }
}
