using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.BusinessLogic.Schedule
{
	/// <summary>
	/// Create, edit, copy, delete and usage checks for driver duty types.
	/// </summary>
	public class DriverDutyTypeAction : IAction<DriverDutyType>
	{
		/// <summary>
		/// Create a new DriverDutyTypeAction
		/// </summary>
		/// <param name="glDocument">The GlDocument which the driver duty type is in</param>
		public DriverDutyTypeAction(GlDocument glDocument) : base(glDocument){}

		/// <summary>
		/// Create a new DriverDutyTypeAction without a GlDocument
		/// </summary>
		public DriverDutyTypeAction() : base(null){}

		/// <summary>
		/// Unlike the other Edit methods in these actions, this one does not call ConfirmChanges.
		/// </summary>
		public override bool Edit(DriverDutyType newDriverDutyType)
		{
			IEnumerable<DriverDutyType> dds = _glDocument.Schedule.DriverDutyTypes;

			//Check if new or edited (considering when using undo/redo)
            if (newDriverDutyType.Id > _glDocument.World.GetLastId("DriverDutyType"))
			{
				// The created item keeps its own new Id; only Name is copied into it.
				DriverDutyType ddt = _glDocument.Schedule.CreateDriverDutyType();
				DriverDutyTypeAction ddtAc = new DriverDutyTypeAction(_glDocument);
				ddtAc.Copy(newDriverDutyType, ddt);
			}
			else
			{
				// Match on Id because the edited object is a detached copy.
				foreach (DriverDutyType ddt in dds)
				{
					if (ddt.Id == newDriverDutyType.Id)
					{
						Copy(newDriverDutyType, ddt);
						break;
					}
				}
			}

			return true;
		}

        /// <summary>
        /// Remove driver duty types
        /// </summary>
        /// <param name="driverDutyTypes">The driver duty types to remove</param>
        /// <returns>The driver duty type that could not be removed, otherwise null</returns>
        public override object Delete(IEnumerable<DriverDutyType> driverDutyTypes)
        {
            return Delete(driverDutyTypes, null);
        }

		/// <summary>
		/// Remove driver duty types
		/// </summary>
		/// <param name="driverDutyTypes">The driver duty types to remove</param>
		/// <returns>The driver duty type that could not be removed, otherwise null</returns>
        public override object Delete(IEnumerable<DriverDutyType> driverDutyTypes, object parent)
		{
		    foreach (DriverDutyType driverDutyType in driverDutyTypes)
		    {
                if (!_glDocument.Schedule.RemoveDriverDutyType(driverDutyType))
                {
                    return driverDutyType;
                }
            }

		    if (!ConfirmChanges(true))
		    {
		        return false;
		    }

			return null;
		}


		public override bool Equal(DriverDutyType driverDutyType1, DriverDutyType driverDutyType2)
		{
			// Only Id and Name take part in the comparison.
			return driverDutyType1.Id == driverDutyType2.Id && driverDutyType1.Name == driverDutyType2.Name;
		}

		/// <summary>
		/// Make a copy of a DriverDutyType (without parent)
		/// </summary>
		/// <param name="driverDutyType">The driverdutytype to copy</param>
		/// <returns>The copied driver duty type</returns>
		public override DriverDutyType Copy(DriverDutyType driverDutyType)
		{
			// The copy keeps the Id so Edit can find the original again.
			DriverDutyType driverDutyTypeCopy = new DriverDutyType(driverDutyType.Id)
				{
					Name = driverDutyType.Name,
					IsCopy = true
				};
			return driverDutyTypeCopy;
		}

		/// <summary>
		/// Copy one driver duty type to another
		/// </summary>
		/// <param name="driverDutyTypeOriginal">The DriverDutyType copy from</param>
		/// <param name="driverDutyTypeToUpdate">The DriverDutyType copy to</param>
		public override void Copy(DriverDutyType driverDutyTypeOriginal, DriverDutyType driverDutyTypeToUpdate)
		{
			driverDutyTypeToUpdate.Name = driverDutyTypeOriginal.Name;
		}

		/// <summary>
		/// Checks if the DriverDutyType is being used
		/// </summary>
		/// <param name="driverDutyType">The DriverDutyType to check if it is being used</param>
		/// <returns>True if used, otherwise it is false</returns>
		public override bool IsUsed(DriverDutyType driverDutyType)
		{
			return IsUsed(driverDutyType.Id);
		}

		/// <summary>
		/// Checks if the DriverDutyType is being used
		/// </summary>
		/// <param name="driverDutyTypeId">The Id of the DriverDutyType to check if it is being used</param>
		/// <returns>True if used, otherwise it is false</returns>
		public bool IsUsed(int driverDutyTypeId)
		{
			foreach (DriverDuty dd in _glDocument.Schedule.DriverDuties)
			{
				if (dd.DriverDutyType.Id == driverDutyTypeId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the entities that use this driverDutyType
		/// </summary>
		/// <param name="driverDutyType">The driverDutyType to verify what uses it</param>
		/// <returns>The entities that use this driverDutyType</returns>
		public IList UsedBy(DriverDutyType driverDutyType)
		{
			// List where are stored all entities that use these driverDuty types
			IList usingEntities = new ArrayList();

			// Foreach driver duty, verify if it is using the driver duty type
			foreach (DriverDuty driverDuty in _glDocument.Schedule.DriverDuties)
			{
				// Compared by Id because the argument may be a copy.
				if (driverDuty.DriverDutyType.Id == driverDutyType.Id)
				{
					usingEntities.Add(driverDuty);
				}
			}

			return usingEntities;
		}
	}
}
