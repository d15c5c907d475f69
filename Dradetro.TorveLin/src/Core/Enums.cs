// The library's enumerations and small settings types. They were not shipped with the library;
// their members are the ones its own code names.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// The .NET framework the library is built for.
    /// </summary>
    public enum DotNetFrameworkID
    {
        DesktopFramework20,
        DesktopFramework30,
        DesktopFramework35
    }

    /// <summary>
    /// The kind of machine the library runs on.
    /// </summary>
    public enum HostPlatformID
    {
        Desktop,
        Mobile
    }

    /// <summary>
    /// How a map trades drawing quality against speed.
    /// </summary>
    public enum MapQuality
    {
        HighPerformance,
        Balanced,
        HighQuality
    }

    /// <summary>
    /// Which of responsiveness or loading speed the map favours.
    /// </summary>
    public enum PerformanceBias
    {
        Responsiveness,
        FastestLoading
    }

    /// <summary>
    /// The UTM latitude bands; Unknown is 0 and C to X are 1 to 20 (N, the first northern band, is 11).
    /// </summary>
    public enum ZoneLetter
    {
        Unknown = 0,
        C, D, E, F, G, H, J, K, L, M,
        N, P, Q, R, S, T, U, V, W, X
    }

    /// <summary>
    /// The letters of the 100 km grid squares of the military grid reference system, in grid order.
    /// </summary>
    public enum ColumnLetter
    {
        A, B, C, D, E, F, G, H, J, K, L, M, N, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    /// <summary>
    /// The row letters of the 100 km grid squares of the military grid reference system, in grid order.
    /// </summary>
    public enum RowLetter
    {
        A, B, C, D, E, F, G, H, J, K, L, M, N, P, Q, R, S, T, U, V
    }

    /// <summary>
    /// The precision of a military grid reference: the number of digits of easting and northing.
    /// </summary>
    public enum MetricGridResolution
    {
        GridZoneDesignator = 0,
        TenKilometers = 1,
        OneKilometer = 2,
        OneHundredMeters = 3,
        TenMeters = 4,
        OneMeter = 5
    }

    /// <summary>
    /// The lettering scheme of the military grid reference system.
    /// </summary>
    public enum GridOrientation
    {
        AA,
        AL
    }
}

namespace Dradetro.TorveLin.Licensing
{
    /// <summary>
    /// The editions a licence is granted for.
    /// </summary>
    [Flags]
    public enum PrireLinPlatform
    {
        None = 0,
        Desktop = 1,
        Mobile = 2,
        Enterprise = Desktop | Mobile
    }
}

namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// The surface a projection is developed on.
    /// </summary>
    public enum ProjectionBaseType
    {
        Undefined,
        Azimuthal,
        Conic,
        Cylindrical,
        PseudoCylindrical,
        FixedEarth
    }

    /// <summary>
    /// What a projection preserves.
    /// </summary>
    [Flags]
    public enum ProjectionConformity
    {
        Undefined = 0,
        Conformal = 1,
        EqualArea = 2,
        Equidistant = 4,
        TrueDirection = 8,
        Perspective = 16,
        StraigtRhumbs = 32
    }

    /// <summary>
    /// The extents a projection suits.
    /// </summary>
    [Flags]
    public enum ProjectionSuitability
    {
        Undefined = 0,
        World = 1,
        HemisphereOrPolar = 2,
        ContinentOrOcean = 4,
        RegionOrSea = 8,
        LargeArea = 16,
        MediumArea = 32
    }

    /// <summary>
    /// Where a projection is centred.
    /// </summary>
    public enum ProjectionAspect
    {
        Equatorial,
        NorthPolar,
        SouthPolar,
        Oblique
    }
}

namespace Dradetro.TorveLin.Drawing
{
    /// <summary>
    /// Why a graphics context is being painted.
    /// </summary>
    public enum PaintReason
    {
        None,
        PanUp,
        PanDown,
        PanLeft,
        PanRight,
        Print
    }

    /// <summary>
    /// The smoothing, text and interpolation settings applied to a <see cref="Graphics"/>.
    /// </summary>
    public sealed class GraphicsSettings : IEquatable<GraphicsSettings>
    {
        public static readonly GraphicsSettings HighPerformance = new GraphicsSettings(SmoothingMode.HighSpeed, TextRenderingHint.SystemDefault, InterpolationMode.NearestNeighbor, CompositingQuality.HighSpeed, PixelOffsetMode.HighSpeed);
        public static readonly GraphicsSettings Balanced = new GraphicsSettings(SmoothingMode.AntiAlias, TextRenderingHint.AntiAliasGridFit, InterpolationMode.Bilinear, CompositingQuality.HighSpeed, PixelOffsetMode.Default);
        public static readonly GraphicsSettings HighQuality = new GraphicsSettings(SmoothingMode.AntiAlias, TextRenderingHint.AntiAliasGridFit, InterpolationMode.HighQualityBicubic, CompositingQuality.HighQuality, PixelOffsetMode.HighQuality);

