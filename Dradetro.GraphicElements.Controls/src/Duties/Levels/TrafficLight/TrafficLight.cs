using System;
using System.ComponentModel;

namespace Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight
{
    /// <summary>
    /// Represents a TrafficLight
    /// </summary>
    public class TrafficLight : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as Green, because Green is the first enum member and has the value zero.
        /// </summary>
        private States _state;

        /// <summary>
        /// Enum States
        /// </summary>
        public enum States
        {
            /// <summary>
            /// Stat is Green
            /// </summary>
            Green,
            /// <summary>
            /// State is Yellow
            /// </summary>
            Yellow,
            /// <summary>
            /// State is Red
            /// </summary>
            Red,
            /// <summary>
            /// No state: the lamp is unlit (the converter shows it light gray)
            /// </summary>
            Disable
        };

        /// <summary>
        /// Gets or sets the state of the lamp
        /// </summary>
        /// <value>The state of the lamp.</value>
        public States State
        {
            get
            {
                return _state;
            }
            set
            {
                // Notifies only on a real change, so assigning the current state again does not
                // update bindings.
                if (value != _state)
                {
                    _state = value;

                    // The event is null while no handler is subscribed.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("State"));
                }
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
