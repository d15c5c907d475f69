/*
 * Manages two display features of the trips schedule visual layer. The first switches trip lines
 * between the full path through every active passing time and a straight segment from the first to
 * the last stop. The second colours each trip with a horizontal gradient that marks the parts
 * covered by its work blocks. Both work on DesignerElementVisualLayer entries, grouped by name in
 * scheduleControl.GroupDesignerElements, whose DomainData holds the Trip or PassingTime model
 * object. Smaller helpers build the style tooltip, swap the colour scheme dictionary, and convert
 * between coordinates and times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Dradetro.GraphicElements.Controls.Trips.Model;

namespace Dradetro.GraphicElements.Controls.Trips
{
/// <summary>
/// Interaction logic for TripsScheduleControlVisualLayer.xaml
/// </summary>
  public partial class TripsScheduleControlVisualLayer : UserControl, IComponentConnector
  {
    #region Delegates

    /// <summary>
    /// Callback signatures for the control: trips, nodes and information points are passed as
    /// integer ids, times and shifts as integers, and actions on several trips take a list of trip
    /// ids.
    /// </summary>
    public delegate void CreatePeriodicTripsDelegate(List<int> tripsIds);
    public delegate void ElementDeselectAllDelegate();
    public delegate void ElementSelectedDelegate();
    public delegate void EmptyTripCreatedDelegate(List<NodeIdTime> tripPassingTimeList);
    public delegate void InformationPointCreateDelegate(int nodeId, int time);
    public delegate void InformationPointDeleteDelegate(int nodeId, int informationPointId);
    public delegate void InformationPointDoubleClickDelegate(int nodeId, int informationPointId);
    public delegate void InformationPointDragCompletedDelegate(int nodeId, int informationPointId, int time);
    public delegate void NodeNameDeleteDelegate(int callingNodeId);
    public delegate void NodeNameDoubleClickDelegate(int nodeId);
    public delegate void NodeNameEditDelegate(int callingNodeId);
    public delegate void NodeNameHideDelegate(int nodeId);
    public delegate void NodeNameMovedDelegate(int oldIndex, int newIndex, int nodeId);
    public delegate void NodeNameShowHiddenDelegate(int callingNodeId);
    public delegate void NormalTripCreatedDelegate(List<NodeIdTime> tripPassingTimeList);
    public delegate void PassingTimeDragCompletedDelegate(int time, int passingTimeId, int tripId);
    public delegate void PassingTimeDragDeltaDelegate(string dislocationText);
    public delegate void ScrollViewerHoursChangedEventDelegate(object sender, ScrollChangedEventArgs e);
    public delegate void SelectTripsDelegate(List<int> tripsIds, int selectOption);
    public delegate void SortNodesAutomaticDelegate();
    public delegate void TripCopyDelegate(List<int> tripsIds);
    public delegate void TripCutDelegate(List<int> tripsIds);
    public delegate void TripDeleteDelegate(List<int> tripsIds);
    public delegate void TripDoubleClickDelegate(int tripId);
    public delegate void TripDragCompletedDelegate(int dislocation, int tripId);
    public delegate void TripEditDelegate(int tripsId, bool isReadOnly);
    public delegate void TripPasteDelegate(int time);
    public delegate void TripsDragCompletedDelegate(int dislocation, List<int> tripsIds);
    public delegate void TripsListDelegate();

    #endregion // Delegates

    /// <summary>
    /// Switches every trip in the groups touched by elementsList between a straight line
    /// (updateStraight true) and its full path, and hides or shows passing-time markers and labels
    /// to match. The full element list of each group is read from
    /// scheduleControl.GroupDesignerElements, so every group name must be a key there. Trips are
    /// edited during the scan, same-node trips are redrawn after it, and endpoint markers are
    /// re-linked last; selection visuals are refreshed once at the end.
    /// </summary>
    private void UpdateLineStyle(IEnumerable<DesignerElementVisualLayer> elementsList, bool updateStraight)
    {
      // Group names already handled, so a group is processed once even when several of its
      // elements are in the input.
      List<string> updatedGroups = new List<string>();
      List<DesignerElementVisualLayer> changesPassingTimes;
      List<DesignerElementVisualLayer> updatedTrips = elementsList.ToList();
      foreach (DesignerElementVisualLayer element in updatedTrips)
      {
        string groupName = element.GroupName;
        if (!updatedGroups.Contains(groupName))
        {
          // Reset for each group, so the endpoint search below only sees this group's markers and
          // labels.
          changesPassingTimes = new List<DesignerElementVisualLayer>();
          updatedGroups.Add(groupName);
          List<DesignerElementVisualLayer> designerElements = scheduleControl.GroupDesignerElements[groupName];
          List<Dradetro.GraphicElements.Controls.Trips.Model.Trip> changesTrips = new List<Model.Trip>();
          foreach (DesignerElementVisualLayer designerElement in designerElements)
          {
            switch (designerElement.DesignerElementType)
            {
              case DesignerElementType.RoundTrip:
              case DesignerElementType.Trip:
                {
                  Model.Trip trip = (Model.Trip)designerElement.DomainData;
                  // Ordered active passing times: the first and last decide the same-node case
                  // below, and the list is reused to rebuild the full path.
                  List<PassingTime> passingTimes = GetOrderedActivePassingTimes(trip.PassingTimes);
                  // A trip whose first and last active stops are the same node only has its flag
                  // set here; it is redrawn through UpdateTrip after the loop rather than by
                  // editing points in place. A trip with no active passing times takes the other
                  // branch.
                  if (passingTimes.Count > 0 && passingTimes[0].NodeId == passingTimes[passingTimes.Count - 1].NodeId)
                  {
                    // A straight line trip
                    Model.Trip linhaRetaIdaVolta = (Model.Trip)designerElement.DomainData;
                    linhaRetaIdaVolta.IsStraightLine = updateStraight;
                    changesTrips.Add(linhaRetaIdaVolta);
                  }
                  else
                  {
                    // Not a straight line trip but updating to a straight line trip
                    if (updateStraight && !trip.IsStraightLine)
                    {
                      // A Polyline is reduced to two points, the first and last active stops, each
                      // skipped when the trip has none.
                      if (designerElement.UiElement is Polyline)
                      {
                        Polyline polyline = (Polyline)designerElement.UiElement;
                        polyline.Points.Clear();
                        trip.IsStraightLine = true;
                        PassingTime firstPassingTime = trip.GetFirstActivePassingTime();
                        if (firstPassingTime != null)
                        {
                          AddPassingTimeToPolyline(polyline, firstPassingTime);
                        }
                        PassingTime lastPassingTime = trip.GetLastActivePassingTime();
                        if (lastPassingTime != null)
                        {
                          AddPassingTimeToPolyline(polyline, lastPassingTime);
                        }
                      }
                      else if (designerElement.UiElement is DrawingVisual)
                      {
                        trip.IsStraightLine = true;
                        UpdateElementPosition(designerElement);
                      }
                    }
                      // Not a straight line trip but updating to a normal trip
                    else if (!updateStraight && trip.IsStraightLine)
                    {
                      // Restoring the full path rebuilds the points from every active passing time
                      // in order, converted by Getxy; stops at 07:00, 07:20 and 07:45 give three
                      // points in that order.
                      if (designerElement.UiElement is Polyline)
                      {
                        Polyline polyline = (Polyline)designerElement.UiElement;
                        polyline.Points.Clear();
                        trip.IsStraightLine = false;
                        passingTimes = GetOrderedActivePassingTimes(passingTimes);
                        foreach (PassingTime pt in passingTimes)
                        {
                          if (pt.IsActive)
                          {
                            double x;
                            double y;
                            Getxy(pt.Hour, pt.Min, pt.NodeId, out x, out y);
                            polyline.Points.Add(new Point(x, y));
                          }
                        }
                      }
                      else if (designerElement.UiElement is DrawingVisual)
                      {
                        trip.IsStraightLine = false;
                        UpdateElementPosition(designerElement);
                      }
                    }
                  }
                  break;
                }
              case DesignerElementType.PassingTime:
                // When switching to straight, active markers are only collected here; which ones
                // stay visible is decided after the whole group has been scanned.
                if (updateStraight)
                {
                  if (((PassingTime)designerElement.DomainData).IsActive)
                  {
                    changesPassingTimes.Add(designerElement);
                  }
                }
                else
                {
                  // Clearing the Tag undoes ForceHidden, and the visual neighbour links go back to
                  // the real previous and next passing times, undoing the shortcut made between
                  // the endpoints.
                  designerElement.UiElement.SetValue(TagProperty, String.Empty);
                  PassingTime passingTime = (PassingTime)designerElement.DomainData;
                  passingTime.VisualPreviousPassingTime = passingTime.PreviousPassingTime;
                  passingTime.VisualNextPassingTime = passingTime.NextPassingTime;
                }
                break;
              case DesignerElementType.PassingTimeLabel:
                if (updateStraight)
                {
                  if (((PassingTime)designerElement.DomainData).IsActive)
                  {
                    changesPassingTimes.Add(designerElement);
                  }
                }
                else
                {
                  // Labels carry no neighbour links, so only their Tag is cleared.
                  designerElement.UiElement.SetValue(TagProperty, String.Empty);
                }
                break;
            }
          }
          // Same-node trips are redrawn only after the scan, once every element of the group has
          // been visited.
          foreach (Model.Trip trip in changesTrips)
          {
            UpdateTrip(trip, true);
          }
          if (updateStraight)
          {
            // Markers and labels are sorted by Hour, then Min, so 07:50 comes before 08:05. All of
            // them are hidden with ForceHidden, and then only the earliest and latest marker and
            // label are shown again.
            if (changesPassingTimes.Count > 0)
            {
              // Make visual updates to trip´s line visual presentation
              changesPassingTimes = changesPassingTimes.OrderBy(pt => ((PassingTime)pt.DomainData).Hour).ThenBy(pt => ((PassingTime)pt.DomainData).Min).ToList();
              foreach (DesignerElementVisualLayer de in changesPassingTimes)
              {
                de.UiElement.SetValue(TagProperty, ForceHidden);
              }
              // Markers and labels are told apart only by UI element type: a Thumb is a marker and
              // a TextBlock is a label. Find takes the earliest of each and FindLast the latest.
              DesignerElementVisualLayer startTimeMarker = changesPassingTimes.Find(de => de.UiElement is Thumb);
              DesignerElementVisualLayer startTimeVisualLabel = changesPassingTimes.Find(de => de.UiElement is TextBlock);
              PassingTime startPt = (PassingTime)startTimeMarker.DomainData;
              DesignerElementVisualLayer endTimeMarker = changesPassingTimes.FindLast(de => de.UiElement is Thumb);
              DesignerElementVisualLayer endTimeVisualLabel = changesPassingTimes.FindLast(de => de.UiElement is TextBlock);
              PassingTime endPt = (PassingTime)endTimeMarker.DomainData;
              // The two endpoints become each other's visual neighbours, so the straight segment
              // joins them directly, past the hidden stops between them.
              startPt.VisualNextPassingTime = endPt;
              endPt.VisualPreviousPassingTime = startPt;
              startTimeMarker.UiElement.SetValue(TagProperty, String.Empty);
              startTimeVisualLabel.UiElement.SetValue(TagProperty, String.Empty);
              endTimeMarker.UiElement.SetValue(TagProperty, String.Empty);
              endTimeVisualLabel.UiElement.SetValue(TagProperty, String.Empty);
            }
          }
        }
      }
      // Runs once after all groups, so the selection highlighting matches the redrawn lines.
      UpdateElementsSelectionVisuals();
    }

    /// <summary>
    /// Converts the passing time's hour, minute and node to canvas coordinates with Getxy and
    /// appends the point, so point order follows call order.
    /// </summary>
    private void AddPassingTimeToPolyline(Polyline polyline, PassingTime passingTime)
    {
      double x;
      double y;
      Getxy(passingTime.Hour, passingTime.Min, passingTime.NodeId, out x, out y);
      polyline.Points.Add(new Point(x, y));
    }

    /// <summary>
    /// Builds a horizontal gradient in which each work block's share of the trip is painted in the
    /// block's colour and the rest is black, stores it in DriverDutyColor and returns it. Offsets
    /// are fractions of the trip's width on the grid, with times turned into x by
    /// scheduleControl.GetX. With no work block times, the result is null.
    /// </summary>
    private Brush SetTripColor(Model.Trip trip)
    {
      // Cleared first, so the first work block builds a fresh brush instead of splicing into one
      // left from an earlier call.
      trip.DriverDutyColor = null;
      foreach (WorkBlockTime workBlockTime in trip.WorkBlocksTimes)
      {
        Color workBlockColor = workBlockTime.Color;
        double gradientStartCoord = -1;
        double gradientEndCoord = -1;
        double gridstartTime;
        double gridEndTime;
        double workBlockStartTime;
        double workBlockEndTime;
        scheduleControl.GetX(trip.StartTime, out gridstartTime);
        scheduleControl.GetX(trip.EndTime, out gridEndTime);
        scheduleControl.GetX(workBlockTime.StartTime, out workBlockStartTime);
        scheduleControl.GetX(workBlockTime.EndTime, out workBlockEndTime);
        // The block is clipped to the trip, so a block that starts before the trip or ends after
        // it is cut at the trip's edges.
        if (gridstartTime > workBlockStartTime)
        {
          workBlockStartTime = gridstartTime;
        }
        if (gridEndTime < workBlockEndTime)
        {
          workBlockEndTime = gridEndTime;
        }
        // For example, a trip from x 100 to 300 with a block from 150 to 250 gives offsets 0.25
        // and 0.75. With zero or negative width, both offsets stay -1.
        double tripDuration = gridEndTime - gridstartTime;
        if (tripDuration > 0)
        {
          gradientStartCoord = (Math.Abs(workBlockStartTime - gridstartTime) / tripDuration);
          gradientEndCoord = (Math.Abs(workBlockEndTime - gridstartTime) / tripDuration);
        }
        // StartPoint and EndPoint share the same y, so the colour changes only along x, as time
        // runs left to right.
        LinearGradientBrush gradientBrush = new LinearGradientBrush { StartPoint = new Point(0, 1), EndPoint = new Point(1, 1) };
        GradientStopCollection gradientStop = new GradientStopCollection();
        // The first block gets black up to its start, its own colour over its span, and black
        // after; the leading or trailing black is skipped when the block touches the trip's start
        // or end. Paired stops at the same offset give hard edges instead of blends. With 0.25 and
        // 0.75 the stops are Black 0, Black 0.25, colour 0.25, colour 0.75, Black 0.75 and Black
        // 1.
        if (trip.DriverDutyColor == null)
        {
          if (gradientStartCoord > 0)
          {
            gradientStop.Add(new GradientStop(Colors.Black, 0));
            gradientStop.Add(new GradientStop(Colors.Black, gradientStartCoord));
          }
          gradientStop.Add(new GradientStop(workBlockColor, gradientStartCoord));
          gradientStop.Add(new GradientStop(workBlockColor, gradientEndCoord));
          if (gradientEndCoord < 1)
          {
            gradientStop.Add(new GradientStop(Colors.Black, gradientEndCoord));
            gradientStop.Add(new GradientStop(Colors.Black, 1));
          }
          gradientBrush.GradientStops = gradientStop;
          trip.DriverDutyColor = gradientBrush;
        }
        else
        {
          // Later blocks are spliced into the existing brush: the first stop whose offset is past
          // the new start, and the stop before it, are removed and replaced.
          LinearGradientBrush workBlocksBrush = (LinearGradientBrush)trip.DriverDutyColor;          
          for (int i = 0; i < workBlocksBrush.GradientStops.Count; i++)
          {
            GradientStop stop = workBlocksBrush.GradientStops[i];
            double offset = stop.Offset;
            // For example, take stops Black 0, Black 0.25, C1 0.25, C1 0.75, Black 0.75, Black 1
            // and a new block from 0.8 to 0.9 in C2. The first offset past 0.8 is Black 1 at index
            // 5, so it and Black 0.75 are removed. Then Black 0.75, Black 0.8, C2 0.8, C2 0.9,
            // Black 0.9 and Black 1 are inserted from index 4.
            if (offset > gradientStartCoord)
            {
              var previousGradientOffCoord = workBlocksBrush.GradientStops[i - 1].Offset;
              var previousGradientOffColor = workBlocksBrush.GradientStops[i - 1].Color;
              var nextGradientOffCoord = workBlocksBrush.GradientStops[i].Offset;
              var nextGradientOffColor = workBlocksBrush.GradientStops[i].Color;              
              workBlocksBrush.GradientStops.RemoveAt(i);
              workBlocksBrush.GradientStops.RemoveAt(i - 1);
              var newInsertIndex = i - 1;
              //insert current + 2 gradients
              //previous node offset color
              //previous color offset from previous node offset to gradientStart
              //production offset from gradientStart to end of workblockTime
              //next node offset color 
              if (gradientStartCoord - previousGradientOffCoord > 0)
              {
                // Only when the block starts after the removed earlier stop is that stop's colour
                // kept, from its offset up to the block's start.
                GradientStop newStop = new GradientStop(previousGradientOffColor, previousGradientOffCoord);
                workBlocksBrush.GradientStops.Insert(newInsertIndex++, newStop);
                newStop = new GradientStop(previousGradientOffColor, gradientStartCoord);
                workBlocksBrush.GradientStops.Insert(newInsertIndex++, newStop);
              }
              GradientStop workBlockStop = new GradientStop(workBlockColor, gradientStartCoord);
              workBlocksBrush.GradientStops.Insert(newInsertIndex++, workBlockStop);
              workBlockStop = new GradientStop(workBlockColor, gradientEndCoord);
              workBlocksBrush.GradientStops.Insert(newInsertIndex++, workBlockStop);
              // Likewise, the colour of the removed later stop resumes from the block's end up to
              // that stop's offset, only if there is room.
              if (nextGradientOffCoord - gradientEndCoord > 0)
              {
                GradientStop nextStop = new GradientStop(nextGradientOffColor, gradientEndCoord);
                workBlocksBrush.GradientStops.Insert(newInsertIndex++, nextStop);
                nextStop = new GradientStop(nextGradientOffColor, nextGradientOffCoord);
                workBlocksBrush.GradientStops.Insert(newInsertIndex, nextStop);
              }
              
              // One splice is made per block, and the break also stops the loop from walking the
              // list it has just changed.
              break;
            }
          }
          trip.DriverDutyColor= workBlocksBrush;
        }
      }
      return trip.DriverDutyColor;
    }

    /// <summary>
    /// Maps an x coordinate to an integer time by handing it to scheduleControl.
    /// </summary>
    public int GetIntTime(double x)
    {
      return scheduleControl.GetIntTime(x);
    }

    /// <summary>
    /// Ends the trip currently being drawn by calling EndDrawingNormalTrip with true.
    /// </summary>
    public void CancelDrawingTrip()
    {
      EndDrawingNormalTrip(true);
    }

    /// <summary>
    /// Returns only the sign prefix of a time shift: 5 gives "+", -3 gives "-", and 0 gives an
    /// empty string, so no sign is shown.
    /// </summary>
    private string GetSignal(int dislocationIntTime)
    {
      string signal = String.Empty;
      if (dislocationIntTime > 0)
      {
        signal = "+";
      }
      else if (dislocationIntTime < 0)
      {
        signal = "-";
      }
      return signal;
    }

    /// <summary>
    /// Builds the tooltip from localized resource strings. The style part is Normal or Segmented,
    /// chosen by TripsLineStyleNormal, and the colour part follows TripsLineColors.
    /// TripsColors.None leaves the colour part empty, and any unlisted value throws
    /// ArgumentOutOfRangeException. The text reads style label, style, "; ", colour label, colour.
    /// </summary>
    private void SetTripsLabelLineStyleAndColor()
    {
      string tripStyle = TripsLineStyleNormal ? Resources["ContextMenu_LabelTripStyle_Normal"].ToString() : Resources["ContextMenu_LabelTripStyle_Segmented"].ToString();
      string tripColor = String.Empty;
      switch (TripsLineColors)
      {
          
        case TripsColors.None:
          break;
        case TripsColors.DriverDuty:
          tripColor = Resources["ControlTypeToolTip_DriverDuties"].ToString();
          break;
        case TripsColors.VehicleDuty:
          tripColor = Resources["ControlTypeToolTip_VehicleDuties"].ToString();
          break;
        case TripsColors.Lines:
          tripColor = Resources["ContextMenu_LabelTripColor_Lines"].ToString();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      string tooltip = string.Format("{0}{1}; {2}{3}", Resources["ContextMenu_LabelTripStyle"], tripStyle, Resources["ContextMenu_LabelTripColor"], tripColor);
      scheduleControl.LabelControlTypeTooltip = tooltip;
    }

    /// <summary>
    /// Depends on how this control's resources are laid out: the second merged dictionary is the
    /// theme, and its first merged dictionary is the colour scheme. Setting Source reloads that
    /// dictionary from the URI for colorScheme.
    /// </summary>
    internal void SetResource(string colorScheme)
    {
      ResourceDictionary theme = Resources.MergedDictionaries[1];
      ResourceDictionary colorSchemeDictionary = theme.MergedDictionaries[0];
      colorSchemeDictionary.Source = ColorSchemeUtils.GetURIForColorScheme(colorScheme);
      scheduleControl.SetResource(colorScheme);
      // Sets each Label's Foreground to the brush now in the reloaded dictionary, because a brush
      // assigned as a plain value does not follow dictionary changes by itself.
      foreach (var child in scheduleControl.gridLevelsPanel.Children)
      {
        if (child is Label)
        {
          ((Label)child).Foreground = (SolidColorBrush)Resources["TripsLabelForegroundBrush"];
        }
      }
      // Forces a layout pass, so the control is measured and arranged with the new resources
      // before returning.
      UpdateLayout();
    }

    /// <summary>
    /// Empties the _nodesLabels collection and resets nothing else.
    /// </summary>
    public void ResetNodesLabels()
    {
      _nodesLabels.Clear();
    }
  }
}
