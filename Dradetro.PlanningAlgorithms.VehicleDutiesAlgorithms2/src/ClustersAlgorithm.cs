/*
 * Builds vehicle duties by repeatedly pairing trips, or groups of trips, through an assignment
 * over a cost matrix, then turns the resulting groups into duties on the shared VDAData. Generate
 * seeds a cluster list from unassigned trips and from one spanning trip per existing duty. It
 * builds a square matrix with DefineClustersCostMatrix, where Double.MaxValue marks a pair that
 * cannot be joined, and passes it to the constructor's HungarianAlgorithm. While any assigned pair
 * has a finite cost, Cluster merges those pairs (ClusterTrips in the first round, ClusterClusters
 * afterwards), UpdateClusterList replaces the cluster list and drops duties contained in larger
 * ones, and the matrix is rebuilt. Clusters and duties share state by reference: merging appends
 * to a VDAVehicleDuty's Trips list and repoints trips with SetVehicleDuty, so later costs read the
 * lists as changed by earlier rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;
using Dradetro.PlanningAlgorithmIntegration.Base;
using MathNet.Numerics.LinearAlgebra;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2
{
    public class ClustersAlgorithm
    {
        /// <summary>
        /// Supplies every trip-level operation used here: compatibility tests, empty-trip creation,
        /// trip and assignment costs, trip ordering, vehicle-type selection and the assignment
        /// solver.
        /// </summary>
        private VehicleDutiesConstructor _vehiclesDutiesConstructor;

        /// <summary>
        /// Both input and output of Generate: its trips and existing duties are read and mutated in
        /// place, new duties are appended to its VehicleDuties, and its Parameters supply the
        /// penalties and limits used in the cost formulas.
        /// </summary>
        private VDAData _data;

        /// <summary>
        /// Stores both references as given, without checks; nothing is computed until Generate is
        /// called.
        /// </summary>
        public ClustersAlgorithm(VehicleDutiesConstructor constructor, VDAData data)
        {

            _vehiclesDutiesConstructor = constructor;
            _data = data;
        }

        /// <summary>
        /// Replacing the data also changes what Parameters returns, because that property reads
        /// through this field on every access.
        /// </summary>
        public VDAData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        private ACSAlgorithmParameter Parameters
        {
            get
            {
                return _data.Parameters;
            }
        }

        /// <summary>
        /// True when the trip is in the cluster's duty trip list. Throws a bare Exception when that
        /// duty has no trips, so callers must only pass clusters whose duty holds at least one
        /// trip.
        /// </summary>
        private bool IsTripInCluster(VDATrip trip, VDATrip cluster)
        {

            if (cluster.VehicleDuty.Trips.Count == 0)
            {

                throw new Exception();
            }
            if (cluster.VehicleDuty.Trips.Contains(trip))
            {

                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether the trips of cluster2 appear as a consecutive run inside cluster1's
        /// duty, starting where cluster2's first trip sits in cluster1. The loop stops at whichever
        /// list ends first, so only the overlap is compared: cluster1 [A,B,C] and cluster2 [B,C,D]
        /// give start 1, C matches C at i=1, and i=2 ends the loop because 1+2 is not below 3, so
        /// the result is true. A first trip missing from cluster1 gives false.
        /// </summary>
        private bool IsClusterContainedInCluster(VDATrip cluster1, VDATrip cluster2)
        {

            bool isCluster2ContainedInCluster1 = false;
            VDATrip firstTripInCluster2 = cluster2.VehicleDuty.Trips[0];

            if (IsTripInCluster(firstTripInCluster2, cluster1))
            {

                isCluster2ContainedInCluster1 = true;
                int start = cluster1.VehicleDuty.Trips.IndexOf(firstTripInCluster2);

                for (int i = 1; i < cluster2.VehicleDuty.Trips.Count && start + i < cluster1.VehicleDuty.Trips.Count; i++)
                {

                    if (cluster2.VehicleDuty.Trips[i] != cluster1.VehicleDuty.Trips[start + i])
                    {

                        isCluster2ContainedInCluster1 = false;
                        break;
                    }
                }
            }
            return isCluster2ContainedInCluster1;
        }

        /// <summary>
        /// Needs at least one trip in cluster2's duty, since its first trip is read before any
        /// check. Returns false as soon as that trip is missing from cluster1; otherwise the result
        /// is that of the run comparison in IsClusterContainedInCluster.
        /// </summary>
        private bool IsClusterInCluster(VDATrip cluster1, VDATrip cluster2)
        {

            VDATrip firstTripInCluster2 = cluster2.VehicleDuty.Trips[0];

            if (!IsTripInCluster(firstTripInCluster2, cluster1))
            {

                return false;
            }
            if (!IsClusterContainedInCluster(cluster1, cluster2))
            {

                return false;
            }
            return true;
        }

        private bool IsTripInVDCluster(VDATrip trip, VDAVehicleDuty cluster)
        {

            return cluster.Trips.Contains(trip);
        }

        /// <summary>
        /// True when every trip of bd2 is also in bd1, counting each entry of bd2 once; trip order
        /// and extra trips in bd1 do not matter. An empty bd2 gives 0 == 0 and so counts as
        /// contained in any duty.
        /// </summary>
        private bool IsVDClusterInVDCluster(VDAVehicleDuty bd1, VDAVehicleDuty bd2)
        {

            int count = 0;

            foreach (VDATrip trip in bd2.Trips)
            {

                if (IsTripInVDCluster(trip, bd1))
                {

                    count++;
                }
            }

            return count == bd2.Trips.Count;
        }

        /// <summary>
        /// Two clusters can be joined with cluster2 after cluster1 only if they share a feasible
        /// vehicle type; given that, any one of three cases is enough: the end of cluster1 is time
        /// compatible with the start of cluster2, the last trip of cluster1 is the very trip that
        /// starts cluster2, or cluster2 already runs inside cluster1's duty. Both duties need at
        /// least one trip, since first and last trips are read up front.
        /// </summary>
        private bool AreClustersCompatible(VDATrip cluster1, VDATrip cluster2)
        {

            VDATrip endTripCluster1 = cluster1.VehicleDuty.Trips[cluster1.VehicleDuty.Trips.Count - 1];
            VDATrip startTripCluster2 = cluster2.VehicleDuty.Trips[0];

            if (_vehiclesDutiesConstructor.CountCommonFeasibleVehicleTypes(cluster1, cluster2) > 0)
            {

                // Arguments go as (later start trip, earlier end trip), the same order
                // ClusterTrips uses in AreTripsTimeCompatible(trip2, trip1).
                if (_vehiclesDutiesConstructor.AreTripsTimeCompatible(startTripCluster2, endTripCluster1))
                {

                    return true;
                }
                // Reached when the time test fails; clusters that already share a boundary trip
                // may still be joined.
                if (endTripCluster1 == startTripCluster2)
                {

                    return true;
                }
                if (IsClusterInCluster(cluster1, cluster2))
                {

                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads the solver's output as 1-based indices, hence the -1 on each. Returns true on the
        /// first assigned cell below Double.MaxValue; empty arrays, or an assignment made only of
        /// Double.MaxValue cells, return false, which ends the clustering loop in Generate.
        /// </summary>
        private bool IsPossibleToCluster(Matrix<double> cost, int[] assignedRow, int[] assignedColumn)
        {
            bool possibleToCluster = false;

            for (int i = 0; i < assignedRow.Length; i++)
            {

                if (cost[assignedRow[i] - 1, assignedColumn[i] - 1] < Double.MaxValue)
                {

                    possibleToCluster = true;
                    break;
                }
            }

            return possibleToCluster;
        }

        /// <summary>
        /// Joins two single trips, trip2 following trip1, in the first round. The merged trips
        /// share one VDAVehicleDuty: trip1's duty, or trip2's when trip2 already belongs to an
        /// existing duty. The result is a new VDATrip covering the merged duty from its first start
        /// to its last end, except where trip2's existing duty absorbs trip1, which returns trip2
        /// itself. Two new incompatible trips, or two trips already in the same existing duty,
        /// throw a bare Exception.
        /// </summary>
        private VDATrip ClusterTrips(VDATrip trip1, VDATrip trip2)
        {

            VDATrip newCluster = new VDATrip();

            // Compatibility needs both a time fit with trip2 after trip1 and a vehicle type
            // feasible for both; when either fails, the branches further down still merge trips
            // that have an existing duty.
            if (_vehiclesDutiesConstructor.AreTripsTimeCompatible(trip2, trip1) && _vehiclesDutiesConstructor.CountCommonFeasibleVehicleTypes(trip1, trip2) > 0)
            {

                // With both duties new, trip2 is appended to trip1's duty and the name joins both
                // trip names, so names T1 and T2 give T1-T2.
                if (trip1.VehicleDuty.IsNew && trip2.VehicleDuty.IsNew)
                {

                    newCluster.Name = trip1.Name + "-" + trip2.Name;
                    newCluster.SetVehicleDuty(trip1.VehicleDuty);
                    trip1.VehicleDuty.Trips.Add(trip2);
                }
                else if (!trip2.VehicleDuty.IsNew)
                {

                    // An existing duty on trip2 takes priority: trip1 joins it and the cluster
                    // takes that duty's name.
                    newCluster.Name = trip2.VehicleDuty.Name;
                    newCluster.SetVehicleDuty(trip2.VehicleDuty);
                    trip2.VehicleDuty.Trips.Add(trip1);
                }
                else if (!trip1.VehicleDuty.IsNew)
                {

                    newCluster.Name = trip1.VehicleDuty.Name;
                    newCluster.SetVehicleDuty(trip1.VehicleDuty);
                    trip1.VehicleDuty.Trips.Add(trip2);
                }

                // Appending puts the new trip at the end of the list, so the list is reordered
                // before its first and last entries give the cluster's start and end.
                _vehiclesDutiesConstructor.OrderTrips(newCluster.VehicleDuty.Trips);

                VDATrip firstTrip = newCluster.VehicleDuty.Trips[0];
                VDATrip lastTrip = newCluster.VehicleDuty.Trips[newCluster.VehicleDuty.Trips.Count - 1];

                VDAPath newPath = new VDAPath();
                newPath.StartNode = firstTrip.StartNode;
                newPath.EndNode = lastTrip.EndNode;

                newCluster.Path = newPath;
                newCluster.StartTime = firstTrip.StartTime;
                newCluster.EndTime = lastTrip.EndTime;

                // The cluster's feasible types are those of trip2 that are also feasible for
                // trip1, kept in trip2's order.
                foreach (VDAVehicleType vt in trip2.FeasibleVehicleTypes)
                {

                    if (_vehiclesDutiesConstructor.IsVehicleTypeFeasible(trip1, vt))
                    {

                        newCluster.FeasibleVehicleTypes.Add(vt);
                    }
                }


                // The vehicle type read from trip1 right after this call is copied to the cluster
                // and to every trip of the merged duty, so the whole duty carries one type.
                _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(trip1, trip2);

                newCluster.VehicleType = trip1.VehicleType;

                foreach (VDATrip trip in newCluster.VehicleDuty.Trips)
                {

                    trip.VehicleType = newCluster.VehicleType;
                }

                return newCluster;
            }
            else if (!trip1.VehicleDuty.IsNew && trip2.VehicleDuty.IsNew)
            {

                // Reached when trip1 has an existing duty and trip2 is new but the time or type
                // check failed: trip2 is appended to trip1's duty anyway, and the steps below
                // repeat those of the compatible branch.
                newCluster.Name = trip1.VehicleDuty.Name;

                newCluster.SetVehicleDuty(trip1.VehicleDuty);
                trip1.VehicleDuty.Trips.Add(trip2);

                _vehiclesDutiesConstructor.OrderTrips(newCluster.VehicleDuty.Trips);

                VDATrip firstTrip = newCluster.VehicleDuty.Trips[0];
                VDATrip lastTrip = newCluster.VehicleDuty.Trips[newCluster.VehicleDuty.Trips.Count - 1];

                VDAPath newPath = new VDAPath();
                newPath.StartNode = firstTrip.StartNode;
                newPath.EndNode = lastTrip.EndNode;

                newCluster.Path = newPath;
                newCluster.StartTime = firstTrip.StartTime;
                newCluster.EndTime = lastTrip.EndTime;

                foreach (VDAVehicleType vt in trip2.FeasibleVehicleTypes)
                {

                    if (_vehiclesDutiesConstructor.IsVehicleTypeFeasible(trip1, vt))
                    {

                        newCluster.FeasibleVehicleTypes.Add(vt);
                    }
                }


                _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(trip1, trip2);

                newCluster.VehicleType = trip1.VehicleType;

                foreach (VDATrip trip in newCluster.VehicleDuty.Trips)
                {

                    trip.VehicleType = newCluster.VehicleType;
                }

                return newCluster;
            }
            else if (!trip2.VehicleDuty.IsNew)
            {

                // Trip2's existing duty absorbs trip1 without the compatibility checks; if both
                // trips already share that duty there is nothing to merge and the method throws.
                if (trip2.VehicleDuty != trip1.VehicleDuty)
                {

                    // Returns trip2 itself, so its name, times and feasible types are not
                    // recomputed in this branch.
                    newCluster = trip2;

                    // Trip1 is detached from its current duty before being added to trip2's duty
                    // and pointed at it; the list is then reordered.
                    trip1.ClearVehicleDuty();
                    newCluster.VehicleDuty.AddTrip(trip1);
                    trip1.SetVehicleDuty(newCluster.VehicleDuty);

                    _vehiclesDutiesConstructor.OrderTrips(newCluster.VehicleDuty.Trips);
                }
                else
                {

                    throw new Exception();
                }
            }
            else
            {

                throw new Exception();
            }


            return newCluster;
        }

        /// <summary>
        /// Joins two clusters, cluster2 following cluster1, in rounds after the first. Trips are
        /// copied into one duty: into cluster1's duty when cluster2's duty is new, otherwise into
        /// cluster2's existing duty. The result is a new VDATrip spanning cluster1's start to
        /// cluster2's end, carrying the common feasible types and the cheapest of them as its
        /// vehicle type.
        /// </summary>
        private VDATrip ClusterClusters(VDATrip cluster1, VDATrip cluster2)
        {

            // AddTripsToCluster copies from its first argument into the second argument's duty, so
            // an existing duty on cluster2 keeps its identity and gains cluster1's trips.
            if (cluster2.VehicleDuty.IsNew)
            {

                AddTripsToCluster(cluster2, cluster1);
            }
            else if (!cluster2.VehicleDuty.IsNew)
            {

                AddTripsToCluster(cluster1, cluster2);
            }

            // Start and end come from the two cluster objects as passed in, not from the merged
            // trip list, which this method does not reorder.
            VDAPath nP = new VDAPath();
            nP.StartNode = cluster1.StartNode;
            nP.EndNode = cluster2.EndNode;

            VDATrip newCluster = new VDATrip();
            newCluster.Path = nP;
            newCluster.StartTime = cluster1.StartTime;
            newCluster.EndTime = cluster2.EndTime;
            // The name and duty set here are defaults; the chain below sets them again: both
            // duties new gives the same values, an existing duty on cluster2 comes next, and
            // cluster1's existing duty last.
            newCluster.Name = cluster1.VehicleDuty.Trips[0].Name + "-" + cluster2.VehicleDuty.Trips[cluster2.VehicleDuty.Trips.Count - 1].Name;
            newCluster.SetVehicleDuty(cluster1.VehicleDuty);

            if (cluster1.VehicleDuty.IsNew && cluster2.VehicleDuty.IsNew)
            {

                newCluster.Name = cluster1.VehicleDuty.Trips[0].Name + "-" + cluster2.VehicleDuty.Trips[cluster2.VehicleDuty.Trips.Count - 1].Name;
                newCluster.SetVehicleDuty(cluster1.VehicleDuty);
            }
            else if (!cluster2.VehicleDuty.IsNew)
            {

                newCluster.Name = cluster2.VehicleDuty.Name;
                newCluster.SetVehicleDuty(cluster2.VehicleDuty);
            }
            else if (!cluster1.VehicleDuty.IsNew)
            {

                newCluster.Name = cluster1.VehicleDuty.Name;
                newCluster.SetVehicleDuty(cluster1.VehicleDuty);
            }


            // Common types are cluster2's types that are also feasible for cluster1, in cluster2's
            // order.
            foreach (VDAVehicleType vt in cluster2.FeasibleVehicleTypes)
            {

                if (_vehiclesDutiesConstructor.IsVehicleTypeFeasible(cluster1, vt))
                {

                    newCluster.FeasibleVehicleTypes.Add(vt);
                }
            }

            _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType (cluster1, cluster2);

            // Index 0 needs at least one common type, otherwise this line throws; Cluster only
            // calls this method after CountCommonFeasibleVehicleTypes gave a positive count for
            // the pair. Only a strictly lower cost replaces the choice, so the first cheapest type
            // wins: costs 5, 3, 3 select position 1.
            VDAVehicleType minimumCommonFeasibleVehicleType = newCluster.FeasibleVehicleTypes[0];

            for (int i = 1; i < newCluster.FeasibleVehicleTypes.Count; i++)
             {

                if (newCluster.FeasibleVehicleTypes[i].Cost < minimumCommonFeasibleVehicleType.Cost)
                {

                    minimumCommonFeasibleVehicleType = newCluster.FeasibleVehicleTypes[i];
                }
            }
            
            newCluster.VehicleType = minimumCommonFeasibleVehicleType;

            foreach (VDATrip trip in newCluster.VehicleDuty.Trips)
            {

                trip.VehicleType = minimumCommonFeasibleVehicleType;
            }

            return newCluster;
        }

        /// <summary>
        /// Moves cluster1's trips into cluster2's duty: each trip not already listed there is
        /// appended and pointed at that duty, so no trip is listed twice in the target. Trips are
        /// appended in cluster1's order and are not resorted here.
        /// </summary>
        private void AddTripsToCluster(VDATrip cluster1, VDATrip cluster2)
        {

            for (int i = 0; i < cluster1.VehicleDuty.Trips.Count; i++)
            {

                VDATrip trip = cluster1.VehicleDuty.Trips[i];

                if (!cluster2.VehicleDuty.Trips.Contains(trip))
                {

                    cluster2.VehicleDuty.Trips.Add(trip);
                    trip.SetVehicleDuty(cluster2.VehicleDuty);
                }
            }
        }

        /// <summary>
        /// Turns one solver assignment into merged clusters. DefineClustersCostMatrix writes the
        /// cost of placing tripList[row] after tripList[column] into cell [column][row], so the
        /// assignment's row index gives trip1, the earlier part, and its column index gives trip2,
        /// the part that follows. k = 1 merges single trips, any larger k merges clusters. Only
        /// finite pairs sharing a feasible vehicle type are merged.
        /// </summary>
        private void Cluster(Matrix<double> cost, List<VDATrip> clusterList, int[] assignedRow, int[] assignedColumn, out List<VDATrip> newClusterList, int k)
        {
            
            newClusterList = new List<VDATrip>();

            for (int i = 0; i < assignedRow.Length; i++)
            {

                // The solver assigns every row, so cells at Double.MaxValue can appear in the
                // assignment and are filtered here.
                if (cost[assignedRow[i] - 1, assignedColumn[i] - 1] < Double.MaxValue)
                {

                    VDATrip trip1 = clusterList[assignedRow[i] - 1];
                    VDATrip trip2 = clusterList[assignedColumn[i] - 1];

                    if (_vehiclesDutiesConstructor.CountCommonFeasibleVehicleTypes(trip1, trip2) > 0)
                    {

                        // Each index appears once as a row and once as a column of the assignment,
                        // so one cluster can take part in two merges in the same round, once as
                        // the earlier part and once as the later part, both acting on the same
                        // duty lists.
                        VDATrip newTripBus = (k == 1) ? ClusterTrips(trip1, trip2) : ClusterClusters(trip1, trip2);

                        if (newTripBus != null)
                        {

                            newClusterList.Add(newTripBus);
                        }
                    }
                }
            }

            // Keeps one entry per duty. Later entries that share the duty of entry i are removed,
            // scanning from the end so that no index before j moves.
            for (int i = 0; i < newClusterList.Count; i++)
            {

                for (int j = newClusterList.Count - 1; j > i; j--)
                {

                    if (i != j)
                    {

                        if (newClusterList[i].VehicleDuty == newClusterList[j].VehicleDuty)
                        {

                            newClusterList.RemoveAt(j);
                        }
                    }
                }

            }

            // Writes an empty line to the console after each round; the result does not depend on
            // it.
            Console.WriteLine();
        }

        /// <summary>
        /// Returns the duty at position i when some other duty with at least as many trips contains
        /// all of its trips, so the caller can drop it; otherwise null. Duty i needs at least one
        /// trip, since its first and last trips are read. Whatever is returned, its last trip is
        /// pointed at the duty its first trip currently points to.
        /// </summary>
        private VDAVehicleDuty RemovesVehicleDutiesInVehicleDuties(List<VDAVehicleDuty> vehicleDutiesList, int i)
        {

            VDAVehicleDuty vehicleDuty1 = vehicleDutiesList[i];
            int count = 0;

            foreach (VDAVehicleDuty vehicleDuty2 in vehicleDutiesList)
            {

                // The size test comes first and skips the containment scan for smaller duties; the
                // reference test keeps a duty from matching itself.
                if (vehicleDuty1.Trips.Count <= vehicleDuty2.Trips.Count && IsVDClusterInVDCluster(vehicleDuty2, vehicleDuty1) && vehicleDuty1 != vehicleDuty2)
                {

                    count++;
                }
            }

            VDATrip lastTripBusDuty1 = vehicleDuty1.Trips[vehicleDuty1.Trips.Count - 1];
            VDATrip firtTripBusDuty1 = vehicleDuty1.Trips[0];
            lastTripBusDuty1.SetVehicleDuty(firtTripBusDuty1.VehicleDuty);

            if (count > 0)
            {

                return vehicleDuty1;
            }

            return null;
        }

        /// <summary>
        /// Runs after each clustering round: duties absorbed by larger duties leave the duty list,
        /// and the cluster list is replaced by the round's new clusters.
        /// </summary>
        private void UpdateClusterList(List<VDATrip> clusterList, List<VDATrip> newClusterList, List<VDAVehicleDuty> vehicleDutyList)
        {

            List<VDAVehicleDuty> vehicleDutiesList = new List<VDAVehicleDuty>();

            // Candidates are collected first and removed afterwards, so every duty is tested
            // against the full list as it stood before this round's removals.
            for (int i = vehicleDutyList.Count - 1; i >= 0; i--)
            {

                VDAVehicleDuty vehicleDuty = RemovesVehicleDutiesInVehicleDuties(vehicleDutyList, i);

                if (vehicleDuty != null)
                {

                    vehicleDutiesList.Add(vehicleDuty);
                }
            }


            foreach (VDAVehicleDuty vehicleDuty in vehicleDutiesList)
            {

                vehicleDutyList.Remove(vehicleDuty);
            }

            // Cleared and refilled, not reassigned, because Generate keeps passing this same list
            // object to the next cost matrix.
            clusterList.Clear();

            foreach (VDATrip trip in newClusterList)
            {

                clusterList.Add(trip);
            }
        }

        /// <summary>
        /// Prices trip1 and trip2 linked by the empty trip from CreateEmptyTrip(trip1, trip2): both
        /// trip costs, the empty trip's cost, and the wait from the empty trip's end to trip1's
        /// start times WaitingTimePenalty. No empty trip gives Double.MaxValue. Example: trip costs
        /// 10 and 20, empty cost 4, wait 5 and penalty 2 give 10 + 20 + 4 + 5 × 2 = 44.
        /// </summary>
        private Double CalculateCostToCluster(VDATrip trip1, VDATrip trip2)
        {

            VDATrip emptyTrip = new VDATrip();

            emptyTrip = _vehiclesDutiesConstructor.CreateEmptyTrip(trip1, trip2);

            if (emptyTrip == null)
            {

                return Double.MaxValue;
            }

            // The empty trip is priced with trip1's vehicle type.
            emptyTrip.VehicleType = trip1.VehicleType;

            return _vehiclesDutiesConstructor.CalculateTripCost(trip1) + _vehiclesDutiesConstructor.CalculateTripCost(trip2) + _vehiclesDutiesConstructor.CalculateTripCost (emptyTrip) + (trip1.StartTime - emptyTrip.EndTime) * Convert.ToDouble(Parameters.WaitingTimePenalty);
        }

        /// <summary>
        /// Adds the pair cost of each consecutive pair of the cluster's duty, then subtracts each
        /// inner trip once, since it was counted in two pairs. Trips A, B, C with costs 10, 20, 30
        /// give (20 + 10 + link) + (30 + 20 + link) − 20, so each trip is counted once plus both
        /// links. A one-trip duty runs neither loop and gives 0; a pair without an empty trip adds
        /// Double.MaxValue.
        /// </summary>
        private Double CalculateClusterCost(VDATrip cluster)
        {

            Double cost = 0.0;

            for (int i = 0; i < cluster.VehicleDuty.Trips.Count - 1; i++)
            {

                cost += CalculateCostToCluster(cluster.VehicleDuty.Trips[i + 1], cluster.VehicleDuty.Trips[i]);
            }

            for (int i = 1; i < cluster.VehicleDuty.Trips.Count - 1; i++)
            {

                cost -= _vehiclesDutiesConstructor.CalculateTripCost(cluster.VehicleDuty.Trips[i]);
            }

            return cost; 
        }

        /// <summary>
        /// Prices appending cluster after trip: the chain cost of trip's duty plus a link from the
        /// last trip of trip's duty to the first trip of cluster's duty. The link is an empty trip
        /// priced with cluster's vehicle type plus the wait before cluster's first start times
        /// WaitingTimePenalty. Double.MaxValue marks no empty trip, a wait above the stop limit, or
        /// an empty trip dearer than DutyCost. Cluster's own trips are not priced here.
        /// </summary>
        private Double CalculateClusterAssignmentCost(VDATrip trip, VDATrip cluster)
        {

            double cost = 0.0;
            VDATrip tripLastTripDuty = trip.VehicleDuty.Trips[trip.VehicleDuty.Trips.Count - 1];
            VDATrip clusterFirstTripDuty = cluster.VehicleDuty.Trips[0];

            VDATrip emptyWithWaitingTime = new VDATrip();
            emptyWithWaitingTime = _vehiclesDutiesConstructor.CreateEmptyTrip(clusterFirstTripDuty, tripLastTripDuty);

            if (emptyWithWaitingTime == null)
            {

                return Double.MaxValue;
            }

            emptyWithWaitingTime.VehicleType = cluster.VehicleType;

            // Wait from the empty trip's end to the start of cluster's first trip, in the units of
            // StartTime and EndTime.
            double difference = clusterFirstTripDuty.StartTime - emptyWithWaitingTime.EndTime;

            double extraCost = _vehiclesDutiesConstructor.CalculateTripCost(emptyWithWaitingTime) + difference * Convert.ToDouble(Parameters.WaitingTimePenalty);

            // Clusters that already overlap, through a shared boundary trip or by cluster lying
            // inside trip's duty, pay no link; the limit checks below still look at the empty trip
            // computed above.
            if (tripLastTripDuty == clusterFirstTripDuty || IsClusterInCluster(trip, cluster))
            {

                extraCost = 0;
            }
            
            // MaxDepotStop replaces MaxStop when the empty trip starts and ends at the same depot
            // node. A limit of zero or less is not enforced: with MaxStop 30 a wait of 45 is
            // rejected, while MaxStop 0 accepts it.
            double maxTransfer = _data.Parameters.MaxStop;

            if (emptyWithWaitingTime.StartNode == emptyWithWaitingTime.EndNode && emptyWithWaitingTime.StartNode.IsDepot)
            {

                maxTransfer = _data.Parameters.MaxDepotStop;
            }

            if (maxTransfer > 0 && difference > maxTransfer)
            {

                return Double.MaxValue;
            }

            // The empty trip's own cost is compared with DutyCost as it stands.
            if (_vehiclesDutiesConstructor.CalculateTripCost (emptyWithWaitingTime) > _data.Parameters.DutyCost)
            {

                return Double.MaxValue;
            }


            cost = CalculateClusterCost(trip) + extraCost;

            return cost;
        }

        /// <summary>
        /// Builds the n × n matrix for the solver from the current cluster list; cell [column][row]
        /// holds the cost of placing tripList[row] after tripList[column], and Double.MaxValue
        /// marks a join that is not allowed. Diagonal cells always end at Double.MaxValue, since
        /// every priced branch needs row != column or row &gt; column. Two different existing
        /// duties are never joined, and two entries sharing an existing duty throw. k = 1 prices
        /// single trips and spanning trips; larger k prices clusters.
        /// </summary>
        private Matrix<double> DefineClustersCostMatrix(List<VDATrip> tripList, int k)
        {

            int n = tripList.Count;
            // The zero matrix is turned into jagged arrays so cells can be written as
            // [column][row]; every cell is written below or the method throws.
            double[][] cost = Matrix<double>.Build.Dense(n, n).ToRowArrays();

            if (k == 1)
            {

                for (int row = 0; row < n; row++)
                {

                    for (int column = 0; column < n; column++)
                    {

                        // IsCompatibleTo(row, column) gates placing tripList[row] after
                        // tripList[column]; the later branches of this chain handle the pairs it
                        // rejects.
                        if (_vehiclesDutiesConstructor.IsCompatibleTo(tripList[row], tripList[column]) && row != column)
                        {

                            if (!tripList[row].VehicleDuty.IsNew && !tripList[column].VehicleDuty.IsNew)
                            {

                                if (tripList[row].VehicleDuty != tripList[column].VehicleDuty)
                                {

                                    cost[column][row] = Double.MaxValue;
                                }
                                else
                                {

                                    throw new Exception("The trips contain errors. The vehicle duty of the trips have to be the same");
                                }
                            }
                            else
                            {

                                // The row trip's vehicle type as it stands after this call is
                                // later given to the empty trip, and CalculateTripAssignmentCost
                                // also runs after it.
                                _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(tripList[row], tripList[column]);

                                // A column entry for an existing duty with several trips is priced
                                // as that whole duty followed by the row trip; other pairs go to
                                // the constructor's CalculateTripAssignmentCost.
                                if (!tripList[column].VehicleDuty.IsNew && tripList[column].VehicleDuty.Trips.Count > 1)
                                {

                                    VDATrip emptyTrip = new VDATrip();

                                    // A null empty trip means this pair cannot be linked.
                                    emptyTrip = _vehiclesDutiesConstructor.CreateEmptyTrip(tripList[row], tripList[column]);

                                    if (emptyTrip == null)
                                    {

                                        cost[column][row] = Double.MaxValue;
                                    }
                                    else
                                    {

                                        emptyTrip.VehicleType = tripList[row].VehicleType;

                                        // MaxDepotStop replaces MaxStop when the empty trip starts
                                        // and ends at the same depot node.
                                        double maxTransfer = _data.Parameters.MaxStop;

                                        if (emptyTrip.StartNode == emptyTrip.EndNode && emptyTrip.StartNode.IsDepot)
                                        {

                                            maxTransfer = _data.Parameters.MaxDepotStop;
                                        }

                                        double difference = tripList[row].StartTime - emptyTrip.EndTime;
                                        // Waiting penalty for the gap from the empty trip's end to
                                        // the row trip's start: a gap of 12 with
                                        // WaitingTimePenalty 3 adds 36.
                                        double extraCost = difference * Convert.ToDouble(Parameters.WaitingTimePenalty);
                                        double emptyTripCost = _vehiclesDutiesConstructor.CalculateTripCost(emptyTrip);
                                        double totalExtraCost = emptyTripCost + extraCost;

                                        // Here the stop limit is compared with the waiting time,
                                        // as in CalculateClusterAssignmentCost.
                                        if (difference > maxTransfer && maxTransfer > 0)
                                        {

                                            cost[column][row] = Double.MaxValue;
                                        }
                                        else if (totalExtraCost > _data.Parameters.DutyCost * tripList[row].VehicleType.Cost)
                                        {

                                            // Here the allowed link cost is DutyCost times the
                                            // cost of the row trip's vehicle type: DutyCost 100
                                            // with a type cost of 1.5 allows up to 150.
                                            cost[column][row] = Double.MaxValue;
                                        }
                                        else
                                        {

                                            // Finite cost is the column duty's chain cost, plus
                                            // the row trip's cost, plus the link (empty trip cost
                                            // and waiting penalty).
                                            cost[column][row] = CalculateClusterCost(tripList[column]) + _vehiclesDutiesConstructor.CalculateTripCost(tripList[row]) + totalExtraCost;
                                        }
                                    }
                                }
                                else
                                {

                                    cost[column][row] = _vehiclesDutiesConstructor.CalculateTripAssignmentCost (tripList[column], tripList[row]);
                                }
                            }
                        }
                        else if (!tripList[row].VehicleDuty.IsNew && !tripList[column].VehicleDuty.IsNew && row != column)
                        {

                            // IsCompatibleTo rejected the pair and both entries belong to existing
                            // duties: different duties stay apart, and a shared duty is treated as
                            // invalid input.
                            if (tripList[row].VehicleDuty != tripList[column].VehicleDuty)
                            {

                                cost[column][row] = Double.MaxValue;
                            }
                            else
                            {

                                throw new Exception("The trips contain errors. The vehicle duty of the trips have to be the same");
                            }
                        }
                        else if (!tripList[column].VehicleDuty.IsNew && row > column && tripList[column].VehicleDuty.Trips.Count > 1)
                        {

                            // Tries to insert the row trip into a gap of the column's existing
                            // duty, using the first consecutive pair (i, i + 1) where it fits
                            // after trip i and before trip i + 1. Only cells with row > column are
                            // priced this way; the mirrored cell reaches the final else and stays
                            // at Double.MaxValue.
                            bool isPossibleToCluster = false;

                            for (int i = 0; i < tripList[column].VehicleDuty.Trips.Count - 1; i++)
                            {

                                if (_vehiclesDutiesConstructor.IsCompatibleTo(tripList[row], tripList[column].VehicleDuty.Trips[i]) && _vehiclesDutiesConstructor.IsCompatibleTo(tripList[column].VehicleDuty.Trips[i + 1], tripList[row]))
                                {

                                    _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(tripList[row], tripList[column]);

                                    VDATrip vehicleDutyEmptyTrip1 = _vehiclesDutiesConstructor.CreateEmptyTrip(tripList[row], tripList[column].VehicleDuty.Trips[i]);
                                    VDATrip vehicleDutyEmptyTrip2 = _vehiclesDutiesConstructor.CreateEmptyTrip(tripList[column].VehicleDuty.Trips[i + 1], tripList[row]);

                                    double difference1 = tripList[row].StartTime - vehicleDutyEmptyTrip1.EndTime;
                                    double difference2 = tripList[column].VehicleDuty.Trips[i + 1].StartTime - vehicleDutyEmptyTrip2.EndTime;

                                    // Insertion cost is the duty's chain cost plus the row trip,
                                    // minus the old gap between trips i and i + 1 times
                                    // EmptyTravelPenalty, plus both new empty trips and both
                                    // waits; the waits enter as plain time values without
                                    // WaitingTimePenalty.
                                    cost[column][row] = CalculateClusterCost(tripList[column]) + _vehiclesDutiesConstructor.CalculateTripCost(tripList[row]) - (tripList[column].VehicleDuty.Trips[i + 1].StartTime - tripList[column].VehicleDuty.Trips[i].EndTime) * _data.Parameters.EmptyTravelPenalty + _vehiclesDutiesConstructor.CalculateTripCost(vehicleDutyEmptyTrip1) + difference1 + _vehiclesDutiesConstructor.CalculateTripCost(vehicleDutyEmptyTrip2) + difference2;

                                    isPossibleToCluster = true;
                                    break;
                                }
                            }

                            if (!isPossibleToCluster)
                            {

                                cost[column][row] = Double.MaxValue;
                            }
                        }
                        else
                        {

                            // Every other case, the diagonal included, cannot be joined.
                            cost[column][row] = Double.MaxValue;
                        }
                    }
                }
            }
            else
            {

                // From the second round on, entries are clusters, and a join needs
                // AreClustersCompatible with the column cluster first.
                for (int row = 0; row < n; row++)
                {

                    for (int column = 0; column < n; column++)
                    {

                        if (this.AreClustersCompatible(tripList[column], tripList[row]) && row != column)
                        {

                            if (!tripList[row].VehicleDuty.IsNew && !tripList[column].VehicleDuty.IsNew)
                            {

                                if (tripList[row].VehicleDuty != tripList[column].VehicleDuty)
                                {

                                    cost[column][row] = Double.MaxValue;
                                }
                                else
                                {

                                    throw new Exception("The cluster contain errors. The vehicle duty of the trips have to be the same");
                                }
                            }
                            else
                            {

                                // The row cluster's type is read before
                                // SetMinimumCostCommonFeasibleVehicleType runs; a row cluster
                                // without a type at that point is priced as not joinable, whatever
                                // the call sets.
                                VDAVehicleType temporaryType = tripList[row].VehicleType;

                                _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(tripList[row], tripList[column]);

                                if (temporaryType != null)
                                {

                                    // Both duties take the column cluster's type as it stands
                                    // after the call, so CalculateClusterAssignmentCost prices the
                                    // link with one common type. These writes stay on the trips
                                    // even if the pair is never merged.
                                    foreach (VDATrip trip1 in tripList[row].VehicleDuty.Trips)
                                    {

                                        trip1.VehicleType = tripList[column].VehicleType;
                                    }

                                    foreach (VDATrip trip2 in tripList[column].VehicleDuty.Trips)
                                    {

                                        trip2.VehicleType = tripList[column].VehicleType;
                                    }

                                    cost[column][row] = CalculateClusterAssignmentCost(tripList[column], tripList[row]);
                                }
                                else
                                {

                                    cost[column][row] = Double.MaxValue;
                                }
                            }
                        }
                        else if (!tripList[row].VehicleDuty.IsNew && !tripList[column].VehicleDuty.IsNew && row != column)
                        {

                            if (tripList[row].VehicleDuty != tripList[column].VehicleDuty)
                            {

                                cost[column][row] = Double.MaxValue;
                            }
                            else
                            {

                                throw new Exception("The cluster contain errors. The vehicle duty of the trips have to be the same");
                            }
                        }
                        else if (!tripList[column].VehicleDuty.IsNew && row > column)
                        {

                            // Tries to weave the row cluster into the column's existing duty.
                            // startTrip is where the row cluster's first trip sits in the column
                            // duty; -1 (absent) and 0 (first position) both skip the search and
                            // leave the cell at Double.MaxValue.
                            bool isPossibleToCluster = false;
                            int startTrip = tripList[column].VehicleDuty.Trips.IndexOf(tripList[row].VehicleDuty.Trips[0]);

                            if (startTrip > 0)
                            {

                                // Starting at the shared trip, looks for a later trip j of the row
                                // cluster that fits between column trips i and i + 1. The break
                                // leaves only the inner loop, so the outer loop goes on and the
                                // last gap i with a fit sets the cell.
                                for (int i = startTrip; i < tripList[column].VehicleDuty.Trips.Count - 1; i++)
                                {

                                    for (int j = 1; j < tripList[row].VehicleDuty.Trips.Count; j++)
                                    {

                                        if (_vehiclesDutiesConstructor.IsCompatibleTo(tripList[row].VehicleDuty.Trips[j], tripList[column].VehicleDuty.Trips[i]) && _vehiclesDutiesConstructor.IsCompatibleTo(tripList[column].VehicleDuty.Trips[i + 1], tripList[row].VehicleDuty.Trips[j]))
                                        {
                                            _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(tripList[row], tripList[column]);

                                            VDATrip vehicleDutyEmptyTrip1 = _vehiclesDutiesConstructor.CreateEmptyTrip(tripList[row], tripList[column].VehicleDuty.Trips[i]);
                                            VDATrip vehicleDutyEmptyTrip2 = _vehiclesDutiesConstructor.CreateEmptyTrip(tripList[column].VehicleDuty.Trips[i + 1], tripList[row]);

                                            double difference1 = tripList[row].StartTime - vehicleDutyEmptyTrip1.EndTime;
                                            double difference2 = tripList[column].VehicleDuty.Trips[i + 1].StartTime - vehicleDutyEmptyTrip2.EndTime;

                                            // Same formula as the first-round insertion, with both
                                            // empty trips built from the row cluster object rather
                                            // than from trip j.
                                            cost[column][row] = CalculateClusterCost(tripList[column]) + _vehiclesDutiesConstructor.CalculateTripCost(tripList[row]) - (tripList[column].VehicleDuty.Trips[i + 1].StartTime - tripList[column].VehicleDuty.Trips[i].EndTime) * _data.Parameters.EmptyTravelPenalty + _vehiclesDutiesConstructor.CalculateTripCost(vehicleDutyEmptyTrip1) + difference1 + _vehiclesDutiesConstructor.CalculateTripCost(vehicleDutyEmptyTrip2) + difference2;

                                            isPossibleToCluster = true;
                                            break;
                                        }
                                    }
                                }

                                if (!isPossibleToCluster)
                                {

                                    cost[column][row] = Double.MaxValue;
                                }
                            }
                            else
                            {

                                cost[column][row] = Double.MaxValue; ;
                            }
                        }
                        else
                        {

                            cost[column][row] = Double.MaxValue;
                        }
                    }
                }
            }

            // Copies the jagged arrays back into a dense matrix for the solver.
            return Matrix<double>.Build.DenseOfRowArrays(cost);
        }

        /// <summary>
        /// Finalises the clusters' duties. A new duty gets Id = list position + 1, its chain cost
        /// plus DutyCost as Cost, a duration, all its trips pointed at it, and is appended to
        /// _data.VehicleDuties; positions of existing duties still count, so [existing, new, new]
        /// gives ids 2 and 3. An existing duty is not added again; only its trips are repointed
        /// where needed and its list reordered.
        /// </summary>
        private void CreateVehicleDutiesFromClusters(List<VDAVehicleDuty> clusterBDList)
        {

            for (int i = 0; i < clusterBDList.Count; i++)
            {

                if (clusterBDList[i].IsNew)
                {

                    VDAVehicleDuty newVehiclesDuty = clusterBDList[i];

                    VDAVehicleDuty vehicleDuty = newVehiclesDuty;
                    
                    vehicleDuty.Id = i + 1;
                    // The chain cost is read through the first trip's current duty, before the
                    // loop below points every trip at this duty.
                    vehicleDuty.Cost = CalculateClusterCost(newVehiclesDuty.Trips[0]) + Convert.ToDouble(_data.Parameters.DutyCost);
                    vehicleDuty.Duration = _vehiclesDutiesConstructor.CalculateVehicleDutyDuration(newVehiclesDuty);

                    foreach (VDATrip trip in vehicleDuty.Trips)
                    {

                        trip.SetVehicleDuty (vehicleDuty);
                    }

                    _data.VehicleDuties.Add(vehicleDuty);
                }
                else
                {

                    foreach (VDATrip trip in clusterBDList[i].Trips)
                    {

                        // Trips still pointing elsewhere are detached from that duty first, then
                        // pointed at this one.
                        if (trip.VehicleDuty != clusterBDList[i])
                        {

                            trip.ClearVehicleDuty();
                            trip.SetVehicleDuty(clusterBDList[i]);
                        }

                    }

                    _vehiclesDutiesConstructor.OrderTrips (clusterBDList[i].Trips);
                }
            }
        }

        /// <summary>
        /// Makes each trip belong to one duty of the list. For each pair where duty j comes before
        /// duty i, trips of duty i also found in duty j are removed from i and pointed at j, so the
        /// earlier duty keeps a shared trip: [A, B] and [B, C] become [A, B] and [C]. Empty duties
        /// are dropped, and passes repeat until one removes nothing.
        /// </summary>
        private void RemoveRepeatedTrips(List<VDAVehicleDuty> clusterBDList)
        {

            bool isTheListClean = false;

            while (!isTheListClean)
            {

                int count = 0;

                for (int i = clusterBDList.Count - 1; i >= 0; i--)
                {

                    for (int j = i - 1; j >= 0; j--)
                    {

                        VDAVehicleDuty clusterBD1 = clusterBDList[i];
                        VDAVehicleDuty clusterBD2 = clusterBDList[j];

                        for (int k = 0; k < clusterBD1.Trips.Count; k++)
                        {

                            // Removing at index k moves the next trip into position k, which this
                            // loop then skips; the repeated pass of the outer while handles such a
                            // trip later.
                            if (clusterBD1 != clusterBD2 && clusterBD2.Trips.Contains(clusterBD1.Trips[k]))
                            {

                                count++;
                                clusterBD1.Trips[k].SetVehicleDuty(clusterBD2);
                                clusterBD1.Trips.Remove(clusterBD1.Trips[k]);
                            }
                        }
                    }
                }

                if (count == 0)
                {

                    isTheListClean = true;
                }
                else
                {

                    isTheListClean = false;
                }


                // Empty duties are removed after each pass, including the last one that removes no
                // trip.
                for (int i = 0; i < clusterBDList.Count; i++)
                {

                    if (clusterBDList[i].Trips.Count == 0)
                    {

                        clusterBDList.Remove(clusterBDList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole clustering when at least one trip is unassigned and returns Data; when
        /// every trip already has a duty, the data is returned unchanged.
        /// </summary>
        public object Generate()
        {

            //construye la solución inicial
            int assignedTrips = _vehiclesDutiesConstructor.CountAssignedTrips(_data.Trips);
            if (assignedTrips < _data.Trips.Count)
            {

                List<VDATrip> clusterList = new List<VDATrip>();
                List<VDAVehicleDuty> clusterBDList = new List<VDAVehicleDuty>();

                // With no trips assigned, every trip is a starting cluster; after ordering, each
                // index is passed to AssignsTripToNewVehicleDuty together with clusterBDList.
                if (assignedTrips == 0)
                {

                    foreach (VDATrip trip in _data.Trips)
                    {

                        clusterList.Add(trip);
                    }

                    _vehiclesDutiesConstructor.OrderTripsWithLine (clusterList);

                    for (int i = 0; i < clusterList.Count; i++)
                    {

                        _vehiclesDutiesConstructor.AssignsTripToNewVehicleDuty(clusterList, clusterList, i, clusterBDList);
                    }

                }
                else
                {

                    // Otherwise each existing duty enters the cluster list as one trip object
                    // spanning it, from its first trip's start node and time to its last trip's
                    // end node and time, and the duty itself goes into clusterBDList. Every
                    // existing duty needs at least one trip.
                    foreach (VDAVehicleDuty vehicleDuty in _data.VehicleDuties)
                    {


                        if (vehicleDuty.Trips.Count > 1)
                        {

                            // Ordering first makes Trips[0] and the last entry the duty's real
                            // start and end.
                            _vehiclesDutiesConstructor.OrderTripsWithLine (vehicleDuty.Trips);
                        }

                        VDAPath path = new VDAPath();
                        path.StartNode = vehicleDuty.Trips[0].StartNode;
                        path.EndNode = vehicleDuty.Trips[vehicleDuty.Trips.Count - 1].EndNode;

                        VDATrip fictiousTrip = new VDATrip();
                        fictiousTrip.Path = path;
                        fictiousTrip.StartTime = vehicleDuty.Trips[0].StartTime;
                        fictiousTrip.EndTime = vehicleDuty.Trips[vehicleDuty.Trips.Count - 1].EndTime;
                        fictiousTrip.Name = vehicleDuty.Name;
                        fictiousTrip.SetVehicleDuty(vehicleDuty);

                        if (vehicleDuty.Trips.Count > 1)
                        {

                            // Collects types that are feasible for every trip of the duty, without
                            // duplicates. This is an intersection over the whole duty.
                            for (int i = 0; i < vehicleDuty.Trips.Count - 1; i++)
                            {

                                foreach (VDAVehicleType vt in vehicleDuty.Trips[i + 1].FeasibleVehicleTypes)
                                {

                                    if (vehicleDuty.Trips.All(t => _vehiclesDutiesConstructor.IsVehicleTypeFeasible(t, vt)) && !fictiousTrip.FeasibleVehicleTypes.Contains(vt))
                                    {

                                        fictiousTrip.FeasibleVehicleTypes.Add(vt);
                                    }

                                    // Runs once per feasible type of trip i + 1, for each
                                    // consecutive pair of the duty.
                                    _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(vehicleDuty.Trips[i], vehicleDuty.Trips[i + 1]);
                                }
                            }
                        }
                        else
                        {

                            // A one-trip duty takes that trip's feasible types directly.
                            foreach(VDAVehicleType vt in vehicleDuty.Trips[0].FeasibleVehicleTypes)
                            {

                                fictiousTrip.FeasibleVehicleTypes.Add(vt);
                            }
                        }

                        // Index 0 needs at least one type common to all trips of the duty,
                        // otherwise this throws. The first type with the lowest cost is kept and
                        // then given to the spanning trip and to every trip of the duty.
                        VDAVehicleType minimumCommonFeasibleVehicleType = fictiousTrip.FeasibleVehicleTypes[0];

                        for (int i = 1; i < fictiousTrip.FeasibleVehicleTypes.Count; i++)
                        {

                            if (fictiousTrip.FeasibleVehicleTypes[i].Cost < minimumCommonFeasibleVehicleType.Cost)
                            {

                                minimumCommonFeasibleVehicleType = fictiousTrip.FeasibleVehicleTypes[i];
                            }
                        }

                        fictiousTrip.VehicleType = minimumCommonFeasibleVehicleType;

                        foreach (VDATrip trip in fictiousTrip.VehicleDuty.Trips)
                        {

                            trip.VehicleType = minimumCommonFeasibleVehicleType;
                        }


                        clusterList.Add(fictiousTrip);
                        clusterBDList.Add(vehicleDuty);
                    }

                    // Trips without any duty join the list as single-trip clusters.
                    foreach (VDATrip trip in _data.Trips)
                    {

                        if (trip.VehicleDuty == null)
                        {

                            clusterList.Add(trip);
                        }
                    }

                    // Spanning trips and single trips are ordered together before each index is
                    // handed to AssignsTripToNewVehicleDuty.
                    _vehiclesDutiesConstructor.OrderTripsWithLine (clusterList);

                    for (int i = 0; i < clusterList.Count; i++)
                    {

                        _vehiclesDutiesConstructor.AssignsTripToNewVehicleDuty(clusterList, clusterList, i, clusterBDList);
                    }
                }


                // k counts clustering rounds; at 1 the entries are single or spanning trips, and
                // DefineClustersCostMatrix and Cluster switch to cluster pricing and merging once
                // it grows.
                int k = 1;

                Matrix<double> cost = this.DefineClustersCostMatrix(clusterList, k);

                // Both arrays are replaced through the solver's out parameters, whose values this
                // class reads as 1-based indices.
                int[] assignedRow = new int[cost.RowCount];
                int[] assignedColumn = new int[cost.RowCount];

                _vehiclesDutiesConstructor.HungarianAlgorithm(cost, out assignedRow, out assignedColumn);

                // When the first assignment has no joinable pair, nothing is merged and the loop
                // below never runs, so vehicle types are set here on the starting duties.
                if (!this.IsPossibleToCluster(cost, assignedRow, assignedColumn))
                {

                    _vehiclesDutiesConstructor.SetVehicleTypes(clusterBDList);
                }

                // Each round merges the assigned joinable pairs, replaces the cluster list and
                // prices it again; the loop ends when an assignment holds only Double.MaxValue
                // cells.
                while (this.IsPossibleToCluster(cost, assignedRow, assignedColumn))
                {

                    List<VDATrip> newClusterList = new List<VDATrip>();

                    this.Cluster(cost, clusterList, assignedRow, assignedColumn, out newClusterList, k);

                    this.UpdateClusterList(clusterList, newClusterList, clusterBDList);

                    k++;
                    cost = this.DefineClustersCostMatrix(clusterList, k);
                    _vehiclesDutiesConstructor.HungarianAlgorithm(cost, out assignedRow, out assignedColumn);
                }

                // Duplicate trips are removed before duties get ids, costs and durations, so those
                // values rest on the final trip lists.
                RemoveRepeatedTrips(clusterBDList);
                CreateVehicleDutiesFromClusters(clusterBDList);
                // These constructor calls work on _data.VehicleDuties, which now includes the new
                // duties appended just above.
                _vehiclesDutiesConstructor.SetVehicleTypes(_data.VehicleDuties);
                _vehiclesDutiesConstructor.SetVehicleDutiesCost();
                _vehiclesDutiesConstructor.SetVehicleDutiesDuration();
                _vehiclesDutiesConstructor.SetDepotConnections();
            }


            return Data;
        }
    }
}
