/*
 * Holds shared helpers for the reports: resource loading, Crystal Reports parameters and page
 * breaks, distance sums, node ordering by orientation and workblock merging. GetNodesOrder groups
 * a line's trips by orientation and passes them to NodesAutomaticSort; for Round it first rebuilds
 * the trips on copied paths, where a node visited twice becomes a separate node. GetWorkblocks
 * chains workblocks that meet end to start, and CreateWorkblock builds one combined block. It
 * trims the first and last trips to the block's span with CreateTrip. Copies get Ids offset by the
 * 9999 constants, which GetValue undoes to reach the original trip's entry.
 */
using LanvoLor.BusinessLogic.Network.SortNodes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Dradetro.Reports.Base;
using System.Collections.ObjectModel;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Reports
{
  public static class Utils
  {
    /// <summary>
    /// Offsets added to original Ids for trip copies and merged workblocks; GetValue subtracts
    /// TripId to map a copy back to its original.
    /// </summary>
    private static int TripId = 9999;
    private static int WorkblockId = 9999;

    public static ResourceDictionary GetResources(string filePath, UriKind uriKind)
    {
      ResourceDictionary res = new ResourceDictionary();
      res.Source = new Uri(filePath, uriKind);

      return res;
    }

    /// <summary>
    /// Compares Source Uris with the merged dictionaries so repeated calls add the image dictionary
    /// only once.
    /// </summary>
    internal static void SetResources()
    {
      ResourceDictionary resImage = Application.Current.Resources;
      ResourceDictionary dictionary = new ResourceDictionary();
      dictionary.Source = new Uri("/LanvoLor.Reports;component/Resources/ImageResources.xaml", UriKind.Relative);

      bool containsResource = false;

      foreach (var source in Application.Current.Resources.MergedDictionaries)
      {
        if (source.Source == dictionary.Source)
        {
          containsResource = true;
        }
      }

      if (!containsResource)
      {
        Application.Current.Resources.MergedDictionaries.Add(dictionary);
      }
    }

    /// <summary>
    /// Builds a parameter carrying a single discrete current value.
    /// </summary>
    public static ParameterField GetParameterField(string name, string value)
    {
      ParameterField parameterField = new ParameterField();
      parameterField.Name = name;

      ParameterDiscreteValue currentValue = new ParameterDiscreteValue();
      currentValue.Value = value;

      parameterField.CurrentValues.Add(currentValue);

      return parameterField;
    }

    public static ParameterFields GetParameterFields(Dictionary<string, string> fields)
    {
      ParameterFields parameterFields = new ParameterFields();

      foreach (string key in fields.Keys)
      {
        string param = string.Empty;
        fields.TryGetValue(key, out param);

        parameterFields.Add(Utils.GetParameterField(key, param));
      }

      return parameterFields;
    }

    /// <summary>
    /// Sets the page-break-after flag of every section in each group footer area from the config;
    /// other areas are left as loaded.
    /// </summary>
    public static void SetReportLayoutConfig(ReportDocument report, ReportLayoutConfig config)
    {
      foreach (Area areaItem in report.ReportDefinition.Areas)
      {
        if (areaItem.Kind == AreaSectionKind.GroupFooter)
        {
          foreach (Section sectionItem in areaItem.Sections)
          {
            sectionItem.SectionFormat.EnableNewPageAfter = config.BreakNewPage;
          }
        }
      }
    }

    /// <summary>
    /// Sums the distances of the trips that have one. Returns null only when no trip has a
    /// distance, including a block with no trips.
    /// </summary>
    public static int? GetDistance(WorkBlock wb)
    {
      int distance = 0;
      bool hasDistance = false;

      foreach (var trip in wb.Trips)
      {
        if (trip.Path.TotalDistance.HasValue)
        {
          hasDistance = true;
          distance += trip.Path.TotalDistance.Value;
        }
      }

      if (!hasDistance)
      {
        return null;
      }

      return distance;
    }

    public static int? GetDistance(Trip trip)
    {
      return trip.Path.TotalDistance;
    }

    public static string GetName(Node node)
    {
      if (node == null)
      {
        return string.Empty;
      }

      return node.Name;
    }

    /// <summary>
    /// Builds one entry per orientation enum item, keyed by item name, holding NodesAutomaticSort's
    /// node order for that orientation's trips; an orientation with no trips is sorted from an
    /// empty list.
    /// </summary>
    public static Dictionary<string, List<NodeOrder>> GetNodesOrder(Line selectedLine, IEnumerable tripsFromSelectedLine)
    {
      try
      {
        Dictionary<string, List<NodeOrder>> dictionaryNodeOrder = new Dictionary<string, List<NodeOrder>>();
        FTEnum fieldType = (FTEnum)Trip.EntityType.GetField("Orientation").FieldType;
        NodesAutomaticSort nodesSort = null;

        GlWorld world = (GlWorld)selectedLine.World;
        foreach (FTEnumItem enumItem in fieldType.EnumItems)
        {
          List<Trip> tripsByOrtiention = new List<Trip>();

          foreach (Trip trip in tripsFromSelectedLine)
          {
            if (trip.Orientation == enumItem.Value)
            {
              tripsByOrtiention.Add(trip);
            }
          }
          // Round trips are replaced by copies on paths where repeated visits are distinct nodes,
          // so the sort receives a separate node for each visit.
          if (enumItem.Name == "Round")
          {
            tripsByOrtiention = CreateNewTrips(tripsByOrtiention);
          }
          nodesSort = new NodesAutomaticSort(tripsByOrtiention);
          dictionaryNodeOrder.Add(enumItem.Name, nodesSort.Nodes);
        }

        return dictionaryNodeOrder;
      }
      catch (System.Exception)
      {
        // On any exception the changes in the line's world are cancelled and null is returned
        // instead of a partial dictionary.
        selectedLine.World.CancelChanges();
        return null;
      }
    }

    /// <summary>
    /// Replaces each trip in its schedule with a new trip on a copied path, sharing one copy per
    /// original path. Passing times are mapped by index onto the copied path's nodes, so a trip may
    /// not have more passing times than its path has nodes.
    /// </summary>
    private static List<Trip> CreateNewTrips(List<Trip> trips)
    {
      List<Trip> tripList = new List<Trip>();
      Dictionary<Path, Path> paths = new Dictionary<Path, Path>();

      foreach (Trip trip in trips)
      {
        Schedule schedule = (Schedule)trip.Parent;
        Trip newTrip = schedule.CreateTrip();
        newTrip.Line = trip.Line;
        newTrip.Path = GetPath(paths, trip.Path);
        newTrip.Orientation = trip.Orientation;

        for (int i = 0; i < trip.PassingTimes.Count; i++)
        {
          Node node = ((PathNode)newTrip.Path.GetList("PathNodes")[i]).Node;
          int? time = ((PassingTime)trip.GetList("PassingTimes")[i]).Time;
          bool isUsed = ((PassingTime)trip.GetList("PassingTimes")[i]).IsUsed;
          newTrip.CreatePassingTime(node, time, isUsed, node.IsReliefPoint);
        }

        // The original is removed only after its copy has all its passing times.
        schedule.RemoveTrip(trip);
        tripList.Add(newTrip);
      }

      return tripList;
    }

    /// <summary>
    /// Finds an existing copy by path Id rather than by reference, and creates and caches a new
    /// copy on first use.
    /// </summary>
    private static Path GetPath(Dictionary<Path, Path> paths, Path originalPath)
    {
      Path newPath = null;

      foreach (Path pathKey in paths.Keys)
      {
        if (originalPath.Id == pathKey.Id)
        {
          paths.TryGetValue(pathKey, out newPath);
        }
      }

      if (newPath == null)
      {
        newPath = CreateNewPath(originalPath);
        paths.Add(originalPath, newPath);
      }

      return newPath;
    }

    /// <summary>
    /// Copies the path node by node into a new path of the same network, treating a null duration
    /// or distance as 0. A node already in the new path is replaced by a fresh node with the same
    /// name, short name, coordinates and relief flag; e.g. loop A, B, C, A gets a new fourth node
    /// copied from A.
    /// </summary>
    private static Path CreateNewPath(Path path)
    {
      Path newPath = ((LanvoLor.Domain.Network.Network)path.Parent).CreatePath();

      foreach (PathNode pathNode in path.PathNodes)
      {
        int duration = 0;
        int distance = 0;

        if (pathNode.Duration != null)
        {
          duration = (int)pathNode.Duration;
        }

        if (pathNode.Distance != null)
        {
          distance = (int)pathNode.Distance;
        }

        if (!IsContained(newPath, pathNode.Node))
        {
          newPath.CreatePathNode(pathNode.Node, duration, distance);
        }
        else
        {
          Node newNode = ((LanvoLor.Domain.Network.Network)path.Parent).CreateNode();
          newNode.Name = pathNode.Node.Name;
          newNode.ShortName = pathNode.Node.ShortName;
          newNode.Longitude = pathNode.Node.Longitude;
          newNode.Latitude = pathNode.Node.Latitude;
          newNode.IsReliefPoint = pathNode.Node.IsReliefPoint;

          newPath.CreatePathNode(newNode, duration, distance);
        }
      }

      return newPath;
    }

    private static bool IsContained(Path path, Node node)
    {
      foreach (PathNode pNode in path.PathNodes)
      {
        if (pNode.Node.Id == node.Id)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the node's LastPossiblePosition for the orientation, or -1 when the orientation key
    /// or the node is missing. On a miss TryGetValue sets the list to null, hence the null check.
    /// </summary>
    public static int GetOrder(int nodeId, string orientation, Dictionary<string, List<NodeOrder>> order)
    {
      List<NodeOrder> nodeByOrientation = new List<NodeOrder>();
      order.TryGetValue(orientation, out nodeByOrientation);

      if (nodeByOrientation != null)
      {
        foreach (NodeOrder nodeOrder in nodeByOrientation)
        {
          if (nodeOrder.NodeId == nodeId)
          {
            return nodeOrder.LastPossiblePosition;
          }
        }
      }

      return -1;
    }

    /// <summary>
    /// Merges each run of blocks joined by GetNextWorkblock into one block. E.g. A 08:00-10:00
    /// ending at X, B 10:00-12:00 starting at X, then C from 13:00. At i=0 B is added, B has no
    /// successor, i becomes 1 and the loop breaks, so A+B merge; the outer increment then moves to
    /// C, merged alone.
    /// </summary>
    public static IList<WorkBlock> GetWorkblocks(List<WorkBlock> worblocks)
    {
      List<WorkBlock> newWorkblocks = new List<WorkBlock>();

      for (int i = 0; i < worblocks.Count; i++)
      {
        List<WorkBlock> wbs = new List<WorkBlock>();
        wbs.Add(worblocks[i]);

        for (int j = i; j < worblocks.Count; j++)
        {
          WorkBlock wb = GetNextWorkblock(j, worblocks);

          if (wb != null)
          {
            wbs.Add(wb);
          }
          else
          {
            // Skips the chained blocks so each block joins only one merged block.
            i = j;
            break;
          }
        }

        if (wbs.Count != 0)
        {
          newWorkblocks.Add(CreateWorkblock(wbs));
        }
      }

      return newWorkblocks;
    }

    /// <summary>
    /// Takes the start node and time from the first block and the end node and time from the last.
    /// Trips, vehicle duties and driver duties are gathered from all blocks without duplicates. The
    /// Id is WorkblockId plus the first block's Id, so the list must not be empty.
    /// </summary>
    public static WorkBlock CreateWorkblock(List<WorkBlock> wbs)
    {
      WorkBlock newWorkblock = new WorkBlock(WorkblockId + wbs[0].Id);
      newWorkblock.World = wbs[0].World;
      newWorkblock.StartNode = wbs[0].StartNode;
      newWorkblock.StartTime = wbs[0].StartTime;
      newWorkblock.EndNode = wbs[wbs.Count - 1].EndNode;
      newWorkblock.EndTime = wbs[wbs.Count - 1].EndTime;

      foreach (WorkBlock wb in wbs)
      {
        Collection<Trip> orderedTrips = new Collection<Trip>();

        foreach (Trip trip in wb.OrderedTrips)
        {
          if (!orderedTrips.Contains(trip))
          {
            orderedTrips.Add(trip);
          }
        }

        AddTripsToWb(orderedTrips, newWorkblock);

        foreach (VehicleDuty vd in wb.VehicleDuties)
        {
          if (!newWorkblock.VehicleDuties.Contains(vd))
          {
            newWorkblock.AddVehicleDuty(vd);
          }
        }

        foreach (DriverDuty driverDuty in wb.DriverDuties)
        {
          if (!newWorkblock.DriverDuties.Contains(driverDuty))
          {
            newWorkblock.AddDriverDuty(driverDuty);
          }
        }
      }

      return newWorkblock;
    }

    /// <summary>
    /// Trims the first and last trips to the block's time span and adds middle trips whole. The
    /// first trip, when there are several, stays whole if it starts at or after the block start.
    /// Otherwise it is cut from the last passing time equal to the start.
    /// </summary>
    private static void AddTripsToWb(Collection<Trip> trips, WorkBlock wb)
    {
      for (int i = 0; i < trips.Count; i++)
      {
        var trip = trips[i];
        // A single trip fails this test and is handled by the last-trip branch.
        if (i == 0 && i != trips.Count - 1)
        {
          // A null time on either side makes these lifted comparisons false, so such a trip goes
          // to the cutting branch.
          if (wb.StartTime <= trip.GetPassingTime(0).Time && wb.StartTime != null && trip.GetPassingTime(0).Time != null)
          {
            if (!wb.Trips.Contains(trip))
            {
              wb.AddTrip(trip);
            }
          }
          else
          {
            int indexTime = -1;
            for (int index = 1; index < trip.PassingTimes.Count; index++)
            {
              if (wb.StartTime == trip.GetPassingTime(index).Time)
              {
                indexTime = index;
              }
            }

            // When no passing time equals the block start, the trip is not added.
            if (indexTime != -1)
            {
              var newTrip = CreateTrip(trip, indexTime, (trip.PassingTimes.Count - 1));

              if (!wb.Trips.Contains(newTrip))
              {
                wb.AddTrip(newTrip);
              }
            }
          }
        }
        else if (i == trips.Count - 1)
        {
          // The last trip stays whole when it lies inside the block, is cut at the start when it
          // begins earlier, and otherwise ends at the last passing time equal to the block end.
          // E.g. times 480, 500, 520 with block 470-500 give a copy of passing times 0 to 1.
          int endIndex = (trip.PassingTimes.Count - 1);

          if (wb.EndTime >= trip.GetPassingTime(endIndex).Time && wb.EndTime != null && trip.GetPassingTime(endIndex).Time != null)
          {
            if (wb.StartTime <= trip.GetPassingTime(0).Time && wb.StartTime != null && trip.GetPassingTime(0).Time != null)
            {
              if (!wb.Trips.Contains(trip))
              {
                wb.AddTrip(trip);
              }
            }
            else if (wb.StartTime >= trip.GetPassingTime(0).Time && wb.StartTime != null && trip.GetPassingTime(0).Time != null)
            {
              if (!wb.Trips.Contains(trip))
              {
                int indexTime = -1;
                for (int index = 1; index < trip.PassingTimes.Count; index++)
                {
                  if (wb.StartTime == trip.GetPassingTime(index).Time)
                  {
                    indexTime = index;
                  }
                }

                if (indexTime != -1)
                {
                  var newTrip = CreateTrip(trip, indexTime, (trip.PassingTimes.Count - 1));

                  if (!wb.Trips.Contains(newTrip))
                  {
                    wb.AddTrip(newTrip);
                  }
                }
              }
            }
          }
          else
          {
            int indexTime = -1;
            for (int index = 0; index < trip.PassingTimes.Count; index++)
            {
              if (wb.EndTime == trip.GetPassingTime(index).Time)
              {
                indexTime = index;
              }
            }

            // A trip that also starts before the block is cut at the last passing time equal to
            // the block start.
            int startIndex = 0;
            if (wb.StartTime > trip.GetPassingTime(0).Time && wb.StartTime != null && trip.GetPassingTime(0).Time != null)
            {
              for (int index = 1; index < trip.PassingTimes.Count; index++)
              {
                if (wb.StartTime == trip.GetPassingTime(index).Time)
                {
                  startIndex = index;
                }
              }
            }

            if (indexTime != -1)
            {
              var newTrip = CreateTrip(trip, startIndex, indexTime);

              if (!wb.Trips.Contains(newTrip))
              {
                wb.AddTrip(newTrip);
              }
            }
          }
        }
        else if (!wb.Trips.Contains(trip))
        {
          wb.AddTrip(trip);
        }
      }
    }

    /// <summary>
    /// The copy's Id is TripId plus the original Id, and it shares world, path, line and duties.
    /// Passing times from start to end index inclusive are copied; e.g. 1 to 2 keeps the second and
    /// third.
    /// </summary>
    private static Trip CreateTrip(Trip trip, int startPassingTimeIndex, int endPassingTimeIndex)
    {
      Trip newTrip = new Trip(TripId + trip.Id);
      newTrip.World = trip.World;
      newTrip.Path = trip.Path;
      newTrip.Line = trip.Line;

      foreach (DriverDuty driverDuty in trip.DriverDutyList)
      {
        newTrip.DriverDutyList.Add(driverDuty);
      }

      foreach (VehicleDuty vehicleDuty in trip.VehicleDutyList)
      {
        newTrip.VehicleDutyList.Add(vehicleDuty);
      }

      for (int j = startPassingTimeIndex; j <= endPassingTimeIndex; j++)
      {
        PassingTime passingTime = trip.GetPassingTime(j);
        newTrip.CreatePassingTime(passingTime.Node, passingTime.Time, passingTime.IsUsed, passingTime.Node.IsReliefPoint);
      }

      return newTrip;
    }

    /// <summary>
    /// Returns the next block when its start time equals this block's end time and either this
    /// block's end or start node is null or its end node equals the next start node; otherwise, and
    /// at the last index, returns null.
    /// </summary>
    private static WorkBlock GetNextWorkblock(int index, List<WorkBlock> worblocks)
    {
      if ((index + 1) < worblocks.Count)
      {
        if (worblocks[index].EndTime == worblocks[index + 1].StartTime)
        {
          if ((worblocks[index].EndNode == null) || (worblocks[index].StartNode == null))
          {
            return worblocks[index + 1];
          }
          else if ((worblocks[index].EndNode != null) && (worblocks[index].StartNode != null))
          {
            if (worblocks[index].EndNode == worblocks[index + 1].StartNode)
            {
              return worblocks[index + 1];
            }
            else
            {
              return null;
            }
          }
          else
          {
            return null;
          }
        }
        else
        {
          return null;
        }
      }

      return null;
    }

    /// <summary>
    /// Tries the trip's own Id, then Id minus TripId so a copy from CreateTrip finds its original,
    /// e.g. 10041 falls back to 42; throws NotSupportedException when neither is present.
    /// </summary>
    public static string GetValue(Dictionary<int, string> dic, Trip trip)
    {
      string value = null;

      dic.TryGetValue(trip.Id, out value);

      if (value == null)
      {
        int id = trip.Id - TripId;

        dic.TryGetValue(id, out value);

        if (value == null)
        {
          throw new NotSupportedException();
        }
      }

      return value;
    }

    /// <summary>
    /// Maps trip Id to its driver duties text; a repeated trip Id makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public static Dictionary<int, string> GetDriverDutiesFromTrips(List<Trip> tripList)
    {
      Dictionary<int, string> dic = new Dictionary<int, string>();

      foreach (Trip trip in tripList)
      {
        dic.Add(trip.Id, trip.DriverDuties);
      }

      return dic;
    }

    /// <summary>
    /// Same mapping for vehicle duties, with the same failure on a repeated Id.
    /// </summary>
    public static Dictionary<int, string> GetVehicleDutiesFromTrips(List<Trip> tripList)
    {
      Dictionary<int, string> dic = new Dictionary<int, string>();

      foreach (Trip trip in tripList)
      {
        dic.Add(trip.Id, trip.VehicleDuties);
      }

      return dic;
    }
  }
}
