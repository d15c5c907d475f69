/*
 * A mutable record of one trip: its id, vehicle duty, order, path, line, start and end nodes and
 * times, and further int-valued settings such as support, stop and delay times and priority.
 */
namespace Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.Domain
{
    public class BasicAlgorithmTrip
    {
        /// <summary>
        /// -1 marks a field that was never set, and the parameterless constructor leaves every
        /// field at that value.
        /// </summary>
        private int _tripId = -1;
        private int _vehicleDutyId = -1;
        private int _order = -1;
        private int _pathId = -1;
        private int _lineId = -1;
        private int _startNodeId = -1;
        private int _endNodeId = -1;
        private int _startTime = -1;
        private int _endTime = -1;
        /// <summary>
        /// This is held as an int rather than a bool, so besides whatever values callers assign, it
        /// reads -1 when unset.
        /// </summary>
        private int _isEmpty = -1;
        private int _supportTime = -1;
        private int _maxStopTime = -1;
        private int _maxDelayTime = -1;
        private int _priority = -1;
        private int _emptyStartId = -1;
        private int _emptyEndId = -1;
        public BasicAlgorithmTrip() { }
        public int TripId { get { return _tripId; } set { _tripId = value; } }
        /// <summary>
        /// AddTrip in BasicAlgorithmSolution counts each distinct value of this property, -1
        /// included, as one vehicle duty.
        /// </summary>
        public int VehicleDutyId { get { return _vehicleDutyId; } set { _vehicleDutyId = value; } }
        public int Order { get { return _order; } set { _order = value; } }
        public int PathId { get { return _pathId; } set { _pathId = value; } }
        public int LineId { get { return _lineId; } set { _lineId = value; } }
        public int StartNodeId { get { return _startNodeId; } set { _startNodeId = value; } }
        public int EndNodeId { get { return _endNodeId; } set { _endNodeId = value; } }
        public int StartTime { get { return _startTime; } set { _startTime = value; } }
        public int EndTime { get { return _endTime; } set { _endTime = value; } }
        public int IsEmpty { get { return _isEmpty; } set { _isEmpty = value; } }
        public int SupportTime { get { return _supportTime; } set { _supportTime = value; } }
        public int MaxStopTime { get { return _maxStopTime; } set { _maxStopTime = value; } }
        public int MaxDelayTime { get { return _maxDelayTime; } set { _maxDelayTime = value; } }
        public int Priority { get { return _priority; } set { _priority = value; } }
        public int EmptyStartId { get { return _emptyStartId; } set { _emptyStartId = value; } }
        public int EmptyEndId { get { return _emptyEndId; } set { _emptyEndId = value; } }
    }
}
