// The base class of the library's tile sets (TilesetOpenStreetMap, TilesetGoogleMaps), which was
// not shipped with it. It is written from those subclasses, TilesetConfiguration, Tile and the
// Map, with only the members they use: a grid of tiles per zoom level laid over the projection's
// data extent (2^(level+1) tiles a side), a local folder of tile files, and a background thread
// that loads queued tiles from that folder into memory.
namespace Dradetro.TorveLin.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Threading;
    using Dradetro.TorveLin.Drawing;
    using Dradetro.TorveLin.Gis;
    using Dradetro.TorveLin.Projections;

    /// <summary>
    /// The map services a tile set can come from.
    /// </summary>
    public enum TypesOfMap
    {
        OpenStreetMap,
        GoogleMaps
    }

    /// <summary>
    /// The side of a tile in pixels.
    /// </summary>
    public enum TileSizes
    {
        Size64 = 64,
        Size128 = 128,
        Size256 = 256,
        Size512 = 512
    }

    /// <summary>
    /// The screen resolution, in dots per inch, tiles are made for.
    /// </summary>
    public enum TargetResolutions
    {
        Dpi72 = 72,
        Dpi96 = 96,
        Dpi120 = 120
    }

    /// <summary>
    /// A set of map tiles kept in a local folder.
    /// </summary>
    public abstract class Tileset : GeographicObject
    {
        public const TileSizes DefaultTileSize = TileSizes.Size256;
        public const TargetResolutions DefaultTargetResolution = TargetResolutions.Dpi96;
        public const int DefaultMaximumZoomDepth = 18;

        /// <summary>
        /// From this zoom level on, grayscale tiles are kept under their own file names.
        /// </summary>
        public const int DeepZoomLevel = 10;

        internal static readonly object DirectoryAccessSyncRoot = new object();

        private readonly TypesOfMap _typeOfMap;
        private readonly string _path;
        private readonly TilesetConfiguration _configuration;
        private readonly Dictionary<string, Tile> _memoryTiles = new Dictionary<string, Tile>();
        private Thread _loadingThread;
        private bool _isDisposed;
        private int _currentZoomLevel;
        private int _zOrder;
        private Matrix[] _tileCoordinateReverseTransforms;

        protected internal Rectangle CurrentTileBox;
        protected internal int Margin = 1;
        protected internal readonly List<string> EmptyTiles = new List<string>();
        protected internal readonly List<Tile> TilesToLoad = new List<Tile>();
        protected internal readonly List<Tile> DefaultTiles = new List<Tile>();
        protected internal readonly AutoResetEvent LoadingWaitHandle = new AutoResetEvent(false);
        protected internal Matrix WorldReverseTransform = new Matrix();
        protected internal Map LevelZeroMap;

        protected Tileset(TypesOfMap typeOfMap, string path)
        {
            _typeOfMap = typeOfMap;
            _path = string.IsNullOrEmpty(path)
                        ? System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorveLin"), typeOfMap.ToString())
                        : path;
            _configuration = TilesetConfiguration.Exists(_path) ? TilesetConfiguration.Open(_path) : new TilesetConfiguration();
            if (_configuration.Projection != null)
            {
                Projection = _configuration.Projection;
            }
            if (_configuration.ZoomLevelDepth < 1)
            {
                _configuration.ZoomLevelDepth = DefaultMaximumZoomDepth;
            }
            _currentZoomLevel = _configuration.MinimumZoomLevel;
            IsProjectedExtentNeeded = true;
        }

        /// <summary>
        /// How many inches of screen one tile covers at its target resolution.
        /// </summary>
        public static float CalculateCoverageRatio(int tileSize, int targetResolution)
        {
            return (float)tileSize / targetResolution;
        }

        /// <summary>
        /// The zoom level whose tiles (2^(level+1) a side) best fit the width of the extent.
        /// </summary>
        public static int GetZoomLevel(Projection projection, RectangleF projectedExtent)
        {
            if (projectedExtent.Width <= 0)
            {
                return 0;
            }
            double ratio = projection.MaximumProjectedExtent.Width / projectedExtent.Width;
            int level = (int)Math.Floor(Math.Log(ratio, 2.0)) - 1;
            return level < 0 ? 0 : level;
        }

        /// <summary>
        /// The projected rectangle covered by a box of tile indices.
        /// </summary>
        public static RectangleF GetTileProjectedExtent(Matrix tileCoordinateReverseTransform, Rectangle tileBox)
        {
            PointF[] corners = { new PointF(tileBox.Left, tileBox.Top), new PointF(tileBox.Right, tileBox.Bottom) };
            tileCoordinateReverseTransform.TransformPoints(corners);
            return RectangleF.FromLTRB(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[0].Y, corners[1].Y),
                                       Math.Max(corners[0].X, corners[1].X), Math.Max(corners[0].Y, corners[1].Y));
        }

        /// <summary>
        /// The box of tile indices covering the projected extent at a zoom level.
        /// </summary>
        public Rectangle GetTileCoordinates(int zoomLevel, RectangleF projectedExtent)
        {
            using (Matrix forward = TileCoordinateReverseTransforms[zoomLevel].Clone())
            {
                forward.Invert();
                PointF[] corners = { new PointF(projectedExtent.Left, projectedExtent.Top), new PointF(projectedExtent.Right, projectedExtent.Bottom) };
                forward.TransformPoints(corners);
                int left = (int)Math.Floor(Math.Min(corners[0].X, corners[1].X));
                int top = (int)Math.Floor(Math.Min(corners[0].Y, corners[1].Y));
                int right = (int)Math.Ceiling(Math.Max(corners[0].X, corners[1].X));
                int bottom = (int)Math.Ceiling(Math.Max(corners[0].Y, corners[1].Y));
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        /// <summary>
        /// The tile already loaded into memory, or null.
        /// </summary>
        public Tile GetMemoryTile(int zoomLevel, int x, int y)
        {
            lock (_memoryTiles)
            {
                Tile tile;
                _memoryTiles.TryGetValue(Tile.GetTileNameString(zoomLevel, x, y, IsGrayScale), out tile);
                return tile;
            }
        }

        /// <summary>
        /// Drops the tiles held in memory and the list of missing tiles, so the next repaint
        /// loads them again (LanvoLor.GUI's GeoMapWindow calls it before a repaint).
        /// </summary>
        public void ClearTileMemory()
        {
            lock (_memoryTiles)
            {
                _memoryTiles.Clear();
            }
            EmptyTiles.Clear();
        }

        /// <summary>
        /// True when the tile's file is in the tile folder.
        /// </summary>
        public bool TileExists(int zoomLevel, int x, int y, bool isGrayScale)
        {
            return File.Exists(GetTileFilePath(Tile.GetTileNameString(zoomLevel, x, y, isGrayScale)));
        }

        private string GetTileFilePath(string tileName)
        {
            return System.IO.Path.Combine(_path, tileName + ".png");
        }

        /// <summary>
        /// Ties the tile set to the map that shows it: takes the map's projection, lays the
        /// level-zero world image (512 pixels a side) over the data extent and starts loading tiles.
        /// </summary>
        public void LoadMapInfo(Map map)
        {
            LevelZeroMap = map;
            map.Projection = Projection;
            RectangleF extent = DataExtent;
            WorldReverseTransform = new Matrix(extent.Width / 512f, 0, 0, extent.Height / 512f, extent.Left, extent.Top);
            _tileCoordinateReverseTransforms = null;
            Directory.CreateDirectory(_path);
            if (_loadingThread == null)
            {
                _loadingThread = new Thread(LoadTiles) { IsBackground = true, Name = "Tile loader" };
                _loadingThread.Start();
            }
        }

        /// <summary>
        /// Loads each queued tile's image from the tile folder into memory, then repaints.
        /// </summary>
        private void LoadTiles()
        {
            while (!_isDisposed)
            {
                LoadingWaitHandle.WaitOne();
                if (_isDisposed)
                {
                    break;
                }
                Tile[] queued;
                lock (TilesToLoad)
                {
                    queued = TilesToLoad.ToArray();
                    TilesToLoad.Clear();
                }
                bool loaded = false;
                foreach (Tile tile in queued)
                {
                    string name = tile.GetFileName(IsGrayScale);
                    string filePath = GetTileFilePath(name);
                    if (!File.Exists(filePath))
                    {
                        continue;
                    }
                    Image image;
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        image = new Bitmap(Image.FromStream(stream));
                    }
                    lock (_memoryTiles)
                    {
                        if (!_memoryTiles.ContainsKey(name))
                        {
                            _memoryTiles.Add(name, new Tile(Projection, image, tile.ZoomLevel, tile.X, tile.Y));
                            loaded = true;
                        }
                    }
                }
                if (loaded)
                {
                    Refresh();
                }
            }
        }

        protected override RectangleF CalculateProjectedExtent()
        {
            return DataExtent;
        }

        protected override void OnProjectionChanged(Projection previous, Projection current)
        {
            base.OnProjectionChanged(previous, current);
            _tileCoordinateReverseTransforms = null;
        }

        public override void Search(PointF projectedLocation, List<GeographicObject> results)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                LoadingWaitHandle.Set();
                // Managed parts are released only on an explicit Dispose; from the finalizer they
                // may already be finalized themselves.
                if (disposing)
                {
                    lock (_memoryTiles)
                    {
                        foreach (Tile tile in _memoryTiles.Values)
                        {
                            tile.Dispose();
                        }
                        _memoryTiles.Clear();
                    }
                    _configuration.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// For each zoom level, the transform from tile indices to projected coordinates.
        /// </summary>
        protected internal Matrix[] TileCoordinateReverseTransforms
        {
            get
            {
                if (_tileCoordinateReverseTransforms == null)
                {
                    RectangleF extent = DataExtent;
                    var transforms = new Matrix[MaximumZoomLevel + 1];
                    for (int level = 0; level < transforms.Length; level++)
                    {
                        float tilesPerSide = (float)Math.Pow(2.0, level + 1);
                        transforms[level] = new Matrix(extent.Width / tilesPerSide, 0, 0, extent.Height / tilesPerSide, extent.Left, extent.Top);
                    }
                    _tileCoordinateReverseTransforms = transforms;
                }
                return _tileCoordinateReverseTransforms;
            }
        }

        internal TilesetConfiguration Configuration
        {
            get { return _configuration; }
        }

        public TypesOfMap TypeOfMap
        {
            get { return _typeOfMap; }
        }

        public string Path
        {
            get { return _path; }
        }

        public bool IsGrayScale { get; set; }

        public bool ShowingTileGrid { get; set; }

        public bool ShowingMissingTiles { get; set; }

        public int CurrentZoomLevel
        {
            get { return _currentZoomLevel; }
            set { _currentZoomLevel = Math.Max(MinimumZoomLevel, Math.Min(MaximumZoomLevel, value)); }
        }

        public int MinimumZoomLevel
        {
            get { return _configuration.MinimumZoomLevel; }
        }

        public int MaximumZoomLevel
        {
            get { return _configuration.MaximumZoomLevel; }
        }

        public int ZoomLevelDepth
        {
            get { return _configuration.ZoomLevelDepth; }
        }

        public TileSizes TileSize
        {
            get { return _configuration.TileSize; }
        }

        public TargetResolutions TargetResolution
        {
            get { return _configuration.TargetResolution; }
        }

        /// <summary>
        /// The projected area the tiles cover: the configured one, else the projection's whole extent.
        /// </summary>
        public RectangleF DataExtent
        {
            get { return _configuration.DataExtent.IsEmpty ? Projection.MaximumProjectedExtent : _configuration.DataExtent; }
        }

        public override bool IsEmpty
        {
            get { return false; }
        }

        public override bool IsSelectable
        {
            get { return false; }
        }

        public override int ZOrder
        {
            get { return _zOrder; }
            set { _zOrder = value; }
        }
    }
}
