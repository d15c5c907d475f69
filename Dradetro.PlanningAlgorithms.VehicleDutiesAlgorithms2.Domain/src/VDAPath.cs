namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Path which is the way from one node to another. Includes the duration.
    /// </summary>
    [DataContract(Name = "VDAPath",
        Namespace = "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain")]
    public class VDAPath
    {
        /// <summary>
        /// Constructor which sets the _segments to null so that a data base is unnecessary.
        /// </summary>
        public VDAPath()
        {
            _segments = null;
        }

        #region DataMember:ish

        [DataMember]
        public List<VDASegmentDuration> Segments
        {
            get
            {
                return _segments;
            }
            set
            {
                _segments = value;
            }
        }

        [DataMember]
        public double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }

        /// <summary>
        /// This method return the duration the vehicle needs to pass through the path segment by segment.
        /// The duration of the segment is calculated by considering the segment duration in its database. 
        /// </summary>
        /// <returns>duration of the path in seconds related to the given time</returns>
        public double GetDuration(double time)
        {
            if (_segments == null)
            {
                //block without segments but uses startTime and endTime to calculate duration
                return Duration;
            }
            else
            {
                return CalculateDuration(time);
            }
        }

        /// <summary>
        /// Respectively to GetDuration but this method calculates the duration beginning with the end of the block.
        /// </summary>
        /// <param name="time">As this calculation begins at the end given time is the end-time in the Town Traffic Network</param>
        /// <returns>duration of the path in seconds related to the given time</returns>
        public double GetDurationBackwards(double time)
        {
            if (_segments == null)
            {
                //block without segments but uses startTime and endTime to calculate duration
                return Duration;
            }
            else
            {
                return CalculateDurationBackwards(time);
            }
        }

        /// <summary>
        /// This methods receives the GetDurationBackwards methods when not null or empty in order to calculate the duration consisting of different duration within the segments.
        /// </summary>
        /// <param name="time">given end time</param>
        /// <returns>in seconds</returns>
        private double CalculateDurationBackwards(double time)
        {
            double calculatedDuration = 0;
            // The list is reversed on a copy so that the stored segment order is left unchanged.
            List<VDASegmentDuration> rev = new List<VDASegmentDuration>(_segments);
            rev.Reverse();
            foreach (VDASegmentDuration s in rev)
            {
                // Each earlier segment is priced at the arrival time minus the time already used,
                // e.g. an end of 5000 with a last segment of 300 prices the previous segment at
                // 4700.
                calculatedDuration = calculatedDuration + s.GetDuration(time - calculatedDuration);
            }
            return calculatedDuration;
        }

        /// <summary>
        /// This method receives the GetDuration method if not null or empty in order to
        /// calculate the duration consisting of different duration within the segments.
        /// </summary>
        /// <param name="time">given start time</param>
        /// <returns>duration of the path in seconds</returns>
        private double CalculateDuration(double time)
        {
            double calculatedDuration = 0;
            foreach (VDASegmentDuration s in _segments)
            {
                // Segments are walked forward in time: each segment is looked up at the moment the
                // vehicle reaches it.
                calculatedDuration = calculatedDuration + s.GetDuration(time + calculatedDuration);
            }
            return calculatedDuration;
        }


        [DataMember]
        public VDANode EndNode
        {
            get
            {
                return _endNode;
            }
            set
            {
                _endNode = value;
            }
        }

        [DataMember]
        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }
            set
            {
                _isEmpty = value;
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }

        [DataMember]
        public VDANode StartNode
        {
            get
            {
                return _startNode;
            }
            set
            {
                _startNode = value;
            }
        }

        [DataMember]
        public bool IsSubPath
        {
            get
            {
                return _isSubPath;
            }
            set
            {
                _isSubPath = value;
            }
        }
        #endregion

        #region private helper

        private List<VDASegmentDuration> _segments;

        private double _duration;

        private VDANode _endNode;

        private bool _isEmpty;

        private VDANode _startNode;

        private bool _isSubPath;

        private string name;
        #endregion
    }
}
