/*
 * Handles the editing gestures of the driver-duty and vehicle-duty schedule views: breaking,
 * resizing and editing work blocks, moving blocks and trips into duties, detaching them, and
 * deleting whole duties. Each handler looks up its ids in the Schedule of the GlElements document
 * and checks the request with WorkBlockAction overlap and contiguity tests or with
 * DutiesValidationEngine. It then changes the domain objects and either calls ConfirmChanges and
 * redraws the affected blocks and trips, or shows errors, in some paths after CancelChanges. State
 * shared between handlers lives in MainWindow (the selected duties and the validation popup) and
 * in the Settings flags that hide confirmation questions.
 */
using LanvoLor.GUI.Forms.VehicleDuties;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.GUI.Forms.DriverDuties;
using LanvoLor.GUI.Forms.Trips;
using Dradetro.GraphicElements.Controls;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.GUI.Forms;
using Dradetro.GraphicElements.Controls.Duties;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LanvoLor.GUI.Properties;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.BusinessLogic.Validation;

namespace LanvoLor.GUI.GuiEvents
{
    /// <summary>
    /// Has no fields. Every value it works on arrives through parameters, MainWindow members or
    /// Settings.Default, so the handlers share no state of their own between calls.
    /// </summary>
    public class DutiesGuiEvents
    {
        #region Driver Duties

