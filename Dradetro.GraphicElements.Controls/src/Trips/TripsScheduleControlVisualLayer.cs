/*
 * Lets users edit the node (level) rows and the trips drawn on a schedule grid, acting on the
 * inner scheduleControl. Dragging a node-name label onto another reorders TripsList.Nodes, then
 * redraws the labels and reapplies row heights keyed by node id. The Start overloads wire
 * scheduleControl's events to this layer's handlers and build the initial elements. The update
 * methods keep three structures in step whenever a trip is drawn or removed: the DesignerElements
 * and TripsDesignerElements lists, the GroupDesignerElements map keyed by group name, and the
 * canvas visuals. Zoom, level height, line style, information point and selection methods also act
 * through scheduleControl.
 */
using Dradetro.GraphicElements.Controls.Trips.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls.Trips
{
    public partial class TripsScheduleControlVisualLayer : UserControl, IComponentConnector
    {
        #region Fields

        #endregion Fields

        #region Event Handlers

        #region Node Names

        #endregion Node Names

        #region Gantt Labels Lower Left

        /// <summary>
        /// Runs the show-hidden-nodes command from a node-name context menu. The label the menu was
        /// opened on is tinted with the selected brush only while the delegate runs, then set back
        /// to the normal brush. Nothing happens when no delegate is attached.
        /// </summary>
        private void NodeNameShowHiddenCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnNodeNameShowHiddenDelegate != null)
            {
                // Expects the MenuItem to sit directly in a ContextMenu that is shown through a
                // Popup; PlacementTarget is the element the menu was opened on.
                var parent = ((sender as MenuItem).Parent as ContextMenu).Parent as Popup;
                var item1 = parent.PlacementTarget;
                Label labelNodeLowerLeft = null;

                if (item1 is Label)
                {
                    labelNodeLowerLeft = (Label)item1;
                    labelNodeLowerLeft.Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrushSelected"];
                }

                // Set before the delegate runs so the delegate's handlers can see that a node name
                // is being edited.
                IsEditingNodeName = true;

                // The command parameter is unboxed straight to int, so it must be a boxed int.
                OnNodeNameShowHiddenDelegate((int)e.Parameter);

                if (labelNodeLowerLeft != null)
                {
                    labelNodeLowerLeft.Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrush"];
                }
            }
        }

        private void NodeNameDeleteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnNodeNameDeleteDelegate != null)
            {
                OnNodeNameDeleteDelegate((int)e.Parameter);
            }
        }

        /// <summary>
        /// Enables or disables every item each time a label's menu opens, so the menu follows the
        /// current IsContextMenuEnabled value. Every item must be a MenuItem, because the result of
        /// the cast is used without a check.
        /// </summary>
        private void LowerLeft_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var labelLowerLeft = (Label)sender;

            foreach (var contextMenuItem in labelLowerLeft.ContextMenu.Items)
            {
                var menuItem = contextMenuItem as MenuItem;
                menuItem.IsEnabled = IsContextMenuEnabled;
            }
        }

        /// <summary>
        /// Builds a new menu on each right-click over the lower-left scroll viewer and replaces the
        /// previous one. Its single item carries a fresh RoutedCommand bound to
        /// NodeNameShowHiddenCmdExecuted.
        /// </summary>
        private void LowerLeftMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var cm = new ContextMenu()
            {
                Style = (Style)Resources["ContextMenuStyle"]
            };

            var cmdShowHidden = new RoutedCommand();

            var itemShowHiddenLinesNodes = scheduleControl.GetMenuItem("ContextMenu_LabelNodeName_ShowHiddenNodes",
                "Image_ShowHiddenNodes", "MenuItemStyleDoubleBorder", (-1), cmdShowHidden,
                new ExecutedRoutedEventHandler(NodeNameShowHiddenCmdExecuted));

            // Captures the enabled state when the menu is built; this menu is not on a label, so
            // LowerLeft_ContextMenuOpening does not refresh it.
            itemShowHiddenLinesNodes.IsEnabled = IsContextMenuEnabled;

            cm.Items.Add(itemShowHiddenLinesNodes);

            scheduleControl.svLowerLeft.ContextMenu = cm;
        }

        /// <summary>
        /// Starts a possible drag by recording the pressed label and tinting it. The splitter
        /// fields are passed by reference, so scheduleControl can fill them. NodeNameDragEnter acts
        /// only when both the label and _levelsGridSplitters are set.
        /// </summary>
        private void NodeNamePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _nodeNameDragStart = sender as Label;
            if (_nodeNameDragStart != null)
            {
                _nodeNameDragStart.Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrushDragStart"];
            }

            scheduleControl.LevelMouseLeftButtonDown(ref _firstLevelGridSplitter, ref _levelsGridSplitters);
        }

        /// <summary>
        /// Ends a press that did not become a drag by restoring the label's brush and forgetting
        /// the drag source.
        /// </summary>
        private void NodeNamePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_nodeNameDragStart != null)
            {
                _nodeNameDragStart.Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrush"];
            }

            _nodeNameDragStart = null;
        }

        /// <summary>
        /// Starts a drag while the left button is held over a label whose Tag parses as a node id.
        /// The matching Node goes into the data object under the "selectedNode" format, which
        /// NodeNameDrop reads back.
        /// </summary>
        private void NodeNameMouseMove(object sender, MouseEventArgs e)
        {
            var label = sender as Label;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                int nodeId;

                if (label != null && Int32.TryParse(label.GetValue(FrameworkElement.TagProperty).ToString(), out nodeId))
                {
                    var node = TripsList.Nodes.Find(o => o.Id == nodeId);

                    var data = new DataObject("selectedNode", node);

                    IsDraggingNodeName = true;

                    // DoDragDrop blocks until the drop or cancel has finished, so the reset on the
                    // next line runs after NodeNameDrop.
                    DragDrop.DoDragDrop(label, data, DragDropEffects.Move);

                    ResetNodeNameDragVisuals();
                }
            }
        }

        /// <summary>
        /// Lets scheduleControl mark the splitter under the pointer, using the row of the source
        /// label. The splitter it returns is stored in _nodeNameLevelGridSplitterDragLastOver so
        /// ResetNodeNameDragVisuals can restore its style.
        /// </summary>
        private void NodeNameDragEnter(object sender, DragEventArgs e)
        {
            if (_nodeNameDragStart != null && _levelsGridSplitters != null)
            {
                scheduleControl.LevelDragEnter(sender, _nodeNameDragStart, (int)_nodeNameDragStart.GetValue(Grid.RowProperty), ref _nodeNameLevelGridSplitterDragLastOver, ref _levelsGridSplitters);
            }
        }

        /// <summary>
        /// Moves the dragged node to the position of the node whose label received the drop, then
        /// rebuilds the labels. Example with nodes [A,B,C,D]: dragging A (0) onto C (2) removes
        /// index 0 to give [B,C,D], then inserts at 2 to give [B,C,A,D], so A lands after C.
        /// Dragging D (3) onto B (1) gives [A,D,B,C], so D lands before B.
        /// </summary>
        private void NodeNameDrop(object sender, DragEventArgs e)
        {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            if (e.Data.GetDataPresent("selectedNode"))
            {
                var dragNode = e.Data.GetData("selectedNode") as Node;
                if (dragNode != null)
                {
                    int dropNodeId;

                    if (Int32.TryParse(((Label)sender).GetValue(FrameworkElement.TagProperty).ToString(), out dropNodeId))
                    {
                        var dropNode = TripsList.Nodes.Find(o => o.Id == dropNodeId);

                        var oldIndex = TripsList.Nodes.IndexOf(dragNode);
                        var newIndex = TripsList.Nodes.IndexOf(dropNode);

                        // Dropping a label on itself gives equal indexes and changes nothing.
                        if (oldIndex != newIndex)
                        {
                            OnNodeNameDropped(sender);

                            // The removal happens before the insertion, so newIndex counts
                            // positions in the shortened list, as traced in the example above.
                            TripsList.Nodes.RemoveAt(oldIndex);
                            TripsList.Nodes.Insert(newIndex, dragNode);

                            if (OnNodeNameMovedDelegate != null)
                            {
                                // Listeners get the indexes from before the move and the id of the
                                // moved node.
                                OnNodeNameMovedDelegate(oldIndex, newIndex, dragNode.Id);
                            }

                            // The old labels are taken off gridLevelsPanel and the list is emptied
                            // before DrawItems creates new labels in the new node order.
                            foreach (var label in _nodesLabels)
                            {
                                scheduleControl.gridLevelsPanel.Children.Remove(label);
                            }

                            _nodesLabels.Clear();

                            DrawItems(TripsList.Nodes, false, true);
                            // SetLevelsVisuals looks heights up by node id rather than by row, so
                            // each node keeps its height in its new row.
                            SetLevelsVisuals(TripsNodesHeights);
                            UpdateElementsPositions();
                        }
                    }
                }
            }

            // Runs whether or not a move happened, so a cancelled or invalid drop still clears the
            // drag tint and the splitter highlight.
            ResetNodeNameDragVisuals();

            Cursor = null;
            Mouse.OverrideCursor = null;
        }

        private void OnNodeNameDropped(object sender)
        {
        }

        /// <summary>
        /// Undoes the drag feedback and clears both drag fields. It runs after DoDragDrop returns
        /// and again at the end of a drop; the second run does nothing because both fields are
        /// already null.
        /// </summary>
        private void ResetNodeNameDragVisuals()
        {
            if (_nodeNameDragStart != null)
            {
                _nodeNameDragStart.Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrush"];
            }

            _nodeNameDragStart = null;

            if (_nodeNameLevelGridSplitterDragLastOver != null)
            {
                _nodeNameLevelGridSplitterDragLastOver.Style = (Style)Resources["ScheduleControlGridSplitters"];
            }

            _nodeNameLevelGridSplitterDragLastOver = null;
        }

        #endregion Gantt Labels Lower Left

        #endregion Event Handlers

        #region Methods

        #region Start

        /// <summary>
        /// Start canvas empty
        /// </summary>
        public void StartEmpty()
        {
            Start(true);
        }

        /// <summary>
        /// Start canvas with all elements
        /// </summary>
        public void Start()
        {
            Start(false);
        }

        /// <summary>
        /// Start canvas, isToStartEmpty=false creates all elements
        /// </summary>
        /// <param name="isToStartEmpty"></param>
        public void Start(bool isToStartEmpty)
        {
            // NumberItems is set only for a full start; an empty start leaves it at whatever value
            // it already had.
            if (!isToStartEmpty)
            {
                scheduleControl.NumberItems = TripsList.Nodes.Count;
            }

            // default
            scheduleControl.RowMinHeight = 4;

            scheduleControl.Start();

            // upper left because same panel
            var sp = scheduleControl.stackPanelUpperLeft;

            // Width and Height of NaN mean automatic size in WPF. The image starts collapsed, so
            // it takes no space until it is shown.
            var imageFilter = new Image
            {
                Name = "Trips_ImgFilter",
                Uid = "Trips_ImgFilter",
                Source = (ImageSource)Resources["ImgSrcFilter16"],
                ToolTip = Resources["ImgFilterToolTip"].ToString(),
                Width = Double.NaN,
                Height = Double.NaN,
                Margin = new Thickness(5F),
                HorizontalAlignment = HorizontalAlignment.Right,
                Visibility = Visibility.Collapsed
            };

            imageFilter.SetValue(Grid.ColumnProperty, 0);

            sp.Children.Add(imageFilter);

            // These subscriptions are added on every call to Start and none are removed here, so
            // each extra call adds another run of every handler.
            scheduleControl.OnGridHoursSplittersDragDeltaEventDelegate += HoursSplittersDragDeltaEventDelegateEvent;
            scheduleControl.OnGridHoursSplittersDragCompletedEventDelegate += HoursSplittersDragCompletedEventDelegateEvent;
            scheduleControl.OnGridHoursPanelSizeChangedEventDelegate += GridHoursPanelSizeChangedDelegateEvent;
            // Mouse events from the hour dash lines go to the same handlers as the canvas itself,
            // so the pointer acts the same over a line and over empty canvas.
            scheduleControl.OnHoursDashLineMouseMoveDelegate += CanvasAreaOnMouseMove;
            scheduleControl.OnHoursDashLineMouseLeftButtonDownDelegate += CanvasAreaMouseLeftButtonDown;
            scheduleControl.CanvasArea.MouseLeftButtonDown += CanvasAreaMouseLeftButtonDown;
            scheduleControl.CanvasArea.MouseMove += CanvasAreaOnMouseMove;
            scheduleControl.CanvasArea.MouseUp += CanvasAreaOnMouseUp;
            scheduleControl.CanvasArea.MouseLeave += CanvasAreaMouseLeave;
            scheduleControl.CanvasArea.MouseRightButtonDown += CanvasAreaMouseRightButtonDown;
            scheduleControl.svLowerLeft.MouseRightButtonDown += LowerLeftMouseRightButtonDown;
            scheduleControl.OnLowerLeftGridSplitterMouseDoubleClickDelegate += LevelGridSplitterMouseDoubleClick;
            scheduleControl.OnLowerLeftGridSplitterDragCompletedEvent += LevelsSplittersDragCompletedEventDelegateEvent;

            // create all elements
            if (!isToStartEmpty)
            {
                // Null means there are no saved level heights to restore, unlike UpdateNodes,
                // which passes the heights it captured.
                InsertAllElements(null);
            }

            // Created after the elements and added last to GridHoursPanel. It spans every hour
            // column plus one. Its Transparent brush, unlike a null background, makes it receive
            // mouse hit-tests.
            AllHoursCanvasArea = new Canvas();
            AllHoursCanvasArea.Visibility = Visibility.Visible;
            AllHoursCanvasArea.SetValue(Grid.ColumnSpanProperty, scheduleControl.NumberColumns + 1);
            AllHoursCanvasArea.Background = new SolidColorBrush(Colors.Transparent);
            ScheduleControl.GridHoursPanel.Children.Add(AllHoursCanvasArea);
        }

        #endregion Start

        #region Hours Methods

        /// <summary>
        /// Rebuilds the hour columns first, then recreates every canvas element through UpdateTrips
        /// so they are laid out against the new columns.
        /// </summary>
        public void RefreshHours(int numberColumns)
        {
            scheduleControl.RefreshHours(numberColumns);

            UpdateTrips();
        }

        /// <summary>
        /// Zooms hours and levels together. Unlike the single-axis methods below, it leaves
        /// IsHoursOrLevelsZoom unchanged.
        /// </summary>
        public void IncreaseZoom()
        {
            scheduleControl.IncreaseLevelsZoom();
            scheduleControl.IncreaseHoursZoom();
            UpdateElementsPositions();
        }

        public void DecreaseZoom()
        {
            scheduleControl.DecreaseLevelsZoom();
            scheduleControl.DecreaseHoursZoom();
            UpdateElementsPositions();
        }

        /// <summary>
        /// Each single-axis zoom sets IsHoursOrLevelsZoom to true before element positions are
        /// recomputed.
        /// </summary>
        public void IncreaseHoursZoom()
        {
            scheduleControl.IncreaseHoursZoom();
            IsHoursOrLevelsZoom = true;

            UpdateElementsPositions();
        }

        public void DecreaseHoursZoom()
        {
            scheduleControl.DecreaseHoursZoom();
            IsHoursOrLevelsZoom = true;

            UpdateElementsPositions();
        }

        public void IncreaseLevelsZoom()
        {
            scheduleControl.IncreaseLevelsZoom();
            IsHoursOrLevelsZoom = true;

            UpdateElementsPositions();
        }

        public void DecreaseLevelsZoom()
        {
            scheduleControl.DecreaseLevelsZoom();
            IsHoursOrLevelsZoom = true;

            UpdateElementsPositions();
        }

        #endregion Hours Methods

        #region Levels Methods

        /// <summary>
        /// Maps each node id, read from a node label's Tag, to the height value of the grid row
        /// that label sits in. Entries follow the order of the panel's children. With no row
        /// definitions the result is an empty dictionary. Each node id may sit on only one label,
        /// because OrderedDictionary.Add rejects a duplicate key.
        /// </summary>
        public OrderedDictionary GetLevelsHeight()
        {
            var dictionary = new OrderedDictionary();

            // grid levels panel
            var childrenLevels = scheduleControl.gridLevelsPanel.Children;

            var rows = scheduleControl.gridLevelsPanel.RowDefinitions;

            if (rows.Count == 0)
            {
                return new OrderedDictionary();
            }

            foreach (var obj in childrenLevels)
            {
                if (obj is Label)
                {
                    var label = (Label)obj;

                    int nodeId;
                    // Children whose Tag does not parse as an int are skipped, so only node labels
                    // add entries.
                    if (Int32.TryParse(label.Tag.ToString(), out nodeId))
                    {
                        var row = (int)label.GetValue(Grid.RowProperty);

                        var rowDef = rows[row];

                        var height = rowDef.Height;
                        dictionary.Add(nodeId, height.Value);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Reapplies saved heights by node id. Example: with {5: 40.0}, the label tagged "5" in row
        /// 2 sets rows[2].Height to 40. Ids missing from the dictionary fall back to
        /// TripsNodesHeights. A row whose id is in neither keeps its current height. A null
        /// dictionary changes nothing.
        /// </summary>
        public void SetLevelsVisuals(OrderedDictionary dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            // grid levels panel
            var childrenLevels = scheduleControl.gridLevelsPanel.Children;

            var rows = scheduleControl.gridLevelsPanel.RowDefinitions;

            for (var i = 0; i < childrenLevels.Count; i++)
            {
                var obj = childrenLevels[i];

                if (obj is Label)
                {
                    var label = (Label)obj;

                    int nodeId;
                    if (Int32.TryParse(label.Tag.ToString(), out nodeId))
                    {
                        var row = (int)label.GetValue(Grid.RowProperty);

                        var rowDef = rows[row];

                        // dictionary has different levels - use old heights
                        if (dictionary.Contains(nodeId))
                        {
                            var gridLenght = new GridLength(Convert.ToDouble(dictionary[nodeId]));
                            rowDef.Height = gridLenght;
                        }
                        else
                        {
                            // dictionary does not have this level - is a new level, use first height set in trips
                            if (TripsNodesHeights != null && TripsNodesHeights.Contains(nodeId))
                            {
                                var gridLenght = new GridLength((double)TripsNodesHeights[nodeId]);
                                rowDef.Height = gridLenght;
                            }
                        }
                    }
                }
            }
        }

        #endregion Levels Methods

        #region Trips Line Style Methods

        /// <summary>
        /// Records each trip's straight-line flag by trip id so it can be restored later with
        /// SetTripsLineStyle. For a repeated id the first trip wins. A null TripsList gives an
        /// empty result.
        /// </summary>
        public Dictionary<int, bool> GetTripsLineStyle()
        {
            var tripsLineStyle = new Dictionary<int, bool>();

            if (TripsList != null)
            {
                foreach (var trip in TripsList.Trips)
                {
                    if (!tripsLineStyle.ContainsKey(trip.Id))
                    {
                        tripsLineStyle.Add(trip.Id, trip.IsStraightLine);
                    }
                }
            }

            return tripsLineStyle;
        }

        /// <summary>
        /// Only trips whose stored style differs from the saved one are changed and redrawn. Each
        /// redraw passes false for reconnecting, so vehicle duty connections are rebuilt once after
        /// the loop instead of once per trip. That final rebuild runs whatever the colour mode is.
        /// </summary>
        public void SetTripsLineStyle(Dictionary<int, bool> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            for (var i = 0; i < TripsList.Trips.Count; i++)
            {
                if (dictionary.ContainsKey(TripsList.Trips[i].Id))
                {
                    var trip = TripsList.Trips[i];
                    var lineStyle = dictionary[trip.Id];

                    if (lineStyle != trip.IsStraightLine)
                    {
                        trip.IsStraightLine = lineStyle;
                        UpdateTrip(trip, true, null, true, false);
                    }
                }
            }

            // update vehicle duties connections
            ConnectVehicleDutiesTrips();
        }

        #endregion Trips Line Style Methods

        #region Update Elements Methods

        /// <summary>
        /// Update NodesNames and LowerLeft labels
        /// </summary>
        public void UpdateNodeNames()
        {
            DrawItems(TripsList.Nodes, true);
        }

        /// <summary>
        /// Update NodesNames, LowerLeft Columns, Levels
        /// </summary>
        public void UpdateNodes()
        {
            // Heights are read from the live rows before anything is cleared, so InsertAllElements
            // can give each surviving node its old height.
            var levelsHeights = GetLevelsHeight();

            scheduleControl.DesignerElements.Clear();
            scheduleControl.TripsDesignerElements.Clear();
            scheduleControl.CanvasArea.ClearChildrenFast();
            scheduleControl.Hours.Clear();
            scheduleControl.GroupDesignerElements = new Dictionary<string, List<DesignerElementVisualLayer>>();
            Levels.Clear();
            // Forces a garbage collection after the large set of visuals and element lists has
            // been released.
            GC.Collect();

            // The node count is updated before UpdateLevels so the level rows match
            // TripsList.Nodes.
            scheduleControl.NumberItems = TripsList.Nodes.Count;

            scheduleControl.UpdateLevels();

            InsertAllElements(levelsHeights);
        }

        /// <summary>
        /// Update Trips, DesignerElements, TripsDesignerElements, CanvasArea, Hours, GroupDesignerElements, Levels
        /// </summary>
        public void UpdateTrips()
        {
            // Clears the same structures as UpdateNodes but keeps the level rows, node labels and
            // item count, then redraws only the canvas elements.
            scheduleControl.DesignerElements.Clear();
            scheduleControl.TripsDesignerElements.Clear();
            scheduleControl.GroupDesignerElements = new Dictionary<string, List<DesignerElementVisualLayer>>();
            scheduleControl.CanvasArea.ClearChildrenFast();
            scheduleControl.Hours.Clear();
            Levels.Clear();
            GC.Collect();

            // create all canvas elements
            InsertAllCanvasElements();
        }

        /// <summary>
        /// Handles trip elements by visibility. Visible trips and round trips collect their Trip,
        /// visible connectors are collected as elements, and hidden trip-type elements are only
        /// flagged IsChanged. When at least one trip is visible, duties are reconnected for those
        /// trips, each trip is redrawn, and the collected connectors are then taken out of every
        /// structure.
        /// </summary>
        public void UpdateTripsVisible()
        {
            var designerElements = scheduleControl.DesignerElements;

            var numberElements = designerElements.Count;

            var trips = new List<Trip>();
            var tripConnectors = new List<DesignerElementVisualLayer>();

            for (var i = 0; i < numberElements; i++)
            {
                var designerElement = designerElements[i];

                var designerElementType = designerElement.DesignerElementType;

                if (designerElement.IsVisible)
                {
                    switch (designerElementType)
                    {
                        case DesignerElementType.Trip:
                        case DesignerElementType.RoundTrip:
                            // RoundTrip elements are cast to Trip as well, so their DomainData
                            // must be a Trip.
                            trips.Add((Trip)designerElement.DomainData);
                            break;

                        case DesignerElementType.TripConnector:

                            tripConnectors.Add(designerElement);
                            break;
                    }

                    continue;
                }
                switch (designerElementType)
                {
                    case DesignerElementType.Trip:
                    case DesignerElementType.TripConnector:
                    case DesignerElementType.RoundTrip:
                        designerElement.IsChanged = true;
                        break;
                }
            }

            if (trips.Count > 0)
            {
                ConnectVehicleDutiesTrips(trips);

                foreach (var trip in trips)
                {
                    UpdateTrip(trip, true, null, true);
                }

                // UpdateTrip may already have removed some of these connectors with their groups;
                // List and Dictionary Remove on a missing entry just return false.
                foreach (var connector in tripConnectors)
                {
                    scheduleControl.DesignerElements.Remove(connector);
                    scheduleControl.TripsDesignerElements.Remove(connector);
                    scheduleControl.CanvasArea.RemoveVisual(connector.UiElement);
                    scheduleControl.GroupDesignerElements.Remove(connector.GroupName);
                }
            }
        }

        /// <summary>
        /// The overloads fill in defaults in turn: drawNewTrip true, then removeTripConnector true,
        /// then isToConnectAgain true.
        /// </summary>
        public void UpdateTrip(Trip newGraphTrip, bool? selectTrip)
        {
            UpdateTrip(newGraphTrip, true, selectTrip);
        }

        public void UpdateTrip(Trip newGraphTrip, bool drawNewTrip, bool? selectTrip)
        {
            UpdateTrip(newGraphTrip, drawNewTrip, selectTrip, true);
        }

        public void UpdateTrip(Trip trip, bool drawNewTrip, bool? selectTrip, bool removeTripConnector)
        {
            UpdateTrip(trip, drawNewTrip, selectTrip, removeTripConnector, true);
        }

        /// <summary>
        /// Finds the stored trip with the same id and calls Copy on it with the passed trip. It
        /// then removes the visuals of that trip's group, optionally redraws it, restores or
        /// applies selection, and can reconnect vehicle duties. A trip id missing from
        /// TripsList.Trips gives null and the Copy call throws.
        /// </summary>
        public void UpdateTrip(Trip trip, bool drawNewTrip, bool? selectTrip, bool removeTripConnector, bool isToConnectAgain)
        {
            var tripId = trip.Id;

            // currentTrip
            var newTrip = TripsList.Trips.Find(o => o.Id == tripId);

            newTrip.Copy(trip);

            var isTripConnectorElementSelected = false;

            // remove element visual
            foreach (var elementToRemove in scheduleControl.DesignerElements)
            {
                // Only the first element carrying this trip is used; its group name identifies
                // every element drawn for the trip.
                if ((elementToRemove.DomainData is Trip) && ((Trip)elementToRemove.DomainData).Id == tripId)
                {
                    var groupName = elementToRemove.GroupName;
                    var groupDesignerElements = scheduleControl.GroupDesignerElements[groupName];

                    foreach (var designerElementToRemove in groupDesignerElements)
                    {
                        // Skips connectors only when removeTripConnector is false; all other
                        // elements of the group are removed.
                        if (!(designerElementToRemove.DesignerElementType == DesignerElementType.TripConnector && !removeTripConnector))
                        {
                            // Overwritten for each removed element, so it ends up holding the
                            // selection state of the last one removed in group order.
                            isTripConnectorElementSelected = designerElementToRemove.IsSelected;

                            scheduleControl.DesignerElements.Remove(designerElementToRemove);
                            scheduleControl.TripsDesignerElements.Remove(designerElementToRemove);

                            // Trip and RoundTrip elements are removed only as visuals; other
                            // element types are also removed as canvas children.
                            if (designerElementToRemove.DesignerElementType != DesignerElementType.Trip && designerElementToRemove.DesignerElementType != DesignerElementType.RoundTrip)
                            {
                                scheduleControl.CanvasArea.RemoveChild(designerElementToRemove.UiElement);
                            }

                            scheduleControl.CanvasArea.RemoveVisual(designerElementToRemove.UiElement);
                        }
                    }

                    // remove group element
                    scheduleControl.GroupDesignerElements.Remove(groupName);
                    // Required because DesignerElements was changed inside this foreach; moving on
                    // to the next element would make the enumerator throw.
                    break;
                }
            }

            if (drawNewTrip)
            {
                var newElementUid = DrawTripElement(trip);

                // update selection visuals
                // change selection of trip (in case trip is unselected) or trip was selected and should be selected
                if (!selectTrip.HasValue && isTripConnectorElementSelected != false || (selectTrip.HasValue && selectTrip.Value && !string.IsNullOrEmpty(newElementUid)))
                {
                    var newElement = scheduleControl.DesignerElements.Find(o => o.Key == newElementUid);
                    if (newElement != null)
                    {
                        scheduleControl.SelectedAllGroupElements(newElement);
                        UpdateElementsSelectionVisuals();
                    }
                }

                // Reconnection happens only after a redraw, and only in vehicle-duty colour mode.
                if (isToConnectAgain && TripsLineColors == TripsColors.VehicleDuty)
                {
                    ConnectVehicleDutiesTrips();
                }
            }
        }

        /// <summary>
        /// First refreshes connectors for the current colour mode: vehicle duties are reconnected,
        /// or else every connector is removed. Then each non-empty trip that serves lineId gets the
        /// new colour and is redrawn.
        /// </summary>
        public void UpdateTripLineColor(int lineId, SolidColorBrush newColor)
        {
            if (TripsLineColors == TripsColors.VehicleDuty)
            {
                ConnectVehicleDutiesTrips();
            }
            else
            {
                RemoveTripsConnectors();
            }

            foreach (var trip in TripsList.Trips)
            {
                if (!trip.IsEmpty && trip.LineIds.Contains(lineId))
                {
                    trip.LineColor = newColor;
                    // With two arguments this resolves to UpdateTrip(Trip, bool?), so selectTrip
                    // is false: the trip is redrawn without being selected, and in vehicle-duty
                    // mode duties are reconnected for each such trip.
                    UpdateTrip(trip, false);
                }
            }
        }

        public void DeleteTrip(Trip trip)
        {
            var tripId = trip.Id;

            // Element keys embed the trip id between "_trip" and "_". For id 12 the pattern is
            // "_trip12_"; the trailing underscore stops trip 1 from matching the keys of trip 12.
            var designerElementString = $"_trip{tripId}_";

            // Matches are collected first and removed afterwards, so DesignerElements is not
            // changed while it is being enumerated.
            var designerElementsDelete = new List<DesignerElementVisualLayer>();

            foreach (var designerElement in scheduleControl.DesignerElements)
            {
                if (designerElement.Key.Contains(designerElementString))
                {
                    designerElementsDelete.Add(designerElement);
                }
            }

            // remove element visual
            foreach (var designerElementDelete in designerElementsDelete)
            {
                scheduleControl.TripsDesignerElements.Remove(designerElementDelete);
                scheduleControl.DesignerElements.Remove(designerElementDelete);
                scheduleControl.RemoveGroupElement(designerElementDelete);

                if (designerElementDelete.UiElement is UIElement)
                {
                    scheduleControl.CanvasArea.Children.Remove((UIElement)designerElementDelete.UiElement);
                }

                scheduleControl.CanvasArea.RemoveVisual(designerElementDelete.UiElement);
            }

            // remove from trips
            foreach (var currentTrip in TripsList.Trips)
            {
                // Only the first trip with the id is removed; the break ends the foreach right
                // after the list has been changed.
                if (currentTrip.Id == tripId)
                {
                    TripsList.Trips.Remove(currentTrip);
                    break;
                }
            }
        }

        /// <summary>
        /// Insert in trips and draw element if visible
        /// </summary>
        /// <param name="trip"></param>
        /// <param name="updateNodes"></param>
        public void InsertTrip(Trip trip, bool updateNodes)
        {
            TripsList.Trips.Add(trip);

            if (updateNodes)
            {
                UpdateNodes();
                return;
            }

            // if visible draw - update in trip...
            if (trip.IsVisible)
            {
                DrawTripElement(trip);
            }
        }

        /// <summary>
        /// Finds the canvas Thumb whose Tag prefix equals the information point's DomainId, then
        /// removes the designer element whose Key equals that Thumb's Uid. It is removed from the
        /// element list, from its group's list, and from the canvas as a child and as a visual.
        /// Only the first match is removed.
        /// </summary>
        public void DeleteInformationPoint(int nodeId, int informationPointId)
        {
            var node = TripsList.Nodes.Find(o => o.Id == nodeId);

            if (node != null)
            {
                var informationPoint = node.InformationPoints.Find(o => (int)o.DomainId == informationPointId);

                // find element
                foreach (var child in scheduleControl.CanvasArea.Visuals)
                {
                    if (child is Thumb)
                    {
                        // Gives -1 for a Thumb without a Tag or without a colon in its Tag.
                        var domainId = GetDomainIdFromTagProperty(child);

                        // Information points without a domain id are never matched, so nothing is
                        // removed for them. The lookup above returns null for an unknown id, which
                        // matches nothing.
                        if (informationPoint != null && informationPoint.DomainId != null && domainId == (int)informationPoint.DomainId)
                        {
                            var elementUid = ((UIElement)child).Uid;

                            // remove element
                            var removeElement = scheduleControl.DesignerElements.Find(o => o.Key == elementUid);
                            scheduleControl.DesignerElements.Remove(removeElement);
                            scheduleControl.GroupDesignerElements[removeElement.GroupName].Remove(removeElement);

                            scheduleControl.CanvasArea.Children.Remove((UIElement)removeElement.UiElement);
                            scheduleControl.CanvasArea.RemoveVisual(removeElement.UiElement);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The provisional id is one more than the node's current number of information points; for
        /// example, 3 existing points give 4. It is passed by reference, so InsertNodeTimeInfo may
        /// change it. An unknown nodeId inserts nothing.
        /// </summary>
        public void InsertInformationPoint(int nodeId, NodeTimeInfo informationPoint)
        {
            var node = TripsList.Nodes.Find(o => o.Id == nodeId);

            if (node != null)
            {
                var mockNodeId = node.InformationPoints.Count + 1;

                InsertNodeTimeInfo(nodeId, informationPoint, ref mockNodeId);
            }
        }

        #endregion Update Elements Methods

        #region Misc

        /// <summary>
        /// Reads the domain id from the part of the Tag before the first colon. For example,
        /// "17:abc" gives 17. A null Tag or a Tag without a colon gives -1. A prefix that is not a
        /// number, such as "abc:1" or ":5", gives 0, because TryParse sets its out value to 0 on
        /// failure.
        /// </summary>
        public int GetDomainIdFromTagProperty(Visual uiElement)
        {
            var tagValue = uiElement.GetValue(FrameworkElement.TagProperty);

            if (tagValue != null)
            {
                var tagString = tagValue.ToString();

                var index = tagString.IndexOf(":");

                if (index < 0)
                {
                    return -1;
                }

                var tag = tagString.Substring(0, index);

                int domainId;

                int.TryParse(tag, out domainId);

                return domainId;
            }

            return -1;
        }

        #endregion Misc

        #region Visual Style

        /// <summary>
        /// Applies the line style to every designer element at once, not just to the selected ones.
        /// </summary>
        public void UpdateAllLineStyle(bool updateStraight)
        {
            UpdateLineStyle(scheduleControl.DesignerElements, updateStraight);
        }

        public void ShowHideTripHoursLines(bool isLinesVisible)
        {
            scheduleControl.ShowHideHoursLines(isLinesVisible);
        }

        public void ShowHideTripLevelsLines(bool isLinesVisible)
        {
            scheduleControl.ShowHideLevelsLines(isLinesVisible);
        }

        #endregion Visual Style

        #region Information points

        /// <summary>
        /// Toggles only elements whose DomainData is a NodeTimeInfo. Collapsed, unlike Hidden, also
        /// frees their layout space. Each such UiElement must be a UIElement for the cast to work.
        /// </summary>
        public void ShowHideInformationPoints(bool show)
        {
            if (show)
            {
                // show all information points
                foreach (var designer in scheduleControl.DesignerElements)
                {
                    if (designer.DomainData is NodeTimeInfo)
                    {
                        ((UIElement)designer.UiElement).Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                // hide all information points
                foreach (var designer in scheduleControl.DesignerElements)
                {
                    if (designer.DomainData is NodeTimeInfo)
                    {
                        ((UIElement)designer.UiElement).Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        #endregion Information points

        #region Get/Select Trips

        /// <summary>
        /// Returns the ids of selected elements that carry a Trip. The list is not deduplicated, so
        /// several selected elements of one trip each add its id.
        /// </summary>
        public List<int> GetSelectedTrips()
        {
            var tripsIds = new List<int>();

            foreach (var designerElement in SelectedItems)
            {
                if (designerElement.DomainData is Trip)
                {
                    var trip = (Trip)designerElement.DomainData;
                    tripsIds.Add(trip.Id);
                }
            }

            return tripsIds;
        }

        /// <summary>
        /// For each id, the first Trip-type element with that id has its whole group selected.
        /// RoundTrip elements are not matched because of the type check. Selection visuals are
        /// refreshed once after all ids have been handled.
        /// </summary>
        public void SelectTrips(List<int> tripsIds)
        {
            // select passed trips
            foreach (var tripId in tripsIds)
            {
                foreach (var designerElement in scheduleControl.DesignerElements)
                {
                    if (designerElement.DesignerElementType == DesignerElementType.Trip)
                    {
                        if (designerElement.DomainData is Trip)
                        {
                            var trip = (Trip)designerElement.DomainData;

                            if (trip.Id == tripId)
                            {
                                scheduleControl.SelectedAllGroupElements(designerElement);
                                // Stops after the first matching element, because selecting it
                                // already selects every element in its group.
                                break;
                            }
                        }
                    }
                }
            }

            UpdateElementsSelectionVisuals();
        }

        #endregion Get/Select Trips

        #endregion Methods
    }
}
