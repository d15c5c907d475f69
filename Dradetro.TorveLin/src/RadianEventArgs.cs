/*
 * Carries one Radian value, fixed at construction and readable through Radians, for events that
 * report an angle.
 */
using System;

namespace Dradetro.TorveLin
{
    public sealed class RadianEventArgs : EventArgs
    {
        private Radian _Radians;

        public RadianEventArgs(Radian radian)
        {
            _Radians = radian;
        }

        public Radian Radians
        {
            get { return _Radians; }
        }
    }
}
