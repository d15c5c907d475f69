/*
 * Handles callbacks from the vehicle-duty and driver-duty schedule controls. They remove, edit or
 * view trips in work blocks, snap work block bounds to their trips, create, edit, recolour and
 * delete duties, generate crew travel times, and move work blocks between driver duties. Most
 * handlers find the domain object by id with linear scans of the schedule in
 * _glElements.GlWorld.GlDocument. They then change it directly or open a modal edit window, and on
 * success commit and redraw through _glElements. The two auto-adjust toggle buttons are read on
 * each call and passed on as plain booleans. Several handlers only forward their arguments to
 * DutiesGuiEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using DeployLX.Licensing.v4;
using Microsoft.Windows.Controls.Ribbon;
using Dradetro.AddinFramework;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms;
using LanvoLor.GUI.Forms.CrewTravelTimes;
using LanvoLor.GUI.Forms.DriverDuties;
using LanvoLor.GUI.Forms.VehicleDuties;
using LanvoLor.GUI.GuiEvents;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using Dradetro.WPF.UI.Controls;
using DriverDutyDomain = LanvoLor.Domain.Schedule.DriverDuty;

namespace LanvoLor.GUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        #region VEHICLE DUTIES

        /// <summary>
        /// Removes one trip from a vehicle duty's work block after a Yes/No confirmation. The trip
        /// is matched by id within workBlock.Trips only. If no trip matches, or the user answers
        /// No, nothing is removed. ValidateAndFinalizeChangesVehicleDuty still runs in those cases,
        /// because it sits outside the loop and depends only on the duty and block having been
        /// found.
        /// </summary>
        private void VehicleDutyWorkBlockDeleteTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            VehicleDuty vDuty;
            WorkBlock workBlock;
            GetVehicleDutyAndWorkBlock(dutyId, workBlockId, out vDuty, out workBlock);
            if (vDuty != null && workBlock != null)
            {
                bool showDialog = false;
                DynamicVisualValidation validation = null;
                VehicleDutyAction vDutyAction = null;
                foreach (Trip trip in workBlock.Trips)
                    if (trip.Id == tripId)
                    {
                        // The resource text holds literal backslash-n sequences, which are turned
                        // into real line breaks before the trip name is formatted in as the first
                        // placeholder.
                        string message = String.Format(MyResources["MainWindow_ConfirmDeleteWorkBlockTrip_WindowMessage"].ToString().Replace("\\n", Environment.NewLine), trip.Name);
                        if (!showDialog && !Messages.ShowYesNo(this, (String)MyResources["MainWindow_ConfirmDeleteWorkBlockTrip_WindowTitle"], message))
                            break;

                        // The chained assignment sets both the application-wide mouse override and
                        // this window's own cursor to the wait cursor. Both are cleared together
                        // after the work.
                        Mouse.OverrideCursor = Cursor = Cursors.Wait;

                        // The action and the validation object are created on first use inside the
                        // loop. The loop breaks after the first matching trip, so each is built at
                        // most once per call.
                        if (vDutyAction == null)
                            vDutyAction = new VehicleDutyAction(_glElements.GlWorld.GlDocument);
                        // Each flag is true only when its toggle is checked; an unchecked or
                        // indeterminate (null) toggle gives false. Here the driver-duties flag
                        // comes first and the vehicle-duties flag second, the reverse of the order
                        // the edit window constructors below take.
                        vDutyAction.RemoveTrip(vDuty, trip, toggleButtonAutoAdjustDriverDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustDriverDuties.IsChecked.HasValue,
                                                           toggleButtonAutoAdjustVehicleDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustVehicleDuties.IsChecked.HasValue);
                        if (validation == null)
                            validation = new DynamicVisualValidation(Application.Current.Resources, _glElements.GlWorld.GlDocument);
                        // The removed trip is redrawn twice with the same validation object: first
                        // as an update in the duties scope, then as a delete in the trips scope.
                        _glElements.RefreshTrip(trip, Domain.Operations.Update, OperationScope.Duties, validation);
                        _glElements.RefreshTrip(trip, Domain.Operations.Delete, OperationScope.Trips, validation);

                        Cursor = Mouse.OverrideCursor = null;
                        break;
                    }
                // The block's driver duties are passed along with the vehicle duty, so the duties
                // sharing this work block are finalized together with it.
                ValidateAndFinalizeChangesVehicleDuty(vDuty, workBlock.DriverDuties);
            }
        }

        /// <summary>
        /// Opens the trip editor only when both the duty id and the work block id resolve. The trip
        /// id is not checked against the block here. The view handler below differs only by passing
        /// true instead of false.
        /// </summary>
        private void VehicleDutyWorkBlockEditTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            VehicleDuty vDuty;
            WorkBlock workBlock;
            GetVehicleDutyAndWorkBlock(dutyId, workBlockId, out vDuty, out workBlock);
            if (vDuty != null && workBlock != null)
            {
                TripEditClick(tripId, false);
            }
        }

        private void VehicleDutyWorkBlockViewTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            VehicleDuty vDuty;
            WorkBlock workBlock;
            GetVehicleDutyAndWorkBlock(dutyId, workBlockId, out vDuty, out workBlock);
            if (vDuty != null && workBlock != null)
            {
                TripEditClick(tripId, true);
            }
        }

        /// <summary>
        /// Resolves both ids by linear scan, setting both outputs to null first so callers can
        /// simply test them. The block is searched only inside the matching duty. A block id that
        /// belongs to another duty therefore leaves workBlockOut null while vehicleDutyOut is set.
        /// An exception is reported and leaves whatever had been found up to that point.
        /// </summary>
        private void GetVehicleDutyAndWorkBlock(int dutyId, int workBlockId, out VehicleDuty vehicleDutyOut, out WorkBlock workBlockOut)
        {
            vehicleDutyOut = null;
            workBlockOut = null;
            try
            {
                GlDocument glDocument = _glElements.GlWorld.GlDocument;
                IEnumerable<VehicleDuty> vehicleDuties = glDocument.Schedule.VehicleDuties;
                foreach (VehicleDuty currentVDuty in vehicleDuties)
                {
                    if (currentVDuty.Id == dutyId)
                    {
                        vehicleDutyOut = currentVDuty;
                        foreach (WorkBlock currentWorkBlock in currentVDuty.WorkBlocks)
                            if (currentWorkBlock.Id == workBlockId)
                            {
                                workBlockOut = currentWorkBlock;
                                break;
                            }
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Moves the work block's start to the first trip of OrderedTrips, copying both its time
        /// and its start node. For example, a first trip with StartTimeInt 420 makes StartTime 420.
        /// A block with no trips is left unchanged and nothing is committed.
        /// </summary>
        private void VehicleDutyWorkBlockSnapToTripStart(int vehicleDutyId, int workBlockId)
        {
            VehicleDuty vDuty;
            WorkBlock workBlock;

            this.GetVehicleDutyAndWorkBlock(vehicleDutyId, workBlockId, out vDuty, out workBlock);
            if (vDuty != null && workBlock != null)
            {
                var firstTrip = workBlock.OrderedTrips.FirstOrDefault();
                if (firstTrip != null)
                {
                    workBlock.StartTime = firstTrip.StartTimeInt;
                    workBlock.StartNode = firstTrip.StartNode;
                    // The new bounds are committed before the block is redrawn and before the
                    // validation toolbox is refreshed for the owning vehicle duty.
                    _glElements.GlWorld.ConfirmChanges();
                    _glElements.RefreshWorkBlock(workBlock);
                    DutiesGuiEvents.UpdateValidationToolboxWindow(this, vDuty);
                }
            }
        }

        /// <summary>
        /// Mirror of the start snap: the block's end time and end node are taken from the last trip
        /// of OrderedTrips. An empty block is left as is.
        /// </summary>
        private void VehicleDutyWorkBlockSnapToTripEnd(int vehicleDutyId, int workBlockId)
        {
            VehicleDuty vDuty;
            WorkBlock workBlock;

            this.GetVehicleDutyAndWorkBlock(vehicleDutyId, workBlockId, out vDuty, out workBlock);
            if (vDuty != null && workBlock != null)
            {
                var lastTrip = workBlock.OrderedTrips.LastOrDefault();
                if (lastTrip != null)
                {
                    workBlock.EndTime = lastTrip.EndTimeInt;
                    workBlock.EndNode = lastTrip.EndNode;
                    _glElements.GlWorld.ConfirmChanges();
                    _glElements.RefreshWorkBlock(workBlock);
                    DutiesGuiEvents.UpdateValidationToolboxWindow(this, vDuty);
                }
            }
        }

        /// <summary>
        /// Creates a vehicle duty through a modal window. The window does not hand back the new
        /// duty. After a successful dialog, the schedule's last vehicle duty is taken as the new
        /// one, added to the drawing, and each of its trips is redrawn as an update in the duties
        /// scope.
        /// </summary>
        private void VehicleDutyLevelAdd()
        {
            try
            {
                // Unlike RemoveTrip above, the vehicle-duties flag comes first and the
                // driver-duties flag second.
                EditVehicleDutyWindow editVehicleDutyWindow = new EditVehicleDutyWindow(this._glElements, toggleButtonAutoAdjustVehicleDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustVehicleDuties.IsChecked.HasValue,
                                                                                        toggleButtonAutoAdjustDriverDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustDriverDuties.IsChecked.HasValue)
                {
                    Title = (String)this.MyResources["vehicleDuty_createVehicleDutyWindowTitle"],
                    Owner = this,
                    IsNew = true,
                    IsFirstLevelWindow = true
                };
                var result = editVehicleDutyWindow.ShowDialog();
                // Only a DialogResult of true continues. False, or null from a window closed
                // without a result, leaves the schedule view untouched.
                if (result.GetValueOrDefault() && result.HasValue)
                {
                    Mouse.OverrideCursor = this.Cursor = Cursors.Wait;

                    var glDoc = this._glElements.GlWorld.GlDocument;
                    var vehicleDuty = glDoc.Schedule.GetLastVehicleDuty();
                    if (vehicleDuty != null)
                    {
                        this._glElements.AddVehicleDuty(vehicleDuty);
                        if (vehicleDuty.Trips.Count > 0)
                        {
                            DynamicVisualValidation validation = null;
                            foreach (var trip in vehicleDuty.Trips)
                            {
                                if (validation == null)
                                    validation = new DynamicVisualValidation(Application.Current.Resources, this._glElements.GlWorld.GlDocument);
                                this._glElements.RefreshTrip(trip, Domain.Operations.Update, OperationScope.Duties, validation);
                            }
                        }
                    }
                    // The vehicle duty list is refreshed even when no last duty was found.
                    this.UpdateVehicleDutyList();

                    this.Cursor = Mouse.OverrideCursor = null;
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        #endregion VEHICLE DUTIES

        #region DRIVER DUTIES

        /// <summary>
        /// The helper returns true when the selected driver duty should no longer be kept. Only
        /// then is the selection cleared.
        /// </summary>
        private void VehicleDutyWorkBlockDeleteDutyDelegate(List<int> workBlockIds)
        {
            if (DutiesGuiEvents.VehicleDutyWorkBlockDeleteDutyDelegate(this, _glElements, workBlockIds, SelectedDriverDuty, _validationPopup))
                SelectedDriverDuty = null;
        }

        private void VehicleDutyWorkBlockInsertNewDutyDelegate(List<int> workBlockIds)
        {
            DutiesGuiEvents.VehicleDutyWorkBlockInsertNewDutyDelegate(this, _glElements, workBlockIds, _validationPopup);
        }

        private void VehicleDutyWorkBlockInsertCurrentDutyDelegate(List<int> workBlockIds)
        {
            DutiesGuiEvents.VehicleDutyWorkBlockInsertCurrentDutyDelegate(this, _glElements, workBlockIds, SelectedDriverDuty, _validationPopup);
        }

        /// <summary>
        /// Passes the chosen duty id on to DutiesGuiEvents, possibly replaced by a marker value. It
        /// returns early when there is neither an id to select nor a current selection.
        /// </summary>
        private void VehicleDutiesDutySelected(int? dutyId)
        {
            if (!dutyId.HasValue && SelectedDriverDuty == null)
                return;
            bool addDutyOthersDriversIds = false;

            // Check if the selectedDriverDuty Id it's in any of the selected WorkBlocks other drivers ids
            if (SelectedDriverDuty != null)
            {
                int selectedDriverDutyId = SelectedDriverDuty.Id;
                var selectedWorkBlocks = scheduleContainer.GetVehicleDutiesSelectedWorkBlocks();
                // The override applies only when more than one work block is selected. For
                // example, with selected duty 7 and two selected blocks whose OtherDutiesIds are
                // {7} and {3}, the second block sets the flag and dutyId becomes -2. With a single
                // selected block, the given id is passed through unchanged.
                if (selectedWorkBlocks.Count > 1)
                {
                    foreach (var swb in selectedWorkBlocks)
                    {
                        if (!swb.OtherDutiesIds.Contains(selectedDriverDutyId))
                            addDutyOthersDriversIds = true;
                    }
                }
            }
            if (addDutyOthersDriversIds)
                dutyId = -2;

            // A non-null result becomes the selected driver duty and clears the vehicle duty
            // selection. A null result leaves both selections as they were.
            var dd = DutiesGuiEvents.VehicleDutiesDutySelected(_glElements, this, dutyId);
            if (dd != null)
            {
                SelectedDriverDuty = dd;
                SelectedVehicleDuty = null;
            }
        }

        /// <summary>
        /// The lookup result is assigned even when it is null, so an unknown id clears the selected
        /// driver duty. The validation popup is updated only when a duty was found.
        /// </summary>
        private void DriverDutyLevelClickDelegate(int dutyid)
        {
            SelectedDriverDuty = _glElements.GlWorld.GlDocument.Schedule.GetDriverDuty(dutyid);
            if (SelectedDriverDuty != null)
                DutiesGuiEvents.SetValidationWindowContent(SelectedDriverDuty, _validationPopup);
        }

        /// <summary>
        /// Opens the driver duty editor for the matching duty. After a confirmed edit, it sets
        /// IsValidated to false before rebuilding the validation popup from the duty, then redraws
        /// all duties and trips.
        /// </summary>
        private void DriverDutyLevelDoubleClickDelegate(int dutyId)
        {
            try
            {
                foreach (DriverDutyDomain driverDuty in _glElements.GlWorld.GlDocument.Schedule.DriverDuties)
                {
                    if (driverDuty.Id == dutyId)
                    {
                        EditDriverDutyWindow editDriverDuty = new EditDriverDutyWindow(_glElements, driverDuty, toggleButtonAutoAdjustVehicleDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustVehicleDuties.IsChecked.HasValue,
                                                                                                                                               toggleButtonAutoAdjustDriverDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustDriverDuties.IsChecked.HasValue)
                        {
                            Title = String.Format("{0} - {1}", this.MyResources["driverDuty_editDriverDutyWindowTitle"], driverDuty.Name),
                            Owner = this,
                            IsNew = false,
                            IsFirstLevelWindow = true,
                        };
                        var result = editDriverDuty.ShowDialog();
                        if (result.GetValueOrDefault() && result.HasValue)
                        {
                            Mouse.OverrideCursor = this.Cursor = Cursors.Wait;
                            driverDuty.IsValidated = false;
                            DutiesGuiEvents.SetValidationWindowContent(driverDuty, _validationPopup);
                            _glElements.RefreshDuties(true);
                            _glElements.RefreshTrips(true);
                            this.Cursor = Mouse.OverrideCursor = null;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Stores the new brush on the matching duty and commits before redrawing. Trips are
        /// redrawn as well as duties. An id that matches no duty does nothing.
        /// </summary>
        private void DriverDutyLevelControlGenerateNewColorClickDelegate(int dutyId, SolidColorBrush newSolidColorBrush)
        {
            try
            {
                foreach (DriverDutyDomain driverDuty in _glElements.GlWorld.GlDocument.Schedule.DriverDuties)
                {
                    if (driverDuty.Id == dutyId)
                    {
                        Mouse.OverrideCursor = this.Cursor = Cursors.Wait;
                        driverDuty.Color = newSolidColorBrush;
                        _glElements.GlWorld.ConfirmChanges();
                        _glElements.RefreshDuties(true);
                        _glElements.RefreshTrips(true);
                        this.Cursor = Mouse.OverrideCursor = null;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Opens the crew travel time generator limited to this single duty, with IsAllDriverDuties
        /// false. Only driver duties are redrawn, and only after a true dialog result.
        /// </summary>
        private void DriverDutyLevelControlGenerateCrewTravelTimesClickDelegate(int dutyId)
        {
            try
            {
                foreach (DriverDutyDomain driverDuty in _glElements.GlWorld.GlDocument.Schedule.DriverDuties)
                {
                    if (driverDuty.Id == dutyId)
                    {
                        GenerateCrewTravelTimesWindow generateCrewTravelTimesWindow = new GenerateCrewTravelTimesWindow(_glElements)
                        {
                            Owner = Window.GetWindow(this),
                            IsAllDriverDuties = false,
                            DriverDuties = new List<DriverDutyDomain>() { driverDuty }
                        };
                        var result = generateCrewTravelTimesWindow.ShowDialog();
                        if (result.GetValueOrDefault() && result.HasValue)
                        {
                            Mouse.OverrideCursor = this.Cursor = Cursors.Wait;
                            _glElements.RefreshDriverDuties(true);
                            this.Cursor = Mouse.OverrideCursor = null;
                        }
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// A negative id returns at once without asking the user. The confirmation comes before the
        /// lookup. A non-negative id that matches no duty still commits and redraws, although
        /// nothing is removed.
        /// </summary>
        private void DriverDutyLevelDeleteDelegate(int dutyId)
        {
            if (dutyId < 0)
            {
                return;
            }

            if (Messages.ShowYesNo(this, (String)MyResources["driverDuty_DeleteDriverDutyWindowTitle"], (String)MyResources["driverDuty_QuestionDeleteDriverDuty"]))
            {
                Mouse.OverrideCursor = this.Cursor = Cursors.Wait;
                var schedule = this._glElements.GlWorld.GlDocument.Schedule;
                var driverDuties = schedule.DriverDuties;
                foreach (DriverDutyDomain driverDuty in driverDuties)
                {
                    if (driverDuty.Id == dutyId)
                    {
                        // The loop breaks right after the removal, so the enumeration of the duty
                        // collection does not continue after it has been changed.
                        schedule.RemoveDriverDuty(driverDuty);
                        break;
                    }
                }
                this._glElements.GlWorld.ConfirmChanges();
                this._glElements.RefreshDuties(true);
                this._glElements.RefreshTrips(true);
                this.Cursor = Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Creates a driver duty the same way as VehicleDutyLevelAdd: the new duty is taken as the
        /// schedule's last driver duty. Its trips are redrawn together through the list overload as
        /// updates. No duty list is refreshed here.
        /// </summary>
        private void DriverDutyLevelAdd()
        {
            try
            {
                var editDriverDutyWindow = new EditDriverDutyWindow(this._glElements,
                                                                    toggleButtonAutoAdjustVehicleDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustVehicleDuties.IsChecked.HasValue,
                                                                    toggleButtonAutoAdjustDriverDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustDriverDuties.IsChecked.HasValue)
                {
                    Title = this.MyResources["driverDuty_createDriverDutyWindowTitle"].ToString(),
                    Owner = this,
                    IsNew = true,
                    IsFirstLevelWindow = true
                };
                var result = editDriverDutyWindow.ShowDialog();
                if (result.GetValueOrDefault() && result.HasValue)
                {
                    Mouse.OverrideCursor = this.Cursor = Cursors.Wait;
                    var glDoc = this._glElements.GlWorld.GlDocument;
                    var driverDuty = glDoc.Schedule.GetLastDriverDuty();
                    if (driverDuty != null)
                    {
                        this._glElements.AddDriverDuty(driverDuty);
                        if (driverDuty.Trips.Count > 0)
                        {
                            this._glElements.RefreshTrips(driverDuty.Trips, Domain.Operations.Update);
                        }
                    }
                    this.Cursor = Mouse.OverrideCursor = null;
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Opens the work block editor only when the duty id matches and the block id is found
        /// among that duty's own work blocks. Either miss does nothing.
        /// </summary>
        void DriverDutyWorkBlockEditDelegate(int dutyId, int workBlockId)
        {
            try
            {
                var glDoc = _glElements.GlWorld.GlDocument;
                var driverDuties = glDoc.Schedule.DriverDuties;
                foreach (DriverDutyDomain wrkDriverDuty in driverDuties)
                {
                    if (wrkDriverDuty.Id == dutyId)
                    {
                        foreach (var wwb in wrkDriverDuty.WorkBlocks)
                        {
                            if (wwb.Id == workBlockId)
                            {
                                DutiesGuiEvents.DriverDutyEditWorkBlock(this, wrkDriverDuty, wwb);
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Double-clicking a driver duty work block edits the first vehicle duty attached to the
        /// block, when there is one. A block with no vehicle duties falls back to the same work
        /// block editor as DriverDutyWorkBlockEditDelegate.
        /// </summary>
        void DriverDutyWorkBlockDoubleClickDelegate(int dutyId, int workBlockId)
        {
            try
            {
                var driverDuties = _glElements.GlWorld.GlDocument.Schedule.DriverDuties;
                foreach (DriverDutyDomain wrkDriverDuty in driverDuties)
                {
                    if (wrkDriverDuty.Id == dutyId)
                    {
                        foreach (var wwb in wrkDriverDuty.WorkBlocks)
                        {
                            if (wwb.Id == workBlockId)
                            {
                                if (wwb.VehicleDuties.Count > 0)
                                {
                                    var vDuty = wwb.VehicleDuties.First();
                                    EditVehicleDutyWindow editVehicleDutyWindow = new EditVehicleDutyWindow(this._glElements, vDuty, toggleButtonAutoAdjustVehicleDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustVehicleDuties.IsChecked.HasValue,
                                                                                                            toggleButtonAutoAdjustDriverDuties.IsChecked.GetValueOrDefault() && toggleButtonAutoAdjustDriverDuties.IsChecked.HasValue)
                                    {
                                        Title = String.Format("{0} - {1}", this.MyResources["vehicleDuty_editVehicleDutyWindowTitle"], vDuty.Name),
                                        Owner = this,
                                        IsNew = false,
                                        IsFirstLevelWindow = true
                                    };
                                    var result = editVehicleDutyWindow.ShowDialog();
                                    if (result.GetValueOrDefault() && result.HasValue)
                                    {
                                        Mouse.OverrideCursor = this.Cursor = Cursors.Wait;

                                        this._glElements.RefreshDuties(true);
                                        this._glElements.RefreshTrips(true);
                                        // The vehicle duty list is refreshed after the redraw,
                                        // because the edited object is a vehicle duty.
                                        this.UpdateVehicleDutyList();

                                        this.Cursor = Mouse.OverrideCursor = null;
                                    }
                                    break;
                                }
                                else
                                {
                                    DutiesGuiEvents.DriverDutyEditWorkBlock(this, wrkDriverDuty, wwb);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Forwards resize completion unchanged. resizeEnd tells the helper which edge of the block
        /// newTime applies to.
        /// </summary>
        private void DriverDutyResizeWorkBlockCompletedDelegate(int dutyId, int workBlockId, int newTime, bool resizeEnd)
        {
            DutiesGuiEvents.DriverDutyResizeWorkBlock(this, dutyId, workBlockId, newTime, resizeEnd);
        }

        private void DriverDutyAddTrip(int dutyId, List<int> tripsIds)
        {
            DutiesGuiEvents.DriverDutyAddTrip(this, dutyId, tripsIds);
        }

        /// <summary>
        /// Moves the given work blocks onto the drop duty, detaches them from their source duties,
        /// validates, and then either commits or leaves ShowWorkBlockHasErrors to undo. A null id
        /// list throws before the try block, so it reaches the caller instead of the error dialog.
        /// An unknown drop duty does nothing.
        /// </summary>
        private void DriverDutyMoveWorkBlockDelegate(int dropDutyId, IEnumerable<int> workBlocksIds)
        {
            if (workBlocksIds == null)
            {
                throw new ArgumentNullException("workBlocksIds");
            }

            try
            {
                var glDoc = _glElements.GlWorld.GlDocument;
                var driverDuties = glDoc.Schedule.DriverDuties;
                List<DriverDutyDomain> sourceDuties = new List<DriverDutyDomain>();
                var dropDuty = glDoc.Schedule.GetDriverDuty(dropDutyId);
                if (dropDuty != null)
                {
                    string messageErrors = String.Empty;
                    List<string> arrErrors = new List<string>();
                    var tmpWorkBlocks = new List<WorkBlock>();
                    var workBlocks = glDoc.Schedule.WorkBlocks;
                    // The source duty of each block is found only through this list of selected
                    // blocks.
                    var selectedWorkBlocks = _glElements.ScheduleContainer.GetDriverDutiesSelectedWorkBlocks();
                    // Each id is matched by a linear scan of all schedule work blocks. Ids that
                    // match no block are skipped silently.
                    foreach (int wbId in workBlocksIds)
                    {
                        foreach (var wrtWrkBlk in workBlocks)
                        {
                            if (wrtWrkBlk.Id == wbId)
                            {
                                //Check if the wrkblock it's on the dropduty
                                bool contais = false;
                                var wbList = dropDuty.WorkBlocks;
                                foreach (var wb in wbList)
                                {
                                    if (wb.Id == wrtWrkBlk.Id)
                                        contais = true;
                                }
                                // A block already on the drop duty ends the inner scan, and the
                                // next id is taken without any change.
                                if (contais)
                                    break;

                                // The block is added to the drop duty before it is removed from
                                // its source. A block that is not in the selection is added
                                // without being removed from any duty.
                                dropDuty.AddWorkBlock(wrtWrkBlk);
                                tmpWorkBlocks.Add(wrtWrkBlk);
                                foreach (var wb in selectedWorkBlocks)
                                {
                                    if (wb.WorkBlockId == wbId)
                                    {
                                        foreach (var dd in driverDuties)
                                        {
                                            if (dd.Id == wb.DutyId)
                                            {
                                                // Source duties are kept without duplicates, so two
                                                // blocks from the same duty add one entry. Each is
                                                // later redrawn once.
                                                if (!sourceDuties.Contains(dd))
                                                    sourceDuties.Add(dd);

                                                dd.RemoveWorkBlock(wrtWrkBlk);
                                                dd.RemoveUnusedCrewTravelTimes(wrtWrkBlk);
                                                break;
                                            }
                                        }
                                        // The matched selection entry is removed from the local
                                        // list so it cannot be matched again.
                                        selectedWorkBlocks.Remove(wb);
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }

                    // Show messages if there's any errors
                    List<FieldError> arrErrAux;
                    // If no block was moved, for example because all ids were unknown or already
                    // on the drop duty, the pending changes are cancelled.
                    if (tmpWorkBlocks.Count > 0)
                    {
                        var arrErrors_ = new List<FieldError>();
                        // Validation stops at the first block that yields errors. For example,
                        // with blocks A, B and C, where A is clean and B has two errors, those two
                        // errors are reported and C is not checked.
                        foreach (var wb in tmpWorkBlocks)
                        {
                            arrErrAux = DutiesValidationEngine.GetDriverDutyValidation(dropDuty, wb);
                            if (arrErrAux.Count > 0)
                            {
                                arrErrors_.AddRange(arrErrAux);
                                break;
                            }
                        }
                        if (arrErrors_.Count > 0)
                            MessageErrors.GetMessageErrors(MyResources, arrErrors_, ref arrErrors, ref messageErrors);

                        // If there are errors, ShowWorkBlockHasErrors shows the dialog and cancels
                        // the changes already made to the duties in memory. Only the path with no
                        // errors confirms them and redraws.
                        if (!messageErrors.Equals(String.Empty))
                            ShowWorkBlockHasErrors(messageErrors, arrErrors);
                        else
                        {
                            Mouse.OverrideCursor = Cursor = Cursors.Wait;
                            // The changes are committed first. Then the moved blocks are redrawn
                            // between the source and drop duties, and finally they are reselected
                            // on the drop duty by their ids.
                            _glElements.GlWorld.ConfirmChanges();
                            _glElements.MoveWorkBlocksInDriverDuty(sourceDuties, dropDuty, tmpWorkBlocks, _validationPopup, SelectedDriverDuty);
                            scheduleContainer.DriverDutyScheduleControl.DutyControl.SelectWorkBlocks(tmpWorkBlocks.Select(wb => wb.Id).ToList(), dropDuty.Id);
                            Cursor = Mouse.OverrideCursor = null;
                        }
                    }
                    else
                        _glElements.GlWorld.CancelChanges();
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        #endregion DRIVER DUTIES
    }
}
