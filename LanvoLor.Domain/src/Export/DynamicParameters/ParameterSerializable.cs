/*
 * Serializable description of a parameter for export: its texts, nullable numeric bounds and
 * default, use, scope and group codes, flags, and an optional link to another instance of the same
 * type held in DimensionParameter.
 */
using System.Runtime.Serialization;

namespace LanvoLor.Domain.Export.DynamicParameters
{
    /// <summary>
    /// IsReference = true makes the serializer keep object identity, so a parameter reached twice
    /// through DimensionParameter is written once and then referenced, and a cycle does not
    /// recurse.
    /// </summary>
    [DataContract(Name = "ParameterSerializable", Namespace = "LanvoLor.Domain.Export.DynamicParameters", IsReference = true)]
    public class ParameterSerializable
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int? UseType { get; set; }

        [DataMember]
        public int? Dimension { get; set; }

        [DataMember]
        public ParameterSerializable DimensionParameter { get; set; }

        [DataMember]
        public int? DimensionParameterDelta { get; set; }

        [DataMember]
        public double? Min { get; set; }

        [DataMember]
        public double? Max { get; set; }

        [DataMember]
        public double? DefaultValue { get; set; }

        [DataMember]
        public string Procedure { get; set; }

        [DataMember]
        public int? Scope { get; set; }

        [DataMember]
        public bool IsTime { get; set; }

        [DataMember]
        public bool IsBaseParameter { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public int Group { get; set; }

        [DataMember]
        public string Notes { get; set; }

    }
}
