/*
 * Edits, copies, deletes and compares driver duties in the shared schedule document, and rebuilds
 * a driver duty's work blocks when a trip is added to it or removed from it. AddTrip asks
 * DriverDutyRulesEngine which operation applies. It then splits, trims, merges or creates work
 * blocks in the driver duty and in the vehicle duties that share them, and reports removed blocks
 * and changed vehicle duties back through ref lists. RemoveTrip works through RemoveFromWorkBlock.
 * That either drops a work block holding one trip or fewer from every duty, or trims it with
 * AdjustWorkBlock, and hands the vehicle-duty side to VehicleDutyAction. Every step reads and
 * changes _glDocument's schedule in place. New blocks come either from Schedule.CreateWorkBlock or
 * from a temporary id counter passed by ref, so each created block takes the next number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.BusinessLogic.Rules;
using LanvoLor.BusinessLogic.Validation;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.WPF.UI.Controls;


namespace LanvoLor.BusinessLogic.Schedule
{
    /// <summary>
    /// Action object for driver duties. Work blocks are shared between driver duties and vehicle
    /// duties, so most changes here also update the vehicle duties that hold the same block
    /// objects.
    /// </summary>
    public class DriverDutyAction : IAction<DriverDuty>
    {
        /// <summary>
        /// Binds the action to the document whose schedule and world every editing member reads and
        /// changes.
        /// </summary>
        public DriverDutyAction(GlDocument glDocument)
            : base(glDocument)
        {
        }

        /// <summary>
        /// Passes null as the document. Edit, Delete, CopyGenT and the trip methods dereference
        /// _glDocument directly, so they need the other constructor.
        /// </summary>
        public DriverDutyAction()
            : base(null)
        {
        }

        /// <summary>
        /// Decides between insert and update by id. An id above the world's last issued
        /// "DriverDuty" id counts as new. Otherwise the existing duty with the same id is
        /// overwritten. If no duty matches, nothing changes, yet true is still returned.
        /// </summary>
        public override bool Edit(DriverDuty newDriverDuty)
        {
            var driverDuties = _glDocument.Schedule.DriverDuties;

            // Example: if GetLastId returns 40, a duty with id 41 is created, while one with id 40
            // is looked up and updated.
            if (newDriverDuty.Id > _glDocument.World.GetLastId("DriverDuty"))
            {
                // The schedule creates the new duty itself. Fields and work blocks are then copied
                // into it with the default Copy, which also copies work block contents.
                var driverDuty = _glDocument.Schedule.CreateDriverDuty();
                var driverDutyAction = new DriverDutyAction(_glDocument);
                driverDutyAction.Copy(newDriverDuty, driverDuty);
            }
            else
            {
                // Linear search by id. Only the first match is updated because of the break below.
                foreach (var driverDuty in driverDuties)
                {
                    if (driverDuty.Id == newDriverDuty.Id)
                    {
                        Copy(newDriverDuty, driverDuty);
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same as the two-argument overload with no parent. The parent is not used there either.
        /// </summary>
        public override object Delete(IEnumerable<DriverDuty> driverDuties)
        {
            return Delete(driverDuties, null);
        }

        /// <summary>
        /// The return value encodes three outcomes: the first duty the schedule refused to remove,
        /// false when the user does not confirm, or null on success. Duties removed before a
        /// refusal stay removed, and confirmation is only asked once every removal has succeeded.
        /// </summary>
        public override object Delete(IEnumerable<DriverDuty> driverDuties, object parent)
        {
            foreach (var driverDuty in driverDuties)
            {
                if (!_glDocument.Schedule.RemoveDriverDuty(driverDuty))
                    return driverDuty;
            }

            if (!ConfirmChanges(true))
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Takes the count once and removes index 0 that many times, so a list of 3 blocks gets
        /// three RemoveAt(0) calls and ends empty. The result is always true.
        /// </summary>
        public bool DeleteWorkBlocks(DriverDuty parentDriverDuty)
        {
            var workBlocks = parentDriverDuty.GetList("WorkBlocks");
            int count1 = workBlocks.Count;
            for (int i = 0; i < count1; i++)
            {
                workBlocks.RemoveAt(0);
            }
            return true;
        }

        /// <summary>
        /// Field-by-field comparison. Color and WorkBlocks are compared with ==, not by their
        /// contents, so two duties with equal-looking brushes or block lists in different objects
        /// compare unequal unless those types overload ==.
        /// </summary>
        public override bool Equal(DriverDuty driverDuty1, DriverDuty driverDuty2)
        {
            return driverDuty1.Id == driverDuty2.Id &&
                   driverDuty1.Name == driverDuty2.Name &&
                   driverDuty1.Color == driverDuty2.Color &&
                   driverDuty1.DriverDutyType == driverDuty2.DriverDutyType &&
                   driverDuty1.Notes == driverDuty2.Notes &&
                   driverDuty1.WorkBlocks == driverDuty2.WorkBlocks;
        }

        /// <summary>
        /// Builds a detached duplicate with the same Id and IsCopy set. Each work block is
        /// duplicated through WorkBlockAction.DriverDutyCopy, so the copy does not hold the
        /// schedule's block objects.
        /// </summary>
        public override DriverDuty Copy(DriverDuty driverDuty)
        {
            // Keeps the source Id so Edit can later match the copy back to the schedule duty.
            var newDriverDuty = new DriverDuty(driverDuty.Id)
            {

                Name = driverDuty.Name,
                Color = driverDuty.Color,
                DriverDutyType = driverDuty.DriverDutyType,
                Notes = driverDuty.Notes,
                IsCopy = true
            };

            var workBlockAction = new WorkBlockAction(_glDocument);
            foreach (WorkBlock workBlock in driverDuty.WorkBlocks)
            {
                newDriverDuty.AddWorkBlock(workBlockAction.DriverDutyCopy(workBlock));
            }

            return newDriverDuty;
        }

        /// <summary>
        /// Copies only the scalar fields. No work blocks are copied and IsCopy is left at its
        /// default.
        /// </summary>
        public DriverDuty DutyCopy(DriverDuty driverDuty)
        {
            var newDriverDuty = new DriverDuty(driverDuty.Id)
            {

                Name = driverDuty.Name,
                Color = driverDuty.Color,
                DriverDutyType = driverDuty.DriverDutyType,
                Notes = driverDuty.Notes
            };

            return newDriverDuty;
        }
        /// <summary>
        /// Same body as DutyCopy: scalar fields only, with no work blocks.
        /// </summary>
        public DriverDuty WorkBlockCopy(DriverDuty driverDuty)
        {
            var newDriverDuty = new DriverDuty(driverDuty.Id)
            {

                Name = driverDuty.Name,
                Color = driverDuty.Color,
                DriverDutyType = driverDuty.DriverDutyType,
                Notes = driverDuty.Notes
            };

            return newDriverDuty;
        }

        /// <summary>
        /// Default copy that also copies the contents of changed work blocks into the schedule's
        /// instances.
        /// </summary>
        public override void Copy(DriverDuty driverDutyOriginal, DriverDuty driverDutyToUpdate)
        {
            Copy(driverDutyOriginal, driverDutyToUpdate, true);
        }

        /// <summary>
        /// Fills a duty from a template. The name becomes the template's id as text, so id 17 gives
        /// "17". A fresh colour is chosen from the colours already in use, and the duty type and
        /// work blocks are resolved by id against this document's schedule. Existing work blocks of
        /// the target are not cleared first.
        /// </summary>
        public void CopyGenT(DriverDuty driverDutyOriginal, DriverDuty driverDutyToUpdate)
        {
            driverDutyToUpdate.Name = driverDutyOriginal.Id.ToString();
            // Gathers the colour of every schedule duty, from each duty's brush, so
            // Utils.GetNewColor can pick one based on that list.
            var colors = _glDocument.Schedule.DriverDuties.Select(driverDuty => driverDuty.Color.Color).ToList();
            var brush = new SolidColorBrush(Utils.GetNewColor(colors));
            driverDutyToUpdate.Color = brush;
            driverDutyToUpdate.DriverDutyType = _glDocument.Schedule.GetDriverDutyType(driverDutyOriginal.DriverDutyType.Id);
            driverDutyToUpdate.Notes = driverDutyOriginal.Notes;

            // Links the schedule's own block with each id rather than the template's block object.
            foreach (WorkBlock workBlock in driverDutyOriginal.WorkBlocks)
            {
                var id = workBlock.Id;
                driverDutyToUpdate.AddWorkBlock(_glDocument.Schedule.GetWorkBlock(id));
            }
        }

        /// <summary>
        /// Overwrites the target's fields and rebuilds its work block list from the source. Blocks
        /// unknown to the schedule go through WorkBlockAction.Edit as new. Known blocks are always
        /// linked as the schedule instance, and when isToCopyWorkBlock is set, a differing source
        /// object's data is first copied into that instance.
        /// </summary>
        public void Copy(DriverDuty driverDutyOriginal, DriverDuty driverDutyToUpdate, bool isToCopyWorkBlock)
        {
            driverDutyToUpdate.Name = driverDutyOriginal.Name;
            driverDutyToUpdate.Color = driverDutyOriginal.Color;
            driverDutyToUpdate.DriverDutyType = driverDutyOriginal.DriverDutyType;
            driverDutyToUpdate.Notes = driverDutyOriginal.Notes;
            // Clearing first means the final list holds only blocks that the source lists.
            driverDutyToUpdate.ClearWorkBlocks();
            var workBlockAction = new WorkBlockAction(_glDocument);
            foreach (WorkBlock workBlock in driverDutyOriginal.WorkBlocks)
            {
                var contains = false;
                // The schedule is searched by id, not by reference, because the source may be a
                // detached copy whose blocks are different objects with the same ids.
                foreach (var scheduleWorkBlock in _glDocument.Schedule.WorkBlocks)
                {
                    if (scheduleWorkBlock.Id == workBlock.Id)
                    {
                        contains = true;
                        break;
                    }
                }

                if (!contains)
                {
                    // new work block !!!!!!!
                    workBlockAction.Edit(workBlock, driverDutyToUpdate);
                }
                else
                {
                    var scheduleWorkBlock = _glDocument.Schedule.GetWorkBlock(workBlock.Id);
                    // A different object with the same id means the source holds a copy, such as
                    // one made by Copy(DriverDuty).
                    if (workBlock != scheduleWorkBlock)
                    {
                        if (isToCopyWorkBlock)
                        {
                            workBlockAction.Copy(workBlock, scheduleWorkBlock);
                        }
                       driverDutyToUpdate.AddWorkBlock(scheduleWorkBlock);
                    }
                    else
                    {
                        // The source already holds the schedule's own block. It is added only if
                        // the target does not have it yet. The branch above adds without this
                        // check.
                        if (!driverDutyToUpdate.WorkBlocks.Any(workBlock2 => workBlock2 == scheduleWorkBlock))
                        {
                            driverDutyToUpdate.AddWorkBlock(scheduleWorkBlock);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports every driver duty as unused.
        /// </summary>
        public override bool IsUsed(DriverDuty driverDuty)
        {
            return false;
        }

        /// <summary>
        /// Removes from a driver duty every block that holds no trips and overlaps the window
        /// [startTime, endTime), and returns one record per removed block. For window 100–200, a
        /// block at 150–250 is removed, one at 200–300 is kept, and an empty zero-length block at
        /// 100–100 is caught by the third clause.
        /// </summary>
        IEnumerable<SelectedWorkBlock> DeleteEmptyWorkBlocks(DriverDuty driverDuty, int startTime, int endTime)
        {
            var workBlocksToRemove = new List<WorkBlock>();
            var selectedWorkBlocks = new List<SelectedWorkBlock>();
            foreach (var workBlock in driverDuty.WorkBlocks)
            {
                // The first clause catches any overlap of positive length. The other clauses add
                // blocks that touch the window with equal start or end. StartTime and EndTime are
                // nullable (.Value is used elsewhere), so a block with either unset fails every
                // comparison and is kept.
                if ((workBlock.EndTime > startTime && workBlock.StartTime < endTime)
                    || (workBlock.StartTime == startTime && workBlock.EndTime == endTime)
                    || (workBlock.StartTime == startTime && workBlock.EndTime < endTime)
                    || (workBlock.EndTime == endTime && workBlock.StartTime > startTime))
                {
                    if (workBlock.Trips.Count == 0)
                        workBlocksToRemove.Add(workBlock);
                }
            }
            // Removal is done in a second pass because the duty's WorkBlocks collection is being
            // enumerated in the first.
            foreach (WorkBlock workBlock in workBlocksToRemove)
            {
                // OtherDutiesIds is a deferred Select, so the ids are read when the caller
                // enumerates the record, not at this moment.
                selectedWorkBlocks.Add(new SelectedWorkBlock()
                {
                    DutyId = driverDuty.Id,
                    WorkBlockId = workBlock.Id,
                    IsInOtherDuty = workBlock.VehicleDuties.Count > 0,
                    OtherDutiesIds = workBlock.VehicleDuties.Select(dd => dd.Id)
                });
                driverDuty.RemoveWorkBlock(workBlock);
            } 
            return selectedWorkBlocks;
        }

        /// <summary>
        /// Vehicle-duty counterpart of the method above, using the same window test. The other
        /// duties it reports are the driver duties still holding each removed block.
        /// </summary>
        IEnumerable<SelectedWorkBlock> DeleteEmptyWorkBlocks(VehicleDuty vehicleDuty, int startTime, int endTime)
        {
            var workBlocksToRemove = new List<WorkBlock>();
            var selectedWorkBlocks = new List<SelectedWorkBlock>();
            foreach (var workBlock in vehicleDuty.WorkBlocks)
            {
                if ((workBlock.EndTime > startTime && workBlock.StartTime < endTime)
                    || (workBlock.StartTime == startTime && workBlock.EndTime == endTime)
                    || (workBlock.StartTime == startTime && workBlock.EndTime < endTime)
                    || (workBlock.EndTime == endTime && workBlock.StartTime > startTime))
                {
                    if (workBlock.Trips.Count == 0)
                        workBlocksToRemove.Add(workBlock);
                }
            }
            foreach (WorkBlock workBlock in workBlocksToRemove)
            {
                selectedWorkBlocks.Add(new SelectedWorkBlock()
                {
                    DutyId = vehicleDuty.Id,
                    WorkBlockId = workBlock.Id,
                    IsInOtherDuty = workBlock.DriverDuties.Count > 0,
                    OtherDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id)
                });
                vehicleDuty.RemoveWorkBlock(workBlock);
            }
            return selectedWorkBlocks;
        }

        /// <summary>
        /// Adds a trip to a driver duty and reshapes the affected work blocks according to the
        /// operation chosen by DriverDutyRulesEngine. It returns the block that took the trip in
        /// some branches and null in many others, even when blocks were changed. Removed blocks,
        /// new blocks and changed vehicle duties are reported through the ref lists. The lists
        /// other than newWorkBlocks must already exist in the branches that add to them.
        /// </summary>
        public WorkBlock AddTrip(DriverDuty driverDuty, Trip tripToAdd, ref List<WorkBlock> newWorkBlocks,
            ref List<SelectedWorkBlock> vehicleDutiesWorkBlocksToRemove, ref List<SelectedWorkBlock> driverDutiesWorkBlocksToRemove, ref List<VehicleDuty> changedVehicleDuties)
        {
            // A trip whose end is not after its start is ignored before anything is changed.
            if (tripToAdd.EndTimeInt - tripToAdd.StartTimeInt <= 0)
                return null;

            if (newWorkBlocks == null)
                newWorkBlocks = new List<WorkBlock>();

            Trip tripStart, tripEnd;
            List<WorkBlock> workBlocksIntersection = new List<WorkBlock>();
            // tripStart and tripEnd are the neighbouring trips used by the split branches to pick
            // the previous or next work block.
            AddTripOperations operation = DriverDutyRulesEngine.GetOperation(driverDuty, tripToAdd, out tripStart,
                out tripEnd);

            WorkBlockAction wba = new WorkBlockAction(_glDocument);
            // Temporary id counter for blocks built here with new WorkBlock(id). It is passed by
            // ref so each helper advances the same counter.
            int nextWorkBlockId = _glDocument.GetTemporaryNextNewId("WorkBlock");

            switch (operation)
            {
                // Case where no split is needed. The trip goes into the block it matches exactly,
                // or else into the block it overlaps longest, or else into a new block.
                case AddTripOperations.AddToDutyWithoutSplit:
                    {
                        WorkBlock maxTimeIntersectionWorkBlock = null;
                        int maxTimeIntersection = 0;
                        foreach (var workBlock in driverDuty.WorkBlocks)
                        {
                            var covers = workBlock.CoversTrip(tripToAdd, false);
                            switch (covers)
                            {
                                // An exact match needs no reshaping, so the trip is added and that
                                // block returned at once.
                                case Covers.Equals:
                                    workBlock.AddTrip(tripToAdd);
                                    return workBlock;
                                case Covers.Intersects:
                                    workBlocksIntersection.Add(workBlock);
                                    int timeIntersected = workBlock.GetTimeIntersected(tripToAdd);
                                    // Strict > keeps the earlier block on ties. With overlaps of
                                    // 30 and 50 minutes, the 50-minute block is chosen.
                                    if (timeIntersected > maxTimeIntersection)
                                    {
                                        maxTimeIntersectionWorkBlock = workBlock;
                                        maxTimeIntersection = timeIntersected;
                                    }
                                    break;
                                case Covers.None:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                        // no workBlock was intersected
                        if (maxTimeIntersectionWorkBlock == null)
                        {
                            // No overlap at all, so a schedule-created block is shaped around the
                            // trip.
                            var newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                            driverDuty.CreateWorkBlock(tripToAdd, newWorkBlock);
                            return newWorkBlock;
                        }

                        var vehicleDutiesInIntersection = new List<VehicleDuty>();
                        foreach (var workBlock in workBlocksIntersection)
                        {
                            // The trip is added to every overlapping block, and each vehicle duty
                            // of those blocks is collected once.
                            workBlock.AddTrip(tripToAdd);
                            foreach (var vehicleDuty in workBlock.VehicleDuties)
                            {
                                if (!vehicleDutiesInIntersection.Contains(vehicleDuty))
                                    vehicleDutiesInIntersection.Add(vehicleDuty);
                            }
                        }

                        // A chosen block that belongs to no vehicle duty can simply be stretched,
                        // with other free blocks trimmed or dropped around the trip. Otherwise
                        // CoverTrip fills the uncovered gaps with new blocks shared with those
                        // vehicle duties.
                        if (maxTimeIntersectionWorkBlock.VehicleDuties.Count == 0)
                        {
                            maxTimeIntersectionWorkBlock.AdjustWorkBlock(tripToAdd);
                            RemoveOrAdjustOverlappingWorkBlocksAndTrips(driverDuty, tripToAdd);
                        }
                        else
                        {
                            CoverTrip(tripToAdd, driverDuty.WorkBlocks, driverDuty, vehicleDutiesInIntersection,
                                ref vehicleDutiesWorkBlocksToRemove);
                        }


                        return maxTimeIntersectionWorkBlock;
                    }
                // The following split cases first check whether existing blocks already cover the
                // trip. If so, the trip is added to them, vehicle duties are reconciled, and null
                // is returned.
                case AddTripOperations.AddToDutyWithSplitInTheBeginningAfterLastWorkblock:
                    {
                        bool contained =
                        WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, driverDuty.OrderedWorkBlocks, out var covering);
                        if (contained)
                        {
                            AddToExistingWorkBlocksAndCheckVehicleDuties(tripToAdd, covering, ref changedVehicleDuties);
                            return null;
                        }

                        // Empty blocks in the trip's window are dropped before the trip is
                        // attached to the block that follows tripEnd.
                        driverDutiesWorkBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(driverDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                        return driverDuty.AddTripToNextWorkBlock(tripToAdd, tripEnd, true);
                    }
                // Mirror of the case above: the trip is attached to the block before tripStart.
                case AddTripOperations.AddToDutyWithSplitInTheEndBeforeFirstWorkblock:
                    {
                        bool contained =
                        WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, driverDuty.OrderedWorkBlocks, out var covering);
                        if (contained)
                        {
                            AddToExistingWorkBlocksAndCheckVehicleDuties(tripToAdd, covering, ref changedVehicleDuties);
                            return null;
                        }

                        driverDutiesWorkBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(driverDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                        return driverDuty.AddTripToPreviousWorkBlock(tripToAdd, tripStart, true);
                    }
                case AddTripOperations.AddToDutyWithSplitInTheBeginningAndEnd:
                    {
                        bool contained =
                        WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, driverDuty.OrderedWorkBlocks, out var covering);
                        if (contained)
                        {
                            AddToExistingWorkBlocksAndCheckVehicleDuties(tripToAdd, covering, ref changedVehicleDuties);
                            return null;
                        }

                        // The trip extends the block before tripStart. If the block holding
                        // tripEnd is a different block, it is merged into the first, removed from
                        // the duty, and reported with its vehicle duties.
                        var workBlockStart = driverDuty.AddTripToPreviousWorkBlock(tripToAdd, tripStart, true);
                        var workBlockEnd = driverDuty.GetTripFirstWorkBlock(tripEnd);
                        if (workBlockStart.Id != workBlockEnd.Id)
                        {
                            driverDuty.MergeWorkBlocks(workBlockStart, workBlockEnd);
                            driverDuty.RemoveWorkBlock(workBlockEnd);
                            driverDutiesWorkBlocksToRemove.Add(new SelectedWorkBlock()
                            {
                                DutyId = driverDuty.Id,
                                WorkBlockId = workBlockEnd.Id,
                                IsInOtherDuty = workBlockEnd.VehicleDuties.Count > 0,
                                OtherDutiesIds = workBlockEnd.VehicleDuties.Select(dd => dd.Id)
                            });
                        }

                        driverDutiesWorkBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(driverDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                        return null;
                    }
                // When CheckWorkBlocksTripReliefPoints accepts the trip, a new schedule block is
                // created and handed to the duty, and each vehicle duty running the trip is
                // cleared inside the trip window and given that same block. Otherwise the trip
                // just extends the previous block.
                case AddTripOperations.AddToDutyWithSplitBeginningAndCreateCoverVehicleDutyWorkblock:
                {
                        bool contained =
                        WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, driverDuty.OrderedWorkBlocks, out var covering);
                        if (contained)
                        {
                            AddToExistingWorkBlocksAndCheckVehicleDuties(tripToAdd, covering, ref changedVehicleDuties);
                            return null;
                        }

                        driverDutiesWorkBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(driverDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));

                        // The relief point check on the duty's blocks against the trip decides
                        // between a block shared with vehicle duties and a plain extension.
                        if (DutiesValidationEngine.CheckWorkBlocksTripReliefPoints(driverDuty.WorkBlocks, tripToAdd))
                        {
                            var newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                            var workBlock = driverDuty.AddTripToPreviousWorkBlock(tripToAdd, tripStart, false, newWorkBlock);
                            foreach (var vehicleDuty in tripToAdd.VehicleDutyList)
                            {
                                // true selects the trimming rules for a trip added to the previous
                                // block. See RemoveOrAdjustVehicleDutyWorkBlocksInsideTrip.
                                RemoveOrAdjustVehicleDutyWorkBlocksInsideTrip(tripToAdd, newWorkBlocks, driverDuty,
                                    vehicleDutiesWorkBlocksToRemove, vehicleDuty, true);
                                vehicleDuty.AddWorkBlock(newWorkBlock);
                            }

                            return workBlock;
                        }
                        else
                        {
                            return driverDuty.AddTripToPreviousWorkBlock(tripToAdd, tripStart, true);
                        }
                }
                // Mirror of the case above for the next block, with the end-side trimming rules
                // (false).
                case AddTripOperations.AddToDutyWithSplitEndAndCreateCoverVehicleDutyWorkblock:
                    {
                        bool contained =
                        WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, driverDuty.OrderedWorkBlocks, out var covering);
                        if (contained)
                        {
                            AddToExistingWorkBlocksAndCheckVehicleDuties(tripToAdd, covering, ref changedVehicleDuties);
                            return null;
                        }

                        if (DutiesValidationEngine.CheckWorkBlocksTripReliefPoints(driverDuty.WorkBlocks, tripToAdd))
                        {
                            var newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                            var workBlock = driverDuty.AddTripToNextWorkBlock(tripToAdd, tripEnd, false, newWorkBlock);
                            foreach (var vehicleDuty in tripToAdd.VehicleDutyList)
                            {
                                RemoveOrAdjustVehicleDutyWorkBlocksInsideTrip(tripToAdd, newWorkBlocks, driverDuty,
                                    vehicleDutiesWorkBlocksToRemove, vehicleDuty, false);
                                vehicleDuty.AddWorkBlock(newWorkBlock);
                            }

                            return workBlock;
                        }
                        else
                        {
                            return driverDuty.AddTripToNextWorkBlock(tripToAdd, tripEnd, true);
                        }
                    }
                // When GetVehicleDuty returns null, nothing is changed. Otherwise the vehicle-duty
                // block is split around the trip and the remaining gaps are filled with cover
                // blocks.
                case AddTripOperations.AddToDutyWithSplitBeginningAndCreateCoverLastWorkblock:
                    {
                        var vd = tripToAdd.GetVehicleDuty();
                        if (vd == null)
                            return null;
                        AddPartialWorkBlocks(driverDuty, tripToAdd, vd.WorkBlock, wba, ref nextWorkBlockId, vd.VehicleDuty);
                        AddGapsToCoverWorkBlock(driverDuty, tripToAdd, wba, ref nextWorkBlockId);
                        return null;
                    }
                // Walks the trip's vehicle-duty blocks that are not yet in this duty. Blocks
                // spanning the trip start or the trip end are split there, and blocks lying
                // between are linked directly after the loop.
                case AddTripOperations.AddToDutyWithSplitBeginningAndEndAndVehicleDutyWorkblocksInsideTrip:
                    {
                        driverDutiesWorkBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(driverDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                        var tripTimeStart = tripToAdd.StartTimeInt;
                        var tripTimeEnd = tripToAdd.EndTimeInt;
                        var selectedWorkBlocksToAdd = new List<WorkBlock>();
                        foreach (var wbtripToAdd in tripToAdd.OrderedWorkBlocks)
                        {
                            if (!driverDuty.WorkBlocks.Contains(wbtripToAdd))
                            {
                                // Example with a trip from 100 to 200: a block at 80–150 or 80–220
                                // takes this branch, a block at 150–220 takes the next, and a
                                // block at 120–180 is linked unchanged.
                                if (wbtripToAdd.StartTime <= tripTimeStart && wbtripToAdd.EndTime > tripTimeStart)
                                {
                                    var clonedWorkBlock = wba.BreakWorkBlockInTripStart(ref nextWorkBlockId,
                                        wbtripToAdd, tripToAdd);
                                    // The clone is kept only if EditClonedWorkBlock accepts it,
                                    // which requires a length over 60. The accepted block is then
                                    // given to every driver duty of the original block and
                                    // recorded as new.
                                    var workBlock = EditClonedWorkBlock(wba, clonedWorkBlock);
                                    if (workBlock != null)
                                    {
                                        foreach (var dd in wbtripToAdd.DriverDuties)
                                        {
                                            dd.AddWorkBlock(workBlock);
                                        }

                                        newWorkBlocks.Add(workBlock);
                                    }

                                    if (!driverDuty.WorkBlocks.Contains(wbtripToAdd) && wbtripToAdd.VehicleDuties.Count > 0)
                                    {
                                        // VehicleDuties.Count > 0 was checked, so a single
                                        // MoveNext is enough to take the first vehicle duty in
                                        // enumeration order.
                                        var enumerator = wbtripToAdd.VehicleDuties.GetEnumerator();
                                        enumerator.MoveNext();
                                        var vehicleDuty = enumerator.Current;
                                        AddResultingVehicleDutyWorkBlock(driverDuty, tripToAdd, wba, ref nextWorkBlockId,
                                            vehicleDuty, wbtripToAdd);
                                    }
                                }

                                else if (wbtripToAdd.StartTime < tripTimeEnd && wbtripToAdd.EndTime >= tripTimeEnd)
                                {
                                    var clonedWorkBlock = wba.BreakWorkBlockInTripEnd(ref nextWorkBlockId, wbtripToAdd, tripToAdd);
                                    var workBlock = EditClonedWorkBlock(wba, clonedWorkBlock);
                                    if (workBlock != null)
                                    {
                                        foreach (var dd in wbtripToAdd.DriverDuties)
                                        {
                                            dd.AddWorkBlock(workBlock);
                                        }
                                        newWorkBlocks.Add(workBlock);
                                    }

                                    if (!driverDuty.WorkBlocks.Contains(wbtripToAdd) && wbtripToAdd.VehicleDuties.Count > 0)
                                    {
                                        var enumerator = wbtripToAdd.VehicleDuties.GetEnumerator();
                                        enumerator.MoveNext();
                                        var vehicleDuty = enumerator.Current;
                                        AddResultingVehicleDutyWorkBlock(driverDuty, tripToAdd, wba, ref nextWorkBlockId,
                                            vehicleDuty, wbtripToAdd);
                                    }
                                }
                                else
                                {
                                    selectedWorkBlocksToAdd.Add(wbtripToAdd);
                                }
                            }
                        }
                        // The Contains check prevents linking a block the duty already holds.
                        foreach (var wbToAdd in selectedWorkBlocksToAdd)
                        {

                            if (!driverDuty.WorkBlocks.Contains(wbToAdd))
                                driverDuty.AddWorkBlock(wbToAdd);
                        }

                        return null;
                    }
                // Splits the vehicle-duty block at both trip boundaries. Each piece longer than 60
                // is kept as a new block, and the original block is then merged into this duty.
                case AddTripOperations.AddToDutyWithSplitBeginningAndCreateCoverLastWorkblockAndVehicleDutyWorkblocksInsideTrip:
                    {
                        var vd = tripToAdd.GetVehicleDuty();
                        if (vd == null)
                            return null;

                        var workBlocks = wba.BreakWorkBlockToTripStartAndEnd(ref nextWorkBlockId, vd.WorkBlock, tripToAdd);
                        foreach (var workBlock in workBlocks)
                        {
                            var editedWorkBlock = EditClonedWorkBlock(wba, workBlock);
                            if (editedWorkBlock != null)
                                newWorkBlocks.Add(editedWorkBlock);
                        }

                       
                        AddResultingVehicleDutyWorkBlock(driverDuty, tripToAdd, wba, ref nextWorkBlockId, vd.VehicleDuty, vd.WorkBlock);
                        return null;
                    }
                // Each partially covered vehicle-duty block is split without naming a vehicle
                // duty, so AddPartialWorkBlocks does not edit the clones.
                case AddTripOperations.AddToDutyWithSplitBeginningOnVehicleDutyWorkblocksInsideTrip:
                    {
                        var vehicleDutiesInsideTripOnlyPartiallyCovered = tripToAdd.GetVehicleDutiesWorkBlocks();
                        foreach (WorkBlock workBlock in vehicleDutiesInsideTripOnlyPartiallyCovered)
                        {
                            AddPartialWorkBlocks(driverDuty, tripToAdd, workBlock, wba, ref nextWorkBlockId);
                        }
                        return null;
                    }
                // New blocks are created for the trip's uncovered stretches and shared with all
                // vehicle duties running the trip.
                case AddTripOperations.AddVehicleDutyWithSplitBeginningAndEndCreateCoverWorkblock:
                    {
                        var vehicleDutiesList = tripToAdd.VehicleDutyList.ToList();
                        CoverTrip(tripToAdd, driverDuty.WorkBlocks, driverDuty, vehicleDutiesList, ref vehicleDutiesWorkBlocksToRemove);
                        return null;
                    }
                case AddTripOperations.AddVehicleDutyWithSplitBeginningAndEndCreateCoverWorkblockAndOnVehicleDutyWorkblocksInsideTrip:
                    {
                        // The trip's blocks are linked first, so CoverTrip treats them as already
                        // covering time and only fills the gaps between them.
                        foreach (var workBlock in tripToAdd.WorkBlocks)
                        {
                            if (!driverDuty.WorkBlocks.Contains(workBlock))
                                driverDuty.AddWorkBlock(workBlock);
                        }

                        var vehicleDutiesList = tripToAdd.VehicleDutyList.ToList();           
                        CoverTrip(tripToAdd, driverDuty.WorkBlocks, driverDuty, vehicleDutiesList, ref vehicleDutiesWorkBlocksToRemove);
                        return null;
                    }
                case AddTripOperations.DoNothing:
                    return null;
                // Any operation value not handled above throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Clears room in a vehicle duty for a trip, touching only blocks this driver duty does not
        /// hold. Blocks strictly inside the trip are removed. With isAddToPrevious, a block running
        /// past the trip end is trimmed to start there, or removed if it ends exactly at the trip
        /// end. Otherwise a block reaching into the trip from before is cut at the trip start, or
        /// removed if it starts exactly there.
        /// </summary>
        void RemoveOrAdjustVehicleDutyWorkBlocksInsideTrip(Trip tripToAdd, List<WorkBlock> newWorkBlocks, DriverDuty driverDuty, 
            List<SelectedWorkBlock> workBlocksToRemove, VehicleDuty vehicleDuty, bool isAddToPrevious)
        {
            var wbsToDelete = new List<WorkBlock>();
            foreach (var workBlock in vehicleDuty.WorkBlocks)
            {
                if(!workBlock.DriverDuties.Contains(driverDuty))
                {
                    // With a trip from 100 to 200, a block at 120–180 is removed here, while one
                    // at 100–200 fails this strict test and falls to the side rules below.
                    if (workBlock.StartTime > tripToAdd.StartTimeInt && workBlock.EndTime < tripToAdd.EndTimeInt)
                    {

                        wbsToDelete.Add(workBlock);
                        workBlocksToRemove.Add(new SelectedWorkBlock()
                        {
                            DutyId = vehicleDuty.Id,
                            OtherDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                            WorkBlockId = workBlock.Id,
                            IsInOtherDuty = workBlock.DriverDuties.Count > 0
                        });
                        continue;
                    }
                    if (isAddToPrevious)
                    {
                        // Example with isAddToPrevious: a block at 150–260 becomes 200–260 and is
                        // recorded in newWorkBlocks.
                        if (workBlock.StartTime < tripToAdd.EndTimeInt
                                               && workBlock.EndTime > tripToAdd.EndTimeInt
                                               && workBlock.StartTime >= tripToAdd.StartTimeInt)
                        {
                            workBlock.StartTime = tripToAdd.EndTimeInt;
                            newWorkBlocks.Add(workBlock);
                        }
                        else if (workBlock.StartTime < tripToAdd.EndTimeInt
                                    && workBlock.EndTime == tripToAdd.EndTimeInt
                                    && workBlock.StartTime >= tripToAdd.StartTimeInt)
                        {
                            wbsToDelete.Add(workBlock);
                            workBlocksToRemove.Add(new SelectedWorkBlock()
                            {
                                DutyId = vehicleDuty.Id,
                                OtherDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                WorkBlockId = workBlock.Id,
                                IsInOtherDuty = workBlock.DriverDuties.Count > 0
                            });
                        }
                    }
                    else
                    {
                        // Example on the end side: a block at 60–150 becomes 60–100 and is
                        // recorded in newWorkBlocks.
                        if (workBlock.StartTime < tripToAdd.StartTimeInt
                            && workBlock.EndTime > tripToAdd.StartTimeInt
                            && workBlock.EndTime <= tripToAdd.EndTimeInt)
                        {
                            workBlock.EndTime = tripToAdd.StartTimeInt;
                            newWorkBlocks.Add(workBlock);

                        }
                        else if (workBlock.StartTime == tripToAdd.StartTimeInt
                                     && workBlock.EndTime > tripToAdd.StartTimeInt
                                     && workBlock.EndTime <= tripToAdd.EndTimeInt)
                        {
                            wbsToDelete.Add(workBlock);
                            // Here the ids are copied with ToList, so the record keeps the driver
                            // duties as they are now.
                            workBlocksToRemove.Add(new SelectedWorkBlock()
                            {
                                DutyId = vehicleDuty.Id,
                                OtherDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                WorkBlockId = workBlock.Id,
                                IsInOtherDuty = workBlock.DriverDuties.Count > 0
                            });
                        }
                    }
                }
            }

            // Removal waits until after the enumeration of vehicleDuty.WorkBlocks.
            foreach (var workBlock in wbsToDelete)
            {
                vehicleDuty.RemoveWorkBlock(workBlock);
            }
        }

        /// <summary>
        /// Adds a trip to blocks that already cover it and makes sure those blocks end up in one
        /// vehicle duty. The first vehicle duty met becomes lastVd. Blocks without a vehicle duty
        /// that come after it are attached at once, and blocks before it are attached after the
        /// loop. If a later block's first vehicle duty differs, an exception is thrown, and
        /// attachments already made stay in place.
        /// </summary>
        void AddToExistingWorkBlocksAndCheckVehicleDuties(Trip tripToAdd, List<WorkBlock> workBlocks, ref List<VehicleDuty> changedVehicleDuties)
        {
            bool hasVd = false;
            bool hasMoreThan1Vd = false;
            VehicleDuty lastVd = null;
            List<WorkBlock> workBlocksWithoutVd = new List<WorkBlock>();
            foreach (var workBlock in workBlocks)
            {
                if (workBlock.VehicleDuties.Count > 0)
                {
                    hasVd = true;
                    // Only the first vehicle duty of each block is compared, and lastVd is never
                    // replaced once set.
                    if (lastVd == null)
                        lastVd = workBlock.VehicleDuties.First();
                    else if (lastVd != workBlock.VehicleDuties.First())
                    {
                        hasMoreThan1Vd = true;
                    }
                }
                else if (hasVd)
                {
                    // changedVehicleDuties gets lastVd once per attached block, so it can hold the
                    // same duty several times.
                    lastVd.AddWorkBlock(workBlock);
                    changedVehicleDuties.Add(lastVd);
                }
                else
                    workBlocksWithoutVd.Add(workBlock);
            }
            
            // Example: blocks A (none), B (V1), C (none). C is attached during the loop, A here,
            // the trip is added to A, B and C, and changedVehicleDuties becomes [V1, V1]. With no
            // vehicle duty at all, nothing is attached and the trip is still added.
            if (!hasMoreThan1Vd)
            {
                if (lastVd != null)
                {
                    foreach (WorkBlock workBlock in workBlocksWithoutVd)
                    {
                        lastVd.AddWorkBlock(workBlock);
                        changedVehicleDuties.Add(lastVd);
                    }
                }

                foreach (var workBlock in workBlocks)
                {
                    workBlock.AddTrip(tripToAdd);
                }
            }
            else
            {
                // The message is a resource-style key, not display text.
                throw new Exception("DriverDutyAction_AddTrip_MultipleVehicleDuties");
            }

      
        }

        /// <summary>
        /// Splits a driver duty's blocks at used relief points so that each leading piece lasts
        /// more than minDuration. Each block is split at most once per visit, at the first
        /// qualifying passing time. Ids already in workBlockIds are skipped and processed ids are
        /// appended to that caller-owned list.
        /// </summary>
        public void BreakWorkBlock(DriverDuty driverDuty, int? minDuration, List<int> workBlockIds)
        {
            Dictionary<int, int> workBlockStartTime = new Dictionary<int, int>();
            var wba = new WorkBlockAction(_glDocument);
            var cloneDriverDutyWorkBlocks = driverDuty.WorkBlocks.ToList(); //To avoid modifications while enumerating
            int upCounter = cloneDriverDutyWorkBlocks.Count;
            for (int cWorkBlockCounter = 0; cWorkBlockCounter < upCounter; cWorkBlockCounter++)
            {
                bool hasChanges = false;
                var cWorkBlock = driverDuty.WorkBlocks.ToList()[cWorkBlockCounter];
                int cWorkBlockId = cWorkBlock.Id;
                workBlockStartTime.Add(cWorkBlockId, cWorkBlock.StartTime.Value);
                if (!workBlockIds.Contains(cWorkBlockId))
                {
                    workBlockIds.Add(cWorkBlockId);
                    foreach (var cTrip in cWorkBlock.Trips)
                    {
                        foreach (var cPassing in cTrip.PassingTimes)
                        {
                            int? cTime = cPassing.Time;
                            if (cPassing.IsReliefPoint && cPassing.IsUsed && cTime != null)
                            {
                                // Example: block start 360, minDuration 120 – a used relief point
                                // at 500 passes (500 > 480) and a split is tried there, one at 470
                                // does not. With minDuration null, no split ever happens, though
                                // ids are still recorded.
                                if (cTime > workBlockStartTime[cWorkBlockId] + (minDuration ?? 0)
                                    && cTime != null && minDuration != null
                                    && wba.BreakWorkBlock(driverDuty, cWorkBlock, cTime.Value, cPassing.Node) != null)
                                {
                                    workBlockStartTime[cWorkBlockId] = cTime.Value;
                                    hasChanges = true;
                                    // One successful split adds a block, so the loop bound grows
                                    // by one to reach it.
                                    upCounter++;
                                    break;
                                }
                            }
                        }
                        // Only one split per block. The loop moves on to the next index.
                        if (hasChanges)
                            break; //exit loop for next work block duty
                    }
                }
            }
        }

        /// <summary>
        /// Fills the parts of a trip that no given block covers. The covering blocks are sorted by
        /// start, a cursor walks from the trip start, and a new schedule block is made for every
        /// gap before a block and for the tail up to the trip end. Each new block carries the trip,
        /// joins the driver duty and every listed vehicle duty. With nothing covering, one block is
        /// built around the trip and the vehicle duties are left alone.
        /// </summary>
        public void CoverTrip(Trip tripToAdd, IEnumerable<WorkBlock> workBlocks,
            DriverDuty driverDuty, List<VehicleDuty> vehicleDutyList, ref List<SelectedWorkBlock> vehicleDutiesWorkBlocksToRemove)
        {
            var intersectedWorkBlocks = new List<WorkBlock>();
            foreach (var workBlock in workBlocks)
            {
                if (workBlock.CoversTrip(tripToAdd) != Covers.None)
                    intersectedWorkBlocks.Add(workBlock);
            }

            if (intersectedWorkBlocks.Count > 0)
            {
                // The comparer subtracts start times, so every intersected block must have
                // StartTime set.
                intersectedWorkBlocks.Sort((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);
                var startTime = tripToAdd.StartTimeInt;
                var startNode = tripToAdd.StartNode;
                foreach (var intersectedWorkBlock in intersectedWorkBlocks)
                {
                    if (intersectedWorkBlock.StartTime.Value > startTime)
                    {
                        // Example: trip from 100 to 300 with blocks at 150–200 and 220–260 – gaps
                        // 100–150 and 200–220 are made here and 260–300 after the loop.
                        var newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                        newWorkBlock.StartTime = startTime;
                        newWorkBlock.StartNode = startNode;
                        newWorkBlock.EndTime = intersectedWorkBlock.StartTime;
                        newWorkBlock.EndNode = intersectedWorkBlock.StartNode;
                        newWorkBlock.AddTrip(tripToAdd);
                        driverDuty.AddWorkBlock(newWorkBlock);
                        foreach (var vehicleDuty in vehicleDutyList)
                        {
                            // Empty vehicle-duty blocks in the trip window are dropped before the
                            // shared gap block is added, and the removals are reported.
                            vehicleDutiesWorkBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(vehicleDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                            vehicleDuty.AddWorkBlock(newWorkBlock);
                        }
                       
                    }

                    // The cursor moves to this block's end and end node, so the next gap starts
                    // there.
                    startTime = intersectedWorkBlock.EndTime.Value;
                    startNode = intersectedWorkBlock.EndNode;
                }

                if (startTime < tripToAdd.EndTimeInt)
                {
                    var newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                    newWorkBlock.StartTime = startTime;
                    newWorkBlock.StartNode = startNode;
                    newWorkBlock.EndTime = tripToAdd.EndTimeInt;
                    newWorkBlock.EndNode = tripToAdd.EndNode;
                    newWorkBlock.AddTrip(tripToAdd);
                    driverDuty.AddWorkBlock(newWorkBlock);
                    foreach (var vehicleDuty in vehicleDutyList)
                    {
                        vehicleDutiesWorkBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(vehicleDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                        vehicleDuty.AddWorkBlock(newWorkBlock);
                    }
                        
                }
            }
            else
            {
                var newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                driverDuty.CreateWorkBlock(tripToAdd, newWorkBlock);


            }
        }

        /// <summary>
        /// Removes a trip from one given work block, or from every block of the duty that holds it
        /// when workBlock is null. The out lists collect blocks to update or remove and the ids of
        /// touched duties. The result is the AND of every step, so one failure gives false but the
        /// remaining steps still run.
        /// </summary>
        public bool RemoveTrip(DriverDuty driverDuty, WorkBlock workBlock, Trip trip, bool isToAutoAdjustDriverDuties, bool isToAutoAdjustVehicleDuties,
            out List<WorkBlock> workBlocksToUpdate, out List<WorkBlock> workBlocksToRemove, out List<int> driverDutiesIds,
            out List<int> vehicleDutiesIds)
        {
            workBlocksToUpdate = new List<WorkBlock>();
            workBlocksToRemove = new List<WorkBlock>();
            driverDutiesIds = new List<int>();
            vehicleDutiesIds = new List<int>();
            bool result = true;

            var driverDutyWorkBlocks = driverDuty.GetWorkBlocks(trip);
            if (workBlock == null)
            {
                foreach (var wb in driverDutyWorkBlocks)
                {
                    result &= RemoveFromWorkBlock(trip, wb, isToAutoAdjustDriverDuties, isToAutoAdjustVehicleDuties
                        , ref workBlocksToUpdate, ref workBlocksToRemove, ref driverDutiesIds, ref vehicleDutiesIds);

                }
            }
            else
            {
                result &= RemoveFromWorkBlock(trip, workBlock, isToAutoAdjustDriverDuties, isToAutoAdjustVehicleDuties
                    , ref workBlocksToUpdate, ref workBlocksToRemove, ref driverDutiesIds, ref vehicleDutiesIds);
                // Without driver-duty auto-adjusting, the trip is also removed from each vehicle
                // duty sharing the block, using the same out lists.
                if (!isToAutoAdjustDriverDuties && workBlock.VehicleDuties.Count > 0)
                {
                    foreach (VehicleDuty vehicleDuty in workBlock.VehicleDuties)
                    {
                        VehicleDutyAction vda = new VehicleDutyAction(_glDocument);
                        vda.RemoveTrip(vehicleDuty, trip, isToAutoAdjustDriverDuties, isToAutoAdjustVehicleDuties,
                            ref workBlocksToUpdate,
                            ref workBlocksToRemove, ref driverDutiesIds, ref vehicleDutiesIds);
                    }
                }
            }


            return result;
        }

        private void AddPartialWorkBlocks(DriverDuty driverDuty, Trip tripToAdd, WorkBlock workBlockPartiallyVehicleDutyCovered,
            WorkBlockAction workBlockAction, ref int nextWorkBlockId)
        {
            AddPartialWorkBlocks(driverDuty, tripToAdd, workBlockPartiallyVehicleDutyCovered, workBlockAction, ref nextWorkBlockId, null);
        }

        /// <summary>
        /// Splits a vehicle-duty block at the trip start if it ends before the trip end, otherwise
        /// at the trip end if it starts after the trip start. The block is then merged into the
        /// driver duty, and the duty's own blocks straddling either trip boundary are trimmed back
        /// to that boundary.
        /// </summary>
        private void AddPartialWorkBlocks(DriverDuty driverDuty, Trip tripToAdd, WorkBlock workBlockPartiallyVehicleDutyCovered,
            WorkBlockAction workBlockAction, ref int nextWorkBlockId, VehicleDuty vehicleDutyPartiallyCovered)
        {
            WorkBlock clonedWorkBlock = null;
            if (workBlockPartiallyVehicleDutyCovered.EndTime < tripToAdd.EndTimeInt)
                clonedWorkBlock = workBlockAction.BreakWorkBlockInTripStart(ref nextWorkBlockId,
                    workBlockPartiallyVehicleDutyCovered, tripToAdd);
            else if (workBlockPartiallyVehicleDutyCovered.StartTime > tripToAdd.StartTimeInt)
                clonedWorkBlock = workBlockAction.BreakWorkBlockInTripEnd(ref nextWorkBlockId,
                    workBlockPartiallyVehicleDutyCovered, tripToAdd);

            // The clone is only edited into vehicle duties when a vehicle duty was named.
            if (vehicleDutyPartiallyCovered != null && clonedWorkBlock != null)
                EditClonedWorkBlock(workBlockAction, clonedWorkBlock);

            AddResultingVehicleDutyWorkBlock(driverDuty, tripToAdd, workBlockAction, ref nextWorkBlockId, vehicleDutyPartiallyCovered,
                workBlockPartiallyVehicleDutyCovered);

            // cover the rest of the driver duty
            foreach (var workBlock in driverDuty.WorkBlocks)
            {
                // Example with a trip from 100 to 200: a block at 50–150 becomes 50–100 and one at
                // 180–260 becomes 200–260. A block at 50–260 matches the first test only and
                // becomes 50–100.
                if (workBlock.EndTime > tripToAdd.StartTimeInt
                    && workBlock.StartTime < tripToAdd.StartTimeInt)
                {
                    workBlock.EndTime = tripToAdd.StartTimeInt;
                    workBlock.EndNode = tripToAdd.StartNode;
                }
                else if (workBlock.StartTime < tripToAdd.EndTimeInt
                         && workBlock.EndTime > tripToAdd.EndTimeInt)
                {
                    workBlock.StartTime = tripToAdd.EndTimeInt;
                    workBlock.StartNode = tripToAdd.EndNode;
                }
            }

        }

        /// <summary>
        /// Makes room for a trip among blocks that belong to no vehicle duty. A block with positive
        /// overlap is shortened on the side the Covers value names, or removed when the value is
        /// Contains. Other Covers values leave the block as it is.
        /// </summary>
        private void RemoveOrAdjustOverlappingWorkBlocksAndTrips(DriverDuty driverDuty, Trip trip)
        {
            var workBlocksToRemove = new List<WorkBlock>();
            Covers covered;
            foreach (var workBlock in driverDuty.WorkBlocks)
            {
                var timeIntersected = workBlock.GetTimeIntersected(trip, out covered);
                if (timeIntersected > 0 && workBlock.VehicleDuties.Count == 0)
                {
                    switch (covered)
                    {
                        case Covers.Contained_Inside_Start:
                            workBlock.StartTime = trip.EndTimeInt;
                            workBlock.StartNode = trip.EndNode;
                            break;
                        case Covers.Contained_Inside_End:
                            workBlock.EndTime = trip.StartTimeInt;
                            workBlock.EndNode = trip.StartNode;
                            break;
                        case Covers.Contains:
                        {
                            workBlocksToRemove.Add(workBlock);
                            break;
                        }
                    }
                }
            }

            // Blocks are removed after the loop, not while driverDuty.WorkBlocks is being
            // enumerated.
            foreach (WorkBlock workBlock in workBlocksToRemove)
            {
                driverDuty.RemoveWorkBlock(workBlock);
            }
        }

        void AddGapsToCoverWorkBlock(DriverDuty driverDuty, Trip tripToAdd, WorkBlockAction workBlockAction, ref int nextWorkBlockId)
        {
            // add new work blocks to cover the driver duty and add the trip to work blocks intersecting it
            Covers covered = driverDuty.TripCovered(tripToAdd);
            // Intersects fills the gaps before, between and after the trip's blocks, in the order
            // GetTripWorkBlocks returns them. None builds one block spanning the trip. Equals
            // needs nothing, and any other value throws.
            switch (covered)
            {
                case Covers.Intersects:
                    List<WorkBlock> workBlocks = driverDuty.GetTripWorkBlocks(tripToAdd);
                    // The first MoveNext is assumed to succeed, so an intersecting trip must yield
                    // at least one block.
                    var de = workBlocks.GetEnumerator();
                    de.MoveNext();
                    CreateCoverWorkBlock(driverDuty, ref nextWorkBlockId, tripToAdd.StartTimeInt, tripToAdd.StartNode,
                        de.Current.StartTime.Value, de.Current.StartNode, tripToAdd, workBlockAction);
                    var workBlock = de.Current;
                    while (de.MoveNext())
                    {
                        // Example: trip from 100 to 400 with blocks at 130–200 and 300–350 – gap
                        // 100–130 (30) is skipped, 200–300 (100) is created and 350–400 (50) is
                        // skipped, because CreateCoverWorkBlock needs more than 60.
                        CreateCoverWorkBlock(driverDuty, ref nextWorkBlockId, workBlock.EndTime.Value, workBlock.EndNode, de.Current.StartTime.Value,
                            de.Current.StartNode, tripToAdd, workBlockAction);
                        workBlock = de.Current;
                    }
                    CreateCoverWorkBlock(driverDuty, ref nextWorkBlockId, workBlock.EndTime.Value, workBlock.EndNode, tripToAdd.EndTimeInt,
                        tripToAdd.EndNode, tripToAdd, workBlockAction);
                    break;
                case Covers.None:
                    // This block takes a temporary id and is not subject to the 60 limit.
                    var newWorkBlock = new WorkBlock(nextWorkBlockId++);
                    newWorkBlock.StartTime = tripToAdd.StartTimeInt;
                    newWorkBlock.StartNode = tripToAdd.StartNode;
                    newWorkBlock.EndTime = tripToAdd.EndTimeInt;
                    newWorkBlock.EndNode = tripToAdd.EndNode;
                    newWorkBlock.AddTrip(tripToAdd);
                    workBlockAction.Edit(newWorkBlock, driverDuty);

                    break;
                case Covers.Equals:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

      

        /// <summary>
        /// Creates a cover block only when the gap is longer than 60, so exactly 60 creates nothing
        /// and consumes no id. After Edit the block is fetched back as the duty's last block, which
        /// relies on Edit appending it last, and the trip is added to it.
        /// </summary>
        void CreateCoverWorkBlock(DriverDuty driverDuty, ref int nextWorkBlockId, int startTime, Node startNode, int endTime, Node endNode, Trip tripToAdd, WorkBlockAction workBlockAction)
        {
            if (endTime - startTime > 60)
            {
                var newWorkBlock = new WorkBlock(nextWorkBlockId++);
                newWorkBlock.StartTime = startTime;
                newWorkBlock.StartNode = startNode;
                newWorkBlock.EndTime = endTime;
                newWorkBlock.EndNode = endNode;
                workBlockAction.Edit(newWorkBlock, driverDuty);
                WorkBlock wb = driverDuty.GetLastWorkBlock();
                wb.AddTrip(tripToAdd);
            }
        }

        /// <summary>
        /// Merges a vehicle-duty block into the driver duty and reshapes the duty's blocks around
        /// it. Blocks straddling its start or end are trimmed if free, or joined with a break when
        /// they belong to a vehicle duty. Free blocks inside it are removed, shared ones are joined
        /// in the middle, and the block itself is finally added to the duty.
        /// </summary>
        void AddResultingVehicleDutyWorkBlock(DriverDuty driverDuty, Trip tripToAdd, WorkBlockAction workBlockAction, 
            ref int nextWorkBlockId, VehicleDuty vehicleDutyFullyCovered, WorkBlock workBlockFullyVehicleDutyCovered)
        {

            // After a middle join, this variable points at the middle piece so later end-side
            // checks use it. Start-side checks keep using the original block.
            var workBlockFullyVehicleDutyCoveredForIter = workBlockFullyVehicleDutyCovered;
            // figure out the part before and after 
            foreach (var workBlock in driverDuty.WorkBlocks)
            {
                if (workBlock.StartTime < workBlockFullyVehicleDutyCovered.StartTime
                    && workBlock.EndTime > workBlockFullyVehicleDutyCovered.StartTime)
                {
                    if (workBlock.VehicleDuties.Count == 0)
                    {
                        workBlock.EndTime = workBlockFullyVehicleDutyCovered.StartTime;
                        continue;
                    }

                    var breakWorkBlockBefore = workBlockAction.JoinWorkBlockWithBreakExistingEnd(ref nextWorkBlockId,
                        workBlockFullyVehicleDutyCovered, workBlock);
                    // The joined block is added through Edit, then taken back as the duty's last
                    // block to link it to the named vehicle duty, when there is one.
                    workBlockAction.Edit(breakWorkBlockBefore, driverDuty);
                    var breakWorkBlockAdded = driverDuty.GetLastWorkBlock();
                    if (vehicleDutyFullyCovered != null)
                        vehicleDutyFullyCovered.AddWorkBlock(breakWorkBlockAdded);
                }
                else if (workBlock.StartTime < workBlockFullyVehicleDutyCoveredForIter.EndTime
                         && workBlock.EndTime > workBlockFullyVehicleDutyCoveredForIter.EndTime)
                {
                    if (workBlock.VehicleDuties.Count == 0)
                    {
                        workBlock.StartTime = workBlockFullyVehicleDutyCoveredForIter.EndTime;
                        continue;
                    }

                    var breakWorkBlockAfter = workBlockAction.JoinWorkBlockWithBreakExistingStart(ref nextWorkBlockId,
                        workBlockFullyVehicleDutyCovered, workBlock);
                    workBlockAction.Edit(breakWorkBlockAfter, driverDuty);
                    var breakWorkBlockAdded = driverDuty.GetLastWorkBlock();
                    foreach (var wbvehicleDuty in breakWorkBlockAfter.VehicleDuties)
                    {
                        // The schedule's vehicle duties are scanned only to confirm that one with
                        // this id exists. The block is added to the vehicle duty object taken from
                        // breakWorkBlockAfter.
                        foreach (var varVehicleDuty in _glDocument.Schedule.VehicleDuties)
                        {
                            if (varVehicleDuty.Id == wbvehicleDuty.Id)
                            {
                                wbvehicleDuty.AddWorkBlock(breakWorkBlockAdded);
                                break;
                            }
                        }
                    }
                }
                else if (workBlock.StartTime >= workBlockFullyVehicleDutyCovered.StartTime
                         && workBlock.EndTime <= workBlockFullyVehicleDutyCovered.EndTime)
                {
                    if (workBlock.VehicleDuties.Count == 0)
                    {
                        driverDuty.RemoveWorkBlock(workBlock);
                    }
                    else
                    {
                        var breakWorkBlockMiddle = workBlockAction.JoinWorkBlockWithBreakStartAndEnd(ref nextWorkBlockId,
                            workBlockFullyVehicleDutyCovered, workBlock);

                        // The inner shared block keeps the trip, and the middle piece is edited
                        // into the duty after it.
                        workBlock.AddTrip(tripToAdd);
                       
                        workBlockAction.Edit(breakWorkBlockMiddle, driverDuty);
                        if (vehicleDutyFullyCovered != null)
                        {
                            vehicleDutyFullyCovered.AddWorkBlock(workBlock);
                            var breakWorkBlockAfter = driverDuty.GetLastWorkBlock();
                            vehicleDutyFullyCovered.AddWorkBlock(breakWorkBlockAfter);
                        }

                        workBlockFullyVehicleDutyCoveredForIter = breakWorkBlockMiddle;
                    }
                }

            }
            driverDuty.AddWorkBlock(workBlockFullyVehicleDutyCovered);
        }

        /// <summary>
        /// Turns a clone into real vehicle-duty blocks. The first vehicle duty gets the clone
        /// through Edit, and its new last block becomes the result, which is linked to every driver
        /// duty of the clone and added to the remaining vehicle duties. Returns null for a null
        /// clone, a clone of 60 or less (400–460 gives null, 400–490 is processed), or one with no
        /// vehicle duties.
        /// </summary>
        WorkBlock EditClonedWorkBlock(WorkBlockAction workBlockAction, WorkBlock clonedWorkBlock)
        {
            if (clonedWorkBlock != null && clonedWorkBlock.EndTime.Value - clonedWorkBlock.StartTime.Value > 60)
            {
                WorkBlock lastVDWorkBlock = null;
                // for each vehicle duty in the cloned workblock, the first is the primary - which is edited first
                // the others are "added", since its already edited
                foreach (var vehiculeDuty in clonedWorkBlock.VehicleDuties)
                {
                    if (lastVDWorkBlock == null)
                    {
                        workBlockAction.Edit(clonedWorkBlock, vehiculeDuty);
                        lastVDWorkBlock = vehiculeDuty.GetLastWorkBlock();
                        foreach (var driverDuty in clonedWorkBlock.DriverDuties)
                        {
                            driverDuty.AddWorkBlock(lastVDWorkBlock);
                        }
                    }
                    else
                    {
                        vehiculeDuty.AddWorkBlock(lastVDWorkBlock);
                    }
                }

                return lastVDWorkBlock;
            }

            return null;
        }

        /// <summary>
        /// Removes a trip and refits the block's boundary when that trip was first or last: the
        /// start follows the new first trip, the end the new last one. Example with trips A, B, C:
        /// removing A takes the start from B, removing C takes the end from B, removing B changes
        /// no boundary. The block needs at least two trips, or First() would find none;
        /// RemoveFromWorkBlock ensures this.
        /// </summary>
        bool AdjustWorkBlock(Trip trip, WorkBlock workBlock)
        {
            bool result = true;

            int tripPosition = 0;
            int lastPosition = workBlock.OrderedTrips.Count -1;
            // find the position of this trip
            var enumerator = workBlock.OrderedTrips.GetEnumerator();
            // The position is found before removal. A trip that is not present leaves tripPosition
            // equal to the count, so neither boundary is changed.
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Id == trip.Id)
                {
                    break;
                }
                tripPosition++;
            }

            result &= workBlock.RemoveTrip(trip);

            // adjust start or end time of work block, start node or end node
            if (tripPosition == 0)
            {
                // first trip
                var firstTrip = workBlock.OrderedTrips.First();
                workBlock.StartTime = firstTrip.StartTimeInt;
                workBlock.StartNode = firstTrip.StartNode;
            }
            else if (tripPosition == lastPosition)
            {
                // last trip
                var lastTrip = workBlock.OrderedTrips.Last();
                workBlock.EndTime = lastTrip.EndTimeInt;
                workBlock.EndNode = lastTrip.EndNode;
            }

            return result;
        }

        /// <summary>
        /// Removes a trip from one block. When driver-duty auto-adjusting is on, or vehicle-duty
        /// auto-adjusting is on and the block has vehicle duties, a block with one trip or none is
        /// dropped from every duty and reported for removal, while a larger block is refitted.
        /// Otherwise the trip is just taken out and the block's times stay as they are.
        /// </summary>
        bool RemoveFromWorkBlock(Trip trip, WorkBlock workBlock, bool isToAutoAdjustDriverDuties, bool isToAutoAdjustVehicleDuties, 
            ref List<WorkBlock> workBlocksToUpdate, ref List<WorkBlock> workBlocksToRemove, ref List<int> driverDutiesIds,
            ref List<int> vehicleDutiesIds)
        {
            bool result = true;
            if (isToAutoAdjustDriverDuties || (isToAutoAdjustVehicleDuties && workBlock.VehicleDuties.Count > 0))
            {
                if (workBlock.Trips.Count <= 1)
                {
                    foreach (DriverDuty driverDutyV in workBlock.DriverDuties)
                    {
                        result &= driverDutyV.RemoveWorkBlock(workBlock);
                        // Duty ids are recorded once each, even though several blocks may report
                        // the same duty.
                        if (!driverDutiesIds.Contains(driverDutyV.Id))
                            driverDutiesIds.Add(driverDutyV.Id);
                    }

                    VehicleDutyAction vda = new VehicleDutyAction(_glDocument);
                    foreach (VehicleDuty vehicleDuty in workBlock.VehicleDuties)
                    {
                        result &= vda.RemoveTrip(vehicleDuty, trip, isToAutoAdjustDriverDuties,
                            isToAutoAdjustVehicleDuties, ref workBlocksToUpdate, ref workBlocksToRemove,
                            ref driverDutiesIds, ref vehicleDutiesIds);
                        // The block is removed from the vehicle duty only if it is still there
                        // after VehicleDutyAction.RemoveTrip.
                        if (vehicleDuty.WorkBlocks.Contains(workBlock))
                        {
                            result &= vehicleDuty.RemoveWorkBlock(workBlock);
                        }
                        if (!vehicleDutiesIds.Contains(vehicleDuty.Id))
                            vehicleDutiesIds.Add(vehicleDuty.Id);
                    }

                    workBlocksToRemove.Add(workBlock);
                }
                else
                {
                    result &= AdjustWorkBlock(trip, workBlock);
                    workBlocksToUpdate.Add(workBlock);
                }
            }
            else
            {
                // Without auto-adjusting, the block keeps its start and end times and is only
                // reported for update.
                result &= workBlock.RemoveTrip(trip);
                workBlocksToUpdate.Add(workBlock);
            }
            return result;
        }
    }
}
