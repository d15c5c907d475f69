/*
 * Shows vehicle-duty schedules in a modal Crystal Reports viewer. The constructor loads a
 * localized resource dictionary. GenerateReport stores the input collection, builds parameter
 * fields from those resource strings, then loads the layout file and fills its MainTable with one
 * row per work block. The stored collection must be set before GetReportLayout runs, because
 * AddElementsToTable reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using CrystalDecisions.Shared;
using LanvoLor.Domain.Schedule;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.Reports
{
    public class VehicleDutyReport : Report
    {

        /// <summary>
        /// Set by GenerateReport and read by AddElementsToTable. Each item is cast to VehicleDuty
        /// during enumeration, so an item of any other type throws InvalidCastException.
        /// </summary>
        private IEnumerable _elements;

        public VehicleDutyReport() :
            base("VehicleDutyReport", "Report that display information about schedules by Vehicle Duty", "LanvoLor.Reports")
        {
            IsActive = true;
            Utils.SetResources();
            // Must be loaded here, because GetParameterFieldInfo and GetFields read their keys
            // from it.
            Resources = GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            ReportGroupName = "Duties";
            ReportSmallImageSource = "Image_ReportImage32";
            ReportLargeImageSource = "Image_ReportImage64";
        }

        public ResourceDictionary Resources { get; set; }

        ResourceDictionary GetResources(string language)
        {
            // Only "pt-PT" gets its own dictionary; "en-US" and any other culture, such as
            // "fr-FR", use the en-US file.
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

        public override void GenerateReport(object input, string reportLayoutPath, string title, Window owner)
        {
            // Throws if input is not IEnumerable. A null input passes this cast and fails later in
            // the foreach of AddElementsToTable.
            _elements = (IEnumerable)input;

            var reportViewer = new ReportViewerWindow {Owner = owner, Title = title};

            reportViewer.CrystalReportViewer.ParameterFieldInfo = GetParameterFieldInfo();
            // GetReportLayout reads _elements, so it has to run after the assignment above;
            // ShowDialog then blocks until the viewer is closed.
            reportViewer.CrystalReportViewer.ReportSource = GetReportLayout(reportLayoutPath);
            reportViewer.ShowDialog();
        }

        object GetReportLayout(string reportLayoutPath)
        {
            var dataSet = new VehicleDuties.VehicleDutyDataSet();
            var reportDoc = new CrystalDecisions.CrystalReports.Engine.ReportDocument();

            reportDoc.Load(reportLayoutPath);

            // Layout settings are applied to the loaded document before any data is bound to it.
            Utils.SetReportLayoutConfig(reportDoc, Config);

            // The table is filled before SetDataSource, so the report is bound to populated rows.
            AddElementsToTable(dataSet.Tables["MainTable"]);

            reportDoc.SetDataSource(dataSet.Tables["MainTable"]);

            return reportDoc;
        }


        void AddElementsToTable(DataTable dataTable)
        {
            // Adds one row per work block, in OrderedWorkBlocks order. A vehicle duty with no work
            // blocks adds no rows.
            foreach (VehicleDuty selectedVehicleDuty in _elements)
                foreach (WorkBlock wb in selectedVehicleDuty.OrderedWorkBlocks)
                    CreateRow(dataTable, selectedVehicleDuty, wb);
        }

        void CreateRow(DataTable table, VehicleDuty selectedVehicleDuty, WorkBlock wb)
        {
            IntTimeConverter timeConverter = new IntTimeConverter();
            var driverDutyName = string.Empty;

            // Joins driver duty names with ", ", so duties D1 and D2 give "D1, D2". A block with
            // no driver duties gets an empty string.
            foreach (DriverDuty dd in wb.DriverDuties)
            {
                // Add more than one driver duty
                if (driverDutyName != string.Empty)
                    driverDutyName += ", ";

                driverDutyName += dd.Name;
            }

            // Duration is EndTime minus StartTime, formatted by the same converter and pattern as
            // the two times.
            CreateRow(table, selectedVehicleDuty.Name, driverDutyName
                , timeConverter.ConvertIntToTime(wb.StartTime, "hh:mm")
                , timeConverter.ConvertIntToTime(wb.EndTime, "hh:mm")
                , Utils.GetName(wb.StartNode)
                , Utils.GetName(wb.EndNode)
                , timeConverter.ConvertIntToTime((wb.EndTime - wb.StartTime), "hh:mm")
                , Utils.GetDistance(wb));
        }

        void CreateRow(DataTable table, string vehicleDutyName, string driverDutyName, string startTime,
            string endTime, string startNode, string endNode, string duration, int? distance)
        {
            DataRow row = table.NewRow();

            row["VehicleDuty"] = vehicleDutyName;
            row["DriverDuty"] = driverDutyName;
            row["StartTime"] = startTime;
            row["EndTime"] = endTime;

            // Only an empty node name is replaced by "---"; any other value is stored as given.
            if (startNode == string.Empty)
                row["StartNode"] = "---";
            else
                row["StartNode"] = startNode;

            if (endNode == string.Empty)
                row["EndNode"] = "---";
            else
                row["EndNode"] = endNode;

            row["Duration"] = duration;

            // A missing distance is shown as "---"; otherwise the int value itself is stored, so
            // this column receives either text or a number.
            if (!distance.HasValue)
                row["Distance"] = "---";
            else
                row["Distance"] = distance;

            table.Rows.Add(row);
        }

        ParameterFields GetParameterFieldInfo()
        {
            // GetFields supplies the localized column captions. VehicleDuty and Title are added
            // separately, and the VehicleDuty label gets a trailing colon.
            ParameterFields pfFields = Utils.GetParameterFields(GetFields());

            pfFields.Add(Utils.GetParameterField("VehicleDuty", Resources["dutyReport_VehicleDuty"].ToString() + ":"));
            pfFields.Add(Utils.GetParameterField("Title", Resources["dutyReport_TitleVehicleDuty"].ToString()));

            pfFields.Add(Utils.GetParameterField("ImageLocation", Config.ReportImage));

            return pfFields;
        }

        Dictionary<string, string> GetFields()
        {
            var pfFields = new Dictionary<string, string>();

            // Keys match the column names filled in CreateRow. A missing resource key returns
            // null, and ToString then throws NullReferenceException.
            pfFields.Add("DriverDuty", Resources["dutyReport_DriverDuty"].ToString());
            pfFields.Add("StartTime", Resources["dutyReport_WBStartTime"].ToString());
            pfFields.Add("EndTime", Resources["dutyReport_WBEndTime"].ToString());
            pfFields.Add("StartNode", Resources["dutyReport_WBStartNode"].ToString());
            pfFields.Add("EndNode", Resources["dutyReport_WBEndNode"].ToString());
            pfFields.Add("Duration", Resources["dutyReport_Duration"].ToString());
            pfFields.Add("Distance", Resources["dutyReport_Distance"].ToString());

            return pfFields;
        }
    }
}
