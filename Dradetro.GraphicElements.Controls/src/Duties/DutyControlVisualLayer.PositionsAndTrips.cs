/*
 * Rebuilds and repositions the drawing visuals of a duty schedule canvas and keeps the domain
 * objects behind them in step. UpdateElementsPositions walks each duty's group of designer
 * elements and recomputes work block coordinates from their times through scheduleControl. It then
 * redraws work blocks, trips and relief points, records relief points per duty, rebuilds
 * connectors and reapplies the current selection. Connector lines come from the point pairs in
 * _dutiesPoints, which AddOtherDutiesPositions fills and ConnectWorkBlocks reads. The remaining
 * methods manage temporary selection, resize and add-area visuals, and edit or remove a trip both
 * in the work blocks' trip lists and in the trip designer elements before refreshing the affected
 * duties' relief points.
 */
using Dradetro.GraphicElements.Controls.Duties.Levels;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Dradetro.WPF.UI.Converters;
using Dradetro.WPF.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dradetro.GraphicElements.Controls.Duties
{
    /// <summary>
    /// Interaction logic for DutyControlVisualLayer.xaml
    /// </summary>
    public partial class DutyControlVisualLayer : UserControl
    {
        #region PublicMethods
        /// <summary>
        /// Rebuilds each visible element's visual from its domain data and the current level
        /// layout. State gathered by the previous pass (hours, duty point pairs, relief points,
        /// relief point control) is discarded first, so repeated calls do not pile up points.
        /// </summary>
        internal void UpdateElementsPositions()
        {
            scheduleControl.Hours.Clear();
            // Fresh dictionaries keyed by duty id; _reliefPoints is refilled below as relief point
            // elements are redrawn, while _dutiesPoints starts empty here.
            _dutiesPoints = new Dictionary<int, System.Collections.Generic.List<PointPairColor>>();
            _reliefPoints = new Dictionary<int, System.Collections.Generic.List<ReliefPoint>>();
            ResetReliefPointControl();

            foreach (KeyValuePair<string, System.Collections.Generic.List<DesignerElementVisualLayer>> kvp in scheduleControl.GroupDesignerElements)
            {
                string key = kvp.Key;
                System.Collections.Generic.List<DesignerElementVisualLayer> elements = kvp.Value;

                // The duty id is the last ':'-separated part of the group key, so a key ending in
                // ':12' gives duty 12; groups whose last part is not an integer are skipped
                // entirely and keep their old visuals.
                string[] auxKey = key.Split(':');
                int dutyId;
                if (int.TryParse(auxKey[auxKey.Length - 1], out dutyId))
                {
                    System.Collections.Generic.List<DrawingVisual> temp = new System.Collections.Generic.List<DrawingVisual>();

                    foreach (DesignerElementVisualLayer p in elements)
                    {
                        // Hidden elements are left untouched and keep their previous visual and
                        // coordinates.
                        if (p.IsVisible)
                        {
                            var oldVisual = p.UiElement;
                            double lastLevelHeight, y;
                            // Gives the top and height of this duty's row; y may sit above the row
                            // top for thin rows, as GetLastLevelHeight explains.
                            GetLastLevelHeight(dutyId, out lastLevelHeight, out y);

                            switch (p.DesignerElementType)
                            {
                                // Connectors are not redrawn here: 'continue' moves on to the next
                                // element of the group, and connectors are rebuilt by
                                // UpdateWorkBlockConnectors after all groups are done.
                                case DesignerElementType.WorkBlockConnector:
                                    continue;
                                case DesignerElementType.WorkBlock:
                                    WorkBlock wb = (WorkBlock)p.DomainData;

                                    // Coordinates are written back into the WorkBlock itself, so
                                    // anything reading wb.Y, StartX and EndX afterwards sees the
                                    // layout of this pass.
                                    wb.Y = y;

                                    double x1;
                                    scheduleControl.GetX(wb.StartTime, out x1);
                                    wb.StartX = x1;

                                    double x2;
                                    scheduleControl.GetX(wb.EndTime, out x2);
                                    wb.EndX = x2;

                                    // The work block visual is replaced rather than changed: the
                                    // old one leaves the canvas, its tag string is copied onto the
                                    // new visual, and the new one is added right away, before the
                                    // group's trips and relief points.
                                    Visual v = oldVisual;
                                    scheduleControl.CanvasArea.RemoveVisual(v);

                                    var tag = v.GetValue(TagProperty).ToString();
                                    double dutyFontSize = GetDutyFontSize(lastLevelHeight);
                                    v = GetWorkBlock(wb, y, lastLevelHeight, dutyFontSize);
                                    v.SetValue(TagProperty, tag);

                                    p.UiElement = v;
                                    scheduleControl.CanvasArea.AddVisual(v);

                                    // With empty-space relief points hidden, a block that has
                                    // trips needs nothing more; a block without trips still runs
                                    // the slot computation below.
                                    if (!IsEmptySpaceReliefPointsVisible && wb.Trips.Count > 0)
                                        continue;

                                    System.Collections.Generic.List<int> xCoordinatesWithReliefPoints = new System.Collections.Generic.List<int>();
                                    // Times are in minutes: slots fall every 60 minutes, starting
                                    // one hour after the block start, filling each gap up to a
                                    // trip start (inclusive) and from the last trip end up to the
                                    // block end (exclusive). Example: block 480–900 with one trip
                                    // 600–700 gives 540, 600, then 700, 760, 820, 880.
                                    int lastEndTime = wb.StartTime.Value + 60; // with 60 min of margin
                                    foreach (Trip item in wb.Trips)
                                    {
                                        // A trip starting before lastEndTime adds no slots for
                                        // that gap.
                                        for (int i = lastEndTime; i <= item.StartTime; i += 60)
                                        {
                                            xCoordinatesWithReliefPoints.Add(i);
                                        }
                                        lastEndTime = item.EndTime;
                                    }

                                    int? endTime = wb.EndTime;
                                    // If EndTime is null the comparison is false, so no trailing
                                    // slots are added.
                                    for (int j = lastEndTime; j < endTime; j += 60)
                                    {
                                        xCoordinatesWithReliefPoints.Add(j);
                                    }

                                    if (IsEmptySpaceReliefPointsVisible)
                                        AddEmptySpaceReliefPoints(dutyId, lastLevelHeight, y, xCoordinatesWithReliefPoints);

                                    break;
                                case DesignerElementType.Trip:
                                    // Trips and relief points are built off the canvas and
                                    // collected in temp; they are added only after the whole group
                                    // has been processed.
                                    RemoveOldVisualFromCanvas(p);

                                    DrawingVisual trip = GetFullTrip((Trip)p.DomainData, y, lastLevelHeight);
                                    if (trip != null)
                                    {
                                        // For driver duties the trip visual is clipped to its own
                                        // work block's visual. The work block id is the second
                                        // part of the element key split on '_'; if it does not
                                        // parse, or no work block in this group has that id, the
                                        // trip stays unclipped.
                                        if (_isDriverDuty)
                                        {
                                            string groupName = p.Key;
                                            string[] auxWorkBlockGroupNameId = groupName.Split('_');
                                            int workBlockId;
                                            if (int.TryParse(auxWorkBlockGroupNameId[1], out workBlockId))
                                            {
                                                foreach (DesignerElementVisualLayer designerElement in elements)
                                                {
                                                    if (designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                                                    {
                                                        WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                                                        if (workBlock.Id == workBlockId)
                                                        {
                                                            // ContentBounds is read from whatever visual the
                                                            // work block element holds at this moment, which is
                                                            // the rebuilt one when that block came earlier in
                                                            // this loop.
                                                            trip.Clip = new RectangleGeometry(((DrawingVisual)designerElement.UiElement).ContentBounds);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        trip.SetValue(TagProperty, p.Key);
                                        temp.Add(trip);
                                    }
                                    // UiElement is replaced even when GetFullTrip returned null,
                                    // so the element then holds no visual.
                                    p.UiElement = trip;
                                    break;
                                case DesignerElementType.ReliefPoint:
                                    RemoveOldVisualFromCanvas(p);

                                    double x;
                                    // GetReliefPoint also hands back the relief point's x
                                    // coordinate through x, which goes into the record below.
                                    DrawingVisual reliefPoint = GetReliefPoint((PassingTime)p.DomainData, y, lastLevelHeight, out x);
                                    if (reliefPoint != null)
                                    {
                                        reliefPoint.SetValue(TagProperty, p.Key);
                                        temp.Add(reliefPoint);
                                    }
                                    p.UiElement = reliefPoint;

                                    // FOR WORKBLOCK CONNECTOR
                                    if (_reliefPoints.ContainsKey(dutyId))
                                    {
                                        // Each relief point element is recorded with the vertical
                                        // span of the duty row, y to y + lastLevelHeight, even
                                        // when its visual came back null.
                                        _reliefPoints[dutyId].Add(new ReliefPoint()
                                        {
                                            X = x,
                                            Y0 = y,
                                            Y1 = y + lastLevelHeight,
                                            PassingTime = (PassingTime)p.DomainData,
                                            ReliefPointVisualLine = reliefPoint,
                                            IsEmptySpace = false,
                                            DutyId = dutyId
                                        });
                                    }
                                    else
                                    {
                                        _reliefPoints.Add(dutyId, new System.Collections.Generic.List<ReliefPoint>() { new ReliefPoint()
                                            {
                                                X = x,
                                                Y0 = y,
                                                Y1 = y + lastLevelHeight,
                                                PassingTime = (PassingTime)p.DomainData,
                                                ReliefPointVisualLine = reliefPoint,
                                                IsEmptySpace = false,
                                                DutyId = dutyId
                                            }
                                        });
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Added after the loop, so later than every work block of the group.
                    foreach (DrawingVisual v in temp)
                    {
                        scheduleControl.CanvasArea.AddVisual(v);
                    }
                }
            }

            // Connectors and selection depend on the positions just computed, so they are rebuilt
            // last.
            UpdateWorkBlockConnectors();

            // Reset the Selection
            UpdateElementsSelectionVisuals(scheduleControl.SelectedItems.ToList());
        }
        #endregion PublicMethods

        #region Auxiliar Methods

        /// <summary>
        /// Returns the duty row's top in y and its height. When the row is shorter than
        /// _workBlockControlMinSize, y moves up by half the shortfall so a minimum-size block drawn
        /// from y is centred on the row; e.g. row height 12 with minimum 20 moves y up by 4.
        /// lastLevelHeight keeps the real row height.
        /// </summary>
        private void GetLastLevelHeight(int dutyId, out double lastLevelHeight, out double y)
        {
            y = GetLevelPosition(dutyId, out lastLevelHeight);
            if (lastLevelHeight < _workBlockControlMinSize)
            {
                y -= (_workBlockControlMinSize - lastLevelHeight) / 2;
            }
        }

        /// <summary>
        /// Elements without a visual are skipped, so this can be called before any visual has been
        /// built.
        /// </summary>
        private void RemoveOldVisualFromCanvas(DesignerElementVisualLayer designerElementVisualLayer)
        {
            var v = designerElementVisualLayer.UiElement;
            if (v != null)
                scheduleControl.CanvasArea.RemoveVisual(v);
        }

        /// <summary>
        /// Thresholds are checked in order, so the first one the row height falls below decides the
        /// font size.
        /// </summary>
        private double GetDutyFontSize(double lastLevelHeight)
        {
            double dutyFontSize;

            if (lastLevelHeight < WorkBlockContentMinSize2)
                dutyFontSize = DutySmallFontSize;
            else if (lastLevelHeight < 14)
                dutyFontSize = DutySmallerFontSize;
            else
                dutyFontSize = DutyBigFontSize;

            return dutyFontSize;
        }

        /// <summary>
        /// Draws connector lines between the point pairs gathered per duty in _dutiesPoints. With
        /// clearPrevious, existing connector elements are first taken off the canvas, both as
        /// children and as visuals, and out of DesignerElements, so an earlier call's connectors
        /// are not duplicated.
        /// </summary>
        private void ConnectWorkBlocks(bool clearPrevious)
        {
            if (clearPrevious)
            {
                // Get the work blocks connectors
                var results = scheduleControl.DesignerElements.FindAll(e => e.DesignerElementType == DesignerElementType.WorkBlockConnector);
                // Clean the canvas
                foreach (var result in results)
                {
                    scheduleControl.CanvasArea.Children.Remove(result.UiElement as UIElement);
                    scheduleControl.CanvasArea.RemoveVisual(result.UiElement);
                    scheduleControl.DesignerElements.Remove(result);
                }
            }

            foreach (KeyValuePair<int, List<PointPairColor>> kvp in _dutiesPoints)
            {
                // Sorting by start x, then start y, puts pairs that share a start column next to
                // each other, scanned top to bottom.
                List<PointPairColor> dutiesPointsSorted = kvp.Value
                    .OrderBy(dp => dp.StartPoint.X)
                    .ThenBy(dp => dp.StartPoint.Y).ToList();

                Line l = new Line()
                {
                    Style = (Style)Resources["WorkBlockConnector"]
                };

                // previousX and beforePreviousX are the last two distinct start columns seen, with
                // -1 meaning none yet. A pair is joined to an earlier pair that starts in the
                // column before its own, or that ends exactly at its start x, when their y
                // differs; the line runs from the pair's start to the earlier pair's end, in the
                // pair's colour.
                double previousX = -1, beforePreviousX = -1;
                for (int i = 0, len = dutiesPointsSorted.Count; i < len; i++)
                {
                    var p = dutiesPointsSorted[i];
                    // A pair in the same column as the one before steps back to the column before
                    // that, so every pair in a column is compared against the same preceding
                    // column.
                    if (p.StartPoint.X == previousX)
                        previousX = beforePreviousX;

                    if (previousX != -1)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            // Example: A at y 5 starts at x 10 and ends at x 50, while B and C
                            // start at x 50 with y 20 and 30. Sorted A, B, C: B joins A, then C
                            // finds previousX equal to its own x, steps back to 10 and also joins
                            // A, giving two lines ending at (50, 5).
                            if ((dutiesPointsSorted[j].StartPoint.X == previousX && dutiesPointsSorted[j].StartPoint.X != p.StartPoint.X) ||
                               dutiesPointsSorted[j].EndPoint.X == p.StartPoint.X)
                            {
                                // Pairs at the same height are not joined. All comparisons here
                                // use exact double equality, so points only match when they come
                                // from identical calculations.
                                if (dutiesPointsSorted[j].StartPoint.Y != p.StartPoint.Y)
                                {
                                    l = new Line()
                                    {
                                        Style = (Style)Resources["WorkBlockConnector"],
                                        Stroke = p.Color,
                                        X1 = p.StartPoint.X,
                                        Y1 = p.StartPoint.Y,
                                        X2 = dutiesPointsSorted[j].EndPoint.X,
                                        Y2 = dutiesPointsSorted[j].EndPoint.Y
                                    };

                                    DesignerElementVisualLayer designerElement = new DesignerElementVisualLayer()
                                    {
                                        UiElement = l,
                                        IsSelected = false,
                                        DesignerElementType = DesignerElementType.WorkBlockConnector
                                    };

                                    // Inserted at index 0 of the canvas visuals and registered as
                                    // a WorkBlockConnector element, the type the clearPrevious
                                    // pass removes and UpdateElementsPositions skips.
                                    scheduleControl.CanvasArea.AddVisual(0, l);
                                    scheduleControl.DesignerElements.Add(designerElement);
                                }
                            }
                        }
                    }
                    // After a step back, this sets previousX to the current column again, with the
                    // stepped-back column as beforePreviousX.
                    if (p.StartPoint.X != previousX)
                    {
                        beforePreviousX = previousX;
                        previousX = p.StartPoint.X;
                    }
                }
            }
        }
        /// <summary>
        /// Adds one horizontal point pair per other duty from xi to xf, spread down the row from y.
        /// The usable height is height minus otherDutiesDefaultHeight, split into one slot per
        /// duty, and each pair sits 11 below y plus the middle of its slot. Example: y 100, height
        /// 51, default 11, two duties: slots of 20 give y 121 and 141. An empty list adds nothing
        /// and never divides.
        /// </summary>
        private void AddOtherDutiesPositions(IList<OtherDuty> otherDuties, double xi, double xf, double y, double height)
        {
            for (int i = otherDuties.Count, j = 0; j < i; j++)
            {
                OtherDuty otherDuty = otherDuties[j];
                double otherDutiesDefaultHeight = IsWorkBlockEdgesVisible ? WorkBlockContentMinSize2 : 11;
                double yAux = y + 11 + ((height - otherDutiesDefaultHeight) / i) * j + ((height - otherDutiesDefaultHeight) / i) / 2;
                PointPairColor pointPairColor = new PointPairColor()
                {
                    StartPoint = new Point(xi, yAux),
                    EndPoint = new Point(xf, yAux),
                    Color = otherDuty.Color,
                    Y = y
                };

                System.Collections.Generic.List<PointPairColor> points;
                // Pairs pile up per other-duty id in _dutiesPoints, which ConnectWorkBlocks reads;
                // Y keeps the row top next to the computed point height.
                if (_dutiesPoints.ContainsKey(otherDuty.Id))
                {
                    points = _dutiesPoints[otherDuty.Id];
                    points.Add(pointPairColor);
                    _dutiesPoints[otherDuty.Id] = points;
                }
                else
                {
                    _dutiesPoints.Add(otherDuty.Id, new System.Collections.Generic.List<PointPairColor>() { pointPairColor });
                }
            }
        }
        #endregion Auxiliar Methods

        #region Select Methods
        /// <summary>
        /// Replaces the selection: the current one is cleared first, then the given elements are
        /// drawn as selected.
        /// </summary>
        internal void UpdateElementsSelectionVisuals(System.Collections.Generic.List<DesignerElementVisualLayer> selectedElements)
        {
            UpdateElementsSelectionVisuals(selectedElements, true);
        }

        /// <summary>
        /// Only WorkBlock elements get selection visuals; other types in the list are ignored.
        /// Elements already flagged IsSelected are skipped, so they get no second set of visuals
        /// and do not count as a new work block selection.
        /// </summary>
        internal void UpdateElementsSelectionVisuals(System.Collections.Generic.List<DesignerElementVisualLayer> selectedElements, bool isToClearSelection)
        {
            if (isToClearSelection)
                ClearSelection();

            bool hasWorkBlockSelection = false;
            if (selectedElements != null)
            {
                foreach (DesignerElementVisualLayer scheduleElement in selectedElements)
                {
                    switch (scheduleElement.DesignerElementType)
                    {
                        case DesignerElementType.WorkBlock:
                            if (!scheduleElement.IsSelected)
                            {
                                // Precondition: a WorkBlock element's UiElement must be a
                                // DrawingVisual, or the cast throws.
                                DrawingVisual trip = (DrawingVisual)scheduleElement.UiElement;

                                hasWorkBlockSelection = true;
                                // Without a drawing there are no bounds, so no outline or handles
                                // are added, yet the element is still marked selected below.
                                if (trip.Drawing != null)
                                {
                                    Rect bounds = trip.Drawing.Bounds;
                                    WorkBlock wb = (WorkBlock)scheduleElement.DomainData;

                                    DrawingVisual workBlockSelection = GetWorkBlockSelection(bounds, trip.GetValue(TagProperty).ToString(), wb);
                                    scheduleControl.CanvasArea.AddVisual(workBlockSelection);
                                    _selectionVisuals.Add(workBlockSelection);

                                    // Resize handles appear only on blocks tall enough: the drawn
                                    // height plus label space minus 3 must reach
                                    // WorkBlockContentMinSize1, or WorkBlockContentMinSize2 when
                                    // edges are shown. Handles sit 3 above the vertical centre,
                                    // the left one 2 left of the block's left edge and the right
                                    // one 4 left of its right edge.
                                    double heightAux = bounds.Height + _workBlockLabelsSize - 3;
                                    if ((heightAux >= WorkBlockContentMinSize1) || (IsWorkBlockEdgesVisible && heightAux >= WorkBlockContentMinSize2))
                                    {
                                        double y = bounds.Top + (bounds.Height / 2) - 3;
                                        Border borderLeft = GetBorderResizer(bounds.Left - 2, y, scheduleElement, HorizontalAlignment.Left);
                                        scheduleControl.CanvasArea.AddVisual(borderLeft);
                                        _selectionVisuals.Add(borderLeft);

                                        Border borderRight = GetBorderResizer(bounds.Right - 4, y, scheduleElement, HorizontalAlignment.Right);
                                        scheduleControl.CanvasArea.AddVisual(borderRight);
                                        _selectionVisuals.Add(borderRight);
                                    }
                                }

                                scheduleElement.IsSelected = true;
                            }
                            break;
                    }
                }

                // When the relief point control belongs to a duty, meaning DutyId is not -1, it is
                // raised above the selection visuals just added.
                if (_reliefPointVisual.DutyId != -1)
                {
                    scheduleControl.CanvasArea.BringToFront(_reliefPointVisual);
                }
            }

            // OnElementSelected fires at most once per call, and only if at least one work block
            // was newly selected.
            if (hasWorkBlockSelection && OnElementSelected != null)
                OnElementSelected();
        }

        /// <summary>
        /// Builds a resize handle at canvas position (x, y), wired to the resize mouse handlers;
        /// its Tag carries the designer element it belongs to.
        /// </summary>
        private Border GetBorderResizer(double x, double y, DesignerElementVisualLayer element, HorizontalAlignment horizontalAlignment)
        {
            Border borderResizeStart = new Border();
            borderResizeStart.MouseLeftButtonDown += ResizeSelectorMouseLeftButtonDown;
            borderResizeStart.MouseEnter += RectResizeStartMouseEnter;
            borderResizeStart.MouseLeave += RectResizeStart_MouseLeave;
            borderResizeStart.Style = (Style)Resources["SelectResizeSquare"];
            borderResizeStart.SetValue(HorizontalAlignmentProperty, horizontalAlignment);
            borderResizeStart.SetValue(Canvas.TopProperty, y);
            borderResizeStart.SetValue(Canvas.LeftProperty, x);
            borderResizeStart.SetValue(TagProperty, element);

            return borderResizeStart;
        }

        #endregion Select Methods
        #region "Add / Edit Work Block"
        /// <summary>
        /// Ends any add or resize gesture: drag points return to null, the add-area and resize
        /// rectangles collapse to zero size, the position label empties, and the resize ids return
        /// to -1. Null checks skip controls that are not set.
        /// </summary>
        public void ClearTemporaryCanvasElements()
        {
            _resizeWorkBlockStartDragTimePoint = null;
            _resizeWorkBlockOppositeDragPoint = null;
            _rectgTempResizeAutomaticEdgePointX = null;
            if (_rectgTempResize != null)
                _rectgTempResize.Width = 0;

            if (_lblCurrentPositionInfo != null)
                _lblCurrentPositionInfo.Content = string.Empty;

            if (_rectgAddTripArea != null)
            {
                _rectgAddTripArea.Width = 0;
                _rectgAddTripArea.Height = 0;
            }

            _resizeDutyId = -1;
            _resizeWorkBlockId = -1;
            _firstResizeWorkBlockId = -1;
        }

        // A trip or a work block
        public bool ShowDashedRectangle(int startHour, int startMin, int endHour, int endMin, double y, ScheduleControlTypes type, out int dutyId)
        {
            // Places the dashed add-area rectangle over a time range on the row under y and
            // reports that row's duty id. Label times are in seconds, e.g. 8:30 gives 30600.
            // Returns false, with zero height and dutyId -1, when y falls in the last grid row or
            // beyond; otherwise returns true, with dutyId still -1 if no DutyLevelControl sits in
            // that row.
            dutyId = -1;
            double xi = scheduleControl.GetHourPosition(startHour, startMin);
            double xf = scheduleControl.GetHourPosition(endHour, endMin);
            // Width is the absolute distance, so an end before the start still gives a positive
            // width, while Left is set to xi in every case.
            double width = Math.Abs(xf - xi);
            _rectgAddTripArea.Width = width;

            _rectgAddTripArea.SetValue(Canvas.LeftProperty, xi);

            var converter = new IntTimeConverter();
            string startTime = converter.ConvertIntToTime(startHour * 3600 + startMin * 60, "hh:mm");
            string endTime = converter.ConvertIntToTime(endHour * 3600 + endMin * 60, "hh:mm");
            _rectgAddTripArea.SetLabels(startTime, endTime);

            int foundLevelIndex = scheduleControl.GetLevelIndexInY(y);
            if (foundLevelIndex >= scheduleControl.gridLevelsPanel.RowDefinitions.Count - 1)
            {
                _rectgAddTripArea.Height = 0;
                return false;
            }

            // Rows shorter than _workBlockControlMinSize get a rectangle of that minimum less
            // _workBlockLabelsSize; taller rows use their own height.
            double height = scheduleControl.gridLevelsPanel.RowDefinitions[foundLevelIndex].Height.Value;
            if (height < _workBlockControlMinSize)
                _rectgAddTripArea.Height = _workBlockControlMinSize - _workBlockLabelsSize;
            else
                _rectgAddTripArea.Height = height;

            foreach (UIElement ui in scheduleControl.gridLevelsPanel.Children)
            {
                if ((int)ui.GetValue(Grid.RowProperty) == foundLevelIndex && ui is DutyLevelControl)
                {
                    var dutyLevel = (DutyLevelControl)ui;
                    dutyId = dutyLevel.DutyId;
                    break;
                }
            }

            // Top is the sum of the heights of all rows above, e.g. rows of 40 and 30 above row 2
            // give 70; thin rows then move up by half the shortfall, the same centring
            // GetLastLevelHeight applies.
            double value = 0;
            for (int i = 0; i < foundLevelIndex; i++)
            {
                value += scheduleControl.gridLevelsPanel.RowDefinitions[i].Height.Value;
            }

            if (height < _workBlockControlMinSize)
                _rectgAddTripArea.SetValue(Canvas.TopProperty, value - (_workBlockControlMinSize - height) / 2);
            else
                _rectgAddTripArea.SetValue(Canvas.TopProperty, value);

            scheduleControl.CanvasArea.BringToFront(_rectgAddTripArea);

            return true;
        }
        #endregion "Add / Edit Work Block"




        #region Update the Trips

        /// <summary>
        /// Replaces every copy of a trip, matched by Id, with the given object. In each work
        /// block's list the old entry is removed, and the new one goes back at the same index only
        /// if it still overlaps the block: block 480–720 keeps a trip moved to 700–800 but drops
        /// one moved to 720–800. Each trip element with that Id is then redrawn and its duty's
        /// relief points are refreshed.
        /// </summary>
        public void UpdateTrip(Trip trip)
        {
            // Update the list 
            foreach (DesignerElementVisualLayer designerElement in scheduleControl.DesignerElements)
            {
                if (designerElement.DomainData is WorkBlock)
                {
                    WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                    foreach (Trip t in workBlock.Trips)
                    {
                        if (t.Id == trip.Id)
                        {
                            int index = workBlock.Trips.IndexOf(t);

                            workBlock.Trips.Remove(t);

                            if ((workBlock.StartTime >= trip.StartTime && workBlock.EndTime <= trip.EndTime) ||
                                (workBlock.StartTime < trip.StartTime && workBlock.EndTime > trip.StartTime) ||
                                (workBlock.EndTime > trip.EndTime && workBlock.StartTime < trip.EndTime))

                                workBlock.Trips.Insert(index, trip);

                            // Leaving the loop right after editing the list keeps the foreach from
                            // moving on over a modified collection, which would throw; only the
                            // first match in each block is handled.
                            break;
                        }
                    }
                }
            }

            // Update the Trips
            foreach (DesignerElementVisualLayer designerElementTrip in scheduleControl.TripsDesignerElements)
            {
                if (((Trip)designerElementTrip.DomainData).Id == trip.Id)
                {
                    RemoveOldVisualFromCanvas(designerElementTrip);
                    string groupName = designerElementTrip.GroupName;
                    string[] auxGroupName = groupName.Split(':');
                    int dutyId;
                    // The duty id comes from the last ':' part of the element's group name, as in
                    // UpdateElementsPositions; if it does not parse, nothing is redrawn.
                    if (int.TryParse(auxGroupName[auxGroupName.Length - 1], out dutyId))
                    {
                        double lastLevelHeight, y;
                        GetLastLevelHeight(dutyId, out lastLevelHeight, out y);

                        designerElementTrip.DomainData = trip;
                        DrawingVisual vTrip = GetFullTrip((Trip)designerElementTrip.DomainData, y, lastLevelHeight);
                        if (vTrip != null)
                        {
                            // Clipping to the owning work block works as in
                            // UpdateElementsPositions, using the second '_' part of the key; the
                            // group name must exist in GroupDesignerElements, since the dictionary
                            // indexer throws otherwise.
                            if (_isDriverDuty)
                            {
                                System.Collections.Generic.List<DesignerElementVisualLayer> otherDesignerElements = scheduleControl.GroupDesignerElements[groupName];
                                string workBlockGroupName = designerElementTrip.Key;
                                string[] auxWorkBlockGroupNameId = workBlockGroupName.Split('_');
                                int workBlockId;
                                if (int.TryParse(auxWorkBlockGroupNameId[1], out workBlockId))
                                {
                                    foreach (DesignerElementVisualLayer designerElement in otherDesignerElements)
                                    {
                                        if (designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                                        {
                                            WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                                            if (workBlock.Id == workBlockId)
                                            {
                                                vTrip.Clip = new RectangleGeometry(((DrawingVisual)designerElement.UiElement).ContentBounds);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            vTrip.SetValue(TagProperty, designerElementTrip.Key);
                            scheduleControl.CanvasArea.AddVisual(vTrip);
                            designerElementTrip.UiElement = vTrip;

                            // Relief points are refreshed only when the duty is found in Duties.
                            Dradetro.GraphicElements.Controls.Duties.Model.Duty duty = Duties.Find((d) => d.Id == dutyId);
                            if (duty != null)
                            {
                                UpdateReliefPoints(duty);
                            }
                        }
                    }
                }
            }
        }

        public void RemoveTrip(Trip trip)
        {
            RemoveTrip(trip, null);
        }

        /// <summary>
        /// Removes a trip from work blocks and from the trip designer elements. With workBlockId
        /// set, only that work block's list changes, and for driver duties only trip elements whose
        /// key contains '_{workBlockId}_{tripId}_', e.g. '_7_42_', are removed; otherwise every
        /// element of the trip is removed.
        /// </summary>
        public void RemoveTrip(Trip trip, int? workBlockId)
        {
            int tripId = trip.Id;
            // Matching blocks are collected first and edited in a second loop, so no Trips list is
            // changed while it is being enumerated.
            System.Collections.Generic.List<WorkBlock> wbPossible = new System.Collections.Generic.List<WorkBlock>();

            foreach (DesignerElementVisualLayer designerElement in scheduleControl.DesignerElements)
            {
                if (designerElement.DomainData is WorkBlock)
                {
                    WorkBlock wb = (WorkBlock)designerElement.DomainData;
                    if (workBlockId.HasValue && wb.Id != workBlockId)
                        continue;

                    foreach (Trip t in wb.Trips)
                    {
                        if (t.Id == tripId)
                        {
                            wbPossible.Add(wb);
                            break;
                        }
                    }
                }
            }

            // Each affected duty id is listed once, so a duty holding the trip in several blocks
            // has its relief points rebuilt only once.
            System.Collections.Generic.List<int> updateDutyReliefPointIds = new System.Collections.Generic.List<int>();
            // Remove the Trip from the WorkBlocks
            foreach (WorkBlock wb in wbPossible)
            {
                Trip tInWB = wb.Trips.Find(t => t.Id == trip.Id);
                if (tInWB != null)
                {
                    wb.Trips.Remove(tInWB);
                }

                // Update the relief points for all the selected workblocks
                if (!updateDutyReliefPointIds.Contains(wb.GraphicParentDutyId))
                    updateDutyReliefPointIds.Add(wb.GraphicParentDutyId);
            }

            foreach (int dutyId in updateDutyReliefPointIds)
            {
                Dradetro.GraphicElements.Controls.Duties.Model.Duty duty = Duties.Find((d) => d.Id == dutyId);
                UpdateReliefPoints(duty);
            }

            System.Collections.Generic.List<DesignerElementVisualLayer> temp;
            if (workBlockId == null || !_isDriverDuty)
                temp = scheduleControl.TripsDesignerElements.FindAll((DesignerElementVisualLayer tde) => ((Trip)tde.DomainData).Id == tripId);
            else
                temp = scheduleControl.TripsDesignerElements.FindAll((DesignerElementVisualLayer tde) => ((Trip)tde.DomainData).Id == tripId && tde.Key.Contains(string.Format("_{0}_{1}_", workBlockId, tripId)));

            // FindAll returned a separate list, so elements can be removed from
            // TripsDesignerElements inside this loop; each one leaves the trip list, the designer
            // list, its group and the canvas.
            foreach (DesignerElementVisualLayer t in temp)
            {
                scheduleControl.TripsDesignerElements.Remove(t);
                scheduleControl.DesignerElements.Remove(t);
                scheduleControl.RemoveGroupElement(t);
                scheduleControl.CanvasArea.RemoveVisual(t.UiElement);
            }
        }
        #endregion
        #region Get Info
        /// <summary>
        /// Turns the selected work blocks into SelectedWorkBlock records, skipping other selected
        /// element types. OtherDutiesIds is a deferred LINQ query over wb.Duties, so it reflects
        /// that collection when it is enumerated, not when this method ran.
        /// </summary>
        public System.Collections.Generic.List<SelectedWorkBlock> GetSelectedWorkblocks()
        {
            System.Collections.Generic.List<SelectedWorkBlock> wbs = new System.Collections.Generic.List<SelectedWorkBlock>();

            foreach (DesignerElementVisualLayer scheduleElement in SelectedItems)
            {
                if (scheduleElement.DomainData is WorkBlock)
                {
                    WorkBlock wb = (WorkBlock)scheduleElement.DomainData;
                    SelectedWorkBlock swb = new SelectedWorkBlock()
                    {
                        DutyId = wb.GraphicParentDutyId,
                        WorkBlockId = wb.Id,
                        IsActive = wb.IsActive,
                        IsInOtherDuty = wb.Duties.Count > 0,
                        OtherDutiesIds = wb.Duties.Select(d => d.Id)
                    };

                    wbs.Add(swb);
                }
            }
            return wbs;
        }

        /// <summary>
        /// Collects the work blocks whose GraphicParentDutyId matches, ordered by StartTime.
        /// OrderBy is stable, so equal start times keep DesignerElements order, and null start
        /// times sort first. No match gives an empty list.
        /// </summary>
        public System.Collections.Generic.List<WorkBlock> GetWorkBlocksByDutyId(int dutyId)
        {
            var wbsAux = new System.Collections.Generic.List<WorkBlock>();
            foreach (DesignerElementVisualLayer designerElement in scheduleControl.DesignerElements)
            {
                if (designerElement.DomainData is WorkBlock)
                {
                    WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                    if (dutyId == workBlock.GraphicParentDutyId)
                    {
                        wbsAux.Add(workBlock);
                    }
                }
            }

            return wbsAux.OrderBy(wb => wb.StartTime).ToList();
        }

        #endregion
    }
}
