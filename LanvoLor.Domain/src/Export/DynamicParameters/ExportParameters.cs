using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using LanvoLor.Domain.Network;

namespace LanvoLor.Domain.Export.DynamicParameters
{
    /// <summary>
    /// Параметры, передаваемые/получаемые в/из внешнего обработчика
    /// </summary>
    [DataContract(Name = "ExportParameters", Namespace = "LanvoLor.Domain.Export.DynamicParameters")]
    public class ExportParameters
    {
        /// <summary>
        /// Параметры, участвующие в выгрузке
        /// </summary>
        [DataMember]
        public List<ParameterSerializable> Parameters { get; set; }

        /// <summary>
        /// Типы дежурств
        /// </summary>
        [DataMember]
        public List<DriverDutyTypeSerializable> DriverDutyTypes { get; set; }

        /// <summary>
        /// Глобальные параметры
        /// </summary>
        [DataMember]
        public List<ParameterValueSerializable> GlobalParameters { get; set; }
    }
}
