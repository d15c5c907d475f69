namespace Dradetro.TorveLin.Shapes.IO
{
    using System;
    using Dradetro.TorveLin;
    using Dradetro.TorveLin.Projections;

    /// <summary>
    /// When performing automated reprojection with GeoTiff files, you get an instance
    /// of the <see cref="GeoTiffKeySummary">GeoTiffKeySummary</see> to try to determine what kind
    /// of coordinate system this image is in.  You can use this information to build
    /// your own custom projection (if you know the semi-axes of the earth that you want
    /// the data to come out in) or you can use the Summary class to look up a known
    /// projection.  This class provides the summary data to inform the creator about
    /// the projection, as well as a <see cref="Projection">Projection</see> property
    /// that the caller can set to inform the GeoTiffReader about the resultant
    /// projection system.
    /// </summary>
    public class GeoTiffProjectionEventArgs : EventArgs
    {
        private GeoTiffKeySummary _summary = null;
        /// <summary>
        /// Starts at the library default so a handler that never assigns Projection still hands the
        /// reader a usable coordinate system.
        /// </summary>
        private Projection _projection = Projections.Projection.Default;

        /// <summary>
        /// Constructs a GeoTiffProjectionEventArgs object with the supplied key summary
        /// data extracted from the GeoTiff image header.  This summary can be used by the
        /// calling code to help try to discern what kind of projection system the GeoTiff
        /// image is using, and can set the <see cref="Projection">Projection</see> property
        /// of this object to inform the reader about the output projection system.
        /// </summary>
        /// <param name="summary">A <see cref="GeoTiffKeySummary">GeoTiffKeySummary</see> object
        /// that contains values extracted from the GeoTiff header that are the most likely to
        /// contain projection information.</param>
        public GeoTiffProjectionEventArgs(GeoTiffKeySummary summary)
        {
            // The summary is stored as given and never checked, so SummaryData returns null when
            // null was passed in.
            _summary = summary;
        }

        /// <summary>
        /// When the projection event is called with a supplied GeoTiffKeySummary object,
        /// an event handling function can use the projection data in the summary to try
        /// to create a projection for reprojecting the terrain data.  The projection
        /// assigned here will be used by GeoTiffReader to emit the projected data.
        /// </summary>
        /// <value>The <see cref="Projection">Projection</see> structure that
        /// GeoTiffReader should use to adjust the natural GeoTiff terrain data.
        /// This will be a default projection unless changed by the user during the
        /// event handler.</value>
        public Projection Projection
        {
            // Read back after the handlers return, so the last handler to assign a value decides
            // the projection.
            get { return _projection; }
            // No null check is made here, so a handler can leave this null.
            set { _projection = value; }
        }

        /// <summary>
        /// Returns an object with values extracted from the GeoTiff image that might
        /// be useful in determining the resultant projection for the orthographic data
        /// contained in the natural template, and means to create that projection.
        /// </summary>
        /// <value>A <see cref="GeoTiffKeySummary">GeoTiffKeySummary</see> object
        /// filled with properties suggestive of the data projection used on the source image.</value>
        public GeoTiffKeySummary SummaryData
        {
            // Read-only, so a handler can inspect the header values but can only steer the result
            // through Projection.
            get { return _summary; }
        }
    }
}
