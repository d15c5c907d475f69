using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Geodesy;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes
{
	/// <summary>
	/// Defines a geographic object consisting of coordinates describing one or more physical locations on the Earth.
	/// </summary>
	/// <remarks>
	/// <para>All of the classes in the <b>Dradetro.TorveLin.Shapes</b> namespace inherit from this class.  You should only create instances of 
	/// the classes in the <b>Dradetro.TorveLin.Cartography</b> or <b>Dradetro.TorveLin.Shapes</b> namespaces.</para>
	/// <para>A geographic location is the location of a point on the Earth's surface or above it and is defined by a horizontal 
	/// coordinate in a horizontal coordinate system.</para>
	/// <para>A geographic path is either a single point, a string of dynamically connected line segments or surface defined by 
	/// multiple connected points.  Paths are also defined by a horizontal coordinate system.</para>
	/// <para>A geographic rectangle is a rectangle located on the Earth's surface defined by a horizontal coordinate system.</para>
	/// <para>Geographic objects are intelligent objects that exist in the Earth's space.  All coordinates are specified in decimal degrees.  
	/// Longitude coordinates are always specified from -180 to 180 degrees or 0 to 360 degrees.</para>
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class GeographicObject : IDisposable, IComparable<GeographicObject>, IXmlSerializable
	{
		#region Private Member Variables

		private static bool _IsExtentSerialized;
		private bool _IsProjectedExtentNeeded;
		private static int _MaximumSearchResults = 2000;
		private static PerformanceBias _PerformanceBias = PerformanceBias.Responsiveness;
		private string _Description = "";
		private RectangleF _ProjectedExtent;
		private Projection _Projection;
		private bool _Visible;

		#endregion

		#region Public Member Variables

		public const string TorveLinXmlNamespace = "http://www.mapping-vendor.example/gml";
		public const string TorveLinXmlPrefix = "torvelin";
		public const string GmlXmlNamespace = "http://www.opengis.net/gml";
		public const string GmlXmlPrefix = "gml";
		protected internal CanPaintDelegate CanPaintMethod;
		/// <summary>
		/// Returns the default string format.
		/// </summary>
		internal static readonly StringFormat DefaultStringFormat = StringFormat.GenericTypographic;
		/// <summary>
		/// Returns an empty geographic object.
		/// </summary>
		public static readonly GeographicNull Empty = GeographicNull.Default;
		protected internal Action<GraphicsContext> PaintMethod;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes the geographic object.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// The projection of a geographic object cannot be null.  Use <b>Projection.Default</b> to specify a default projection.
		/// </exception>
		/// <remarks>
		/// Defaults to the default projection as defined by Projection.Default.
		/// </remarks>
		protected GeographicObject()
			: this(Projection.Default)
		{
		}

		/// <summary>
		/// Initializes the geographic object using a <b>Projection</b> to define the method used to convert between geographic and projected system.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// The projection of a geographic object cannot be null.  Use <b>Projection.Default</b> to specify a default projection.
		/// </exception>
		protected GeographicObject(Projection projection)
		{
			// Default for performance.
			this._Visible = true;

			// Every projection-based conversion in this class dereferences _Projection, so null is
			// rejected here and also in the Projection setter.
			if (projection == null)
			   throw new ArgumentNullException("projection", "The projection of a geographic object cannot be null.  Use Projection.Default to specify a default projection.");

			this._Projection = projection;

			// Bootstrap the entire process.
			CanPaintMethod = CanPaintVisible;
		}

		protected GeographicObject(XmlReader reader)
			: this(Projection.Default, reader)
		{
		}

		protected GeographicObject(Projection projection, XmlReader reader)
			: this(projection)
		{
			// Reading runs after the base constructor, so the projection is set while the XML is
			// parsed.
			this.ReadXml(reader);

			// Bootstrap the entire process.
			CanPaintMethod = CanPaintVisible;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Delegates to whichever painter the visibility and extent state last selected, so this
		/// call does no state checks of its own.
		/// </summary>
		public virtual bool CanPaint(GraphicsContext context)
		{
			return CanPaintMethod(context);
		}

		/// <summary>
		/// Returns true when the projected extent of the current object encloses the given geographic extent.
		/// </summary>
		public bool ExtentEncloses(GeographicRectangle extent)
		{
			return ExtentEncloses(Projection.ToRectangleF(extent));
		}

		/// <summary>
		/// Returns true when the projected extent of the current object encloses the given location.
		/// </summary>
		/// <param name="location">Geographic location that specifies the point in Latitude and longitude coordinates.</param>
		public bool ExtentEncloses(Position location)
		{
			return ExtentEncloses(Projection.ToPointF(location));
		}

		/// <summary>
		/// Returns true when the projected extent of the current object encloses the given geographic object.
		/// </summary>
		public bool ExtentEncloses(GeographicObject item)
		{
			return ExtentEncloses(item.ProjectedExtent);
		}

		/// <summary>
		/// Returns true when the projected extent of the current object encloses the given point.
		/// </summary>
		public bool ExtentEncloses(PointF projectedPoint)
		{
			// A zero-size rectangle represents the point. RectangleF.Contains is inclusive on all
			// edges, so a point on the extent's right or bottom edge counts as enclosed.
			return ExtentEncloses(new RectangleF(projectedPoint.X, projectedPoint.Y, 0, 0));
		}

		/// <summary>
		/// Returns true when the projected extent of the current object encloses the given projected extent.
		/// </summary>
		public bool ExtentEncloses(RectangleF projectedExtent)
		{
			return ProjectedExtent.Contains(projectedExtent);
		}

		/// <summary>
		/// Tests whether the specified geographic rectangle intersects with the current projected extent.
		/// </summary>
		public bool ExtentIntersectsWith(GeographicRectangle extent)
		{
			return ExtentIntersectsWith(Projection.ToRectangleF(extent));
		}

		/// <summary>
		/// Tests whether the specified geographic object intersects with the current projected extent.
		/// </summary>
		public bool ExtentIntersectsWith(GeographicObject item)
		{
			return ExtentIntersectsWith(item.ProjectedExtent);
		}


		/// <summary>
		/// Tests whether the specified projected extent intersects with the current projected extent.
		/// </summary>
		public bool ExtentIntersectsWith(RectangleF projectedExtent)
		{
			// Overlap must have positive area. Extents that only share an edge do not intersect.
			return ProjectedExtent.IntersectsWith(projectedExtent);
		}

		public virtual void ForceRecalculation()
		{
			IsProjectedExtentNeeded = true;
		}

		/// <summary>
		/// Hides this geographic object from view.
		/// </summary>
		public void Hide()
		{
			Visible = false;
		}

		/// <summary>
		/// Calculates the rectangle enclosing the geographic object.
		/// </summary>
		protected abstract RectangleF CalculateProjectedExtent();

		/// <summary>
		/// Invoked from a child class to invoke the base class's OnClick event.
		/// </summary>
		/// <param name="e">Event parameters.</param>
		internal void InvokeClick(EventArgs e)
		{
			OnClick(e);
		}

		internal void InvokeMouseEnter(PositionEventArgs e)
		{
			OnMouseEnter(e);
		}

		internal void InvokeMouseLeave(PositionEventArgs e)
		{
			OnMouseLeave(e);
		}

		internal void InvokeMouseMove(PositionEventArgs e)
		{
			OnMouseMove(e);
		}

		/// <summary>
		/// OnPaint is reached only through this gate, so hidden objects and objects off view or too
		/// small are never painted.
		/// </summary>
		internal void InvokePaint(GraphicsContext context)
		{
			if (CanPaint(context))
				OnPaint(context);
		}

		/// <summary>
		/// Used for paths with a scaled style, whose painted size depends on resolution, so the
		/// only test is overlap with the view.
		/// </summary>
		internal bool CanPaintAlwaysVisible(GraphicsContext context)
		{
			return ProjectedExtent.IntersectsWith(context.ProjectedExtent);
		}

		/// <summary>
		/// Same overlap-only test as CanPaintAlwaysVisible, but it reads the cached field because
		/// the extent is already current.
		/// </summary>
		internal bool CanPaintHaveExtentAlwaysVisible(GraphicsContext context)
		{
			return (_ProjectedExtent.IntersectsWith(context.ProjectedExtent));
		}

		/// <summary>
		/// Reads the field directly and is installed only once the extent is known to be current,
		/// so each paint check avoids the property call.
		/// </summary>
		internal bool CanPaintHaveExtentVisible(GraphicsContext context)
		{
			if (!_ProjectedExtent.IntersectsWith(context.ProjectedExtent))
				return false;

			// An object is skipped only when both its width and its height fall under the context
			// minimum. If one dimension reaches the minimum, it is painted. For example, with a
			// minimum of 2×2, a 1×5 extent is painted and a 1×1 extent is not.
			return ((_ProjectedExtent.Width < context.MinimumProjectedSize.Width)
				? (_ProjectedExtent.Height >= context.MinimumProjectedSize.Height)
				: true);
		}

		internal bool CanPaintInvisible(GraphicsContext context)
		{
			return false;
		}

		/// <summary>
		/// This is the painter used while the extent may be stale. It reads through
		/// ProjectedExtent, so the first paint check recalculates the extent, and that
		/// recalculation replaces this delegate with a cached-extent variant.
		/// </summary>
		internal bool CanPaintVisible(GraphicsContext context)
		{
			RectangleF extent = ProjectedExtent;

			// Use this information twice later.
			if (!extent.IntersectsWith(context.ProjectedExtent))
				return false;

			return ((extent.Width < context.MinimumProjectedSize.Width)
				? (extent.Height >= context.MinimumProjectedSize.Height)
				: true);
		}

		#endregion

		#region Protected Virtual/Abstract Methods

		/// <summary>
		/// Raises the Click event.
		/// </summary>
		/// <param name="e">A System.EventArgs that contains the event data.</param>
		protected virtual void OnClick(EventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}

		/// <summary>
		/// Raises the Deselected event.
		/// </summary>
		/// <param name="item">Geographic object that is being deselected.</param>
		protected virtual void OnDeselected(GeographicObject item)
		{
			if (Deselected != null)
				Deselected(this, new GeographicObjectEventArgs(item));
		}

		/// <summary>
		/// Raises the Invalidated event.
		/// </summary>
		/// <param name="item">Geographic object that has been invalidated.</param>
		protected virtual void OnInvalidated(GeographicObject item)
		{
			if (Invalidated != null)
				Invalidated(this, new GeographicObjectEventArgs(item));
		}

		/// <summary>
		/// Raises the MouseEnter event.
		/// </summary>
		/// <param name="e">A PositionEventArgs that contains the event data.</param>
		protected virtual void OnMouseEnter(PositionEventArgs e)
		{
			if (MouseEnter != null)
				MouseEnter(this, e);
		}

		/// <summary>
		/// Raises the MouseLeave event.
		/// </summary>
		/// <param name="e">A PositionEventArgs that contains the event data.</param>
		protected virtual void OnMouseLeave(PositionEventArgs e)
		{
			if (MouseLeave != null)
				MouseLeave(this, e);
		}

		/// <summary>
		/// Raises the MouseMove event.
		/// </summary>
		/// <param name="e">A PositionEventArgs that contains the event data.</param>
		protected virtual void OnMouseMove(PositionEventArgs e)
		{
			if (MouseMove != null)
				MouseMove(this, e);
		}

		protected virtual void OnProjectedExtentChanged()
		{
		}

		protected virtual void OnProjectedExtentNeeded()
		{
			if (ProjectedExtentNeeded != null)
				ProjectedExtentNeeded(this, EventArgs.Empty);
		}

		protected virtual void OnProjectionChanged(Projection previous, Projection current)
		{
		}

		protected virtual void OnReadXml(XmlReader reader)
		{
			reader.Read();
		}

		/// <summary>
		/// Raises the Selected event.
		/// </summary>
		/// <param name="item">Geographic object that has been selected.</param>
		protected virtual void OnSelected(GeographicObject item)
		{
			if (Selected != null)
				Selected(this, new GeographicObjectEventArgs(item));
		}

		/// <summary>
		/// Raises the VisibleChanged event.
		/// </summary>
		protected virtual void OnVisibleChanged()
		{
			if (VisibleChanged != null)
				VisibleChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Allows an inheriting class to set the projected extent independently of the projected coordinates.  This is useful for enclosing labels and such.
		/// </summary>
		/// <param name="extent">New projected extent of this object.</param>
		public void OverrideProjectedExtent(RectangleF extent)
		{
			// The flag is cleared first so that a handler running inside OnProjectedExtentChanged
			// reads this extent and does not trigger CalculateProjectedExtent, which would
			// overwrite it.
			IsProjectedExtentNeeded = false;	// This has to be before the call to OnProjectedExtentChanged.
			// Setting the same extent again is a no-op and raises no change notification.
			if (!(extent.Equals(_ProjectedExtent)))
			{
				_ProjectedExtent = extent;
				OnProjectedExtentChanged();
			}
		}

		/// <param name="reader">Reader that contains the object definition.</param>
		protected virtual void ReadXml(XmlReader reader)
		{
			// Skips the declaration, whitespace and comments up to the first element. An empty or
			// element-free stream ends at EOF and reads nothing.
			while (!reader.EOF && reader.NodeType != XmlNodeType.Element)
				reader.Read();

			if (!reader.EOF)
			{
				// The depth of the starting element marks the object's boundary. Only elements
				// nested deeper are handed to OnReadXml.
				int depth = reader.Depth;
				// OnReadXml must advance the reader. The base version moves one node ahead, and an
				// override that does not advance would make this loop repeat on the same element
				// forever.
				OnReadXml(reader);

				// Stops at the first node at the starting depth or shallower, such as the closing
				// tag, so content belonging to the next object is left unread.
				while (!reader.EOF && reader.Depth > depth)
				{
					while (!reader.EOF && reader.Depth > depth && reader.NodeType != XmlNodeType.Element)
						reader.Read();
					// The inner loop can stop at EOF or on a shallower node, so the element check
					// is needed before the dispatch.
					if (reader.NodeType == XmlNodeType.Element)
						OnReadXml(reader);
				}
			}
		}

		/// <summary>
		/// Dispose of any unmanaged resources.
		/// </summary>
		/// <param name="disposing">True if managed can be disposed, otherwise false.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Clearing the flag swaps the painter when the object is visible. The finalizer path
			// also runs this, and it touches only this object's own fields.
			this.IsProjectedExtentNeeded = false;

			if (disposing)
			{
				// Break all references.
				Invalidated = null;
				MouseEnter = null;
				MouseLeave = null;
				MouseMove = null;
				ProjectedExtentNeeded = null;
				Selected = null;
				Deselected = null;
				VisibleChanged = null;

				// After disposal, any projection-based call on this object throws, because
				// _Projection is null.
				_Projection = null;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Raises the Invalidated event for this geographic object.
		/// </summary>
		public void Refresh()
		{
			OnInvalidated(this);
		}

		/// <summary>
		/// Searches for any geographic object that is completely contained within the given polygon.
		/// </summary>
		/// <param name="polygon">Polygon to search within.</param>
		/// <param name="results">List that the results will be added to.</param>
		public void Search(Polygon polygon, List<GeographicObject> results)
		{
			// Once the shared results list reaches MaximumSearchResults, no more items are added.
			// The same list is passed across many objects, so the cap applies to the whole search
			// and not to each object.
			if (IsSearchable && results.Count < MaximumSearchResults)	// Don't search if we don't have to!
				Search(polygon, SearchMode.IsCompletelyContained, results);
		}

		/// <summary>
		/// Searches for any geographic object that is completely contained within any of the given polygons.
		/// </summary>
		/// <param name="polygons">Polygons to search within.</param>
		/// <param name="results">List that the results will be added to.</param>
		public void Search(IEnumerable<Polygon> polygons, List<GeographicObject> results)
		{
			if (IsSearchable && results.Count < MaximumSearchResults)	// Don't search if we don't have to!
				Search(polygons, SearchMode.IsCompletelyContained, results);
		}

		/// <summary>
		/// Searches for any geographic object at specified location and adds to results.
		/// </summary>
		/// <param name="location">Geographic location that specifies the point in Latitude and longitude coordinates.</param>
		/// <param name="results">List that the results will be added to.</param>
		public void Search(Position location, List<GeographicObject> results)
		{
			if (IsSearchable && results.Count < MaximumSearchResults)	// Don't search if we don't have to!
				Search(Projection.ToPointF(location), results);
		}

		/// <summary>
		/// Searches for any geographic object at the given projected location and adds it to the results.
		/// </summary>
		/// <param name="projectedLocation">Projected location where the search is conducted.</param>
		/// <param name="results">List that the results will be added to.</param>
		public abstract void Search(PointF projectedLocation, List<GeographicObject> results);

		/// <summary>
		/// Searches for any geographic object at the given projected extent and adds to results.
		/// </summary>
		/// <param name="projectedExtent">Rectangle to search within in projected units.</param>
		/// <param name="results">List that the results will be added to.</param>
		public virtual void Search(RectangleF projectedExtent, List<GeographicObject> results)
		{
			// The extent read here may trigger a recalculation. Touching rectangles do not count
			// because IntersectsWith requires overlap.
			if (IsSearchable && results.Count < MaximumSearchResults && projectedExtent.IntersectsWith(ProjectedExtent))	// Don't search if we don't have to!
				results.Add(this);
		}

		/// <summary>
		/// Searches for any geographic object that contains the given text and adds it to the results.
		/// </summary>
		/// <param name="text">Sequence of characters to search in each object.</param>
		/// <param name="results">List that the results will be added to.</param>
		public void Search(string text, List<GeographicObject> results)
		{
			if (IsSearchable && results.Count < MaximumSearchResults)	// Don't search if we don't have to!
				Search(text, false, results);
		}

		/// <summary>
		/// Searches for any geographic object that is the specified type and adds it to the results.
		/// </summary>
		/// <param name="type">Type of object to search for.</param>
		/// <param name="results">List that the results will be added to.</param>
		public virtual void Search(Type type, List<GeographicObject> results)
		{
			if (IsSearchable && results.Count < MaximumSearchResults)	// Don't search if we don't have to!
			{
				// Matches the exact runtime type only. Searching for a base type does not return
				// subclasses.
				if (this.GetType().Equals(type))
					results.Add(this);
			}
		}

		public void Search(IEnumerable<Polygon> polygons, SearchMode mode, List<GeographicObject> results)
		{
			// The cap is checked once before the loop. Later polygons still run, and the
			// per-polygon overload is expected to respect the limit.
			if (IsSearchable && results.Count < MaximumSearchResults)	// Don't search if we don't have to!
				foreach (Polygon polygon in polygons)
					Search(polygon, mode, results);
		}

		/// <summary>
		/// Searches for any geographic object within a polygon using a specified <see cref="SearchMode"/> and adds it to the results.
		/// </summary>
		/// <param name="polygon">Polygon to search within.</param>
		/// <param name="mode">Mode which dictates how to conduct the search</param>
		/// <param name="results">List that the results will be added to.</param>
		public virtual void Search(Polygon polygon, SearchMode mode, List<GeographicObject> results)
		{
		}

		/// <summary>
		/// Searches for any geographic object at specified projected location within the specified distance "tolerance" and adds it to the results.
		/// </summary>
		/// <param name="projectedLocation">Projected location where the search is conducted.</param>
		/// <param name="results">List that the results will be added to.</param> 
		/// <param name="tolerance">Search distance for the location.</param>
		public void Search(PointF projectedLocation, List<GeographicObject> results, Distance tolerance)
		{
			// This overload does not check the result cap. The tolerance is passed as a kilometre
			// value converted to float.
			if (IsSearchable)
				Search(projectedLocation, results, (float)tolerance.ToKilometers().Value);	// Don't search if we don't have to!
		}

		public virtual void Search(PointF projectedLocation, List<GeographicObject> results, float tolerance)
		{
		}

		/// <summary>
		/// Searches for any geographic object that contains the given text and adds it to the results.
		/// </summary>
		/// <param name="text">Sequence of characters to search in each object.</param>
		/// <param name="exactMatch">Specifies whether to search for exact matches.</param>
		/// <param name="results">List that the results will be added to.</param>
		public virtual void Search(string text, bool exactMatch, List<GeographicObject> results)
		{
		}

		/// <summary>
		/// Manually selects the geographic object.
		/// </summary>
		public void Select()
		{
			if (IsSelectable)
				OnSelected(this);
		}

		/// <summary>
		/// Deselects the geographic object.
		/// </summary>
		public void Deselect()
		{
			if (IsSelectable)
				OnDeselected(this);
		}

		/// <summary>
		/// Shows this geographic object to the view.
		/// </summary>
		public void Show()
		{
			Visible = true;
		}

		#endregion

		#region Public Virtual/Abstract Methods

		/// <summary>
		/// Releases the resources used by this object.
		/// </summary>
		public void Dispose()
		{
			// Finalization is suppressed before disposal, so Dispose(false) never runs after an
			// explicit Dispose.
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Compares the Z-order of the current object to that of another object.
		/// </summary>
		/// <returns>
		/// A negative value when this object has a lower Z-order, zero when the Z-orders are equal, 
		/// and a positive value when this object has a higher Z-order.
		/// </returns>
		/// <param name="other">The object to compare to this instance.</param>
		public int CompareTo(GeographicObject other)
		{
			// Throws NullReferenceException when other is null. Equal Z-orders return zero, so a
			// sort keeps no guaranteed order among them.
			return ZOrder.CompareTo(other.ZOrder);
		}

		/// <summary>
		/// Compares two instances of a <b>GeographicObject</b> class whose order is reversed from the default object.
		/// </summary>
		/// <param name="x">First geographic object.</param>
		/// <param name="y">Second geographic object.</param>
		/// <returns>-1 if <paramref name="x"/> has a Z-order greater than <paramref name="y"/>.  0 if <paramref name="x"/> has a Z-order that is the same as <paramref name="y"/>.  1 if <paramref name="x"/> has a Z-order that is less than <paramref name="y"/>.</returns>
		public static int ZOrderReverseComparison(GeographicObject x, GeographicObject y)
		{
			// Swapping the operands gives a descending order, where the highest Z-order comes
			// first.
			return y.ZOrder.CompareTo(x.ZOrder);
		}

		/// <summary>
		/// Indicates whether or not the object is empty.
		/// </summary>
		public abstract bool IsEmpty { get; }

		/// <summary>
		/// Gets or sets the depth of this object relative to other objects.
		/// </summary>
		[Localizable(false), Category("Appearance"), Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Returns the depth of this object relative to other objects.")]
		public abstract int ZOrder { get; set; }

		#endregion

		#region Destructors *

		/// <summary>
		/// Allows an <b>Object</b> to attempt to free resources and perform other cleanup operations before the <b>Object</b> is reclaimed by garbage collection. 
		/// </summary>
		~GeographicObject()
		{
			Dispose(false);
		}

		#endregion

		#region Public Events

		/// <summary>
		/// Occurs when the control is clicked.
		/// </summary>
		public event EventHandler Click;
		/// <summary>
		/// The Deselected event occurs when this geographic object is deselected.
		/// </summary>
		public event EventHandler<GeographicObjectEventArgs> Deselected;
		/// <summary>
		/// The Invalidated event occurs when this geographic object has been changed and needs to be  recalculated.
		/// </summary>
		public event EventHandler<GeographicObjectEventArgs> Invalidated;
		/// <summary>
		/// The MouseEnter event occurs when the mouse pointer enters this geographic objects control boundaries.
		/// </summary>
		public event EventHandler MouseEnter;
		/// <summary>
		/// The MouseLeave event occurs when the mouse pointer leaves this geographic objects control boundaries.
		/// </summary>
		public event EventHandler MouseLeave;
		/// <summary>
		/// The MouseMove event occurs when the mouse pointer moves within this geographic objects control boundaries.
		/// </summary>
		public event EventHandler<PositionEventArgs> MouseMove;
		/// <summary>
		/// The ProjectedExtentNeeded event occurs when this geographic object changes and a recalculation is needed.
		/// </summary>
		public event EventHandler ProjectedExtentNeeded;
		/// <summary>
		/// The Selected event occurs when this geographic object is selected.
		/// </summary>
		public event EventHandler<GeographicObjectEventArgs> Selected;
		/// <summary>
		/// The VisibleChanged event occurs when a geographic objects visibility has changed.
		/// </summary>
		public event EventHandler VisibleChanged;

		#endregion

		#region Disposal/Geographic Methods

		#region Public Transformation Method

		public virtual void Transform(CoordinateSystemTransformation currentSystem, CoordinateSystemTransformation targetSystem)
		{
			if (currentSystem != null && targetSystem != null)
			{
				// When both systems transform identically, the coordinates are left untouched.
				// When either system is null, nothing happens at all.
				if (!(currentSystem.TransformEquals(targetSystem)))
				{
					// Conversion always passes through WGS84, which is why the order matters: the
					// shape must be converted to WGS84 before it is converted to the target
					// system.
					TransformToWGS84(currentSystem);
					TransformFromWGS84(targetSystem);
				}
			}
		}

		public virtual void TransformFromWGS84(CoordinateSystemTransformation targetSystem)
		{
		}

		public virtual void TransformToWGS84(CoordinateSystemTransformation thisSystem)
		{
		}

		#endregion

		#endregion

		#region Public Properties

		#region Public Instance Properties

		/// <summary>
		/// Gets or sets the description of the geographic object.
		/// </summary>
		public virtual string Description
		{
			// The getter prefixes the type name, so reading Description and assigning it back adds
			// the prefix again on each round trip.
			get { return this.GetType().ToString() + "-" + _Description; }
			set { _Description = value; }
		}

		/// <summary>
		/// Return the corner points of the projected extent in geographic coordinates.
		/// </summary>
		[Description("Returns the corner points of the projected extent in geographic coordinates")]
		[Localizable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Geography"), Browsable(true)]
		public Dradetro.TorveLin.Drawing.GeographicExtent Extent
		{
			// Reading Extent may trigger a recalculation of the projected extent.
			get { return new Dradetro.TorveLin.Drawing.GeographicExtent(_Projection, ProjectedExtent); }
		}

		/// <summary>
		/// Gets or sets whether the extent is serialized along with geographic objects.
		/// </summary>
		public static bool IsExtentSerialized
		{
			get { return _IsExtentSerialized; }
			set { _IsExtentSerialized = value; }
		}

		/// <summary>
		/// Indicates whether or not the object can be moved.
		/// </summary>
		public virtual bool IsMovable
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value when the Projected extent is going to be needed.
		/// </summary>
		[Description("Controls whether the projected extent for this object needs to be recalculated.")]
		[Localizable(false), Category("Geography"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		protected bool IsProjectedExtentNeeded
		{
			get { return _IsProjectedExtentNeeded; }
			set
			{
				// Only a real change swaps the painter, so setting the same value twice leaves the
				// choice made by the Visible setter or by the ProjectedExtent getter in place.
				if (!(_IsProjectedExtentNeeded.Equals(value)))
				{
					// While hidden, CanPaintInvisible has to survive extent changes. The Visible
					// setter picks the right painter again when the object is shown.
					if (_Visible)
					{
						// This toggle picks only between the two minimum-size checks. A path with
						// a scaled style therefore loses its always-visible painter here until
						// Visible or ProjectedExtent chooses again.
						if (value)
							CanPaintMethod = CanPaintVisible;
						else
							CanPaintMethod = CanPaintHaveExtentVisible;
					}
					_IsProjectedExtentNeeded = value;
				}
			}
		}

		/// <summary>
		/// Indicates whether or not the object is available to be searched by the user.
		/// </summary>
		public virtual bool IsSearchable
		{
			get { return true; }
		}

		/// <summary>
		/// Indicates whether or not the object is available to be selected by the user.
		/// </summary>
		public virtual bool IsSelectable
		{
			get { return true; }
		}

		/// <summary>
		/// Maximum number of search results that the Search command will search before giving up.
		/// </summary>
		/// <value>The default is 2000.  This value must be greater than 0.</value>
		/// <remarks>When no values are given after the Search command or if an object has subclasses that do not utilize this  
		/// property, this property will be ignored.</remarks>
		public static int MaximumSearchResults
		{
			get { return _MaximumSearchResults; }
			set
			{
				// Zero and negative values are rejected, because a cap of zero would stop every
				// search before it adds anything.
				if (value <= 0)
					throw new ArgumentOutOfRangeException("MaximumAllowedSearchResults", "The maximum search results allowed by a Search method must be greater than zero.");

				_MaximumSearchResults = value;
			}
		}

		/// <summary>
		/// Returns the performance bias of the application.  Lower values indicate the geometry is geographically more  
		/// correct at the cost of performance.  Larger values are geographically less accurate but also have a large performance 
		/// increase.
		/// </summary>
		/// <example>
		/// This example shows the importance of setting the performance bias correctly depending
		/// on the application.
		/// <code>
		/// using System;
		/// using System.Drawing;
		/// using Dradetro.TorveLin.Shapes;
		/// 
		/// namespace GeographicObjectExample
		/// {
		///		class AppExample
		///		{
		///			[STAThread]
		///			static void Main(string[] args)
		///			{
		///				// Set the performance bias accordingly.
		///				 GeographicObject.PerformanceBias = PerformanceBias.Responsiveness;
		///			}
		///		}
		/// }
		/// </code>
		/// </example>
		[Localizable(false), Category("Performance"), Description("Controls the primary goal of all geospatial operations.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true), DefaultValue(typeof(PerformanceBias), "Responsiveness")]
		public static PerformanceBias PerformanceBias
		{
			get { return _PerformanceBias; }
			set { _PerformanceBias = value; }
		}

		/// <summary>
		/// Returns the number of points that exist in this geographic object.
		/// </summary>
		/// <remarks>
		/// Actually calculates the number of points since some geographic objects, such as those with interior regions, return 
		/// a variety of set sizes.
		/// </remarks>
		[Browsable(true), Localizable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Geography"), Description("Returns the total number of coordinates in the object.")]
		public virtual int PointCount
		{
			get { return 0; }
		}

		/// <summary>
		/// Returns the rectangle enclosing the object.
		/// </summary>
		/// <remarks>
		/// CalculateProjectedExtent is only called when the property IsProjectedExtentNeeded returns true.
		/// </remarks>
		[Browsable(true), Description("Returns a rectangle, in projected coordinates, which encloses this object."), Category("Geography")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Localizable(false)]
		public RectangleF ProjectedExtent
		{
			get
			{
				// Work happens only while the dirty flag is set, so repeated reads between changes
				// return the cached extent without recalculating it.
				if (_IsProjectedExtentNeeded)
				{
					// The old extent must stay in the field until the new one is compared with it,
					// so that OnProjectedExtentChanged fires only on a real change.
					RectangleF projectedExtent = CalculateProjectedExtent();

					// Check to determine if the extent has changed.
					if (!projectedExtent.Equals(_ProjectedExtent))
					{
						_ProjectedExtent = projectedExtent;
						OnProjectedExtentChanged();
					}

					// No longer need projected extent.
					IsProjectedExtentNeeded = false;

					// Check for a scaled style.  If the object is scaled, do not perform early bird elimination
					// for max/min visible views of the object since it cannot be determined that it is too small or
					// too big due to the scaling depending on resolution.
					bool clipVisibility = true;
					// Only paths carry a style here. Any other shape always keeps the minimum-size
					// test.
					GeographicPath path = this as GeographicPath;
					if (path != null)
						clipVisibility = !(path.Style is IScaledStyle);

					// An empty extent keeps the painter that still asks for ProjectedExtent, so
					// the next paint check goes through this getter again instead of testing
					// against an empty rectangle. When the object is hidden, CanPaintInvisible is
					// kept.
					if (_Visible && !(_ProjectedExtent.IsEmpty))
					{
						if (clipVisibility)
							CanPaintMethod = CanPaintHaveExtentVisible;
						else
							CanPaintMethod = CanPaintHaveExtentAlwaysVisible;
					}
				}

				return _ProjectedExtent;
			}
		}

		/// <summary>
		/// Gets or sets the projection used to convert from projected to geographic coordinates.
		/// </summary>
		/// <exception cref="ArgumentNullException">The projection of a geographic object cannot be null.</exception>.
		[Description("Controls the projection used to convert to and from projected coordinates.")]
		[Localizable(false), Category("Geography"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public virtual Projection Projection
		{
			get { return _Projection; }
			set
			{
				// Compares by reference, so assigning the same instance does nothing. An equal but
				// distinct projection still forces a recalculation.
				if (!object.ReferenceEquals(_Projection, value))	// Do not do anything when the same object is assigned.
				{
					if (value == null)
						throw new ArgumentNullException("Projection", "The projection of a geographic object cannot be null.");

					Projection oldProjection = _Projection;
					_Projection = value;
					// The cached extent was produced by the old projection, so it is marked stale
					// before subclasses are notified.
					IsProjectedExtentNeeded = true;
					OnProjectionChanged(oldProjection, _Projection);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether or not the object is visible.
		/// </summary>
		[Description("Controls whether the object can be seen.")]
		[Browsable(true), Localizable(false), Category("Appearance"), DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Visible
		{
			get { return _Visible; }
			set
			{
				// Assigning the current value raises no VisibleChanged or Invalidated events.
				if (!_Visible.Equals(value))
				{
					_Visible = value;

					// Check for a scaled style.  If the object is scaled, do not perform early bird elimination
					// for max/min visible views of the object since it cannot be determined that it is too small or
					// too big due to the scaling depending on resolution.
					bool clipVisibility = true;
					GeographicPath path = this as GeographicPath;
					if (path != null)
						clipVisibility = !(path.Style is IScaledStyle);


					// The paint check is chosen once here so that painting needs no further checks.
					if (_Visible)
					{
						if (IsProjectedExtentNeeded)
						{
							if (clipVisibility)
								CanPaintMethod = CanPaintVisible;
							else
								CanPaintMethod = CanPaintAlwaysVisible;
						}
						else
						{
							if (clipVisibility)
								CanPaintMethod = CanPaintHaveExtentVisible;
							else
								CanPaintMethod = CanPaintHaveExtentAlwaysVisible;
						}
					}
					else
						CanPaintMethod = CanPaintInvisible;

					// The painter is installed before the events fire, so handlers that repaint
					// already see the new visibility.
					OnVisibleChanged();
					OnInvalidated(this);
				}
			}
		}

		#endregion

		#endregion

		#region *Private Methods

		#region Private ... Methods

		#region Private Base Class and Virtual Method

		protected internal delegate bool CanPaintDelegate(GraphicsContext context);

		/// <summary>
		/// Paints the geographic object using the given graphics context.
		/// </summary>
		protected abstract void OnPaint(GraphicsContext context);

		#endregion

		#endregion

		#region IXmlSerializable

		XmlSchema IXmlSerializable.GetSchema()
		{
			// Returning null is the expected answer for IXmlSerializable.GetSchema.
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			ReadXml(reader);
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			WriteXml(writer);
		}

		public virtual void WriteXml(XmlWriter writer)
		{
		}

		#endregion

		#endregion
	}
}
