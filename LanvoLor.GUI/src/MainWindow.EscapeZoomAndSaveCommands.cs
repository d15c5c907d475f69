/*
 * Handles main-window commands that reset interaction state, route zoom requests, confirm and
 * report work-block changes, and persist the document. Escape clears selection, any active
 * insertion toggle, cut/copy memory and the selected duties. The zoom handlers send each request
 * to whichever schedule control the mouse was last over. SaveFile and GetGLDocumentInfo copy view
 * state (control heights, scroll positions, level heights, filters and line visibility) onto the
 * graphic part of the shared _glElements.GlWorld and then call ConfirmChanges, so those graphic
 * elements must be cleared and rebuilt before that commit.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Deployment.Application;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Dradetro.AddinFramework;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.IO;
using LanvoLor.Domain;
using LanvoLor.Domain.Graphic;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.GuiEvents;
using LanvoLor.GUI.IO;
using LanvoLor.GUI.Properties;
using LanvoLor.GraphicElementsDomainConverters;
using Dradetro.GraphicElements.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI.Controls;

#endregion

namespace LanvoLor.GUI {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow {
        #region Commands

        /// <summary>
        /// Escape resets every transient interaction at once: the selection, the grid details
        /// status bar, any insertion toggle that is on, cut/copy memory, and the selected driver
        /// and vehicle duties. Each insertion toggle is reset only when it is checked, and its
        /// matching companion method then runs after it is unchecked.
        /// </summary>
        internal void EscapeCommandExecuted(object sender, ExecutedRoutedEventArgs e) {
            scheduleContainer.DeselectAll();
            ClearGridDetailsStatus();

            // Returns keyboard focus to the window itself, so later key commands reach the window
            // rather than the control that had focus.
            Focus();

            var isEmptyTripInsertingButtonChecked = btnInsertNewEmptyTrip.IsChecked;
            // IsChecked is a bool?, and the comparison with true already rules out null, so only a
            // button that is actually checked is reset here.
            if (isEmptyTripInsertingButtonChecked == true && isEmptyTripInsertingButtonChecked != null) {
                btnInsertNewEmptyTrip.IsChecked = false;
                DisableOtherButtonsInsertingEmptyTrip();
            }
            var isTripInsertingButtonChecked = btnInsertNewTrip.IsChecked;
            if (isTripInsertingButtonChecked == true && isTripInsertingButtonChecked != null) {
                btnInsertNewTrip.IsChecked = false;
                DisableOtherButtonsInsertingTrip();
            }
            var isInformationPointInsertingButtonChecked = btnInsertNewInformationPoint.IsChecked;
            if (isInformationPointInsertingButtonChecked == true && isInformationPointInsertingButtonChecked != null) {
                btnInsertNewInformationPoint.IsChecked = false;
                DisableOtherButtonsInsertingInformationPoint();
            }
            // Both work-block toggles share a single exit. If either one is checked, both are
            // unchecked and the insert handler is invoked with null sender and args, so that
            // handler cannot rely on its arguments on this path.
            var isWorkBlockVehicleDutyInsertingButtonChecked = btnInsertNewWorkBlockVehicleDuty.IsChecked;
            var isWorkBlockDriverDutyInsertingButtonChecked = btnInsertNewWorkBlockDriverDuty.IsChecked;
            if ((isWorkBlockVehicleDutyInsertingButtonChecked == true && isWorkBlockVehicleDutyInsertingButtonChecked != null) ||
                 (isWorkBlockDriverDutyInsertingButtonChecked == true && isWorkBlockDriverDutyInsertingButtonChecked != null)) {
                btnInsertNewWorkBlockVehicleDuty.IsChecked = false;
                btnInsertNewWorkBlockDriverDuty.IsChecked = false;
                InsertWorkBlocksNewWorkBlockVehicleDuty_CommandExecuted(null, null);
            }

            // Clear info memory
            _tripsCut.Clear();
            // Emptying both lists and resetting the IsTripCut/IsTripCopy flags together ends any
            // pending cut or copy, so a later paste has nothing to act on.
            _tripsCopied.Clear();
            scheduleContainer.TripsScheduleControl.UnblurAllHourLines();
            scheduleContainer.TripsScheduleControl.ClearAllHoursArrow();
            scheduleContainer.TripsScheduleControl.IsTripCut = false;
            scheduleContainer.TripsScheduleControl.IsTripCopy = false;

            // Clear selected duties
            SelectedDriverDuty = null;
            SelectedVehicleDuty = null;
            // The validation popup may never have been created, so its content is cleared only
            // when it exists.
            if (_validationPopup != null) {
                DutiesGuiEvents.ClearValidationWindowContent(_validationPopup);
            }
        }

        /// <summary>
        /// Zoom commands carry no target of their own; LastOverScheduleControl picks Trips,
        /// VehicleDuties or DriverDuties. When IsDisabled reports that control as disabled, the
        /// command is ignored. Any other enum value falls through the switch and does nothing.
        /// </summary>
        internal void ViewLevelsZoomIn_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (MainWindowClass.IsDisabled(this, scheduleContainer.LastOverScheduleControl)) { return; }
            switch (scheduleContainer.LastOverScheduleControl) {
                case ScheduleControlTypes.Trips:
                    ViewTripsLevelsZoomIn_Executed(sender, e);
                    break;
                case ScheduleControlTypes.VehicleDuties:
                    ViewVehicleDutiesLevelsZoomIn_Executed(sender, e);
                    break;
                case ScheduleControlTypes.DriverDuties:
                    ViewDriverDutiesLevelsZoomIn_Executed(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Same routing as the level zoom-in handler, but for zooming levels out.
        /// </summary>
        internal void ViewLevelsZoomOut_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (MainWindowClass.IsDisabled(this, scheduleContainer.LastOverScheduleControl)) { return; }
            switch (scheduleContainer.LastOverScheduleControl) {
                case ScheduleControlTypes.Trips:
                    ViewTripsLevelsZoomOut_Executed(sender, e);
                    break;
                case ScheduleControlTypes.VehicleDuties:
                    ViewVehicleDutiesLevelsZoomOut_Executed(sender, e);
                    break;
                case ScheduleControlTypes.DriverDuties:
                    ViewDriverDutiesLevelsZoomOut_Executed(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Routes a plain zoom-in to the control last under the mouse, with the same disabled check
        /// and the same fall-through for other values.
        /// </summary>
        internal void ViewZoomIn_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (MainWindowClass.IsDisabled(this, scheduleContainer.LastOverScheduleControl)) { return; }
            switch (scheduleContainer.LastOverScheduleControl) {
                case ScheduleControlTypes.Trips:
                    ViewTripsZoomIn_Executed(sender, e);
                    break;
                case ScheduleControlTypes.VehicleDuties:
                    ViewVehicleDutiesZoomIn_Executed(sender, e);
                    break;
                case ScheduleControlTypes.DriverDuties:
                    ViewDriverDutiesZoomIn_Executed(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Routes a plain zoom-out in the same way as the zoom-in handler.
        /// </summary>
        internal void ViewZoomOut_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (MainWindowClass.IsDisabled(this, scheduleContainer.LastOverScheduleControl)) { return; }
            switch (scheduleContainer.LastOverScheduleControl) {
                case ScheduleControlTypes.Trips:
                    ViewTripsZoomOut_Executed(sender, e);
                    break;
                case ScheduleControlTypes.VehicleDuties:
                    ViewVehicleDutiesZoomOut_Executed(sender, e);
                    break;
                case ScheduleControlTypes.DriverDuties:
                    ViewDriverDutiesZoomOut_Executed(sender, e);
                    break;
            }
        }

        /// <summary>
        /// The message appears only when the user setting allows it. The cursor override is cleared
        /// first so the dialog does not show a wait cursor left over from the join operation.
        /// </summary>
        public void ShowSuccessJoinWorkBlocks() {
            if (Settings.Default.IsMessagesSucessJoinWorkBlocksVisible) {
                Mouse.OverrideCursor = Cursor = null;
                Messages.ShowSucess(this, (string)MyResources["Message_JoinWorkBlocksWindowTitle"], (string)MyResources["Message_JoinWorkBlocksSuccess"]);
            }
        }

        /// <summary>
        /// Reads the same IsMessagesSucessJoinWorkBlocksVisible setting as the join message, so a
        /// single setting governs both success messages.
        /// </summary>
        void ShowSuccessBreakWorkBlocks() {
            if (Settings.Default.IsMessagesSucessJoinWorkBlocksVisible) {
                Mouse.OverrideCursor = Cursor = null;
                Messages.ShowSucess(this, (string)MyResources["Message_BreakWorkBlocksWindowTitle"], (string)MyResources["Message_BreakWorkBlocksSuccess"]);
            }
        }

        /// <summary>
        /// Resource keys are chosen from multipleWorkBlocksSelected, e.g. true gives the plural
        /// title and question. On Yes, vehicleDuties takes precedence; driverDuties is handled only
        /// when vehicleDuties is null, and nothing is removed when both are null. On No,
        /// CancelChanges rolls back whatever is pending in GlWorld.
        /// </summary>
        void ShowConfirmDeleteWorkBlockWindow(Boolean multipleWorkBlocksSelected, List<SelectedWorkBlock> vehicleDuties, List<SelectedWorkBlock> driverDuties) {
            var messageKey = multipleWorkBlocksSelected ? "workBlock_QuestionDeleteWorkBlocks" : "workBlock_QuestionDeleteWorkBlock";
            var windowTitleKey = multipleWorkBlocksSelected ? "workBlock_DeleteWorkBlocksFromGraphicWindowTitle" : "workBlock_DeleteWorkBlockFromGraphicWindowTitle";
            if (Messages.ShowYesNo(this, MyResources[windowTitleKey].ToString(), MyResources[messageKey].ToString())) {
                var tripsToRefresh = new List<Trip>();
                if (vehicleDuties != null) {
                    DutiesGuiEvents.DeleteWorkBlocksFromVehicleDuties(this, vehicleDuties, tripsToRefresh);
                } else if (driverDuties != null) {
                    DriverDuty driverDuty;
                    var vehicleDutiesToRefresh = new List<VehicleDuty>();
                    var driverDutiesToRefresh = new List<DriverDuty>();
                    var tripsToRefreshLocal = new List<Trip>();
                    var deletedWorkBlocks = new List<WorkBlock>();
                    // Removes each selected work block one at a time. deletedWorkBlocks is passed
                    // by ref and accumulates across iterations, and each call's modified vehicle
                    // duties and trips are gathered for one refresh after the loop. The returned
                    // driver duty is appended on every iteration.
                    foreach (var workBlock in driverDuties) {
                        var workBlockId = workBlock.WorkBlockId;
                        var dutyId = workBlock.DutyId;
                        IEnumerable<VehicleDuty> vehicleDutiesModified;
                        IEnumerable<Trip> tripsModified;
                        _glElements.RemoveDriverDutyWorkBlock(dutyId, workBlockId, tripsToRefresh, out driverDuty,
                            out vehicleDutiesModified, out tripsModified, ref deletedWorkBlocks, _validationPopup, SelectedDriverDuty);
                        vehicleDutiesToRefresh.AddRange(vehicleDutiesModified);
                        tripsToRefreshLocal.AddRange(tripsModified);
                        driverDutiesToRefresh.Add(driverDuty);
                    }
                    // The list gains one entry per selected work block, so this block runs for any
                    // non-empty selection. Changes are committed before the refresh. Distinct
                    // means a trip touched by two removed work blocks, e.g. trips [A, B, A], is
                    // refreshed only once as [A, B].
                    if (driverDutiesToRefresh.Count > 0) {
                        Mouse.OverrideCursor = Cursor = Cursors.Wait;
                        _glElements.GlWorld.ConfirmChanges();
                        _glElements.RefreshTrips(tripsToRefreshLocal.Distinct().ToList(), Operations.Update);
                        _glElements.DeleteWorkBlocksFromDriverDuty(vehicleDutiesToRefresh, deletedWorkBlocks, driverDutiesToRefresh, _validationPopup, SelectedDriverDuty);
                        _glElements.ClearGridDetailStatus(gridDetailsStatusBar);
                        Mouse.OverrideCursor = Cursor = null;
                    }
                }
            } else {
                _glElements.GlWorld.CancelChanges();
            }
        }

        /// <summary>
        /// A dialog is shown when saveAs is requested or when no path exists yet; otherwise the
        /// file goes straight to CurrentFilePath. E.g. a plain Save on an unsaved document (empty
        /// CurrentFilePath) opens the dialog with the resource default name. Cancelling restores
        /// the cursor and returns before anything is written or committed.
        /// </summary>
        private void SaveFile(bool saveAs) {
            Cursor = Cursors.Wait;
            Mouse.OverrideCursor = Cursors.Wait;
            var isFirstTime = saveAs || string.IsNullOrEmpty(CurrentFilePath);
            if (isFirstTime) {
                var saveFileDialog = new SaveFileDialog {
                    FileName = string.IsNullOrEmpty(CurrentFilePath) ? MyResources["MainWindow_EmptyDocumentFileName"].ToString() : CurrentFilePath,
                    DefaultExt = ".glx",
                    Filter = "GLX documents (.glx)|*.glx"
                };

                var result = saveFileDialog.ShowDialog();
                if (result == true) {
                    CurrentFilePath = saveFileDialog.FileName;
                    SelectedFilePath = CurrentFilePath;
                } else {
                    Mouse.OverrideCursor = Cursor = null;
                    return;
                }
            }
            // The info object refers to the live world, so every graphic value set below is
            // written onto the world's document and becomes part of what is saved.
            var glDocumentInfo = new GlDocumentInfo {
                GlWorld = _glElements.GlWorld,
                GlGlobalParameters = _glElements.GLGlobalParameters,
                AddInParameters = _glAddinManager.AddinParameters,
                ReportsParameters = _glAddinManager.ReportsParameters
            };

            glDocumentInfo.GlWorld.GlDocument.Graphic.TripsControlHeight = scheduleContainer.TripsControlHeight;
            glDocumentInfo.GlWorld.GlDocument.Graphic.IsTripsControlExpanded = scheduleContainer.IsTripsControlExpanded;
            glDocumentInfo.GlGraphicDocument.TripHorizontalScroll = scheduleContainer.GetHorizontalScroll();
            glDocumentInfo.GlGraphicDocument.TripVerticalScroll = scheduleContainer.GetTripsVerticalScroll();

            glDocumentInfo.GlGraphicDocument.VehicleDutyVerticalScroll = scheduleContainer.GetVehicleDutyVerticalScroll();
            glDocumentInfo.GlGraphicDocument.DriverDutyVerticalScroll = scheduleContainer.GetDriverDutyVerticalScroll();

            var world = glDocumentInfo.GlWorld;
            // The stored level heights are removed before being recreated further down. Without
            // this, each save would add another set of entries next to the previous ones.
            world.GlDocument.Graphic.ClearElements("TripsNodeHeights", "LevelHeight");
            world.GlDocument.Graphic.ClearElements("VehicleDutiesLevelsHeights");
            world.GlDocument.Graphic.ClearElements("DriverDutiesLevelsHeights");
            var orderedDictionary = scheduleContainer.TripsScheduleControl.GetLevelsHeight();
            // Filter the lines
            world.GlDocument.Graphic.ClearFilteredLines();
            // When line filtering is on, heights in TripsNodesHeights are merged in for levels
            // that the control's dictionary lacks; levels it already reports keep the control's
            // value. E.g. stored levels {1, 2, 3} and control levels {1, 3}: level 2 is added with
            // its stored height.
            if (IsFilteringLines) {
                foreach (var key in TripsNodesHeights.Keys) {
                    if (!orderedDictionary.Contains(key)) {
                        orderedDictionary.Add(key, TripsNodesHeights[key]);
                    }
                }
                var filteredLines = GetSelectFilteredLines();
                foreach (var selectedLine in filteredLines) {
                    // Each selected line is resolved to the network's own line object through its
                    // key before being added to the filter.
                    world.GlDocument.Graphic.AddFilteredLine(_glElements.GlWorld.GlDocument.Network.GetLine(selectedLine.GetKey()));
                }
            }
            // Filter the vehicle duties
            world.GlDocument.Graphic.ClearFilteredVehicleDuties();
            // Performs the same merge as for lines. When both filters are on, this second pass
            // adds nothing new because the missing keys were already added.
            if (IsFilteringVehicleDuties) {
                foreach (var key in TripsNodesHeights.Keys) {
                    if (!orderedDictionary.Contains(key)) {
                        orderedDictionary.Add(key, TripsNodesHeights[key]);
                    }
                }
                var filteredVehicleDuties = GetSelectFilteredVehicleDuties();
                foreach (var vehicleDuty in filteredVehicleDuties) {
                    world.GlDocument.Graphic.AddFilteredVehicleDuty(vehicleDuty);
                }
            }
            // CreateTripsNodeHeight's result is not kept here; only its LevelId and Value are set.
            // Keys and values are unboxed with direct casts, so an entry that is not an int key
            // with a double value throws InvalidCastException.
            foreach (var key in orderedDictionary.Keys) {
                var tripLevelHeight = world.GlDocument.Graphic.CreateTripsNodeHeight();
                tripLevelHeight.LevelId = (int)key;
                tripLevelHeight.Value = (double)orderedDictionary[key];
            }

            glDocumentInfo.GlGraphicDocument.TripsLineStyleNormal = scheduleContainer.TripsLineStyleNormal;
            glDocumentInfo.GlGraphicDocument.HoursWidth = scheduleContainer.GetHoursWidth();
            glDocumentInfo.GlGraphicDocument.TripsLineColors = TripsLineColorsConverter.Convert(scheduleContainer.TripsLineColors);
            // The trips properties take the bool? directly, while the duty properties below use
            // .Value, which throws InvalidOperationException when IsChecked is null. Those duty
            // checkboxes must therefore stay two-state.
            glDocumentInfo.GlGraphicDocument.TripsHourLinesVisible = cbxShowHideTripsHoursLines.IsChecked;
            glDocumentInfo.GlGraphicDocument.TripsLevelsLinesVisible = cbxShowHideTripsLevelsLines.IsChecked;

            glDocumentInfo.GlWorld.GlDocument.Graphic.VehicleDutyControlHeight = scheduleContainer.VehicleDutyControlHeight;
            glDocumentInfo.GlWorld.GlDocument.Graphic.IsVehicleDutyControlExpanded = scheduleContainer.IsVehicleDutyControlExpanded;
            // The edge visibility is stored in two places: here on the world graphic, where ==
            // true maps null to false, and on GlGraphicDocument a few lines below.
            glDocumentInfo.GlWorld.GlDocument.Graphic.IsVehicleDutyWorkBlockEdgesVisible = cbxShowHideVehicleDutiesWorkBlockEdges.IsChecked == true;
            // Clears and rebuilds the vehicle duty level heights and also resets
            // IsVehicleDutyLevelMoved.
            StoreVehicleDutiesLevelsHeightsInformation(world);
            glDocumentInfo.GlGraphicDocument.VehicleDutiesHourLinesVisible = cbxShowHideVehicleDutiesHoursLines.IsChecked.Value;
            glDocumentInfo.GlGraphicDocument.VehicleDutiesWorkBlockEdgesVisible = cbxShowHideVehicleDutiesWorkBlockEdges.IsChecked.Value;

            glDocumentInfo.GlWorld.GlDocument.Graphic.DriverDutyControlHeight = scheduleContainer.DriverDutyControlHeight;
            glDocumentInfo.GlWorld.GlDocument.Graphic.IsDriverDutyControlExpanded = scheduleContainer.IsDriverDutyControlExpanded;
            StoreDriverDutiesLevelsHeightsInformation(world);
            glDocumentInfo.GlGraphicDocument.DriverDutiesHourLinesVisible = cbxShowHideDriverDutiesHoursLines.IsChecked.Value;
            glDocumentInfo.GlGraphicDocument.DriverDutiesWorkBlockEdgesVisible = cbxShowHideDriverDutiesWorkBlockEdges.IsChecked.Value;

            glDocumentInfo.GlWorld.GlDocument.Graphic.IsDriverDutyWorkBlockEdgesVisible = cbxShowHideDriverDutiesWorkBlockEdges.IsChecked == true;

            // The saving flag is raised before the commit and file write; nothing in this method
            // lowers it again.
            _isSaving = true;
            world.ConfirmChanges(false);
            var fileExists = false;
            // Existence is checked before writing because the file will always exist afterwards. A
            // first-time save, or a save to a path not yet on disk, updates the recent-files list
            // and the title; a plain Save over an existing file skips both.
            if (File.Exists(CurrentFilePath)) {
                fileExists = true;
            }
            FilesPersisting.SaveFile(glDocumentInfo, CurrentFilePath);
            if (isFirstTime || !fileExists) {
                UpdateMostRecentUsedFiles();
                SetDocumentTitle();
            }
            // These steps run only after FilesPersisting.SaveFile returns. If the write throws,
            // _isChanged stays set and the auto-recover temporary file is kept.
            _isChanged = false;
            SetDocumentTitleChanged();
            AutoRecover.DeleteTemporaryFile(_temporaryFilePath);

            Cursor = null;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Rebuilds the vehicle duty level heights from the control's current dictionary. Each
        /// value goes through ToString and TryParse in the current culture, so an unparsable value
        /// leaves that level height at whatever CreateVehicleDutyLevelHeight set it to. The moved
        /// flag is cleared because the stored heights now match the control.
        /// </summary>
        public void StoreVehicleDutiesLevelsHeightsInformation(GlWorld world) {
            var graphic = world.GlDocument.Graphic;
            graphic.ClearVehicleDutiesLevelsHeights();
            var orderedDictionary = scheduleContainer.VehicleDutyScheduleControl.GetLevelsHeight();
            foreach (var key in orderedDictionary.Keys) {
                var levelHeight = graphic.CreateVehicleDutyLevelHeight();
                levelHeight.LevelId = (int)key;
                double value;
                if (double.TryParse(orderedDictionary[key].ToString(), out value)) {
                    levelHeight.Value = value;
                }
            }
            scheduleContainer.IsVehicleDutyLevelMoved = false;
        }

        /// <summary>
        /// Does the same as the vehicle duty version for the driver duty control and its
        /// IsDriverDutyLevelMoved flag.
        /// </summary>
        public void StoreDriverDutiesLevelsHeightsInformation(GlWorld world) {
            var graphic = world.GlDocument.Graphic;
            graphic.ClearDriverDutiesLevelsHeights();
            var orderedDictionary = scheduleContainer.DriverDutyScheduleControl.GetLevelsHeight();
            foreach (var key in orderedDictionary.Keys) {
                var levelHeight = graphic.CreateDriverDutyLevelHeight();
                levelHeight.LevelId = (int)key;
                double value;
                if (double.TryParse(orderedDictionary[key].ToString(), out value)) {
                    levelHeight.Value = value;
                }
            }
            scheduleContainer.IsDriverDutyLevelMoved = false;
        }

        /// <summary>
        /// Builds the same document info as SaveFile without showing a dialog, writing a file or
        /// touching change tracking, and returns it after ConfirmChanges. Because GlWorld is
        /// _glElements.GlWorld, every element cleared and created here lands on the live world, not
        /// on a copy.
        /// </summary>
        private GlDocumentInfo GetGLDocumentInfo() {
            var glDocumentInfo = new GlDocumentInfo {
                GlWorld = _glElements.GlWorld,
                GlGlobalParameters = _glElements.GLGlobalParameters,
                AddInParameters = _glAddinManager.AddinParameters,
                ReportsParameters = _glAddinManager.ReportsParameters
            };

            glDocumentInfo.GlWorld.GlDocument.Graphic.TripsControlHeight = scheduleContainer.TripsControlHeight;
            glDocumentInfo.GlWorld.GlDocument.Graphic.IsTripsControlExpanded = scheduleContainer.IsTripsControlExpanded;
            glDocumentInfo.GlGraphicDocument.TripHorizontalScroll = scheduleContainer.GetHorizontalScroll();
            glDocumentInfo.GlGraphicDocument.TripVerticalScroll = scheduleContainer.GetTripsVerticalScroll();

            glDocumentInfo.GlGraphicDocument.VehicleDutyVerticalScroll = scheduleContainer.GetVehicleDutyVerticalScroll();
            glDocumentInfo.GlGraphicDocument.DriverDutyVerticalScroll = scheduleContainer.GetDriverDutyVerticalScroll();

            var world = glDocumentInfo.GlWorld;
            // The duty level heights cleared here are recreated inline further down, not through
            // the Store helpers, so the level-moved flags on scheduleContainer are left as they
            // were.
            world.GlDocument.Graphic.ClearElements("TripsNodeHeights", "LevelHeight");
            world.GlDocument.Graphic.ClearElements("VehicleDutiesLevelsHeights");
            world.GlDocument.Graphic.ClearElements("DriverDutiesLevelsHeights");
            var orderedDictionary = scheduleContainer.TripsScheduleControl.GetLevelsHeight();
            // Filter the lines
            if (!IsFilteringLines) {
                // Filtered lines and vehicle duties are cleared only when their filter is off;
                // when a filter is on, the selected items are added.
                world.GlDocument.Graphic.ClearFilteredLines();
            } else {
                foreach (var key in TripsNodesHeights.Keys) {
                    if (!orderedDictionary.Contains(key)) {
                        orderedDictionary.Add(key, TripsNodesHeights[key]);
                    }
                }
                var filteredLines = GetSelectFilteredLines();
                foreach (var selectedLine in filteredLines) {
                    // The selected line object is passed to AddFilteredLine as it is, without the
                    // network lookup by key that SaveFile performs.
                    world.GlDocument.Graphic.AddFilteredLine(selectedLine);
                }
            }
            // Filter the vehicle duties
            if (!IsFilteringVehicleDuties) {
                world.GlDocument.Graphic.ClearFilteredVehicleDuties();
            } else {
                foreach (var key in TripsNodesHeights.Keys) {
                    if (!orderedDictionary.Contains(key)) {
                        orderedDictionary.Add(key, TripsNodesHeights[key]);
                    }
                }
                var filteredVehicleDuties = GetSelectFilteredVehicleDuties();
                foreach (var vehicleDuty in filteredVehicleDuties) {
                    world.GlDocument.Graphic.AddFilteredVehicleDuty(vehicleDuty);
                }
            }
            foreach (var key in orderedDictionary.Keys) {
                var tripLevelHeight = world.GlDocument.Graphic.CreateTripsNodeHeight();
                tripLevelHeight.LevelId = (int)key;
                tripLevelHeight.Value = (double)orderedDictionary[key];
            }

            glDocumentInfo.GlGraphicDocument.TripsLineStyleNormal = scheduleContainer.TripsLineStyleNormal;
            glDocumentInfo.GlGraphicDocument.HoursWidth = scheduleContainer.GetHoursWidth();
            glDocumentInfo.GlGraphicDocument.TripsLineColors = TripsLineColorsConverter.Convert(scheduleContainer.TripsLineColors);
            glDocumentInfo.GlGraphicDocument.TripsHourLinesVisible = cbxShowHideTripsHoursLines.IsChecked;
            glDocumentInfo.GlGraphicDocument.TripsLevelsLinesVisible = cbxShowHideTripsLevelsLines.IsChecked;

            glDocumentInfo.GlWorld.GlDocument.Graphic.VehicleDutyControlHeight = scheduleContainer.VehicleDutyControlHeight;
            glDocumentInfo.GlWorld.GlDocument.Graphic.IsVehicleDutyControlExpanded = scheduleContainer.IsVehicleDutyControlExpanded;
            // Vehicle duty heights are unboxed with a direct double cast instead of the TryParse
            // path used by StoreVehicleDutiesLevelsHeightsInformation, so a value that is not a
            // boxed double throws here.
            var vehicleDutyLevelsHeights = scheduleContainer.VehicleDutyScheduleControl.GetLevelsHeight();
            foreach (var key in vehicleDutyLevelsHeights.Keys) {
                var vehicleDutyLevelHeight = world.GlDocument.Graphic.CreateVehicleDutyLevelHeight();
                vehicleDutyLevelHeight.LevelId = (int)key;
                vehicleDutyLevelHeight.Value = (double)vehicleDutyLevelsHeights[key];
            }
            glDocumentInfo.GlGraphicDocument.VehicleDutiesHourLinesVisible = cbxShowHideVehicleDutiesHoursLines.IsChecked.Value;
            glDocumentInfo.GlGraphicDocument.VehicleDutiesWorkBlockEdgesVisible = cbxShowHideVehicleDutiesWorkBlockEdges.IsChecked.Value;

            glDocumentInfo.GlWorld.GlDocument.Graphic.DriverDutyControlHeight = scheduleContainer.DriverDutyControlHeight;
            glDocumentInfo.GlWorld.GlDocument.Graphic.IsDriverDutyControlExpanded = scheduleContainer.IsDriverDutyControlExpanded;
            // Driver duty heights are rebuilt the same way as the vehicle duty ones, with the same
            // direct cast.
            var driverDutyLevelsHeights = scheduleContainer.DriverDutyScheduleControl.GetLevelsHeight();
            foreach (var key in driverDutyLevelsHeights.Keys) {
                var driverDutyLevelHeight = world.GlDocument.Graphic.CreateDriverDutyLevelHeight();
                driverDutyLevelHeight.LevelId = (int)key;
                driverDutyLevelHeight.Value = (double)driverDutyLevelsHeights[key];
            }
            glDocumentInfo.GlGraphicDocument.DriverDutiesHourLinesVisible = cbxShowHideDriverDutiesHoursLines.IsChecked.Value;
            glDocumentInfo.GlGraphicDocument.DriverDutiesWorkBlockEdgesVisible = cbxShowHideDriverDutiesWorkBlockEdges.IsChecked.Value;
            // Commits all the graphic edits above on the live world before the info object is
            // returned.
            world.ConfirmChanges(false);
            return glDocumentInfo;
        }

        /// <summary>
        /// Convenience overload that always forwards with true to the boolean OpenFile overload.
        /// </summary>
        public void OpenFile() {
            OpenFile(true);
        }

        #endregion
    }
}
