// A small type of the library that was not shipped with it, written from the way its own code
// uses it.
using System;

namespace Dradetro.TorveLin.Geodesy
{
    /// <summary>
    /// Names the EPSG number of a predefined coordinate system field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EPSGNumberAttribute : Attribute
    {
        private readonly int _epsgNumber;

        public EPSGNumberAttribute(int epsgNumber)
        {
            _epsgNumber = epsgNumber;
        }

        public int EPSGNumber
        {
            get { return _epsgNumber; }
        }
    }
}
