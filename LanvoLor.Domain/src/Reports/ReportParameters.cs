/*
 * Data-contract type that carries report parameters as named values. It is serialized under the
 * name "CostParameter" and declares CostParameter as a known type for dictionary values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoLor.Domain.Reports
{
    [DataContract(Name="CostParameter", Namespace="LanvoLor.Domain")]
    [KnownType(typeof(CostParameter))]
    public class ReportParameters
    {
        [DataMember]
        public Dictionary<String, object> Parameters { get; set; }
    }
}
