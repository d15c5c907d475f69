/*
 * Handles the vehicle-duty events raised by the main window's schedule controls: selecting,
 * recoloring, deleting, activating and editing duties, and creating, editing, moving, joining and
 * deleting their work blocks. Each handler finds duties and work blocks in the schedule held by
 * _glElements.GlWorld.GlDocument, changes them, then calls ConfirmChanges on the world and redraws
 * the affected duties and trips. Several handlers only forward their arguments to
 * GuiEvents.DutiesGuiEvents. Modal edit windows and yes/no prompts decide whether a change goes
 * ahead: only a true dialog result or a yes answer leads to a refresh. Longer steps set a wait
 * cursor on the window and on Mouse.OverrideCursor and clear both to null afterwards.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DeployLX.Licensing.v4;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;
using Dradetro.AddinFramework;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GraphicElementsDomainConverters;
using LanvoLor.GUI.Forms;
using LanvoLor.GUI.Forms.DriverDuties;
using LanvoLor.GUI.Forms.VehicleDuties;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.Import;
using Dradetro.GraphicElements.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.WPF.UI.Controls;
using Crystal = CrystalDecisions.Shared;

#endregion

namespace LanvoLor.GUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        #region Private Methods

        #region Trip, Worflow And Duty event delegates

        /// <summary>
        /// Sends the trips to the vehicle-duty or driver-duty handler, depending on the control.
        /// Any other value throws.
        /// </summary>
        private void DutyAdTripDelegate(int dutyid, List<int> tripsIds, ScheduleControlTypes schedulecontroltypes)
        {
            switch (schedulecontroltypes)
            {
                case ScheduleControlTypes.VehicleDuties:
                    // The vehicle-duty branch goes through VehicleDutyAddTripDelegate below, which
                    // forwards the duty id and trip ids unchanged to DutiesGuiEvents.
                    VehicleDutyAddTripDelegate(dutyid, tripsIds);
                    break;

                case ScheduleControlTypes.DriverDuties:
                    DriverDutyAddTrip(dutyid, tripsIds);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("schedulecontroltypes");
            }
        }

        /// <summary>
        /// Routes a duty selection to the driver-duty or vehicle-duty handler, depending on which
        /// schedule control was selected last. For any other control the selection is ignored, and
        /// a null dutyId is passed on as it is.
        /// </summary>
        private void WorkBlockDutySelected(int? dutyId)
        {
            if (scheduleContainer.LastSelectedScheduleControl == ScheduleControlTypes.DriverDuties)
            {
                DriverDutiesDutySelected(dutyId);
            }
            else if (scheduleContainer.LastSelectedScheduleControl == ScheduleControlTypes.VehicleDuties)
            {
                VehicleDutiesDutySelected(dutyId);
            }
        }

        #region Duties

        /// <summary>
        /// Finds the vehicle duty with dutyId, gives it the new brush, confirms the world's changes
        /// and redraws duties and trips so the new color shows. The loop does not stop at a match.
        /// If no duty has the id, nothing changes and the cursor is left alone.
        /// </summary>
        private void VehicleDutyLevelControlGenerateNewColorClickDelegate(int dutyId, SolidColorBrush newSolidColorBrush)
        {
            try
            {
                foreach (var vd in _glElements.GlWorld.GlDocument.Schedule.VehicleDuties)
                {
                    if (vd.Id == dutyId)
                    {
                        // The chained assignment sets both the window cursor and the global
                        // override to Wait in one statement; both are reset to null after the
                        // redraw.
                        Mouse.OverrideCursor = Cursor = Cursors.Wait;
                        vd.Color = newSolidColorBrush;
                        _glElements.GlWorld.ConfirmChanges();
                        _glElements.RefreshDuties(true);
                        _glElements.RefreshTrips(true);
                        Cursor = null;
                        Mouse.OverrideCursor = null;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception from the lookup, ConfirmChanges or the refreshes is reported here
                // instead of being raised to the control.
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Removes a vehicle duty after the user confirms. A negative id returns at once, before
        /// any prompt is shown.
        /// </summary>
        private void VehicleDutyLevelDeleteDelegate(int dutyId)
        {
            if (dutyId < 0) return;
            if (Messages.ShowYesNo(this, MyResources["vehicleDuty_DeleteVehicleDutyWindowTitle"].ToString(),
                MyResources["vehicleDuty_QuestionDeleteVehicleDuty"].ToString()))
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                var schedule = _glElements.GlWorld.GlDocument.Schedule;
                var vehicleDuties = schedule.VehicleDuties;
                // Only the first duty whose Id matches is removed, because the loop breaks right
                // after RemoveVehicleDuty.
                foreach (var vehicleDuty in vehicleDuties)
                {
                    if (vehicleDuty.Id == dutyId)
                    {
                        schedule.RemoveVehicleDuty(vehicleDuty);
                        break;
                    }
                }

                // Confirm and refresh run once the user has said yes, whether or not a matching
                // duty was found.
                _glElements.GlWorld.ConfirmChanges();
                _glElements.RefreshDuties(true);
                _glElements.RefreshTrips(true);
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Sets IsActive to true on every work block of the duty once the user confirms, then
        /// confirms the changes and redraws only this duty instead of all duties. A negative id
        /// returns before the prompt.
        /// </summary>
        private void VehicleDutyLevelActivateDutyWorkLBlocksDelegate(int dutyId)
        {
            if (dutyId < 0) return;

            if (Messages.ShowYesNo(this, MyResources["vehicleDuty_ActivateVehicleDutyWorkBlocksWindowTitle"].ToString(),
                MyResources["vehicleDuty_ActivateVehicleDutyWorkBlocksWindowMessage"].ToString()))
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                var schedule = _glElements.GlWorld.GlDocument.Schedule;
                var vehicleDuty = schedule.GetVehicleDuty(dutyId);
                // When GetVehicleDuty finds nothing, no change is confirmed, but the wait cursor
                // set above is still cleared below.
                if (vehicleDuty != null)
                {
                    foreach (var workBlock in vehicleDuty.WorkBlocks)
                    {
                        workBlock.IsActive = true;
                    }

                    _glElements.GlWorld.ConfirmChanges();
                    _glElements.RefreshVehicleDuty(vehicleDuty);
                }

                Cursor = null;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Counterpart of the activate handler, but it deactivates only work blocks that have no
        /// driver duties. For example, in a duty with three blocks where one belongs to a driver
        /// duty, two blocks become inactive and the third keeps its state.
        /// </summary>
        private void VehicleDutyLevelDeactivateDutyWorkLBlocksDelegate(int dutyId)
        {
            if (dutyId < 0) return;
            if (Messages.ShowYesNo(this, MyResources["vehicleDuty_DeactivateVehicleDutyWorkBlocksWindowTitle"].ToString(),
                MyResources["vehicleDuty_DeactivateVehicleDutyWorkBlocksWindowMessage"].ToString()))
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                var schedule = _glElements.GlWorld.GlDocument.Schedule;
                var vehicleDuty = schedule.GetVehicleDuty(dutyId);

                if (vehicleDuty != null)
                {
                    foreach (var workBlock in vehicleDuty.WorkBlocks)
                    {
                        // A work block still linked to any driver duty is skipped and keeps its
                        // IsActive value.
                        if (workBlock.DriverDuties.Count == 0)
                        {
                            workBlock.IsActive = false;
                        }
                    }

                    _glElements.GlWorld.ConfirmChanges();
                    _glElements.RefreshVehicleDuty(vehicleDuty);
                }

                Cursor = null;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Stores the clicked duty in SelectedVehicleDuty. When the id is unknown, GetVehicleDuty's
        /// result is stored as is, and the validation popup is only updated for a duty that was
        /// found.
        /// </summary>
        private void VehicleDutyLevelClickDelegate(int dutyid)
        {
            SelectedVehicleDuty = _glElements.GlWorld.GlDocument.Schedule.GetVehicleDuty(dutyid);
            if (SelectedVehicleDuty != null)
                GuiEvents.DutiesGuiEvents.SetValidationWindowContent(SelectedVehicleDuty, _validationPopup);
        }

        /// <summary>
        /// Opens a modal EditVehicleDutyWindow for the duty with dutyId. It passes the current
        /// states of the two auto-adjust toggle buttons, where an unset (null) toggle counts as off
        /// because of the comparison with true.
        /// </summary>
        private void VehicleDutyLevelDoubleClickDelegate(int dutyId)
        {
            try
            {
                var vehicleDuties = _glElements.GlWorld.GlDocument.Schedule.VehicleDuties;

                foreach (var vehicleDuty in vehicleDuties)
                {
                    if (vehicleDuty.Id == dutyId)
                    {
                        var evdw = new EditVehicleDutyWindow(
                            _glElements, vehicleDuty, toggleButtonAutoAdjustVehicleDuties.IsChecked == true,
                            toggleButtonAutoAdjustDriverDuties.IsChecked == true)
                            {
                                Title = String.Format("{0} - {1}", MyResources["vehicleDuty_editVehicleDutyWindowTitle"],
                                    vehicleDuty.Name),
                                Owner = this,
                                IsNew = false,
                                IsFirstLevelWindow = true
                            };
                        // Only a true dialog result refreshes the validation popup, the drawn
                        // duties and trips and the vehicle duty list. A cancelled dialog leaves
                        // the view as it was.
                        if (evdw.ShowDialog() == true)
                        {
                            Mouse.OverrideCursor = Cursor = Cursors.Wait;
                            GuiEvents.DutiesGuiEvents.SetValidationWindowContent(vehicleDuty, _validationPopup);
                            _glElements.RefreshDuties(true);
                            _glElements.RefreshTrips(true);
                            UpdateVehicleDutyList();
                            Cursor = null;
                            Mouse.OverrideCursor = null;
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
        /// Collects the driver duties linked to the given work blocks and makes them the only
        /// selected duties in the schedule container.
        /// </summary>
        private void VehicleDutyWorkBlockSelectedelegate(List<int> workBlocksIds)
        {
            var schedule = _glElements.GlWorld.GlDocument.Schedule;
            var associatedDriverDuties = new List<DriverDuty>();
            foreach (var wb in workBlocksIds)
            {
                var workBlock = schedule.GetWorkBlock(wb);
                foreach (var driverDuty in workBlock.DriverDuties)
                {
                    // Contains keeps each driver duty once. For example, if blocks 4 and 5 both
                    // belong to driver duty 9, duty 9 is selected a single time.
                    if (!associatedDriverDuties.Contains(driverDuty))
                    {
                        associatedDriverDuties.Add(driverDuty);
                    }
                }
            }
            // The selection is cleared first, so the linked driver duties replace the previous
            // selection instead of adding to it.
            _glElements.ScheduleContainer.ClearDutiesSelection();
            foreach (var driverDuty in associatedDriverDuties)
            {
                _glElements.ScheduleContainer.SelectDriverDuty(driverDuty.Id);
            }
        }


        /// <summary>
        /// Creates a work block spanning startTime to endTime for the duty with dutyId and opens
        /// EditWorkBlockWindow for it as a new block. The block is created before the dialog so the
        /// window has an object to edit.
        /// </summary>
        private void VehicleDutyWorkBlockCreateDelegate(int dutyId, int startTime, int endTime)
        {
            try
            {
                var document = _glElements.GlWorld.GlDocument;
                var vehicleDuties = document.Schedule.VehicleDuties;

                foreach (var vehicleDuty in vehicleDuties)
                {
                    if (vehicleDuty.Id == dutyId)
                    {
                        var workBlock = document.Schedule.CreateWorkBlock();
                        workBlock.StartTime = startTime;
                        workBlock.EndTime = endTime;

                        var editWorkBlockWindow = new EditWorkBlockWindow(_glElements, workBlock, vehicleDuty)
                        {
                            Title = MyResources["workBlock_createWorkBlockWindowTitle"].ToString(),
                            Owner = this,
                            IsFirstLevelWindow = true,
                            IsNew = true
                        };
                        // A true result inserts the block into the duty through
                        // InsertVehicleDutyWorkBlock. Any other result, including null, takes the
                        // else branch.
                        var result = editWorkBlockWindow.ShowDialog();
                        if (result == true)
                        {
                            Mouse.OverrideCursor = Cursor = Cursors.Wait;
                            _glElements.InsertVehicleDutyWorkBlock(vehicleDuty, workBlock);
                            Cursor = null;
                            Mouse.OverrideCursor = null;
                            break;
                        }
                        else
                        {
                            // Cancels the world's pending changes, which include the
                            // CreateWorkBlock call above, when the dialog is not accepted.
                            document.World.CancelChanges();
                        }
                        // Whatever the dialog result, only the first duty with the matching id is
                        // handled.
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
        /// Marks the given work blocks active by forwarding them to VehicleDutyWorkBlockActive with
        /// true. The deactivate handler below makes the same call with false.
        /// </summary>
        private void VehicleDutyWorkBlockActivateDelegate(IEnumerable<int> workBlocksIds)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyWorkBlockActive(this, _glElements, workBlocksIds, true);
        }

        private void VehicleDutyWorkBlockDeactivateDelegate(IEnumerable<int> workBlocksIds)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyWorkBlockActive(this, _glElements, workBlocksIds, false);
        }

        /// <summary>
        /// Looks up the duty and then the block inside that duty by id. If either lookup returns
        /// null, nothing happens and no message is shown.
        /// </summary>
        private void VehicleDutyWorkBlockEditDelegate(int dutyId, int workBlockId)
        {
            try
            {
                var document = _glElements.GlWorld.GlDocument;
                var vehicleDuty = document.Schedule.GetVehicleDuty(dutyId);
                if (vehicleDuty != null)
                {
                    var workBlock = vehicleDuty.GetWorkBlock(workBlockId);
                    if (workBlock != null)
                    {
                        GuiEvents.DutiesGuiEvents.VehicleDutyEditWorkBlock(this, vehicleDuty, workBlock);
                    }
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Without otherDutyId, a double click edits the work block itself. With a value, that
        /// value is taken as the id of a driver duty on the block, and that driver duty's edit
        /// window is opened instead.
        /// </summary>
        private void VehicleDutyWorkBlockDoubleClickDelegate(int dutyId, int workBlockId, int? otherDutyId)
        {
            if (!otherDutyId.HasValue)
            {
                VehicleDutyWorkBlockEditDelegate(dutyId, workBlockId);
            }
            else
            {
                var driverDutyId = otherDutyId.Value;
                try
                {
                    var document = _glElements.GlWorld.GlDocument;
                    var vehicleDuties = document.Schedule.VehicleDuties;

                    // Searches level by level: vehicle duty, then work block, then driver duty.
                    // Each level breaks after its match, so only the first match is used, and
                    // nothing opens if any level has no match.
                    foreach (var vehicleDuty in vehicleDuties)
                    {
                        if (vehicleDuty.Id == dutyId)
                        {
                            foreach (var workBlock in vehicleDuty.WorkBlocks)
                            {
                                if (workBlock.Id == workBlockId)
                                {
                                    foreach (var driverDuty in workBlock.DriverDuties)
                                    {
                                        if (driverDuty.Id == driverDutyId)
                                        {
                                            var eddw = new EditDriverDutyWindow(
                                                _glElements, driverDuty, toggleButtonAutoAdjustVehicleDuties.IsChecked == true,
                                                toggleButtonAutoAdjustDriverDuties.IsChecked == true)
                                                {
                                                    Title =
                                                        String.Format(
                                                            "{0} - {1}",
                                                            MyResources["driverDuty_editDriverDutyWindowTitle"],
                                                            driverDuty.Name),
                                                    Owner = this,
                                                    IsNew = false,
                                                    IsFirstLevelWindow = true
                                                };
                                            var result = eddw.ShowDialog();
                                            if (result == true)
                                            {
                                                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                                                // After an accepted edit, IsValidated is cleared on
                                                // the driver duty and the whole view is refreshed,
                                                // with gridDetailsStatusBar passed along.
                                                driverDuty.IsValidated = false;
                                                _glElements.RefreshAll(
                                                    true, gridDetailsStatusBar);
                                                Cursor = null;
                                                Mouse.OverrideCursor = null;
                                            }
                                            break;
                                        }
                                    }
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
        }

        /// <summary>
        /// Forwards the resize of a work block to DutiesGuiEvents; the duty, block, new time and
        /// resizeEnd flag are passed unchanged.
        /// </summary>
        private void VehicleDutyResizeWorkBlockCompletedDelegate(int dutyId, int workBlockId, int newTime, bool resizeEnd)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyResizeWorkBlock(this, dutyId, workBlockId, newTime, resizeEnd);
        }

        private void VehicleDutyAddTripDelegate(int dutyId, List<int> tripsIds)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyAddTripDelegate(this, dutyId, tripsIds);
        }

        /// <summary>
        /// Moves work blocks dropped onto a vehicle duty into that duty, together with the blocks
        /// GetRelatedWorkBlocks links to them, and removes them from the duty they were selected
        /// in. Validation against the target duty then decides whether the changes are confirmed
        /// and redrawn or the errors are shown.
        /// </summary>
        private void VehicleDutyMoveWorkBlockDelegate(int dropDutyId, IEnumerable<int> workBlocksIds)
        {
            try
            {
                // Source duties are recorded once each, by id, so MoveWorkBlocksInVehicleDuty can
                // redraw them next to the target duty.
                var otherVehicleDutiesIds = new List<int>();
                var document = _glElements.GlWorld.GlDocument;
                var vehicleDuties = document.Schedule.VehicleDuties;
                var otherVehicleDuties = new List<VehicleDuty>();
                VehicleDuty dropVehicleDuty = null;
                foreach (var vehicleDuty in vehicleDuties)
                {
                    if (vehicleDuty.Id == dropDutyId)
                    {
                        dropVehicleDuty = vehicleDuty;
                        break;
                    }
                }
                // If no duty has dropDutyId, the whole drop is ignored.
                if (dropVehicleDuty != null)
                {
                    var errors = string.Empty;
                    var fieldsWithErrors = new List<string>();
                    var movedWorkBlocks = new List<WorkBlock>();
                    var allWorkBlocks = document.Schedule.WorkBlocks;
                    // A block's source duty is known only from the schedule container's selection,
                    // whose entries pair a WorkBlockId with a DutyId.
                    var scheduleSelectedWorkBlocks = _glElements.ScheduleContainer.GetVehicleDutiesSelectedWorkBlocks();

                    foreach (var workBlockId in workBlocksIds)
                    {
                        foreach (var workBlock in allWorkBlocks)
                        {
                            if (workBlock.Id == workBlockId)
                            {
                                // add becomes true when the dropped block already belongs to the
                                // target duty; such a block is skipped and not moved again.
                                var add = false;
                                var dropVehicleDutyWorkBlocks = dropVehicleDuty.WorkBlocks;
                                foreach (var dropVehicleDutyWorkBlock in dropVehicleDutyWorkBlocks)
                                {
                                    if (dropVehicleDutyWorkBlock.Id == workBlock.Id)
                                    {
                                        add = true;
                                        break;
                                    }
                                }
                                if (add) continue;
                                // wbl starts with the dropped block and is passed by ref to
                                // GetRelatedWorkBlocks, which can add more blocks. Every block in
                                // wbl is added to the target duty and moved as one group.
                                var wbl = new List<WorkBlock> { workBlock };
                                var trps = new List<Trip>();
                                workBlock.GetRelatedWorkBlocks(ref wbl, ref trps);
                                VehicleDuty wbDuty = null;
                                foreach (var wb in wbl)
                                {
                                    dropVehicleDuty.AddWorkBlock(wb);

                                    // A matching selection entry gives the source duty. The entry
                                    // is removed so that later blocks do not match it again.
                                    foreach (var item in scheduleSelectedWorkBlocks)
                                    {
                                        if (item.WorkBlockId == wb.Id)
                                        {
                                            foreach (var vd in vehicleDuties)
                                            {
                                                if (vd.Id == item.DutyId)
                                                {
                                                    wbDuty = vd;
                                                    if (!otherVehicleDutiesIds.Contains(vd.Id))
                                                    {
                                                        otherVehicleDutiesIds.Add(vd.Id);
                                                        otherVehicleDuties.Add(vd);
                                                    }
                                                    break;
                                                }
                                            }
                                            scheduleSelectedWorkBlocks.Remove(item);
                                            // The break right after Remove ends the loop over the
                                            // collection that was just changed.
                                            break;
                                        }
                                    }

                                    movedWorkBlocks.Add(wb);
                                }
                                // wbDuty holds the duty found for the last matched block in wbl,
                                // and every block of wbl is removed from that duty. When no
                                // selection entry matched, no block is removed from any duty.
                                if (wbDuty == null) break;
                                foreach (var wb in wbl)
                                {
                                    wbDuty.RemoveWorkBlock(wb);
                                }
                                // Once the block with this id has been handled, the scan of all
                                // work blocks stops and the next dropped id is processed.
                                break;
                            }
                        }
                    }

                    if (movedWorkBlocks.Count > 0)
                    {
                        // Validation stops at the first moved block that yields errors, and only
                        // that block's errors are reported. For example, if blocks A, B and C are
                        // moved and B fails, C is not checked.
                        var vehicleDutyErrors = new List<FieldError>();
                        foreach (var workBlock in movedWorkBlocks)
                        {
                            var iList = DutiesValidationEngine.GetVehicleDutyValidation(dropVehicleDuty, workBlock);
                            if (iList.Count > 0)
                            {
                                vehicleDutyErrors.AddRange(iList);
                                break;
                            }
                        }

                        if (vehicleDutyErrors.Count > 0)
                        {
                            // GetMessageErrors fills the message text and the list of failing
                            // fields through its ref arguments.
                            Forms.MessageErrors.GetMessageErrors(MyResources, vehicleDutyErrors, ref fieldsWithErrors,
                                                       ref errors);
                        }

                        // Empty errors mean no message text was produced, and only then are the
                        // changes confirmed and the view updated.
                        if (!errors.Equals(string.Empty))
                        {
                            ShowWorkBlockHasErrors(errors, fieldsWithErrors);
                        }
                        else
                        {
                            // On success the changes are confirmed, the source and target duties
                            // are redrawn, and the moved blocks are selected again in the target
                            // duty.
                            Mouse.OverrideCursor = Cursor = Cursors.Wait;
                            _glElements.GlWorld.ConfirmChanges();
                            _glElements.MoveWorkBlocksInVehicleDuty(otherVehicleDuties, dropVehicleDuty, movedWorkBlocks);
                            scheduleContainer.VehicleDutyScheduleControl.DutyControl.SelectWorkBlocks(movedWorkBlocks.Select(wb => wb.Id).ToList(), dropVehicleDuty.Id);
                            Cursor = null;
                            Mouse.OverrideCursor = null;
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
        /// Forwards the drop of work blocks onto a duty to DutiesGuiEvents. It is internal, unlike
        /// the private handlers here, so other types in the assembly can call it.
        /// </summary>
        internal void VehicleDutyAddWorkBlockDelegate(int dropDutyId, List<int> workBlocksIds)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyAddWorkBlockDelegate(this, _glElements, dropDutyId, workBlocksIds);
        }

        /// <summary>
        /// Forwards the break request with the duty id and time to DutiesGuiEvents, together with
        /// _glElements.
        /// </summary>
        private void VehicleDutyWorkBlockBreakDelegate(int dutyId, int time)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyWorkBlockBreakDelegate(this, _glElements, dutyId, time);
        }

        /// <summary>
        /// Validates each driver duty linked to a work block with false as the second argument, and
        /// then, only if all of them pass, validates the vehicle duty with true and redraws trips.
        /// For example, results true then false give false, and the method returns false without
        /// validating the vehicle duty.
        /// </summary>
        private bool ValidateAndFinalizeChangesVehicleDuty(VehicleDuty vehicleDuty, IEnumerable<DriverDuty> workBlockDriverDuties)
        {

            bool result = true;
            if (workBlockDriverDuties != null)
            {
                foreach (var driverDuty in workBlockDriverDuties)
                {
                    // The &= operator does not short-circuit, so every driver duty is still
                    // validated after one has failed.
                    result &= DriverDutyValidationEngine(driverDuty, false);
                }
            }
            if (result)
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                result &= VehicleDutyValidationEngine(vehicleDuty, true);
                _glElements.RefreshTrips(true);
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            return result;
        }            

        /// <summary>
        /// Passes the current work block selection to the delete confirmation window, with the
        /// multiple flag set when more than one block is selected and null as the third argument.
        /// </summary>
        private void VehicleDutyWorkBlockDeleteDelegate()
        {
            try
            {
                var selectedWorkBlocks = scheduleContainer.GetVehicleDutiesSelectedWorkBlocks();
                var multipleWorkBlocks = (selectedWorkBlocks.Count > 1);
                ShowConfirmDeleteWorkBlockWindow(multipleWorkBlocks, selectedWorkBlocks, null);

            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Joins the selected work blocks. With none selected it returns. With exactly one, a
        /// neighbouring block in the same duty is first added to the selection. With two or more,
        /// the selection is joined as it is.
        /// </summary>
        private void VehicleDutyWorkBlocksJoinDelegate(bool? isStart)
        {
            try
            {
                var selectedWorkBlocks = scheduleContainer.GetVehicleDutiesSelectedWorkBlocks();
                switch (selectedWorkBlocks.Count)
                {
                    case 0: return;
                    case 1:
                        // The single selected entry is read through the collection's enumerator.
                        var enumerator = selectedWorkBlocks.GetEnumerator();
                        enumerator.MoveNext();
                        var firstElement = enumerator.Current;
                        var workBlockId = firstElement.WorkBlockId;
                        var dutyId = firstElement.DutyId;
                        VehicleDuty vehicleDuty;
                        WorkBlock workBlock;
                        GetVehicleDutyAndWorkBlock(dutyId, workBlockId, out vehicleDuty, out workBlock);
                        foreach (var item in vehicleDuty.WorkBlocks)
                        {
                            // The neighbour is the first other block that starts where this block
                            // ends (isStart false) or ends where it starts (isStart true). For
                            // example, a block spanning 480 to 600 with isStart false selects a
                            // block starting at 600. A null isStart adds no neighbour.
                            if ((item.Id != workBlock.Id) && (isStart != null) && ((!isStart.Value && (item.StartTime == workBlock.EndTime)) || (isStart.Value && (workBlock.StartTime == item.EndTime))))
                            {
                                scheduleContainer.VehicleDutyScheduleControl.SelectWorkBlock(item.Id, dutyId);
                                break;
                            }
                        }
                        break;
                }
                // The join works on whatever the selection holds after the neighbour step.
                DutiesJoinWorkBlocks(null, null);
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }


        /// <summary>
        /// Detaches the given work blocks through DutiesGuiEvents, passing along the currently
        /// selected driver duty and the validation popup.
        /// </summary>
        private void VehicleDutyWorkBlockDisassociateDutyDelegate(List<int> workBlocksIds)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyWorkBlockDisassociateDutyDelegate(this, _glElements, workBlocksIds,
                                                                                   SelectedDriverDuty,
                                                                                   _validationPopup);
        }

        /// <summary>
        /// Unlike the other work block handlers, this one forwards a single work block id.
        /// </summary>
        private void VehicleDutyWorkBlockDeleteTripsDelegate(int workBlocksId)
        {
            GuiEvents.DutiesGuiEvents.VehicleDutyWorkBlockDeleteTripsDelegate(this, workBlocksId);
        }
        #endregion

        #endregion

        #endregion
    }
}
