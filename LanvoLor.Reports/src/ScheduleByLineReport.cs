/*
 * Builds a Crystal Reports schedule listing for the lines in a LineSelection and shows it in a
 * modal viewer. GenerateReport stores the selection. GetReportLayout then loads the layout,
 * applies the page-break setting and fills the MainTable of a LineDataSet through
 * AddElementsToTable. That method groups each line's trips by orientation and has CreateRows write
 * one row per passing time. Node names get their sorted position from Utils.GetNodesOrder as a
 * prefix, and the running distance totals live in fields shared by the table-filling methods.
 */
using LanvoLor.BusinessLogic.Network;
using LanvoLor.BusinessLogic.Network.SortNodes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.Reports;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Converters;
using System.Collections.Generic;
using System.Data;
using CrystalDecisions.Shared;
using System.Windows;
using System.Threading;
using Dradetro.FieldValues.Base;
using LanvoLor.Reports.Lines;
using CrystalDecisions.CrystalReports.Engine;
using System.Collections;
using System;

namespace LanvoLor.Reports
{
  public class ScheduleByLineReport : Report
  {
    /// <summary>
    /// Set by GenerateReport and read while the table is filled, so GenerateReport must assign it
    /// before GetReportLayout runs.
    /// </summary>
    private LineSelection _lineSelection;
    /// <summary>
    /// Node order per orientation name for the line being processed; replaced for each line and
    /// read by GetNodeName.
    /// </summary>
    private Dictionary<string, List<NodeOrder>> _nodeOrder;
    /// <summary>
    /// Running distance totals for empty and non-empty trips; reset once per table fill, not per
    /// line or orientation.
    /// </summary>
    private int _emptyDistance;
    private int _normalDistance;

    public ScheduleByLineReport()
      : base("ScheduleByLineReport", "Report that display information about schedules by Line", "LanvoLor.Reports")
    {
      IsActive = true;
      // Adds the shared image dictionary to the application resources unless it is already merged.
      Utils.SetResources();
      Resources = GetResources(Thread.CurrentThread.CurrentUICulture.Name);
      ReportGroupName = "Network";
      _nodeOrder = new Dictionary<string, List<NodeOrder>>();

      ReportSmallImageSource = "Image_ReportImage32";
      ReportLargeImageSource = "Image_ReportImage64";
    }

    public ResourceDictionary Resources { get; set; }

    public bool HasEmtpyTrip { get; set; }

    /// <summary>
    /// Any culture other than pt-PT or en-US, e.g. fr-FR, falls back to the en-US dictionary.
    /// </summary>
    private ResourceDictionary GetResources(string language)
    {
      switch (language)
      {
        case "pt-PT":
          return Utils.GetResources("/LanvoLor.Reports;component/Resources/pt-PT/LineReportResources.xaml", UriKind.Relative);

        case "en-US":
          return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/LineReportResources.xaml", UriKind.Relative);
      }

      return Utils.GetResources("/LanvoLor.Reports;component/Resources/en-US/LineReportResources.xaml", UriKind.Relative);
    }

    public override void GenerateReport(object input, string reportLayoutPath, string title, Window owner)
    {
      // The input must be a LineSelection; any other type throws InvalidCastException here.
      _lineSelection = (LineSelection)input;
      HasEmtpyTrip = _lineSelection.HasEmptyTrips;
      var viewer = new ReportViewerWindow();
      viewer.Owner = owner;
      viewer.Title = title;

      // Building the report source fills the whole table at once, so all data is gathered before
      // the viewer opens.
      viewer.CrystalReportViewer.ReportSource = GetReportLayout(reportLayoutPath);
      viewer.CrystalReportViewer.ParameterFieldInfo = GetParameterFieldInfo();

      viewer.ShowDialog();
    }

    private ReportDocument GetReportLayout(string reportLayoutPath)
    {
      ReportDocument report = new ReportDocument();
      report.Load(reportLayoutPath);

      Utils.SetReportLayoutConfig(report, Config);

      LineDataSet dataset = new LineDataSet();

      // MainTable is filled before it is bound as the data source; the column names written in
      // CreateRows must exist in this table.
      AddElementsToTable(dataset.Tables["MainTable"]);

      report.SetDataSource(dataset.Tables["MainTable"]);

      return report;
    }

