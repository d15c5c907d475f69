namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Dradetro.PlanningAlgorithmIntegration.Base;

    /// <summary>
    /// Root of the planning data: the network (nodes, paths), the timetable (trips, lines,
    /// periods), vehicle types and the resulting duties, plus the run parameters read through the
    /// wrappers below.
    /// </summary>
    [DataContract(Name = "VDAData",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDAData
    {
        #region DataMember:ish

        [DataMember]
        public List<VDAVehicleDuty> VehicleDuties
        {
            get
            {
                return _vehicleDuties;
            }
            set
            {
                _vehicleDuties = value;
            }
        }

        [DataMember]
        public double MinDepotStopTime
        {
            get
            {
                return _minDepotStopTime;
            }
            set
            {
                _minDepotStopTime = value;
            }
        }

        /// <summary>
        /// Not written to XML; the wrapper properties below read from it, so it must not be null
        /// when they are used.
        /// </summary>
        [XmlIgnore]
        public ACSAlgorithmParameter Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
            }
        }

        [XmlIgnore]
        public bool ChangeDutiesAllowed
        {
            get
            {
                // Compared with true so that a nullable flag that is unset counts as not allowed.
                return Parameters.AllowDutyCompletion == true;
            }
        }

        [XmlIgnore]
        public int PathDepth
        {
            get
            {
                // Exposed under another name: the depth value is taken from the terminus
                // empty-trip setting.
                return Parameters.AllowEmptyTripsBetweenTerminus;
            }
        }

        [XmlIgnore]
        public int ColonySize
        {
            get
            {
                return Parameters.ColonySize;
            }
        }

        [XmlIgnore]
        public int MaxIterations
        {
            get
            {
                return Parameters.Iterations;
            }
        }

        [DataMember]
        public List<VDAVehicleType> VehicleTypes
        {
            get
            {
                return _vehicleTypes;
            }
            set
            {
                _vehicleTypes = value;
            }
        }

        [DataMember]
        public List<VDAPeriod> Periods { get; set; }

        [DataMember]
        public List<VDALine> Lines
        {
            get
            {
                return _lines;
            }
            set
            {
                _lines = value;
            }
        }

        [DataMember]
        public List<VDANode> Nodes
        {
            get
            {
                return _nodes;
            }
            set
            {
                _nodes = value;
            }
        }

        [DataMember]
        public List<VDAPath> Paths
        {
            get
            {
                return _paths;
            }
            set
            {
                _paths = value;
            }
        }

        [DataMember]
        public List<VDATrip> Trips
        {
            get
            {
                return _trips;
            }
            set
            {
                _trips = value;
            }
        }

        [DataMember]
        public String Version { get; set; }

        [DataMember]
        public String Network { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// A constructor which initializes the member empty lists.
        /// </summary>
        public VDAData()
        {
            Parameters = new ACSAlgorithmParameter();
            _nodes = new List<VDANode>();
            _paths = new List<VDAPath>();
            _trips = new List<VDATrip>();
            _lines = new List<VDALine>();
            _vehicleTypes = new List<VDAVehicleType>();
            _vehicleDuties = new List<VDAVehicleDuty>();
        }
        #endregion

        /// <summary>
        /// Creates a connection trip which is needed to connect two nodes in the transportation network
        /// This method uses the Path and Paths in VDAData to calculate the correct end_time and start_time
        /// for this trip
        /// </summary>
        /// <param name="start">node where the trip starts</param>
        /// <param name="end">node where the trip ends</param>
        /// <param name="startTime">start time of the trip. In this case it can also be used as end time
        /// but it must be consistent with the following methods: FindPath() and GetDuration()</param>
        /// <returns>List of one or more new connection trips which have to be added toTTNVisualization</returns>
        public List<VDATrip> CreateConnectionTrip(VDANode start, VDANode end, double startTime)
        {
            // A null result means neither a direct path nor a path through a depot exists, and no
            // trips are built.
            List<VDAPath> tempPaths = FindPath(start, end);
            if (tempPaths == null)
            {
                return null;
            }
            List<VDATrip> trips = new List<VDATrip>();
            // Trips are chained forward: each leg starts where the previous one ended, e.g. a
            // start of 3600 with legs of 600 and 900 gives 3600-4200 and 4200-5100.
            double tempStartTime = startTime;
            foreach (VDAPath path in tempPaths)
            {
                if (path != null)
                {
                    VDATrip trip = new VDATrip();
                    trip.Path = path;
                    trip.IsNew = true;
                    trip.IsEmpty = true;
                    trip.StartTime = tempStartTime;

                    // Each leg's duration is looked up at the original start time, not at the
                    // leg's own start, so a second leg is priced in the first leg's period.
                    tempStartTime += path.GetDuration(startTime);
                    trip.EndTime = tempStartTime;
                    // Every leg is named after the overall start and end nodes, not after its own
                    // path.
                    trip.Name = start.Key + " to " + end.Key;
                    trips.Add(trip);
                }
            }
            // All-null path entries leave the list empty, which is reported the same way as no
            // path.
            if (trips.Count == 0)
            {
                return null;
            }
            return trips;
        }

        /// <summary>
        /// only used in CreateRestTrips
        /// </summary>
        public List<VDATrip> CreateConnectionTripTo(VDANode start, VDANode end, double startTime)
        {
            List<VDAPath> tempPaths = FindPath(start, end);
            if (tempPaths == null)
            {
                return null;
            }
            List<VDATrip> trips = new List<VDATrip>();
            double tempEndTime = startTime;
            tempPaths.Reverse();
            foreach (VDAPath path in tempPaths)
            {
                if (path != null)
                {
                    VDATrip trip = new VDATrip();
                    trip.Path = path;
                    trip.IsNew = true;
                    trip.IsEmpty = true;
                    // Legs are chained backward: the last leg ends at startTime and each earlier
                    // leg ends where the following one begins.
                    trip.EndTime = tempEndTime;
                    double duration = path.GetDuration(startTime);
                    tempEndTime -= duration;
                    trip.StartTime = tempEndTime;
                    trip.Name = start.Key + " to " + end.Key;
                    trips.Insert(0, trip);
                }
            }
            if (trips.Count == 0)
            {
                return null;
            }
            return trips;
        }

        /// <summary>
        /// Finds the correct path in the Paths list
        /// </summary>
        /// <param name="startNode">start node of the path</param>
        /// <param name="endNode">end node of the path</param>
        /// <returns>the path between start and end node which provides the shortest duration or null 
        /// if path between the two nodes was not found</returns>
        public List<VDAPath> FindPath(VDANode startNode, VDANode endNode)
        {
            List<VDAPath> paths = new List<VDAPath>();
            foreach (VDAPath p in Paths)
            {
                if (p.StartNode == startNode && p.EndNode == endNode)
                {
                    if (paths.Count != 0)
                    {
                        // A strict comparison keeps the first of several equally fast direct
                        // paths.
                        if (paths[0].Duration > p.Duration)
                        {
                            paths = new List<VDAPath>();
                            paths.Add(p);
                        }
                    }
                    else
                    {
                        paths.Add(p);
                    }
                }
            }

            // Second pass: two-leg routes start -> depot -> end replace the current best only when
            // their summed static Duration is strictly smaller. This is done without regard to the
            // time of day.
            foreach (VDAPath p1 in Paths)
            {
                if (p1.StartNode == startNode && p1.EndNode.IsDepot == true)
                {
                    foreach (VDAPath p2 in Paths)
                    {
                        if (p2.StartNode == p1.EndNode && p2.EndNode == endNode)
                        {
                            if (paths.Count != 0)
                            {
                                double duration = 0;
                                foreach (VDAPath p in paths)
                                {
                                    // The current best may be one direct path or an earlier
                                    // two-leg pair, so its legs are summed.
                                    duration += p.Duration;
                                }

                                if (duration > p1.Duration + p2.Duration)
                                {
                                    paths = new List<VDAPath>();
                                    paths.Add(p1);
                                    paths.Add(p2);
                                }
                            }
                            else
                            {
                                paths.Add(p1);
                                paths.Add(p2);
                            }
                        }
                    }
                }
            }
            // Callers rely on null, never an empty list, for "not reachable".
            if (paths.Count == 0)
            {
                return null;
            }
            else
            {
                return paths;
            }
        }

        /// <summary>
        /// Creates all needed connection trips to find a complete solution.
        /// </summary>
        /// <param name="firstTripNode">the last node in the schedule/duty</param>
        /// <param name="secondTripNode">the first node in the next schdule/duty</param>
        /// <param name="depotNode">the depot node</param>
        /// <param name="firstTripEnd">the startTime of the first connection trip</param>
        /// <param name="secondTripStart">the endTime of the second connection trip</param>
        /// <returns>list of one or more new trips which have to be added to the schedule/duty
        /// and to the TTNVisualization</returns>
        public List<VDATrip> CreateRestTrips(VDANode firstTripNode, VDANode secondTripNode, VDANode depotNode, double firstTripEnd, double secondTripStart)
        {
            List<VDATrip> trips = new List<VDATrip>();
            // A duty that already ends at the depot needs no outgoing leg; otherwise the legs from
            // the last node to the depot start at firstTripEnd.
            if (firstTripNode != depotNode)
            {
                trips = CreateConnectionTrip(firstTripNode, depotNode, firstTripEnd);
                if (trips == null)
                {
                    return null;
                }
            }

            if (depotNode != secondTripNode)
            {
                // The legs from the depot into the next duty are timed backward so that they
                // arrive by secondTripStart.
                List<VDATrip> toTrips = CreateConnectionTripTo(depotNode, secondTripNode, secondTripStart);
                if (toTrips == null)
                {
                    return null;
                }
                trips.AddRange(toTrips);
            }

            return trips;
        }

        #region private helper

        List<VDAVehicleType> _vehicleTypes;
        List<VDALine> _lines;
        List<VDANode> _nodes;
        List<VDAPath> _paths;
        List<VDATrip> _trips;
        List<VDAVehicleDuty> _vehicleDuties;

        private double _minDepotStopTime;

        private Boolean _changeDutiesAllowed;

        private int _pathDepth;

        /// <summary>
        /// Excluded from serialization; after deserializing the field is null until it is set
        /// again.
        /// </summary>
        [NonSerialized]
        private Dradetro.PlanningAlgorithmIntegration.Base.ACSAlgorithmParameter _parameters;

        #endregion
    }
}
