/*
 * Draws one network line between two nodes on the geographic map as a two-point line, plus an
 * arrow-head polygon near the end node. The line is shifted sideways when other lines join the
 * same pair of nodes. The constructor computes the positions from the nodes' latitude and
 * longitude, applies a style in the line's own colour and builds the arrow. A GeoInfo change on
 * the path, or later on either node, recomputes both. Offsets depend on the GeoSegmentLine objects
 * already in the shared layer, so lines that are already on the map keep their positions until
 * their own GeoInfo changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Shapes;
using Dradetro.TorveLin.Shapes.Decorations;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Forms.GeoMap.Style;
using LanvoLor.GUI.Properties;
using Network = LanvoLor.Domain.Network.Network;
using Line = LanvoLor.Domain.Network.Line;

namespace LanvoLor.GUI.Forms.GeoMap
{
  public class GeoSegmentLine : LabeledLine
  {
    private GeoNetwork _geoNetwork;
    private Line _line;
    private Path _path;
    private Node _startNode;
    private Node _endNode;
    private Layer _segmentLineLayer;
    private Polygon _arrowHead;
    private bool _isFiltered;

    /// <summary>
    /// Initializes a new instance of the <see cref="GeoSegmentLine"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="geoNetwork">The geo network.</param>
    public GeoSegmentLine(Line line, Path path, Node startNode, Node endNode, GeoNetwork geoNetwork, Network currentNetwork, Layer segmentLineLayer)
      : base(new SegmentStyle(System.Drawing.Color.Blue, false, false))
    {
      _line = line;
      _path = path;
      _startNode = startNode;
      _endNode = endNode;
      _geoNetwork = geoNetwork;
      _segmentLineLayer = segmentLineLayer;
      _isFiltered = false;
      // Subscribed before the positions are computed, so later GeoInfo changes on the path trigger
      // a recompute.
      _path.PropertyChanged += _segment_PropertyChanged;
      AddSegmentPositions();
      // The line's colour is copied channel by channel into a System.Drawing.Color, and the
      // resulting style replaces the blue style passed to the base constructor.
      var color = _line.Color.Color;
      var col = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
      Style = new SegmentLineStyle(col, false, true);
      if (SetVisibility())
      {
        DrawArrow();
      }
    }

    public Path Path
    {
      get { return _path; }
      set 
      {
        // Moves the handler from the old path to the new one. Positions are not recomputed until
        // the new path raises a GeoInfo change.
        _path.PropertyChanged -= _segment_PropertyChanged;
        _path = value;
        _path.PropertyChanged += _segment_PropertyChanged;
      }
    }

    public override int ZOrder { get { return 55555554; } }

    public bool IsFiltered
    {
      get { return _isFiltered; }
      set
      {
        _isFiltered = value;
        SetVisibility();
      }
    }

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

    public Line Line
    {
      get { return _line; }
      set { _line = value; }
    }
    

    /// <summary>
    /// Segment the property changed.
    /// </summary>
    protected void _segment_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "GeoInfo")
      {
        Clear();

        AddSegmentPositions();

        if (SetVisibility())
        {
          DrawArrow();
        }
        // These subscriptions are renewed on every GeoInfo change, so each node keeps a single
        // handler.
        _startNode.PropertyChanged -= _segment_PropertyChanged;
        _endNode.PropertyChanged -= _segment_PropertyChanged;
        _startNode.PropertyChanged += _segment_PropertyChanged;
        _endNode.PropertyChanged += _segment_PropertyChanged;
      }
    }

    private void AddSegmentPositions()
    {
      int multiplier = 0;
      bool flip = false;
      // Counts the other lines in the layer that join the same two nodes in either direction.
      // Entries with this same Line are skipped, so this object does not count itself.
      foreach (GeoSegmentLine geoSegmentLine in _segmentLineLayer)
      {
        if ((geoSegmentLine.StartNode == _startNode && geoSegmentLine.EndNode == _endNode) ||
            (geoSegmentLine.StartNode == _endNode && geoSegmentLine.EndNode == _startNode))
        {
          if (geoSegmentLine.Line != _line)
          {
            multiplier++;
            // flip is set only when the first counted line runs from this line's end node to its
            // start node. Its direction, and so its perpendicular, is reversed, and flipping keeps
            // the two lines on different sides.
            if (geoSegmentLine.StartNode == _endNode && geoSegmentLine.EndNode == _startNode && multiplier == 1)
            {
              flip = true;
            }
          }
        }
      }

      // A node without coordinates leaves the line without positions, and nothing below runs.
      if (_startNode.Latitude == null || _startNode.Longitude == null) return;
      double valxb = (double)_startNode.Latitude; //y-Start
      double valyb = (double)_startNode.Longitude;//x-Start
      if (_endNode.Latitude == null || _endNode.Longitude == null) return;
      double valxe = (double)_endNode.Latitude; //y-end
      double valye = (double)_endNode.Longitude; //x-end
      // dir is the angle from start to end, with latitude as the sine part and longitude as the
      // cosine part, matching xCor and yCor. ndir points the opposite way.
      double dir = Math.Atan2(valxe - valxb, valye - valyb);
      double ndir = Math.Atan2(valxb-valxe, valyb- valye);

      double segmentHeight = 0.00025 * Settings.Default.ElementsSize;

      double lenb;

      // Offsets alternate sides and grow. Multiplier 1 gives +segmentHeight, 2 gives
      // -segmentHeight, 3 gives +2 segmentHeight and 4 gives -2 segmentHeight. With no other line,
      // lenb is 0 and the line runs straight between the nodes.
      if (multiplier > 0)
      {
        if (multiplier % 2 == 0)
        {
          lenb = -segmentHeight * multiplier / 2;
        }
        else
        {
          lenb = segmentHeight * (multiplier + 1) / 2;
        }
      }
      else
      {
        lenb = 0;
      }

      double perpendicul = (Math.PI / 2);
      if (flip)
      {
        perpendicul += Math.PI;
      }

      // ndir - perpendicul and dir + perpendicul are the same angle up to a full turn, so both
      // ends move by the same vector of length lenb along the line's normal, and the line stays
      // parallel. For dir = 0 and lenb = s, both latitudes drop by s and the longitudes stay the
      // same.
      double valxb1 = valxb - xCor(lenb, ndir - perpendicul);
      double valyb1 = valyb - yCor(lenb, ndir - perpendicul);

      double valxe1 = valxe - xCor(lenb, dir + perpendicul);
      double valye1 = valye - yCor(lenb, dir + perpendicul);

      // Each Position gets the shifted latitude first and the longitude second, both as
      // default-format strings.
      Add(new Position(valxb1.ToString(), valyb1.ToString()));
      Add(new Position(valxe1.ToString(), valye1.ToString()));
    }

    protected override void OnClick(EventArgs e)
    {
      base.OnClick(e);
    }

    protected override void OnSelected(GeographicObject item)
    {
      base.OnSelected(item);
      if (_arrowHead != null)
      {
        _arrowHead.Select();
      }
    }

    protected override void OnDeselected(GeographicObject item)
    {
      base.OnDeselected(item);
      if (_arrowHead != null)
      {
        _arrowHead.Deselect();
      }
    }

    protected override void OnMouseEnter(PositionEventArgs e)
    {
      base.OnMouseEnter(e);
      _geoNetwork.MouseOverObjectList.Add(this);
    }

    protected override void OnMouseLeave(PositionEventArgs e)
    {
      base.OnMouseLeave(e);
      _geoNetwork.MouseOverObjectList.Remove(this);
    }
    /// <summary>
    /// Visibility
    /// </summary>
    protected bool SetVisibility()
    {
      return true;
    }

    /// <summary>
    /// Draws the arrow.
    /// </summary>
    protected void DrawArrow()
    {
      if (_startNode.Latitude == null || _startNode.Longitude == null) return;
      var valxb = (double)_startNode.Latitude;
      var valyb = (double) _startNode.Longitude;
      if (_endNode.Latitude == null || _endNode.Longitude == null) return;
      var valxe = (double)_endNode.Latitude;
      var valye = (double)_endNode.Longitude;
      var dir = Math.Atan2(valxe - valxb, valye - valyb);
      // Distances are in degrees. The middle point sits 0.00065 back from the end node along the
      // line. The two outer points sit 0.001 from the end node at ±0.22 rad (about 12.6°), which
      // is roughly 0.00098 back and 0.00022 to either side.
      var offset = 0.00065;
      var len = 0.001;
      var finoffset = 0.0035;
      double angoffset = 0.22;

      var valxb1 = valxe - xCor(offset, dir);
      var valyb1 = valye - yCor(offset, dir);
      var valxb2 = valxe - xCor(len, dir + angoffset);
      var valyb2 = valye - yCor(len, dir + angoffset);
      var valxb3 = valxe - xCor(finoffset, dir);
      var valyb3 = valye - yCor(finoffset, dir);
      var valxb4 = valxe - xCor(len, dir - angoffset);
      var valyb4 = valye - yCor(len, dir - angoffset);

      List<Position> arrowPoints = new List<Position>();
      arrowPoints.Add(new Position(valxb2.ToString(), valyb2.ToString()));
      arrowPoints.Add(new Position(valxb1.ToString(), valyb1.ToString()));
      arrowPoints.Add(new Position(valxb4.ToString(), valyb4.ToString()));

      if (_path.IsEmpty)
      {
        _arrowHead = new Polygon(new SegmentStyle(System.Drawing.Color.Red, false, true), arrowPoints);
      }
      else
      {
        _arrowHead = new Polygon(new SegmentStyle(System.Drawing.Color.Blue, false, false), arrowPoints);
      }
    }

    private static double yCor(double len, double dir)
    {
      return len * Math.Cos(dir);
    }

    private static double xCor(double len, double dir)
    {
      return len * Math.Sin(dir);
    }
  }
}
