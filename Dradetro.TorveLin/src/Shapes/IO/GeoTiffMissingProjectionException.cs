/*
 * An exception with a fixed message, thrown when a GeoTiff's tag structure yields no projection
 * information.
 */
using System;

namespace Dradetro.TorveLin.Shapes.IO
{
    public class GeoTiffMissingProjectionException : Exception
    {
        public GeoTiffMissingProjectionException()
            : base("Could not resolve Projection information from the GeoTiff tag structure. This image cannot be projected.")
        {
        }
    }
}
