/*
 * Ribbon command handlers and schedule-graphic trip callbacks for the main window. Most commands
 * open a modal editor owned by the main window over the shared _glElements and apply a stored
 * window definition first. When the dialog is accepted, or the command always needs it, they show
 * a wait cursor while duties, trips, validation, filters or the line list are refreshed. Simple
 * trip callbacks are passed on to TripsGuiEvents. Multi-trip drag, delete and periodic creation
 * change the schedule and then finish with ConfirmChanges or CancelChanges on GlWorld. Work-block
 * insertion drives the vehicle-duty and driver-duty schedule controls together and switches zoom
 * off while inserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Controls.Ribbon;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GraphicElementsDomainConverters;
using LanvoLor.GUI.GuiEvents;
using LanvoLor.GUI.Forms;
using LanvoLor.GUI.Forms.CrewTravelTimes;
using LanvoLor.GUI.Forms.DriverDutyTypes;
using LanvoLor.GUI.Forms.GeoMap;
using LanvoLor.GUI.Forms.Lines;
using LanvoLor.GUI.Forms.Nodes;
using LanvoLor.GUI.Forms.Paths;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Forms.VehicleTypes;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.GUI.Properties;
using Dradetro.GraphicElements.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Dradetro.WPF.UI.Controls;
using ScheduleContainer = Dradetro.GraphicElements.Controls.ScheduleContainer;
using Trip = LanvoLor.Domain.Schedule.Trip;
using TripsColors = LanvoLor.Domain.TripsColors;

namespace LanvoLor.GUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        #region Executed Commands

        /// <summary>
        /// Opens the geographic map modally over the shared elements and applies the definition
        /// stored under "map" before showing it. Nothing is refreshed after it closes, and any
        /// exception is reported through GistErrors instead of escaping the command.
        /// </summary>
        internal void MapCommandExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                var mapWindow = new GeoMapWindow(_glElements)
                {
                    Owner = GetWindow(this)
                };

                GLWindowDefinitions.ApplyGLWindowDefinition("map", mapWindow);
                mapWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// The nodes window also receives this main window besides the shared elements. The handler
        /// does no follow-up refresh after the dialog closes.
        /// </summary>
        private void NodeCommandExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                var nodesWindow = new NodesWindow(_glElements, this) { Owner = GetWindow(this) };
                GLWindowDefinitions.ApplyGLWindowDefinition("node", nodesWindow);
                nodesWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Edits the crew travel time matrix of the document; validation is refreshed only when the
        /// dialog is accepted.
        /// </summary>
        private void NodesCrewTravelTimesCommandExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                var nodesCrewTravelTimesMatrixWindow = new NodesCrewTravelTimesMatrixWindow(_glElements.GlWorld.GlDocument)
                {
                    Owner = GetWindow(this)
                };

                var dr = nodesCrewTravelTimesMatrixWindow.ShowDialog();
                // ShowDialog returns a nullable bool, so both null and false mean the dialog was
                // not accepted and nothing is revalidated.
                if (dr == null || !dr.Value) return;

                // The chained assignment sets the wait cursor both on this window and as the
                // application-wide override; both are cleared together below.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                // Driver duty validation is recomputed because travel times between nodes feed
                // into it.
                _glElements.RefreshDriverDutiesValidation(true);

                // The validation popup is rebuilt for the current selection, and a selected driver
                // duty takes precedence over a selected vehicle duty; with neither selected the
                // popup is left as it is.
                if (SelectedDriverDuty != null)
                {
                    DutiesGuiEvents.SetValidationWindowContent(SelectedDriverDuty, _validationPopup);
                }
                else if (SelectedVehicleDuty != null)
                {
                    DutiesGuiEvents.SetValidationWindowContent(SelectedVehicleDuty, _validationPopup);
                }

                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Opens the paths editor modally with the definition stored under "path"; no refresh
        /// follows.
        /// </summary>
        private void PathsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // create window
                var pathsWindow = new PathsWindow(_glElements)
                {
                    Owner = GetWindow(this)
                };

                GLWindowDefinitions.ApplyGLWindowDefinition("path", pathsWindow);
                pathsWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Opens the lines editor, then always rebuilds the line list whatever way the dialog was
        /// closed, because LinesWindow's result is not inspected.
        /// </summary>
        private void LinesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // create window
                var linesWindow = new LinesWindow(_glElements)
                {
                    Owner = GetWindow(this)
                };

                GLWindowDefinitions.ApplyGLWindowDefinition("line", linesWindow);
                linesWindow.ShowDialog();

                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                UpdateLineList();
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Opens the vehicle types editor modally with the definition stored under "vehicleType";
        /// no refresh follows.
        /// </summary>
        private void VehicleTypesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // create window
                var vehicleTypesWindow = new VehicleTypesWindow(_glElements)
                {
                    Owner = GetWindow(this)
                };

                GLWindowDefinitions.ApplyGLWindowDefinition("vehicleType", vehicleTypesWindow);
                vehicleTypesWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void TripsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TripsList();
        }

        /// <summary>
        /// Shared by the ribbon command and any other caller that needs the trips list. After the
        /// dialog closes, the filtered view is rebuilt only when a line, vehicle duty or driver
        /// duty filter is active. With no filter active it returns at once without a wait cursor.
        /// </summary>
        private void TripsList()
        {
            try
            {
                // create window
                var tripsWindow = new TripsWindow(_glElements)
                {
                    Owner = GetWindow(this)
                };

                GLWindowDefinitions.ApplyGLWindowDefinition("trip", tripsWindow);
                tripsWindow.ShowDialog();

                if (!IsFilteringLines && !IsFilteringVehicleDuties && !IsFilteringDriverDuties) return;

                Cursor waitCursor = Cursors.Wait;
                Mouse.OverrideCursor = waitCursor;
                Cursor = waitCursor;

                ApplyFilter(true);

                Mouse.OverrideCursor = null;
                Cursor = null;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Both this handler and VehicleDutyList hand the work to DutiesGuiEvents with this window,
        /// so the command path and the code path open the same list.
        /// </summary>
        private void VehicleDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DutiesGuiEvents.VehicleDutiesList(this);
        }

        private void VehicleDutyList()
        {
            DutiesGuiEvents.VehicleDutiesList(this);
        }

        /// <summary>
        /// Both this handler and DriverDutyList delegate to DutiesGuiEvents.DriverDutiesList with
        /// this window.
        /// </summary>
        private void DriverDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DutiesGuiEvents.DriverDutiesList(this);
        }

        private void DriverDutyList()
        {
            DutiesGuiEvents.DriverDutiesList(this);
        }

        /// <summary>
        /// Opens the driver duty types editor; duties are redrawn only when the window reports
        /// through IsToRefreshDriverDuties that its changes require it.
        /// </summary>
        private void DriverDutyTypeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var driverDutyTypesWindow = new DriverDutyTypesWindow(_glElements)
                                            {
                                                Owner = GetWindow(this)
                                            };

                GLWindowDefinitions.ApplyGLWindowDefinition("driverDutyType", driverDutyTypesWindow);
                driverDutyTypesWindow.ShowDialog();

                if (driverDutyTypesWindow.IsToRefreshDriverDuties)
                {
                    Mouse.OverrideCursor = Cursor = Cursors.Wait;

                    _glElements.RefreshDuties(true);

                    Cursor = null;
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// The three trip insertion commands only switch button and insertion state; the trip
        /// itself is created later by TripNormalCreated or TripEmptyCreated when drawing finishes.
        /// </summary>
        private void InsertTripsNewTrip_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DisableOtherButtonsInsertingTrip();
        }

        private void InsertTripsNewEmptyTrip_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DisableOtherButtonsInsertingEmptyTrip();
        }

        private void InsertTripsNewInformationPoints_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DisableOtherButtonsInsertingInformationPoint();
        }

        /// <summary>
        /// The toggle's new checked state becomes the insertion mode for both duty controls;
        /// IsChecked.Value requires the button to be either checked or unchecked, not null.
        /// </summary>
        private void InsertWorkBlocksNewWorkBlockVehicleDuty_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var isInserting = btnInsertNewWorkBlockVehicleDuty.IsChecked.Value;
            InsertNewWorkBlock(isInserting);
        }

        private void InsertWorkBlocksNewWorkBlockDriverDuty_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var isInserting = btnInsertNewWorkBlockDriverDuty.IsChecked.Value;
            InsertNewWorkBlock(isInserting);
        }

        /// <summary>
        /// Keeps both insert buttons and both duty schedule controls in the same mode, so pressing
        /// either button starts or stops work-block insertion everywhere.
        /// </summary>
        private void InsertNewWorkBlock(bool isInserting)
        {
            btnInsertNewWorkBlockVehicleDuty.IsChecked = isInserting;
            btnInsertNewWorkBlockDriverDuty.IsChecked = isInserting;

            scheduleContainer.VehicleDutyScheduleControl.IsDrawingWorkBlock = isInserting;
            scheduleContainer.DriverDutyScheduleControl.IsDrawingWorkBlock = isInserting;

            // Leaving insertion mode discards any partly drawn work block on both controls before
            // zoom buttons are restored from each control's state.
            if (!isInserting) 
            {
                scheduleContainer.VehicleDutyScheduleControl.ClearInsertingWorkBlock();
                scheduleContainer.DriverDutyScheduleControl.ClearInsertingWorkBlock();
                
                // re-enables zoom if inserts a work block and the undoes the work block insertion without inserting
                // any work block
                ZoomDisabled = false;
                MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.VehicleDuties);
                MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, ScheduleControlTypes.DriverDuties);
            }
            else // disable zoom if inserting a work block
            {
                // While inserting, zoom is flagged off and its buttons are disabled on both
                // controls.
                ZoomDisabled = true;
                MainWindowClass.disableZoomButtonsStatus(this, scheduleContainer, ScheduleControlTypes.VehicleDuties);
                MainWindowClass.disableZoomButtonsStatus(this, scheduleContainer, ScheduleControlTypes.DriverDuties);
            }

            // Locking existing work blocks and setting IsInserting run in both branches, so they
            // always end up matching isInserting.
            scheduleContainer.VehicleDutyScheduleControl.LockWorkBlocks(isInserting);
            scheduleContainer.DriverDutyScheduleControl.LockWorkBlocks(isInserting);
            scheduleContainer.VehicleDutyScheduleControl.IsInserting = isInserting;
            scheduleContainer.DriverDutyScheduleControl.IsInserting = isInserting;
        }

        /// <summary>
        /// Flips the auto-adjust toggle; an unchecked or null state becomes checked.
        /// </summary>
        internal void AutoAdjustVehicleDutiesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (toggleButtonAutoAdjustVehicleDuties.IsChecked == true)
                toggleButtonAutoAdjustVehicleDuties.IsChecked = false;
            else
                toggleButtonAutoAdjustVehicleDuties.IsChecked = true;
        }

        /// <summary>
        /// Same flip as the vehicle duty toggle: only a checked state becomes unchecked, anything
        /// else becomes checked.
        /// </summary>
        internal void AutoAdjustDriverDutiesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (toggleButtonAutoAdjustDriverDuties.IsChecked == true)
                toggleButtonAutoAdjustDriverDuties.IsChecked = false;
            else
                toggleButtonAutoAdjustDriverDuties.IsChecked = true;
        }

        /// <summary>
        /// The generator window is opened with IsAllDriverDuties set, and driver duties are redrawn
        /// only if the dialog is accepted.
        /// </summary>
        private void GenerateCrewTravelTimesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var generateCrewTravelTimesWindow = new GenerateCrewTravelTimesWindow(_glElements)
                {
                    Owner = GetWindow(this),
                    IsAllDriverDuties = true
                };

                var dr = generateCrewTravelTimesWindow.ShowDialog();
                if (dr == null || !dr.Value) return;

                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                _glElements.RefreshDriverDuties(true);

                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// After an accepted dialog, changes made by the break window are committed through
        /// ConfirmChanges before the duties are redrawn.
        /// </summary>
        private void BreakWorkBlocksCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var breakWorkBlocksWindow = new BreakWorkBlocksWindow(_glElements)
                {
                    Owner = GetWindow(this)
                };

                var dr = breakWorkBlocksWindow.ShowDialog();

                if (dr == null || !dr.Value) return;

                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                _glElements.GlWorld.ConfirmChanges();
                _glElements.RefreshDuties(true);

                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Opens the trip editor for one trip; isReadOnly comes from the graphic control's menu
        /// item.
        /// </summary>
        private void TripEditClick(int tripId, bool isReadOnly)
        {
            TripsGuiEvents.EditTrip(this, _glElements, tripId, isReadOnly);
        }

        /// <summary>
        /// Cut, copy and paste are handed to TripsGuiEvents with the selected trip ids, or the time
        /// position for paste.
        /// </summary>
        private void TripCutClick(List<int> tripsIds)
        {
            TripsGuiEvents.TripCutClick(this, _glElements, tripsIds);
        }

        private void TripCopyClick(List<int> tripsIds)
        {
            TripsGuiEvents.TripCopyClick(this, _glElements, tripsIds);
        }

        private void TripPasteClick(int time)
        {
            TripsGuiEvents.TripPasteClick(this, _glElements, time);
        }

        /// <summary>
        /// A double click always opens the trip editor in editable mode.
        /// </summary>
        private void TripDoubleClick(int tripId)
        {
            TripsGuiEvents.EditTrip(this, _glElements, tripId, false);
        }

        /// <summary>
        /// Builds a normal trip from the drawn node and time list; the false argument marks it as
        /// not an empty trip.
        /// </summary>
        private void TripNormalCreated(List<NodeIdTime> tripPassingTimeList)
        {
            CreateTripFromGraphicControl(tripPassingTimeList, false);

            // With single insertion enabled the insert button is unchecked after one trip, which
            // ends insertion; DisableOtherButtonsInsertingTrip runs in either case.
            if (Settings.Default.IsSingleInsertion)
            {
                btnInsertNewTrip.IsChecked = false;
            }

            DisableOtherButtonsInsertingTrip();
        }

        /// <summary>
        /// Same as TripNormalCreated, but the true argument creates an empty trip and the
        /// empty-trip button is the one unchecked.
        /// </summary>
        private void TripEmptyCreated(List<NodeIdTime> tripPassingTimeList)
        {
            CreateTripFromGraphicControl(tripPassingTimeList, true);
            
            if (Settings.Default.IsSingleInsertion)
            {
                btnInsertNewEmptyTrip.IsChecked = false;
            }

            DisableOtherButtonsInsertingEmptyTrip();
        }

        /// <summary>
        /// Single-trip drag: commits changes, shows the drag trip window and validates, all in one
        /// call.
        /// </summary>
        private void TripDragCompleted(int dislocation, int tripId)
        {
            TripsGuiEvents.TripDragCompleted(this, _glElements, dislocation, tripId, true, true, true);
        }

        /// <summary>
        /// Lets a caller move a trip without committing, without the drag window or without
        /// validation, as TripsDragCompleted does for each trip of a group.
        /// </summary>
        private void TripDragCompleted(int dislocation, int tripId, bool isToCommitChanges, bool showDragTripWindow, bool isToValidate)
        {
            TripsGuiEvents.TripDragCompleted(this, _glElements, dislocation, tripId, isToCommitChanges, showDragTripWindow, isToValidate);
        }

        /// <summary>
        /// Moves several trips as one unit: a single question is asked, every trip is moved without
        /// commit, then trips are validated in order. The first invalid trip stops the loop and all
        /// moves are cancelled together. For example, with three trips where the second fails
        /// validation, only the first is redrawn, and CancelChanges discards all three moves.
        /// </summary>
        private void TripsDragCompleted(int dislocation, ICollection<int> tripsIds)
        {
            if (!Messages.ShowYesNo(this, MyResources["trips_DragTrip_YesNo_WindowTitle"].ToString(), MyResources["trips_DragTrip_YesNo_WindowMessage"].ToString()))
            {
                return;
            }

            bool isValid = true;
            var draggedTrips = new List<Trip>();

            foreach (int tripId in tripsIds)
            {
                TripDragCompleted(dislocation, tripId, false, false, false);
                // The trip is read back from the schedule after the move so validation and refresh
                // see the shifted trip.
                draggedTrips.Add(_glElements.GlWorld.GlDocument.Schedule.GetTrip(tripId));
            }

            // Created lazily on the first valid trip and reused for all later refreshes, so no
            // validator is built when the first trip already fails.
            DynamicVisualValidation dynamicVisualValidation = null;

            foreach (Trip trip in draggedTrips)
            {
                // Validation here passes false and true as the last two arguments, unlike the
                // single-trip path which validates inside TripDragCompleted.
                isValid &= TripsGuiEvents.ValidateDragTripChanges(this, _glElements, trip, false, true);
                if (!isValid)
                {
                    break;
                }

                // The wait cursor is set and cleared around each single trip refresh rather than
                // around the whole loop.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                if (dynamicVisualValidation == null)
                {
                    dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, _glElements.GlWorld.GlDocument);
                }

                _glElements.RefreshTrip(trip, Operations.Update, dynamicVisualValidation);

                Cursor = null;
                Mouse.OverrideCursor = null;
            }

            if (isValid)
            {
                _glElements.GlWorld.ConfirmChanges();
                return;
            }

            _glElements.GlWorld.CancelChanges();
        }

        /// <summary>
        /// An empty id collection does nothing; otherwise singular or plural resource keys are
        /// picked from the count, so one id uses the single-trip title and question.
        /// </summary>
        private void TripsDeleteClick(ICollection<int> tripsIds)
        {
            if (tripsIds.Count == 0) return;

            bool isDeleteSeveralTrips = tripsIds.Count > 1;

            string question = (isDeleteSeveralTrips) ? "trip_QuestionDeleteTrips" : "trip_QuestionDeleteTrip";
            string windowTitle = (isDeleteSeveralTrips) ? "trip_DeleteTripsFromGraphicWindowTitle" : "trip_DeleteTripFromGraphicWindowTitle";

            if (!Messages.ShowYesNo(this, MyResources[windowTitle].ToString(), MyResources[question].ToString()))
            {
                return;
            }

            var tripDeleted = new List<Trip>();
            var schedule = _glElements.GlWorld.GlDocument.Schedule;
            bool tripIsUsed = false;
            bool userContinueDeleteTripUsed = false;
            // TripAction is used only to ask whether a trip is in use before its removal.
            IAction<Trip> tripActionBl = new TripAction(_glElements.GlWorld.GlDocument);

            foreach (var tripId in tripsIds)
            {
                Trip tripToDelete = schedule.GetTrip(tripId);

                // IsUsed is queried only until the first used trip is found; after that no further
                // trip is checked. The in-use question is asked at most once. For ids 5, 7 and 9
                // where 7 is used, answering yes removes 7 and 9 without checking 9.
                if (!tripIsUsed)
                {
                    tripIsUsed = tripActionBl.IsUsed(tripToDelete);
                }

                // If the planner declines here, the pending removals of trips earlier in the loop
                // are cancelled before the method returns.
                if (!userContinueDeleteTripUsed && tripIsUsed)
                {
                    if (!Messages.ShowYesNo(this, MyResources[windowTitle].ToString(), MyResources["trip_DeleteTripInUse"].ToString()))
                    {
                        _glElements.GlWorld.CancelChanges();
                        return;
                    }

                    userContinueDeleteTripUsed = true;
                }

                // The removal is staged on the schedule; it becomes permanent only with
                // ConfirmChanges after the loop.
                schedule.RemoveTrip(tripToDelete);
                tripDeleted.Add(tripToDelete);
            }

            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            // The graphic is updated for all deleted trips before the changes are confirmed, and
            // the detail status bar is cleared afterwards.
            _glElements.RefreshTrips(tripDeleted, Operations.Delete);
            Cursor = null;
            Mouse.OverrideCursor = null;
            _glElements.GlWorld.ConfirmChanges();
            _glElements.ClearGridDetailStatus(gridDetailsStatusBar);
        }

        /// <summary>
        /// Ids that the schedule cannot resolve are skipped; the periodic trips window is opened
        /// even if none remain.
        /// </summary>
        private void CreatePeriodicTripsClick(ICollection<int> tripsIds)
        {
            if (tripsIds.Count == 0) return;

            GlDocument glDocument = _glElements.GlWorld.GlDocument;
            Domain.Schedule.Schedule schedule = glDocument.Schedule;
            List<Trip> tripsList = new List<Trip>();
            Trip trip;

            foreach (var i in tripsIds)
            {
                trip = schedule.GetTrip(i);
                if (trip == null) continue;

                tripsList.Add(trip);
            }

            var createPeriodicTripsWindow = new CreatePeriodicTripsWindow(glDocument, tripsList)
            {
                Owner = this
            };

            var dr = createPeriodicTripsWindow.ShowDialog();

            // Only an accepted dialog redraws all trips and commits the created trips.
            if (dr == null || !dr.Value) return;

            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            _glElements.RefreshTrips(true);
            _glElements.GlWorld.ConfirmChanges();
            Cursor = null;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Expands the given trips into a selection according to selectedOption. Ids the schedule
        /// cannot resolve are skipped. The resulting id list replaces the schedule container's
        /// selection.
        /// </summary>
        private void SelectTripsClick(List<int> tripsIds, int selectedOption)
        {
            if (tripsIds.Count == 0) return;

            GlDocument glDocument = _glElements.GlWorld.GlDocument;
            Domain.Schedule.Schedule schedule = glDocument.Schedule;
            List<Trip> tripsList = new List<Trip>();
            Trip trip;

            foreach (var i in tripsIds)
            {
                trip = schedule.GetTrip(i);
                if (trip == null) continue;

                tripsList.Add(trip);
            }

            // The integer comes from the graphic control's menu; a value outside the handled
            // SelectTrips cases throws ArgumentOutOfRangeException, but only if at least one trip
            // was resolved.
            var selection = (SelectTrips)selectedOption;

            List<int> trips = new List<int>();

            foreach (var fTrip in tripsList)
            {
                Path path = fTrip.Path;

                switch (selection)
                {
                    case SelectTrips.AllSameVehicle:
                    case SelectTrips.AllSamePath:

                        // AllSamePath uses the same duty expansion as AllSameVehicle but keeps
                        // only trips whose Path equals the source trip's path.
                        bool restricted = (selection == SelectTrips.AllSamePath);

                        // Which duties count as related depends on how trips are currently
                        // coloured: driver duties when coloured by driver duty, vehicle duties
                        // when coloured by vehicle duty.
                        var linesColor = TripsLineColorsConverter.Convert(scheduleContainer.TripsLineColors);

                        switch (linesColor)
                        {
                            // With Lines or no colouring these options add no trips.
                            case TripsColors.Lines:
                            case TripsColors.None:
                                break;
                            case TripsColors.DriverDuty:
                                // Every trip of every driver duty on the source trip's work blocks
                                // is added once. For example, if trip A's work block has a driver
                                // duty with trips A, B and C, AllSameVehicle adds A, B and C,
                                // while AllSamePath adds only those on A's path.
                                foreach (var wb in fTrip.WorkBlocks)
                                {
                                    foreach (var dd in wb.DriverDuties)
                                    {
                                        foreach (var t in dd.Trips)
                                        {
                                            // The Contains check keeps ids unique across source
                                            // trips and duties that share trips.
                                            if (!trips.Contains(t.Id))
                                            {
                                                if (!restricted || t.Path == path)
                                                {
                                                    trips.Add(t.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            case TripsColors.VehicleDuty:
                                // Same expansion as the driver duty case, walking the vehicle
                                // duties of each work block instead.
                                foreach (var wb in fTrip.WorkBlocks)
                                {
                                    foreach (var vd in wb.VehicleDuties)
                                    {
                                        foreach (var t in vd.Trips)
                                        {
                                            if (!trips.Contains(t.Id))
                                            {
                                                if (!restricted || t.Path == path)
                                                {
                                                    trips.Add(t.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        break;
                    // Adds every trip in the schedule whose path equals the source trip's path,
                    // with no duty lookup and no duplicate check.
                    case SelectTrips.AllSamePathAndDateTime:
                        foreach (var t in schedule.Trips)
                        {
                            if (path == t.Path)
                            {
                                trips.Add(t.Id);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            _glElements.ScheduleContainer.SelectTrips(trips);
        }

        /// <summary>
        /// Shows the current displacement of a passing-time drag as one extra column in the details
        /// status bar. _isFirstDrag tells whether a column from an earlier delta is present. After
        /// the first delta, that column's label and column definition are removed before the new
        /// one is added, so only the latest value is shown.
        /// </summary>
        private void TripPassingTimeDragDelta(string displacementText)
        {
            if (!_isFirstDrag)
            {
                gridDetailsStatusBar.Children.RemoveAt(gridDetailsStatusBar.Children.Count - 1);
                gridDetailsStatusBar.ColumnDefinitions.RemoveAt(gridDetailsStatusBar.ColumnDefinitions.Count - 1);
            }

            _isFirstDrag = false;

            List<string> tripPassingTimeValuesText = new List<string> 
                                                     { 
                                                         displacementText
                                                     };

            List<string> tripPassingTimeHeaderValuesText = new List<string> 
                                                           {
                                                               MyResources["Trip_Displacement"].ToString()
                                                           };

            // One header label and one value label are built from the two single-item lists.
            CreateLablesForGridetailsStatus(tripPassingTimeValuesText, tripPassingTimeHeaderValuesText);
        }

        #endregion
    }
}
