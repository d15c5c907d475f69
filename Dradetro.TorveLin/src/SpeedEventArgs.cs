/*
 * Sealed event data carrying one Speed value, set at construction and returned by a read-only
 * property.
 */
using System;

namespace Dradetro.TorveLin
{
    public sealed class SpeedEventArgs : EventArgs
    {
        private Speed _Speed;

        public SpeedEventArgs(Speed speed)
        {
            _Speed = speed;
        }

        public Speed Speed
        {
            get
            {
                return _Speed;
            }
        }
    }
}
