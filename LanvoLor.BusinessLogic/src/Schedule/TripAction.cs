using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using System.Linq;
using Dradetro.FieldValues.Changes;


namespace LanvoLor.BusinessLogic.Schedule
{
	/// <summary>
	/// Create, edit, copy, delete, usage checks and time shifting for trips in the schedule.
	/// </summary>
	public class TripAction : IAction<Trip>
	{
		/// <summary>
		/// Create a new TripAction
		/// </summary>
		/// <param name="glDocument">The GlDocument which the trip is in</param>
		public TripAction(GlDocument glDocument) : base(glDocument) {}

		/// <summary>
		/// Create a new TripAction without a GlDocument
		/// </summary>
		public TripAction() : base(null) {}

		public override bool Edit(Trip newTrip)
		{
		    // An Id above the last issued one means the trip is not in the world yet, for example
		    // after undo.
		    bool isNew = newTrip.Id > _glDocument.World.GetLastId("Trip");

            //Check if new or edited (considering undo/redo)
            if (isNew)
			{
                // The created trip keeps its own new Id; only the content is copied into it.
                Trip trip = _glDocument.Schedule.CreateTrip();
				Copy(newTrip, trip);
			}
			else
			{
                ICollection<Trip> trips = _glDocument.Schedule.Trips;
                foreach (Trip trip in trips)
				{
					if (trip.Id == newTrip.Id)
					{
						Copy(newTrip, trip);
						break;
					}
				}
			}

			_glDocument.World.ConfirmChanges();

			return true;
		}

		/// <summary>
		/// Remove trips
		/// </summary>
		/// <param name="trips">The trips to delete</param>
		/// <returns>The trip that could not be removed, otherwise null</returns>
		public override object Delete(IEnumerable<Trip> trips)
		{
			return Delete(trips, null);
		}

		/// <summary>
		/// Remove trips
		/// </summary>
		/// <param name="trips">The trips to delete</param>
		/// <returns>The trip that could not be removed, otherwise null</returns>
		public override object Delete(IEnumerable<Trip> trips, object parent)
		{
			foreach (Trip trip in trips)
			{
				if (!_glDocument.Schedule.RemoveTrip(trip))
				{
					return trip;
				}
			}

			if (!ConfirmChanges(true))
			{
				return false;
			}

			return null;
		}
		
		/// <summary>
		/// Remove all passing times in the trip
		/// </summary>
		/// <param name="parentTrip">The trip which the passing times will be removed</param>
		/// <returns>True when removed, otherwise False</returns>
		public bool DeletePassingTimes(Trip parentTrip)
		{
			// Count is read once because the list shrinks; the head is removed count times.
			IList<IElement> list = parentTrip.GetList("PassingTimes");
			int count = list.Count;
            for (int i = 0; i < count ; i++)
			{
				list.RemoveAt(0);
			}
			return true;
		}

		public override bool Equal(Trip trip1, Trip trip2)
		{
			// The collections are compared by reference, not by content.
			return trip1.Id == trip2.Id && trip1.AllowedVehicleTypes == trip2.AllowedVehicleTypes && trip1.DeniedVehicleTypes == trip2.DeniedVehicleTypes
			       && trip1.IsEmpty == trip2.IsEmpty && trip1.Line == trip2.Line && trip1.Orientation == trip2.Orientation
			       && trip1.PassingTimes == trip2.PassingTimes && trip1.Path == trip2.Path && trip1.Notes == trip2.Notes;
		}

		/// <summary>
		/// Make a copy of a Trip (without parent)
		/// </summary>
		/// <param name="trip">The trip to copy</param>
		/// <returns>The copied trip</returns>
		public override Trip Copy(Trip trip)
		{
			return Copy(trip, false);
		}

