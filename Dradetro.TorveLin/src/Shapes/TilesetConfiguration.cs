namespace Dradetro.TorveLin.Shapes {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using Dradetro.TorveLin.Projections;


    /// <summary>A configuration representation of a tileset, used for analytics.</summary>
    internal class TilesetConfiguration : IDisposable {
        /// <summary>The default tile extension naming pattern. Default tile naming uses the pattern _Default{fileextension}.png, i.e. "_Default.png".</summary>
        public const string DefaultTilePattern = @"_Default{0}.png"; 

        /// <summary>The file name.</summary>
        public static readonly string FileName = "_Tileset Configuration.xml";

        /// <summary>The file name.</summary>
        public static readonly string DefaultTileConfigFileName = "_Tileset DefaultTiles.xml";

        /// <summary>The X, Y coordinate extent of the entire tileset.</summary>
        private RectangleF _CoverageExtent = RectangleF.Empty;

        /// <summary>The X, Y coordinate extent of at least one tile of the tileset.</summary>
        private RectangleF _DataExtent = RectangleF.Empty;

        /// <summary>The zoom levels that have a name mapping to a tile that doesn't really exist, but layers can have.</summary>   
        private List<string> _DefaultedTiles = new List<string>();

        /// <summary>The names of the default tiles for this tileset.</summary>
        private List<string> _DefaultTileNames = new List<string>();

        /// <summary>The tileset description.</summary>
        private string _Description = String.Empty;

        /// <summary>The earliest known tile within the set.</summary>
        private DateTime _EarliestTile = DateTime.Now;

        /// <summary>A value indicating whether this instance has been modified since the last write operation.</summary>
        private bool _isDirty;

        /// <summary>The minimum zoom extent of the tileset.</summary>
        private int _MinimumZoomLevel;

        /// <summary>The description of the projection used on the map coordinates.</summary>
        private Projection _Projection = Projection.Default;

        /// <summary>The resolution for a rendered tile when combining resulting src into a snapshot image.</summary>
        private TargetResolutions _TargetResolution = Tileset.DefaultTargetResolution;

        /// <summary>The pixel height and width of the mapped elements that compose a tile.</summary>
        private TileSizes _TileSize = Tileset.DefaultTileSize;

        /// <summary>Nmae of the tileset.</summary>
        private string _Title = String.Empty;

        /// <summary>The total number of zoom levels in the tileset.</summary>
        private int _ZoomLevelDepth = Tileset.DefaultMaximumZoomDepth;

        public void Dispose() {
            // Both the finalizer and callers use this method. After it runs, the lists and
            // projection are null, so the instance must not be used again.
            GC.SuppressFinalize(this);

            _DefaultedTiles.Clear();
            _DefaultedTiles = null;

            _DefaultTileNames.Clear();
            _DefaultTileNames = null;

            _Projection = null;
        }

        /// <summary>Determines whether a tileset exists in the specified directory.</summary>
        /// <param name="directory">The directory to be checked.</param>
        public static bool Exists(string directory) {
            // Looks only for the configuration file; the tile images themselves are not checked.
            return File.Exists(Path.Combine(Path.GetFullPath(directory), TilesetConfiguration.FileName));
        }

        /// <summary>Releases the resources associated with the instance of this TilesetConfiguration during garbage collection.</summary>
        ~TilesetConfiguration() {
            // Calls the same Dispose as explicit disposal, so it may run after the lists are
            // already null.
            this.Dispose();
        }

        /// <summary>Determines whether a tile name exists within the defaulted tiles list for a tileset.</summary>
        public static int GetDefaultedTileIndex(string directory, string searchTile) {
            // Searches for a single tile by reusing the section search with a one-item list.
            IList<string> tiles = new List<string>(2);
            tiles.Add(searchTile); // Add the last element so we can see if the list is complete
            IDictionary<string, int> section = TilesetConfiguration.GetDefaultedTileSection(directory, tiles);
            // Returns -1 when the tile is not listed or the file does not exist.
            return section.Count > 0 ? section[searchTile] : -1;
        }

        /// <summary>Determines whether a tile name exists within the defaulted tiles list for a tileset.</summary>
        public static IDictionary<string, int> GetDefaultedTileSection(string directory, IList<string> searchTiles) {
            // Scans the defaulted-tiles file for the requested names and returns each found name
            // with the integer stored after its comma.
            IDictionary<string, int> section = new Dictionary<string, int>(32);

            // The last search tile sets the upper bound of the scan. The file is written sorted by
            // zoom level, so a scan can stop once it passes that bound.
            if (searchTiles.Count != 0) {
                int zoomLevel = Int32.MaxValue;
                int row = Int32.MaxValue;
                int column = Int32.MaxValue;
                // The ints start at Int32.MaxValue. If parsing leaves them unchanged, the
                // early-exit comparisons never fire.
                Tile.ParseTileNameString(searchTiles[searchTiles.Count - 1], out zoomLevel, out row, out column);

                string fileName = Path.Combine(Path.GetFullPath(directory), TilesetConfiguration.DefaultTileConfigFileName);
                if (!File.Exists(fileName)) {
                    return section;
                }

                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                xmlReaderSettings.CloseInput = true;
                xmlReaderSettings.IgnoreComments = true;
                xmlReaderSettings.IgnoreWhitespace = true;
                xmlReaderSettings.IgnoreProcessingInstructions = true;
                XmlReader reader = XmlReader.Create(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096), xmlReaderSettings);
                // Reads the first node and then walks each element, entering container elements
                // and skipping unknown subtrees.
                reader.Read();
                while (!reader.EOF) {
                    if (reader.NodeType != XmlNodeType.Element) {
                        reader.Read();
                        continue;
                    }

                    switch (reader.LocalName) {
                        case "defaultedTiles":
                            reader.Read();
                            break;
                        case "defaultedTile":
                            // Each entry holds the tile name followed by its index after a comma.
                            string[] values = reader.ReadElementContentAsString().Split(',');
                            if (values.Length > 0) {
                                int currentZoomLevel;
                                int currentRow;
                                int currentColumn;
                                Tile.ParseTileNameString(values[0], out currentZoomLevel, out currentRow, out currentColumn);
                                // Stops once an entry lies past the bound in both row and column.
                                if (currentRow > row && currentColumn > column) {
                                    reader.Close();
                                    return section;
                                }

                                if (searchTiles.Contains(values[0])) {
                                    section.Add(values[0], Int32.Parse(values[1]));
                                }

                                // Stops once every requested name has been found, so the rest of
                                // the file is not read.
                                if (section.Count >= searchTiles.Count) {
                                    reader.Close();
                                    return section;
                                }
                            }
                            break;
                        case "tileset":
                            reader.Read();
                            break;
                        default:
                            // Zoom groups are named zoomLevel followed by the number; the number
                            // is taken from the text after the first nine characters.
                            if (reader.LocalName.StartsWith("zoomLevel")) {
                                // Order tiles in ascending order for faster reading
                                int currentZoomLevel = Int32.Parse(reader.LocalName.Remove(0, 9));
                                // Groups come in ascending zoom order, so a higher zoom level
                                // means the searched level has already been passed.
                                if (currentZoomLevel > zoomLevel) {
                                    reader.Close();
                                    return section;
                                }

                                // Only the matching zoom group is entered; other groups are
                                // skipped in one step.
                                if (currentZoomLevel == zoomLevel)
                                    reader.Read();
                                else
                                    reader.Skip();
                            } else {
                                reader.Skip();
                            }
                            break;
                    }
                }
                reader.Close();
            }

            return section;
        }


        /// <summary>Gets the list of default tiles in a tileset.</summary>
        public static IList<string> GetDefaultTileList(string directory) {
            // Returns every defaulted-tile entry in file order. A missing file gives an empty
            // list.
            IList<string> defaultTiles = new List<string>(32);

            string fileName = Path.Combine(Path.GetFullPath(directory), TilesetConfiguration.DefaultTileConfigFileName);
            if (File.Exists(fileName)) {
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                xmlReaderSettings.CloseInput = true;
                xmlReaderSettings.IgnoreComments = true;
                xmlReaderSettings.IgnoreWhitespace = true;
                xmlReaderSettings.IgnoreProcessingInstructions = true;
                XmlReader reader = XmlReader.Create(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096), xmlReaderSettings);
                reader.Read();
                while (!reader.EOF) {
                    if (reader.NodeType != XmlNodeType.Element) {
                        reader.Read();
                        continue;
                    }

                    switch (reader.LocalName) {
                        case "defaultedTiles":
                            reader.Read();
                            break;
                        case "defaultedTile":
                            defaultTiles.Add(reader.ReadElementContentAsString()); // Get the name of the tile.
                            break;
                        case "tileset":
                            reader.Read();
                            break;
                        default:
                            if (reader.LocalName.StartsWith("zoomLevel")) {
                                // Enters each zoom group, so entries from all zoom levels are
                                // collected.
                                reader.Read();
                            } else {
                                reader.Skip();
                            }
                            break;
                    }
                }
                reader.Close();
            }

            return defaultTiles;
        }

        /// <summary>Reads the configuration of a tileset for analysis.</summary>
        /// <param name="directory">The directory of the tileset.</param>
        public static TilesetConfiguration Open(string directory) {
            // Reads the file into a new instance. Unknown elements are skipped, and elements that
            // are absent keep their field defaults.
            TilesetConfiguration config = new TilesetConfiguration();

            string fileName = Path.Combine(Path.GetFullPath(directory), TilesetConfiguration.FileName);
            if (!File.Exists(fileName)) {
                // A tileset directory must contain the configuration file, so a missing file is an
                // error, not an empty config.
                throw new FileNotFoundException("The tileset configuration file \"_Tileset Configuration.xml\" could not be found in the specified directory.  This file should exist alongside tile PNG files.");
            }

            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
            xmlReaderSettings.CloseInput = true;
            xmlReaderSettings.IgnoreComments = true;
            xmlReaderSettings.IgnoreWhitespace = true;
            xmlReaderSettings.IgnoreProcessingInstructions = true;
            XmlReader reader = XmlReader.Create(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096), xmlReaderSettings);
            reader.Read();
            while (!reader.EOF) {
                if (reader.NodeType != XmlNodeType.Element) {
                    reader.Read();
                    continue;
                }

                switch (reader.LocalName) {
                    case TilesetConfiguration.Xml.DefaultTileNamesElement:
                        reader.Read();
                        break;
                    case TilesetConfiguration.Xml.DefaultTileNameElement:
                        config._DefaultTileNames.Add(reader.ReadElementContentAsString());
                        break;
                    case TilesetConfiguration.Xml.ZoomLevelMinimumElement:
                        // These setters check ranges, so an out-of-range value in the file throws
                        // during reading.
                        config.MinimumZoomLevel = reader.ReadElementContentAsInt();
                        break;
                    case TilesetConfiguration.Xml.ZoomLevelDepthElement:
                        config.ZoomLevelDepth = reader.ReadElementContentAsInt();
                        break;
                    case TilesetConfiguration.Xml.TileSizeElement:
                        config.TileSize = (TileSizes)reader.ReadElementContentAsInt();
                        break;
                    case TilesetConfiguration.Xml.TargetResolutionElement:
                        config.TargetResolution = (TargetResolutions)reader.ReadElementContentAsInt();
                        break;
                    case TilesetConfiguration.Xml.CoverageElement:
                        string[] coverageValues = reader.ReadElementContentAsString().Split(',');
                        // Extents are stored as left,top,right,bottom with invariant culture,
                        // matching Save; fewer than four values throws.
                        config.CoverageExtent = RectangleF.FromLTRB(
                            Single.Parse(coverageValues[0], CultureInfo.InvariantCulture),
                            Single.Parse(coverageValues[1], CultureInfo.InvariantCulture),
                            Single.Parse(coverageValues[2], CultureInfo.InvariantCulture),
                            Single.Parse(coverageValues[3], CultureInfo.InvariantCulture)
                        );
                        break;
                    case TilesetConfiguration.Xml.DataExtentElement:
                        string[] dataExtentValues = reader.ReadElementContentAsString().Split(',');
                        config.DataExtent = RectangleF.FromLTRB(
                            Single.Parse(dataExtentValues[0], CultureInfo.InvariantCulture),
                            Single.Parse(dataExtentValues[1], CultureInfo.InvariantCulture),
                            Single.Parse(dataExtentValues[2], CultureInfo.InvariantCulture),
                            Single.Parse(dataExtentValues[3], CultureInfo.InvariantCulture)
                        );
                        break;
                    case TilesetConfiguration.Xml.RootElement:
                        reader.Read();
                        break;
                    case TilesetConfiguration.Xml.TimestampElement:
                        config.EarliestTile = reader.ReadElementContentAsDateTime();
                        break;
                    case TilesetConfiguration.Xml.TitleElement:
                        config.Title = reader.ReadElementContentAsString();
                        break;
                    case TilesetConfiguration.Xml.DescriptionElement:
                        config.Description = reader.ReadElementContentAsString();
                        break;
                    case TilesetConfiguration.Xml.ProjectionElement:
                        config.Projection = Projections.Common.Deserialize(reader);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
            reader.Close();

            // Not a dirty configuration class.
            config.SetDirty(false);
            // Validation runs after the dirty flag is cleared; empty extents or a tile size above
            // the target resolution make Open throw.
            config.Validate();

            return config;
        }

        /// <summary>Writes the tileset configuration and the defaulted tiles list to the specified directory.</summary>
        /// <param name="directory">The directory of the tileset.</param>
        public void Save(string directory) {
            string fullDirectory = Path.GetFullPath(directory);
            string fileName = Path.Combine(fullDirectory, FileName);

            // A shared lock serializes writers of tileset directory files within the process.
            lock (Tileset.DirectoryAccessSyncRoot) {
                // Write Configuration.
                FileStream output = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 4096);
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                xmlWriterSettings.CloseOutput = true;
                XmlWriter writer = XmlWriter.Create(output, xmlWriterSettings);
                writer.WriteStartElement("torvelin", "tileset", "http://www.mapping.example/gml");
                writer.WriteComment("Generated by GIS.NET version 3.0 (http://www.mapping.example).");

                if (!String.IsNullOrEmpty(_Title)) {
                    writer.WriteElementString("torvelin", "title", "http://www.mapping.example/gml", _Title);
                }

                if (!String.IsNullOrEmpty(_Description)) {
                    writer.WriteElementString("torvelin", "description", "http://www.mapping.example/gml", _Description);
                }

                if (_Projection != null) {
                    _Projection.WriteXml(writer);
                }

                // The sortable "s" format writes a timestamp that ReadElementContentAsDateTime can
                // parse back.
                writer.WriteElementString("torvelin", "earliestTile", "http://www.mapping.example/gml", _EarliestTile.ToString("s"));
                writer.WriteElementString("torvelin", "dataExtent", "http://www.mapping.example/gml", string.Format("{0},{1},{2},{3}", _DataExtent.Left.ToString(CultureInfo.InvariantCulture), _DataExtent.Top.ToString(CultureInfo.InvariantCulture), _DataExtent.Right.ToString(CultureInfo.InvariantCulture), _DataExtent.Bottom.ToString(CultureInfo.InvariantCulture)));
                writer.WriteElementString("torvelin", "coverageExtent", "http://www.mapping.example/gml", string.Format("{0},{1},{2},{3}", _CoverageExtent.Left.ToString(CultureInfo.InvariantCulture), _CoverageExtent.Top.ToString(CultureInfo.InvariantCulture), _CoverageExtent.Right.ToString(CultureInfo.InvariantCulture), _CoverageExtent.Bottom.ToString(CultureInfo.InvariantCulture)));
                writer.WriteElementString("torvelin", "tileSize", "http://www.mapping.example/gml", ((int)_TileSize).ToString());
                writer.WriteElementString("torvelin", "targetResolution", "http://www.mapping.example/gml", ((int)_TargetResolution).ToString());
                writer.WriteElementString("torvelin", "zoomLevelMinimum", "http://www.mapping.example/gml", _MinimumZoomLevel.ToString());
                writer.WriteElementString("torvelin", "zoomLevelDepth", "http://www.mapping.example/gml", _ZoomLevelDepth.ToString());

                int count = _DefaultTileNames.Count;
                if (count > 0) {
                    writer.WriteStartElement("torvelin", "defaultTileNames", "http://www.mapping.example/gml");
                    for (int i = 0; i < count; i++) {
                        writer.WriteElementString("torvelin", "defaultTileName", "http://www.mapping.example/gml", _DefaultTileNames[i]);
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.Close();

                // Entries listed on disk that are not yet in memory are appended to the in-memory
                // list and sorted, so the rewrite is grouped by ascending zoom level, which the
                // readers depend on for early exit.
                foreach (string defaultedTile in TilesetConfiguration.GetDefaultTileList(fullDirectory)) {
                    if (!_DefaultedTiles.Contains(defaultedTile)) {
                        _DefaultedTiles.Add(defaultedTile);
                    }
                }
                _DefaultedTiles.Sort(DefaultTileSortComparer.Default);

                count = this._DefaultedTiles.Count;
                if (count > 0) {
                    // The defaulted-tiles file is rewritten only when there are entries; otherwise
                    // any existing file is left as it is.
                    output = new FileStream(Path.Combine(fullDirectory, TilesetConfiguration.DefaultTileConfigFileName), FileMode.Create, FileAccess.Write, FileShare.None, 4096);
                    xmlWriterSettings = new XmlWriterSettings();
                    xmlWriterSettings.Indent = true;
                    xmlWriterSettings.CloseOutput = true;
                    writer = XmlWriter.Create(output, xmlWriterSettings);
                    writer.WriteStartElement("torvelin", "tileset", "http://www.mapping.example/gml");
                    writer.WriteComment("Generated by GIS.NET version 3.0 (http://www.mapping.example).");

                    writer.WriteStartElement("torvelin", "defaultedTiles", "http://www.mapping.example/gml");
                    int currentZoomLevel = -1;
                    for (int i = 0; i < count; i++) {
                        string defaultedTileInformation = _DefaultedTiles[i];
                        string[] tileInformation = _DefaultedTiles[i].Split(',');
                        int z = 0;
                        int r = 0;
                        int c = 0;
                        Tile.ParseTileNameString(tileInformation[0], out z, out r, out c);
                        // A zoomLevelN element is opened each time the zoom changes, and the
                        // previous group is closed first. Example: entries at zoom 3,3,4 give
                        // groups zoomLevel3 (two) and zoomLevel4 (one).
                        if (z != currentZoomLevel) {
                            if (currentZoomLevel != -1) {
                                writer.WriteEndElement();
                            }
                            writer.WriteStartElement("torvelin", "zoomLevel" + z.ToString(), "http://www.mapping.example/gml");
                            currentZoomLevel = z;
                        }
                        writer.WriteElementString("torvelin", "defaultedTile", "http://www.mapping.example/gml", defaultedTileInformation);
                    }

                    // These close the last zoom group, defaultedTiles and the root element, in
                    // that order.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Close();
                }
            }

            // Cleared only after both files have been written; an exception during writing leaves
            // the instance marked dirty.
            _isDirty = false;

        }

        public void SetDirty(bool isDirty) {
            _isDirty = isDirty;
        }


        /// <summary>Determines whether a tileset is valid.</summary>
        /// <returns>
        /// <c>true</c> if it is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool Validate() {
            // Check widths and extents
            if (_MinimumZoomLevel < 0) {
                throw new ArgumentOutOfRangeException("MinimimZoomLevel", "Minimum Zoom Level cannot be less than zero.");
            }

            if (_ZoomLevelDepth < -1) {
                throw new ArgumentOutOfRangeException("ZoomLevelDepth", "Zoom Level Depth cannot be less than one.");
            }

            if (this._CoverageExtent.IsEmpty || this._DataExtent.IsEmpty) {
                throw new ArgumentOutOfRangeException("CoverageExtent, DataExtent", "Tileset extents cannot be empty.");
            }

            // Enum values are compared as integers, so the tile size must not exceed the target
            // resolution.
            if ((int)_TargetResolution < (int)_TileSize) {
                throw new ArgumentOutOfRangeException("TargetResolution, TileSize", "The tilesize cannot be greater than the target resolution.");
            }

            return true;
        }

        /// <summary>Gets or sets the bounds of the view window. (the window area physically visible)</summary>
        public RectangleF CoverageExtent {
            get { return _CoverageExtent; }
            set {
                if (!this._CoverageExtent.Equals(value)) {
                    _isDirty = true;
                    this._CoverageExtent = value;
                }
            }
        }

        /// <summary>Gets or sets the X, Y coordinate extent of at least one tile of the tileset.</summary>
        public RectangleF DataExtent {
            get { return this._DataExtent; }
            set {
                if (!this._DataExtent.Equals(value)) {
                    _isDirty = true;
                    this._DataExtent = value;
                }
            }
        }

        /// <summary>Gets the list of defaulted tiles in this tileset.</summary>
        public IList<string> DefaultedTiles {
            get { return this._DefaultedTiles; }
        }

        /// <summary>Gets the names of the default tiles for this tileset.</summary>
        public IList<string> DefaultTileNames {
            get { return _DefaultTileNames; }
        }

        /// <summary>Gets or sets the description for this tileset.</summary>
        public string Description {
            get { return _Description; }
            set {
                if (!_Description.Equals(value)) {
                    _isDirty = true;
                    _Description = value;
                }
            }
        }

        /// <summary>Gets or sets the earliest point in time for a timespan when a tile appears in the tileset.</summary>
        public DateTime EarliestTile {
            get { return _EarliestTile; }
            set {
                if (!_EarliestTile.Equals(value)) {
                    _isDirty = true;
                    this._EarliestTile = value;
                }
            }
        }

        /// <summary>Determines whether this instance is dirty.</summary>
        public bool IsDirty {
            get { return _isDirty; }
        }

        /// <summary>Gets the maximum zoom extent of the tileset.</summary>
        public int MaximumZoomLevel {
            // Zoom levels are inclusive. Example: minimum 2 with depth 5 gives a maximum of 6.
            get { return _MinimumZoomLevel + _ZoomLevelDepth - 1; }
        }

        /// <summary>Gets or sets the minimum zoom extent of the tileset.</summary>
        public int MinimumZoomLevel {
            get { return _MinimumZoomLevel; }
            set {
                // Values outside 0 to 32 are rejected before the dirty check, so an invalid value
                // never changes state.
                if (value < 0 || value > 32) {
                    throw new ArgumentOutOfRangeException("value", "The default low zoom level of a tileset must be between 0 and 32.");
                }
                if (!_MinimumZoomLevel.Equals(value)) {
                    _isDirty = true;
                    _MinimumZoomLevel = value;
                }
            }
        }

        /// <summary>Gets or sets the description of the projection used on the map coordinates.</summary>
        public Projection Projection {
            get { return _Projection; }
            set {
                if (!_Projection.Equals(value)) {
                    _isDirty = true;
                    _Projection = value;
                }
            }
        }

        /// <summary>Gets or sets the resolution for a rendered tile when combining resulting src into a snapshot image.</summary>
        public TargetResolutions TargetResolution {
            get { return _TargetResolution; }
            set {
                if (!this._TargetResolution.Equals(value)) {
                    _isDirty = true;
                    this._TargetResolution = value;
                }
            }
        }

        /// <summary>Gets or sets the pixel height and width of the mapped elements that compose a tile.</summary>
        public TileSizes TileSize {
            get { return _TileSize; }
            set {
                if (!this._TileSize.Equals(value)) {
                    _isDirty = true;
                    this._TileSize = value;
                }
            }
        }

        /// <summary>Gets or sets the name of the tileset.</summary>
        public string Title {
            get { return _Title; }
            set {
                if (!_Title.Equals(value)) {
                    _isDirty = true;
                    _Title = value;
                }
            }
        }

        /// <summary>Gets or sets the total number of zoom levels in the tileset.</summary>
        public int ZoomLevelDepth {
            get { return _ZoomLevelDepth; }
            set {
                if (value < 1 || value > Tileset.DefaultMaximumZoomDepth) {
                    throw new ArgumentOutOfRangeException("value", "The default zoom depth of a tileset must be between 1 and " + Tileset.DefaultMaximumZoomDepth + ".");
                }

                // Unlike the other setters, this one always assigns and never marks the instance
                // dirty.
                _ZoomLevelDepth = value;
            }
        }

        /// <summary>Contains XML-related constants.</summary>
        public static class Xml {
            /// <summary>The name of the timestamp element.</summary>
            public const string TimestampElement = "earliestTile";

            /// <summary>The name of the attribute identifying the type of projection.</summary>
            public const string ProjectionTypeAttribute = "type";

            /// <summary>The name of the title element.</summary>
            public const string TitleElement = "title";

            /// <summary>The name of the description element.</summary>
            public const string DescriptionElement = "description";

            /// <summary>The name of the tile is defaulted element.</summary>
            public const string IsFrozenElement = "isFrozen";

            /// <summary>The name of the projection element.</summary>
            public const string ProjectionElement = "projection";

            /// <summary>The name of the default tile names element.</summary>
            public const string DefaultTileNamesElement = "defaultTileNames";

            /// <summary>The name of the coverage element.</summary>
            public const string CoverageElement = "coverageExtent";

            /// <summary>The name of the data extent element.</summary>
            public const string DataExtentElement = "dataExtent";

            /// <summary>The name of the tile size element.</summary>
            public const string TileSizeElement = "tileSize";

            /// <summary>The name of the target resolution element.</summary>
            public const string TargetResolutionElement = "targetResolution";

            /// <summary>The name of the minimum zoom level element.</summary>
            public const string ZoomLevelMinimumElement = "zoomLevelMinimum";

            /// <summary>The name of the zoom level depth element.</summary>
            public const string ZoomLevelDepthElement = "zoomLevelDepth";

            /// <summary>The name of the default tile name element.</summary>
            public const string DefaultTileNameElement = "defaultTileName";

            /// <summary>The name of the defaulted tiles element.</summary>
            public const string DefaultedTilesElement = "defaultedTiles";

            /// <summary>The name of the defaulted tile element, which can be deleted.</summary>
            public const string DefaultedTileElement = "defaultedTile";

            /// <summary>The tileset root element name.</summary>
            public const string RootElement = "tileset";
        }   
    } // end Class TilesetConfiguration
} // end Namespace Dradetro.TorveLin.Shapes
