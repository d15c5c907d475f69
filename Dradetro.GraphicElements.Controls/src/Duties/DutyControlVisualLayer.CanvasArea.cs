/*
 * Handles mouse input on the duty schedule canvas. A left press either feeds the two-click work
 * block drawing mode, or hit-tests the work blocks under the pointer, times clicks to find double
 * clicks and updates the selection according to Ctrl or Shift. A move redraws the temporary resize
 * rectangle while a block is drawn or an edge is dragged; otherwise it moves the relief point
 * marker. A left release ends an edge drag and reports the new time. A right press builds the
 * context menu from the block and edge under the pointer. The move handler draws only while
 * _resizeWorkBlockOppositeDragPoint is set, so the drawing mode sets that field with the first
 * point and clears both fields on the second click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Point = System.Windows.Point;

namespace Dradetro.GraphicElements.Controls.Duties
{
    /// <summary>
    /// Mouse handling of the duty canvas: selection and double clicks, drawing a new work block,
    /// dragging a work block edge, the relief point marker and the work block context menu. The
    /// constructor wires these handlers, but they were missing from the shipped sources; they are
    /// written from the helpers, fields and events they drive.
    /// </summary>
    public partial class DutyControlVisualLayer
    {
        /// <summary>
        /// Distance in pixels within which the pointer counts as being on a relief point or on a
        /// work block edge.
        /// </summary>
        private const double PointerTolerance = 3;

        private void CanvasAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(scheduleControl.CanvasArea);
            _lastLeftMouseButtonClickPosition = position;
            MouseRightButtonPosition = null;

            // Drawing a work block: the first click marks one end, the second the other end and
            // creates the block in the duty row of the first click.
            if (IsDrawingWorkBlock)
            {
                if (_newWorkBlockFirstPointClicked == null)
                {
                    _newWorkBlockFirstPointClicked = position;
                    double startY, levelHeight;
                    // Only the out values are used here: they give the preview rectangle its top
                    // and height.
                    IsInWorkBlockTopArea(position.Y, out startY, out levelHeight);
                    // Setting the opposite drag point makes CanvasAreaMouseMove keep redrawing the
                    // preview until the second click, because that handler tests this field
                    // together with the first point.
                    _resizeWorkBlockOppositeDragPoint = new Point(position.X, startY);
                    _rectgTempResize.Height = levelHeight;
                    _rectgTempResize.SetValue(Canvas.TopProperty, startY);
                    DrawResizeRectangle(position.X);
                    scheduleControl.CanvasArea.BringToFront(_rectgTempResize);
                }
                else
                {
                    Point first = _newWorkBlockFirstPointClicked.Value;
                    // Both fields are cleared before the create callback runs, so the next move
                    // stops drawing even if the callback throws.
                    _newWorkBlockFirstPointClicked = null;
                    _resizeWorkBlockOppositeDragPoint = null;
                    HideResizeRectangle();
                    // The duty comes only from the row of the first click, so the second click may
                    // lie in another row. A result of -1 creates nothing.
                    int dutyId = GetDutyId(scheduleControl.GetLevelIndexInY(first.Y));
                    if (dutyId != -1 && OnWorkBlockCreateDelegate != null)
                    {
                        // Min and Max order the two x positions, so drawing right to left also
                        // works: a first click at x=300 and a second at x=120 give a start at 120
                        // and an end at 300.
                        OnWorkBlockCreateDelegate(dutyId, scheduleControl.GetIntTime(Math.Min(first.X, position.X)),
                            scheduleControl.GetIntTime(Math.Max(first.X, position.X)));
                    }
                }
                // The early return keeps a drawing click from changing the selection.
                e.Handled = true;
                return;
            }

            Point clickedPoint;
            List<DesignerElementVisualLayer> elements =
                GetElementsInPointList(e, false, false, out clickedPoint).Cast<DesignerElementVisualLayer>().ToList();

            // Clicks on the same work block closer than 450 ms count as a double click.
            long now = DateTime.Now.Ticks / 10000;
            // now is in milliseconds, since a tick is 100 ns. A click only records its time. A
            // second click on the same element 1 to 449 ms later fires the double click; a gap of
            // 0 ms or of 450 ms and more does not.
            foreach (DesignerElementVisualLayer element in elements)
            {
                long lastClick;
                if (_uiElementsClicks.TryGetValue(element.UiElement, out lastClick) && now - lastClick > 0 && now - lastClick < 450)
                {
                    WorkBlock workBlock = (WorkBlock)element.DomainData;
                    // The last argument is the id of the first duty the block also belongs to, or
                    // null when it belongs to none.
                    WorkBlockControlMouseDoubleClick(workBlock.GraphicParentDutyId, workBlock.Id,
                        workBlock.Duties.Count > 0 ? workBlock.Duties[0].Id : (int?)null);
                }
                // The time is renewed on every click, so three quick clicks fire the double click
                // twice.
                _uiElementsClicks[element.UiElement] = now;
            }

            // The modifiers are compared with ==, so Ctrl with Shift, or Shift with nothing under
            // the pointer, falls to the plain branch.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl adds the blocks under the pointer to the selection.
                UpdateElementsSelectionVisuals(elements, false);
                // CanvasClick gets the whole current selection, not only the blocks under the
                // pointer.
                CanvasClick(scheduleControl.SelectedItems.ToList(), clickedPoint, null, true);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Shift && elements.Count > 0)
            {
                // Shift selects the range from the last clicked block of the same duty.
                List<int> range = GetShiftButtonWorkBlocks(elements, true);
                // The range holds work block ids. The matching elements are looked up among all
                // work block elements so they are marked together with the clicked ones.
                List<DesignerElementVisualLayer> rangeElements = scheduleControl.DesignerElements
                    .Where(o => o.DesignerElementType == DesignerElementType.WorkBlock && range.Contains(((WorkBlock)o.DomainData).Id))
                    .ToList();
                UpdateElementsSelectionVisuals(elements.Concat(rangeElements).ToList(), false);
                CanvasClick(scheduleControl.SelectedItems.ToList(), clickedPoint, range, true);
            }
            else
            {
                UpdateElementsSelectionVisuals(elements);
                CanvasClick(elements, clickedPoint);
            }

            if (elements.Count > 0)
            {
                // This runs only when a block was hit, so a click on empty canvas leaves the last
                // selected work block as it was.
                UpdateLastSelectedWorkBlock(elements);
            }
            e.Handled = true;
        }

        private void CanvasAreaMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(scheduleControl.CanvasArea);

            // A work block edge is being dragged, or a new block is being drawn.
            if (_resizeWorkBlockOppositeDragPoint != null &&
                (_newWorkBlockFirstPointClicked != null || (_resizeWorkBlockStartDragTimePoint != null && e.LeftButton == MouseButtonState.Pressed)))
            {
                // Two cases pass the test above. One is a new block after its first click, with no
                // button needed. The other is an edge drag with the left button held.
                DrawResizeRectangle(position.X);
                // GetIntTime gives seconds, so 30600 shows hour 30600/3600 = 8 and minute
                // 30600%3600/60 = 30.
                _lblCurrentPositionInfo.Content = ScheduleControlVisualLayer.GetTimeFormated(
                    scheduleControl.GetIntTime(position.X) / 3600, scheduleControl.GetIntTime(position.X) % 3600 / 60);
                _lblCurrentPositionInfo.SetValue(Canvas.LeftProperty, position.X + 10);
                _lblCurrentPositionInfo.SetValue(Canvas.TopProperty, position.Y - 5);
                // Returning here keeps the relief point marker still during a drag.
                return;
            }

            if (_isRightMouseButtonDown)
            {
                // After a right press that opened a menu, moves leave the marker where it is, so
                // the relief point the menu refers to stays put.
                return;
            }

            // The relief point marker follows the relief point under the pointer.
            foreach (List<ReliefPoint> reliefPoints in _reliefPoints.Values)
            {
                foreach (ReliefPoint reliefPoint in reliefPoints)
                {
                    // A point matches when X is 0 or more, the pointer is within 3 px of X and
                    // between Y0 and Y1, and the point is not in empty space unless those points
                    // are shown. For example, X=200 with span 40..70 matches the pointer at
                    // (202.5, 55).
                    if (reliefPoint.X >= 0 && Math.Abs(reliefPoint.X - position.X) <= PointerTolerance &&
                        position.Y >= reliefPoint.Y0 && position.Y <= reliefPoint.Y1 &&
                        (!reliefPoint.IsEmptySpace || IsEmptySpaceReliefPointsVisible))
                    {
                        // The marker is placed again only when the pointer reaches a different
                        // point. The first match in enumeration order wins.
                        if (_reliefPointVisual.ReliefPoint != reliefPoint)
                        {
                            ShowReliefPointControl(reliefPoint);
                        }
                        return;
                    }
                }
            }
            // Reached only when no relief point matched.
            ResetReliefPointControl();
        }

        private void CanvasAreaMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a work block edge drag: the time under the pointer becomes the new start or end.
            if (_resizeWorkBlockStartDragTimePoint != null && _newWorkBlockFirstPointClicked == null)
            {
                // The test above keeps a release during block drawing from ending an edge drag.
                // The values are copied to locals so the callback gets this drag's values whatever
                // the cleanup calls below do to the fields.
                int time = scheduleControl.GetIntTime(e.GetPosition(scheduleControl.CanvasArea).X);
                int dutyId = _resizeDutyId;
                int workBlockId = _resizeWorkBlockId;
                bool resizeEnd = _resizeEnd;
                ClearTemporaryCanvasElements();
                HideResizeRectangle();
                SetWorkBlockControlResizing();
                if (OnResizeWorkBlockCompletedEventDelegate != null)
                {
                    OnResizeWorkBlockCompletedEventDelegate(dutyId, workBlockId, time, resizeEnd);
                }
                // Only an edge drag marks the release handled; other releases pass on.
                e.Handled = true;
            }
        }

        private void CanvasAreaMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point clickedPoint;
            List<DesignerElementVisualLayer> elements =
                GetElementsInPointList(e, false, false, out clickedPoint).Cast<DesignerElementVisualLayer>().ToList();
            // Kept until the next left press clears it.
            MouseRightButtonPosition = clickedPoint;
            // It stays set while a menu is open, so CanvasAreaMouseMove ignores moves. It is reset
            // below when no menu results.
            _isRightMouseButtonDown = true;

            if (elements.Count == 0)
            {
                // Empty canvas gets the general menu, whose one flag is true only on the vehicle
                // duties control.
                ContextMenu = GetWorkBlockControlContextMenu(ScheduleControlType == ScheduleControlTypes.VehicleDuties);
            }
            else
            {
                // A right click outside the selection selects the block under the pointer first.
                if (!elements.Any(o => o.IsSelected))
                {
                    UpdateElementsSelectionVisuals(elements);
                    CanvasClick(elements, clickedPoint);
                }

                // Only the first hit block drives the menu, even when several lie under the
                // pointer.
                DesignerElementVisualLayer element = elements[0];
                WorkBlock workBlock = (WorkBlock)element.DomainData;
                _contextMenuElements = new ContextMenuElements { WorkBlocks = new List<WorkBlock> { workBlock }, Trips = workBlock.Trips };
                Drawing drawing = ((DrawingVisual)element.UiElement).Drawing;
                // A block with no drawing gets Rect.Empty, whose Left and Right are infinite, so
                // neither edge test can pass.
                Rect bounds = drawing != null ? drawing.Bounds : Rect.Empty;
                // A click within 3 px of the drawn left or right border counts as on that edge.
                // With bounds 100..180, a click at x=178 gives isStart false and isEdgeInPosition
                // true. The left border is tested first, so on a block narrower than 6 px the
                // start wins.
                bool isStart = Math.Abs(clickedPoint.X - bounds.Left) <= PointerTolerance;
                bool isEdgeInPosition = isStart || Math.Abs(clickedPoint.X - bounds.Right) <= PointerTolerance;

                bool isAdjacent = false;
                bool isAdjacentEnabled = false;
                Duty duty = Duties.Find(o => o.Id == workBlock.GraphicParentDutyId);
                if (duty != null && isEdgeInPosition)
                {
                    // The adjacent block is another block of the same duty that ends exactly where
                    // this one starts (start edge) or starts where it ends (end edge).
                    WorkBlock adjacent = duty.WorkBlocks.Find(o => o.Id != workBlock.Id &&
                        (isStart ? o.EndTime == workBlock.StartTime : o.StartTime == workBlock.EndTime));
                    isAdjacent = adjacent != null;
                    // It is enabled only when both blocks have the same IsActive value.
                    isAdjacentEnabled = isAdjacent && adjacent.IsActive == workBlock.IsActive;
                }

                var dutyWorkBlockTrip = new DutyWorkBlockTrip
                                            {
                                                DutyId = workBlock.GraphicParentDutyId,
                                                WorkBlockId = workBlock.Id,
                                                TripId = GetTripIdInPoint(clickedPoint)
                                            };

                List<SelectedWorkBlock> selectedWorkBlocks = GetSelectedWorkblocks();
                ContextMenu = GetWorkBlockControlContextMenu(selectedWorkBlocks.Count <= 1, dutyWorkBlockTrip,
                    workBlock.Duties.Count > 0, isEdgeInPosition, isStart, isAdjacent, isAdjacentEnabled,
                    _reliefPointVisual.DutyId != -1, workBlock.Trips.Count > 0);

                if (OnWorkBlockMouseRightButtonClick != null)
                {
                    OnWorkBlockMouseRightButtonClick(ScheduleControlType);
                }
            }

            if (ContextMenu != null)
            {
                ContextMenu.Opened += WorkBlockControlContextMenuOpened;
                ContextMenu.Closed += WorkBlockControlContextMenuClosed;
            }
            else
            {
                // Without a menu nothing will reset the flag later, so it is cleared here and
                // moves update the marker again.
                _isRightMouseButtonDown = false;
            }
        }

        private void CanvasAreaMouseLeave(object sender, MouseEventArgs e)
        {
            if (_lblCurrentPositionInfo != null)
            {
                // Leaving the canvas clears the time label and the marker so neither stays behind.
                _lblCurrentPositionInfo.Content = string.Empty;
            }
            ResetReliefPointControl();
        }

        /// <summary>
        /// Places the relief point marker on the given relief point and remembers its duty and
        /// time, which the break command uses.
        /// </summary>
        private void ShowReliefPointControl(ReliefPoint reliefPoint)
        {
            // A point on a passing time uses that time; an empty-space point uses its own Time.
            // Without TimeText, 45900 s shows hour 12 and minute 45.
            int time = reliefPoint.PassingTime != null ? reliefPoint.PassingTime.Time : reliefPoint.Time;
            string timeText = reliefPoint.PassingTime != null && !string.IsNullOrEmpty(reliefPoint.PassingTime.TimeText)
                                  ? reliefPoint.PassingTime.TimeText
                                  : ScheduleControlVisualLayer.GetTimeFormated(time / 3600, time % 3600 / 60);

            _reliefPointVisual.DutyId = reliefPoint.DutyId;
            _reliefPointVisual.Time = time;
            _reliefPointVisual.ReliefPoint = reliefPoint;
            // Y2 is the span as a length, because the marker is placed at Y0: Y0=40 and Y1=70 give
            // 30.
            _reliefPointVisual.Y2 = reliefPoint.Y1 - reliefPoint.Y0;
            _reliefPointVisual.SetLabels(timeText, reliefPoint.PassingTime != null ? reliefPoint.PassingTime.NodeName ?? string.Empty : string.Empty);
            // Shifting left by half the width centres the marker on the point's x.
            _reliefPointVisual.SetValue(Canvas.LeftProperty, reliefPoint.X - _reliefPointVisual.HalfWidth);
            _reliefPointVisual.SetValue(Canvas.TopProperty, reliefPoint.Y0);
            scheduleControl.CanvasArea.BringToFront(_reliefPointVisual);
        }

        /// <summary>
        /// Id of the trip drawn under the point, or null when no trip is there.
        /// </summary>
        private int? GetTripIdInPoint(Point point)
        {
            // Visuals are checked in the order GetAllVisualsInPoint returns them. The first one
            // that is a trip element holding Trip data wins, and other visuals are skipped.
            foreach (object visual in scheduleControl.CanvasArea.GetAllVisualsInPoint(point))
            {
                DesignerElementVisualLayer trip = scheduleControl.TripsDesignerElements.Find(o => o.UiElement == visual);
                if (trip != null && trip.DomainData is Trip)
                {
                    return ((Trip)trip.DomainData).Id;
                }
            }
            return null;
        }
    }
}
