/*
 * Edits, copies, splits and joins schedule work blocks held in a GlDocument, and keeps their links
 * to vehicle duties, driver duties and trips in step. Most instance methods reach the schedule or
 * world through the inherited _glDocument. The copy variants differ in what they carry over: plain
 * fields only, fields plus trip copies, or fields plus relinking to the schedule's own duty and
 * trip objects, which are found by key. The split and join methods shorten or extend the blocks
 * passed in and return the extra block they create. They take ids either from a document counter
 * or from a caller-held counter passed by ref. The static checks compare duty keys and time ranges
 * and change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain.Schedule;
using LanvoLor.Domain;
using Dradetro.FieldValues.Changes;
using System.Windows;
using LanvoLor.Domain.Network;
using LanvoLor.BusinessLogic.Validation;

namespace LanvoLor.BusinessLogic.Schedule
{
	/// <summary>
	/// Work block action: besides the overridden edit, delete, compare and copy members, it adds
	/// duty-scoped edits, several partial copies, and split, join and coverage checks.
	/// </summary>
	public class WorkBlockAction : IAction<WorkBlock>
	{
		#region Constructors
		public WorkBlockAction(GlDocument glDocument)
			: base(glDocument) { }
		/// <summary>
		/// Passes null as the document to the base constructor, so members that read _glDocument
		/// need the other constructor. VehicleDutyCopy and DriverDutyCopy build their duty actions
		/// this way.
		/// </summary>
		public WorkBlockAction() : base(null) { }
		#endregion

		#region Methods
		/// <summary>
		/// Writes newWorkBlock's values into the schedule and then confirms the world's changes. If
		/// no stored block matches an existing id, nothing is copied, yet changes are still
		/// confirmed and true is returned. Every path that finishes returns true.
		/// </summary>
		public override bool Edit(WorkBlock newWorkBlock)
		{
            IEnumerable<WorkBlock> workBlocks = _glDocument.Schedule.WorkBlocks;
            // An id above World.GetLastId("WorkBlock") marks a block not yet stored. If that call
            // returns 40, a block with id 41 is created as new, while id 40 overwrites stored
            // block 40.
            if (newWorkBlock.Id > _glDocument.World.GetLastId("WorkBlock"))
			{
                // The fresh block keeps the id CreateWorkBlock gave it, because Copy(original,
                // target) never sets the target's id.
                WorkBlock workBlock = _glDocument.Schedule.CreateWorkBlock();
                // A second action on the same document does the copy, which relinks the fresh
                // block to the schedule's duties and trips found by key.
                WorkBlockAction workBlockAction = new WorkBlockAction(_glDocument);
                workBlockAction.Copy(newWorkBlock, workBlock);
			}
			else
			{
                foreach (WorkBlock workBlock in workBlocks)
				{
					if (workBlock.Id == newWorkBlock.Id)
					{
						Copy(newWorkBlock, workBlock);
						break;
					}
				}
			}
            // Runs whether a block was created, updated or not found.
            _glDocument.World.ConfirmChanges();
			return true;
		}
        /// <summary>
        /// Stores newWorkBlock under a vehicle duty and does not confirm world changes. A block in
        /// the duty with the same id is overwritten through Copy. Otherwise a new schedule block is
        /// created, filled and added to the duty, so its id comes from CreateWorkBlock and not from
        /// newWorkBlock. Returns false only when vehicleDuty is null.
        /// </summary>
        public bool Edit(WorkBlock newWorkBlock, VehicleDuty vehicleDuty)
        {
            if (vehicleDuty != null)
            {
                ICollection<WorkBlock> workBlocks = vehicleDuty.WorkBlocks;
                bool existWorkBlock = false;
                foreach (WorkBlock workBlock in workBlocks)
                {
                    if (workBlock.Id == newWorkBlock.Id)
                    {
                        Copy(newWorkBlock, workBlock);
                        existWorkBlock = true;
                        break;
                    }
                }
                if (!existWorkBlock)
                {
                    WorkBlock workBlock = _glDocument.Schedule.CreateWorkBlock();
                    WorkBlockAction workBlockAction = new WorkBlockAction(_glDocument);
                    workBlockAction.Copy(newWorkBlock, workBlock);
                    vehicleDuty.AddWorkBlock(workBlock);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Driver duty counterpart of the overload above. It returns false only for a null duty;
        /// otherwise it updates the block with the same id, or creates a schedule block and adds it
        /// to the duty.
        /// </summary>
        public bool Edit(WorkBlock newWorkBlock, DriverDuty driverDuty)
        {
            if (driverDuty != null)
            {
                ICollection<WorkBlock> workBlocks = driverDuty.WorkBlocks;
                // This test matches by id, like the search below, so a different instance with the
                // same id updates the existing block.
                if (workBlocks.Any(wb => wb.Id == newWorkBlock.Id))
                {
                    foreach (WorkBlock workBlock in workBlocks)
                    {
                        if (workBlock.Id == newWorkBlock.Id)
                        {
                            Copy(newWorkBlock, workBlock);
                            break;
                        }
                    }
                }
                else
                {
                    WorkBlock workBlock = _glDocument.Schedule.CreateWorkBlock();
                    WorkBlockAction workBlockAction = new WorkBlockAction(_glDocument);
                    workBlockAction.Copy(newWorkBlock, workBlock);
                    driverDuty.AddWorkBlock(workBlock);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// With no parent, neither removal branch applies. The call removes nothing and returns
        /// null, the success value.
        /// </summary>
        public override object Delete(IEnumerable<WorkBlock> workBlocks)
		{
			return Delete(workBlocks, null);
		}
		/// <summary>
		/// Removes each block from the parent duty in turn. Null means every removal succeeded. On
		/// the first failed removal the failing block is returned at once: blocks before it stay
		/// removed and blocks after it are not tried. A parent that is neither a VehicleDuty nor a
		/// DriverDuty leaves every block in place and also returns null.
		/// </summary>
		public override object Delete(IEnumerable<WorkBlock> workBlocks, object parent)
		{
            bool allRemoved = true;
            foreach (WorkBlock workBlock in workBlocks)
			{
				if (parent is VehicleDuty)
				{
					allRemoved &= ((VehicleDuty)parent).RemoveWorkBlock(workBlock);
				}
				else if (parent is DriverDuty)
				{
					allRemoved &= ((DriverDuty)parent).RemoveWorkBlock(workBlock);
				}
                if (!allRemoved)
                    return workBlock;
			}
            if (!allRemoved)
                return allRemoved;
			return null;
		}
		/// <summary>
		/// Removes the duty, matched by id, from the collection that GetCollection("VehicleDuties")
		/// returns for it. Each element is cast to VehicleDuty, so that collection must hold only
		/// vehicle duties. Returning straight after Remove means the loop never advances over the
		/// collection it just changed. Returns false when no element has the duty's id.
		/// </summary>
		public bool DeleteVehicleDuty(VehicleDuty parentVehicleDuty)
		{           
			ICollection<IElement> elements = parentVehicleDuty.GetCollection("VehicleDuties");
			int parentId = parentVehicleDuty.Id;
			foreach (IElement element in elements)
			{
				if (((VehicleDuty)element).Id == parentId)
				{
					elements.Remove(element);
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// Field-by-field comparison of two blocks. Trips are not compared, and the two duty
        /// collections are compared with == rather than item by item.
        /// </summary>
        public override bool Equal(WorkBlock workBlock1, WorkBlock workBlock2)
		{
			if (workBlock1.Id == workBlock2.Id &&
                workBlock1.StartTime == workBlock2.StartTime &&
				workBlock1.StartNode == workBlock2.StartNode &&
                workBlock1.EndTime == workBlock2.EndTime &&
				workBlock1.EndNode == workBlock2.EndNode &&
				workBlock1.Notes == workBlock2.Notes &&
				workBlock1.IsActive == workBlock2.IsActive &&
				workBlock1.IsCrewTravelTime == workBlock2.IsCrewTravelTime &&
				workBlock1.VehicleDuties == workBlock2.VehicleDuties &&
				workBlock1.DriverDuties == workBlock2.DriverDuties)
				return true;
			else
				return false;
		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, no los apuntadores a los planes, los turnos ni los viajes
		/// </summary>
		/// <param name="workBlock">WorkBlock a copiar</param>
		/// <returns>Nuevo Work Block con los valores copiados</returns>
        public override WorkBlock Copy(WorkBlock workBlock)
		{
			// The copy keeps the source id, is flagged IsCopy and gets no duty links.
			WorkBlock newWorkBlock = new WorkBlock(workBlock.Id)
			{
                StartTime = workBlock.StartTime,
                StartNode = workBlock.StartNode,
                EndTime = workBlock.EndTime,
				EndNode = workBlock.EndNode,
				Notes = workBlock.Notes,
				IsActive = workBlock.IsActive,
				IsCrewTravelTime = workBlock.IsCrewTravelTime,
				IsCopy = true
			};
			// Each trip goes through TripAction.Copy and the result is added, so this copy carries
			// trips while its duty collections stay as the constructor leaves them.
			TripAction tripAction = new TripAction(_glDocument);
			foreach (Trip trip in workBlock.Trips)
			{
				newWorkBlock.AddTrip(tripAction.Copy(trip));
			}
			return newWorkBlock;
		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, no los apuntadores a los planes, los turnos ni los viajes
		/// </summary>
		/// <param name="workBlock">WorkBlock a copiar</param>
		/// <returns>Nuevo Work Block con los valores copiados</returns>
		public WorkBlock VehicleDutyCopy(WorkBlock workBlock)
		{
			// Takes fields and trips from DutiesCopy, then adds each driver duty after passing it
			// through DriverDutyAction.DutyCopy. Vehicle duties are not carried over here.
			WorkBlock newWorkBlock = this.DutiesCopy(workBlock);
			// This duty action is built without a document.
			DriverDutyAction driverDutyAction = new DriverDutyAction();
			foreach(DriverDuty driverDuty in workBlock.DriverDuties)
			{
				newWorkBlock.AddDriverDuty(driverDutyAction.DutyCopy(driverDuty));
			}
			return newWorkBlock;
		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, no los apuntadores a los planes, los turnos ni los viajes
		/// </summary>
		/// <param name="workBlock">WorkBlock a copiar</param>
		/// <returns>Nuevo Work Block con los valores copiados</returns>
		public WorkBlock DriverDutyCopy(WorkBlock workBlock)
		{
			// Mirror of VehicleDutyCopy: fields and trips, plus copies of the vehicle duties, and
			// no driver duties.
			WorkBlock newWorkBlock = this.DutiesCopy(workBlock);
			VehicleDutyAction vehicleDutyAction = new VehicleDutyAction();
			foreach(VehicleDuty vehicleDuty in workBlock.VehicleDuties)
			{
				newWorkBlock.AddVehicleDuty(vehicleDutyAction.DutyCopy(vehicleDuty));
			}
			return newWorkBlock;
		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, no los apuntadores a los planes, los turnos
		/// </summary>
		/// <param name="workBlock">WorkBlock a copiar</param>
		/// <returns>Nuevo Work Block con los valores copiados</returns>
		private WorkBlock DutiesCopy(WorkBlock workBlock)
		{
			// Same result as Copy(WorkBlock): fields and the IsCopy flag from CopyWithoutDuties,
			// followed by trip copies made by TripAction.
			WorkBlock newWorkBlock = this.CopyWithoutDuties(workBlock);
			TripAction tripAction = new TripAction(_glDocument);
			foreach (Trip trip in workBlock.Trips)
			{
				newWorkBlock.AddTrip(tripAction.Copy(trip));
			}
			return newWorkBlock;
		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, no los apuntadores a los planes, los turnos
		/// </summary>
		/// <param name="workBlock">WorkBlock a copiar</param>
		/// <returns>Nuevo Work Block con los valores copiados</returns>
		public WorkBlock CopyWithoutDuties(WorkBlock workBlock)
		{
			// Fields only, with the source id and IsCopy set. Neither trips nor duties are added.
			WorkBlock newWorkBlock = new WorkBlock(workBlock.Id)
			{
				StartTime = workBlock.StartTime,
				StartNode = workBlock.StartNode,
				EndTime = workBlock.EndTime,
				EndNode = workBlock.EndNode,
				Notes = workBlock.Notes,
				IsActive = workBlock.IsActive,
				IsCrewTravelTime = workBlock.IsCrewTravelTime,
                IsCopy = true
            };
			return newWorkBlock;
		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, no los apuntadores a los planes, los turnos
		/// </summary>
		/// <param name="workBlockOriginal">WorkBlock a copiar</param>
		/// <param name="workBlockToUpdate">WorkBlock a actualizar</param>
		public void CopyWithoutDuties(WorkBlock workBlockOriginal, WorkBlock workBlockToUpdate)
		{
            // Overwrites the target in place. Its id and IsCopy flag are kept, its duty links are
            // untouched, and its trip list is replaced with the schedule's trips through
            // CopyTrips. JoinWorkBlocks uses this to restore a block from its snapshot.
            workBlockToUpdate.StartTime = workBlockOriginal.StartTime;
            workBlockToUpdate.StartNode = workBlockOriginal.StartNode;
            workBlockToUpdate.EndTime = workBlockOriginal.EndTime;
            workBlockToUpdate.EndNode = workBlockOriginal.EndNode;
			workBlockToUpdate.Notes = workBlockOriginal.Notes;
			workBlockToUpdate.IsCrewTravelTime = workBlockOriginal.IsCrewTravelTime;
			workBlockToUpdate.IsActive = workBlockOriginal.IsActive;
			// Clearing first matters because CopyTrips only adds; without it the target would keep
			// its old trips next to the new ones.
			workBlockToUpdate.ClearTrips();
			CopyTrips(workBlockOriginal, workBlockToUpdate);
		}
        /// <summary>
        /// Copies only the seven plain fields. The target's trips, duties, id and IsCopy stay as
        /// they were.
        /// </summary>
        public void CopyWithoutReferences(WorkBlock workBlockOriginal, WorkBlock workBlockToUpdate)
        {
            workBlockToUpdate.StartTime = workBlockOriginal.StartTime;
            workBlockToUpdate.StartNode = workBlockOriginal.StartNode;
            workBlockToUpdate.EndTime = workBlockOriginal.EndTime;
            workBlockToUpdate.EndNode = workBlockOriginal.EndNode;
            workBlockToUpdate.Notes = workBlockOriginal.Notes;
            workBlockToUpdate.IsCrewTravelTime = workBlockOriginal.IsCrewTravelTime;
            workBlockToUpdate.IsActive = workBlockOriginal.IsActive;
           
        }
		/// <summary>
		/// Copia sólo los atributos del workBlock, incluido los apuntadores a los planes, los turnos y los viajes
		/// </summary>
		/// <param name="workBlockOriginal">WorkBlock a copiar</param>
		/// <param name="workBlockToUpdate">WorkBlock a actualizar</param>
		public override void Copy(WorkBlock workBlockOriginal, WorkBlock workBlockToUpdate)
		{
            // Used by Edit to write a block into the schedule. After the plain fields, the
            // target's duty and trip links are rebuilt from the original. Each duty is looked up
            // in the schedule by key, so the target is tied to the schedule's instances even when
            // the original holds other objects with the same keys.
            workBlockToUpdate.StartTime = workBlockOriginal.StartTime;
            workBlockToUpdate.StartNode = workBlockOriginal.StartNode;
            workBlockToUpdate.EndTime = workBlockOriginal.EndTime;
            workBlockToUpdate.EndNode = workBlockOriginal.EndNode;
			workBlockToUpdate.Notes = workBlockOriginal.Notes;
			workBlockToUpdate.IsCrewTravelTime = workBlockOriginal.IsCrewTravelTime;
			workBlockToUpdate.IsActive = workBlockOriginal.IsActive;
			workBlockToUpdate.ClearVehicleDuties();
            // The id is read from the target, which keeps its own id through the whole copy.
            int workBlockId = workBlockToUpdate.Id;
            foreach (VehicleDuty vehicleDuty in workBlockOriginal.VehicleDuties)
			{
                // Before linking, the first block in the original's duty that has the target's id
                // is dropped, so that duty keeps no entry under this id. Breaking right after
                // RemoveWorkBlock stops the loop from going on over the list it just changed.
                foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
                {
                    if (workBlock.Id == workBlockId)
                    { 
                        vehicleDuty.RemoveWorkBlock(workBlock);
                        break;
                    }
                }

                workBlockToUpdate.AddVehicleDuty(_glDocument.Schedule.GetVehicleDuty(vehicleDuty.GetKey()));
			}
			// Driver duties go through the same remove-then-relink steps.
			workBlockToUpdate.ClearDriverDuties();
            foreach (DriverDuty driverDuty in workBlockOriginal.DriverDuties)
			{
                foreach (WorkBlock workBlock in driverDuty.WorkBlocks)
                {
                    if (workBlock.Id == workBlockId)
                    { 
                        driverDuty.RemoveWorkBlock(workBlock);
                        break;
                    }
                }
                
                workBlockToUpdate.AddDriverDuty(_glDocument.Schedule.GetDriverDuty(driverDuty.GetKey()));
			}
			// Trips are replaced last, through CopyTrips, with the schedule's trip objects.
			workBlockToUpdate.ClearTrips();
			CopyTrips(workBlockOriginal, workBlockToUpdate);
		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, incluido los apuntadores a los planes, los turnos y los viajes
		/// </summary>
		/// <param name="workBlockOriginal">WorkBlock a copiar</param>
		/// <param name="workBlockToUpdate">WorkBlock a actualizar</param>
		public void CopyWithoutWorld(WorkBlock workBlockOriginal, WorkBlock workBlockToUpdate)
		{
            // Matches Copy(original, target) for fields and duty links. Trips, however, are copies
            // made by TripAction.Copy and not the schedule's trips found by key, so the original's
            // trips are not relinked. The break methods that take a ref id counter use this for
            // the blocks they create.
            workBlockToUpdate.StartTime = workBlockOriginal.StartTime;
            workBlockToUpdate.StartNode = workBlockOriginal.StartNode;
            workBlockToUpdate.EndTime = workBlockOriginal.EndTime;
            workBlockToUpdate.EndNode = workBlockOriginal.EndNode;
			workBlockToUpdate.Notes = workBlockOriginal.Notes;
			workBlockToUpdate.IsCrewTravelTime = workBlockOriginal.IsCrewTravelTime;
			workBlockToUpdate.IsActive = workBlockOriginal.IsActive;
			workBlockToUpdate.ClearVehicleDuties();
            int workBlockId = workBlockToUpdate.Id;
			foreach (VehicleDuty vehicleDuty in workBlockOriginal.VehicleDuties)
			{
                foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
                {
                    if (workBlock.Id == workBlockId)
                    { 
                        vehicleDuty.RemoveWorkBlock(workBlock);
                        break;
                    }
                }
				workBlockToUpdate.AddVehicleDuty(_glDocument.Schedule.GetVehicleDuty(vehicleDuty.GetKey()));
			}
			workBlockToUpdate.ClearDriverDuties();
            foreach (DriverDuty driverDuty in workBlockOriginal.DriverDuties)
			{
                foreach (WorkBlock workBlock in driverDuty.WorkBlocks)
                {
                    if (workBlock.Id == workBlockId)
                    { 
                        driverDuty.RemoveWorkBlock(workBlock);
                        break;
                    }
                }
                
                workBlockToUpdate.AddDriverDuty(_glDocument.Schedule.GetDriverDuty(driverDuty.GetKey()));
			}
			workBlockToUpdate.ClearTrips();
			TripAction tripAction = new TripAction(_glDocument);
			foreach (Trip trip in workBlockOriginal.Trips)
			{
				Trip newTrip = tripAction.Copy(trip);
				workBlockToUpdate.AddTrip(newTrip);
			}

		}
		/// <summary>
		/// Copia sólo los atributos del workBlock, incluido los apuntadores a los planes, los turnos y pero no los viajes
		/// </summary>
		/// <param name="workBlockOriginal">WorkBlock a copiar</param>
		/// <param name="workBlockToUpdate">WorkBlock a actualizar</param>
		public void CopyWithoutTrips(WorkBlock workBlockOriginal, WorkBlock workBlockToUpdate)
		{
            // Relinks duties the same way as Copy, but leaves the target with no trips at all.
            // BreakWorkBlock uses it so that trips can then be handed out by time.
            workBlockToUpdate.StartTime = workBlockOriginal.StartTime;
            workBlockToUpdate.StartNode = workBlockOriginal.StartNode;
            workBlockToUpdate.EndTime = workBlockOriginal.EndTime;
            workBlockToUpdate.EndNode = workBlockOriginal.EndNode;
			workBlockToUpdate.Notes = workBlockOriginal.Notes;
			workBlockToUpdate.IsCrewTravelTime = workBlockOriginal.IsCrewTravelTime;
			workBlockToUpdate.IsActive = workBlockOriginal.IsActive;
			workBlockToUpdate.ClearVehicleDuties();
            int workBlockId = workBlockToUpdate.Id;
            foreach (VehicleDuty vehicleDuty in workBlockOriginal.VehicleDuties)
			{
                foreach (WorkBlock workBlock in vehicleDuty.WorkBlocks)
                {
                    if (workBlock.Id == workBlockId)
                    { 
                        vehicleDuty.RemoveWorkBlock(workBlock);
                        break;
                    }
                }
                
                workBlockToUpdate.AddVehicleDuty(_glDocument.Schedule.GetVehicleDuty(vehicleDuty.GetKey()));
			}
			workBlockToUpdate.ClearDriverDuties();
            foreach (DriverDuty driverDuty in workBlockOriginal.DriverDuties)
			{
                foreach (WorkBlock workBlock in driverDuty.WorkBlocks)
                {
                    if (workBlock.Id == workBlockId)
                    { 
                        driverDuty.RemoveWorkBlock(workBlock);
                        break;
                    }
                }
                
                workBlockToUpdate.AddDriverDuty(_glDocument.Schedule.GetDriverDuty(driverDuty.GetKey()));
			}
			workBlockToUpdate.ClearTrips();
		}
		/// <summary>
		/// Always reports the block as unused.
		/// </summary>
		public override bool IsUsed(WorkBlock workBlock)
		{
			return false;
		}

		#endregion
        #region Break
        /// <summary>
        /// Splits the block at breakTime and stores the later part in the vehicle duty through
        /// AddWorkBlockFromBreakToVehicleDuty, returning the block as the duty holds it. Returns
        /// null when the split is refused, and in that case nothing has been changed.
        /// </summary>
        public WorkBlock BreakWorkBlock(VehicleDuty vehicleDuty, WorkBlock workBlock, int breakTime, Node breakNode)
        {
            WorkBlock newWorkBlock = this.BreakWorkBlock(workBlock, breakTime, breakNode);
            if (newWorkBlock != null)
            {
                return this.AddWorkBlockFromBreakToVehicleDuty(vehicleDuty, newWorkBlock, workBlock);
            }
            return null;

        }
        /// <summary>
        /// Driver duty counterpart of the overload above.
        /// </summary>
        public WorkBlock BreakWorkBlock(DriverDuty driverDuty, WorkBlock workBlock, int breakTime, Node breakNode)
        {
            WorkBlock newWorkBlock = this.BreakWorkBlock(workBlock, breakTime, breakNode);
            if (newWorkBlock != null)
            {
                return this.AddWorkBlockFromBreakToDriverDuty(driverDuty, newWorkBlock, workBlock);
            }
            return null;
        }
        /// <summary>
        /// Cuts workBlock at breakTime. workBlock keeps the earlier part and is shortened in place,
        /// and a new block with a temporary document id is returned for the later part. Storing the
        /// new block in a duty is left to the overloads above.
        /// </summary>
        public WorkBlock BreakWorkBlock(WorkBlock workBlock, int breakTime, Node breakNode)
        {
            int newEndTime = breakTime;
            // Both parts must be at least 60 long, otherwise null is returned before anything is
            // touched. For a block from 300 to 500, a break at 350 leaves only 50 before it and is
            // refused, while a break at 400 leaves 100 on each side and is accepted.
            if (!((newEndTime - workBlock.StartTime) < 60) && !((workBlock.EndTime - newEndTime) < 60))
            { 
                WorkBlock newWorkBlock;
                newWorkBlock = new WorkBlock(_glDocument.GetTemporaryNextNewId("WorkBlock"));
                // The new block takes the fields and duty links but no trips; trips are handed out
                // below.
                this.CopyWithoutTrips(workBlock, newWorkBlock);
                ICollection<Trip> trips = workBlock.OrderedTrips;
                // Without a given node, the nodes at the cut come from nearby trips. The earlier
                // part ends where its last trip before the break ends, and the later part starts
                // where the chosen trip after the break starts. With no trips, or no qualifying
                // trip on a side, the node on that side keeps its copied value.
                if (breakNode == null)
                { 
                    if (trips.Count == 0)
                    {
                        breakNode = null;
                    }
                    else
                    {
                        // Will hold the latest-ending trip that ends strictly before breakTime.
                        Trip existingLastTrip = null;
                        // Will hold the first trip starting strictly after breakTime. A later trip
                        // replaces it if it also starts after the break but before the current
                        // candidate ends.
                        Trip existingLastTripAtEnd = null;
                        foreach (Trip trip in trips)
                        {
                            if (existingLastTrip == null)
                            {
                                if (trip.EndTimeInt < breakTime)
                                {
                                    existingLastTrip = trip;
                                }
                            }
                            else
                            {
                                if (trip.EndTimeInt > existingLastTrip.EndTimeInt && trip.EndTimeInt < breakTime)
                                {
                                    existingLastTrip = trip;
                                }
                            }
                            if (existingLastTripAtEnd == null)
                            {
                                if (trip.StartTimeInt > breakTime)
                                {
                                    existingLastTripAtEnd = trip;
                                }
                            }
                            else
                            {
                                if (trip.StartTimeInt < existingLastTripAtEnd.EndTimeInt && trip.StartTimeInt > breakTime)
                                {
                                    existingLastTripAtEnd = trip;
                                }
                            }
                        }
                        if (existingLastTripAtEnd != null)
                        {
                            newWorkBlock.StartNode = existingLastTripAtEnd.StartNode;
                        }
                        if (existingLastTrip != null)
                        {
                            workBlock.EndNode = existingLastTrip.EndNode;
                        }
                    }
                }
                else
                {
                    // A given node becomes both the end of the earlier part and the start of the
                    // later one.
                    newWorkBlock.StartNode = breakNode;
                    workBlock.EndNode = breakNode;
                }
                // Times are set after the nodes on both branches, so the two parts meet exactly at
                // breakTime.
                newWorkBlock.StartTime = breakTime;
                workBlock.EndTime = breakTime;
                List<Trip> tripsToDelete = new List<Trip>();
                // Trips ending after the break go to the new block as copies. Those starting at or
                // after the break also leave workBlock, while a trip spanning the break stays in
                // both. With a break at 400, a trip 300-400 stays only in workBlock, 350-450 is in
                // both, and 400-480 moves.
                foreach (Trip trip in trips)
                {
                    if (trip.EndTimeInt > breakTime)
                    {
                        if (trip.StartTimeInt >= breakTime)
                        {
                            TripAction tripAction = new TripAction(_glDocument);
                            Trip tripCopy = tripAction.Copy(trip);
                            newWorkBlock.AddTrip(tripCopy);
                            tripsToDelete.Add(trip);
                        }
                        else
                        {
                            TripAction tripAction = new TripAction(_glDocument);
                            Trip tripCopy = tripAction.Copy(trip);
                            newWorkBlock.AddTrip(tripCopy);
                        }
                    }

                }
                // Removal waits until the loop ends, so trips is not changed while it is
                // enumerated.
                foreach (Trip trip in tripsToDelete)
                {
                    workBlock.RemoveTrip(trip);
                }
                newWorkBlock.RemoveTripsNotVisible();
                return newWorkBlock;
            }
            return null;
        }
        /// <summary>
        /// Cuts workBlock around a trip into three parts. The returned first block runs up to the
        /// trip's start, workBlock itself is narrowed to the trip's span, and the returned last
        /// block runs from the trip's end. For a block 100-500 and a trip 200-300 the result is
        /// 100-200, 200-300 and 300-500. A trip that does not lie inside the block gives an empty
        /// list and takes no ids. A trip starting exactly at the block's start yields a zero-length
        /// first block.
        /// </summary>
        public List<WorkBlock> BreakWorkBlockToTripStartAndEnd(ref int nextWorkBlockId, WorkBlock workBlock, Trip trip)
        {
            List<WorkBlock> workBlocks = new List<WorkBlock>();
            if ( workBlock.StartTime > trip.StartTimeInt ||
                 workBlock.EndTime < trip.EndTimeInt)
                return workBlocks;
            // Two ids are taken and nextWorkBlockId advances by two.
            WorkBlock newWorkBlockFirst = new WorkBlock(nextWorkBlockId++);
            WorkBlock newWorkBlockLast = new WorkBlock(nextWorkBlockId++);
            // Both new parts copy fields, duty links and trips from workBlock before it is
            // narrowed below. The order matters because the narrowing overwrites the times they
            // copy.
            this.CopyWithoutWorld(workBlock, newWorkBlockFirst);
            this.CopyWithoutWorld(workBlock, newWorkBlockLast);
            //Configura el workblock anterior
            newWorkBlockFirst.EndTime = trip.StartTimeInt;
            newWorkBlockFirst.EndNode = trip.StartNode;
            newWorkBlockFirst.RemoveTripsNotVisible();
            //Configura el workblock original
            workBlock.StartTime = trip.StartTimeInt;
            workBlock.StartNode = trip.StartNode;
            workBlock.EndTime = trip.EndTimeInt;
            workBlock.EndNode = trip.EndNode;
            workBlock.RemoveTripsNotVisible();
            //Configura el workblock posterior
            newWorkBlockLast.StartTime = trip.EndTimeInt;
            newWorkBlockLast.StartNode = trip.EndNode;  
            newWorkBlockLast.RemoveTripsNotVisible();

            workBlocks.Add(newWorkBlockFirst);
            workBlocks.Add(newWorkBlockLast);
            return workBlocks;
        }
        /// <summary>
        /// Splits at the trip's start: the returned block keeps the earlier span and workBlock now
        /// starts at the trip. Returns null, with the counter untouched, when the block does not
        /// start before the trip. The trip's end is not checked.
        /// </summary>
        public WorkBlock BreakWorkBlockInTripStart(ref int nextWorkBlockId,  WorkBlock workBlock, Trip trip)
        {
            if (workBlock.StartTime >= trip.StartTimeInt)
                return null;
            WorkBlock newWorkBlockFirst = new WorkBlock(nextWorkBlockId++);
            // Copying before workBlock changes lets the new block keep the original start time and
            // start node.
            this.CopyWithoutWorld(workBlock, newWorkBlockFirst);
            newWorkBlockFirst.EndTime = trip.StartTimeInt;
            newWorkBlockFirst.EndNode = trip.StartNode;
            newWorkBlockFirst.RemoveTripsNotVisible();
            workBlock.StartTime = trip.StartTimeInt;
            workBlock.StartNode = trip.StartNode;
            workBlock.RemoveTripsNotVisible();
            return newWorkBlockFirst;
        }
        /// <summary>
        /// Splits at the trip's end: workBlock now ends at the trip and the returned block holds
        /// the rest. Returns null when the block ends before the trip does. A block ending exactly
        /// at the trip's end still splits, so a block end of 500 and a trip end of 500 give a new
        /// block from 500 to 500.
        /// </summary>
        public WorkBlock BreakWorkBlockInTripEnd(ref int nextWorkBlockId, WorkBlock workBlock, Trip trip)
        {
            if (workBlock.EndTime < trip.EndTimeInt)
                return null;
            WorkBlock newWorkBlock = new WorkBlock(nextWorkBlockId++);
            this.CopyWithoutWorld(workBlock, newWorkBlock);
            newWorkBlock.StartTime = trip.EndTimeInt;
            newWorkBlock.StartNode = trip.EndNode;
            newWorkBlock.RemoveTripsNotVisible();
            workBlock.EndTime = trip.EndTimeInt;
            workBlock.EndNode = trip.EndNode;
            workBlock.RemoveTripsNotVisible();
            return newWorkBlock;
        }
        /// <summary>
        /// Cuts newVehicleDutyWorkBlock around existingVehicleDutyWorkBlock. The new block now ends
        /// where the existing one starts, the returned block starts where the existing one ends,
        /// and the existing block takes on the new block's driver duties for the span in between.
        /// For new 100-500 and existing 200-300 the result is 100-200, 200-300 and a returned
        /// 300-500.
        /// </summary>
        public WorkBlock JoinWorkBlockWithBreakStartAndEnd(ref int nextWorkBlockId, WorkBlock newVehicleDutyWorkBlock, WorkBlock existingVehicleDutyWorkBlock)
        {
            WorkBlock newWorkBlock;
            newWorkBlock = new WorkBlock(nextWorkBlockId++);
            // Copy runs before the new block is shortened, so the returned block keeps its
            // original end time and node.
            this.Copy(newVehicleDutyWorkBlock, newWorkBlock);
            newVehicleDutyWorkBlock.EndTime = existingVehicleDutyWorkBlock.StartTime;
            newVehicleDutyWorkBlock.EndNode = existingVehicleDutyWorkBlock.StartNode;
            newVehicleDutyWorkBlock.RemoveTripsNotVisible();
            newWorkBlock.StartTime = existingVehicleDutyWorkBlock.EndTime;
            newWorkBlock.StartNode = existingVehicleDutyWorkBlock.EndNode;
            newWorkBlock.RemoveTripsNotVisible();
            existingVehicleDutyWorkBlock.AddDriverDuties(newVehicleDutyWorkBlock.DriverDuties);
            return newWorkBlock;
        }
        /// <summary>
        /// The arithmetic fits a new block that starts inside an existing one. The returned block
        /// covers the overlap and holds the existing block's duties plus the new block's driver
        /// duties. The existing block is cut to end where the overlap starts, and the new block is
        /// cut to start where it ends. For existing 100-300 and new 200-400 the result is 100-200,
        /// a returned 200-300 and 300-400.
        /// </summary>
        public WorkBlock JoinWorkBlockWithBreakExistingEnd(ref int nextWorkBlockId, WorkBlock newVehicleDutyWorkBlock, WorkBlock existingVehicleDutyWorkBlock)
        {
            WorkBlock newWorkBlock;
            newWorkBlock = new WorkBlock(nextWorkBlockId++);
            this.Copy(existingVehicleDutyWorkBlock, newWorkBlock);
            newWorkBlock.StartTime = newVehicleDutyWorkBlock.StartTime;
            newWorkBlock.StartNode = newVehicleDutyWorkBlock.StartNode;
            newWorkBlock.RemoveTripsNotVisible();
            newWorkBlock.AddDriverDuties(newVehicleDutyWorkBlock.DriverDuties);
            // These assignments read newWorkBlock after it has been moved, so they must follow the
            // lines above.
            existingVehicleDutyWorkBlock.EndTime = newWorkBlock.StartTime;
            existingVehicleDutyWorkBlock.EndNode = newWorkBlock.StartNode;
            newVehicleDutyWorkBlock.StartTime = newWorkBlock.EndTime;
            newVehicleDutyWorkBlock.StartNode = newWorkBlock.EndNode;
            return newWorkBlock;
        }
        /// <summary>
        /// Mirror case: the new block starts before the existing one and ends inside it. Before any
        /// retiming, CopyTrips passes trips along in order. The existing block receives the new
        /// block's trips, then the new block receives the existing block's trips, then the returned
        /// block receives the new block's. For new 100-300 and existing 200-400 the result is
        /// 100-200, a returned 200-300 and 300-400.
        /// </summary>
        public WorkBlock JoinWorkBlockWithBreakExistingStart(ref int nextWorkBlockId, WorkBlock newVehicleDutyWorkBlock, WorkBlock existingVehicleDutyWorkBlock)
        {
            WorkBlock newWorkBlock;
            newWorkBlock = new WorkBlock(nextWorkBlockId++);
            this.Copy(existingVehicleDutyWorkBlock, newWorkBlock);
            CopyTrips(newVehicleDutyWorkBlock, existingVehicleDutyWorkBlock);
            CopyTrips(existingVehicleDutyWorkBlock, newVehicleDutyWorkBlock);
            CopyTrips(newVehicleDutyWorkBlock, newWorkBlock);
            newWorkBlock.EndTime = newVehicleDutyWorkBlock.EndTime;
            newWorkBlock.EndNode = newVehicleDutyWorkBlock.EndNode;
            newWorkBlock.RemoveTripsNotVisible();
            newWorkBlock.AddDriverDuties(newVehicleDutyWorkBlock.DriverDuties);
            existingVehicleDutyWorkBlock.StartTime = newWorkBlock.EndTime;
            existingVehicleDutyWorkBlock.StartNode = newWorkBlock.EndNode;
            newVehicleDutyWorkBlock.EndTime = newWorkBlock.StartTime;
            newVehicleDutyWorkBlock.EndNode = newWorkBlock.StartNode;
            return newWorkBlock;
        }
        /// <summary>
        /// The shorter JoinWorkBlocks overloads pass null for the missing duty and false for
        /// allowNotAdjacents.
        /// </summary>
        public String JoinWorkBlocks(VehicleDuty vehicleDuty, WorkBlock workBlock1, WorkBlock workBlock2)
        {
            return JoinWorkBlocks(vehicleDuty, workBlock1, workBlock2, false);
        }
        public String JoinWorkBlocks(VehicleDuty vehicleDuty, WorkBlock workBlock1, WorkBlock workBlock2, bool allowNotAdjacents)
        {
            return JoinWorkBlocks(vehicleDuty, null, workBlock1, workBlock2, allowNotAdjacents);
        }
        public String JoinWorkBlocks(DriverDuty driverDuty, WorkBlock workBlock1, WorkBlock workBlock2)
        {
            return JoinWorkBlocks(driverDuty, workBlock1, workBlock2, false);
        }
        public String JoinWorkBlocks(DriverDuty driverDuty, WorkBlock workBlock1, WorkBlock workBlock2, bool allowNotAdjacent)
        {
            return JoinWorkBlocks(null, driverDuty, workBlock1, workBlock2, allowNotAdjacent);

        }
        public String JoinWorkBlocks(VehicleDuty vehicleDuty, DriverDuty driverDuty, WorkBlock workBlock1, WorkBlock workBlock2)
        {
            return JoinWorkBlocks(vehicleDuty, driverDuty, workBlock1, workBlock2, false);
        }
        /// <summary>
        /// Merges two blocks into the earlier one and removes the later one from the duty given.
        /// Returns string.Empty on success. Otherwise it returns the failure from
        /// CheckWorkBlocksDuties, the first validation message, or
        /// "workBlock_CannotDeleteWorkBlock". When both duties are null, the earlier block is still
        /// extended and given the trips, but the later block is not removed.
        /// </summary>
        public String JoinWorkBlocks(VehicleDuty vehicleDuty, DriverDuty driverDuty, WorkBlock workBlock1, WorkBlock workBlock2, bool allowNotAdjacents)
        {
            WorkBlock firstWorkBlock, secondWorkBlock;
            // workBlock1 is taken as first only when it starts strictly earlier and both start
            // times are set; on a tie workBlock2 is first.
            if (workBlock1.StartTime < workBlock2.StartTime && workBlock1.StartTime != null && workBlock2.StartTime != null)
            {
                firstWorkBlock = workBlock1;
                secondWorkBlock = workBlock2;
            }
            else
            {
                secondWorkBlock = workBlock1;
                firstWorkBlock = workBlock2;
            }
            // A snapshot taken before any change, used to roll the first block back if removing
            // the second fails.
            WorkBlock newFirstWorkBlock = Copy(firstWorkBlock);
            string errorMessage = CheckWorkBlocksDuties(firstWorkBlock, secondWorkBlock, allowNotAdjacents);
            if (!string.IsNullOrEmpty(errorMessage))
                return errorMessage;
            List<WorkBlock> oneWorkBlock = new List<WorkBlock>() { firstWorkBlock };
            // Validation treats the merge as adding the second block's trips to the first. The
            // last argument is true only when a vehicle duty was given.
            List<FieldError> validationResults = DutiesValidationEngine.GetTripOperationValidation(oneWorkBlock, secondWorkBlock.Trips, TripsOperations.Add, vehicleDuty != null);

            if (validationResults.Count == 0)
            {
                // Joining 100-200 with 200-350, for example, leaves the first block at 100-350,
                // ending at the second block's end node.
                firstWorkBlock.EndTime = secondWorkBlock.EndTime;
                firstWorkBlock.EndNode = secondWorkBlock.EndNode;
                List<Trip> tripsToAdd = new List<Trip>();
                // Trips already on the first block, matched by key, are skipped. New trips are
                // collected before any are added, so firstWorkBlock.Trips does not change while it
                // is being searched.
                foreach (Trip trip in secondWorkBlock.Trips)
                {
                    string tripKey = trip.GetKey();
                    bool existTrip = false;
                    foreach (Trip trip1 in firstWorkBlock.Trips)
                    {
                        if (trip1.GetKey() == tripKey)
                        {
                            existTrip = true;
                            break;
                        }
                    }
                    if (!existTrip)
                         tripsToAdd.Add(trip);
                }
                foreach (Trip trip in tripsToAdd)
                {
                    firstWorkBlock.AddTrip(trip);
                }
                if (vehicleDuty != null)
                {
                    // The block is fetched from the duty by id and removed there. It is then
                    // unlinked from every driver duty and vehicle duty it still lists, and its
                    // trips are cleared whatever the outcome. The result is chained with &&, so
                    // after the first failure no further removals are attempted.
                    WorkBlock workBlock = vehicleDuty.GetWorkBlock(secondWorkBlock.Id);
                    bool result = vehicleDuty.RemoveWorkBlock(workBlock);
                    RemoveWorkBlockFromVehicleDuty(workBlock, ref result);
                    RemoveWorkBlockFromDriverDuty(workBlock, ref result);
                    workBlock.ClearTrips();
                    if (!result)
                    {
                        // This rollback restores the first block's times, nodes and trips from the
                        // snapshot and leaves its duties as they are. The second block's trips have
                        // already been cleared by this point.
                        this.CopyWithoutDuties(newFirstWorkBlock, firstWorkBlock);
                        return "workBlock_CannotDeleteWorkBlock";
                    }
                }
                else if (driverDuty != null)
                {
                    // Same removal from the driver duty side, with the two helper calls in the
                    // opposite order.
                    WorkBlock workBlock = driverDuty.GetWorkBlock(secondWorkBlock.Id);
                    bool result = driverDuty.RemoveWorkBlock(workBlock);
                    RemoveWorkBlockFromDriverDuty(workBlock, ref result);
                    RemoveWorkBlockFromVehicleDuty(workBlock, ref result);
                    workBlock.ClearTrips();
                    if (!result)
                    {
                        this.CopyWithoutDuties(newFirstWorkBlock, firstWorkBlock); 
                        return "workBlock_CannotDeleteWorkBlock";
                    }
                }
                    
            }
            else
            {
                return validationResults[0].ErrorMessage;
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns null when the two blocks may be joined; otherwise returns the first rule that
        /// fails.
        /// </summary>
        public static string CheckWorkBlocksDuties(WorkBlock firstWorkBlock, WorkBlock secondWorkBlock)
        {
            return CheckWorkBlocksDuties(firstWorkBlock, secondWorkBlock, false);
        }
        /// <summary>
        /// Rules, checked in this order: the first block must end where the second starts unless
        /// allowNotAdjacents is set; neither block may be crew travel time; both must have as many
        /// driver duties and as many vehicle duties; and each duty key of the first must appear
        /// among the second's. A first block ending at 300 and a second starting at 310 fail the
        /// first rule unless non-adjacent blocks are allowed.
        /// </summary>
        public static string CheckWorkBlocksDuties(WorkBlock firstWorkBlock, WorkBlock secondWorkBlock, bool allowNotAdjacents)
        {
            if ((firstWorkBlock.EndTime != secondWorkBlock.StartTime) && !allowNotAdjacents)
                return "workBlocks_Join_NotAdjacent";
            if (firstWorkBlock.IsCrewTravelTime || secondWorkBlock.IsCrewTravelTime)
                return "workBlocks_Join_CrewTravelTime";
            if (firstWorkBlock.DriverDuties.Count != secondWorkBlock.DriverDuties.Count ||
                firstWorkBlock.VehicleDuties.Count != secondWorkBlock.VehicleDuties.Count)
                return "workBlocks_Join_NumberDutiesDiferrent";
            foreach (DriverDuty driverDuty in firstWorkBlock.DriverDuties)
            {
                String driverdutyKey = driverDuty.GetKey();
                bool existDriverDuty = false;
                foreach (DriverDuty driverDuty1 in secondWorkBlock.DriverDuties)
                {
                    if (driverdutyKey == driverDuty1.GetKey())
                    { 
                        existDriverDuty = true;
                    }
                }
                if (!existDriverDuty)
                    return "workBlocks_Join_DutiesDiferrent";
            }
            foreach (VehicleDuty vehicleDuty in firstWorkBlock.VehicleDuties)
            {
                String vehicledutyKey = vehicleDuty.GetKey();
                bool existVehicleDuty = false;
                foreach (VehicleDuty vehicleDuty1 in secondWorkBlock.VehicleDuties)
                {
                    if (vehicledutyKey == vehicleDuty1.GetKey())
                    {
                        existVehicleDuty = true;
                    }
                }
                if (!existVehicleDuty)
                    return "workBlocks_Join_DutiesDiferrent";
            }
            return null;
        }
        /// <summary>
        /// Unlinks the block from each of its driver duties. The duties are copied into a list
        /// first, so removals do not change the collection being looped over. Once the flag is
        /// false, &amp;&amp; skips the remaining RemoveWorkBlock calls.
        /// </summary>
        private void RemoveWorkBlockFromVehicleDuty(WorkBlock workBlock, ref bool resultRemoveWorkBlockFromVehicleDuty)
        {
            List<DriverDuty> driverDutiesToEliminate = new List<DriverDuty>();
            foreach(DriverDuty driverDuty in workBlock.DriverDuties)
            {
                driverDutiesToEliminate.Add(driverDuty);
            }
            foreach (DriverDuty driverDuty in driverDutiesToEliminate)
            {
                resultRemoveWorkBlockFromVehicleDuty = resultRemoveWorkBlockFromVehicleDuty && driverDuty.RemoveWorkBlock(workBlock);
            }
        }
        /// <summary>
        /// Unlinks the block from each of its vehicle duties, with the same list copy and
        /// short-circuit as the method above.
        /// </summary>
        private void RemoveWorkBlockFromDriverDuty( WorkBlock workBlock, ref bool resultRemoveWorkBlockFromDriverDuty)
        {
            List<VehicleDuty> vehicleDutiesToEliminate = new List<VehicleDuty>();
            foreach (VehicleDuty vehicleDuty in workBlock.VehicleDuties)
            {
                vehicleDutiesToEliminate.Add(vehicleDuty);
            }
            foreach (VehicleDuty vehicleDuty in vehicleDutiesToEliminate)
            {
                resultRemoveWorkBlockFromDriverDuty = resultRemoveWorkBlockFromDriverDuty && vehicleDuty.RemoveWorkBlock(workBlock);
            }

        }
        /// <summary>
        /// For each trip of the original, adds to the target the schedule's trip with the same key.
        /// Along the way, the first block with the target's id found in the schedule trip's block
        /// list is removed from the original's trip. Nothing is cleared here, so callers that want
        /// a replacement clear the target's trips first.
        /// </summary>
        public void CopyTrips(WorkBlock workBlockOriginal, WorkBlock workBlockToUpdate)
        {
            int workBlockId = workBlockToUpdate.Id; 
            foreach (Trip tripOriginal in workBlockOriginal.Trips)
            {
                Trip trip = _glDocument.Schedule.GetTrip(tripOriginal.GetKey());
                foreach (WorkBlock workBlock in trip.WorkBlocks)
                {
                    if (workBlock.Id == workBlockId)
                    {
                        tripOriginal.RemoveWorkBlock(workBlock);
                        break;
                    }
                }
                workBlockToUpdate.AddTrip(trip);
            }
        }
        /// <summary>
        /// Stores the later part of a split in the vehicle duty through Edit, which creates a
        /// schedule block when the duty has no block with that id. The stored block is taken as
        /// whatever GetLastWorkBlock returns after the edit. It is then added to every driver duty
        /// of the original block and to each of its other vehicle duties; this duty is skipped
        /// because Edit already added it.
        /// </summary>
        public WorkBlock AddWorkBlockFromBreakToVehicleDuty(VehicleDuty vehicleDuty, WorkBlock newWorkBlock, WorkBlock workBlock)
        {
            
            this.Edit(newWorkBlock, vehicleDuty);
            WorkBlock secondWorkBlock = vehicleDuty.GetLastWorkBlock();

            foreach (DriverDuty driverDuty in workBlock.DriverDuties)
            {
                driverDuty.AddWorkBlock(secondWorkBlock);
            }
            foreach (VehicleDuty vehicleDutyOver in workBlock.VehicleDuties)
            {
                if (vehicleDutyOver.Id != vehicleDuty.Id)
                {
                    vehicleDutyOver.AddWorkBlock(secondWorkBlock);
                }
            }
            return secondWorkBlock;
        }
        /// <summary>
        /// Driver duty counterpart of the method above: all vehicle duties of the original block
        /// and its other driver duties receive the stored block.
        /// </summary>
        public WorkBlock AddWorkBlockFromBreakToDriverDuty(DriverDuty driverDuty, WorkBlock newWorkBlock, WorkBlock workBlock)
        {
            
            this.Edit(newWorkBlock, driverDuty);
            WorkBlock secondWorkBlock = driverDuty.GetLastWorkBlock();
            
            foreach (VehicleDuty vehicleDuty in workBlock.VehicleDuties)
            {
                vehicleDuty.AddWorkBlock(secondWorkBlock);
            }
            foreach (DriverDuty driverDutyOver in workBlock.DriverDuties)
            {
                if (driverDutyOver.Id != driverDuty.Id)
                {
                    driverDutyOver.AddWorkBlock(secondWorkBlock);
                }
            }
            return secondWorkBlock;
        }
        /// <summary>
        /// Compares only neighbours in list order, so blocks out of start order can hide an
        /// overlap. A block overlaps when it starts strictly after the previous block's start and
        /// strictly before its end. Blocks 100-300 then 200-400 overlap, while two blocks that both
        /// start at 100 do not count.
        /// </summary>
        public bool WorkBlocksOverlapping(List<WorkBlock> workBlocks)
        {
            bool overlaped = false;
            WorkBlock lastWorkBlock = null;

            foreach (WorkBlock workBlock in workBlocks)
            {
                if (lastWorkBlock != null && 
                    workBlock.StartTime > lastWorkBlock.StartTime && 
                    workBlock.StartTime < lastWorkBlock.EndTime )
                {
                    overlaped = true;
                    break;
                }
                lastWorkBlock = workBlock;
            }
            return overlaped;
        }
        /// <summary>
        /// Short form with no resource dictionary; the duty description is discarded.
        /// </summary>
        public bool AreWorkBlocksContiguous(WorkBlock firstWorkBlock, WorkBlock secondWorkBlock)
        {
            string resutl;
            return AreWorkBlocksContiguous(firstWorkBlock, secondWorkBlock, null, out resutl);
        }
        /// <summary>
        /// For each duty of the first block, if both blocks appear among that duty's ordered
        /// blocks, they must sit next to each other in either order. If they do not, the method
        /// returns false, and when resources are given, dutyNotClear names the duty type and the
        /// duty. A duty holding only one of the two blocks places no constraint. Only the first
        /// block's duties are checked.
        /// </summary>
        public bool AreWorkBlocksContiguous(WorkBlock firstWorkBlock, WorkBlock secondWorkBlock, ResourceDictionary resources, out string dutyNotClear)
        {
            dutyNotClear = string.Empty;
            //Comprobar turno maquina
            ICollection<VehicleDuty> vehicleDuties = firstWorkBlock.VehicleDuties;
            ICollection<DriverDuty> driverDuties = firstWorkBlock.DriverDuties;
            foreach (VehicleDuty vehicleDuty in vehicleDuties)
            {
                bool existVehicleDutyBreak = false;
                List<WorkBlock> vehicleDutyWorkBlocks = vehicleDuty.OrderedWorkBlocks;
                for (int i = 0; i < vehicleDutyWorkBlocks.Count; i++)
                {
                    if (vehicleDutyWorkBlocks[i].Id == firstWorkBlock.Id && vehicleDutyWorkBlocks.Count > i + 1 && vehicleDutyWorkBlocks[i + 1].Id == secondWorkBlock.Id ||
                        vehicleDutyWorkBlocks[i].Id == secondWorkBlock.Id && vehicleDutyWorkBlocks.Count > i + 1 && vehicleDutyWorkBlocks[i + 1].Id == firstWorkBlock.Id)
                    {
                        existVehicleDutyBreak = true;
                        break;
                    }
                }
                if (!existVehicleDutyBreak)
                {
                    // Reached only when the two blocks are not neighbours; it is their both being
                    // present that makes this a failure.
                    var vehicleDutyIds = vehicleDutyWorkBlocks.Select(wb => wb.Id);
                    if (vehicleDutyIds.Contains(firstWorkBlock.Id) && vehicleDutyIds.Contains(secondWorkBlock.Id))
                    {
                        if(resources != null)
                            dutyNotClear = String.Format("{0} {1}", resources["elementTypeName_VehicleDuty"], vehicleDuty.Name);
                        return false;
                    }
                }
            }
            //Comprobar travajador
            foreach (DriverDuty driverDuty in driverDuties)
            {
                bool existDriverDutyBreak = false;
                List<WorkBlock> driverDutyWorkBlocks = driverDuty.OrderedWorkBlocks;
                for (int i = 0; i < driverDutyWorkBlocks.Count; i++)
                {
                    if (driverDutyWorkBlocks[i].Id == firstWorkBlock.Id && driverDutyWorkBlocks.Count > i + 1 && driverDutyWorkBlocks[i + 1].Id == secondWorkBlock.Id ||
                        driverDutyWorkBlocks[i].Id == secondWorkBlock.Id && driverDutyWorkBlocks.Count > i + 1 && driverDutyWorkBlocks[i + 1].Id == firstWorkBlock.Id)
                    {
                        existDriverDutyBreak = true;
                        break;
                    }
                }
                if (!existDriverDutyBreak)
                {
                    var driverDutyIds = driverDutyWorkBlocks.Select(wb => wb.Id);
                    if (driverDutyIds.Contains(firstWorkBlock.Id) && driverDutyIds.Contains(secondWorkBlock.Id))
                    {
                        if(resources != null)
                            dutyNotClear = String.Format("{0} {1}", resources["elementTypeName_DriverDuty"], driverDuty.Name);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Decides whether a trip's span is covered by a duty's blocks, either by one block or by a
        /// chain of blocks with no gaps, and returns the blocks used in workBlocks. The scan stops
        /// at the first block that starts after the trip ends, so dutyWorkBlocks must be in start
        /// order. startTimeUncovered holds the end of the chain so far, with -1 meaning no chain
        /// yet. For trip 200-500 and blocks 100-300, 300-450 and 450-600, the chain reaches 600, so
        /// the result is true with all three blocks.
        /// </summary>
        public static bool IsTripCoveredInDutyWorkBlocks(Trip tripToAdd, List<WorkBlock> dutyWorkBlocks, out List<WorkBlock> workBlocks)
        {
            bool coveredIn = false;
            int? startTimeUncovered = -1;
            workBlocks = new List<WorkBlock> ();
            foreach (WorkBlock workBlock in dutyWorkBlocks)
            {
                // A single block covering the whole trip ends the scan at once. Blocks ending at
                // or before the trip's start match none of the cases and are skipped.
                if (workBlock.StartTime <= tripToAdd.StartTimeInt &&
                    workBlock.EndTime >= tripToAdd.EndTimeInt)
                {
                    coveredIn = true;
                    workBlocks.Add(workBlock);
                    break;
                }
                if (workBlock.StartTime > tripToAdd.EndTimeInt) //las siguientes no se cruzarán
                    break;
                // A block holding the trip's start begins the chain. If a chain already exists, it
                // must end exactly where this block starts.
                if (workBlock.StartTime <= tripToAdd.StartTimeInt && 
                    workBlock.EndTime > tripToAdd.StartTimeInt ) //El inicio del viaje cae en este intervalo
                {
                    if (startTimeUncovered != -1 && startTimeUncovered != workBlock.StartTime)
                    {//Hay algún hueco entre los anteriores
                        startTimeUncovered = -1;
                        workBlocks.Clear();
                        break;
                    }
                    startTimeUncovered = workBlock.EndTime;
                    workBlocks.Add(workBlock);
                    continue;
                }
                // A block holding the trip's end must continue an existing chain exactly. Blocks
                // 100-300 and 320-600 for trip 200-500 fail here because 300 differs from 320, so
                // the list is cleared.
                if (workBlock.StartTime >= tripToAdd.StartTimeInt && 
                    workBlock.StartTime < tripToAdd.EndTimeInt &&
                    workBlock.EndTime >= tripToAdd.EndTimeInt) //El fin del viaje cae en este intervalo
                {
                    if (startTimeUncovered == -1 || startTimeUncovered != workBlock.StartTime)
                    {//Hay algún hueco entre los anteriores
                        startTimeUncovered = -1;
                        workBlocks.Clear();
                        break;
                    }
                    startTimeUncovered = workBlock.EndTime;
                    workBlocks.Add(workBlock);
                    continue;
                }

                // A block lying strictly inside the trip must also continue the chain with no gap.
                if (workBlock.StartTime > tripToAdd.StartTimeInt &&
                    workBlock.EndTime < tripToAdd.EndTimeInt)
                {   //El bloque está todo en medio del viaje, así que no está cubierto
                    if (startTimeUncovered == -1 || startTimeUncovered != workBlock.StartTime)
                    {//Hay algún hueco entre los anteriores
                        startTimeUncovered = -1;
                        workBlocks.Clear();
                        break;
                    }
                    startTimeUncovered = workBlock.EndTime;
                    workBlocks.Add(workBlock);
                }
            }
            // True if one block covered the trip or the chain reached the trip's end. When the
            // chain stops short, false is returned but workBlocks still holds the partial chain;
            // only a gap clears the list.
            return coveredIn || (startTimeUncovered >= tripToAdd.EndTimeInt);
        }
		#endregion
	}
}
