namespace Dradetro.TorveLin.Shapes.IO
{
    using System;

    /// <summary>
    /// Created when the GeoTiff image has no values that can be used to reconstruct the
    /// ellipsoid (for example, either a <see cref="Ellipsoid">best-known ellipsoid</see>,
    /// a supplied radius for a spherical ellipsoid, or both the inverse flattening and semi-axes
    /// for a custom (or existing but unknown) ellipsoid.
    /// </summary>
    public class GeoTiffMissingEllipsoidException : Exception
    {
        /// <summary>
        /// Constructs a new GeoTiffMissingEllipsoidException object with a message indicating
        /// that no valid ellipsoid data could be found in the GeoTiff image.  This usually
        /// means the image is misformed and not properly projected, since the value returned
        /// is referenced by all other coordinate operations in a projection system.
        /// </summary>
        public GeoTiffMissingEllipsoidException()
            : base("Could not resolve Ellipsoid information from the GeoTiff tag structure. This image cannot be projected.")
        { }
    }
}
