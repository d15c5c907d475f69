using System;
using System.Collections.Generic;
using Dradetro.FieldValues.Changes;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Network
{
    /// <summary>
    /// HasSelfValidation enables the [SelfValidation] method ValidateTimes alongside the attribute
    /// validators.
    /// </summary>
    [Serializable]
    [HasSelfValidation]
    public sealed class Node : GLElement
    {
        #region Static Fields

        /// <summary>
        /// Index do campo nome
        /// </summary>
        public static int NameFieldIndex;

        /// <summary>
        /// Index do campo latitude
        /// </summary>
        public static int LatitudeFieldIndex;

        /// <summary>
        /// Index do campo longitude
        /// </summary>
        public static int LongitudeFieldIndex;

        /// <summary>
        /// Index do campo nome abreviado
        /// </summary>
        public static int ShortNameFieldIndex;

        /// <summary>
        /// Index do campo isdepot
        /// </summary>
        public static int IsDepotFieldIndex;

        /// <summary>
        /// Index do campo IsReliefPoint
        /// </summary>
        public static int IsReliefPointFieldIndex;

        /// <summary>
        /// Index do campo Max stop time
        /// </summary>
        public static int MaxStopTimeFieldIndex;

        /// <summary>
        /// Index do campo capacidade de veículos
        /// </summary>
        public static int VehiclesCapacityFieldIndex;

        /// <summary>
        /// Index do campo capacidades de veículos
        /// </summary>
        public static int VehiclesCapacitiesFieldIndex;

        /// <summary>
        /// Index do campo information point list
        /// </summary>
        public static int InformationPointsFieldIndex;

        /// <summary>
        /// Index do campo crew travel time list
        /// </summary>
        public static int CrewTravelTimesFieldIndex;

        /// <summary>
        /// Tipo da entidade
        /// </summary>
        public static Dradetro.FieldValues.Base.EntityType EntityType;

        #endregion

        #region Properties

        /// <summary>
        /// Nome do elemento
        /// </summary>
        [StringLengthValidator(41, int.MaxValue, Negated = true, MessageTemplate = "2$Domain_Node_Name_Less40Chars")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_Node_Name_Empty")]
        [NotNullValidator(MessageTemplate = "0$Domain_Node_Name_Empty")]
        public string Name
        {
            // The leading digit in each MessageTemplate sets the order of the message keys. Name
            // must be non-null, non-empty and at most 40 characters, because lengths of 41 and
            // above fail.
            get
            {
                return Get<string>(NameFieldIndex);
            }
            set
            {
                Set<string>(NameFieldIndex, value);
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Latitude do nó
        /// </summary>
        [RangeValidator(typeof(Decimal), "-90.0", RangeBoundaryType.Inclusive, "90.0", RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_Node_Latitude_RangeError")]
        [ValidatorComposition(CompositionType.Or, MessageTemplate = "0$Domain_Node_Latitude_RangeError")]
        [NotNullValidator(Negated = true)]
        public decimal? Latitude
        {
            get
            {
                return Get<decimal?>(LatitudeFieldIndex);
            }
            set
            {
                Set<decimal?>(LatitudeFieldIndex, value);
                OnPropertyChanged("Latitude");
            }
        }

        /// <summary>
        /// Longitude do nó
        /// </summary>
        [ValidatorComposition(CompositionType.Or, MessageTemplate = "0$Domain_Node_Longitude_RangeError")]
        [RangeValidator(typeof(Decimal), "-180.0", RangeBoundaryType.Inclusive, "180.0", RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_Node_Longitude_RangeError")]
        [NotNullValidator(Negated = true)]
        public decimal? Longitude
        {
            get
            {
                return Get<decimal?>(LongitudeFieldIndex);
            }
            set
            {
                Set<decimal?>(LongitudeFieldIndex, value);
                OnPropertyChanged("Longitude");
            }
        }

        /// <summary>
        /// Nome Abreviado do Ponto
        /// </summary>
        [StringLengthValidator(11, int.MaxValue, Negated = true, MessageTemplate = "2$Domain_Node_ShortName_Less10Chars")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_Node_ShortName_Empty")]
        [NotNullValidator(MessageTemplate = "0$Domain_Node_ShortName_Empty")]
        public string ShortName
        {
            // ShortName must be non-null, non-empty and at most 10 characters, because lengths of
            // 11 and above fail.
            get
            {
                return Get<string>(ShortNameFieldIndex);
            }
            set
            {
                Set<string>(ShortNameFieldIndex, value);
                OnPropertyChanged("ShortName");
            }
        }

        /// <summary>
        /// IsDepot
        /// </summary>
        public bool IsDepot
        {
            get
            {
                return Get<bool>(IsDepotFieldIndex);
            }
            set
            {
                Set<bool>(IsDepotFieldIndex, value);
                OnPropertyChanged("IsDepot");
            }
        }

        /// <summary>
        /// IsReliefPoint
        /// </summary>
        public bool IsReliefPoint
        {
            get
            {
                return Get<bool>(IsReliefPointFieldIndex);
            }
            set
            {
                Set<bool>(IsReliefPointFieldIndex, value);
                OnPropertyChanged("IsReliefPoint");
            }
        }

        /// <summary>
        /// MaxStopTime
        /// </summary>
        public int? MaxStopTime
        {
            get
            {
                return Get<int?>(MaxStopTimeFieldIndex);
            }
            set
            {
                Set<int?>(MaxStopTimeFieldIndex, value);
                OnPropertyChanged("MaxStopTime");
            }
        }

        /// <summary>
        /// Capacidade de veículos
        /// </summary>
        [ValidatorComposition(CompositionType.Or, MessageTemplate = "0$Domain_Node_VehiclesCapacity_RangeError")]
        [NotNullValidator(Negated = true)]
        [RangeValidator(typeof(Int32), "-1", RangeBoundaryType.Inclusive, "999999999", RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_Node_VehiclesCapacity_RangeError")]
        public int? VehiclesCapacity
        {
            get
            {
                return Get<int?>(VehiclesCapacityFieldIndex);
            }
            set
            {
                Set<int?>(VehiclesCapacityFieldIndex, value);
                OnPropertyChanged("VehiclesCapacity");
            }
        }

        /// <summary>
        /// Retorns all node capacitys
        /// </summary>
        /// <returns>Iterator of Capacity objects</returns>
        public IEnumerable<NodeCapacity> VehiclesCapacities
        {
            get
            {
                // Each element under "Capacities" is cast to NodeCapacity; an element of another
                // type would throw here.
                foreach (IElement informationPoint in GetElements("Capacities")) yield return (NodeCapacity)informationPoint;
            }
        }

        /// <summary>
        /// Returns all information points
        /// </summary>
        /// <returns>Iterator of InformationPoints</returns>
        public IEnumerable<InformationPoint> InformationPoints
        {
            get
            {
                foreach (IElement informationPoint in GetElements("InformationPoints")) yield return (InformationPoint)informationPoint;
            }
        }

        /// <summary>
        /// Returns all crew travel times
        /// </summary>
        public IEnumerable<CrewTravelTime> CrewTravelTimes
        {
            get
            {
                foreach (IElement crewTravelTime in GetElements("CrewTravelTimes")) yield return (CrewTravelTime)crewTravelTime;
            }
        }

        /// <summary>
        /// O nó é uma cópia
        /// </summary>
        public bool IsCopy { get; set; }

        #endregion

        static Node()
        {
            // Field indexes are resolved once by name from the model type; a misspelled name here
            // affects every Node accessor.
            EntityType = GL.Model.NodeType;

            NameFieldIndex = EntityType.GetIndex("Name");
            LatitudeFieldIndex = EntityType.GetIndex("Latitude");
            LongitudeFieldIndex = EntityType.GetIndex("Longitude");
            ShortNameFieldIndex = EntityType.GetIndex("ShortName");
            IsDepotFieldIndex = EntityType.GetIndex("IsDepot");
            IsReliefPointFieldIndex = EntityType.GetIndex("IsReliefPoint");
            InformationPointsFieldIndex = EntityType.GetIndex("InformationPoints");
            CrewTravelTimesFieldIndex = EntityType.GetIndex("CrewTravelTimes");

            // The single capacity value is stored in the model field "NodeCapacity", while the
            // collection lives in "Capacities".
            VehiclesCapacityFieldIndex = EntityType.GetIndex("NodeCapacity");
            VehiclesCapacitiesFieldIndex = EntityType.GetIndex("Capacities");

            MaxStopTimeFieldIndex = EntityType.GetIndex("MaxStopTime");
        }

        #region Constructor

        /// <summary>
        /// Construtor de classe
        /// </summary>
        public Node(int id) : base(GL.Model.NodeType, id) { }

        /// <summary>
        /// Construtor de classe
        /// </summary>
        public Node(IDomainWorld world) : base(world, GL.Model.NodeType) { }

        #endregion

        #region Validations

        /// <summary>
        /// Valida os tempos do nó
        /// </summary>
        [SelfValidation]
        public void ValidateTimes(Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults results)
        {
            // Adds one result for each information point whose Time repeats an earlier one. For
            // times 5, 5, 5, two results are produced. A point with a null Time is skipped.
            IEnumerator<InformationPoint> InfEnumerator = InformationPoints.GetEnumerator();
            List<int> times = new List<int>();

            while (InfEnumerator.MoveNext())
            {
                InformationPoint inf = InfEnumerator.Current;

                if (!inf.Time.HasValue)
                {
                    continue;
                }

                if (!times.Contains(inf.Time.Value))
                {
                    times.Add(inf.Time.Value);
                }
                else
                {
                    results.AddResult(new Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult("Domain_Node_InformationPointDuplicatedTime",
                    this, "Time", null, null));

                }
            }
        }

        #endregion 

        #region InformationPoints manipulation

        /// <summary>
        /// Adicioda um novo information points
        /// </summary>
        public void AddInformationPoint(InformationPoint informationPoint)
        {
            AddElement(InformationPointsFieldIndex, informationPoint);
        }

        /// <summary>
        /// Remove o informationpoints.
        /// </summary>
        public bool RemoveInformationPoint(InformationPoint informationPoint)
        {
            return RemoveElement(InformationPointsFieldIndex, informationPoint);
        }

        /// <summary>
        /// Remove all information points
        /// </summary>
        public void ClearInformationPoints()
        {
            ClearElements(InformationPointsFieldIndex);
        }

        /// <summary>
        /// Creates a new information point ir needs when nodes are read from db
        /// </summary>
        /// <param name="time">time</param>
        /// <param name="description">description</param>
        /// <returns>information point</returns>
        public InformationPoint CreateInformationPoint(int? time, string description)
        {
            // The point is created through the "InformationPoints" field, so it belongs to this
            // node as soon as it exists.
            InformationPoint informationPoint = (InformationPoint)CreateElement("InformationPoints");
            informationPoint.Description = description;
            informationPoint.Time = time;
            return informationPoint;
        }

        /// <summary>
        /// Retruns last information point in the collection
        /// </summary>
        /// <returns>information point</returns>
        public InformationPoint GetLastInformationPoint()
        {
            // The "last" point is the one with the highest Id, not the last in enumeration order;
            // returns null when there are none.
            InformationPoint informationPoint = null;
            IEnumerator<InformationPoint> enumerator = InformationPoints.GetEnumerator();

            while (enumerator.MoveNext())
            {
                InformationPoint inf = enumerator.Current;

                if (informationPoint == null || inf.Id > informationPoint.Id)
                {
                    informationPoint = inf;
                }
            }

            return informationPoint;
        }

        #endregion
         
        #region Crew travell time manipulation

        /// <summary>
        /// Adicioda nova crew travel time
        /// </summary>
        public void AddCrewTravelTime(CrewTravelTime crewTravelTime)
        {
            AddElement(CrewTravelTimesFieldIndex, crewTravelTime);
        }

        /// <summary>
        /// Remove the crew travel time.
        /// </summary>
        public bool RemoveCrewTravelTime(CrewTravelTime crewTravelTime)
        {
            return RemoveElement(CrewTravelTimesFieldIndex, crewTravelTime);
        }

        /// <summary>
        /// Remove all crew travel times
        /// </summary>
        public void ClearCrewTravelTimes()
        {
            ClearElements(CrewTravelTimesFieldIndex);
        }

        /// <summary>
        /// Creates a new crew travelTime it need when nodes are read from db
        /// </summary>
        public CrewTravelTime CreateCrewTravelTime(Node node, int? duration)
        {
            CrewTravelTime crewTravelTime = (CrewTravelTime)CreateElement("CrewTravelTimes");
            crewTravelTime.Node = node;
            crewTravelTime.Duration = duration;
            return crewTravelTime;
        }

        /// <summary>
        /// Discover a travel time to a node by index
        /// </summary>
        /// <param name="node">Node</param>
        /// <returns>Tratvle time</returns>
        public int GetCrewTravelTime(Node node)
        {
            // Returns the first entry whose Node is the same reference as the argument. A match
            // with a null Duration returns -1.
            foreach (CrewTravelTime travelTime in CrewTravelTimes)
            {
                if (travelTime.Node == node)
                {
                    return travelTime.Duration ?? -1;
                }
            }
            // -1 means no travel time is defined for that node.
            return -1;
        }

        #endregion

        #region Node capacity manipulation

        /// <summary>
        /// Adicioda nova node capacity
        /// </summary>
        public void AddNodeCapacity(NodeCapacity nodeCapacity)
        {
            AddElement(VehiclesCapacitiesFieldIndex, nodeCapacity);
        }

        /// <summary>
        /// Remove the node capacitys.
        /// </summary>
        public bool RemoveNodeCapacity(NodeCapacity nodeCapacity)
        {
            return RemoveElement(VehiclesCapacitiesFieldIndex, nodeCapacity);
        }

        /// <summary>
        /// Remove all node capacity points
        /// </summary>
        public void ClearNodeCapacitys()
        {
            ClearElements(VehiclesCapacitiesFieldIndex);
        }

        /// <summary>
        /// Creates a new node capacitys ir needs when nodes are read from db
        /// </summary>
        public NodeCapacity CreateNodeCapacity(int value, VehicleType vehicleType)
        {
            // The capacity is created under the "Capacities" field and so belongs to this node.
            NodeCapacity nodeCapacity = (NodeCapacity)CreateElement("Capacities");
            nodeCapacity.Value = value;
            nodeCapacity.VehicleType = vehicleType;
            return nodeCapacity;
        }

        #endregion
    }
}