        private readonly SmoothingMode _smoothingMode;
        private readonly TextRenderingHint _textRenderingHint;
        private readonly InterpolationMode _interpolationMode;
        private readonly CompositingQuality _compositingQuality;
        private readonly PixelOffsetMode _pixelOffsetMode;

        public GraphicsSettings(SmoothingMode smoothingMode, TextRenderingHint textRenderingHint, InterpolationMode interpolationMode, CompositingQuality compositingQuality, PixelOffsetMode pixelOffsetMode)
        {
            _smoothingMode = smoothingMode;
            _textRenderingHint = textRenderingHint;
            _interpolationMode = interpolationMode;
            _compositingQuality = compositingQuality;
            _pixelOffsetMode = pixelOffsetMode;
        }

        public SmoothingMode SmoothingMode
        {
            get { return _smoothingMode; }
        }

        public TextRenderingHint TextRenderingHint
        {
            get { return _textRenderingHint; }
        }

        public InterpolationMode InterpolationMode
        {
            get { return _interpolationMode; }
        }

        public CompositingQuality CompositingQuality
        {
            get { return _compositingQuality; }
        }

        public PixelOffsetMode PixelOffsetMode
        {
            get { return _pixelOffsetMode; }
        }

        /// <summary>
        /// The gamma used to draw antialiased text (GDI+'s default).
        /// </summary>
        public int TextContrast
        {
            get { return 4; }
        }

        public void Apply(Graphics graphics)
        {
            graphics.SmoothingMode = _smoothingMode;
            graphics.TextRenderingHint = _textRenderingHint;
            graphics.InterpolationMode = _interpolationMode;
            graphics.CompositingQuality = _compositingQuality;
            graphics.PixelOffsetMode = _pixelOffsetMode;
        }

        public bool Equals(GraphicsSettings other)
        {
            return !ReferenceEquals(other, null) && _smoothingMode == other._smoothingMode && _textRenderingHint == other._textRenderingHint &&
                   _interpolationMode == other._interpolationMode && _compositingQuality == other._compositingQuality && _pixelOffsetMode == other._pixelOffsetMode;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GraphicsSettings);
        }

        public override int GetHashCode()
        {
            return (int)_smoothingMode ^ ((int)_interpolationMode << 4) ^ ((int)_compositingQuality << 8);
        }
    }
}

namespace Dradetro.TorveLin.Drawing.Styles
{
    /// <summary>
    /// Where a label is drawn with respect to its object.
    /// </summary>
    public enum LabelAlignment
    {
        Centroid,
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        ShrinkToFit
    }

    /// <summary>
    /// How precisely a label is placed.
    /// </summary>
    public enum LabelAlignmentPrecision
    {
        Low,
        Medium,
        High
    }
}

namespace Dradetro.TorveLin.Gis
{
    /// <summary>
    /// How the map chooses its zoom steps.
    /// </summary>
    public enum ZoomModes
    {
        Automatic,
        Fixed,
        FixedZoomLevel,
        Percent,
        PercentZoomLevel
    }

    /// <summary>
    /// What a mouse click on the map does.
    /// </summary>
    public enum MouseClickAction
    {
        None,
        Recenter,
        AddSelectionPoint
    }

    /// <summary>
    /// What a mouse double click on the map does.
    /// </summary>
    public enum MouseDoubleClickAction
    {
        None,
        Recenter,
        ZoomIn,
        ZoomOut,
        InteractiveZoomIn
    }

    /// <summary>
    /// What dragging with a mouse button on the map does.
    /// </summary>
    public enum MouseDragAction
    {
        None,
        Pan,
        DynamicPan,
        Select
    }

    /// <summary>
    /// What turning the mouse wheel over the map does.
    /// </summary>
    public enum MouseWheelAction
    {
        Zoom,
        PanNorthSouth,
        PanEastWest
    }
}

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// How a search shape has to meet an object for it to be found.
    /// </summary>
    public enum SearchMode
    {
        IsIntersecting,
        IsOverlapping,
        IsCompletelyContained
    }

    /// <summary>
    /// What an edge test favours.
    /// </summary>
    public enum BoundryTestBias
    {
        Speed,
        Accuracy
    }

    /// <summary>
    /// The class of a road.
    /// </summary>
    public enum RoadType
    {
        Unknown,
        Street,
        Highway,
        Turnpike,
        Interstate
    }
}

namespace Dradetro.TorveLin.Shapes.Decorations
{
    /// <summary>
    /// The shape a selection is drawn as.
    /// </summary>
    public enum SelectionShape
    {
        Point,
        Rectangle,
        Square,
        Circle,
        Ellipse,
        Polygon
    }

    /// <summary>
    /// The point a selection grows from.
    /// </summary>
    public enum SelectionOrigin
    {
        UpperLeft,
        Center
    }

    /// <summary>
    /// Where the compass takes its bearing from.
    /// </summary>
    public enum CompassBearingOrigin
    {
        CenterScreen,
        CenterCompass
    }
}
