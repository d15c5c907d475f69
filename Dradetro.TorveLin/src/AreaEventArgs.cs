using System;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// Represents information about an <see cref="Area"/> used in an event.
    /// </summary>
    public sealed class AreaEventArgs : EventArgs
    {
        private Area _Area;

        /// <summary>
        /// The area is stored as given; a null value is not rejected.
        /// </summary>
        public AreaEventArgs(Area value)
        {
            _Area = value;
        }

        /// <summary>
        /// Gets the area which is the subject of the event.
        /// </summary>
        public Area Area
        {
            get { return _Area; }
        }
    }
}
