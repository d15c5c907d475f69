/*
 * Maps geographic positions to planar coordinates and back, using per-projection math that
 * subclasses supply through the Project and Deproject delegates. The public ToProjectedCoordinate,
 * ToPointF and ToPosition calls all lead into ForwardPointD and InversePointD. Those two clamp and
 * shift the angles, call the delegate, and convert between unit-ellipsoid values and metres using
 * the semi-major axis and the false origin. Initialize turns the stored parameters into the radian
 * and eccentricity fields that the delegates read, so a parameter change reaches the math only
 * after Initialize runs again. Drawing conversions scale metres by DrawingScalar and flip Y, and
 * extents come from projecting sampled edge points and taking their bounding box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Dradetro.TorveLin.Projections
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class Projection : IEquatable<Projection>, IXmlSerializable
	{
		/// <summary>
		/// Takes longitude in Lam and latitude in Phi, in radians. Under default handling lam0 has
		/// already been subtracted, and the returned values are unit-ellipsoid coordinates that
		/// ForwardPointD multiplies by the semi-major axis in metres.
		/// </summary>
		public delegate PointD Forward(PointD lp);

		/// <summary>
		/// Under default handling it receives coordinates with the false origin removed and divided
		/// by the semi-major axis. It returns Lam and Phi in radians, and lam0 is added back
		/// afterwards.
		/// </summary>
		public delegate PointD Inverse(PointD xy);

		internal const double EPS = 1e-07;

		internal const double EPS10 = 1e-10;

		internal const double EPS5 = 1e-05;

		internal const double EPS6 = 1e-06;

		internal const double EPS7 = 1e-07;

		internal const double EPS8 = 1e-08;

		internal const double EPS9 = 1e-09;

		internal const double FORTPI = 0.7853981633974483;

		internal const double HALFPI = 1.5707963267948966;

		/// <summary>
		/// Half pi less about 1e-7. ForwardPointD moves latitudes within EPS7 of a pole, or beyond
		/// it, to plus or minus this value so the delegate is not given an exact pole.
		/// </summary>
		internal const double MAXLATRADS = 1.5707962267948965;

		internal const double ONEPI = 3.141592653589793;

		internal const double PI = 3.141592653589793;

		internal const double SPI = 3.14159265359;

		internal const double TWOPI = 6.283185307179586;

		/// <summary>
		/// When false, longitudes pass through ProjectorMath.AdjustLongitude after lam0 is removed
		/// in ForwardPointD and after it is added back in InversePointD.
		/// </summary>
		private bool _allowOverrange;

		private double _azimuth;

		private Latitude _centerLatitude;

		private Longitude _centerLongitude;

		/// <summary>
		/// Backing fields for the lazily created shared instances returned by Default,
		/// DefaultEquidistant and NoOpProjection.
		/// </summary>
		private static Projection _Default;

		private static Projection _DefaultEquidistant;

		private DistanceUnit _DrawingUnit;

		private Ellipsoid _ellipsoid;

		/// <summary>
		/// Cached by Initialize from the ellipsoid. It multiplies unit-ellipsoid results into
		/// metres, and its reciprocal in _oneOverEllipsoidSemiMajorMeters divides them back out.
		/// </summary>
		private double _ellipsoidSemiMajorMeters;

		private Distance _falseEasting;

		/// <summary>
		/// False easting and northing in metres, rebuilt by Initialize. They are added after
		/// projecting and subtracted before deprojecting.
		/// </summary>
		internal PointD _falseMetrics;

		private Distance _falseNorthing;

		private Latitude _firstStandardParallel;

		private GeographicRectangle _gridExtent;

		private bool _isDefaultHandlingEnabled;

		/// <summary>
		/// An empty rectangle at the origin means the extent has not been computed yet;
		/// MaximumProjectedExtent then fills it on first read.
		/// </summary>
		private RectangleF _maximumProjectedExtent;

		private ProjectionAspect _mode;

		private string _name;

		private static Projection _NoOp;

		private double _oneOverEllipsoidSemiMajorMeters;

		private Position _projectionCenter;

		private Latitude _referenceParallel;

		private double _scale;

		private Latitude _secondStandardParallel;

		internal double alpha;

		/// <summary>
		/// Inverse math, left null by a projection that cannot be reversed. In that case
		/// IsReversable is false and InversePointD returns Position.Empty under default handling.
		/// </summary>
		protected internal Inverse Deproject;

		/// <summary>
		/// Multiplies metres into drawing units for ToPointF, and InverseDrawingScalar is its
		/// reciprocal for the way back. The default 0.001 maps 1000 m to one drawing unit.
		/// </summary>
		internal float DrawingScalar;

		/// <summary>
		/// Cached by Initialize: phi0, lam0, phit, phi1 and phi2 are the centre, reference and
		/// standard parallels in radians. e and es are the eccentricity and its square, one_es is 1
		/// - es, rone_es is its reciprocal, k0 is the scale and alpha the azimuth. For example es
		/// 0.00669438 gives one_es 0.99330562.
		/// </summary>
		internal double e;

		internal double es;

		internal float InverseDrawingScalar;

		internal double k0;

		internal double lam0;

		internal double one_es;

		internal double phi0;

		internal double phi1;

		internal double phi2;

		internal double phit;

		/// <summary>
		/// Forward math assigned by each concrete projection. It must be set before any forward
		/// conversion, since ForwardPointD invokes it directly.
		/// </summary>
		protected internal Forward Project;

		protected readonly object ProjectionSyncRoot;

		internal double rone_es;

		/// <summary>
		/// Builds a projection from serialized settings. ReadXml fills the parameter fields and
		/// calls Initialize, and the constructor then calls Initialize again, which recomputes the
		/// same cached values.
		/// </summary>
		protected Projection(XmlReader reader)
		{
			ProjectionSyncRoot = new object();
			_gridExtent = GeographicRectangle.Empty;
			_mode = ProjectionAspect.Equatorial;
			DrawingScalar = 0.001f;
			InverseDrawingScalar = 1000f;
			ReadXml(reader);
			Initialize();
		}

		protected Projection(Latitude transverseLatitude, Latitude firstStandardParallel, Latitude secondStandardParallel, Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting, Distance falseNorthing, double scale, double azimuth, Ellipsoid ellipsoid) : this(transverseLatitude, firstStandardParallel, secondStandardParallel, centerLatitude, centerLongitude, falseEasting, falseNorthing, scale, azimuth, ellipsoid, true)
		{
		}

		/// <summary>
		/// The initialize flag lets a derived constructor defer Initialize until it has set its own
		/// state. A scale of 0 is stored as 1, so a caller can pass 0 to mean unit scale.
		/// </summary>
		protected Projection(Latitude transverseLatitude, Latitude firstStandardParallel, Latitude secondStandardParallel, Latitude centerLatitude, Longitude centerLongitude, Distance falseEasting, Distance falseNorthing, double scale, double azimuth, Ellipsoid ellipsoid, bool initialize)
		{
			ProjectionSyncRoot = new object();
			_gridExtent = GeographicRectangle.Empty;
			_mode = ProjectionAspect.Equatorial;
			DrawingScalar = 0.001f;
			InverseDrawingScalar = 1000f;
			_referenceParallel = transverseLatitude;
			_firstStandardParallel = firstStandardParallel;
			_secondStandardParallel = secondStandardParallel;
			_centerLatitude = centerLatitude;
			_centerLongitude = centerLongitude;
			_falseEasting = falseEasting;
			_falseNorthing = falseNorthing;
			_scale = scale == 0 ? 1 : scale;
			_azimuth = alpha = azimuth;
			_ellipsoid = ellipsoid;
			_isDefaultHandlingEnabled = true;
			if (initialize)
			{
				Initialize();
			}
		}

		public virtual bool Equals(Projection other)
		{
			if (other == null)
			{
				return false;
			}
			// Compares the name, every stored projection parameter and the ellipsoid field; the
			// derived radian fields and drawing scalars take no part.
			return (_name == other.Name) && (_referenceParallel == other._referenceParallel) && (_firstStandardParallel == other._firstStandardParallel) && (_secondStandardParallel == other._secondStandardParallel) && (_centerLatitude.Equals(other._centerLatitude)) && (_centerLongitude.Equals(other._centerLongitude)) && (_falseEasting == other._falseEasting) && (_falseNorthing == other._falseNorthing) && (_scale == other._scale) && (_azimuth == other._azimuth) && (_ellipsoid == other._ellipsoid);
		}

		/// <summary>
		/// Converts a longitude and latitude in radians to a projected coordinate. With default
		/// handling, latitude is pulled to plus or minus MAXLATRADS when it lies beyond a pole by
		/// more than EPS7, within EPS7 of a pole, or when the longitude exceeds 10 radians in
		/// magnitude. Longitude is then made relative to lam0. Without default handling the
		/// delegate's raw output is converted with ToDegrees, with no false origin or ellipsoid
		/// scaling.
		/// </summary>
		internal ProjectedCoordinate ForwardPointD(PointD lp)
		{
			double a;

			if (_isDefaultHandlingEnabled)
			{
				// a is assigned before the || is evaluated, so it always holds |phi| - pi/2 for
				// the next test, even when the longitude test is what triggered here.
				if ((a = Math.Abs(lp.Phi) - HALFPI) > EPS7 || Math.Abs(lp.Lam) > 10)
				{
					lp.Phi = lp.Phi < 0 ? -MAXLATRADS : MAXLATRADS;
				}
				if (Math.Abs(a) <= EPS7)
				{
					lp.Phi = lp.Phi < 0 ? -MAXLATRADS : MAXLATRADS;
				}
				lp.Lam -= lam0;
				if (!AllowOverrange)
				{
					lp.Lam = ProjectorMath.AdjustLongitude(lp.Lam);
				}

				PointD result = Project(lp);

				// A result that is NaN or too large for a float becomes 0 before scaling, so only
				// the false origin is returned for that axis. Example: semi-major 6378137 m,
				// result X 0.1 and false easting 500000 m give 637813.7 + 500000 = 1137813.7 m.
				result.X = double.IsNaN(result.X) || float.IsInfinity((float)result.X) ? 0.0 : result.X;
				result.Y = double.IsNaN(result.Y) || float.IsInfinity((float)result.Y) ? 0.0 : result.Y;

				result.X = _ellipsoidSemiMajorMeters*result.X + _falseMetrics.X;
				result.Y = _ellipsoidSemiMajorMeters*result.Y + _falseMetrics.Y;

				return new ProjectedCoordinate(result);
			}

			PointD xy = Project(lp);
			return new ProjectedCoordinate(xy.X.ToDegrees(), xy.Y.ToDegrees());
		}

		/// <summary>
		/// Derives the cached fields from the stored parameters: angles in radians, lengths in
		/// metres, eccentricity terms, scale and azimuth. The Set methods only store values, so
		/// Initialize has to run again before their changes affect projecting.
		/// </summary>
		protected virtual void Initialize()
		{
			_projectionCenter = new Position(_centerLatitude, _centerLongitude);

			_ellipsoidSemiMajorMeters = _ellipsoid.SemiMajorAxis.ToMeters().Value;
			_oneOverEllipsoidSemiMajorMeters = 1.0/_ellipsoidSemiMajorMeters;

			_falseMetrics = new PointD(_falseEasting.ToMeters().Value, _falseNorthing.ToMeters().Value);

			phi0 = _centerLatitude.ToRadians().Value;
			lam0 = _centerLongitude.ToRadians().Value;
			phit = _referenceParallel.ToRadians().Value;
			phi1 = _firstStandardParallel.ToRadians().Value;
			phi2 = _secondStandardParallel.ToRadians().Value;
			e = _ellipsoid.Eccentricity;
			es = _ellipsoid.EccentricitySquared;
			one_es = 1 - es;
			rone_es = 1/one_es;

			k0 = _scale;
			alpha = _azimuth;
		}

		/// <summary>
		/// Reverses ForwardPointD. With default handling it removes the false origin, divides by
		/// the semi-major axis, deprojects and adds lam0 back; for example, false easting 500000 m
		/// and x = 500000 m give 0 before deprojecting. Without default handling the delegate
		/// output goes straight into Latitude and Longitude with no radian conversion.
		/// </summary>
		internal Position InversePointD(PointD xy)
		{
			PointD lp;
			if (_isDefaultHandlingEnabled)
			{
				if (!IsReversable)
				{
					return Position.Empty;
				}

				xy.X = (xy.X - _falseMetrics.X)*_oneOverEllipsoidSemiMajorMeters;
				xy.Y = (xy.Y - _falseMetrics.Y)*_oneOverEllipsoidSemiMajorMeters;

				lp = Deproject(xy);
				lp.Lam += lam0;
				if (!AllowOverrange)
				{
					lp.Lam = ProjectorMath.AdjustLongitude(lp.Lam);
				}
				return new Position(Latitude.FromRadians(lp.Phi), Longitude.FromRadians(lp.Lam));
			}

			lp = Deproject(xy);

			return new Position(new Latitude(lp.Phi), new Longitude(lp.Lam));
		}

		/// <summary>
		/// Called by ReadXml for any element it does not recognise. The base skips that element so
		/// parsing can go on, and an override still has to advance the reader past each element it
		/// handles.
		/// </summary>
		protected virtual void OnReadXml(XmlReader reader)
		{
			reader.Skip();
		}

		/// <summary>
		/// Called by WriteXml inside the projection element, after the base settings, so a subclass
		/// can add its own elements.
		/// </summary>
		protected virtual void OnWriteXml(XmlWriter writer)
		{
		}

		/// <summary>
		/// Replaces the extent used by ProjectedArea and MaximumProjectedExtent. A non-empty value
		/// stops it from being recomputed, and _gridExtent is left as it was.
		/// </summary>
		public void OverrideMaximumProjectedExtent(RectangleF maximumProjectedExtent)
		{
			_maximumProjectedExtent = maximumProjectedExtent;
		}

		public RectangleF ProjectedArea(Size screenSize)
		{
			return ProjectedArea(MaximumProjectedExtent, screenSize);
		}

		public RectangleF ProjectedArea(RectangleF projectedExtent, Size screenSize)
		{
			// Width is cast to float before dividing, so the fraction is kept: an 800 by 600
			// screen gives 1.3333. A zero height yields an infinite or NaN ratio rather than an
			// exception.
			float targetRatio = (float)screenSize.Width/screenSize.Height;
			return projectedExtent.ToAspectRatio(targetRatio);
		}

		/// <summary>
		/// Advances to the first element. If it is named projection, the reader steps inside and
		/// handles each child deeper than that element, dispatching on the local name. Fields with
		/// no element keep their current values, and Initialize runs at the end.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			while (!reader.EOF && reader.NodeType != XmlNodeType.Element)
			{
				reader.Read();
			}
			if (reader.EOF)
			{
				return;
			}

			// Depth of the outer element; the loop stops when the reader climbs back to this depth
			// or reaches end of file.
			int startDepth = reader.Depth;
			if (reader.LocalName == "projection")
			{
				reader.Read();
			}
			while (!reader.EOF && reader.Depth > startDepth)
			{
				while (!reader.EOF && reader.Depth > startDepth && reader.NodeType != XmlNodeType.Element)
				{
					reader.Read();
				}
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case Xml.NameElement:
							_name = reader.ReadElementContentAsString();
							break;
						case Xml.TransverseLatitudeElement:
							_referenceParallel = new Latitude(reader);
							break;
						case Xml.FirstStandardParallelElement:
							_firstStandardParallel = new Latitude(reader);
							break;
						case Xml.SecondStandardParallelElement:
							_secondStandardParallel = new Latitude(reader);
							break;
						case Xml.CenterLatitudeElement:
							_centerLatitude = new Latitude(reader);
							break;
						case Xml.CenterLongtudeElement:
							_centerLongitude = new Longitude(reader);
							break;
						case Xml.FalseEastingElement:
							// Reads into the element first so that Distance is built from its
							// content rather than from the wrapper element written by WriteXml.
							reader.Read();
							_falseEasting = new Distance(reader);
							break;
						case Xml.FalseNorthingElement:
							reader.Read();
							_falseNorthing = new Distance(reader);
							break;
						case Xml.ScaleElement:
							_scale = reader.ReadElementContentAsDouble();
							break;
						case Xml.AzimuthElement:
							_azimuth = reader.ReadElementContentAsDouble();
							break;
						case Xml.EllipsoidEPSGNumberElement:
							// Only the EPSG number is stored, so the ellipsoid is rebuilt from
							// that code.
							_ellipsoid = Ellipsoid.FromEPSGNumber(reader.ReadElementContentAsInt());
							break;
						case Xml.AllowOverangeElement:
							// Matches the True or False text that WriteXml produces with
							// bool.ToString; bool.Parse ignores case.
							_allowOverrange = bool.Parse(reader.ReadElementContentAsString());
							break;
						default:
							OnReadXml(reader);
							break;
					}
				}
			}
			Initialize();
		}

		protected void SetAllowOverrange(bool allowOverrange)
		{
			_allowOverrange = allowOverrange;
		}

		/// <summary>
		/// In localized units, relative to false origin.
		/// </summary>
		/// <param name="value"></param>
		protected void SetFalseEasting(Distance value)
		{
			_falseEasting = value;
		}

		/// <summary>
		/// In localized units, relative to false origin.
		/// </summary>
		/// <param name="value"></param>
		protected void SetFalseNorthing(Distance value)
		{
			_falseNorthing = value;
		}

		protected void SetIsDefaultHandlingEnabled(bool enabled)
		{
			_isDefaultHandlingEnabled = enabled;
		}

		/// <summary>
		/// Samples all four edges of the latitude and longitude box at one-degree steps and keeps
		/// the bounding rectangle of their drawing-unit points. The loops run while below max + 1,
		/// so an integral max is included: -90 to 90 and -180 to 180 give 181 * 2 + 361 * 2 = 1084
		/// positions.
		/// </summary>
		public void SetDefaultMaximumProjectedExtent(double latitudeMin, double latitudeMax, double longitudeMin, double longitudeMax)
		{
			// We need to recalculate the projected extent to account
			// for potential curvature.
			// We'll use a one-degree sampling grid.
			_gridExtent = new GeographicRectangle(longitudeMin, latitudeMax, longitudeMax, latitudeMin);
			const int increment = 1;
			var list = new List<Position>();

			for (double lat = latitudeMin; lat < latitudeMax + increment; lat += increment)
			{
				list.Add(new Position(new Latitude(lat), new Longitude(longitudeMax)));
				list.Add(new Position(new Latitude(lat), new Longitude(longitudeMin)));
			}

			for (double lon = longitudeMin; lon < longitudeMax + increment; lon += increment)
			{
				// This Position overload takes the longitude first.
				list.Add(new Position(new Longitude(lon), new Latitude(latitudeMax)));
				list.Add(new Position(new Longitude(lon), new Latitude(latitudeMin)));
			}

			_maximumProjectedExtent = ToRectangleF(list.ToArray());
		}

		/// <summary>
		/// Samples only the eastern and western edges, stepping latitude by 17.0102258 degrees from
		/// latitudeMin while it is not above latitudeMax; -90 to 90 gives 11 latitudes and 22
		/// positions. The box is also stored in _gridExtent, which GridExtent returns.
		/// </summary>
		public void SetMaximumProjectedExtent(double latitudeMin, double latitudeMax, double longitudeMin, double longitudeMax)
		{
			// We need to recalculate the projected extent to account
			// for potential curvature.
			_gridExtent = new GeographicRectangle(longitudeMin, latitudeMax, longitudeMax, latitudeMin);
			const double increment = 17.0102258;
			var list = new List<Position>();

			for (double lat = latitudeMin; lat <= latitudeMax; lat += increment)
			{
				list.Add(new Position(new Latitude(lat), new Longitude(longitudeMax)));
				list.Add(new Position(new Latitude(lat), new Longitude(longitudeMin)));
			}
			_maximumProjectedExtent = ToRectangleF(list.ToArray());
		}

		protected virtual void SetMode(ProjectionAspect mode)
		{
			_mode = mode;
		}

		protected void SetScaleAtOrigin(double scale)
		{
			_scale = scale;
		}

		protected internal virtual void SetTitle(string title)
		{
			_name = title;
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Inverse-projects the four corners of a rectangle in projected units and returns the
		/// latitude and longitude range the corners span. Points between the corners are not
		/// sampled.
		/// </summary>
		public GeographicRectangle ToGeographicRectangle(RectangleD rectangle)
		{
			ProjectedCoordinate[] coords =
				new[]
					{
						new ProjectedCoordinate(rectangle.Left, rectangle.Top),
						new ProjectedCoordinate(rectangle.Right, rectangle.Top),
						new ProjectedCoordinate(rectangle.Right, rectangle.Bottom),
						new ProjectedCoordinate(rectangle.Left, rectangle.Bottom)
					};
			Position[] pos = ToPosition(coords);
			Latitude maxLat = pos[0].Latitude;
			Latitude minLat = pos[0].Latitude;
			Longitude minLon = pos[0].Longitude;
			Longitude maxLon = pos[0].Longitude;
			for (int i = 1; i < pos.Length; i++)
			{
				Position posValue = pos[i];
				if (posValue.Latitude.IsLessThan(minLat))
				{
					minLat = pos[i].Latitude;
				}
				if (pos[i].Latitude.IsGreaterThan(maxLat))
				{
					maxLat = pos[i].Latitude;
				}
				if (posValue.Longitude.IsLessThan(minLon))
				{
					minLon = pos[i].Longitude;
				}
				if (pos[i].Longitude.IsGreaterThan(maxLon))
				{
					maxLon = pos[i].Longitude;
				}
			}
			return new GeographicRectangle(minLon, maxLat, maxLon, minLat);
		}

		/// <summary>
		/// Works like the RectangleD overload, but the corners are drawing-unit points, scaled back
		/// through InverseDrawingScalar with Y negated.
		/// </summary>
		public GeographicRectangle ToGeographicRectangle(RectangleF rectangle)
		{
			PointF[] coords =
				new[]
					{
						new PointF(rectangle.Left, rectangle.Top),
						new PointF(rectangle.Right, rectangle.Top),
						new PointF(rectangle.Right, rectangle.Bottom),
						new PointF(rectangle.Left, rectangle.Bottom)
					};
			Position[] pos = ToPosition(coords);
			Latitude maxLat = pos[0].Latitude;
			Latitude minLat = pos[0].Latitude;
			Longitude minLon = pos[0].Longitude;
			Longitude maxLon = pos[0].Longitude;
			for (int i = 1; i < pos.Length; i++)
			{
				Position posValue = pos[i];
				if (posValue.Latitude.IsLessThan(minLat))
				{
					minLat = pos[i].Latitude;
				}
				if (pos[i].Latitude.IsGreaterThan(maxLat))
				{
					maxLat = pos[i].Latitude;
				}
				if (posValue.Longitude.IsLessThan(minLon))
				{
					minLon = pos[i].Longitude;
				}
				if (pos[i].Longitude.IsGreaterThan(maxLon))
				{
					maxLon = pos[i].Longitude;
				}
			}
			return new GeographicRectangle(minLon, maxLat, maxLon, minLat);
		}

		public PointF[] ToPointF(params Position[] positions)
		{
			int count = positions.Length;
			var points = new PointF[count];
			for (int i = 0; i < count; i++)
			{
				points[i] = ToPointF(positions[i]);
			}
			return points;
		}

		public PointF ToPointF(Position position)
		{
			return ToPointF(position.Latitude, position.Longitude);
		}

		public PointF[] ToPointF(IList<Position> positions)
		{
			int count = positions.Count;
			var points = new PointF[count];
			for (int i = 0; i < count; i++)
			{
				points[i] = ToPointF(positions[i]);
			}
			return points;
		}

		/// <summary>
		/// Projects to metres, scales by DrawingScalar and negates the northing, so that north
		/// points up in System.Drawing coordinates, where Y grows downward. Each axis is clamped to
		/// plus or minus 65535; for example 70000000 m east at the default 0.001 gives 70000, which
		/// is stored as 65535.
		/// </summary>
		public PointF ToPointF(Latitude latitude, Longitude longitude)
		{
			ProjectedCoordinate export = ToProjectedCoordinate(latitude, longitude);
			var pt = new PointF((float)(export.EastingValue*DrawingScalar), (float)(-export.NorthingValue*DrawingScalar));
			if (pt.X > UInt16.MaxValue)
			{
				pt.X = UInt16.MaxValue;
			}
			else if (pt.X < -UInt16.MaxValue)
			{
				pt.X = -UInt16.MaxValue;
			}

			if (pt.Y > UInt16.MaxValue)
			{
				pt.Y = UInt16.MaxValue;
			}
			else if (pt.Y < -UInt16.MaxValue)
			{
				pt.Y = -UInt16.MaxValue;
			}
			return pt;
		}

		public Position[] ToPosition(ProjectedCoordinate[] points)
		{
			var positions = new Position[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				positions[i] = ToPosition(points[i]);
			}
			return positions;
		}

		public Position ToPosition(ProjectedCoordinate point)
		{
			// The inverse works in metres, so a coordinate in another unit is converted first.
			return InversePointD(new PointD(point.Easting.ToMeters().Value, point.Northing.ToMeters().Value));
		}

		public Position ToPosition(PointF point)
		{
			// Undoes ToPointF's scaling and sign flip; a point that ToPointF clamped does not map
			// back to its original position.
			var position = new ProjectedCoordinate(point.X*InverseDrawingScalar, -point.Y*InverseDrawingScalar);
			return ToPosition(position);
		}

		public Position[] ToPosition(PointF[] points)
		{
			var positions = new Position[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				positions[i] = ToPosition(points[i]);
			}
			return positions;
		}

		/// <summary>
		/// Takes raw metres, skipping the unit conversion done by the ProjectedCoordinate overload.
		/// </summary>
		public Position ToPosition(double eastingMeters, double northingMeters)
		{
			var point = new PointD(eastingMeters, northingMeters);
			return InversePointD(point);
		}

		public ProjectedCoordinate[] ToProjectedCoordinate(params Position[] positions)
		{
			int count = positions.Length;
			var points = new ProjectedCoordinate[count];
			for (int i = 0; i < count; i++)
			{
				points[i] = ToProjectedCoordinate(positions[i]);
			}
			return points;
		}

		public ProjectedCoordinate ToProjectedCoordinate(Position position)
		{
			// Longitude is passed first, as Lam, and latitude second, as Phi, both in radians.
			return ForwardPointD(new PointD(position.Longitude.ToRadians().Value, position.Latitude.ToRadians().Value));
		}

		public ProjectedCoordinate ToProjectedCoordinate(Latitude latitude, Longitude longitude)
		{
			return ForwardPointD(new PointD(longitude.ToRadians().Value, latitude.ToRadians().Value));
		}

		public RectangleD ToRectangleD(GeographicRectangle rectangle)
		{
			return ToRectangleD(rectangle.ToArray());
		}

		/// <summary>
		/// Derives an untransposed bounding rectangle from the projected values of an array of positions.
		/// Depending upon the projection, these values may be in meters or decimal degrees.
		/// </summary>
		public RectangleD ToRectangleD(Position[] positions)
		{
			int count = positions.Length;
			if (count == 0)
			{
				return RectangleD.Empty;
			}

			var coords = new ProjectedCoordinate[count];
			coords[0] = ToProjectedCoordinate(positions[0]);
			double left = coords[0].EastingValue;
			double right = left;
			double bottom = coords[0].NorthingValue;
			double top = bottom;

			// The else if is enough because left never exceeds right: a value below left cannot
			// also be above right. The same holds for bottom and top here and in both ToRectangleF
			// loops.
			for (int i = 1; i < count; i++)
			{
				coords[i] = ToProjectedCoordinate(positions[i]);
				if (coords[i].EastingValue < left)
				{
					left = coords[i].EastingValue;
				}
				else if (coords[i].EastingValue > right)
				{
					right = coords[i].EastingValue;
				}

				if (coords[i].NorthingValue < bottom)
				{
					bottom = coords[i].NorthingValue;
				}
				else if (coords[i].NorthingValue > top)
				{
					top = coords[i].NorthingValue;
				}
			}

			return RectangleD.FromLTRB(left, bottom, right, top);
		}

		/// <summary>
		/// Derives a bounding rectangle from the x and y values of an array of positions. Depending upon 
		/// the projection, these values may be in meters or decimal degrees.
		/// </summary>
		public RectangleF ToRectangleF(params Position[] positions)
		{
			int count = positions.Length;
			if (count == 0)
			{
				return RectangleF.Empty;
			}

			PointF tmp = ToPointF(positions[0]);
			float left = tmp.X;
			float right = left;
			float bottom = tmp.Y;
			float top = bottom;

			for (int i = 1; i < count; i++)
			{
				tmp = ToPointF(positions[i]);
				if (tmp.X < left)
				{
					left = tmp.X;
				}
				else if (tmp.X > right)
				{
					right = tmp.X;
				}

				if (tmp.Y < bottom)
				{
					bottom = tmp.Y;
				}
				else if (tmp.Y > top)
				{
					top = tmp.Y;
				}
			}

			// Y values come from ToPointF and are negated, so the smallest Y, passed as the top,
			// is the northernmost point.
			return RectangleF.FromLTRB(left, bottom, right, top);
		}

		public RectangleF ToRectangleF(GeographicRectangle rectangle)
		{
			return ToRectangleF(rectangle.ToArray());
		}

		/// <summary>
		/// Derives a bounding rectangle from the x and y values of an array of positions. Depending upon 
		/// the projection, these values may be in meters or decimal degrees.
		/// </summary>
		public RectangleF ToRectangleF(IList<Position> positions)
		{
			int count = positions.Count;
			if (count == 0)
			{
				return RectangleF.Empty;
			}

			PointF temp = ToPointF(positions[0]);
			float left = temp.X;
			float right = left;
			float bottom = temp.Y;
			float top = bottom;

			for (int i = 1; i < count; i++)
			{
				temp = ToPointF(positions[i]);
				if (temp.X < left)
				{
					left = temp.X;
				}
				else if (temp.X > right)
				{
					right = temp.X;
				}

				if (temp.Y < bottom)
				{
					bottom = temp.Y;
				}
				else if (temp.Y > top)
				{
					top = temp.Y;
				}
			}
			return RectangleF.FromLTRB(left, bottom, right, top);
		}

		public override string ToString()
		{
			return _name;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Writes every base parameter as a child of one projection element, with the concrete
			// type's full name as an attribute, then lets OnWriteXml add its children before the
			// element is closed.
			writer.WriteStartElement("torvelin", "projection", "http://www.gml-schemas.example/gml");
			writer.WriteAttributeString("torvelin", "type", "http://www.gml-schemas.example/gml", GetType().FullName);
			writer.WriteElementString("torvelin", Xml.NameElement, "http://www.gml-schemas.example/gml", _name);

			writer.WriteStartElement("torvelin", Xml.TransverseLatitudeElement, "http://www.gml-schemas.example/gml");
			_referenceParallel.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.FirstStandardParallelElement, "http://www.gml-schemas.example/gml");
			_firstStandardParallel.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.SecondStandardParallelElement, "http://www.gml-schemas.example/gml");
			_secondStandardParallel.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.CenterLatitudeElement, "http://www.gml-schemas.example/gml");
			_centerLatitude.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.CenterLongtudeElement, "http://www.gml-schemas.example/gml");
			_centerLongitude.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.FalseEastingElement, "http://www.gml-schemas.example/gml");
			_falseEasting.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.FalseNorthingElement, "http://www.gml-schemas.example/gml");
			_falseNorthing.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.ScaleElement, "http://www.gml-schemas.example/gml");
			// G15 with the invariant culture writes text that ReadElementContentAsDouble parses
			// the same way whatever the current culture.
			writer.WriteString(_scale.ToString("G15", CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.AzimuthElement, "http://www.gml-schemas.example/gml");
			writer.WriteString(_azimuth.ToString("G15", CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.EllipsoidEPSGNumberElement, "http://www.gml-schemas.example/gml");
			writer.WriteString(_ellipsoid.EPSGNumber.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("torvelin", Xml.AllowOverangeElement, "http://www.gml-schemas.example/gml");
			writer.WriteString(_allowOverrange.ToString());
			writer.WriteEndElement();

			OnWriteXml(writer);
			writer.WriteEndElement();
		}

		public bool AllowOverrange
		{
			get { return _allowOverrange; }
		}

		public abstract ProjectionBaseType BaseType { get; }

		protected double AzimuthalAlpha
		{
			get { return _azimuth; }
		}

		protected Latitude CenterLatitude
		{
			get { return _centerLatitude; }
		}

		protected Longitude CenterLongitude
		{
			get { return _centerLongitude; }
		}

		public static Projection Default
		{
			get
			{
				// Created on first read and replaceable through the setter; assigning null makes
				// the next read build a new MercatorGeneric.
				if (_Default == null)
				{
					_Default = new MercatorGeneric();
					_Default.SetTitle("MercatorGeneric");
				}
				return _Default;
			}
			set { _Default = value; }
		}

		public static Projection DefaultEquidistant
		{
			get
			{
				// Kept in its own field, apart from Default, so each property returns and replaces
				// only its own instance.
				if (_DefaultEquidistant == null)
				{
					_DefaultEquidistant = new EquidistantCylindrical();
					_DefaultEquidistant.SetTitle("Plate Caree");
				}
				return _DefaultEquidistant;
			}
			set { _DefaultEquidistant = value; }
		}

		private DistanceUnit DrawingUnit
		{
			get { return _DrawingUnit; }
			// Sets DrawingScalar to the length of one metre in the new unit and
			// InverseDrawingScalar to its reciprocal; Meters gives 1 for both.
			set
			{
				_DrawingUnit = value;
				var one = new Distance(1, DistanceUnit.Meters);
				DrawingScalar = (float)(one.ToUnitType(DrawingUnit)).Value;
				InverseDrawingScalar = 1/DrawingScalar;
			}
		}

		public virtual Ellipsoid Ellipsoid
		{
			// Falls back to Ellipsoid.Default when no ellipsoid is stored. IsEllipse reads through
			// this property, while Initialize reads the field.
			get
			{
				if (_ellipsoid != null)
				{
					return _ellipsoid;
				}
				return Ellipsoid.Default;
			}
		}

		protected Distance FalseEasting
		{
			get { return _falseEasting; }
		}

		protected Distance FalseNorthing
		{
			get { return _falseNorthing; }
		}

		protected Latitude FirstStandardParallel
		{
			get { return _firstStandardParallel; }
		}

		public GeographicRectangle GridExtent
		{
			get
			{
				// Reading MaximumProjectedExtent is done for its side effect: when it has to
				// compute the extent it calls SetMaximumProjectedExtent, which fills _gridExtent.
				// If OverrideMaximumProjectedExtent supplied the extent, the grid extent can stay
				// empty.
				if (_gridExtent.IsEmpty)
				{
					RectangleF temp = MaximumProjectedExtent;
				}
				return _gridExtent;
			}
		}

		protected bool IsDefaultHandlingEnabled
		{
			get { return _isDefaultHandlingEnabled; }
		}

		public bool IsEllipse
		{
			get { return (Ellipsoid.EccentricitySquared > 0); }
		}

		public bool IsReversable
		{
			get { return (Deproject != null); }
		}

		public RectangleF MaximumProjectedExtent
		{
			get
			{
				// Computed on first read from the centre and Suitability. For world-suited or
				// unclassified projections the range reaches 90 degrees past the equator on the
				// far side and 90 past the centre on its own side: centre latitude 30 gives -90 to
				// 120. Otherwise it is the centre plus and minus 90. Longitude is the centre plus
				// and minus 180 in both cases.
				if (_maximumProjectedExtent.IsEmpty && _maximumProjectedExtent.X == 0 && _maximumProjectedExtent.Y == 0)
				{
					double latMin, latMax, lonMin, lonMax;
					const double hRangeLat = 90;
					const double hRangeLon = 180;
					ProjectionSuitability mask = ProjectionSuitability.World;
					if ((Suitability & mask) != 0 || Suitability == 0)
					{
						latMax = 0 + (_centerLatitude.DecimalDegrees < 0 ? 0 : _centerLatitude.DecimalDegrees) + hRangeLat;
						lonMax = _centerLongitude.DecimalDegrees + hRangeLon;
						latMin = 0 + (_centerLatitude.DecimalDegrees > 0 ? 0 : _centerLatitude.DecimalDegrees) - hRangeLat;
						lonMin = _centerLongitude.DecimalDegrees - hRangeLon;
					}
					else
					{
						latMax = _centerLatitude.DecimalDegrees + hRangeLat;
						lonMax = _centerLongitude.DecimalDegrees + hRangeLon;
						latMin = _centerLatitude.DecimalDegrees - hRangeLat;
						lonMin = _centerLongitude.DecimalDegrees - hRangeLon;
					}
					SetMaximumProjectedExtent(latMin, latMax, lonMin, lonMax);
				}
				return _maximumProjectedExtent;
			}
		}

		protected ProjectionAspect Mode
		{
			get { return _mode; }
		}

		public string Name
		{
			get { return _name; }
		}

		public static Projection NoOpProjection
		{
			get
			{
				// A shared identity projection. With default handling off, positions reach Project
				// unchanged in radians and leave through ToDegrees.
				if (_NoOp == null)
				{
					_NoOp = new NullProjection();
					_NoOp.SetTitle("No Operation Projection");
				}
				return _NoOp;
			}
		}

		public Position ProjectionCenter
		{
			get { return _projectionCenter; }
		}

		protected Latitude ReferenceParallel
		{
			get { return _referenceParallel; }
		}

		protected double ScaleAtOrigin
		{
			get { return _scale; }
		}

		protected Latitude SecondStandardParallel
		{
			get { return _secondStandardParallel; }
		}

		public abstract ProjectionConformity Conformity { get; }

		public abstract ProjectionSuitability Suitability { get; }

		/// <summary>
		/// Local element names shared by ReadXml and WriteXml, so changing one alters both the
		/// written format and what existing documents match.
		/// </summary>
		public static class Xml
		{
			public const string AllowOverangeElement = "allowOverrange";

			public const string AzimuthElement = "azimuth";

			public const string CenterLatitudeElement = "centerLatitude";

			public const string CenterLongtudeElement = "centerLongitude";

			public const string EllipsoidEPSGNumberElement = "ellipsoidEpsgNumber";

			public const string FalseEastingElement = "falseEasting";

			public const string FalseNorthingElement = "falseNorthing";

			public const string FirstStandardParallelElement = "firstStandardParallel";

			public const string NameElement = "name";

			public const string ProjectionElement = "projection";

			public const string ProjectionTypeAttribute = "type";

			public const string ScaleElement = "scale";

			public const string SecondStandardParallelElement = "secondStandardParallel";

			public const string TransverseLatitudeElement = "transverseLatitude";
		}

		/// <summary>
		/// Identity projection over WGS 1984 with empty parameters, and its scale of 0 is stored as
		/// 1. The Meters drawing unit makes both drawing scalars 1. Disabling default handling
		/// skips pole clamping, lam0, the false origin and ellipsoid scaling.
		/// </summary>
		private class NullProjection : Projection
		{
			public NullProjection() : base(Latitude.Empty, Latitude.Empty, Latitude.Empty, Latitude.Empty, Longitude.Empty,
										   Distance.Empty, Distance.Empty, 0, 0, Ellipsoid.Wgs1984)
			{
				DrawingUnit = DistanceUnit.Meters;
				SetIsDefaultHandlingEnabled(false);
				Project = ProjectAll;
				Deproject = DeprojectAll;
			}

			private PointD DeprojectAll(PointD xy)
			{
				return xy;
			}

			private PointD ProjectAll(PointD lp)
			{
				return lp;
			}

			public override ProjectionBaseType BaseType
			{
				get { return ProjectionBaseType.Undefined; }
			}

			public override ProjectionConformity Conformity
			{
				get { return ProjectionConformity.Undefined; }
			}

			public override ProjectionSuitability Suitability
			{
				get { return ProjectionSuitability.Undefined; }
			}
		}
	}
}
