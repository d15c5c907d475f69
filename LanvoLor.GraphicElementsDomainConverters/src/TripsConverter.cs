/*
 * Maps domain network nodes, trips and trip-colouring modes to the graphic models used by the
 * schedule controls. Every ConvertTrip overload ends in the four-argument form, which fills a new
 * Trip or overwrites a reused one. When asked, it also derives work-block bars and driver and
 * vehicle duty colours from the work blocks that contain the trip, and it always rebuilds the
 * passing times. Node conversion copies identity fields and replaces the node's information
 * points, and TripsLineColorsConverter translates the colour mode enum in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.GraphicElements.Controls.Trips;


namespace LanvoLor.GraphicElementsDomainConverters
{
  using Dradetro.GraphicElements.Controls;
  using Dradetro.GraphicElements.Controls.Trips.Model;

  public class TripsConverter
  {

    #region public

    public Node ConvertNode(LanvoLor.Domain.Network.Node node)
    {
      // A depot node is flagged as a relief point even when IsReliefPoint is false; IsChanged is
      // set to true on every node built here.
      var returnNode = new Node { Id = node.Id, Name = node.Name, ShortName = node.ShortName, IsReliefPoint = node.IsReliefPoint || node.IsDepot, IsChanged = true };
      ConvertInformationPoints(node, returnNode);

      return returnNode;
    }

    public void ConvertInformationPoints(LanvoLor.Domain.Network.Node node, Node graphNode)
    {
      // Clearing first means a second call on an existing graph node replaces its points instead
      // of appending duplicates.
      graphNode.InformationPoints.Clear();

      foreach (var informationPoint in node.InformationPoints)
      {
        var nodeTimeInfo = new NodeTimeInfo
        {
          Hour = informationPoint.Hour,
          Min = informationPoint.Min,
          Informations = informationPoint.Description,
          DomainId = informationPoint.Id,
          NodeId = node.Id
        };
        graphNode.InformationPoints.Add(nodeTimeInfo);
      }
    }

    public Trip ConvertTrip(LanvoLor.Domain.Schedule.Trip trip)
    {
      // The shorter overloads default to setting colours and to building a fresh Trip when none is
      // given.
      return ConvertTrip(trip, true);
    }

    public Trip ConvertTrip(LanvoLor.Domain.Schedule.Trip trip, bool isToSetColor)
    {
      return ConvertTrip(new Trip(), trip, isToSetColor);
    }

    public Trip ConvertTrip(Trip graphTrip, LanvoLor.Domain.Schedule.Trip trip)
    {
      return ConvertTrip(graphTrip, trip, true);
    }

    /// <summary>
    /// Reuses an existing graph trip: ids, work-block times and driver colour are reset so stale
    /// data from an earlier conversion does not survive. VehicleDutyColor is reset as well, so the
    /// vehicle lookup below runs again on every call.
    /// </summary>
    public Trip ConvertTrip(Trip graphTrip, LanvoLor.Domain.Schedule.Trip trip, bool isToSetColor)
    {
      graphTrip.Id = trip.Id;
      graphTrip.IsEmpty = trip.IsEmpty;
      // A trip with no Line gets a null LineColor.
      graphTrip.LineColor = trip.Line == null ? null : trip.Line.Color;
      graphTrip.LineIds = trip.GetLineIds();
      graphTrip.VehicleDutyIds.Clear();
      graphTrip.WorkBlocksTimes.Clear();
      graphTrip.DriverDutyColor = null;
      graphTrip.VehicleDutyColor = null;

      // When false, duty ids, work-block times and both colours stay cleared, and only ids, line
      // data and passing times are filled.
      if (isToSetColor)
      {
        #region find colors

        // Only work blocks whose Trips contain this trip's id contribute bars or colours.
        foreach (var workBlock in trip.OrderedWorkBlocks)
        {
          foreach (var tripInner in workBlock.Trips)
          {
            if (tripInner.Id == trip.Id)
            {
              #region workBlocks

              // Each matching block with at least one driver duty adds one bar spanning the
              // block's start and end times, coloured by its first driver duty.
              if (workBlock.DriverDuties.Count > 0)
              {
                var driverDutieEnumerator = workBlock.DriverDuties.GetEnumerator();
                var color = Colors.Black;
                while (driverDutieEnumerator.MoveNext())
                {
                  color = driverDutieEnumerator.Current.Color.Color;
                  break; // только первый
                }
                var workBlockTime = new WorkBlockTime
                {
                  Id = workBlock.Id,
                  StartTime = workBlock.StartTime,
                  EndTime = workBlock.EndTime,
                  Color = color
                };
                graphTrip.WorkBlocksTimes.Add(workBlockTime);
              }

              #endregion

              #region vehicle

              // The vehicle colour comes from the first matching block with any vehicle duty; the
              // loop there does not stop, so every vehicle duty's id is added and the last colour
              // stays, e.g. duties 5 (red) then 9 (blue) give ids [5,9] and a blue brush. Once
              // set, later blocks add no ids.
              if (graphTrip.VehicleDutyColor == null)
              {
                var vehicleDutieEnumerator = workBlock.VehicleDuties.GetEnumerator();
                while (vehicleDutieEnumerator.MoveNext())
                {
                  var vehicleDuty = vehicleDutieEnumerator.Current;
                  var brush = new SolidColorBrush(vehicleDuty.Color.Color);
                  // A frozen WPF brush is immutable and can be shared across threads and controls.
                  brush.Freeze();
                  graphTrip.VehicleDutyColor = brush;
                  graphTrip.VehicleDutyIds.Add(vehicleDuty.Id);
                }
              }
              #endregion

              // The driver colour is taken once, from the first driver duty of the first matching
              // block that has one.
              if (graphTrip.DriverDutyColor == null)
              {
                var driverDutieEnumerator = workBlock.DriverDuties.GetEnumerator();
                if (driverDutieEnumerator.MoveNext())
                {
                  var driverDuty = driverDutieEnumerator.Current;
                  var brush = new SolidColorBrush(driverDuty.Color.Color);
                  brush.Freeze();
                  graphTrip.DriverDutyColor = brush;

                }
              }
            }
          }
        }

        #endregion
      }
      #region PassingTimes
      {
        var passingTimes = new List<PassingTime>();
        foreach (var passingTime in trip.PassingTimes)
        {
          // A missing hour, minute or time becomes -1, and these -1 values are passed to
          // GetTimeFormated unchanged.
          int? h = passingTime.Hour;
          var hour = (h.HasValue ? h.Value : -1);
          int? m = passingTime.Min;
          var min = (m.HasValue ? m.Value : -1);
          int? t = passingTime.Time;
          // Time is rounded to whole minutes (multiples of 60) with Math.Round's default
          // round-half-to-even: 3629 gives 60.48, so 3600; 3630 gives 60.5, so 60 and 3600; 3690
          // gives 61.5, so 62 and 3720.
          var time = (!t.HasValue ? -1 : ((int)(Math.Round(passingTime.Time.Value / 60d) * 60d)));

          passingTimes.Add(new PassingTime
          {
            Id = passingTime.Id,
            Hour = hour,
            Min = min,
            Time = time,
            NodeId = passingTime.Node.Id,
            NodeName = passingTime.Node.ShortName,
            IsActive = passingTime.IsUsed,
            IsReliefPoint = passingTime.IsReliefPoint,
            TimeText = ScheduleControlVisualLayer.GetTimeFormated(hour, min)
          });
        }
        // The list is replaced, not cleared, so a previous list object on a reused trip keeps its
        // old contents.
        graphTrip.PassingTimes = passingTimes;
      }

      #endregion

      return graphTrip;
    }

    #endregion
  }

  public class TripsLineColorsConverter
  {
    #region public

    /// <summary>
    /// Convert.
    /// </summary>
    /// <param name="tripsColors"></param>
    /// <returns></returns>
    public static TripsColors Convert(LanvoLor.Domain.TripsColors tripsColors)
    {
      // The mapping goes member by member for the four named values; any other value throws
      // ArgumentOutOfRangeException naming the parameter.
      switch (tripsColors)
      {
        case LanvoLor.Domain.TripsColors.Lines:
          return TripsColors.Lines;

        case LanvoLor.Domain.TripsColors.VehicleDuty:
          return TripsColors.VehicleDuty;

        case LanvoLor.Domain.TripsColors.None:
          return TripsColors.None;

        case LanvoLor.Domain.TripsColors.DriverDuty:
          return TripsColors.DriverDuty;

        default:
          throw new ArgumentOutOfRangeException("tripsColors");
      }
    }

    /// <summary>
    /// Convert.
    /// </summary>
    /// <param name="tripsColors"></param>
    /// <returns></returns>
    public static LanvoLor.Domain.TripsColors Convert(TripsColors tripsColors)
    {
      // Reverse of the overload above; the two are told apart only by the enum type of the
      // argument.
      switch (tripsColors)
      {
        case TripsColors.Lines:
          return LanvoLor.Domain.TripsColors.Lines;

        case TripsColors.VehicleDuty:
          return LanvoLor.Domain.TripsColors.VehicleDuty;

        case TripsColors.None:
          return LanvoLor.Domain.TripsColors.None;

        case TripsColors.DriverDuty:
          return LanvoLor.Domain.TripsColors.DriverDuty;

        default:
          throw new ArgumentOutOfRangeException("tripsColors");
      }
    }

    #endregion
  }

}
