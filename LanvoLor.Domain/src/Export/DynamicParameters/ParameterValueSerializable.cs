/*
 * Data-contract shape of an exported parameter value: an optional number, an optional index and
 * the parameter it belongs to, under a fixed contract name and namespace.
 */
using System;
using System.Runtime.Serialization;

using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;
using LanvoLor.Domain.Reports;

namespace LanvoLor.Domain.Export.DynamicParameters
{
    [DataContract(Name = "ParameterValueSerializable", Namespace = "LanvoLor.Domain.Export.DynamicParameters")]
    public class ParameterValueSerializable
    {
        #region Public Properties

        [DataMember]
        public double? Value { get; set; }

        [DataMember]
        public int? Index { get; set; }

        [DataMember]
        public ParameterSerializable Parameter { get; set; }

        #endregion
    }
}
