/*
 * Carries one GeographicObject, set at construction and exposed read-only, for events about a
 * single object.
 */
using System;

namespace Dradetro.TorveLin.Shapes
{
    public class GeographicObjectEventArgs : EventArgs
    {
        private GeographicObject _Item;

        public GeographicObjectEventArgs(GeographicObject item)
        {
            _Item = item;
        }

        public GeographicObject GeographicObject
        {
            get { return _Item; }
        }
    }
}
