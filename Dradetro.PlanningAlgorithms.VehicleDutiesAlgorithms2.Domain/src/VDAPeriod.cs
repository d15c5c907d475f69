namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System.Runtime.Serialization;

    /// <summary>
    /// In order to provide next to the connection to the VisualizationPlugin an exact way to seperate
    /// the durations between various time periods we need this class.
    /// Be sure to remember that this only works in connection to the Comparision-Methods in ACS
    /// as the Integer value is no longer used but the Comparision-Methods based upon the VDAPeriod.
    /// Every VDAPeriod facilitates an comparision between a given double-time-value and a range consisting
    /// of its StartTime and EndTime.
    /// </summary>
    [DataContract(Name = "VDAPeriod",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDAPeriod
    {

        public VDAPeriod(double startTime, double endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        #region DataMember:ish

        [DataMember]
        public double StartTime { get; set; }

        [DataMember]
        public double EndTime { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// This method check whether the time fits within the given range consisting of StartTime and 
        /// EndTime.
        /// </summary>
        internal bool Contains(double time)
        {
            // The range is half-open (StartTime, EndTime], so a time equal to StartTime belongs to
            // the previous period.
            if (StartTime < time && time <= EndTime)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
