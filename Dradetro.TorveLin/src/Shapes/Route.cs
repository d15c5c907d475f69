#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;

using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Projections;

#endregion

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Represents a stream of locations displayed as a line.
    /// </summary>
    public class Route : GeographicObject
    {
        #region Fields

        /// <summary>
        /// The marker representing the most recent location.
        /// </summary>
        private Marker _Marker;

        /// <summary>
        /// The line representing the historical movement of the marker.
        /// </summary>
        private Line _Trail = new Line();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Route" /> class using
        /// the specified marker to represent the most recent position.
        /// </summary>
        /// <param name="marker">
        /// The marker representing the most recent position in the route.
        /// </param>
        public Route(Marker marker)
        {
            _Marker = marker;
            _Marker.LocationChanged += new EventHandler(Marker_LocationChanged);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Determines the projected extent of the route.
        /// </summary>
        /// <returns>
        /// The extent that is needed to display all of the geographic features
        /// that comprise the geographic object.
        /// </returns>
        protected override RectangleF CalculateProjectedExtent()
        {
            return RectangleF.Union(_Marker.ProjectedExtent,
                _Trail.ProjectedExtent);
        }

        /// <summary>
        /// Determines whether the geographic object can be painted inside of
        /// the specified graphic context.
        /// </summary>
        /// <param name="context">The current graphics context.</param>
        /// <returns>
        /// A value of <b>true</b> if the geographic object intersects with the
        /// given context; otherwise, a value of <b>false</b>.
        /// </returns>
        public override Boolean CanPaint(GraphicsContext context)
        {
            return ProjectedExtent.IntersectsWith(context.ProjectedExtent);
        }

        /// <summary>
        /// Resets the route.
        /// </summary>
        public void Clear()
        {
            _Trail.Clear();
            _Marker.Location = Position.Invalid;
        }

        /// <summary>
        /// Releases all resources used by the <see cref="GeographicObject" />.
        /// </summary>
        /// <param name="disposing">
        /// <b>true</b> to release both managed and unmanaged resources;
        /// <b>false</b> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            if (_Marker != null)
                _Marker.Dispose();

            if (_Trail != null)
                _Trail.Dispose();

            if (disposing)
            {
                _Marker = null;
                _Trail = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Processes an event from the marker that represents a change in the
        /// current location.
        /// </summary>
        /// <param name="sender">The object that signaled the event.</param>
        /// <param name="e">An object containing information about the event.</param>
        private void Marker_LocationChanged(Object sender, EventArgs e)
        {
            // When the location of the marker changes, add it's location to
            // the trail.
            _Trail.Add(_Marker.Location);

            // Manage the extent for any listeners.
            IsProjectedExtentNeeded = true;
            OnProjectedExtentNeeded();

            Refresh();
        }

        /// <summary>
        /// Executes actions associated with the specified graphics context
        /// when painting the route.
        /// </summary>
        /// <param name="context">The current graphics context.</param>
        protected override void OnPaint(GraphicsContext context)
        {
            _Trail.InvokePaint(context);
            _Marker.InvokePaint(context);
        }

        /// <summary>
        /// Executes actions associated with the specified graphics context
        /// when the projection of the route has changed.
        /// </summary>
        /// <param name="previous">
        /// The previously assigned projection.
        /// </param>
        /// <param name="current">The projection that is currently in use.</param>
        protected override void OnProjectionChanged(Projection previous,
            Projection current)
        {
            _Marker.Projection = current;
            _Trail.Projection = current;
        }

        /// <summary>
        /// Appends all geographic objects that intersect with the specified
        /// location to the specified results collection.
        /// </summary>
        /// <param name="projectedLocation">
        /// The geographic location to search.
        /// </param>
        /// <param name="results">
        /// The list of objects that matched the search query.
        /// </param>
        public override void Search(PointF projectedLocation,
            List<GeographicObject> results)
        {
            _Marker.Search(projectedLocation, results);

            _Trail.Search(projectedLocation, results);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the geographic object contains
        /// geographic features.
        /// </summary>
        /// <value>
        /// A value of <b>true</b> if the geographic object does not contain
        /// geographic features; otherwise, a value of <b>false</b>.
        /// </value>
        public override Boolean IsEmpty
        {
            get { return _Marker.IsEmpty && _Trail.IsEmpty; }
        }

        /// <summary>
        /// Gets a value indicating whether the geographic object can be moved.
        /// </summary>
        /// <value>
        /// A value of <b>true</b> if the geographic object can be moved;
        /// otherwise, a value of <b>false</b>.
        /// </value>
        public override Boolean IsMovable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a collection of locations that represent the historical
        /// movements of the tracked marker.
        /// </summary>
        /// <value>
        /// A collection of locations that represent the historical movements
        /// of the tracked marker.
        /// </value>
        public Line Locations
        {
            get { return _Trail; }
        }

        /// <summary>
        /// Gets the component that represents the most recent location of the
        /// tracked marker.
        /// </summary>
        /// <value>
        /// The most recent location of the tracked marker.
        /// </value>
        public Marker Marker
        {
            get { return _Marker; }
        }

        /// <summary>
        /// Gets or sets the order in which geographic objects are painted.
        /// </summary>
        /// <value>
        /// The order in which geographic objects are painted.
        /// </value>
        public override Int32 ZOrder
        {
            get
            {
                if (_Marker.ZOrder > _Trail.ZOrder)
                    return _Marker.ZOrder;
                else
                    return _Trail.ZOrder;
            }
            set { _Marker.ZOrder = value; _Trail.ZOrder = value; }
        }

        #endregion Properties
    }
}
