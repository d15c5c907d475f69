/*
 * Reads geographic objects from a GML-style XML stream, one record at a time, with a forward-only
 * XmlReader. The constructor builds the reader and calls ReadHeader, which walks to the first
 * feature container and records any document-level boundedBy extent. It then calls BeginLoad. Each
 * ReadRecord call resets the per-record state and passes elements to OnReadXml until a geometry
 * object is complete. OnReadXml fills that state (current object, title, projected extent), reads
 * nested layers recursively, and resolves torvelin-prefixed elements to types through built-in
 * names, a static cache and a static event. Element names are compared by reference, which depends
 * on the reader sharing this class's name table.
 */
namespace Dradetro.TorveLin.Shapes.IO
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Security.Permissions;
    using System.Text;
    using System.Threading;
    using System.Xml;
    using Dradetro.TorveLin.Drawing;

    #endregion

    /// <summary>
    /// Reads a set of geographic objects from a Geography Markup Language
    /// (GML) file source as defined by the Open GIS Consortium (OGC).
    /// </summary>
    public class GmlFile : GeographicDataSource
    {
        #region Private Static Data Members

        /// <summary>
        /// Holds element names that the ResolveGeographicType event resolved to a type. It is
        /// static, so every GmlFile instance shares it, and a name that has been resolved is not
        /// sent to the event again.
        /// </summary>
        private static Dictionary<string, Type> _GeographicTypes = new Dictionary<string, Type>(64);
        /// <summary>
        /// Every reader made by CreateXmlReader uses this table, so names read from the XML are the
        /// same string instances as the constants below; that is what makes the
        /// Object.ReferenceEquals checks work.
        /// </summary>
        private static NameTable _NameTable = new NameTable();

        #endregion

         #region Protected Internal Constants
        /// <summary>
        /// The torvelin-prefixed entries are qualified names, matched against reader.Name; the
        /// others are local names, matched against reader.LocalName.
        /// </summary>
        internal static readonly string ElementAirport = _NameTable.Add("torvelin:airport");
        internal static readonly string ElementBackground = _NameTable.Add("torvelin:background");
        internal static readonly string ElementBoundedBy = _NameTable.Add("boundedBy");
        internal static readonly string ElementCity = _NameTable.Add("torvelin:city");
        internal static readonly string ElementCoordinates = _NameTable.Add("coordinates");
        internal static readonly string ElementCountry = _NameTable.Add("torvelin:country");
        internal static readonly string ElementCounty = _NameTable.Add("torvelin:county");
        internal static readonly string ElementDescription = _NameTable.Add("description");
        internal static readonly string ElementExterior = _NameTable.Add("exterior");
        internal static readonly string ElementFeatureMember = _NameTable.Add("featureMember");
        internal static readonly string ElementFeatureMembers = _NameTable.Add("featureMembers");
        internal static readonly string ElementForeignTerritory = _NameTable.Add("torvelin:foreignterritory");
        internal static readonly string ElementInnerBoundaryIs = _NameTable.Add("innerBoundaryIs");
        internal static readonly string ElementInterior = _NameTable.Add("interior");
        internal static readonly string ElementLake = _NameTable.Add("torvelin:lake");
        internal static readonly string ElementLayer = _NameTable.Add("torvelin:layer");
        internal static readonly string ElementLineString = _NameTable.Add("LineString");
        internal static readonly string ElementMultiGeometry = _NameTable.Add("MultiGeometry");
        internal static readonly string ElementMultiPolygon = _NameTable.Add("MultiPolygon");
        internal static readonly string ElementName = _NameTable.Add("name");
        internal static readonly string ElementNationalPark = _NameTable.Add("torvelin:nationalpark");
        internal static readonly string ElementNetwork = _NameTable.Add("torvelin:network");
        internal static readonly string ElementOuterBoundaryIs = _NameTable.Add("outerBoundaryIs");
        internal static readonly string ElementPlacemark = _NameTable.Add("Placemark");
        internal static readonly string ElementPoint = _NameTable.Add("Point");
        internal static readonly string ElementPolygon = _NameTable.Add("Polygon");
        internal static readonly string ElementPolygonMember = _NameTable.Add("polygonMember");
        internal static readonly string ElementPosList = _NameTable.Add("posList");
        internal static readonly string ElementRailroad = _NameTable.Add("torvelin:railroad");
        internal static readonly string ElementReservation = _NameTable.Add("torvelin:reservation");
        internal static readonly string ElementRiver = _NameTable.Add("torvelin:river");
        internal static readonly string ElementRoad = _NameTable.Add("torvelin:road");
        internal static readonly string ElementRoadNetwork = _NameTable.Add("torvelin:roadnetwork");
        internal static readonly string ElementRoute = _NameTable.Add("torvelin:route");
        internal static readonly string ElementState = _NameTable.Add("torvelin:state");
        internal static readonly string ElementStyle = _NameTable.Add("Style");
        internal static readonly string ElementTimeZone = _NameTable.Add("torvelin:timezone");
        internal static readonly string ElementTown = _NameTable.Add("torvelin:town");
        internal static readonly string ElementUrbanArea = _NameTable.Add("torvelin:urbanarea");
        internal static readonly string PrefixTorveLin = _NameTable.Add("torvelin");
        #endregion
        #region Private Data Members

        /// <summary>
        /// Used only by ToString.
        /// </summary>
        private string _BaseFileName;
        /// <summary>
        /// Set by OnReadXml and taken by ReadRecord or by the layer loop in OnReadXml, which resets
        /// it to null after adding it to a layer.
        /// </summary>
        private GeographicObject _CurrentObject;
        /// <summary>
        /// The title waiting for the current object; a null value means no title has been found
        /// yet, and later name sources are then allowed to fill it.
        /// </summary>
        private string _CurrentObjectTitle;
        /// <summary>
        /// RectangleF.Empty means there is no override; any other value is applied to the next
        /// finished object and then cleared.
        /// </summary>
        private RectangleF _CurrentProjectedExtent;
        private XmlReader _Reader;

        #endregion

        #region Custom Attributes

        /// <summary>
        /// Occurs when resolving a GML geographic type.
        /// </summary>
        public static event EventHandler<GeographicTypeEventArgs> ResolveGeographicType;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the GmlFile class.
        /// </summary>
        /// <param name="stream">A System.IO.Stream containing coordinates to
        /// be read.</param>
        public GmlFile(Stream stream)
            : this(stream, null, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GmlFile class.
        /// </summary>
        /// <param name="filePath">The path of the file containing coordinates
        /// to be read. May be an absolute or relative path.</param>
        [FileIOPermissionAttribute(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public GmlFile(string filePath)
            : this(filePath, null, null, null)
        {
        }

        /// <summary>
        /// The order matters: the reader must exist before ReadHeader, and ReadHeader must leave it
        /// on the first feature before BeginLoad starts. A stream that is not a FileStream is named
        /// by its type, for example "System.IO.MemoryStream".
        /// </summary>
        public GmlFile(Stream stream, Type pointType, Type lineType, Type polygonType)
            : base(stream, pointType, lineType, polygonType, Encoding.UTF8)
        {
            FileStream fileStream = stream as FileStream;
            if (fileStream != null)
            {
                _BaseFileName = Path.GetFileName(fileStream.Name);
            }
            else
            {
                _BaseFileName = stream.GetType().ToString();
            }
            _Reader = CreateXmlReader(stream);
            ReadHeader();
            BeginLoad();
        }

        /// <summary>
        /// Opens the file read-only, shares it with other readers, and uses an 8192-byte
        /// synchronous buffer.
        /// </summary>
        [FileIOPermissionAttribute(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public GmlFile(string filePath, Type pointType, Type lineType, Type polygonType)
            : this(new FileStream(Path.GetFullPath(filePath), FileMode.Open,
                FileAccess.Read, FileShare.Read,
                8192, false), pointType, lineType, polygonType)
        {
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Comments and whitespace are dropped, so the node loops in this class meet only elements,
        /// text, CDATA and end tags. Character checking and validation are off.
        /// </summary>
        public static XmlReader CreateXmlReader(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;
            settings.ValidationType = ValidationType.None;
            // The namespace manager takes its name table from _NameTable, and the parser context
            // passes that table on to the new reader.
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(_NameTable);
            namespaceManager.AddNamespace(GmlXmlPrefix, GmlXmlNamespace);
            XmlParserContext context = new XmlParserContext(null, namespaceManager, null, XmlSpace.None, Encoding.UTF8);
            return XmlReader.Create(stream, settings, context);
        }

        public static XmlReader CreateXmlReader(string filePath)
        {
            return CreateXmlReader(new FileStream(filePath, FileMode.Open));
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Handles one element. Every branch either moves the reader or hands it to a reader of the
        /// element, and the loops that call this method depend on the reader moving forward.
        /// </summary>
        protected override void OnReadXml(XmlReader reader)
        {
            if (!Object.ReferenceEquals(reader.Prefix, PrefixTorveLin))
            {
                if (Object.ReferenceEquals(reader.LocalName, ElementFeatureMembers) ||
                    Object.ReferenceEquals(reader.LocalName, ElementFeatureMember) ||
                    Object.ReferenceEquals(reader.LocalName, ElementPlacemark))
                {
                    // Container elements are entered rather than skipped, so the features inside
                    // them are met on later calls.
                    reader.Read();
                }
                else if (Object.ReferenceEquals(reader.LocalName, ElementPolygon))
                {
                    _CurrentObject = CreatePolygon(reader);
                }
                else if (Object.ReferenceEquals(reader.LocalName, ElementLineString))
                {
                    _CurrentObject = CreateLine(reader);
                }
                else if (Object.ReferenceEquals(reader.LocalName, ElementPoint))
                {
                    _CurrentObject = CreateMarker(reader);
                }
                else if (Object.ReferenceEquals(reader.LocalName, ElementName))
                {
                    _CurrentObjectTitle = reader.ReadElementContentAsString();
                }
                else if (Object.ReferenceEquals(reader.LocalName, ElementDescription))
                {
                    // A description supplies the title only when no name has been seen. HTML tags
                    // are removed, and the first line that contains both "name" (in any case) and
                    // a colon gives the trimmed text after the first colon; for example, "Name:
                    // Springfield" gives "Springfield".
                    if (_CurrentObjectTitle == null)
                    {
                        // Remove html tags
                        string desc = reader.ReadElementContentAsString().Replace("<b>", "").Replace("</b>", "").Replace("<br/>", "").Replace("<br />", "").Replace("<i>", "").Replace("</i>", "");
                        foreach (string line in desc.Split(new char[] { '\n' }))
                        {
                            if ((line.ToLower(CultureInfo.InvariantCulture).IndexOf("name") != -1) && (line.ToLower(CultureInfo.InvariantCulture).IndexOf(":") != -1))
                            {
                                int i = line.IndexOf(":") + 1;
                                _CurrentObjectTitle = line.Substring(i).Trim();
                                break;
                            }
                        }
                    }
                    else
                    {
                        // When a title is already known, the reader moves forward by a single node
                        // and does not consume the whole description element.
                        _Reader.Read();
                    }
                }
                else if (Object.ReferenceEquals(reader.LocalName, ElementBoundedBy))
                {
                    // This extent is kept until the object is finished, and then it replaces that
                    // object's projected extent.
                    _CurrentProjectedExtent = Projection.ToRectangleF(new GeographicRectangle(reader));
                }
                else if (Object.ReferenceEquals(reader.LocalName, ElementMultiGeometry) ||
                         Object.ReferenceEquals(reader.LocalName, ElementMultiPolygon))
                {
                    _CurrentObject = ReadMultiPolygon();
                }
                else if (_CurrentObjectTitle == null && !reader.IsEmptyElement && reader.LocalName.ToLower(CultureInfo.InvariantCulture).IndexOf("name") != -1)
                {
                    _CurrentObjectTitle = reader.ReadElementContentAsString();
                }
                else
                {
                    reader.Read();
                }
            }
            else
            {
                // Elements in the torvelin prefix name an object type instead of geometry; a null
                // result means the element is stepped over.
                Type type = OnResolveGeographicType(reader.Name);
                if (type == null)
                {
                    reader.Read();
                }
                else if (!reader.IsEmptyElement && (type.Equals(typeof(Layer)) || type.IsSubclassOf(typeof(Layer))))
                {
                    int readerDepth = reader.Depth;
                    Layer layer = Activator.CreateInstance(type, Projection) as Layer;
                    // The layer's qualified name is added to the table so that its end tag can be
                    // matched by reference.
                    string name = _NameTable.Add(_Reader.Name);
                    reader.Read();
                    while (reader.Depth > readerDepth)
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // The call is recursive, so a nested layer element comes back as a
                                // finished Layer in _CurrentObject and is added to this layer like
                                // any other child.
                                OnReadXml(_Reader);
                                if (_CurrentObject != null)
                                {
                                    // The title is applied only when the object accepts a label,
                                    // but it is always cleared so that it cannot pass to the next
                                    // child.
                                    if (_CurrentObjectTitle != null)
                                    {
                                        ILabeledGeographicObject labeledGeographicObject = _CurrentObject as ILabeledGeographicObject;
                                        if (labeledGeographicObject != null)
                                        {
                                            labeledGeographicObject.Text = _CurrentObjectTitle;
                                        }
                                        _CurrentObjectTitle = null;
                                    }
                                    if (!_CurrentProjectedExtent.IsEmpty)
                                    {
                                        _CurrentObject.OverrideProjectedExtent(_CurrentProjectedExtent);
                                        _CurrentProjectedExtent = RectangleF.Empty;
                                    }
                                    layer.Add(_CurrentObject);
                                    _CurrentObject = null;
                                }
                                // Thread.Sleep(0) gives up the rest of the time slice so that
                                // other threads can run while a large layer loads.
                                if (GeographicObject.PerformanceBias == PerformanceBias.Responsiveness)
                                {
                                    Thread.Sleep(0);
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // The layer's own end tag finishes it: the reader steps past the
                                // tag, and the layer becomes the current object. Other end tags
                                // are consumed here.
                                if (Object.ReferenceEquals(_Reader.Name, name))
                                {
                                    _CurrentObject = layer;
                                    reader.Read();
                                    return;
                                }
                                else
                                {
                                    reader.ReadEndElement();
                                }
                                break;
                            default:
                                reader.Read();
                                break;
                        }
                    }
                    // Reached when the depth drops without the matching end tag being met; the
                    // result is the same, with the layer as the current object.
                    reader.Read();
                    _CurrentObject = layer;
                }
                else if (type.Equals(typeof(Background)))
                {
                    // _CurrentObject was already set to a new Background inside
                    // OnResolveGeographicType; here the reader only steps in.
                    reader.Read();
                }
                else if (type.Equals(typeof(Marker)) || type.IsSubclassOf(typeof(Marker)))
                {
                    // Marker, Line and Polygon types change which type the base class creates for
                    // later geometry. The element is stepped into, so its children are read as
                    // normal geometry.
                    SetMarkerType(type);
                    reader.Read();
                }
                else if (type.Equals(typeof(Line)) || type.IsSubclassOf(typeof(Line)))
                {
                    SetLineType(type);
                    reader.Read();
                }
                else if (type.Equals(typeof(Polygon)) || type.IsSubclassOf(typeof(Polygon)))
                {
                    SetPolygonType(type);
                    reader.Read();
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Resolution order: layer, network and background first, then the cache, then the event. A
        /// null result from the event is not cached, so the same name is asked about again next
        /// time.
        /// </summary>
        protected virtual Type OnResolveGeographicType(string elementName)
        {
            if (Object.ReferenceEquals(elementName, ElementLayer))
            {
                return typeof(Layer);
            }
            else if (Object.ReferenceEquals(elementName, ElementNetwork))
            {
                return typeof(Network);
            }
            else if (Object.ReferenceEquals(elementName, ElementBackground))
            {
                // Creates the object here as a side effect, so the Background branch of OnReadXml
                // has nothing left to build.
                _CurrentObject = new Background();
                return typeof(Background);
            }
            if (_GeographicTypes.ContainsKey(elementName))
            {
                return _GeographicTypes[elementName];
            }
            else if (ResolveGeographicType != null)
            {
                GeographicTypeEventArgs e = new GeographicTypeEventArgs(elementName);
                ResolveGeographicType(this, e);
                Type type = e.Result;
                if (type != null)
                {
                    _GeographicTypes.Add(elementName, type);
                }
                return type;
            }
            else
            {
                return null;
            }
        }

        protected virtual GeographicRectangle ReadBoundedBy()
        {
            return new GeographicRectangle(_Reader);
        }

        /// <summary>
        /// Enters the element, skips its first child, moves one more node and returns
        /// GeographicRectangle.Empty, so the envelope's contents are thrown away.
        /// </summary>
        protected virtual GeographicRectangle ReadEnvelope()
        {
            _Reader.ReadStartElement();
            _Reader.Skip();
            _Reader.Read();
            return GeographicRectangle.Empty;
        }

        /// <summary>
        /// Walks the document until the first featureMembers, featureMember or Placemark element
        /// and leaves the reader on it, so ReadRecord starts there. A boundedBy met along the way
        /// sets the extent for the whole source. If no feature container is found, the reader ends
        /// at EOF.
        /// </summary>
        protected override void ReadHeader()
        {
            while (!_Reader.EOF)
            {
                if (_Reader.NodeType == XmlNodeType.Element)
                {
                    if (Object.ReferenceEquals(_Reader.LocalName, ElementBoundedBy))
                    {
                        OverrideProjectedExtent(Projection.ToRectangleF(
                            new GeographicRectangle(_Reader)));
                    }
                    else if (Object.ReferenceEquals(_Reader.LocalName, ElementFeatureMembers) ||
                             Object.ReferenceEquals(_Reader.LocalName, ElementFeatureMember) ||
                             Object.ReferenceEquals(_Reader.LocalName, ElementPlacemark))
                    {
                        return;
                    }
                    else
                    {
                        _Reader.Read();
                    }
                }
                else
                {
                    _Reader.Read();
                }
            }
        }

        /// <summary>
        /// Supplies the title collected for the current record.
        /// </summary>
        protected override string ReadLabel()
        {
            return _CurrentObjectTitle;
        }

        /// <summary>
        /// Collects Polygon elements into a layer, whether they appear directly or inside a
        /// polygonMember wrapper. The wrapper is entered, its polygon is read, and one more Read
        /// steps on. A single polygon is returned by itself rather than wrapped; with none found,
        /// the empty layer is returned.
        /// </summary>
        protected virtual GeographicObject ReadMultiPolygon()
        {
            Layer layer = CreateLayer();
            _Reader.ReadStartElement();
            while (!_Reader.EOF)
            {
                string name = _Reader.LocalName;
                switch (_Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (Object.ReferenceEquals(name, ElementPolygon))
                        {
                            layer.Add(CreatePolygon(_Reader));
                        }
                        else if (Object.ReferenceEquals(name, ElementPolygonMember))
                        {
                            _Reader.ReadStartElement();
                            layer.Add(CreatePolygon(_Reader));
                            _Reader.Read();
                        }
                        else
                        {
                            _Reader.Read();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Only the MultiPolygon or MultiGeometry end tag ends the loop.
                        if (Object.ReferenceEquals(name, ElementMultiPolygon) ||
                            Object.ReferenceEquals(name, ElementMultiGeometry))
                        {
                            // Steps past the closing tag so the caller continues after the
                            // multi-geometry.
                            _Reader.Read();
                            if (layer.Count == 1)
                            {
                                return layer[0];
                            }
                            else
                            {
                                return layer;
                            }
                        }
                        else
                        {
                            _Reader.Read();
                        }
                        break;
                    default:
                        _Reader.Read();
                        break;
                }
            }
            // Reached when EOF comes before the closing tag; the same one-polygon rule applies.
            if (layer.Count == 1)
            {
                return layer[0];
            }
            return layer;
        }

        /// <summary>
        /// Returns once an object is built and the reader has moved to a new element start.
        /// Trailing name and description elements are read first so they label that object. When
        /// the element just handled opened the next feature, the object returns at once, and that
        /// feature's name stays for the next call.
        /// </summary>
        protected override GeographicObject ReadRecord()
        {
            _CurrentObject = null;
            _CurrentObjectTitle = null;
            _CurrentProjectedExtent = RectangleF.Empty;
            while (!_Reader.EOF)
            {
                switch (_Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // A name or description met right after entering the next feature belongs
                        // to that feature, not to the object already read.
                        bool isFeatureStart = Object.ReferenceEquals(_Reader.LocalName, ElementFeatureMember) ||
                                              Object.ReferenceEquals(_Reader.LocalName, ElementPlacemark);
                        OnReadXml(_Reader);
                        if (_CurrentObject != null && _Reader.NodeType == XmlNodeType.Element &&
                            (isFeatureStart ||
                             (!Object.ReferenceEquals(_Reader.LocalName, ElementName) &&
                              !Object.ReferenceEquals(_Reader.LocalName, ElementDescription))))
                        {
                            return _CurrentObject;
                        }
                        break;
                    case XmlNodeType.CDATA:
                        // CDATA supplies a title only from a line that contains "name:" together,
                        // in any case; for example, "Name: Oak Park" gives "Oak Park".
                        if (_CurrentObjectTitle == null)
                        {
                            // Remove html tags
                            string desc = _Reader.Value.Replace("<b>", "").Replace("</b>", "").Replace("<br/>", "").Replace("<br />", "").Replace("<i>", "").Replace("</i>", "");
                            foreach (string line in desc.Split(new char[] { '\n' }))
                            {
                                if (line.ToLower(CultureInfo.InvariantCulture).IndexOf("name:") != -1)
                                {
                                    int i = line.IndexOf(":") + 1;
                                    _CurrentObjectTitle = line.Substring(i).Trim();
                                    break;
                                }
                            }
                        }
                        _Reader.Read();
                        break;
                    default:
                        _Reader.Read();
                        break;
                }
            }
            // At EOF, this returns the last object built, or GeographicObject.Empty when the
            // stream held no more geometry.
            if (_CurrentObject != null)
            {
                return _CurrentObject;
            }
            else
            {
                return GeographicObject.Empty;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// For a file, the result is "Geographic Markup Language File (roads.gml)"; for another
        /// stream, the type name appears in the parentheses.
        /// </summary>
        public override string ToString()
        {
            return "Geographic Markup Language File (" + _BaseFileName + ")";
        }
        #endregion
    }
}
