/*
 * Turns domain driver and vehicle duties into graphic Duty models for the duties control. Each
 * duty's header fields are copied and its traffic-light state and message lines are mapped, then
 * each of its ordered work blocks is converted through ConvertWorkBlock. Converting a work block
 * resolves its start and end nodes, attaches converted trips, and lists the duties of the other
 * kind that share the block. Trips are converted with TripsConverter and kept in a cache on the
 * instance keyed by trip id, so within one DutiesConverter a trip is converted once and every
 * block holding it shares the same Trip object.
 */
using System;
using System.Collections.Generic;
using LanvoLor.Domain.Schedule;
using Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight;


namespace LanvoLor.GraphicElementsDomainConverters
{
  using System.Text;
  using Dradetro.GraphicElements.Controls.Duties.Model;
  using Dradetro.GraphicElements.Controls.Trips.Model;

  public class DutiesConverter
  {
    #region public

    /// <summary>
    /// Конвертация <see cref="DriverDuty"/> в <see cref="Duty"/>.
    /// </summary>
    /// <param name="driverDuty"></param>
    /// <returns></returns>
    public Duty  ConvertDriverDuty(DriverDuty driverDuty)
    {
      // DutyType is the fixed string "DriverDuty"; ConvertVehicleDuty writes "VehicleDuty", and
      // apart from the source type that is the only difference between the two headers.
      var duty = new Duty
      {
        Id = driverDuty.Id,
        Name = driverDuty.Name,
        DutyType = "DriverDuty",
        Color = driverDuty.Color,
        State = ConvertDutyState(driverDuty.DutyState),
        StateContent = ConvertDutyStateContent(driverDuty.DutyStateContent)
      };

      // Blocks are added in OrderedWorkBlocks order, and passing false makes each block list the
      // vehicle duties that share it; unlike the vehicle path, RemoveTripsNotVisible is not called
      // here.
      foreach (var workBlock in driverDuty.OrderedWorkBlocks)
      {
        var workBlockConverted = ConvertWorkBlock(workBlock, driverDuty.Id, false);

        duty.WorkBlocks.Add(workBlockConverted);
      }

      return duty;
    }

