/*
 * Defines the serializable domain model for vehicle duty planning. VDAData holds flat lists of
 * nodes, paths, lines, vehicle types, trips and duties, and each trip refers to shared node, path,
 * line and type objects. Every class except VDAData is marked IsReference, so
 * DataContractSerializer keeps object identity and a path or duty shared by many trips stays one
 * object. A duty and its trips are linked both ways. AddTrip and RemoveTrip on the duty update
 * both sides, and the trip's VehicleDuty setter links from the trip side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain {
    [DataContract(Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain",
                  IsReference = true,
                  Name = "VDAVehicleDuty")]
    public class VDAVehicleDuty {
        private double _cost;
        private double _duration;
        private string _name;
        private int _id;
        private bool _isNew;
        private string _color;
        /// <summary>
        /// Not a data member, so it is absent from the serialized form. The duty's trip list is
        /// rebuilt only from each trip's serialized VehicleDuty.
        /// </summary>
        private List<VDATrip> _trips;

        public VDAVehicleDuty() {
            _trips = new List<VDATrip>();
        }

        [DataMember]
        public string Color {
            get { return _color; }
            set { _color = value; }
        }

        [DataMember]
        public int Id {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        public bool IsNew {
            get { return _isNew; }
            set { _isNew = value; }
        }

        [DataMember]
        public double Cost {
            get { return _cost; }
            set { _cost = value; }
        }

        [DataMember]
        public double Duration {
            get { return _duration; }
            set { _duration = value; }
        }

        [DataMember]
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public List<VDATrip> Trips {
            // DataContractSerializer does not run constructors, so a deserialized duty starts with
            // a null list. The getter creates the list on first access.
            get { return _trips ?? (_trips = new List<VDATrip>()); }
            set { _trips = value; }
        }

        /// <summary>
        /// Rejects a null trip, a trip already linked to any duty, or a trip already listed here,
        /// by throwing a plain Exception. Otherwise it appends the trip and then sets the trip's
        /// back link.
        /// </summary>
        public void AddTrip(VDATrip newTrip) {
            // Evaluating Trips here also creates the list if it is null, so the InternalAddTrip
            // call below, which uses the field directly, finds a list.
            if (newTrip == null || newTrip.VehicleDuty != null || Trips.Contains(newTrip))
                throw new Exception();

            InternalAddTrip(newTrip);
            newTrip.SetVehicleDuty(this);
        }

        public void RemoveTrip(VDATrip trip) {
            // Removal requires the trip to point back to this duty and to be in its list. A trip
            // linked elsewhere throws rather than being ignored.
            if (trip == null || trip.VehicleDuty != this || !Trips.Contains(trip))
                throw new Exception();

            InternalRemoveTrip(trip);
            trip.ClearVehicleDuty();
        }

        /// <summary>
        /// Internal helpers change only the list side of the link. The caller must set or clear the
        /// trip's back reference itself, as AddTrip, RemoveTrip and the VehicleDuty setter do.
        /// </summary>
        internal void InternalAddTrip(VDATrip newTrip) {
            _trips.Add(newTrip);
        }

        internal void InternalRemoveTrip(VDATrip trip) {
            _trips.Remove(trip);
        }
    }

    [DataContract(Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain",
                  IsReference = true,
                  Name = "VDANode")]
    public class VDANode {
        private bool _isDepot;
        private string _name;

        [DataMember]
        public bool IsDepot {
            get { return _isDepot; }
            set { _isDepot = value; }
        }

        [DataMember]
        public string Name {
            get { return _name; }
            set { _name = value; }
        }
    }

    [DataContract(Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain",
                  IsReference = true,
                  Name = "VDAVehicleType")]
    public class VDAVehicleType {
        private double _cost;
        private string _name;
        private int _id;

        [DataMember]
        public int Id {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        public double Cost {
            get { return _cost; }
            set { _cost = value; }
        }

        [DataMember]
        public string Name {
            get { return _name; }
            set { _name = value; }
        }
    }

    [DataContract(Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain",
                  Name = "VDAData")]
    public class VDAData {
        /// <summary>
        /// Parameters is not a data member, so it is left out of the contract. A deserialized
        /// instance skips the constructor and holds null here until it is assigned.
        /// </summary>
        [NonSerialized] private VehicleDutiesMultiAlgorithmParameters _parameters;
        /// <summary>
        /// These lists are filled in by the serializer from the stream and are not cross-checked
        /// against the trips' own references.
        /// </summary>
        private List<VDAVehicleDuty> _vehicleDuties;
        private List<VDAVehicleType> _vehicleTypes;
        private List<VDALine> _lines;
        private List<VDANode> _nodes;
        private List<VDAPath> _paths;
        private List<VDATrip> _trips;

        public VDAData() {
            _parameters = new VehicleDutiesMultiAlgorithmParameters();
            _nodes = new List<VDANode>();
            _paths = new List<VDAPath>();
            _trips = new List<VDATrip>();
            _lines = new List<VDALine>();
            _vehicleTypes = new List<VDAVehicleType>();
            _vehicleDuties = new List<VDAVehicleDuty>();
        }

        [XmlIgnore]
        public VehicleDutiesMultiAlgorithmParameters Parameters {
            get { return _parameters; }
            set { _parameters = value; }
        }

        [DataMember]
        public List<VDAVehicleDuty> VehicleDuties {
            get { return _vehicleDuties; }
            set { _vehicleDuties = value; }
        }

        [DataMember]
        public List<VDAVehicleType> VehicleTypes {
            get { return _vehicleTypes; }
            set { _vehicleTypes = value; }
        }

        [DataMember]
        public List<VDALine> Lines {
            get { return _lines; }
            set { _lines = value; }
        }

        [DataMember]
        public List<VDANode> Nodes {
            get { return _nodes; }
            set { _nodes = value; }
        }

        [DataMember]
        public List<VDAPath> Paths {
            get { return _paths; }
            set { _paths = value; }
        }

        [DataMember]
        public List<VDATrip> Trips {
            get { return _trips; }
            set { _trips = value; }
        }
    }

    [DataContract(Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain",
                  IsReference = true,
                  Name = "VDAPath")]
    public class VDAPath {
        private double _duration;
        private VDANode _endNode;
        private bool _isEmpty;
        private VDANode _startNode;
        private bool _isSubPath;
        /// <summary>
        /// Backs Name. It is serialized under the property name, so the field naming has no effect
        /// on the contract.
        /// </summary>
        private string name;

        [DataMember]
        public double Duration {
            get { return _duration; }
            set { _duration = value; }
        }

        [DataMember]
        public VDANode EndNode {
            get { return _endNode; }
            set { _endNode = value; }
        }

        [DataMember]
        public bool IsEmpty {
            get { return _isEmpty; }
            set { _isEmpty = value; }
        }

        [DataMember]
        public string Name {
            get { return name; }
            set { name = value; }
        }

        [DataMember]
        public VDANode StartNode {
            get { return _startNode; }
            set { _startNode = value; }
        }

        [DataMember]
        public bool IsSubPath {
            get { return _isSubPath; }
            set { _isSubPath = value; }
        }
    }

    [DataContract(Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain",
                  IsReference = true,
                  Name = "VDATrip")]
    public class VDATrip {
        private VDAVehicleDuty _vehicleDuty;
        private VDAVehicleType _vehicleType;
        private double _endTime;
        /// <summary>
        /// Kept apart from VehicleType. Nothing here checks that the assigned type appears in this
        /// list.
        /// </summary>
        private List<VDAVehicleType> _feasibleVehicleTypes;
        private VDALine _line;
        private string _name;
        private VDAPath _path;
        private bool _isNew;
        private double _startTime;

        public VDATrip() {
            _feasibleVehicleTypes = new List<VDAVehicleType>();
        }

        [DataMember]
        public bool IsNew {
            get { return _isNew; }
            set { _isNew = value; }
        }

        [DataMember]
        public VDAVehicleDuty VehicleDuty {
            get { return _vehicleDuty; }
            set {
                VDAVehicleDuty newVehicleDuty;

                newVehicleDuty = value;

                // Assigning the duty twice throws, since the first assignment sets the back link;
                // this setter is a one-time link, not a way to move a trip between duties. Null
                // is ignored while no duty is set and throws otherwise, so a duty cannot be
                // detached through this property.
                if (newVehicleDuty == null && _vehicleDuty == null)
                    return;
                // This check throws in three cases: null while a duty is already set, any value
                // once a duty is set, or a duty that already lists this trip. Evaluating Trips
                // here also ensures the duty's list exists.
                if (newVehicleDuty == null || _vehicleDuty != null || newVehicleDuty.Trips.Contains(this))
                    throw new Exception();
                // Sets the back link and then appends the trip to the duty, bypassing AddTrip
                // because the precondition checks above already ran. If a duty D lists nothing
                // yet, setting VehicleDuty = D leaves D.Trips holding one entry and VehicleDuty
                // equal to D.
                SetVehicleDuty(newVehicleDuty);
                newVehicleDuty.InternalAddTrip(this);
            }
        }

        [DataMember]
        public VDAVehicleType VehicleType {
            get { return _vehicleType; }
            set { _vehicleType = value; }
        }

        /// <summary>
        /// Derived from Path and not serialized. Path must be set before reading it, otherwise
        /// reading throws NullReferenceException.
        /// </summary>
        public VDANode EndNode {
            get { return _path.EndNode; }
        }

        [DataMember]
        public double EndTime {
            get { return _endTime; }
            set { _endTime = value; }
        }

        [DataMember]
        public List<VDAVehicleType> FeasibleVehicleTypes {
            get { return _feasibleVehicleTypes; }
            set { _feasibleVehicleTypes = value; }
        }

        [DataMember]
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Not a data member, so it reverts to false after a serialization round trip.
        /// </summary>
        public bool IsEmptyToDepot { get; set; }

        [DataMember]
        public VDALine Line {
            get { return _line; }
            set { _line = value; }
        }

        [DataMember]
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public VDAPath Path {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Like EndNode, it reads through Path and needs Path to be non-null.
        /// </summary>
        public VDANode StartNode {
            get { return _path.StartNode; }
        }

        [DataMember]
        public double StartTime {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// Public but one-sided. It clears only the trip's reference, so calling it directly leaves
        /// the trip in the duty's list. RemoveTrip calls it after removing the list entry.
        /// </summary>
        public void ClearVehicleDuty() {
            _vehicleDuty = null;
        }

        /// <summary>
        /// Assigns the back reference without the checks in the VehicleDuty setter. It does not
        /// touch the duty's trip list, which stays the caller's job.
        /// </summary>
        public void SetVehicleDuty(VDAVehicleDuty newVehicleDuty) {
            _vehicleDuty = newVehicleDuty;
        }
    }

    [DataContract(Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain",
                  IsReference = true,
                  Name = "VDALine")]
    public class VDALine {
        private string _name;

        [DataMember]
        public string Name {
            get { return _name; }
            set { _name = value; }
        }
    }
}
