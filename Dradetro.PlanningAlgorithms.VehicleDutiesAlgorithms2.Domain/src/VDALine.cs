/*
 * Wraps the serialized name of a line; a trip points to its line through this type, and Name,
 * backed by _name, is the only data-contract member.
 */
namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Assigns trips to one vehicle.
    /// </summary>
    [DataContract(Name = "VDALine",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDALine
    {
        #region DataMember:ish

        /// <summary>
        /// The setter stores the value as given, so null or repeated names are not rejected here.
        /// </summary>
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

        private string _name;
        #endregion
    }
}
