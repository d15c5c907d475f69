/*
 * Handles rubber-band selection, dashed drag previews, position read-outs, drawing of new trips
 * and the canvas context menu for the trips schedule visual layer. When the rubber-band rectangle
 * changes, each canvas visual is matched to a designer element by its Name. A trip or round trip
 * is selected only when GetPointsCovered finds all of its checked points inside the rectangle.
 * DrawDashedTrips rebuilds time-shifted dashed copies of the selected items and records each one
 * in _dashTrips, so that ClearTemporaryCanvasElements can later take them off the canvas and blank
 * the position label. New trips are drawn into a temporary polyline that StartDrawingNewTrip
 * seeds; EndDrawingNormalTrip or EndDrawingEmptyTrip turns its vertices into node/time pairs,
 * raises the matching event and then empties the polyline.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Dradetro.GraphicElements.Controls.Adorners;
using Dradetro.GraphicElements.Controls.Trips.Model;

namespace Dradetro.GraphicElements.Controls.Trips
{
    public partial class TripsScheduleControlVisualLayer
    {
        #region --[Private Methods]---------------------------------

        /// <summary>
        /// Recomputes the whole selection from the rubber-band rectangle on each call, rather than
        /// adding to it, so shrinking the rectangle also drops elements that are no longer covered.
        /// </summary>
        private void RubberbandAdornerUpdateSelection(object sender, MouseEventArgs e)
        {
            // Only Ctrl on its own counts as the additive mode; Ctrl+Shift or no modifier clears
            // every selection first. With Ctrl alone, DeselectAllNotInBackupList runs instead, so
            // the rectangle adds to whatever that call leaves selected.
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                scheduleControl.DeselectAllInCanvas();
            }
            else
            {
                DeselectAllNotInBackupList();
            }

            // The sender must be the RubberbandAdorner that raised the event; its start and end
            // points give the rectangle, in either drag direction.
            var rubberbandAdorner = ((RubberbandAdorner)sender);
            var elementsSelected = false;
            foreach (var visual in scheduleControl.CanvasArea.Visuals)
            {
                var uiElement = visual;
                // The visual's Name value is the key that links it to its designer element;
                // visuals whose name matches no element, such as temporary shapes, are skipped.
                var key = uiElement.GetValue(NameProperty).ToString();
                var element = scheduleControl.DesignerElements.Find(o => o.Key == key);
                if (element == null)
                {
                    continue;
                }

                var visualLayerUiElement = element.UiElement;
                var startPoint = rubberbandAdorner.StartPoint;
                var endPoint = rubberbandAdorner.EndPoint;

                // Declared inside the loop, so the count starts again at zero for every element
                // and only that element's own points are counted.
                var pointsCovered = 0;
                switch (element.DesignerElementType)
                {
                    case DesignerElementType.Trip:
                        // A trip can be shown either as a Polyline shape or as a DrawingVisual.
                        // For a DrawingVisual, the passing times' X/Y values in the domain data
                        // stand in for the vertices.
                        if (visualLayerUiElement is Polyline)
                        {
                            var polylineTrip = (Polyline)visualLayerUiElement;
                            var tripPoints = polylineTrip.Points;
                            foreach (var tripPoint in tripPoints)
                            {
                                pointsCovered = GetPointsCovered(startPoint, endPoint, tripPoint, pointsCovered);
                            }

                            // The trip is selected only if every vertex lies inside the rectangle.
                            // For example, a 4-point polyline with 3 points covered is skipped. A
                            // polyline with no points gives 0 == 0 and counts as covered.
                            if (pointsCovered != tripPoints.Count)
                            {
                                continue;
                            }

                            // Selection goes through SelectedAllGroupElements, so the whole group
                            // the element belongs to is selected, not only this element.
                            scheduleControl.SelectedAllGroupElements(element);
                            elementsSelected = true;
                        }
                        else if (visualLayerUiElement is DrawingVisual)
                        {
                            var tripDomainData = ((Model.Trip)element.DomainData);
                            foreach (var tripPassingTime in tripDomainData.PassingTimes)
                            {
                                pointsCovered = GetPointsCovered(
                                    startPoint,
                                    endPoint,
                                    tripPassingTime.X,
                                    tripPassingTime.Y,
                                    pointsCovered);
                            }

                            if (pointsCovered != tripDomainData.PassingTimes.Count)
                            {
                                continue;
                            }

                            scheduleControl.SelectedAllGroupElements(element);
                            elementsSelected = true;
                        }
                        break;
                    // A round trip is tested by the start point of its first figure and the end
                    // point of its first arc segment. The geometry is expected to begin with an
                    // ArcSegment; any other first segment makes the cast throw.
                    case DesignerElementType.RoundTrip:
                        PathGeometry path = null;
                        if (visualLayerUiElement is System.Windows.Shapes.Path)
                        {
                            var pathVisualized = (System.Windows.Shapes.Path)visualLayerUiElement;
                            path = (PathGeometry)pathVisualized.Data;
                        }
                        else if (visualLayerUiElement is DrawingVisual)
                        {
                            path = GetPathGeometryFromVisual(visualLayerUiElement, path);
                        }

                        if (path != null)
                        {
                            var pathFigure = path.Figures[0];
                            var arcSegment = (ArcSegment)pathFigure.Segments[0];
                            var startPath = pathFigure.StartPoint;
                            var endPath = arcSegment.Point;

                            pointsCovered = GetPointsCovered(startPoint, endPoint, startPath, pointsCovered);
                            pointsCovered = GetPointsCovered(startPoint, endPoint, endPath, pointsCovered);
                        }

                        // Both arc endpoints must be inside the rectangle. If no PathGeometry was
                        // found, the count stays 0 and nothing is selected.
                        if (pointsCovered == 2)
                        {
                            scheduleControl.SelectedAllGroupElements(element);
                            elementsSelected = true;
                        }

                        break;
                }
            }

            // Selection visuals are refreshed only when at least one element was selected in this
            // pass.
            if (elementsSelected)
            {
                UpdateElementsSelectionVisuals();
            }
        }

        /// <summary>
        /// Scans every child of the visual's drawing group and returns the PathGeometry of the last
        /// GeometryDrawing that holds one. If the drawing is null or has no such child, the
        /// incoming path, which callers pass as null, is returned unchanged.
        /// </summary>
        private PathGeometry GetPathGeometryFromVisual(Visual uiElement, PathGeometry path)
        {
            var drawingVisual = (DrawingVisual)uiElement;
            if (drawingVisual.Drawing != null)
            {
                foreach (var drawing in drawingVisual.Drawing.Children)
                {
                    if (drawing is GeometryDrawing)
                    {
                        var geometryDrawing = (GeometryDrawing)drawing;

                        if (geometryDrawing.Geometry is PathGeometry)
                        {
                            path = (PathGeometry)geometryDrawing.Geometry;
                        }
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Adds one to pointsCovered when the point lies inside the axis-aligned rectangle spanned
        /// by the two corners, and returns the running total so callers can chain calls. If either
        /// corner is null, the count comes back unchanged and nothing can ever be fully covered.
        /// </summary>
        private static int GetPointsCovered(
            Point? startPoint,
            Point? endPoint,
            double elementPointX,
            double elementPointY,
            int pointsCovered)
        {
            if ((startPoint != null) && (endPoint != null))
            {
                double xMinP1;
                double xMaxP1;
                // Min and max are sorted per axis so that a drag in any direction yields the same
                // rectangle. For example, start (100,50) and end (20,80) give x 20..100 and y
                // 50..80.
                if (startPoint.Value.X < endPoint.Value.X)
                {
                    xMinP1 = startPoint.Value.X;
                    xMaxP1 = endPoint.Value.X;
                }
                else
                {
                    xMinP1 = endPoint.Value.X;
                    xMaxP1 = startPoint.Value.X;
                }

                double yMinP1;
                double yMaxP1;
                if (startPoint.Value.Y < endPoint.Value.Y)
                {
                    yMinP1 = startPoint.Value.Y;
                    yMaxP1 = endPoint.Value.Y;
                }
                else
                {
                    yMinP1 = endPoint.Value.Y;
                    yMaxP1 = startPoint.Value.Y;
                }

                // The bounds are inclusive, so a point exactly on an edge counts. With the
                // rectangle above, (60,80) is covered and (60,81) is not.
                if ((xMinP1 <= elementPointX)
                    && (yMinP1 <= elementPointY)
                    && (xMaxP1 >= elementPointX)
                    && (yMaxP1 >= elementPointY))
                {
                    pointsCovered++;
                }
            }

            return pointsCovered;
        }

        /// <summary>
        /// Convenience overload for a Point; it forwards its X and Y to the coordinate version.
        /// </summary>
        private static int GetPointsCovered(
            Point? startPoint,
            Point? endPoint,
            Point elementpoint,
            int pointsCovered)
        {
            return GetPointsCovered(startPoint, endPoint, elementpoint.X, elementpoint.Y, pointsCovered);
        }

        /// <summary>
        /// Draws dashed previews of every selected trip and round trip, moved in time by
        /// timeOffset. Previous previews are cleared first, so repeated calls during a drag show
        /// one preview per item rather than piling up.
        /// </summary>
        private void DrawDashedTrips(int timeOffset)
        {
            ClearTemporaryCanvasElements();

            foreach (var item in scheduleControl.SelectedItems)
            {
                var uiElement = item.UiElement;
                switch (item.DesignerElementType)
                {
                    case DesignerElementType.Trip:
                        {
                            var trip = (Model.Trip)item.DomainData;
                            var polyline = new Polyline
                                    {
                                        Stroke = DragElementsLineColor,
                                        StrokeDashArray = new DoubleCollection { 10, 10 }
                                    };
                       
                            // For a straight-line trip, only the first and last active passing
                            // times are kept. With 5 times, RemoveRange(1, 3) leaves the entries
                            // at indexes 0 and 4, and the dashed line runs straight between them.
                            var tripSchedulingDomainData =
                                trip.GetAllActivePassingTime();

                            if (trip.IsStraightLine && tripSchedulingDomainData.Count > 2)
                            {
                                tripSchedulingDomainData.RemoveRange(1, tripSchedulingDomainData.Count - 2);
                            }

                            var passingTimesCount = tripSchedulingDomainData.Count;
                            for (var i = 0; i < passingTimesCount; i++)
                            {
                                var passingTime = tripSchedulingDomainData[i];
                                // The offset is added to the raw passing time before it is split
                                // into hour and minute. Each shifted time is then mapped to canvas
                                // coordinates through the node's level and that time.
                                var time = passingTime.Time + timeOffset;
                                int hour;
                                int min;
                                scheduleControl.GetHourMinInIntTime(time, out hour, out min);

                                double x;
                                double y;
                                Getxy(hour, min, passingTime.NodeId, out x, out y);
                                polyline.Points.Add(new Point(x, y));
                            }

                            // The trip Id is stored in the Tag so the dashed shape can be tied
                            // back to the trip it previews.
                            polyline.SetValue(TagProperty, ((Model.Trip)item.DomainData).Id);
                            AddDashedTripToLists(polyline);
                        }
                        break;
                    case DesignerElementType.RoundTrip:
                        // The round trip's arc geometry is found the same way as in the
                        // rubber-band code: from the Path shape's Data or by scanning a
                        // DrawingVisual.
                        PathGeometry path = null;
                        if (uiElement is System.Windows.Shapes.Path)
                        {
                            var pathVisualized = (System.Windows.Shapes.Path)uiElement;
                            path = (PathGeometry)pathVisualized.Data;
                        }
                        else if (uiElement is DrawingVisual)
                        {
                            path = GetPathGeometryFromVisual(uiElement, path);
                        }

                        if (path != null)
                        {
                            var pathFigure = path.Figures[0];
                            var arcSegment = (ArcSegment)pathFigure.Segments[0];
                            var sizeHeight = ((arcSegment.Size.Height / 3.5));
                            var tripViewModel = (Model.Trip)item.DomainData;
                            var firstPassingTime = tripViewModel.GetFirstActivePassingTime();
                            var lastPassingTime = tripViewModel.GetLastActivePassingTime();

                            // The horizontal extent of the preview comes from the first and last
                            // active passing times, each shifted by timeOffset. The vertical
                            // position y1 comes from the first passing time's node.
                            var time = firstPassingTime.Time + timeOffset;
                            int hour;
                            int min;
                            scheduleControl.GetHourMinInIntTime(time, out hour, out min);

                            double x1;
                            double y1;
                            Getxy(hour, min, firstPassingTime.NodeId, out x1, out y1);

                            time = lastPassingTime.Time + timeOffset;
                            scheduleControl.GetHourMinInIntTime(time, out hour, out min);

                            double x2;
                            double y2;
                            Getxy(hour, min, firstPassingTime.NodeId, out x2, out y2);

                            // Builds the dashed round-trip arc with Shapes.GetPath, using the drag
                            // colour and the DragStrokeDashArray dash pattern.
                            var pathRoundArea = Shapes.GetPath(x1, x2, y1, sizeHeight, DragElementsLineColor, true, DragStrokeDashArray);
                            pathRoundArea.SetValue(TagProperty, ((Model.Trip)item.DomainData).Id);
                            AddDashedTripToLists(pathRoundArea);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Every temporary shape must go through here, so that _dashTrips tracks exactly what was
        /// added to the canvas and ClearTemporaryCanvasElements can remove it.
        /// </summary>
        private void AddDashedTripToLists(UIElement newUiElement)
        {
            scheduleControl.CanvasArea.AddVisual(newUiElement);
            _dashTrips.Add(newUiElement);
        }

        /// <summary>
        /// Removes every shape recorded in _dashTrips, both as a canvas visual and as a child
        /// element, then empties the list. It also blanks the position label's text.
        /// </summary>
        public void ClearTemporaryCanvasElements()
        {
            foreach (var trip in _dashTrips)
            {
                scheduleControl.CanvasArea.RemoveVisual(trip);
                scheduleControl.CanvasArea.Children.Remove(trip);
            }

            _dashTrips.Clear();

            if (LblCurrentPositionInfo != null)
            {
                Trace.WriteLine("LblCurrentPositionInfo empty - ClearTemporaryCanvasElements");
                LblCurrentPositionInfo.Content = string.Empty;
            }
        }

        #endregion

        #region --[UserControl Methods]---------------------------------

        /// <summary>
        /// Shows a "(item, time)" label next to the pointer. The X coordinate is converted to hour
        /// and minute, and the Y coordinate to a level index, which GetItemName turns into the item
        /// name.
        /// </summary>
        private void ShowCurrentPositionNodeTimeInformation(Point point)
        {
            int hh;
            int mm;

            scheduleControl.GetHourMinInPosition(point.X, out hh, out mm);
            var nodeId = scheduleControl.GetLevelIndexInY(point.Y);
            var itemName = GetItemName(nodeId);

            LblCurrentPositionInfo.Content = string.Format("({0}, {1})", itemName, ScheduleControlVisualLayer.GetTimeFormated(hh, mm));
            // The label is placed 10 units to the right of the pointer and 5 units above it, so it
            // does not sit under the cursor.
            LblCurrentPositionInfo.SetValue(Canvas.TopProperty, point.Y - 5);
            LblCurrentPositionInfo.SetValue(Canvas.LeftProperty, point.X + 10);

            // The label is added to the canvas only once; later calls just move it and update its
            // text.
            if (!scheduleControl.CanvasArea.Visuals.Contains(LblCurrentPositionInfo))
            {
                scheduleControl.CanvasArea.AddVisual(LblCurrentPositionInfo);
            }
        }

        /// <summary>
        /// Time-only variant that updates and moves the label but does not add it to the canvas, so
        /// it shows only if an earlier call has already placed it there.
        /// </summary>
        private void ShowCurrentPositionTimeInformation(Point point)
        {
            int hh;
            int mm;

            scheduleControl.GetHourMinInPosition(point.X, out hh, out mm);
            LblCurrentPositionInfo.Content = string.Format("({0})", ScheduleControlVisualLayer.GetTimeFormated(hh, mm));
            LblCurrentPositionInfo.SetValue(Canvas.TopProperty, point.Y - 5);
            LblCurrentPositionInfo.SetValue(Canvas.LeftProperty, point.X + 10);
        }

        /// <summary>
        /// Shows the hour-line marker, a time label above a down arrow, at the given X position in
        /// the all-hours strip.
        /// </summary>
        private void ShowCurrentPositionTimeInformationHoursLevel(double currentXPos, int hour, int min)
        {
            UnblurAllHourLines();

            AllHoursCanvasArea.Visibility = Visibility.Visible;
            var gridTimeLabel = CreateNewGridForLabel(currentXPos, hour, min);

            // When the strip already holds exactly one marker, that grid is moved and its label
            // text changed; otherwise the newly built grid is appended. The offset of 18.5 is half
            // of the 37-unit label width, so the marker is centred on currentXPos.
            if (AllHoursCanvasArea.Children.Count == 1)
            {
                AllHoursCanvasArea.Children[0].SetValue(Canvas.LeftProperty, currentXPos - 18.5);
                var grid = (Grid)AllHoursCanvasArea.Children[0];
                var childGrid = (Label)grid.Children[0];
                childGrid.Content = string.Format("({0})", ScheduleControlVisualLayer.GetTimeFormated(hour, min));
            }
            else
            {
                AllHoursCanvasArea.Children.Add(gridTimeLabel);
            }
        }

        /// <summary>
        /// Builds a one-column grid with an 18-unit row for the time label and a 10-unit row for
        /// the arrow image. The label stays in the default row 0 and the arrow goes into row 1.
        /// </summary>
        private Grid CreateNewGridForLabel(double currentXPos, int hour, int min)
        {
            var grid = new Grid();
            var col1 = new ColumnDefinition();
            grid.ColumnDefinitions.Add(col1);

            var rowTime = new RowDefinition { Height = new GridLength(18) };
            var rowArrow = new RowDefinition { Height = new GridLength(10) };
            grid.RowDefinitions.Add(rowTime);
            grid.RowDefinitions.Add(rowArrow);

            var labelTime = new Label
                                {
                                    IsHitTestVisible = false,
                                    Background = (SolidColorBrush)Resources["CanvasHourLinesBackground"],
                                    Height = 28,
                                    Width = 37,
                                    Padding = new Thickness(0.0, 2, 0.0, 0.0),
                                    Content = string.Format("({0})", ScheduleControlVisualLayer.GetTimeFormated(hour, min))
                                };
            grid.Children.Add(labelTime);

            var imgDownArrow = new Image
                                   {
                                       Name = "ImgDownArrow",
                                       Uid = "ImgDownArrow",
                                       Source = (ImageSource)Resources["ImgDownArrow"],
                                       Width = double.NaN,
                                       Height = double.NaN,
                                       Margin = new Thickness(0),
                                       Visibility = Visibility.Visible
                                   };
            imgDownArrow.SetValue(Grid.RowProperty, 1);
            grid.Children.Add(imgDownArrow);

            grid.SetValue(Canvas.LeftProperty, currentXPos - 18.5);
            return grid;
        }

        /// <summary>
        /// Only collapses the strip; its marker grid stays in place, so the next
        /// ShowCurrentPositionTimeInformationHoursLevel call reuses it.
        /// </summary>
        public void ClearAllHoursArrow()
        {
            AllHoursCanvasArea.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Prepares the temporary polyline for a new trip. It puts the polyline on the canvas if it
        /// is missing and resets its points to the drag start point.
        /// </summary>
        private void StartDrawingNewTrip(Polyline polyline)
        {
            if (!scheduleControl.CanvasArea.Visuals.Contains(polyline))
            {
                scheduleControl.CanvasArea.AddVisual(polyline);
            }

            polyline.Points.Clear();
            // The start point is added twice, so the line begins as a zero-length, two-point
            // segment anchored at the click. If there is no drag start point, the polyline stays
            // empty but the first-point flag is still set.
            if (_dragStartPoint != null)
            {
                polyline.Points.Add(_dragStartPoint.Value);
                polyline.Points.Add(_dragStartPoint.Value);
            }

            _newLineFirstPointClicked = true;
        }

        /// <summary>
        /// Ends drawing of a normal trip. Pass isCallback false to cancel without raising
        /// OnNormalTripCreated.
        /// </summary>
        public void EndDrawingNormalTrip(bool isCallback = true)
        {
            IsDrawingTrip = false;
            if (isCallback)
            {
                if (OnNormalTripCreated != null)
                {
                    // The node/time list must be built before the points are cleared below; the
                    // clear would otherwise leave the event an empty list.
                    OnNormalTripCreated(GetNewTripPassingTimeList(_polylineTempNewNormalLine));
                }
            }

            _polylineTempNewNormalLine.Points.Clear();
            Trace.WriteLine("LblCurrentPositionInfo empty - EndDrawingNormalTrip");
            LblCurrentPositionInfo.Content = string.Empty;
            _newLineFirstPointClicked = false;
        }

        /// <summary>
        /// Same as EndDrawingNormalTrip, but for empty trips, raising OnEmptyTripCreated with the empty-trip line.
        /// </summary>
        public void EndDrawingEmptyTrip(bool isCallback = true)
        {
            IsDrawingEmptyTrip = false;
            if (isCallback)
            {
                if (OnEmptyTripCreated != null)
                {
                    OnEmptyTripCreated(GetNewTripPassingTimeList(_polylineTempNewEmptyLine));
                }
            }

            _polylineTempNewEmptyLine.Points.Clear();
            Trace.WriteLine("LblCurrentPositionInfo empty - EndDrawingEmptyTrip");
            LblCurrentPositionInfo.Content = string.Empty;
            _newLineFirstPointClicked = false;
        }

        /// <summary>
        /// Turns each polyline vertex into a node id and a time of day. X becomes hour and minute,
        /// and Y becomes a level index, which GetItemId maps to a node id.
        /// </summary>
        private List<NodeIdTime> GetNewTripPassingTimeList(Polyline polyline)
        {
            var newTripPlList = new List<NodeIdTime>();

            foreach (var point in polyline.Points)
            {
                int hh;
                int mm;
                scheduleControl.GetHourMinInPosition(point.X, out hh, out mm);

                var nodeId = GetItemId(scheduleControl.GetLevelIndexInY(point.Y));
                // The time is stored in seconds from hour and minute only. For example, 07:30
                // gives 7 * 3600 + 30 * 60 = 27000, and any seconds under a minute are dropped.
                newTripPlList.Add(new NodeIdTime { NodeId = nodeId, Time = hh * 3600 + mm * 60 });
            }

            return newTripPlList;
        }

        #endregion

        #region ###   [Context Menu ]   ###

        /// <summary>
        /// Replaces the control's context menu with a new one. A click on elements gets trip
        /// commands and opens at once; a click on empty space gets paste, the trips list and the
        /// extra menu items.
        /// </summary>
        private void FillCanvasContextMenu(bool clickHasElements, bool updateElementsSelectionVisuals, int selectedItemsCount)
        {
            Trace.WriteLine("FillCanvasContextMenu");

            //remove the previous added  menus
            foreach (var emptySpaceExtraMenuItem in EmptySpaceExtraMenuItems)
            {
                // The extra items are detached from the old menu first, because a WPF MenuItem can
                // have only one logical parent and could not be added to the new menu while still
                // held by the old one.
                if (ContextMenu != null && ContextMenu.Items.Contains(emptySpaceExtraMenuItem))
                {
                    ContextMenu.Items.Remove(emptySpaceExtraMenuItem);
                    Trace.WriteLine("removed");
                }
            }

            var cm = new ContextMenu { Style = (Style)Resources["ContextMenuStyle"] };
            ContextMenu = cm;

            // One RoutedCommand instance is shared by all items; each item's own handler decides
            // what the click does.
            ICommand command = new RoutedCommand();
            if (clickHasElements)
            {
                var menuItemEditTrip = scheduleControl.GetMenuItem("ContextMenu_EditTrip", "ImgSrcEdit16", "MenuItemStyleTop", null, command, EditTripCmdExecuted);
                // Editing is offered only for a single selection; with two or more selected trips,
                // the item is shown but disabled.
                if (selectedItemsCount > 1)
                {
                    menuItemEditTrip.IsEnabled = false;
                }

                ContextMenu.Items.Add(menuItemEditTrip);

                var menuItemCuttrip = scheduleControl.GetMenuItem("ContextMenu_CutTrip", "ImgSrcCut16", null, command, CutTripCmdExecuted);
                ContextMenu.Items.Add(menuItemCuttrip);

                var menuItemCopyTrip = scheduleControl.GetMenuItem("ContextMenu_CopyTrip", "ImgSrcCopy16", null, command, CopyTripCmdExecuted);
                ContextMenu.Items.Add(menuItemCopyTrip);

                // The three "select trips" sub-items differ only in resource key, style and the 0,
                // 1 or 2 argument, and all of them use SelectTripsCmdExecuted.
                var menuItemSelectTripsSameDuty =
                    scheduleControl.GetMenuItem("ContextMenu_SelectTrips_SameDuty", string.Empty, "MenuItemStyleNoVerticalBorderTop", 0, command, SelectTripsCmdExecuted);

                var menuItemSelectTripsSamePath =
                    scheduleControl.GetMenuItem("ContextMenu_SelectTrips_SamePath", string.Empty, "MenuItemStyleNoVerticalBorder", 1, command, SelectTripsCmdExecuted);

                var menuItemSelectTripsSameDutyAndPath =
                    scheduleControl.GetMenuItem("ContextMenu_SelectTrips_SameDutyAndPath", string.Empty, "MenuItemStyleNoVerticalBorderBottom", 2, command, SelectTripsCmdExecuted);

                var menuItemSelectTrips =
                    scheduleControl.GetMenuItem("ContextMenu_SelectTrips", string.Empty);
                menuItemSelectTrips.Items.Add(menuItemSelectTripsSameDuty);
                menuItemSelectTrips.Items.Add(menuItemSelectTripsSamePath);
                menuItemSelectTrips.Items.Add(menuItemSelectTripsSameDutyAndPath);
                ContextMenu.Items.Add(menuItemSelectTrips);

                // The line-style submenu is added only when trips can be styled one by one.
                if (IsIndividualTripLineStyle)
                {
                    var menuItemStraightLineStyle =
                        scheduleControl.GetMenuItem("ContextMenu_StraightLineStyle_Header", "Image_StraightLineStyle", "MenuItemStyleNoVerticalBorderTop", null, command, StraightLineStyleCmdExecuted);

                    var menuItemSegmentedLineStyle =
                        scheduleControl.GetMenuItem("ContextMenu_SegmentedLineStyle_Header", "Image_SegmentedLineStyle", "MenuItemStyleNoVerticalBorderBottom", null, command, SegmentedLineStyleCmdExecuted);

                    var menuItemLineStyle = scheduleControl.GetMenuItem("ContextMenu_LineStyle_Header", string.Empty);
                    menuItemLineStyle.Items.Add(menuItemStraightLineStyle);
                    menuItemLineStyle.Items.Add(menuItemSegmentedLineStyle);
                    ContextMenu.Items.Add(menuItemLineStyle);
                }

                var menuItemDeleteItem = scheduleControl.GetMenuItem("ContextMenu_DeleteTrip", "Image_DeleteItem", null, command, DeleteTripCmdExecuted);
                ContextMenu.Items.Add(menuItemDeleteItem);

                if (IsCreatePeriodicTripsVisible)
                {
                    var menuItemCretatePeriodicTrips = scheduleControl.GetMenuItem("ContextMenu_CreatePeriodicTrips", "Image_CreatePeriodicTrips", "MenuItemStyleBottom", null, command, CretatePeriodicTripsCmdExecuted);
                    ContextMenu.Items.Add(menuItemCretatePeriodicTrips);
                }

                // The element menu is opened and focused right away.
                ContextMenu.IsOpen = true;

                var contextMenuWithTextBox = ContextMenu;
                contextMenuWithTextBox.Focus();
            }
            else
            {
                var menuItemPasteTrip = scheduleControl.GetMenuItem("ContextMenu_PasteTrip", "ImgSrcPaste16", "MenuItemStyleTop", null, command, PasteTripCmdExecuted);
                // Paste is enabled only after a trip has been copied or cut.
                menuItemPasteTrip.IsEnabled = IsTripCopy || IsTripCut;
                ContextMenu.Items.Add(menuItemPasteTrip);

                // The trips-list item takes the bottom style only when it is the last entry; if
                // extra items follow it, it takes the plain middle style.
                var style = "MenuItemStyleBottom";
                if (EmptySpaceExtraMenuItems.Count > 0)
                {
                    style = "MenuItemStyle";
                }

                ContextMenu.Items.Add(scheduleControl.GetMenuItem("ContextMenu_TripsList", "ImgSrcTripsList16", style, null, command, TripsListCmdExecuted));

                if (EmptySpaceExtraMenuItems.Count > 0)
                {
                    foreach (var emptySpaceExtraMenuItem in EmptySpaceExtraMenuItems)
                    {
                        emptySpaceExtraMenuItem.Style = (Style)Resources["MenuItemStyleBottom"];
                        // Each child of an extra item is cast to MenuItem, so every child must be
                        // a MenuItem or the loop throws.
                        foreach (MenuItem item in emptySpaceExtraMenuItem.Items)
                        {
                            item.Style = (Style)Resources["MenuItemStyle"];
                        }

                        if (!ContextMenu.Items.Contains(emptySpaceExtraMenuItem))
                        {
                            ContextMenu.Items.Add(emptySpaceExtraMenuItem);
                            Trace.WriteLine("added");
                        }
                    }
                }

                // Each call builds a new menu, so exactly one Opened handler is attached per menu
                // object.
                ContextMenu.Opened += ContextMenu_Opened;
            }

            // Selection visuals are refreshed only when the caller asks for it.
            if (updateElementsSelectionVisuals)
            {
                UpdateElementsSelectionVisuals();
            }
        }

        /// <summary>
        /// When the empty-space menu opens, the X position of the last canvas position is saved as
        /// the paste position, so a later paste can use where the menu was opened rather than where
        /// the pointer is when the item is clicked.
        /// </summary>
        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            _pastePositon = LastCanvasPosition.X;
        }

        #endregion
    }
}
