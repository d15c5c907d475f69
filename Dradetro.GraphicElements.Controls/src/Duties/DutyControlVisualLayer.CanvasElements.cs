/*
 * Builds and maintains the canvas visuals that show duties on the schedule. It resizes level
 * controls to their height, passes fill colour changes on to a handler, rebuilds relief points for
 * a duty, registers work blocks, trips and relief points as designer elements, and draws a work
 * block's selection outline with its start and end time labels. Each element is added to the
 * canvas, to `scheduleControl.DesignerElements` and to its group, and removal has to clear all
 * three. Relief points are stored per duty id in `_reliefPoints`. `InsertCanvasElements` places
 * every duty's work blocks first, then updates connectors, then recreates the front overlay
 * visuals.
 */
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Duties.Levels;
using Dradetro.GraphicElements.Controls.Trips.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using Dradetro.WPF.UI.Converters;
using Color = System.Windows.Media.Color;

namespace Dradetro.GraphicElements.Controls.Duties
{
    public partial class DutyControlVisualLayer : UserControl
    {
        #region Control Create

        /// <summary>
        /// Picks one of three size tiers from the new height, and each tier returns early so only
        /// one applies. Heights above 21 get padding 5, font 11, a 20 circle and a 16 lock image.
        /// Heights above 15 up to 21 get the middle tier. Anything else gets the smallest tier. For
        /// example, a height of 18 gives padding 2, font 10, a 15 circle and an 11 lock image.
        /// </summary>
        private void DutyLevelControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Height > 21)
            {                
                ((DutyLevelControl)sender).dutyRectangle.LabelContent.Padding = new Thickness(0, 5, 0, 5);
                ((DutyLevelControl)sender).dutyRectangle.LabelContent.FontSize = 11;
                ((DutyLevelControl)sender).dutyCircle.myEllipse.Height = 20;
                ((DutyLevelControl)sender).dutyCircle.myEllipse.Width = 20;
                ((DutyLevelControl)sender).dutyRectangle.ImgLockHeight = 16;
                return;
            }

            if (e.NewSize.Height <= 21 && e.NewSize.Height > 15)
            {                
                ((DutyLevelControl)sender).dutyRectangle.LabelContent.Padding = new Thickness(0, 2, 0, 2);
                ((DutyLevelControl)sender).dutyRectangle.LabelContent.FontSize = 10;
                ((DutyLevelControl)sender).dutyCircle.myEllipse.Height = 15;
                ((DutyLevelControl)sender).dutyCircle.myEllipse.Width = 15;
                ((DutyLevelControl)sender).dutyRectangle.ImgLockHeight = 11;
                return;
            }
           
