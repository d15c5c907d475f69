/*
 * Handles the main window's View-tab and parameter commands: zooming and fitting the trips,
 * vehicle-duty and driver-duty schedule views, toggling display options, reordering rows, and
 * opening parameter dialogs. Row order and row heights are kept in ordered dictionaries on
 * scheduleContainer, keyed by node or duty id. The reorder handlers rebuild that dictionary in the
 * new order, assign it back, and then ask _glElements to refresh the matching control. Zoom
 * handlers change one or more controls and then call MainWindowClass.UpdateZoomButtonsState,
 * naming the view the command came from. The parameter commands show modal dialogs and, when a
 * dialog returns true, refresh the schedule state that depends on the new values.
 */
namespace LanvoLor.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;
    using Microsoft.Windows.Controls;
    using Microsoft.Windows.Controls.Ribbon;
    using Dradetro.FieldValues.Gui;
    using LanvoLor.BusinessLogic.Generic;
    using LanvoLor.BusinessLogic.Network.SortNodes;
    using LanvoLor.GUI.Forms;
    using LanvoLor.GUI.Forms.DynamicParameters;
    using LanvoLor.GUI.Forms.GlobalParameters;
    using Forms = System.Windows.Forms;

    using LanvoLor.BusinessLogic.Validation;
    using LanvoLor.Domain.Network;
    using LanvoLor.Domain.Schedule;
    using Dradetro.GraphicElements.Controls;
    using Dradetro.GraphicElements.Controls.Duties;
    using Dradetro.GraphicElements.Controls.Trips;
    using Dradetro.WPF.UI.Controls;
    using Dradetro.FieldValues.Changes;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        private void ViewTab_Trips_CbxShowHideTripsInformationPointsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The nullable IsChecked value is passed on as it is, whereas the duty handlers below
            // unwrap it or compare it with true.
            scheduleContainer.TripsScheduleControl.ShowHideInformationPoints(cbxShowHideTripsInformationPoints.IsChecked);
        }

        /// <summary>
        /// Levels zoom scales the rows of the trips control alone, unlike the time zoom below,
        /// which moves all three controls together.
        /// </summary>
        private void ViewTripsLevelsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.TripsScheduleControl.IncreaseLevelsZoom();

            // Passing Trips tells the button-state update which view issued the zoom.
            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.Trips);
        }

        private void ViewTripsLevelsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.TripsScheduleControl.DecreaseLevelsZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.Trips);
        }

        /// <summary>
        /// The time zoom is applied to the trips, vehicle-duty and driver-duty controls in the same
        /// call, so their time scales change in step.
        /// </summary>
        private void ViewTripsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.TripsScheduleControl.IncreaseZoom();
            scheduleContainer.VehicleDutyScheduleControl.IncreaseZoom();
            scheduleContainer.DriverDutyScheduleControl.IncreaseZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.Trips);
        }

        private void ViewTripsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.TripsScheduleControl.DecreaseZoom();
            scheduleContainer.VehicleDutyScheduleControl.DecreaseZoom();
            scheduleContainer.DriverDutyScheduleControl.DecreaseZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.Trips);
        }

        /// <summary>
        /// Builds a new row order from NodesAutomaticSort and keeps each row's current height.
        /// While lines or vehicle duties are filtered, the sort is limited to _glElements.TripsIds.
        /// Example: current heights {5:20, 3:30, 8:25} and sort order [8, 3, 9] give {8:25, 3:30,
        /// 5:20}. Node 9 is skipped because it has no height yet. Node 5 is kept after the sorted
        /// nodes in its old relative order, so no displayed row is lost.
        /// </summary>
        private void ViewTripsLevelsAutoSort_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The wait cursor is set both globally and on the window, and both are reset to null
            // at the end.
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            NodesAutomaticSort nodesAutomaticSort;

            if (IsFilteringLines || IsFilteringVehicleDuties)
                nodesAutomaticSort = new NodesAutomaticSort(_glElements.GlWorld.GlDocument.Schedule.Trips, _glElements.TripsIds);
            else
                nodesAutomaticSort = new NodesAutomaticSort(_glElements.GlWorld.GlDocument.Schedule.Trips);

            var nodesOrder = nodesAutomaticSort.Nodes;

            var currentNodesHeights = scheduleContainer.TripsNodesHeights;
            var auxNodesHeights = new OrderedDictionary();

            foreach (var node in nodesOrder)
            {
                // OrderedDictionary.Add throws ArgumentException on a duplicate key, so a node id
                // that appears twice in the sort result is added only once.
                if (currentNodesHeights.Contains(node.NodeId) && !auxNodesHeights.Contains(node.NodeId))
                    auxNodesHeights.Add(node.NodeId, currentNodesHeights[node.NodeId]);
            }

            // This second pass appends rows that the sort did not return, in their previous order.
            // The foreach casts each key to int, so the dictionary must be keyed by int ids.
            foreach (int key in currentNodesHeights.Keys)
            {
                if (!auxNodesHeights.Contains(key))
                    auxNodesHeights.Add(key, currentNodesHeights[key]);
            }

            // The rebuilt dictionary replaces the container's one before the refresh, so the
            // refresh reads the new order.
            scheduleContainer.TripsNodesHeights = auxNodesHeights;

            _glElements.RefreshTripsControl(true, gridDetailsStatusBar);

            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Opens the manual row-order dialog for trips nodes. Its list comes from
        /// GetFVOrderForNodes, and its labels, style and icon come from window resources.
        /// ShowIsVisible is false. When the dialog returns true, UpdateTripsList applies the order.
        /// Any exception, including one thrown while applying the order, goes to
        /// GistErrors.GenericError.
        /// </summary>
        private void ViewTripsLevelsSortCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var fvOrderWindow = new FVOrderWindow(GetFVOrderForNodes())
                                        {
                                            ElementTypeName = MyResources["node_LblDataType"].ToString(),
                                            Style = (Style) MyResources["StyleWindow"],
                                            Icon = (System.Windows.Media.ImageSource) MyResources["Image_GISTLightIcon32"],
                                            Title = MyResources["fvOrder_TitleWindow"].ToString(),
                                            Owner = Window.GetWindow(this),
                                            ShowIsVisible = false
                                        };

                // Both handlers are attached before ShowDialog. ShowDialog blocks until the window
                // closes, so handlers attached afterwards would never see the load or the close.
                fvOrderWindow.OnWindowLoaded += fvOrderWindowTripsLevelsSort_OnWindowLoaded;
                fvOrderWindow.OnWindowClosing += fvOrderWindowTripsLevelsSort_OnWindowClosing;

                bool? dialogResult = fvOrderWindow.ShowDialog();

                // Only an explicit true result applies the new order. A false or null result
                // leaves the rows as they were.
                if (dialogResult == true && dialogResult != null)
                {
                    UpdateTripsList(fvOrderWindow.ElementsToOrder);
                }
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        /// <summary>
        /// Restores the grid and window layout stored under the key "TripsLevelsSort". The sender
        /// is cast to Window, so the event must come from the dialog itself.
        /// </summary>
        private void fvOrderWindowTripsLevelsSort_OnWindowLoaded(object sender, DataGrid dataGrid)
        {
            GLWindowDefinitions.ApplyGLWindowDefinitions("TripsLevelsSort", ((Window)sender), dataGrid);
        }

        /// <summary>
        /// Stores the layout under the same "TripsLevelsSort" key that the load handler reads, so
        /// the next opening reproduces it.
        /// </summary>
        private void fvOrderWindowTripsLevelsSort_OnWindowClosing(object sender, DataGrid dataGrid)
        {
            GLWindowDefinitions.UpdateGLWindowDefinitions("TripsLevelsSort", ((Window)sender), dataGrid);
        }

        /// <summary>
        /// Rebuilds the trips row dictionary from the dialog's order. Only elements flagged
        /// IsVisible are kept; each keeps its current height or gets the control's
        /// RowDefaultHeight. Example: elements [id 4 visible, id 7 visible, id 2 not visible],
        /// current {4:30} and default 20 give {4:30, 7:20}, and node 2 is removed from the view.
        /// </summary>
        private void UpdateTripsList(ObservableCollection<FVOrder> elements)
        {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            var currentNodesHeights = scheduleContainer.TripsNodesHeights;
            double defaultHeight = scheduleContainer.TripsScheduleControl.RowDefaultHeight;
            var auxNodesHeights = new OrderedDictionary();

            foreach (FVOrder fvOrder in elements)
            {
                // Every element is assumed to wrap a Node. Any other type throws
                // InvalidCastException, which the calling command's catch reports.
                var node = (Node)fvOrder.Element;
                int id = node.Id;
                // The Contains check keeps a node listed twice from making Add throw on a
                // duplicate key.
                if (fvOrder.IsVisible && !auxNodesHeights.Contains(id))
                {
                    if (currentNodesHeights.Contains(id))
                        auxNodesHeights.Add(id, currentNodesHeights[id]);
                    else
                        auxNodesHeights.Add(id, defaultHeight);
                }
            }

            scheduleContainer.TripsNodesHeights = auxNodesHeights;

            _glElements.RefreshTripsControl(true, gridDetailsStatusBar);

            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Lists the nodes currently shown in the trips control first, in their on-screen order,
        /// matched by id to the network's Node objects. Each of these carries a visibility flag
        /// that is true when the node already has a height entry. All other network nodes are then
        /// appended with the two-argument constructor, so the dialog offers the whole network with
        /// the displayed rows on top.
        /// </summary>
        private ObservableCollection<FVOrder> GetFVOrderForNodes()
        {
            var fvOrders = new List<FVOrder>();
            var currentNodesHeights = scheduleContainer.TripsNodesHeights;

            foreach (var auxNode in scheduleContainer.TripsScheduleControl.TripsList.Nodes)
            {
                foreach (var node in _glElements.GlWorld.GlDocument.Network.Nodes)
                {
                    if (node.Id == auxNode.Id)
                        fvOrders.Add(new FVOrder(node, "Name", currentNodesHeights.Contains(node.Id)));
                }
            }

            foreach (var node in _glElements.GlWorld.GlDocument.Network.Nodes)
            {
                bool contains = false;

                // This is a linear scan per network node, so building the list costs time
                // proportional to the square of the node count.
                foreach (FVOrder fvOrder in fvOrders)
                {
                    if (((Node) fvOrder.Element).Id == node.Id)
                        contains = true;
                }

                if (!contains)
                    fvOrders.Add(new FVOrder(node, "Name"));
            }

            return new ObservableCollection<FVOrder>(fvOrders);
        }

        private void ViewTripsFitHeightCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindowClass.ViewTripsFitHeightCommand_Executed(this, scheduleContainer);
        }

        /// <summary>
        /// Best fit also needs _glElements and runs inside a try block, with failures reported
        /// through GistErrors. The fit-height variants call straight through.
        /// </summary>
        private void ViewTripsFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MainWindowClass.ViewTripsFitBestCommand_Executed(this, scheduleContainer, _glElements);
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        private void ViewVehicleDutiesFitHeightCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindowClass.ViewVehicleDutiesFitHeightCommand_Executed(this, scheduleContainer);
        }

        private void ViewVehicleDutiesFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MainWindowClass.ViewVehicleDutiesFitBestCommand_Executed(this, scheduleContainer, _glElements);
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        private void ViewDriverDutiesFitHeightCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindowClass.ViewDriverDutiesFitHeightCommand_Executed(this, scheduleContainer);
        }

        private void ViewDriverDutiesFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MainWindowClass.ViewDriverDutiesFitBestCommand_Executed(this, scheduleContainer, _glElements);
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        /// <summary>
        /// These general fit commands are internal so other code in the assembly can invoke them.
        /// They pass only the container.
        /// </summary>
        internal void ViewFitWidthCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindowClass.ViewFitWidthCommand_Executed(this, scheduleContainer);
        }

        internal void ViewFitBestCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindowClass.ViewFitBestCommand_Executed(this, scheduleContainer);
        }

        internal void ViewFitLastVerticallyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindowClass.ViewFitLastVerticallyCommand_Executed(this, scheduleContainer);
        }

        /// <summary>
        /// Same dialog flow as the trips sort, for vehicle duties. No load or close handlers are
        /// attached, so no window layout is restored or stored for this dialog.
        /// </summary>
        private void ViewVehicleDutiesLevelsSort_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var fvOrderWindow = new FVOrderWindow(GetFVOrderForVehicleDuties())
                                        {
                                            ElementTypeName = MyResources["vehicleDuty_LblDataType"].ToString(),
                                            ShowIsVisible = false,
                                            Style = (Style)MyResources["StyleWindow"],
                                            Icon = (System.Windows.Media.ImageSource)MyResources["Image_GISTLightIcon32"],
                                            Title = MyResources["fvOrder_TitleWindow"].ToString(),
                                            Owner = Window.GetWindow(this)
                                        };

                bool? dialogResult = fvOrderWindow.ShowDialog();

                if (dialogResult == true && dialogResult != null)
                {
                    UpdateVehicleDutyScheduleControlDuties(fvOrderWindow.ElementsToOrder);
                }
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        /// <summary>
        /// Rebuilds the vehicle-duty row dictionary in the dialog's order. There is no IsVisible
        /// filter, so every listed duty stays and only duplicates are skipped. Example: order [12,
        /// 9] with current {9:40, 12:35} gives {12:35, 9:40}. A duty missing from the current
        /// heights gets RowDefaultHeight.
        /// </summary>
        private void UpdateVehicleDutyScheduleControlDuties(ObservableCollection<FVOrder> elements)
        {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            var currentNodesHeights = scheduleContainer.VehicleDutiesLevelsHeights;
            double defaultHeight = scheduleContainer.VehicleDutyScheduleControl.RowDefaultHeight;
            var auxNodesHeights = new OrderedDictionary();

            foreach (FVOrder fvOrder in elements)
            {
                // Each element must wrap a VehicleDuty, or the cast throws and the calling
                // command's catch reports it.
                var vehicleDuty = (VehicleDuty)fvOrder.Element;
                int id = vehicleDuty.Id;
                if (!auxNodesHeights.Contains(id))
                {
                    if (currentNodesHeights.Contains(id))
                        auxNodesHeights.Add(id, currentNodesHeights[id]);
                    else
                        auxNodesHeights.Add(id, defaultHeight);
                }
            }

            scheduleContainer.VehicleDutiesLevelsHeights = auxNodesHeights;

            _glElements.RefreshVehicleDuties(true);

            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Offers only the duties the control currently shows, in their displayed order, matched by
        /// id against the schedule's VehicleDuties. Duties that are not shown cannot be added
        /// through this dialog.
        /// </summary>
        private ObservableCollection<FVOrder> GetFVOrderForVehicleDuties()
        {
            var fvOrders = new List<FVOrder>();

            foreach (var auxVehicleDuty in scheduleContainer.VehicleDutyScheduleControl.Duties)
            {
                foreach (var vehicleDuty in _glElements.GlWorld.GlDocument.Schedule.VehicleDuties)
                {
                    if (vehicleDuty.Id == auxVehicleDuty.Id)
                        fvOrders.Add(new FVOrder(vehicleDuty, "Name"));
                }
            }

            return new ObservableCollection<FVOrder>(fvOrders);
        }

        private void ViewVehicleDutiesLevelsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the vehicle-duty rows are scaled. The button state is then re-evaluated for
            // VehicleDuties.
            scheduleContainer.VehicleDutyScheduleControl.IncreaseLevelsZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.VehicleDuties);
        }

        private void ViewVehicleDutiesLevelsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.VehicleDutyScheduleControl.DecreaseLevelsZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.VehicleDuties);
        }

        /// <summary>
        /// Time zoom from the vehicle-duty tab also moves the driver-duty and trips controls.
        /// </summary>
        private void ViewVehicleDutiesZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.VehicleDutyScheduleControl.IncreaseZoom();
            scheduleContainer.DriverDutyScheduleControl.IncreaseZoom();
            scheduleContainer.TripsScheduleControl.IncreaseZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.VehicleDuties);
        }

        private void ViewVehicleDutiesZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.VehicleDutyScheduleControl.DecreaseZoom();
            scheduleContainer.DriverDutyScheduleControl.DecreaseZoom();
            scheduleContainer.TripsScheduleControl.DecreaseZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.VehicleDuties);
        }

        private void ViewTab_VehicleDuties_CbxShowHideHoursLinesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // IsChecked.Value requires a non-null state, which a two-state checkbox keeps.
            scheduleContainer.ShowHideVehicleDutyHoursLines(cbxShowHideVehicleDutiesHoursLines.IsChecked.Value);
        }

        private void ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Comparing with true makes an indeterminate state count as hidden.
            scheduleContainer.ShowHideVehicleDutyWorkBlockEdges(cbxShowHideVehicleDutiesWorkBlockEdges.IsChecked == true);
        }

        /// <summary>
        /// The function-key path flips the checkbox itself and then runs the normal handler, so the
        /// container follows the new state. An unchecked or null state becomes checked.
        /// </summary>
        internal void ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (cbxShowHideVehicleDutiesWorkBlockEdges.IsChecked == true)
                cbxShowHideVehicleDutiesWorkBlockEdges.IsChecked = false;
            else
                cbxShowHideVehicleDutiesWorkBlockEdges.IsChecked = true;

            ViewTab_VehicleDuties_CbxShowHideWorkBlockEdgesCommand_Executed(sender, e);
        }

        /// <summary>
        /// Mirrors the vehicle-duty sort for driver duties, with the same resources and no stored
        /// window layout.
        /// </summary>
        private void ViewDriverDutiesLevelsSort_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var fvOrderWindow = new FVOrderWindow(GetFVOrderForDriverDuties())
                                        {
                                            ElementTypeName = MyResources["driverDuty_LblDataType"].ToString(),
                                            ShowIsVisible = false,
                                            Style = (Style)MyResources["StyleWindow"],
                                            Icon = (System.Windows.Media.ImageSource)MyResources["Image_GISTLightIcon32"],
                                            Title = MyResources["fvOrder_TitleWindow"].ToString(),
                                            Owner = Window.GetWindow(this)
                                        };

                bool? dialogResult = fvOrderWindow.ShowDialog();

                if (dialogResult == true && dialogResult != null)
                {
                    UpdateDriverDutyScheduleControlDuties(fvOrderWindow.ElementsToOrder);
                }
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        /// <summary>
        /// Same rebuild as for vehicle duties, against DriverDutiesLevelsHeights. Every listed duty
        /// keeps its height or gets the driver control's RowDefaultHeight, and the result is
        /// followed by a driver-duty refresh.
        /// </summary>
        private void UpdateDriverDutyScheduleControlDuties(ObservableCollection<FVOrder> elements)
        {
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            var currentNodesHeights = scheduleContainer.DriverDutiesLevelsHeights;
            double defaultHeight = scheduleContainer.DriverDutyScheduleControl.RowDefaultHeight;
            var auxNodesHeights = new OrderedDictionary();

            foreach (FVOrder fvOrder in elements)
            {
                // Each element must wrap a DriverDuty, or the cast throws into the calling
                // command's catch.
                var driverDuty = (DriverDuty)fvOrder.Element;
                int id = driverDuty.Id;
                if (!auxNodesHeights.Contains(id))
                {
                    if (currentNodesHeights.Contains(id))
                        auxNodesHeights.Add(id, currentNodesHeights[id]);
                    else
                        auxNodesHeights.Add(id, defaultHeight);
                }
            }

            scheduleContainer.DriverDutiesLevelsHeights = auxNodesHeights;

            _glElements.RefreshDriverDuties(true);

            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Offers only the driver duties displayed by the control, in displayed order, matched by
        /// id to the schedule's DriverDuties.
        /// </summary>
        private ObservableCollection<FVOrder> GetFVOrderForDriverDuties()
        {
            var fvOrders = new List<FVOrder>();

            foreach (var auxDriverDuty in scheduleContainer.DriverDutyScheduleControl.Duties)
            {
                foreach (var driverDuty in _glElements.GlWorld.GlDocument.Schedule.DriverDuties)
                {
                    if (driverDuty.Id == auxDriverDuty.Id)
                        fvOrders.Add(new FVOrder(driverDuty, "Name"));
                }
            }

            return new ObservableCollection<FVOrder>(fvOrders);
        }

        /// <summary>
        /// The driver-duty tab's time zoom changes all three controls, then evaluates the buttons
        /// for DriverDuties.
        /// </summary>
        private void ViewDriverDutiesZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.VehicleDutyScheduleControl.IncreaseZoom();
            scheduleContainer.DriverDutyScheduleControl.IncreaseZoom();
            scheduleContainer.TripsScheduleControl.IncreaseZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.DriverDuties);
        }

        private void ViewDriverDutiesZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.DriverDutyScheduleControl.DecreaseZoom();
            scheduleContainer.VehicleDutyScheduleControl.DecreaseZoom();
            scheduleContainer.TripsScheduleControl.DecreaseZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.DriverDuties);
        }

        /// <summary>
        /// Row-level zoom here affects only the driver-duty control.
        /// </summary>
        private void ViewDriverDutiesLevelsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.DriverDutyScheduleControl.IncreaseLevelsZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.DriverDuties);
        }

        private void ViewDriverDutiesLevelsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.DriverDutyScheduleControl.DecreaseLevelsZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.DriverDuties);
        }

        private void ViewTab_DriverDuties_CbxShowHideHoursLinesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Like the vehicle-duty handler, this relies on the checkbox having a non-null state.
            scheduleContainer.ShowHideDriverDutyHoursLines(cbxShowHideDriverDutiesHoursLines.IsChecked.Value);
        }

        private void ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.ShowHideDriverDutyWorkBlockEdges(cbxShowHideDriverDutiesWorkBlockEdges.IsChecked.Value);
        }

        /// <summary>
        /// Flips the driver-duty work-block-edge checkbox, treating null as unchecked, and then
        /// applies it through the regular handler.
        /// </summary>
        internal void ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesFunctionKeyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (cbxShowHideDriverDutiesWorkBlockEdges.IsChecked == true)
                cbxShowHideDriverDutiesWorkBlockEdges.IsChecked = false;
            else
                cbxShowHideDriverDutiesWorkBlockEdges.IsChecked = true;

            ViewTab_DriverDuties_CbxShowHideWorkBlockEdgesCommand_Executed(sender, e);
        }

        /// <summary>
        /// Shows the dynamic-parameters dialog built on _glElements. Only a true result triggers
        /// RefreshDuties(true), which runs under the wait cursor.
        /// </summary>
        private void DynamicParametersCommandExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                var formDynamicParameters = new DynamicParametersWindow(_glElements) { Owner = Window.GetWindow(this) };
                bool? dialogResult = formDynamicParameters.ShowDialog();

                if (dialogResult == true && dialogResult != null)
                {
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;
                    _glElements.RefreshDuties(true);
                    Mouse.OverrideCursor = Cursor = null;
                }
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        /// <summary>
        /// Shows the global-parameters dialog after applying the stored "globalParameters" layout.
        /// On a true result, the hour scale is rebuilt only when the document's NumberHours differs
        /// from the container's. The overlap time is then copied into
        /// DutiesValidationEngine.Overlap. Every driver duty's IsValidated flag is cleared before
        /// RefreshAll, since the overlap value feeds duty validation.
        /// </summary>
        private void GlobalParametersCommandExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                var windowGlobalParameters = new GlobalParametersWindow(_glElements, _glElements.GLGlobalParameters)
                                                 {
                                                     Owner = Window.GetWindow(this),
                                                     IsFirstLevelWindow = true
                                                 };

                GLWindowDefinitions.ApplyGLWindowDefinition("globalParameters", windowGlobalParameters);

                bool? dialogResult = windowGlobalParameters.ShowDialog();

                if (dialogResult == true && dialogResult != null)
                {
                    // The hour count is read from the document's graphic settings and compared
                    // with the value the container currently displays. Example: 24 against 24
                    // skips RefreshHours; 26 against 24 rebuilds the hours.
                    int numberHoursTmp = _glElements.GlWorld.GlDocument.Graphic.NumberHours.Value;
                    if (scheduleContainer.NumberHours != numberHoursTmp)
                    {
                        Mouse.OverrideCursor = Cursor = Cursors.Wait;
                        scheduleContainer.RefreshHours(numberHoursTmp);
                        Mouse.OverrideCursor = Cursor = null;
                    }

                    //global parameters -> overlap driver duties
                    DutiesValidationEngine.Overlap = _glElements.GLGlobalParameters.OverlapTime.Value;

                    Mouse.OverrideCursor = Cursor = Cursors.Wait;
                    // Clearing IsValidated on every driver duty, not just the changed ones, means
                    // the refresh treats all of them as not yet validated under the new overlap.
                    foreach(var driverDuty in _glElements.GlWorld.GlDocument.Schedule.DriverDuties)
                    {
                        driverDuty.IsValidated = false;
                    }

                    _glElements.RefreshAll(true, gridDetailsStatusBar);
                    Mouse.OverrideCursor = Cursor = null;
                }
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }

        /// <summary>
        /// Shows the parameter-metrics dialog with its stored "dynamicParameterMetrics" layout.
        /// Nothing in the schedule views is refreshed after it closes, whatever the result. Only
        /// the cursors are reset to null, and errors are reported through GistErrors.
        /// </summary>
        private void ParametersMetricsCommandExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                var windowParameterMetrics = new ParameterMetricsWindow(_glElements) { Owner = Window.GetWindow(this) };
                GLWindowDefinitions.ApplyGLWindowDefinition("dynamicParameterMetrics", windowParameterMetrics);

                // ReSharper disable once RedundantAssignment
                bool result;

                bool? dialogResult = windowParameterMetrics.ShowDialog();

                if (dialogResult == true && dialogResult != null)
                    result = true;
                else
                    result = false;

                Mouse.OverrideCursor = Cursor = null;
            }
            catch (Exception ex)
            { GistErrors.GenericError(this, ex); }
        }
    }
}
