using System;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Arc marker drawn between two azimuths inside the marker's projected extent.
    /// </summary>
    public class Arc : Marker
    {
        // The starting azimuth at which to start rendering the arc in degrees.
        private Azimuth _Start;

        // The ending azimuth at which to finish rendering the arc in degrees.
        private Azimuth _End;

        /// Raised when the End property value is changed.
        public event EventHandler EndChanged;

        /// Raised when the Start property value is changed.
        public event EventHandler StartChanged;

        public Arc(Style style, Position location, Distance radius, Azimuth start, Azimuth end)
            : base(style, location, radius)
        {
            _Start = start;
            _End = end;
        }

        /// Creates the graphics path to be rendered for the geographic object.
        protected override GraphicsPath CalculateGraphicsPath()
        {
            GraphicsPath graphics_path = new GraphicsPath();
            // AddArc takes a start angle and a sweep, measured clockwise from the positive x-axis.
            // The azimuths are measured clockwise from north, so the start is shifted by -90 degrees
            // and the sweep is the clockwise distance from the start azimuth to the end azimuth.
            float start = (float)_Start.DecimalDegrees;
            float sweep = (((float)_End.DecimalDegrees - start) % 360f + 360f) % 360f;
            graphics_path.AddArc(ProjectedExtent, start - 90f, sweep);
            return graphics_path;
        }

        /// Raises the EndChanged event.
        protected virtual void OnEndChanged()
        {
            if (EndChanged != null)
                EndChanged(this, EventArgs.Empty);
        }

        /// Raises the StartChanged event.
        protected virtual void OnStartChanged()
        {
            if (StartChanged != null)
                StartChanged(this, EventArgs.Empty);
        }

        /// Gets or sets the ending rotation for the arc to stop rendering.
        public Azimuth End
        {
            get { return _End; }
            set
            {
                // An unchanged value sets no flags and raises no event, so assigning the same
                // azimuth costs nothing.
                if (!_End.Equals(value))
                {
                    _End = value;
                    // The extent is marked stale along with the path, because AddArc draws inside
                    // ProjectedExtent.
                    IsProjectedExtentNeeded = true; // Must redetermine the projected extent.
                    IsGraphicsPathNeeded = true; // Must recreate the GraphicsPath.
                    OnEndChanged();
                }
            }
        }

        /// Gets or sets the starting rotation for the arc to begin rendering.
        public Azimuth Start
        {
            get { return _Start; }
            set
            {
                if (!_Start.Equals(value))
                {
                    _Start = value;
                    IsProjectedExtentNeeded = true; // Must redetermine the projected extent.
                    IsGraphicsPathNeeded = true; // Must recreate the GraphicsPath.
                    OnStartChanged();
                }
            }
        }
    }
}
