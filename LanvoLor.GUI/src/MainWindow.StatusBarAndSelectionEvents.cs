/*
 * Keeps the main window's status-bar detail grid, view buttons and zoom buttons in step with what
 * the user does in the schedule. Selection handlers for trips and work blocks read the selected
 * ids from scheduleContainer and look the elements up in the document's Schedule. They then
 * rebuild gridDetailsStatusBar by calling ClearGridDetailsStatus before
 * CreateLablesForGridetailsStatus. SetButtonView and OnScheduleControlSizeChanged share
 * _resizeCount so that a view button stays highlighted through the size-change notifications that
 * follow a layout change. The duty validation helpers either show errors or confirm and refresh
 * the duties, and the undo/redo handler chooses which parts of the interface to refresh from the
 * keys of the changed elements.
 */
using System.Linq;
namespace LanvoLor.GUI {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows;
    using System.Collections.Specialized;
    using System.Collections;
    using LanvoLor.BusinessLogic.Validation;
    using LanvoLor.Domain.Schedule;
    using LanvoLor.GUI.Forms;
    using LanvoLor.Domain;
    using LanvoLor.BusinessLogic.Generic;
    using Dradetro.FieldValues.Changes;
    using Dradetro.GraphicElements.Controls;
    using Dradetro.GraphicElements.Controls.Duties;
    using Dradetro.WPF.UI.Converters;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow {
        #region Other Events
        /// <summary>
        /// Runs when the empty-trip insert button is toggled. It makes the three insert modes
        /// mutually exclusive: it unchecks the trip and information-point buttons and leaves only
        /// IsDrawingEmptyTrip on the trips control following this button's state.
        /// </summary>
        private void DisableOtherButtonsInsertingEmptyTrip() {
            var isInsertingEmptyTrip = btnInsertNewEmptyTrip.IsChecked.Value;
            btnInsertNewTrip.IsChecked = false;
            btnInsertNewInformationPoint.IsChecked = false;
            scheduleContainer.TripsScheduleControl.IsDrawingEmptyTrip = isInsertingEmptyTrip;
            scheduleContainer.TripsScheduleControl.IsDrawingTrip = false;
            scheduleContainer.TripsScheduleControl.IsInsertingInformationPoint = false;
            // A normal trip being drawn is ended whether the button was checked or unchecked, so
            // switching straight from trip drawing to empty-trip drawing leaves no half-drawn trip
            // behind.
            scheduleContainer.TripsScheduleControl.EndDrawingNormalTrip(false);
            // While an empty trip is drawn, ZoomDisabled also makes MouseWheelRotatedDelegate
            // ignore Ctrl+wheel, and the zoom buttons are disabled. Unchecking restores the
            // buttons through UpdateZoomButtonsState and ends the empty trip in progress.
            if (isInsertingEmptyTrip) {
                ZoomDisabled = true;
                MainWindowClass.disableZoomButtonsStatus(this, scheduleContainer, ScheduleControlTypes.Trips);
            } else {
                ZoomDisabled = false;
                MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.Trips);
                scheduleContainer.TripsScheduleControl.EndDrawingEmptyTrip(false);
            }
        }

