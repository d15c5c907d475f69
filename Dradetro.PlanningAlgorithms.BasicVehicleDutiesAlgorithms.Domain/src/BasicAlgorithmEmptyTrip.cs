/*
 * A mutable record of one empty trip: its path, start and end nodes, start and end times, owning
 * vehicle duty and orientation, all stored as ints. ShiftId reads and writes the same field as
 * VehicleDutyId.
 */
namespace Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.Domain
{
    public class BasicAlgorithmEmptyTrip
    {
        /// <summary>
        /// Every field starts at -1, so a property that was never assigned reads back as -1.
        /// </summary>
        private int _pathId = -1;
        private int _startNodeId = -1;
        private int _endNodeId = -1;
        private int _startTime = -1;
        private int _endTime = -1;
        private int _vehicleDutyId = -1;
        private int _orientation = -1;

        public BasicAlgorithmEmptyTrip() { }

        public int PathId { get { return _pathId; } set { _pathId = value; } }
        public int StartNodeId { get { return _startNodeId; } set { _startNodeId = value; } }
        public int EndNodeId { get { return _endNodeId; } set { _endNodeId = value; } }
        public int StartTime { get { return _startTime; } set { _startTime = value; } }
        public int EndTime { get { return _endTime; } set { _endTime = value; } }
        public int VehicleDutyId { get { return _vehicleDutyId; } set { _vehicleDutyId = value; } }
        public int Orientation { get { return _orientation; } set { _orientation = value; } }

        /* BACKWARD COMPATIBILITY */

        public int ShiftId { get { return _vehicleDutyId; } set { _vehicleDutyId = value; } }
    }
}
