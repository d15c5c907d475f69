/*
 * Builds and shows a Crystal Reports view that lists, for each vehicle duty passed in, every trip
 * of every work block in that duty. GenerateReport keeps the GlWorld of the first duty, sets the
 * viewer's parameter labels from the resource dictionary chosen by the UI culture, then fills the
 * dataset's MainTable through AddElementsToTable and CreateRow and binds it to the layout file.
 * Every trip becomes one row that repeats the duty's first start, last end, summed duration and
 * distance beside its own times, nodes and used passing times. After the modal viewer closes,
 * CancelChanges is called on the world.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
namespace LanvoLor.Reports.VehicleDuties
{
    /// <summary>
    /// The report is listed in the "Duties" group; each row it produces stands for one trip.
    /// </summary>
    public class TripsByVehicleDutyReport : Report
    {
        #region Atributes

        /// <summary>
        /// The input as IEnumerable. It is enumerated both in GetGLWorld and in AddElementsToTable,
        /// so it must give the same vehicle duties on both passes.
        /// </summary>
        private IEnumerable elements;
        /// <summary>
        /// Map rebuilt from the current duty's trips at the start of each duty in
        /// AddElementsToTable and read per trip in CreateRow, so it must be refreshed before that
        /// duty's rows are written.
        /// </summary>
        private Dictionary<int, String> _driverDutiesFromTrips;
        private Dictionary<int, String> _vehicleDutiesFromTrips;
        /// <summary>
        /// Taken from the first duty in GenerateReport; CancelChanges is called on it once the
        /// viewer is closed.
        /// </summary>
        private GlWorld _glWorld;

        #endregion ////-Atributes

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the Report class.
        /// </summary>
        public TripsByVehicleDutyReport() :
            base("TripsByVehicleDutyReport", "Report that display information about trips by Vehicle Duty.", global::System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)
        {
            this.IsActive = true;
            // Utils.SetResources runs before the dictionary for the current UI culture is loaded.
            Utils.SetResources();
            this.Resources = GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            this.ReportGroupName = "Duties";
            this.ReportSmallImageSource = "Image_ReportImage32";
            this.ReportLargeImageSource = "Image_ReportImage64";

        }

        #endregion ////-Constructor

        public ResourceDictionary Resources { get; set; }

        ResourceDictionary GetResources(string language)
        {
            // Only "pt-PT" and "en-US" are matched; any other culture, such as "es-ES", uses the
            // en-US file.
            switch (language)
            {
                case "pt-PT":
                    return Utils.GetResources(@"/LanvoLor.Reports;component/Resources/pt-PT/DutyReportResources.xaml", UriKind.Relative);
                case "en-US":
                    return Utils.GetResources(@"/LanvoLor.Reports;component/Resources/en-US/DutyReportResources.xaml", UriKind.Relative);
                default:
                    return Utils.GetResources(@"/LanvoLor.Reports;component/Resources/en-US/DutyReportResources.xaml", UriKind.Relative);
            }
        }

        /// <summary>
        /// The world is resolved first, and parameters and source are set before ShowDialog, which
        /// returns only when the viewer window closes.
        /// </summary>
        public override void GenerateReport(Object input, string reportLayoutPath, string title, Window owner)
        {
            this.elements = (IEnumerable)input;
            _glWorld = GetGLWorld(elements);

            ReportViewerWindow reportViewerWindow = new ReportViewerWindow();
            reportViewerWindow.Owner = owner;
            reportViewerWindow.Title = title;

            reportViewerWindow.CrystalReportViewer.ParameterFieldInfo = GetParameterFieldInfo();
            reportViewerWindow.CrystalReportViewer.ReportSource = GetReportLayout(reportLayoutPath);
            reportViewerWindow.ShowDialog();
            // Reached only after the modal viewer returns, so cancelling the world's changes
            // happens after viewing ends.
            _glWorld.CancelChanges();
        }

        /// <summary>
        /// Only the first element's World is used. An empty input throws NotSupportedException, and
        /// an element that is not a VehicleDuty fails the foreach cast with InvalidCastException.
        /// </summary>
        private GlWorld GetGLWorld(IEnumerable elements)
        {
            foreach (VehicleDuty element in elements)
            {
                return (GlWorld)element.World;
            }

            throw new NotSupportedException();
        }

        #region ReportLayout

        /// <summary>
        /// The layout is loaded and configured, MainTable is filled, and only then is the filled
        /// table bound as the data source.
        /// </summary>
        private Object GetReportLayout(string reportLayoutPath)
        {
            TripsbyVehicleDutyDataSet tripsbyVehicleDutyDataSet = new TripsbyVehicleDutyDataSet();
            ReportDocument reportDocument = new ReportDocument();
            reportDocument.Load(reportLayoutPath);

            Utils.SetReportLayoutConfig(reportDocument, this.Config);
            AddElementsToTable(tripsbyVehicleDutyDataSet.Tables["MainTable"]);

            reportDocument.SetDataSource(tripsbyVehicleDutyDataSet.Tables["MainTable"]);
            return reportDocument;
        }

        private void AddElementsToTable(DataTable dataTable)
        {
            foreach (VehicleDuty selectedVehicleDuty in elements)
            {
                _driverDutiesFromTrips = Utils.GetDriverDutiesFromTrips(selectedVehicleDuty.Trips);
                _vehicleDutiesFromTrips = Utils.GetVehicleDutiesFromTrips(selectedVehicleDuty.Trips);

                IList<WorkBlock> wbs = Utils.GetWorkblocks(selectedVehicleDuty.OrderedWorkBlocks);

                // Duties without work blocks are not dropped: the else branch adds a single row
                // with just the duty name.
                if (wbs.Count > 0)
                {
                    Node startNode = wbs[0].StartNode;
                    Node endNode = wbs[wbs.Count - 1].EndNode;

                    int? startTime = wbs[0].StartTime;
                    int? endTime = wbs[wbs.Count - 1].EndTime;
                    // Null until a block reports a distance, so a duty with no known distances
                    // leaves the column empty instead of 0. For example, 500, null and 300 sum to
                    // 800.
                    int? ddDistance = null;
                    // Adds EndTime minus StartTime for each block, for example blocks 420–600 and
                    // 660–840 give 180 + 180 = 360. A block missing either time throws on .Value.
                    int ddDuration = 0;
                    foreach (var wb in wbs)
                    {
                        int? distance = Utils.GetDistance(wb);
                        if (distance.HasValue)
                        {
                            if (!ddDistance.HasValue) ddDistance = 0;
                            ddDistance = ddDistance + distance.Value;
                        }
                        ddDuration =ddDuration + (wb.EndTime.Value - wb.StartTime.Value);
                    }

                    // Blocks without trips contribute no rows, since CreateRow loops over the
                    // block's trips.
                    foreach (WorkBlock wb in wbs)
                    {
                        CreateRow(dataTable, selectedVehicleDuty, wb, startNode, endNode, startTime, endTime, ddDistance, ddDuration);
                    }
                }
                else
                {
                    DataRow row = dataTable.NewRow();
                    row["DriverDuty"] = selectedVehicleDuty.Name;
                    dataTable.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Adds one row per trip in the block. The WB columns hold duty-level values that are
        /// identical on every row of the same duty; only the trip columns vary.
        /// </summary>
        private void CreateRow(DataTable table, VehicleDuty selectedVehicleDuty, WorkBlock wb, Node startNode, Node endNode, int? startTime, int? endTime, int? ddDistance,int ddDuration)
        {
            foreach (Trip trip in wb.Trips)
            {
                DataRow row = table.NewRow();
                row["DriverDuty"] = selectedVehicleDuty.Name;
                row["VehicleDuty"] = Utils.GetValue(_driverDutiesFromTrips, trip);
                row["WorkBlock"] = wb.Id;
                row["Trip"] = trip.StartTime + "-" + trip.Name;

                SetNodeName(row, "WBStartNode", startNode);
                SetNodeName(row, "WBEndNode", endNode);
                SetNodeName(row, "Trip_StartNode", trip.StartNode);
                SetNodeName(row, "Trip_EndNode", trip.EndNode);
                SetHour(row, "WBStartTime", startTime);
                SetHour(row, "WBEndTime", endTime);
                SetHour(row, "Trip_StartTime", trip.StartTime);
                SetHour(row, "Trip_EndTime", trip.EndTime);

                // The total over all of the duty's work blocks, formatted hh:mm, repeated on each
                // row.
                row["WBDuration"] = GetDuration(ddDuration);

                // A null total is written as an empty string so the cell is blank, not zero.
                if (!ddDistance.HasValue)
                {
                    row["WBDistance"] = string.Empty;
                }
                else
                {
                    row["WBDistance"] = ddDistance;
                }


                // Integer start and end are subtracted as int?, so a missing bound passes null to
                // the converter. Start 700 and end 760 give 60.
                row["Trip_Duration"] = GetDuration(trip.StartTimeInt, trip.EndTimeInt);

                int? distance = Utils.GetDistance(trip);
                if (!distance.HasValue)
                {
                    row["Trip_Distance"] = string.Empty;
                }
                else
                {
                    row["Trip_Distance"] = distance;
                }

                row["Obs"] = GetObs(trip);

                table.Rows.Add(row);
            }
        }

        private string GetDuration(int? duration)
        {
            IntTimeConverter intTimeConverter = new IntTimeConverter();
            return intTimeConverter.ConvertIntToTime(duration, "hh:mm");
        }

        /// <summary>
        /// Nullable subtraction: any null operand makes the difference null instead of throwing.
        /// </summary>
        private string GetDuration(int? start, int? end)
        {
            IntTimeConverter intTimeConverter = new IntTimeConverter();
            return intTimeConverter.ConvertIntToTime(end - start, "hh:mm");
        }

        /// <summary>
        /// Writes "---" when the node is null, otherwise the node's Name.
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
        /// Builds "time ShortName" pairs for used passing times only, joined with " &gt; ", with no
        /// separator before the first pair. The result is empty when no passing time is used.
        /// </summary>
        private string GetObs(Trip trip)
        {
            IntTimeConverter intTimeConverter = new IntTimeConverter();
            string obs = string.Empty;

            foreach (PassingTime pt in trip.PassingTimes)
            {
                if (pt.IsUsed)
                {
                    if (obs != string.Empty)
                    {
                        obs += " > ";
                    }
                    obs += intTimeConverter.ConvertIntToTime(pt.Time, "hh:mm") + " " + pt.Node.ShortName;
                }
            }
            return obs;
        }

        /// <summary>
        /// Only an empty string is replaced by "---"; a null value is written unchanged.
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
        /// Null values and converter output "__:__" both end up as "---", so missing and
        /// unconvertible times look the same in the report.
        /// </summary>
        private void SetHour(DataRow row, string column, int? value)
        {
            IntTimeConverter intTimeConverter = new IntTimeConverter();
            if (!value.HasValue)
            {
                row[column] = "---";
                return;
            }
            string time = intTimeConverter.ConvertIntToTime(value, "hh:mm");
            if (time == "__:__") time = "---";
            row[column] = time;
        }

        #endregion ////-ReportLayout

        #region Properties for ReportLayout

        /// <summary>
        /// Starts from the labels in GetFields, then adds the duty label with a colon, the title
        /// and Config's image path. An unknown resource key gives null from the indexer and
        /// ToString then throws.
        /// </summary>
        private ParameterFields GetParameterFieldInfo()
        {
            ParameterFields parameters = Utils.GetParameterFields(GetFields());
            parameters.Add(Utils.GetParameterField("DriverDuty", Resources["dutyReport_VehicleDuty"].ToString() + ":"));
            parameters.Add(Utils.GetParameterField("Title", Resources["dutyReport_TitleTripByVehicleDuty"].ToString()));
            parameters.Add(Utils.GetParameterField("ImageLocation", Config.ReportImage));
            return parameters;
        }

        /// <summary>
        /// Parameter names mapped to localized labels; each key may appear only once or
        /// Dictionary.Add throws.
        /// </summary>
        private Dictionary<string, string> GetFields()
        {
            var fields = new Dictionary<string, string>();
            fields.Add("VehicleDuty", Resources["dutyReport_Driver"].ToString());
            fields.Add("WorkBlock", Resources["dutyReport_WorkBlock"].ToString());
            fields.Add("Trips", Resources["dutyReport_Trips"].ToString());

            fields.Add("StartTime", Resources["dutyReport_StartTime"].ToString());
            fields.Add("EndTime", Resources["dutyReport_EndTime"].ToString());
            fields.Add("StartNode", Resources["dutyReport_StartNode"].ToString());
            fields.Add("EndNode", Resources["dutyReport_EndNode"].ToString());

            fields.Add("WBStartTime", Resources["dutyReport_WBStartTime"].ToString());
            fields.Add("WBEndTime", Resources["dutyReport_WBEndTime"].ToString());
            fields.Add("WBStartNode", Resources["dutyReport_WBStartNode"].ToString());
            fields.Add("WBEndNode", Resources["dutyReport_WBEndNode"].ToString());

            fields.Add("Duration", Resources["dutyReport_Duration"].ToString());
            fields.Add("Distance", Resources["dutyReport_Distance"].ToString());
            fields.Add("Schedule", Resources["dutyReport_Schedule"].ToString());
            fields.Add("Start", Resources["dutyReport_Start"].ToString());
            fields.Add("End", Resources["dutyReport_End"].ToString());
            return fields;
        }

        #endregion ////-Properties for ReportLayout
    }
}
