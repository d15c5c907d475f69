/*
 * Builds a Crystal Reports timetable of trip passing times, grouped by node and line, and shows it
 * in a modal viewer window. GenerateReport stores the input nodes and opens the viewer. The
 * viewer's source comes from GetReportLayout, which fills a data table through AddElementsToTable.
 * That method first gathers hour and minute passings per node and line into a NodeScheduleList,
 * then flattens them into one row per minute. The report parameters take the title from the
 * localized resource dictionary chosen in the constructor and the image from Config.
 */
using System;
using System.Collections;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.Reports.Base;
using CrystalDecisions.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Collections.Generic;
using LanvoLor.Reports.Nodes;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.Reports.Nodes
{
    public class ScheduleByNodeReport : Report
    {
        /// <summary>
        /// Set by GenerateReport and read by AddElementsToTable, which casts each element to Node,
        /// so the input must contain only nodes.
        /// </summary>
        private IEnumerable _elements;
        private int _emptyDistance;
        private int _normalDistance;

        public ScheduleByNodeReport()
            : base("ScheduleByNodeReport", "Report that display information about schedules by Node", "LanvoLor.Reports")
        {
            IsActive = true;
            Utils.SetResources();
            // The resources are picked once, at construction, from the current UI culture, so a
            // later culture change does not reload them.
            this.Resources = GetResources(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            ReportGroupName = "Network";
            ReportSmallImageSource = "Image_ReportImage32";
            ReportLargeImageSource = "Image_ReportImage64";
        }

        public ResourceDictionary Resources { get; set; }

        public bool HasEmtpyTrip { get; set; }

        private ResourceDictionary GetResources(string language)
        {
            // Only pt-PT and en-US are matched by name; any other culture name falls back to the
            // en-US dictionary.
            switch (language)
            {
                case "pt-PT":
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/pt-PT/NodeReportResources.xaml", UriKind.Relative);
                case "en-US":
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/NodeReportResources.xaml", UriKind.Relative);
                default:
                    return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/NodeReportResources.xaml", UriKind.Relative);
            }
        }

        
        public override void GenerateReport(object input, string reportLayoutPath, string title, Window owner)
        {
            // This must be assigned before GetReportLayout runs, because filling the table reads
            // it.
            _elements = (IEnumerable)input;
            var reportViewer = new ReportViewerWindow { Owner = owner, Title = title, CrystalReportViewer = { ReportSource = GetReportLayout(reportLayoutPath), ParameterFieldInfo = GetParameterFieldInfo() } };
            // ShowDialog blocks until the viewer window is closed.
            reportViewer.ShowDialog();
        }

        private object GetReportLayout(string reportLayoutPath)
        {
            var rd = new ReportDocument();
            rd.Load(reportLayoutPath);
            Utils.SetReportLayoutConfig(rd, Config);
            var ds = new NodeDataSet();
            // Only the table named MainTable is filled, and it alone is bound as the report's data
            // source.
            AddElementsToTable(ds.Tables["MainTable"]);
            rd.SetDataSource(ds.Tables["MainTable"]);
            return rd;
        }

        private void AddElementsToTable(DataTable dataTable)
        {
            NodeScheduleList nodeScheduleList = new NodeScheduleList();
            IntTimeConverter intTimeConverter = new IntTimeConverter();
            foreach (Node node in _elements)
            {
                GlWorld glWorld = (GlWorld)node.World;
                // Every trip in the node's world schedule is scanned for each node, so the work
                // grows with the number of nodes times the number of trips.
                foreach (var schedule_trip in glWorld.GlDocument.Schedule.Trips)
                {
                    if (!schedule_trip.IsEmpty)
                    {
                        foreach (PassingTime passingTime in schedule_trip.PassingTimes)
                        {
                            // The index is found by searching the list. It lets the check below
                            // exclude the trip's final passing time, so a trip's last entry is
                            // never listed.
                            int index = schedule_trip.GetList("PassingTimes").IndexOf(passingTime);
                            if (passingTime.IsUsed && passingTime.Node.Id == node.Id && index < schedule_trip.GetCount("PassingTimes") - 1)
                            {
                                string aux = intTimeConverter.ConvertIntToTime(passingTime.Time, "hh:mm");
                                // The first two characters of the formatted string become the hour
                                // and characters four and five become the minute, so "07:45" gives
                                // hour 7 and minute 45.
                                int hour = int.Parse(aux.Substring(0, 2));
                                int min = int.Parse(aux.Substring(3, 2));

                                nodeScheduleList.GetMin(passingTime.Node, schedule_trip.Line, hour);
                                nodeScheduleList.Add(passingTime.Node, schedule_trip.Line, hour, min);
                                nodeScheduleList.GetMin(passingTime.Node, schedule_trip.Line, hour);
                            }
                        }
                    }
                }
            }
            foreach (NodeSchedule nodeSchedule in nodeScheduleList.Items)
            {
                // Every hour from the node-line's earliest to its latest hour is visited,
                // including hours that have no passings.
                for (int i = nodeSchedule.GetMinHour(); i <= nodeSchedule.GetMaxHour(); i++)
                {
                    // Row numbering restarts at 1 within each hour.
                    int rowNumber = 0;
                    List<int> mins = nodeSchedule.GetPassingsTime(i);
                    if (mins != null)
                    {
                        foreach (int min in mins)
                        {
                            rowNumber++;
                            CreateRow(dataTable, nodeSchedule.Line, nodeSchedule.Node, i, min, rowNumber);
                        }
                    }
                    else
                    {
                        // When no minute list comes back for an hour, a placeholder row with a
                        // blank minute and Row 0 keeps that hour visible in the report.
                        DataRow row = dataTable.NewRow();
                        row["Line"] = nodeSchedule.Line.Name;
                        row["Node"] = nodeSchedule.Node.Name;
                        row["Hour"] = i.ToString("d2");
                        row["Min"] = " ";
                        row["Row"] = 0;
                        dataTable.Rows.Add(row);
                    }
                }
            }
        }

        private void CreateRow(DataTable dataTable, Line line, Node node, int hour, int min, int rowNumber)
        {
            DataRow row = dataTable.NewRow();
            row["Line"] = line.Name;
            row["Node"] = node.Name;
            // The "d2" format pads to two digits, so 5 becomes "05".
            row["Hour"] = hour.ToString("d2");
            row["Min"] = min.ToString("d2");
            row["Row"] = rowNumber;
            dataTable.Rows.Add(row);
        }

        private ParameterFields GetParameterFieldInfo()
        {
            // GetFields returns an empty dictionary, so the only parameters are the Title and
            // ImageLocation added below.
            ParameterFields pFields = Utils.GetParameterFields(GetFields());
            pFields.Add(Utils.GetParameterField("Title", Resources["nodeReport_Title"].ToString()));
            pFields.Add(Utils.GetParameterField("ImageLocation", Config.ReportImage));

            return pFields;
        }

        private Dictionary<string, string> GetFields()
        {
            var paramFields = new Dictionary<string, string>();
            return paramFields;
        }
    }
}
