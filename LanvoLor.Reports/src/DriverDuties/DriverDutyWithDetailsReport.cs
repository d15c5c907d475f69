/*
 * Builds a Crystal Reports document that lists, for each driver duty in the input, one row per
 * trip in each of its work blocks, and shows it in a modal viewer window. GenerateReport first
 * stores the input in the elements field. It then sets the viewer's parameter fields and asks
 * GetReportLayout for the report. GetReportLayout loads the layout, applies the shared layout
 * config, fills MainTable through AddElementsToTable and CreateRow, and binds that table as the
 * data source. The elements field must be set before GetReportLayout runs. Every caption comes
 * from the resource dictionary that the constructor picks from the current UI culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.Reports.DriverDuties.DataSet;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.Reports.DriverDuties
{
    /// <summary>
    /// Class DriverDutyWithDetailsReport that define the DriverDutyWithDetailsReport.
    /// </summary>
    public class DriverDutyWithDetailsReport : Report
    {
        #region Private Variables
        /// <summary>
        /// The elements list.
        /// </summary>
        private IEnumerable elements;
        #endregion Private Variables

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DriverDutyWithDetailsReport"/> class.
        /// </summary>
        public DriverDutyWithDetailsReport()
            : base("DriverDutyWithDetailsReport", "Report that display information about schedules by Driver Duty, with trips detail.", "LanvoLor.Reports")
        {
            this.IsActive = true;
            // The dictionary is chosen once, from the UI culture current at construction, so a
            // later change of culture does not affect this instance. GetParameterFieldInfo and
            // GetFields index it, so it must be set before GenerateReport is called.
            this.Resources = this.GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            this.ReportGroupName = "Duties";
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
            // Culture names are compared exactly. "pt-PT" selects the Portuguese dictionary, while
            // "en-US" and every other name, such as "fr-FR" or "pt-BR", fall back to the en-US
            // dictionary.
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
            // A non-enumerable input makes this cast throw. AddElementsToTable casts each element
            // to DriverDuty, so any other element type throws there. The field must be set here,
            // before GetReportLayout reads it.
            this.elements = (IEnumerable)input;

            ReportViewerWindow viewer = new ReportViewerWindow();
            viewer.Owner = owner;
            viewer.Title = title;
            viewer.CrystalReportViewer.ParameterFieldInfo = this.GetParameterFieldInfo();
            // The data table is built only at this point, after the parameter fields were
            // assigned.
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
            TripsbyDriverDutyDataSet tripsbyDriverDutyDataSet = new TripsbyDriverDutyDataSet();
            CrystalDecisions.CrystalReports.Engine.ReportDocument report = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            // The layout is loaded before the config is applied, because SetReportLayoutConfig
            // works on the loaded definition.
            report.Load(reportLayoutPath);
            Utils.SetReportLayoutConfig(report, this.Config);
            // MainTable is filled completely before SetDataSource, so the report is bound to the
            // full set of rows.
            this.AddElementsToTable(tripsbyDriverDutyDataSet.Tables["MainTable"]);
            report.SetDataSource(tripsbyDriverDutyDataSet.Tables["MainTable"]);
            return report;
        }

        /// <summary>
        /// Adds the elements to table.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        private void AddElementsToTable(DataTable dataTable)
        {
            foreach (DriverDuty item in this.elements)
            {
                // Rows follow the order of the list that Utils.GetWorkblocks returns for the
                // duty's ordered work blocks.
                IList<WorkBlock> workBlocks = Utils.GetWorkblocks(item.OrderedWorkBlocks);
                foreach (WorkBlock wb in workBlocks)
                {
                    this.CreateRow(dataTable, item, wb);
                }
            }
        }

        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="table">The table.</param>
        private void CreateRow(DataTable table, DriverDuty selectedDriverDuty, WorkBlock wb)
        {
            // Vehicle duty names are joined once per work block and reused on every trip row of
            // that block. For example, duties "A" and "B" give "A, B", and a block with no vehicle
            // duties gives an empty string.
            string vehicleDuties = string.Empty;
            foreach (VehicleDuty vehicleDuty in wb.VehicleDuties)
            {
                if (vehicleDuties != string.Empty)
                {
                    vehicleDuties += ", ";
                }
                vehicleDuties += vehicleDuty.Name;
            }

            // Exactly one row is written per trip. A work block without trips adds no rows, so a
            // duty whose blocks have no trips does not appear in the report at all.
            foreach (Trip trip in wb.Trips)
            {
                DataRow row = table.NewRow();
                row["DriverDuty"] = selectedDriverDuty.Name;
                row["VehicleDuty"] = vehicleDuties;
                row["WorkBlock"] = wb.Id;
                row["Trip"] = trip.Name;
                    this.SetNodeName(row, "WBStartNode", wb.StartNode);
                    this.SetNodeName(row, "WBEndNode", wb.EndNode);
                    this.SetNodeName(row, "Trip_StartNode", trip.StartNode);
                    this.SetNodeName(row, "Trip_EndNode", trip.EndNode);
                    // Work block and trip times go through SetHour, which writes "---" when no
                    // time is available.
                    this.SetHour(row, "WBStartTime", wb.StartTime);
                    this.SetHour(row, "WBEndTime", wb.EndTime);
                    this.SetHour(row, "Trip_StartTime", trip.StartTime);
                    this.SetHour(row, "Trip_EndTime", trip.EndTime);

                    // The work block duration uses the same StartTime and EndTime shown in the
                    // time columns. The trip duration below uses StartTimeInt and EndTimeInt
                    // instead.
                    row["WBDuration"] = this.GetDuration(wb.StartTime, wb.EndTime);
                    var wbdistance = Utils.GetDistance(wb);

                    // A missing distance is written as an empty string, so the cell is blank
                    // rather than null.
                    if (!wbdistance.HasValue)
                    {
                        row["WBDistance"] = string.Empty;
                    }
                    else
                    {
                        row["WBDistance"] = wbdistance;
                    }


                    row["Trip_Duration"] = this.GetDuration(trip.StartTimeInt, trip.EndTimeInt);
                    var distance = Utils.GetDistance(trip);

                    if (!distance.HasValue)
                    {
                        row["Trip_Distance"] = string.Empty;
                    }
                    else
                    {
                        row["Trip_Distance"] = distance;
                    }

                    // Obs holds the used passing times of the trip, built by GetObs.
                    row["Obs"] = this.GetObs(trip);
                    table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns>string.</returns>
        private string GetDuration(int? start, int? end)
        {
            // Nullable subtraction yields null when either bound is null, and that null is passed
            // straight to the converter. Otherwise the difference of the two integers is formatted
            // as "hh:mm".
            IntTimeConverter converter = new IntTimeConverter();
            return converter.ConvertIntToTime(end - start, "hh:mm");
        }

        /// <summary>
        /// A missing node is shown as "---", the same placeholder SetHour uses for missing times.
        /// </summary>
        private void SetNodeName(DataRow row, string column, Node node)
        {
            if (node == null)
            {
                row[column] = "---";
                return;
            }
            row[column] = node.Name;
        }

        /// <summary>
        /// Gets the obs.
        /// </summary>
        /// <param name="trip">The trip.</param>
        /// <returns>System.String.</returns>
        private string GetObs(Trip trip)
        {
            // Only passing times marked IsUsed are included, each as "time ShortName", joined with
            // " > ". For example, two used points give "t1 N1 > t2 N2". With no used points the
            // result is an empty string. Each used passing time must have a Node.
            IntTimeConverter converter = new IntTimeConverter();
            string obs = string.Empty;
            foreach (PassingTime pt in trip.PassingTimes)
            {
                if (pt.IsUsed)
                {
                    if (obs != string.Empty)
                    {
                        obs += " > ";
                    }
                    obs += converter.ConvertIntToTime(pt.Time, "hh:mm") + " " + pt.Node.ShortName;
                }
            }
            return obs;
        }

        /// <summary>
        /// Only the empty string is replaced by "---". Any other value, including null, is stored
        /// as given.
        /// </summary>
        private void SetHour(DataRow row, string column, string value)
        {
            if (value == string.Empty)
            {
                row[column] = "---";
                return;
            }
            row[column] = value;
        }

        /// <summary>
        /// A null value and a converter result of "__:__" are both shown as "---", so unset times
        /// look the same in every time column.
        /// </summary>
        private void SetHour(DataRow row, string column, int? value)
        {
            IntTimeConverter converter = new IntTimeConverter();
            if (!value.HasValue)
            {
                row[column] = "---";
                return;
            }

            string time = converter.ConvertIntToTime(value, "hh:mm");
            if (time == "__:__")
            {
                time = "---";
            }
            row[column] = time;
        }

        /// <summary>
        /// Gets the parameter field info.
        /// </summary>
        /// <returns>ParameterFields.</returns>
        private CrystalDecisions.Shared.ParameterFields GetParameterFieldInfo()
        {
            // The labels from GetFields come first, then the DriverDuty, Title and ImageLocation
            // parameters. These names must match the parameter fields defined in the layout.
            CrystalDecisions.Shared.ParameterFields fields = Utils.GetParameterFields(this.GetFields());
            fields.Add(Utils.GetParameterField("DriverDuty", this.Resources["dutyReport_DriverDuty"].ToString()));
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
            // Dictionary.Add throws on a duplicate key, so every key added here must stay
            // distinct.
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("VehicleDuty", this.Resources["dutyReport_VehicleDuty"].ToString());
            fields.Add("WorkBlock", this.Resources["dutyReport_WorkBlock"].ToString());
            fields.Add("Trips", this.Resources["dutyReport_Trips"].ToString());
            fields.Add("StartTime", this.Resources["dutyReport_StartTime"].ToString());
            fields.Add("EndTime", this.Resources["dutyReport_EndTime"].ToString());
            fields.Add("StartNode", this.Resources["dutyReport_StartNode"].ToString());
            fields.Add("EndNode", this.Resources["dutyReport_EndNode"].ToString());
            fields.Add("Duration", this.Resources["dutyReport_Duration"].ToString());
            fields.Add("Distance", this.Resources["dutyReport_Distance"].ToString());
            fields.Add("Obs", this.Resources["dutyReport_Obs"].ToString());
            return fields;
        }
    }
}
