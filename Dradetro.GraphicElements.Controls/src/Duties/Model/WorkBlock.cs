/*
 * Models a work block, a span on the schedule with optional start and end times, start and end
 * nodes by name and id, drawing coordinates, and the trips and other duties it holds. Both list
 * getters create an empty list when the backing field is null, so they never return null, even
 * after null is assigned. ReliefPointsIds is derived from the trips on every read rather than
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.GraphicElements.Controls.Trips.Model;

namespace Dradetro.GraphicElements.Controls.Duties.Model
{
  public class WorkBlock
  {
    #region Constants

    public const int MinumumWorkBlockDuration = 60;
    
    #endregion // Constants

    #region Fields

    private List<OtherDuty> _duties;
    private List<Dradetro.GraphicElements.Controls.Trips.Model.Trip> _trips;
    private string _endNode;
    private int? _endTime;
    private string _startNode;
    private int? _startTime;    

    #endregion // Fields

    #region Properties

    public Boolean IsActive { get; set; }

    public List<OtherDuty> Duties
    {
      get
      {
        if (_duties == null)
        {
          _duties= new List<OtherDuty>();
        }
        // The list is sorted in place by Id, ascending, on every read, so the stored list itself
        // is reordered; ids 7 and 3 come back as 3 then 7, and a list given to the setter changes
        // order too.
        _duties.Sort((d1,d2) => d1.Id - d2.Id);
        return _duties;
      }
      set { _duties = value; }
    }

    public string EndNode
    {
      get { return _endNode; }
      set { _endNode = value; }
    }

    public int EndNodeId { get; set; }

    public int? EndTime
    {
      get { return _endTime; }
      set { _endTime = value; }
    }

    public double EndX { get; set; }

    public double Y { get; set; }

    public int GraphicParentDutyId { get; set; }
    public Int32 Id { get; set; }

    public string StartNode
    {
      get { return _startNode; }
      set { _startNode = value; }
    }

    public Int32 StartNodeId { get; set; }

    public int? StartTime
    {
      get { return _startTime; }
      set { _startTime = value; }
    }

    public double StartX { get; set; }

    public List<Dradetro.GraphicElements.Controls.Trips.Model.Trip> Trips
    {
      get
      {
        if (_trips == null)
        {
          _trips = new List<Dradetro.GraphicElements.Controls.Trips.Model.Trip>();
        }
        return _trips;
      }
      set { _trips = value; }
    }
    public List<int> ReliefPointsIds
    {
      // Flattens every passing time of every trip, keeps those that are both relief points and
      // active, and returns their NodeId values in trip order. A node matched by several trips
      // appears once per match, because the list is not deduplicated. A new list is built on each
      // read.
      get
      {
        //list of reliefpoints that ara active
        return Trips
          .SelectMany(trip => trip.PassingTimes, (trip, passingTime) => new { trip, passingTime })
          .Where(d => d.passingTime.IsReliefPoint && d.passingTime.IsActive)
          .Select(d => d.passingTime.NodeId).ToList();
      }
    }

    public bool IsCrewTravelTime { get; set; }

    public bool IsLocked { get; set; }
    #endregion // Properties

  }
}
