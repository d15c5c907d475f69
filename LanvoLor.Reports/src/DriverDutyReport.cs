/*
 * Builds and shows a Crystal Reports view that lists the work blocks of driver duties.
 * GenerateReport stores the input sequence and attaches localized parameter fields to the viewer.
 * It then loads the layout and fills its "MainTable" with one row per work block of each duty, in
 * the order OrderedWorkBlocks gives. Header texts come from a resource dictionary that the
 * constructor picks once from the current UI culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.Reports.DriverDuties;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.Reports
{
    public class DriverDutyReport: Report
    {
        #region -- Class variables --

        /// <summary>
        /// Holds the input sequence from the latest GenerateReport call. AddElementsToTable reads
        /// it, so it must be set before the layout is built.
        /// </summary>
        private IEnumerable elements;

        #endregion

        #region -- Constructor --

        public DriverDutyReport()
            : base(
                "DriverDutyReport",
                "Report that display information about schedules by Driver Duty",
                "LanvoLor.Reports")
        {
            IsActive = true;
            Utils.SetResources();
            Resources = GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            ReportGroupName = "Duties";
            ReportSmallImageSource = "Image_ReportImage32";
            ReportLargeImageSource = "Image_ReportImage64";
        }

        #endregion

        #region -- Properties --

        public ResourceDictionary Resources { get; set; }

        #endregion

        #region -- Resources --

        private ResourceDictionary GetResources(string language)
        {
            // Only the exact names "pt-PT" and "en-US" match. Any other culture, including "pt-BR"
            // or "en-GB", falls back to the en-US resources.
            switch (language)
            {
                case "pt-PT":
                {
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/pt-PT/DutyReportResources.xaml",
                        UriKind.Relative);
                }
                case "en-US":
                {
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/DutyReportResources.xaml",
                        UriKind.Relative);
                }
                default:
                {
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/DutyReportResources.xaml",
                        UriKind.Relative);
                }
            }
        }

        #endregion

        #region -- Overrides --

        public override void GenerateReport(object input, string reportLayoutPath, string title, Window owner)
        {
            // The cast fails for input that is not an IEnumerable. Its items are cast to
            // DriverDuty only later, while the table is being filled.
            elements = (IEnumerable) input;
            var viewer = new ReportViewerWindow
            {
                Owner = owner,
                Title = title
            };
            viewer.CrystalReportViewer.ParameterFieldInfo = GetParameterFieldInfo();
            // GetReportLayout runs here, so elements is read at this point. ShowDialog below
            // blocks until the viewer window closes.
            viewer.CrystalReportViewer.ReportSource = GetReportLayout(reportLayoutPath);
            viewer.ShowDialog();
        }

        #endregion

        #region -- Data Structure Methods --

        private object GetReportLayout(string reportLayoutPath)
        {
            var ds = new DriverDutyDataSet();
            var document = new ReportDocument();
            document.Load(reportLayoutPath);
            Utils.SetReportLayoutConfig(document, Config);
            // The rows go into the typed DriverDutyDataSet table before SetDataSource binds it.
            // That table must have every column that CreateRow writes.
            AddElementsToTable(ds.Tables["MainTable"]);
            document.SetDataSource(ds.Tables["MainTable"]);
            return document;
        }

        private void AddElementsToTable(DataTable dataTable)
        {
            // The foreach casts each item to DriverDuty, so an item of any other type throws
            // InvalidCastException. A duty with no work blocks adds no rows.
            foreach (DriverDuty dd in elements)
            {
                foreach (var wb in dd.OrderedWorkBlocks)
                {
                    CreateRow(dataTable, dd, wb);
                }
            }
        }

        private void CreateRow(DataTable table, DriverDuty selectedDriverDuty, WorkBlock wb)
        {
            var converter = new IntTimeConverter();
            var vdName = string.Empty;
            // Joins the vehicle duty names with ", ", so a block shared by duties named A and B
            // gives "A, B". A block with no vehicle duties leaves the cell empty.
            foreach (var vd in wb.VehicleDuties)
            {
                if (vdName != string.Empty)
                {
                    vdName += ", ";
                }
                vdName += vd.Name;
            }
            // Start, end and duration all use the "hh:mm" format. The duration is the plain
            // difference EndTime - StartTime, formatted the same way.
            CreateRow(table,
                      vdName,
                      selectedDriverDuty.Name,
                      converter.ConvertIntToTime(wb.StartTime, "hh:mm"),
                      converter.ConvertIntToTime(wb.EndTime, "hh:mm"),
                      Utils.GetName(wb.StartNode),
                      Utils.GetName(wb.EndNode),
                      converter.ConvertIntToTime(wb.EndTime - wb.StartTime, "hh:mm"),
                      Utils.GetDistance(wb));
        }

        private void CreateRow(DataTable table, string vehicleDutyName, string driverDutyName, string startTime,
                               string endTime, string startNode, string endNode, string duration, int? distance)
        {
            DataRow dataRow = table.NewRow();
            dataRow["VehicleDuty"] = vehicleDutyName;
            dataRow["DriverDuty"] = driverDutyName;
            dataRow["StartTime"] = startTime;
            dataRow["EndTime"] = endTime;
            // Only an exactly empty node name gets the "---" placeholder; a null name is not
            // replaced.
            if (startNode == string.Empty)
            {
                dataRow["StartNode"] = "---";
            }
            else
            {
                dataRow["StartNode"] = startNode;
            }

            if (endNode == string.Empty)
            {
                dataRow["EndNode"] = "---";
            }
            else
            {
                dataRow["EndNode"] = endNode;
            }
            
            dataRow["Duration"] = duration;
            // A null distance shows "---", and otherwise the integer is stored. The Distance
            // column therefore has to accept both a string and a number.
            if (distance == null)
            {
                dataRow["Distance"] = "---";
            }
            else
            {
                dataRow["Distance"] = distance;
            }
            table.Rows.Add(dataRow);
        }

        #endregion

        #region -- Fields Methods --

        private ParameterFields GetParameterFieldInfo()
        {
            // Three parameters are added after the column headers: the "DriverDuty" label with a
            // colon appended, the report title and Config.ReportImage.
            ParameterFields parameterFields = Utils.GetParameterFields(GetFields());
            parameterFields.Add(Utils.GetParameterField("DriverDuty", Resources["dutyReport_DriverDuty"].ToString() + ":"));            
            parameterFields.Add(Utils.GetParameterField("Title", Resources["dutyReport_TitleDriverDuty"].ToString()));
            parameterFields.Add(Utils.GetParameterField("ImageLocation", Config.ReportImage));
            return parameterFields;
        }

        private Dictionary<string, string> GetFields()
        {
            // Keys are layout column names and values are localized headers. Each resource key
            // must exist, because its value is dereferenced with ToString. Dictionary.Add also
            // needs the keys to be distinct.
            var fields = new Dictionary<string, string>();
            fields.Add("VehicleDuty", Resources["dutyReport_VehicleDuty"].ToString());
            fields.Add("StartTime", Resources["dutyReport_WBStartTime"].ToString());
            fields.Add("EndTime", Resources["dutyReport_WBEndTime"].ToString());
            fields.Add("StartNode", Resources["dutyReport_WBStartNode"].ToString());
            fields.Add("EndNode", Resources["dutyReport_WBEndNode"].ToString());
            fields.Add("Duration", Resources["dutyReport_Duration"].ToString());
            fields.Add("Distance", Resources["dutyReport_Distance"].ToString());
            return fields;
        }

        #endregion
    }
}
