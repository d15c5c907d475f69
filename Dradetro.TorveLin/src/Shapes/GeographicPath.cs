namespace Dradetro.TorveLin.Shapes
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Xml;
	using Dradetro.TorveLin.Drawing;
	using Dradetro.TorveLin.Drawing.Styles;
	using Dradetro.TorveLin.Projections;

	/// <summary>
	/// 
	/// </summary>
	public abstract class GeographicPath : GeographicObject
	{
		/// <summary>
		/// 
		/// </summary>
		protected GeographicPath()
			: this(GeographicPath._DefaultStyle)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projection"></param>
		protected GeographicPath(Projection projection)
			: this(projection, GeographicPath._DefaultStyle)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="style"></param>
		protected GeographicPath(Style style)
		{
			// Created first because the paint, count and string members all lock on it.
			this.GraphicsPathSyncRoot = new object();

			// List shapes cannot take a scaled style. Every constructor and the Style setter
			// repeat this check, so a new entry point must repeat it too.
			if (this is GeographicList && style is IScaledStyle)
			{
				throw new ArgumentNullException("value", string.Format("A " + this.GetType().Name + " object is not scalable and cannot use a scaled style."));
			}

			this._Style = style;
			// Starting with PaintNewPath makes the first paint build the drawing path before
			// anything is drawn.
			this.PaintMethod = new Action<GraphicsContext>(this.PaintNewPath);
		}

		protected GeographicPath(Projection projection, Style style)
			: base(projection)
		{
			this.GraphicsPathSyncRoot = new object();

			if (this is GeographicList && style is IScaledStyle)
			{
				throw new ArgumentNullException("value", string.Format("A " + this.GetType().Name + " object is not scalable and cannot use a scaled style."));
			}

			this._Style = style;
			this.PaintMethod = new Action<GraphicsContext>(this.PaintNewPath);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projection"></param>
		/// <param name="reader"></param>
		protected GeographicPath(Projection projection, XmlReader reader)
			: this(projection, GeographicPath._DefaultStyle, reader)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projection"></param>
		/// <param name="style"></param>
		/// <param name="reader"></param>
		protected GeographicPath(Projection projection, Style style, XmlReader reader)
			: base(projection, reader)
		{
			this.GraphicsPathSyncRoot = new object();

			if (this is GeographicList && style is IScaledStyle)
			{
				throw new ArgumentNullException("value", string.Format("A " + this.GetType().Name + " object is not scalable and cannot use a scaled style."));
			}

			this._Style = style;
			this.PaintMethod = new Action<GraphicsContext>(this.PaintNewPath);
		}

		/// <summary>
		/// Gets or sets the default style that is used when a GeographicPath object is created without an explicitly
		/// assigned Style object.
		/// </summary>
		/// <example>
		/// <code language="C#"></code>
		/// <code language="VB"></code>
		/// </example>
		public static Style DefaultStyle
		{
			get
			{
				return GeographicPath._DefaultStyle;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(
						"value",
						"The default style for polylines cannot be null.  Use a value of " + typeof(NullStyle).Name + ".Empty instead.");
				}

				GeographicPath._DefaultStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets the preference that the Intersect and Encloses methods use when evaluating the mode argument
		/// on polygonal geographic objects.  When a polygon has a SearchMode argument of IsCompletelyContained, and this
		/// BoundryTestPriority property is set to value of Performantce, the line of sight tests are faster but can be slightly
		/// inaccurate when dealing with concave polygons.  When the BoundryTestPriority property has a value of Accuracy at the
		/// expense of performance.
		/// </summary>
		public static BoundryTestBias BoundryTestBias
		{
			get
			{
				return GeographicPath._BoundryTestPrefernce;
			}
			set
			{
				GeographicPath._BoundryTestPrefernce = value;
			}
		}

		protected System.Drawing.Drawing2D.GraphicsPath GraphicsPath
		{
			get
			{
				// Delegate equality compares the target and the method. A fresh delegate therefore
				// equals the stored one whenever the stored one is PaintNewPath on this object.
				if (this.PaintMethod == new Action<GraphicsContext>(this.PaintNewPath))
				{
					// The paint method is switched before the rebuild, so later reads of this
					// property return the cached path instead of rebuilding it.
					this.PaintMethod = new Action<GraphicsContext>(this.PaintExistingPath);

					// The old path is disposed and replaced under the same lock that
					// PaintExistingPath holds. This keeps a paint in progress from using a path
					// that has been disposed.
					lock (GraphicsPathSyncRoot)
					{
						if (this._GraphicsPath != null)
						{
							this._GraphicsPath.Dispose();
						}
						this._GraphicsPath = this.CalculateGraphicsPath();
					}
				}

				// This read is not locked. It can return null when no path was ever built, or when
				// CalculateGraphicsPath returns null.
				return this._GraphicsPath;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		protected virtual bool IsClosed
		{
			get
			{
				var path = GraphicsPath;

				// A path counts as closed only when the type byte of its last point carries the
				// CloseSubpath flag, such as Line combined with CloseSubpath (0x81).
				return (path != null && path.PointCount != 0 && (path.PathTypes[path.PointCount - 1] & (byte)PathPointType.CloseSubpath) != 0);
			}
		}

		protected bool IsGraphicsPathCreated
		{
			get
			{
				return (this._GraphicsPath != null);
			}
		}

		protected bool IsGraphicsPathNeeded
		{
			get
			{
				return (this.PaintMethod == new Action<GraphicsContext>(this.PaintNewPath));
			}
			set
			{
				if (value)
				{
					this.PaintMethod = new Action<GraphicsContext>(this.PaintNewPath);
				}
				else
				{
					this.PaintMethod = new Action<GraphicsContext>(this.PaintExistingPath);
				}
			}
		}

		/// <summary>
		/// Gets the PointCount, which for a GeographicList objects is the number of discrete projected points on its, rendered path,
		/// plus the additional projected points contributed by any glyphs (drawn at its endpoints) that it may have.
		/// Other GeographicPath objects only report the number of points in their boundary.
		/// </summary>
		public override Int32 PointCount
		{
			get
			{
				// This never builds the path. It reports 0 until the path has been created.
				lock (GraphicsPathSyncRoot)
				{
					if (this._GraphicsPath == null)
					{
						return 0;
					}

					return _GraphicsPath.PointCount;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Style object that controls the appearance of this object.
		/// </summary>
		public Style Style
		{
			get
			{
				return _Style;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value", "The style of a path cannot be null.  to hide a path, set its IsVisible property to False.");
				}

				// Assigning the same instance again does nothing: no event is raised and no
				// refresh happens.
				if (!ReferenceEquals(this._Style, value))
				{
					if (this is GeographicList && value is Dradetro.TorveLin.Drawing.Styles.IScaledStyle)
					{
						throw new ArgumentNullException("value", string.Format("A " + this.GetType().Name + " object is not scalable and cannot use a scaled style."));
					}

					// The style is stored before the event is raised, so handlers see the new
					// value. The refresh runs after the handlers.
					this._Style = value;
					this.OnStyleChanged();
					this.Refresh();
				}
			}
		}

		public event EventHandler StyleChanged
		{
			// Synchronized locks on this instance, which serializes adding and removing handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this._StyleChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this._StyleChanged -= value;
			}
		}

		private static BoundryTestBias _BoundryTestPrefernce = BoundryTestBias.Accuracy;

		/// <summary>
		/// The shared default is a black pen 1 wide and a light gray brush, both with alpha 210.
		/// </summary>
		private static Style _DefaultStyle = new UnscaledOutlinedFilledStyle(
			DisposalManager.Pen(System.Drawing.Color.FromArgb(210, System.Drawing.Color.Black), 1), 
			DisposalManager.SolidBrush(System.Drawing.Color.FromArgb(210, System.Drawing.Color.LightGray)));

		private System.Drawing.Drawing2D.GraphicsPath _GraphicsPath;

		/// <summary>
		/// The locking object used to synchronize access to the private GraphicsPath object.
		/// </summary>
		internal readonly object GraphicsPathSyncRoot;

		private Style _Style;

		private EventHandler _StyleChanged;

		protected abstract System.Drawing.Drawing2D.GraphicsPath CalculateGraphicsPath();

		#region GeographicObject Overrides

		protected override RectangleF CalculateProjectedExtent()
		{
			// This base version works only after the path exists. Subclasses must override it if
			// the extent can be needed earlier.
			if (!IsGraphicsPathCreated)
			{
				throw new NotImplementedException("Please override the CalculateProjectedExtent method.  This method should return a RectangleF structure fitting all points in the GeographicPath object.");
			}

			return this._GraphicsPath.GetBounds();
		}

		protected override void Dispose(bool disposing)
		{
			// This stops the GraphicsPath property from rebuilding the path while the object is
			// being torn down.
			this.IsGraphicsPathNeeded = false;

			if (this._GraphicsPath != null)
			{
				// Any exception from disposing is swallowed, and the field is always set to null.
				try
				{
					this._GraphicsPath.Dispose();
				}
				catch { }
				finally
				{
					this._GraphicsPath = null;
				}
			}

			if (disposing)
			{
				// The style is released only on an explicit dispose; the shared default style
				// itself is never disposed here.
				this._Style = null;
			}

			base.Dispose(disposing);
		}

		protected override void OnPaint(GraphicsContext context)
		{
			this.PaintMethod(context);
		}

		protected override void OnProjectionChanged(Projection previous, Projection current)
		{
			// A new projection moves every projected point, so the path must be rebuilt on the
			// next paint.
			this.IsGraphicsPathNeeded = true;

			this.PaintMethod = new Action<GraphicsContext>(this.PaintNewPath);
		}

		protected virtual void OnStyleChanged()
		{
			if (this._StyleChanged != null)
			{
				this._StyleChanged(this, EventArgs.Empty);
			}
		}

		public override string ToString()
		{
			lock (GraphicsPathSyncRoot)
			{
				if (this._GraphicsPath == null)
				{
					return "Path (Not created) {" + this._Style.ToString() + "}";
				}

				return "Path (" + this.GraphicsPath.PointCount.ToString() + " points) {" + this._Style.ToString() + "}";
			}
		}

		#endregion

		#region Search Implementations

		/// <summary>
		/// Returns a Visualizer graphics path object that maps the relative coordinates of this path to the
		/// absolute coordinate system of the Visualizer control.
		/// DO NOT DISPOSE OF OR CLOSE THE RESULT OF THIS METHOD.
		/// </summary>
		/// <returns></returns>
		internal System.Drawing.Drawing2D.GraphicsPath GetGraphicsPath()
		{
			return this.GraphicsPath;
		}

		protected internal void PaintExistingPath(GraphicsContext context)
		{
			lock (GraphicsPathSyncRoot)
			{
				// Paints whatever path is cached. The lock keeps the GraphicsPath getter from
				// disposing it during the paint.
				this._Style.InvokePaint(context, this._GraphicsPath);
			}
		}

		private void PaintNewPath(GraphicsContext context)
		{
			// Reading the property builds the path and switches PaintMethod to PaintExistingPath.
			// The next call therefore paints instead of recursing back here.
			var path = GraphicsPath;
			this.PaintMethod(context);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projectedLocation"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		public bool EdgeContains(PointF projectedLocation, Distance tolerance)
		{
			// The tolerance is passed on as its value in kilometres, narrowed to float.
			return EdgeContains(projectedLocation, (float)tolerance.ToKilometers().Value);
		}

		/// <summary>
		/// Determines whether a specified Position object is inside the area of the current path, or within
		/// viewing distance (given in the tolerance parameter) of any part of the boundary of the path.
		/// </summary>
		/// <param name="projectedPoint"></param>
		/// <param name="tolerance"></param>
		/// <returns></returns>
		protected virtual bool EdgeContains(PointF projectedPoint, float tolerance)
		{
			RectangleF rect = ProjectedExtent;
			// The extent is widened by the tolerance so that points just outside the bounds still
			// reach the edge test.
			rect.Inflate(tolerance, tolerance);

			return rect.Contains(projectedPoint) && PolyMath.EdgeContains(GraphicsPath.PathPoints, projectedPoint, IsClosed, tolerance);
		}

		/// <summary>
		/// Determines whether this object contains the specified line or polygon on its interior.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool Encloses(GeographicPath path)
		{
			// Enclosure is decided by the argument: it is asked whether this object encloses it.
			return path.IsEnclosedBy(this);
		}

		public override void ForceRecalculation()
		{
			base.ForceRecalculation();
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// Indicates whether the values of a specified System.Drawing.RectangleF structure intersect with those of a specified path
		/// object. If the value of the Position property is set to 'PositionKind.Absolute', only the left and top values of the RectangleF
		/// will be tested for containment.  If the value of the Position property is set to 'PositionKind.Relative' or 'PositionKind.Mouse',
		/// all four values of the RectangleF will be tested for containment.
		/// </summary>
		/// <param name="rect"></param>
		/// <remarks>
		/// rect values are measured in System.Drawing point objects, not geographic coordinates.  Only rect.Left and
		/// rect.Top are used if the value of the Position property is set to 'PositionKind.Absolute'.  The method does
		/// not convert the values of rect to real-world coordinates prior to determining whether the values of rect intersect
		/// with values of the current path.
		/// </remarks>
		/// <returns></returns>
		public virtual bool IntersectsWith(GeographicPath path)
		{
			System.Drawing.RectangleF rect;

			// The extent check rejects cheaply before any point-level test.
			rect = this.ProjectedExtent;

			if (!rect.IntersectsWith(path.ProjectedExtent))
			{
				return false;
			}

			// When this path is closed and the other is a rectangle that overlaps this extent
			// without containing it, the shapes cross.
			if (IsClosed && RectangleFHelper.IsRectangle(path.GraphicsPath.PathPoints))
			{
				if (!(path.ProjectedExtent.Contains(this.ProjectedExtent)))
				{
					return true;
				}
			}

			// Region test: the shapes must overlap, and neither may lie wholly inside the other.
			// If either one fully covers the other, the result is false.
			if (IsClosed && path.IsClosed && _BoundryTestPrefernce == BoundryTestBias.Accuracy)
			{
				// Inexpensive, but mostly accurate inner region test
				using (Region region = new Region(GraphicsPath))
				{
					region.Intersect(path.GraphicsPath);
					// Region.IsEmpty needs a Graphics object, and one made from a zero window
					// handle gives a screen context for it.
					using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
					{
						if (!region.IsEmpty(graphics))
						{
							region.MakeEmpty();
							region.Union(path.GraphicsPath);
							region.Exclude(this.GraphicsPath);

							if (!region.IsEmpty(graphics))
							{
								region.MakeEmpty();
								region.Union(this.GraphicsPath);
								region.Exclude(path.GraphicsPath);

								return !region.IsEmpty(graphics);
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
				}
			}

			
			// This point-based test is used when either shape is open or when the performance bias
			// is chosen.
			return PolyMath.IsIntersecting(GraphicsPath.PathPoints, IsClosed, path.GraphicsPath.PathPoints, path.IsClosed);
		}

		/// <summary>
		/// 
		/// </summary>
		public virtual bool IsEnclosedBy(GeographicPath path)
		{
			RectangleF rect = this.ProjectedExtent;

			if (!rect.IntersectsWith(path.ProjectedExtent))
			{
				return false;
			}

			// A rectangle that contains this extent encloses every point of this path.
			if (RectangleFHelper.IsRectangle(path.GraphicsPath.PathPoints))
			{
				if (path.ProjectedExtent.Contains(this.ProjectedExtent))
				{
					return true;
				}
			}

			if (IsClosed && path.IsClosed && _BoundryTestPrefernce == BoundryTestBias.Accuracy)
			{
				// slash and burn method, but heavily performance intensive
				using (Region region = new Region(GraphicsPath))
				{
					// Removing the other area from this one leaves nothing only when this path
					// lies wholly inside it.
					region.Exclude(path.GraphicsPath);

					using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
					{
						return region.IsEmpty(graphics);
					}
				}
			}


			// The enclosing path's points come first, then the enclosed path's points.
			return PolyMath.IsLeftEnclosing(path.GraphicsPath.PathPoints, path.IsClosed, GraphicsPath.PathPoints, IsClosed);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projectedPoint"></param>
		/// <param name="results"></param>
		public override void Search(PointF projectedPoint, List<GeographicObject> results)
		{
			// Matching stops adding once the result list reaches MaximumSearchResults.
			if (this.IsSearchable && results.Count < MaximumSearchResults && Visible)
			{
				if (this.ProjectedExtent.Contains(projectedPoint) && PolyMath.IsEnclosing(this.GraphicsPath.PathPoints, this.IsClosed, projectedPoint))
				{
					results.Add(this);
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="polygon"></param>
		/// <param name="mode"></param>
		/// <param name="results"></param>
		public override void Search(Polygon polygon, SearchMode mode, List<GeographicObject> results)
		{
			if (this.IsSearchable && Visible)
			{
				if (results.Count < MaximumSearchResults)
				{
					switch (mode)
					{
						case SearchMode.IsIntersecting:
							if (this.IntersectsWith(polygon))
							{
								results.Add(this);
							}
							break;
						case SearchMode.IsCompletelyContained:
							if (this.IsEnclosedBy(polygon))
							{
								results.Add(this);
							}
							break;
						case SearchMode.IsOverlapping:
							if (this.OverlapsWith(polygon))
							{
								results.Add(this);
							}
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projectedPoint"></param>
		/// <param name="results"></param>
		/// <param name="tolerance"></param>
		public override void Search(PointF projectedPoint, List<GeographicObject> results, Single tolerance)
		{
			if (this.IsSearchable && results.Count < MaximumSearchResults && Visible)
			{
				var rect = this.ProjectedExtent;
				rect.Inflate(tolerance, tolerance);

				if (rect.Contains(projectedPoint) && PolyMath.EdgeContains(this.GraphicsPath.PathPoints, projectedPoint, this.IsClosed, tolerance))
				{
					results.Add(this);
				}
			}
		}

		/// <summary>
		/// Indicates whether the values of a specified System.Drawing.RectangleF structure intersect with those of a specified polygon
		/// object. If the value of the Position property is set to 'PositionKind.Absolute', only the left and top values of the RectangleF
		/// will be tested for containment.  If the value of the Position property is set to 'PositionKind.Relative' or 'PositionKind.Mouse',
		/// all four values of the RectangleF will be tested for containment.
		/// </summary>
		/// <param name="rect"></param>
		/// <remarks>
		/// rect values are measured in System.Drawing point objects, not geographic coordinates.  Only rect.Left and
		/// rect.Top are used if the value of the Position property is set to 'PositionKind.Absolute'.  The method does
		/// not convert the values of rect to real-world coordinates prior to determining whether the values of rect intersect
		/// with values of the current polygon.
		/// </remarks>
		public virtual bool OverlapsWith(GeographicPath path)
		{
			if (!path.ProjectedExtent.IntersectsWith(this.ProjectedExtent))
			{
				return false;
			}

			// Once the extents overlap, a rectangle path is reported as overlapping without any
			// further test.
			if (RectangleFHelper.IsRectangle(path.GraphicsPath.PathPoints))
			{
				return true;
			}

			if (IsClosed && path.IsClosed && _BoundryTestPrefernce == BoundryTestBias.Accuracy)
			{
				// Inexpensive, but mostly accurate inner region test
				using (Region region = new Region(GraphicsPath))
				{
					region.Intersect(path.GraphicsPath);
					using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
					{
						// For closed shapes under the accuracy bias, any shared area counts as
						// overlap.
						return (!region.IsEmpty(graphics));
					}
				}
			}

			return PolyMath.IsOverlapping(GraphicsPath.PathPoints, IsClosed, path.GraphicsPath.PathPoints, path.IsClosed);
		}


		#endregion
	}
}
