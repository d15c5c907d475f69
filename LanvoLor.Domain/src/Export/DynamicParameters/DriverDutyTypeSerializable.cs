/*
 * Carries a driver duty type's name, crew travel time assignment value and parameter values as
 * serialized data members for export.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoLor.Domain.Export.DynamicParameters
{
    [DataContract(Name = "DriverDutyTypeSerializable", Namespace = "LanvoLor.Domain.Export.DynamicParameters")]
    public class DriverDutyTypeSerializable
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ICollection<ParameterValueSerializable> ParametersValues { get; set; }

        [DataMember]
        public int AssignmentOfCrewTravelTimes { get; set; }

        public DriverDutyTypeSerializable()
        {
            // Gives new instances an empty list instead of null.
            ParametersValues = new List<ParameterValueSerializable>();
        }
    }
}
