/*
 * Draws one directed link between two network nodes on a map as a line with a triangular
 * arrowhead, blue for a non-empty Path and red for an empty one. On construction
 * AddSegmentPositions searches the segments layer for other segments joining the same two nodes.
 * From these it decides whether this line is shifted sideways and whether its arrowhead is big,
 * and it may shrink and redraw the arrows of segments already there. DrawArrow then builds the
 * arrowhead in projected map coordinates and puts it on the red or blue arrow layer. A "GeoInfo"
 * change rebuilds the line from the node coordinates and redraws the arrow, while selection and
 * hover are mirrored onto the arrowhead and onto the GeoNetwork's MouseOverObjectList.
 */
using System;
using Dradetro.TorveLin.Shapes;
using LanvoLor.GUI.Forms.GeoMap.Style;
using System.Collections.Generic;
using System.Drawing;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Properties;
using Dradetro.TorveLin;

namespace LanvoLor.GUI.Forms.GeoMap
{
    public class GeoSegment : LabeledLine
    {
        #region Fields
        
        /// <summary>
        /// Owning map network; it supplies the MapViewer projection used by DrawArrow and the list
        /// of objects under the mouse.
        /// </summary>
        private GeoNetwork _geoNetwork;
        private Path _path;
        private Node _startNode;
        private Node _endNode;

        /// <summary>
        /// Arrowheads of empty paths go on the red layer and those of non-empty paths on the blue
        /// one; DrawArrow removes the old arrowhead from both before adding a new one.
        /// </summary>
        private Layer _segmentsRedArrowLayer;
        private Layer _segmentsBlueArrowLayer;
        /// <summary>
        /// Layer that AddSegmentPositions searches for other segments between the same two nodes.
        /// </summary>
        private Layer _segmentsLayer;
        /// <summary>
        /// Created by DrawArrow; it stays null if either node lacks a latitude or longitude when
        /// DrawArrow runs.
        /// </summary>
        private Polygon _arrowHead;
        private bool _isFiltered = false;

        /// <summary>
        /// Other segments found at construction that run in the same direction between the same
        /// nodes with a different Path; cleared when this segment is shifted aside.
        /// </summary>
        private List<GeoSegment> _segmentsList = new List<GeoSegment>();
        private List<GeoSegment> _inverseSegmentsList = new List<GeoSegment>();

        /// <summary>
        /// When true and the path is non-empty, DrawArrow uses the larger arrow geometry: tip 70,
        /// wings 104 and half-angle 0.22 rad, with the lengths multiplied by ElementsSize.
        /// </summary>
        private bool _isDefaultArrowBig = false;

        #endregion Fields

        #region Properties

        public Node StartNode
        {
            get { return _startNode; }
            set { _startNode = value; }
        }

        public Node EndNode
        {
            get { return _endNode; }
            set { _endNode = value; }
        }

        public Polygon ArrowHead
        {
            get { return _arrowHead; }
            set { _arrowHead = value; }
        }

        public bool IsDefaultArrowBig
        {
            get { return _isDefaultArrowBig; }
            set { _isDefaultArrowBig = value; }
        }

        public List<GeoSegment> SegmentsList
        {
            get { return _segmentsList; }
            set { _segmentsList = value; }
        }

