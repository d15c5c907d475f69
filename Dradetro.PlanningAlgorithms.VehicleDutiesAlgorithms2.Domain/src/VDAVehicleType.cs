/*
 * Holds a vehicle type's id, cost and name for serialization. A duty narrows its feasible types by
 * keeping the entries of its list that are also in each added trip's list, using List.Contains.
 * Equals isn't overridden here, so that check compares instances by reference, and two types with
 * the same Id are not treated as a match.
 */
namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Assigns vehicle types to a schedule and trip.
    /// </summary>
    [DataContract(Name = "VDAVehicleType",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDAVehicleType
    {

        #region DataMember:ish

        /// <summary>
        /// Nothing in this class keeps Id unique across types.
        /// </summary>
        [DataMember]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Stored as given, with no range check, so zero or negative costs pass through.
        /// </summary>
        [DataMember]
        public double Cost
        {
            get
            {
                return _cost;
            }
            set
            {
                _cost = value;
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        #endregion

        #region private helper

        private double _cost;
        private string _name;
        private int _id;
        #endregion
    }
}
