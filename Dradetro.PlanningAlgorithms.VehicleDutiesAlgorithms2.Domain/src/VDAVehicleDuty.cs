namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A schedule consists of multiple time traffic elements which are connected to one line and its vehicle (type).
    /// </summary>
    [DataContract(Name = "VDAVehicleDuty",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDAVehicleDuty
    {
        #region Constructors

        /// <summary>
        /// Constructor for VDAVehicleDuty
        /// Contains only the declaration of the contained trips and the feasible vehicle 
        /// types.
        /// </summary>
        public VDAVehicleDuty()
        {
            _trips = new List<VDATrip>();
            _feasibleVehicles = new List<VDAVehicleType>();
        }
        #endregion

        #region DataMember:ish

        [DataMember]
        public string Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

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
        public double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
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
        public List<VDAVehicleType> FeasibleTypes
        {
            get
            {
                return _feasibleVehicles;
            }
            set
            {
                _feasibleVehicles = value;
            }
        }

        /// <summary>
        /// getter and setter for the trips of the vehicle duty. Use only internal setter functions to assure
        /// consistency.      
        /// </summary>
        [DataMember]
        public List<VDATrip> Trips
        {
            get
            {
                return _trips;
            }
            // Replacing the list bypasses the vehicle-type intersection and the back references on
            // the trips.
            set
            {
                _trips = value;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Adds the trip to this vehicle duty and sets this vehicle duty in newTrip.
        /// </summary>
        /// <param name="newTrip">a new trip</param>
        public void AddTrip(VDATrip newTrip)
        {
            // A trip may belong to only one duty and appear once in it; violations throw.
            if (newTrip == null || newTrip.VehicleDuty != null || _trips.Contains(newTrip))
            {
                throw new Exception();
            }
            InternalAddTrip(newTrip);
            newTrip.SetVehicleDuty(this);
        }

        /// <summary>
        /// This method is used to remove trips so that no Garbage is left over.
        /// </summary>
        /// <param name="trip">trip which has to be removed</param>
        public void RemoveTrip(VDATrip trip)
        {
            if (trip == null || trip.VehicleDuty != this || !Trips.Contains(trip))
            {
                throw new Exception();
            }
            InternalRemoveTrip(trip);
            trip.ClearVehicleDuty();
        }

        /// <summary>
        /// This method makes direct use of the trips list. It is responsible for storing the trip in the trip list
        /// and adjusting the available vehicle types, whenever a Trip is added, which is not possible anymore.
        /// </summary>
        /// <param name="newTrip">trip which will be added</param>
        internal void InternalAddTrip(VDATrip newTrip)
        {
            _trips.Add(newTrip);
            // The first trip seeds the feasible set with its own list, which is the same list
            // instance and not a copy.
            if (_trips.Count == 1)
            {
                _feasibleVehicles = newTrip.FeasibleVehicleTypes;
            }
            // Feasible types shrink to the intersection with each added trip's types. Removing a
            // trip never widens the set again.
            _feasibleVehicles = _feasibleVehicles.FindAll(delegate(VDAVehicleType m) { return newTrip.FeasibleVehicleTypes.Contains(m); });
        }

        /// <summary>
        /// This method is responsible for the direct removal of trips from the trip list.
        /// </summary>
        internal void InternalRemoveTrip(VDATrip trip)
        {
            // The feasible vehicle types are not recomputed after a removal.
            _trips.Remove(trip);
        }
        #endregion

        #region private helper

        /// <summary>
        /// The trips of each vehicle duty shouldn't be changed afterwars except by the setter functions.
        /// </summary>
        private List<VDATrip> _trips;

        private double _cost;

        private double _duration;

        private string _name;

        private int _id;

        private List<VDAVehicleType> _feasibleVehicles;

        private bool _isNew;

        private string _color;
        #endregion
    }
}
