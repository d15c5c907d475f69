/*
 * Builds and repositions the visuals of a trip schedule layer: node marks, passing-time thumbs and
 * labels, trip lines, round-trip paths and connectors between consecutive trips. Every position
 * comes from two mappings: x from the schedule control's position for an hour and minute, and y
 * from the vertical centre of the grid row whose label is tagged with the node id, cached in
 * Levels. AddElement registers each element as a DesignerElementVisualLayer under a generated key,
 * in DesignerElements and its group, and trip kinds also in TripsDesignerElements.
 * UpdateElementsPositions clears the caches and the canvas, then lays out each visible element
 * again through UpdateElementPosition, which swaps in newly drawn visuals for DrawingVisual-based
 * trips. UpdateElementsSelectionVisuals then shows or hides passing-time elements according to
 * selection and tag flags.
 */
using Dradetro.GraphicElements.Controls.Trips.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dradetro.GraphicElements.Controls.Trips
{
    /// <summary>
    /// Interaction logic for TripsScheduleControlVisualLayer.xaml
    /// </summary>
    public partial class TripsScheduleControlVisualLayer : UserControl
    {
        #region COMPOSE ELEMENTS

        /// <summary>
        /// Creates a draggable node-time mark. Its name encodes both counters. Hover and drag
        /// handlers are attached here, so every mark reacts the same way. The Canvas offsets must
        /// match the ones UpdateElementPosition applies to NodeTimeInfo elements, or a moved mark
        /// would jump on the next layout pass.
        /// </summary>
        private Thumb GetMark(double x, double y, string markToolTip, int nodeCounter, int nodeTimeInfoCounter)
        {
            Thumb targetControl = new Thumb()
            {
                Name = string.Format("Node{0}_NodeTimeInfo{1}", nodeCounter, nodeTimeInfoCounter),
                Template = (ControlTemplate)Resources["markTemplate"],
                ToolTip = markToolTip
            };
            targetControl.MouseEnter += InformationPointMarkThumbMouseEnter;
            targetControl.MouseLeave += InformationPointMarkThumbMouseLeave;
            targetControl.DragDelta += InformationPointMarkThumbDragDelta;
            targetControl.DragCompleted += InformationPointMarkThumbDragCompleted;
            // Shifted left by 4.5 and up by ImgMarkSmallHeight from the anchor point. The same
            // offsets are used again when the position is updated.
            targetControl.SetValue(Canvas.LeftProperty, x - 4.5);
            targetControl.SetValue(Canvas.TopProperty, y - ImgMarkSmallHeight);
            targetControl.SetValue(Panel.ZIndexProperty, MarkZindex);

            return targetControl;
        }

        /// <summary>
        /// Draws a round-trip path between x1 and x2 at height y1 into a new DrawingVisual and adds
        /// black terminus dots at both ends. The row height is passed on to the shared geometry
        /// builder, so the path's shape can depend on the height of the level.
        /// </summary>
        private Visual GetPath(double x1, double x2, double y1, double rowHeight, Brush lineColor)
        {
            // lineColor is passed by ref, so the geometry builder may replace the brush before it
            // is used for the pen below.
            System.Windows.Media.PathGeometry line = Shapes.GetPathGeometry(x1, x2, y1, y1, rowHeight, ref lineColor, false, null, -1);
            DrawingVisual rv = new DrawingVisual();
            using (DrawingContext dc = rv.RenderOpen())
            {
                // Reference comparison with the default LineColor: a default-coloured line is 1
                // unit thick, any other brush gives 2, matching the trip polylines.
                double lineThichness = (lineColor == LineColor) ? 1 : 2;
                Pen pen = new Pen(lineColor, lineThichness);
                // A transparent fill keeps the geometry's interior invisible while the pen draws
                // its outline.
                GeometryDrawing drawing = new GeometryDrawing(new SolidColorBrush(Colors.Transparent), pen, line);
                dc.DrawDrawing(drawing);
                DrawTerminus(new PointCollection() { new Point(x1, y1), new Point(x2, y1) }, dc);
            }
            return rv;
        }

        /// <summary>
        /// Draws a trip as separate line segments into a new DrawingVisual. points are the vertices
        /// to draw. allPoints are every valid passing-time position and only feed the distances
        /// used to pick gradient colours. The colour is chosen by the TripsLineColors mode and
        /// falls back to LineColor when the trip has no colour for that mode.
        /// </summary>
        private DrawingVisual GetPolyline(Trip trip, PointCollection points, PointCollection allPoints)
        {
            Brush lineColor = LineColor;
            switch (TripsLineColors)
            {
                case TripsColors.VehicleDuty:
                    lineColor = trip.VehicleDutyColor ?? LineColor;
                    break;
                case TripsColors.DriverDuty:
                    lineColor = SetTripColor(trip) ?? LineColor;
                    break;
                case TripsColors.Lines:
                    lineColor = trip.LineColor ?? LineColor;
                    break;
            }
            double lineThichness = (lineColor == LineColor) ? 1 : 2;
            DashStyle ds = null;

            // Empty trips are drawn dashed. WPF dash lengths are multiples of the pen thickness,
            // so the pattern is 3.5 on and 3.5 off at thickness 1, and twice that at thickness 2.
            if (trip.IsEmpty)
            {
                ds = new DashStyle();
                ds.Dashes.Add(3.5);
                ds.Dashes.Add(3.5);
            }

            DrawingVisual rv = new DrawingVisual();
            using (DrawingContext dc = rv.RenderOpen())
            {
                double pointsDistance = 0;
                List<double> distances = new List<double>();
                // Collects the horizontal gap between consecutive points and their total. Only X
                // enters the formula, so each distance is the absolute difference of the X values.
                for (int i = 0; i < allPoints.Count - 1; i++)
                {
                    System.Windows.Point point = allPoints[i];
                    System.Windows.Point nextPoint = allPoints[i + 1];
                    double distance = Math.Sqrt(Math.Pow(point.X - nextPoint.X, 2));
                    distances.Add(distance);

                    pointsDistance += distance;
                }
                // distances2 is the running horizontal length up to the end of the current
                // segment. cor indexes the gradient stop whose colour is in use.
                double distances2 = 0;
                int cor = 1;
                for (int i = 0; i < points.Count - 1; i++)
                {
                    distances2 += distances[i];
                    System.Windows.Point pd = points[i];
                    System.Windows.Point pdNext = points[i + 1];

                    Pen p;

                    // A gradient brush is not stretched over each segment. Instead, each segment
                    // gets one solid colour chosen by how far along the trip it ends. Example with
                    // allPoints X 0, 25, 75, 100 and four stops whose stop 1 has offset 0.5:
                    // segment 0 ends at 25/100 = 0.25, not above 0.5, so it uses stop 1. Segment 1
                    // ends at 0.75, above 0.5, so cor moves by 2 to stop 3. Segment 2 ends at
                    // exactly the total, so it takes the last stop.
                    if (lineColor is LinearGradientBrush)
                    {
                        LinearGradientBrush lgb = (LinearGradientBrush)lineColor;

                        if (points.Count == 2) //viagem vazia
                            p = new Pen(lineColor, lineThichness);
                        else if (distances2 == pointsDistance)
                            p = new Pen(new SolidColorBrush(lgb.GradientStops[lgb.GradientStops.Count - 1].Color), lineThichness);
                        else if (distances2 / pointsDistance > lgb.GradientStops[cor].Offset)
                        {
                            // With exactly two stops cor advances one stop at a time. Otherwise it
                            // skips two, stepping over stops that come in pairs.
                            if (lgb.GradientStops.Count != 2)
                                cor += 2;
                            else
                                cor += 1;

                            p = new Pen(new SolidColorBrush(lgb.GradientStops[cor].Color), lineThichness);
                        }
                        else
                            p = new Pen(new SolidColorBrush(lgb.GradientStops[cor].Color), lineThichness);
                    }
                    else
                        p = new Pen(lineColor, lineThichness);

                    if (ds != null)
                        p.DashStyle = ds;

                    // Freezing the brush and pen makes them unmodifiable, which lets WPF render
                    // them without tracking changes.
                    p.Brush.Freeze();
                    p.Freeze();
                    dc.DrawLine(p, pd, pdNext);
                }
                // DrawTerminus reads the first and last points, so it is only called when at least
                // one point exists.
                if (points.Count > 0)
                    DrawTerminus(points, dc);
            }
            return rv;
        }

        /// <summary>
        /// Marks the first and last point of a collection with filled black dots of radius 2. The
        /// collection must not be empty.
        /// </summary>
        private void DrawTerminus(PointCollection points, DrawingContext dc)
        {
            Point begin = points[0];
            Point end = points[points.Count - 1];
            Pen pen = new Pen(new SolidColorBrush(Colors.Black), 1);
            dc.DrawEllipse(new SolidColorBrush(Colors.Black), pen, begin, 2, 2);
            dc.DrawEllipse(new SolidColorBrush(Colors.Black), pen, end, 2, 2);
        }

        /// <summary>
        /// Creates a passing-time label that starts collapsed. Selection later makes it visible. It
        /// is excluded from hit testing so it never takes mouse input from the marks beneath it.
        /// Its offset, right and up by TxtBlockOffset, is the same one UpdateElementPosition
        /// reapplies.
        /// </summary>
        private static TextBlock GetTxtBlock(PassingTime passingTime, double x, double y)
        {
            TextBlock targetControl = new TextBlock()
            {
                Foreground = (Brush)Application.Current.Resources["TripScheduleControl_TextBlockForeground"],
                Text = passingTime.TimeText,
                Visibility = Visibility.Collapsed,
                IsHitTestVisible = false
            };
            targetControl.SetValue(Canvas.TopProperty, y - TxtBlockOffset);
            targetControl.SetValue(Canvas.LeftProperty, x + TxtBlockOffset);
            return targetControl;
        }

        #endregion

        #region AUXILIARES

        /// <summary>
        /// Maps a passing time to canvas coordinates. y is -1 when the node has no level row, and
        /// callers test for non-negative values to skip such points.
        /// </summary>
        private void Getxy(PassingTime passingTime, out double x, out double y)
        {
            x = scheduleControl.GetHourPosition(passingTime.Hour, passingTime.Min);
            y = GetLevelPosition(passingTime.NodeId);
        }

        /// <summary>
        /// Same mapping as the PassingTime overload, taking the hour, minute and node id directly.
        /// </summary>
        private void Getxy(int hour, int min, int nodeId, out double x, out double y)
        {
            x = scheduleControl.GetHourPosition(hour, min);
            y = GetLevelPosition(nodeId);
        }

        /// <summary>
        /// Returns the vertical centre of a node's grid row, or -1 for a negative id or a node with
        /// no labelled row. The sum of all earlier row heights plus half the node's own row gives
        /// the centre. Example: rows of 30, 40 and 50 with the node in row 2 give 30 + 40 + 25 =
        /// 95. Found results are cached in Levels and -1 results are not. UpdateElementsPositions
        /// clears the cache so that changed row heights are picked up.
        /// </summary>
        internal double GetLevelPosition(int levelNodeId)
        {
            double levelPosition = 0;
            if (levelNodeId < 0)
                return -1;
            if (!Levels.ContainsKey(levelNodeId))
            {
                var levelInArray = GetNodeIndex(levelNodeId);
                if (levelInArray < 0)
                    return -1;
                RowDefinitionCollection rdc = scheduleControl.gridLevelsPanel.RowDefinitions;
                for (int i = 0; i < levelInArray; i++)
                {
                    levelPosition += rdc[i].Height.Value;
                }
                levelPosition += rdc[levelInArray].Height.Value / 2;
                Levels.Add(levelNodeId, levelPosition);
            }
            else
                return Levels[levelNodeId];
            return levelPosition;
        }

        /// <summary>
        /// Returns the height of the node's grid row truncated to an int, or -1 when the id is
        /// negative or no labelled row exists. This is not cached, unlike GetLevelPosition.
        /// </summary>
        internal int GetLevelHeight(int levelNodeId)
        {
            if (levelNodeId < 0)
                return -1;
            int levelInArray = GetNodeIndex(levelNodeId);
            if (levelInArray < 0)
                return -1;
            RowDefinitionCollection rdc = scheduleControl.gridLevelsPanel.RowDefinitions;
            return (int)rdc[levelInArray].Height.Value;
        }

        /// <summary>
        /// Finds the grid row of a node by scanning the Label children of the levels panel. Each
        /// label's Tag holds a node id and its Grid.Row gives the row. If several labels match, the
        /// last one wins. -1 means no match.
        /// </summary>
        private int GetNodeIndex(int levelNodeId)
        {
            int levelInArray = -1;
            UIElementCollection uiec = scheduleControl.gridLevelsPanel.Children;
            foreach (var child in uiec)
            {
                if (child is Label)
                {
                    Label lbl = (Label)child;
                    int candidataLevelNodeId;
                    int.TryParse(lbl.Tag.ToString(), out candidataLevelNodeId);
                    if (candidataLevelNodeId == levelNodeId)
                        int.TryParse(lbl.GetValue(Grid.RowProperty).ToString(), out levelInArray);

                }
            }
            return levelInArray;
        }

        /// <summary>
        /// OrderBy followed by ToList builds a new list, so the caller's list is neither reordered
        /// nor pruned. The stable sort keeps the original order among passing times with the same
        /// hour and minute. Inactive entries are removed after sorting.
        /// </summary>
        private static List<PassingTime> GetOrderedActivePassingTimes(List<PassingTime> passingTimes)
        {
            passingTimes = passingTimes.OrderBy(pt => pt.Hour).ThenBy(pt => pt.Min).ToList();
            passingTimes.RemoveAll(pt => !pt.IsActive);
            return passingTimes;
        }


        /// <summary>
        /// Looks up the designer element by key and returns the visual neighbours stored on its
        /// PassingTime. The key must exist and its domain data must be a PassingTime, or the cast
        /// and the member access fail.
        /// </summary>
        private void GetPreviousEllipsePoint(string elementUid, out PassingTime previousPoint, out PassingTime nextPoint)
        {

            DesignerElementVisualLayer elem = scheduleControl.DesignerElements.Find(o => o.Key == elementUid);
            PassingTime pt = (PassingTime)elem.DomainData;
            previousPoint = pt.VisualPreviousPassingTime;
            nextPoint = pt.VisualNextPassingTime;
        }

        #endregion

        #region AUXILIARES DEFINIÇÃO E ALTERAÇÃO DE POSIÇÃO

        /// <summary>
        /// Registers a UI element without an index suffix. Its tag becomes "&lt;old tag&gt;:" with
        /// nothing after the colon.
        /// </summary>
        private string AddElement(UIElement uiElement, object domainData, string groupName)
        {
            return AddElement(uiElement, domainData, groupName, string.Empty);
        }

        /// <summary>
        /// Registers a UI element and returns its generated Uid, which also becomes the designer
        /// element's Key. The Uid combines the group, the type name and a counter that grows on
        /// every call, so keys never repeat within this layer. The text after the colon in the tag
        /// is read back later; for round trips it is the index of the end passing time.
        /// </summary>
        private string AddElement(UIElement uiElement, object domainData, string groupName, string index)
        {
            var previousTag = string.Format("{0}:{1}", uiElement.GetValue(TagProperty), index);
            uiElement.SetValue(TagProperty, previousTag);
            uiElement.Uid = string.Format("{0}_{1}{2}", groupName, uiElement.GetType().Name, _elementsCounter++);

            var designerElement = new DesignerElementVisualLayer()
            {
                UiElement = uiElement,
                DomainData = domainData,
                Key = uiElement.Uid,
                IsSelected = false,
                GroupName = groupName,
                Canvas = scheduleControl.CanvasArea
            };

            // The element type decides the classification and whether the element goes on the
            // canvas right away. Polylines, Paths and NodeTimeInfo thumbs are added here.
            // Passing-time thumbs and labels are not added to the canvas by this method.
            if (uiElement is Polyline)
            {
                if (domainData is Trip)
                {
                    designerElement.DesignerElementType = DesignerElementType.Trip;
                    designerElement.IsVisible = true;
                    scheduleControl.TripsDesignerElements.Add(designerElement);
                }
                else if (domainData is List<Trip>)
                {
                    designerElement.DesignerElementType = DesignerElementType.TripConnector;
                    designerElement.IsVisible = true;
                    scheduleControl.TripsDesignerElements.Add(designerElement);
                }
                scheduleControl.CanvasArea.AddVisual(uiElement);
            }
            else if (uiElement is System.Windows.Shapes.Path)
            {
                designerElement.DesignerElementType = DesignerElementType.RoundTrip;
                designerElement.IsVisible = true;
                scheduleControl.TripsDesignerElements.Add(designerElement);
                scheduleControl.CanvasArea.AddVisual(uiElement);
            }
            else if (uiElement is Thumb)
            {
                if (domainData is PassingTime)
                {
                    Thumb thumb = (Thumb)uiElement;
                    // A thumb whose name contains "terminus" is classed as a terminus and made
                    // visible. Other passing-time thumbs keep the IsVisible value the designer
                    // element starts with.
                    if (!thumb.Name.Contains("terminus"))
                        designerElement.DesignerElementType = DesignerElementType.PassingTime;
                    else
                    {
                        designerElement.DesignerElementType = DesignerElementType.Terminus;
                        designerElement.IsVisible = true;
                    }

                }
                else if (domainData is NodeTimeInfo)
                {
                    designerElement.DesignerElementType = DesignerElementType.NodeTimeInfo;
                    designerElement.IsVisible = true;
                    scheduleControl.CanvasArea.AddVisual(uiElement);
                }
                else
                    designerElement.DesignerElementType = DesignerElementType.Undeclared;
            }
            else if (uiElement is TextBlock)
            {
                designerElement.DesignerElementType = DesignerElementType.PassingTimeLabel;
            }
            else
                designerElement.DesignerElementType = DesignerElementType.Undeclared;

            // Every element, whatever its classification, goes into DesignerElements and its
            // group. Layout and selection passes iterate that list.
            scheduleControl.DesignerElements.Add(designerElement);
            scheduleControl.AddGroupElement(designerElement);
            return uiElement.Uid;
        }

        /// <summary>
        /// Registers a drawn visual without an index suffix. The designer element type is given by
        /// the caller because a DrawingVisual cannot be classified by its type.
        /// </summary>
        private string AddElement(System.Windows.Media.Visual visual, object domainData, string groupName, DesignerElementType designerElementType)
        {
            return AddElement(visual, domainData, groupName, string.Empty, designerElementType);
        }

        /// <summary>
        /// Registers a drawn visual under a generated name, stored through the Name dependency
        /// property because a Visual has no Uid. It is added to the canvas at once and is always
        /// visible. Trip, round-trip and connector visuals also join TripsDesignerElements. Returns
        /// the name, which is the element's Key.
        /// </summary>
        private string AddElement(System.Windows.Media.Visual visual, object domainData, string groupName, string index, DesignerElementType designerElementType)
        {
            var previousTag = string.Format("{0}:{1}", visual.GetValue(TagProperty), index);
            visual.SetValue(TagProperty, previousTag);
            var visualName = string.Format("{0}_{1}{2}", groupName, visual.GetType().Name, _elementsCounter++);
            visual.SetValue(System.Windows.FrameworkElement.NameProperty, visualName);

            scheduleControl.CanvasArea.AddVisual(visual);

            var designerElement = new DesignerElementVisualLayer()
            {
                UiElement = visual,
                DomainData = domainData,
                Canvas = scheduleControl.CanvasArea,
                Key = visualName,
                IsSelected = false,
                GroupName = groupName,
                DesignerElementType = designerElementType,
                IsVisible = true
            };

            scheduleControl.DesignerElements.Add(designerElement);

            switch (designerElementType)
            {
                case DesignerElementType.Trip:
                case DesignerElementType.RoundTrip:
                case DesignerElementType.TripConnector:
                    scheduleControl.TripsDesignerElements.Add(designerElement);
                    break;
            }

            scheduleControl.AddGroupElement(designerElement);
            return visualName;
        }
        #endregion

        #region ATUALIZAR ELEMENTO GRÁFICO


        /// <summary>
        /// Full layout pass. It empties the hour and level caches and the canvas, then positions
        /// each visible element again and adds it back to the canvas. The canvas is already empty,
        /// so elements are updated with isToRemoveFromVisuals false. Hidden elements are only
        /// flagged IsChanged, so they can be refreshed when they are shown again.
        /// </summary>
        internal void UpdateElementsPositions()
        {
            scheduleControl.Hours.Clear();
            Levels.Clear();
            scheduleControl.CanvasArea.ClearChildrenFast();
            // In vehicle-duty colouring, trips are connected before the loop, so connector
            // elements created there are positioned in the same pass.
            if (TripsLineColors == TripsColors.VehicleDuty)
                ConnectVehicleDutiesTrips();
            int visibleElements = 0;
            for (int i = 0, count = scheduleControl.DesignerElements.Count; i < count; i++)
            {
                DesignerElementVisualLayer element = scheduleControl.DesignerElements[i];
                if (!element.IsVisible)
                {
                    element.IsChanged = true;
                    continue;
                }
                visibleElements++;
                UpdateElementPosition(element, false);

            }
        }

        /// <summary>
        /// Updates one element while the canvas still holds its old visual. Passing true lets a
        /// redrawn trip replace its previous DrawingVisual instead of leaving a copy behind.
        /// </summary>
        public void UpdateElementPosition(DesignerElementVisualLayer element)
        {
            UpdateElementPosition(element, true);
        }

        /// <summary>
        /// Recomputes an element's position from its domain data according to its designer type.
        /// Thumbs and labels are moved in place. Polylines are refilled. DrawingVisual trips and
        /// round trips are redrawn as new visuals and stored back into element.UiElement, so anyone
        /// holding the old visual must read it again from the element.
        /// </summary>
        public void UpdateElementPosition(DesignerElementVisualLayer element, bool isToRemoveFromVisuals)
        {
            bool found = false;
            Visual uiElement = element.UiElement;

            switch (element.DesignerElementType)
            {
                case DesignerElementType.PassingTime:
                case DesignerElementType.PassingTimeLabel:
                    var pt = (PassingTime)element.DomainData;
                    double x;
                    double y;
                    Getxy(pt, out x, out y);
                    if (element.DesignerElementType == DesignerElementType.PassingTime)
                    {
                        Thumb thumb = (Thumb)uiElement;
                        // Moves the thumb up and left by 3.5 from the computed point. This offset
                        // differs from the 4.5 and ImgMarkSmallHeight used for node marks.
                        const double DIST_CORRECTION = 3.5;
                        thumb.SetValue(Canvas.LeftProperty, x - DIST_CORRECTION);
                        thumb.SetValue(Canvas.TopProperty, y - DIST_CORRECTION);
                    }
                    else
                    {
                        TextBlock txtBlock = (TextBlock)uiElement;
                        txtBlock.SetValue(Canvas.LeftProperty, x + TxtBlockOffset);
                        txtBlock.SetValue(Canvas.TopProperty, y - TxtBlockOffset);
                        // The text is refreshed as well, because a dragged passing time changes
                        // its time as well as its position.
                        txtBlock.Text = pt.TimeText;
                    }

                    break;
                case DesignerElementType.NodeTimeInfo:
                    var nodeTimeInfo = (NodeTimeInfo)element.DomainData;
                    double nodeX = scheduleControl.GetHourPosition(nodeTimeInfo.Hour, nodeTimeInfo.Min);
                    double nodeY = GetLevelPosition(nodeTimeInfo.NodeId);
                    Thumb thumbMark = (Thumb)uiElement;
                    thumbMark.SetValue(Canvas.LeftProperty, nodeX - 4.5);
                    thumbMark.SetValue(Canvas.TopProperty, nodeY - ImgMarkSmallHeight);
                    // Added unconditionally: this case assumes the canvas was cleared beforehand,
                    // as UpdateElementsPositions does.
                    scheduleControl.CanvasArea.AddVisual(thumbMark);
                    break;
                case DesignerElementType.TripConnector:
                    // A connector's domain data holds two trips: the earlier trip at index 0 and
                    // the following trip at index 1.
                    List<Trip> connectors = (List<Trip>)element.DomainData;
                    Polyline polyline = (Polyline)uiElement;
                    polyline.Points.Clear();

                    Trip tripPrevious = connectors[0];
                    Trip tripNext = connectors[1];

                    double endX, endY, connectY, beginY;
                    Getxy(tripNext.GetLastActivePassingTime(), out endX, out endY);
                    PassingTime ptPrevious = tripPrevious.GetLastActivePassingTime();
                    double beginX;
                    Getxy(ptPrevious, out beginX, out beginY);
                    double tripNextBeginX, tripNextBeginY;
                    Getxy(tripNext.GetFirstActivePassingTime(), out tripNextBeginX, out tripNextBeginY);

                    polyline.Points.Add(new Point(beginX, beginY));

                    double tripPreviousEndX, tripPreviousEndY;
                    Getxy(tripPrevious.GetFirstActivePassingTime(), out tripPreviousEndX, out tripPreviousEndY);

                    // The connector leaves the previous trip's last point, bends vertically by
                    // half that node's row height, then joins the next trip's first point. It
                    // bends up when the previous trip ended at or above where it started, and down
                    // otherwise. Example with a 40-unit row: the trip starts at y 60 and ends at y
                    // 100, so signal is -1 and the bend point is (beginX, 120).
                    int signal = (beginY <= tripPreviousEndY) ? 1 : -1;
                    double deltaConnectY;
                    if (signal > 0)
                    {
                        deltaConnectY = GetLevelHeight(ptPrevious.NodeId) / 2.0;
                        connectY = -deltaConnectY;
                    }
                    else
                    {
                        deltaConnectY = GetLevelHeight(ptPrevious.NodeId) / 2.0;
                        connectY = deltaConnectY;
                    }

                    polyline.Points.Add(new Point(beginX, beginY + connectY));

                    polyline.Points.Add(new Point(tripNextBeginX, tripNextBeginY));

                    // Connectors share the previous trip's vehicle-duty colour in that mode and
                    // use the default LineColor in every other mode.
                    var connectorsStroke = (TripsLineColors == TripsColors.VehicleDuty) ? tripPrevious.VehicleDutyColor ?? LineColor : LineColor;
                    polyline.Stroke = connectorsStroke;
                    // Connectors rebuilt after the canvas was cleared are already on it.
                    if (!isToRemoveFromVisuals && !scheduleControl.CanvasArea.Visuals.Contains(polyline))
                        scheduleControl.CanvasArea.AddVisual(polyline);

                    break;
                case DesignerElementType.Trip:
                    // Polyline-backed trips are updated in place. Their points are stored relative
                    // to the first valid x, which becomes the polyline's Canvas.Left, while y
                    // stays absolute. The absolute coordinates are also written back to each
                    // PassingTime for later hit tests and drags.
                    if (uiElement is UIElement)
                    {
                        Trip trip = (Trip)element.DomainData;
                        bool first = false;

                        Polyline line = (Polyline)uiElement;
                        line.Points.Clear();
                        double xPos = 0;
                        double yPos = 0;

                        List<PassingTime> passingTimes = GetOrderedActivePassingTimes(trip.PassingTimes);
                        double? xPol1 = null;
                        for (int i = 0, count = passingTimes.Count; i < count; i++)
                        {
                            PassingTime passingTime = passingTimes[i];
                            if (passingTime.IsActive)
                            {
                                Getxy(passingTime, out xPos, out yPos);
                                passingTime.X = xPos;
                                passingTime.Y = yPos;
                                if (xPos >= 0 && yPos >= 0)
                                {
                                    if (!xPol1.HasValue)
                                    {
                                        xPol1 = xPos;
                                        Canvas.SetLeft(line, xPol1.Value);
                                    }
                                    found = true;
                                    // A straight-line trip keeps only its first valid point here.
                                    // AddLastPointToTrip then supplies its end from the last
                                    // computed coordinates.
                                    if (!trip.IsStraightLine || !first)
                                    {
                                        if (trip.IsStraightLine)
                                        {
                                            first = true;
                                        }
                                        xPos = xPos - xPol1.Value;
                                        System.Windows.Point p = new Point(xPos, yPos);
                                        line.Points.Add(p);
                                    }
                                }
                            }
                        }

                        // The closing point is added only when the last passing time mapped to
                        // valid coordinates. A last point on an unknown level leaves the trip
                        // without it.
                        if (xPos >= 0 && yPos >= 0)
                            AddLastPointToTrip(trip, xPos, yPos, line, found);

                        Brush resultColor = SetTripColor(trip);
                        Brush lineColor = LineColor;
                        switch (TripsLineColors)
                        {
                            case TripsColors.VehicleDuty:
                                lineColor = trip.VehicleDutyColor ?? LineColor;
                                break;
                            case TripsColors.DriverDuty:
                                lineColor = resultColor ?? LineColor;
                                break;
                            case TripsColors.Lines:
                                lineColor = trip.LineColor ?? LineColor;
                                break;
                        }
                        line.Stroke = lineColor;
                        if (!isToRemoveFromVisuals)
                            scheduleControl.CanvasArea.AddVisual(line);
                    }
                    else
                    {
                        // The tag and name are read before the old visual is removed, because the
                        // new DrawingVisual must carry them. The tag suffix and the name identify
                        // the element.
                        var originalTag = element.UiElement.GetValue(TagProperty);
                        var originalName = element.UiElement.GetValue(System.Windows.FrameworkElement.NameProperty);

                        if (isToRemoveFromVisuals)
                            scheduleControl.CanvasArea.RemoveVisual(element.UiElement);

                        Trip trip = (Trip)element.DomainData;
                        bool first = false;

                        double xPos = 0;
                        double yPos = 0;

                        List<PassingTime> passingTimes = GetOrderedActivePassingTimes(trip.PassingTimes);
                        int passingTimesCount = passingTimes.Count;

                        // points are the vertices to draw; a straight-line trip keeps only its
                        // first one. allPoints keeps every valid position so that GetPolyline can
                        // measure the whole trip for gradient colouring.
                        PointCollection points = new PointCollection();
                        PointCollection allPoints = new PointCollection();
                        for (int i = 0; i < passingTimesCount; i++)
                        {
                            PassingTime passingTime = passingTimes[i];
                            if (passingTime.IsActive)
                            {
                                Getxy(passingTime, out xPos, out yPos);
                                passingTime.X = xPos;
                                passingTime.Y = yPos;
                                if (xPos >= 0 && yPos >= 0)
                                {
                                    found = true;
                                    System.Windows.Point p = new Point(xPos, yPos);
                                    if (!trip.IsStraightLine || !first)
                                    {
                                        if (trip.IsStraightLine)
                                        {
                                            first = true;
                                        }
                                        points.Add(p);
                                    }

                                    allPoints.Add(p);
                                }
                            }
                        }

                        if (xPos >= 0 && yPos >= 0)
                            AddLastPointToTrip(trip, xPos, yPos, points, found);

                        DrawingVisual line = GetPolyline(trip, points, allPoints);

                        line.SetValue(TagProperty, originalTag);
                        line.SetValue(System.Windows.FrameworkElement.NameProperty, originalName);
                        scheduleControl.CanvasArea.AddVisual(line);
                        // The designer element now refers to the new visual. The old one is off
                        // the canvas only when isToRemoveFromVisuals was true.
                        element.UiElement = line;
                    }
                    break;
                case DesignerElementType.RoundTrip:
                    Trip trip2 = (Trip)element.DomainData;
                    // Round trips are redrawn only when the stored visual holds a GeometryDrawing
                    // with a PathGeometry. Other visuals are left unchanged.
                    if (element.UiElement is DrawingVisual)
                    {
                        var dv = (DrawingVisual)element.UiElement;
                        if (dv.Drawing != null)
                        {
                            foreach (var c in dv.Drawing.Children)
                            {
                                if (c is GeometryDrawing)
                                {
                                    var geoDrawing = (GeometryDrawing)c;
                                    if (geoDrawing.Geometry is PathGeometry)
                                    {
                                        var tag = (string)dv.GetValue(System.Windows.FrameworkElement.TagProperty);
                                        var name = (string)dv.GetValue(System.Windows.FrameworkElement.NameProperty);
                                        // Unlike the trip case, the old path is removed whatever
                                        // the value of isToRemoveFromVisuals.
                                        scheduleControl.CanvasArea.RemoveVisual(dv);
                                        
                                        var passingTimes = GetOrderedActivePassingTimes(trip2.PassingTimes);
                                        // The tag suffix after the first colon is the index of the
                                        // end passing time in the ordered active list. For
                                        // example, "x:3" selects passingTimes[3]. Text that does
                                        // not parse yields 0, so the path starts and ends at the
                                        // first passing time.
                                        int indexOfColon = tag.IndexOf(":") + 1;
                                        int transitionTime;
                                        int.TryParse(tag.Substring(indexOfColon), out transitionTime);
                                        double xPos, yPos;
                                        Getxy(passingTimes[0], out xPos, out yPos);
                                        double xPosEnd, yPosEnd;
                                        Getxy(passingTimes[transitionTime], out xPosEnd, out yPosEnd);
                                        int index = GetNodeIndex(passingTimes[0].NodeId);
                                        // The path uses the height of the start node's row, so its
                                        // shape scales with that level.
                                        double rowHeight = scheduleControl.gridLevelsPanel.RowDefinitions[index].Height.Value;
                                        var lineColor = GetPathLineColor(trip2);
                                        var visual = GetPath(xPos, xPosEnd, yPos, rowHeight, lineColor);
                                        visual.SetValue(TagProperty, tag);
                                        visual.SetValue(System.Windows.FrameworkElement.NameProperty, name);
                                        scheduleControl.CanvasArea.AddVisual(visual);
                                        element.UiElement = visual;
                                        // Leaves the loop over the drawing's children after the
                                        // first rebuild, so each round trip is redrawn once per
                                        // call.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case DesignerElementType.Terminus:
                    break;
            }
        }

        /// <summary>
        /// Clears the selection of every selected element whose key is not in _backupElementsKeys,
        /// so only backed-up elements stay selected.
        /// </summary>
        private void DeselectAllNotInBackupList()
        {
            foreach (DesignerElementVisualLayer element in scheduleControl.SelectedItems)
            {
                if (!_backupElementsKeys.Contains(element.Key))
                {
                    element.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Selection pass over UIElement-backed elements only; DrawingVisual trips are skipped.
        /// Pending position updates are applied first, with removal of old visuals. Trip-like
        /// elements keep their look. Selected passing-time thumbs and labels are shown unless their
        /// tag contains ForceHidden, and are brought to front. Unselected ones are hidden unless
        /// their tag contains ForceVisibility.
        /// </summary>
        internal void UpdateElementsSelectionVisuals()
        {
            UIElement uiElement;
            foreach (DesignerElementVisualLayer element in scheduleControl.DesignerElements)
            {
                if (element.UiElement is UIElement)
                {
                    if (element.IsNecessaryUpdatePosition)
                    {
                        UpdateElementPosition(element);
                        element.IsNecessaryUpdatePosition = false;
                    }

                    uiElement = (UIElement)element.UiElement;
                    if (element.IsSelected)
                    {
                        switch (element.DesignerElementType)
                        {
                            case DesignerElementType.Trip:
                            case DesignerElementType.TripConnector:
                            case DesignerElementType.RoundTrip:
                                break;
                            case DesignerElementType.PassingTime:
                            case DesignerElementType.PassingTimeLabel:
                                // The tag must be a string here; the cast fails for any element
                                // whose tag holds another type.
                                uiElement.Visibility = (((string)uiElement.GetValue(TagProperty)).Contains(ForceHidden))
                                                            ? Visibility.Collapsed
                                                            : Visibility.Visible;
                                scheduleControl.CanvasArea.BringToFront(uiElement);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        switch (element.DesignerElementType)
                        {
                            case DesignerElementType.Trip:
                            case DesignerElementType.TripConnector:
                            case DesignerElementType.RoundTrip:
                                break;
                            case DesignerElementType.PassingTime:
                            case DesignerElementType.PassingTimeLabel:
                                // The ForceVisibility flag in the tag keeps an unselected passing
                                // time or label visible.
                                uiElement.Visibility = (((string)uiElement.GetValue(TagProperty)).Contains(ForceVisibility))
                                                            ? Visibility.Visible
                                                            : Visibility.Collapsed;
                                break;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