		/// <summary>
		/// Vehicle types and passing times are always deep-copied; work blocks only when
		/// copyWorkBlocks is true.
		/// </summary>
		public Trip Copy(Trip trip, bool copyWorkBlocks)
		{
			Trip t = new Trip(trip.Id)
			{
				IsEmpty = trip.IsEmpty,
				Orientation = trip.Orientation,
				Path = trip.Path,
				Line = trip.Line,
				Notes = trip.Notes,
				IsCopy = true
			};

			VehicleTypeAction vtAction = new VehicleTypeAction(_glDocument);

			foreach (VehicleType vt in trip.AllowedVehicleTypes)
			{
				t.AddAllowedVehicleType(vtAction.Copy(vt));
			}

			foreach (VehicleType vt in trip.DeniedVehicleTypes)
			{
				t.AddDeniedVehicleType(vtAction.Copy(vt));
			}

			PassingTimeAction pAction = new PassingTimeAction(_glDocument);
			foreach (PassingTime pt in trip.PassingTimes)
			{
				t.AddPassingTime(pAction.Copy(pt));
			}

			if (copyWorkBlocks)
			{
				WorkBlockAction wbAction = new WorkBlockAction(_glDocument);
				foreach (WorkBlock wb in trip.WorkBlocks)
				{
					t.AddWorkBlock(wbAction.Copy(wb));
				}
			}

			return t;
		}

