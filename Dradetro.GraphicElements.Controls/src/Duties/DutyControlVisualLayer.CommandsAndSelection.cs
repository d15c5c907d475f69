/*
 * Implements the command, selection and startup logic of the duty schedule layer. Most command
 * handlers check that a host delegate is assigned and pass it duty, work block or trip ids, taken
 * from the command parameter, the context menu elements or the current selection. Canvas clicks
 * become work-block ids through the "duty_workblock" tags of the hit visuals. When a work block
 * belongs to several duties, the click's height decides which duty was meant. _lastDutyWorkBlock
 * is the anchor for shift-range selection, and _selectionVisuals holds the overlays that
 * ClearSelection removes. Start sets the item count and starts the schedule control before it
 * builds one level row per duty and the canvas elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dradetro.WPF.UI.Controls;
using System.Linq;
using Dradetro.GraphicElements.Controls.Duties.Levels;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Duties.WorkBlocks;
using Dradetro.GraphicElements.Controls.Properties;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace Dradetro.GraphicElements.Controls.Duties
{
    public partial class DutyControlVisualLayer : UserControl
    {
        /// <summary>
        /// Stretches the temporary resize rectangle between the fixed opposite drag point and the
        /// current X, so the width stays positive whichever way the user drags. With the opposite
        /// point at 100, a position of 160 gives left 100 and width 60, and a position of 40 gives
        /// left 40 and width 60.
        /// </summary>
        private void DrawResizeRectangle(double currentPosition)
        {
            if (currentPosition > _resizeWorkBlockOppositeDragPoint.Value.X)
            {
                _rectgTempResize.Width = currentPosition - _resizeWorkBlockOppositeDragPoint.Value.X;
                _rectgTempResize.SetValue(Canvas.LeftProperty, _resizeWorkBlockOppositeDragPoint.Value.X);
            }
            else
            {
                _rectgTempResize.Width = _resizeWorkBlockOppositeDragPoint.Value.X - currentPosition;
                _rectgTempResize.SetValue(Canvas.LeftProperty, currentPosition);
            }
        }

        /// <summary>
        /// Moves the rectangle far off to the left with zero width, without removing it, so
        /// DrawResizeRectangle can reuse it on the next drag.
        /// </summary>
        private void HideResizeRectangle()
        {
            _rectgTempResize.Width = 0;
            _rectgTempResize.SetValue(Canvas.LeftProperty, -999999d);
        }

        /// <summary>
        /// Runs only when a menu item raised it and a handler is assigned. A single trip parameter
        /// is wrapped as a one-item list of its work block id, a sequence of ids is passed on as it
        /// is, and any other parameter is ignored.
        /// </summary>
        private void DeactivateWorkBlockCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockDeactivateDelegate != null && sender is MenuItem)
            {
                if (e.Parameter is DutyWorkBlockTrip)
                {
                    DutyWorkBlockTrip trip = (DutyWorkBlockTrip)e.Parameter;
                    OnWorkBlockDeactivateDelegate(new List<int> { trip.WorkBlockId });
                }
                else if (e.Parameter is IEnumerable<int>)
                {
                    OnWorkBlockDeactivateDelegate((IEnumerable<int>)e.Parameter);
                }
            }
        }

        /// <summary>
        /// Works like the deactivate handler: one trip becomes a one-item list of its work block
        /// id, and a sequence of ids is forwarded unchanged.
        /// </summary>
        private void ActivateWorkBlockCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockActivateDelegate != null && sender is MenuItem)
            {
                if (e.Parameter is DutyWorkBlockTrip)
                {
                    DutyWorkBlockTrip trip = (DutyWorkBlockTrip)e.Parameter;
                    OnWorkBlockActivateDelegate(new List<int> { trip.WorkBlockId });
                }
                else if (e.Parameter is IEnumerable<int>)
                {
                    OnWorkBlockActivateDelegate((IEnumerable<int>)e.Parameter);
                }
            }
        }

        /// <summary>
        /// Ignores the command parameter and edits the first work block recorded for the open
        /// context menu. It does nothing when that list is empty.
        /// </summary>
        private void EditWorkBlockCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockEditDelegate != null && sender is MenuItem && _contextMenuElements.WorkBlocks.Count > 0)
            {
                WorkBlock workBlock = _contextMenuElements.WorkBlocks[0];
                OnWorkBlockEditDelegate(workBlock.GraphicParentDutyId, workBlock.Id);
            }
        }

        /// <summary>
        /// The handler gets no arguments, so it must work out from its own state what to delete.
        /// </summary>
        private void DeleteWorkBlockCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockDeleteDelegate != null)
            {
                OnWorkBlockDeleteDelegate();
            }
        }

        private void JoinWorkBlockCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlocksJoinDelegate != null)
            {
                // The parameter must be null or a bool, since the cast passes null through and
                // throws on any other type.
                OnWorkBlocksJoinDelegate((bool?)e.Parameter);
            }
        }

        private void BreakWorkBlockCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            BreakWorkBlock();
        }

        /// <summary>
        /// Public so the break can also be started outside the menu command. It acts on the relief
        /// point under _reliefPointVisual, and a DutyId of -1 there means there is nothing to
        /// break.
        /// </summary>
        public void BreakWorkBlock()
        {
            if (OnWorkBlockBreakDelegate != null)
            {
                int dutyId = _reliefPointVisual.DutyId;
                if (dutyId != -1)
                {
                    // The selection is cleared before the relief point visuals are taken away and
                    // the host is called.
                    ClearSelection();

                    List<ReliefPoint> reliefPoints;
                    // When a relief point object is attached, it is removed from its duty's list
                    // in _reliefPoints. Its drawn line is then found among the designer elements
                    // by Tag and taken off the canvas, the element list and its group.
                    if (_reliefPointVisual.ReliefPoint != null)
                    {
                        DrawingVisual visualLine = _reliefPointVisual.ReliefPoint.ReliefPointVisualLine;
                        reliefPoints = _reliefPoints[_reliefPointVisual.ReliefPoint.DutyId];
                        reliefPoints.Remove(_reliefPointVisual.ReliefPoint);
                        DesignerElementVisualLayer designerElement =
                            scheduleControl.DesignerElements.Find(
                                de =>
                                de.DesignerElementType == DesignerElementType.ReliefPoint &&
                                de.UiElement.GetValue(TagProperty) == visualLine.GetValue(TagProperty));

                        if (designerElement != null)
                        {
                            scheduleControl.CanvasArea.RemoveVisual(designerElement.UiElement);
                            scheduleControl.DesignerElements.Remove(designerElement);
                            scheduleControl.RemoveGroupElement(designerElement);
                        }
                    }

                    // The host is called with the duty and the relief point time even when no
                    // relief point object was attached.
                    OnWorkBlockBreakDelegate(dutyId, _reliefPointVisual.Time);
                }
            }
        }

        /// <summary>
        /// Passes null as the work block, so the handler gets only the duty and the trip. TripId
        /// must have a value, or .Value throws.
        /// </summary>
        private void DeleteTripFromDutyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockDeleteTripDelegate != null && e.Parameter is DutyWorkBlockTrip)
            {
                DutyWorkBlockTrip trip = (DutyWorkBlockTrip)e.Parameter;
                OnWorkBlockDeleteTripDelegate(trip.DutyId, null, trip.TripId.Value);
            }
        }

        /// <summary>
        /// Same as the duty variant, but it also passes the trip's work block id.
        /// </summary>
        private void DeleteTripFromWorkBlockCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockDeleteTripDelegate != null && e.Parameter is DutyWorkBlockTrip)
            {
                DutyWorkBlockTrip trip = (DutyWorkBlockTrip)e.Parameter;
                OnWorkBlockDeleteTripDelegate(trip.DutyId, trip.WorkBlockId, trip.TripId.Value);
            }
        }

        /// <summary>
        /// Forwards duty, work block and trip ids. The parameter must be a trip with a TripId.
        /// </summary>
        private void ViewTripCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockViewTripDelegate != null && e.Parameter is DutyWorkBlockTrip)
            {
                DutyWorkBlockTrip trip = (DutyWorkBlockTrip)e.Parameter;
                OnWorkBlockViewTripDelegate(trip.DutyId, trip.WorkBlockId, trip.TripId.Value);
            }
        }

        /// <summary>
        /// Forwards the same three ids as the view command, to the edit handler.
        /// </summary>
        private void EditTripCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockEditTripDelegate != null && e.Parameter is DutyWorkBlockTrip)
            {
                DutyWorkBlockTrip trip = (DutyWorkBlockTrip)e.Parameter;
                OnWorkBlockEditTripDelegate(trip.DutyId, trip.WorkBlockId, trip.TripId.Value);
            }
        }

        /// <summary>
        /// Casts the DomainData of every selected element to WorkBlock, so the selection must hold
        /// only work blocks here. An empty selection sends an empty list.
        /// </summary>
        private void DiassociateCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockDisassociateDutyDelegate != null)
            {
                List<int> workBlockIds = new List<int>();
                foreach (DesignerElementVisualLayer uiElement in SelectedItems)
                {
                    workBlockIds.Add(((WorkBlock)uiElement.DomainData).Id);
                }

                OnWorkBlockDisassociateDutyDelegate(workBlockIds);
            }
        }

        private void DutiesListCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnDutiesListDelegate != null)
            {
                OnDutiesListDelegate();
            }
        }

        /// <summary>
        /// Has two modes. A trip parameter snaps just that trip's work block and then clears the
        /// relief point control. Any other parameter snaps every selected work block, under a wait
        /// cursor.
        /// </summary>
        private void SnapToTripStart(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockSnapToTripStart != null)
            {
                if (e.Parameter is DutyWorkBlockTrip)
                {
                    DutyWorkBlockTrip workBlockTrip = (DutyWorkBlockTrip)e.Parameter;
                    OnWorkBlockSnapToTripStart(workBlockTrip.DutyId, workBlockTrip.WorkBlockId);
                    ClearReliefPointControl();
                }
                else
                {
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;
                    // Takes a snapshot of the selection, so the loop is not disturbed if the
                    // handler changes the selection. Selected items that are not work blocks are
                    // skipped.
                    List<DesignerElementVisualLayer> selectedWorkBlocks =
                        scheduleControl.SelectedItems.ToList();
                    foreach (DesignerElementVisualLayer selectedItem in selectedWorkBlocks)
                    {
                        if (selectedItem.DesignerElementType == DesignerElementType.WorkBlock)
                        {
                            WorkBlock wb = (WorkBlock)selectedItem.DomainData;
                            OnWorkBlockSnapToTripStart(wb.GraphicParentDutyId, wb.Id);
                        }
                    }
                    // Both the control cursor and the global override are reset after the loop.
                    // The override was set to Wait just before it.
                    Cursor = null;
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Mirrors SnapToTripStart, but calls the trip-end handler.
        /// </summary>
        private void SnapToTripEnd(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockSnapToTripEnd != null)
            {
                if (e.Parameter is DutyWorkBlockTrip)
                {
                    DutyWorkBlockTrip workBlockTrip = (DutyWorkBlockTrip)e.Parameter;
                    OnWorkBlockSnapToTripEnd(workBlockTrip.DutyId, workBlockTrip.WorkBlockId);
                    ClearReliefPointControl();
                }
                else
                {
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;
                    List<DesignerElementVisualLayer> selectedWorkBlocks =
                        scheduleControl.SelectedItems.ToList();
                    foreach (DesignerElementVisualLayer selectedItem in selectedWorkBlocks)
                    {
                        if (selectedItem.DesignerElementType == DesignerElementType.WorkBlock)
                        {
                            WorkBlock wb = (WorkBlock)selectedItem.DomainData;
                            OnWorkBlockSnapToTripEnd(wb.GraphicParentDutyId, wb.Id);
                        }
                    }
                    Cursor = null;
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Walks up from the menu item through its ContextMenu and Popup to the work block visual
        /// the menu was opened on, so it expects the sender to sit in that exact chain.
        /// </summary>
        private WorkBlock GetWorkBlockAndTrips(object sender, out List<Trip> tripsList)
        {
            WorkBlockControlVisualLayer workBlockVisual =
                (WorkBlockControlVisualLayer)((Popup)((ContextMenu)((MenuItem)sender).Parent).Parent).PlacementTarget;
            WorkBlock wb = workBlockVisual.WorkBlock;
            // tripsList is the work block's own list, not a copy, so the sort below reorders
            // wb.Trips itself.
            tripsList = wb.Trips;
            // Sorts by the time of each trip's first active passing time, with 0 for trips that
            // have none, so those come first. Times 300, none and 120 come out as none, 120, 300.
            tripsList.Sort(delegate(Trip t1, Trip t2)
            {
                return (t1.GetFirstActivePassingTime() != null ? t1.GetFirstActivePassingTime().Time : 0) -
                    (t2.GetFirstActivePassingTime() != null ? t2.GetFirstActivePassingTime().Time : 0);
            });
            return wb;
        }

        /// <summary>
        /// Like the edit command, this reads the first context menu work block and does nothing
        /// when there is none.
        /// </summary>
        private void DeleteWorkBlockTripsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnWorkBlockDeleteTripsDelegate != null && sender is MenuItem && _contextMenuElements.WorkBlocks.Count > 0)
            {
                WorkBlock workBlock = _contextMenuElements.WorkBlocks[0];
                OnWorkBlockDeleteTripsDelegate(workBlock.Id);
            }
        }

        private void CanvasClick(List<DesignerElementVisualLayer> selectedElements, Point clickedPoint)
        {
            // Shorthand for a plain click with no shift range and single selection.
            CanvasClick(selectedElements, clickedPoint, null);
        }

        private void CanvasClick(List<DesignerElementVisualLayer> selectedElements, Point clickedPoint,
            List<int> shiftWorkBlocks)
        {
            CanvasClick(selectedElements, clickedPoint, shiftWorkBlocks, false);
        }

        /// <summary>
        /// Turns a click into selection notifications. In single mode it reports the duty of the
        /// first clicked work block. Otherwise it looks for a work block under the row's label
        /// band. In both cases it then reports the list of work block ids.
        /// </summary>
        private void CanvasClick(List<DesignerElementVisualLayer> selectedElements, Point clickedPoint,
            List<int> shiftWorkBlocks, bool isSelectMultiple)
        {
            int firstDutyId;
            // Ids come only from elements flagged IsSelected. firstDutyId is the duty from the
            // first selected element whose tag parses.
            List<int> workBlocksIds = GetWorkBlocksIds(selectedElements, out firstDutyId);
            // A shift range is reported on its own before the ordinary selection, so the handler
            // receives two calls for a shift click.
            if (shiftWorkBlocks != null && shiftWorkBlocks.Count > 0)
            {
                OnWorkBlockSelectedDelegate(shiftWorkBlocks);
            }

            if (OnWorkBlockSelectedDelegate != null)
            {
                if (OnWorkBlockDutySelectedDelegate != null)
                {
                    if (workBlocksIds.Count > 0 && !isSelectMultiple)
                    {
                        // The predicate is built once on the first pass. The loop does not stop at
                        // a match, so a work block listed in several duties reaches the duty
                        // handler once per such duty.
                        Predicate<WorkBlock> predicate = null;
                        int lastClickedWorkBlockId = workBlocksIds[0];
                        foreach (Duty duty in Duties)
                        {
                            List<WorkBlock> workBlocks = duty.WorkBlocks;
                            if (predicate == null)
                            {
                                predicate = wb => (wb.Id == lastClickedWorkBlockId);
                            }

                            WorkBlock workBlock = workBlocks.Find(predicate);
                            if (workBlock != null)
                            {
                                // A work block with no duties reports -1, and one with a single
                                // duty reports that duty directly.
                                if (workBlock.Duties.Count == 0)
                                {
                                    OnWorkBlockDutySelectedDelegate(-1);
                                }
                                else if (workBlock.Duties.Count == 1)
                                {
                                    OnWorkBlockDutySelectedDelegate(workBlock.Duties[0].Id);
                                }
                                else
                                {
                                    // With several duties, the division height is split into equal
                                    // bands, one per duty, stacked from maxLevelsHeight downwards.
                                    // For example, a start of 100, a division of 60 and 3 duties
                                    // give 20-pixel bands. A click at Y 135 passes 120 and stops
                                    // at 140, which gives index 1, the second duty.
                                    double dblY = clickedPoint.Y;
                                    double divisonHeight;
                                    double maxLevelsHeight;
                                    GetLastLevelHeight(firstDutyId, out divisonHeight, out maxLevelsHeight);
                                    int count = workBlock.Duties.Count;
                                    double height = divisonHeight / count;
                                    int i = -1;
                                    // The do-while runs at least once, so a click above the first
                                    // band still picks index 0.
                                    do
                                    {
                                        i++;
                                        maxLevelsHeight = maxLevelsHeight + height;
                                    } while (maxLevelsHeight < dblY);

                                    // A click below the last band leaves the method at once, so
                                    // the final work block notification is also skipped.
                                    if (i >= count)
                                    {
                                        return;
                                    }

                                    int dutyId = workBlock.Duties[i].Id;
                                    OnWorkBlockDutySelectedDelegate(dutyId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // In this branch, either several elements are being selected or the click
                        // hit no work block. If the click falls in the top label band of a row,
                        // the work block under that band is looked for.
                        double startY = clickedPoint.Y;
                        double lastLevelHeight;
                        if (IsInWorkBlockTopArea(startY, out startY, out lastLevelHeight))
                        {
                            // The search band is the row's height or the label size, whichever is
                            // smaller. With labels of 20 and a 12-pixel row, it covers startY to
                            // startY + 12.
                            double endY = lastLevelHeight < _workBlockLabelsSize
                                           ? startY + lastLevelHeight
                                           : startY + _workBlockLabelsSize;
                            DesignerElementVisualLayer designerElement = GetWorkBlockBellow(clickedPoint.X, startY, endY);

                            if (designerElement != null)
                            {
                                // The work block found is added to the selection visuals and to
                                // the lists, so it is included in the ids reported below.
                                UpdateElementsSelectionVisuals(new List<DesignerElementVisualLayer> { designerElement },
                                                       false);
                                selectedElements.Add(designerElement);
                                workBlocksIds.Add(
                                    ((WorkBlock)designerElement.DomainData).Id);
                            }

                            // A hit in the label area reports null as the duty. A click outside it
                            // reports -1.
                            OnWorkBlockDutySelectedDelegate(null);
                        }
                        else
                        {
                            OnWorkBlockDutySelectedDelegate(-1);
                        }
                    }
                }
                // Reached on every path except the early return for a click below the last duty
                // band.
                OnWorkBlockSelectedDelegate(workBlocksIds);
            }
        }

        /// <summary>
        /// Adds up the row heights of the level grid until it reaches the row that contains y. It
        /// returns that row's top plus one as startY and that row's height as lastLevelHeight. It
        /// returns true when y lies within _workBlockLabelsSize of the row top. With rows of 40 and
        /// 50, labels of 15 and y of 52, it stops at row 1 with top 40, gives startY 41 and height
        /// 50, and returns true because 12 is not above 15.
        /// </summary>
        internal bool IsInWorkBlockTopArea(double y, out double startY, out double lastLevelHeight)
        {
            int i = 0;
            double actHeight = 0;
            int total = scheduleControl.gridLevelsPanel.RowDefinitions.Count;
            // A row counts as passed only when its whole height fits at or above y, so a y exactly
            // on a boundary belongs to the next row.
            while (i < total && actHeight + scheduleControl.gridLevelsPanel.RowDefinitions[i].Height.Value <= y)
            {
                actHeight = actHeight + scheduleControl.gridLevelsPanel.RowDefinitions[i].Height.Value;
                i++;
            }

            // When y lies below every row, i equals total here and the height is 0.
            lastLevelHeight = i < total ? scheduleControl.gridLevelsPanel.RowDefinitions[i].Height.Value : 0;
            startY = actHeight + 1;

            return y - actHeight <= _workBlockLabelsSize;
        }

        /// <summary>
        /// Skips elements whose tag yields no work block id. If the first selected element has no
        /// readable duty, firstDutyId stays -1 and the next one can set it.
        /// </summary>
        private List<int> GetWorkBlocksIds(List<DesignerElementVisualLayer> selectedElements,
            out int firstDutyId)
        {
            List<int> workBlocksIds = new List<int>();
            firstDutyId = -1;
            foreach (DesignerElementVisualLayer selectedItem in selectedElements)
            {
                if (selectedItem.IsSelected)
                {
                    int dutyId;
                    int workBlockId;
                    GetDutyAndWorkBlockIds(selectedItem.UiElement, out dutyId,
                                           out workBlockId);
                    if (workBlockId != -1)
                    {
                        workBlocksIds.Add(workBlockId);
                    }
                    if (firstDutyId == -1)
                    {
                        firstDutyId = dutyId;
                    }
                }
            }
            return workBlocksIds;
        }

        private List<int> GetShiftButtonWorkBlocks(List<DesignerElementVisualLayer> selectedElements)
        {
            return GetShiftButtonWorkBlocks(selectedElements, false);
        }

        /// <summary>
        /// Builds a shift-click range from the anchor _lastDutyWorkBlock to the first selected
        /// element. With isOnlyOther false, the list starts with the clicked id and, in the
        /// anchor's duty, the anchor id. The work blocks strictly between the two, in duty order,
        /// are added after them.
        /// </summary>
        private List<int> GetShiftButtonWorkBlocks(List<DesignerElementVisualLayer> selectedElements,
            bool isOnlyOther)
        {
            List<int> workBlocksList = new List<int>();
            if (OnWorkBlockSelectedDelegate != null && selectedElements.Count > 0)
            {
                WorkBlock wb = (WorkBlock)selectedElements[0].DomainData;
                if (!isOnlyOther)
                {
                    workBlocksList.Add(wb.Id);
                }

                // The range is only built when the clicked block belongs to the anchor's duty.
                // Otherwise the result is at most the clicked id.
                if (wb.GraphicParentDutyId == _lastDutyWorkBlock.Key)
                {
                    if (!isOnlyOther)
                    {
                        workBlocksList.Add(_lastDutyWorkBlock.Value);
                    }
                    foreach (Duty duty in Duties)
                    {
                        if (duty.Id == _lastDutyWorkBlock.Key)
                        {
                            int actual = -1;
                            int last = -1;
                            for (int i = 0; i < duty.WorkBlocks.Count; i++)
                            {
                                WorkBlock workBlock = duty.WorkBlocks[i];
                                if (workBlock.Id == wb.Id)
                                {
                                    actual = i;
                                }
                                if (workBlock.Id == _lastDutyWorkBlock.Value)
                                {
                                    last = i;
                                }
                                // Once both positions are known, the inner blocks are copied and
                                // the scan stops. For blocks A to E with the anchor at B and a
                                // click on E, the bounds are 2 and 3, which adds C and D. A click
                                // on the anchor itself gives an empty range, and with isOnlyOther
                                // false that id is then listed twice.
                                if (actual != -1 && last != -1)
                                {
                                    int begin;
                                    int end;
                                    if (actual < last)
                                    {
                                        begin = actual + 1;
                                        end = last - 1;
                                    }
                                    else
                                    {
                                        begin = last + 1;
                                        end = actual - 1;
                                    }

                                    for (int j = begin; j <= end; j++)
                                    {
                                        workBlocksList.Add(duty.WorkBlocks[j].Id);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return workBlocksList;
        }

        /// <summary>
        /// Records the first selected work block and its duty as the shift-range anchor. A null or
        /// empty list keeps the previous anchor.
        /// </summary>
        private void UpdateLastSelectedWorkBlock(List<DesignerElementVisualLayer> selectedElements)
        {
            if (selectedElements != null && selectedElements.Count > 0)
            {
                WorkBlock wb = (WorkBlock)selectedElements[0].DomainData;
                _lastDutyWorkBlock = new KeyValuePair<int, int>(wb.GraphicParentDutyId, wb.Id);
            }
        }

        /// <summary>
        /// Reads a Tag of the form "duty_workblock". "12_34" gives 12 and 34, and any further parts
        /// are ignored. Any parse failure, such as a missing underscore or a non-number, sets both
        /// ids to -1, even if the duty id was already parsed. A null Tag also gives -1 for both.
        /// The Tag must be a string or null, because the cast sits outside the try.
        /// </summary>
        private void GetDutyAndWorkBlockIds(Visual uiElement, out int dutyId, out int workBlockId)
        {
            string uiElementTag = (string)uiElement.GetValue(TagProperty);
            if (uiElementTag != null)
            {
                try
                {
                    string[] strIds = uiElementTag.Split('_');
                    dutyId = int.Parse(strIds[0]);
                    workBlockId = int.Parse(strIds[1]);
                    return;
                }
                catch { }
            }
            dutyId = -1;
            workBlockId = -1;
        }

        /// <summary>
        /// Removes every selection overlay from the canvas. Border overlays are the resize handles,
        /// and their mouse handlers are detached so removed borders keep no subscriptions. Each
        /// selected item is also unflagged, the overlay list is emptied and the deselect callback
        /// is called.
        /// </summary>
        private void ClearSelection()
        {
            foreach (Visual uiElement in _selectionVisuals)
            {
                scheduleControl.CanvasArea.RemoveVisual(uiElement);
                if (uiElement is Border)
                {
                    Border rect = (Border)uiElement;
                    rect.MouseLeftButtonDown -= ResizeSelectorMouseLeftButtonDown;
                    rect.MouseEnter -= RectResizeStartMouseEnter;
                    rect.MouseLeave -= RectResizeStart_MouseLeave;
                }
            }

            foreach (DesignerElementVisualLayer d in scheduleControl.SelectedItems)
            {
                d.IsSelected = false;
            }

            _selectionVisuals.Clear();

            if (_deselectAllWorkBlocks != null)
            {
                _deselectAllWorkBlocks();
            }

            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Hit-tests the mouse position and collects each designer element hit, once only. A
        /// drawing visual is matched to its element by UiElement and kept only if it is a work
        /// block. A Border carries its element in its Tag. When selectElement is true, each
        /// element's whole group is selected as it is found.
        /// </summary>
        internal ArrayList GetElementsInPointList(MouseButtonEventArgs e, bool changeSelection,
            bool selectElement, out Point clickedPoint)
        {
            ArrayList selectedElements = new ArrayList();
            ArrayList visualsList = scheduleControl.CanvasArea.GetAllVisualsInMousePosition(e, out clickedPoint);
            foreach (object childVisual in visualsList)
            {
                if (childVisual is DrawingVisual)
                {
                    DrawingVisual visualHitElement = (DrawingVisual)childVisual;
                    DesignerElementVisualLayer designerElement =
                        scheduleControl.DesignerElements.Find(
                            o => o.UiElement == visualHitElement);

                    if (designerElement != null &&
                        designerElement.DesignerElementType == DesignerElementType.WorkBlock &&
                        !selectedElements.Contains(designerElement))
                    {
                        if (selectElement)
                        {
                            scheduleControl.SelectedAllGroupElements(designerElement, changeSelection);
                        }
                        selectedElements.Add(designerElement);
                    }
                }
                else if (childVisual is Border)
                {
                    Border border = (Border)childVisual;
                    DesignerElementVisualLayer designerElement =
                        (DesignerElementVisualLayer)border.GetValue(TagProperty);
                    if (!selectedElements.Contains(designerElement))
                    {
                        if (selectElement)
                        {
                            scheduleControl.SelectedAllGroupElements(designerElement, changeSelection);
                        }
                        selectedElements.Add(designerElement);
                    }
                }
            }

            return selectedElements;
        }

        /// <summary>
        /// Hit-tests one point per unit of Y from startY to endY inclusive at a fixed X, and
        /// returns the first work block met going downwards, or null. A band from 41 to 56 makes 16
        /// hit tests.
        /// </summary>
        internal DesignerElementVisualLayer GetWorkBlockBellow(double x, double startY, double endY)
        {
            for (double i = startY; i <= endY; i++)
            {
                Point workBlockPoint = new Point(x, i);
                ArrayList hitList = scheduleControl.CanvasArea.GetAllVisualsInPoint(workBlockPoint);
                foreach (object child in hitList)
                {
                    if (child is DrawingVisual)
                    {
                        DrawingVisual childVisual = (DrawingVisual)child;
                        DesignerElementVisualLayer designerElement =
                            scheduleControl.DesignerElements.Find(
                                o => o.UiElement == childVisual);

                        if (designerElement != null &&
                            designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                        {
                            return designerElement;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Starts the schedule control without setting NumberItems or inserting any elements, but
        /// wires the same splitter and panel events as Start. Each call adds these handlers again,
        /// so calling a start method twice makes every event reach them twice.
        /// </summary>
        public void StartEmpty()
        {
            scheduleControl.RowMinHeight = 8;

            scheduleControl.Start();
            scheduleControl.OnGridHoursSplittersDragDeltaEventDelegate += HoursSplittersDragDeltaEventDelegateEvent;
            scheduleControl.OnGridHoursSplittersDragCompletedEventDelegate += HoursSplittersDragCompletedEventDelegateEvent;
            scheduleControl.OnGridHoursPanelSizeChangedEventDelegate += GridHoursPanelSizeChangedDelegateEvent;
            scheduleControl.OnLowerLeftGridSplitterDragCompletedEvent += LevelDragCompletedEventDelegateEvent;
            scheduleControl.OnLowerLeftGridSplitterMouseDoubleClickDelegate += LevelGridSplitterMouseDoubleClick;

            _isDriverDuty = (ScheduleControlType == ScheduleControlTypes.DriverDuties);
        }

        /// <summary>
        /// NumberItems is set from the duty count before the schedule control starts.
        /// InsertAllElements runs afterwards and InsertLevelDuty indexes RowDefinitions by duty
        /// position, so the grid needs a row for each duty by then.
        /// </summary>
        public void Start()
        {
            _isDriverDuty = (ScheduleControlType == ScheduleControlTypes.DriverDuties);
            scheduleControl.NumberItems = Duties.Count;
            scheduleControl.RowMinHeight = 8;
            scheduleControl.Start();
            scheduleControl.OnGridHoursSplittersDragDeltaEventDelegate += HoursSplittersDragDeltaEventDelegateEvent;
            scheduleControl.OnGridHoursSplittersDragCompletedEventDelegate += HoursSplittersDragCompletedEventDelegateEvent;
            scheduleControl.OnGridHoursPanelSizeChangedEventDelegate += GridHoursPanelSizeChangedDelegateEvent;
            scheduleControl.OnLowerLeftGridSplitterDragCompletedEvent += LevelDragCompletedEventDelegateEvent;
            scheduleControl.OnLowerLeftGridSplitterMouseDoubleClickDelegate += LevelGridSplitterMouseDoubleClick;

            InsertAllElements();
        }

        public void RefreshHours(int numberColumns)
        {
            scheduleControl.RefreshHours(numberColumns);
        }

        private void InsertAllElements()
        {
            InsertAllElements(null);
        }

        /// <summary>
        /// The levels are inserted before the colour popups are updated and before any level
        /// visuals from the dictionary are applied. The canvas elements are drawn last.
        /// </summary>
        public void InsertAllElements(OrderedDictionary dictionary)
        {
            InsertLevelsDuties();
            UpdateColorPopups();
            if (dictionary != null)
            {
                SetLevelsVisuals(dictionary);
            }
            InsertCanvasElements();
        }

        /// <summary>
        /// Insere os níveis da escala
        /// </summary>
        private void InsertLevelsDuties()
        {
            // Row i of the levels grid gets Duties[i], so the grid rows follow the duty order.
            Grid gridLevelsPanel = scheduleControl.gridLevelsPanel;
            int total = Duties.Count;
            for (int i = 0; i < total; i++)
            {
                Duty duty = Duties[i];
                InsertLevelDuty(i, duty, gridLevelsPanel);
            }
        }

        /// <summary>
        /// Builds the level control for one duty and wires its menu, mouse, drag-and-drop, colour
        /// and size events. It then limits the row height to 8 + DutyWorkBlockMaxHeight × number +
        /// 8, where number comes from GetMaxNumberWorkBlockOtherDuties. With a maximum of 20 and a
        /// number of 3, the row is at most 76.
        /// </summary>
        private void InsertLevelDuty(int row, Duty duty, Grid gridLevelsPanel)
        {
            int number = GetMaxNumberWorkBlockOtherDuties(duty);
            DutyLevelControl dutyControl = new DutyLevelControl(ScheduleControlType)
            {
                RectangleStyle = (Style)Resources["LevelsNormalStyle"],
                RectangleColor = duty.Color,
                RectangleText = duty.Name,
                CircleState = duty.State,
                CirclePopUpMessage = duty.StateContent,
                DutyId = duty.Id,
                Tag = duty.Id,
                Margin = new Thickness((double)Resources["LevelsLeftMargin"], 0, 0, 0),
                AllowDrop = true,
                GroupName = string.Format("{0}:{1}", duty.DutyType, duty.Id),
                IsLocked = duty.IsLocked,
                LockedText = duty.LockedText
            };
            dutyControl.FillColorChanged += DutyControl_FillColorChanged;
            dutyControl.ContextMenuOpening += LevelControlContextMenuOpening;
            dutyControl.ContextMenuClosing += LevelControlContextMenuClosing;
            dutyControl.SetValue(Panel.ZIndexProperty, 1);
            dutyControl.OnMyStackPanelMouseDoubleClick += LevelControlMouseDoubleClick;
            dutyControl.OnGenerateNewColorDelegate += LevelControlGenerateNewColor;
            dutyControl.OnGenerateCrewTravelTimesDelegate += LevelControlGenerateCrewTravelTimes;
            dutyControl.OnBreakDutyWorkblocksDelegate += LevelControlBreakDutyWorkblocks;
            dutyControl.OnJoinDutyWorkblocksDelegate += LevelControlJoinDutyWorkblocks;
            dutyControl.OnDeleteDutyDelegate += LevelControlDeleteDuty;
            dutyControl.OnActivateDutyWorkBlocksDelegate += LevelControlActivateDutyWorkBlocks;
            dutyControl.OnDeactivateDutyWorkBlocksDelegate += LevelControlDeactivateDutyWorkBlocks;
            dutyControl.OnEditDutyDelegate += LevelControlEditDuty;

            dutyControl.SetValue(Grid.RowProperty, row);
            dutyControl.SetValue(TagProperty, duty.Id);
            dutyControl.dutyRectangle.ColorPopup.PopupClosed += LevelColorPopupClosed;
            dutyControl.MouseLeftButtonDown += LevelMouseLeftButtonDown;
            dutyControl.PreviewMouseLeftButtonDown += LevelPreviewMouseLeftButtonDown;
            dutyControl.PreviewMouseLeftButtonUp += LevelPreviewMouseLeftButtonUp;
            dutyControl.PreviewMouseMove += LevelPreviewMouseMove;
            dutyControl.Drop += LevelDrop;
            dutyControl.DragEnter += LevelDragEnter;
            dutyControl.SizeChanged += DutyLevelControl_SizeChanged;

            // The label is clipped to the first column width minus 75, so a 200-wide column leaves
            // 125 for the text.
            double maxTextWidth = scheduleControl.Column0.Width.Value - (75);
            dutyControl.dutyRectangle.ClipLabel(maxTextWidth);

            gridLevelsPanel.RowDefinitions[row].MaxHeight = 8 + (DutyWorkBlockMaxHeight * number) +
                                                            8;
            gridLevelsPanel.Children.Add(dutyControl);
        }
    }
}
