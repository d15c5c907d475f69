/*
 * Keeps the vehicle duties of the schedule held in the shared _glDocument up to date: it edits,
 * copies and deletes them, and reshapes their work blocks when trips are added, removed or broken
 * apart. AddTrip asks VehicleDutyRulesEngine which operation applies and then runs one case of a
 * switch. The cases call the private helpers to split, trim, create, merge or drop work blocks. A
 * temporary work block id counter is passed by ref through those helpers, so each block created in
 * one call gets its own id. RemoveTrip does the reverse: it shrinks or drops blocks and, when the
 * caller supplies lists, records the blocks and duty ids it touched. Members that do not read
 * _glDocument, such as Equal, DutyCopy, WorkBlockCopy and IsUsed, also work on an instance built
 * with the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.Domain.Network;
using Dradetro.GraphicElements.Controls;
using LanvoLor.BusinessLogic.Rules;
using LanvoLor.BusinessLogic.Validation;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.BusinessLogic.Schedule
{
    #region VehicleDutyAction

    /// <summary>
    /// Class that makes operations associated with vehicle duties.  
    /// </summary>
    public class VehicleDutyAction : IAction<Domain.Schedule.VehicleDuty>
    {
        #region constructors

        /// <summary>
        /// Passes the document to the base class, which exposes it as _glDocument. Most methods
        /// here read the schedule, the world's last ids or the temporary id counter from it.
        /// </summary>
        public VehicleDutyAction(GlDocument glDocument)
            : base(glDocument)
        {
        }

        //there are times that we need to any use the action and dont want to change the gldoc
        public VehicleDutyAction()
            : base(null)
        {
        }

        #endregion

        #region IAction methods

        /// <summary>
        /// Method that edits a vehicle duty.
        /// </summary>
        /// <param name="newVehicleDuty">The vehicle duty.</param>
        /// <returns>True if the operation was made with success</returns>
        public override bool Edit(VehicleDuty newVehicleDuty)
        {
            // Captured before the branch but only enumerated in the update branch.
            IEnumerable<VehicleDuty> vehicleDutiesList = _glDocument.Schedule.VehicleDuties;

            // An id above the world's last issued VehicleDuty id marks a duty that the schedule
            // does not hold yet. For example, with a last id of 120, an incoming id of 121 creates
            // a new duty, while 57 updates the existing duty 57.
            if (newVehicleDuty.Id > _glDocument.World.GetLastId("VehicleDuty"))
            {
                // the new vehicle duty is to add by the user

                var vdNew = _glDocument.Schedule.CreateVehicleDuty();
                // Copy writes the name, colour, notes and work blocks onto vdNew but never assigns
                // an id, so the created duty keeps the id that CreateVehicleDuty gave it rather
                // than newVehicleDuty.Id.
                var vehicleDutyAction = new VehicleDutyAction(_glDocument);
                vehicleDutyAction.Copy(newVehicleDuty, vdNew);
            }
            else
            {
                // we have to update the vehicle duty values
                foreach (VehicleDuty vehicleDuty in vehicleDutiesList)
                {
                    // Duties are matched by Id only. If no duty matches, nothing changes and Edit
                    // still reports success.
                    if (vehicleDuty.Id == newVehicleDuty.Id)
                    {
                        Copy(newVehicleDuty, vehicleDuty);
                        // Stops after the first match, so at most one duty is overwritten.
                        break;
                    }
                }
            }

            // Both branches return true; a failure inside Copy or the creation call would surface
            // as an exception, not as false.
            return true;
        }

        /// <summary>
        /// Method that deletes vehicle duties.
        /// </summary>
        /// <param name="vehicleDuties">Vehicle duties to be deleted.</param>
        /// <returns>Null if the delete was made with success</returns>
        public override object Delete(IEnumerable<VehicleDuty> vehicleDuties, object parent)
        {
            // Duties are removed one at a time, in the order given.
            foreach (var vehicleDuty in vehicleDuties)
            {
                if (!_glDocument.Schedule.RemoveVehicleDuty(vehicleDuty))
                {
                    // On the first failed removal the offending duty is returned as the result.
                    // Duties removed before it stay removed, and ConfirmChanges is not reached.
                    return vehicleDuty;
                }
            }

            // The result is three-way: the failing duty, boxed false when ConfirmChanges(true)
            // fails, or null when everything succeeded.
            return !ConfirmChanges(true) ? false : null;
        }

        public override object Delete(IEnumerable<VehicleDuty> vehicleDuties)
        {
            // Forwards with a null parent, so both overloads share the same removal and
            // confirmation path.
            return Delete(vehicleDuties, null);
        }

        /// <summary>
        /// Method that deletes workblocks.
        /// </summary>
        /// <param name="parentVehicleDuty">The parent vehicle duty.</param>
        /// <returns>True if the operation was made with success</returns>
        public bool DeleteWorkBlocks(VehicleDuty parentVehicleDuty)
        {
            // The block list is fetched by its property name rather than through the typed
            // WorkBlocks property.
            var workblocks = parentVehicleDuty.GetList("WorkBlocks");

            // Empties the list by repeatedly removing the head until Count reaches zero. An
            // already empty list returns true at once.
            while (workblocks.Count> 0)
            {
                workblocks.RemoveAt(0);
            }

            return true;
        }

        /// <summary>
        /// Method that checks if two vehicle duties are equal.
        /// </summary>
        /// <param name="vehicleDuty1">Vehicle duty 1</param>
        /// <param name="vehicleDuty2">vehicle duty 2</param>
        /// <returns>True if they are equal</returns>
        public override bool Equal(VehicleDuty vehicleDuty1, Domain.Schedule.VehicleDuty vehicleDuty2)
        {
            // Name, Color and Notes are compared with ==. WorkBlocks is also compared with ==,
            // which for a reference type means the same collection instance unless that type
            // overloads the operator.
            return vehicleDuty1.Id == vehicleDuty2.Id && 
                   vehicleDuty1.Name == vehicleDuty2.Name && 
                   vehicleDuty1.Color == vehicleDuty2.Color && 
                   vehicleDuty1.Notes == vehicleDuty2.Notes &&
                   vehicleDuty1.WorkBlocks == vehicleDuty2.WorkBlocks;
        }

        /// <summary>
        /// Method that makes a copy of a vehicle duty.
        /// </summary>
        /// <param name="vehicleDuty">The vehicle duty to be copied</param>
        /// <returns>The copy</returns>
        public override Domain.Schedule.VehicleDuty Copy(Domain.Schedule.VehicleDuty vehicleDuty)
        {
            // The copy keeps the source Id and is flagged IsCopy, so it shares identity with the
            // original while being a separate object.
            Domain.Schedule.VehicleDuty vehicleDutyCopy = new Domain.Schedule.VehicleDuty(vehicleDuty.Id)
            {
                Color = vehicleDuty.Color,
                Name = vehicleDuty.Name,
                Notes = vehicleDuty.Notes,
                IsCopy = true
            };

            // One WorkBlockAction serves the whole loop. Each block is duplicated through
            // VehicleDutyCopy rather than shared, so changing the copy's blocks leaves the
            // original's blocks untouched.
            WorkBlockAction workBlockAction = new WorkBlockAction(_glDocument);
            foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
            {
                vehicleDutyCopy.AddWorkBlock(workBlockAction.VehicleDutyCopy(workBlock));
            }

            return vehicleDutyCopy;
        }

        /// <summary>
        /// Header-only copy: same Id, colour, name and notes, but no work blocks, and IsCopy is
        /// left at its default.
        /// </summary>
        public VehicleDuty DutyCopy(VehicleDuty vehicleDuty)
        {
            Domain.Schedule.VehicleDuty vehicleDutyCopy = new VehicleDuty(vehicleDuty.Id)
            {
                Color = vehicleDuty.Color,
                Name = vehicleDuty.Name,
                Notes = vehicleDuty.Notes
            };

            return vehicleDutyCopy;
        }


        /// <summary>
        /// Builds the same header-only copy as DutyCopy, with no work blocks attached.
        /// </summary>
        public Domain.Schedule.VehicleDuty WorkBlockCopy(Domain.Schedule.VehicleDuty vehicleDuty)
        {
            Domain.Schedule.VehicleDuty vehicleDutyCopy = new Domain.Schedule.VehicleDuty(vehicleDuty.Id)
            {
                Color = vehicleDuty.Color,
                Name = vehicleDuty.Name,
                Notes = vehicleDuty.Notes
            };
            return vehicleDutyCopy;
        }


        /// <summary>
        /// Method that makes a copy of a vehicle duty to update.
        /// </summary>
        /// <param name="vehicleDutyOriginal">The vehicle duty</param>
        /// <param name="vehicleDutyToUpdate">The vehicle duty to update</param>
        public override void Copy(VehicleDuty vehicleDutyOriginal, Domain.Schedule.VehicleDuty vehicleDutyToUpdate)
        {
            // Only the descriptive fields are overwritten. The target keeps its own Id.
            vehicleDutyToUpdate.Name = vehicleDutyOriginal.Name;
            vehicleDutyToUpdate.Color = vehicleDutyOriginal.Color;
            vehicleDutyToUpdate.Notes = vehicleDutyOriginal.Notes;
            
            // Cleared before rebuilding, so afterwards the target holds exactly the blocks listed
            // by the source and none of its earlier ones.
            vehicleDutyToUpdate.ClearWorkBlocks();

            WorkBlockAction workBlockAction = new WorkBlockAction(_glDocument);
            
            foreach (var workBlock in vehicleDutyOriginal.WorkBlocks)
            {
                // Despite its name, isNew becomes true when the schedule already holds a block
                // with this Id. False means the block is not yet in the schedule.
                bool isNew = false;
                foreach (WorkBlock scheduleworkBlock in _glDocument.Schedule.WorkBlocks)
                {
                    if (scheduleworkBlock.Id == workBlock.Id)
                    {
                        isNew = true;
                        break;
                    }
                }

                if (!isNew)
                {
                    // A block unknown to the schedule is handed to WorkBlockAction.Edit together
                    // with the target duty, which is left to create and attach it.
                    workBlockAction.Edit(workBlock, vehicleDutyToUpdate);
                }
                else
                {
                    // The schedule's own instance is looked up by key, so the duty ends up
                    // referencing that object rather than the incoming one.
                    var existingWorkBlockToUpdate = _glDocument.Schedule.GetWorkBlock(workBlock.GetKey());
                    // A distinct object with a matching id (for example one produced by the
                    // single-argument Copy) has its values pushed onto the schedule's instance
                    // before that instance is attached.
                    if (!ReferenceEquals(workBlock, existingWorkBlockToUpdate))
                    {
                        workBlockAction.Copy(workBlock, existingWorkBlockToUpdate);
                        vehicleDutyToUpdate.AddWorkBlock(existingWorkBlockToUpdate);
                    }
                    else
                    {
                        // The same instance is attached only once. This matters if the source
                        // lists the same block twice.
                        if (!vehicleDutyToUpdate.WorkBlocks.Any(workBlock1 => ReferenceEquals(workBlock1, existingWorkBlockToUpdate)))
                        {
                            vehicleDutyToUpdate.AddWorkBlock(existingWorkBlockToUpdate);     
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method that checks if a vehicle duty is used.
        /// </summary>
        /// <param name="vehicleDuty">The vehicle duty</param>
        /// <returns>True if is used</returns>
        public override bool IsUsed(VehicleDuty vehicleDuty)
        {
            // Always reports the duty as unused, whatever its content.
            return false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Method that deletes workblocks without trips.
        /// </summary>
        /// <param name="startTime">The start time of the timeframe boudary</param>
        /// <param name="endTime">The end time of the timeframe boudary</param>
        /// <returns>The workblocks that were removed</returns>
        private IEnumerable<SelectedWorkBlock> DeleteEmptyWorkBlocks(VehicleDuty vehicleDuty, int startTime, int endTime)
        {
            // Matching blocks are gathered first and removed in a second loop, so the collection
            // being enumerated does not change during the scan.
            List<WorkBlock> emptyWorkBlocksToDelete = new List<WorkBlock>();
            List<SelectedWorkBlock> workBlocksToRemove = new List<SelectedWorkBlock>();

            foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
            {
                // The first clause is a strict overlap test; the other three only add zero-length
                // blocks at a boundary. With a window of 100–200, a block 50–120 matches and a
                // block 200–300 does not. A block 100–100 is caught only by the third clause, and
                // a block 200–200 only by the fourth. Null times compare as false.
                if ((workBlock.EndTime > startTime && workBlock.StartTime < endTime) || 
                    (workBlock.StartTime == startTime && workBlock.EndTime == endTime) ||
                    (workBlock.StartTime == startTime && workBlock.EndTime < endTime) ||
                    (workBlock.EndTime == endTime && workBlock.StartTime > startTime)) 
                {
                    // Only blocks without trips are deleted; occupied blocks in the window are
                    // kept.
                    if (workBlock.Trips.Count == 0)
                    {
                        emptyWorkBlocksToDelete.Add(workBlock);
                    }
                }
            }

            foreach (WorkBlock workBlock in emptyWorkBlocksToDelete)
            {
                // Builds a record for the caller: the duty and block ids, whether driver duties
                // still reference the block, and their ids. Select is deferred, so OtherDutiesIds
                // reflects DriverDuties at the time it is enumerated, not at the time it is
                // recorded.
                workBlocksToRemove.Add(new SelectedWorkBlock()
                {
                    DutyId = vehicleDuty.Id,
                    WorkBlockId = workBlock.Id,
                    IsInOtherDuty = workBlock.DriverDuties.Count > 0,
                    OtherDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id)
                });
                // Detaches the block from this vehicle duty only; its driver duty links are left
                // as they are.
                vehicleDuty.RemoveWorkBlock(workBlock);
            }

            return workBlocksToRemove;
        }

        /// <summary>
        /// Method to add a trip to the vehicle duty.
        /// </summary>
        /// <param name="vehicleDuty">The existing vehicle duty.</param>
        /// <param name="tripToAdd">The trip to add to the vehicle duty.</param>
        /// <returns>The workblock that received the trip, or null.</returns>
        public WorkBlock AddTrip(VehicleDuty vehicleDuty, Trip tripToAdd)
        {
            // Convenience overload whose list of removed blocks is simply discarded after the
            // call.
            List<SelectedWorkBlock> workBlocksToRemove = new List<SelectedWorkBlock>();
            
            return AddTrip(vehicleDuty, tripToAdd, ref workBlocksToRemove);
        }

        /// <summary>
        /// Method to add a trip to the vehicle duty.
        /// </summary>
        /// <param name="vehicleDuty">The existing vehicle duty.</param>
        /// <param name="tripToAdd">The trip to add to the vehicle duty.</param>
        /// <param name="workBlocksToRemove">The workblocks removed by the operation.</param>
        /// <returns>The workblock that received the trip, or null.</returns>
        public WorkBlock AddTrip(VehicleDuty vehicleDuty, Trip tripToAdd, ref List<SelectedWorkBlock> workBlocksToRemove)
        {
            // can not draw trips with size less or equal to 0 !!!!
            if ((tripToAdd.EndTimeInt - tripToAdd.StartTimeInt) <= 0)
            {
                // A trip of zero or negative length is rejected before any lookup. For example, a
                // trip from 3600 to 3600 returns null and changes nothing.
                return null;
            }

            // declarations
            Trip previousTrip;
            // The rules engine fills previousTrip and nextTrip alongside the operation. Only the
            // neighbour-based cases read them.
            Trip nextTrip;

            // retrieve the operation to do with the trip to add
            var operation = VehicleDutyRulesEngine.GetOperation(vehicleDuty, tripToAdd, out previousTrip, out nextTrip);

            // declarations
            WorkBlockAction wba = new WorkBlockAction(_glDocument);
            // Fetched once per call and passed by ref into the helpers, which advance it each time
            // they create a block. Consecutive creations within one AddTrip therefore get distinct
            // temporary ids.
            int newStartId = _glDocument.GetTemporaryNextNewId("WorkBlock");
            switch (operation)
            {
                // Normal case: the trip goes into an existing block that covers it, or into a new
                // block.
                case AddTripOperations.Normal:
                {
                    // find the workblock that intersects or wraps the trip to add
                    WorkBlock chosenWorkBlockToAdd = null;
                    // Holds the largest overlap seen so far; the block with the most shared time
                    // becomes the one returned.
                    int currentIntersectedDuration = 0;

                    var workBlocks = new List<WorkBlock>();
                    foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
                    {
                        // Each block of the duty is classified against the trip. Only Perfectly,
                        // Wraps and No are expected here.
                        Covers covers = workBlock.CoversTrip(tripToAdd);

                        switch (covers)
                        {
                            // workblock covers the trip to add perfectly 
                            // then just break the cicle by returning the workblock
                            case Covers.Perfectly:
                                // An exact fit ends the search at once. Wrapping blocks already
                                // collected are left without the trip.
                                workBlock.AddTrip(tripToAdd);
                                return workBlock;
                            // workblock wraps the trip 
                            // and we have to input the trip after
                            // we have to find the workblock that has most time wrapped with the trip to add
                            case Covers.Wraps:
                                // Every wrapping block is remembered so it can receive the trip,
                                // but only a strictly larger overlap changes the choice. With two
                                // overlaps of 300 each, the first block seen wins.
                                workBlocks.Add(workBlock);
                                var intersectionTime = workBlock.GetTimeIntersected(tripToAdd);
                                if (intersectionTime > currentIntersectedDuration)
                                {
                                    chosenWorkBlockToAdd = workBlock;
                                    currentIntersectedDuration = intersectionTime;
                                }
                                break;
                            // workblock is not intersected by the trip
                            // just continue the cycle
                            case Covers.No:
                                break;
                            default:
                                // Any other coverage value reaching this case aborts the whole
                                // operation.
                                throw new ArgumentOutOfRangeException();
                        }
                    }


                    // Null here means no wrapping block shared a positive amount of time with the
                    // trip.
                    if(chosenWorkBlockToAdd == null)
                    {
                        // the trip is totaly outside this vehicleduty
                        // so make a new workblock
                        WorkBlock wkCreated = _glDocument.Schedule.CreateWorkBlock();
                        // The schedule allocates the block and the duty shapes it around the trip;
                        // that new block is returned.
                        vehicleDuty.CreateWorkBlock(tripToAdd, wkCreated);
                        return wkCreated;
                    }
                    else
                    {
                        // add the trip to all workblocks that intersects with the new trip
                        foreach(var workBlock in workBlocks)
                        {
                            // The trip goes into every wrapping block, not only the chosen one,
                            // and each block then drops trips it no longer shows.
                            workBlock.AddTrip(tripToAdd);
                            workBlock.RemoveTripsNotVisible();
                        }
                    }

                    // A block not bound to any driver duty may be stretched to the trip, with
                    // neighbours trimmed or removed. A driver-bound block keeps its bounds, and
                    // CoverTrip fills the uncovered parts of the trip with new blocks instead.
                    if (chosenWorkBlockToAdd.DriverDuties.Count == 0)
                    {
                        chosenWorkBlockToAdd.AdjustWorkBlock(tripToAdd);
                        
                        // check all the workblocks if they are stil covered (maybe whole workblocks are not covered anymore)
                        // if so then remove them
                        RemoveOrAdjustOverlappingWorkBlocksAndTrips(vehicleDuty, tripToAdd);
                    }
                    else
                    {
                        CoverTrip(tripToAdd, vehicleDuty.WorkBlocks, vehicleDuty);
                    }

                    // The chosen block is returned even when the trip was also added to other
                    // blocks.
                    return chosenWorkBlockToAdd;
                }
                    
                // * operation
                case AddTripOperations.RightBreakToNext:
                {
                    List<WorkBlock> localWorkBlocks;
                    // If existing blocks already cover the trip, it is only added to them. The
                    // case then breaks and the method returns null, even though the trip was
                    // added.
                    if (WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, vehicleDuty.OrderedWorkBlocks, out localWorkBlocks))
                    {
                        foreach (var workBlock in localWorkBlocks)
                        {
                            workBlock.AddTrip(tripToAdd);
                        }
                    }
                    else
                    {
                        // Otherwise empty blocks in the trip window are dropped first and reported
                        // to the caller, then the trip is joined to the block of the next trip.
                        workBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(vehicleDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                        return vehicleDuty.AddTripToNextWorkBlock(tripToAdd, nextTrip, true);
                    }

                    break;
                }
                // * operation
                case AddTripOperations.RightBreakToPrevious:
                {
                    List<WorkBlock> localWorkBlocks;
                    // Mirror of the previous case: when the trip is not covered, it is joined to
                    // the block holding the previous trip.
                    if (WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, vehicleDuty.OrderedWorkBlocks, out localWorkBlocks))
                    {
                        foreach (var workBlock in localWorkBlocks)
                        {
                            workBlock.AddTrip(tripToAdd);
                        }
                    }
                    else
                    {
                        workBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(vehicleDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                        return vehicleDuty.AddTripToPreviousWorkBlock(tripToAdd, previousTrip, true);
                    }

                    break;
                }
                // * operations
                case AddTripOperations.InBreakToNext:
                {
                    List<WorkBlock> localWorkBlocks;
                    // When the trip already lies inside covering blocks it is added to them;
                    // otherwise it fills the break between the previous and next trip.
                    if (WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, vehicleDuty.OrderedWorkBlocks, out localWorkBlocks))
                    {
                        foreach (var workBlock in localWorkBlocks)
                        {
                            workBlock.AddTrip(tripToAdd);
                        }
                    }
                    else
                    {
                        // The trip is first attached to the previous trip's block, then the block
                        // holding the next trip is looked up.
                        var workBlockToAdd = vehicleDuty.AddTripToPreviousWorkBlock(tripToAdd, previousTrip, true);
                        var nextWorkBlock =  vehicleDuty.GetTripFirstWorkBlock(nextTrip);

                        // When the two neighbours sit in different blocks they are merged into the
                        // previous one. The next block is merged before it is removed from the
                        // duty, and its removal is reported with its driver duty links.
                        if( workBlockToAdd.Id != nextWorkBlock.Id )
                        {
                            vehicleDuty.MergeWorkBlocks(workBlockToAdd, nextWorkBlock);
                            vehicleDuty.RemoveWorkBlock(nextWorkBlock);
                            workBlocksToRemove.Add(new SelectedWorkBlock()
                            {
                                DutyId = vehicleDuty.Id,
                                WorkBlockId = nextWorkBlock.Id,
                                IsInOtherDuty = nextWorkBlock.DriverDuties.Count > 0,
                                OtherDutiesIds = nextWorkBlock.DriverDuties.Select(dd => dd.Id)
                            });
                        }

                        // Runs after the merge, so only blocks left empty in the trip window are
                        // removed.
                        workBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(vehicleDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));
                    }

                    break;
                }
                // * operations
                case AddTripOperations.BreakInBetweenAndParts:
                {
                    List<WorkBlock> localWorkBlocks;
                    // Same covered check as the other break cases.
                    if (WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, vehicleDuty.OrderedWorkBlocks, out localWorkBlocks))
                    {
                        foreach (var workBlock in localWorkBlocks)
                        {
                            workBlock.AddTrip(tripToAdd);
                        }
                    }
                    else
                    {
                        workBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(vehicleDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));

                        // The relief-point check decides the shape: when it passes, a freshly
                        // created schedule block is passed with false; otherwise the trip extends
                        // the previous trip's block, passed with true and no new block.
                        if (DutiesValidationEngine.CheckWorkBlocksTripReliefPoints(vehicleDuty.WorkBlocks, tripToAdd))
                        {
                            // previous operation
                            WorkBlock newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                            return vehicleDuty.AddTripToPreviousWorkBlock(tripToAdd, previousTrip, false, newWorkBlock);
                        }
                        return vehicleDuty.AddTripToPreviousWorkBlock(tripToAdd, previousTrip, true, null);
                    }

                    break;
                }

                case AddTripOperations.BreakInBetweenAndPartsToNext:
                {
                    List<WorkBlock> localWorkBlocks;
                    // Same as the case above, but the trip is joined to the block of the next
                    // trip.
                    if (WorkBlockAction.IsTripCoveredInDutyWorkBlocks(tripToAdd, vehicleDuty.OrderedWorkBlocks, out localWorkBlocks))
                    {
                        foreach (var workBlock in localWorkBlocks)
                        {
                            workBlock.AddTrip(tripToAdd);
                        }
                    }
                    else
                    {
                        workBlocksToRemove.AddRange(DeleteEmptyWorkBlocks(vehicleDuty, tripToAdd.StartTimeInt, tripToAdd.EndTimeInt));

                        // The relief-point check again chooses between a new schedule block with
                        // false and extending the next trip's block with true.
                        if (DutiesValidationEngine.CheckWorkBlocksTripReliefPoints(vehicleDuty.WorkBlocks, tripToAdd))
                        {
                            // next operation
                            WorkBlock newWorkBlock = _glDocument.Schedule.CreateWorkBlock();
                            return vehicleDuty.AddTripToNextWorkBlock(tripToAdd, nextTrip, false, newWorkBlock);
                        }
                        return vehicleDuty.AddTripToNextWorkBlock(tripToAdd, nextTrip, true, null);
                    }

                    break;
                }

                // involves ids from other VehicleDuty
                case AddTripOperations.MoveToDuty:
                {
                    // The trip's current vehicle duty link. Without one there is no duty to move
                    // from, and null is returned.
                    var vehicleDutyWorkBlock = tripToAdd.GetVehicleDuty();
                    if (vehicleDutyWorkBlock == null)
                    {
                        return null;
                    }

                    var dutyToMove = vehicleDutyWorkBlock.VehicleDuty;
                    // Every block of the other duty that contains the trip is also attached to
                    // this duty. Here those blocks are not removed from the other duty.
                    foreach (var workBlock in dutyToMove.WorkBlocks)
                    {
                        if (workBlock.Trips.Contains(tripToAdd))
                        {
                            vehicleDuty.AddWorkBlock(workBlock);
                        }
                    }

                    break;
                }
                // Three operations share the block splitting; only the first two also fill gaps
                // afterwards.
                case AddTripOperations.DriverCoveredBreak:
                case AddTripOperations.DriverCoveredRightBreak:
                case AddTripOperations.SameDriverCoveredAsPrevious:
                    {
                        // The trip window used to find blocks straddling the trip's start or end.
                        int startTime = tripToAdd.StartTimeInt;
                        int endTime = tripToAdd.EndTimeInt;
                        
                        // workblocks that are not broken by the trip to add
                        List<WorkBlock> workBlockWithBreaks = new List<WorkBlock>();

                        // Scans the blocks that already hold the trip, in order, not the blocks of
                        // vehicleDuty.
                        foreach (WorkBlock workBlock in tripToAdd.OrderedWorkBlocks)
                        {
                            // A block with start ≤ trip start < end straddles the trip start and
                            // is split there. With a trip of 3600–5400, a block of 3000–7000 takes
                            // this branch, so a block straddling both ends is split only at the
                            // start.
                            if (workBlock.StartTime <= startTime && workBlock.EndTime > startTime)
                            {
                                // split workblock in half from this trip and the ones after
                                EditClonedWorkBlock(wba, wba.BreakWorkBlockInTripStart(ref newStartId, workBlock, tripToAdd));

                                // add driver duties id's to resulting workblock that is fully covered by the driver
                                if (workBlock.DriverDuties.Count > 0)
                                {
                                    // list of driver duties is the same in the two parts of the invalid workblock (workBlock and newWorkBlock), so just get the first one in the list 
                                    var driverDutyEnumerator = workBlock.DriverDuties.GetEnumerator();
                                    // Count > 0 was just checked, so MoveNext succeeds and Current
                                    // is the first driver duty.
                                    driverDutyEnumerator.MoveNext();
                                    DriverDuty driverDuty = driverDutyEnumerator.Current;
                                    AddResultingDriverDutyWorkBlock(vehicleDuty, tripToAdd, wba, ref newStartId, driverDuty, workBlock);
                                }
                            }
                            else if (workBlock.StartTime < endTime && workBlock.EndTime >= endTime)
                            {
                                // split workblock in half from this trip and the ones after
                                EditClonedWorkBlock(wba, wba.BreakWorkBlockInTripEnd(ref newStartId, workBlock, tripToAdd));

                                // add driver duties id's to resulting workblock that is fully covered by the driver
                                if (workBlock.DriverDuties.Count > 0)
                                {
                                    // list of driver duties is the same in the two parts of the invalid workblock (workBlock and newWorkBlock), so just get the first one in the list 
                                    var driverDutyEnumerator = workBlock.DriverDuties.GetEnumerator();
                                    driverDutyEnumerator.MoveNext();
                                    DriverDuty driverDuty = driverDutyEnumerator.Current;
                                    AddResultingDriverDutyWorkBlock(vehicleDuty, tripToAdd, wba, ref newStartId, driverDuty, workBlock);
                                }
                            }
                            else 
                            {
                                // Blocks that straddle neither edge are kept whole.
                                workBlockWithBreaks.Add(workBlock);
                            }
                        }

                        // add the workblocks that were not broken
                        foreach (WorkBlock workBlock in workBlockWithBreaks)
                        {
                            // The unbroken blocks are attached to the target duty as they are.
                            vehicleDuty.AddWorkBlock(workBlock);
                        }

                        // SameDriverCoveredAsPrevious skips gap filling; the two driver-covered
                        // operations create blocks over any part of the trip not yet covered.
                        if (operation == AddTripOperations.DriverCoveredBreak || operation == AddTripOperations.DriverCoveredRightBreak)
                        {
                            CoverTripGapsWithWorkBlocks(vehicleDuty, tripToAdd, wba, ref newStartId);
                        }
                        
                        break;
                    }

                case AddTripOperations.DriverCoveredParts:
                    {
                        // The trip's driver duty link supplies both the driver duty and its block.
                        // Without it, null is returned.
                        var driverDutyWorkBlock = tripToAdd.GetDriverDuty();
                        if (driverDutyWorkBlock == null)
                        {
                            return null;
                        }

                        // The driver's block is cut at both the trip start and the trip end. Each
                        // resulting piece is filed through EditClonedWorkBlock, which skips pieces
                        // of 60 or fewer.
                        var workBlocksToDelete = wba.BreakWorkBlockToTripStartAndEnd(ref newStartId, driverDutyWorkBlock.WorkBlock, tripToAdd);
                        foreach (var workBlock in workBlocksToDelete)
                        {
                            EditClonedWorkBlock(wba, workBlock);
                        }

                        // The driver's block, now cut to the trip, is then fitted into the vehicle
                        // duty around its neighbours.
                        AddResultingDriverDutyWorkBlock(vehicleDuty, tripToAdd, wba, ref newStartId, driverDutyWorkBlock.DriverDuty, driverDutyWorkBlock.WorkBlock);

                        break;
                    }
                default:
                    // An operation value with no case aborts the call. Case order does not matter
                    // in a C# switch, so CantAdd below is still matched.
                    throw new ArgumentOutOfRangeException();

                case AddTripOperations.CantAdd: return null;
            }

            // Every case that breaks out of the switch ends here, so those paths return null even
            // after changing the duty.
            return null;
        }

        /// <summary>
        /// Creates schedule blocks for the parts of the trip not already covered by the given
        /// blocks, attaches them to the duty and returns only the new blocks.
        /// </summary>
        public List<WorkBlock> CoverTrip(Trip tripToAdd, IEnumerable<WorkBlock> existingVehicleDutyWorkBlocks, VehicleDuty vehicleDuty)
        {
            List<WorkBlock> result = new List<WorkBlock>();
            
            List<WorkBlock> localExistingVehicleDutyWorkBlocks = new List<WorkBlock>();
           
            foreach (WorkBlock workBlock in existingVehicleDutyWorkBlocks)
            {
                // Only blocks that touch the trip in some way take part in the gap sweep.
                if (workBlock.CoversTrip(tripToAdd) != Covers.No)
                {
                    if (workBlock.EndTime < tripToAdd.StartTimeInt &&
                        workBlock.StartTime > tripToAdd.EndTimeInt)
                    {
                        continue;
                    }
                    localExistingVehicleDutyWorkBlocks.Add(workBlock);
                }
            }
            
            if (localExistingVehicleDutyWorkBlocks.Count > 0)
            {
                // cover the gaps between the existing workblocks along the trip to add
                localExistingVehicleDutyWorkBlocks.Sort((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);

                // The sweep starts at the trip's start time and node.
                var currentTime = tripToAdd.StartTimeInt;
                var currentNode = tripToAdd.StartNode;

                foreach (var workblock in localExistingVehicleDutyWorkBlocks)
                {
                    // A gap before the next block becomes a new block running from the current
                    // time and node to that block's start. For a trip of 1000–2000 with blocks at
                    // 1200–1500 and 1700–2200, gaps 1000–1200 and 1500–1700 are created.
                    if (workblock.StartTime.Value > currentTime)
                    {
                        var newWorkBlockToUpdate = _glDocument.Schedule.CreateWorkBlock();
                        newWorkBlockToUpdate.StartTime = currentTime;
                        newWorkBlockToUpdate.StartNode = currentNode;
                        newWorkBlockToUpdate.EndTime = workblock.StartTime;
                        newWorkBlockToUpdate.EndNode = workblock.StartNode;
                        newWorkBlockToUpdate.AddTrip(tripToAdd);
                        vehicleDuty.AddWorkBlock(newWorkBlockToUpdate);
                        result.Add(newWorkBlockToUpdate);
                    }
                    // The sweep resumes at the block's end. In the example, after the last block
                    // it reaches 2200, so no tail block is made.
                    currentTime = workblock.EndTime.Value;
                    currentNode = workblock.EndNode;
                }
                // Covers any remainder between the last block's end and the trip end.
                if (currentTime < tripToAdd.EndTimeInt)
                {
                        var newWorkBlockToUpdate= _glDocument.Schedule.CreateWorkBlock();
                        newWorkBlockToUpdate.StartTime = currentTime;
                        newWorkBlockToUpdate.StartNode = currentNode;
                        newWorkBlockToUpdate.EndTime = tripToAdd.EndTimeInt;
                        newWorkBlockToUpdate.EndNode = tripToAdd.EndNode;
                        newWorkBlockToUpdate.AddTrip(tripToAdd);
                        vehicleDuty.AddWorkBlock(newWorkBlockToUpdate);
                        result.Add(newWorkBlockToUpdate);
                }
            }
            else
            {
                // With no touching block, a single block spanning the whole trip is created.
                var vdworkblock_new = _glDocument.Schedule.CreateWorkBlock();
                vehicleDuty.CreateWorkBlock(tripToAdd, vdworkblock_new);
                result.Add(vdworkblock_new);
            }
            return result;
        }

        /// <summary>
        /// Method to remove a trip.
        /// </summary>
        /// <param name="vehicleDuty">The vehicleDuty</param>
        /// <param name="trip">The trip to remove</param>
        /// <returns>True if the operation was made with success</returns>
        public bool RemoveTrip(VehicleDuty vehicleDuty, Trip trip, bool isToAutoAdjustDriverDuties, bool isToAutoAdjustVehicleDuties)
        {
            // Null lists make the full overload skip all bookkeeping, so the caller learns only
            // success or failure.
            List<WorkBlock> workBlocksToUpdate = null;
            List<WorkBlock> workBlocksToRemove = null;
            List<int> driverDutiesIds = null;
            List<int> vehicleDutiesIds = null;

           
            return RemoveTrip(vehicleDuty, trip, isToAutoAdjustDriverDuties, isToAutoAdjustVehicleDuties, ref workBlocksToUpdate,
                              ref workBlocksToRemove,
                              ref driverDutiesIds, ref vehicleDutiesIds);
        }

        /// <summary>
        /// Method to remove a trip.
        /// </summary>
        /// <param name="vehicleDuty">The vehicleDuty</param>
        /// <param name="trip">The trip to remove</param>
        /// <param name="isToAutoAdjustDriverDuties">True if is to auto adjust driver duties</param>
        /// <param name="isToAutoAdjustVehicleDuties">True if is to auto adjust vehicle duties</param>
        /// <param name="workBlocksToUpdate">Workblocks affected</param>
        /// <param name="workBlocksToRemove">Workblocks removed</param>
        /// <param name="driverDutiesIds">Driver duties affected</param>
        /// <param name="vehicleDutiesIds">Vehicle duties affected</param>
        /// <returns>True if the operation was made with success</returns>
        public bool RemoveTrip(VehicleDuty vehicleDuty, Trip trip, bool isToAutoAdjustDriverDuties, bool isToAutoAdjustVehicleDuties, ref List<WorkBlock> workBlocksToUpdate, ref List<WorkBlock> workBlocksToRemove, ref List<int> driverDutiesIds, ref List<int> vehicleDutiesIds)
        {
            bool result = true;

            // Only this duty's blocks that contain the trip are processed.
            IList<WorkBlock> workBlocks = vehicleDuty.GetWorkBlocks(trip);

            foreach (var workBlock in workBlocks)
            {
                if (isToAutoAdjustVehicleDuties)
                {
                    // In auto-adjust mode, a block holding at most this one trip is removed
                    // outright from the duty and from each of its driver duties, instead of being
                    // shrunk.
                    if (workBlock.Trips.Count <= 1)
                    {
                        // Failures are combined with &=, so one failed removal makes the overall
                        // result false while the remaining blocks are still processed.
                        result &= vehicleDuty.RemoveWorkBlock(workBlock);

                        //register the affected vehicle-duty
                        if (vehicleDutiesIds != null && !vehicleDutiesIds.Contains(vehicleDuty.Id))
                        {
                            vehicleDutiesIds.Add(vehicleDuty.Id);
                        }
                        if (workBlocksToRemove != null && !workBlocksToRemove.Contains(workBlock))
                        {
                            workBlocksToRemove.Add(workBlock);
                        }
                       
                        foreach (DriverDuty driverDuty in workBlock.DriverDuties)
                        {
                            result &= driverDuty.RemoveWorkBlock(workBlock);

                            //register the affected driver-duty
                            if (driverDutiesIds != null && !driverDutiesIds.Contains(driverDuty.Id))
                            {
                                driverDutiesIds.Add(driverDuty.Id);
                            }
                        }
                    }
                    else 
                    {
                        // AdjustWorkBlock ANDs the running result itself, so assigning its return
                        // keeps earlier failures.
                        result = AdjustWorkBlock(trip, workBlock, result);

                        //register the affected workblock
                        if (workBlocksToUpdate != null && !workBlocksToUpdate.Contains(workBlock))
                        {
                            workBlocksToUpdate.Add(workBlock);
                        }
                    }
                }
                else
                {
                    // Without vehicle auto-adjust, the trip is only taken out of the block and the
                    // block's bounds stay as they were.
                    result &= workBlock.RemoveTrip(trip);

                    //register the affected workblock
                    if (workBlocksToUpdate != null && !workBlocksToUpdate.Contains(workBlock))
                    {
                        workBlocksToUpdate.Add(workBlock);
                    }

                    // If driver auto-adjust is on and the block is now empty, it is detached from
                    // every driver and vehicle duty.
                    if (isToAutoAdjustDriverDuties &&  workBlock.Trips.Count == 0)
                    {
                        // ToList takes a snapshot, so the links can be removed while looping over
                        // it.
                        foreach (DriverDuty driverDuty in workBlock.DriverDuties.ToList())
                        {
                            driverDuty.RemoveWorkBlock(workBlock);
                        }
                        foreach (VehicleDuty duty in workBlock.VehicleDuties.ToList())
                        {
                            duty.RemoveWorkBlock(workBlock);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the trip and, when it was the first or last trip, moves that block edge to the
        /// new first or last trip. RemoveTrip calls this only for blocks holding more than one
        /// trip, so First and Last have a trip to return.
        /// </summary>
        private bool AdjustWorkBlock(Trip trip, WorkBlock workBlock, bool result)
        {
            int index = 0;
            // Index of the last trip. If the trip is never found, index ends at Count, which
            // matches neither edge case.
            int numTrips = workBlock.OrderedTrips.Count - 1;
            foreach (Trip workBlockTrip in workBlock.OrderedTrips)
            {
                if (workBlockTrip.Id == trip.Id)
                {
                    break;
                }
                index++;
            }
            result &= workBlock.RemoveTrip(trip);
            // Trips A 1000–1500, B 1600–2000, C 2100–2500: removing A gives index 0, so the start
            // moves to 1600 at B's start node. Removing C gives index 2, which equals numTrips, so
            // the end moves to 2000. Removing B leaves the bounds unchanged.
            if (index == 0)
            {
                Trip firstTrip = workBlock.OrderedTrips.First();
                workBlock.StartTime = firstTrip.StartTimeInt;
                workBlock.StartNode = firstTrip.StartNode;
            }
            else if (index == numTrips)
            {
                Trip lastTrip = workBlock.OrderedTrips.Last();
                workBlock.EndTime = lastTrip.EndTimeInt;
                workBlock.EndNode = lastTrip.EndNode;
            }
            return result;
        }

        /// <summary>
        /// Method that breaks a workblock.
        /// </summary>
        /// <param name="vehicleDuty">The vehicleDuty.</param>
        /// <param name="minDuration">Minimum break duration (if a workblock has a gap above this value then break it)</param>
        public void BreakWorkBlock(VehicleDuty vehicleDuty, int? minDuration, List<int> workBlockIds)
        {
            // Maps each block id to the time after which a relief point may split it, initially
            // the block's start.
            Dictionary<int, int> orderStartTime = new Dictionary<int, int>();
            WorkBlockAction wba = new WorkBlockAction(_glDocument);

            // The count is captured once and raised whenever a split adds a block, so the loop
            // also visits the new pieces.
            var numWblocks = vehicleDuty.WorkBlocks.Count();
            for (int i = 0; i < numWblocks; ++i)
            {
                // Re-listed on every pass so that blocks added by earlier splits can be reached by
                // index.
                var wblock = vehicleDuty.WorkBlocks.ToList()[i];
                var flag = false;

                var id = wblock.Id;
                orderStartTime.Add(id, wblock.StartTime.Value);
                // workBlockIds is shared with the caller. Blocks already listed are skipped, and
                // every newly visited id is appended to it.
                if (workBlockIds.Contains(id)) continue;
                workBlockIds.Add(id);

                foreach (var trip in wblock.Trips)
                {
                    foreach (var trp in trip.PassingTimes)
                    {
                        var timeint = trp.Time;
                        // A break needs a used relief point with a time later than the start plus
                        // minDuration. With a start of 3600 and minDuration 1800, only times after
                        // 5400 qualify. A null minDuration makes the sum null and the comparison
                        // false, so no break happens. BreakWorkBlock is called only when the
                        // earlier tests pass, and a null result means no split.
                        if (trp.IsReliefPoint && trp.IsUsed && timeint.HasValue && timeint > orderStartTime[id] + minDuration &&
                            wba.BreakWorkBlock(vehicleDuty, wblock, timeint.Value, trp.Node) != null)
                        {
                            //break at this node
                            flag = true;
                            // Only one split is made per block visit; the second piece is handled
                            // when the loop reaches it.
                            orderStartTime[id] = timeint.Value;

                            break;
                        }
                    }
                    if (flag) break;
                }
                // Extends the loop bound so the piece created by this split is visited too.
                if (flag) ++numWblocks;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Overload for callers without a driver duty; the resulting covered block is then not
        /// added to any driver duty.
        /// </summary>
        private void AddPartialWorkBlocks(VehicleDuty vehicleDuty, Trip tripToAdd, WorkBlock workBlockPartiallyDriverDutyCovered, WorkBlockAction workBlockAction, ref int nextWorkBlockId)
        {
            AddPartialWorkBlocks(vehicleDuty, tripToAdd, workBlockPartiallyDriverDutyCovered, workBlockAction, ref nextWorkBlockId,
                                 null);
        }

        /// <summary>
        /// Splits a block that the driver covers only partly, fits the covered part into the duty,
        /// then trims other blocks to the trip edges.
        /// </summary>
        private void AddPartialWorkBlocks(VehicleDuty vehicleDuty, Trip tripToAdd, WorkBlock workBlockPartiallyDriverDutyCovered, WorkBlockAction workBlockAction, ref int nextWorkBlockId, DriverDuty driverDutyPartiallyCovered)
        {
            WorkBlock clonedWorkBlock= null;

            //split partially valid workblock
            if (workBlockPartiallyDriverDutyCovered.EndTime < tripToAdd.EndTimeInt)
            {
                // A block ending before the trip end is split at the trip start. Otherwise, a
                // block starting after the trip start is split at the trip end. If neither holds,
                // clonedWorkBlock stays null and the edit below does nothing.
                clonedWorkBlock = workBlockAction.BreakWorkBlockInTripStart(ref nextWorkBlockId, workBlockPartiallyDriverDutyCovered, tripToAdd);
            }
            else if (workBlockPartiallyDriverDutyCovered.StartTime > tripToAdd.StartTimeInt)
            {
                clonedWorkBlock = workBlockAction.BreakWorkBlockInTripEnd(ref nextWorkBlockId, workBlockPartiallyDriverDutyCovered, tripToAdd);
            }

            // if they have duration below 60 seconds don't save them and don't edit them
            EditClonedWorkBlock(workBlockAction, clonedWorkBlock);

            // add driver duties id's to resulting workblock that is fully covered by the driver
            AddResultingDriverDutyWorkBlock(vehicleDuty, tripToAdd, workBlockAction, ref nextWorkBlockId, driverDutyPartiallyCovered, workBlockPartiallyDriverDutyCovered);
            //after the addition of the driver duty workblock make relations for invalid workblock overlaps becomes reversed on these relationships
            foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
            {
                // A block straddling the trip start is cut back to end there. For a trip of
                // 3600–5400, a block of 3000–4000 becomes 3000–3600.
                if (workBlock.EndTime > tripToAdd.StartTimeInt && workBlock.StartTime < tripToAdd.StartTimeInt)
                {
                    workBlock.EndTime = tripToAdd.StartTimeInt;
                    workBlock.EndNode = tripToAdd.StartNode;
                }
                // A block straddling the trip end is made to start there, so 5000–6000 becomes
                // 5400–6000. A block of 3000–6000 was already cut to 3600 by the first test, so it
                // fails this one.
                if (workBlock.StartTime < tripToAdd.EndTimeInt && workBlock.EndTime > tripToAdd.EndTimeInt)
                {
                    workBlock.StartTime = tripToAdd.EndTimeInt;
                    workBlock.StartNode = tripToAdd.EndNode;
                }
            }
        }

        /// <summary>
        /// Method that removes or adjusts overlapping workblocks and trips
        /// </summary>
        /// <param name="vehicleDuty">The vehicleDuty.</param>
        private void RemoveOrAdjustOverlappingWorkBlocksAndTrips(VehicleDuty vehicleDuty, Trip tripToAdd)
        {
            // Blocks to delete are collected during the loop and removed afterwards, so the duty's
            // collection does not change while it is enumerated.
            List<WorkBlock> workBlocksToDelete = new List<WorkBlock>();
            Covers result = default(Covers);
            int overlap;

            foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
            {
                overlap = workBlock.GetTimeIntersected(tripToAdd, out result);
                // Only blocks with a positive overlap and no driver duty are reshaped;
                // driver-bound blocks are left intact.
                if (overlap > 0 && workBlock.DriverDuties.Count == 0)
                {
                    switch (result)
                    {
                        // When the trip ends inside a block, the block now starts where the trip
                        // ends.
                        case Covers.TripEndsInside:
                            {
                                workBlock.StartTime = tripToAdd.EndTimeInt;
                                workBlock.StartNode = tripToAdd.EndNode;
                                break;
                            }
                        // When the trip starts inside a block, the block now ends where the trip
                        // starts.
                        case Covers.TripStartsInside:
                            {
                                workBlock.EndTime = tripToAdd.StartTimeInt;
                                workBlock.EndNode = tripToAdd.StartNode;
                                break;
                            }
                        // Blocks lying wholly under the trip are dropped. Any other coverage value
                        // leaves the block unchanged.
                        case Covers.WorkBlockFullyCovered:
                            {
                                workBlocksToDelete.Add(workBlock);
                                break;
                            }
                    }
                }
            }

            foreach (WorkBlock workBlock in workBlocksToDelete)
            {
                vehicleDuty.RemoveWorkBlock(workBlock);
            }
        }

        /// <summary>
        /// Method that creates workblocks to cover gaps betwen trip to add and the remaining trips of the workblock
        /// </summary>
        /// <param name="vehicleDuty">The vehicle duty.</param>
        /// <param name="tripToAdd">The trip to add.</param>
        private void CoverTripGapsWithWorkBlocks(VehicleDuty vehicleDuty, Trip tripToAdd, WorkBlockAction workBlockAction, ref int nextWorkBlockId)
        {
            // How the duty's existing blocks cover the trip decides which gaps, if any, receive
            // new blocks.
            Covers result = vehicleDuty.TripCovered(tripToAdd);

            switch (result)
            {
                // The enumeration is expected to yield at least one block in time order. The
                // variable named lastTrip actually holds the previous work block. Gaps are filled
                // from the trip start to the first block, between consecutive blocks, and from the
                // last block to the trip end.
                case Covers.Wraps:
                {
                    var wbBeforeAfter = vehicleDuty.GetTripWorkBlocks(tripToAdd);
                    // first create a new workblock to fill gap between start of the trip tripToAdd and the beginning of the workBlock 
                    var eW = wbBeforeAfter.GetEnumerator(); eW.MoveNext();
                    CreateCoverWorkBlock(vehicleDuty, ref nextWorkBlockId, tripToAdd.StartTimeInt, tripToAdd.StartNode, eW.Current.StartTime.Value, eW.Current.StartNode, tripToAdd, workBlockAction);
                    var lastTrip = eW.Current;
                    // then create the remaining intermediate gaps
                    while (eW.MoveNext())
                    {
                        CreateCoverWorkBlock(vehicleDuty, ref nextWorkBlockId, lastTrip.EndTime.Value, lastTrip.EndNode, eW.Current.StartTime.Value, eW.Current.StartNode, tripToAdd, workBlockAction);
                        lastTrip = eW.Current;
                    }
                    // finally create the gap between the trip tripToAdd and the end of the workBlock 
                    CreateCoverWorkBlock(vehicleDuty, ref nextWorkBlockId, lastTrip.EndTime.Value, lastTrip.EndNode, tripToAdd.EndTimeInt, tripToAdd.EndNode, tripToAdd, workBlockAction);
                    break;
                }
                case Covers.No:
                    {
                        // just add this new workblock
                        WorkBlock newWorkBlock = new WorkBlock(nextWorkBlockId++)
                        {
                            StartTime = tripToAdd.StartTimeInt,
                            StartNode = tripToAdd.StartNode,
                            EndTime = tripToAdd.EndTimeInt,
                            EndNode = tripToAdd.EndNode
                        };

                        newWorkBlock.AddTrip(tripToAdd);
                        workBlockAction.Edit(newWorkBlock, vehicleDuty);
                        break;
                    }
                default:
                    // Coverage values other than Wraps, No and Perfectly abort the call.
                    throw new ArgumentOutOfRangeException();
                // A perfectly covered trip needs no extra blocks.
                case Covers.Perfectly:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Times are in seconds, judging by the 60-second threshold comments. The gap is filled
        /// only when it is strictly longer than 60: a gap of 60 is skipped, a gap of 61 is filled.
        /// </summary>
        private void CreateCoverWorkBlock(VehicleDuty vehicleDuty, ref int nextWorkBlockId, int startTime, Node startNode, int endTime, Node endNode, Trip tripToAdd, WorkBlockAction workBlockAction)
        {
            // if they have duration below 60 seconds don't save them
            if (endTime - startTime > 60)
            {
                // The id comes from the shared counter, which is advanced only when a block is
                // actually built.
                WorkBlock newWorkBlock = new WorkBlock(nextWorkBlockId++)
                                             {
                                                 StartTime = startTime,
                                                 StartNode = startNode,
                                                 EndTime = endTime,
                                                 EndNode = endNode
                                             };
                workBlockAction.Edit(newWorkBlock, vehicleDuty);
                // The trip is added to the instance the duty now holds, fetched as its last block,
                // rather than to newWorkBlock. This relies on Edit appending the block last.
                var createdBlock = vehicleDuty.GetLastWorkBlock();
                createdBlock.AddTrip(tripToAdd);
            }
        }

        /// <summary>
        /// Fits a block fully covered by a driver into the vehicle duty. Unbound neighbours are
        /// trimmed or removed; driver-bound ones are joined into new blocks, which are linked to
        /// the right driver duties.
        /// </summary>
        private void AddResultingDriverDutyWorkBlock(VehicleDuty vehicleDuty, Trip tripToAdd, WorkBlockAction workBlockAction, ref int nextWorkBlockId, DriverDuty driverDutyFullyCovered, WorkBlock workBlockFullyDriverDutyCovered)
        {
            // Tracks the current right edge of the covered area. It starts as the covered block
            // itself and moves on when a block inside is broken.
            WorkBlock previousWorkBlock = workBlockFullyDriverDutyCovered;
            foreach (var workBlock in vehicleDuty.WorkBlocks)
            {
                // make relations for natural overlap readjustders on those driver blocks
                if (workBlock.StartTime < workBlockFullyDriverDutyCovered.StartTime && workBlock.EndTime > workBlockFullyDriverDutyCovered.StartTime)
                {
                    // avoid making relations if either of the workblocks (valid and invalid) stay allone in the duty
                    if (workBlock.DriverDuties.Count == 0)
                    {
                        // With no driver duty the neighbour is simply cut to end at the covered
                        // start (3000–4000 in the example); its end node is not changed.
                        workBlock.EndTime = workBlockFullyDriverDutyCovered.StartTime;
                    }
                    else
                    {
                        // A driver-bound neighbour is not trimmed. A joined block is built, filed
                        // into the duty, and the stored instance is given to the covering driver
                        // duty when one was passed.
                        var newWorkBlock = workBlockAction.JoinWorkBlockWithBreakExistingEnd(ref nextWorkBlockId, workBlockFullyDriverDutyCovered, workBlock);
                        workBlockAction.Edit(newWorkBlock, vehicleDuty);
                        var newWorkBlockAdded = vehicleDuty.GetLastWorkBlock();
                        if (driverDutyFullyCovered != null)
                            driverDutyFullyCovered.AddWorkBlock(newWorkBlockAdded);
                    }
                        
                }
                else if (workBlock.StartTime < previousWorkBlock.EndTime && workBlock.EndTime > previousWorkBlock.EndTime)
                {
                    // avoid making relations if either of the workblocks (valid and invalid) stay allone in the duty
                    if (workBlock.DriverDuties.Count == 0)
                    {
                        workBlock.StartTime = previousWorkBlock.EndTime;
                    }
                    else
                    {
                        var newWorkBlock = workBlockAction.JoinWorkBlockWithBreakExistingStart(ref nextWorkBlockId, workBlockFullyDriverDutyCovered, workBlock);

                        workBlockAction.Edit(newWorkBlock, vehicleDuty);
                        var newWorkBlockAdded = vehicleDuty.GetLastWorkBlock();

                        // The joined block is linked to each of its driver duties, but only when
                        // the schedule holds a driver duty with the same id.
                        foreach (var dd in newWorkBlock.DriverDuties)
                        {
                            foreach (var driverDuty in _glDocument.Schedule.DriverDuties)
                            {
                                if (driverDuty.Id == dd.Id)
                                {
                                    dd.AddWorkBlock(newWorkBlockAdded);
                                    break;
                                }
                            }
                        }
                    }
                        
                }
                // workblocks that lie inside the covered workblock are removed or broken around it
                else if (workBlock.StartTime >= workBlockFullyDriverDutyCovered.StartTime && workBlock.EndTime <= workBlockFullyDriverDutyCovered.EndTime)
                {
                    if (workBlock.DriverDuties.Count == 0)
                    {
                        vehicleDuty.RemoveWorkBlock(workBlock);
                    }
                    else
                    {
                        var newWorkBlock = workBlockAction.JoinWorkBlockWithBreakStartAndEnd(ref nextWorkBlockId, workBlockFullyDriverDutyCovered, workBlock);
                        // The inner driver-bound block keeps the trip. Both it and the joined
                        // block go to the covering driver duty when one was passed.
                        workBlock.AddTrip(tripToAdd);
                        workBlockAction.Edit(newWorkBlock, vehicleDuty);

                        if (driverDutyFullyCovered != null)
                        {
                            driverDutyFullyCovered.AddWorkBlock(workBlock);
                            var newWorkBlockAdded = vehicleDuty.GetLastWorkBlock();
                            driverDutyFullyCovered.AddWorkBlock(newWorkBlockAdded);
                        }

                        // invalid workblock is now replaced by the broken workblocks
                        previousWorkBlock = newWorkBlock;
                    }
                }
            }

            // The covered block is attached only after the neighbours have been adjusted.
            vehicleDuty.AddWorkBlock(workBlockFullyDriverDutyCovered);
        }

        /// <summary>
        /// Null pieces are ignored, so callers can pass split results that may not exist.
        /// </summary>
        private void EditClonedWorkBlock(WorkBlockAction workBlockAction, WorkBlock clonedWorkBlock)
        {
            if (clonedWorkBlock != null)
            {
                WorkBlock previousWorkBlock;
                // Pieces of 60 or fewer are discarded. For example, a piece of 3600–3650 (50) is
                // neither saved nor linked. Both times must have values.
                if (clonedWorkBlock.EndTime.Value - clonedWorkBlock.StartTime.Value > 60)
                {
                    previousWorkBlock = null;
                    foreach (var duty in clonedWorkBlock.DriverDuties)
                    {
                        if (previousWorkBlock == null)
                        {
                            // The first driver duty files the piece through Edit. The instance it
                            // then holds is remembered and added to each further driver duty, so
                            // all of them share one object.
                            workBlockAction.Edit(clonedWorkBlock, duty);
                            previousWorkBlock = duty.GetLastWorkBlock();
                        }
                        else
                        {
                            duty.AddWorkBlock(previousWorkBlock);
                        }
                    }
                }
            }
        }
        
        #endregion
    }

    #endregion
}