		/// <summary>
		/// Copy one trip to another
		/// </summary>
		/// <param name="tripOriginal">The Trip copy from</param>
		/// <param name="tripToUpdate">The Trip copy to</param>
		public override void Copy(Trip tripOriginal, Trip tripToUpdate)
		{
			tripToUpdate.IsEmpty = tripOriginal.IsEmpty;
			tripToUpdate.Orientation = tripOriginal.Orientation;
			tripToUpdate.Line = tripOriginal.Line;
			tripToUpdate.Path = tripOriginal.Path;
			tripToUpdate.Notes = tripOriginal.Notes;

			// The lists are cleared first so refilling them does not duplicate entries.
			tripToUpdate.ClearAllowedVehicleTypes();
			tripToUpdate.ClearDeniedVehicleTypes();
			tripToUpdate.ClearPassingTimes();

			bool flag = false;
			// Links the target to the network's own vehicle type instances by Id. Ids not found in
			// the network are dropped, order follows the network, and a type present in both
			// source lists is added as allowed only.
			foreach (VehicleType vt in _glDocument.Network.VehicleTypes)
			{
				foreach (VehicleType temp in tripOriginal.AllowedVehicleTypes)
				{
					if (vt.Id == temp.Id)
					{
						tripToUpdate.AddAllowedVehicleType(vt);
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					foreach (VehicleType temp in tripOriginal.DeniedVehicleTypes)
					{
						if (vt.Id == temp.Id)
						{
							tripToUpdate.AddDeniedVehicleType(vt);
							break;
						}
					}
				}
				flag = false;
			}

			PassingTimeAction ptAction = new PassingTimeAction(_glDocument);

			foreach (PassingTime pt in tripOriginal.PassingTimes)
			{
                // Passing times owned by a live trip are recreated on the target; those from a
                // copy are added as copies.
                if (!((Trip) pt.Parent).IsCopy)
				{
					tripToUpdate.CreatePassingTime(pt.Node, pt.Time, pt.IsUsed, pt.IsReliefPoint);
				}
				else
				{
					tripToUpdate.AddPassingTime(ptAction.Copy(pt));
				}
			}
		}

		/// <summary>
		/// Checks if the Trip is being used
		/// </summary>
		/// <param name="trip">The Trip to check if it is being used</param>
		/// <returns>True if used, otherwise it is false</returns>
		public override bool IsUsed(Trip trip)
		{
			// A count of 1 is taken as the schedule's own reference, so only a greater count means
			// some other owner.
			return trip.RefCount > 1;
		}

		/// <summary>
		/// Returns the work blocks that use this trip
		/// </summary>
		/// <param name="trip">The trip to verify what uses it</param>
		/// <returns>The work blocks that use this trip</returns>
		public IList UsedByWorkBlocks(Trip trip)
		{
			IList workBlocks = new ArrayList();
			foreach (WorkBlock wb in _glDocument.Schedule.WorkBlocks)
			{
				if (wb.Trips.Contains(trip))
				{
					workBlocks.Add(wb);
				}
			}
			return workBlocks;
		}

		/// <summary>
		/// Returns the driver duties that use this trip
		/// </summary>
		/// <param name="trip">The trip to verify what uses it</param>
		/// <returns>The driver duties that use this trip</returns>
		public IList UsedByDriverDuties(Trip trip)
		{
			IList driverDuties = new ArrayList();
			foreach (DriverDuty dd in _glDocument.Schedule.DriverDuties)
			{
				if (dd.Trips.Contains(trip))
				{
					driverDuties.Add(dd);
				}
			}
			return driverDuties;
		}

		/// <summary>
		/// Returns the vehicle duties that use this trip
		/// </summary>
		/// <param name="trip">The trip to verify what uses it</param>
		/// <returns>The vehicle duties that use this trip</returns>
		public IList UsedByVehicleDuties(Trip trip)
		{
			IList vehicleDuties = new ArrayList();
			foreach (VehicleDuty vd in _glDocument.Schedule.VehicleDuties)
			{
				if (vd.Trips.Contains(trip))
				{
					vehicleDuties.Add(vd);
				}
			}
			return vehicleDuties;
		}

		/// <summary>
		/// Method to change the orientation of a trip
		/// </summary>
		/// <param name="trip">The trip to change the orientation</param>
		/// <param name="orientation">The new orientation</param>
		public void ChangeOrientation(Trip trip, int orientation)
		{
			trip.Orientation = orientation;
		}

		/// <summary>
		/// Method to change the orientation of trips
		/// </summary>
		/// <param name="trips">The list of trip to change the orientation</param>
		/// <param name="orientation">The new orientation</param>
		public void ChangeOrientation(IList trips, int orientation)
		{
			foreach (Trip trip in trips)
			{
				ChangeOrientation(trip, orientation);
			}

			_glDocument.World.ConfirmChanges();
		}

		/// <summary>
		/// Method to dislocate a trip
		/// </summary>
		/// <param name="trip">The trip to dislocate</param>
		/// <param name="dislocation">The amount to dislocate</param>
		public static void DislocateTrip(Trip trip, int dislocation)
		{
			// A negative shift is clamped so the first ordered time does not go below 0. Example:
			// start 300, dislocation -500 becomes -500 - (300 - 500) = -300, so the start lands on
			// 0. At least one ordered passing time is needed.
			if (dislocation < 0)
            {
                int startTime;
				if ((startTime = (int) trip.OrderedPassingTimes[0].Time) < -dislocation)
				{
					dislocation -= startTime + dislocation;
				}
			}

			// Only passing times marked as used are moved.
			foreach (PassingTime pt in trip.PassingTimes)
			{
				if(pt.IsUsed)
					pt.Time += dislocation;
			}
		}


        /// <summary>
        /// Reports whether another trip with the same Line and Path but a different Id has the same
        /// passing times, compared position by position.
        /// </summary>
        public bool ExistsTripDuplicate(Trip tripToCheck)
		{
			bool equal = false;
			foreach (Trip trip in _glDocument.Schedule.Trips)
			{
				if (trip.Line == tripToCheck.Line && trip.Id != tripToCheck.Id && trip.Path == tripToCheck.Path)
				{
                    int value = 0;
					foreach (PassingTime pTime in trip.AllOrderedPassingTimes)
					{
						if (pTime.Time != null)
						{
							if (tripToCheck.AllOrderedPassingTimes[value].Time != null && pTime.Time == tripToCheck.AllOrderedPassingTimes[value].Time)
							{
								value++;
                                equal = true;
							}
							else
							{
                                equal = false;
							}
						}
						else
						{
                            equal = false;
						}
					}
					// The match also has to cover every ordered passing time of the other trip.
					if (equal && value == trip.OrderedPassingTimes.Count)
					{
						break;
					}
                    equal = false;
				}
			}
			return equal;
		}
	}
}
