/*
 * Serializable snapshot of the graphic views' settings: a list of hour widths, trip line colours
 * and style, scroll offsets for the trip, vehicle duty and driver duty views, and which hour
 * lines, level lines and work block edges are shown.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanvoLor.Domain.Schedule;
using LanvoLor.Domain.Graphic;

namespace LanvoLor.Domain
{
    /// <summary>
    /// The contract name and namespace define the serialized form; changing them stops data written
    /// with the current contract from matching.
    /// </summary>
    [DataContract(Name = "GlGraphicDocument", Namespace = "LanvoLor.BusinessLogic")]
    public class GlGraphicDocument
    {
        #region Fields

        private List<double> _hoursWidth = null;

        #endregion

        #region Data Members

        [DataMember]
        public List<double> HoursWidth
        {
            get
            {
                // The list is created on first read, so the getter never returns null, even after
                // the setter stores null or deserialization leaves the field unset.
                if (_hoursWidth == null)
                {
                    _hoursWidth = new List<double>();
                }

                return _hoursWidth;
            }
            set
            {
                _hoursWidth = value;
            }
        }

        [DataMember]
        public TripsColors TripsLineColors { get; set; }

        [DataMember]
        public bool TripsLineStyleNormal { get; set; }

        [DataMember]
        public double TripHorizontalScroll { get; set; }

        [DataMember]
        public double TripVerticalScroll { get; set; }

        [DataMember]
        public double VehicleDutyVerticalScroll { get; set; }

        [DataMember]
        public double DriverDutyVerticalScroll { get; set; }

        [DataMember]
        public bool TripsHourLinesVisible { get; set; }

        [DataMember]
        public bool TripsLevelsLinesVisible { get; set; }

        [DataMember]
        public bool VehicleDutiesHourLinesVisible { get; set; }

        [DataMember]
        public bool VehicleDutiesWorkBlockEdgesVisible { get; set; }

        [DataMember]
        public bool DriverDutiesHourLinesVisible { get; set; }

        [DataMember]
        public bool DriverDutiesWorkBlockEdgesVisible { get; set; }
        #endregion
    }
}