        /// <summary>
        /// Splits the driver duty's work block that spans time. When time falls inside a trip of
        /// that block, the split needs a used relief passing time exactly equal to time and is made
        /// at that passing time's node. When time lies between trips, the block is split at time
        /// with no node. Example: block 3600–7200 with one trip 4000–5000. Time 6000 splits at
        /// 6000. Time 4500 with no relief point at 4500 leaves the block whole, and neither
        /// ConfirmChanges nor CancelChanges runs.
        /// </summary>
        internal static void DriverDutyWorkBlockBreakDelegate (MainWindow mainWindow, GlElements glElements, int dutyId, int time)
        {
            try
            {
                var glDocument = glElements.GlWorld.GlDocument;
                var driverDuty = glDocument.Schedule.GetDriverDuty (dutyId);

                // An unknown dutyId leaves the handler with no change and no message.
                if (driverDuty != null)
                {
                    bool isTimeInTrip = false;

                    var workBlockAction = new WorkBlockAction (glDocument);

                    // Both ends of the range are inclusive and the first block in WorkBlocks order
                    // wins. So at a shared edge, one block ending at 5000 and the next starting at
                    // 5000, time 5000 picks the earlier-listed block.
                    var workBlock = driverDuty.WorkBlocks.FirstOrDefault (workBlockTmp => 
                        workBlockTmp.StartTime <= time 
                        && workBlockTmp.EndTime >= time);

                    // A time outside every block of the duty does nothing, and the validation
                    // popup is not touched either.
                    if (workBlock != null)
                    {
                        // Find Trip
                        foreach (var trip in workBlock.Trips)
                        {
                            if (trip.StartTimeInt <= time && trip.EndTimeInt >= time)
                            {
                                // Marking the time as inside a trip prevents the between-trips
                                // split below, even when no passing time in this trip matches.
                                isTimeInTrip = true;
                                // Find PassingTime
                                foreach (var passingTime in trip.PassingTimes)
                                {
                                    if (passingTime.IsUsed)
                                    {
                                        // Exact equality is required here. The vehicle-duty break
                                        // compares only hour and minute through IsSameHourMin, so
                                        // a driver-duty click must land on the passing time
                                        // itself.
                                        if (passingTime.Time == time && passingTime.IsReliefPoint)
                                        {
                                            // Break WorkBlock On PassingTime
                                            var newWorkBlock = workBlockAction.BreakWorkBlock (workBlock, (int) passingTime.Time, passingTime.Node);
                                            // Attaches the split piece to the duties sharing the
                                            // block and confirms, or cancels when BreakWorkBlock
                                            // returned null.
                                            AddWorkBlockFromBreakToDriverDuty (glElements, driverDuty, workBlock, newWorkBlock, workBlockAction);
                                            // Leaves the passing-time loop after one split, so a
                                            // second matching passing time cannot split the same
                                            // block again.
                                            break;
                                        }
                                    }
                                }
                                // Only the first trip containing time is examined, whether or not
                                // one of its passing times matched.
                                break;
                            }
                        }

                        if(!isTimeInTrip)
                        {
                            // Between trips the split is made at the clicked time itself, with a
                            // null node because no passing time gives one.
                            var newWorkBlock = workBlockAction.BreakWorkBlock (workBlock, time, null);
                            AddWorkBlockFromBreakToDriverDuty (glElements, driverDuty, workBlock, newWorkBlock, workBlockAction);
                        }

                        // Refresh validation window
                        if (mainWindow.SelectedDriverDuty != null && mainWindow.SelectedDriverDuty == driverDuty)
                        {
                            // The popup is refreshed only when the broken duty is the selected
                            // one. This runs even when no split happened.
                            SetValidationWindowContent (mainWindow.SelectedDriverDuty, mainWindow._validationPopup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, the split or the refresh is reported through
                // GistErrors instead of propagating out of the event handler.
                GistErrors.GenericError(mainWindow, ex);
            }
        }

        /// <summary>
        /// Finishes a driver-duty split. A null newWorkBlock means BreakWorkBlock produced nothing,
        /// and the pending changes are cancelled. Otherwise the new piece goes through Edit for
        /// this duty, and the duty's last work block is then given to every vehicle duty and every
        /// other driver duty that held the original block. Duties that shared the block before the
        /// split therefore share the added block after it.
        /// </summary>
        private static void AddWorkBlockFromBreakToDriverDuty (GlElements glElements, DriverDuty driverDuty, WorkBlock workBlock, WorkBlock newWorkBlock, WorkBlockAction workBlockAction)
        {
            if (newWorkBlock != null)
            {
                // Edit runs before GetLastWorkBlock, so the last block is read from the duty as
                // Edit leaves it.
                workBlockAction.Edit (newWorkBlock, driverDuty);

                var lastWorkBlock = driverDuty.GetLastWorkBlock();

                foreach(var vehicleDuty in workBlock.VehicleDuties)
                {
                    vehicleDuty.AddWorkBlock (lastWorkBlock);
                }

                // The duty being broken is skipped here; only the other driver duties sharing the
                // original block receive lastWorkBlock in this loop.
                foreach (var otherDuty in workBlock.DriverDuties)
                {
                    if (otherDuty.Id != driverDuty.Id)
                    {
                        otherDuty.AddWorkBlock (lastWorkBlock);
                    }
                }

                // Passes both the original block and the new last block to the visual split, then
                // confirms the domain changes.
                glElements.BreakDriverDutyWorkBlock (driverDuty.Id, workBlock, lastWorkBlock);            
                glElements.GlWorld.ConfirmChanges ();
            }
            else
            {
                glElements.GlWorld.CancelChanges ();
            }
        }

        /// <summary>
        /// Deletes whole vehicle duties from the driver-duty view: the duties that hold any of the
        /// selected work blocks, or only vehicleDuty when one is given. Returns true when the
        /// deletion ran and false when the user declined the question. Example: vehicleDuty null,
        /// block 10 in vehicle duty A, and block 11 in A and B. Then A and B are each deleted once.
        /// </summary>
        internal static bool DriverDutyWorkBlockDeleteDutyDelegate (MainWindow mainWindow, GlElements glElements, List<int> workBlockIds, VehicleDuty vehicleDuty, ValidationPopup validationPopup)
        {
            // driverDuty pode ser nulo caso seja de vehicleBlocks
            Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

            // all action is across multiple trip driver duty
            var workBlocks = GetSelectedWorkBlocks (glElements, workBlockIds);
            // Holds VehicleDuty objects rather than ids. Contains keeps each duty once, in
            // first-seen order.
            var anotherDutyIds = new List<VehicleDuty> ();

            // With a given vehicleDuty only that duty is deleted, whatever other vehicle duties
            // the selected blocks belong to.
            if (vehicleDuty == null)
            {
                foreach (var workBlock in workBlocks)
                {
                    foreach (var vd in workBlock.VehicleDuties)
                    {
                        if (!anotherDutyIds.Contains (vd))
                        {
                            anotherDutyIds.Add (vd);
                        }
                    }
                }
            }
            else
            {
                anotherDutyIds.Add(vehicleDuty);
            }

            // The wait cursor is cleared before the question dialog appears and set again only if
            // the deletion goes ahead.
            Mouse.OverrideCursor = mainWindow.Cursor = null;

            #region Question
            var isToDelete = true;
            // Once the do-not-show option has been saved, the question is skipped and deletion
            // proceeds directly. The same flag governs the driver-duty deletion in the vehicle
            // section.
            if (!Settings.Default.IsConfirmDeleteDutyHidden)
            {
                // isOneDuty is true when more than one duty will be deleted and then selects the
                // plural title and question keys. With exactly one duty the singular keys are
                // used.
                var isOneDuty = anotherDutyIds.Count > 1;
                var titleKey = isOneDuty ? "vehicleDuty_DeleteVehicleDutiesWindowTitle" : "vehicleDuty_DeleteVehicleDutyWindowTitle";
                var questionKey = isOneDuty ? "vehicleDuty_QuestionDeleteVehicleDuties" : "vehicleDuty_QuestionDeleteVehicleDuty";

                bool isToHide;

                if (Messages.ShowYesNo (mainWindow,
                                        mainWindow.MyResources[titleKey].ToString (),
                                        mainWindow.MyResources[questionKey].ToString (),
                                        true,
                                        mainWindow.MyResources["Message_DoNotShowThisAgain"].ToString (), out isToHide))
                {
                    // The do-not-show choice is saved only with a yes answer. A no answer with the
                    // box ticked cancels the deletion and leaves the setting unchanged.
                    if (isToHide)
                    {
                        Settings.Default.IsConfirmDeleteDutyHidden = true;
                        Settings.Default.Save ();
                    }
                }
                else
                {
                    isToDelete = false;
                }
            }
            #endregion Question

            if (isToDelete)
            {
                Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

                var schedule = glElements.GlWorld.GlDocument.Schedule;
                DynamicVisualValidation validation = null;

                foreach (var anotherDutyId in anotherDutyIds)
                {
                    // WorkBlocks is copied before RemoveVehicleDuty so the blocks that belonged to
                    // the duty can still be redrawn once the duty is gone.
                    var workBlocksTmp = anotherDutyId.WorkBlocks.ToList ();

                    schedule.RemoveVehicleDuty (anotherDutyId);
                    glElements.RemoveVehicleDuty (anotherDutyId.Id);

                    foreach (var wbt in workBlocksTmp)
                    {
                        glElements.RefreshWorkBlock (wbt);
                    }

                    // Refresh Trips
                    if (validation == null)
                    {
                        // A single DynamicVisualValidation is created for the first duty and
                        // reused for the trip refreshes of all later duties.
                        validation = new DynamicVisualValidation (Application.Current.Resources,
                                                                glElements.GlWorld.GlDocument);
                    }
                    // Trips is read after the duty was removed from the schedule. Those trips are
                    // redrawn in the duties scope with the shared validation.
                    glElements.RefreshTrips (anotherDutyId.Trips, Operations.Update, OperationScope.Duties, validation);
                }

                // ConfirmChanges runs once after every duty has been removed, so the deletions are
                // confirmed together.
                glElements.GlWorld.ConfirmChanges ();

                // Refresh selection
                glElements.ScheduleContainer.DriverDutyScheduleControl.DutyControl.SelectWorkBlocks (workBlockIds, null);

                Mouse.OverrideCursor = mainWindow.Cursor = null;

                // Remove current Duty validation from validation window
                if (validationPopup != null)
                {
                    // The popup is cleared because the duty it may have shown has been deleted.
                    ClearValidationWindowContent (validationPopup);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the create-vehicle-duty dialog for work blocks selected in the driver-duty view.
        /// The dictionary maps a driver duty id to the ids of its selected blocks. Blocks already
        /// in a vehicle duty are dropped from each list, and an error replaces the dialog when
        /// every selected block was dropped. Each duty's remaining blocks must also not overlap
        /// before the dialog opens.
        /// </summary>
        internal static void DriverDutyWorkBlockInsertNewDutyDelegate (MainWindow mainWindow, GlElements glElements, Dictionary<int, List<int>> inputDutiesWorkBlocks, ValidationPopup validationPopup)
        {
            // Collects the selected block ids from every list. Distinct makes a block selected
            // under two driver duties count once.
            var allDutiesIds = new List<int> ();
            var dutyAlreadyVehicleDuty = new List<int> ();

            foreach (var dutiesIds in inputDutiesWorkBlocks.Values)
            {
                allDutiesIds.AddRange (dutiesIds);
            }
            // Example: {1: [5, 6], 2: [6, 7]} gives distinct ids 5, 6 and 7, so all three blocks
            // must already be in vehicle duties for the error below.
            allDutiesIds = allDutiesIds.Distinct ().ToList ();

            var dicTmp = new Dictionary<int, List<int>> ();
            foreach (var item in inputDutiesWorkBlocks)
            {
                var listIds = item.Value;
                var newList = new List<int> ();

                foreach (var wbId in listIds)
                {
                    var wb = glElements.GlWorld.GlDocument.Schedule.GetWorkBlock (wbId);

                    // Only blocks with no vehicle duty stay in the filtered list. The others are
                    // recorded once each so their number can be compared with the distinct
                    // selection.
                    if (wb.VehicleDuties.Count == 0)
                    {
                        newList.Add (wbId);
                    }
                    else
                    {
                        if (!dutyAlreadyVehicleDuty.Contains (wbId))
                        {
                            dutyAlreadyVehicleDuty.Add (wbId);
                        }
                    }
                }
                                
                // Every driver duty key is kept, even when its filtered list ends up empty.
                dicTmp.Add (item.Key, newList);
            }

            // if no selected WorkBlock is available show error
            if (dutyAlreadyVehicleDuty.Count == allDutiesIds.Count)
            {
                // Equal counts mean every distinct selected block already has a vehicle duty.
                // Example: blocks 5 and 6 both assigned give 2 == 2 and the error. If only 5 is
                // assigned, 1 != 2 and block 6 alone goes on. An empty selection gives 0 == 0 and
                // also reaches this path.
                var message = string.Empty;
                var messageErrorsList = new List<string> ();

                var fieldErrorsList = new List<FieldError> ();

                var fieldError = new FieldError ()
                {                    
                    FieldName = "elementTypeName_VehicleDuties",
                    ErrorMessage = "Domain_WorkBlock_AlreadyInVehicleDuty"
                };

                fieldErrorsList.Add (fieldError);

                // create erro for all
                MessageErrors.GetMessageErrors (Application.Current.Resources, fieldErrorsList, ref messageErrorsList, ref message);

                // The error is shown only when MessageErrors produced text. With an empty message
                // the handler continues to the overlap check.
                if (!message.Equals (string.Empty))
                {
                    Mouse.OverrideCursor = mainWindow.Cursor = null;
                    mainWindow.ShowWorkBlockHasErrors (message, messageErrorsList);
                    return;
                }
            }

            // Resolves the filtered ids to domain blocks keyed by driver duty, each list sorted by
            // start time. It also returns all blocks sorted by start time for the dialog.
            var dutiesWorkBlocks = GetSelectedWorkBlocks(glElements, dicTmp, out List<WorkBlock> allWorkBlocks);

            foreach(var item in dutiesWorkBlocks)
            {
                var workBlockAction = new WorkBlockAction ();
                // Overlap is checked per driver duty. The first duty whose own remaining blocks
                // overlap stops the operation with an error, and the dialog is not opened.
                var overlapping = workBlockAction.WorkBlocksOverlapping (item.Value);

                if (overlapping)
                {
                    Mouse.OverrideCursor = mainWindow.Cursor = null;
                    Messages.ShowError (mainWindow,
                                        Application.Current.Resources["workBlocks_SelectionOverlapping_WindowTitle"].ToString (),
                                        Application.Current.Resources["workBlocks_SelectionOverlapping_WindowMessage"].ToString ());
                    return;
                }
            }

            // The dialog is modal and owned by the main window. Its result is not read here.
            var window = new CreateVehicleDutyWindow (mainWindow, dutiesWorkBlocks, allWorkBlocks) {Owner = mainWindow};
            var ok = window.ShowDialog ();
        }

        /// <summary>
        /// Adds the work blocks selected in the driver-duty view to the current vehicle duty, and
        /// does nothing when no vehicle duty is current. The selected blocks are merged with the
        /// duty's own blocks, sorted by start and checked for overlap. On overlap an error is shown
        /// and nothing changes. Otherwise the selection goes through
        /// VehicleDutyAddWorkBlockDelegate with isToIgnoreExisting set, so selected blocks that
        /// already belong to a vehicle duty are skipped there without an error.
        /// </summary>
        internal static void DriverDutyWorkBlockInsertCurrentDutyDelegate (MainWindow mainWindow, GlElements glElements, List<int> workBlockIds, VehicleDuty currentVehicleDuty, ValidationPopup validationPopup)
        {
            if (currentVehicleDuty == null)
            {
                return;
            }

            Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

            var tmpWorkBlock = new List<WorkBlock> ();
            var workBlocks = GetSelectedWorkBlocks(glElements, workBlockIds);

            // Associar ao driverDuty
            tmpWorkBlock.AddRange (workBlocks);

            foreach (var selWorkBlock in currentVehicleDuty.WorkBlocks)
            {
                // Contains keeps a block that is both selected and already in the duty from
                // appearing twice in the list checked for overlap.
                if (!tmpWorkBlock.Contains (selWorkBlock))
                {
                    tmpWorkBlock.Add (selWorkBlock);
                }
            }

            // The comparison subtracts start times. For starts 3600 and 7200 it returns -3600, so
            // the earlier block sorts first. StartTime.Value needs every block in the list to have
            // a start time.
            tmpWorkBlock.Sort ((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);

            var workBlockAction = new WorkBlockAction ();
            var overlapping = workBlockAction.WorkBlocksOverlapping (tmpWorkBlock);
            if (overlapping)
            {
                Mouse.OverrideCursor = mainWindow.Cursor = null;
                Messages.ShowError (mainWindow,
                                    Application.Current.Resources["workBlocks_SelectionOverlapping_WindowTitle"].ToString (),
                                    Application.Current.Resources["workBlocks_SelectionOverlapping_WindowMessage"].ToString ());
                return;
            }

            // Passes the original selected ids, not the merged list, and the flag set to true.
            // Blocks already in a vehicle duty, including currentVehicleDuty, are skipped inside
            // that method.
            VehicleDutyAddWorkBlockDelegate(mainWindow, glElements, currentVehicleDuty.Id, workBlockIds, true);

            Mouse.OverrideCursor = mainWindow.Cursor = null;
        }

        /// <summary>
        /// Resolves the vehicle duty chosen in the driver-duty view and shows its validation state
        /// in the popup. An id with no matching duty clears SelectedVehicleDuty and the popup and
        /// returns null.
        /// </summary>
        internal static VehicleDuty DriverDutiesDutySelected (GlElements glElements, MainWindow mainWindow, int? dutyId)
        {
            VehicleDuty currentVehicleDuty = null;

            // dutyId is nullable, and both null and -1 mean nothing is chosen. The method then
            // returns null and leaves the popup and SelectedVehicleDuty untouched.
            if (dutyId != -1 && dutyId != null)
            {
                currentVehicleDuty = glElements.GlWorld.GlDocument.Schedule.GetVehicleDuty((int)dutyId);

                if (currentVehicleDuty != null)
                {
                    SetValidationWindowContent(currentVehicleDuty, mainWindow._validationPopup);
                }
                else
                {
                    mainWindow.SelectedVehicleDuty = null;
                    ClearValidationWindowContent (mainWindow._validationPopup);
                }
            }

            return currentVehicleDuty;
        }

        /// <summary>
        /// Puts a driver duty's name, converted state and validation texts into the popup. A null
        /// popup or duty leaves the popup unchanged. The domain duty state is converted to the
        /// graphic-elements state type that SetContent takes.
        /// </summary>
        internal static void SetValidationWindowContent (DriverDuty driverDuty, ValidationPopup validationPopup)
        {
            if (validationPopup != null && driverDuty != null)
            {
                validationPopup.Title = driverDuty.Name;
                validationPopup.SetContent (GraphicElementsDomainConverters.DutiesConverter.ConvertDutyState (driverDuty.DutyState),
                                            driverDuty.DutyValidationWindowStateText,
                                            driverDuty.DutyValidationWindowStateContent);
            }
        }

        #region Validation Toolbox

        /// <summary>
        /// Revalidates and shows the toolbox for driverDuty by delegating with
        /// isToUpdateValidationData set to true.
        /// </summary>
        public static void UpdateValidationToolboxWindow (MainWindow mainWindow, DriverDuty driverDuty)
        {
            UpdateValidationToolboxWindow (mainWindow, driverDuty, true);
        }

        /// <summary>
        /// Delegates with a null vehicle duty. The private overload treats a null vehicle duty as
        /// matching any selected vehicle duty, so whenever a vehicle duty is selected, that vehicle
        /// duty is refreshed and driverDuty is not looked at.
        /// </summary>
        public static void UpdateValidationToolboxWindow (MainWindow mainWindow, DriverDuty driverDuty, bool isToUpdateValidationData)
        {
            UpdateValidationToolboxWindow (mainWindow, null, driverDuty, isToUpdateValidationData);
        }

        #endregion Validation Toolbox

        #region WorkBlock

        /// <summary>
        /// Opens the modal edit window for one work block of a driver duty. ShowDialog returns a
        /// nullable bool. Only a true result confirms the changes, redraws the block and reselects
        /// it in the driver-duty control. False or null goes to CancelChanges.
        /// </summary>
        public static void DriverDutyEditWorkBlock (MainWindow mainWindow, DriverDuty driverDuty, WorkBlock workBlock)
        {
            var editWorkBlockWindow = new EditWorkBlockWindow (mainWindow._glElements, workBlock, driverDuty)
            {
                Title = string.Format ("{0} - {1}", mainWindow.MyResources ["workBlock_editWorkBlockWindowTitle"],
                                       workBlock.Name),
                Owner = mainWindow
            };

            var ok = editWorkBlockWindow.ShowDialog();
            if (ok.HasValue && ok.Value)
            {
                mainWindow._glElements.GlWorld.ConfirmChanges ();

                mainWindow._glElements.RefreshWorkBlock (workBlock);
                mainWindow.scheduleContainer.DriverDutyScheduleControl.SelectWorkBlock (workBlock.Id, driverDuty.Id);
            }
            else
            {
                mainWindow._glElements.GlWorld.CancelChanges();
            }
        }

        /// <summary>
        /// Applies a drag of one edge of a driver-duty work block to newTime; resizeEnd picks the
        /// end edge, otherwise the start. Small moves and moves past the other edge are ignored.
        /// Selected blocks of the same duty touching the dragged edge move with it, and crew travel
        /// blocks touching that edge shift by the same offset. Landing on another block of the duty
        /// asks whether to join it or stop at it. The duty and the collected vehicle duties are
        /// then validated, and only if all pass are visuals refreshed and changes confirmed.
        /// </summary>
        public static void DriverDutyResizeWorkBlock (MainWindow mainWindow, int dutyId, int workBlockId, int newTime, bool resizeEnd)
        {
            string otherDutyName = null;
            try
            {
                var document = mainWindow._glElements.GlWorld.GlDocument;
                                
                var dutyList = document.Schedule.DriverDuties; 
                // The current selection in the driver-duty view. It decides which touching blocks
                // move along, and it is reselected at the end of the handler.
                var workBlocks = mainWindow.scheduleContainer.GetDriverDutiesSelectedWorkBlocks ();

                foreach (var item in dutyList)
                {
                    if (item.Id == dutyId)
                    {
                        var itemWorkBlocksList = item.WorkBlocks;

                        foreach(var dutyWorkBlock in itemWorkBlocksList)
                        {
                            if (dutyWorkBlock.Id == workBlockId)
                            {
                                var workBlocksToUpdate = new List<WorkBlock>();
                                var vehicleDuties = new List<VehicleDuty>();
                                // Starts the set of vehicle duties to validate with those of the
                                // dragged block. Vehicle duties of moved neighbours are added
                                // below.
                                vehicleDuties.AddRange(dutyWorkBlock.VehicleDuties);

                                if (!resizeEnd)
                                {
                                    // Start-edge guards. A new time less than 60 from either edge,
                                    // or at or past the end, is ignored. Example: for block
                                    // 3600–7200, newTime 3630 gives |3600 − 3630| = 30 < 60 and
                                    // nothing changes. 7180 is within 60 of the end and is ignored
                                    // too. Each break leaves the block loop, after which only the
                                    // selection is refreshed.
                                    if (Math.Abs ((int) dutyWorkBlock.StartTime - newTime) < 60)
                                    {
                                        break;
                                    }
                                    if (Math.Abs ((int) dutyWorkBlock.EndTime - newTime) < 60)
                                    {
                                        break;
                                    }
                                    if (newTime >= dutyWorkBlock.EndTime)
                                    {
                                        break;
                                    }
                                }
                                if (resizeEnd)
                                {
                                    // End-edge guards mirror the start guards. A new time within
                                    // 60 of either edge, or at or before the start, leaves the
                                    // block unchanged. Example: for block 3600–7200, newTime 3650
                                    // is within 60 of the start and is ignored.
                                    if (Math.Abs (newTime - (int)dutyWorkBlock.EndTime) < 60)
                                    {
                                        break;
                                    }
                                    if (Math.Abs (newTime - (int)dutyWorkBlock.StartTime) < 60)
                                    {
                                        break;
                                    }
                                    if (newTime <= dutyWorkBlock.StartTime)
                                    {
                                        break;
                                    }
                                }
                                // mover contiguos workblocks se selecionado > 1
                                if (workBlocks.Count > 1)
                                {
                                    // With more than one block selected, a selected block of the
                                    // same duty whose edge meets the dragged edge moves to newTime
                                    // too. Example: dragging the end of 3600–7200 to 7500 while
                                    // 7200–9000 is also selected makes the neighbour start at
                                    // 7500.
                                    foreach (var tmpWorkBlock in workBlocks)
                                    {
                                        int tmpWorkBlockId = tmpWorkBlock.WorkBlockId;
                                        int tmpWorkBlockDutyId = tmpWorkBlock.DutyId;

                                        // Only other selected blocks of this same duty qualify.
                                        // Selected blocks of other duties are not moved.
                                        if (tmpWorkBlockDutyId == dutyId && tmpWorkBlockId != workBlockId)
                                        {
                                            foreach (var itemInWorkBlockList in itemWorkBlocksList)
                                            {
                                                if (itemInWorkBlockList.Id == tmpWorkBlockId)
                                                {
                                                    // The edges are compared before either block is
                                                    // changed, so the match is made against the dragged
                                                    // block's old end time.
                                                    if (resizeEnd && dutyWorkBlock.EndTime == itemInWorkBlockList.StartTime)                                                     
                                                    {
                                                        workBlocksToUpdate.Add (itemInWorkBlockList);
                                                        itemInWorkBlockList.StartTime = newTime;
                                                        // Add needed trips to others workblocks
                                                        foreach (var trip in dutyWorkBlock.Trips)
                                                        {
                                                            // Trips of the dragged block that the moved
                                                            // neighbour now fully covers are added to the
                                                            // neighbour. The neighbour then drops trips it no
                                                            // longer shows. Any of the neighbour's remaining
                                                            // trips that the dragged block fully covers are
                                                            // added to the dragged block.
                                                            if (itemInWorkBlockList.CoversTrip (trip) == Covers.TripFullyCovered  && !itemInWorkBlockList.Trips.Contains (trip))
                                                            {
                                                                itemInWorkBlockList.AddTrip (trip);
                                                            }
                                                        }                                                        
                                                        // remove trips not visible
                                                        itemInWorkBlockList.RemoveTripsNotVisible ();

                                                        // add trips from other workblock
                                                        foreach (var trip in itemInWorkBlockList.Trips)
                                                        {
                                                            if (dutyWorkBlock.CoversTrip (trip) == Covers.TripFullyCovered  && !dutyWorkBlock.Trips.Contains (trip))
                                                            {
                                                                dutyWorkBlock.AddTrip (trip);
                                                            }
                                                        }
                                                        // add vehicleDuty to refresh lits     
                                                        foreach(var itemWorkBlockListVehicleDuties in itemInWorkBlockList.VehicleDuties)
                                                        {
                                                            // Each vehicle duty of a moved neighbour is added
                                                            // once, so it is validated together with the dragged
                                                            // block's duties.
                                                            if(!vehicleDuties.Contains(itemWorkBlockListVehicleDuties))
                                                            {
                                                                vehicleDuties.Add(itemWorkBlockListVehicleDuties);
                                                            }
                                                        }
                                                    }
                                                    // The start-edge case moves a neighbour that ends
                                                    // where the dragged block starts, setting its end to
                                                    // newTime. It then exchanges trips using the
                                                    // coverage tests written in this branch.
                                                    if (!resizeEnd && dutyWorkBlock.StartTime == itemInWorkBlockList.EndTime)                                                                                                      
                                                    {
                                                        workBlocksToUpdate.Add (itemInWorkBlockList);
                                                        itemInWorkBlockList.EndTime = newTime;
                                                        // Add needed trips to others workblocks
                                                        foreach (var trip in dutyWorkBlock.Trips)
                                                        {
                                                            if (itemInWorkBlockList.CoversTrip (trip) != Covers.TripFullyCovered  && !itemInWorkBlockList.Trips.Contains (trip))
                                                            {
                                                                itemInWorkBlockList.AddTrip (trip);
                                                            }
                                                        }

                                                        // remove trips not visible
                                                        itemInWorkBlockList.RemoveTripsNotVisible ();

                                                        // add trips from other workblock
                                                        foreach (var trip in itemInWorkBlockList.Trips)
                                                        {
                                                            if (itemInWorkBlockList.CoversTrip (trip) != Covers.TripFullyCovered  && !dutyWorkBlock.Trips.Contains (trip))
                                                            {
                                                                dutyWorkBlock.AddTrip (trip);
                                                            }
                                                        }
                                                        // add vehicleDuty to refresh lits     
                                                        foreach (var itemWorkBlockListVehicleDuties in itemInWorkBlockList.VehicleDuties)
                                                        {
                                                            if (!vehicleDuties.Contains (itemWorkBlockListVehicleDuties))
                                                            {
                                                                vehicleDuties.Add (itemWorkBlockListVehicleDuties);
                                                            }
                                                        }
                                                    }
                                                    // One matching id is enough; the scan stops at the
                                                    // first block of the duty with that id.
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }

                                // The offset is taken from the block's edges before they are
                                // reassigned further down, so it measures the whole drag from the
                                // original edge.
                                int? timeOffset;
                                if (resizeEnd)
                                {
                                    // The offset is signed so that crew travel blocks follow the
                                    // dragged edge. Ending 7200 and resizing to 7500 gives +300;
                                    // starting 3600 and resizing to 3300 gives 3300-3600 = -300,
                                    // which is added to the crew block.
                                    timeOffset = newTime - dutyWorkBlock.EndTime;
                                }
                                else
                                {
                                    // On the start edge the offset is also the new time minus the
                                    // old edge, so moving the start later gives a positive offset.
                                    // Starting 3600 and resizing to 3900 gives +300.
                                    timeOffset = newTime - dutyWorkBlock.StartTime;
                                }

                                // move crew travel times attached to the resized edge
                                foreach (var driverDuty in dutyWorkBlock.DriverDuties)
                                {
                                    // Every driver duty holding the dragged block is scanned, so
                                    // crew travel blocks of all sharing duties move, not only
                                    // those of dutyId.
                                    foreach (var crewWorkBlock in driverDuty.WorkBlocks)
                                    {
                                        if (crewWorkBlock.IsCrewTravelTime)
                                        {
                                            // A crew travel block qualifies when it ends exactly
                                            // at the old start for a start drag, or begins exactly
                                            // at the old end for an end drag. Example: a start
                                            // drag from 3600 to 3300 gives an offset of −300, and
                                            // a crew block 3000–3600 becomes 2700–3300.
                                            if ((!resizeEnd && dutyWorkBlock.StartTime == crewWorkBlock.EndTime)
                                                || (resizeEnd && dutyWorkBlock.EndTime == crewWorkBlock.StartTime))
                                            {
                                                // Both ends shift by the same offset, so the crew
                                                // travel block keeps its length.
                                                crewWorkBlock.StartTime += timeOffset;
                                                crewWorkBlock.EndTime += timeOffset;
                                                driverDuty.RemoveUnusedCrewTravelTimes (crewWorkBlock);
                                            }
                                        }
                                    }
                                }

                                if (!resizeEnd)
                                {
                                    // After the guards, a start drag looks for another block of
                                    // this duty at newTime. If there is none, or the block found
                                    // is the dragged block itself, the start simply becomes
                                    // newTime.
                                    var workBlockByTime = item.GetWorkBlockByTime (newTime);
                                    if (workBlockByTime != null && workBlockByTime != dutyWorkBlock)
                                    {
                                        var action = new WorkBlockAction (mainWindow._glElements.GlWorld.GlDocument);
                                        // AreWorkBlocksContiguous also fills otherDutyName, which
                                        // the not-contiguous message below formats in.
                                        if (action.AreWorkBlocksContiguous (dutyWorkBlock, workBlockByTime, Application.Current.Resources, out otherDutyName))
                                        {
                                            // The user's answer decides the outcome. No clamps the
                                            // start to the other block's end. Yes joins the two
                                            // blocks through DutiesJoinWorkBlocks and ends the
                                            // handler. Any other answer leaves the start unchanged
                                            // and continues to validation. Example: dragging the
                                            // start of 3600–7200 to 3000 over block 2400–3300 and
                                            // answering No gives a start of 3300.
                                            var decision = MainWindowClass.GetDecisionForOverlapBlocks(workBlockByTime, mainWindow, Application.Current.Resources);

                                            switch (decision)
                                            {
                                                case Answer.No:
                                                    dutyWorkBlock.StartTime = workBlockByTime.EndTime;
                                                    break;
                                                case Answer.Yes:
                                                    // associação à DriverDuty é feita em DrawWorkBlock
                                                    var workBlocksByTimeDuties = workBlockByTime.VehicleDuties;
                                                    // The other block is added to the current selection
                                                    // with its own active flag and vehicle-duty ids, so
                                                    // the join receives both blocks. The selection is
                                                    // passed as the driver-duty list, with -1, false and
                                                    // a null vehicle list.
                                                    var selectedWorkBlock = new SelectedWorkBlock ()
                                                    {
                                                        DutyId = dutyId,
                                                        WorkBlockId = workBlockByTime.Id,
                                                        IsActive = workBlockByTime.IsActive,
                                                        IsInOtherDuty = workBlocksByTimeDuties.Count > 0,
                                                        OtherDutiesIds = workBlocksByTimeDuties.Select (d => d.Id)
                                                    };

                                                    workBlocks.Add (selectedWorkBlock);

                                                    MainWindowClass.DutiesJoinWorkBlocks (mainWindow,
                                                                                          mainWindow.scheduleContainer,
                                                                                          Application.Current.Resources,
                                                                                          mainWindow._glElements,
                                                                                          -1, false,
                                                                                          workBlocks, null, true);
                                                    Mouse.OverrideCursor = mainWindow.Cursor = null;
                                                    return;
                                            }
                                        }
                                        else
                                        {
                                            // Non-contiguous blocks cannot be joined. The handler
                                            // stops with an error naming the other duty, before
                                            // validation and ConfirmChanges.
                                            Mouse.OverrideCursor = mainWindow.Cursor = null;
                                            Messages.ShowError(mainWindow,
                                                               (string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowTitle"],
                                                               string.Format((string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowMessage"], otherDutyName));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        dutyWorkBlock.StartTime = newTime;
                                    }
                                }
                                if (resizeEnd)
                                {
                                    // The end drag mirrors the start drag. No clamps the end to
                                    // the other block's start, Yes joins and returns, and no other
                                    // block at newTime lets the end become newTime.
                                    var workBlockByTime = item.GetWorkBlockByTime (newTime);
                                    if (workBlockByTime != null && workBlockByTime != dutyWorkBlock)
                                    {
                                        var action = new WorkBlockAction (mainWindow._glElements.GlWorld.GlDocument);
                                        if (action.AreWorkBlocksContiguous (dutyWorkBlock, workBlockByTime, Application.Current.Resources, out otherDutyName))
                                        {
                                            var decision = MainWindowClass.GetDecisionForOverlapBlocks(workBlockByTime, mainWindow, Application.Current.Resources);

                                            switch (decision)
                                            {
                                                case Answer.No:
                                                    dutyWorkBlock.EndTime = workBlockByTime.StartTime;
                                                    break;
                                                case Answer.Yes:
                                                    // associação à DriverDuty é feita em DrawWorkBlock
                                                    var workBlocksByTimeDuties = workBlockByTime.VehicleDuties;
                                                    var selectedWorkBlock = new SelectedWorkBlock ()
                                                    {
                                                        DutyId = dutyId,
                                                        WorkBlockId = workBlockByTime.Id,
                                                        IsActive = workBlockByTime.IsActive,
                                                        IsInOtherDuty = workBlocksByTimeDuties.Count > 0,
                                                        OtherDutiesIds = workBlocksByTimeDuties.Select (d => d.Id)
                                                    };

                                                    workBlocks.Add (selectedWorkBlock);

                                                    MainWindowClass.DutiesJoinWorkBlocks (mainWindow,
                                                                                          mainWindow.scheduleContainer,
                                                                                          Application.Current.Resources,
                                                                                          mainWindow._glElements,
                                                                                          -1, false,
                                                                                          workBlocks, null, true);
                                                    Mouse.OverrideCursor = mainWindow.Cursor = null;
                                                    return;
                                            }
                                        }
                                        else
                                        {
                                            Mouse.OverrideCursor = mainWindow.Cursor = null;
                                            Messages.ShowError(mainWindow,
                                                               (string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowTitle"],
                                                               string.Format((string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowMessage"], otherDutyName));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        dutyWorkBlock.EndTime = newTime;
                                    }
                                }
                                
                                // Trips the resized block no longer shows are removed before
                                // validation, so the engines see the block's final trips.
                                dutyWorkBlock.RemoveTripsNotVisible ();

                                var ok = true;

                                // The driver duty is validated first, and a failure returns at
                                // once. Every collected vehicle duty is then validated; because ok
                                // is combined with the non-short-circuit &=, all of them run even
                                // after one fails. Any failure returns before the redraw and
                                // ConfirmChanges.
                                ok &= mainWindow.DriverDutyValidationEngine (item, false);
                                if (!ok)
                                {
                                    return;
                                }
                                foreach (var vehicleDuty in vehicleDuties)
                                {
                                    ok &= mainWindow.VehicleDutyValidationEngine (vehicleDuty, false);
                                }

                                if (!ok)
                                {
                                    return;
                                }

                                // Reached only after validation passed; the early returns above
                                // leave IsValidated as it was.
                                item.IsValidated = false;

                                mainWindow._glElements.RefreshWorkBlock (dutyWorkBlock);

                                foreach (var itemWorkBlock in workBlocksToUpdate)
                                {
                                    mainWindow._glElements.RefreshWorkBlock (itemWorkBlock);
                                }

                                // Refreshes the validation toolbox for this duty before
                                // confirming; see the overload notes for which selected duty it
                                // actually updates.
                                UpdateValidationToolboxWindow (mainWindow, item);

                                mainWindow._glElements.GlWorld.ConfirmChanges ();

                                break;
                            }
                        }
                        // Ends the duty loop after the first duty with dutyId, whether or not the
                        // resize was applied. The selection refresh below then runs for applied
                        // and ignored drags alike.
                        break;
                    }
                }
                // driverDuty
                mainWindow._glElements.ScheduleContainer.DriverDutyScheduleControl.DutyControl.SelectWorkBlocks(workBlocks.Select(wb => wb.WorkBlockId).ToList(), dutyId);
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(mainWindow, ex);
            }
        }

        /// <summary>
        /// Detaches each given work block from its first vehicle duty by building one
        /// SelectedWorkBlock per block for DeleteWorkBlocksFromVehicleDuties. Blocks with no
        /// vehicle duty are left out. A block in several vehicle duties is detached only from the
        /// first one listed. The extra trip list passed is empty, so only trips of the removed
        /// blocks are refreshed.
        /// </summary>
        public static void DriverDutyWorkBlockDisassociateDutyDelegate (MainWindow mainWindow, List<int> workBlockIds)
        {
            var allTrips = new List<Trip> ();
            var workBlocksVehicleDuties = new List<SelectedWorkBlock> ();
            foreach (var workBlockId in workBlockIds)
            {
                var workBlock = mainWindow._glElements.GlWorld.GlDocument.Schedule.GetWorkBlock (workBlockId);
                if (workBlock.VehicleDuties.Count > 0)
                {
                    VehicleDuty vehicleDuty = workBlock.VehicleDuties.First();
                    if (vehicleDuty != null)
                    {
                        int dutyId = vehicleDuty.Id;
                        workBlocksVehicleDuties.Add (new SelectedWorkBlock () { DutyId = dutyId, IsActive = true, WorkBlockId = workBlockId });
                    }                                       
                }
            }

            DeleteWorkBlocksFromVehicleDuties (mainWindow, workBlocksVehicleDuties, allTrips);
        }

        /// <summary>
        /// Delegates to the shared trip-clearing routine, which asks for confirmation unless the
        /// user hid that question.
        /// </summary>
        public static void DriverDutyWorkBlockDeleteTripsDelegate (MainWindow mainWindow, int workBlockId)
        {
            WorkBlockDeleteTrips (mainWindow, workBlockId);
        }

        #endregion WorkBlock

        #region Edit Duividual

        /// <summary>
        /// Opens the modal driver-duties list window with the two auto-adjust toggles. IsChecked is
        /// a nullable bool, and comparing it with true turns an unset toggle into false.
        /// </summary>
        public static void DriverDutiesList (MainWindow mainWindow)
        {
            try
            {
                var glDocument = mainWindow._glElements;

                var window = new DriverDutiesWindow (glDocument,
                                                     mainWindow.toggleButtonAutoAdjustVehicleDuties.IsChecked == true,
                                                     mainWindow.toggleButtonAutoAdjustDriverDuties.IsChecked == true,
                                                     mainWindow)
                {
                    Owner = mainWindow
                };

                // Applies the stored window definition under the driverDuty key before the window
                // is shown.
                GLWindowDefinitions.ApplyGLWindowDefinition ("driverDuty", window);
                window.ShowDialog ();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError (mainWindow, ex);
            }
        }

        /// <summary>
        /// Adds the trips with the given ids to a driver duty. Trips are handled in schedule order,
        /// not in the order of tripsIds, and each found id is removed from the caller's list. For
        /// each trip the operation checks run first. Only a trip that passes is added through
        /// DriverDutyAction, after which the duty and every vehicle duty the addition touched are
        /// validated. Any error from any trip suppresses the whole refresh and confirmation and
        /// shows all messages together.
        /// </summary>
        public static void DriverDutyAddTrip(MainWindow mainWindow, int dutyId, List<int> tripsIds)
        {
            try
            {
                var document = mainWindow._glElements.GlWorld.GlDocument;

                var driverDuty = document.Schedule.GetDriverDuty (dutyId);
                if (driverDuty != null)
                {
                    var driverDutyAction = new DriverDutyAction(document);

                    var tripsWithOverlapping = new List<Trip>();
                    var errorMessage = string.Empty;
                    var messageErrorsList = new List<string>();
                    
                    var orderedTrips = document.Schedule.OrderedTrips;

                    var workBlocksToRefresh = new List<WorkBlock> ();
                    var tripsToRefresh = new List<Trip> ();

                    // Para validacao
                    var overlappingWorkBlocksToUpdate = new List<SelectedWorkBlock> ();
                    var selectedWorkBlocks = new List<SelectedWorkBlock> ();

                    // OrderedTrips drives the loop, and the search stops as soon as every
                    // requested id has been found.
                    foreach (var trip in orderedTrips)
                    {
                        if (tripsIds.Contains (trip.Id))
                        {
                            // Removing the id changes the caller's list; ids with no matching trip
                            // remain in it after the call.
                            tripsIds.Remove(trip.Id);
                            tripsToRefresh.Add(trip);

                            // valida if trip on existing duty can be associate in a Duty
                            var validationErrors = DutiesValidationEngine.GetTripOperationValidation(driverDuty.WorkBlocks, trip, TripsOperations.Add, false);

                            if (validationErrors.Count == 0)
                            {
                                try
                                {
                                    // add Trip
                                    var affectedVehicleDuties = new List<VehicleDuty> ();
                                    // AddTrip fills the ref lists used later: blocks to redraw,
                                    // blocks whose visuals are removed from the old driver duty,
                                    // blocks whose visuals are removed from the old vehicle duty,
                                    // and the vehicle duties it touched.
                                    var workBlock = driverDutyAction.AddTrip(driverDuty, trip, ref workBlocksToRefresh, ref overlappingWorkBlocksToUpdate, ref selectedWorkBlocks, ref affectedVehicleDuties);
                                    validationErrors = DutiesValidationEngine.GetDriverDutyValidation(driverDuty, workBlock, trip);
                                    foreach (var vehicleDuty in affectedVehicleDuties)
                                    {
                                        validationErrors.AddRange(DutiesValidationEngine.GetVehicleDutyValidation(vehicleDuty, workBlock, trip));
                                    }
                                }
                                catch (Exception addTripException)
                                {
                                    // An exception whose message contains the
                                    // multiple-vehicle-duties key becomes a field error. Any other
                                    // exception is caught here as well and adds no error, so
                                    // processing moves on to the next trip.
                                    if (addTripException.Message.Contains("DriverDutyAction_AddTrip_MultipleVehicleDuties"))
                                    {
                                        validationErrors.Add(new FieldError()
                                        {
                                            FieldName = "DriverDuty_WorkBlocks",
                                            ErrorMessage = "Validation_DriverDuty_AddTrip_MultipleVehicleDuties"
                                        });
                                    }
                                }
                            }
                            // if no errors add column, else add message
                            if (validationErrors.Count > 0)
                            {
                                // Messages accumulate across all trips in errorMessage and
                                // messageErrorsList, so one window later lists every problem.
                                MessageErrors.GetMessageErrors(mainWindow.MyResources, validationErrors, ref messageErrorsList, ref errorMessage);
                            }
                        }
                        if (tripsIds.Count == 0)
                            break;
                    }

                    // if trip overlapping, associate or not, and calculate overlapping WorkBlocks
                    if (tripsWithOverlapping.Count > 0)
                    {
                        var win = new AddDriverDutyOverlappingTripWindow
                        {
                            TripsList = tripsWithOverlapping
                        };

                        var ok = win.ShowDialog();
                        if (!ok.HasValue || !ok.Value)
                        {
                            mainWindow._glElements.GlWorld.CancelChanges();
                            return;                        
                        }
                        else
                        {
                            var newValidationErrors = new List<FieldError>();

                            foreach (var trip in tripsWithOverlapping)
                            {
                                var affectedVehicleDuties = new List<VehicleDuty> ();
                                var workBlock = driverDutyAction.AddTrip(driverDuty, trip, ref workBlocksToRefresh, ref overlappingWorkBlocksToUpdate, ref selectedWorkBlocks, ref affectedVehicleDuties);
                                newValidationErrors.AddRange(DutiesValidationEngine.GetDriverDutyValidation(driverDuty, workBlock, trip));
                                foreach (var vehicleDuty in affectedVehicleDuties)
                                {
                                    newValidationErrors.AddRange(DutiesValidationEngine.GetVehicleDutyValidation(vehicleDuty, workBlock, trip));
                                }
                            }
                            
                            if (newValidationErrors.Count > 0)
                            {
                                MessageErrors.GetMessageErrors(mainWindow.MyResources, newValidationErrors, ref messageErrorsList, ref errorMessage);
                            }
                        }
                    }

                    // With any message the errors window is shown, and nothing is redrawn or
                    // confirmed.
                    if (!errorMessage.Equals(string.Empty))
                    {
                        mainWindow.ShowWorkBlockHasErrors(errorMessage, messageErrorsList);
                    }
                    else
                    {
                        Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;
               
                        var validation = new DynamicVisualValidation (Application.Current.Resources,
                                                                      mainWindow._glElements.GlWorld.GlDocument);
                        // Remove workblocks from old driver duy visual
                        foreach (var workBlockToUpdate in overlappingWorkBlocksToUpdate)
                        {
                            // Blocks that AddTrip took from another driver duty lose that duty's
                            // visual. Blocks still held by other duties are redrawn as well.
                            WorkBlock workBlock = document.Schedule.GetWorkBlock (workBlockToUpdate.WorkBlockId);

                            mainWindow._glElements.RemoveWorkBlock (workBlock, null, new List<int> { workBlockToUpdate.DutyId }, validation);

                            if (workBlockToUpdate.OtherDutiesIds.Count () > 0)
                            {
                                workBlocksToRefresh.Add (workBlock);
                            }
                        }

                        // Remove workblocks from old vehicle duty visual
                        foreach (var workBlockToUpdate in selectedWorkBlocks)
                        {
                            WorkBlock workBlock = document.Schedule.GetWorkBlock (workBlockToUpdate.WorkBlockId);

                            // Here the duty id goes in the vehicle-duty position, removing the
                            // block from the old vehicle duty's row.
                            mainWindow._glElements.RemoveWorkBlock (workBlock, new List<int> { workBlockToUpdate.DutyId }, null, validation);

                            if (workBlockToUpdate.OtherDutiesIds.Count () > 0)
                            {
                                workBlocksToRefresh.Add (workBlock);
                            }
                        }

                        // Every work block of each added trip, and every block the schedule marks
                        // IsNew, is added to the redraw list once.
                        foreach(var tripToRefresh in tripsToRefresh)
                        {
                            foreach (var tripWorkBlock in tripToRefresh.WorkBlocks)
                            {
                                if (!workBlocksToRefresh.Contains(tripWorkBlock))
                                {
                                    workBlocksToRefresh.Add(tripWorkBlock);
                                }
                            }
                        }

                        foreach (var item in document.Schedule.WorkBlocks)
                        {
                            if (item.IsNew && !workBlocksToRefresh.Contains (item))
                            {
                                workBlocksToRefresh.Add(item);
                            }
                        }

                        foreach (var workBlock in workBlocksToRefresh)
                        {
                            // Every redraw uses the one DynamicVisualValidation created for this
                            // refresh.
                            mainWindow._glElements.RefreshWorkBlock (workBlock, true, validation);
                        }

                        mainWindow._glElements.RefreshTrips (tripsToRefresh, Operations.Update, OperationScope.Duties, validation);

                        // The popup follows the change only when this duty is the selected driver
                        // duty; ConfirmChanges comes after all visuals and the popup are
                        // refreshed.
                        if (mainWindow.SelectedDriverDuty != null && driverDuty == mainWindow.SelectedDriverDuty)
                        {
                            SetValidationWindowContent(mainWindow.SelectedDriverDuty, mainWindow._validationPopup);
                        }

                        mainWindow._glElements.GlWorld.ConfirmChanges();

                        Mouse.OverrideCursor = mainWindow.Cursor = null;
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(mainWindow, ex);
            }
        }        
        #endregion Edit Dudividual

        #endregion Driver Duties

        #region Vehicle Duties

        /// <summary>
        /// Splits the vehicle duty's work block that spans time, in the same way as the driver-duty
        /// break. Inside a trip, the split needs a used relief passing time whose hour and minute
        /// match time. Between trips, the split is made at time with no node. A time inside a trip
        /// with no matching relief point changes nothing.
        /// </summary>
        internal static void VehicleDutyWorkBlockBreakDelegate (MainWindow mainWindow, GlElements glElements, int dutyId, int time)
        {
            try
            {
                var glDocument = glElements.GlWorld.GlDocument;
                var vehicleDuty = glDocument.Schedule.GetVehicleDuty(dutyId);

                if (vehicleDuty != null)
                {
                    bool isTimeInTrip = false;

                    var workBlockAction = new WorkBlockAction (glDocument);

                    var workBlock = vehicleDuty.WorkBlocks.FirstOrDefault (workBlockTmp =>
                        workBlockTmp.StartTime <= time
                        && workBlockTmp.EndTime >= time);

                    if (workBlock != null)
                    {
                        // Find Trip
                        foreach (var trip in workBlock.Trips)
                        {
                            if (trip.StartTimeInt <= time && trip.EndTimeInt >= time)
                            {
                                isTimeInTrip = true;

                                // Find PassingTime
                                foreach (var passingTime in trip.PassingTimes)
                                {
                                    if (passingTime.IsReliefPoint && passingTime.IsUsed)
                                    {
                                        // IsSameHourMin matches at hour-and-minute precision
                                        // instead of requiring equality. The split itself is still
                                        // made at the passing time's own value, not at the clicked
                                        // time.
                                        if (LanvoLor.BusinessLogic.Generic.Utils.IsSameHourMin (passingTime.Time.Value, time))
                                        {
                                            // Break WorkBlock On PassingTime
                                            var newWorkBlock = workBlockAction.BreakWorkBlock (workBlock, (int) passingTime.Time, passingTime.Node);
                                            AddWorkBlockFromBreakToVehicleDuty (glElements, vehicleDuty, workBlock, newWorkBlock, workBlockAction);
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        if(!isTimeInTrip)
                        {
                            var newWorkBlock = workBlockAction.BreakWorkBlock (workBlock, time, null);
                            AddWorkBlockFromBreakToVehicleDuty (glElements, vehicleDuty, workBlock, newWorkBlock, workBlockAction);
                        }

                        // Refresh validation window
                        if (mainWindow.SelectedVehicleDuty != null && mainWindow.SelectedVehicleDuty == vehicleDuty)
                        {
                            SetValidationWindowContent (mainWindow.SelectedVehicleDuty, mainWindow._validationPopup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(mainWindow, ex);
            }
        } 

        /// <summary>
        /// Finishes a vehicle-duty split. WorkBlockAction.AddWorkBlockFromBreakToVehicleDuty
        /// returns the block that is drawn next to the original in the visual split, and then the
        /// changes are confirmed. A null new block cancels the pending changes instead.
        /// </summary>
        private static void AddWorkBlockFromBreakToVehicleDuty (GlElements glElements, VehicleDuty vehicleDuty, WorkBlock workBlock, WorkBlock newWorkBlock, WorkBlockAction workBlockAction)
        {
            if (newWorkBlock != null)
            {
                var lastWorkBlock = workBlockAction.AddWorkBlockFromBreakToVehicleDuty(vehicleDuty, newWorkBlock, workBlock);

                glElements.BreakVehicleDutyWorkBlock (vehicleDuty.Id, workBlock, lastWorkBlock);
                glElements.GlWorld.ConfirmChanges ();
            }
            else
            {
                glElements.GlWorld.CancelChanges ();
            }
        }

        /// <summary>
        /// Deletes whole driver duties from the vehicle-duty view: those holding any selected
        /// block, or only selectedDriverDuty when given. The IsConfirmDeleteDutyHidden setting is
        /// shared with the vehicle-duty deletion. Returns true when the deletion ran and false when
        /// the user declined.
        /// </summary>
        internal static bool VehicleDutyWorkBlockDeleteDutyDelegate (MainWindow mainWindow, GlElements glElements, List<int> workBlockIds, DriverDuty selectedDriverDuty, ValidationPopup validationPopup)
        {
            // driverDuty pode ser nulo caso seja de vehicleBlocks
            Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

            // all action is across multiple trip driver duty
            var workBlocks = GetSelectedWorkBlocks(glElements, workBlockIds);
            // Holds DriverDuty objects, each once, in first-seen order.
            var anotherDutyIds = new List<DriverDuty>();

            // valid workBlocks related with DriverDuties but not with selected one
            if (selectedDriverDuty == null)
            {
                foreach (var workBlock in workBlocks)
                {
                    foreach (var driverDuty in workBlock.DriverDuties)
                    {
                        if (!anotherDutyIds.Contains(driverDuty))
                        {
                            anotherDutyIds.Add(driverDuty);
                        }
                    }
                }
            }
            else
            {
                anotherDutyIds.Add(selectedDriverDuty);
            }

            Mouse.OverrideCursor = mainWindow.Cursor = null;

            #region Question
            var isToDelete = true;

            if (!Settings.Default.IsConfirmDeleteDutyHidden)
            {
                // More than one duty selects the plural title and question keys; exactly one
                // selects the singular keys.
                var isOneDuty = anotherDutyIds.Count > 1;
                var titleKey = isOneDuty ? "driverDuty_DeleteDriverDutiesWindowTitle" : "driverDuty_DeleteDriverDutyWindowTitle";
                var questionKey = isOneDuty ? "driverDuty_QuestionDeleteDriverDuties" : "driverDuty_QuestionDeleteDriverDuty";

                bool isToHide;

                if (Messages.ShowYesNo (mainWindow,
                                        mainWindow.MyResources[titleKey].ToString(),
                                        mainWindow.MyResources[questionKey].ToString(),
                                        true,
                                        mainWindow.MyResources["Message_DoNotShowThisAgain"].ToString(), out isToHide))
                {
                    if (isToHide)
                    {
                        Settings.Default.IsConfirmDeleteDutyHidden = true;
                        Settings.Default.Save();
                    }
                }
                else
                {
                    isToDelete = false;
                }
            }

            #endregion Question

            if (isToDelete)
            {
                Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

                var schedule = glElements.GlWorld.GlDocument.Schedule;
                DynamicVisualValidation validation = null;

                foreach (var anotherDutyId in anotherDutyIds)
                {
                    // Takes the snapshot before RemoveDriverDuty, so the former blocks can still
                    // be redrawn after the duty is gone.
                    var workBlocksTmp = anotherDutyId.WorkBlocks.ToList();

                    schedule.RemoveDriverDuty(anotherDutyId);
                    // The popup and the selected driver duty are passed to the visual removal
                    // along with the id.
                    glElements.RemoveDriverDuty(anotherDutyId.Id, validationPopup, selectedDriverDuty);

                    foreach (var wbt in workBlocksTmp)
                    {
                        glElements.RefreshWorkBlock(wbt);
                    }

                    // Refresh Trips
                    if (validation == null)
                    {
                        validation = new DynamicVisualValidation(Application.Current.Resources,
                                                                glElements.GlWorld.GlDocument);
                    }
                    glElements.RefreshTrips (anotherDutyId.Trips, Operations.Update, OperationScope.Duties, validation);
                }

                // Refresh selection
                glElements.ScheduleContainer.VehicleDutyScheduleControl.DutyControl.SelectWorkBlocks(workBlockIds, null);

                glElements.GlWorld.ConfirmChanges();

                Mouse.OverrideCursor = mainWindow.Cursor = null;

                // Remove current Duty validation from validation window
                if (validationPopup != null)
                {
                    ClearValidationWindowContent(validationPopup);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the selected work blocks from driver duties and leaves their vehicle duties:
        /// from every driver duty holding any of them, or only from selectedDriverDuty when given.
        /// Each driver duty then has its validation refreshed and the changes are confirmed. The
        /// visuals of the affected vehicle and driver duties are then updated and their trips
        /// redrawn.
        /// </summary>
        internal static void VehicleDutyWorkBlockDisassociateDutyDelegate (MainWindow mainWindow, GlElements glElements, List<int> workBlockIds, DriverDuty selectedDriverDuty, ValidationPopup validationPopup)
        {
            Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

            var workBlocks = GetSelectedWorkBlocks(glElements, workBlockIds);
            var driverDuties = new List<DriverDuty>();

            if (selectedDriverDuty == null)
            {
                foreach (var workBlock in workBlocks)
                {
                    foreach (var driverDuty in workBlock.DriverDuties)
                    {
                        if (!driverDuties.Contains(driverDuty))
                        {
                            driverDuties.Add(driverDuty);
                        }
                    }
                }
            }
            else
            {
                driverDuties.Add (selectedDriverDuty);
            }

            // The loops pair every listed driver duty with every selected block. Example: duties
            // D1 and D2 with blocks 10 and 11 make four RemoveWorkBlock calls before each duty's
            // validation refresh.
            foreach (var driverDuty in driverDuties)
            {
                foreach(var workBlock in workBlocks)
                {
                    driverDuty.RemoveWorkBlock(workBlock);
                }
                glElements.RefreshDriverDutyValidation(driverDuty);
            }

            glElements.GlWorld.ConfirmChanges();

            // Collects each distinct vehicle duty of the selected blocks for the visual update
            // that follows.
            var vehicleDuties = new List<VehicleDuty> ();
            if (workBlocks.Count > 0)
            {
                foreach (var workBlock in workBlocks)
                {
                    foreach (var vehicleDuty in workBlock.VehicleDuties)
                    {
                        if (!vehicleDuties.Contains(vehicleDuty))
                        {
                            vehicleDuties.Add(vehicleDuty);
                        }
                    }
                }
            }

            var validation = new DynamicVisualValidation(Application.Current.Resources,
                                                                   glElements.GlWorld.GlDocument);
            glElements.DeleteWorkBlocksFromDriverDuty(vehicleDuties, workBlocks, driverDuties, null, null, validation);
            // Tripas other driverutioes refresh
            var refreshTrips = false;
            // Trips of the affected driver duties are redrawn. If at least one trip was redrawn,
            // the vehicle-duty trip connections are rebuilt once afterwards.
            foreach (var driverDuty in driverDuties)
            {
                if (driverDuty.Trips.Count > 0)
                {
                    foreach (var trip in driverDuty.Trips)
                    {
                        glElements.RefreshTrip(trip, Operations.Update, OperationScope.Duties, validation);
                        refreshTrips = true;
                    }
                }
            }
            if (refreshTrips)
                glElements.ScheduleContainer.TripsScheduleControl.ConnectVehicleDutiesTrips();

            // Refresh selection
            glElements.ScheduleContainer.VehicleDutyScheduleControl.DutyControl.SelectWorkBlocks (workBlockIds, null);

            if (validationPopup != null)
            {
                // With a null selectedDriverDuty this call leaves the popup unchanged.
                SetValidationWindowContent(selectedDriverDuty, validationPopup);
            }

            Mouse.OverrideCursor = mainWindow.Cursor = null;
        }

        internal static void VehicleDutyWorkBlockDeleteTripsDelegate (MainWindow mainWindow, int workBlockId)
        {
            WorkBlockDeleteTrips (mainWindow, workBlockId);
        }

        /// <summary>
        /// Opens the create-driver-duty dialog with the selected blocks sorted by start time, once
        /// they are found not to overlap. Overlapping selections get an error instead of the
        /// dialog.
        /// </summary>
        internal static void VehicleDutyWorkBlockInsertNewDutyDelegate (MainWindow mainWindow, GlElements glElements, List<int> workBlockIds, ValidationPopup validationPopup)
        {
            Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

            var workBlocks = GetSelectedWorkBlocks(glElements, workBlockIds);
            // Sorting precedes the overlap test and also fixes the order in which the dialog
            // receives the blocks.
            workBlocks.Sort ((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);

            var workBlockAction = new WorkBlockAction ();
            var overlapping = workBlockAction.WorkBlocksOverlapping (workBlocks);

            if (overlapping)
            {
                Mouse.OverrideCursor = mainWindow.Cursor = null;
                Messages.ShowError (mainWindow,
                                    Application.Current.Resources["workBlocks_SelectionOverlapping_WindowTitle"].ToString (),
                                    Application.Current.Resources["workBlocks_SelectionOverlapping_WindowMessage"].ToString ());
                return;
            }

            Mouse.OverrideCursor = mainWindow.Cursor = null;

            var window = new CreateDriverDutyWindow (mainWindow, workBlocks) {Owner = mainWindow};
            var ok = window.ShowDialog();
            Mouse.OverrideCursor = mainWindow.Cursor = null;
        }

        /// <summary>
        /// Adds the selected vehicle-duty blocks to selectedDriverDuty directly. As in the
        /// driver-view insert, the blocks are first merged with the duty's own blocks, sorted and
        /// checked for overlap. Blocks already in the duty are not added again. Only newly added
        /// blocks are redrawn, and their trips are refreshed once each before the trip connections
        /// are rebuilt.
        /// </summary>
        internal static void VehicleDutyWorkBlockInsertCurrentDutyDelegate (MainWindow mainWindow, GlElements glElements, List<int> workBlockIds, DriverDuty selectedDriverDuty, ValidationPopup validationPopup)
        {
            if (selectedDriverDuty == null)
            {
                return;
            }
            Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

            var tmpWorkBlock = new List<WorkBlock> ();
            var workBlocks = GetSelectedWorkBlocks(glElements, workBlockIds);

            // Associar ao driverDuty
            tmpWorkBlock.AddRange(workBlocks);

            foreach (var selWorkBlock in selectedDriverDuty.WorkBlocks)
            {
                if (!tmpWorkBlock.Contains(selWorkBlock))
                {
                    tmpWorkBlock.Add(selWorkBlock);
                }
            }

            tmpWorkBlock.Sort ((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);

            var workBlockAction = new WorkBlockAction ();
            var overlapping = workBlockAction.WorkBlocksOverlapping (tmpWorkBlock);
            if (overlapping)
            {
                Mouse.OverrideCursor = mainWindow.Cursor = null;
                Messages.ShowError (mainWindow,
                                    Application.Current.Resources["workBlocks_SelectionOverlapping_WindowTitle"].ToString (),
                                    Application.Current.Resources["workBlocks_SelectionOverlapping_WindowMessage"].ToString ());
                return;
            }

            var newWorkBlocks = new List<WorkBlock> ();

            // Example: the duty holds block 10 and blocks 10 and 12 are selected; only 12 is
            // added, redrawn and has its trips refreshed.
            foreach (var selectedWorkBlock in workBlocks)
            {
                if(!selectedDriverDuty.WorkBlocks.Contains(selectedWorkBlock))
                {
                    selectedDriverDuty.AddWorkBlock(selectedWorkBlock);
                    newWorkBlocks.Add(selectedWorkBlock);
                }
            }
            // Confirmation follows the additions and comes before every redraw.
            glElements.GlWorld.ConfirmChanges ();

            // obter trips para refrescar
            var allTrips = new List<Trip>();

            DynamicVisualValidation validation = null;

            foreach (var workBlock in newWorkBlocks)
            {
                if (validation == null)
                {
                    validation = new DynamicVisualValidation(Application.Current.Resources,
                                                                    glElements.GlWorld.GlDocument);
                }
                
                glElements.RefreshWorkBlock(workBlock, true, validation);
                allTrips.AddRange(workBlock.Trips);
            }

            glElements.ScheduleContainer.VehicleDutyScheduleControl.DutyControl.SelectWorkBlocks(workBlockIds, null);

            if (allTrips.Count > 0)
            {
                // Distinct drops trips shared by two new blocks, so each trip is refreshed once.
                var distinctTrips = allTrips.Distinct();
                foreach (var trip in distinctTrips)
                {
                    glElements.RefreshTrip(trip, Operations.Update, OperationScope.Duties, validation);
                }
                glElements.ScheduleContainer.TripsScheduleControl.ConnectVehicleDutiesTrips();
            }

            if (validationPopup != null)
            {
                SetValidationWindowContent(selectedDriverDuty, validationPopup);
            }

            Mouse.OverrideCursor = mainWindow.Cursor = null;
        }

        /// <summary>
        /// Counterpart of DriverDutiesDutySelected for the driver duty chosen in the vehicle-duty
        /// view. Null or -1 returns null with no change. An id with no matching duty clears
        /// SelectedDriverDuty and the popup.
        /// </summary>
        internal static DriverDuty VehicleDutiesDutySelected (GlElements glElements, MainWindow mainWindow, int? dutyId)
        {
            DriverDuty currentDriverDuty = null;

            if (dutyId != -1 && dutyId != null)
            {
                currentDriverDuty = glElements.GlWorld.GlDocument.Schedule.GetDriverDuty((int)dutyId);

                if (currentDriverDuty != null)
                {
                    SetValidationWindowContent(currentDriverDuty, mainWindow._validationPopup);
                }
                else
                {
                    mainWindow.SelectedDriverDuty = null;
                    ClearValidationWindowContent (mainWindow._validationPopup);
                }
            }

            return currentDriverDuty;
        }

        /// <summary>
        /// Vehicle-duty counterpart of the popup update. A null popup or duty leaves the popup
        /// unchanged.
        /// </summary>
        internal static void SetValidationWindowContent (VehicleDuty vehicleDuty, ValidationPopup validationPopup)
        {
            if (validationPopup != null && vehicleDuty != null)
            {
                validationPopup.Title = vehicleDuty.Name;
                validationPopup.SetContent (GraphicElementsDomainConverters.DutiesConverter.ConvertDutyState (vehicleDuty.DutyState),
                                            vehicleDuty.DutyValidationWindowStateText,
                                            vehicleDuty.DutyValidationWindowStateContent);
            }
        }

        /// <summary>
        /// Drop entry point without isToIgnoreExisting, so a dropped block already in a vehicle
        /// duty is reported as an error.
        /// </summary>
        internal static void VehicleDutyAddWorkBlockDelegate (MainWindow mainWindow, GlElements glElements, int dropDutyId, List<int> workBlocksIds)
        {
            VehicleDutyAddWorkBlockDelegate(mainWindow, glElements, dropDutyId, workBlocksIds, false);
        }

        /// <summary>
        /// Adds dropped work blocks, with their related blocks, to the vehicle duty dropDutyId. A
        /// block with no vehicle duty is added unless the duty already holds it; its related blocks
        /// come along, and blocks around its related trips are gathered by CoverTrip. A block
        /// already in some vehicle duty is skipped when isToIgnoreExisting is set and reported
        /// otherwise. The gathered blocks are then validated against the duty. Any error shows the
        /// messages; otherwise changes are confirmed and the visuals are moved from driver-duty
        /// rows to the vehicle duty.
        /// </summary>
        internal static void VehicleDutyAddWorkBlockDelegate (MainWindow mainWindow, GlElements glElements, int dropDutyId, List<int> workBlocksIds, bool isToIgnoreExisting)
        {
            try
            {
                var validationErrors = new List<FieldError>();

                var workBlockIds = new List<int> ();

                var glDocument = glElements.GlWorld.GlDocument;
                var currentVehicleDuty = glDocument.Schedule.GetVehicleDuty(dropDutyId);
                var workBlocksDrivers = new Dictionary<DriverDuty, List<WorkBlock>>();

                if (currentVehicleDuty != null)
                {
                    string errorMessage = string.Empty;
                    var messageErrorsList = new List<string>();

                    var workBlocksForDutyVisual = new List<WorkBlock> ();

                    var allWorkBlocks = glDocument.Schedule.WorkBlocks;

                    foreach (var workBlockId in workBlocksIds)
                    {
                        // An id already in the gathered list, for example one pulled in as a
                        // related block of an earlier id, is not processed again.
                        var duplicate = workBlocksForDutyVisual.Find (wb => wb.Id == workBlockId);
                        if (duplicate == null)
                        {
                            foreach (var workBlock in allWorkBlocks)
                            {
                                if (workBlock.Id == workBlockId)
                                {
                                    // Every path for a matching block ends with break, so only the
                                    // first schedule block with this id is handled.
                                    if (workBlock.VehicleDuties.Count == 0)
                                    {
                                        var hasWorkBlock = false;
                                        var hasCurrentWorkBlocks = currentVehicleDuty.WorkBlocks;
                                        foreach (var hasCurrentWorkBlockId in hasCurrentWorkBlocks)
                                        {
                                            if (hasCurrentWorkBlockId.Id == workBlock.Id)
                                            {
                                                hasWorkBlock = true;
                                                break;
                                            }
                                        }

                                        // A block already in this duty is passed over with no
                                        // error and no additions.
                                        if (hasWorkBlock)
                                        {
                                            break;
                                        }

                                        // The related set starts with the block itself.
                                        // GetRelatedWorkBlocks extends it and collects trips
                                        // through the ref lists.
                                        var lsWorkBlocks = new List<WorkBlock> { workBlock };

                                        var trips = new List<Trip>();
                                        // adjacent workBlocks also 
                                        workBlock.GetRelatedWorkBlocks (ref lsWorkBlocks, ref trips);

                                        foreach (var workBlockAdd in lsWorkBlocks)
                                        {
                                            currentVehicleDuty.AddWorkBlock (workBlockAdd);
                                            workBlocksForDutyVisual.Add(workBlockAdd);
                                        }

                                        var vehicleDutyActions = new VehicleDutyAction (glDocument);

                                        var hasCurrentWorkBlockesForTrips = currentVehicleDuty.WorkBlocks;

                                        foreach (var trip in trips)
                                        {
                                            // CoverTrip receives the duty's block list as it
                                            // stands after the additions above, and every block it
                                            // returns is also drawn.
                                            var wbSurroundingTrips = vehicleDutyActions.CoverTrip (trip, hasCurrentWorkBlockesForTrips, currentVehicleDuty);
                                            workBlocksForDutyVisual.AddRange (wbSurroundingTrips);
                                        }

                                        break;
                                    }

                                    // Reached only for a block that already has a vehicle duty.
                                    if (isToIgnoreExisting)
                                    {
                                        break;
                                    }

                                    var fieldError = new FieldError()
                                    {
                                        FieldName = "elementTypeName_VehicleDuties",
                                        ErrorMessage = "Domain_WorkBlock_AlreadyInVehicleDuty"
                                    };

                                    validationErrors.Add(fieldError);

                                    break;
                                }
                            }
                        }
                    }

                    // validation
                    if (workBlocksForDutyVisual.Count > 0)
                    {
                        // audit who is related with driverDuties using them
                        foreach (var selectedWorkBlock in workBlocksForDutyVisual)
                        {
                            // Records each gathered block under every driver duty holding it. This
                            // builds the map used to move visuals out of those driver-duty rows.
                            foreach (var driverDuty in selectedWorkBlock.DriverDuties)
                            {
                                if (!workBlocksDrivers.ContainsKey(driverDuty))
                                {
                                    workBlocksDrivers.Add(driverDuty, new List<WorkBlock> { selectedWorkBlock });
                                }
                                else
                                {
                                    workBlocksDrivers[driverDuty].Add(selectedWorkBlock);
                                }
                            }

                            // Validation stops at the first block with errors; later blocks are
                            // not checked.
                            var vehicleValidation = DutiesValidationEngine.GetVehicleDutyValidation(currentVehicleDuty, selectedWorkBlock);
                            if (vehicleValidation.Count > 0)
                            {
                                validationErrors.AddRange(vehicleValidation);
                                break;
                            }
                        }
                    }

                    if (validationErrors.Count > 0)
                    {
                        MessageErrors.GetMessageErrors(Application.Current.Resources, validationErrors, ref messageErrorsList, ref errorMessage);
                    }

                    // On errors the additions are not confirmed here, and the collected messages
                    // are shown.
                    if (!errorMessage.Equals(string.Empty))
                    {
                        mainWindow.ShowWorkBlockHasErrors(errorMessage, messageErrorsList);
                    }
                    else
                    {
                        Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;
                        glElements.GlWorld.ConfirmChanges();

                        glElements.MoveWorkBlocksFromDriverDutyToVehicleDuty(workBlocksDrivers, currentVehicleDuty, workBlocksForDutyVisual, mainWindow._validationPopup, mainWindow.SelectedDriverDuty);
                        
                        // Refresh selection
                        mainWindow.scheduleContainer.VehicleDutyScheduleControl.DutyControl.SelectWorkBlocks (workBlockIds, dropDutyId);

                        // The popup is refreshed only when the target duty is the selected vehicle
                        // duty.
                        if (mainWindow.SelectedVehicleDuty != null && mainWindow.SelectedVehicleDuty == currentVehicleDuty)
                        {
                            SetValidationWindowContent(currentVehicleDuty, mainWindow._validationPopup);
                        }

                        Mouse.OverrideCursor = mainWindow.Cursor = null;
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(mainWindow, ex);
            }
        }

        #region WorkBlock Methods

        /// <summary>
        /// Sets IsActive on every given work block found in any vehicle duty and redraws them all
        /// with one UpdateWorkBlocks call. A block in no vehicle duty is not changed. Example: ids
        /// {4, 9}, with block 4 in duties 1 and 2 and block 9 in none. Block 4 is set once, and
        /// duty ids 1 and 2 are both passed.
        /// </summary>
        internal static void VehicleDutyWorkBlockActive(MainWindow mainWindow, GlElements glElements, IEnumerable<int> workBlocksIds, bool isActive)
        {
            try
            {
                var updatedDutyIds = new List<int>();
                var updatedWorkBlocks = new List<WorkBlock>();
                foreach (var vehicleDuty in glElements.GlWorld.GlDocument.Schedule.VehicleDuties)
                {
                    var edit = false;
                    foreach (var workBlock in vehicleDuty.WorkBlocks)
                    {
                        if (workBlocksIds.Contains(workBlock.Id))
                        {
                            // A block shared by two vehicle duties is set only once, but edit
                            // still marks every duty holding it.
                            if (!updatedWorkBlocks.Contains(workBlock))
                            {
                                updatedWorkBlocks.Add(workBlock);
                                workBlock.IsActive = isActive;
                            }

                            edit = true;
                        }
                    }

                    if (edit)
                    {
                        updatedDutyIds.Add(vehicleDuty.Id);
                    }
                }

                //Faster update
                glElements.UpdateWorkBlocks(updatedWorkBlocks, null, updatedDutyIds, null);
                glElements.GlWorld.ConfirmChanges();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(mainWindow, ex);
            }
        }

        #endregion WorkBlock Methods

        private List<DesignerElementVisualLayer> GetWorkBlocks (MainWindow mainWindow, int workBlockId)
        {
            try
            {
                var workBlocksList = new List<DesignerElementVisualLayer> ();

                // Vehicle Duties
                var control = mainWindow.scheduleContainer.VehicleDutyScheduleControl.DutyControl;

                foreach (var visual in control.ScheduleControl.Workblocks)
                {
                    var wb = (Dradetro.GraphicElements.Controls.Duties.Model.WorkBlock) visual.DomainData;

                    if (wb != null)
                    {
                        if (wb.Id == workBlockId)
                        {
                            workBlocksList.Add (visual);
                        }
                    }
                }

                return workBlocksList;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(mainWindow, ex);
                return null;
            }
        }

        #region Validation Toolbox

        /// <summary>
        /// Revalidates and shows the toolbox for vehicleDuty by delegating with
        /// isToUpdateValidationData set to true.
        /// </summary>
        public static void UpdateValidationToolboxWindow (MainWindow mainWindow, VehicleDuty vehicleDuty)
        {
            UpdateValidationToolboxWindow (mainWindow, vehicleDuty, true);
        }

        /// <summary>
        /// Refreshes the toolbox for vehicleDuty when it is the selected vehicle duty. Otherwise,
        /// if a driver duty is selected, that driver duty is refreshed instead, because the driver
        /// argument passed on is null.
        /// </summary>
        public static void UpdateValidationToolboxWindow (MainWindow mainWindow, VehicleDuty vehicleDuty, bool isToUpdateValidationData)
        {
            UpdateValidationToolboxWindow(mainWindow, vehicleDuty, null, isToUpdateValidationData);
        }

        #endregion Validation Toolbox

        #region WorkBlock

        /// <summary>
        /// Opens the modal edit window for one vehicle-duty block. A true result confirms the
        /// changes, redraws the block and reselects it in the vehicle-duty control. Any other
        /// result cancels.
        /// </summary>
        public static void VehicleDutyEditWorkBlock (MainWindow mainWindow, VehicleDuty vehicleDuty, WorkBlock workBlock)
        {
            var editWorkBlockWindow = new EditWorkBlockWindow (mainWindow._glElements, workBlock, vehicleDuty)
            {
                Title = string.Format ("{0} - {1}", mainWindow.MyResources ["workBlock_editWorkBlockWindowTitle"],
                                                    workBlock.Name),
                Owner = mainWindow
            };

            var ok = editWorkBlockWindow.ShowDialog ();
            if (ok.HasValue && ok.Value)
            {
                mainWindow._glElements.GlWorld.ConfirmChanges ();

                mainWindow._glElements.RefreshWorkBlock (workBlock);
                mainWindow.scheduleContainer.VehicleDutyScheduleControl.SelectWorkBlock (workBlock.Id, vehicleDuty.Id);
            }
            else
            {
                mainWindow._glElements.GlWorld.CancelChanges ();
            }
        }

        /// <summary>
        /// Vehicle-duty counterpart of the driver resize. A drag of less than 60 from the dragged
        /// edge itself is ignored. Selected blocks of the same duty touching the dragged edge move
        /// along, and landing on another block asks whether to join or clamp. The vehicle duty,
        /// then every driver duty of the moved blocks, is validated before the redraw and
        /// confirmation.
        /// </summary>
        public static void VehicleDutyResizeWorkBlock (MainWindow mainWindow, int dutyId, int workBlockId, int newTime, bool resizeEnd)
        {
            string otherDutyName = null;
            try
            {
                var vehicleDutyList = mainWindow._glElements.GlWorld.GlDocument.Schedule.VehicleDuties;
                var workBlocks = mainWindow.scheduleContainer.GetVehicleDutiesSelectedWorkBlocks();

                foreach (var item in vehicleDutyList)
                {
                    if (item.Id == dutyId)
                    {
                        var itemWorkBlocksList = item.WorkBlocks;

                        foreach (var vehicleWorkBlock in itemWorkBlocksList)
                        {
                            if (vehicleWorkBlock.Id == workBlockId)
                            {
                                var workBlocksToUpdate = new List<WorkBlock> ();
                                var driverDuties = new List<DriverDuty> ();
                                driverDuties.AddRange (vehicleWorkBlock.DriverDuties);

                                if (!resizeEnd)
                                {
                                    // Example: start 3600 and newTime 3640 differ by 40, which is
                                    // under 60, so the drag is ignored and only the selection is
                                    // refreshed.
                                    if (Math.Abs ((int)vehicleWorkBlock.StartTime - newTime) < 60)
                                    {
                                        break;
                                    }
                                }
                                if (resizeEnd)
                                {
                                    if (Math.Abs (newTime - (int)vehicleWorkBlock.EndTime) < 60)
                                    {
                                        break;
                                    }
                                }
                                // mover contiguos workblocks se selecionado > 1
                                if (workBlocks.Count > 1)
                                {
                                    foreach (var tmpWorkBlock in workBlocks)
                                    {
                                        int tmpWorkBlockId = tmpWorkBlock.WorkBlockId;
                                        int tmpWorkBlockDutyId = tmpWorkBlock.DutyId;

                                        if (tmpWorkBlockDutyId == dutyId && tmpWorkBlockId != workBlockId)
                                        {
                                            foreach (var itemInWorkBlockList in itemWorkBlocksList)
                                            {
                                                if (itemInWorkBlockList.Id == tmpWorkBlockId)
                                                {
                                                    // Uses the same edge matching and trip exchange as
                                                    // the driver resize, collecting the driver duties of
                                                    // moved neighbours for validation.
                                                    if (resizeEnd && vehicleWorkBlock.EndTime == itemInWorkBlockList.StartTime)
                                                    {
                                                        workBlocksToUpdate.Add (itemInWorkBlockList);
                                                        itemInWorkBlockList.StartTime = newTime;

                                                        // Add needed trips to others workblocks
                                                        foreach (var trip in vehicleWorkBlock.Trips)
                                                        {
                                                            if (itemInWorkBlockList.CoversTrip (trip) == Covers.TripFullyCovered && !itemInWorkBlockList.Trips.Contains (trip))
                                                            {
                                                                itemInWorkBlockList.AddTrip (trip);
                                                            }
                                                        }
                                                        // remove trips not visible
                                                        itemInWorkBlockList.RemoveTripsNotVisible ();

                                                        // add trips from other workblock
                                                        foreach (var trip in itemInWorkBlockList.Trips)
                                                        {
                                                            if (vehicleWorkBlock.CoversTrip (trip) == Covers.TripFullyCovered && !vehicleWorkBlock.Trips.Contains (trip))
                                                            {
                                                                vehicleWorkBlock.AddTrip (trip);
                                                            }
                                                        }
                                                        // add driverduty to refresh lits     
                                                        foreach (var itemWorkBlockListDriverDuties in itemInWorkBlockList.DriverDuties)
                                                        {
                                                            if (!driverDuties.Contains (itemWorkBlockListDriverDuties))
                                                            {
                                                                driverDuties.Add (itemWorkBlockListDriverDuties);
                                                            }
                                                        }
                                                    }
                                                    if (!resizeEnd && vehicleWorkBlock.StartTime == itemInWorkBlockList.EndTime)
                                                    {
                                                        workBlocksToUpdate.Add (itemInWorkBlockList);
                                                        itemInWorkBlockList.EndTime = newTime;

                                                        // Add needed trips to others workblocks
                                                        foreach (var trip in vehicleWorkBlock.Trips)
                                                        {
                                                            if (itemInWorkBlockList.CoversTrip (trip) != Covers.TripFullyCovered && !itemInWorkBlockList.Trips.Contains (trip))
                                                            {
                                                                itemInWorkBlockList.AddTrip (trip);
                                                            }
                                                        }

                                                        // remove trips not visible
                                                        itemInWorkBlockList.RemoveTripsNotVisible ();

                                                        // add trips from other workblock
                                                        foreach (var trip in itemInWorkBlockList.Trips)
                                                        {
                                                            if (itemInWorkBlockList.CoversTrip (trip) != Covers.TripFullyCovered && !vehicleWorkBlock.Trips.Contains (trip))
                                                            {
                                                                vehicleWorkBlock.AddTrip (trip);
                                                            }
                                                        }
                                                        // add driverduty to refresh lits     
                                                        foreach (var itemWorkBlockListDriverDuties in itemInWorkBlockList.DriverDuties)
                                                        {
                                                            if (!driverDuties.Contains (itemWorkBlockListDriverDuties))
                                                            {
                                                                driverDuties.Add (itemWorkBlockListDriverDuties);
                                                            }
                                                        }
                                                    }
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }
                                if (!resizeEnd)
                                {
                                    var workBlockByTime = item.GetWorkBlockByTime (newTime);
                                    if (workBlockByTime != null && workBlockByTime != vehicleWorkBlock)
                                    {
                                        var action = new WorkBlockAction (mainWindow._glElements.GlWorld.GlDocument);
                                        if (action.AreWorkBlocksContiguous (vehicleWorkBlock, workBlockByTime, Application.Current.Resources, out otherDutyName))
                                        {
                                            var decision = MainWindowClass.GetDecisionForOverlapBlocks (workBlockByTime, mainWindow, Application.Current.Resources);

                                            switch (decision)
                                            {
                                                case Answer.No:
                                                    vehicleWorkBlock.StartTime = workBlockByTime.EndTime;
                                                    break;
                                                case Answer.Yes:
                                                    // associação à DriverDuty é feita em DrawWorkBlock
                                                    var workBlocksByTimeDuties = workBlockByTime.DriverDuties;
                                                    var selectedWorkBlock = new SelectedWorkBlock ()
                                                    {
                                                        DutyId = dutyId,
                                                        WorkBlockId = workBlockByTime.Id,
                                                        IsActive = workBlockByTime.IsActive,
                                                        IsInOtherDuty = workBlocksByTimeDuties.Count > 0,
                                                        OtherDutiesIds = workBlocksByTimeDuties.Select (d => d.Id)
                                                    };

                                                    workBlocks.Add (selectedWorkBlock);

                                                    // The selection, now including the other block, is
                                                    // passed as the vehicle-duty list after a null
                                                    // driver-duty list, so the join runs in the
                                                    // vehicle-duty view.
                                                    MainWindowClass.DutiesJoinWorkBlocks (mainWindow,
                                                                                          mainWindow.scheduleContainer,
                                                                                          Application.Current.Resources,
                                                                                          mainWindow._glElements,
                                                                                          -1, false,
                                                                                          null,
                                                                                          workBlocks, true);
                                                    Mouse.OverrideCursor = mainWindow.Cursor = null;
                                                    return;
                                            }
                                        }
                                        else
                                        {
                                            Mouse.OverrideCursor = mainWindow.Cursor = null;
                                            Messages.ShowError (mainWindow,
                                                                (string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowTitle"],
                                                                string.Format ((string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowMessage"], otherDutyName));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        vehicleWorkBlock.StartTime = newTime;
                                    }
                                }
                                if (resizeEnd)
                                {
                                    var workBlockByTime = item.GetWorkBlockByTime (newTime);
                                    if (workBlockByTime != null && workBlockByTime != vehicleWorkBlock)
                                    {
                                        var action = new WorkBlockAction (mainWindow._glElements.GlWorld.GlDocument);
                                        if (action.AreWorkBlocksContiguous (vehicleWorkBlock, workBlockByTime, Application.Current.Resources, out otherDutyName))
                                        {
                                            var decision = MainWindowClass.GetDecisionForOverlapBlocks (workBlockByTime, mainWindow, Application.Current.Resources);

                                            switch (decision)
                                            {
                                                case Answer.No:
                                                    vehicleWorkBlock.EndTime = workBlockByTime.StartTime;
                                                    break;
                                                case Answer.Yes:
                                                    // associação à DriverDuty é feita em DrawWorkBlock
                                                    var workBlocksByTimeDuties = workBlockByTime.DriverDuties;
                                                    var selectedWorkBlock = new SelectedWorkBlock ()
                                                    {
                                                        DutyId = dutyId,
                                                        WorkBlockId = workBlockByTime.Id,
                                                        IsActive = workBlockByTime.IsActive,
                                                        IsInOtherDuty = workBlocksByTimeDuties.Count > 0,
                                                        OtherDutiesIds = workBlocksByTimeDuties.Select (d => d.Id)
                                                    };

                                                    workBlocks.Add (selectedWorkBlock);

                                                    MainWindowClass.DutiesJoinWorkBlocks (mainWindow,
                                                                                          mainWindow.scheduleContainer,
                                                                                          Application.Current.Resources,
                                                                                          mainWindow._glElements,
                                                                                          -1, false, null,
                                                                                          workBlocks, true);
                                                    Mouse.OverrideCursor = mainWindow.Cursor = null;
                                                    return;
                                            }
                                        }
                                        else
                                        {
                                            Mouse.OverrideCursor = mainWindow.Cursor = null;
                                            Messages.ShowError (mainWindow,
                                                                (string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowTitle"],
                                                                string.Format ((string)Application.Current.Resources["Message_WorkBlocksNotContiguousWindowMessage"], otherDutyName));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        vehicleWorkBlock.EndTime = newTime;
                                    }
                                }

                                // Trips the block no longer shows are dropped before validation.
                                vehicleWorkBlock.RemoveTripsNotVisible ();

                                var ok = true;

                                // The vehicle duty is validated first, and a failure returns at
                                // once. Each collected driver duty is then validated, and any
                                // failure returns before the redraw and ConfirmChanges.
                                ok &= mainWindow.VehicleDutyValidationEngine (item, false);
                                if (!ok)
                                {
                                    return;
                                }
                                foreach (var driverDuty in driverDuties)
                                {
                                    ok &= mainWindow.DriverDutyValidationEngine (driverDuty, false);
                                }

                                if (!ok)
                                {
                                    return;
                                }

                                mainWindow._glElements.RefreshWorkBlock(vehicleWorkBlock);
                                foreach (var itemWorkBlock in workBlocksToUpdate)
                                {
                                    mainWindow._glElements.RefreshWorkBlock (itemWorkBlock);
                                }
                                UpdateValidationToolboxWindow (mainWindow, item);
                                mainWindow._glElements.GlWorld.ConfirmChanges ();
                                break;
                            }
                        }
                        break;
                    }
                }

                mainWindow._glElements.ScheduleContainer.VehicleDutyScheduleControl.DutyControl.SelectWorkBlocks(
                                                                workBlocks.Select(wb => wb.WorkBlockId).ToList(), dutyId);
            }
            catch (Exception ex)
            {
                GistErrors.GenericError (mainWindow, ex);
            }
        }

        /// <summary>
        /// Removes each listed work block from its listed vehicle duty through
        /// GlElements.RemoveVehicleDutyWorkBlocks, and cancels and stops on the first failure. Only
        /// when at least one call returned a duty are the changes confirmed. The trips of the
        /// removed blocks plus tripsToRefresh are then redrawn, the duty visuals updated and the
        /// status-bar selection cleared. If no call returned a duty, nothing is confirmed or
        /// redrawn.
        /// </summary>
        public static void DeleteWorkBlocksFromVehicleDuties (MainWindow mainWindow, List<SelectedWorkBlock> vehicleDuties, List<Trip> tripsToRefresh)
        {
            var vehicleDutyList = new List<VehicleDuty>();

            var dbWorkBlocks = new List<WorkBlock>();
            var dbWorkBlocksTrips = new List<WorkBlock>();

            var driverDutiesToUpdate = new List<DriverDuty>();
            var tripsDriversToUpdate = new List<Trip>();
            
            // questionType is passed by reference on every pass of the loop, so whatever value one
            // removal leaves is what the next removal sees.
            var questionType = DeleteWorkBlock.None;

            // clonedList holds copies carrying only the block and duty ids. It is handed to each
            // removal by reference while the loop walks the caller's list, which is not passed on.
            var clonedList = new List<SelectedWorkBlock> ();
            foreach (var vehicleDutyOriginal in vehicleDuties)
            {
                var workBlockIdInForeach = vehicleDutyOriginal.WorkBlockId;
                var dutyIdInForeach = vehicleDutyOriginal.DutyId;
                var wb = new SelectedWorkBlock () { WorkBlockId = workBlockIdInForeach, DutyId = dutyIdInForeach };

                clonedList.Add (wb);
            }

            // Delete From WorkBlockms Associate To Duty
            foreach (var vehicleDutySelected in vehicleDuties)
            {
                var workBlockIdInForeach = vehicleDutySelected.WorkBlockId;
                var dutyIdInForeach = vehicleDutySelected.DutyId;
                VehicleDuty currentVehicleDuty = null;

                // hasError is the negated result of the call. currentVehicleDuty receives the
                // affected duty, and the ref lists collect the driver duties, trips and blocks
                // used by the refresh below.
                var hasError = !mainWindow._glElements.RemoveVehicleDutyWorkBlocks (mainWindow, ref questionType, ref clonedList, dutyIdInForeach, workBlockIdInForeach,
                                                                                    tripsToRefresh, out currentVehicleDuty,
                                                                                    ref driverDutiesToUpdate, ref tripsDriversToUpdate,
                                                                                    ref dbWorkBlocks, ref dbWorkBlocksTrips);

                if (hasError)
                {
                    mainWindow._glElements.GlWorld.CancelChanges ();
                    return;
                }
                else if (currentVehicleDuty != null)
                {
                    vehicleDutyList.Add (currentVehicleDuty);
                }
            }

            // Removal of possible duplicates from List
            driverDutiesToUpdate = driverDutiesToUpdate.Distinct().ToList();
            
            // Get workblock to refresh visual            
            var allTrips = new List<Trip> ();
            // The refresh walks clonedList as the removals left it. Each block is looked for first
            // among dbWorkBlocks and then among dbWorkBlocksTrips.
            foreach (var vehicleDutySelected in clonedList)
            {
                var workBlockIdInForeach = vehicleDutySelected.WorkBlockId;

                WorkBlock currentWorkBlock = null;

                foreach (var wb in dbWorkBlocks)
                {
                    if (wb.Id == workBlockIdInForeach)
                    {
                        currentWorkBlock = wb;
                        break;
                    }
                }
                if (currentWorkBlock == null)
                {
                    foreach (var wb in dbWorkBlocksTrips)
                    {
                        if (wb.Id == workBlockIdInForeach)
                        {
                            currentWorkBlock = wb;
                            break;
                        }
                    }
                }

                if (currentWorkBlock != null)
                {
                    foreach (var trip in currentWorkBlock.Trips)
                    {
                        if (!allTrips.Contains (trip))
                        {
                            allTrips.Add (trip);
                        }
                    }

                    // tripsToRefresh is merged in only for blocks that were found, and Contains
                    // keeps each trip once.
                    foreach (var trip in tripsToRefresh)
                    {
                        if (!allTrips.Contains (trip))
                        {
                            allTrips.Add (trip);
                        }
                    }
                }
            }

            // The wait cursor, confirmation and redraws happen only when at least one vehicle duty
            // was affected.
            if (vehicleDutyList.Count > 0)
            {
                Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;
                mainWindow._glElements.GlWorld.ConfirmChanges ();

                var validation = new DynamicVisualValidation (Application.Current.Resources,
                                                              mainWindow._glElements.GlWorld.GlDocument);

                mainWindow._glElements.RefreshTrips (allTrips, Operations.Update, OperationScope.Duties, validation);

                mainWindow._glElements.DeleteWorkBlocksFromVehicleDuty (vehicleDutyList, dbWorkBlocks, dbWorkBlocksTrips, driverDutiesToUpdate, validation);

                // Clear selection
                mainWindow._glElements.ClearGridDetailStatus (mainWindow.gridDetailsStatusBar);

                Mouse.OverrideCursor = mainWindow.Cursor = null;
            }
        }

        #endregion WorkBlock

        #region Edit Individual

        /// <summary>
        /// Opens the modal vehicle-duties list with the auto-adjust toggles and the main window's
        /// AutoAdjust. Once the dialog closes, whatever its result, the vehicle duty list is
        /// rebuilt under a wait cursor.
        /// </summary>
        public static void VehicleDutiesList (MainWindow mainWindow)
        {
            try
            {
                var glElements = mainWindow._glElements;
                var window = new VehicleDutiesWindow (glElements,
                                                      mainWindow.toggleButtonAutoAdjustVehicleDuties.IsChecked == true,
                                                      mainWindow.toggleButtonAutoAdjustDriverDuties.IsChecked == true,
                                                      mainWindow)
                {
                    Owner = mainWindow,
                    AutoAdjust = mainWindow.AutoAdjust
                };

                GLWindowDefinitions.ApplyGLWindowDefinition ("vehicleDuty", window);
                window.ShowDialog ();
                Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;
                mainWindow.UpdateVehicleDutyList ();
                Mouse.OverrideCursor = mainWindow.Cursor = null;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError (mainWindow, ex);
            }
        }

        /// <summary>
        /// Adds trips to a vehicle duty in schedule order. Trips already assigned to a vehicle duty
        /// are skipped, and if every found trip was skipped, one error says so. A trip that passes
        /// the operation checks is added unless the duty already lists it with no coverage. A trip
        /// overlapping in a driver duty is held back for the overlap window, and cancelling that
        /// window calls CancelChanges and returns. Errors from all trips are shown together instead
        /// of refreshing.
        /// </summary>
        public static void VehicleDutyAddTripDelegate(MainWindow mainWindow, int dutyId, List<int> tripsIds)
        {
            try
            {
                var document = mainWindow._glElements.GlWorld.GlDocument;

                VehicleDuty currentVehicleDuty = null;

                var vehicleDuties = document.Schedule.VehicleDuties;
                foreach (var vehicleDuty in vehicleDuties)
                {
                    if (vehicleDuty.Id == dutyId)
                    {
                        currentVehicleDuty = vehicleDuty;
                        break;
                    }
                }

                if (currentVehicleDuty != null)
                {
                    var vehicleDutyAction = new VehicleDutyAction(document);

                    var tripsWithOverlapping = new List<Trip>();
                    var errorMessage = string.Empty;
                    var messageErrorsList = new List<string>();
                    var orderedTrips = document.Schedule.OrderedTrips;

                    var countTrips = 0;

                    // trips to refresh visuals
                    var tripsToRefresh = new List<Trip>();

                    var workBlocksToDelete = new List<SelectedWorkBlock>();

                    var hasOverlappingConnected = false;

                    // Verifica se o trip pode ser associado a uma duty de acordo com
                    // 1.velocidade de transferência nos deadheads
                    // 2.Trips sobrepostos (se não permitido)
                    // 3.Duty já contiver este Trip
                    // 4.Trips sobrepostos (se não permitido)
                    foreach (var trip in orderedTrips)
                    {
                        if (tripsIds.Contains(trip.Id))
                        {
                            // ignorar trips que já esteja associadas a uma vehicleduty
                            if (!String.IsNullOrEmpty(trip.VehicleDuties))
                            {
                                // A non-empty VehicleDuties text marks a trip already in a vehicle
                                // duty. continue skips the removal from tripsIds, so such ids stay
                                // in the caller's list, and the early-exit check is skipped for
                                // that pass.
                                hasOverlappingConnected = true;
                                continue;
                            }

                            // countTrips counts only trips taken for processing; together with the
                            // skip flag it decides the all-skipped error.
                            countTrips++;
                            tripsIds.Remove(trip.Id);
                            tripsToRefresh.Add(trip);

                            // valida if trip on existing duty can be associate in a Duty
                            var validationErrors = DutiesValidationEngine.GetTripOperationValidation(currentVehicleDuty.WorkBlocks, trip, TripsOperations.Add, true);

                            if (validationErrors.Count == 0)
                            {
                                var addTripError = false;
                                foreach (var tr in currentVehicleDuty.Trips)
                                {
                                    // A trip the duty already lists but does not cover sets
                                    // addTripError. That trip is then neither added nor reported,
                                    // because validationErrors is still empty.
                                    if (tr.Id == trip.Id && currentVehicleDuty.TripCovered(tr) == Covers.None)
                                    {
                                        addTripError = true;
                                    }
                                }

                                if(!addTripError)
                                {
                                    // Overlapping trips wait for the user's decision. continue
                                    // also skips the early-exit check for this pass.
                                    if (trip.IsTripOverlappingInDriverDuty)
                                    {
                                        tripsWithOverlapping.Add(trip);
                                        continue;
                                    }
                                    else
                                    {
                                        // add Trip
                                        var workBlock = vehicleDutyAction.AddTrip(currentVehicleDuty, trip, ref workBlocksToDelete);
                                        // AddTrip gathers blocks to take from other duties into
                                        // workBlocksToDelete. The validation result replaces
                                        // validationErrors with the errors for the added block.
                                        validationErrors = DutiesValidationEngine.GetVehicleDutyValidation(currentVehicleDuty, workBlock, trip);
                                    }
                                }
                            }

                            // if no errors add column, else add message
                            if (validationErrors.Count > 0)
                            {
                                MessageErrors.GetMessageErrors(mainWindow.MyResources, validationErrors, ref messageErrorsList, ref errorMessage);
                            }
                        }

                        if (tripsIds.Count == 0)
                            break;
                    }

                    if (tripsWithOverlapping.Count > 0)
                    {
                        var win = new AddDriverDutyOverlappingTripWindow
                        {
                            TripsList = tripsWithOverlapping,
                            Owner = mainWindow
                        };

                        var ok = win.ShowDialog();
                        // Closing or cancelling the window calls CancelChanges and ends the
                        // handler; trips already added without overlap are part of the same
                        // pending changes.
                        if (!ok.HasValue || !ok.Value)
                        {
                            mainWindow._glElements.GlWorld.CancelChanges();
                            return;
                        }
                        else
                        {
                            var newValidationErrors = new List<FieldError>();

                            foreach (var trip in tripsWithOverlapping)
                            {
                                var workBlock = vehicleDutyAction.AddTrip(currentVehicleDuty, trip, ref workBlocksToDelete);
                                // The errors from every overlapping trip are gathered in the list.
                                newValidationErrors.AddRange(DutiesValidationEngine.GetVehicleDutyValidation(currentVehicleDuty, workBlock, trip));
                            }
                            if (newValidationErrors.Count > 0)
                            {
                                MessageErrors.GetMessageErrors(mainWindow.MyResources, newValidationErrors, ref messageErrorsList, ref errorMessage);
                            }
                        }
                    }

                    var invalidTrips = new List<FieldError>();
                    // Example: two ids requested, both already in a vehicle duty. The flag is set
                    // and countTrips stays 0, so the Domain_Trip_VehicleDuty error is shown. With
                    // one of the two free, countTrips is 1 and this error is not added.
                    if (hasOverlappingConnected && countTrips == 0)
                    {
                        invalidTrips.Add(new FieldError()
                        {
                            FieldName = "WorkBlock_Trips",
                            ErrorMessage = "Domain_Trip_VehicleDuty"
                        });
                        if (invalidTrips.Count > 0)
                        {
                            MessageErrors.GetMessageErrors(mainWindow.MyResources, invalidTrips, ref messageErrorsList, ref errorMessage);
                        }
                    }

                    if (!errorMessage.Equals(string.Empty))
                    {
                        mainWindow.ShowWorkBlockHasErrors(errorMessage, messageErrorsList);
                    }
                    else
                    {
                        Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

                        var validation = new DynamicVisualValidation (Application.Current.Resources,
                                                                      mainWindow._glElements.GlWorld.GlDocument);
                        var workBlocksToRefreshVisual = new List<WorkBlock> ();
                        foreach (var workBlockToDelete in workBlocksToDelete)
                        {
                            WorkBlock workBlock = document.Schedule.GetWorkBlock (workBlockToDelete.WorkBlockId);
                            // Blocks taken from another vehicle duty lose that duty's visual;
                            // those still held by other duties are redrawn as well.
                            mainWindow._glElements.RemoveWorkBlock (workBlock, null, new List<int> { workBlockToDelete.DutyId }, validation);
                            if (workBlockToDelete.OtherDutiesIds.Count() > 0)
                            {
                                workBlocksToRefreshVisual.Add (workBlock);
                            }
                        }                        
                        
                        // Every block of each requested trip, and every IsNew block, joins the
                        // redraw list once.
                        foreach(var tripToRefesh in tripsToRefresh)
                        {
                            foreach (var tripWorkBlock in tripToRefesh.WorkBlocks)
                            {
                                if (!workBlocksToRefreshVisual.Contains(tripWorkBlock))
                                {
                                    workBlocksToRefreshVisual.Add(tripWorkBlock);
                                }
                            }
                        }
                        foreach (var item in document.Schedule.WorkBlocks)
                        {
                            if (item.IsNew && !workBlocksToRefreshVisual.Contains(item))
                            {
                                workBlocksToRefreshVisual.Add(item);
                            }
                        }

                        foreach (var workBlock in workBlocksToRefreshVisual)
                        {
                            mainWindow._glElements.RefreshWorkBlock (workBlock, true, validation);
                        }
                                                
                        mainWindow._glElements.RefreshTrips (tripsToRefresh, Operations.Update, OperationScope.Duties, validation);

                        if (mainWindow.SelectedVehicleDuty != null && currentVehicleDuty == mainWindow.SelectedVehicleDuty)
                        {
                            SetValidationWindowContent(mainWindow.SelectedVehicleDuty, mainWindow._validationPopup);
                        }

                        mainWindow._glElements.GlWorld.ConfirmChanges();

                        Mouse.OverrideCursor = mainWindow.Cursor = null;
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(mainWindow, ex);
            }
        }

        #endregion Edit Individual

        #endregion Vehicle Duties

        #region WorkBlock

        /// <summary>
        /// Get the schedule work blocks with the given ids
        /// </summary>
        /// <param name="workBlockIds"></param>
        private static List<WorkBlock> GetSelectedWorkBlocks(GlElements glElements, IEnumerable<int> workBlockIds)
        {
            // Results follow the schedule's WorkBlocks order, not the order of the ids. Each found
            // id is removed from a working copy, so the scan stops once all are found, and unknown
            // ids keep it running to the end. Example: ids [7, 3] with schedule order 3, 5, 7
            // return blocks 3 then 7 after three steps. A duplicated id leaves one copy behind, so
            // the block appears once and the scan runs to the end.
            var document = glElements.GlWorld.GlDocument;

            var dbWorkBlocks = document.Schedule.WorkBlocks;
            var selectedList = new List<WorkBlock>();

            var orderedWorkBlocks = workBlockIds.ToList();
            foreach (var wb in dbWorkBlocks)
            {
                if (orderedWorkBlocks.Contains(wb.Id))
                {
                    selectedList.Add(wb);
                    orderedWorkBlocks.Remove(wb.Id);
                }

                if (orderedWorkBlocks.Count == 0)
                    break;
            }

            return selectedList;
        }

        /// <summary>
        /// Builds, for each driver duty id, that duty's blocks sorted by start time, and returns
        /// every block from every list through allWorkBlocks, also sorted. A block listed under two
        /// duties appears twice in allWorkBlocks. The comparator subtracts start times: 7200
        /// against 3600 gives 3600, a positive value, so 3600 sorts first.
        /// </summary>
        private static Dictionary<DriverDuty, List<WorkBlock>> GetSelectedWorkBlocks (GlElements glElements, Dictionary<int, List<int>> dutiesWorkBlocks, out List<WorkBlock> allWorkBlocks)
        {
            var document = glElements.GlWorld.GlDocument;

            allWorkBlocks = new List<WorkBlock>();
            var newDic = new Dictionary<DriverDuty, List<WorkBlock>>();

            foreach (var item in dutiesWorkBlocks)
            {
                var listWorkBlocks = new List<WorkBlock> ();

                foreach (var workBlockId in item.Value)
                {
                    listWorkBlocks.Add (document.Schedule.GetWorkBlock (workBlockId));
                }
                allWorkBlocks.AddRange (listWorkBlocks);

                listWorkBlocks.Sort ((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);
                var driverDuty = document.Schedule.GetDriverDuty (item.Key);

                newDic.Add (driverDuty, listWorkBlocks);
            }

            allWorkBlocks.Sort ((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);
            return newDic;
        }

        #endregion WorkBlock

        #region Business Logic

        /// <summary>
        /// Resets the popup to an empty title, empty texts and the disabled traffic-light state. A
        /// null popup is ignored.
        /// </summary>
        internal static void ClearValidationWindowContent (ValidationPopup validationPopup)
        {
            if (validationPopup != null)
            {
                validationPopup.Title = string.Empty;
                validationPopup.SetContent (Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight.TrafficLight.States.Disable,
                                            string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Refreshes the validation toolbox for whichever duty is selected. A selected vehicle duty
        /// is handled first when vehicleDuty is null or is that duty: it is revalidated with
        /// VisualValidation and the global parameters, shown in the popup, and the method returns.
        /// Otherwise a selected driver duty is handled when driverDuty is null or is that duty, and
        /// is revalidated with DynamicVisualValidation. With isToUpdateValidationData false only
        /// the popup is redrawn. When neither case matches, nothing happens.
        /// </summary>
        private static void UpdateValidationToolboxWindow(MainWindow mainWindow, VehicleDuty vehicleDuty, DriverDuty driverDuty, bool isToUpdateValidationData)
        {
            if (mainWindow.SelectedVehicleDuty != null)
            {
                if (vehicleDuty == null || mainWindow.SelectedVehicleDuty == vehicleDuty)
                {
                    if (isToUpdateValidationData)
                    {
                        var validation = new VisualValidation (Application.Current.Resources,
                                                               mainWindow._glElements.GLGlobalParameters,
                                                               mainWindow._glElements.GlWorld.GlDocument);
                        validation.ValidateVehicleDuty(mainWindow.SelectedVehicleDuty);
                    }
                    SetValidationWindowContent(mainWindow.SelectedVehicleDuty, mainWindow._validationPopup);
                    return;
                }
            }

            if (mainWindow.SelectedDriverDuty != null)
            {
                if (driverDuty == null || mainWindow.SelectedDriverDuty == driverDuty)
                {
                    if (isToUpdateValidationData)
                    {
                        var validation = new DynamicVisualValidation (Application.Current.Resources,
                                                               mainWindow._glElements.GlWorld.GlDocument);
                        validation.ValidateDriverDuty (mainWindow.SelectedDriverDuty);
                    }
                    SetValidationWindowContent (mainWindow.SelectedDriverDuty, mainWindow._validationPopup);
                }
            }
        }

        /// <summary>
        /// Clears every trip from one work block after a confirmation the user can hide for good
        /// through Settings. It then confirms, redraws the block and rebuilds the vehicle-duty trip
        /// connections. A no answer leaves the block unchanged.
        /// </summary>
        private static void WorkBlockDeleteTrips (MainWindow mainWindow, int workBlockId)
        {
            var glElements = mainWindow._glElements;
            var workBlock = glElements.GlWorld.GlDocument.Schedule.GetWorkBlock(workBlockId);
            bool isConfirmed = true;

            if (!Settings.Default.IsConfirmDeleteTripsFromWorkBlockHidden)
            {
                bool isToHide;

                if (Messages.ShowYesNo(mainWindow,
                                        mainWindow.MyResources["duty_WorkBlockDeleteTripsWindowTitle"].ToString(),
                                        mainWindow.MyResources["duty_WorkBlockDeleteTripsWindowMessage"].ToString(),
                                        true,
                                        mainWindow.MyResources["Message_DoNotShowThisAgain"].ToString(), out isToHide))
                {
                    // The hide choice is saved only together with a yes answer.
                    if (isToHide)
                    {
                        Settings.Default.IsConfirmDeleteTripsFromWorkBlockHidden = true;
                        Settings.Default.Save();
                    }
                }
                else
                {
                    isConfirmed = false;
                }
            }

            if (isConfirmed)
            {
                Mouse.OverrideCursor = mainWindow.Cursor = Cursors.Wait;

                
                // Clearing and confirming come before the redraw and the connection rebuild.
                workBlock.ClearTrips ();                
                glElements.GlWorld.ConfirmChanges ();

                // refresh
                glElements.RefreshWorkBlock (workBlock);
                                
                glElements.ScheduleContainer.TripsScheduleControl.ConnectVehicleDutiesTrips ();
                
                Mouse.OverrideCursor = mainWindow.Cursor = null;
            }
        }

        #endregion Business Logic
    }
}
