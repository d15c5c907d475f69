namespace Dradetro.TorveLin.Shapes.IO {
    /// <summary>
    /// Enumerates the codes for the model types.
    /// </summary>
    public enum ModelTypeCode : ushort {
        /// <summary>
        /// Geocentric (Cartesian) coordinate system.
        /// </summary>
        ModelTypeGeocentric = 3,
        /// <summary>
        /// Geographic (lon./lat.) system.
        /// </summary>
        ModelTypeGeographic = 2,
        /// <summary>
        /// Projection coordinate system.
        /// </summary>
        ModelTypeProjected = 1
    }
}
