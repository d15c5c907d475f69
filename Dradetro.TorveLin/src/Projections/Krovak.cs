using System;
using System.Xml;
using System.Linq;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Projections
{
  /// <summary>
  /// Projects center longitude/latitude and standard parallels to Krovak Oblique Conic Conformal.
  /// </summary>
  public sealed class Krovak : Projection
  {
    /// <summary>
    /// Shared instance built from the parameterless defaults: Bessel 1841 ellipsoid, scale 0.9999
    /// and Czech axis orientation.
    /// </summary>
    public static readonly Krovak DefaultKrovak = new Krovak();

    bool czech;
    Gauss en;
    Trans en2;
    double kRF;
    double n;


    /// <summary>
    /// Initializes an instance of a Krovak projection.
    /// </summary>
    public Krovak()
      : this(new Latitude(49.5), new Longitude(42.5), new Latitude(78.5), new Latitude(30.28813972222222), Distance.Empty, Distance.Empty, 0.9999, Ellipsoid.Bessel1841, true)
    {
    }


    /// <summary>
    /// Initializes an instance of a Krovak projection with the given standard
    /// parallel, central meridian, false easting, false northing, datum and scale.
    /// </summary>
    /// <param name="standardParallel">The latitude of the standard parallel.</param>
    /// <param name="centerLongitude">The longitude of the central meridian.</param>
    /// <param name="falseEasting">The false easting.</param>
    /// <param name="falseNorthing">The false northing.</param>
    /// <param name="scale">The scale factor.</param>
    /// <param name="alpha">The alpha value of the projection.</param>
    /// <param name="ellipsoid">The ellipsoid model defining the shape of the Earth.</param>
    public Krovak(Latitude standardParallel, Longitude centerLongitude, Distance falseEasting, Distance falseNorthing, double scale, double alpha, Ellipsoid ellipsoid)
      : this(Latitude.Empty, centerLongitude, standardParallel, new Latitude(alpha), falseEasting, falseNorthing, scale, ellipsoid, true)
    {
    }


    /// <summary>
    /// Initializes an instance of a Krovak projection with the given center latitude/longitude,
    /// standard parallels, false easting, false northing, datum and scale settings.
    /// </summary>
    /// <param name="centerLongitude">The longitude of the central meridian.</param>
    /// <param name="standardParallel">The latitude of the standard parallel.</param>
    /// <param name="centerLatitude">The latitude of the center of projection.</param>
    /// <param name="azimuth">The azimuth angle.</param>
    /// <param name="falseEasting">The false easting.</param>
    /// <param name="falseNorthing">The false northing.</param>
    /// <param name="scale">The scale factor.</param>
    /// <param name="ellipsoid">The ellipsoid model defining the shape of the Earth.</param>
    /// <param name="czech">true if the grid has the Czech Republic knick; otherwise, false.</param>
    public Krovak(Latitude centerLatitude, Longitude centerLongitude, Latitude standardParallel, Latitude azimuth, Distance falseEasting, Distance falseNorthing, double scale, Ellipsoid ellipsoid, bool czech)
      : base(azimuth, standardParallel, Latitude.Empty, centerLatitude, centerLongitude, falseEasting, falseNorthing, scale, 0.0, ellipsoid, false)
    {
      this.czech = czech;
      Initialize();
    }

    /// <summary>
    /// Inverse of ProjectAll. It undoes the forward steps in reverse order.
    /// </summary>
    PointD DeprojectAll(PointD xy)
    {
      PointD lp = PointD.Empty;
      if (czech)
      {
        double x = xy.X;
        xy.X = -xy.Y;
        xy.Y = -x;
      }
      double rho = ProjectorMath.Hypotenuse(xy.X, xy.Y);
      // kRF carries a 1/n factor, so it is negative whenever n is. Negating rho keeps kRF / rho
      // positive; Math.Pow with a negative base and a fractional exponent returns NaN.
      if (n < 0.0)
        rho = -rho;
      // In the non-Czech forward output, X = u·sin(lam) and −Y = u·cos(lam), so this recovers lam
      // = n·Lam.
      double theta = ProjectorMath.SafeAtan2(xy.X, -xy.Y);
      // Solves u = kRF / tan(phi/2 + pi/4)^n for phi.
      lp.Phi = 2.0 * Math.Atan(Math.Pow(kRF / rho, 1.0 / n)) - HALFPI;
      lp.Lam = theta / n;
      // The forward direction applies Gauss and then Translate, so Translate is inverted first.
      return ProjectorMath.GaussInverse(ProjectorMath.TranslateInverse(lp, en2), en);
    }
    protected override void Initialize()
    {
      base.Initialize();

      double g = 0.0, u = 0.0;
      // GaussInit also writes g through ref. kRF below needs g, so this call must come first.
      en = ProjectorMath.GaussInit(Ellipsoid.Eccentricity, phi0, ref u, ref g);
      en2 = ProjectorMath.TranslateInit(Math.PI + phit, 0.0);
      // Cone constant. kRF divides by n, so phi1 must not be zero.
      n = Math.Sin(phi1);
      kRF = ScaleAtOrigin * g * Math.Cos(phi1) * Math.Pow(Math.Tan(0.5 * phi1 + FORTPI), n) / n;

      // The delegates are bound only after en, en2, n and kRF have been computed.
      Project = new Projection.Forward(ProjectAll);
      Deproject = new Projection.Inverse(DeprojectAll);

      SetTitle("Krovak Oblique Conformal Conic");
    }
    protected override void OnReadXml(XmlReader reader)
    {
      // Only the czech element is read. Any other element is skipped so the reader still moves
      // past it.
      switch (reader.LocalName)
      {
        case XmlKrovak.CzechElement:
          // No re-initialization is needed here: czech is read on every projection call, and none
          // of the constants set in Initialize depend on it.
          czech = reader.ReadElementContentAsBoolean();
          break;
        default:
          reader.Skip();
          break;
      }
    }
    protected override void OnWriteXml(XmlWriter writer)
    {
      // Uses the same element-name constant that OnReadXml matches, so written settings read back.
      writer.WriteStartElement("torvelin", XmlKrovak.CzechElement, "http://www.projections.example/gml");
      writer.WriteValue(czech);
      writer.WriteEndElement();
    }
    PointD ProjectAll(PointD lp)
    {
      PointD xy = PointD.Empty;
      lp = ProjectorMath.Translate(ProjectorMath.Gauss(lp, en), en2);
      double u = kRF / Math.Pow(Math.Tan(0.5 * lp.Phi + FORTPI), n);
      double lam = n * lp.Lam;
      // The Czech branch rotates the axes of the default branch. DeprojectAll depends on exactly
      // this form to undo it.
      if (czech)
      {
        xy.X = u * Math.Cos(lam);
        xy.Y = -u * Math.Sin(lam);
        return xy;
      }
      xy.X = u * Math.Sin(lam);
      xy.Y = -u * Math.Cos(lam);
      return xy;
    }

    /// <summary>
    /// Gets the Krovak type of this projection.
    /// </summary>
    public override ProjectionBaseType BaseType
    {
      get { return ProjectionBaseType.FixedEarth; }
    }
    /// <summary>
    /// Gets the latitude of the center of projection.
    /// </summary>
    public Latitude CenterLatitudeKrovak
    {
      get { return CenterLatitude; }
    }
    /// <summary>
    /// Gets the longitude of the central meridian of projection.
    /// </summary>
    public Longitude CenterLongitudeKrovak
    {
      get { return CenterLongitude; }
    }
    public override ProjectionConformity Conformity
    {
      get { return ProjectionConformity.Undefined; }
    }
    /// <summary>
    /// Gets a value that indicates whether the projection has Czech Republic`s knick.
    /// </summary>
    public bool CzechGrid
    {
      get { return czech; }
    }
    /// <summary>
    /// Gets the false easting of the projection.
    /// </summary>
    public Distance FalseEastingKrovak
    {
      get { return FalseEasting; }
    }
    /// <summary>
    /// Gets the false northing of the projection.
    /// </summary>
    public Distance FalseNorthingKrovak
    {
      get { return FalseNorthing; }
    }
    public override ProjectionSuitability Suitability
    {
      get { return ProjectionSuitability.Undefined; }
    }

    /// <summary>
    /// Gets various xml element names of the <see cref="Krovak"/> projection.
    /// </summary>
    public static class XmlKrovak
    {
      /// <summary>
      /// An element for the Czech Republic's knick flag.
      /// </summary>
      public const string CzechElement = "czech";
    }
  }
}
