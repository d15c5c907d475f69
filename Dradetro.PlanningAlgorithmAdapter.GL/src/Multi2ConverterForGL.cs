/*
 * Translates between the document's GL world (a network of nodes and paths plus a schedule of
 * trips and vehicle duties) and the VDAData model for the vehicle-duty algorithm, and applies the
 * algorithm's result back. Convert fills VDAData in a fixed order: nodes, then paths and
 * sub-paths, then trips with their lines, vehicle types and existing duties. Each step looks up
 * objects the previous one added. ConvertBack first turns new empty trips into schedule trips,
 * then builds or extends vehicle duties. Both store their inputs in _world and _data, which every
 * helper reads, so an instance handles one conversion at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MathNet.Numerics.LinearAlgebra;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;
using Dradetro.WPF.UI.Converters;
using Path = LanvoLor.Domain.Network.Path;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    public class Multi2ConverterForGL
    {
        #region Properties & members

        /// <summary>
        /// Set at the start of Convert or ConvertBack and read by every helper below to reach the
        /// conversion in progress.
        /// </summary>
        private GlWorld _world;
        private VDAData _data;
        /// <summary>
        /// Default stop limits read from the schedule parameters in Convert. When a parameter has
        /// no value, they keep whatever an earlier Convert on this instance stored, or 0 on a new
        /// instance.
        /// </summary>
        private double maxStopTime;
        private double minDepotStopTime;
        #endregion

        public Multi2ConverterForGL()
        {
        }

        /// <summary>
        /// Static, so shared by every converter. When set, new duties are named from its
        /// elementTypeName_VehicleDuty entry; otherwise they are named "V" plus the duty id.
        /// </summary>
        public static ResourceDictionary Resources { get; set; }

        public virtual event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// The exact type check rejects subclasses of GlWorld. The given parameters object is
        /// stored in the result as is, and its AllowDutyCompletion decides whether trips already on
        /// duties are included.
        /// </summary>
        public object Convert(object obj, ACSAlgorithmParameter parameters)
        {
            if (obj.GetType() != typeof(GlWorld))
                throw new NotSupportedException("The type is not supported.");

            _world = (GlWorld)obj;
            this._data = new VDAData();
            this._data.Parameters = parameters;
            // Only the first value of each parameter is used; if there is no value, the field
            // stays unchanged.
            List<ParameterValue> parValue = _world.GlDocument.Schedule.GetParametersValues(_world.GlDocument.Config.GetParameterByName("G_MaxTerminusStopTime"));
            if (parValue.Count != 0)
            {
                maxStopTime = parValue[0].Value.Value;
            }
            parValue = _world.GlDocument.Schedule.GetParametersValues(_world.GlDocument.Config.GetParameterByName("G_MinDepotStopTime"));
            if (parValue.Count != 0)
            {
                minDepotStopTime = parValue[0].Value.Value;
            }
            this._data.MinDepotStopTime = minDepotStopTime;
            // Order matters: paths resolve their end nodes through _data.Nodes, and trips resolve
            // their path through _data.Paths. A lookup against a list not yet filled would give
            // null or throw.
            CreateNodes();
            CreatePaths();
            CreateTrip(parameters.AllowDutyCompletion);

            return this._data;
        }

        public object ConvertBack(object obj, object destination)
        {
            // Reference equality: passing the same object twice returns it without any changes.
            if (obj == destination)
                return destination;

            // obj must be exactly VDAData, while destination may be GlWorld or a subclass of it.
            if (obj.GetType() != typeof(VDAData))
                throw new NotSupportedException("The object type is not supported.");
            if (destination is GlWorld == false)
                throw new NotSupportedException("The destination type is not supported.");

            _world = (GlWorld)destination;
            this._data = (VDAData)obj;

            // Empty trips come first because CreateTrip renames each new VDATrip to the key of the
            // schedule trip it creates, and CreateVehicleDuties finds schedule trips by that name.
            // In the other order, the new empty trips would not be found and would be left out of
            // their duties.
            CreateEmptyTrips();
            CreateVehicleDuties();

            return _world;
        }

        #region CreateDataElements
        private void CreateNodes()
        {
            Network network = _world.GlDocument.Network;
            foreach (Node node in network.Nodes)
            {
                VDANode vdaNode = new VDANode();
                vdaNode.Key = node.GetKey();
                vdaNode.Name = node.Name;
                vdaNode.IsDepot = node.IsDepot;
                // A node's own limit wins. Otherwise depots get int.MaxValue, in effect no limit,
                // and other nodes get the schedule default truncated to int, so 12.7 becomes 12.
                if (node.MaxStopTime != null)
                {
                    vdaNode.MaxStopTime = node.MaxStopTime.Value;
                }
                else
                {
                    if (vdaNode.IsDepot)
                    {
                        vdaNode.MaxStopTime = int.MaxValue;
                    }
                    else
                    {
                        vdaNode.MaxStopTime = (int)maxStopTime;
                    }
                }

                this._data.Nodes.Add(vdaNode);
            }
        }

        private void CreatePaths()
        {
            Network network = _world.GlDocument.Network;
            foreach (Path path in network.Paths)
            {
                // The whole path is added first, with its TotalDuration truncated to int.
                VDAPath vdaPath = new VDAPath();

                vdaPath.Name = path.GetKey();
                vdaPath.IsEmpty = path.IsEmpty;
                vdaPath.StartNode = GetVDANode(path.StartNode);
                vdaPath.EndNode = GetVDANode(path.EndNode);
                vdaPath.Duration = (int)path.TotalDuration;
                this._data.Paths.Add(vdaPath);


                // For a path with more than two nodes, every contiguous section between two of its
                // nodes is also added as a sub-path, except the one spanning the whole path, which
                // is already there. With four nodes (indices 0 to 3) that gives (0,1), (0,2),
                // (1,2), (1,3) and (2,3): five sub-paths, or n(n−1)/2 − 1 in general.
                if (path.PathNodesCount > 2)
                {
                    for (int iStart = 0; iStart <= path.PathNodesCount - 2; iStart++)
                    {
                        for (int iEnd = 1; iEnd <= path.PathNodesCount - 1; iEnd++)
                        {
                            if (iStart == 0 && iEnd == path.PathNodesCount - 1)
                            {
                                continue;
                            }
                            // iEnd restarts at 1 for every iStart, so this drops the pairs that
                            // are not in forward order.
                            if (iStart < iEnd)
                            {
                                VDAPath vdaIncompletePath = new VDAPath();
                                // Sub-paths keep the parent's key as Name, so Name alone does not
                                // tell them apart. GetVDAPath also compares end nodes, and
                                // CreateEmptyTrips uses the Name to find the parent path.
                                vdaIncompletePath.Name = path.GetKey();
                                vdaIncompletePath.IsEmpty = path.IsEmpty;
                                IList<IElement> pathNodesList = path.GetList("PathNodes");                                
                                vdaIncompletePath.StartNode = GetVDANode(((PathNode)pathNodesList[iStart]).Node);
                                var endNode = (PathNode)pathNodesList[iEnd];
                                vdaIncompletePath.EndNode = GetVDANode(endNode.Node);
                                vdaIncompletePath.IsSubPath = true;
                                int tempDuration = 0;
                                // A section's duration is the sum of the node durations after its
                                // start node, up to and including its end node, with a missing
                                // duration counted as 0. With node durations –, 5, 7, 3, section
                                // (1,3) gets 7 + 3 = 10.
                                for (int i = iStart + 1; i <= iEnd; i++)
                                {
                                    if (((PathNode)pathNodesList[i]).Duration != null)
                                    {
                                        tempDuration += ((PathNode)pathNodesList[i]).Duration.Value;
                                    }
                                }
                                vdaIncompletePath.Duration = tempDuration;
                                this._data.Paths.Add(vdaIncompletePath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by key that returns the first match, or null when the node is not in
        /// _data.Nodes.
        /// </summary>
        private VDANode GetVDANode(Node node)
        {
            foreach (VDANode vdaNode in this._data.Nodes)
                if (vdaNode.Key == node.GetKey())
                    return vdaNode;
            return null;
        }

        #region CreateLists
        private void CreateTrip(bool AllowDutyCompletion)
        {
            List<VDATrip> nonAssignedTrips = new List<VDATrip>();
            Schedule schedule = _world.GlDocument.Schedule;
            foreach (Trip trip in schedule.Trips)
            {
                // Unless AllowDutyCompletion is set, trips already on a vehicle duty are left out.
                // With it set, they are passed in and tied to their existing duty.
                if (trip.VehicleDutyList.Count > 0 && !AllowDutyCompletion)
                    continue;

                VDATrip vDATrip = DefineAlgorithmInputTrip(trip);

                DefineAlgorithmInputExistingVehicleDuties(nonAssignedTrips, trip, vDATrip);
            }
        }

        /// <summary>
        /// Sorts the list in place by StartTime, ascending, with an iterative quicksort. Each pass
        /// pops a range, partitions it around the middle element's start time, and pushes each side
        /// that still holds two or more elements; the loop stops when the stack is empty. Slot 0 of
        /// the stack arrays is never used, because the pointer starts at 1 and 0 means empty. Trips
        /// with equal start times may end up in any order.
        /// </summary>
        public static void OrderTrips(List<VDATrip> tripList)
        {
            // An int array is used here as the range stack, sized to the trip count.
            int[] stackLeft = new int[tripList.Count];
            int[] stackRight = new int[tripList.Count];

            int stackPointer = 1;
            stackLeft[stackPointer] = 0;
            stackRight[1] = tripList.Count - 1;

            bool sortContinue = true;

            while (sortContinue)
            {
                int l = stackLeft[stackPointer];
                int j = l;
                int r = stackRight[stackPointer--];
                int i = r;
               
                double pivot = tripList[((l + r) / 2)].StartTime;

                // j moves right past smaller start times and i moves left past larger ones. A pair
                // on the wrong sides is swapped, and the loop ends when the two cross.
                do
                {
                    while (tripList[j].StartTime < pivot)
                    {
                        j++;
                    }

                    while (tripList[i].StartTime > pivot)
                    {
                        i--;
                    }

                    if (j <= i)
                    {
                        SwapTripInList(j, i, tripList);

                        j++; i--;
                    }
                }
                while (j <= i);

                if (l < i)
                {
                    stackLeft[++stackPointer] = l;
                    stackRight[stackPointer] = i;
                }

                if (r > j)
                {
                    stackLeft[++stackPointer] = j;
                    stackRight[stackPointer] = r;
                }

                if (stackPointer == 0)
                {
                    sortContinue = false;
                }
                else
                {
                    sortContinue = true;
                }
            }
        }

        private static void SwapTripInList(int i, int j, List<VDATrip> tripList)
        {
            VDATrip tempItem = tripList[i];
            tripList[i] = tripList[j];
            tripList[j] = tempItem;
        }

        /// <summary>
        /// Returns true as soon as one unassigned trip fits into the duty: wholly before its first
        /// trip, wholly after its last trip, or inside a gap between two consecutive trips. At the
        /// duty's ends, touching times count only when the nodes also match; the gap check compares
        /// times only. It reads Trips as ordered by time and needs at least one trip. Example: with
        /// duty trips 480–540 and 600–660, a trip 545–590 fits the gap.
        /// </summary>
        private bool AreNonAssignedTripsCompatibleToExistingVehicleDuties(List<VDATrip> nonAssignedTrips, VDAVehicleDuty VehicleDuty)
        {
            bool canAssigned = false;

            foreach (VDATrip trip in nonAssignedTrips)
            {
                if (trip.StartTime < VehicleDuty.Trips[0].StartTime)
                {
                    if (trip.EndTime < VehicleDuty.Trips[0].StartTime
                                         || (trip.EndTime == VehicleDuty.Trips[0].StartTime
                                         && trip.EndNode == VehicleDuty.Trips[0].StartNode))
                    {
                        canAssigned = true;
                        break;
                    }
                }

                if (trip.StartTime > VehicleDuty.Trips[VehicleDuty.Trips.Count - 1].EndTime
                                     || (trip.StartTime == (VehicleDuty.Trips[VehicleDuty.Trips.Count - 1].EndTime)
                                     && trip.StartNode == VehicleDuty.Trips[VehicleDuty.Trips.Count - 1].EndNode))
                {
                    canAssigned = true;
                    break;
                }

                for (int i = 0; i < VehicleDuty.Trips.Count - 1; i++)
                {
                    if (trip.StartTime >= VehicleDuty.Trips[i].EndTime
                        && trip.EndTime <= VehicleDuty.Trips[i + 1].StartTime)
                    {
                        canAssigned = true;
                        break;
                    }
                }
                if (canAssigned)
                {
                    break;
                }
            }

            return canAssigned;
        }

        /// <summary>
        /// Only the trip's first vehicle duty is considered. Each duty key yields one
        /// VDAVehicleDuty, created the first time it is seen and reused for later trips of the same
        /// duty. Trips with no duty go into nonAssignedTrips.
        /// </summary>
        private void DefineAlgorithmInputExistingVehicleDuties(List<VDATrip> nonAssignedTrips, Trip trip, VDATrip vDATrip)
        {
            if (trip.GetVehicleDuties() != null && trip.GetVehicleDuties().Count > 0)
            {
                if (this._data.VehicleDuties.Count == 0)
                {
                    CreateExistingVehicleDuty(trip, vDATrip);
                }

                else if (FindExistingVehicleDuty(trip, vDATrip) == false)
                {
                    CreateExistingVehicleDuty(trip, vDATrip);
                }
            }
            else
            {
                nonAssignedTrips.Add(vDATrip);
            }
        }

        private bool FindExistingVehicleDuty(Trip trip, VDATrip vDATrip)
        {
            bool found = false;

            foreach (VDAVehicleDuty vdaVehicleDuty in this._data.VehicleDuties)
            {
                if (trip.GetVehicleDuties().Count > 0)
                {
                    VehicleDuty vehicleDuty = trip.GetVehicleDuties()[0];
                    if (vehicleDuty is not null && vehicleDuty.GetKey() == vdaVehicleDuty.Name)
                    {
                        vDATrip.VehicleDuty = vdaVehicleDuty;
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// The Id is set after adding, so it equals the duty's 1-based position in the list.
        /// Setting Color marks the duty as existing, because CreateVehicleDuties treats duties
        /// without a Color as new ones to create.
        /// </summary>
        private void CreateExistingVehicleDuty(Trip trip, VDATrip vDATrip)
        {
            VDAVehicleDuty vDAVehicleDuty = new VDAVehicleDuty();
            VehicleDuty vehicleDuty = trip.GetVehicleDuties()[0];
            vDAVehicleDuty.Name = vehicleDuty.GetKey();
            vDAVehicleDuty.Color = vehicleDuty.Color.ToString();
            this._data.VehicleDuties.Add(vDAVehicleDuty);
            vDAVehicleDuty.Id = this._data.VehicleDuties.Count;
            vDAVehicleDuty.IsNew = false;
            vDATrip.VehicleDuty = vDAVehicleDuty;
        }

        private VDATrip DefineAlgorithmInputTrip(Trip trip)
        {
            VDATrip vDATrip = new VDATrip();
            vDATrip.Name = trip.GetKey();
            vDATrip.IsNew = false;
            // Only trips on non-empty paths carry a line, and lines are shared by key, one VDALine
            // per line.
            if (trip.Path.IsEmpty == false)
            {
                if (trip.Line is not null)
                {
                    VDALine vdaLine = GetVDALine(trip.Line);
                    if (vdaLine is null)
                    {
                        vDATrip.Line = CreateLines(trip.Line);
                    }
                    else
                    {
                        vDATrip.Line = vdaLine;
                    }
                }
            }
            vDATrip.Path = GetVDAPath(trip);

            IntTimeConverter intTimeConverter = new IntTimeConverter();
            vDATrip.StartTime = (int)intTimeConverter.ConvertTimeToInt(trip.StartTime, "hh:mm");
            vDATrip.EndTime = (int)intTimeConverter.ConvertTimeToInt(trip.EndTime, "hh:mm");

            // A zero path duration takes the trip's span, and a longer duration is cut down to it;
            // for example, duration 30 with times 480 and 505 becomes 25. The VDAPath is shared,
            // so this change applies to every trip on that path, and a later trip with a shorter
            // span shortens it again.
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
                // A vehicle type with no cost counts as costing 1.0.
                if (vehicleType.Cost is null)
                    vDAVehicleType.Cost = 1.0;
                else
                    vDAVehicleType.Cost = (double)vehicleType.Cost;
                AddVehicleType(vDATrip, vDAVehicleType);
            }

            this._data.Trips.Add(vDATrip);

            return vDATrip;
        }

        private VDALine GetVDALine(Line line)
        {
            foreach (VDALine vdaLine in this._data.Lines)
            {
                if (line.GetKey() == vdaLine.Name)
                {
                    return vdaLine;
                }
            }
            return null;
        }

        private VDALine CreateLines(Line line)
        {
            VDALine vdaLine = new VDALine();
            vdaLine.Name = line.GetKey();
            this._data.Lines.Add(vdaLine);
            return vdaLine;
        }

        /// <summary>
        /// Vehicle types are shared by name. The first instance seen is kept in _data.VehicleTypes
        /// and linked to the trip, and a later object with the same name is set aside in favour of
        /// it. The Contains check keeps a trip from listing the same type twice.
        /// </summary>
        private void AddVehicleType(VDATrip vDATrip, VDAVehicleType vDAVehicleType)
        {
            List<VDAVehicleType> rslt = this._data.VehicleTypes.FindAll(delegate (VDAVehicleType m) { return m.Name == vDAVehicleType.Name; });

            if (rslt.Count == 0)
            {
                this._data.VehicleTypes.Add(vDAVehicleType);
                if (vDATrip.FeasibleVehicleTypes.Contains(vDAVehicleType) == false)
                {
                    vDATrip.FeasibleVehicleTypes.Add(vDAVehicleType);
                }
            }
            else
            {
                vDAVehicleType = rslt[0];
                if (vDATrip.FeasibleVehicleTypes.Contains(vDAVehicleType) == false)
                {
                    vDATrip.FeasibleVehicleTypes.Add(vDAVehicleType);
                }
            }
        }

        /// <summary>
        /// Matches on the path key and on the trip's start and end nodes, so a trip that runs only
        /// part of its path gets the matching sub-path. Throws when no path matches.
        /// </summary>
        private VDAPath GetVDAPath(Trip trip)
        {
            foreach (VDAPath vdaPath in this._data.Paths)
            {
                var startNode = GetVDANode(trip.StartNode);
                var endNode = GetVDANode(trip.EndNode);

                if ((vdaPath.EndNode == endNode) && (vdaPath.StartNode == startNode) && vdaPath.Name == trip.Path.GetKey())
                    return vdaPath;
            }
            throw new Exception("The object with " + trip.GetKey() + " key was not found.");
        }
        #endregion

        #endregion

        #region UpdateDataElements
        private void CreateVehicleDuties()
        {
            VehicleDutyAction vDAction = new VehicleDutyAction(_world.GlDocument);
            Schedule schedule = _world.GlDocument.Schedule;

            for (int m = 0; m < this._data.VehicleDuties.Count; m++)
            {
                VDAVehicleDuty vdaVehicleDuty = this._data.VehicleDuties[m];
                // Duties without a Color came from the algorithm. Each becomes a new schedule duty
                // whose notes list the feasible type names one per line and whose colour comes
                // from its position m + 1. Its trips are added by name, skipping names the
                // schedule does not know. Duties with a Color map to the schedule duty with the
                // same key, which only gains trips it does not yet hold; none are removed.
                if (vdaVehicleDuty.Color == null)
                {
                    VehicleDuty vehicleDuty = schedule.CreateVehicleDuty();
                    foreach (VDAVehicleType vDAVT in vdaVehicleDuty.FeasibleTypes)
                        vehicleDuty.Notes = vehicleDuty.Notes + vDAVT.Name + "\n";
                    if (Resources != null)
                    {
                        vehicleDuty.Name = String.Format("{0} {1}", Resources["elementTypeName_VehicleDuty"], vehicleDuty.Id);
                    }
                    else
                    {
                        vehicleDuty.Name = String.Format("V {0}", vehicleDuty.Id);
                    }
                    vehicleDuty.Color = Utils.DefineColor(m + 1);
                    foreach (VDATrip vdaTrip in vdaVehicleDuty.Trips)
                    {
                        Trip trip = schedule.GetTrip(vdaTrip.Name);
                        if (trip is not null)
                        {
                            vDAction.AddTrip(vehicleDuty, trip);
                        }
                    }
                }
                else
                {
                    foreach (VehicleDuty vehicleDuty in schedule.VehicleDuties)
                        if (vehicleDuty.GetKey() == vdaVehicleDuty.Name)
                        {
                            foreach (VDATrip vdaTrip in vdaVehicleDuty.Trips)
                            {
                                bool isNewTrip = true;
                                foreach (Trip tripInVd in vehicleDuty.Trips)
                                {
                                    if (tripInVd == schedule.GetTrip(vdaTrip.Name))
                                    {
                                        isNewTrip = false;
                                        break;
                                    }
                                }
                                if (isNewTrip && schedule.GetTrip(vdaTrip.Name) is not null)
                                    vDAction.AddTrip(vehicleDuty, schedule.GetTrip(vdaTrip.Name));
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Finds the first existing empty path joining the same start and end node keys, so a new
        /// empty trip reuses it. Service paths are not considered, and the result is null when no
        /// such path exists.
        /// </summary>
        private Path HasPath(VDAPath tripPath)
        {
            Network network = _world.GlDocument.Network;
            foreach (Path path in network.Paths)
            {
                if (path.IsEmpty && path.StartNode.GetKey() == tripPath.StartNode.Key && path.EndNode.GetKey() == tripPath.EndNode.Key)
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a VDANode back to the network node with the same key, or null when none matches.
        /// </summary>
        private Node GetNode(VDANode vDANode)
        {
            Network network = _world.GlDocument.Network;
            foreach (Node node in network.Nodes)
            {
                if (vDANode.Key == node.GetKey())
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the new trip one passing time per path node, but only nodes whose key equals the
        /// VDATrip's start or end get a time and are marked used. The start check runs second, so
        /// on a path that starts and ends at the same node, every occurrence of that node gets the
        /// start time.
        /// </summary>
        private Trip CreateTrip(Path path, VDATrip vDATrip)
        {
            Schedule schedule = _world.GlDocument.Schedule;
            Trip trip = schedule.CreateTrip();
            trip.Path = path;
            trip.Line = null;

            // Renaming the VDATrip to the new trip's key is what lets CreateVehicleDuties find
            // this trip later through schedule.GetTrip.
            vDATrip.Name = trip.GetKey();

            foreach (IElement element in path.PathNodes)
            {
                PathNode pathNode = (PathNode)element;
                PassingTime passingTime = trip.CreatePassingTime(pathNode.Node, null, false, pathNode.Node.IsReliefPoint);
                if (pathNode.Node.GetKey() == vDATrip.EndNode.Key)
                {
                    passingTime.Time = (int)vDATrip.EndTime;
                    passingTime.IsUsed = true;
                }
                if (pathNode.Node.GetKey() == vDATrip.StartNode.Key)
                {
                    passingTime.Time = (int)vDATrip.StartTime;
                    passingTime.IsUsed = true;
                }
            }
            return trip;
        }

        private void CreateEmptyTrips()
        {
            Network network = _world.GlDocument.Network;
            Schedule schedule = _world.GlDocument.Schedule;
            foreach (VDATrip vdaTrip in this._data.Trips)
            {
                // Only empty trips flagged as new by the algorithm become schedule trips; the
                // other trips already exist in the schedule.
                if (vdaTrip.IsEmpty && vdaTrip.IsNew)
                {
                    Trip trip;
                    Path path = HasPath(vdaTrip.Path);
                    if (path is not null)
                    {
                        trip = CreateTrip(path, vdaTrip);
                    }
                    else
                    {
                        //Incomplete Path, path included in another path
                        if (vdaTrip.Path.IsSubPath)
                        {
                            // A sub-path carries its parent's key, so the trip is placed on the
                            // whole parent path, and CreateTrip then times only its start and end
                            // nodes.
                            path = GetPath(vdaTrip.Path.Name);
                        }
                        else
                        {
                            // Otherwise a new empty path is built with just the two end nodes, and
                            // the second node takes the trip's span as its duration.
                            path = network.CreatePath();
                            path.IsEmpty = true;
                            path.CreatePathNode(GetNode(vdaTrip.StartNode), 0, 0);
                            path.CreatePathNode(GetNode(vdaTrip.EndNode), ((int)(vdaTrip.EndTime - vdaTrip.StartTime)), 0);
                        }
                        trip = CreateTrip(path, vdaTrip);
                    }
                    trip.IsEmpty = true;
                    trip.IsGenerated = true;

                    // When the two ends differ and neither is a depot, Orientation is not set
                    // here.
                    if (vdaTrip.StartNode == vdaTrip.EndNode)
                    {
                        trip.Orientation = 3; // "Round" in the Orientation enum of the model
                    }
                    else if (vdaTrip.StartNode.IsDepot)
                    {
                        trip.Orientation = 1; // "Go"
                    }
                    else if (vdaTrip.EndNode.IsDepot)
                    {
                        trip.Orientation = 2; // "Return"
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a network path by key and throws if no path has it.
        /// </summary>
        private Path GetPath(string pathKey)
        {
            Network network = _world.GlDocument.Network;
            foreach (Path path in network.Paths)
            {
                if (path.GetKey() == pathKey)
                    return path;
            }
            throw new Exception("Cannot find the path");
        }
        #endregion
    }
}
