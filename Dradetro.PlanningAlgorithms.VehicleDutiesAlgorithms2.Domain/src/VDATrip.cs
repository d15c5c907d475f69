namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Time traffic element which includes all information for calculation (vehicle type, start node, end node, start and end time).
    /// </summary>
    [DataContract(Name = "VDATrip",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain",
        IsReference = true)]
    public class VDATrip
    {
        #region Constructors

        /// <summary>
        /// Constructor for the new object VDATrip.
        /// Initializes the member variables.
        /// </summary>
        public VDATrip()
        {
            _feasibleVehicleTypes = new List<VDAVehicleType>();
        }
        #endregion

        #region DataMember:ish

        [DataMember]
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
            }
        }

        /// <summary>
        /// Contains a reference to the owning vehicle duty.
        /// Uses internal setters on their counterpart to assure consistency.
        /// </summary>
        [DataMember]
        public VDAVehicleDuty VehicleDuty
        {
            get
            {
                return _vehicleDuty;
            }

            // Sets both sides: the trip records the duty and the duty appends the trip. The old
            // duty's trip list is not changed.
            set
            {
                SetVehicleDuty(value);
                if (value != null)
                    value.InternalAddTrip(this);
            }
        }

        [DataMember]
        public VDAVehicleType VehicleType
        {
            get
            {
                return _vehicleType;
            }
            set
            {
                _vehicleType = value;
            }
        }

        //End node of block which is recently the last node in the path
        public VDANode EndNode
        {
            get
            {
                return _path.EndNode;
            }
        }

        [DataMember]
        public double EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }

        [DataMember]
        public List<VDAVehicleType> FeasibleVehicleTypes
        {
            get
            {
                return _feasibleVehicleTypes;
            }
            set
            {
                _feasibleVehicleTypes = value;
            }
        }

        [DataMember]
        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }
            set
            {
                _isEmpty = value;
            }
        }

        [DataMember]
        public bool IsEmptyToDepot
        {
            get
            {
                return _isEmptyToDepot;
            }
            set
            {
                _isEmptyToDepot = value;
            }
        }

        [DataMember]
        public VDALine Line
        {
            get
            {
                return _line;
            }
            set
            {
                _line = value;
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

        [DataMember]
        public VDAPath Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        //Start node of block which is recently the first node in the path
        public VDANode StartNode
        {
            get
            {
                return _path.StartNode;
            }
        }

        [DataMember]
        public double StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }
        #endregion

        #region private helper

        private VDAVehicleDuty _vehicleDuty;

        private VDAVehicleType _vehicleType;

        private double _endTime;

        private List<VDAVehicleType> _feasibleVehicleTypes;

        private VDALine _line;

        private string _name;

        private VDAPath _path;

        private bool _isNew;

        private double _startTime;

        private bool _isEmpty;

        private bool _isEmptyToDepot;

        /// <summary>
        /// This method is a helper for the key trip of the schedule/duty to be able to remove/detach it.
        /// </summary>
        public void ClearVehicleDuty()
        {
            _vehicleDuty = null;
        }

        /// <summary>
        /// This method sets the vehicle duty without changing the trip list of the duty.
        /// </summary>
        /// <param name="newVehicleDuty">the vehicle duty which should be set</param>
        public void SetVehicleDuty(VDAVehicleDuty newVehicleDuty)
        {
            _vehicleDuty = newVehicleDuty;
        }

        /// <summary>
        /// This method is used to facilitate the debugging and tracking of trips.
        /// </summary>
        /// <returns>name plus times of the trips</returns>
        public override string ToString()
        {
            // Times are seconds; minutes are not zero-padded, e.g. 3900 shows as 1:5.
            int startTimeHours = (int)this.StartTime / 3600;
            int startTimeMinuites = ((int)this.StartTime % 3600) / 60;
            int endTimeHours = (int)this.EndTime / 3600;
            int endTimeMinutes = ((int)this.EndTime % 3600) / 60;

            return this.Name + " " + startTimeHours + ":" + startTimeMinuites + " to " + endTimeHours + ":" + endTimeMinutes;
        }
        #endregion
    }
}
