using System;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// Represents information about an <see cref="Angle"/> used in an event.
    /// </summary>
    public sealed class AngleEventArgs : EventArgs
    {
        private Angle _Angle;

        /// <summary>
        /// The angle is stored as given; no check or conversion happens here.
        /// </summary>
        public AngleEventArgs(Angle angle)
        {
            _Angle = angle;
        }

        /// <summary>
        /// Gets the angle which is the subject of the event.
        /// </summary>
        public Angle Angle
        {
            get { return _Angle; }
        }
    }
}