        public List<GeoSegment> InverseSegmentsList
        {
            get { return _inverseSegmentsList; }
            set { _inverseSegmentsList = value; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Fields are assigned first because AddSegmentPositions reads the layers, nodes and path,
        /// and DrawArrow reads the network's projection. The line starts blue and turns red for an
        /// empty path once AddSegmentPositions has added its two points.
        /// </summary>
        public GeoSegment(Path path, Node startNode, Node endNode, GeoNetwork geoNetwork, Domain.Network.Network currentNetwork, Layer segmentsRedArrowLayer,
            Layer segmentsBlueArrowLayer, Layer segmentsLayer)
            : base(new SegmentStyle(Color.Blue, false, false))
        {
            this._path = path;
            this._startNode = startNode;
            this._endNode = endNode;
            this._geoNetwork = geoNetwork;
            this._segmentsRedArrowLayer = segmentsRedArrowLayer;
            this._segmentsBlueArrowLayer = segmentsBlueArrowLayer;
            this._segmentsLayer = segmentsLayer;
            this._isFiltered = false;

            // Listening to the path lets a later "GeoInfo" change rebuild the line and arrow.
            this._path.PropertyChanged += _segment_PropertyChanged;
            AddSegmentPositions();

            if (this._path.IsEmpty)
            {
                Style = new SegmentStyle(Color.Red, true, false);
            }

            if (SetVisibility())
            {
                DrawArrow();
            }
        }
        #endregion Constructors

        /// <summary>
        /// The setter moves the PropertyChanged handler from the old path to the new one, so only
        /// the current path triggers redraws; the geometry is not rebuilt here.
        /// </summary>
        public Path Path                                                      
        {
            get { return _path; }
            set
            {
                _path.PropertyChanged -= _segment_PropertyChanged;
                _path = value;
                _path.PropertyChanged += _segment_PropertyChanged;
            }
        }

        /// <summary>
        /// Fixed draw order for the line; the arrowheads use 55555551 (red) and 55555552 (blue).
        /// </summary>
        public override int ZOrder
        {
            get { return 55555550; }
        }

        public bool IsFiltered
        {
            get { return _isFiltered; }
            set
            {
                _isFiltered = value;
                SetVisibility();
            }
        }

        /// <summary>
        /// On a "GeoInfo" change the line is rebuilt straight from the node coordinates, without
        /// any sideways offset from AddSegmentPositions, and the arrow is redrawn. The handler then
        /// also listens to both nodes, so a "GeoInfo" change on a node runs the same rebuild.
        /// </summary>
        protected void _segment_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GeoInfo")
            {
                this.Clear();
                base.Add(new Position(_startNode.Latitude.ToString(), _startNode.Longitude.ToString()));
                base.Add(new Position(_endNode.Latitude.ToString(), _endNode.Longitude.ToString()));

                if (SetVisibility())
                {
                    DrawArrow();
                }

                _startNode.PropertyChanged += _segment_PropertyChanged;
                _endNode.PropertyChanged += _segment_PropertyChanged;
            }
        }

        /// <summary>
        /// Keeps the arrowhead's selection in step with the line; this needs DrawArrow to have
        /// already created _arrowHead.
        /// </summary>
        protected override void OnSelected(GeographicObject item)
        {
            base.OnSelected(item);
            _arrowHead.Select();
        }

        protected override void OnDeselected(GeographicObject item)
        {
            base.OnDeselected(item);
            _arrowHead.Deselect();
        }

        /// <summary>
        /// While the mouse is over the segment, the segment stays in the network's
        /// MouseOverObjectList; OnMouseLeave removes it again.
        /// </summary>
        protected override void OnMouseEnter(PositionEventArgs e)
        {
            base.OnMouseEnter(e);
            this._geoNetwork.MouseOverObjectList.Add(this);
        }

        protected override void OnMouseLeave(PositionEventArgs e)
        {
            base.OnMouseLeave(e);
            this._geoNetwork.MouseOverObjectList.Remove(this);
        }

        protected bool SetVisibility()
        {
            return true;
        }

        /// <summary>
        /// Chooses the two points of the line. Every other GeoSegment in the layer that joins the
        /// same two nodes in either direction with a different Path counts as an overlap. Reverse
        /// overlaps set inverseExists, and same-direction overlaps go to
        /// segmentsReallyOverlapingInv and SegmentsList.
        /// </summary>
        private void AddSegmentPositions()
        {
            Position auxStart = new Position(), auxEnd = new Position();
            bool sameAs = false;
            int numberOfSegmentsReallyOverlapping = 0;
            bool inverseExists = false;
            bool pathIsEmptyInverseFound = false;
            bool pathIsNotEmptyInverseFound = false;
            bool firstTime = true;
            List<GeoSegment> segmentsReallyOverlaping = new List<GeoSegment>();
            List<GeoSegment> segmentsReallyOverlapingInv = new List<GeoSegment>();

            foreach (GeographicObject obj in _segmentsLayer)
            {
                if (obj is GeoSegment)
                {
                    var objS = (GeoSegment) obj;
                    if ((objS.StartNode == _startNode && objS.EndNode == _endNode) || (objS.StartNode == _endNode && objS.EndNode == _startNode))
                    {
                        if (objS.Path != _path)
                        {
                            segmentsReallyOverlaping.Add(objS);
                            // The segment is to be added
                            numberOfSegmentsReallyOverlapping++;
                            // Only the first overlap found sets a flag, by whether its path is
                            // empty, so exactly one of the two found-flags is true once any
                            // overlap exists.
                            if (firstTime)
                            {
                                if (objS.Path.IsEmpty)
                                {
                                    pathIsEmptyInverseFound = true;
                                }
                                else
                                {
                                    pathIsNotEmptyInverseFound = true;
                                }
                                firstTime = false;
                            }

                            // A reverse overlap only sets inverseExists;
                            // segmentsReallyOverlapingInv and SegmentsList receive the
                            // same-direction overlaps, whose arrows may later be shrunk.
                            if (objS.StartNode == _endNode && objS.EndNode == _startNode)
                            {
                                inverseExists = true;
                            }
                            else
                            {
                                segmentsReallyOverlapingInv.Add(objS);
                                SegmentsList.Add((GeoSegment) obj);
                            }
                        }
                    }
                }
            }

            // If either node lacks coordinates, no points are added and the line stays empty;
            // SegmentsList has already been filled by then.
            if (_startNode.Latitude == null || _startNode.Longitude == null)
            {
                return;
            }

            // Latitude is used as x and longitude as y, with the nullable decimals cast to double.
            double x0 = (double)((decimal)_startNode.Latitude);
            double y0 = (double)((decimal)_startNode.Longitude);

            if (_endNode.Latitude == null || _endNode.Longitude == null)
            {
                return;
            }

            double x1 = (double)((decimal)_endNode.Latitude);
            double y1 = (double)((decimal)_endNode.Longitude);

            // The angle is taken as Atan2(dx, dy), from the longitude axis toward latitude, which
            // matches xCor using sin and yCor using cos; angleInv is the opposite direction, angle
            // plus or minus pi.
            double angle = Math.Atan2(x1 - x0, y1 - y0);
            double angleInv = Math.Atan2(x0 - x1, y0 - y1);

            // Sideways offset in degrees; for example, ElementsSize 10 gives 0.0004.
            double len = 0.00004 * Settings.Default.ElementsSize;

            double decrementSize = 0;

            // decrementSize becomes -len, moving this line aside, when its path emptiness differs
            // from the first overlap's, and stays 0 otherwise. When the line moves, same-direction
            // overlaps get small arrows and are redrawn, and SegmentsList is cleared. A non-empty
            // path gets the big arrow only if the first overlap is also non-empty and, when a
            // reverse overlap exists, no same-direction overlap has an empty path.
            if (numberOfSegmentsReallyOverlapping > 0)
            {
                if (inverseExists) // tengo tanto la forma [-->] como la [<--]
                {
                    if (pathIsNotEmptyInverseFound)
                    {
                        if (_path.IsEmpty) //ESTE SEGMENTO ES UN CAMINO A ELIMINAR
                        {
                            decrementSize = -len;
                            shrinkDefaultArrows(segmentsReallyOverlapingInv);
                            SegmentsList.Clear();
                            IsDefaultArrowBig = false;
                        }
                        else
                        {
                            bool pathIsEmptyInverseFoundOnlySegment = false;
                            foreach (GeoSegment segment in segmentsReallyOverlapingInv)
                            {
                                if (segment.Path.IsEmpty)
                                {
                                    pathIsEmptyInverseFoundOnlySegment = true;
                                    break;
                                }
                            }
                            if (pathIsEmptyInverseFoundOnlySegment)
                            {
                                IsDefaultArrowBig = false;
                            }
                            else
                            {
                                IsDefaultArrowBig = true;
                            }
                            decrementSize = 0;
                        }

                    }
                    else if (pathIsEmptyInverseFound)
                    {
                        if (_path.IsEmpty) //ESTE SEGMENTO ES UN CAMINO A ELIMINAR
                        {
                            decrementSize = 0;
                        }
                        else
                        {
                            decrementSize = -len;
                            shrinkDefaultArrows(segmentsReallyOverlapingInv);
                            SegmentsList.Clear();
                        }
                        IsDefaultArrowBig = false;
                    }
                }
                else if (pathIsNotEmptyInverseFound)
                {
                    if (_path.IsEmpty) //ESTE SEGMENTO ES UN CAMINO A ELIMINAR
                    {
                        decrementSize = -len;
                        shrinkDefaultArrows(segmentsReallyOverlapingInv);
                        SegmentsList.Clear();
                        IsDefaultArrowBig = false;
                    }
                    else
                    {
                        IsDefaultArrowBig = true;
                        decrementSize = 0;
                    }
                }
                else if (pathIsEmptyInverseFound)
                {
                    if (_path.IsEmpty) //ESTE SEGMENTO ES UN CAMINO A ELIMINAR
                    {
                        decrementSize = 0;
                    }
                    else
                    {
                        decrementSize = -len;
                        shrinkDefaultArrows(segmentsReallyOverlapingInv);
                        SegmentsList.Clear();
                    }
                    IsDefaultArrowBig = false;
                } 
                   
                // With two or more overlaps, the line reuses the Start and End of the last
                // overlapping segment whose path emptiness matches this one's, so matching paths
                // share one drawn line; this overrides the computed offset.
                if (numberOfSegmentsReallyOverlapping > 1)
                {
                    foreach (var segment in segmentsReallyOverlaping)
                    {
                        if (_path.IsEmpty)
                        {
                            if (segment.Path.IsEmpty)
                            {
                                sameAs = true;
                                auxStart = segment.Start;
                                auxEnd = segment.End;
                            }
                        }
                        else if (!_path.IsEmpty)
                        {
                            if (!segment.Path.IsEmpty)
                            {
                                sameAs = true;
                                auxStart = segment.Start;
                                auxEnd = segment.End;
                            }
                        }
                    }
                }
            }
            else
            {
                // With no overlap the line sits on the node coordinates, and a non-empty path gets
                // the big arrow.
                decrementSize = 0;
                if (!_path.IsEmpty)
                {
                    IsDefaultArrowBig = true;
                }
            }

            // The turn is pi/2, or 3pi/2 when a reverse segment exists, so the shift goes to the
            // opposite side. Both ends shift by the same vector because angleInv - perpendicular
            // and angle + perpendicular differ by a multiple of 2pi, so the line moves parallel by
            // len; with decrementSize 0 the points are the node coordinates.
            double perpendicular = Math.PI / 2;
            if (inverseExists)
            {
                perpendicular += Math.PI;
            }

            double xAux = x0 - xCor(decrementSize, (angleInv - perpendicular));
            double yAux = y0 - yCor(decrementSize, (angleInv - perpendicular));
            double xAux2 = x1 - xCor(decrementSize, (angle + perpendicular));
            double yAux2 = y1 - yCor(decrementSize, (angle + perpendicular));

            if (sameAs)
            {
                base.Add(auxStart);
                base.Add(auxEnd);
            }
            else
            {
                base.Add(new Position(xAux.ToString(), yAux.ToString()));
                base.Add(new Position(xAux2.ToString(), yAux2.ToString()));
            }
        }

        /// <summary>
        /// Makes each listed segment's arrow small: it clears the segment's big flag, removes its
        /// arrowhead from the blue layer and has DrawArrow build it again. The parameter hides the
        /// SegmentsList property.
        /// </summary>
        private void shrinkDefaultArrows(List<GeoSegment> SegmentsList)
        {
            foreach (GeoSegment geoSegment in SegmentsList)
            {
                geoSegment.IsDefaultArrowBig = false;
                _segmentsBlueArrowLayer.Remove(geoSegment.ArrowHead);
                geoSegment.DrawArrow();
            }
        }

        /// <summary>
        /// Builds the arrowhead in projected coordinates, so its size is in map units rather than
        /// degrees, with northing used as x and easting as y. The tip sits radialSize back from the
        /// end node along the line, and the two wing points sit segmentLength back, turned by plus
        /// and minus arrowAngle. For example, with ElementsSize 1 a small blue arrow has its tip 75
        /// units before the end and its wings 100 units back at ±0.17 rad.
        /// </summary>
        protected void DrawArrow()
        {
            Position geoStartPos;
            Position geoEndPos;

            // Returns without building an arrowhead if either node lacks coordinates; any existing
            // arrowhead is then left where it is.
            if (_startNode.Latitude == null || _startNode.Longitude == null) return;

            geoStartPos = new Position(new Latitude((double)((decimal)_startNode.Latitude)),
                            new Longitude((double)((decimal)_startNode.Longitude)));

            if (_endNode.Latitude == null || _endNode.Longitude == null) return;

                geoEndPos = new Position(new Latitude((double)((decimal)_endNode.Latitude)),
                                        new Longitude((double)((decimal)_endNode.Longitude)));

                ProjectedCoordinate projectedCoordinateA = _geoNetwork.MapViewer.Projection.ToProjectedCoordinate(geoStartPos);
                double startProjectedCoordinateA_X = projectedCoordinateA.NorthingValue;
                double startProjectedCoordinateA_Y = projectedCoordinateA.EastingValue;
                ProjectedCoordinate projectedCoordinateB = _geoNetwork.MapViewer.Projection.ToProjectedCoordinate(geoEndPos);
                double endProjectedCoordinateB_X = projectedCoordinateB.NorthingValue;
                double endProjectedCoordinateB_Y = projectedCoordinateB.EastingValue;

                double angleA = Math.Atan2(endProjectedCoordinateB_X - startProjectedCoordinateA_X,
                    endProjectedCoordinateB_Y - startProjectedCoordinateA_Y);

                double radialSize;
                int newSize = LanvoLor.GUI.Properties.Settings.Default.ElementsSize;
                // Empty paths always use the big geometry; non-empty paths follow
                // IsDefaultArrowBig.
                if (!_path.IsEmpty)
                {
                    if (IsDefaultArrowBig)
                    {
                        radialSize = (70) * newSize;
                    }
                    else
                    {
                        radialSize = (75) * newSize;
                    }
                }
                else
                {
                    radialSize = (70) * newSize;
                }

                double segmentLength;
                if (!_path.IsEmpty)
                {
                    if (IsDefaultArrowBig)
                    {
                        segmentLength = (104) * newSize;
                    }
                    else
                    {
                        segmentLength = (100) * newSize;
                    }
                }
                else
                {
                    segmentLength = (104) * newSize;
                }

                double arrowAngle;
                if (!_path.IsEmpty)
                {
                    if (IsDefaultArrowBig)
                    {
                        arrowAngle = (0.22);
                    }
                    else
                    {
                        arrowAngle = (0.17);
                    }
                }
                else
                {
                    arrowAngle = (0.22);
                }

                // Subtracting the xCor and yCor parts steps back from the end point toward the
                // start along the line's direction.
                double xAB = endProjectedCoordinateB_X - xCor(radialSize, angleA);
                double yAB = endProjectedCoordinateB_Y - yCor(radialSize, angleA);

                double xArrPoint1 = endProjectedCoordinateB_X - xCor(segmentLength, angleA + arrowAngle);
                double yArrPoint1 = endProjectedCoordinateB_Y - yCor(segmentLength, angleA + arrowAngle);
                double xArrPoint2 = endProjectedCoordinateB_X - xCor(segmentLength, angleA - arrowAngle);
                double yArrPoint2 = endProjectedCoordinateB_Y - yCor(segmentLength, angleA - arrowAngle);
                // ToPosition takes easting first, then northing; the points run wing, tip, wing.
                List<Position> positions = new List<Position>()
                                               {
                                                   _geoNetwork.MapViewer.Projection.ToPosition(yArrPoint1, xArrPoint1),
                                                   _geoNetwork.MapViewer.Projection.ToPosition(yAB, xAB),
                                                   _geoNetwork.MapViewer.Projection.ToPosition(yArrPoint2,
                                                                                             xArrPoint2)
                                               };

                // The old arrowhead is removed from both layers because the path may have switched
                // between empty and non-empty since the arrowhead was drawn.
                if (_arrowHead != null)
                {
                    _segmentsRedArrowLayer.Remove(_arrowHead);
                    _segmentsBlueArrowLayer.Remove(_arrowHead);
                }
                    
                if (_path.IsEmpty)
                {
                    _arrowHead = new Polygon(new SegmentStyle(Color.Red, false, true), positions)
                                     {ZOrder = 55555551};
                    _segmentsRedArrowLayer.Add(_arrowHead);
                }
                else
                {
                    _arrowHead = new Polygon(new SegmentStyle(Color.Blue, false, false), positions)
                                     {ZOrder = 55555552};
                    _segmentsBlueArrowLayer.Add(_arrowHead);
                }
        }

        /// <summary>
        /// yCor and xCor split a length len at direction dir into its cos and sin parts; for
        /// example, dir 0 gives x 0 and y len, which matches the Atan2(x, y) angles above.
        /// </summary>
        double yCor(double len, double dir)
        {
            return len * Math.Cos(dir);
        }
    
        double xCor(double len, double dir)
        {
            return len * Math.Sin(dir);
        }
    }
}
