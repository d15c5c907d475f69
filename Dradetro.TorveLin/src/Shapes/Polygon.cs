using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Geodesy;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes.IO;


namespace Dradetro.TorveLin.Shapes
{
	/// <summary>
	/// Represents a closed polygon Geographic Object.
	/// </summary>
	/// <remarks>
	/// 
	/// If this polygon is intended to be part of a PolygonLayer 
	/// (for displaying shapefile) then the following conditions must be met:
	///		1. All of the holes must be clockwise, and
	///		2. This polygon must be counter clock-wise.
	/// 
	/// </remarks>
	public class Polygon : GeographicList
	{
		// Basic members
		private List<Polygon> _Holes;
		/// <summary>
		/// Set only by AddHole on the hole being added; once true, AddHole on this instance throws,
		/// so holes never nest.
		/// </summary>
		private bool _IsHole;
		/// <summary>
		/// Stays at its default Percent unless a constructor or the Smoothing setter supplies a
		/// value; DefaultSmoothing is not read anywhere in this class.
		/// </summary>
		private Percent _Smoothing;
		private static Percent _DefaultSmoothing = Percent.Zero;
		private static Style _DefaultStyle = new UnscaledOutlinedFilledStyle(Color.FromArgb(128, Color.Black), 1, Color.FromArgb(128, Color.DarkGray));
		/// <summary>
		/// Polygons start at Z order 1, while Marker reports 1000.
		/// </summary>
		private int _ZOrder = 1;

		#region Events
		public event EventHandler SmoothingChanged;

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		public Polygon()
			: base(Projection.Default, DefaultStyle, new Position[0])
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(IEnumerable<Position> positions) : this(DefaultStyle, positions) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projecion.</param>
		public Polygon(Dradetro.TorveLin.Projections.Projection projection)
			: base(projection, DefaultStyle, new Position[0])
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(params Position[] positions) : this(DefaultStyle, positions) {}

		/// <summary>
		/// Gets the default smoothing factor for new instances of this class.
		/// </summary>
		/// <value>The default smoothing factor.</value>
		/// <exception cref="System.ArgumentOutOfRangeException">The smoothing must be between zero and one.</exception>
		public static Percent DefaultSmoothing
		{
			get
			{
				return _DefaultSmoothing;
			}
			set
			{
				// Percent.Value is treated as a fraction here, so 0.5 means half smoothing; a
				// value such as 50 is out of range and throws.
				if (value.Value < 0.0f || value.Value > 1.0f)
					throw new ArgumentOutOfRangeException("value", "The default smoothing factor must be between zero and one.");

				_DefaultSmoothing = value;
			}
		}

