/*
 * Handles the trip-view ribbon: three mutually exclusive ways to colour trip lines (by driver
 * duty, vehicle duty or line), toggles for trip hour lines and level lines, and two filters that
 * narrow the visible trips and nodes by selected lines and by selected vehicle duties. The filter
 * menus are rebuilt from the document's network and schedule, and their checked items hold the
 * current selection. ApplyFilter reads both menus and intersects the line result with the
 * vehicle-duty result. It hands the trip and node ids to _glElements and keeps a snapshot of node
 * heights, so rows hidden by filtering can be restored once no filter is active. Colour changes
 * and filter clicks all finish by calling ApplyFilter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Controls.Ribbon;
using Dradetro.AddinFramework;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GraphicElementsDomainConverters;


namespace LanvoLor.GUI
{
    public partial class MainWindow
    {
        #region Commands
        /// <summary>
        /// Runs after the ribbon item has already changed its own check state. When the item is now
        /// checked, it becomes the active colour mode and the other two are unchecked. The new
        /// colour scheme is then pushed to the schedule container, trips are redrawn and the filter
        /// is reapplied with a trip refresh.
        /// </summary>
        private void ViewTab_Trips_LineColorDriverDutyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked)
            {
                // The wait cursor is set on both the window and the mouse override for the whole
                // recolour, and both are cleared at the end.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
                rmi_ViewTab_Trips_LineColorLines.IsChecked = false;

                scheduleContainer.TripsLineColors = TripsLineColorsConverter.Convert(TripsColors.DriverDuty);
                // RefreshTrips(false) redraws the trips with the new colours before ApplyFilter
                // recomputes which of them stay visible.
                _glElements.RefreshTrips(false);
                ApplyFilter(true);

                Mouse.OverrideCursor = Cursor = null;
            }
            else
            {
                // Reaching here means the click unchecked the active mode. Checking it again keeps
                // exactly one colour option selected, so the three items act like radio buttons.
                rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = true;
            }
        }
        /// <summary>
        /// Same flow as the driver-duty handler, for colouring by vehicle duty.
        /// </summary>
        private void ViewTab_Trips_LineColorVehicleDutyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked)
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = false;
                rmi_ViewTab_Trips_LineColorLines.IsChecked = false;

                scheduleContainer.TripsLineColors = TripsLineColorsConverter.Convert(TripsColors.VehicleDuty);
                _glElements.RefreshTrips(false);
                ApplyFilter(true);

                Mouse.OverrideCursor = Cursor = null;
            }
            else
            {
                rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = true;
            }
        }

        /// <summary>
        /// Same flow again, for colouring by line.
        /// </summary>
        private void ViewTab_Trips_LineColorLineCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineColorLines.IsChecked)
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
                rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = false;

                scheduleContainer.TripsLineColors = TripsLineColorsConverter.Convert(TripsColors.Lines);
                _glElements.RefreshTrips(false);
                ApplyFilter(true);

                Mouse.OverrideCursor = Cursor = null;
            }
            else
            {
                rmi_ViewTab_Trips_LineColorLines.IsChecked = true;
            }
        }

        /// <summary>
        /// Keyboard path: no click has toggled the item. An already active mode returns at once;
        /// otherwise all three check states are set explicitly before recolouring.
        /// </summary>
        internal void ViewTab_Trips_LineColorDriverDutyFunctionKeyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked)
                return;

            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = true;
            rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
            rmi_ViewTab_Trips_LineColorLines.IsChecked = false;

            scheduleContainer.TripsLineColors = TripsLineColorsConverter.Convert(TripsColors.DriverDuty);
            _glElements.RefreshTrips(false);
            ApplyFilter(true);

            Mouse.OverrideCursor = Cursor = null;
        }
        /// <summary>
        /// Keyboard counterpart for the vehicle-duty colour mode; same early return and explicit
        /// check states.
        /// </summary>
        internal void ViewTab_Trips_LineColorVehicleDutyFunctionKeyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked)
                return;

            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = true;
            rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = false;
            rmi_ViewTab_Trips_LineColorLines.IsChecked = false;

            scheduleContainer.TripsLineColors = TripsLineColorsConverter.Convert(TripsColors.VehicleDuty);
            _glElements.RefreshTrips(false);
            ApplyFilter(true);

            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Keyboard counterpart for the line colour mode.
        /// </summary>
        internal void ViewTab_Trips_LineColorLineFunctionKeyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineColorLines.IsChecked)
                return;

            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            rmi_ViewTab_Trips_LineColorLines.IsChecked = true;
            rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
            rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = false;

            scheduleContainer.TripsLineColors = TripsLineColorsConverter.Convert(TripsColors.Lines);
            _glElements.RefreshTrips(false);
            ApplyFilter(true);

            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Unchecks every item in the line filter menu, including All, but only when a line filter
        /// is marked active. IsFilteringLines itself is left as is; the caller's ApplyFilter then
        /// finds no checked lines and sets it to false.
        /// </summary>
        private void ClearTripsSplitFilterTripsByLine()
        {
            if (IsFilteringLines)
            {
                try
                {
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;

                    foreach (MenuItem mi in sbFilterTripsByLine.Items)
                    {
                        if (mi.IsChecked == true)
                            mi.IsChecked = false;
                    }

                    Mouse.OverrideCursor = Cursor = null;
                }
                catch (Exception ex)
                {
                    Cursor = null;
                    // Errors go to the shared error dialog instead of propagating out of the
                    // command handler.
                    GistErrors.GenericError(this, ex);
                }
            }
        }

        /// <summary>
        /// Vehicle-duty counterpart of ClearTripsSplitFilterTripsByLine. This one also clears
        /// IsFilteringVehicleDuties itself, and its try block covers the flag check too.
        /// </summary>
        private void ClearTripsSplitFilterTripsByVehicleDuty()
        {
            try
            {
                if (IsFilteringVehicleDuties)
                {
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;

                    foreach (MenuItem mi in sbFilterTripsByVehicleDuty.Items)
                    {
                        if (mi.IsChecked == true)
                            mi.IsChecked = false;
                    }

                    IsFilteringVehicleDuties = false;

                    Mouse.OverrideCursor = Cursor = null;
                }
            }
            catch (Exception ex)
            {
                Cursor = null;
                GistErrors.GenericError(this, ex);
            }
        }
        private void ViewTab_Trips_CbxShowHideTripsHoursLinesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the checkbox's nullable IsChecked straight through to the schedule container.
            scheduleContainer.ShowHideTripHoursLines(cbxShowHideTripsHoursLines.IsChecked);
        }

        private void ViewTab_Trips_CbxShowHideTripsLevelsLinesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.ShowHideTripLevelsLines(cbxShowHideTripsLevelsLines.IsChecked);
        }

        /// <summary>
        /// Clicking the main part of the split button clears the whole line filter, and ApplyFilter
        /// then returns to the unfiltered view unless vehicle duties are still selected.
        /// </summary>
        private void ViewTab_Trips_SplitFilterTripsByLineCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClearTripsSplitFilterTripsByLine();
            ApplyFilter(true);
        }

        private void ViewTab_Trips_SplitFilterTripsByVehicleDutyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClearTripsSplitFilterTripsByVehicleDuty();
            ApplyFilter(true);
        }
        #endregion Commands

        /// <summary>
        /// Rebuilds the line filter menu from the network while keeping the user's selection.
        /// Headers of checked items are collected first and the menu is cleared. Then an All item
        /// and one item per line, sorted by name, are created, and each is checked again if its
        /// header was in the saved list. A line no longer in the network simply drops out of the
        /// selection.
        /// </summary>
        internal void UpdateLineList()
        {
            try
            {
                List<string> lineNamesList = new List<string>();
                bool IsFiltering = false;
                foreach (RibbonMenuItem rmi in sbFilterTripsByLine.Items)
                {
                    if (rmi.IsChecked == true)
                    {
                        // These headers are already escaped, so they compare directly with the
                        // escaped headers built below.
                        lineNamesList.Add(rmi.Header.ToString());
                    }
                }
                sbFilterTripsByLine.Items.Clear();

                RibbonMenuItem rmiAll = new RibbonMenuItem()
                {
                    IsCheckable = true,
                    StaysOpenOnClick = true,
                    Width = 200
                };
                // The final value is false, so choosing an item closes the menu; the filter
                // handlers reopen the drop-down themselves.
                rmiAll.StaysOpenOnClick = false;
                rmiAll.Header = MyResources["MainWindow_RibbonMenuItemAll"].ToString();
                rmiAll.Command = GLCommands.LineFilterAllCommand;

                // All carries no CommandParameter, so restoring its check marks the menu as
                // filtering but adds no line to GetSelectFilteredLines.
                if (lineNamesList.Contains(rmiAll.Header.ToString()))
                {
                    rmiAll.IsChecked = true;
                    IsFiltering = true;
                }
                else
                {
                    rmiAll.IsChecked = false;
                }

                sbFilterTripsByLine.Items.Add(rmiAll);

                Network network = _glElements.GlWorld.GlDocument.Network;
                foreach (Line line in network.Lines.OrderBy(line => line.Name))
                {
                    RibbonMenuItem rmi = new RibbonMenuItem()
                    {
                        IsCheckable = true,
                        StaysOpenOnClick = true,
                        Width = 200
                    };

                    rmi.StaysOpenOnClick = false;
                    // WPF reads a single underscore in a header as an access-key marker, so
                    // doubling it shows the name literally. A line named A_1 gets header text A__1
                    // and is displayed as A_1.
                    rmi.Header = line.Name.Replace("_", "__");
                    if (lineNamesList.Contains(rmi.Header.ToString()))
                    {
                        rmi.IsChecked = true;
                        IsFiltering = true;
                    }
                    else
                    {
                        rmi.IsChecked = false;
                    }
                    // The Line object itself is the parameter, and GetSelectFilteredLines reads it
                    // back from here.
                    rmi.CommandParameter = line;
                    rmi.Command = GLCommands.LineFilterCommand;
                    sbFilterTripsByLine.Items.Add(rmi);
                }

                // Only the flags are updated here; the visible trips are not recomputed until
                // ApplyFilter runs.
                if (IsFiltering)
                {
                    IsFilteringLines = true;
                    _glElements.ScheduleContainer.TripsScheduleControl.IsFilteringTrips = true;
                }
                else
                {
                    IsFilteringLines = false;
                    _glElements.ScheduleContainer.TripsScheduleControl.IsFilteringTrips = false;
                }
            }
            catch (Exception ex)
            {
                Cursor = null;
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Checks every item including All, so every line in the menu becomes part of the filter.
        /// It then reopens the drop-down that the click closed.
        /// </summary>
        private void LineFilterAllExecuted(object target, ExecutedRoutedEventArgs e)
        {
            foreach (RibbonMenuItem rmi in sbFilterTripsByLine.Items)
            {
                rmi.IsChecked = true;
            }
            ApplyFilter(true);
            RibbonSplitButtonFilterTripsByLine.IsDropDownOpen = true;
        }

        /// <summary>
        /// Any single line click clears the All check, found by comparing headers with the
        /// localized All text. Items that All checked earlier stay checked. ApplyFilter then reruns
        /// and the drop-down is reopened.
        /// </summary>
        private void LineFilterExecuted(object target, ExecutedRoutedEventArgs e)
        {
            foreach (RibbonMenuItem rmi in sbFilterTripsByLine.Items)
            {
                if (rmi.Header.ToString() == MyResources["MainWindow_RibbonMenuItemAll"].ToString() && rmi.IsChecked)
                {
                    rmi.IsChecked = false;
                }
            }
            ApplyFilter(true);
            RibbonSplitButtonFilterTripsByLine.IsDropDownOpen = true;
        }


        /// <summary>
        /// Works out which trips and nodes the selected lines cover. Nodes come from every path
        /// node of every line path of each selected line. Trips whose Line matches a selected line
        /// are taken directly. A trip with no Line, but whose GetLineIds includes a selected line,
        /// is set aside and taken only if it shares a vehicle duty or driver duty with a trip
        /// already taken.
        /// </summary>
        private void GetSelectedFilteredLines(out List<int> tripsIds, out List<int> nodesIds)
        {
            tripsIds = new List<int>();
            nodesIds = new List<int>();
            List<Line> list = GetSelectFilteredLines();
            GlDocument doc = _glElements.GlWorld.GlDocument;
            ICollection<Trip> validTrips = doc.Schedule.Trips;
            List<Trip> tripsWithErrors = new List<Trip>();


            foreach (Line line in list)
            {
                foreach (LinePath lp in line.LinePathList)
                {
                    foreach (PathNode pn in lp.Path.PathNodes)
                    {
                        // Contains on a list keeps the ids unique, at a linear cost per check.
                        if (!nodesIds.Contains(pn.Node.Id))
                        {
                            nodesIds.Add(pn.Node.Id);
                        }
                    }
                }
            }

            foreach (Trip trip in validTrips)
            {
                if (trip.Line != null)
                {
                    foreach (Line line in list)
                    {
                        if (line.Id == trip.Line.Id)
                        {
                            tripsIds.Add(trip.Id);
                            break;
                        }
                    }
                }
                else
                {
                    // With no single Line, the trip's line ids decide whether it concerns the
                    // selection. A trip matching two selected lines is queued twice; this is
                    // harmless because its id is added at most once below.
                    List<int> lineIds = trip.GetLineIds();
                    foreach (Line line in list)
                    {
                        if (lineIds.Contains(line.Id))
                        {
                            tripsWithErrors.Add(trip);
                        }
                    }
                }
            }
            // The check reads tripsIds while it grows. A queued trip admitted earlier can
            // therefore bring in a later queued trip in the same duty, so the result can depend on
            // the order of the schedule's trips.
            foreach (Trip trip in tripsWithErrors)
            {
                bool isToAdd = false;
                // Example: trip 7 has no Line but shares a vehicle duty with trip 3, which was
                // already taken for a selected line. Trip 7 is then added, and the search stops at
                // that duty.
                foreach (VehicleDuty vd in trip.VehicleDutyList)
                {
                    foreach (Trip tripToCompare in vd.Trips)
                    {
                        if (tripsIds.Contains(tripToCompare.Id))
                        {
                            if (!tripsIds.Contains(trip.Id))
                            {
                                tripsIds.Add(trip.Id);
                            }
                            isToAdd = true;
                            break;
                        }
                    }
                    if (isToAdd == true)
                    {
                        break;
                    }
                }
                bool isToAdd2 = false;
                foreach (DriverDuty dd in trip.DriverDutyList)
                {

                    foreach (Trip tripToCompare in dd.Trips)
                    {
                        if (tripsIds.Contains(tripToCompare.Id))
                        {
                            if (!tripsIds.Contains(trip.Id))
                            {
                                tripsIds.Add(trip.Id);
                            }
                            isToAdd2 = true;
                            break;
                        }
                    }
                    if (isToAdd2 == true)
                    {
                        break;
                    }
                }
                // The used passing-time nodes of each queued trip are added whether or not the
                // trip itself was admitted.
                foreach (PassingTime pt in trip.PassingTimes)
                {
                    if ((pt.IsUsed == true) && (!nodesIds.Contains(pt.Node.Id)))
                    {
                        nodesIds.Add(pt.Node.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the Line objects of the checked menu items. All has no CommandParameter and is
        /// skipped, so checking only All gives an empty list, and ApplyFilter treats that as no
        /// line filter.
        /// </summary>
        public List<Line> GetSelectFilteredLines()
        {
            List<Line> list = new List<Line>();
            if (sbFilterTripsByLine.Items.Count > 0)
            {
                foreach (RibbonMenuItem rmi in sbFilterTripsByLine.Items)
                {
                    if ((rmi.IsChecked == true) && (rmi.CommandParameter != null))
                    {
                        list.Add((Line)rmi.CommandParameter);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Rebuilds the vehicle-duty menu from the schedule, sorted by name. Unlike the line menu,
        /// every item starts unchecked, so a rebuild drops any vehicle-duty selection. The filter
        /// flags are not touched here.
        /// </summary>
        public void UpdateVehicleDutyList()
        {
            try
            {
                sbFilterTripsByVehicleDuty.Items.Clear();

                RibbonMenuItem rmiAll = new RibbonMenuItem()
                {
                    IsCheckable = true,
                    StaysOpenOnClick = true,
                    Width = 200
                };
                rmiAll.StaysOpenOnClick = false;
                rmiAll.Header = MyResources["MainWindow_RibbonMenuItemAll"].ToString();
                rmiAll.Command = GLCommands.VehicleDutyFilterAllCommand;
                rmiAll.IsChecked = false;
                sbFilterTripsByVehicleDuty.Items.Add(rmiAll);

                Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;
                foreach (VehicleDuty vehicleDuty in
                    schedule.VehicleDuties.OrderBy(vd => vd.Name))
                {
                    RibbonMenuItem rmi = new RibbonMenuItem()
                    {
                        IsCheckable = true,
                        StaysOpenOnClick = true,
                        Width = 200
                    };

                    rmi.StaysOpenOnClick = false;
                    // Underscores are doubled for the same access-key reason as line names.
                    rmi.Header = vehicleDuty.Name.Replace("_", "__");
                    rmi.CommandParameter = vehicleDuty;
                    rmi.Command = GLCommands.VehicleDutyFilterCommand;
                    rmi.IsChecked = false;
                    sbFilterTripsByVehicleDuty.Items.Add(rmi);
                }
            }
            catch (Exception ex)
            {
                Cursor = null;
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Checks every vehicle-duty item including All, reapplies the filter and reopens the
        /// drop-down.
        /// </summary>
        private void VehicleDutyFilterAllExecuted(object target, ExecutedRoutedEventArgs e)
        {
            foreach (RibbonMenuItem rmi in sbFilterTripsByVehicleDuty.Items)
            {
                rmi.IsChecked = true;
            }
            ApplyFilter(true);
            RibbonSplitButtonSplitFilterTripsByVehicleDuty.IsDropDownOpen = true;
        }

        /// <summary>
        /// Any single duty click unchecks All, matched by its localized header, before the filter
        /// is reapplied.
        /// </summary>
        private void VehicleDutyFilterExecuted(object target, ExecutedRoutedEventArgs e)
        {
            foreach (RibbonMenuItem rmi in sbFilterTripsByVehicleDuty.Items)
            {
                if (rmi.Header.ToString() == MyResources["MainWindow_RibbonMenuItemAll"].ToString() && rmi.IsChecked)
                {
                    rmi.IsChecked = false;
                }
            }
            ApplyFilter(true);
            RibbonSplitButtonSplitFilterTripsByVehicleDuty.IsDropDownOpen = true;
        }

        /// <summary>
        /// Lists the trips and nodes of every work block of each selected vehicle duty. A null
        /// input list means no restriction; otherwise an id is kept only if the input also holds
        /// it, which intersects the result with the line filter. Example: input trips {1, 2} and a
        /// duty holding trips 2 and 3 give {2}.
        /// </summary>
        private void GetSelectedFilteredVehicleDuties(
            List<int> inputTripsIds, out List<int> outputTripsIds,
            List<int> inputNodesIds, out List<int> outputNodesIds)
        {
            outputTripsIds = new List<int>();
            outputNodesIds = new List<int>();
            List<VehicleDuty> list = GetSelectFilteredVehicleDuties();

            foreach (VehicleDuty vehicleDuty in list)
            {
                foreach (WorkBlock wb in vehicleDuty.WorkBlocks)
                {
                    foreach (Trip trip in wb.Trips)
                    {
                        int tripId = trip.Id;
                        if (!outputTripsIds.Contains(tripId))
                        {
                            if (inputTripsIds == null || inputTripsIds.Contains(tripId))
                            {
                                outputTripsIds.Add(tripId);
                            }
                        }
                        // Nodes are gathered from every trip in the duty, including trips dropped
                        // by the input trip filter, and IsUsed is not checked here.
                        foreach (PassingTime pt in trip.PassingTimes)
                        {
                            int nodeId = pt.Node.Id;
                            if (!outputNodesIds.Contains(nodeId))
                            {
                                if (inputNodesIds == null || inputNodesIds.Contains(nodeId))
                                {
                                    outputNodesIds.Add(nodeId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as GetSelectFilteredLines but returns the VehicleDuty parameters; All is skipped.
        /// </summary>
        private List<VehicleDuty> GetSelectFilteredVehicleDuties()
        {
            List<VehicleDuty> list = new List<VehicleDuty>();
            if (sbFilterTripsByVehicleDuty.Items.Count > 0)
            {
                foreach (RibbonMenuItem rmi in sbFilterTripsByVehicleDuty.Items)
                {
                    if ((rmi.IsChecked == true) && (rmi.CommandParameter != null))
                    {
                        list.Add((VehicleDuty)rmi.CommandParameter);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Runs the line filter first, then narrows the result with the vehicle-duty filter. The
        /// final trip and node ids are stored on _glElements, where null means show everything.
        /// Every kept node is given a row height in the schedule container. When neither filter is
        /// active, the saved heights are restored and the trips are redrawn. isToRefreshTrips
        /// controls only the closing visibility update.
        /// </summary>
        internal void ApplyFilter(bool isToRefreshTrips)
        {
            try
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                // Counts checked lines that carry a Line parameter; All on its own counts as zero.
                int numberOfLines = GetSelectFilteredLines().Count;
                if (numberOfLines > 0)
                {
                    IsFilteringLines = true;
                    List<int> tripsIds;
                    List<int> nodesIds;
                    GetSelectedFilteredLines(out tripsIds, out nodesIds);
                    // Heights of all levels are snapshotted once, on the first filtering call, and
                    // kept until filtering ends; later calls reuse the same snapshot.
                    if (TripsNodesHeights == null)
                    {
                        TripsNodesHeights = new OrderedDictionary();
                        OrderedDictionary orderedDict = scheduleContainer.TripsScheduleControl.GetLevelsHeight();
                        foreach (object key in orderedDict.Keys)
                        {
                            TripsNodesHeights.Add(key, orderedDict[key]);
                        }
                    }
                    foreach (int nodeId in nodesIds)
                    {
                        // The cast to object makes this a lookup by key, since an
                        // OrderedDictionary also has an int indexer that reads by position. A node
                        // missing from the container gets its height back from the snapshot.
                        if (scheduleContainer.TripsNodesHeights[(object)nodeId] == null)
                        {
                            scheduleContainer.TripsNodesHeights.Add(nodeId, TripsNodesHeights[(object)nodeId]);
                        }
                    }
                    // The line result is stored now so the vehicle-duty step below can intersect
                    // with it.
                    _glElements.TripsIds = tripsIds;
                    _glElements.NodesIds = nodesIds;
                }
                else if (numberOfLines == 0)
                {
                    _glElements.TripsIds = null;
                    _glElements.NodesIds = null;
                    IsFilteringLines = false;
                }
                int numberOfVds = GetSelectFilteredVehicleDuties().Count;
                if (numberOfVds > 0)
                {
                    IsFilteringVehicleDuties = true;
                    List<int> tripsIds;
                    List<int> nodesIds;
                    // With both filters active, the duty result is limited to the line result;
                    // otherwise the duties alone decide.
                    if (IsFilteringLines)
                    {
                        GetSelectedFilteredVehicleDuties(
                            _glElements.TripsIds, out tripsIds,
                            _glElements.NodesIds, out nodesIds);
                    }
                    else
                    {
                        GetSelectedFilteredVehicleDuties(
                            null, out tripsIds,
                            null, out nodesIds);
                    }
                    if (TripsNodesHeights == null)
                    {
                        TripsNodesHeights = new OrderedDictionary();
                        OrderedDictionary orderedDict = scheduleContainer.TripsScheduleControl.GetLevelsHeight();
                        foreach (object key in orderedDict.Keys)
                        {
                            TripsNodesHeights.Add(key, orderedDict[key]);
                        }
                    }
                    foreach (int nodeId in nodesIds)
                    {
                        if (scheduleContainer.TripsNodesHeights[(object)nodeId] == null)
                        {
                            scheduleContainer.TripsNodesHeights.Add(nodeId, TripsNodesHeights[(object)nodeId]);
                        }
                    }
                    _glElements.TripsIds = tripsIds;
                    _glElements.NodesIds = nodesIds;
                }
                else if (numberOfVds == 0)
                {
                    // Without a duty filter, the ids from the line step stay in place; they are
                    // cleared only when there is no line filter either.
                    if (numberOfLines == 0)
                    {
                        _glElements.TripsIds = null;
                        _glElements.NodesIds = null;
                    }
                    IsFilteringVehicleDuties = false;
                }
                // With neither filter active, every snapshotted node height the container lacks is
                // put back and the trips control is redrawn. The snapshot is then dropped, so the
                // next filter takes a fresh one.
                if (!IsFilteringVehicleDuties && !IsFilteringLines)
                {
                    if (TripsNodesHeights != null)
                    {
                        foreach (object key in TripsNodesHeights.Keys)
                        {
                            if (!scheduleContainer.TripsNodesHeights.Contains(key))
                            {
                                scheduleContainer.AddNodeHeight((int)key);
                            }
                        }
                        Mouse.OverrideCursor = Cursor = Cursors.Wait;
                        _glElements.RefreshTripsControl(true, gridDetailsStatusBar);
                        Mouse.OverrideCursor = Cursor = null;
                    }
                    TripsNodesHeights = null;
                    _glElements.TripsIds = null;
                    _glElements.NodesIds = null;
                    if (_glElements.ScheduleContainer != null)
                    {
                        _glElements.ScheduleContainer.TripsScheduleControl.IsFilteringTrips = false;
                    }
                }
                else
                {
                    _glElements.ScheduleContainer.TripsScheduleControl.IsFilteringTrips = true;
                }
                // Every call in this file passes true, so trip visibility is always updated after
                // these filter changes.
                if (isToRefreshTrips)
                {
                    _glElements.UpdateTripsVisibility(true);
                }
                Mouse.OverrideCursor = Cursor = null;
            }
            catch (Exception ex)
            {
                Cursor = null;
                GistErrors.GenericError(this, ex);
            }
        }
    }
}
