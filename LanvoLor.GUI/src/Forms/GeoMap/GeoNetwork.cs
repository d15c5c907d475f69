/*
 * Shows a network on an interactive map and keeps that map in step with the network's data. The
 * constructor creates the selection collections, sets up the map viewer with either a tile
 * background or the shapefiles in a local folder (chosen by Settings.Default.MapType), and then
 * fills three network layers: nodes, segments built from each path, and segments built from each
 * line's paths. Mouse clicks go to ordinary selection or, while IsCreatingPath is true, to
 * building NewPathNodes. Both read MouseOverObjectList, which this class reads but never fills.
 * The Refresh methods rebuild layers between SuspendPaint and ResumePaint, and queue the rebuilt
 * objects that were selected before into ItemsToSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Properties;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Gis;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes;
using Dradetro.TorveLin.Shapes.Decorations;
using Dradetro.TorveLin.Shapes.IO;
using Path = LanvoLor.Domain.Network.Path;
using Network = LanvoLor.Domain.Network.Network;

namespace LanvoLor.GUI.Forms.GeoMap
{
    /// <summary>
    /// Holds the map viewer, its layers and the selection state. It shares the viewer's Selection
    /// with the GeoNode and GeoSegment objects it creates, which receive this instance.
    /// </summary>
    public class GeoNetwork
    {
        #region Attributes

        /// <summary>
        /// Used to fill the context menu on a right click and to give wheel focus back after any
        /// mouse button is released.
        /// </summary>
        private GeoMapWindow _localWindow;

        /// <summary>
        /// Updated on every mouse move to the geographic position under the cursor. Until the first
        /// move it holds a default Position.
        /// </summary>
        private Dradetro.TorveLin.Position _mousePosition = new Dradetro.TorveLin.Position();
        /// <summary>
        /// The reload methods append each rebuilt object whose node, path or line id was selected
        /// before the reload. This class never clears the list, so entries from earlier reloads
        /// stay in it.
        /// </summary>
        private System.Collections.Generic.List<Dradetro.TorveLin.Shapes.GeographicObject> _itemsToSelect = new System.Collections.Generic.List<Dradetro.TorveLin.Shapes.GeographicObject>();
        /// <summary>
        /// Switches a left click between plain selection and adding the hovered nodes to
        /// _newPathNodes.
        /// </summary>
        private bool _isCreatingPath = false;
        /// <summary>
        /// These two flags decide whether LoadSegments or LoadSegmentsLine fills its layer.
        /// ChangeSegmentFilter, ShowPaths and ShowLines always set them to opposite values; at
        /// start, path segments are shown.
        /// </summary>
        internal bool ShowSegments = true;
        internal bool ShowSegmentsLines = false;

        /// <summary>
        /// Maps a shapefile's full path to its opened data source. loadGeographicMaps replaces the
        /// table on every call, so it only stops one path from being opened twice within a single
        /// call.
        /// </summary>
        private Hashtable _mapShpFiles = null;

        // Mouse over
        private ObservableCollection<GeographicObject> _mouseOverObjectList = null;

        // Selection
        private ObservableCollection<GeoNode> _selectedNodes = null;

        /// <summary>
        /// Ordered nodes of the path being built. A node clicked again appears as an extra hidden
        /// GeoNode copy.
        /// </summary>
        private ObservableCollection<GeoNode> _newPathNodes = null;

        private ObservableCollection<GeoSegment> _selectedSegments = null;

        /// <summary>
        /// Label decoration for VisibleLine. filterPlanningData recreates it each time a line is
        /// shown.
        /// </summary>
        private GeoLineDecoration _lineName = null;

        private Dradetro.TorveLin.Gis.Map _mapViewer = null;

        // Network layers
        private Layer _nodesLayer = new Layer();
        /// <summary>
        /// GeoSegment objects go here, and the red and blue arrow layers are handed to each
        /// GeoSegment's constructor. GeoSegmentLine objects go only into _segmentsLineLayer.
        /// </summary>
        private Layer _segmentsLayer = new Layer();
        private Layer _segmentsLineLayer = new Layer();
        private Layer _segmentsRedArrowLayer = new Layer();
        private Layer _segmentsBlueArrowLayer = new Layer();

        // Map layers
        private Layer _geographicLayer = new Layer();

        /// <summary>
        /// Set by FilterWindowData. _filterNodes also makes hidden nodes count in MapZoomCenter and
        /// SelectNodesInMap.
        /// </summary>
        private bool _filterNodes = false;
        private bool _filterNormalSegments = false;
        private bool _filterEmptySegments = false;

        #endregion Attributes

        public List<GeographicObject> ItemsToSelect
        {
            get { return _itemsToSelect; }
            set { _itemsToSelect = value; }
        }

        /// <summary>
        /// The setter swaps only the reference. The layers and mouse handlers stay attached to the
        /// viewer given to the constructor.
        /// </summary>
        public Dradetro.TorveLin.Gis.Map MapViewer
        {
            get { return _mapViewer; }
            set { _mapViewer = value; }
        }

        public Layer NodesLayer
        {
            get { return _nodesLayer; }
            set { _nodesLayer = value; }
        }

        public Layer GeographicLayer
        {
            get { return _geographicLayer; }
            set { _geographicLayer = value; }
        }

        #region Constructors

        /// <summary>
        /// The collections are created before InitializeMap and the loads, because the handlers and
        /// load methods use them. Passing true to the loads skips reading the viewer's selection
        /// and clearing the layers, since both are still empty.
        /// </summary>
        public GeoNetwork(Network currentNetwork,
        Dradetro.TorveLin.Gis.Map mapViewer, GeoMapWindow localWindow)
        {
            this.IsNodeMoving = false;

            this.CurrentNetwork = currentNetwork;

            _mapViewer = mapViewer;
            _localWindow = localWindow;

            _mouseOverObjectList = new ObservableCollection<GeographicObject>();

            _selectedNodes = new ObservableCollection<GeoNode>();
            _selectedSegments = new ObservableCollection<GeoSegment>();

            _newPathNodes = new ObservableCollection<GeoNode>();
            // Puts one Marker into each network layer before any network object is added.
            this.zOrderCorrection();

            this.InitializeMap();

            this.LoadNodes(true);
            this.LoadSegments(true);
            this.LoadSegmentsLine(true);
        }

        // Ensures that Segments drawn above Segments and Nodes drawn above Nodes
        private void zOrderCorrection()
        {
            // Each Marker stays only until its layer is cleared by a reload. For example,
            // LoadNodes(false) clears _nodesLayer and does not put the Marker back.
            _segmentsRedArrowLayer.Add(new Marker());
            _segmentsBlueArrowLayer.Add(new Marker());
            _segmentsLayer.Add(new Marker());
            _segmentsLineLayer.Add(new Marker());
            _nodesLayer.Add(new Marker());
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Only set when MapType is "Openstreetmap" or "Googlemaps". In shapefile mode it stays
        /// null.
        /// </summary>
        public Tileset Tileset
        {
            get;
            set;
        }

        public bool IsNodeMoving
        {
            get;
            set;
        }

        public GeoNode MovingNode
        {
            get;
            set;
        }

        public Network CurrentNetwork
        {
            get;
            private set;
        }
        public GeoMapWindow LocalWindow
        {
            get { return _localWindow; }
        }

        public Dradetro.TorveLin.Position MousePosition
        {
            get { return _mousePosition; }
            set { _mousePosition = value; }
        }

        public LanvoLor.Domain.Network.Line VisibleLine
        {
            get;
            set;
        }

        public ObservableCollection<GeographicObject> MouseOverObjectList
        {
            get { return _mouseOverObjectList; }
            set { _mouseOverObjectList = value; }
        }

        public ObservableCollection<GeoNode> SelectedNodes
        {
            get { return _selectedNodes; }
            set { _selectedNodes = value; }
        }

        public ObservableCollection<GeoSegment> SelectedSegments
        {
            get { return _selectedSegments; }
            set { _selectedSegments = value; }
        }

        #endregion Properties

        #region Map

        private void InitializeMap()
        {
            // The view starts at the full Mercator projected extent, and the corners are derived
            // from that same rectangle.
            _mapViewer.CurrentProjectedExtent = MercatorGeneric.Default.MaximumProjectedExtent;
            _mapViewer.CurrentProjectedCorners = RectangleFHelper.Corners(MercatorGeneric.Default.MaximumProjectedExtent);

            // GrayScaleTiles is passed to either tileset.
            switch (Settings.Default.MapType)
            {
                case "Openstreetmap":
                    this.Tileset = new TilesetOpenStreetMap(Settings.Default.GrayScaleTiles);
                    break;

                case "Googlemaps":
                    this.Tileset = new TilesetGoogleMaps(Settings.Default.GrayScaleTiles);
                    break;
            }

            // Any MapType other than "Shapefile" takes the tile branch.
            if (Settings.Default.MapType != "Shapefile")
            {
                // Zoom levels come from the tileset: its coverage ratio from tile size and target
                // resolution, and its minimum level and depth. ZoomMode is set to Fixed.
                this._mapViewer.ZoomLevelCoverageRatio = (Tileset.CalculateCoverageRatio((int)this.Tileset.TileSize, (int)this.Tileset.TargetResolution));
                this._mapViewer.ZoomMode = ZoomModes.Fixed;
                this._mapViewer.MinimumZoomLevel = this.Tileset.MinimumZoomLevel;
                this._mapViewer.ZoomLevelDepth = this.Tileset.ZoomLevelDepth;

                RectangleF dataExtent = this.Tileset.DataExtent;
                // Builds a rectangle with the same edges as the tileset's DataExtent. That
                // rectangle then becomes the projection's maximum extent before the projection is
                // assigned to the tileset.
                RectangleF dataExtent2 = RectangleF.FromLTRB(dataExtent.Left, this.Tileset.DataExtent.Top, this.Tileset.DataExtent.Right, this.Tileset.DataExtent.Bottom);
                Projection projection = MercatorGeneric.Default;
                projection.OverrideMaximumProjectedExtent(dataExtent2);
                this.Tileset.Projection = projection;
                this.Tileset.ShowingTileGrid = false;
                this.Tileset.ShowingMissingTiles = false;
                _geographicLayer.Add(this.Tileset);
                _nodesLayer.ZOrder = 55555556;
                _segmentsBlueArrowLayer.ZOrder = 55555552;
                _segmentsBlueArrowLayer.ZOrder = 55555551;

                // The layers are added in this order in both branches: background, path segments,
                // the two arrow layers, line segments, nodes, then StreamMonitor.Current.
                _mapViewer.Add(_geographicLayer);
                _mapViewer.Add(_segmentsLayer);
                _mapViewer.Add(_segmentsRedArrowLayer);
                _mapViewer.Add(_segmentsBlueArrowLayer);
                _mapViewer.Add(_segmentsLineLayer);
                _mapViewer.Add(_nodesLayer);

                _mapViewer.Add(StreamMonitor.Current);

                _mapViewer.Selection.IsAnimated = false;
                // Runs only after the tileset sits in a layer that has been added to the viewer.
                this.Tileset.LoadMapInfo(_mapViewer);
            }
            else
            {
                // Mirrors the current extent around the origin. For example, X = -20 and Y = -15
                // give LTRB(-20, -15, 20, 15). The current extent here is the one set from
                // MaximumProjectedExtent above.
                RectangleF dataExtent = this._mapViewer.CurrentProjectedExtent;
                RectangleF dataExtent2 = RectangleF.FromLTRB(dataExtent.X, this._mapViewer.CurrentProjectedExtent.Y, -this._mapViewer.CurrentProjectedExtent.X, -this._mapViewer.CurrentProjectedExtent.Y);
                Projection projection = MercatorGeneric.Default;
                projection.OverrideMaximumProjectedExtent(dataExtent2);
                _mapViewer.Projection = projection;
                // At this point the Background is the layer's only item. loadGeographicMaps
                // removes it and adds it again after the shapefiles.
                _geographicLayer.Add(new Background());
                this.loadGeographicMaps();

                // Fills with opaque white: ARGB 255, 255, 255, 255.
                Dradetro.TorveLin.Drawing.Styles.Style blackStyle = new FilledStyle(DisposalManager.SolidBrush(Color.FromArgb(255, 255, 255, 255)));

                // These rectangles cover the bands between 85 and 90 degrees latitude on each
                // side, across all longitudes.
                GeographicRectangle northPolePart = new GeographicRectangle(new Latitude("-85"), new Longitude("-180"), new Latitude("-90"), new Longitude("180"));
                GeographicRectangle southPolePart = new GeographicRectangle(new Latitude("90"), new Longitude("-180"), new Latitude("85"), new Longitude("180"));

                // Because this nested layer is neither a data source nor a Background,
                // loadGeographicMaps keeps it on later calls and re-adds it after the shapefiles.
                Layer __auxLayer = new Layer();
                __auxLayer.Add(new Polygon(blackStyle, northPolePart.ToArray()));
                __auxLayer.Add(new Polygon(blackStyle, southPolePart.ToArray()));
                _geographicLayer.Add(__auxLayer);

                _nodesLayer.ZOrder = 55555556;
                _segmentsBlueArrowLayer.ZOrder = 55555552;
                _segmentsBlueArrowLayer.ZOrder = 55555551;
                _mapViewer.Add(_geographicLayer);
                _mapViewer.Add(_segmentsLayer);
                _mapViewer.Add(_segmentsRedArrowLayer);
                _mapViewer.Add(_segmentsBlueArrowLayer);
                _mapViewer.Add(_segmentsLineLayer);
                _mapViewer.Add(_nodesLayer);
                _mapViewer.Add(StreamMonitor.Current);

                _mapViewer.Selection.IsAnimated = false;
            }

            // With the viewer's own right-button actions off, a right click only reaches
            // _mapViewer_MouseClick, which asks the window for the context menu. Only the middle
            // button drags to pan.
            _mapViewer.RightMouseDragAction = MouseDragAction.None;
            _mapViewer.RightMouseClickAction = MouseClickAction.None;
            _mapViewer.RightMouseDoubleClickAction = MouseDoubleClickAction.None;

            _mapViewer.MiddleMouseDragAction = MouseDragAction.Pan;
            _mapViewer.MiddleMouseClickAction = MouseClickAction.None;
            _mapViewer.MiddleMouseDoubleClickAction = MouseDoubleClickAction.None;

            // Hook user events
            _mapViewer.MouseClick += new System.Windows.Forms.MouseEventHandler(_mapViewer_MouseClick);
            _mapViewer.MouseDown += new System.Windows.Forms.MouseEventHandler(_mapViewer_MouseDown);
            _mapViewer.MouseUp += new System.Windows.Forms.MouseEventHandler(_mapViewer_MouseUp);
            _mapViewer.MouseMove += new System.Windows.Forms.MouseEventHandler(TorveLinMap_MouseMove);

            _mapViewer.AfterSelectionComplete += new EventHandler(_mapViewer_AfterSelectionComplete);
        }

        /// <summary>
        /// Carga en el mapa los mapas de tipo Shape
        /// </summary>
        private void loadGeographicMaps()
        {
            IList<string> mapToOpen = new List<string>();
            // Empties the layer and the file table, so every call reopens all shapefiles found in
            // the folder. The Background is added again at the end, after the files, followed by
            // any other objects the layer held, such as the tileset or the pole polygons.
            List<GeographicObject> keptObjects = new List<GeographicObject>();
            foreach (GeographicObject item in this._geographicLayer)
                if (!(item is GeographicDataSource) && !(item is Background))
                    keptObjects.Add(item);
            this._geographicLayer.Clear();
            this._mapShpFiles = new Hashtable();
            //Cargo todos los mapas que se encuetran en la carpeta Maps/*.SHP
            string mapFolder = @".\Maps\";
            string p_folder = mapFolder;
            DirectoryInfo dir;
            // The folder is created when it is missing, so GetFiles finds no files instead of
            // failing on a first run.
            bool exists = System.IO.Directory.Exists(p_folder);
            if (!exists || p_folder.Equals(string.Empty))
            {
                p_folder = mapFolder;
                if (!Directory.Exists(p_folder))
                    dir = Directory.CreateDirectory(p_folder);
                else//si existe no hacer nada, lo unico q se hace es guardar la informacion de la carpeta en en variable dir
                    dir = new DirectoryInfo(p_folder);
            }
            else
                dir = new System.IO.DirectoryInfo(p_folder);
            // Each match is opened below. Nothing here catches a failure from
            // GeographicDataSource.Open, so it reaches the constructor or RefreshSettings.
            FileInfo[] fil = dir.GetFiles("*.shp");
            foreach (FileInfo element in fil)
            {
                mapToOpen.Add(element.FullName);// Aqui guardo las rutas donde estan los mapas a cargar
            }
            foreach (string mapName in mapToOpen)
            {
                // Hashtable.Add throws on a key that already exists, and this check avoids that.
                if (!this._mapShpFiles.Contains(mapName))
                {
                    this._mapShpFiles.Add(mapName, Dradetro.TorveLin.Shapes.IO.GeographicDataSource.Open(mapName));
                }

                this._geographicLayer.Add(_mapShpFiles[mapName] as GeographicDataSource);
            }
            // Final order: shapefiles, then Background, then the kept objects. In tile mode, a
            // call from RefreshSettings also adds any shapefiles next to the tileset.
            this._geographicLayer.Add(new Background());
            foreach (GeographicObject item in keptObjects)
                this._geographicLayer.Add(item);
        }

        #endregion Map

        #region Network objects loading

        /// <summary>
        /// On a reload, it records the ids of the selected GeoNodes, deselects them and clears the
        /// layer. It then builds one GeoNode for each node that has both a latitude and a
        /// longitude; a node missing either one is skipped without a message.
        /// </summary>
        public void LoadNodes(bool firstload)
        {
            List<int> nodesIdToSelect = new List<int>();
            List<GeoNode> nodesToBeRemovedFromSelection = new List<GeoNode>();

            if (!firstload)
            {
                // The selected items are gathered first and deselected in a second loop, so
                // Selection.Items is not touched while it is being enumerated.
                foreach (GeographicObject gO in this.MapViewer.Selection.Items)
                {
                    if (gO is GeoNode)
                    {
                        nodesToBeRemovedFromSelection.Add((GeoNode)gO);
                        nodesIdToSelect.Add(((GeoNode)gO).Node.Id);
                    }
                }
                foreach (GeoNode geoNode in nodesToBeRemovedFromSelection)
                    geoNode.Deselect();

                // This also removes the Marker that zOrderCorrection added.
                _nodesLayer.Clear();
            }

            foreach (Node node in this.CurrentNetwork.Nodes)
            {
                // The try is per node, so a failure shows a message box and the loop goes on with
                // the next node.
                try
                {
                    if (node.Latitude.HasValue)
                    {
                        if (node.Longitude.HasValue)
                        {
                            GeoNode geoNode = new GeoNode(node, this);
                            _nodesLayer.Add(geoNode);

                            // The rebuilt node is queued in ItemsToSelect, not selected directly.
                            if (nodesIdToSelect.Contains(node.Id))
                                ItemsToSelect.Add(geoNode);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Joins the outer and inner message with two spaces. Without an inner
                    // exception, only the outer message is shown.
                    MessageBox.Show(exception.InnerException != null ? String.Format("{0}  {1}", exception.Message, (exception.InnerException.Message)) : exception.Message);
                }
            }
        }

        /// <summary>
        /// Carga en el mapa los marcadores GeoSegment correspondientes con
        /// los trayectos de la red actual, si la visualizacion actual del mapa
        /// muestra segmentos.
        /// firstLoad true para cuando vas a cargar los segmentos por primera vez
        /// false para cuando los vas a recargar
        /// </summary>
        /// <param name="firstLoad"></param>
        public void LoadSegments(bool firstLoad)
        {
            // Selection is remembered by path id. If any segment of a path was selected, every
            // rebuilt segment of that path is queued.
            List<int> segmentsIdToSelect = new List<int>();
            List<GeoSegment> segmentsToBeRemovedFromSelection = new List<GeoSegment>();

            if (!firstLoad)
            {
                foreach (GeographicObject gO in this.MapViewer.Selection.Items)
                {
                    if (gO is GeoSegment)
                    {
                        segmentsToBeRemovedFromSelection.Add((GeoSegment)gO);
                        segmentsIdToSelect.Add(((GeoSegment)gO).Path.Id);
                    }
                }
                foreach (GeoSegment geoSegment in segmentsToBeRemovedFromSelection)
                    geoSegment.Deselect();

                _segmentsLayer.Clear();
                _segmentsRedArrowLayer.Clear();
                _segmentsBlueArrowLayer.Clear();
            }
            // When ShowSegments is false, a reload leaves the three cleared layers empty.
            if (this.ShowSegments)
            {
                foreach (Path path in this.CurrentNetwork.Paths)
                {
                    try
                    {
                        Node auxNode = null;
                        // Builds one segment for each consecutive pair of nodes. A path A, B, C
                        // gives A-B and B-C; a path with fewer than two nodes gives none.
                        foreach (PathNode pathNode in path.PathNodes)
                        {
                            if (auxNode != null)
                            {
                                // Only the segment itself is added to _segmentsLayer here; the
                                // arrow layers are only handed to its constructor.
                                GeoSegment geoSegment = new GeoSegment(path, auxNode, pathNode.Node, this, CurrentNetwork, this._segmentsRedArrowLayer, this._segmentsBlueArrowLayer, this._segmentsLayer);
                                _segmentsLayer.Add(geoSegment);

                                if (segmentsIdToSelect.Contains(path.Id))
                                    ItemsToSelect.Add(geoSegment);
                            }
                            auxNode = pathNode.Node;
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.InnerException != null ? String.Format("{0}  {1}", exception.Message, exception.InnerException.Message) : exception.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Carga los segmentos que hacen uso de las lineas donde van las rutas de los autobuses
        /// </summary>
        /// <param name="firstLoad"></param>
        public void LoadSegmentsLine(bool firstLoad)
        {
            //para kguardar si estaba seleccionada la linea cdo eliminemos la capa
            List<int> segmentsLineIdToSelect = new List<int>();
            // Same pattern as LoadSegments, keyed by line id. Selecting one segment of a line
            // queues every segment of all that line's paths after the reload.
            List<GeoSegmentLine> segmentsLineToBeRemovedFromSelection = new List<GeoSegmentLine>();
            if (!firstLoad)
            {
                foreach (GeographicObject gO in this.MapViewer.Selection.Items)
                {
                    if (gO is GeoSegmentLine)
                    {
                        segmentsLineToBeRemovedFromSelection.Add((GeoSegmentLine)gO);
                        segmentsLineIdToSelect.Add(((GeoSegmentLine)gO).Line.Id);
                    }
                }

                foreach (GeoSegmentLine geoSegmentLine in segmentsLineToBeRemovedFromSelection)
                    geoSegmentLine.Deselect();

                _segmentsLineLayer.Clear();
            }

            // A path used by two lines yields two GeoSegmentLine objects over the same node pairs,
            // one for each line.
            if (this.ShowSegmentsLines)
            {
                foreach (LanvoLor.Domain.Network.Line line in this.CurrentNetwork.Lines)
                {
                    foreach (LinePath linePath in line.LinePathList)
                    {
                        Path path = linePath.Path;
                        try
                        {
                            Node auxNode = null;
                            foreach (PathNode pathNode in path.PathNodes)
                            {
                                if (auxNode != null)
                                {
                                    // Each object carries both the line and the path, and only
                                    // _segmentsLineLayer is passed in.
                                    GeoSegmentLine geoSegmentLine = new GeoSegmentLine(line, path, auxNode, pathNode.Node, this, CurrentNetwork, this._segmentsLineLayer);
                                    _segmentsLineLayer.Add(geoSegmentLine);

                                    if (segmentsLineIdToSelect.Contains(line.Id))
                                        ItemsToSelect.Add(geoSegmentLine);
                                }
                                auxNode = pathNode.Node;
                            }
                        }
                        catch (Exception exception)
                        {
                            // Same message format as the other loaders, built by concatenation.
                            if (exception.InnerException != null)
                                MessageBox.Show(exception.Message + "  " + exception.InnerException.Message);
                            else
                                MessageBox.Show(exception.Message);
                        }
                    }
                }
            }
        }

        #endregion Network objects loading

        #region Events

        /// <summary>
        /// Rebuilds the two tracked lists from the viewer's selection. Selected GeoSegmentLine
        /// objects go into neither list.
        /// </summary>
        private void _mapViewer_AfterSelectionComplete(object sender, EventArgs e)
        {
            _selectedNodes.Clear();
            _selectedSegments.Clear();

            foreach (GeographicObject geoObject in _mapViewer.Selection.Items)
            {
                if (geoObject is GeoNode)
                {
                    _selectedNodes.Add((GeoNode)geoObject);
                    continue;
                }

                if (geoObject is GeoSegment)
                {
                    _selectedSegments.Add((GeoSegment)geoObject);
                    continue;
                }
            }
        }

        private void TorveLinMap_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Converts the pixel location to a geographic position in the viewer's current view.
            this._mousePosition = this._mapViewer.PositionAt(e.Location);
        }

        /// <summary>
        /// A left click either selects what is under the cursor or extends the new path, depending
        /// on _isCreatingPath. A middle click does nothing here; panning is done by the viewer's
        /// middle-drag action.
        /// </summary>
        private void _mapViewer_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    if (!this._isCreatingPath)
                        SelectCurrentObjects();
                    else
                        AddPathNodesToList();
                    break;

                case System.Windows.Forms.MouseButtons.Right:
                    _localWindow.FillContextMenu();
                    break;

                case System.Windows.Forms.MouseButtons.Middle:
                    break;
            }
        }

        /// <summary>
        /// Clears the current selection, then appends each hovered GeoNode to _newPathNodes. A
        /// GeoNode already in the list is added again as a hidden copy with the same domain Node.
        /// Clicking A, B, then A gives [A, B, A'] with A' hidden. All three are selected, but only
        /// A and B go into _selectedNodes.
        /// </summary>
        public void AddPathNodesToList()
        {
            this.DeselectAll();
            foreach (GeographicObject pointedObject in this._mouseOverObjectList)
            {
                if (pointedObject is GeoNode)
                {
                    GeoNode aGeoNode = (GeoNode)pointedObject;
                    if (!this._newPathNodes.Contains(aGeoNode))
                    {
                        this._newPathNodes.Add(aGeoNode);
                    }
                    else//if repeated an invisible marker is added to the trajectory so that arrows dont overlap
                    {
                        GeoNode anotherGeoNode = new GeoNode(aGeoNode.Node, this);
                        anotherGeoNode.Visible = false;
                        this._newPathNodes.Add(anotherGeoNode);
                    }
                }
            }
            // The whole list is walked on every click, so the path built so far stays highlighted
            // after DeselectAll.
            foreach (GeographicObject pointedObject in this._newPathNodes)
            {
                if (pointedObject is GeoNode)
                    if (pointedObject.Visible == true)
                        this._selectedNodes.Add((GeoNode)pointedObject);
                pointedObject.Select();
            }
        }

        /// <summary>
        /// Every hovered object is selected, but only GeoNode and GeoSegment objects are tracked.
        /// Others, such as GeoSegmentLine, are selected without being tracked.
        /// </summary>
        private void SelectCurrentObjects()
        {
            DeselectAll();

            foreach (GeographicObject pointedObject in this._mouseOverObjectList)
            {
                if (pointedObject is GeoNode)
                    this._selectedNodes.Add((GeoNode)pointedObject);
                else if (pointedObject is GeoSegment)
                    this._selectedSegments.Add((GeoSegment)pointedObject);
                pointedObject.Select();
            }
        }

        /// <summary>
        /// Neither button starts any action on press.
        /// </summary>
        private void _mapViewer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    // Avoid register any action
                    break;

                case System.Windows.Forms.MouseButtons.Right:
                    // Avoid register any action
                    break;
            }
        }

        private void _mapViewer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    break;

                case System.Windows.Forms.MouseButtons.Right:
                    break;
            }
            // Runs after the release of any button, including the middle one.
            this._localWindow.ForceMapWheelFocus();
        }

        #endregion Events

        #region Filters

        private void filterPlanningData()
        {
            MapViewer.SuspendPaint();
            // With no filter flag and no VisibleLine, any existing label is only hidden.
            if (!this._filterNodes && !this._filterNormalSegments && !this._filterEmptySegments && this.VisibleLine == null)
            {
                if (this._lineName != null)
                    this._lineName.Hide();
            }
            else
            {
                // A filter is active but no line is chosen, so the label is hidden and taken off
                // the viewer.
                if (this.VisibleLine == null)
                {
                    if (this._lineName != null)
                        this._lineName.Hide();
                    _mapViewer.Remove(this._lineName);
                }
                else
                {
                    // The old label is removed and a new one is built for VisibleLine, added and
                    // shown. A new decoration is made on each call.
                    _mapViewer.Remove(this._lineName);
                    _lineName = new GeoLineDecoration(VisibleLine);
                    _mapViewer.Add(this._lineName);
                    this._lineName.Show();
                }
            }
            MapViewer.ResumePaint();
        }

        /// <summary>
        /// Clears the viewer's selection first, then calls Deselect on each tracked object before
        /// emptying both lists.
        /// </summary>
        public void DeselectAll()
        {
            MapViewer.Selection.Clear();

            for (int i = 0; i < this._selectedNodes.Count; i++)
                this._selectedNodes[i].Deselect();
            for (int i = 0; i < this._selectedSegments.Count; i++)
                this._selectedSegments[i].Deselect();
            this._selectedNodes.Clear();
            this._selectedSegments.Clear();
        }

        #endregion Filters

        // Need to reload all segments and nodes and lines
        public void RefreshAll()
        {
            // All three reloads share one SuspendPaint/ResumePaint pair, so the map is redrawn
            // once.
            MapViewer.SuspendPaint();
            LoadNodes(false);
            LoadSegments(false);
            LoadSegmentsLine(false);
            MapViewer.ResumePaint();
        }

        // Need to reload only lines
        public void RefreshLines()
        {
            MapViewer.SuspendPaint();
            LoadSegmentsLine(false);
            MapViewer.ResumePaint();
        }

        // Need to reload only nodes
        public void RefreshNodes()
        {
            MapViewer.SuspendPaint();
            LoadNodes(false);
            MapViewer.ResumePaint();
        }

        // Need to reload only segments
        public void RefreshSegments()
        {
            MapViewer.SuspendPaint();
            LoadSegments(false);
            MapViewer.ResumePaint();
        }

        /// <summary>
        /// Refresca el mapa por completo a tener en cuenta los cambios realizados en
        /// la configuracion de la aplicacion
        /// </summary>
        public void RefreshSettings()
        {
            // Reopens the folder's shapefiles whatever the MapType, then rebuilds every network
            // layer.
            this.loadGeographicMaps();
            this.RefreshAll();
        }

        /// <summary>
        /// Stores the three flags read by filterPlanningData, MapZoomCenter and SelectNodesInMap,
        /// then updates the line label.
        /// </summary>
        public void FilterWindowData(bool filterNodes, bool filterNormalSegments, bool filterEmptySegments, bool filterStops, bool filterTracks)
        {
            this._filterNodes = filterNodes;
            this._filterNormalSegments = filterNormalSegments;
            this._filterEmptySegments = filterEmptySegments;
            this.filterPlanningData();
        }

        /// <summary>
        /// Null clears the line label. For a line, the map zooms over all counted nodes, because
        /// MapZoomCenter() passes no node list.
        /// </summary>
        public void FilterDataByLine(LanvoLor.Domain.Network.Line line)
        {
            this.VisibleLine = line;
            filterPlanningData();
            if (line != null)
                this.MapZoomCenter();
        }

        /// <summary>
        /// Each call moves one zoom level.
        /// </summary>
        public void MapZoomIn()
        {
            this._mapViewer.ZoomIn(1);
        }

        public void MapZoomOut()
        {
            this._mapViewer.ZoomOut(1);
        }

        public void MapZoomCenter()
        {
            this.MapZoomCenter(null);
        }

        /// <summary>
        /// Toma al mapa de tematica zoom a toda la lista de nodos dada en el cuadro mayor posible
        /// de ser visualizado, esto sirve tanto para nodos como para puntos de transbordos
        /// si la lista es null tomar todos los nodos visibles existentes
        /// </summary>
        /// <param name="nodeList"></param>
        public void MapZoomCenter(IList<Node> nodeList)
        {
            // Computes the bounding box of the GeoNodes in _nodesLayer that are visible (or any,
            // when _filterNodes is set) and in nodeList (or all, when it is null). Nodes at 40N 3W
            // and 41N 2W give north 41N, south 40N, west 3W and east 2W. A single match zooms to
            // that node instead of a box.
            bool fixedZoom = false;
            Latitude north = Latitude.Empty;
            Latitude south = Latitude.Empty;
            Longitude west = Longitude.Empty;
            Longitude east = Longitude.Empty;
            int effectiveNodeCount = 0;
            GeoNode last_geoNode = null;

            foreach (GeographicObject geoObject in this._nodesLayer)
            {
                if (geoObject is GeoNode)
                {
                    GeoNode geoNode = (GeoNode)geoObject;
                    if (geoNode.Visible || this._filterNodes)
                        if (nodeList == null || nodeList.Contains(geoNode.Node))
                        {
                            #region posicion del nodo geo

                            Position geoDecimalPosition = geoNode.Location;
                            Latitude latitude = geoDecimalPosition.Latitude;
                            Longitude longitude = geoNode.Location.Longitude;

                            #endregion posicion del nodo geo

                            #region Lista de posiciones

                            if (north == Latitude.Empty || latitude.IsNorthOf(north))
                                north = latitude;
                            if (south == Latitude.Empty || latitude.IsSouthOf(south))
                                south = latitude;
                            if (west == Longitude.Empty || longitude.IsWestOf(west))
                                west = longitude;
                            if (east == Longitude.Empty || longitude.IsEastOf(east))
                                east = longitude;

                            #endregion Lista de posiciones

                            effectiveNodeCount++;
                            last_geoNode = geoNode;
                        }
                }
            }
            // All four bounds are set by the first matching node, so this test means at least one
            // node matched.
            if (north != Latitude.Empty && south != Latitude.Empty && west != Longitude.Empty && east != Longitude.Empty)
            {
                this._mapViewer.SuspendPaint();
                if (effectiveNodeCount == 1)
                {
                    #region casos en que solo 1 nodo en efecto(posible repetido o que no se muestra)

                    // Tile maps use the fixed-level zoom. Shapefile maps zoom to the node and then
                    // step out one level.
                    if (Settings.Default.MapType != "Shapefile")
                    {
                        if (!fixedZoom)
                            fixedZoom = true;
                        this._mapViewer.FixedLevelZoomTo(last_geoNode);
                    }
                    else
                    {
                        if (!fixedZoom)
                            fixedZoom = true;
                        this._mapViewer.ZoomTo(last_geoNode);
                        this._mapViewer.ZoomOut(1);
                    }

                    #endregion casos en que solo 1 nodo en efecto(posible repetido o que no se muestra)
                }
                else
                {
                    // The rectangle is built as north, west, south, east from the tracked
                    // extremes.
                    if (Settings.Default.MapType != "Shapefile")
                        this._mapViewer.FixedLevelZoomTo(new Dradetro.TorveLin.GeographicRectangle(north, west, south, east));
                    else
                    {
                        this._mapViewer.ZoomToRectangle(new Dradetro.TorveLin.GeographicRectangle(north, west, south, east));
                        this._mapViewer.ZoomOut(1);
                    }
                }
            }
            else if (nodeList == null && Settings.Default.MapType == "Shapefile")
            {
                _mapViewer.ZoomToFit();
            }
            // fixedZoom is set only in the single-node branch, where it repeats that same zoom on
            // last_geoNode.
            if (fixedZoom)
                if (Settings.Default.MapType != "Shapefile")
                    this._mapViewer.FixedLevelZoomTo(last_geoNode);
                else
                {
                    this._mapViewer.ZoomTo(last_geoNode);
                    this._mapViewer.ZoomOut(1);
                }
            this._mapViewer.ResumePaint();
        }

        /// <summary>
        /// Adds the matching nodes to the selection without deselecting others or updating
        /// _selectedNodes. A null list selects every counted node.
        /// </summary>
        public void SelectNodesInMap(IList<LanvoLor.Domain.Network.Node> nodeList)
        {
            foreach (GeographicObject geoObject in this._nodesLayer)
            {
                GeoNode geoNode = geoObject as GeoNode;
                if (geoNode == null)
                    continue;
                if ((geoNode.Visible || this._filterNodes))
                    if (nodeList == null || nodeList.Contains(geoNode.Node))
                    {
                        geoNode.Select();
                    }
            }
        }

        /// <summary>
        /// Selects every visible GeoSegment in _segmentsLayer without deselecting anything first.
        /// </summary>
        public void SelectSegmentsInMap(IList<Dradetro.TorveLin.Segment> segmentList)
        {
            foreach (GeographicObject geoObject in this._segmentsLayer)
            {
                GeoSegment geoSegment = geoObject as GeoSegment;
                if (geoSegment == null)
                    continue;
                if (geoSegment.Visible)
                {
                    geoSegment.Select();
                }
            }
        }

        /// <summary>
        /// Shows or hides the tiles or shapefiles, the Background and the pole bands together.
        /// </summary>
        public void GeographicLayerVisibility(bool localVisibility)
        {
            this._geographicLayer.Visible = localVisibility;
        }

        #region CreatePath

        public bool IsCreatingPath
        {
            get { return _isCreatingPath; }
            set { _isCreatingPath = value; }
        }

        public ObservableCollection<GeoNode> NewPathNodes
        {
            get { return _newPathNodes; }
            set { _newPathNodes = value; }
        }

        #endregion CreatePath

        public bool UpdateEditedNode(LanvoLor.Domain.Network.Node beforeUpdateNode, LanvoLor.Domain.Network.Node afterUpdateNode)
        {
            return true;
        }

        /// <summary>
        /// Rebuilds only the path segments and their arrow layers, keeping their selection through
        /// ItemsToSelect.
        /// </summary>
        public void UpdateEditedSegment()
        {
            MapViewer.SuspendPaint();
            LoadSegments(false);
            MapViewer.ResumePaint();
        }

        /// <summary>
        /// Converts the DecimalDegrees value with an explicit cast to decimal.
        /// </summary>
        public decimal DecimalLatitude(Latitude latitude)
        {
            return (decimal)latitude.DecimalDegrees;
        }

        public decimal DecimalLongitude(Longitude longitude)
        {
            return (decimal)longitude.DecimalDegrees;
        }

        /// <summary>
        /// Switches between path segments and line segments and reloads everything. It returns true
        /// when path segments are now shown.
        /// </summary>
        public bool ChangeSegmentFilter()
        {
            DeselectAll();
            if (this.ShowSegments)
            {
                this.ShowSegments = false;
                this.ShowSegmentsLines = true;
            }
            else
            {
                this.ShowSegments = true;
                this.ShowSegmentsLines = false;
            }
            this.RefreshAll();
            return this.ShowSegments;
        }

        /// <summary>
        /// Clears the selection first, so the reload finds nothing selected to restore.
        /// </summary>
        public void ShowPaths()
        {
            DeselectAll();

            this.ShowSegments = true;
            this.ShowSegmentsLines = false;
            this.RefreshAll();
        }

        /// <summary>
        /// Like ShowPaths, but afterwards only the line segments are loaded.
        /// </summary>
        public void ShowLines()
        {
            DeselectAll();

            this.ShowSegments = false;
            this.ShowSegmentsLines = true;
            this.RefreshAll();
        }
    }
}
