namespace Dradetro.TorveLin {
    using System;

    /// <summary>Provides data for events that carry a time span.</summary>
    public sealed class TimeSpanEventArgs : EventArgs { 
        /// <summary>The timespan.</summary>
        private TimeSpan _TimeSpan; 

        /// <summary>Creates event arguments for the specified time span.</summary>
        /// <param name="timeSpan">The timespan.</param>
        public TimeSpanEventArgs(TimeSpan timeSpan) {
            // The span is fixed at construction; the class is sealed and read-only, so handlers
            // cannot change it.
            _TimeSpan = timeSpan;
        } 
     
        /// <summary>Gets the span of the time period.</summary>
        public TimeSpan TimeSpan { 
            get { return _TimeSpan; }
        }
    }

    /// <summary>Provides data for events that carry an azimuth.</summary>
    public sealed class AzimuthEventArgs : EventArgs
    {
        /// <summary>The azimuth.</summary>
        private Azimuth _Azimuth;

        /// <summary>Creates event arguments for the specified azimuth.</summary>
        /// <param name="angle">The azimuth.</param>
        public AzimuthEventArgs(Azimuth angle)
        {
            // The bearing is fixed at construction and exposed read-only to every handler.
            _Azimuth = angle;
        }

        /// <summary>Gets the azimuth.</summary>
        public Azimuth Azimuth
        {
            get { return _Azimuth; }
        }
    }
}
