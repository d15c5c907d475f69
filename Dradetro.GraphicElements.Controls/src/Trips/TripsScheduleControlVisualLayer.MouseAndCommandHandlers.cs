/*
 * Handles mouse input and routed commands on the trips schedule canvas: it hit-tests and selects
 * trips, builds context menus, previews and commits drags of whole trips, single passing times and
 * information-point marks, and turns menu commands into calls on the event delegates. Mouse move
 * is the hub: it checks a fixed chain of mode flags (drawing a trip or empty trip, dragging a
 * mark, inserting an information point, copy or cut) and otherwise runs the trip-drag or
 * rubber-band logic. Drag state is shared through fields: _dragStartPoint is read as the anchor,
 * mouse move sets _dragging and _dragMoved, and mouse up consumes them. The temporary polyline and
 * path carry a dragged passing time's new time in their Tag until drag completion reads it, and
 * the cut and copy commands set the flags that switch mouse move into the hour-level paste
 * preview.
 */
namespace Dradetro.GraphicElements.Controls.Trips
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Resources;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Shapes;
    using Dradetro.GraphicElements.Controls.Adorners;
    using Dradetro.WPF.UI.Converters;
    using Model;

    /// <summary>
    /// Interaction logic for TripsScheduleControlVisualLayer.xaml
    /// </summary>
    public partial class TripsScheduleControlVisualLayer
    {
        /// <summary>
        /// Right-click either keeps the current selection, when the pointer is over one of the
        /// selected elements, or replaces the selection with whatever trips lie under the pointer,
        /// and then opens the canvas menu with a matching count.
        /// </summary>
        private void CanvasAreaMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var count = SelectedItems.Count();
            if (count > 0)
            {
                // Hit-test only, with no selection change, so the existing selection can be
                // compared against what lies under the pointer.
                var narray = GetElementsInPointList(e, false, false);

                foreach (DesignerElementVisualLayer element in SelectedItems)
                {
                    if (narray.Contains(element))
                    {
                        // A selected trip has several selected elements, so the trips are counted.
                        FillCanvasContextMenu(true, false, SelectedItems.Where(item => item.DomainData is Trip).Select(item => item.DomainData).Distinct().Count());
                        return;
                    }
                }
            }

            // The pointer is off the selection, so the old selection is dropped before the
            // hit-test below selects the trips under the pointer.
            scheduleControl.DeselectAllInCanvas();

            var arrayList = GetElementsInPointList(e, true, true);

            if (arrayList.Count == 0)
            {
                // An empty hit list gives the menu variant without trip-specific entries; a
                // non-empty one passes the number of hit elements.
                FillCanvasContextMenu(false, true, arrayList.Count);
            }
            else
            {
                FillCanvasContextMenu(true, true, arrayList.Count);
            }
        }

        /// <summary>
        /// Collects the designer elements of type Trip or RoundTrip whose drawing visual lies under
        /// the mouse, optionally selecting each one's whole group. One entry is added per matching
        /// hit visual, so the count is of matched visuals rather than distinct elements.
        /// </summary>
        internal ArrayList GetElementsInPointList(MouseButtonEventArgs e, bool changeSelection, bool selectElement)
        {
            var listElements = new ArrayList();
            
            var narray = scheduleControl.CanvasArea.GetVisuals(e);
            foreach (object hit in narray)
            {
                if (!(hit is DrawingVisual)) continue;
                var visual = (DrawingVisual)hit;
                // A hit visual is tied to its designer element through its Name value, which must
                // equal the element's Key.
                var visualHitElementKey = visual.GetValue(NameProperty).ToString();
                var element = scheduleControl.TripsDesignerElements.Find(o => o.Key == visualHitElementKey);
                if (element == null) continue;

                // Hits on anything other than trips and round trips, such as labels or
                // passing-time marks, are ignored.
                if (element.DesignerElementType != DesignerElementType.Trip &&
                    element.DesignerElementType != DesignerElementType.RoundTrip) continue;

                if (selectElement)
                {
                    scheduleControl.SelectedAllGroupElements(element, changeSelection);
                }
                listElements.Add(element);
            }

            return listElements;
        }

        /// <summary>
        /// Dispatches pointer movement by mode; the first flag that is set wins and returns, so the
        /// order of these checks decides which mode takes the move.
        /// </summary>
        protected void CanvasAreaOnMouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);

            Point? newCanvasPosition = e.GetPosition(scheduleControl.CanvasArea);
            // Work is done only when the position actually changed, which filters out repeated
            // move events at the same point.
            if (!newCanvasPosition.HasValue || newCanvasPosition != LastCanvasPosition)
            {
                LastCanvasPosition = newCanvasPosition.Value;

                if (IsDrawingTrip)
                {
                    if (_polylineTempNewNormalLine.Points.Count > 0)
                    {
                        // Index 1 is the moving end of the temporary line being drawn; its first
                        // point stays at the start of the new trip.
                        _polylineTempNewNormalLine.Points[1] = newCanvasPosition.Value;
                    }
                    ShowCurrentPositionNodeTimeInformation(newCanvasPosition.Value);
                    return;
                }

                if (IsDrawingEmptyTrip)
                {
                    if (_polylineTempNewEmptyLine.Points.Count > 0)
                    {
                        _polylineTempNewEmptyLine.Points[1] = newCanvasPosition.Value;
                    }
                    ShowCurrentPositionNodeTimeInformation(newCanvasPosition.Value);
                    return;
                }

                if (IsDraggingMark)
                {
                    _markCurrentPoint = newCanvasPosition;
                    ShowCurrentPositionTimeInformation(newCanvasPosition.Value);
                    return;
                }

                if (IsInsertingInformationPoint)
                {
                    _markCurrentPoint = newCanvasPosition;
                    ShowCurrentPositionNodeTimeInformation(newCanvasPosition.Value);
                    return;
                }

                // While trips wait to be pasted, the preview snaps to the hour under the pointer
                // and blurs that hour's lines to mark it.
                if (IsTripCopy || IsTripCut)
                {
                    int hour;
                    int minutes;

                    scheduleControl.GetHourMinInPosition(newCanvasPosition.Value.X, out hour, out minutes);

                    ShowCurrentPositionTimeInformationHoursLevel(newCanvasPosition.Value.X, hour, minutes);

                    BlurHourLines(hour);
                }
                else
                {
                    // With the left button up there is no drag, so all drag state is reset here;
                    // this is what clears _dragStartPoint between drags.
                    if (e.LeftButton != MouseButtonState.Pressed)
                    {
                        _dragging = false;
                        _dragStartPoint = null;
                        _dragMoved = false;
                        return;
                    }

                    if (!_dragStartPoint.HasValue)
                    {
                        return;
                    }

                    var count = scheduleControl.SelectedItems.Count();
                    if (count == 0)
                    {
                        // Nothing to drag: the drag draws a rubber band that selects the trips
                        // inside it. The band takes the mouse from here and removes itself on
                        // release.
                        var adornerLayer = AdornerLayer.GetAdornerLayer(scheduleControl.CanvasArea);
                        if (adornerLayer != null)
                        {
                            var rubberbandAdorner = new RubberbandAdorner(scheduleControl.CanvasArea, _dragStartPoint);
                            rubberbandAdorner.OnMouseMoveEventDelegate += RubberbandAdornerUpdateSelection;
                            adornerLayer.Add(rubberbandAdorner);
                            // The start point is cleared so later moves in the same press do not
                            // create a second rubber band.
                            _dragStartPoint = null;
                        }
                        return;
                    }

                    // Control held means the press is for selection, so no trip drag starts.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        return;
                    }

                    // A drag starts only once both X and Y differ from the start point, e.g. start
                    // (100,50) to (120,50) does not start it, (120,51) does; after the first moved
                    // frame _dragMoved keeps it going for any position.
                    if ((_dragStartPoint.Value.X != newCanvasPosition.Value.X &&
                        _dragStartPoint.Value.Y != newCanvasPosition.Value.Y) ||
                        _dragMoved)
                    {
                        _dragging = true;

                        var intDislocation = scheduleControl.GetDislocationIntTime(_dragStartPoint.Value.X, newCanvasPosition);
                        var dislocation = scheduleControl.GetDislocation(intDislocation);

                        var strDislocation = string.Empty;

                        // With a single trip dragged, the label also shows the new time of its
                        // first active passing time, and the offset is clamped so that time never
                        // goes before zero.
                        if (_dashTrips.Count == 1)
                        {
                            var id = 0;
                            if (int.TryParse(_dashTrips[0].GetValue(TagProperty).ToString(), out id))
                            {
                                foreach (var trip in TripsList.Trips)
                                {
                                    if (trip.Id == id)
                                    {
                                        var pts = trip.GetFirstActivePassingTime();
                                        var intTimeConverter = new IntTimeConverter();
                                        var time = pts.Time;
                                        var timeResult = time + intDislocation;
                                        // Clamp trace: first time 300 and offset -500 give -200;
                                        // the offset becomes -500 - (-200) = -300, so the trip
                                        // lands exactly at time 0.
                                        if (timeResult < 0)
                                        {
                                            if (intDislocation < 0)
                                                intDislocation -= timeResult;
                                            else
                                                intDislocation += timeResult;

                                            timeResult = 0;
                                        }

                                        var trip_converted_time = intTimeConverter.ConvertIntToTime(timeResult, "hh:mm");

                                        var strTripDislocation = scheduleControl.GetDislocation(intDislocation);

                                        var direction = GetSignal(intDislocation);

                                        strDislocation = string.Format("({0} {1}, {2})", direction, strTripDislocation, trip_converted_time);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Several trips dragged: only the direction and offset are shown, with
                            // no clamp.
                            var direction = GetSignal(intDislocation);    
                            strDislocation = string.Format("({0} {1})", direction, dislocation);
                        }

                        // The dashed preview uses the offset after any clamp above.
                        DrawDashedTrips(intDislocation);

                        _dragMoved = true;

                        // Mostra posição escolhida.
                        scheduleControl.ShowContentInPosition(LblCurrentPositionInfo, newCanvasPosition.Value, strDislocation);

                        Trace.WriteLine("LblCurrentPositionInfo set" + DateTime.Now);
                    }
                }
            }
        }


        private void BlurHourLines(int hour)
        {
            // Children of GridHoursPanel hold an HourLines at every even index, so hour 3 maps to
            // child 6.
            var hourLines = (HourLines)scheduleControl.GridHoursPanel.Children[hour * 2];

            for (var i = 0; i < hourLines.CanvasHourLines.Visuals.Count; i++)
            {
                var visual = hourLines.CanvasHourLines.Visuals[i];
                if (visual is Grid)
                    continue;

                // Only DrawingVisualFx and Polyline visuals get the radius-3 blur; Grid visuals
                // and any other kind are left as they are.
                var blur = new BlurEffect();
                blur.Radius = 3;
                if (visual is DrawingVisualFx)
                    ((DrawingVisualFx)visual).Effect = blur;
                else if (visual is Polyline)
                    ((Polyline)visual).Effect = blur;
            }
        }

        /// <summary>
        /// Removes the blur from the hour lines of every hour column, undoing BlurHourLines for
        /// whichever hour it was applied to.
        /// </summary>
        public void UnblurAllHourLines()
        {
            // One column fewer than the column count is walked, and column i maps to child i * 2
            // as in BlurHourLines.
            for (int i = 0; i < ScheduleControl.GridHoursPanel.ColumnDefinitions.Count - 1; i++)
            {
                var hourLines = (HourLines)scheduleControl.GridHoursPanel.Children[i * 2];

                for (var j = 0; j < hourLines.CanvasHourLines.Visuals.Count; j++)
                {
                    var visual = hourLines.CanvasHourLines.Visuals[j];
                    if (visual is Grid)
                        continue;

                    if (visual is DrawingVisualFx)
                        ((DrawingVisualFx)visual).Effect = null;
                    else if (visual is Polyline)
                        ((Polyline)visual).Effect = null;
                }
            }
        }

        /// <summary>
        /// Ends a trip drag: the offset is recomputed from the drag start to the release point and
        /// reported to the drag-completed delegates, then the preview is removed.
        /// </summary>
        protected void CanvasAreaOnMouseUp(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                var mousePoint = e.GetPosition(scheduleControl.CanvasArea);

                // A zero offset, such as a release back at the start column, reports nothing but
                // still ends the drag below.
                var intDislocation = scheduleControl.GetDislocationIntTime(_dragStartPoint.Value.X, mousePoint);

                // Evento external mouse up.
                if (Math.Abs(intDislocation) > 0)
                {
                    // Um elemento arrastado.
                    if (_dashTrips.Count == 1)
                    {
                        int id;
                        if (Int32.TryParse(_dashTrips[0].GetValue(TagProperty).ToString(), out id))
                        {
                            if (OnTripDragCompletedDelegate != null)
                                OnTripDragCompletedDelegate(intDislocation, id);
                        }
                    }
                        // Mais do que um elemento arrastado.
                    else
                    {
                        var tripsIds = new List<int>();
                        // Each dashed preview element carries its trip id in Tag; elements whose
                        // Tag does not parse as an integer are skipped.
                        foreach (UIElement ellipse in _dashTrips)
                        {
                            int id;
                            if (Int32.TryParse(ellipse.GetValue(TagProperty).ToString(), out id))
                            {
                                tripsIds.Add(id);
                            }
                        }

                        if (OnTripsDragCompletedDelegate != null)
                            OnTripsDragCompletedDelegate(intDislocation, tripsIds);
                    }
                }
                _dragging = false;
                ClearTemporaryCanvasElements();
            }
        }

        /// <summary>
        /// Leaving the canvas drops every hover aid: the position label, temporary elements, the
        /// all-hours overlay and any hour-line blur.
        /// </summary>
        protected void CanvasAreaMouseLeave(object sender, MouseEventArgs e)
        {
            Trace.WriteLine("LblCurrentPositionInfo empty - CanvasAreaMouseLeave");
            LblCurrentPositionInfo.Content = string.Empty;

            ClearTemporaryCanvasElements();

            AllHoursCanvasArea.Visibility = Visibility.Collapsed;
            UnblurAllHourLines();
        }

        private void StraightLineStyleCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // true selects the straight line style; the segmented command below passes false.
            UpdateLineStyle(scheduleControl.SelectedItems, true);
        }

        private void SegmentedLineStyleCmdExecuted(object sender,
                                                                 ExecutedRoutedEventArgs e)
        {
            UpdateLineStyle(scheduleControl.SelectedItems, false);
        }

        /// <summary>
        /// Gathers the ids of the selected items whose domain data is a Trip and passes them to the
        /// delete delegate; other selected items are skipped, and nothing is gathered when no
        /// delegate is attached.
        /// </summary>
        private void DeleteTripCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnTripDeleteDelegate != null)
            {
                var trips = new List<int>();

                foreach (var designerElement in scheduleControl.SelectedItems)
                {
                    if (!(designerElement.DomainData is Trip)) continue;

                    trips.Add(((Trip)designerElement.DomainData).Id);
                }
                OnTripDeleteDelegate(trips);
            }
        }

        private void SelectTripsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnSelectTripsDelegate != null)
            {
                var trips = new List<int>();

                foreach (var designerElement in scheduleControl.SelectedItems)
                {
                    if (!(designerElement.DomainData is Trip)) continue;

                    trips.Add(((Trip)designerElement.DomainData).Id);
                }
                // The command parameter must be an int, since it is cast directly.
                OnSelectTripsDelegate(trips, (int)e.Parameter);
            }
        }

        /// <summary>
        /// Only the first selected Trip is opened for editing, even when several are selected.
        /// </summary>
        private void EditTripCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnTripEditDelegate != null)
            {
                foreach (var designerElement in scheduleControl.SelectedItems)
                {
                    if (designerElement.DomainData is Trip)
                    {
                        OnTripEditDelegate(((Trip)designerElement.DomainData).Id, false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The ids go to the cut delegate, then cut mode replaces any copy mode, which makes mouse
        /// move show the hour-level paste preview.
        /// </summary>
        private void CutTripCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnTripCutDelegate != null)
            {
                var trips = new List<int>();

                foreach (var designerElement in scheduleControl.SelectedItems)
                {
                    if (designerElement.DomainData is Trip)
                    {
                        trips.Add(((Trip)designerElement.DomainData).Id);
                    }
                }

                OnTripCutDelegate(trips);

                IsTripCut = true;
                IsTripCopy = false;
            }
        }

        /// <summary>
        /// Same as cut, with copy mode set and cut mode cleared; the two flags are never both set
        /// by these commands.
        /// </summary>
        private void CopyTripCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnTripCopyDelegate != null)
            {
                var trips = new List<int>();

                foreach (var designerElement in scheduleControl.SelectedItems)
                {
                    if (designerElement.DomainData is Trip)
                    {
                        trips.Add(((Trip)designerElement.DomainData).Id);
                    }
                }

                OnTripCopyDelegate(trips);

                IsTripCopy = true;
                IsTripCut = false;
            }
        }

        /// <summary>
        /// Pastes at the time of _pastePositon. Only IsTripCut is cleared, so after a copy the
        /// paste preview keeps running and the same trips can be pasted again.
        /// </summary>
        private void PasteTripCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnTripPasteDelegate != null)
            {
                var time = scheduleControl.GetIntTime(_pastePositon);
                
                OnTripPasteDelegate(time);

                IsTripCut = false;
            }
        }

        private void TripsListCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnTripsListDelegate != null)
            {
                OnTripsListDelegate();
            }
        }

        /// <summary>
        /// Passes the ids of the selected Trip items to the periodic-trips delegate.
        /// </summary>
        private void CretatePeriodicTripsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnCreatePeriodicTripsDelegate != null)
            {
                var trips = new List<int>();

                foreach (var designerElement in scheduleControl.SelectedItems)
                {
                    if (designerElement.DomainData is Trip)
                    {
                        trips.Add(((Trip)designerElement.DomainData).Id);
                    }
                }

                OnCreatePeriodicTripsDelegate(trips);
            }
        }

        private void PassingTimeEllipseThumbMouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void PassingTimeEllipseThumbMouseEnter(object sender, MouseEventArgs e)
        {
            if (!_dragging)
            {
                Cursor = Cursors.Cross;
            }
            // Marked handled so the canvas beneath does not also react to the pointer entering the
            // mark.
            e.Handled = true;
        }

        /// <summary>
        /// Previews a passing-time drag: the mark moves only horizontally, is kept between its
        /// neighbouring passing times, and the temporary polyline or path plus the hour label show
        /// the new time.
        /// </summary>
        private void PassingTimeEllipseThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            // 3.5 is half the mark's size, so x is the mark's centre after the move;
            // Canvas.SetLeft at the end subtracts it again.
            var x = Canvas.GetLeft(thumb) + 3.5 + e.HorizontalChange;
            var isPath = false;

            _polylineTempDragEllipse.Points.Clear();

            if (!scheduleControl.CanvasArea.Visuals.Contains(_polylineTempDragEllipse))
            {
                scheduleControl.CanvasArea.AddVisual(_polylineTempDragEllipse);
            }

            // Get points before and after.
            PassingTime passBefore;
            PassingTime passAfter;
            Point? pointAfter = null;

            // The neighbours bound the drag: x may not go left of the previous passing time or
            // right of the next.
            GetPreviousEllipsePoint(thumb.Uid, out passBefore, out passAfter);

            double xBefore = 0;
            double yBefore = 0;
            if (passBefore != null)
            {
                Getxy(passBefore, out xBefore, out yBefore);

                // Both this segment and the previous one must be plain lines to draw a polyline
                // from the previous point; otherwise the preview switches to a path.
                if (passBefore.ParentLine && passBefore.VisualNextPassingTime.ParentLine)
                {
                    _polylineTempDragEllipse.Points.Add(new Point(xBefore, yBefore));
                }
                else
                {
                    isPath = true;
                }

                if (x < xBefore)
                {
                    x = xBefore;
                }
            }
            else if (x < 0)
            {
                x = 0;
            }

            double xAfter = 0;
            double yAfter = 0;
            if (passAfter != null)
            {
                Getxy(passAfter, out xAfter, out yAfter);
                pointAfter = new Point(xAfter, yAfter);
                if (x > xAfter)
                {
                    x = xAfter;
                }
            }
            else if (x > scheduleControl.CanvasArea.ActualWidth - 7)
            {
                x = scheduleControl.CanvasArea.ActualWidth - 7;
            }

            // y is taken from the mark unchanged because the drag only shifts time, not node.
            var y = Canvas.GetTop(thumb) + 3.5;

            _polylineTempDragEllipse.Points.Add(new Point(x, y));

            var designerElement = scheduleControl.DesignerElements.Find(elem => elem.Key == thumb.Uid);
            var passingTime = (PassingTime)designerElement.DomainData;

            var element = scheduleControl.DesignerElements.Find(elem => elem.Key == passingTime.HourLabelKey);

            var hourLabel = (TextBlock)element.UiElement;

            hourLabel.SetValue(Canvas.TopProperty, y - TxtBlockOffset);
            hourLabel.SetValue(Canvas.LeftProperty, x + TxtBlockOffset + 3.5);

            int hour;
            int minutes;

            scheduleControl.GetHourMinInPosition(x, out hour, out minutes);

            int dislocationHour;
            Int32 second;
            var sb = new StringBuilder();
            var calculatedTime = ScheduleControlVisualLayer.GetTimeFormated(hour, minutes);
            sb.Append(calculatedTime);
            sb.Append(" (");
            
            // The offset is measured from the passing time's stored X, not from the last frame, so
            // the label shows the total shift for the whole drag.
            var dislocation = x - passingTime.X;

            string direction;
            if (dislocation < 0)
            {
                direction = "-";
                dislocation = -dislocation;
            }
            else
            {
                direction = "+";
            }
            // The absolute offset in canvas units is turned into hours and minutes with the same
            // position conversion as x.
            scheduleControl.GetHourMinInPosition(dislocation, out dislocationHour, out second);

            var dislocationTime = ScheduleControlVisualLayer.GetTimeFormated(dislocationHour, second);

            sb.Append(direction);
            sb.Append(dislocationTime);
            sb.Append(")");

            // A zero offset shows just the time; otherwise e.g. "08:15 (+00:10)".
            if (dislocationHour == 0 && second == 0)
            {
                hourLabel.Text = calculatedTime;
            }
            else
            {
                hourLabel.Text = sb.ToString();
            }

            if (OnPassingTimeDragDelta != null)
            {
                OnPassingTimeDragDelta(direction + dislocationTime);
            }

            if (passAfter != null)
            {
                if (passAfter.ParentLine)
                {
                    _polylineTempDragEllipse.Points.Add(pointAfter.Value);
                }
                else
                {
                    isPath = true;
                }
            }

            // The new time in seconds, e.g. 2:30 gives 2 * 3600 + 30 * 60 = 9000.
            var intTime = hour * 3600 + minutes * 60;

            // In path mode the polyline is emptied and the path figure is rebuilt from the
            // neighbour's point to x, using the row height of that neighbour's node.
            if (isPath)
            {
                _polylineTempDragEllipse.Points.Clear();

                if (passBefore != null)
                {
                    var indexBefore = GetNodeIndex(passBefore.NodeId);

                    var height = scheduleControl.gridLevelsPanel.RowDefinitions[indexBefore].Height;
                    ((PathGeometry) _pathTempDragEllipse.Data).Figures[0] = Shapes.GetPathFigure(xBefore, x, yBefore, height.Value);
                }
                else
                {
                    var indexAfter = GetNodeIndex(passAfter.NodeId);

                    var height = scheduleControl.gridLevelsPanel.RowDefinitions[indexAfter].Height.Value;
                    ((PathGeometry) _pathTempDragEllipse.Data).Figures[0] = Shapes.GetPathFigure(x, xAfter, yAfter, height);
                }

                // Exactly one of the two temporaries carries the time in Tag and the other holds
                // an empty string; drag completion reads the polyline first and falls back to the
                // path.
                _polylineTempDragEllipse.SetValue(TagProperty, string.Empty);
                _pathTempDragEllipse.SetValue(TagProperty, intTime.ToString());
            }
            else
            {
                _polylineTempDragEllipse.SetValue(TagProperty, intTime);
                _pathTempDragEllipse.SetValue(TagProperty, string.Empty);
            }

            Canvas.SetLeft(thumb, x - 3.5);
        }

        /// <summary>
        /// Commits a passing-time drag: reads the new time from the temporary preview's Tag, finds
        /// the passing time and trip ids, reports them, and resets both temporaries.
        /// </summary>
        private void PassingTimeEllipseThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A null Tag means no drag delta has run, so there is nothing to commit.
            if (_polylineTempDragEllipse.GetValue(TagProperty) == null)
                return;

            var thumb = (Thumb)sender;
            var id = GetDomainIdFromTagProperty(thumb);
            // When the mark's Tag yields no id, the id comes from the PassingTime of the designer
            // element that owns this mark.
            if (id < 0)
            {
                foreach (var element in scheduleControl.DesignerElements)
                {
                    if (element.UiElement == sender)
                    {
                        var passingTime = (PassingTime)element.DomainData;
                        id = passingTime.Id;
                        break;
                    }
                }
            }

            int tripId = -1;
            // The trip id is the digits between "trip" and the first underscore, e.g. "trip42_7"
            // gives 42; otherwise it stays -1.
            if (thumb.Name.StartsWith("trip"))
            {
                var pos = thumb.Name.IndexOf("_");
                Int32.TryParse(thumb.Name.Substring(4, pos - 4), out tripId);
            }

            int t;
            var time = _polylineTempDragEllipse.GetValue(TagProperty).ToString();
            // An empty polyline Tag means path mode, so the time is in the path's Tag; if that is
            // empty too nothing is reported. A time that fails to parse is reported as 0.
            if (string.IsNullOrEmpty(time))
            {
                time = _pathTempDragEllipse.GetValue(TagProperty).ToString();

                if (string.IsNullOrEmpty(time))
                    return;

                Int32.TryParse(time, out t);
            }
            else
            {
                Int32.TryParse(time, out t);
            }
            if (OnPassingTimeDragCompleted != null)
            {
                OnPassingTimeDragCompleted(t, id, tripId);
            }

            // Tags are reset to empty strings rather than null, so a later completion with no
            // delta passes the null check and stops at the empty-path check instead.
            _polylineTempDragEllipse.Points.Clear();
            _polylineTempDragEllipse.Tag = string.Empty;

            var lines = Shapes.GetPathFigure(0, 0, 0, 0);
            var geometry = new PathGeometry();

            geometry.Figures.Add(lines);
            _pathTempDragEllipse.Data = geometry;
            _pathTempDragEllipse.Tag = string.Empty;
        }

        private void InformationPointMarkThumbMouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void InformationPointMarkThumbMouseEnter(object sender, MouseEventArgs e)
        {
            if (!_dragging)
            {
                Cursor = Cursors.Cross;
            }
        }

        /// <summary>
        /// Moves the information-point mark horizontally; mouse move records the pointer position
        /// in _markCurrentPoint while IsDraggingMark is set.
        /// </summary>
        private void InformationPointMarkThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            IsDraggingMark = true;
            var thumb = (Thumb)sender;
            Canvas.SetLeft(thumb, Canvas.GetLeft(thumb) + e.HorizontalChange);
        }

        /// <summary>
        /// On release the time comes from the last pointer position recorded by mouse move, not
        /// from the mark's Canvas.Left.
        /// </summary>
        private void InformationPointMarkThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (IsDraggingMark)
            {
                IsDraggingMark = false;

                LblCurrentPositionInfo.Content = string.Empty;

                if (OnInformationPointDragCompletedDelegate != null && sender is Thumb && _markCurrentPoint.HasValue)
                {
                    var thumb = (Thumb)sender;

                    var designerElement = scheduleControl.DesignerElements.Find(o => o.Key == thumb.Uid);
                    if (designerElement != null && designerElement.DomainData is NodeTimeInfo)
                    {
                        var nodeTimeInfo = (NodeTimeInfo)designerElement.DomainData;
                        var intTime = scheduleControl.GetIntTime(_markCurrentPoint.Value.X);

                        // DomainId is cast to int for the delegate.
                        OnInformationPointDragCompletedDelegate(nodeTimeInfo.NodeId, (int)nodeTimeInfo.DomainId, intTime);
                    }
                }
            }
        }

        /// <summary>
        /// Double-click reports the same node and id pair as the Edit menu item below, through the
        /// same delegate.
        /// </summary>
        private void InformationPointDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (OnInformationPointDoubleClickDelegate != null && sender is Thumb)
            {
                var thumb = (Thumb)sender;

                var designerElement = scheduleControl.DesignerElements.Find(o => o.Key == thumb.Uid);
                if (designerElement != null && designerElement.DomainData is NodeTimeInfo)
                {
                    var nodeTimeInfo = (NodeTimeInfo)designerElement.DomainData;

                    OnInformationPointDoubleClickDelegate(nodeTimeInfo.NodeId, (int)nodeTimeInfo.DomainId);
                }
            }
        }

        /// <summary>
        /// Rebuilds the control's context menu on every right-click with Edit and Delete items for
        /// this mark; the mark is passed as the items' parameter, which the click handlers read.
        /// </summary>
        private void InformationPointMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Trace.WriteLine("InformationPointMouseRightButtonDown");

            if (ContextMenu != null)
            {
                ContextMenu.Items.Clear();
            }

            var menu = new ContextMenu {Style = (Style) Resources["ContextMenuStyle"]};

            ContextMenu = menu;

            // A single new RoutedCommand is given to both items; GetMenuItem receives a separate
            // click handler for each.
            ICommand command = new RoutedCommand();

            ContextMenu.Items.Add(scheduleControl.GetMenuItem("ContextMenu_InformationPoint_Edit", "ImgSrcEdit16",
                                                              "MenuItemStyleTop", sender,
                                                              command, InformationPointEditClick));
            ContextMenu.Items.Add(scheduleControl.GetMenuItem("ContextMenu_InformationPoint_Delete", "Image_DeleteItem",
                                                              "MenuItemStyleBottom", sender,
                                                              command, InformationPointDeleteClick));
            ContextMenu.IsOpen = true;

            menu.Focus();
        }

        /// <summary>
        /// Reads the mark from the command parameter and reports its node and id to the delete
        /// delegate.
        /// </summary>
        private void InformationPointDeleteClick(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnInformationPointDeleteDelegate != null && e.Parameter is Thumb)
            {
                var thumb = (Thumb)e.Parameter;

                var designerElement = scheduleControl.DesignerElements.Find(o => o.Key == thumb.Uid);
                if (designerElement != null && designerElement.DomainData is NodeTimeInfo)
                {
                    var nodeTimeInfo = (NodeTimeInfo)designerElement.DomainData;

                    OnInformationPointDeleteDelegate(nodeTimeInfo.NodeId, (int)nodeTimeInfo.DomainId);
                }
            }
        }

        private void InformationPointEditClick(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnInformationPointDoubleClickDelegate != null && e.Parameter is Thumb)
            {
                var thumb = (Thumb) e.Parameter;

                var designerElement = scheduleControl.DesignerElements.Find(o => o.Key == thumb.Uid);
                if (designerElement != null && designerElement.DomainData is NodeTimeInfo)
                {
                    var nodeTimeInfo = (NodeTimeInfo) designerElement.DomainData;

                    OnInformationPointDoubleClickDelegate(nodeTimeInfo.NodeId, (int)nodeTimeInfo.DomainId);
                }
            }
        }

        /// <summary>
        /// Restores a node label's colour when its menu closes, depending on which mode the menu
        /// left behind.
        /// </summary>
        private void NodeName_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            // The edit command has already reset the colour, so only the flag is cleared here.
            if (IsEditingNodeName)
            {
                IsEditingNodeName = false;
            }

            else if (IsDraggingNodeName)
            {
                IsDraggingNodeName = false;
                ((Label) sender).Foreground = (SolidColorBrush) Resources["TripsLabelForegroundBrushDragStart"];
            }

            else
            {
                ((Label) sender).Foreground = (SolidColorBrush) Resources["TripsLabelForegroundBrush"];
            }
        }

        /// <summary>
        /// Highlights the label while its menu is open and enables or disables every item together
        /// from IsContextMenuEnabled.
        /// </summary>
        private void NodeName_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var label = (Label)sender;

            label.Foreground = (SolidColorBrush) Resources["TripsLabelForegroundBrushSelected"];

            foreach (var menuItem in label.ContextMenu.Items)
            {
                ((MenuItem)menuItem).IsEnabled = IsContextMenuEnabled;
            }
        }

        private void NodeNameEditCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnNodeNameEditDelegate != null)
            {
                // The label is found by walking from the menu item to its ContextMenu, then its
                // Popup, then the Popup's placement target.
                var label =
                    (Label)((Popup)((ContextMenu)((MenuItem)
                                          sender).Parent).Parent).PlacementTarget;

                label.Foreground = (SolidColorBrush) Resources["TripsLabelForegroundBrushSelected"];

                // Set before the delegate runs so the closing handler leaves the colour alone; the
                // label is recoloured to normal here after the delegate returns.
                IsEditingNodeName = true;
                OnNodeNameEditDelegate((int) e.Parameter);

                label.Foreground = (SolidColorBrush) Resources["TripsLabelForegroundBrush"];
            }
        }

        /// <summary>
        /// Passes the node id from the command parameter, which must be an int, to the hide
        /// delegate.
        /// </summary>
        private void NodeNameHideCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnNodeNameHideDelegate != null)
            {
                OnNodeNameHideDelegate((int) e.Parameter);
            }
        }
    }
}
