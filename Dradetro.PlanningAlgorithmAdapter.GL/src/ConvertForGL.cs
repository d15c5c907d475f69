/*
 * Translates a GlWorld's network and schedule into a VDAData input for a vehicle-duties algorithm,
 * and writes the algorithm's result back into the world. Convert fills nodes first, then paths,
 * then trips, and the order matters because paths look up nodes by key and trips look up paths,
 * lines and vehicle types. While converting trips, it also groups already-assigned trips into
 * existing duties. ConvertBack adds generated empty trips to the schedule, then creates or extends
 * vehicle duties. Both directions keep the current world and data in instance fields that every
 * helper reads, so each call overwrites the state left by the previous one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain;
using Dradetro.WPF.UI.Converters;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
	/// <summary>
	/// Represents a object for converting GL domain objects to Vehicle Duties Algorithms domain objects.
	/// </summary>
	public class ConvertForGL
	{
		#region Private Fields

		/// <summary>
		/// Set by each Convert or ConvertBack call and read by every private helper.
		/// </summary>
		private GlWorld _world;

		// the data of the algorithm
		private VDAData _data;

		#endregion Private Fields
		#region Public Properties

		/// <summary>
		/// Static, so shared by all instances; when null, new duty names fall back to "V {id}".
		/// </summary>
		public static ResourceDictionary Resources { get; set; }

		#endregion Public Properties
		#region Public Events

		public virtual event ProgressChangedEventHandler ProgressChanged;

		#endregion Public Events
		#region Public Methods

		/// <summary>
		/// Converts a <see cref="GlWorld"/> to <see cref="VDAData"/>.
		/// </summary>
		public object Convert(object obj, VehicleDutiesMultiAlgorithmParameters parameters)
		{
			// Exact type comparison, so a subclass of GlWorld is rejected here, while
			// ConvertBack's destination check uses "is" and accepts subclasses.
			if (obj.GetType() != typeof (GlWorld))
			{
				throw new NotSupportedException("The type is not supported.");
			}
			_world = (GlWorld) obj;

			
			// A fresh VDAData per call, so nothing from an earlier conversion carries over.
			_data = new VDAData() { Parameters = parameters };

			CreateNodes();
			CreatePaths();
			CreateTrip();

			return _data;
		}

		/// <summary>
		/// Converts back from <see cref="VDAData"/> to <see cref="GlWorld"/>.
		/// </summary>
		public object ConvertBack(object obj, object destination)
		{
			if (obj.GetType() != typeof(VDAData))
			{
				throw new NotSupportedException("The object type is not supported.");
			}
			if (!(destination is GlWorld))
			{
				throw new NotSupportedException("The destination type is not supported.");
			}

			_world = (GlWorld)destination;
			_data = (VDAData)obj;

			// Empty trips come first because CreateTrip renames each generated VDATrip to its new
			// schedule trip's key, which CreateVehicleDuties then uses to find the trip.
			CreateEmptyTrips();
			CreateVehicleDuties();
			
			return _world;
		}

		

		#endregion Public Methods

		#region Private Methods

		private void CreateNodes()
		{
			Network network = _world.GlDocument.Network;

			foreach (Node node in network.Nodes)
			{
				VDANode vdaNode = new VDANode();
				// The node key becomes the name that GetVDANode, GetNode and HasPath match on;
				// with duplicate keys the first node wins.
				vdaNode.Name = node.GetKey();
				vdaNode.IsDepot = node.IsDepot;

				_data.Nodes.Add(vdaNode);
			}

		}

		private void CreatePaths()
		{
			Network network = this._world.GlDocument.Network;

			foreach (Path path in network.Paths)
			{
				// create a complete path
				VDAPath vdaPath = new VDAPath();
				vdaPath.Name = path.GetKey();
				vdaPath.IsEmpty = path.IsEmpty;
				// GetVDANode returns null when no node has a matching key, and that null is stored
				// as is.
				vdaPath.StartNode = GetVDANode(path.StartNode);
				vdaPath.EndNode = GetVDANode(path.EndNode);
				vdaPath.Duration = path.TotalDuration.Value;

				_data.Paths.Add(vdaPath);

				// create every part of the large path

				if (path.PathNodesCount > 2)
				{
					// Every pair i < j of path-node indices except the full span (0, last) becomes
					// a sub-path. For 4 nodes that is (0,1), (0,2), (1,2), (1,3), (2,3): five
					// sub-paths.
					for (int i = 0; i < path.PathNodesCount - 1; i++)
					{
						for (int j = 1; j < path.PathNodesCount; j++)
						{
							if (!(i == 0 && j == path.PathNodesCount - 1))
							{
								if (i < j)
								{
									VDAPath newVDAPath = new VDAPath();
									// Sub-paths reuse the parent's key, so GetVDAPath must also
									// match start and end nodes, and CreateEmptyTrips' GetPath on
									// this name finds the parent network path.
									newVDAPath.Name = path.GetKey();
									newVDAPath.IsEmpty = path.IsEmpty;
									IList<IElement> pathNodes = path.GetList("PathNodes");
									newVDAPath.StartNode = GetVDANode(((PathNode) pathNodes[i]).Node);
									PathNode endNode = (PathNode) pathNodes[j];
									newVDAPath.EndNode = GetVDANode(endNode.Node);
									newVDAPath.IsSubPath = true;

									int duration = 0;

									// Sums the durations of nodes i+1 through j, leaving out node
									// i's own value; null counts as 0. With node durations
									// [0,5,7,3], i=1 and j=3 give 7+3 = 10.
									for (int k = i + 1; k <= j; k++)
									{
										int? pathDuration = ((PathNode) pathNodes[k]).Duration;
										if (pathDuration != null)
										{
											duration += (int)pathDuration;
										}
									}

									newVDAPath.Duration = duration;

									_data.Paths.Add(newVDAPath);
								}
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// Linear search by key; returns null when nothing matches.
		/// </summary>
		private VDANode GetVDANode(Node node)
		{
			foreach (VDANode vdaNode in _data.Nodes)
			{
				if (vdaNode.Name == node.GetKey())
				{
					return vdaNode;
				}
			}

			return null;
		}

		/// <summary>
		/// Converts every schedule trip, then drops each existing duty that no unassigned trip
		/// could be fitted into. A dropped duty's trips are also removed from the algorithm's
		/// trips.
		/// </summary>
		private void CreateTrip()
		{
			List<VDATrip> nonAssignedTrips = new List<VDATrip>();

			Schedule schedule = _world.GlDocument.Schedule;

			foreach (Trip trip in schedule.Trips)
			{
				VDATrip vDATrip = DefineAlgorithmInputTrip(trip);

				DefineAlgorithmInputExistingVehicleDuties(nonAssignedTrips, trip, vDATrip);
			}

			if (_data.VehicleDuties.Count > 0)
			{
				// check non assigned trips
				List<VDAVehicleDuty> removedVehicleDuties = new List<VDAVehicleDuty>();
				foreach (VDAVehicleDuty VehicleDuty in _data.VehicleDuties)
				{
					if (VehicleDuty.Trips.Count > 1)
					{
						Utils.OrderTrips(VehicleDuty.Trips);
					}
					if (nonAssignedTrips.Count > 1)
					{
						Utils.OrderTrips(nonAssignedTrips);
					}

					if (!AreNonAssignedTripsCompatibleToExistingVehicleDuties(nonAssignedTrips, VehicleDuty))
					{
						foreach (VDATrip innerTrip in VehicleDuty.Trips)
						{
							_data.Trips.Remove(innerTrip);
						}
						removedVehicleDuties.Add(VehicleDuty);
					}
				}

				// Removal happens after the loop because that loop is enumerating the same
				// collection.
				foreach (VDAVehicleDuty VehicleDuty in removedVehicleDuties)
				{
					_data.VehicleDuties.Remove(VehicleDuty);
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any unassigned trip fits: before the first trip, after the last,
		/// or inside a gap between consecutive trips; an empty list gives false. For a duty with
		/// trips 480–540 and 600–660, a trip from 545 to 590 fits the gap. The gap test does not
		/// compare nodes.
		/// </summary>
		private bool AreNonAssignedTripsCompatibleToExistingVehicleDuties(List<VDATrip> nonAssignedTrips, VDAVehicleDuty VehicleDuty)
		{
			bool isComaptible = false;

			foreach (VDATrip nonAssignedVDATrip in nonAssignedTrips)
			{
				// at the beginning of VehicleDuty
				if (nonAssignedVDATrip.StartTime < VehicleDuty.Trips[0].StartTime)
				{
					// Touching the first trip's start time is allowed only when the unassigned
					// trip ends at that trip's start node.
					if (nonAssignedVDATrip.EndTime < VehicleDuty.Trips[0].StartTime ||
						(nonAssignedVDATrip.EndTime == VehicleDuty.Trips[0].StartTime && nonAssignedVDATrip.EndNode == VehicleDuty.Trips[0].StartNode))
					{
						isComaptible = true;
						break;
					}
				}
				// at the end of VehicleDuty
				if (nonAssignedVDATrip.StartTime > VehicleDuty.Trips[VehicleDuty.Trips.Count - 1].EndTime ||
					(nonAssignedVDATrip.StartTime == VehicleDuty.Trips[VehicleDuty.Trips.Count - 1].EndTime &&
					 nonAssignedVDATrip.StartNode == VehicleDuty.Trips[VehicleDuty.Trips.Count - 1].EndNode))
				{
					isComaptible = true;
					break;
				}
				else
				{
					// between 2 trips
					for (int i = 0; i < VehicleDuty.Trips.Count - 1; i++)
					{
						if (nonAssignedVDATrip.StartTime >= VehicleDuty.Trips[i].EndTime && nonAssignedVDATrip.EndTime <= VehicleDuty.Trips[i + 1].StartTime)
						{
							// This break leaves only the inner loop, but the flag is never reset,
							// so the result stays true.
							isComaptible = true;
							break;
						}
					}
				}
			}

			return isComaptible;
		}

		/// <summary>
		/// Trips that already belong to at least one duty are attached to the duty of their first
		/// one; all other trips are collected as unassigned.
		/// </summary>
		private void DefineAlgorithmInputExistingVehicleDuties(List<VDATrip> nonAssignedTrips, Trip trip, VDATrip vDATrip)
		{
			if (trip.GetVehicleDuties() != null && trip.GetVehicleDuties().Count > 0)
			{
				if (_data.VehicleDuties.Count == 0)
				{
					CreateExistingVehicleDuty(trip, vDATrip);
				}
				else
				{
					bool found = FindExistingVehicleDuty(trip, vDATrip);

					if (!found)
					{
						CreateExistingVehicleDuty(trip, vDATrip);
					}
				}
			}
			else
			{
				nonAssignedTrips.Add(vDATrip);
			}
		}

		/// <summary>
		/// Matches the key of the trip's first duty against the names of duties created so far and,
		/// on a match, links the VDATrip to that duty.
		/// </summary>
		private bool FindExistingVehicleDuty(Trip trip, VDATrip vDATrip)
		{
			bool found = false;

			foreach (VDAVehicleDuty vd in _data.VehicleDuties)
			{
				if (trip.GetVehicleDuties().Count > 0)
				{
					VehicleDuty td = trip.GetVehicleDuties()[0];
					if (td != null)
					{
						// check if td is already in the VehicleDuties list
						if (td.GetKey() == vd.Name)
						{
							vDATrip.VehicleDuty = vd;
							found = true;

							break;
						}
					}
				}
				
			}

			return found;
		}

		private void CreateExistingVehicleDuty(Trip trip, VDATrip vDATrip)
		{
			VDAVehicleDuty vd = new VDAVehicleDuty();
			VehicleDuty td = trip.GetVehicleDuties()[0];
			vd.Name = td.GetKey();
			// A non-null Color later tells CreateVehicleDuties that the duty already exists in the
			// schedule.
			vd.Color = td.Color.ToString();

			_data.VehicleDuties.Add(vd);

			// The Id is the 1-based position after adding, so the first duty gets 1.
			vd.Id = this._data.VehicleDuties.Count;
			vd.IsNew = false;
			vDATrip.VehicleDuty = vd;
		}

		private VDATrip DefineAlgorithmInputTrip(Trip trip)
		{
			VDATrip vDATrip = new VDATrip();

			vDATrip.Name = trip.GetKey();
			vDATrip.IsNew = false;
			// Trips on empty paths or without a line get no line; lines are deduplicated by key,
			// and the first trip on a line creates it.
			if (!trip.Path.IsEmpty && trip.Line != null)
			{
				VDALine line = GetVDALine(trip.Line);
				if (line == null)
				{
					vDATrip.Line = CreateLines(trip.Line);
				}
				else
				{
					vDATrip.Line = line;
				}
				
				
			}

			// Throws when no converted path matches the trip's path key and its start and end
			// nodes.
			vDATrip.Path = GetVDAPath(trip);

			IntTimeConverter inTimeconverter = new IntTimeConverter();
			vDATrip.StartTime = (int) inTimeconverter.ConvertTimeToInt(trip.StartTime, "hh:mm");
			vDATrip.EndTime = (int)inTimeconverter.ConvertTimeToInt(trip.EndTime, "hh:mm");

			// A zero path duration is set to the trip's span; a nonzero one is capped at it. Paths
			// are shared, so a path of 30 used by a trip spanning 20 becomes 20 for every trip on
			// that path.
			if (vDATrip.Path.Duration == 0)
			{
				vDATrip.Path.Duration = vDATrip.EndTime - vDATrip.StartTime;
			}
			else
			{
				if (vDATrip.EndTime - vDATrip.StartTime < vDATrip.Path.Duration)
				{
					vDATrip.Path.Duration = vDATrip.EndTime - vDATrip.StartTime;
				}
			}
			
			foreach (VehicleType vehicleType in trip.FeasibleVehicleTypes)
			{
				VDAVehicleType vDAVehicleType = new VDAVehicleType();
				vDAVehicleType.Name = vehicleType.Name;
				vDAVehicleType.Id = vehicleType.Id;
				// A vehicle type without a cost is given a cost of 1.
				if (vehicleType.Cost == null)
				{
					vDAVehicleType.Cost = 1;
				}
				else
				{
					vDAVehicleType.Cost = (int)vehicleType.Cost;
				}
				AddVehicleType(vDATrip, vDAVehicleType);
			}

			_data.Trips.Add(vDATrip);

			return vDATrip;
		}

		private VDALine GetVDALine(Line line)
		{
			foreach (VDALine vDALine in _data.Lines)
			{
				if (line.GetKey() == vDALine.Name)
				{
					return vDALine;
				}
			}

			return null;
		}

		private VDALine CreateLines(Line line)
		{
			VDALine vDALine = new VDALine();
			vDALine.Name = line.GetKey();

			_data.Lines.Add(vDALine);

			return vDALine;
		}
		/// <summary>
		/// The trip's own list is checked with Contains, while the global list is deduplicated by
		/// name, keeping the first instance seen. When the global list is empty, the type is added
		/// there and then counted once, so it is not added a second time.
		/// </summary>
		private void AddVehicleType(VDATrip vDATrip, VDAVehicleType vDAVehicleType)
		{
			if (!vDATrip.FeasibleVehicleTypes.Contains(vDAVehicleType))
			{
				vDATrip.FeasibleVehicleTypes.Add(vDAVehicleType);
			}

			if (_data.VehicleTypes.Count == 0)
			{
				_data.VehicleTypes.Add(vDAVehicleType);
			}

			int value = 0;

			foreach (var vehicleType in _data.VehicleTypes)
			{
				if (vehicleType.Name == vDAVehicleType.Name)
				{
					value++;
				}
			}

			if (value == 0)
			{
				_data.VehicleTypes.Add(vDAVehicleType);
			}
		}

		/// <summary>
		/// Because the match uses the trip's own start and end nodes, a trip that covers only part
		/// of a network path picks the matching sub-path.
		/// </summary>
		private VDAPath GetVDAPath(Trip trip)
		{
			foreach (VDAPath vDAPath in _data.Paths)
			{
				var startNode = GetVDANode(trip.StartNode);
				var endNode = GetVDANode(trip.EndNode);

				if (vDAPath.EndNode == endNode && vDAPath.StartNode == startNode && vDAPath.Name == trip.Path.GetKey())
				{
					return vDAPath;
				}
			}

			throw new Exception("The object with " + trip.GetKey() + " key was not found.");
		}

		/// <summary>
		/// Algorithm duties without a color are new. Each one is created, named and coloured by its
		/// 1-based index, and its trips are attached by name. Duties with a color are found by key
		/// and get only the trips they do not already hold. Trip names with no schedule trip are
		/// skipped.
		/// </summary>
		private void CreateVehicleDuties()
		{
			VehicleDutyAction vehicleDutyAction = new VehicleDutyAction(_world.GlDocument);
			
			Schedule schedule = _world.GlDocument.Schedule;
			
			for (int i = 0; i < _data.VehicleDuties.Count; i++)
			{
				VDAVehicleDuty vDATrips = _data.VehicleDuties[i];
				// create vehicle duty
				if (vDATrips.Color == null)
				{
					VehicleDuty item = schedule.CreateVehicleDuty();
					if (Resources != null)
					{
						item.Name = string.Format("{0} {1}", Resources["elementTypeName_VehicleDuty"],
						                          item.Id);
					}
					else
					{
						item.Name = string.Format("V {0}",
						                          item.Id);
					}
					
					item.Color = Utils.DefineColor(i + 1);

					foreach (VDATrip _trip in vDATrips.Trips)
					{
						Trip trip = schedule.GetTrip(_trip.Name);
						if (trip != null)
						{
							vehicleDutyAction.AddTrip(item, trip);
						}
					}
				}
				else // existing one, should be modified
				{
					// find the vehicle duty
					foreach (VehicleDuty td in schedule.VehicleDuties)
					{
						// found
						if (td.GetKey() == vDATrips.Name)
						{
							foreach (VDATrip _trip in vDATrips.Trips)
							{
								// check if it was already added
								bool found = false;
								foreach (Trip tripTmp in td.Trips)
								{
									if (tripTmp == schedule.GetTrip(_trip.Name))
									{
										found = true;
										break;
									}
								}
								// if not, add it to the vehicle duty
								if (!found && schedule.GetTrip(_trip.Name) != null)
								{
									vehicleDutyAction.AddTrip(td, schedule.GetTrip(_trip.Name));
								}
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first empty network path with the same start and end node keys, or null.
		/// </summary>
		private Path HasPath(VDAPath tripPath)
		{
			Network network = _world.GlDocument.Network;

			foreach (Path path in network.Paths)
			{
				if (path.IsEmpty && path.StartNode.GetKey() == tripPath.StartNode.Name && path.EndNode.GetKey() == tripPath.EndNode.Name)
				{
					return path;
				}
			}

			return null;
		}

		private Node GetNode(VDANode vDANode)
		{
			Network network = _world.GlDocument.Network;

			foreach (Node node in network.Nodes)
			{
				if (vDANode.Name == node.GetKey())
				{
					return node;
				}
			}

			return null;
		}

		/// <summary>
		/// Creates a schedule trip without a line on the given path, with one passing time per path
		/// node. Only the nodes matching the VDATrip's start and end get a time and are marked
		/// used; if both are the same node, the start time wins because it is set last.
		/// </summary>
		private Trip CreateTrip(Path path, VDATrip vDATrip)
		{
			Schedule schedule = _world.GlDocument.Schedule;
			Trip trip = schedule.CreateTrip();
			trip.Path = path;
			trip.Line = null;

			vDATrip.Name = trip.GetKey();

			foreach (PathNode pathNode in path.PathNodes)
			{
				PassingTime passingTime = trip.CreatePassingTime(pathNode.Node, null, false, pathNode.Node.IsReliefPoint);

				// check if it is the end node of a VDATrip
				if (pathNode.Node.GetKey() == vDATrip.EndNode.Name)
				{
					passingTime.Time = (int) vDATrip.EndTime;
					passingTime.IsUsed = true;
				}

				// check if it is the start node of a VDATrip
				if (pathNode.Node.GetKey() == vDATrip.StartNode.Name)
				{
					passingTime.Time = (int) vDATrip.StartTime;
					passingTime.IsUsed = true;
				}
			}

			return trip;
		}

		/// <summary>
		/// Only new empty trips are materialised. Each reuses an empty path between the same nodes,
		/// or the parent path for a sub-path, or else a new two-node empty path whose end node
		/// carries EndTime − StartTime.
		/// </summary>
		private void CreateEmptyTrips()
		{
			Network network = _world.GlDocument.Network;

			foreach (VDATrip vDATrip in _data.Trips)
			{
				
				if (vDATrip.IsEmpty && vDATrip.IsNew)
				{
					Trip trip;
					Path path = HasPath(vDATrip.Path);
					if (path != null)
					{
						trip = CreateTrip(path, vDATrip);
					}
					else if (vDATrip.Path.IsSubPath)
					{
						path = GetPath(vDATrip.Path.Name);
						trip = CreateTrip(path, vDATrip);
					}
					else
					{
						path = network.CreatePath();
						path.IsEmpty = true;
						path.CreatePathNode(this.GetNode(vDATrip.StartNode), 0, 0);
						path.CreatePathNode(this.GetNode(vDATrip.EndNode), (int)(vDATrip.EndTime - vDATrip.StartTime), 0);
						trip = CreateTrip(path, vDATrip);
					}
					trip.IsEmpty = true;
					trip.IsGenerated = true;
				}
			}
		}

		/// <summary>
		/// Throws when no network path has the key.
		/// </summary>
		private Path GetPath(string pathKey)
		{
			Network network = _world.GlDocument.Network;

			foreach (Path path in network.Paths)
			{
				if (path.GetKey() == pathKey)
				{
					return path;
				}
			}

			throw new Exception("Cannot find the path");
		}
		#endregion Private Methods
	}
}
