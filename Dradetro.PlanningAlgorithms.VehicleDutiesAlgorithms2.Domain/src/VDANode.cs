/*
 * Describes a network node as four serialized auto-properties; path lookup compares nodes with ==,
 * which is reference equality here, so two instances with the same Key count as different nodes.
 */
namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a node.
    /// </summary>
    [DataContract(Name = "VDANode",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDANode
    {
        #region Constructors

        public VDANode()
        {
        }
        #endregion

        #region DataMember:ish

        /// <summary>
        /// FindPath routes through an intermediate node only when this flag is true there, giving a
        /// two-leg path via that depot.
        /// </summary>
        [DataMember]
        public bool IsDepot
        {
            get;
            set;
        }

        /// <summary>
        /// Connection trips are named from this value as start Key, then " to ", then end Key.
        /// </summary>
        [DataMember]
        public string Key
        {
            get;
            set;
        }

        [DataMember]
        public int MaxStopTime
        {
            get;
            set;
        }

        [DataMember]
        public string Name
        {
            get;
            set;
        }
        #endregion
    }
}