        /// <summary>
        /// Counterpart for the normal trip button, with the same mutual exclusion. Here
        /// EndDrawingNormalTrip runs only when the button is unchecked, and no EndDrawingEmptyTrip
        /// call is made.
        /// </summary>
        private void DisableOtherButtonsInsertingTrip() {
            var isInsertingTrip = btnInsertNewTrip.IsChecked.Value;
            btnInsertNewEmptyTrip.IsChecked = false;
            btnInsertNewInformationPoint.IsChecked = false;
            scheduleContainer.TripsScheduleControl.IsDrawingTrip = isInsertingTrip;
            scheduleContainer.TripsScheduleControl.IsDrawingEmptyTrip = false;
            scheduleContainer.TripsScheduleControl.IsInsertingInformationPoint = false;

            // Zoom stays locked for as long as a trip is being drawn, as in the empty-trip case.
            if (isInsertingTrip)
            {
                ZoomDisabled = true;
                MainWindowClass.disableZoomButtonsStatus(this, scheduleContainer, ScheduleControlTypes.Trips);
            }
            else
            {
                ZoomDisabled = false;
                MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.Trips);
                scheduleContainer.TripsScheduleControl.EndDrawingNormalTrip(false);
            }
        }
        #endregion

        #region VehicleDuties Events
        /// <summary>
        /// Deselecting every vehicle-duty work block leaves nothing to describe, so the status bar
        /// details are emptied unless a progress bar holds the bar.
        /// </summary>
        private void ScheduleContainerVehicleDutyDeselectAllWorkBlocks() {
            ClearGridDetailsStatus();
        }

        /// <summary>
        /// Passes the per-level heights straight to the vehicle-duty schedule control, which
        /// interprets the dictionary's contents.
        /// </summary>
        private void SetVehicleDutiesLevelsHeight(OrderedDictionary glDocumentInfoVehicleDutiesHeights) {
            scheduleContainer.VehicleDutyScheduleControl.SetLevelsVisuals(glDocumentInfoVehicleDutiesHeights);
        }

        /// <summary>
        /// Gate used after validation. A non-empty errors string means failure: the message is
        /// shown with the offending fields and false is returned before anything is confirmed.
        /// </summary>
        private bool VehicleDutyWorkBlocksActionOrShowErrors(VehicleDuty vehicleDuty, List<string> fieldsWithErrors, string errors, bool confirmChanges) {
            if (!errors.Equals(string.Empty)) {
                ShowWorkBlockHasErrors(errors, fieldsWithErrors);
                return false;
            }

            if(confirmChanges) {
                // The wait cursor is set on both the window and Mouse.OverrideCursor so it shows
                // over every control while the world confirms its changes and the duties are
                // redrawn. Both are cleared afterwards.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                _glElements.GlWorld.ConfirmChanges();
                _glElements.RefreshDuties(true);
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            return true;
        }
        
        /// <summary>
        /// Validates one vehicle duty. If confirmChanges is true and validation succeeds, it also
        /// commits and refreshes. It returns true when no error text was produced.
        /// </summary>
        internal bool VehicleDutyValidationEngine(VehicleDuty vehicleDuty, bool confirmChanges) {
            List<FieldError> validationErrors = DutiesValidationEngine.GetVehicleDutyValidation(vehicleDuty, null);
            List<string> fieldsWithErrors = new List<string>();
            string errors = string.Empty;
            // GetMessageErrors fills both the field list and the combined message through ref
            // parameters. When the validator returns no errors, both stay empty and the duty
            // passes.
            if (validationErrors.Count > 0) {
                MessageErrors.GetMessageErrors(MyResources, validationErrors, ref fieldsWithErrors, ref errors);
            }

            return VehicleDutyWorkBlocksActionOrShowErrors(vehicleDuty, fieldsWithErrors, errors, confirmChanges);
        }
        #endregion

        #region DriverDuty Events
        /// <summary>
        /// Same as the vehicle-duty case: clearing all driver-duty selections empties the status
        /// bar details.
        /// </summary>
        private void ScheduleContainerDriverDutyDeselectAllWorkBlocks() {
            ClearGridDetailsStatus();
        }

        /// <summary>
        /// Mirror of SetVehicleDutiesLevelsHeight for the driver-duty schedule control.
        /// </summary>
        private void SetDriverDutiesLevelsHeight(OrderedDictionary glDocumentInfoLevelsDutiesHeights) {
            scheduleContainer.DriverDutyScheduleControl.SetLevelsVisuals(glDocumentInfoLevelsDutiesHeights);
        }

        /// <summary>
        /// Driver-duty version of the validation gate. It takes no duty, only the field list and
        /// error text built by DriverDutyValidationEngine.
        /// </summary>
        private bool DriverDutyWorkBlocksActionOrShowErrors(List<string> fieldsWithErrors, string errors, bool confirmChanges) {
            if (!errors.Equals(string.Empty)) {
                ShowWorkBlockHasErrors(errors, fieldsWithErrors);
                return false;
            }

            if (confirmChanges) {
                // ConfirmChanges runs before RefreshDuties, so the redraw follows whatever the
                // world has just confirmed.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                _glElements.GlWorld.ConfirmChanges();
                _glElements.RefreshDuties(true);
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            return true;
        }

        /// <summary>
        /// Same flow as VehicleDutyValidationEngine, but using the driver-duty rules of
        /// DutiesValidationEngine. In both engines the second argument is passed as null.
        /// </summary>
        internal bool DriverDutyValidationEngine(DriverDuty driverDuty, bool confirmChanges) {
            List<FieldError> validationErrors = DutiesValidationEngine.GetDriverDutyValidation(driverDuty, null);
            List<string> fieldsWithErrors = new List<string>();
            string errors = string.Empty;
            if (validationErrors.Count > 0) {
                MessageErrors.GetMessageErrors(MyResources, validationErrors, ref fieldsWithErrors, ref errors);
            }
            return DriverDutyWorkBlocksActionOrShowErrors(fieldsWithErrors, errors, confirmChanges);
        }
        #endregion

        #region Plugins
        /// <summary>
        /// Creates the add-in manager with this window's resources and loads the plugins. Any
        /// exception is reported through GistErrors with no owner window instead of escaping.
        /// </summary>
        private void InitializePlugins() {
            try {
                _glAddinManager = new GLAdinManager(this) {
                    Resources = MyResources
                };
                // If construction throws, _glAddinManager keeps its previous value, and
                // ShutdownPlugins checks it for null before use.
                _glAddinManager.InitializePlugins();
            } catch (Exception exc) {
                GistErrors.GenericError(null, exc);
            }
        }

        /// <summary>
        /// Shuts the plugins down only if a manager exists. Failures are reported with this window
        /// as the owner.
        /// </summary>
        private void ShutdownPlugins() {
            try {
                if (_glAddinManager != null)
                    _glAddinManager.ShutdownPlugins();
            } catch (Exception exc) {
                GistErrors.GenericError(this, exc);
            }
        }

        /// <summary>
        /// Needs InitializePlugins to have created _glAddinManager first. It hands the report and
        /// automated-generation ribbon tabs to the manager for the add-in controls.
        /// </summary>
        private void CreateAddinUI() {
            _glAddinManager.CreateAddinUI(RibbonReportTab, RibbonAutomatedGenerationTab);
        }
        #endregion

        #region GridDetailsStatus
        /// <summary>
        /// Works out which view button matches the current layout and highlights it. A button is
        /// chosen only when exactly its set of schedule controls is expanded and each visible
        /// control's height, rounded to two decimals, equals controlSum.
        /// </summary>
        private void SetButtonView() {
            var tripsVisible = scheduleContainer.IsTripsControlExpanded;
            var vehicleDutyVisible = scheduleContainer.IsVehicleDutyControlExpanded;
            var driverDutyVisible = scheduleContainer.IsDriverDutyControlExpanded;
            // controlSum is GetHeight for the current visibility, with arguments in the order
            // driver duties, vehicle duties, trips. Rounding both sides to two decimals keeps tiny
            // floating-point differences from blocking a match.
            var controlSum = Math.Round(scheduleContainer.GetHeight(driverDutyVisible,vehicleDutyVisible,tripsVisible), 2);

            if (driverDutyVisible && (!vehicleDutyVisible && (!tripsVisible && Math.Round(scheduleContainer.DriverDutyControlHeight, 2) == controlSum))) {
                // _resizeCount is set to the number of visible controls (1, 2 or 3), and
                // OnScheduleControlSizeChanged absorbs that many size notifications before it
                // clears the highlight. If no branch matches, neither the count nor the highlight
                // changes; this includes the case where no control is visible.
                _resizeCount = 1;
                SetButtonsBackground(btnDriverDutiesView);
            }  
            if((!driverDutyVisible) && vehicleDutyVisible && !tripsVisible && Math.Round(scheduleContainer.VehicleDutyControlHeight, 2) == controlSum) {
                    _resizeCount = 1;
                    SetButtonsBackground(btnVehicleDutiesView);

            }
            if((!driverDutyVisible && !vehicleDutyVisible) && (tripsVisible && Math.Round(scheduleContainer.TripsControlHeight, 2) == controlSum)) {
                    _resizeCount = 1;
                    SetButtonsBackground(btnTripsView);

            }
            // With all three controls visible, three heights must match and three size
            // notifications are absorbed.
            if (driverDutyVisible && (vehicleDutyVisible && (tripsVisible && Math.Round(scheduleContainer.DriverDutyControlHeight, 2) == controlSum && Math.Round(scheduleContainer.VehicleDutyControlHeight, 2) == controlSum && Math.Round(scheduleContainer.TripsControlHeight, 2) == controlSum))) {
                    _resizeCount = 3;
                    SetButtonsBackground(btnDutiesAndTripsView);

            }
             // Two visible controls give _resizeCount 2, both in this branch and in the next two.
             if(driverDutyVisible && (vehicleDutyVisible && !tripsVisible && (Math.Round(scheduleContainer.DriverDutyControlHeight, 2) == controlSum && Math.Round(scheduleContainer.VehicleDutyControlHeight, 2) == controlSum))) {
                    _resizeCount = 2;
                    SetButtonsBackground(btnDutiesView);

             }
             if (driverDutyVisible && (!vehicleDutyVisible && (tripsVisible && (Math.Round(scheduleContainer.DriverDutyControlHeight, 2) == controlSum && Math.Round(scheduleContainer.TripsControlHeight, 2) == controlSum)))) {
                    _resizeCount = 2;
                    SetButtonsBackground(btnDriverDutiesAndTripsView);

            }
             if ((!driverDutyVisible) && (vehicleDutyVisible && (tripsVisible && (Math.Round(scheduleContainer.VehicleDutyControlHeight, 2) == controlSum && Math.Round(scheduleContainer.TripsControlHeight, 2) == controlSum)))) {
                    _resizeCount = 2;
                    SetButtonsBackground(btnVehicleDutiesAndTripsView);

            }

        }

        /// <summary>
        /// Only Ctrl with no other modifier counts. Ctrl+Shift+wheel fails the equality test and is
        /// left to normal handling, as is any wheel movement while ZoomDisabled is set during trip
        /// drawing.
        /// </summary>
        void MouseWheelRotatedDelegate(object sender, MouseWheelEventArgs e) {
            if (ZoomDisabled || Keyboard.Modifiers != ModifierKeys.Control) {
                return;
            }

            // Zoom-in is disabled at the maximum zoom and zoom-out at the minimum, both read from
            // the trips schedule control.
            if (scheduleContainer.TripsScheduleControl.ScheduleControl.IsZoomInMax)
                HoursZoomIn.IsEnabled = false;
            else
                HoursZoomIn.IsEnabled = true;

            if (scheduleContainer.TripsScheduleControl.ScheduleControl.IsZoomOutMin)
                HoursZoomOut.IsEnabled = false;
            else
                HoursZoomOut.IsEnabled = true;

            // Marking the event handled stops the Ctrl+wheel event from being routed on to further
            // handlers.
            e.Handled = true;
        }

        /// <summary>
        /// Implementation of the schedule size changed delegate.
        /// </summary>
        private void OnScheduleControlSizeChanged() {
            // Once the count set by SetButtonView is used up, any further size change is taken to
            // break the matched layout, and the highlight is cleared. For example, after
            // SetButtonView sets 2, the next two calls decrement the count to 1 and then 0, and
            // the third call clears the buttons.
            if(_resizeCount == 0) {
                SetButtonsBackground(null);
            }
            if(_resizeCount > 0) { 
                _resizeCount--;
            }
        }

        /// <summary>
        /// Method used to create the labels that have the statusbar content
        /// </summary>
        /// <param name="labelsContent">Contents that will go inside the labels.</param>
        /// <param name="labelsToolTip">Content that will go inside the tooltips of the labels.</param>
        private void CreateLablesForGridetailsStatus(IList<string> labelsContent, IList<string> labelsToolTip) {
            // Requires labelsToolTip to have at least as many entries as labelsContent, since both
            // are indexed with the same i. It also expects the grid to be cleared first, because
            // columns are appended after any that already exist.
            int nLabels = labelsContent.Count;
            for(int i = 0; i < nLabels; i++) {
                // Starting from an empty grid, each label gets its own Auto column followed by a
                // spacer column, so the labels sit in columns 0, 2, 4 and so on.
                ColumnDefinition columnDefinition = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) };
                gridDetailsStatusBar.ColumnDefinitions.Add(columnDefinition);
                // Underscores are doubled because a WPF Label treats a single underscore as an
                // access-key marker and does not display it; A_B would otherwise show as AB.
                Label label = new Label {
                    Foreground = (Brush)MyResources["StatusBarItemForeground"],
                    Content = labelsContent[i].Replace("_", "__"),
                    ToolTip = labelsToolTip[i]
                };
                gridDetailsStatusBar.Children.Add(label);
                Grid.SetColumn(label, gridDetailsStatusBar.ColumnDefinitions.Count - 1);
                ColumnDefinition columnFixed = new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) };
                gridDetailsStatusBar.ColumnDefinitions.Add(columnFixed);
                // Separators are added only when there are several labels. They are disabled, so
                // they act as 1-pixel dividers the user cannot drag.
                if (nLabels != 1) {
                    GridSplitter gridSplitter = new GridSplitter {
                        Background = (Brush)MyResources["StatusGridSplitterBrush"],
                        Width = 1,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        IsEnabled = false
                    };

                    gridDetailsStatusBar.Children.Add(gridSplitter);
                    // The splitter's column is the count after the spacer was added, which is the
                    // column the next label will take, and left alignment places it on that
                    // label's left edge. With two labels: label 0 in column 0, splitter in column
                    // 2, label 1 in column 2.
                    gridSplitter.SetValue(Grid.ColumnProperty, gridDetailsStatusBar.ColumnDefinitions.Count);
                }
            }
        }

        /// <summary>
        /// Removes children and columns together so that the next CreateLablesForGridetailsStatus
        /// starts again from column 0.
        /// </summary>
        internal void ClearGridDetailsStatus() {
            if (_progressBar != null)//If the progress bar is on we cannot clean the statusbar.
                return;
            gridDetailsStatusBar.Children.Clear();
            gridDetailsStatusBar.ColumnDefinitions.Clear();
        }

        /// <summary>
        /// Reapplies the label foreground and splitter brushes from MyResources to the existing
        /// children, so the status bar picks up the current values of these keys without being
        /// rebuilt. Other kinds of children are left as they are.
        /// </summary>
        private void RefreshGridetailsStatus() {
            foreach (object item in gridDetailsStatusBar.Children) {
                if (item is Label)
                    ((Label)item).Foreground = (Brush)MyResources["StatusBarItemForeground"];
                if (item is GridSplitter)
                    ((GridSplitter)item).Background = (Brush)MyResources["StatusGridSplitterBrush"];
            }
        }
        #endregion

        #region WorkBlock events
        /// <summary>
        /// Routes to the details of whichever duty control was selected last. Any other value, such
        /// as Trips, leaves the status bar untouched.
        /// </summary>
        private void WorkBlockSelected() {
            if (scheduleContainer.LastSelectedScheduleControl == ScheduleControlTypes.DriverDuties)
                DriverDutiesSelected();
            else if (scheduleContainer.LastSelectedScheduleControl == ScheduleControlTypes.VehicleDuties)
                VehicleDutiesSelected();
        }

        /// <summary>
        /// Shows driver-duty work block details: nothing for no selection, six labels for one
        /// block, and a count with the total duration for several.
        /// </summary>
        private void DriverDutiesSelected() {
            List<SelectedWorkBlock> workBlocksSelected = scheduleContainer.GetDriverDutiesSelectedWorkBlocks();
            int nWorkBlocksSelected = workBlocksSelected.Count;
            IntTimeConverter intTimeConv = new IntTimeConverter();
            switch (nWorkBlocksSelected) {
                case 0:
                    ClearGridDetailsStatus();
                    break;
                case 1:
                    ClearGridDetailsStatus();
                    // The work block and then its driver duty are looked up in the current
                    // Schedule by id. If either is missing, the status bar stays cleared.
                    WorkBlock workBlock = _glElements.GlWorld.GlDocument.Schedule.GetWorkBlock(workBlocksSelected[0].WorkBlockId);
                    if (workBlock != null) {
                        // As in the vehicle-duty view, the duty here is checked for null
                        // before its Name is read.
                        DriverDuty driverDuty = _glElements.GlWorld.GlDocument.Schedule.GetDriverDuty(workBlocksSelected[0].DutyId);
                        if (driverDuty == null)
                            break;
                        // The duration is EndTime minus StartTime converted with the hh:mm
                        // pattern; for example, a block from 480 to 570 passes 90 to the
                        // converter. Missing start or end nodes are shown as a dash.
                        List<string> labelsContent =
                        new List<string>
                        {
                            driverDuty.Name,
                            string.Format("{0}-{1}", intTimeConv.ConvertIntToTime(workBlock.StartTime, "hh:mm"), intTimeConv.ConvertIntToTime(workBlock.EndTime, "hh:mm")),
                            intTimeConv.ConvertIntToTime(workBlock.EndTime - workBlock.StartTime, "hh:mm"),
                            (workBlock.StartNode != null) ? workBlock.StartNode.Name : "-",
                            (workBlock.EndNode != null) ? workBlock.EndNode.Name : "-"
                        };
                        // Vehicle duty names are joined with a trailing separator, so two duties
                        // V1 and V2 give V1; V2; with a final semicolon. A null or empty list
                        // shows a dash.
                        if(workBlock.VehicleDuties != null && workBlock.VehicleDuties.Count > 0) {
                            StringBuilder vehicleDutiesNames = new StringBuilder();

                            foreach(VehicleDuty vehicleDuty in workBlock.VehicleDuties) {
                                vehicleDutiesNames.Append(string.Format("{0}; ", vehicleDuty.Name));
                            }

                            labelsContent.Add(vehicleDutiesNames.ToString());
                        } else {
                            labelsContent.Add("-");
                        }

                        // The six tooltips are matched to the six contents by position, so adding
                        // or reordering an entry in one list needs the same change in the other.
                        List<string> labelsToolTip =
                            new List<string>{
                                                MyResources["elementTypeName_DriverDuty"].ToString(),
                                                string.Format("{0} - {1}",MyResources["WorkBlock_StartTime"], MyResources["WorkBlock_EndTime"]),
                                                MyResources["WorkBlock_Duration"].ToString(),
                                                MyResources["WorkBlock_StartNode"].ToString(),
                                                MyResources["WorkBlock_EndNode"].ToString(),
                                                MyResources["elementTypeName_VehicleDuties"].ToString()
                                            };

                        CreateLablesForGridetailsStatus(labelsContent, labelsToolTip);
                    }
                    break;
                // Reached with two or more selected blocks. Blocks whose id no longer resolves add
                // nothing to the total but still count in nWorkBlocksSelected; for example, three
                // selected blocks with durations 30 and 45 and one missing give count 3 and total
                // 75. Here each block's Duration property is summed, whereas the single-block case
                // subtracts the times.
                default:
                    if (nWorkBlocksSelected != 0) {
                        ClearGridDetailsStatus();
                        int totalWorkBlocksDuration = 0;
                        Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;
                        foreach (SelectedWorkBlock selectedWB in workBlocksSelected) {
                            WorkBlock tmpWorkBlock = schedule.GetWorkBlock(selectedWB.WorkBlockId);
                            if (tmpWorkBlock != null) totalWorkBlocksDuration += tmpWorkBlock.Duration;
                        }
                        // Status_SelectedWorkBlocks is used as a format string that takes the
                        // count as {0} and the converted total as {1}.
                        List<string> labelsContent =
                            new List<string>{
                                                string.Format(MyResources["Status_SelectedWorkBlocks"].ToString(), nWorkBlocksSelected, intTimeConv.ConvertIntToTime(totalWorkBlocksDuration, "hh:mm"))
                                            };

                        List<string> labelsToolTip =
                            new List<string>{
                                                MyResources["Status_SelectedWorkBlocksTooltip"].ToString()
                                            };

                        CreateLablesForGridetailsStatus(labelsContent, labelsToolTip);
                    }
                    break;
            }
        }

        /// <summary>
        /// Vehicle-duty counterpart of DriverDutiesSelected, with the roles of the two duty kinds
        /// swapped.
        /// </summary>
        private void VehicleDutiesSelected() {
            IntTimeConverter converter = new IntTimeConverter();
            List<SelectedWorkBlock> workBlocksSelected = scheduleContainer.GetVehicleDutiesSelectedWorkBlocks();
            int nWorkBlocksSelected = workBlocksSelected.Count;
            switch (nWorkBlocksSelected) {
                case 0:
                    ClearGridDetailsStatus();
                    break;
                case 1:
                    ClearGridDetailsStatus();
                    WorkBlock workBlock = _glElements.GlWorld.GlDocument.Schedule.GetWorkBlock(workBlocksSelected[0].WorkBlockId);
                    // Both lookups run before the null test, and details are shown only when both
                    // resolve; otherwise the bar stays cleared.
                    VehicleDuty vehicleDuty = _glElements.GlWorld.GlDocument.Schedule.GetVehicleDuty(workBlocksSelected[0].DutyId);
                    if (workBlock != null && vehicleDuty != null) {
                        List<string> labelsContent =
                        new List<string>{
                                            vehicleDuty.Name,
                                            string.Format("{0}-{1}", converter.ConvertIntToTime(workBlock.StartTime, "hh:mm"), converter.ConvertIntToTime(workBlock.EndTime, "hh:mm")),
                                            converter.ConvertIntToTime(workBlock.EndTime - workBlock.StartTime,"hh:mm"),
                                            (workBlock.StartNode != null) ? workBlock.StartNode.Name : "-",
                                            (workBlock.EndNode != null) ? workBlock.EndNode.Name : "-"
                                        };

                        // Lists the block's driver duties in the same semicolon-joined form, or a
                        // dash when there are none.
                        if (workBlock.DriverDuties != null && workBlock.DriverDuties.Count > 0) {
                            StringBuilder driverDutiesNames = new StringBuilder();

                            foreach(DriverDuty driverDuty in workBlock.DriverDuties) {
                                driverDutiesNames.Append(string.Format("{0}; ", driverDuty.Name));
                            }

                            labelsContent.Add(driverDutiesNames.ToString());
                        } else {
                            labelsContent.Add("-");
                        }

                        List<string> labelsToolTip =
                            new List<string>{
                                                MyResources["elementTypeName_VehicleDuty"].ToString(),
                                                string.Format("{0} - {1}",MyResources["WorkBlock_StartTime"], MyResources["WorkBlock_EndTime"]),
                                                MyResources["WorkBlock_Duration"].ToString(),
                                                MyResources["WorkBlock_StartNode"].ToString(),
                                                MyResources["WorkBlock_EndNode"].ToString(),
                                                MyResources["elementTypeName_DriverDuties"].ToString()
                                            };

                        CreateLablesForGridetailsStatus(labelsContent, labelsToolTip);
                    }
                    break;
                default:
                    if (nWorkBlocksSelected != 0) {
                        ClearGridDetailsStatus();
                        int totalWorkBlocksDuration = 0;
                        Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;
                        foreach (SelectedWorkBlock selectedWB in workBlocksSelected) {
                            WorkBlock tmpWorkBlock = schedule.GetWorkBlock(selectedWB.WorkBlockId);
                            if (tmpWorkBlock != null) totalWorkBlocksDuration += tmpWorkBlock.Duration;
                        }

                        IntTimeConverter intTimeConv = new IntTimeConverter();
                        var contentWorkBlocks = string.Format(MyResources["Status_SelectedWorkBlocks"].ToString(), nWorkBlocksSelected, intTimeConv.ConvertIntToTime(totalWorkBlocksDuration, "hh:mm"));
                        List<string> labelsContent =
                            new List<string>{contentWorkBlocks};
                                                
                           // In the multi-selection case the tooltip repeats the content text
                           // itself rather than a separate tooltip resource.
                           List<string> labelsToolTip =
                            new List<string>{contentWorkBlocks};

                        CreateLablesForGridetailsStatus(labelsContent, labelsToolTip);
                    }
                    break;
            }
        }
        #endregion

        #region Trip events
        /// <summary>
        /// Shows trip details in the status bar: cleared for no selection, six labels for one trip,
        /// and a count with the total duration for several.
        /// </summary>
        private void TripSelected() {
            List<int> tripsSelected = scheduleContainer.GetSelectedTrips();
            int nTripsSelected = tripsSelected.Count;
            IntTimeConverter intTimeConv = new IntTimeConverter();
            switch (nTripsSelected) {
                case 0:
                    ClearGridDetailsStatus();
                    break;
                case 1: {
                    ClearGridDetailsStatus();
                    // The single trip is looked up by id. If it is no longer in the Schedule, the
                    // bar stays cleared.
                    Trip trip = _glElements.GlWorld.GlDocument.Schedule.GetTrip(tripsSelected[0]);
                    if (trip == null)
                        break;
                    // A trip without a line shows a dash in the first label.
                    string tripLine = trip.Line!=null ? trip.Line.Name : "-";
                    // Start and end are shown as the trip's own StartTime and EndTime values,
                    // while the duration is computed from the integer times; for example,
                    // EndTimeInt 600 and StartTimeInt 540 pass 60 to the hh:mm conversion. The
                    // vehicle and driver duties come from the trip as ready-made text.
                    List<string> labelsContent =
                        new List<string> {
                            tripLine,
                            trip.Path.DescriptionStatusBar,
                            string.Format("{0} - {1}",trip.StartTime, trip.EndTime),
                            intTimeConv.ConvertIntToTime(trip.EndTimeInt-trip.StartTimeInt,"hh:mm"),
                            trip.VehicleDuties,
                            trip.DriverDuties
                        };

                    // Tooltip order follows the content order one to one, with start and end
                    // sharing a single tooltip.
                    List<string> labelsToolTip =
                        new List<string>{
                                            MyResources["Trip_Line"].ToString(),
                                            MyResources["Trip_Path"].ToString(),
                                            string.Format("{0} - {1}",MyResources["Trip_StartTime"], MyResources["Trip_EndTime"]),
                                            MyResources["Trip_Duration"].ToString(),
                                            MyResources["Trip_VehicleDuties"].ToString(),
                                            MyResources["Trip_DriverDuties"].ToString()
                                        };

                    CreateLablesForGridetailsStatus(labelsContent, labelsToolTip);

                    break;
                }
                // As with work blocks, trips that no longer resolve are skipped in the total but
                // kept in the count.
                default:
                    if (nTripsSelected != 0) {
                        ClearGridDetailsStatus();
                        int totalTripsDuration = 0;
                        Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;
                        foreach (int tripId in tripsSelected) {
                            Trip tmpTrip = schedule.GetTrip(tripId);
                            if (tmpTrip != null) totalTripsDuration += tmpTrip.Duration;
                        }

                        // Status_SelectedTrips takes the count as {0} and the converted total
                        // duration as {1}.
                        var content =string.Format(MyResources["Status_SelectedTrips"].ToString(), nTripsSelected, intTimeConv.ConvertIntToTime(totalTripsDuration, "hh:mm"));
                        List<string> labelsContent =
                            new List<string>{
                                                content
                                            };

                        List<string> labelsToolTip =
                            new List<string>{
                                                MyResources["Status_SelectedTripsTooltip"].ToString()
                                            };

                        CreateLablesForGridetailsStatus(labelsContent, labelsToolTip);
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Resets every child of gridForView to ButtonBrush and then highlights the given button;
        /// passing null just clears the highlight. The foreach casts each child to Button, so
        /// gridForView is expected to hold only buttons.
        /// </summary>
        private void SetButtonsBackground(Button selected) {
            //reset the other buttons background color
            foreach (Button button in gridForView.Children) {
                button.Background = (Brush)MyResources["ButtonBrush"];
            }
            //set the new button background color
            if (selected != null)
                selected.Background = (Brush)MyResources["HighlightedBrush"];
        }

        #region View buttons
        /// <summary>
        /// The three SetView flags are driver duties, vehicle duties and trips, in that order,
        /// which is the same order SetButtonView passes to GetHeight; this call shows trips only.
        /// The button is highlighted before the layout changes.
        /// </summary>
        internal void btnTripsView_Click(object sender, RoutedEventArgs e) {
            SetButtonsBackground(btnTripsView);
            scheduleContainer.SetView(false, false, true);

        }

        internal void btnDriverDutiesView_Click(object sender, RoutedEventArgs e) {
            SetButtonsBackground(btnDriverDutiesView);
            scheduleContainer.SetView(true, false, false);
        }

        internal void btnVehicleDutiesView_Click(object sender, RoutedEventArgs e) {
            SetButtonsBackground(btnVehicleDutiesView);
            scheduleContainer.SetView(false, true, false);
        }

        internal void btnDutiesAndTripsView_Click(object sender, RoutedEventArgs e) {
            SetButtonsBackground(btnDutiesAndTripsView);
            // All three flags set to true show every schedule control.
            scheduleContainer.SetView(true, true, true);
        }

        internal void btnDutiesView_Click(object sender, RoutedEventArgs e) {
            SetButtonsBackground(btnDutiesView);
            scheduleContainer.SetView(true, true, false);
        }

        internal void btnDriverDutiesAndTripsView_Click(object sender, RoutedEventArgs e) {
            SetButtonsBackground(btnDriverDutiesAndTripsView);
            scheduleContainer.SetView(true, false, true);
        }

        internal void btnVehicleDutiesAndTripsView_Click(object sender, RoutedEventArgs e) {
            SetButtonsBackground(btnVehicleDutiesAndTripsView);
            scheduleContainer.SetView(false, true, true);
        }
        #endregion

        /// <summary>
        /// Method used to enable/disable the scheduleControlType zoom buttons
        /// </summary>
        /// <param name="scheduleControlType"></param>
        private void GridHoursLevelsSizeChanged(ScheduleControlTypes? scheduleControlType) {
            // Only the Trips value updates the trips zoom buttons. Every other value, null
            // included, updates the vehicle-duty ones.
            if (scheduleControlType == ScheduleControlTypes.Trips) {
                MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.Trips);
            } else {
                MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.VehicleDuties);
            }
        }

        /// <summary>
        /// Refreshes the interface after an undo or redo, choosing the refreshes from the keys of
        /// the changed elements in the affected history entry.
        /// </summary>
        private void UndoRedoRefreshInterfaceFieldValues(bool isUndo) {
            // After an undo the entry is read from the end of RedoHistory, and after a redo from
            // the end of UndoHistory. This expects the undo or redo to have been applied already
            // and the chosen list to be non-empty.
            UndoRedoHistory undoRedo = isUndo ? _glElements.GlWorld.RedoHistory[_glElements.GlWorld.RedoHistory.Count - 1] : _glElements.GlWorld.UndoHistory[_glElements.GlWorld.UndoHistory.Count - 1];
            List<ChangeElement> changedElements = undoRedo.ChangedElements;
            // The list starts with All, which the switch below treats as a full refresh.
            // Every undo or redo therefore repaints everything, and the narrower refreshes added
            // later run on top of it.
            List<UpdateInterface> toRefresh = new List<UpdateInterface> { UpdateInterface.All };

            // Keys are matched by substring. A key containing Node replaces the whole list with
            // Nodes and stops the scan, which still ends in one RefreshAll but skips every
            // narrower refresh. Otherwise the first matching test wins: WorkBlock is tested before
            // DriverDuty and VehicleDuty, so a key containing both maps only to WorkBlocks, and
            // PassingTime keys count as trip changes.
            foreach (ChangeElement changedElement in changedElements) {
                if (changedElement.Key.Contains("Node")) { toRefresh = new List<UpdateInterface> { UpdateInterface.Nodes }; break; }
                if (changedElement.Key.Contains("Trip") || changedElement.Key.Contains("PassingTime")) {
                    // The Contains checks keep each refresh kind in the list only once, however
                    // many changed elements share it.
                    if (!toRefresh.Contains(UpdateInterface.Trips)) toRefresh.Add(UpdateInterface.Trips);
                    continue;
                }
                if (changedElement.Key.Contains("WorkBlock")) {
                    if (!toRefresh.Contains(UpdateInterface.WorkBlocks)) toRefresh.Add(UpdateInterface.WorkBlocks);
                    continue;
                }
                if (changedElement.Key.Contains("DriverDuty")) {
                    if (!toRefresh.Contains(UpdateInterface.DriverDuties)) toRefresh.Add(UpdateInterface.DriverDuties);
                    continue;
                }
                if (changedElement.Key.Contains("VehicleDuty")) {
                    if (!toRefresh.Contains(UpdateInterface.VehicleDuties)) toRefresh.Add(UpdateInterface.VehicleDuties);
                    continue;
                }
            }

            // For example, keys Trip7 and WorkBlock3 give All, Trips and WorkBlocks, so RefreshAll
            // runs, then RefreshTrips, then both work-block refreshes. The wait cursor covers the
            // whole sequence.
            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            foreach (var update in toRefresh) {
                switch (update) {
                    case UpdateInterface.All:
                    case UpdateInterface.Nodes:
                        // All and Nodes both rebuild everything, and the status bar grid is passed
                        // in as well.
                        _glElements.RefreshAll(true, gridDetailsStatusBar);
                        break;
                    // TripsControl is never added by the scan above, so this branch only runs if
                    // another value reaches the list.
                    case UpdateInterface.TripsControl:
                        _glElements.RefreshTripsControl(true);
                        break;
                    case UpdateInterface.Trips:
                        _glElements.RefreshTrips(true);
                        break;
                    case UpdateInterface.DriverDuties:
                        _glElements.RefreshDriverDuties(true);
                        break;
                    case UpdateInterface.VehicleDuties:
                        _glElements.RefreshVehicleDuties(true);
                        break;
                    case UpdateInterface.WorkBlocks:
                        // A work block change refreshes the work blocks in both the driver-duty
                        // and the vehicle-duty views.
                        _glElements.RefreshDriverDutiesWorkBlocks(true);
                        _glElements.RefreshVehicleDutiesWorkBlocks(true);
                        break;
                }
            }
            Cursor = null;
            Mouse.OverrideCursor = null;
        }
    }
}
