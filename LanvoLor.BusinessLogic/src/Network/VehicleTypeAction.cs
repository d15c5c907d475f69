using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.BusinessLogic.Schedule;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.BusinessLogic.Network
{
	/// <summary>
	/// Create, edit, copy, delete and usage checks for vehicle types in the network.
	/// </summary>
	public class VehicleTypeAction : IAction<VehicleType>
	{
		/// <summary>
		/// Create a new VehicleTypeAction
		/// </summary>
		/// <param name="glDocument">The GlDocument which the vehicletype is in</param>
		public VehicleTypeAction(GlDocument glDocument) : base(glDocument) {}

		/// <summary>
		/// Create a new VehicleTypeAction without a GlDocument
		/// </summary>
		public VehicleTypeAction() : base(null) {}

		public override bool Edit(VehicleType newVehicleType)
		{
		    ICollection<VehicleType> vehiclesTypes = _glDocument.Network.VehicleTypes;

            //Check if new or edited (considering when using undo/redo)
            if (newVehicleType.Id > _glDocument.World.GetLastId("VehicleType"))
			{
				// The created item gets its own Id; only the property values are copied into it.
				VehicleType vt = _glDocument.Network.CreateVehicleType();
				VehicleTypeAction vtAc = new VehicleTypeAction(_glDocument);
				vtAc.Copy(newVehicleType, vt);
			}
			else
			{
                // Match on Id because the edited object is a detached copy.
                foreach (VehicleType vt in vehiclesTypes)
				{
					if (vt.Id == newVehicleType.Id)
					{
						Copy(newVehicleType, vt);
						break;
					}
				}
			}

			_glDocument.World.ConfirmChanges();

			return true;
		}

		/// <summary>
		/// Remove vehicle types
		/// </summary>
		/// <param name="vehicleTypes">The vehicle types to remove</param>
		/// <returns>The vehicle type that could not be removed, otherwise null</returns>
		public override object Delete(IEnumerable<VehicleType> vehicleTypes)
		{
			return Delete(vehicleTypes, null);
		}

		/// <summary>
		/// Stops at the first vehicle type that cannot be removed and returns it; earlier removals
		/// are kept. Returns false when the changes are not confirmed and null on full success.
		/// </summary>
		public override object Delete(IEnumerable<VehicleType> vehicleTypes, object parent)
		{
			foreach (VehicleType vehicleType in vehicleTypes)
			{
				if (!_glDocument.Network.RemoveVehicleType(vehicleType))
				{
					return vehicleType;
				}
			}

			if (!ConfirmChanges(true))
			{
				return false;
			}

			return null;
		}

		public override bool Equal(VehicleType vehicleType1, VehicleType vehicleType2)
		{
			// Only Id, Name, Autonomy and Cost take part in the comparison.
			return vehicleType1.Id == vehicleType2.Id && vehicleType1.Name == vehicleType2.Name
				   && vehicleType1.Autonomy == vehicleType2.Autonomy && vehicleType1.Cost == vehicleType2.Cost;
		}

		/// <summary>
		/// Make a copy of a VehicleType (without parent)
		/// </summary>
		/// <param name="vehicleType">The vehicleType to copy</param>
		/// <returns>The copied VehicleType</returns>
		public override VehicleType Copy(VehicleType vehicleType)
		{
			// This copy carries Id and all editable fields.
			VehicleType vehicleTypeCopy = new VehicleType(vehicleType.Id)
			{
				Name = vehicleType.Name,
				Autonomy = vehicleType.Autonomy,
                Cost = vehicleType.Cost,
                Emissions = vehicleType.Emissions,
                Consumption = vehicleType.Consumption,
                AverageSpeed = vehicleType.AverageSpeed,
                EnergySource = vehicleType.EnergySource,
				IsCopy = true
			};
			return vehicleTypeCopy;
		}

		/// <summary>
		/// Copy one vehicle type to another
		/// </summary>
		/// <param name="vehicleTypeOriginal">The VehicleType copy from</param>
		/// <param name="vehicleTypeToUpdate">The VehicleType copy to</param>
		public override void Copy(VehicleType vehicleTypeOriginal, VehicleType vehicleTypeToUpdate)
		{
			// All editable fields are copied except Id.
			vehicleTypeToUpdate.Name = vehicleTypeOriginal.Name;
			vehicleTypeToUpdate.Autonomy = vehicleTypeOriginal.Autonomy;
            vehicleTypeToUpdate.Cost = vehicleTypeOriginal.Cost;
            vehicleTypeToUpdate.Emissions = vehicleTypeOriginal.Emissions;
            vehicleTypeToUpdate.Consumption = vehicleTypeOriginal.Consumption;
            vehicleTypeToUpdate.AverageSpeed = vehicleTypeOriginal.AverageSpeed;
            vehicleTypeToUpdate.EnergySource = vehicleTypeOriginal.EnergySource;
		}


		/// <summary>
		/// Checks if the VehicleType is being used
		/// </summary>
		/// <param name="vehicleType">The VehicleType to check if it is being used</param>
		/// <returns>True if used, otherwise it is false</returns>
		public override bool IsUsed(VehicleType vehicleType)
		{
			// Matched by Id because trips may hold copied instances rather than the network's own.
			foreach (Trip trip in _glDocument.Schedule.Trips)
			{
				int id = vehicleType.Id;
				foreach (VehicleType vt in trip.AllowedVehicleTypes)
				{
					if (vt.Id == id)
					{
						return true;
					}
				}
				foreach (VehicleType vt in trip.DeniedVehicleTypes)
				{
					if (vt.Id == id)
					{
						return true;
					}
				}
			}
			return false;
		}


		/// <summary>
		/// Returns the entities that use this vehicleType
		/// </summary>
		/// <param name="vehicleType">The vehicleType to verify what uses it</param>
		/// <returns>The entities that use this vehicleType</returns>
		public IList UsedBy(VehicleType vehicleType)
		{
			// List where are stored all entities that use these vehicle types
			IList usingEntities = new ArrayList();
			// Set per trip so a trip listed in both the allowed and denied lists is added only
			// once.
			bool exists;

			// Foreach trip
			foreach (Trip trip in _glDocument.Schedule.Trips)
			{
				// Verify if the trip it is in the allowed vehicle types list
				exists = false;
				foreach (VehicleType vt in trip.AllowedVehicleTypes)
				{
					if (vt.Id == vehicleType.Id)
					{
						usingEntities.Add(trip);
						exists = true;
						break;
					}
				}
				if (!exists)
				{
					// Verify if the trip it is in the denied vehicle types list
					foreach (VehicleType vt in trip.DeniedVehicleTypes)
					{
						if (vt.Id == vehicleType.Id)
						{
							usingEntities.Add(trip);
							break;
						}
					}
				}
			}

			return usingEntities;
		}
	}
}