    /// <summary>
    /// Convert list to string.
    /// </summary>
    /// <param name="dutyStateContent"></param>
    /// <returns></returns>
    public static string ConvertDutyStateContent(List<string> dutyStateContent)
    {
      // Null input yields an empty string; otherwise each line is followed by Environment.NewLine,
      // so ["a","b"] gives "a", newline, "b", newline, and a non-empty result ends in a line
      // break.
      var stringBuilder = new StringBuilder();
      if (dutyStateContent != null)
      {
        foreach (string errorLine in dutyStateContent)
        {
          stringBuilder.AppendLine(errorLine);
        }
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// DutyState.
    /// </summary>
    /// <param name="dutyState"></param>
    /// <returns></returns>
    public static TrafficLight.States ConvertDutyState(Domain.States dutyState)
    {
      // Every state other than Red and Yellow shows as green.
      switch (dutyState)
      {
        case Domain.States.Red:
          return TrafficLight.States.Red;

        case Domain.States.Yellow:
          return TrafficLight.States.Yellow;

        default:
          return TrafficLight.States.Green;
      }
    }

    /// <summary>
    /// Конвертация <see cref="VehicleDuty"/> в <see cref="Duty"/>.
    /// </summary>
    /// <param name="vehicleDuty"></param>
    /// <returns></returns>
    public Duty ConvertVehicleDuty(VehicleDuty vehicleDuty)
    {
      var duty = new Duty
      {
        Id = vehicleDuty.Id,
        Name = vehicleDuty.Name,
        DutyType = "VehicleDuty",
        Color = vehicleDuty.Color,
        State = ConvertDutyState(vehicleDuty.DutyState),
        StateContent = ConvertDutyStateContent(vehicleDuty.DutyStateContent)
      };

      foreach (var workBlock in vehicleDuty.OrderedWorkBlocks)
      {
        // RemoveTripsNotVisible is called on the domain block before conversion, so the converted
        // block holds the trips present after that call; passing true makes the block list the
        // driver duties sharing it.
        workBlock.RemoveTripsNotVisible();
        var workBlockConverted = ConvertWorkBlock(workBlock, vehicleDuty.Id, true);

        duty.WorkBlocks.Add(workBlockConverted);
      }

      return duty;
    }

    #endregion public

    #region private

    /// <summary>
    /// Each duty is reduced to Id, Color and Name only, which is enough to show which duties of the
    /// other kind share a work block.
    /// </summary>
    private List<OtherDuty> ConvertDriverDuties(IEnumerable<DriverDuty> driverDuties)
    {
      var otherDuties = new List<OtherDuty>();
      foreach (var driverDuty in driverDuties)
      {
        otherDuties.Add(new OtherDuty { Id = driverDuty.Id, Color = driverDuty.Color, Name = driverDuty.Name });
      }
      return otherDuties;
    }

    /// <summary>
    /// Same reduction as ConvertDriverDuties, applied to vehicle duties for blocks converted from a
    /// driver duty.
    /// </summary>
    private List<OtherDuty> ConvertVehicleDuties(IEnumerable<VehicleDuty> vehicleDuties)
    {
      var otherDuties = new List<OtherDuty>();
      foreach (var vehicleDuty in vehicleDuties)
      {
        otherDuties.Add(new OtherDuty { Id = vehicleDuty.Id, Color = vehicleDuty.Color, Name = vehicleDuty.Name});
      }
      return otherDuties;
    }

    /// <summary>
    /// Конвертация <see cref="WorkBlock"/> в <see cref="Duties.Model.WorkBlock"/>.
    /// </summary>
    /// <param name="workBlock"></param>
    /// <param name="dutyId"></param>
    /// <param name="isVehicle"></param>
    /// <returns></returns>
    public WorkBlock ConvertWorkBlock(LanvoLor.Domain.Schedule.WorkBlock workBlock, int dutyId, bool isVehicle)
    {
      // A missing start or end node leaves an empty short name and the id -1, so consumers must
      // read -1 as no node.
      string startNodeShortName;
      int startNodeId = -1;
      if (workBlock.StartNode != null)
      {
        var startNode = workBlock.StartNode;
        startNodeShortName = startNode.ShortName;
        startNodeId = startNode.Id;
      }
      else
      {
        startNodeShortName = string.Empty;
      }

      string endNodeShortName;
      int endNodeId = -1;
      if (workBlock.EndNode != null)
      {
        var endNode = workBlock.EndNode;
        endNodeShortName = endNode.ShortName;
        endNodeId = endNode.Id;
      }
      else
      {
        endNodeShortName = string.Empty;
      }

      var graphWorkBlock = new WorkBlock
      {
        Id = workBlock.Id,
        StartTime = workBlock.StartTime,
        EndTime = workBlock.EndTime,
        StartNode = startNodeShortName,
        StartNodeId = startNodeId,
        EndNode = endNodeShortName,
        EndNodeId = endNodeId,
        GraphicParentDutyId = dutyId,
        IsCrewTravelTime = workBlock.IsCrewTravelTime,
        IsActive = workBlock.IsActive
      };

      // A fresh TripsConverter per block is enough because the shared state lives in the Trips
      // cache, not in the converter.
      var converter = new TripsConverter();

      foreach (var trip in workBlock.OrderedTrips)
      {
        // The first conversion of a trip id wins: when the same trip turns up again, even under
        // another duty converted by this instance, the cached object is reused and not rebuilt
        // from the domain trip.
        if (!Trips.ContainsKey(trip.Id))
        {
            Trips.Add(trip.Id, converter.ConvertTrip(trip));
        }

        graphWorkBlock.Trips.Add(Trips[trip.Id]);
      }

      // True means the block came from a vehicle duty, so the other duties listed are driver
      // duties; false lists vehicle duties.
      if (isVehicle)
      {
        graphWorkBlock.Duties = ConvertDriverDuties(workBlock.DriverDuties);
      }
      else
      {
        graphWorkBlock.Duties = ConvertVehicleDuties(workBlock.VehicleDuties);
      }

      return graphWorkBlock;
    }

    #endregion private

    #region internal

    /// <summary>
    /// Cache of converted trips keyed by domain trip id; it lives as long as the converter and is
    /// never cleared.
    /// </summary>
    private Dictionary<int, Trip> Trips { get; set; }

    #endregion  internal

    #region constructor

    public DutiesConverter()
    {
      Trips = new Dictionary<int, Trip>();
    }

    #endregion constructor
  }
}
