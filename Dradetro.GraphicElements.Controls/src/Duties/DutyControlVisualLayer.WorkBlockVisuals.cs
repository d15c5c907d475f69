/*
 * Builds the WPF drawing visuals for one duty row of the schedule: work block rectangles with duty
 * names, start and end node labels and a lock icon, trip lines across the row, and relief point
 * ticks. InsertVehicleDutyWorkBlocks and InsertDriverDutyWorkBlocks are the entry points. Each
 * sorts the duty's work blocks, gets the row's top and height from GetLastLevelHeight, renders
 * each block through GetWorkBlock, then passes each trip to AddTripAndReliefPoints, which draws it
 * with GetFullTrip and places ticks with AddReliefPoints. Horizontal positions come from
 * scheduleControl.GetX. Vertical positions come from the row top, its height and
 * _workBlockLabelsSize, which reserves a band above the rectangle and, when
 * IsWorkBlockEdgesVisible, one below it for node names. Drawn relief points are also recorded in
 * _reliefPoints by duty id, and gaps between trips are sampled for AddEmptySpaceReliefPoints.
 */
namespace Dradetro.GraphicElements.Controls.Duties
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Model;
    using Trips.Model;
    using WorkBlocks;

    #endregion

    /// <summary>
    ///     Interaction logic for DutyControlVisualLayer.xaml
    /// </summary>
    public partial class DutyControlVisualLayer : UserControl
    {
        #region Methods

        /// <summary>
        /// Returns one DrawingVisual per work block: the rectangle is drawn into the visual itself,
        /// and the lock icon, duty name text and node labels are added as child visuals. It also
        /// writes Y, StartX and EndX back onto the work block model, so later code reading those
        /// properties sees the layout from the most recent call.
        /// </summary>
        private DrawingVisual GetWorkBlock(WorkBlock workBlock, double y, double lastLevelHeight, double dutyFontSize)
        {
            workBlock.Y = y;
            double workBlockStartX;
            scheduleControl.GetX(workBlock.StartTime, out workBlockStartX);
            workBlock.StartX = workBlockStartX;
            double workBlockEndX;
            scheduleControl.GetX(workBlock.EndTime, out workBlockEndX);
            workBlock.EndX = workBlockEndX;
            // Used both to split the rectangle into one colour band per duty and to stack one name
            // label per band, so both layers line up.
            int dutiesCount = workBlock.Duties.Count;
            Pen pen = new Pen(Brushes.DarkGray, 1.5);
            pen.Freeze();

            DrawingVisual wb = new DrawingVisual();
            // Separate visual for the duty name text, so it can be clipped or offset as a unit
            // without moving the rectangle.
            DrawingVisual wbt = new DrawingVisual();

            // The rectangle starts one label band below the row top. With an example band of 10, y
            // 100 and level height 40: yLabels is 110 and wbCurrentHeight is 130, giving height
            // 20. With edges hidden there is no bottom band, so wbCurrentHeight becomes 140 and
            // height becomes 30.
            double yLabels = y + _workBlockLabelsSize;
            double wbCurrentHeight = y + (lastLevelHeight - _workBlockLabelsSize);
            if (!IsWorkBlockEdgesVisible)
            {
                wbCurrentHeight += _workBlockLabelsSize;
            }
            double height = wbCurrentHeight - yLabels;

            // Enforces a minimum drawable height, so height is never zero when it is later divided
            // into duty bands.
            height = AdjustWorkBlockHeight(height);
            Brush brush = new SolidColorBrush(Colors.White);
            // Crew travel blocks get a hatch instead of a duty colour. The stops meeting at 0.5
            // make a hard edge between transparent and gray. Repeat tiles that stripe, the scale
            // of 5 over the control width makes the stripe period narrow, and the 45 degree
            // rotation turns the stripes diagonal.
            if (workBlock.IsCrewTravelTime)
            {
                LinearGradientBrush lgb = new LinearGradientBrush
                                       {
                                           StartPoint = new Point(0, 0),
                                           EndPoint = new Point(1, 0),
                                           SpreadMethod = GradientSpreadMethod.Repeat
                                       };
                lgb.GradientStops.Add(new GradientStop(Colors.Transparent, 0d));
                lgb.GradientStops.Add(new GradientStop(Colors.Transparent, 0.5d));
                lgb.GradientStops.Add(new GradientStop(Colors.Gray, 0.5d));
                lgb.GradientStops.Add(new GradientStop(Colors.Gray, 1d));
                double t = 5.0 / (ActualWidth != 0 && ActualWidth != double.NaN ? ActualWidth : Width);
                lgb.RelativeTransform = new ScaleTransform(t, t);
                lgb.Transform = new RotateTransform(45);
                brush = lgb;
            }
            // Inactive blocks in the vehicle duty view are painted light gray. The check at the
            // start of the drawing block repeats this condition, so the duty colours below do not
            // overwrite the gray.
            if (ScheduleControlType == ScheduleControlTypes.VehicleDuties && !workBlock.IsActive)
            {
                brush = new SolidColorBrush(Colors.LightGray);
            }

            Rect rect = new Rect();
            using (DrawingContext dc = wb.RenderOpen())
            {
                if (!(ScheduleControlType == ScheduleControlTypes.VehicleDuties && !workBlock.IsActive))
                {
                    // Duty colours apply only to blocks that are not crew travel and have at least
                    // one duty. A block with no duties keeps the white brush.
                    if (!workBlock.IsCrewTravelTime && dutiesCount != 0)
                    {
                        if (dutiesCount == 1)
                        {
                            OtherDuty duty = workBlock.Duties[0];
                            // Assigns the duty's own brush object, not a copy, so the Freeze call
                            // below acts on that shared brush.
                            brush = duty.Color;
                        }
                        else
                        {
                            // Builds hard-edged vertical bands by placing two stops of the same
                            // colour at each band's top and bottom. Each fraction reduces to i
                            // over dutiesCount. With 3 duties the bands span 0 to 1/3, 1/3 to 2/3
                            // and 2/3 to 1.
                            double dutyHeight = height / dutiesCount;
                            GradientStopCollection gradientStopCollection = new GradientStopCollection();
                            for (int i = 0; i < dutiesCount; i++)
                            {
                                OtherDuty duty = workBlock.Duties[i];
                                double z = i * dutyHeight / height;
                                GradientStop gsStart = new GradientStop(duty.Color.Color, z);
                                double z2 = (i + 1) * dutyHeight / height;
                                GradientStop gsEnd = new GradientStop(duty.Color.Color, z2);
                                gradientStopCollection.Add(gsStart);
                                gradientStopCollection.Add(gsEnd);
                            }
                            brush = new LinearGradientBrush(gradientStopCollection)
                                              {
                                                  StartPoint = new Point(0, 0),
                                                  EndPoint = new Point(0, 1)
                                              };
                        }
                    }
                }
                // Freezing lets the brush be used by the retained drawing without change tracking.
                // It runs for every brush chosen above: white, hatch, gray, a duty's colour or the
                // band gradient.
                brush.Freeze();
                // A zero-width block still draws a rectangle. A negative width draws nothing,
                // which leaves wb.Drawing null, so the whole label and icon section below is
                // skipped and an empty visual is returned.
                if (workBlockEndX - workBlockStartX >= 0)
                {
                    rect = new Rect(workBlockStartX, yLabels, workBlockEndX - workBlockStartX, height < 0 ? 0 : height);
                    dc.DrawRectangle(brush, pen, rect);
                }
            }
            if (wb.Drawing != null)
            {
                DrawingGroup wbt2 = wb.Drawing;
                // Content is shown only when the row is at least WorkBlockContentMinSize1 high
                // and, if node labels take a bottom band, at least WorkBlockContentMinSize2.
                // GetReliefPoint and GetFullTrip use the same thresholds, so ticks, trips and
                // labels appear and disappear together.
                if (lastLevelHeight >= WorkBlockContentMinSize1)
                {
                    if (!IsWorkBlockEdgesVisible || lastLevelHeight >= WorkBlockContentMinSize2)
                    {
                        using (DrawingContext dc = wbt.RenderOpen())
                        {
                            if (dutiesCount != 0)
                            {
                                // The same band height as the colour gradient, so each name sits
                                // in its own duty's band.
                                double dutyHeight = height / dutiesCount;
                                for (int i = 0; i < dutiesCount; i++)
                                {
                                    OtherDuty duty = workBlock.Duties[i];
                                    SolidColorBrush gsBrush = new SolidColorBrush(Colors.Black);
                                    gsBrush.Freeze();
                                    FormattedText formattedText = new FormattedText(duty.Name,
                                                                                    System.Globalization.CultureInfo.
                                                                                        CurrentCulture,
                                                                                    FlowDirection.LeftToRight,
                                                                                    new Typeface("Verdana"),
                                                                                    dutyFontSize, gsBrush);

                                    // Text starts at the block's left edge. Its vertical position
                                    // is the middle of its band, shifted up by a fixed 5.5. The
                                    // horizontal centring happens later by offsetting the whole
                                    // text visual.
                                    dc.DrawText(formattedText,
                                                new Point(workBlockStartX,
                                                          yLabels + i * dutyHeight + dutyHeight / 2 - 5.5));
                                }
                            }
                        }

                        // Workblock lock icon
                        Rect bounds = wbt2.Bounds;
                        // The icon is an 8 by 8 image, so it is only added when the rectangle is
                        // wider than 8 and at least 8 high. It is inset 2 from the left, and also
                        // 2 from the top when the height exceeds 10.
                        if (workBlock.IsLocked && bounds.Width > 8 && bounds.Height >= 8)
                        {
                            DrawingVisual lockIcon = new DrawingVisual();
                            using (DrawingContext dc = lockIcon.RenderOpen())
                            {
                                Rect rLock = new Rect(bounds.Left + 2, bounds.Height > 10 ? bounds.Top + 2 : bounds.Top, 8, 8);
                                dc.DrawImage((ImageSource) Resources["ImgSrcLock8"], rLock);
                            }
                            wb.Children.Add(lockIcon);
                        }

                        /*
                         * Workblock labels
                         * 
                         */
                        {
                            // Compares the text bounds with the rectangle bounds. Text that fits
                            // with 2 to spare is centred. For example, a container 100 wide with
                            // text 40 wide gives an offset of 30. Wider text stays left-aligned
                            // and is clipped to the rectangle.
                            DrawingGroup wbt3 = wbt.Drawing;
                            if (wbt2 != null && wbt3 != null)
                            {
                                Rect rcontainer = wbt2.Bounds;
                                Rect rContent = wbt3.Bounds;
                                if (rContent.Width + 2 > rcontainer.Width)
                                {
                                    wbt.Clip = new RectangleGeometry(rect);
                                }
                                else
                                {
                                    double x = (rcontainer.Width - rContent.Width) / 2;
                                    wbt.Offset = new Vector(x, 0);
                                }
                            }
                            // The text visual is added after the lock icon, so it renders above
                            // it.
                            wb.Children.Add(wbt);
                        }
                    }
                }

                // Node names are drawn in the bottom band, directly under the rectangle.
                if (IsWorkBlockEdgesVisible)
                {
                    double startY = yLabels + height;
                    // Each node label gets at most half the block's width, so the start and end
                    // names cannot overlap.
                    double wbWidth = wbt2.Bounds.Width / 2;

                    if (!string.IsNullOrEmpty(workBlock.StartNode))
                    {
                        DrawingVisual wbNodesStart = new DrawingVisual();
                        using (DrawingContext dcs = wbNodesStart.RenderOpen())
                        {
                            SolidColorBrush gsStartBrush = new SolidColorBrush(Colors.Black);
                            gsStartBrush.Freeze();
                            FormattedText fsStart = new FormattedText(workBlock.StartNode,
                                                                      System.Globalization.CultureInfo.CurrentCulture,
                                                                      FlowDirection.LeftToRight,
                                                                      new Typeface("Verdana"),
                                                                      _workBlockLabelsSize,
                                                                      gsStartBrush);

                            dcs.DrawText(fsStart,
                                         new Point(workBlockStartX,
                                                   startY));
                        }
                        if (wbNodesStart.Drawing != null)
                        {
                            Rect rectxStart = wbNodesStart.Drawing.Bounds;
                            // A start label wider than half the block is clipped to the left half.
                            // The clip is in the visual's own coordinates, and this label is not
                            // offset.
                            if (wbWidth < rectxStart.Width)
                            {
                                Rect clip = new Rect(workBlockStartX, startY, wbWidth, _workBlockLabelsSize);
                                wbNodesStart.Clip = new RectangleGeometry(clip);
                            }
                        }
                        wb.Children.Add(wbNodesStart);
                    }
                    if (!string.IsNullOrEmpty(workBlock.EndNode))
                    {
                        DrawingVisual wbNodesEnd = new DrawingVisual();
                        using (DrawingContext dce = wbNodesEnd.RenderOpen())
                        {
                            SolidColorBrush gsBrushe = new SolidColorBrush(Colors.Black);
                            gsBrushe.Freeze();
                            FormattedText fe = new FormattedText(workBlock.EndNode,
                                                                 System.Globalization.CultureInfo.CurrentCulture,
                                                                 FlowDirection.LeftToRight,
                                                                 new Typeface("Verdana"), _workBlockLabelsSize,
                                                                 gsBrushe);
                            dce.DrawText(fe, new Point(workBlockStartX, startY));
                        }

                        // The end label is right-aligned by offsetting it by block width minus
                        // label width. For example, a block 100 wide with a label 30 wide gives an
                        // offset of 70, so the label ends at the block's end.
                        double moveX = workBlockEndX - workBlockStartX;
                        if (wbNodesEnd.Drawing != null)
                        {
                            Rect rectxEnd = wbNodesEnd.Drawing.Bounds;
                            moveX -= rectxEnd.Width;
                            // A label wider than half the block is clipped to a half-width box at
                            // the block start and then moved by half the width, so it fills
                            // exactly the right half.
                            if (wbWidth < rectxEnd.Width)
                            {
                                Rect clip = new Rect(workBlockStartX, startY, wbWidth, _workBlockLabelsSize);
                                wbNodesEnd.Clip = new RectangleGeometry(clip);
                                moveX = wbWidth;
                            }
                            wbNodesEnd.Offset = new Vector(moveX, 0);
                        }
                        wb.Children.Add(wbNodesEnd);
                    }
                }
            }

            return wb;
        }

        /// <summary>
        /// Steps small or negative heights up to fixed minimums: negative becomes 4, 0 up to 4
        /// becomes 5, 4 up to 5 becomes 6.5, and 5 up to 8 becomes 8. A height of 8 or more is
        /// returned unchanged. For example, 3 becomes 5.
        /// </summary>
        private double AdjustWorkBlockHeight(double height)
        {
            if (height < 0)
                height = 4;
            else if (height < 4)
                height = 5;
            else if (height < 5)
                height = 6.5;
            else if (height < 8)
                height = 8;
            return height;
        }

        /// <summary>
        /// Picks a black or white foreground for contrast against a background. Only solid colour
        /// brushes are examined, and any other brush or null yields black.
        /// </summary>
        private Brush GetBrushBinding(Brush background)
        {
            SolidColorBrush solidColorBrush = background as SolidColorBrush;
            if (solidColorBrush != null)
            {
                SolidColorBrush scb = solidColorBrush;
                Color c = Color.FromArgb(scb.Color.A, scb.Color.R, scb.Color.G, scb.Color.B);
                double brightness = GetBrightness(c);
                // System.Drawing brightness is the HSL lightness, (max + min) / 2 of the channels,
                // and alpha is ignored. Navy (0, 0, 128) gives about 0.25, so the result is white.
                // Yellow (255, 255, 0) gives exactly 0.5, so the result is black.
                return brightness < 0.5 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Colors.Black);
            }
            return new SolidColorBrush(Colors.Black);
        }

        private static double GetBrightness(Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).GetBrightness();
        }

        /// <summary>
        /// Draws a short vertical tick at a passing time's x position in the lower part of the row.
        /// When content is hidden it returns an empty visual and sets x to -1, and callers still
        /// store that -1 in the relief point record.
        /// </summary>
        private DrawingVisual GetReliefPoint(PassingTime passingTime, double y, double height, out double x)
        {
            DrawingVisual rp = new DrawingVisual();
            if (height < WorkBlockContentMinSize1 || (IsWorkBlockEdgesVisible && height < WorkBlockContentMinSize2))
            {
                x = -1;
                return rp;
            }

            double ry0, ry1;
            // With node labels visible, the tick spans the band just above the bottom label band.
            // Without them, both ends move down one band so the tick sits at the bottom of the
            // row.
            ry0 = y + height - _workBlockLabelsSize * 2;
            ry1 = y + height - _workBlockLabelsSize;
            if (!IsWorkBlockEdgesVisible)
            {
                ry0 += _workBlockLabelsSize;
                ry1 += _workBlockLabelsSize;
            }

            // For short rows the tick follows the rectangle's enlarged height. With an example
            // band of 10 and height 14, AdjustWorkBlockHeight(4) is 6.5, so h is 16.5 and both
            // ends move down by 2.5.
            if (height < 16)
            {
                double h = AdjustWorkBlockHeight(height - _workBlockLabelsSize) + _workBlockLabelsSize;
                double d = h - height;
                ry0 += d;
                ry1 += d;
            }
            // Rows under 25 high get a tick half a band shorter at the top.
            if (height < 25)
            {
                ry0 += _workBlockLabelsSize / 2.0;
            }

            scheduleControl.GetX(passingTime.Time, out x);

            using (DrawingContext dcrp = rp.RenderOpen())
            {
                Pen prp = new Pen(new SolidColorBrush(Colors.Black), 1.5);
                dcrp.DrawLine(prp, new Point(x, ry0), new Point(x, ry1));
                prp.Brush.Freeze();
                prp.Freeze();
            }
            return rp;
        }

        /// <summary>
        /// Draws a trip as a straight diagonal across the rectangle area, or as a curve when it
        /// starts and ends at the same node. Its vertical direction is taken from the order of the
        /// two nodes in SchedulesNodes.
        /// </summary>
        private DrawingVisual GetFullTrip(Trip trip, double y, double height)
        {
            DrawingVisual rp = new DrawingVisual();
            if (height < WorkBlockContentMinSize1 || (IsWorkBlockEdgesVisible && height < WorkBlockContentMinSize2))
            {
                return rp;
            }

            double ry0, ry1;
            ry0 = y + _workBlockLabelsSize;
            ry1 = y + height - _workBlockLabelsSize;
            if (!IsWorkBlockEdgesVisible)
            {
                ry1 += _workBlockLabelsSize;
            }

            Brush lineColor;
            // A trip is drawn black when it has no LineColor. It is also black when it already has
            // a colour from the other duty kind: VehicleDutyColor in the driver view, or
            // DriverDutyColor in the vehicle view.
            if (trip.LineColor != null)
            {
                if ((ScheduleControlType == ScheduleControlTypes.DriverDuties && trip.VehicleDutyColor != null)
                    || (ScheduleControlType == ScheduleControlTypes.VehicleDuties && trip.DriverDutyColor != null))
                {
                    lineColor = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    lineColor = trip.LineColor;
                }
            }
            else
            {
                lineColor = new SolidColorBrush(Colors.Black);
            }
            double brushThickness = 1;

            double rx0, rx1;
            // The end points come from the first and last active passing times, not from the
            // trip's own start and end times.
            PassingTime firstPassingTime = trip.GetFirstActivePassingTime();
            scheduleControl.GetX(firstPassingTime.Time, out rx0);
            PassingTime lastPassingTime = trip.GetLastActivePassingTime();
            scheduleControl.GetX(lastPassingTime.Time, out rx1);
            int index1 = SchedulesNodes.IndexOf(firstPassingTime.NodeId);
            int index2 = SchedulesNodes.IndexOf(lastPassingTime.NodeId);
            // A trip that returns to its own node has no vertical extent, so it is drawn as a
            // curve from the bottom edge. The curve's row height is the rectangle height minus the
            // label bands, scaled by 1.85.
            if (index1 == index2)
            {
                double trl = IsWorkBlockEdgesVisible ? height - _workBlockLabelsSize * 2 : height - _workBlockLabelsSize;
                return GetPath(rx0, rx1, ry1, trl * 1.85, lineColor, brushThickness);
            }
            using (DrawingContext dcrp = rp.RenderOpen())
            {
                Point p1, p2;
                // Moves up or down by node order. When the first node comes later in
                // SchedulesNodes, the line rises from the bottom edge to the top edge; otherwise
                // it falls from top to bottom.
                if (index1 > index2)
                {
                    p1 = new Point(rx0, ry1);
                    p2 = new Point(rx1, ry0);
                }
                else
                {
                    p1 = new Point(rx0, ry0);
                    p2 = new Point(rx1, ry1);
                }
                Pen prp = new Pen(lineColor, brushThickness);
                dcrp.DrawLine(prp, p1, p2);
                if (trip.IsEmpty)
                {
                    // Empty trips are dashed. WPF dash lengths are multiples of pen thickness, so
                    // with thickness 1 this gives 3.5 on and 3.5 off.
                    DashStyle da = new DashStyle();
                    da.Dashes.Add(3.5);
                    da.Dashes.Add(3.5);
                    prp.DashStyle = da;
                }
                if (prp.Brush != null)
                {
                    prp.Brush.Freeze();
                }
                prp.Freeze();
            }
            return rp;
        }

        /// <summary>
        /// Wraps the geometry from Shapes.GetPathGeometry in a visual. lineColor is passed by ref,
        /// so that call can replace the brush before the pen is built from it.
        /// </summary>
        private DrawingVisual GetPath(double x1, double x2, double y1, double rowHeight, Brush lineColor, double brushThickness)
        {
            /* vehicleDuty schedulesControl curve
             */
            PathGeometry myPath = Shapes.GetPathGeometry(x1, x2,
                                            y1, y1, rowHeight,
                                            ref lineColor, false, null, -1);
            DrawingVisual mydv = new DrawingVisual();
            using (DrawingContext dc = mydv.RenderOpen())
            {
                Pen myPen = new Pen(lineColor, brushThickness);
                // The transparent fill draws nothing visible, but unlike a null fill it keeps the
                // enclosed area hit-testable.
                GeometryDrawing myGD = new GeometryDrawing(new SolidColorBrush(Colors.Transparent), //fill
                                                    myPen,
                                                    myPath);
                dc.DrawDrawing(myGD);
            }
            return mydv;
        }

        /// <summary>
        /// Each trip is drawn once per duty even if several work blocks list it, because the list
        /// is deduplicated by Contains before drawing. Trips here are not clipped to any work
        /// block.
        /// </summary>
        public void InsertVehicleDutyWorkBlocks(Duty duty)
        {
            int dutyId = duty.Id;
            // The group name has the form DutyType:Id and is shared by every visual of this duty,
            // including blocks, trips and relief points.
            string groupName = string.Format("{0}:{1}", duty.DutyType, duty.Id);

            // Orders blocks by start time, so the start and end time lists and the gap sampling
            // follow chronological order. A block with a null StartTime makes .Value throw.
            duty.WorkBlocks.Sort(delegate(WorkBlock wb1, WorkBlock wb2) { return wb1.StartTime.Value - wb2.StartTime.Value; });

            List<Trip> trips = new List<Trip>();

            double lastLevelHeight;
            double y;
            GetLastLevelHeight(dutyId, out lastLevelHeight, out y);

            double dutyFontSize = GetDutyFontSize(lastLevelHeight);

            List<int?> workBlockStartTimes = new List<int?>();
            List<int?> workBlockEndTimes = new List<int?>();
            List<int> passingTimeList = new List<int>();
            foreach (WorkBlock workBlock in duty.WorkBlocks)
            {
                int wbStart = workBlock.StartTime.Value;
                workBlockStartTimes.Add(workBlock.StartTime);
                workBlockEndTimes.Add(workBlock.EndTime);

                DrawingVisual wbc = GetWorkBlock(workBlock, y, lastLevelHeight, dutyFontSize);
                // The Guid makes the tag unique even when the same duty and block ids are rendered
                // again.
                string uid = string.Format("{0}_{1}_WorkBlockControl_{2}", dutyId, workBlock.Id, Guid.NewGuid());
                wbc.SetValue(FrameworkElement.TagProperty, uid);
                AddWorkBlockControl(workBlock, wbc, uid, groupName);

                foreach (Trip trip in workBlock.Trips)
                {
                    if (!trips.Contains(trip))
                    {
                        trips.Add(trip);
                    }
                    // Samples gaps not covered by trips in steps of 60, starting at the block
                    // start and continuing after each trip's end. For example, a block from 0 to
                    // 420 with one trip from 120 to 300 adds 0 and 60 before the trip and 300 and
                    // 360 after it. This assumes the block's trips are in time order; a trip
                    // starting before the current point adds nothing.
                    for (int t = wbStart; t < trip.StartTime; t += 60)
                    {
                        passingTimeList.Add(t);
                    }
                    wbStart = trip.EndTime;
                }

                for (int t = wbStart; t < workBlock.EndTime; t += 60)
                {
                    passingTimeList.Add(t);
                }
            }

            int lastPassingTime = 0;
            foreach (Trip trip in trips)
            {
                string uid = string.Format("{0}_{1}_Trip_{2}", dutyId, trip.Id, Guid.NewGuid());

                AddTripAndReliefPoints(dutyId, lastLevelHeight, workBlockStartTimes, workBlockEndTimes, y, groupName, trip, uid, lastPassingTime);
            }
            if (IsEmptySpaceReliefPointsVisible)
            {
                AddEmptySpaceReliefPoints(dutyId, lastLevelHeight, y, passingTimeList);
            }
            else
            {
                ClearEmptySpaceReliefPoints();
            }
        }

        /// <summary>
        /// Unlike the vehicle variant, trips are grouped per work block. A trip listed in two
        /// blocks is drawn once for each, clipped to that block's content bounds.
        /// </summary>
        public void InsertDriverDutyWorkBlocks(Duty duty)
        {
            int dutyId = duty.Id;
            string groupName = string.Format("{0}:{1}", duty.DutyType, duty.Id);

            duty.WorkBlocks.Sort(delegate(WorkBlock wb1, WorkBlock wb2) { return wb1.StartTime.Value - wb2.StartTime.Value; });

            Dictionary<int, List<Trip>> trips = new Dictionary<int, List<Trip>>();
            // Keyed by work block id for the later clipping. Dictionary.Add throws if two blocks
            // share an id.
            Dictionary<int, DrawingVisual> workBlockControls = new Dictionary<int, DrawingVisual>();

            double lastLevelHeight;
            double y;
            GetLastLevelHeight(dutyId, out lastLevelHeight, out y);

            double dutyFontSize = GetDutyFontSize(lastLevelHeight);

            List<int?> workBlockStartTimes = new List<int?>();
            List<int?> workBlockEndTimes = new List<int?>();
            List<int> passingTimeList = new List<int>();
            foreach (WorkBlock workBlock in duty.WorkBlocks)
            {
                int wbStart = workBlock.StartTime.Value;
                workBlockStartTimes.Add(workBlock.StartTime);
                workBlockEndTimes.Add(workBlock.EndTime);

                DrawingVisual wbc = GetWorkBlock(workBlock, y, lastLevelHeight, dutyFontSize);
                string uid = string.Format("{0}_{1}_WorkBlockControl_{2}", dutyId, workBlock.Id, Guid.NewGuid());
                wbc.SetValue(FrameworkElement.TagProperty, uid);
                AddWorkBlockControl(workBlock, wbc, uid, groupName);
                workBlockControls.Add(workBlock.Id, wbc);

                foreach (Trip trip in workBlock.Trips)
                {
                    if (trips.ContainsKey(workBlock.Id))
                    {
                        trips[workBlock.Id].Add(trip);
                    }
                    else
                    {
                        trips.Add(workBlock.Id, new List<Trip> { trip });
                    }
                    for (int t = wbStart; t < trip.StartTime; t += 60)
                    {
                        passingTimeList.Add(t);
                    }
                    wbStart = trip.EndTime;
                }

                for (int t = wbStart; t < workBlock.EndTime; t += 60)
                {
                    passingTimeList.Add(t);
                }
            }

            int lastPassingTime = 0;
            foreach (KeyValuePair<int, List<Trip>> trip in trips)
            {
                var tripsList = trip.Value;
                int workBlockId = trip.Key;
                foreach (Trip t in tripsList)
                {
                    // The uid includes the work block id, so the same trip drawn in different
                    // blocks gets distinct tags.
                    string uid = string.Format("{0}_{1}_{2}_Trip_{3}", dutyId, workBlockId, t.Id, Guid.NewGuid());
                    // The work block id plus an underscore is passed as a prefix, which puts it
                    // into the relief point uids before the trip id.
                    AddTripAndReliefPoints(dutyId, lastLevelHeight, workBlockStartTimes, workBlockEndTimes, y, groupName, string.Format("{0}_",workBlockId), t, uid, lastPassingTime, workBlockControls[workBlockId]);
                }
            }

            if (IsEmptySpaceReliefPointsVisible)
            {
                AddEmptySpaceReliefPoints(dutyId, lastLevelHeight, y, passingTimeList);
            }
            else
            {
                ClearEmptySpaceReliefPoints();
            }
        }

        /// <summary>
        /// The overloads fill in defaults: no work block visual, so no clipping, and an empty
        /// prefix for relief point uids.
        /// </summary>
        private void AddTripAndReliefPoints(int dutyId, double lastLevelHeight, List<int?> workBlockStartTimes, List<int?> workBlockEndTimes, double y, string groupName, Trip trip, string uid, int lastPassingTime)
        {
            AddTripAndReliefPoints(dutyId, lastLevelHeight, workBlockStartTimes, workBlockEndTimes, y, groupName, trip, uid, lastPassingTime, null);
        }

        private void AddTripAndReliefPoints(int dutyId, double lastLevelHeight, List<int?> workBlockStartTimes, List<int?> workBlockEndTimes, double y, string groupName, Trip trip, string uid, int lastPassingTime, DrawingVisual workBlockControl)
        {
            AddTripAndReliefPoints(dutyId, lastLevelHeight, workBlockStartTimes, workBlockEndTimes, y, groupName, string.Empty, trip, uid, lastPassingTime, workBlockControl);
        }

        private void AddTripAndReliefPoints(int dutyId, double lastLevelHeight, List<int?> workBlockStartTimes, List<int?> workBlockEndTimes, double y, string groupName, string workBlockId, Trip trip, string uid, int lastPassingTime, DrawingVisual workBlockControl)
        {
            DrawingVisual tripWithTimes = GetFullTrip(trip, y, lastLevelHeight);
            if (workBlockControl != null && tripWithTimes != null)
            {
                // ContentBounds of the block visual include its children, such as node labels, not
                // just the rectangle.
                tripWithTimes.Clip = new RectangleGeometry(workBlockControl.ContentBounds);
            }
            AddTrip(trip, tripWithTimes, uid, groupName);
            AddReliefPoints(trip, y, lastLevelHeight, groupName, workBlockStartTimes, workBlockEndTimes, lastPassingTime, dutyId, workBlockId);
        }

        /// <summary>
        /// Adds a tick for each active relief passing time of the trip. Times that equal any
        /// block's start or end are skipped, since the block edges already mark them.
        /// </summary>
        private void AddReliefPoints(Trip trip, double y, double lastLevelHeight, string groupName, List<int?> workBlockStartTimes, List<int?> workBlockEndTimes, int lastPassingTime, int dutyId, string workBlockId)
        {
            foreach (PassingTime passingTime in trip.PassingTimes)
            {
                if (passingTime.IsReliefPoint && passingTime.IsActive)
                {
                    int pt = passingTime.Time;
                    // lastPassingTime is a local copy updated below. It only suppresses repeats of
                    // the same time across consecutive accepted passing times within this one
                    // call.
                    if (!workBlockStartTimes.Contains(pt) && !workBlockEndTimes.Contains(pt) && lastPassingTime != pt)
                    {
                        // In driver duties a relief point must lie strictly inside some work
                        // block. Times in the gaps between blocks are dropped.
                        if (_isDriverDuty)
                        {
                            bool isCorrect = false;
                            for (int i = 0; i < workBlockStartTimes.Count; i++)
                            {
                                int? startTime = workBlockStartTimes[i];
                                int? endTime = workBlockEndTimes[i];

                                if (startTime < pt && endTime > pt)
                                {
                                    isCorrect = true;
                                    break;
                                }
                            }
                            if (!isCorrect)
                            {
                                continue;
                            }
                        }
                        double x;
                        // Recorded before drawing, so a later passing time with the same value is
                        // skipped.
                        lastPassingTime = passingTime.Time;
                        string rpuid = string.Format("{0}_{1}{2}_{3}_ReliefPoint_{4}", dutyId, workBlockId, trip.Id, passingTime.Id, Guid.NewGuid());
                        DrawingVisual rpTime = GetReliefPoint(passingTime, y, lastLevelHeight, out x);
                        AddReliefPoint(passingTime, rpTime, rpuid, groupName);
                        // Each record spans the full row height, from y to y + lastLevelHeight,
                        // and is appended to the duty's list, which is created on first use.
                        if (_reliefPoints.ContainsKey(dutyId))
                        {
                            _reliefPoints[dutyId].Add(new ReliefPoint
                                                      {
                                                          X = x,
                                                          Y0 = y,
                                                          Y1 = y + lastLevelHeight,
                                                          PassingTime = passingTime,
                                                          ReliefPointVisualLine = rpTime,
                                                          IsEmptySpace = false,
                                                          DutyId = dutyId
                                                      });
                        }
                        else
                        {
                            _reliefPoints.Add(dutyId, new List<ReliefPoint>
                                                      {
                                                          new ReliefPoint
                                                          {
                                                              X = x,
                                                              Y0 = y,
                                                              Y1 = y + lastLevelHeight,
                                                              PassingTime = passingTime,
                                                              ReliefPointVisualLine = rpTime,
                                                              IsEmptySpace = false,
                                                              DutyId = dutyId
                                                          }
                                                      });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maintains a map from relief point id to the block controls that share it. A control is
        /// appended again each time this runs, so repeated loads add repeated entries.
        /// </summary>
        private void LoadNodesWbcReliefPoints(WorkBlock workBlock, WorkBlockControlVisualLayer wbc)
        {
            foreach (int rpId in workBlock.ReliefPointsIds)
            {
                if (NodesWbc.ContainsKey(rpId))
                {
                    NodesWbc[rpId].Add(wbc);
                }
                else
                {
                    NodesWbc.Add(rpId, new List<WorkBlockControlVisualLayer> { wbc });
                }
            }
        }

        private void SelectedWorkBlockControl(WorkBlockControlVisualLayer wbc, bool changeSelection, bool isRightButton)
        {
        }

        #endregion
    }
}
