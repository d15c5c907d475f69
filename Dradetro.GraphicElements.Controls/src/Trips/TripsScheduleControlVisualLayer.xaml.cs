/*
 * Hosts a trips timetable on top of a ScheduleControlVisualLayer (scheduleControl), with time on
 * the horizontal ruler and nodes as vertical levels. It turns user actions into the many public
 * events, which private helpers raise only when a handler is attached. The splitter and
 * size-change handlers reposition elements. IsHoursOrLevelsZoom makes the size change that follows
 * a splitter drag skip its own repositioning. A left click on the canvas is routed by mode:
 * drawing a normal or empty trip (one click starts, the next ends), inserting an information
 * point, or selecting, where double clicks are detected by hand from per-element click times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Dradetro.WPF.UI;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;
using Path = System.Windows.Shapes.Path;

namespace Dradetro.GraphicElements.Controls.Trips
{

  public partial class TripsScheduleControlVisualLayer : UserControl
  {
    #region delegates and events

    public event TripDoubleClickDelegate OnTripDoubleClick;

    public event PassingTimeDragCompletedDelegate OnPassingTimeDragCompleted;

    public event PassingTimeDragDeltaDelegate OnPassingTimeDragDelta;

    public event NormalTripCreatedDelegate OnNormalTripCreated;
    
    public event EmptyTripCreatedDelegate OnEmptyTripCreated;

    public event TripDragCompletedDelegate OnTripDragCompletedDelegate;

    public event TripsDragCompletedDelegate OnTripsDragCompletedDelegate;

    public event TripEditDelegate OnTripEditDelegate;

    public event TripCutDelegate OnTripCutDelegate;

    public event TripCopyDelegate OnTripCopyDelegate;

    public event TripPasteDelegate OnTripPasteDelegate;

    public event TripsListDelegate OnTripsListDelegate;

    public event TripDeleteDelegate OnTripDeleteDelegate;

    public event CreatePeriodicTripsDelegate OnCreatePeriodicTripsDelegate;

    public event SelectTripsDelegate OnSelectTripsDelegate;

    public event InformationPointCreateDelegate OnInformationPointCreateDelegate;

    public event InformationPointDoubleClickDelegate OnInformationPointDoubleClickDelegate;

    public event InformationPointDragCompletedDelegate OnInformationPointDragCompletedDelegate;

    public event InformationPointDeleteDelegate OnInformationPointDeleteDelegate;

    public event NodeNameDoubleClickDelegate OnNodeNameDoubleClickDelegate;

    public event NodeNameHideDelegate OnNodeNameHideDelegate;

    public event NodeNameShowHiddenDelegate OnNodeNameShowHiddenDelegate;

    public event NodeNameDeleteDelegate OnNodeNameDeleteDelegate;

    public event NodeNameEditDelegate OnNodeNameEditDelegate;

    public event NodeNameMovedDelegate OnNodeNameMovedDelegate;

    public event ElementSelectedDelegate OnElementSelected;

    public event ElementDeselectAllDelegate OnDeselectAll;

    #endregion

    #region dlg implementation

    /// <summary>
    ///   Fires whenever a user double clicks on a element,
    ///   it is used when a user clicks on a trip to show the trip in trip editor
    /// </summary>
    /// <param name="tripId">trip id</param>
    private void TripDoubleClick(int tripId)
    {
      // The trip id comes from the caller, which the canvas click handler parses from the clicked
      // element's Tag.
      if (OnTripDoubleClick != null)
        OnTripDoubleClick(tripId);
    }

    /// <summary>
    ///   Fires whenever a user double clicks on a node name
    ///   it is used when a user clicks on a node name to show the node name in node name editor
    /// </summary>
    private void NodeNameDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // The label's Tag is expected to hold the node id as text, and a non-numeric Tag means no
      // event is raised.
      var lbl = sender as Label;
      int nodeId;
      if (OnNodeNameDoubleClickDelegate != null && lbl != null && int.TryParse(lbl.Tag.ToString(), out nodeId))
      {
          // The selected brush is set before the handler runs and restored after it returns, so
          // the label stays highlighted exactly as long as the handler call lasts.
          lbl.Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrushSelected"];
          OnNodeNameDoubleClickDelegate(nodeId);
          lbl.Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrush"];
      }
    }

    /// <summary>
    ///   Fires whenever a user double clicks the middle splitter
    ///   it is used to reset its position
    /// </summary>
    private void LevelGridSplitterMouseDoubleClick(object sender)
    {
      if (!(sender is GridSplitter))
        return;

      var gridSplitter = (GridSplitter) sender;
      // The splitter's Grid.Row attached value picks the levels-grid row whose height is reset to
      // RowMinDefaultHeight.
      var selectedRowIndex = (int) gridSplitter.GetValue(Grid.RowProperty);

      var grid = scheduleControl.gridLevelsPanel;
      grid.RowDefinitions[selectedRowIndex].Height = new GridLength(scheduleControl.RowMinDefaultHeight);
    }

    #endregion

    #region fields

    private const double EliDiam = 7; // Diameter of the monitoring point ellipses
    private const double TerminusEliDiam = 4; // Diameter of the terminal monitoring point ellipses

    private DateTime _startTime; // Time in the horizontal ruler (hours) corresponding to 0

    private Polyline _polylineTempDragEllipse;
    private Polyline _polylineTempNewNormalLine;
    private Polyline _polylineTempNewEmptyLine;

    /// <summary>
    /// Canvas children with a higher ZIndex draw on top, so passing times (100) sit under marks
    /// (200), which sit under trip polylines (1000).
    /// </summary>
    private const int PasssingTimesZindex = 100;
    private const int MarkZindex = 200;
    private const int PolylineZindex = 1000;

    private readonly List<UIElement> _dashTrips = new List<UIElement>();

    private const double CushionDivisor = 2.0;
    private const double ConnectorStrokeTickness = 2.0;
    private const double TxtBlockOffset = 5.0;
    private const double ImgMarkSmallWidth = 9;
    private const double ImgMarkSmallHeight = 16;
    private const string ForceHidden = "ForceHidden";
    private const string ForceVisibility = "ForceVisibility";

    /// <summary>
    /// Keys of the items that were selected just before the latest selection click, rebuilt on
    /// every such click.
    /// </summary>
    private ArrayList _backupElementsKeys = new ArrayList();

    /// <summary>
    /// X and Y position of the last click on the canvas that hasnt any element
    /// </summary>
    public Point LastCanvasPosition = new Point(0, 0);

    private double _pastePositon = -1;

    private Path _pathTempDragEllipse;

    private Dictionary<int, double> Levels = new Dictionary<int, double>();

    private bool _dragging = false; // Will be true when we click and drag a monitorin point ellipse

    private bool _newLineFirstPointClicked = false; // Will be true when we drawe a new line and we have already clicked the first point

    private List<Label> _nodesLabels = new List<Label>();

    private int _elementsCounter;
    private Label _nodeNameDragStart; // This is the label being dragged
    private GridSplitter _nodeNameLevelGridSplitterDragLastOver; // Stores the last splitter under the mouse Pointer while a label is being dragged
    private Point? _markCurrentPoint; // Stores the item selection point when we drag
    /// <summary>
    /// Time of the last click on each element in milliseconds (DateTime ticks divided by 10000),
    /// compared against the next click to detect a double click.
    /// </summary>
    private readonly Dictionary<Visual, long> _uiElementsClicks;
    private List<GridSplitter> _levelsGridSplitters;
    private GridSplitter _firstLevelGridSplitter;
    internal bool IsHoursOrLevelsZoom;
    /// <summary>
    /// Position of the last left button press in CanvasArea coordinates, stored before any mode
    /// branch uses it.
    /// </summary>
    private Point? _dragStartPoint;
    private bool _dragMoved;
    private TripsColors _tripsLineColors;
    private bool _tripsLineStyleNormal;
    private OrderedDictionary _tripsNodesHeights;

    /// <summary>
    /// Label following the mouse with the node and time under it, and the label in the hours
    /// header; both are made when the elements are inserted.
    /// </summary>
    private Label LblCurrentPositionInfo;
    private Label LblUpperRight;

    #endregion

    #region public members

    public bool ZoomDisabled { get; set; }
    public bool IsContextMenuEnabled { get; set; }
    public DateTime StartTime
    {
      get { return _startTime; }
      set { _startTime = value; }
    }

    public Canvas AllHoursCanvasArea { get; set; }
    public ScheduleControlVisualLayer ScheduleControl
    {
      get { return scheduleControl; }
    }

    public Grid GridLevelsPanel
    {
      get { return scheduleControl.gridLevelsPanel; }
    }

    public TripsList TripsList { get; set; }

    public TripsList TripsListCopy { get; set; }

    public SolidColorBrush LineColor { get; set; }

    public SolidColorBrush DragElementsLineColor { get; set; }

    public DoubleCollection DragStrokeDashArray { get; set; }

    public bool IsDrawingTrip { get; set; }

    public bool IsDrawingEmptyTrip { get; set; }

    public bool IsInsertingInformationPoint { get; set; }

    public bool IsDraggingMark { get; set; }

    public double CellDefaultLength
    {
      get { return scheduleControl.CellDefaultLength.Value; }
    }

    public double RowDefaultHeight
    {
      get { return scheduleControl.RowDefaultHeight.Value; }
    }

    /// <summary>
    /// Assigning the colours immediately reapplies the label line style and colour through
    /// SetTripsLabelLineStyleAndColor.
    /// </summary>
    public TripsColors TripsLineColors
    {
      get { return _tripsLineColors; }
      set
      {
        _tripsLineColors = value;
        SetTripsLabelLineStyleAndColor();
      }
    }

    public bool TripsLineStyleNormal
    {
      get { return _tripsLineStyleNormal; }
      set
      {
        _tripsLineStyleNormal = value;
        SetTripsLabelLineStyleAndColor();
      }
    }

    /// <summary>
    /// The LINQ query is deferred, so each enumeration re-reads scheduleControl.DesignerElements
    /// and reflects the selection at that moment.
    /// </summary>
    public IEnumerable<DesignerElementVisualLayer> SelectedItems
    {
      get
      {
        IEnumerable<DesignerElementVisualLayer> items =
          from item in scheduleControl.DesignerElements
          where item.IsSelected
          select item;

        return items;
      }
    }

    protected bool IsEditingNodeName { get; set; }

    protected bool IsDraggingNodeName { get; set; }

    public OrderedDictionary TripsNodesHeights
    {
      // Created on first read, so the getter never returns null, even after null has been
      // assigned.
      get { return _tripsNodesHeights ?? (_tripsNodesHeights = new OrderedDictionary()); }
      set { _tripsNodesHeights = value; }
    }

    public bool IsTripCopy { get; set; }

    public bool IsTripCut { get; set; }

    /// <summary>
    /// The filter state is not stored in a field; it is the visibility of the image with Uid
    /// "Trips_ImgFilter" in the upper-left stack panel, and is false when no such image exists.
    /// </summary>
    public bool IsFilteringTrips
    {
      get
      {
        var sp = ScheduleControl.stackPanelUpperLeft;
        foreach (var c in sp.Children)
        {
          if (!(c is Image))
            continue;

          var img = ((Image) c);
          if (img.Uid != "Trips_ImgFilter")
            continue;

          return img.Visibility == Visibility.Visible;
        }
        return false;
      }
      set
      {
        var sp = ScheduleControl.stackPanelUpperLeft;
        foreach (var c in sp.Children)
        {
          if (!(c is Image))
            continue;

          var img = ((Image) c);
          if (img.Uid != "Trips_ImgFilter")
            continue;

          // Only the first matching image is changed, and Collapsed rather than Hidden means the
          // image takes no layout space while filtering is off.
          img.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
          break;
        }
      }
    }

    public bool IsIndividualTripLineStyle { get; set; }

    public List<MenuItem> EmptySpaceExtraMenuItems { get; set; }

    public bool IsCreatePeriodicTripsVisible { get; set; }

    public bool IsViewNodeOnly { get; set; }

    #endregion

    #region ctor

    public TripsScheduleControlVisualLayer()
    {
      EmptySpaceExtraMenuItems = new List<MenuItem>();
      IsCreatePeriodicTripsVisible = true;
      IsContextMenuEnabled = true;
      // scheduleControl is a named XAML element that exists only after InitializeComponent, so its
      // settings below must come after this call.
      InitializeComponent();
      LineColor = Brushes.Black;

      DragElementsLineColor = Brushes.Gray;
        // The dash pattern is 5 units drawn and 5 units skipped, measured in multiples of the
        // stroke thickness.
        DragStrokeDashArray = new DoubleCollection { 5, 5};

        // The field is readonly, so it can only be created here in the constructor.
        _uiElementsClicks = new Dictionary<Visual, long>();

      // scheduleControl set propertyes

      scheduleControl.IsLevelDashed = true;
      scheduleControl.ImgAddLevelResourceName = "ImgSrcAddNode";
      scheduleControl.LabelAddLevelResourceName = "AddNode";
      scheduleControl.LabelControlType = "TripsExpanderHeader";
			ScheduleControl.ScheduleControlType = Duties.ScheduleControlTypes.Trips;
    }

    #endregion

    #region methods

    private void HoursSplittersDragDeltaEventDelegateEvent(object sender, DragDeltaEventArgs e)
    {
      // Both drag delta and drag completion reposition the elements, and the flag tells the
      // resulting size change not to reposition again.
      UpdateElementsPositions();
      IsHoursOrLevelsZoom = true;
    }

    private void HoursSplittersDragCompletedEventDelegateEvent(object sender, DragCompletedEventArgs e)
    {
      UpdateElementsPositions();
      IsHoursOrLevelsZoom = true;
    }

    private void LevelsSplittersDragCompletedEventDelegateEvent(object sender, DragCompletedEventArgs e)
    {
      // With a right-button drag or Ctrl held, every level row takes the height of the dragged
      // splitter's row.
      if (ScheduleControl.StartRightButtonDrag || Keyboard.Modifiers == ModifierKeys.Control)
      {
        if (sender is GridSplitter)
        {
          var gridSplitter = (GridSplitter) sender;
          // The row index is the suffix of the splitter name: "grdLevelsPanelSplitter3" gives 3.
          // If the suffix is not a number, no row is resized and StartRightButtonDrag stays set.
          var rowIndex = gridSplitter.Name.Substring("grdLevelsPanelSplitter".Length);

          int selectedRowIndex;
          if (int.TryParse(rowIndex, out selectedRowIndex))
          {
            var rowDefinitionCollection = GridLevelsPanel.RowDefinitions;
            foreach (var rowDefinition in rowDefinitionCollection)
            {
              rowDefinition.Height = rowDefinitionCollection[selectedRowIndex].Height;
            }

            ScheduleControl.StartRightButtonDrag = false;
          }
        }
      }
			// Heights are re-read after every levels splitter drag. Each value is cast to double,
			// so the entries must hold doubles.
			TripsNodesHeights = GetLevelsHeight();
	    var levelsHeights = new List<double>();
	    foreach (DictionaryEntry de in TripsNodesHeights)
	    {
		    levelsHeights.Add((double)de.Value);
	    }
	    // The heights are passed in the dictionary's order for the minimum/maximum zoom check.
	    ScheduleControl.IsLevelsMinOrMaxZoom(levelsHeights);
			UpdateElementsPositions();
			IsHoursOrLevelsZoom = true;
    }

    private void GridHoursPanelSizeChangedDelegateEvent(object sender, SizeChangedEventArgs e)
    {
      // The flag is consumed here: the first size change after a splitter drag is skipped and
      // clears the flag, so the next one repositions again.
      if (!IsHoursOrLevelsZoom)
      {
        UpdateElementsPositions();
      }
      else
      {
        IsHoursOrLevelsZoom = false;
      }
    }

    private void GridHoursLevelsSizeChangedDelegateEvent()
    {
    }

    private void CanvasAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      base.OnMouseDown(e);

      // Kept before branching because information point creation reads the level and time from
      // this point.
      _dragStartPoint = e.GetPosition(ScheduleControl.CanvasArea);

      // When both drawing flags are set, the normal trip wins. _newLineFirstPointClicked tells a
      // starting click from a finishing one.
      if (IsDrawingTrip == true || IsDrawingEmptyTrip == true)
      {
        scheduleControl.DeselectAllInCanvas();
        if (IsDrawingTrip)
        {
          if (_newLineFirstPointClicked == false)
            StartDrawingNewTrip(_polylineTempNewNormalLine);
          else
            EndDrawingNormalTrip(true);
        }
        else if (IsDrawingEmptyTrip)
        {
          if (_newLineFirstPointClicked == false)
            StartDrawingNewTrip(_polylineTempNewEmptyLine);
          else
            EndDrawingEmptyTrip(true);
        }
      }
      else if (IsInsertingInformationPoint) // information point
      {
        // Inserting is one-shot: the mode is cleared before the event is raised, so each new point
        // needs the mode switched on again. The level comes from Y through its level index, and
        // the time from X.
        IsInsertingInformationPoint = false;
        if (OnInformationPointCreateDelegate != null)
        {
          int levelId = GetItemId(scheduleControl.GetLevelIndexInY(_dragStartPoint.Value.Y));
          int pointTime = scheduleControl.GetIntTime(_dragStartPoint.Value.X);
          OnInformationPointCreateDelegate(levelId, pointTime);
        }
      }
      else
      {
        // check double click on the elements under the mouse
        var tickCount = DateTime.Now;
        // DateTime ticks are 100 ns each, so dividing by 10000 gives milliseconds.
        var lastTickCount = tickCount.Ticks/10000;

        // Taken before this click changes the selection.
        _backupElementsKeys = new ArrayList();
        foreach (var item in scheduleControl.SelectedItems)
        {
          _backupElementsKeys.Add(item.Key);
        }

        if (Keyboard.Modifiers != ModifierKeys.Control)
        {
          var collection = GetElementsInPointList(e, false, false);

          // If any element under the mouse is already selected, the current selection is left
          // unchanged and only OnElementSelected is raised.
          var containsSelectedItems = false;
          foreach (DesignerElementVisualLayer item in scheduleControl.SelectedItems)
          {
            if (collection.Contains(item))
              containsSelectedItems = true;
          }

          foreach (var item in collection)
          {
            if (item is DesignerElementVisualLayer)
            {
              var elementToCheck = ((DesignerElementVisualLayer) item).UiElement;

              // The first click on an element only records its time. Later clicks compare with the
              // stored time and then overwrite it.
              if (_uiElementsClicks.ContainsKey(elementToCheck))
              {
                var lastClick = _uiElementsClicks[elementToCheck];
                _uiElementsClicks[elementToCheck] = lastTickCount;

                var deltaLast = lastTickCount - lastClick;

                // Clicks at 1000 ms and 1300 ms give a delta of 300, which counts as a double
                // click. Clicks at 1000 and 1500 give 500, which does not. A delta of 0 is also
                // ignored.
                if ((deltaLast < 450) && (deltaLast > 0))
                {
                  // we have found a double click
                  var tag = (String)elementToCheck.GetValue(TagProperty);
                  if (tag != null)
                  {
                    int id;
                    if (int.TryParse(tag.Substring(0, tag.IndexOf(":")), out id))
                      TripDoubleClick(id);
                  }
                }
              }
              else
              {
                _uiElementsClicks.Add(elementToCheck, (DateTime.Now.Ticks/10000));
              }
            }
          }

          // After a click on unselected elements or empty space, the selection is cleared.
          // OnDeselectAll is raised only when nothing lies under the mouse, and each element hit
          // is then selected together with its group.
          if (!containsSelectedItems)
          {
            scheduleControl.DeselectAllInCanvas();

            if (collection.Count == 0)
            {
              if (OnDeselectAll != null)
                OnDeselectAll();
            }

            foreach (DesignerElementVisualLayer designerElementVisualLayer in collection)
            {
              scheduleControl.SelectedAllGroupElements(designerElementVisualLayer, false);
            }
          }
          else
          {
            if (OnElementSelected != null)
                OnElementSelected();
          }
        }
        else // control is pressed: group elements
        {
          // With Ctrl held, selection is handled by GetElementsInPointList with both flags true,
          // its result is not used, and the double-click tracking above is skipped.
          GetElementsInPointList(e, true, true);
        }
      }

      // Update the selected items in design the movement
      UpdateElementsSelectionVisuals();
      // This runs in every mode, so in the branch where an already-selected item was hit, handlers
      // receive OnElementSelected twice.
      if (OnElementSelected != null)
          OnElementSelected();

      // Marked handled so the mouse-down event does not continue to route to parent elements.
      e.Handled = true;
    }
#endregion
  }
}
