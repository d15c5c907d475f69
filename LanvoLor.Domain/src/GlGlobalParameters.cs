/*
 * Holds three global scheduling settings as plain properties: overlap time, the maximum interval
 * between trips, and the criterion for adding trips to vehicle duties. Unlike the entity classes,
 * it keeps its values in ordinary auto-properties rather than indexed entity fields. The
 * constructor supplies defaults, and Copy transfers all three values from another instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain
{
    public class GlGlobalParameters
    {
        #region Constructors
        /// <summary>
        /// The defaults are 0 for overlap, 3600 for the maximum interval and 0 for the criterion,
        /// so a new instance passes the range check on MaxIntervalTimeBetweenTrips without further
        /// setup.
        /// </summary>
        public GlGlobalParameters()
        {
            OverlapTime = 0;
            MaxIntervalTimeBetweenTrips = 3600;
            CriterionToAddTripsToVehicleDuty = 0;
        }
        #endregion
        #region Properties

        /// <summary>
        /// OverlapTime is nullable but has no validator and no DataMember attribute, so validation
        /// ignores it and a data-contract serializer would not carry it.
        /// </summary>
        public Int32? OverlapTime { get; set; }


        /// <summary>
        /// Validation fails when the value is null or lies outside 0 to 359940, with both bounds
        /// allowed. The message keys refer to work blocks even though the property is about trips.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$GlGlobalParameters_MaxIntervalTimeBetweenWorkBlocks_Empty")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, 359940, RangeBoundaryType.Inclusive, MessageTemplate = "1$GlGlobalParameters_MaxIntervalTimeBetweenWorkBlocks_Range")]
        [DataMember]
        public Int32? MaxIntervalTimeBetweenTrips { get; set; }

        /// <summary>
        /// CriterionToAddTripsToVehicleDuty is a non-nullable Int32, so it always holds a value,
        /// and it carries no range validation.
        /// </summary>
        [DataMember]
        public Int32 CriterionToAddTripsToVehicleDuty { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// Copies field by field into this instance, overwriting all three values. A null original
        /// throws NullReferenceException on the first read.
        /// </summary>
        public void Copy(GlGlobalParameters original)
        {
            this.OverlapTime = original.OverlapTime;
            this.MaxIntervalTimeBetweenTrips = original.MaxIntervalTimeBetweenTrips;
            this.CriterionToAddTripsToVehicleDuty = original.CriterionToAddTripsToVehicleDuty;
        }
        #endregion
    }
}
