using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.BusinessLogic.Network
{
	/// <summary>
	/// Create, edit, copy and delete crew travel times, which are held by their parent node rather
	/// than by the network.
	/// </summary>
	public class CrewTravelTimeAction : IAction<CrewTravelTime>
	{
		/// <summary>
		/// Create a new CrewTravelTimeAction
		/// </summary>
		/// <param name="glDocument">The GlDocument which the CrewTravelTime is in</param>
		public CrewTravelTimeAction(GlDocument glDocument) : base(glDocument) { }

		public override bool Edit(CrewTravelTime newCrewTravelTime)
		{
			Domain.Network.Node parentNode = FindParentNode(newCrewTravelTime);
			return parentNode != null && Edit(newCrewTravelTime, parentNode);
		}

		private Domain.Network.Node FindParentNode(CrewTravelTime crewTravelTime)
		{
			foreach (Domain.Network.Node node in _glDocument.Network.Nodes)
			{
				if (crewTravelTime.Parent != null && node.Id == ((Domain.Network.Node)crewTravelTime.Parent).Id)
				{
					return node;
				}
				foreach (CrewTravelTime ctt in node.CrewTravelTimes)
				{
					if (ctt.Id == crewTravelTime.Id)
					{
						return node;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// parentNode is required here; the single-argument overload looks it up from the network.
		/// </summary>
		public bool Edit(CrewTravelTime newCrewTravelTime, Domain.Network.Node parentNode)
		{
			// Check if new or edited (considering when using undo/redo)
            if (newCrewTravelTime.Id > _glDocument.World.GetLastId("CrewTravelTime"))
			{
				// A node outside the world cannot create records, so the given object itself is
				// attached.
				if (parentNode.World != null)
				{
                    parentNode.CreateCrewTravelTime(newCrewTravelTime.Node, newCrewTravelTime.Duration);
				}
				else
				{
                    parentNode.AddCrewTravelTime(newCrewTravelTime);
				}
			}
			else
			{
				// Match on Id because the edited object is a detached copy, not the instance held
				// by the node.
				foreach (CrewTravelTime ctt in parentNode.CrewTravelTimes)
				{
					if (ctt.Id == newCrewTravelTime.Id)
					{
						Copy(newCrewTravelTime, ctt);
						break;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Remove crew travel times
		/// </summary>
		/// <param name="crewTravelTimes">The crew travel times to remove</param>
		/// <returns>The crew travel time that could not be removed, otherwise null</returns>
		public override object Delete(IEnumerable<CrewTravelTime> crewTravelTimes)
		{
			return Delete(crewTravelTimes, null);
		}

        /// <summary>
        /// Stops at the first failed removal and returns that item; items removed before it stay
        /// removed. Returns false if the changes are not confirmed, so callers must tell null,
        /// false and an item apart.
        /// </summary>
        public override object Delete(IEnumerable<CrewTravelTime> crewTravelTimes, object parent)
		{
			foreach (CrewTravelTime crewTravelTime in crewTravelTimes)
			{
				foreach (Domain.Network.Node node in _glDocument.Network.Nodes)
				{
					if (node.Id == ((Domain.Network.Node)crewTravelTime.Parent).Id)
					{
						if (!node.RemoveCrewTravelTime(crewTravelTime))
						{
							return crewTravelTime;
						}
						else
						{
							break;
						}
					}
				}
			}

			if (!ConfirmChanges(true))
			{
				return false;
			}

			return null;
		}

		/// <summary>
		/// Remove a crew travel time
		/// </summary>
		/// <param name="crewTravelTime">The crew travel time to remove</param>
		/// <returns>True when removed, otherwise False</returns>
		public bool Delete(CrewTravelTime crewTravelTime, Domain.Network.Node parentNode)
		{
			bool ok = parentNode.RemoveCrewTravelTime(crewTravelTime);

			_glDocument.World.ConfirmChanges();

			return ok;
		}

		public override bool Equal(CrewTravelTime crewTravelTime1, CrewTravelTime crewTravelTime2)
		{
			// Node is compared by reference.
			return crewTravelTime1.Id == crewTravelTime2.Id && crewTravelTime1.Duration == crewTravelTime2.Duration
			       && crewTravelTime1.Node == crewTravelTime2.Node;
		}

		/// <summary>
		/// Make a copy of a CrewTravelTime (without parent)
		/// </summary>
		/// <param name="crewTravelTime">The CrewTravelTime to copy</param>
		/// <returns>The copied CrewTravelTime</returns>
		public override CrewTravelTime Copy(CrewTravelTime crewTravelTime)
		{
			// The copy keeps the Id so Edit can find the original again.
			CrewTravelTime crewTravelTimeCopy = new CrewTravelTime(crewTravelTime.Id)
			{
				Duration = crewTravelTime.Duration,
				Node = crewTravelTime.Node,
				IsCopy = true
			};
			return crewTravelTimeCopy;
		}

		/// <summary>
		/// Copy one CrewTravelTime to another
		/// </summary>
		/// <param name="crewTravelTimeOriginal">The CrewTravelTime copy from</param>
		/// <param name="crewTravelTimeToUpdate">The CrewTravelTime copy to</param>
		public override void Copy(CrewTravelTime crewTravelTimeOriginal, CrewTravelTime crewTravelTimeToUpdate)
		{
			// Id and parent are left untouched.
			crewTravelTimeToUpdate.Duration = crewTravelTimeOriginal.Duration;
			crewTravelTimeToUpdate.Node = crewTravelTimeOriginal.Node;
		}


		/// <summary>
		/// Checks if the CrewTravelTime is being used
		/// </summary>
		/// <param name="crewTravelTime">The CrewTravelTime to check if it is being used</param>
		/// <returns>True if used, otherwise it is false</returns>
		public override bool IsUsed(CrewTravelTime crewTravelTime)
		{
			return false;
		}
	}
}