            ((DutyLevelControl)sender).dutyRectangle.LabelContent.Padding = new Thickness(0, 0, 0, 0);
            ((DutyLevelControl)sender).dutyRectangle.LabelContent.FontSize = 9;
            ((DutyLevelControl)sender).dutyCircle.myEllipse.Height = 10;
            ((DutyLevelControl)sender).dutyCircle.myEllipse.Width = 10;
            ((DutyLevelControl)sender).dutyRectangle.ImgLockHeight = 6;
        }

        /// <summary>
        /// Does nothing unless a handler is attached. Without a subscriber, the colour popups are
        /// not refreshed either and keep their previous lists.
        /// </summary>
        void DutyControl_FillColorChanged(int dutyId, SolidColorBrush newColor)
        {
            if (_fillColorChanged != null)
            {
                _fillColorChanged(dutyId, newColor);

                UpdateColorPopups();
            }
        }

        /// <summary>
        /// Gathers the colour of every duty in `_duties`, in order and keeping duplicates. It hands
        /// that list to each `DutyLevelControl` among the panel's children and skips any other kind
        /// of child.
        /// </summary>
        void UpdateColorPopups()
        {
            List<Color> tempColorList = new List<Color>();

            foreach(Duty duty in _duties)
            {
                tempColorList.Add(duty.Color.Color);
            }

            foreach (object ctrl in scheduleControl.gridLevelsPanel.Children)
            {
                if (ctrl is DutyLevelControl)
                {
                    DutyLevelControl dutyControl = (DutyLevelControl)ctrl;

                    // Every level control receives the same list instance rather than its own
                    // copy.
                    dutyControl.RectangleColorPopupList = tempColorList;
                }
            }
        }
        #endregion
        
        #region Work Block

        /// <summary>
        /// Returns the largest number of duties that share any one of this duty's work blocks,
        /// never less than 1. For example, blocks shared by 2 and 3 duties give 3, and a duty with
        /// no work blocks gives 1.
        /// </summary>
        private static int GetMaxNumberWorkBlockOtherDuties(Duty duty)
        {
            var maxWorkBlocks = 1;

            foreach (WorkBlock workBlock in duty.WorkBlocks)
            {
                var workblockCount = workBlock.Duties.Count;

                if (workblockCount > maxWorkBlocks)
                {
                    maxWorkBlocks = workblockCount;
                }
            }

            return maxWorkBlocks;
        }
        #endregion

        #region Relief Points
        /// <summary>
        /// Rebuilds a duty's relief points from scratch. It clears the stored points and removes
        /// the old relief point elements from the canvas, the designer list and the group. It then
        /// collects the distinct trips and, when empty-space points are shown, hourly times inside
        /// gaps. Finally it re-adds trip relief points, followed by empty-space points.
        /// </summary>
        internal void UpdateReliefPoints(Duty duty)
        {
            var dutyId = duty.Id;

            // Only empties an existing list. The key stays, and a duty with no entry is left
            // without one here.
            if (_reliefPoints.ContainsKey(dutyId))
            {
                _reliefPoints[dutyId].Clear();
            }

            // The group key is the duty type and id joined by a colon, so the lookup below finds
            // the elements grouped under this duty.
            var groupName = string.Format("{0}:{1}", duty.DutyType, dutyId);

            var items = scheduleControl.GroupDesignerElements[groupName];

            // `ToList` takes the matches first, so the loop can remove them from the same group
            // collection that `items` refers to.
            var reliefPoints = items.Where(designerElementVisualLayer => designerElementVisualLayer.DesignerElementType == DesignerElementType.ReliefPoint).ToList();

            foreach (DesignerElementVisualLayer designerElementVisualLayer123 in reliefPoints)
            {
                scheduleControl.CanvasArea.RemoveVisual(designerElementVisualLayer123.UiElement);
                scheduleControl.DesignerElements.Remove(designerElementVisualLayer123);
                scheduleControl.GroupDesignerElements[groupName].Remove(designerElementVisualLayer123);
            }

            // Holds each trip once, in the order first met, even when several work blocks contain
            // it.
            var tripsFromPreviousDuty = new List<Trip>();
            var reliefPointsToAdd = new List<int>();
            // These two lists run in parallel, so entry n holds the start and end of the duty's
            // n-th work block.
            var emptySpaceIntervalStart = new List<int?>();
            var emptySpaceIntervalEnd = new List<int?>();
            int time;

            foreach (WorkBlock workBlock in duty.WorkBlocks)
            {
                // The first hourly candidate lies 60 time units after the block start. `StartTime`
                // is nullable, and `.Value` throws if it is empty.
                time = workBlock.StartTime.Value + 60;

                emptySpaceIntervalStart.Add(workBlock.StartTime);
                emptySpaceIntervalEnd.Add(workBlock.EndTime);

                foreach (var trip in workBlock.Trips)
                {

                    if (!tripsFromPreviousDuty.Contains(trip))
                    {
                        tripsFromPreviousDuty.Add(trip);
                    }

                    if (IsEmptySpaceReliefPointsVisible)
                    {
                        // Adds a point every 60 units up to the trip's start, then continues from
                        // the trip's end. For example, a block starting at 480 begins at 540. A
                        // trip from 700 to 760 adds 540, 600 and 660, and the time moves to 760.
                        for (int i = time; i < trip.StartTime; i += 60)
                        {
                            reliefPointsToAdd.Add(i);
                        }
                        time = trip.EndTime;
                    }
                }

                if (IsEmptySpaceReliefPointsVisible)
                {
                    // Fills the tail after the last trip. Continuing the example with a block end
                    // of 900, it adds 760, 820 and 880.
                    for (int i = time; i < workBlock.EndTime; i += 60)
                    {
                        reliefPointsToAdd.Add(i);
                    }
                }
            }

            // The duty's last level supplies the top `y` and the height, which give each relief
            // point's vertical span.
            double lastLevelHeight;
            double y;
            GetLastLevelHeight(dutyId, out lastLevelHeight, out y);

            // `index` stays 0 for every call below, and each trip is given the full list of block
            // intervals.
            var index = 0;
            foreach (Trip trip in tripsFromPreviousDuty)
            {
                AddReliefPoints(trip, y, lastLevelHeight, groupName, emptySpaceIntervalStart, emptySpaceIntervalEnd, index, dutyId, string.Empty);
            }

            if (IsEmptySpaceReliefPointsVisible)
            {
                AddEmptySpaceReliefPoints(dutyId, lastLevelHeight, y, reliefPointsToAdd);
            }
        }

        /// <summary>
        /// Removes only empty-space entries from every duty's list. Keys and trip relief points
        /// remain.
        /// </summary>
        private void ClearEmptySpaceReliefPoints()
        {
            foreach (var reliefPointList in _reliefPoints)
            {
                reliefPointList.Value.RemoveAll(rp => rp.IsEmptySpace);
            }
        }

        /// <summary>
        /// Turns each time into an x position with `GetX` and stores a point spanning `y` to `y +
        /// lastLevelHeight`, with no visual line yet. The duty's list is created on the first
        /// point, so an empty input adds no key.
        /// </summary>
        private void AddEmptySpaceReliefPoints(int dutyId, double lastLevelHeight, double y, List<int> reliefPointsToAdd)
        {
            foreach (var time in reliefPointsToAdd)
            {
                double x;

                scheduleControl.GetX(time, out x);

                if (_reliefPoints.ContainsKey(dutyId))
                {
                    _reliefPoints[dutyId].Add(new ReliefPoint { X = x, Y0 = y, Y1 = y + lastLevelHeight, Time = time, ReliefPointVisualLine = null, IsEmptySpace = true, DutyId = dutyId });
                }
                else
                {
                    _reliefPoints.Add(dutyId, new List<ReliefPoint> { new ReliefPoint { X = x, Y0 = y, Y1 = y + lastLevelHeight, Time = time, ReliefPointVisualLine = null, IsEmptySpace = true, DutyId = dutyId } });
                }
            }
        }
        #endregion

        #region Internal functions

        /// <summary>
        /// Resets the hour list and `_dutiesPoints`, then sets each duty's `GridRowIndex` to its
        /// position in `Duties` and inserts its work blocks. Connectors are updated once, after all
        /// duties are placed. Finally the label, the resize rectangle and the add-trip rectangle
        /// are recreated and added to both the canvas and `FrontVisuals`.
        /// </summary>
        internal void InsertCanvasElements()
        {
            scheduleControl.Hours.Clear();
            var numberOfDuties = Duties.Count;
            _dutiesPoints = new Dictionary<int, List<PointPairColor>>();

            for (int dutyIndex = 0; dutyIndex < numberOfDuties; dutyIndex++)
            {
                Duty duty = Duties[dutyIndex];
                duty.GridRowIndex = dutyIndex;

                InsertDutyWorkBlocks(duty);
            }

            UpdateWorkBlockConnectors(false);

            // The cast throws if the "ResizeRectangle" resource is missing or is not a `Style`.
            _rectgTempResize = new Rectangle { Style = (Style)Resources["ResizeRectangle"] };

            // `FrontVisuals` is cleared before the three new overlay visuals are added, so
            // repeated calls don't pile up entries in it.
            scheduleControl.FrontVisuals.Clear();

            _lblCurrentPositionInfo = new Label();

            scheduleControl.CanvasArea.AddVisual(_lblCurrentPositionInfo);
            scheduleControl.FrontVisuals.Add(_lblCurrentPositionInfo);

            scheduleControl.CanvasArea.AddVisual(_rectgTempResize);
            scheduleControl.FrontVisuals.Add(_rectgTempResize);

            _rectgAddTripArea = new AddTripTemporaryRectangle();
            _rectgAddTripArea.IsWorkBlockEdgesVisible = IsWorkBlockEdgesVisible;
            _rectgAddTripArea.SetRectangleOpacity(0.5);

            scheduleControl.CanvasArea.AddVisual(_rectgAddTripArea);
            scheduleControl.FrontVisuals.Add(_rectgAddTripArea);
        }

        /// <summary>
        /// Removes from the canvas only the work block elements whose `GraphicParentDutyId`
        /// matches, leaving trips and relief points in place. Matches are collected first and
        /// removed from `DesignerElements` after the loop, because removing inside the `foreach`
        /// would break the enumeration.
        /// </summary>
        public void ClearDutyWorkBlock(int dutyId)
        {
            var visualCollection = new List<DesignerElementVisualLayer>();

            foreach (var visualLayer in scheduleControl.DesignerElements)
            {
                if (visualLayer.DesignerElementType == DesignerElementType.WorkBlock)
                {
                    var workBlockData = (WorkBlock)visualLayer.DomainData;

                    if (workBlockData.GraphicParentDutyId == dutyId)
                    {
                        visualCollection.Add(visualLayer);
                                                
                        var uiElement = visualLayer.UiElement as UIElement;
                        if (uiElement != null)
                        {
                            scheduleControl.CanvasArea.Children.Remove(uiElement);
                        }
                        scheduleControl.CanvasArea.RemoveVisual(visualLayer.UiElement);
                    }
                }
            }

            foreach (var visualLayer in visualCollection)
            {
                scheduleControl.DesignerElements.Remove(visualLayer);
            }
        }

        /// <summary>
        /// Chooses the vehicle or driver layout depending on whether the parent `Grid`'s own parent
        /// is a `VehicleDutyControl`. If `Parent` is not a `Grid`, the `as` cast yields null and
        /// the member access throws.
        /// </summary>
        public void InsertDutyWorkBlocks(Duty duty)
        {
            if ((this.Parent as Grid).Parent is VehicleDutyControl)
            {
                InsertVehicleDutyWorkBlocks(duty);
            }
            else
            {
                InsertDriverDutyWorkBlocks(duty);
            }
        }

        /// <summary>
        /// Registers the block in three places: the designer list, the canvas and its group. It
        /// starts visible and unselected.
        /// </summary>
        private void AddWorkBlockControl(WorkBlock workBlock, DrawingVisual visualBlock, string uid, string groupName)
        {
            var visualLayer = new DesignerElementVisualLayer
                                  {
                                      GroupName = groupName,
                                      UiElement = visualBlock,
                                      DomainData = workBlock,
                                      Key = uid,
                                      IsSelected = false,
                                      IsVisible = true,
                                      DesignerElementType = DesignerElementType.WorkBlock,
                                      Canvas = scheduleControl.CanvasArea
                                  };

            scheduleControl.DesignerElements.Add(visualLayer);
            scheduleControl.CanvasArea.AddVisual(visualBlock);

            scheduleControl.AddGroupElement(visualLayer);
        }

        /// <summary>
        /// A null visual is not drawn, but the trip is still registered with a null `UiElement`.
        /// The tag holds the uid so a hit visual can be matched back to its element.
        /// </summary>
        private void AddTrip(Trip trip, Visual visualBlock, string uid, string groupName)
        {
            if (visualBlock != null)
            {
                visualBlock.SetValue(FrameworkElement.TagProperty, uid);
                scheduleControl.CanvasArea.AddVisual(visualBlock);
            }

            var visualLayer = new DesignerElementVisualLayer
                                  {
                                      GroupName = groupName,
                                      UiElement = visualBlock,
                                      DomainData = trip,
                                      Key = uid,
                                      IsSelected = false,
                                      IsVisible = true,
                                      DesignerElementType = DesignerElementType.Trip,
                                      Canvas = scheduleControl.CanvasArea
                                  };

            scheduleControl.DesignerElements.Add(visualLayer);
            // Only trips are also kept in this separate list, which gives trip lookups a smaller
            // collection to scan.
            scheduleControl.TripsDesignerElements.Add(visualLayer); //Only adding trips to the list for performance reasons.
            scheduleControl.AddGroupElement(visualLayer);
        }

        /// <summary>
        /// Follows the same pattern as `AddTrip` with a `PassingTime` as data, but relief points
        /// are not added to the trips list.
        /// </summary>
        private void AddReliefPoint(PassingTime passsingTime, Visual visualReliefPoint, string uid, string groupName)
        {
            if (visualReliefPoint != null)
            {
                visualReliefPoint.SetValue(FrameworkElement.TagProperty, uid);
                scheduleControl.CanvasArea.AddVisual(visualReliefPoint);
            }

            var visualLayer = new DesignerElementVisualLayer
                                  {
                                      GroupName = groupName,
                                      UiElement = visualReliefPoint,
                                      DomainData = passsingTime,
                                      Key = uid,
                                      IsSelected = false,
                                      IsVisible = true,
                                      DesignerElementType = DesignerElementType.ReliefPoint,
                                      Canvas = scheduleControl.CanvasArea
                                  };

            scheduleControl.DesignerElements.Add(visualLayer);
            scheduleControl.AddGroupElement(visualLayer);
        }

        /// <summary>
        /// Draws a 1.5-wide black outline by shrinking the rectangle by the pen width and shifting
        /// it 0.5. For example, a 100 by 20 rectangle at (10, 5) becomes 98.5 by 18.5 at (10.5,
        /// 5.5). The start and end time labels sit above the outline as child visuals.
        /// </summary>
        private DrawingVisual GetWorkBlockSelection(Rect rect, string tag, WorkBlock workBlock)
        {
            var borderWidth = 1.5;

            rect.Width -= borderWidth;
            rect.Height -= borderWidth;
            rect.Offset(0.5, 0.5);

            var brush = Brushes.Black;
            var pen = new Pen(brush, borderWidth);
            pen.Freeze();

            var drawingVisual = new DrawingVisual();

            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawRectangle(new SolidColorBrush(Colors.Transparent), pen, rect);

                drawingContext.Close();
            }
            // The tag is the block's tag with "_selection" appended, which tells it apart from the
            // block's own visual.
            drawingVisual.SetValue(FrameworkElement.TagProperty, string.Format("{0}_selection", tag));

            var drawingGroup = drawingVisual.Drawing;

            // Labels sit above the rectangle, one label size plus 1 higher than its top.
            var workPieceStartTimeTop = rect.Top - _workBlockLabelsSize - 1;
            var workPieceStartTimeLeft = rect.Left;
            var workPieceEndTimeRight = rect.Right;
            // Each label may use at most half the outline's drawn width, so the start and end
            // labels cannot overlap.
            var workPieceLabeHalfWidth = drawingGroup.Bounds.Width / 2;

            var intTimeConverter = new IntTimeConverter();
            string initialTime = intTimeConverter.ConvertIntToTime(workBlock.StartTime, "hh:mm");
            string endTime = intTimeConverter.ConvertIntToTime(workBlock.EndTime, "hh:mm");

            DrawingVisual workPieceStartTimeDrawingVisual = new DrawingVisual();
            DrawingVisual workPieceStartTimeDrawingVisualWhiteRectangle = new DrawingVisual();
            using (DrawingContext drawingContext = workPieceStartTimeDrawingVisual.RenderOpen())
            {
                var colorBrush = new SolidColorBrush(Colors.Black);
                colorBrush.Freeze();
                FormattedText text = new FormattedText(initialTime, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), _workBlockLabelsSize, colorBrush);

                drawingContext.DrawText(text, new Point(workPieceStartTimeLeft, workPieceStartTimeTop));
            }

            // `Drawing` is null when nothing was rendered, and then no background is drawn.
            if (workPieceStartTimeDrawingVisual.Drawing != null)
            {
                Rect rectangle = workPieceStartTimeDrawingVisual.Drawing.Bounds;

                // Text wider than half the block is clipped to a half-width box of label height,
                // and that box also sizes the white background.
                if (workPieceLabeHalfWidth < rectangle.Width)
                {
                    Rect rect2 = new Rect(workPieceStartTimeLeft, workPieceStartTimeTop, workPieceLabeHalfWidth, _workBlockLabelsSize);
                    rectangle = rect2;
                    workPieceStartTimeDrawingVisual.Clip = new RectangleGeometry(rect2);
                }

                using (DrawingContext background = workPieceStartTimeDrawingVisualWhiteRectangle.RenderOpen())
                {
                    Pen pen2 = new Pen(new SolidColorBrush(Colors.White), 0);
                    // The background is 2 taller than the text bounds and shifted up 2.5, so it
                    // covers the outline behind the text.
                    rectangle.Height += 2;
                    background.DrawRectangle(new SolidColorBrush(Colors.White), pen2, rectangle);
                }

                workPieceStartTimeDrawingVisualWhiteRectangle.Offset = new Vector(0, -2.5);
            }

            // The white background is added before the text so the text renders on top of it.
            // Being children of the outline visual, both move with it.
            drawingVisual.Children.Add(workPieceStartTimeDrawingVisualWhiteRectangle);
            drawingVisual.Children.Add(workPieceStartTimeDrawingVisual);

            DrawingVisual workPieceEndTimeDrawingVisual = new DrawingVisual();
            DrawingVisual workPieceEndTimeDrawingVisualWhiteRectangle = new DrawingVisual();

            using (DrawingContext drawingContext = workPieceEndTimeDrawingVisual.RenderOpen())
            {
                var colorBrush = new SolidColorBrush(Colors.Black);
                colorBrush.Freeze();
                FormattedText text = new FormattedText(endTime, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), _workBlockLabelsSize, colorBrush);

                // The end time is drawn at the same left point as the start time and then moved
                // right through `Offset`.
                drawingContext.DrawText(text, new Point(workPieceStartTimeLeft, workPieceStartTimeTop));
            }

            if (workPieceEndTimeDrawingVisual.Drawing != null)
            {
                Rect rectangle = workPieceEndTimeDrawingVisual.Drawing.Bounds;

                // This offset right-aligns the text. For example, with left 10, right 110 and text
                // 30 wide, the offset is 70 and the text spans 80 to 110.
                var timeWidth = workPieceEndTimeRight - workPieceStartTimeLeft - rectangle.Width;

                if (workPieceLabeHalfWidth < rectangle.Width)
                {
                    Rect rect2 = new Rect(workPieceStartTimeLeft, workPieceStartTimeTop, workPieceLabeHalfWidth, _workBlockLabelsSize);
                    rectangle = rect2;
                    workPieceEndTimeDrawingVisual.Clip = new RectangleGeometry(rect2);
                    // When clipped, the end label is shifted by half the width, so it fills the
                    // right half beside the clipped start label.
                    timeWidth = workPieceLabeHalfWidth;
                }

                workPieceEndTimeDrawingVisual.Offset = new Vector(timeWidth, 0);
                using (DrawingContext background = workPieceEndTimeDrawingVisualWhiteRectangle.RenderOpen())
                {
                    Pen pen2 = new Pen(new SolidColorBrush(Colors.White), 0);
                    rectangle.Height += 2;
                    background.DrawRectangle(new SolidColorBrush(Colors.White), pen2, rectangle);
                }

                workPieceEndTimeDrawingVisualWhiteRectangle.Offset = new Vector(timeWidth, -2.5);
            }

            drawingVisual.Children.Add(workPieceEndTimeDrawingVisualWhiteRectangle);
            drawingVisual.Children.Add(workPieceEndTimeDrawingVisual);

            return drawingVisual;
        }

        /// <summary>
        /// Looks up the duty's last level position and height, then the font size from that height,
        /// and finally passes everything to the four-argument overload that draws the block.
        /// </summary>
        private DrawingVisual GetWorkBlock(WorkBlock workBlock, int dutyId)
        {
            double lastLevelHeight;
            double y;
            GetLastLevelHeight(dutyId, out lastLevelHeight, out y);

            return GetWorkBlock(workBlock, y, lastLevelHeight);
        }

        private DrawingVisual GetWorkBlock(WorkBlock workBlock, double y, double lastLevelHeight)
        {
            var dutyFontSize = GetDutyFontSize(lastLevelHeight);

            return GetWorkBlock(workBlock, y, lastLevelHeight, dutyFontSize);
        }

        #endregion
    }
}
