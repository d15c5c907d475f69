/*
 * Defines a map style for segments whose outline and fill share one color, with its size and pen
 * width both scaled by the ElementsSize setting.
 */
namespace LanvoLor.GUI.Forms.GeoMap.Style
{

    #region Using Directives

    using System.Drawing;

    using Dradetro.TorveLin;
    using Dradetro.TorveLin.Drawing.Styles;


    #endregion Using Directives


    public class SegmentStyle
        : OutlinedFilledStyle
    {
        #region Constructors

        /// <summary>
        /// With ElementsSize 5, the base gets a distance of 20 meters and the pen width becomes 1.
        /// </summary>
        public SegmentStyle(Color color, bool empty, bool arrow) : base(
                color,
                new Distance(4 * GUI.Properties.Settings.Default.ElementsSize, DistanceUnit.Meters),
                color)
        {
            // Umring- und Linienbreite auf den Bildschrimdurchmesser der GL-Elemente einstellen
            PenWidth = 0.2f * GUI.Properties.Settings.Default.ElementsSize;
        }

        #endregion Constructors

    }
}
