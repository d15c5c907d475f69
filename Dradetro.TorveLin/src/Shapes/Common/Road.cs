/*
 * Draws a road as a line whose look follows its comma-separated name. Setting Text runs
 * OnTextChanged, which classifies each name with GetRoadType against four shared keyword lists and
 * updates RoadType; that setter picks the line style through OnRoadTypeChanged, and the Text
 * setter also flags the path for rebuilding. CalculateGraphicsPath then classifies the names again
 * and places a shield marker for each interstate, turnpike or highway name around the middle
 * vertices. When any shield is placed, painting switches to PaintWithShields. When names are
 * combined, an interstate or turnpike name outranks a highway, and a highway outranks a street.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
using Brush = System.Drawing.Brush;
using Pen = System.Drawing.Pen;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <seealso class="GeographicObject" />
    /// <seealso class="ILabeledGeographicObject" />
    /// <seealso cref="Line" />
    public class Road : Line, ILabeledGeographicObject
    {
        #region Private Fields

        /// <summary>
        /// The keyword lists are static and returned live by public properties, so an added entry
        /// changes classification for every Road.
        /// </summary>
        private static List<String> _HighwayKeywords;
        private static List<String> _InterstateKeywords;
        /// <summary>
        /// Current classification; changing it through the property updates StyleLine, and it also
        /// decides ZOrder.
        /// </summary>
        private RoadType _RoadType;
        /// <summary>
        /// Number of shields placed by the last CalculateGraphicsPath; the loops over _Shields use
        /// it as their bound.
        /// </summary>
        private Int32 _ShieldCount;
        /// <summary>
        /// Null until CalculateGraphicsPath handles non-empty text, and set back to null when the
        /// text is empty.
        /// </summary>
        private List<LabeledMarker> _Shields;
        private static List<String> _StreetKeywords;
        private String _Text;
        private static List<String> _TurnpikeKeywords;

        #endregion

        #region Constructors

        /// <summary>
        /// Fills the lists in the order GetRoadType checks them. Matching is a case-insensitive
        /// substring search, so a leading or trailing space requires a space at that spot in the
        /// name, while bare entries such as "St" or "Av" match inside any word. "Expressway" sits
        /// in both the interstate and highway lists and is always read as interstate, because that
        /// list is checked first.
        /// </summary>
        static Road()
        {
            _InterstateKeywords = new List<String>();
            _InterstateKeywords.Add("I-");
            _InterstateKeywords.Add("I - ");
            _InterstateKeywords.Add("Frwy");
            _InterstateKeywords.Add("Expressway");
            _InterstateKeywords.Add("Interstate ");

            _TurnpikeKeywords = new List<String>();
            _TurnpikeKeywords.Add("toll");
            _TurnpikeKeywords.Add("turnpike");
            _TurnpikeKeywords.Add("Tpke");
            _TurnpikeKeywords.Add("pike ");

            _HighwayKeywords = new List<String>();
            _HighwayKeywords.Add("Rural ");
            _HighwayKeywords.Add(" Hwy");
            _HighwayKeywords.Add(" Highway");
            _HighwayKeywords.Add(" Byp");
            _HighwayKeywords.Add(" Bypass");
            _HighwayKeywords.Add(" Bltwy");
            _HighwayKeywords.Add(" Beltway");
            _HighwayKeywords.Add("Exwy");
            _HighwayKeywords.Add("Expressway");
            _HighwayKeywords.Add("Loop");
            _HighwayKeywords.Add("State ");
            _HighwayKeywords.Add("County ");
            _HighwayKeywords.Add("United States ");
            _HighwayKeywords.Add("US ");
            _HighwayKeywords.Add("U.S. ");

            _StreetKeywords = new List<String>();
            _StreetKeywords.Add(" Rd");
            _StreetKeywords.Add(" Road");
            _StreetKeywords.Add("Av");
            _StreetKeywords.Add("St");
            _StreetKeywords.Add("Nd");
            _StreetKeywords.Add("Rd");
            _StreetKeywords.Add("Th");
            _StreetKeywords.Add("Ave");
            _StreetKeywords.Add(" Avenue");
            _StreetKeywords.Add(" Ln");
            _StreetKeywords.Add(" La");
            _StreetKeywords.Add(" Lane");
            _StreetKeywords.Add(" Blvd");
            _StreetKeywords.Add(" Boulevard");
            _StreetKeywords.Add(" Ct");
            _StreetKeywords.Add(" Court");
            _StreetKeywords.Add(" St");
            _StreetKeywords.Add(" Street");
            _StreetKeywords.Add(" Cir");
            _StreetKeywords.Add(" Circle");
            _StreetKeywords.Add(" Dr");
            _StreetKeywords.Add(" Drive");
            _StreetKeywords.Add(" Pl");
            _StreetKeywords.Add(" Place");
            _StreetKeywords.Add(" Ridge");
            _StreetKeywords.Add(" Pk");
            _StreetKeywords.Add(" Trl");
            _StreetKeywords.Add(" Trail");
            _StreetKeywords.Add(" Pky");
            _StreetKeywords.Add(" Parkway");
            _StreetKeywords.Add(" Wy");
            _StreetKeywords.Add(" Way");
            _StreetKeywords.Add(" Pke");
            _StreetKeywords.Add(" Pkwy");
            _StreetKeywords.Add(" Parkway");
        }

        public Road(Projection projection, IEnumerable<Position> positions)
            : base(projection, Styles.Road, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Road"></see> class.
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="positions"> </param>
        public Road(Projection projection, List<Position> positions)
            : base(projection, Styles.Road, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Road"></see> class.
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="reader"> </param>
        public Road(Projection projection, XmlReader reader)
            : base(projection, Styles.Road, Percent.Zero, reader)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Road"></see> class.
        /// </summary>
        /// <param name="projection"></param>
        /// <param name="positions"> </param>
        public Road(Projection projection, params Position[] positions)
            : base(projection, Styles.Road, Percent.Zero, positions)
        {
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised by OnTextChanged once the new text is non-null and the road type has been
        /// updated.
        /// </summary>
        public event EventHandler TextChanged;

        #endregion

        #region Public Properties

        public static List<String> HighwayKeywords
        {
            get { return _HighwayKeywords; }
        }

        public static List<String> InterstateKeywords
        {
            get { return _InterstateKeywords; }
        }

        public RoadType RoadType
        {
            get { return _RoadType; }
            set
            {
                // Because of this check, assigning the same type does not apply the style again.
                if (!_RoadType.Equals(value))
                {
                    _RoadType = value;
                    OnRoadTypeChanged();
                }
            }
        }

        public List<LabeledMarker> Shields
        {
            get { return _Shields; }
        }

        public static List<String> StreetKeywords
        {
            get { return _StreetKeywords; }
        }

        public String Text
        {
            get { return _Text; }
            set
            {
                // A null current text always takes the assignment, even when the new value is also
                // null. OnTextChanged runs first, so RoadType and the style are updated before the
                // path is flagged for rebuilding.
                if (_Text == null || !_Text.Equals(value))
                {
                    _Text = value;
                    OnTextChanged();
                    IsGraphicsPathNeeded = true;
                }
            }
        }

        public static List<String> TurnpikeKeywords
        {
            get { return _TurnpikeKeywords; }
        }

        /// <summary>
        /// Turnpikes get the highest value, then interstates, then highways; every other type gets
        /// 1000.
        /// </summary>
        public override Int32 ZOrder
        {
            get
            {
                switch (_RoadType)
                {
                    case RoadType.Interstate:
                        return 1200;
                    case RoadType.Turnpike:
                        return 1300;
                    case RoadType.Highway:
                        return 1100;
                    default:
                        return 1000;
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds the base line path, then rebuilds the shields from the text. Text that is empty
        /// or only whitespace is set to null, all shields are dropped, and plain painting is
        /// restored.
        /// </summary>
        protected override GraphicsPath CalculateGraphicsPath()
        {
            var result = base.CalculateGraphicsPath();
            if (_Text == null || _Text.Trim().Length == 0)
            {
                _Text = null;
                if (_Shields != null)
                {
                    _Shields.Clear();
                    _Shields = null;
                    _ShieldCount = 0;
                }
                PaintMethod = PaintExistingPath;
                return result;
            }

            var names = _Text.Split(',');
            if (_Shields != null) _Shields.Clear();
            // The start vertex centres the run of shields on the middle vertex: with 10 vertices
            // and 2 names, j = 5 - 1 = 4. Convert.ToInt32 rounds halves to even, so 6 vertices and
            // 7 names give -0.5 and j = 0.
            var j = Convert.ToInt32(Count*0.5f - names.Length*0.5f);
            var count = Count;
            // Shields are placed only on lines of at least five vertices with a start index above
            // zero; otherwise the loop only classifies the names.
            var flag = count >= 5 && j > 0;
            var rectangle = RectangleF.Empty;
            LabeledMarker marker = null;

            var roadType = RoadType.Unknown;

            for (int a = names.Length, i = 0; i < a; i++)
            {
                String current_name = names[i];

                // Stops once the index passes the last vertex; names after that get neither a
                // shield nor a say in the line style.
                if (j > count - 1) break; // No point to continue...

                if (flag)
                {
                    marker = new HighwayShield(Projection, current_name, this[j]);
                    // Slides the new shield forward one vertex at a time while it overlaps the
                    // previous shield. Only the most recent extent is compared, and running off
                    // the end abandons this name and all remaining ones.
                    while (true)
                    {
                        if (rectangle.IsEmpty) break;
                        if (!marker.ProjectedExtent.IntersectsWith(rectangle)) break;
                        ++j;
                        if (j > count - 1) break;
                        marker.Location = this[j];
                    }
                    if (j > count - 1) break;
                    rectangle = marker.ProjectedExtent;
                }

                // Created on the first pass, before classification, even if no shield ends up
                // being added.
                if (_Shields == null) _Shields = new List<LabeledMarker>(16); // Reasonable estimate

                var type = GetRoadType(current_name);

                // Street and unknown names match no case, so they add no shield and do not advance
                // j. When flag is false, continue skips adding the marker but the road type is
                // still recorded.
                switch (type)
                {
                    case RoadType.Interstate:
                        roadType = RoadType.Interstate;
                        if (!flag) continue;
                        marker.Style = Styles.InterstateShield;
                        marker.TextStyle = Styles.InterstateText;
                        _Shields.Add(marker);
                        j++;
                        break;

                    case RoadType.Turnpike:
                        roadType = RoadType.Turnpike;
                        if (!flag) continue;
                        marker.Style = Styles.InterstateShield;
                        marker.TextStyle = Styles.InterstateText;
                        _Shields.Add(marker);
                        j++;
                        break;

                    case RoadType.Highway:
                        // A highway name never downgrades an interstate or turnpike already seen;
                        // between interstate and turnpike, the later name wins.
                        if (roadType != RoadType.Interstate && roadType != RoadType.Turnpike)
                            roadType = RoadType.Highway;
                        if (!flag) continue;
                        marker.Style = Styles.HighwayShield;
                        marker.TextStyle = Styles.HighwayText;
                        _Shields.Add(marker);
                        j++;
                        break;
                }
            }

            // Street and unknown both end up with the plain road style here.
            switch (roadType)
            {
                case RoadType.Interstate:
                    StyleLine = Styles.Interstate;
                    break;

                case RoadType.Turnpike:
                    StyleLine = Styles.Turnpike;
                    break;

                case RoadType.Highway:
                    StyleLine = Styles.Highway;
                    break;

                default:
                    StyleLine = Styles.Road;
                    break;
            }

            _Shields.TrimExcess();
            _ShieldCount = _Shields.Count;

            // PaintMethod changes only when at least one shield was placed.
            if (_ShieldCount != 0) PaintMethod = PaintWithShields;

            return result;
        }

        /// <summary>
        /// Whether the road paints depends only on Visible; the context is not inspected.
        /// </summary>
        public override Boolean CanPaint(GraphicsContext context)
        {
            return Visible;
        }

        /// <summary>
        /// Checks the interstate, turnpike, highway and street keywords in that order and returns
        /// at the first hit, so precedence follows list order, not position in the name. For
        /// example, "Pike Rd" matches the turnpike entry "pike " before the street entry " Rd" is
        /// tried, while "Main St" misses the first three lists and becomes Street through "St".
        /// </summary>
        protected RoadType GetRoadType(String name)
        {
            for (var i = 0; i < _InterstateKeywords.Count; i++)
                if (name.IndexOf(_InterstateKeywords[i], StringComparison.InvariantCultureIgnoreCase) != -1)
                    return RoadType.Interstate;

            for (var i = 0; i < _TurnpikeKeywords.Count; i++)
                if (name.IndexOf(_TurnpikeKeywords[i], StringComparison.InvariantCultureIgnoreCase) != -1)
                    return RoadType.Turnpike;

            for (var i = 0; i < _HighwayKeywords.Count; i++)
                if (name.IndexOf(_HighwayKeywords[i], StringComparison.InvariantCultureIgnoreCase) != -1)
                    return RoadType.Highway;

            for (var i = 0; i < _StreetKeywords.Count; i++)
                if (name.IndexOf(_StreetKeywords[i], StringComparison.InvariantCultureIgnoreCase) != -1)
                    return RoadType.Street;

            return RoadType.Unknown;
        }

        /// <summary>
        /// The base handles the line itself; the new projection is then passed to each placed
        /// shield so the markers and the line share one projection.
        /// </summary>
        protected override void OnProjectionChanged(Projection previous, Projection current)
        {
            base.OnProjectionChanged(previous, current);

            for (var i = 0; i < _ShieldCount; i++)
                _Shields[i].Projection = current;
        }

        /// <summary>
        /// Applies the line style that matches the current road type.
        /// </summary>
        protected virtual void OnRoadTypeChanged()
        {
            // Unknown has no case, so the current StyleLine is kept.
            switch (_RoadType)
            {
                case RoadType.Interstate:
                    StyleLine = Styles.Interstate;
                    break;

                case RoadType.Turnpike:
                    StyleLine = Styles.Turnpike;
                    break;

                case RoadType.Highway:
                    StyleLine = Styles.Highway;
                    break;

                case RoadType.Street:
                    StyleLine = Styles.Road;
                    break;
            }
        }

        /// <summary>
        /// Fires the TextChanged event.
        /// </summary>
        protected virtual void OnTextChanged()
        {
            // Null text does nothing here, so no event fires. Over all names, an interstate or
            // turnpike overrides whatever came before, a highway overrides only street or unknown,
            // and a street overrides only unknown. For example, "Main St, US 1" ends as Highway,
            // because " US 1" contains "US ".
            if (_Text != null)
            {
                var names = _Text.Split(',');
                RoadType roadType = RoadType.Unknown;

                for (int i = 0; i < names.Length; i++)
                {
                    String current_name = names[i];
                    RoadType type = GetRoadType(current_name);

                    switch (type)
                    {
                        case RoadType.Interstate:
                            roadType = RoadType.Interstate;
                            break;

                        case RoadType.Turnpike:
                            roadType = RoadType.Turnpike;
                            break;

                        case RoadType.Highway:
                            if (roadType != RoadType.Interstate && roadType != RoadType.Turnpike)
                                roadType = RoadType.Highway;
                            break;

                        case RoadType.Street:
                            if (roadType != RoadType.Interstate && roadType != RoadType.Turnpike && roadType != RoadType.Highway)
                                roadType = RoadType.Street;
                            break;
                    }
                }
                // Goes through the property, so OnRoadTypeChanged restyles the line only when the
                // type differs.
                RoadType = roadType;
                if (TextChanged != null) TextChanged(this, EventArgs.Empty);
            }
        }

        private void PaintWithShields(GraphicsContext context)
        {
            // Draws the line first and then each shield, so the shields appear over the line; both
            // happen while GraphicsPathSyncRoot is held.
            lock (GraphicsPathSyncRoot)
            {
                StyleLine.InvokePaint(context, GraphicsPath);
                for (var i = 0; i < _ShieldCount; i++)
                    _Shields[i].InvokePaint(context);
            }
        }

        #endregion

        #region Public Methods

        public override void Search(String text, Boolean exactMatch, List<GeographicObject> results)
        {
            // Exact matching compares the whole text case-sensitively; otherwise both strings are
            // lowercased under the invariant culture and tested as a substring. A road with no
            // text never matches.
            if (_Text != null)
            {
                if (exactMatch)
                {
                    if (text.Equals(_Text))
                    {
                        if (results == null) results = new List<GeographicObject>();
                        results.Add(this);
                    }
                }
                else if (_Text.ToLower(CultureInfo.InvariantCulture).IndexOf(text.ToLower(CultureInfo.InvariantCulture)) != -1)
                {
                    if (results == null) results = new List<GeographicObject>();
                    results.Add(this);
                }
            }
        }

        public override String ToString()
        {
            if (_Text != null) return _Text;
            return base.ToString();
        }

        /// <summary>
        /// Writes a road element around a GML featureMember that holds an optional name, an
        /// optional boundedBy extent when IsExtentSerialized is set, and a LineString of positions;
        /// the two final end calls close featureMember and then road.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(TorveLinXmlPrefix, "road", TorveLinXmlNamespace);
            writer.WriteStartElement(GmlXmlPrefix, "featureMember", GmlXmlNamespace);
            if (_Text != null)
            {
                writer.WriteStartElement(GmlXmlPrefix, "name", GmlXmlNamespace);
                writer.WriteString(_Text);
                writer.WriteEndElement();
            }
            if (IsExtentSerialized)
            {
                writer.WriteStartElement(GmlXmlPrefix, "boundedBy", GmlXmlNamespace);
                Extent.GeographicRectangle.WriteXml(writer);
                writer.WriteEndElement();
            }

            writer.WriteStartElement(GmlXmlPrefix, "LineString", GmlXmlNamespace);
            WriteXmlPositionList(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion

        #region ILabeledGeographicObject Implementations

        /// <summary>
        /// The interface setter goes through Text, so classification, the event and the path flag
        /// all run.
        /// </summary>
        String ILabeledGeographicObject.Text
        {
            get { return _Text; }
            set { Text = value; }
        }

        GraphicsPath ILabeledGeographicObject.TextGraphicsPath
        {
            get { return null; }
        }

        /// <summary>
        /// Text style can't be set through the interface: the getter gives null and the setter
        /// throws NotSupportedException.
        /// </summary>
        TextStyle ILabeledGeographicObject.TextStyle
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        #endregion
    }
}
