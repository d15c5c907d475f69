namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// One segment's duration for each period of the day.
    /// </summary>
    [DataContract(Name = "VDASegmentDuration",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDASegmentDuration
    {
        public VDASegmentDuration(Dictionary<VDAPeriod, double> periodDuration)
        {
            SegmentDurations = periodDuration;
        }

        [DataMember]
        public Dictionary<VDAPeriod, double> SegmentDurations { get { return _segmentDurations; } set { _segmentDurations = value; } }

        /// <summary>
        /// When used the method will return the duration which is charged vor the complete path.
        /// If this duration was not part of the first VDAPeriod's range (from StartTime to EndTime)
        /// it will return the parallel duration in the second VDAPeriod in the dictionary.
        /// Will return double.MaxValue if the given time doesn't fit.
        /// </summary>
        public double GetDuration(double time)
        {
            // The dictionary's order decides the winner when periods overlap. Periods have no
            // overridden equality, so keys match by reference only.
            foreach (VDAPeriod period in _segmentDurations.Keys)
            {
                if (period.Contains(time))
                {
                    return _segmentDurations[period];
                }
            }
            //service method which indicates the failure to calculate a path in this range.
            return double.MaxValue;
        }

        #region private helper

        private Dictionary<VDAPeriod, double> _segmentDurations;
        #endregion
    }
}
