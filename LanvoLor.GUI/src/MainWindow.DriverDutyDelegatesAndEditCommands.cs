/*
 * Handles the callbacks raised by the duty schedule controls and the window's delete, cut, copy,
 * paste, join and break commands, and keeps the window title in step with the open file. Most
 * callbacks find a driver duty, and optionally one of its work blocks, by id in the current
 * document. They change the domain objects and then either confirm or cancel the pending changes
 * on the world before refreshing visuals through _glElements. Several callbacks only forward to
 * DutiesGuiEvents or MainWindowClass helpers. Cut and copy fill one of _tripsCut and _tripsCopied
 * and clear the other, and paste uses the trips control's last canvas position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Bennedik.Validation.Integration.WPF;
using CrystalDecisions.Shared;
using Microsoft.Win32;
using Dradetro.AddinFramework;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.GUI.Help;
using LanvoLor.GUI.Forms;
using LanvoLor.GUI.Forms.Nodes;
using LanvoLor.GUI.GuiEvents;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using Dradetro.FieldValues;
using LanvoLor.BusinessLogic;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Import;
using Dradetro.Reports.Base;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using MessageBox = System.Windows.MessageBox;
using OperationType = LanvoLor.Domain.Operations;
using Orientation = System.Windows.Controls.Orientation;
using Path = System.IO.Path;
using Application1 = System.Windows.Forms.Application;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using LanvoLor.BusinessLogic;
using Dradetro.WPF.UI.Controls;
using LanvoLor.BusinessLogic.Validation;
using Dradetro.FieldValues.Gui;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI;
using System.Net.Mail;

namespace LanvoLor.GUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Attaches the dropped work blocks to the target driver duty. Blocks that are already on
        /// that duty are counted for selection but not added again. Each newly added block is
        /// grouped under every vehicle duty it belongs to, so the move step knows where it came
        /// from. Only when validation finds no errors are the changes confirmed, the visuals moved
        /// and the dropped blocks selected.
        /// </summary>
        private void DriverDutyAddWorkBlockDelegate(int dutyDropId, List<int> workBlocksIds)
        {
            try
            {
                List<int> workBlocksAdded = new List<int>();
                LanvoLor.Domain.GlDocument vDoc = _glElements.GlWorld.GlDocument;
                IEnumerable<LanvoLor.Domain.Schedule.DriverDuty> driverDuties = vDoc.Schedule.DriverDuties;
                LanvoLor.Domain.Schedule.DriverDuty driverDuty = null;
                // Keyed by vehicle duty. For example, a new block 7 that sits on vehicle duties A
                // and B appears in both A's list and B's list.
                Dictionary<LanvoLor.Domain.Schedule.VehicleDuty, List<LanvoLor.Domain.Schedule.WorkBlock>> dictDutiesWorkBlocks = new Dictionary<LanvoLor.Domain.Schedule.VehicleDuty, List<LanvoLor.Domain.Schedule.WorkBlock>>();

                // The scan has no break, so if two duties shared an id the last one would win. An
                // unknown id leaves driverDuty null and the method does nothing at all.
                foreach (LanvoLor.Domain.Schedule.DriverDuty d in driverDuties)
                {
                    if (d.Id == dutyDropId)
                    {
                        driverDuty = d;
                    }
                }
                if (driverDuty != null)
                {
                    string titleTable = string.Empty;
                    List<string> messageForTable = new List<string>();
                    List<LanvoLor.Domain.Schedule.WorkBlock> workBlocks = new List<LanvoLor.Domain.Schedule.WorkBlock>();
                    IEnumerable<LanvoLor.Domain.Schedule.WorkBlock> vWorkBlocks = vDoc.Schedule.WorkBlocks;
                    // Nested scan: each requested id is matched against every work block in the
                    // schedule. Ids that match no block are skipped silently.
                    foreach (int wId in workBlocksIds)
                    {
                        foreach (LanvoLor.Domain.Schedule.WorkBlock w in vWorkBlocks)
                        {
                            if (w.Id == wId)
                            {
                                // The id is recorded even when the duty already holds the block,
                                // so the final selection covers every dropped block that exists.
                                workBlocksAdded.Add(wId);
                                bool haveWorkBlock = false;
                                // Checks by id whether the block is already on the duty, so a
                                // repeated drop does not attach it twice.
                                IEnumerable<Domain.Schedule.WorkBlock> diverWorkBlocks = driverDuty.WorkBlocks;
                                foreach (LanvoLor.Domain.Schedule.WorkBlock ww in diverWorkBlocks)
                                {
                                    if (ww.Id == w.Id)
                                    {
                                        haveWorkBlock = true;
                                        break;
                                    }
                                }
                                if (!haveWorkBlock)
                                {
                                    // Changes the domain duty right away. The changes stay pending
                                    // until ConfirmChanges below, or until the error path rolls
                                    // them back.
                                    driverDuty.AddWorkBlock(w);
                                    workBlocks.Add(w);
                                    foreach (LanvoLor.Domain.Schedule.VehicleDuty vehicleDuty in w.VehicleDuties)
                                    {
                                        if (!dictDutiesWorkBlocks.ContainsKey(vehicleDuty))
                                        {
                                            dictDutiesWorkBlocks.Add(vehicleDuty, new List<LanvoLor.Domain.Schedule.WorkBlock> { w });
                                        }
                                        else
                                        {
                                            dictDutiesWorkBlocks[vehicleDuty].Add(w);
                                        }
                                    }
                                }
                            }
                            if (workBlocksIds.Count == 0) break;
                        }
                    }

                    // If every dropped block was already on the duty, nothing is validated,
                    // confirmed or moved.
                    if (workBlocks.Count > 0)
                    {
                        List<LanvoLor.BusinessLogic.Validation.FieldError> errors = new List<LanvoLor.BusinessLogic.Validation.FieldError>();
                        foreach (LanvoLor.Domain.Schedule.WorkBlock workBlock in workBlocks)
                        {
                            // Validation stops at the first block that has errors, so only that
                            // block's errors reach the message table.
                            List<LanvoLor.BusinessLogic.Validation.FieldError> lsError = DutiesValidationEngine.GetDriverDutyValidation(driverDuty, workBlock);
                            if (lsError.Count > 0)
                            {
                                errors.AddRange(lsError);
                                break;
                            }
                        }
                        // Fills the table title and the message lines through the ref parameters.
                        // With no errors, the title stays empty.
                        if (errors.Count > 0) MessageErrors.GetMessageErrors(MyResources, errors, ref messageForTable, ref titleTable);
                        // A non-empty table title is the signal that errors were found; when it is
                        // set nothing is confirmed or moved and ShowWorkBlockHasErrors rolls back the
                        // duty changes made above.
                        if (!titleTable.Equals(string.Empty))
                        {
                            ShowWorkBlockHasErrors(titleTable, messageForTable);
                        }
                        else
                        {
                            // Sets the wait cursor both as the global mouse override and on the
                            // window. Both are cleared together once the work is done.
                            System.Windows.Input.Mouse.OverrideCursor = Cursor = Cursors.Wait;
                            // Commits the duty additions made in the loop above. The blocks are
                            // then moved from their vehicle duties in the view, and the dropped
                            // ids are selected on the duty control.
                            _glElements.GlWorld.ConfirmChanges();
                            _glElements.MoveWorkBlocksFromVehicleDutyToDriverDuty(dictDutiesWorkBlocks, driverDuty, workBlocks);
                            scheduleContainer.VehicleDutyScheduleControl.DutyControl.SelectWorkBlocks(workBlocksAdded, driverDuty.Id);

                            // The validation popup is refreshed only when the duty that received
                            // the blocks is the one currently selected.
                            if (SelectedDriverDuty != null && SelectedDriverDuty == driverDuty)
                            {
                                DutiesGuiEvents.SetValidationWindowContent(SelectedDriverDuty,_validationPopup);
                            }

                            System.Windows.Input.Mouse.OverrideCursor = Cursor = null;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is reported through GistErrors. Nothing here confirms or cancels
                // the pending changes.
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Forwards to DutiesGuiEvents, which receives the window, the graphic elements, the duty
        /// id and the break time.
        /// </summary>
        private void DriverDutyWorkBlockBreakDelegate(int dutyId, int time)
        {
            DutiesGuiEvents.DriverDutyWorkBlockBreakDelegate(this, _glElements,dutyId,time);
        }

        /// <summary>
        /// Both outputs are set to null first, so callers can always test them, even after an
        /// exception. If no duty matches, both stay null. With a null workBlockId, only the duty is
        /// returned. The block is searched only among that duty's own blocks, so the id of a block
        /// on another duty yields a null block.
        /// </summary>
        private void GetDriverDutyAndWorkBlock(int dutyId, int? workBlockId, out LanvoLor.Domain.Schedule.DriverDuty driverDutyOut, out LanvoLor.Domain.Schedule.WorkBlock workBlockOut)
        {
            driverDutyOut = null;
            workBlockOut = null;
            try
            {
                LanvoLor.Domain.GlDocument vDoc = _glElements.GlWorld.GlDocument;
                IEnumerable<LanvoLor.Domain.Schedule.DriverDuty> driverDuties = vDoc.Schedule.DriverDuties;

                foreach (LanvoLor.Domain.Schedule.DriverDuty d in driverDuties)
                {
                    if (d.Id == dutyId)
                    {
                        driverDutyOut = d;
                        // A null block id means only the duty is wanted, so the block search is
                        // skipped.
                        if (workBlockId == null) break;
                        foreach (LanvoLor.Domain.Schedule.WorkBlock w in d.WorkBlocks)
                        {
                            if (w.Id == workBlockId && workBlockId != null)
                            {
                                workBlockOut = w;
                                break;
                            }
                        }
                        // Stops at the first duty with a matching id, whether or not a block was
                        // found.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Creates a work block spanning startTime to endTime and opens it in the edit window as a
        /// new block for the duty. Accepting refreshes the driver-duty blocks and then confirms.
        /// Closing the dialog any other way cancels every pending change, which discards the
        /// created block.
        /// </summary>
        private void DriverDutyWorkBlockCreateDelegate(int dutyId, int startTime, int endTime)
        {
            try
            {
                LanvoLor.Domain.GlDocument vDoc = _glElements.GlWorld.GlDocument;
                IEnumerable<LanvoLor.Domain.Schedule.DriverDuty> driverDuties = vDoc.Schedule.DriverDuties;

                LanvoLor.Domain.Schedule.DriverDuty dd = vDoc.Schedule.GetDriverDuty(dutyId);
                // An unknown duty returns before any block is created, so there is nothing to
                // cancel.
                if (dd == null) return;

                LanvoLor.Domain.Schedule.WorkBlock w = vDoc.Schedule.CreateWorkBlock();
                w.StartTime = startTime;
                w.EndTime = endTime;

                var editWorkBlockWindow = new EditWorkBlockWindow(_glElements, w, dd)
                {
                    Title = MyResources["workBlock_createWorkBlockWindowTitle"].ToString(),
                    Owner = this,
                    IsFirstLevelWindow = true,
                    IsNew = true
                };
                
                // ShowDialog returns a nullable bool. Only true counts as accepted, and both false
                // and null take the cancel path.
                if (editWorkBlockWindow.ShowDialog() == true)
                {
                    System.Windows.Input.Mouse.OverrideCursor = Cursor = Cursors.Wait;
                    _glElements.RefreshDriverDutiesWorkBlocks(true);
                    vDoc.World.ConfirmChanges();
                    System.Windows.Input.Mouse.OverrideCursor = Cursor = null;
                }
                else
                {
                    vDoc.World.CancelChanges();
                }


            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Deletes every work block selected on the driver-duty control. The flag selects the
        /// wording for one block or many, and the vehicle-duty list is passed as null because only
        /// driver-duty blocks are involved.
        /// </summary>
        private void DriverDutyWorkBlockDeleteDelegate()
        {
            List<Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock> driverDutiesSelectedWorkBlocks = scheduleContainer.GetDriverDutiesSelectedWorkBlocks();
            bool areManyWorkBlocks = driverDutiesSelectedWorkBlocks.Count > 1;
            ShowConfirmDeleteWorkBlockWindow(areManyWorkBlocks, null, driverDutiesSelectedWorkBlocks);
        }

        /// <summary>
        /// Joins work blocks on the driver-duty control. When exactly one block is selected, a
        /// neighbouring block of the same duty is selected first, so the join has two blocks to
        /// work on. If isStart is null, no neighbour is looked up.
        /// </summary>
        private void DriverDutyWorkBlocksJoinDelegate(bool? isStart)
        {

            try
            {
                List<Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock> selectedWorkBlocks;
                selectedWorkBlocks = scheduleContainer.GetDriverDutiesSelectedWorkBlocks();

                // With nothing selected, the method returns without running the join.
                if (selectedWorkBlocks.Count == 0) return;

                if (selectedWorkBlocks.Count == 1)
                {
                    IEnumerator<Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock> iterator = selectedWorkBlocks.GetEnumerator();
                    if (iterator.MoveNext())
                    {
                        Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock selectedWorkBlock = iterator.Current;
                        if (selectedWorkBlock != null)
                        {

                            int workBlockId = selectedWorkBlock.WorkBlockId;
                            LanvoLor.Domain.Schedule.DriverDuty driverDuty;
                            LanvoLor.Domain.Schedule.WorkBlock workBlock;
                            int dutyId = selectedWorkBlock.DutyId;
                            // The block is looked up inside its own duty, so the neighbour search
                            // below only considers blocks of that duty.
                            GetDriverDutyAndWorkBlock(dutyId, workBlockId, out driverDuty, out workBlock);

                            foreach (LanvoLor.Domain.Schedule.WorkBlock w in driverDuty.WorkBlocks)
                            {
                                if (w.Id != workBlock.Id)
                                {
                                    // isStart false picks the block that starts where the selected
                                    // one ends. For example, a selected block from 480 to 600
                                    // joins a block starting at 600. isStart true picks the block
                                    // that ends where the selected one starts. Only the first
                                    // match is selected.
                                    if (isStart != null)
                                    {
                                        if (!isStart.Value && w.StartTime == workBlock.EndTime)
                                        {

                                            scheduleContainer.DriverDutyScheduleControl.SelectWorkBlock(w.Id, dutyId);
                                            break;
                                        }
                                        if (isStart.Value && workBlock.StartTime == w.EndTime)
                                        {

                                            scheduleContainer.DriverDutyScheduleControl.SelectWorkBlock(w.Id, dutyId);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs the shared join on whatever is selected now, with or without an added
                // neighbour. When more than one block was selected, that selection is used as it
                // is.
                DutiesJoinWorkBlocks(null, null);
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Removes a trip from a driver duty, either from one of its work blocks or from the duty
        /// directly when workBlockId finds no block. The user confirms first, with a message that
        /// matches the case. DriverDutyAction performs the removal, and the result decides whether
        /// changes are confirmed or cancelled.
        /// </summary>
        private void DriverDutyWorkBlockDeleteTripDelegate(int dutyId, int? workBlockId, int tripId)
        {
            LanvoLor.Domain.Schedule.DriverDuty driverDuty;
            LanvoLor.Domain.Schedule.WorkBlock workBlock;
            GetDriverDutyAndWorkBlock(dutyId, workBlockId, out driverDuty, out workBlock);

            if (driverDuty != null)
            {
                bool confirmDeleteNotHavingWorkBlock = false;
                LanvoLor.Domain.Schedule.Trip trip = _glElements.GlWorld.GlDocument.Schedule.GetTrip(tripId);
                string title;
                string message;
                if (workBlock != null)
                {
                    title = MyResources["MainWindow_ConfirmDeleteWorkBlockTrip_WindowTitle"].ToString();
                    // The resource text holds the two-character sequence backslash-n, which is
                    // replaced with real line breaks. The trip name fills the {0} placeholder.
                    message = string.Format(MyResources["MainWindow_ConfirmDeleteWorkBlockTrip_WindowMessage"].ToString().Replace("\\n", Environment.NewLine), trip.Name);
                }
                else
                {
                    title = MyResources["MainWindow_ConfirmDeleteDriverDutyTrip_WindowTitle"].ToString();
                    message = string.Format(MyResources["MainWindow_ConfirmDeleteDriverDutyTrip_WindowMessage"].ToString().Replace("\\n", Environment.NewLine), trip.Name);

                }
                if (confirmDeleteNotHavingWorkBlock || Dradetro.WPF.UI.Controls.Messages.ShowYesNo(this, title, message))
                {
                    System.Windows.Input.Mouse.OverrideCursor = Cursor = Cursors.Wait;

                    List<LanvoLor.Domain.Schedule.WorkBlock> workBlocks = null;
                    List<LanvoLor.Domain.Schedule.WorkBlock> workBlocksDeteled = null;
                    List<int> driverDutyIds = null;
                    List<int> workBlockIds = null;

                    var driverDutyAction = new DriverDutyAction(_glElements.GlWorld.GlDocument);
                    // The two auto-adjust toggle buttons are passed as plain booleans. An unset
                    // IsChecked counts as false. The out lists report the affected blocks, which
                    // of them were deleted, and ids that RemoveWorkBlock needs.
                    bool removed = driverDutyAction.RemoveTrip(driverDuty, workBlock, trip, toggleButtonAutoAdjustDriverDuties.IsChecked == true, toggleButtonAutoAdjustVehicleDuties.IsChecked == true, out workBlocks, out workBlocksDeteled, out driverDutyIds, out workBlockIds);

                    if (removed)
                    {

                        _glElements.RefreshTrip(trip, OperationType.Delete);
                        // Blocks that survived are redrawn. Deleted blocks are skipped here
                        // because they are removed from the view below instead.
                        foreach (Domain.Schedule.WorkBlock ww in workBlocks)
                        {
                            if (!workBlocksDeteled.Contains(ww))
                                _glElements.RefreshWorkBlock(ww);
                        }

                        // One validation object is shared across all the removals below.
                        DynamicVisualValidation vDynamicValidation = new DynamicVisualValidation(System.Windows.Application.Current.Resources, _glElements.GlWorld.GlDocument);
                        foreach (Domain.Schedule.WorkBlock workBlockDeleted in workBlocksDeteled)
                        {
                            _glElements.RemoveWorkBlock(workBlockDeleted, driverDutyIds, workBlockIds, vDynamicValidation);
                        }

                        _glElements.GlWorld.ConfirmChanges();

                    }
                    else
                    {
                        // When RemoveTrip reports false, any partial changes it made are
                        // discarded.
                        _glElements.GlWorld.CancelChanges();
                    }

                    // The cursor is reset on both the success and the failure path, but only after
                    // the user confirmed. Declining never set the wait cursor.
                    System.Windows.Input.Mouse.OverrideCursor = Cursor = null;
                }
            }
        }

        /// <summary>
        /// Opens the trip for editing, but only when the block exists on that duty. The view
        /// delegate below differs only by passing true to TripEditClick.
        /// </summary>
        private void DriverDutyWorkBlockEditTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            LanvoLor.Domain.Schedule.DriverDuty driverDuty;
            LanvoLor.Domain.Schedule.WorkBlock workBlock;
            GetDriverDutyAndWorkBlock(dutyId, workBlockId, out driverDuty, out workBlock);
            if (driverDuty != null && workBlock != null)
            {
                TripEditClick(tripId, false);
            }
        }

        /// <summary>
        /// Same lookup as the edit delegate. Passing true to TripEditClick is the only difference
        /// between viewing and editing.
        /// </summary>
        private void DriverDutyWorkBlockViewTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            LanvoLor.Domain.Schedule.DriverDuty driverDuty;
            LanvoLor.Domain.Schedule.WorkBlock workBlock;
            GetDriverDutyAndWorkBlock(dutyId, workBlockId, out driverDuty, out workBlock);
            if (driverDuty != null && workBlock != null)
            {
                TripEditClick(tripId, true);
            }
        }

        /// <summary>
        /// Forwards the chosen block ids to DutiesGuiEvents, with only the window as context.
        /// </summary>
        private void DriverDutyWorkBlockDisassociateDutyDelegate(List<int> workBlockIds)
        {
            DutiesGuiEvents.DriverDutyWorkBlockDisassociateDutyDelegate(this,workBlockIds);
        }

        /// <summary>
        /// Forwards the block id to DutiesGuiEvents, with only the window as context.
        /// </summary>
        private void DriverDutyWorkBlockDeleteTripsDelegate(int workBlockId)
        {
            DutiesGuiEvents.DriverDutyWorkBlockDeleteTripsDelegate(this, workBlockId);
        }

        /// <summary>
        /// Moves the block's start to the first of its ordered trips, taking both the time and the
        /// node. For example, a block starting at 480 whose first trip starts at 510 now starts at
        /// 510. A block with no trips is left unchanged.
        /// </summary>
        private void DriverDutyWorkBlockSnapToTripStart(int driverDutyId, int workBlockId)
        {
            LanvoLor.Domain.Schedule.DriverDuty driverDuty;
            LanvoLor.Domain.Schedule.WorkBlock workBlock;
            GetDriverDutyAndWorkBlock(driverDutyId, workBlockId, out driverDuty, out workBlock);
            if (driverDuty != null && workBlock != null)
            {
                LanvoLor.Domain.Schedule.Trip trip = workBlock.OrderedTrips.FirstOrDefault();
                if (trip != null)
                {
                    workBlock.StartTime = trip.StartTimeInt;
                    workBlock.StartNode = trip.StartNode;

                    // Confirms before refreshing, so the redraw and the validation toolbox both
                    // see the committed times.
                    _glElements.GlWorld.ConfirmChanges();
                    _glElements.RefreshWorkBlock(workBlock);
                    DutiesGuiEvents.UpdateValidationToolboxWindow(this, driverDuty);
                }
            }
        }

        /// <summary>
        /// Mirror of the start snap. The block's end time and end node are taken from its last
        /// ordered trip, and a block with no trips is left unchanged.
        /// </summary>
        private void DriverDutyWorkBlockSnapToTripEnd(int driverDutyId, int workBlockId)
        {
            LanvoLor.Domain.Schedule.DriverDuty driverDuty;
            LanvoLor.Domain.Schedule.WorkBlock workBlock;
            GetDriverDutyAndWorkBlock(driverDutyId, workBlockId, out driverDuty, out workBlock);
            if (driverDuty != null && workBlock != null)
            {
                LanvoLor.Domain.Schedule.Trip trip = workBlock.OrderedTrips.LastOrDefault();
                if (trip != null)
                {
                    workBlock.EndTime = trip.EndTimeInt;
                    workBlock.EndNode = trip.EndNode;

                    _glElements.GlWorld.ConfirmChanges();
                    _glElements.RefreshWorkBlock(workBlock);
                    DutiesGuiEvents.UpdateValidationToolboxWindow(this, driverDuty);
                }
            }
        }

        /// <summary>
        /// The helper reports through its return value whether the vehicle duty selection has to be
        /// dropped. When it returns true, SelectedVehicleDuty is cleared here.
        /// </summary>
        private void DriverDutyWorkBlockDeleteDutyDelegate(List<int> workBlockIds)
        {
            bool isSelectdDriverDuty = DutiesGuiEvents.DriverDutyWorkBlockDeleteDutyDelegate(this,  _glElements, workBlockIds, SelectedVehicleDuty,_validationPopup);

            if (isSelectdDriverDuty)
            {
                SelectedVehicleDuty = null;
            }
        }

        /// <summary>
        /// Forwards a map from duty id to block ids, with the validation popup, to DutiesGuiEvents.
        /// </summary>
        private void DriverDutyWorkBlockInsertNewDutyDelegate(Dictionary<int, List<int>> dutiesWorkBlocks)
        {
            DutiesGuiEvents.DriverDutyWorkBlockInsertNewDutyDelegate(this,  _glElements, dutiesWorkBlocks, _validationPopup);
        }

        /// <summary>
        /// Forwards the block ids with the currently selected vehicle duty and the validation
        /// popup.
        /// </summary>
        private void DriverDutyWorkBlockInsertCurrentDutyDelegate(List<int> workBlockIds)
        {
            DutiesGuiEvents.DriverDutyWorkBlockInsertCurrentDutyDelegate(this, _glElements, workBlockIds, SelectedVehicleDuty, _validationPopup);
        }


        /// <summary>
        /// Handles a duty selection coming from the driver-duty control. It returns early only when
        /// no duty id is given and no vehicle duty is selected. Whatever vehicle duty the helper
        /// returns becomes the selected vehicle duty, and the driver duty selection is cleared.
        /// </summary>
        private void DriverDutiesDutySelected(int? dutyId)
        {
            if (dutyId == null && SelectedVehicleDuty == null)
            {
                return;
            }

            bool contains = false;
            if (SelectedVehicleDuty != null)
            {
                int vehicleDutyId = SelectedVehicleDuty.Id;
                List<Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock> driverDutiesSelectedWorkBlocks = scheduleContainer.GetDriverDutiesSelectedWorkBlocks();
                // The check runs only when more than one driver-duty block is selected. If any of
                // those blocks lacks the selected vehicle duty id in OtherDutiesIds, the id passed
                // on becomes -2.
                if (driverDutiesSelectedWorkBlocks.Count > 1)
                {
                    foreach (Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock selectedWorkBlock in driverDutiesSelectedWorkBlocks)
                    {
                        if (!selectedWorkBlock.OtherDutiesIds.Contains(vehicleDutyId))
                        {
                            contains = true;
                        }
                    }
                }
            }

            if (contains) dutyId = -2;

            LanvoLor.Domain.Schedule.VehicleDuty vd = DutiesGuiEvents.DriverDutiesDutySelected(_glElements, this, dutyId);
            if (vd != null)
            {
                SelectedVehicleDuty = vd;
                SelectedDriverDuty = null;
            }
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            GLHelp.ShowGLHelp();
        }


        /// <summary>
        /// Takes the world from the given elements into this window's own _glElements, then
        /// rebuilds every visual, with the status bar grid passed along, under the wait cursor.
        /// </summary>
        internal void RefreshAllVisuals(GlElements glElements)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursor = Cursors.Wait;
            _glElements.GlWorld = glElements.GlWorld;
            _glElements.RefreshAll(true,gridDetailsStatusBar);
            System.Windows.Input.Mouse.OverrideCursor = Cursor = null;
        }

        internal Dradetro.GraphicElements.Controls.ScheduleContainer GetScheduleContainer()
        {
            return scheduleContainer;
        }


        /// <summary>
        /// Shortcut for an existing document. It builds the title from SelectedFilePath, or shows
        /// the bare application title when no path is set.
        /// </summary>
        private void SetDocumentTitle()
        {
            SetDocumentTitle(false);
        }

        /// <summary>
        /// The title shows the file name without folder and extension, followed by the application
        /// title. For example, C:\a\plan.gl gives indexInit 4 and indexEnd 9, so the substring
        /// starting at 5 with length 5 is "plan". A file name without a dot is shown whole.
        /// </summary>
        private void SetDocumentTitle(bool isNew)
        {
            // A new document shows the placeholder file name resource instead of a path.
            if (isNew)
            {
                Title = string.Format("{0} - {1}", MyResources["MainWindow_EmptyDocumentFileName"], MyResources["MainWindow_Title"]);
                return;
            }

            if (!String.IsNullOrEmpty(SelectedFilePath))
            {
                int indexInit = SelectedFilePath.LastIndexOf("\\");
                int indexEnd = SelectedFilePath.LastIndexOf(".") > indexInit ? SelectedFilePath.LastIndexOf(".") - 1 : SelectedFilePath.Length - 1;
                Title = string.Format("{0} - {1}", SelectedFilePath.Substring(indexInit + 1, indexEnd - indexInit), MyResources["MainWindow_Title"]);
            }
            else
            {
                Title = MyResources["MainWindow_Title"].ToString();
            }
        }

        /// <summary>
        /// Keeps the unsaved marker in step with _isChanged. A changed document gets " * " appended
        /// once, for example "plan - App" becomes "plan - App * ". Clearing the flag cuts the title
        /// back to the text before " * ".
        /// </summary>
        private void SetDocumentTitleChanged()
        {
            if (_isChanged)
            {
                // Any asterisk already in the title counts as the marker, so repeated calls do not
                // stack it.
                if (Title.Contains("*")) return;
                Title = string.Format("{0} * ", Title);
            }
            else
            {
                if (Title.Contains("*"))
                {
                    string docTitle = Title;
                    Title = docTitle.Substring(0, docTitle.IndexOf(" * "));
                }
            }
        }

        /// <summary>
        /// The success message is shown only when the shared join helper reports true.
        /// </summary>
        internal void DutiesJoinWorkBlocks(object sender, ExecutedRoutedEventArgs e)
        {
            if (MainWindowClass.DutiesJoinWorkBlocks(this, scheduleContainer, MyResources, _glElements)) ShowSuccessJoinWorkBlocks();
        }

        /// <summary>
        /// Acts on the control the pointer was last over, not the one last selected as in the
        /// delete command. Any other control type does nothing.
        /// </summary>
        internal void DutiesBreakWorkBlock(object sender, ExecutedRoutedEventArgs e)
        {
            if (scheduleContainer.LastOverScheduleControl == Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.VehicleDuties)
            {
                scheduleContainer.VehicleDutyScheduleControl.DutyControl.BreakWorkBlock();
                return;
            }
            if (scheduleContainer.LastOverScheduleControl == Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.DriverDuties)
            {
                scheduleContainer.DriverDutyScheduleControl.DutyControl.BreakWorkBlock();
            }
        }

        /// <summary>
        /// Deletes the selection of the control that was last selected. If nothing is selected on
        /// any control, it returns at once. Selections on the other controls are ignored. For
        /// example, with the driver-duty control last selected and only trips selected, nothing is
        /// deleted.
        /// </summary>
        internal void DeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock> vehicleDutiesSelectedWorkBlocks = scheduleContainer.GetVehicleDutiesSelectedWorkBlocks();
            List<Dradetro.GraphicElements.Controls.Duties.SelectedWorkBlock> driverDutiesSelectedWorkBlocks = scheduleContainer.GetDriverDutiesSelectedWorkBlocks();
            List<int> selectedTrips = scheduleContainer.GetSelectedTrips();

            int countVehicleDutiesSelectedWorkBlocks = vehicleDutiesSelectedWorkBlocks.Count;
            int countDriverDutiesSelectedWorkBlocks = driverDutiesSelectedWorkBlocks.Count;
            int countSelectedTrips = selectedTrips.Count;

            if (countVehicleDutiesSelectedWorkBlocks == 0 && countDriverDutiesSelectedWorkBlocks == 0 && countSelectedTrips == 0)
                return;


            switch (scheduleContainer.LastSelectedScheduleControl)
            {
                case Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.DriverDuties:
                    if (countDriverDutiesSelectedWorkBlocks > 0)
                    {
                        bool areManyWorkBlocks = driverDutiesSelectedWorkBlocks.Count > 1;
                        ShowConfirmDeleteWorkBlockWindow(areManyWorkBlocks, null, driverDutiesSelectedWorkBlocks);
                    }
                    break;
                case Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.VehicleDuties:
                    if (countVehicleDutiesSelectedWorkBlocks > 0)
                    {
                        bool areManyWorkBlocks = vehicleDutiesSelectedWorkBlocks.Count > 1;
                        ShowConfirmDeleteWorkBlockWindow(areManyWorkBlocks, vehicleDutiesSelectedWorkBlocks, null);
                    }
                    break;
                // Trip deletion goes through TripsDeleteClick instead of the work-block
                // confirmation window.
                case Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.Trips:
                    if (countSelectedTrips > 0)
                    {
                        TripsDeleteClick(selectedTrips);
                    }
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Cut works only when the trips control was last selected. It flags the control as cut
        /// rather than copy and keeps the trip objects in _tripsCut for a later paste. TripCutClick
        /// receives ids read back from the looked-up trips.
        /// </summary>
        internal void CutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            switch (scheduleContainer.LastSelectedScheduleControl)
            {
                case Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.Trips:
                    var selectedTrips = scheduleContainer.GetSelectedTrips();
                    scheduleContainer.TripsScheduleControl.IsTripCopy = false;
                    scheduleContainer.TripsScheduleControl.IsTripCut = true;

                    var schedule = _glElements.GlWorld.GlDocument.Schedule;

                    _tripsCut = new List<LanvoLor.Domain.Schedule.Trip>();

                    var selectedTripsIds = new List<int>();
                    foreach (int tripId in selectedTrips)
                    {
                        LanvoLor.Domain.Schedule.Trip t = schedule.GetTrip(tripId);
                        selectedTripsIds.Add(t.Id);
                        _tripsCut.Add(t);
                    }

                    TripCutClick(selectedTripsIds);

                    // Cut and copy exclude each other, so clearing the copied list makes the next
                    // paste use only the cut trips.
                    _tripsCopied.Clear();

                    break;
            }

        }

        /// <summary>
        /// Copy mirrors cut on the trips control. It sets the copy flag and clears the cut flag,
        /// keeps the trip objects in _tripsCopied, and clears any earlier cut list.
        /// </summary>
        internal void CopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            switch (scheduleContainer.LastSelectedScheduleControl)
            {
                case Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.Trips:
                    var selectedTrips = scheduleContainer.GetSelectedTrips();
                    scheduleContainer.TripsScheduleControl.IsTripCopy = true;
                    scheduleContainer.TripsScheduleControl.IsTripCut = false;
                    var schedule = _glElements.GlWorld.GlDocument.Schedule;
                    _tripsCopied = new List<LanvoLor.Domain.Schedule.Trip>();

                    foreach (int tripId in selectedTrips)
                    {
                        LanvoLor.Domain.Schedule.Trip t = schedule.GetTrip(tripId);
                        _tripsCopied.Add(t);
                    }

                    _tripsCut.Clear();
                    break;

            }
        }

        /// <summary>
        /// Pastes at the position last recorded on the trips canvas. It does nothing unless that
        /// position's Y is greater than zero. The X coordinate is turned into a time value for
        /// TripPasteClick.
        /// </summary>
        internal void PasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Point p = scheduleContainer.TripsScheduleControl.LastCanvasPosition;

            if (p.Y > 0)
            {
                // The cut flag is reset before pasting, so the control no longer treats the trips
                // as cut once they have been pasted.
                scheduleContainer.TripsScheduleControl.IsTripCut = false;

                int time = scheduleContainer.TripsScheduleControl.GetIntTime(p.X);
                TripPasteClick(time);

                // Reapplies the trip filter after the paste.
                ApplyFilter(true);
            }
        }

    }
}
