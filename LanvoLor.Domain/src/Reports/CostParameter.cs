using System;
using System.Runtime.Serialization;

using LanvoLor.Domain.Schedule;
using LanvoLor.Domain.Config;

namespace LanvoLor.Domain.Reports
{
    /// <summary>
    /// Serialized under the contract name "CostParameter" in namespace "LanvoLor.Domain"; renaming
    /// the class leaves the wire name unchanged, but changing either attribute value breaks reading
    /// of stored data.
    /// </summary>
    [DataContract(Name = "CostParameter", Namespace = "LanvoLor.Domain")]
    public class CostParameter
    {
        #region Public Properties

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public bool IsSelected { get; set; }

        #endregion
    }
}