		/// <summary>
		/// Gets or sets the style that will be used for all future polygons.
		/// </summary>
		/// <exception cref="ArgumentNullException">The style cannot be null.</exception>
		public static Style DefaultStyle
		{
			get
			{
				return _DefaultStyle;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value", "The default style for polylines cannot be null.  Use a value of NullStyle.Empty instead.");

				_DefaultStyle = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="polygon">The polygon with which to initialize this new instance.</param>
		public Polygon(Polygon polygon) : base(polygon.Projection, polygon.Style, polygon) { _Smoothing = polygon.Smoothing; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Style style, IEnumerable<Position> positions) : base(style, positions) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="reader">The reader.</param>
		public Polygon(Style style, XmlReader reader) : base(Projection.Default, style, reader) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, IEnumerable<Position> positions) : base(projection, DefaultStyle, positions)  { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, List<Position> positions) : base(projection, DefaultStyle, positions) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		public Polygon(Projection projection, Style style) : base(projection, style, new Position[0]) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Style style, params Position[] positions) : base(style, positions) { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, params Position[] positions) : base(projection, DefaultStyle, positions) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="reader">The reader.</param>
		public Polygon(Projection projection, XmlReader reader) : base(projection, DefaultStyle, reader) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="smoothing">Smoothing.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Style style, Percent smoothing, IEnumerable<Position> positions) : base(style, positions) { _Smoothing = smoothing; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="smoothing">Smoothing.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Style style, Percent smoothing, params Position[] positions) : base(style, positions) { _Smoothing = smoothing; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, Style style, IEnumerable<Position> positions) : base(projection, style, positions) { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, Style style, params Position[] positions) : base(projection, style, positions) { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="smoothing">Smoothing.</param>
		public Polygon(Projection projection, Style style, Percent smoothing) : base(projection, style, new Position[0]) { _Smoothing = smoothing; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, Style style, List<Position> positions) : base(projection, style, positions) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="reader">The reader.</param>
		public Polygon(Projection projection, Style style, XmlReader reader) : base(projection, style, reader) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="smoothing">Smoothing.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, Style style, Percent smoothing, IEnumerable<Position> positions)
			: base(projection, style, positions)
		{
			_Smoothing = smoothing;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="smoothing">The smoothing.</param>
		/// <param name="positions">The positions.</param>
		public Polygon(Projection projection, Style style, Percent smoothing, List<Position> positions)
			: base(projection, style, positions)
		{
			_Smoothing = smoothing;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="smoothing">Smoothing.</param>
		/// <param name="positions">The positions comprising this polygon.</param>
		public Polygon(Projection projection, Style style, Percent smoothing, params Position[] positions) : base(projection, style, positions) { _Smoothing = smoothing; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Polygon"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="smoothing">The smoothing factor.</param>
		/// <param name="reader">The reader.</param>
		public Polygon(Projection projection, Style style, Percent smoothing, XmlReader reader) : base(projection, style, reader) { _Smoothing = smoothing; }
		#endregion

		#region Methods
		/// <summary>
		/// Adds the hole.
		/// </summary>
		/// <param name="hole">The hole.</param>
		/// <exception cref="System.InvalidOperationException">Nested holes are not allowed. A polygon that is marked as a hole of another polygon cannot have holes.</exception>
		public void AddHole(Polygon hole)
		{
			if (_IsHole)
				throw new InvalidOperationException("Nested holes are not allowed. A polygon that is marked as a hole of another polygon cannot have holes.");

			if (_Holes == null)
				_Holes = new List<Polygon>();

			// The hole takes this polygon's projection so its projected points line up with the
			// outline it is added to into one path.
			hole.Projection = Projection;
			hole._IsHole = true;
			_Holes.Add(hole);
			// Marks the cached path stale so the next draw includes the new hole.
			IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// Calculates the graphics path.
		/// </summary>
		/// <returns></returns>
		protected override GraphicsPath CalculateGraphicsPath()
		{
			GraphicsPath graphicsPath = new GraphicsPath();

			// Fewer than three points cannot enclose anything, so the returned path stays empty,
			// holes included.
			if (Count > 2)
			{
				// A zero smoothing draws straight edges; any other value becomes the tension of a
				// closed cardinal curve through the same points.
				if (_Smoothing.IsEmpty)
					graphicsPath.AddPolygon(ProjectedPoints());
				else
					graphicsPath.AddClosedCurve(ProjectedPoints(), _Smoothing.Value);

				// Holes, by standard, must be clock-wise, thus, no winding
				// mode is necessary.
				if (_Holes == null || _Holes.Count == 0 || _Holes.Count >= 100)
					return graphicsPath;

				for (int index = _Holes.Count, position = 0; position < index; position++)
				{
					GraphicsPath holePath = _Holes[position].GraphicsPath;
					// The path is added unconnected so each hole stays a separate figure inside
					// the outline.
					if (holePath != null)
						graphicsPath.AddPath(holePath, false);
				}
			}

			return graphicsPath;
		}

		/// <summary>
		/// Removes all holes from this polygon.
		/// </summary>
		public void ClearHoles()
		{
			if (_Holes != null && _Holes.Count != 0)
			{
				// The list is dropped as well as emptied, so Holes returns null afterwards rather
				// than an empty list.
				_Holes.Clear();
				_Holes = null;
				IsGraphicsPathNeeded = true;
			}
		}

		/// <summary>
		/// Determines whether this polygon encloses the specified location.
		/// </summary>
		/// <param name="location">The location.</param>
		/// <returns><c>true</c> if the location lies inside this polygon; otherwise <c>false</c>.</returns>
		public bool Encloses(Position location)
		{
			return Encloses(Projection.ToPointF(location));
		}

		/// <summary>
		/// Determines whether this polygon encloses the specified projected point.
		/// </summary>
		/// <param name="projectedPoint">The projected point.</param>
		/// <returns><c>true</c> if the point lies inside this polygon; otherwise <c>false</c>.</returns>
		public bool Encloses(PointF projectedPoint)
		{
			// The bounding box test is a cheap reject before the full point-in-polygon test. Only
			// the points of the cached path are tested, so a smoothed outline is judged by its
			// flattened curve.
			return ProjectedExtent.Contains(projectedPoint) && PolyMath.IsEnclosing(GraphicsPath.PathPoints, projectedPoint);
		}

		/// <summary>
		/// Gets the area of this polygon, excluding its holes.
		/// </summary>
		/// <param name="projected">if set to <c>true</c>, the area is projected.</param>
		/// <returns></returns>
		protected Area GetArea(bool projected)
		{
			// Area is computed as a fan of triangles anchored on the first point, and each
			// triangle's signed contribution is summed.
			Area area = Area.Empty;
			double totalArea = 0;

			double semiPerimeter = 0;

			double a = 0;
			double b = 0;
			double c = 0;
			double tmp = 0;

			// Fewer than three points give an empty area, and holes are not subtracted in that
			// case.
			if (Count < 3)
				return Area.Empty;

			// Each iteration reads this[position + 1], so the loop must end one before the last
			// index.
			int pointCount = Count - 1;

			// The first point is always included by end, we don't want to double
			// calculate on the first area, thus we start with the second position.
			int start = 1;


			// If the path already ends at the origin, the closing triangle
			// is degenerate, so we don't have to do the last calculation
			if (Start.Equals(End))
				pointCount--;


			Position start0 = Start;

			if (projected)
			{
				// Reinitialize to remove the opening triangle.
				Position p1, p2;
				PointD i, j;

				PointD start00 = Projection.ToProjectedCoordinate(start0).CoordinateValue;

				for (int position = start; position < pointCount; position++)
				{
					p1 = this[position];
					p2 = this[position + 1];

					i = Projection.ToProjectedCoordinate(p1).CoordinateValue;
					j = Projection.ToProjectedCoordinate(p2).CoordinateValue;

					// This is twice the signed area of the triangle start-p1-p2 in projected
					// units. For example, with start (0,0), i (2,0) and j (0,2), it gives 2*2 -
					// 0*0 = 4, which is an area of 2.
					tmp = (i.X - start00.X) * (j.Y - start00.Y) - (j.X - start00.X) * (i.Y - start00.Y);

					totalArea += tmp;
				}

				// Projected units are taken as metres, and the absolute value makes the result
				// independent of winding direction.
				area = new Area(Math.Abs(totalArea * .5), AreaUnit.SquareMeters).ToLocalUnitType();
			}
			else
			{
				for (int position = start; position < pointCount; position++)
				{
					Position p1 = this[position];
					Position p2 = this[position + 1];

					// Side lengths are taken along the ellipsoid, and Heron's formula below gives
					// the triangle's area in square metres.
					a = p1.DistanceTo(p2, Projection.Ellipsoid, true).ToMeters().Value;
					b = start0.DistanceTo(p1, Projection.Ellipsoid, true).ToMeters().Value;
					c = p2.DistanceTo(start0, Projection.Ellipsoid, true).ToMeters().Value;

					// Only the sign of this degree-based cross product is used, to decide whether
					// the triangle adds to or subtracts from the total. Latitudes are negated to
					// match a screen Y axis that points down.
					tmp = (p1.Longitude.DecimalDegrees - start0.Longitude.DecimalDegrees) * (-p2.Latitude.DecimalDegrees - -start0.Latitude.DecimalDegrees) - (p2.Longitude.DecimalDegrees - start0.Longitude.DecimalDegrees) * (-p1.Latitude.DecimalDegrees - -start0.Latitude.DecimalDegrees);

					// Heron's formula: for sides 3, 4 and 5, s = 6 and sqrt(6*3*2*1) = 6.
					semiPerimeter = (a + b + c) * .5;

					// A cross product of exactly zero marks a degenerate triangle, and it
					// contributes nothing.
					if (tmp < 0)
						totalArea -= Math.Sqrt(semiPerimeter * (semiPerimeter - a) * (semiPerimeter - b) * (semiPerimeter - c));
					else if (tmp > 0)
						totalArea += Math.Sqrt(semiPerimeter * (semiPerimeter - a) * (semiPerimeter - b) * (semiPerimeter - c));
				}

				area = new Area(Math.Abs(totalArea), AreaUnit.SquareMeters).ToLocalUnitType();
			}

			// Handle holes...
			if (_Holes != null && _Holes.Count != 0)
			{
				for (int index = _Holes.Count, position = 0; position < index; position++)
					area = area.Subtract(_Holes[position].GetArea(projected));
			}

			return area;
		}

		/// <summary>
		/// Gets a value indicating whether the specified polygon is winding in a clockwise manner.
		/// </summary>
		/// <param name="polygon">The shape.</param>
		/// <returns><c>true</c> if the polygon is winding in a clockwise manner; otherwise <c>false</c>.</returns>
		/// <remarks>
		/// This method does not check for complex polygons.
		/// </remarks>
		public static bool IsClockwise(Polygon polygon)
		{
			// The vertex with the smallest longitude is a convex corner on a simple polygon, so
			// the turn there gives the winding of the whole ring.
			double min = double.MaxValue;
			int minIndex = -1;
			int count = polygon.Count;

			for (int index = 0; index < count; index++)
			{
				Position pos = polygon[index];
				double newMin = pos.Longitude.DecimalDegrees;

				if (newMin < min)
				{
					min = newMin;
					minIndex = index;
				}
			}

			// The neighbours wrap around the ends of the list. An empty polygon leaves minIndex at
			// -1, and the indexer then receives an invalid index.
			Position p1 = polygon[minIndex == 0 ? count - 1 : minIndex - 1];
			Position p2 = polygon[minIndex];
			Position p3 = polygon[minIndex == count - 1 ? 0 : minIndex + 1];

			double tmp = (p2.Longitude.DecimalDegrees - p1.Longitude.DecimalDegrees) * (-p3.Latitude.DecimalDegrees - -p1.Latitude.DecimalDegrees) - (p3.Longitude.DecimalDegrees - p1.Longitude.DecimalDegrees) * (-p2.Latitude.DecimalDegrees - -p1.Latitude.DecimalDegrees);

			// A cross product of zero, from collinear neighbours, is reported as clockwise.
			if (tmp < 0)
				return false;

			return true;
		}

		/// <summary>
		/// Called when projection changed.
		/// </summary>
		/// <param name="previous">The previous.</param>
		/// <param name="current">The current.</param>
		protected override void OnProjectionChanged(Projection previous, Projection current)
		{
			if (_Holes != null && _Holes.Count != 0)
				for (int index = _Holes.Count, holeIndex = 0; holeIndex < index; holeIndex++)
					_Holes[holeIndex].Projection = current;

			base.OnProjectionChanged(previous, current);
		}

		/// <summary>
		/// Reads the XML.
		/// </summary>
		/// <param name="reader">The reader.</param>
		protected override void OnReadXml(XmlReader reader)
		{
			// Handles the GML exterior/interior form and the outerBoundaryIs/innerBoundaryIs form.
			// Each call consumes one boundary element, and the closing Polygon tag is consumed
			// when it follows.
			if (reader.LocalName.Equals(GmlFile.ElementPolygon, StringComparison.Ordinal))
				reader.ReadStartElement();



			if (reader.LocalName.Equals(GmlFile.ElementExterior, StringComparison.Ordinal))
			{
				reader.ReadStartElement();
				base.OnReadXml(reader);
				reader.ReadEndElement();

				if (reader.LocalName.Equals(GmlFile.ElementPolygon, StringComparison.Ordinal))
					reader.ReadEndElement();
			}
			else if (reader.LocalName.Equals(GmlFile.ElementInterior, StringComparison.Ordinal))
			{
				reader.ReadStartElement();
				// Holes read from XML are built with the default projection and style; AddHole
				// then gives them this polygon's projection.
				AddHole(new Polygon(ReadXmlPositionList(reader)));
				reader.ReadEndElement();

				if (reader.LocalName.Equals(GmlFile.ElementPolygon, StringComparison.Ordinal))
					reader.ReadEndElement();
			}
			else if (reader.LocalName.Equals(GmlFile.ElementOuterBoundaryIs, StringComparison.Ordinal))
			{
				reader.ReadStartElement();
				// The older form wraps the ring in one more element, hence the paired extra start
				// and end reads.
				reader.ReadStartElement();
				base.OnReadXml(reader);
				reader.ReadEndElement();
				reader.ReadEndElement();

				if (reader.LocalName.Equals(GmlFile.ElementPolygon, StringComparison.Ordinal))
					reader.ReadEndElement();
			}
			else if (reader.LocalName.Equals(GmlFile.ElementInnerBoundaryIs, StringComparison.Ordinal))
			{
				reader.ReadStartElement();
				reader.ReadStartElement();
				AddHole(new Polygon(ReadXmlPositionList(reader)));
				reader.ReadEndElement();
				reader.ReadEndElement();

				if (reader.LocalName.Equals(GmlFile.ElementPolygon, StringComparison.Ordinal))
					reader.ReadEndElement();
			}
			else
			{
				base.OnReadXml(reader);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:SmoothingChanged"/> event.
		/// </summary>
		protected virtual void OnSmoothingChanged()
		{
			if (SmoothingChanged != null)
				SmoothingChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Gets a random polygon.
		/// </summary>
		/// <param name="bounds">The bounds in which to create this polygon.</param>
		/// <returns></returns>
		public static Polygon Random(Random generator, GeographicRectangle bounds)
		{
			Polygon polygon = new Polygon();

			// Always creates exactly 20 random positions, so the result is usually a
			// self-intersecting outline.
			for (int index = 0; index < 20; index++)
				polygon.Add(Position.Random(generator, bounds));

			return polygon;
		}

		/// <summary>
		/// Removes the hole.
		/// </summary>
		/// <param name="polygon">The polygon.</param>
		public bool RemoveHole(Polygon polygon)
		{
			// Holes are matched by List.Remove, that is by Equals, and the path is invalidated
			// only when one was actually removed.
			if (_Holes != null && _Holes.Remove(polygon))
			{
				IsGraphicsPathNeeded = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Performs a search of the current geographic object for a given sccreen point.
		/// </summary>
		/// <param name="projectedPoint">The point.</param>
		/// <param name="results">The results.</param>
		/// <param name="tolerance">The tolerance.</param>
		/// <remarks>If the object matches, it should add itself to the result list.</remarks>
		public override void Search(PointF projectedPoint, List<GeographicObject> results, float tolerance)
		{
			// The tolerance is not used; the search runs against the two-argument overload.
			if (IsSearchable)
				Search(projectedPoint, results);
		}

		/// <summary>
		/// Returns a <see cref="System.String"></see> that represents the current <see cref="System.Object"></see>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String">String</see> that represents the current <see cref="System.Object">Object</see>.
		/// </returns>
		public override string ToString()
		{
			if (Count == 0)
				return "Polygon (Empty)";

			if (_Holes != null && _Holes.Count > 0)
				return "Polygon (" + Count + " points, " + _Holes.Count + " holes) {" + Style.ToString() + "}";

			return "Polygon (" + Count + " points) {" + Style.ToString() + "}";
		}

		/// <summary>
		/// Converts an object into its XML representation.
		/// </summary>
		/// <param name="writer">The stream to which the object is serialized.</param>
		public override void WriteXml(XmlWriter writer)
		{
			// The lowered type name is compared with "polygon", so only subclasses get their own
			// wrapper element.
			string className = GetType().ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			className = className.Substring(className.LastIndexOf(".") + 1);

			if (!className.Equals("polygon"))
				writer.WriteStartElement(TorveLinXmlPrefix, className,
										 TorveLinXmlNamespace);

			writer.WriteStartElement(GmlXmlPrefix, "featureMember", GmlXmlNamespace);

			if (IsExtentSerialized)
			{
				writer.WriteStartElement(GmlXmlPrefix, "boundedBy",
										 GmlXmlNamespace);

				Extent.GeographicRectangle.WriteXml(writer);
				writer.WriteEndElement();
			}

			writer.WriteStartElement(GmlXmlPrefix, "Polygon", GmlXmlNamespace);
			writer.WriteStartElement(GmlXmlPrefix, "exterior", GmlXmlNamespace);
			WriteXmlPositionList(writer);
			writer.WriteEndElement();

			// Each hole is written as its own interior element after the exterior, the same order
			// OnReadXml reads them in.
			if (Holes != null && Holes.Count > 0)
			{
				for (int index = Holes.Count, position = 0; position < index; position++)
				{
					writer.WriteStartElement(GmlXmlPrefix, "interior", GmlXmlNamespace);
					Holes[position].WriteXmlPositionList(writer);
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			if (!className.Equals("polygon"))
				writer.WriteEndElement();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the area of this polygon, excluding its holes.
		/// </summary>
		/// <value>The area.</value>
		/// <remarks>The Surveyors Formula is used: http://www.isnps.org/notes/sfdoc.htm</remarks>
		public Area ArcArea
		{
			get
			{
				return GetArea(false);
			}
		}

		/// <summary>
		/// Gets the arc perimeter.
		/// </summary>
		/// <value>The arc perimeter.</value>
		public Distance ArcPerimeter
		{
			get
			{
				// GetLength does not include the closing segment, so the distance from the end
				// back to the start is added here.
				Distance perimeter = GetLength(false);
				return perimeter.Add(End.DistanceTo(Start)).ToLocalUnitType();
			}
		}

		/// <summary>
		/// Gets the area of this polygon, excluding its holes.
		/// </summary>
		/// <value>The area.</value>
		/// <remarks>The Surveyors Formula is used: http://www.isnps.org/notes/sfdoc.htm</remarks>
		public Area Area
		{
			get
			{
				return GetArea(true);
			}
		}

		/// <summary>
		/// Calculates the centroid of the polygon.
		/// </summary>
		/// <value>The centroid.</value>
		/// <remarks>http://en.wikipedia.org/wiki/Centroid#Centroid_of_polygon</remarks>
		public Position Centroid
		{
			get
			{
				double x = 0;
				double y = 0;
				double twoArea = 0;
				double tmp;
				// This is the shoelace centroid over raw degrees, with latitude as x and longitude
				// as y, and the ring is closed implicitly.
				for (int count = Count, index = 0; index < count; index++)
				{
					Position current = this[index];
					Position next = index == count - 1 ? this[0] : this[index + 1];

					tmp = current.Latitude.DecimalDegrees * next.Longitude.DecimalDegrees - next.Latitude.DecimalDegrees * current.Longitude.DecimalDegrees;
					twoArea += tmp;
					y += (current.Latitude.DecimalDegrees + next.Latitude.DecimalDegrees) * tmp;
					x += (current.Longitude.DecimalDegrees + next.Longitude.DecimalDegrees) * tmp;
				}

				twoArea *= .5;

				// A zero signed area, from collinear points or a line, would divide by zero, so
				// the first point is returned instead. An empty polygon fails at this[0].
				if (twoArea == 0)
					return this[0];

				// For the triangle (0,0), (0,2), (2,0), twoArea is -2, and y and x are both -8,
				// giving (2/3, 2/3).
				return new Position(new Latitude(y / (6d * twoArea)), new Longitude(x / (6d * twoArea)));
			}
		}

		/// <summary>
		/// Gets the number of holes.
		/// </summary>
		/// <value>The number of holes.</value>
		public int HoleCount
		{
			get
			{
				if (_Holes != null)
					return _Holes.Count;

				return 0;
			}
		}

		/// <summary>
		/// Gets the holes.
		/// </summary>
		/// <value>The holes.</value>
		public List<Polygon> Holes
		{
			get
			{
				// The list can be null when no hole has been added yet, or after ClearHoles.
				return _Holes;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is closed.
		/// </summary>
		/// <value><c>true</c> if this instance is closed; otherwise, <c>false</c>.</value>
		protected override bool IsClosed
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the perimeter.
		/// </summary>
		/// <value>The perimeter.</value>
		public Distance Perimeter
		{
			get
			{
				Distance perimeter = GetLength(true);

				// Include the start and end segments
				ProjectedCoordinate endProj = Projection.ToProjectedCoordinate(End);
				PointD endPointD = endProj.CoordinateValue;
				PointD start = Projection.ToProjectedCoordinate(Start).CoordinateValue;
				// The closing segment is measured as a straight line in projected metres, to match
				// GetLength(true).
				return perimeter.Add(Distance.FromMeters(
                    ProjectorMath.Hypotenuse(endPointD.X - start.X, endPointD.Y - start.Y))).ToLocalUnitType();
			}
		}

		/// <summary>
		/// Gets the point count.
		/// </summary>
		/// <value>The point count.</value>
		public override int PointCount
		{
			get
			{
				int count = base.PointCount;
				int holes = HoleCount;

				// Hole points are counted together with the outline's points.
				for (int index = 0; index < holes; index++)
					count += _Holes[index].PointCount;

				return count;
			}
		}

		/// <summary>
		/// Gets or sets the smoothing factor.
		/// </summary>
		/// <value>The smoothing factor.</value>
		/// <exception cref="System.ArgumentOutOfRangeException">Value was outside the normal range for this property.</exception>
		public Percent Smoothing
		{
			get
			{
				return _Smoothing;
			}
			set
			{
				// Setting the same value does nothing, and no event is raised.
				if (!_Smoothing.Equals(value))
				{
					if (value.Value < 0.0f || value.Value > 1.0f)
						throw new ArgumentOutOfRangeException("value", "The smoothing factor must be between zero and one.");

					_Smoothing = value;
					IsGraphicsPathNeeded = true;
					OnSmoothingChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the Z order.
		/// </summary>
		/// <value>The Z order.</value>
		public override int ZOrder
		{
			get
			{
				return _ZOrder;
			}
			set
			{
				_ZOrder = value;
			}
		}

		#endregion
	}
}
