/*
 * Collects the trips and empty trips of one generated solution and counts the distinct vehicle
 * duties among the trips. AddTrip updates both the trip list and the duty id list, while empty
 * trips are only stored.
 */
using System.Collections.Generic;

namespace Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.Domain
{
    public class BasicAlgorithmSolution
    {
        public List<BasicAlgorithmTrip> _solutionTrips;
        private List<BasicAlgorithmEmptyTrip> _solutionEmptyTrips;
        /// <summary>
        /// Holds the distinct VehicleDutyId values seen by AddTrip; assigning SolutionTrips
        /// directly does not update it.
        /// </summary>
        private List<int> _vehicleDutiesIds;

        public BasicAlgorithmSolution()
        {
            _solutionTrips = new List<BasicAlgorithmTrip>();
            _solutionEmptyTrips = new List<BasicAlgorithmEmptyTrip>();
            _vehicleDutiesIds = new List<int>();
        }

        public List<BasicAlgorithmTrip> SolutionTrips { get { return _solutionTrips; } set { _solutionTrips = value; } }
        public List<BasicAlgorithmEmptyTrip> SolutionEmptyTrips { get { return _solutionEmptyTrips; } set { _solutionEmptyTrips = value; } }


        public void AddTrip(BasicAlgorithmTrip newTrip)
        {
            if (newTrip != null)
            {
                _solutionTrips.Add(newTrip);
                // A linear search keeps each duty id once, and a trip whose duty was never set
                // adds -1 as a duty of its own.
                if (!_vehicleDutiesIds.Exists(element => element == newTrip.VehicleDutyId))
                {
                    _vehicleDutiesIds.Add(newTrip.VehicleDutyId);
                }
            }
        }
        
        public void AddEmptyTrip(BasicAlgorithmEmptyTrip newEmptyTrip)
        {
            if (newEmptyTrip != null)
            {
                _solutionEmptyTrips.Add(newEmptyTrip);
            }
        }
        
        /// <summary>
        /// For trips with duty ids 3, 3 and 5, this returns 2.
        /// </summary>
        public int GetTotalVehicleDuties()
        {
            return _vehicleDutiesIds.Count;
        }
    }
}