    private void AddElementsToTable(DataTable dataTable)
    {
      // Totals add up across every selected line and orientation, and rows are written after each
      // orientation's trips are summed. E.g. an orientation with trips of 10 and 20 shows 30 on
      // its rows; a following orientation with one trip of 5 shows 35.
      _emptyDistance = 0;
      _normalDistance = 0;
      foreach (Line selectedLine in _lineSelection)
      {
        GlWorld world = (GlWorld)selectedLine.World;

        LineAction lineAction = new LineAction((GlDocument)((LanvoLor.Domain.Network.Network)selectedLine.Parent).Parent);

        // Empty trips are included only when the selection asks for them.
        IEnumerable tripsFromSelectedLine = lineAction.GetTrip(_lineSelection.HasEmptyTrips, selectedLine);

        // Keys are orientation names, so trips are matched to groups by GetOrientationName rather
        // than by the integer value.
        _nodeOrder = Utils.GetNodesOrder(selectedLine, tripsFromSelectedLine);

        foreach (string key in _nodeOrder.Keys)
        {
          List<Trip> tripsByOrientation = new List<Trip>();
          foreach (Trip trip in tripsFromSelectedLine)
          {
            // A trip is summed and listed only under the key equal to its orientation name; a key
            // with no matching trips produces no rows.
            if (GetOrientationName(trip.Orientation) == key)
            {
              tripsByOrientation.Add(trip);
              // Trips without a total distance add nothing to either total.
              if (trip.IsEmpty)
              {
                if (trip.Path.TotalDistance != null)
                {
                  _emptyDistance += trip.Path.TotalDistance.Value;
                }
              }
              if (!trip.IsEmpty)
              {
                if (trip.Path.TotalDistance != null)
                {
                  _normalDistance += trip.Path.TotalDistance.Value;
                }
              }
            }
          }

          foreach (Trip trip in tripsByOrientation)
          {
            CreateRows(dataTable, selectedLine, trip);
          }
        }
      }
    }
    /// <summary>
    /// Writes one row per passing time, repeating the line, orientation label, trip key and the
    /// current distance totals on each row.
    /// </summary>
    private void CreateRows(DataTable dataTable, Line selectedLine, Trip trip)
    {
      IntTimeConverter converter = new IntTimeConverter();
      string orientation = GetOrientationName(trip.Orientation);

      foreach (PassingTime pt in trip.PassingTimes)
      {
        DataRow row;
        row = dataTable.NewRow();
        row["Line"] = selectedLine.Name;
        row["Orientation"] = GetOrientationLabel(trip.Orientation);
        // Start time and name joined by an underscore identify the trip, e.g. start time 480 and
        // name T1 give 480_T1.
        row["Trip"] = trip.StartTime + "_" + trip.Name;
        row["Node"] = GetNodeName(pt.Node, trip);

        if (pt.Time != null)
        {
          // The integer time is converted to hh:mm text; a missing time leaves the cell empty.
          row["Time"] = (converter.ConvertIntToTime(pt.Time, "hh:mm"));
        }
        else
        {
          row["Time"] = string.Empty;
        }

        // Distances are shown with the localized text only when positive; a zero total leaves the
        // column empty.
        row["Normal"] = _normalDistance > 0 ? string.Format(Resources["lineReport_NormalDistance"].ToString(), _normalDistance) : string.Empty;
        row["Empty"] = _emptyDistance > 0 ? string.Format(Resources["lineReport_EmptyDistance"].ToString(), _emptyDistance) : string.Empty;

        dataTable.Rows.Add(row);
      }
    }

    /// <summary>
    /// Looks up the node's position for the trip's orientation. One- and two-digit positions get
    /// leading zeros, so position 7 for node Depot gives 007Depot and 42 gives 042Depot; a node
    /// with no position (-1) keeps its plain name.
    /// </summary>
    private string GetNodeName(Node node, Trip trip)
    {
      int order = Utils.GetOrder(node.Id, GetOrientationName(trip.Orientation), _nodeOrder);
      string zerosAddLabel = string.Empty;

      if (order == -1)
      {
        return node.Name;
      }
      else
      {
        if (order.ToString().Length == 1)
        {
          zerosAddLabel = "00" + order.ToString();
        }
        else if (order.ToString().Length == 2)
        {
          zerosAddLabel = "0" + order.ToString();
        }

        return zerosAddLabel + node.Name;
      }
    }

    /// <summary>
    /// Returns the enum item name for the value from the Trip entity's Orientation field type;
    /// these names are the keys of the node order dictionary.
    /// </summary>
    private string GetOrientationName(int orientation)
    {
      FTEnum eType = (FTEnum)Trip.EntityType.GetField("Orientation").FieldType;
      return eType.GetItem(orientation).Name;
    }

    /// <summary>
    /// Resolves the display label through the enum item's label key in the application resources.
    /// </summary>
    private string GetOrientationLabel(int orientation)
    {
      FTEnum eType = (FTEnum)Trip.EntityType.GetField("Orientation").FieldType;
      return Application.Current.Resources[eType.GetItem(orientation).LabelKey].ToString();
    }

    /// <summary>
    /// Combines the localized Line and Orientation captions with the title, the configured report
    /// image and the note text into the layout's parameters.
    /// </summary>
    private ParameterFields GetParameterFieldInfo()
    {
      ParameterFields paramFields = Utils.GetParameterFields(GetFields());

      paramFields.Add(Utils.GetParameterField("Title", Resources["lineReport_Title"].ToString()));
      paramFields.Add(Utils.GetParameterField("ImageLocation", Config.ReportImage));

      paramFields.Add(Utils.GetParameterField("Note", Resources["lineReport_Notes"].ToString()));
      return paramFields;
    }

    private Dictionary<string, string> GetFields()
    {
      Dictionary<string, string> items = new Dictionary<string, string>();

      items.Add("Line", Resources["lineReport_Line"].ToString());
      items.Add("Orientation", Resources["lineReport_Orientation"].ToString());

      return items;
    }
  }
}
