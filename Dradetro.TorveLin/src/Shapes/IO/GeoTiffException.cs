/*
 * Two exception types for GeoTiff images that cannot be used: one has a fixed message for missing
 * or invalid coordinate system tags, and the other puts a caller-given description of the failed
 * checks into its message.
 */
#region Using Directives

using System;

#endregion

namespace Dradetro.TorveLin.Shapes.IO
{
    public class GeoTiffInvalidSpecificationException : Exception
    {
        public GeoTiffInvalidSpecificationException()
            : base("Could not resolve coordinate system information from the GeoTiff tag structure. A geographic or projected coordinate system was not provided, or both were invalid. This image cannot be projected.")
        {
        }
    }

    public class GeoTiffInvalidException : Exception
    {
        /// <summary>
        /// For example, "tag count" gives "The GeoTiff failed one or more validity check(s): tag
        /// count.".
        /// </summary>
        public GeoTiffInvalidException(string failed)
            : base(String.Format("The GeoTiff failed one or more validity check(s): {0}.", failed))
        {
        }
    }
}
