using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Geodesy;
using Dradetro.TorveLin.Projections;
using System.Globalization;
using Dradetro.TorveLin.Shapes.IO;
using System.Xml;
using System.Drawing;

namespace Dradetro.TorveLin.Shapes
{
	/// <summary>
	/// Represents a explicit icon or symbol locational marker.
	/// </summary>
	public class Marker : GeographicPath
	{
		// Basic members
		private static new Distance _DefaultRadius = Distance.FromStatuteMiles(4);
		/// <summary>
		/// Stored but never read: ZOrder always returns 1000.
		/// </summary>
		private int _ZOrder = 0;
		private Position _Location;
		private Distance _Radius;

		#region Events
		public event EventHandler LocationChanged;
		public event EventHandler RadiusChanged;

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		public Marker() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="position">The location of this marker.</param>
		public Marker(Position position)
			: this(DefaultStyle, position, _DefaultRadius) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		public Marker(Projection projection)
			: base(projection) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="marker">The marker.</param>
		public Marker(Marker marker) : base(marker.Projection, marker.Style)
		{
			_Location = marker.Location;
			_Radius = marker.Radius;

			IsProjectedExtentNeeded = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="location">The location.</param>
		public Marker(Style style, Position location)
			: this(style, location, _DefaultRadius) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="position">The position of this marker.</param>
		/// <param name="radius">The radius.</param>
		public Marker(Position position, Distance radius) : this(DefaultStyle, position, radius) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="location">The location.</param>
		public Marker(Projection projection, Position location) : this(projection, DefaultStyle, location, _DefaultRadius) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="reader">The reader.</param>
		public Marker(Projection projection, XmlReader reader) : this(projection, DefaultStyle, reader, _DefaultRadius) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="location">The location.</param>
		/// <param name="radius">The radius.</param>
		public Marker(Style style, Position location, Distance radius) : base(style)
		{
			_Location = location;
			_Radius = radius;

			IsProjectedExtentNeeded = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="position">The position of this marker.</param>
		/// <param name="radius">The radius.</param>
		public Marker(Projection projection, Style style, Position position, Distance radius)
			: base(projection, style)
		{
			_Location = position;
			_Radius = radius;

			IsProjectedExtentNeeded = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Marker"/> class.
		/// </summary>
		/// <param name="projection">The projection.</param>
		/// <param name="style">The style.</param>
		/// <param name="reader">The reader.</param>
		/// <param name="radius">The radius.</param>
		public Marker(Projection projection, Style style, XmlReader reader, Distance radius) : base(projection, style, reader)
		{
			_Radius = radius;

			IsProjectedExtentNeeded = true;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Bearings to.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns></returns>
		public Azimuth BearingTo(Position position)
		{
			return _Location.BearingTo(position);
		}

		/// <summary>
		/// Bearings to.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <returns></returns>
		public Azimuth BearingTo(Marker marker)
		{
			return _Location.BearingTo(marker.Location);
		}

		/// <summary>
		/// Calculates the graphics path.
		/// </summary>
		/// <returns></returns>
		protected override GraphicsPath CalculateGraphicsPath()
		{
			Position loc = Location;
			if (loc.IsInvalid)
				return new GraphicsPath();

			GraphicsPath graphicsPath = new GraphicsPath();
			// The ellipse fills the projected extent, so the marker is drawn as a circle of its
			// radius.
			graphicsPath.AddEllipse(ProjectedExtent);

			return graphicsPath;
		}

		/// <summary>
		/// Calculates the projected extent.
		/// </summary>
		/// <returns></returns>
		protected override RectangleF CalculateProjectedExtent()
		{
			if (_Location.IsInvalid)
				return RectangleF.Empty;

			// The radius is converted to kilometres and used directly as projected units. For
			// example, 4 statute miles is about 6.44 km, giving a diameter of about 12.87.
			float diameter = (float)(_Radius.ToKilometers().Value * 2);

			return RectangleFHelper.CenterOn(new RectangleF(0, 0, diameter, diameter), Projection.ToPointF(_Location));
		}

		/// <summary>
		/// Distances to.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns></returns>
		public Distance DistanceTo(Position position)
		{
			return _Location.DistanceTo(position);
		}

		/// <summary>
		/// Distances to.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <returns></returns>
		public Distance DistanceTo(Marker marker)
		{
			return _Location.DistanceTo(marker.Location);
		}

		/// <summary>
		/// Called when location changed.
		/// </summary>
		protected virtual void OnLocationChanged()
		{
			if (LocationChanged != null)
				LocationChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Called when radius changed.
		/// </summary>
		protected virtual void OnRadiusChanged()
		{
			if (RadiusChanged != null)
				RadiusChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Reads the XML.
		/// </summary>
		/// <param name="reader">The reader.</param>
		protected override void OnReadXml(XmlReader reader)
		{
			if (reader.LocalName.Equals(GmlFile.ElementPoint, StringComparison.Ordinal))
			{
				reader.ReadStartElement();
				// The position is read from inside the Point element; the following Read moves
				// past its closing tag.
				_Location = new Position(reader);
				reader.Read();
			}
			else
			{
				base.OnReadXml(reader);
			}
		}

		/// <summary>
		/// Performs a search of the current geographic object for a given sccreen point.
		/// </summary>
		/// <param name="projectedPoint">The point.</param>
		/// <param name="results">The results.</param>
		/// <remarks>If the object matches, it should add itself to the result list.</remarks>
		public override void Search(PointF projectedPoint, List<GeographicObject> results)
		{
			// Returns early once the shared result list reaches MaximumSearchResults, or when the
			// marker is hidden or not searchable.
			if (!IsSearchable || results.Count >= MaximumSearchResults || !Visible)
				return;

			// An image marker is hit anywhere in its bounding rectangle, not just inside its
			// circle.
			if (Style is ImageStyle)
			{
				if (ProjectedExtent.Contains(projectedPoint))
					results.Add(this);

				return;
			}

			base.Search(projectedPoint, results);
		}

		/// <summary>
		/// Time to.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <param name="speed">The speed.</param>
		/// <returns></returns>
		public TimeSpan TimeTo(Position position, Speed speed)
		{
			return _Location.TimeTo(position, speed);
		}

		/// <summary>
		/// Time to.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <param name="speed">The speed.</param>
		/// <returns></returns>
		public TimeSpan TimeTo(Marker marker, Speed speed)
		{
			return _Location.TimeTo(marker.Location, speed);
		}

		/// <summary>
		/// Returns a <see cref="System.String"></see> that represents the current <see cref="System.Object"></see>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String">String</see> that represents the current <see cref="System.Object">Object</see>.
		/// </returns>
		public override string ToString()
		{
			return "Symbol (" + _Location.ToString() + ") [" + _Radius.ToString() + "]";
		}

		/// <summary>
		/// Transform the geographic object from the WGS84 coordinate system.
		/// </summary>
		/// <param name="thisSystem">The transformation mechanism.</param>
		public override void TransformFromWGS84(Dradetro.TorveLin.Geodesy.CoordinateSystemTransformation thisSystem)
		{
			// A null or identity transform leaves the location unchanged, and the cached extent
			// and path stay valid.
			if (thisSystem != null && !thisSystem.TransformEquals(Dradetro.TorveLin.Geodesy.CoordinateSystemTransformation.NullTransform))
			{
				_Location = thisSystem.FromWGS84(_Location);
				IsProjectedExtentNeeded = true;
				IsGraphicsPathNeeded = true;
			}
		}

		/// <summary>
		/// Transforms the geographic object to the WGS1984 coordinate system.
		/// </summary>
		/// <param name="thisSystem">The transformation mechanism.</param>
		public override void TransformToWGS84(Dradetro.TorveLin.Geodesy.CoordinateSystemTransformation thisSystem)
		{
			if (thisSystem != null && !thisSystem.TransformEquals(Dradetro.TorveLin.Geodesy.CoordinateSystemTransformation.NullTransform))
			{
				_Location = thisSystem.ToWGS84(_Location);
				IsProjectedExtentNeeded = true;
				IsGraphicsPathNeeded = true;
			}
		}

		/// <summary>
		/// Converts an object into its XML representation.
		/// </summary>
		/// <param name="writer">The stream to which the object is serialized.</param>
		public override void WriteXml(XmlWriter writer)
		{
			// As in Polygon, the lowered name is compared with "marker", so only subclasses get a
			// class wrapper element.
			string className = GetType().ToString().ToLower(CultureInfo.InvariantCulture);
			className = className.Substring(className.LastIndexOf(".") + 1);

			if (!className.Equals("marker"))
				writer.WriteStartElement(TorveLinXmlPrefix, className,
										 TorveLinXmlNamespace);

			writer.WriteStartElement(GmlXmlPrefix, "featureMember", GmlXmlNamespace);
			writer.WriteStartElement(GmlXmlPrefix, "Point", GmlXmlNamespace);
			Location.WriteXml(writer);
			writer.WriteEndElement();
			writer.WriteEndElement();

			if (!className.Equals("marker"))
				writer.WriteEndElement();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the default radius of this marker.
		/// </summary>
		/// <value>The default radius.</value>
		public new static Distance DefaultRadius
		{
			get { return _DefaultRadius; }
			set { _DefaultRadius = value; }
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
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public override bool IsEmpty
		{
			get
			{
				// Empty only when both the location and the radius are empty.
				return _Location.IsEmpty && _Radius.IsEmpty;
			}
		}

		/// <summary>
		/// Gets the location of this marker.
		/// </summary>
		public Position Location
		{
			get
			{ return _Location; }

			set
			{
				if (!_Location.Equals(value))
				{
					_Location = value;

					IsProjectedExtentNeeded = true;
					IsGraphicsPathNeeded = true;

					OnLocationChanged();
					// Unlike the Radius setter, this also requests a new extent and a redraw right
					// away.
					OnProjectedExtentNeeded();
					Refresh();
				}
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
				// A marker always counts as a single point, whatever its radius.
				return 1;
			}
		}

		/// <summary>
		/// Gets or sets the radius of this marker
		/// </summary>
		public Distance Radius
		{
			get
			{ return _Radius; }

			set
			{
				// Changing the radius only marks the caches stale; nothing is redrawn until the
				// next refresh.
				if (!_Radius.Equals(value))
				{
					_Radius = value;

					IsProjectedExtentNeeded = true;
					IsGraphicsPathNeeded = true;

					OnRadiusChanged();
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
				return 1000;
			}
			set
			{
				_ZOrder = value;
			}
		}

		#endregion
	}
}
