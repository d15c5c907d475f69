/*
 * Builds vehicle duties by growing chains of trips one layer at a time. Generate sorts a copy of
 * the trips and takes a first layer of mutually time-incompatible trips, each of which gets its
 * own duty. It then repeatedly takes the next such layer from the remaining trips, prices every
 * pair of frontier trip and layer trip in a cost matrix, solves it with the constructor's
 * Hungarian method, and appends, merges or starts duties from the result. T1 holds the current
 * frontier with one trip per duty, T2 the layer being attached and TMinusT1 the trips still
 * unplaced; these lists are changed in place, so the order of select, settle pre-assigned trips,
 * price, assign and update matters. A cost of double.MaxValue marks a forbidden pair.
 */
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;
using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2
{
    public class FirstAlgorithm
    {
        /// <summary>
        /// Supplies every compatibility test, cost formula, ordering, Hungarian solver and
        /// duty-creation step used here; its Data is what Generate returns at the end.
        /// </summary>
        private VehicleDutiesConstructor _vehiclesDutiesConstructor;
        /// <summary>
        /// Its VehicleDuties list is edited directly here: merged duties are removed from it, and a
        /// newly created duty's Id is set from its position in it.
        /// </summary>
        private VDAData _data;

        public FirstAlgorithm(VehicleDutiesConstructor constructor, VDAData data)
        {
            this._vehiclesDutiesConstructor = constructor;
            this._data = data;
        }

        /// <summary>
        /// Replacing this between steps changes the duty list that the assignment methods edit;
        /// Generate overwrites it with the constructor's Data before returning.
        /// </summary>
        public VDAData Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        /// <summary>
        /// Passes the arguments as (trip1, t) on every call; an empty list gives 0.
        /// </summary>
        private int CountTimeCompatibleTripsInList(VDATrip trip1, List<VDATrip> tripList)
        {
            // counts the number of trips in tripList that are time compatible with trip1
            int count = 0;

            foreach (VDATrip t in tripList)
            {
                if (_vehiclesDutiesConstructor.AreTripsTimeCompatible(trip1, t) == true)
                {
                    count = count + 1;
                }
            }

            return count;
        }

        /// <summary>
        /// True exactly when the count is zero, so an empty list counts as all incompatible.
        /// </summary>
        private bool AreAllTripsInListIncompatible(VDATrip trip1, List<VDATrip> tripList)
        {
            if (CountTimeCompatibleTripsInList(trip1, tripList) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
            // returns true if all trips in tripList are not time compatible with trip1, and false otherwise
        }

        /// <summary>
        /// True when T1[i] has no duty. Otherwise every trip already in T1[i]'s duty must share at
        /// least one feasible vehicle type with T2[j], which is checked by counting hits and
        /// comparing the count with the duty size. A duty of three trips where only two share a
        /// type with T2[j] gives 2 ≠ 3, so false; an empty duty gives 0 == 0, so true.
        /// </summary>
        private bool CheckVehicleTypesCompatibility(List<VDATrip> T1, List<VDATrip> T2, int i, int j)
        {
            bool flag;

            int count = 0;

            if (T1[i].VehicleDuty == null)
            {
                flag = true;
            }
            else
            {
                foreach (VDATrip t1 in T1[i].VehicleDuty.Trips)
                {
                    if (_vehiclesDutiesConstructor.CountCommonFeasibleVehicleTypes(t1, T2[j]) > 0)
                    {
                        count = count + 1;
                    }
                }

                if (count == T1[i].VehicleDuty.Trips.Count)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }

            return flag;
        }

        /// <summary>
        /// Rows follow T1 and columns T2; every cell of the zero-filled rows is overwritten below.
        /// k is Generate's pass number: pass 1 uses plain link costs, and later passes use
        /// duty-aware costs that also change the trips' types and duties.
        /// </summary>
        private Matrix<double> DefineFirstsTripsCostMatrix(List<VDATrip> T1, List<VDATrip> T2, int k)
        {
            int n1 = T1.Count;
            int n2 = T2.Count;
            double[][] data = Matrix<double>.Build.Dense(n1, n2).ToRowArrays();

            if (k == 1)
            {
                CalculateCostMatrixForTheFirstAssignment(T1, T2, n1, n2, data);
            }
            else
            {
                for (int i = 0; i < n1; i++)
                {
                    for (int j = 0; j < n2; j++)
                    {
                        // In later passes T1[i].VehicleDuty is dereferenced here, so it must be
                        // non-null. The ordering and the following-trip check run only when the
                        // duty has more than k trips.
                        if (T1[i].VehicleDuty.Trips.Count > k)
                        {
                            _vehiclesDutiesConstructor.OrderTrips(T1[i].VehicleDuty.Trips);
                            // When T1[i] is not the last trip of its ordered duty, T2[j] must fit
                            // before the trip that follows it. If that trip starts at 08:20, T2[j]
                            // ending at 08:30 is forbidden, and T2[j] ending at 08:20 is allowed
                            // only at that trip's start node.
                            if (T1[i].VehicleDuty.Trips.IndexOf(T1[i]) < T1[i].VehicleDuty.Trips.Count - 1)
                            {
                                VDATrip previousTrip = new VDATrip();
                                previousTrip = T1[i].VehicleDuty.Trips[T1[i].VehicleDuty.Trips.IndexOf(T1[i]) + 1];
                                if (T2[j].EndTime > previousTrip.StartTime || (T2[j].EndTime == previousTrip.StartTime && T2[j].EndNode != previousTrip.StartNode))
                                {
                                    data[i][j] = double.MaxValue;
                                }
                                else
                                {
                                    CalculateCostAfterTheFirstAssignment(T1, T2, data, i, j);
                                }
                            }
                            else
                            {
                                CalculateCostAfterTheFirstAssignment(T1, T2, data, i, j);
                            }
                            // Runs after pricing, so a colour clash overrides any finite cost.
                            ResetCostIfTripsAreInDifferentVehicleDuties(T1, T2, data, i, j);
                        }
                        else
                        {
                            CalculateCostAfterTheFirstAssignment(T1, T2, data, i, j);
                            ResetCostIfTripsAreInDifferentVehicleDuties(T1, T2, data, i, j);
                        }
                    }
                }
            }

            return Matrix<double>.Build.DenseOfRowArrays(data);
        }

        /// <summary>
        /// Every T1 trip already has a duty from Generate, so the duty is dereferenced without a
        /// check. The duty's own list is ordered in place, and this is repeated for every column j.
        /// </summary>
        private void CalculateCostMatrixForTheFirstAssignment(List<VDATrip> T1, List<VDATrip> T2, int n1, int n2, double[][] data)
        {
            for (int i = 0; i < n1; i++)
            {
                for (int j = 0; j < n2; j++)
                {
                    if (T1[i].VehicleDuty.Trips.Count > 1)
                    {
                        _vehiclesDutiesConstructor.OrderTrips(T1[i].VehicleDuty.Trips);
                    }
                    // Uses the same window before the following trip as later passes; a one-trip
                    // duty, or T1[i] being last in its duty, skips the window.
                    if (T1[i].VehicleDuty.Trips.Count > 1 && T1[i].VehicleDuty.Trips.IndexOf(T1[i]) < T1[i].VehicleDuty.Trips.Count - 1)
                    {
                        VDATrip previousTrip = new VDATrip();
                        previousTrip = T1[i].VehicleDuty.Trips[T1[i].VehicleDuty.Trips.IndexOf(T1[i]) + 1];
                        if (T2[j].EndTime > previousTrip.StartTime || (T2[j].EndTime == previousTrip.StartTime && T2[j].EndNode != previousTrip.StartNode))
                        {
                            data[i][j] = double.MaxValue;
                        }
                        else
                        {
                            CalculateCost(T1, T2, data, i, j);
                        }
                    }
                    else
                    {
                        CalculateCost(T1, T2, data, i, j);
                    }
                    ResetCostIfTripsAreInDifferentVehicleDuties(T1, T2, data, i, j);
                }
            }
        }

        /// <summary>
        /// Both IsCompatibleTo(T2[j], T1[i]) and the vehicle-type check must pass, or the cell
        /// becomes MaxValue. Pricing a cell here also changes state: it sets T1[i]'s vehicle type,
        /// may create a duty for T1[i], and may retype T1[i]'s whole duty.
        /// </summary>
        private void CalculateCostAfterTheFirstAssignment(List<VDATrip> T1, List<VDATrip> T2, double[][] data, int i, int j)
        {
            bool checkVehicleTypesCompatibility = CheckVehicleTypesCompatibility(T1, T2, i, j);

            if (_vehiclesDutiesConstructor.IsCompatibleTo(T2[j], T1[i]) == true)
            {
                if (checkVehicleTypesCompatibility == true)
                {
                    // The type read on the next line is the one this call leaves on T1[i].
                    _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(T1[i], T2[j]);

                    VDAVehicleType firstVehicleType = T1[i].VehicleType;

                    if (T1[i].VehicleDuty == null)
                    {
                        CalculateCost(T1, T2, data, i, j);
                        // index is the list size before creation, so a duty appended by the next
                        // call sits at that position and gets Id index+1; with four duties already
                        // present, the new one gets Id 5.
                        int index = _data.VehicleDuties.Count;
                        _vehiclesDutiesConstructor.CreateNewVehicleDutyForIncompatibleTrip(_data.VehicleDuties, T1[i]);
                        _data.VehicleDuties[index].Id = index + 1;

                    }
                    else
                    {
                        // Only when T1[i] received a type above does every trip in its duty take
                        // T2[j]'s type, and this happens before the duty cost below is computed.
                        if (firstVehicleType != null)
                        {
                            foreach (VDATrip t in T1[i].VehicleDuty.Trips)
                            {
                                t.VehicleType = T2[j].VehicleType;
                            }
                        }

                        if (T1[i].VehicleDuty.Trips.Count > 1)
                        {
                            // The whole duty's cost, minus T1[i]'s own trip cost, plus the cost of
                            // linking T1[i] to T2[j]: a duty cost of 100, a trip cost of 30 and a
                            // link of 40 give 110. A one-trip duty is priced by the link alone.
                            data[i][j] = _vehiclesDutiesConstructor.CalculateVehicleDutyCost(T1[i].VehicleDuty) - _vehiclesDutiesConstructor.CalculateTripCost(T1[i])
                                + _vehiclesDutiesConstructor.CalculateTripAssignmentCost(T1[i], T2[j]);
                        }
                        else
                        {
                            data[i][j] = _vehiclesDutiesConstructor.CalculateTripAssignmentCost(T1[i], T2[j]);
                        }
                    }
                }
                else
                {
                    data[i][j] = double.MaxValue;
                }
            }
            else 
            {
                data[i][j] = double.MaxValue;
            }
        }

        /// <summary>
        /// Forbids the pair only when both duties have a non-null Color and the two differ under
        /// ==. A missing colour on either side, or T2[j] having no duty, leaves the cell as it was.
        /// T1[i].VehicleDuty is dereferenced once T2[j]'s colour is found set.
        /// </summary>
        private static void ResetCostIfTripsAreInDifferentVehicleDuties(List<VDATrip> T1, List<VDATrip> T2, double[][] data, int i, int j)
        {
            if (T2[j].VehicleDuty != null)
            {
                if (T2[j].VehicleDuty.Color != null)
                {
                    if (T1[i].VehicleDuty.Color != null)
                    {
                        if (!(T2[j].VehicleDuty.Color == T1[i].VehicleDuty.Color))
                        {
                            data[i][j] = double.MaxValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pass-1 pricing: if T2[j] is compatible after T1[i], T1[i] is first set to the cheapest
        /// common vehicle type and the cell gets the link cost; otherwise the cell gets MaxValue.
        /// </summary>
        private void CalculateCost(List<VDATrip> T1, List<VDATrip> T2, double[][] data, int i, int j)
        {
            if (_vehiclesDutiesConstructor.IsCompatibleTo(T2[j], T1[i]) == true)
            {
                _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(T1[i], T2[j]);
                data[i][j] = _vehiclesDutiesConstructor.CalculateTripAssignmentCost(T1[i], T2[j]);
            }
            else
            {
                data[i][j] = double.MaxValue;
            } 
        }

        /// <summary>
        /// Splits the list greedily in its own order. allTrips[0] always starts firstTrips, so
        /// allTrips must be non-empty. Each later trip joins firstTrips only if it is
        /// time-compatible with none of the trips already chosen; all others go to allMinusFirst.
        /// With A, B, C where B is compatible with A and C with neither, firstTrips is [A, C] and
        /// allMinusFirst is [B]. Both out lists are new objects.
        /// </summary>
        private void SelectFirstTripsFromASet(List<VDATrip> allTrips, out List<VDATrip> firstTrips, out List<VDATrip> allMinusFirst)
        {
            firstTrips = new List<VDATrip>();
            allMinusFirst = new List<VDATrip>();

            firstTrips.Add(allTrips[0]);

            for (int i = 1; i < allTrips.Count; i++)
            {
                VDATrip newTrip = allTrips[i];
                bool allTripsInListAreIncompatible = AreAllTripsInListIncompatible(newTrip, firstTrips);
                if (allTripsInListAreIncompatible == false)
                {
                    allMinusFirst.Add(newTrip);
                }
                else
                {
                    firstTrips.Add(newTrip);
                }
            }
        }

        /// <summary>
        /// Moves the attached layer into the frontier. For each T2 trip, any T1 trip sharing its
        /// duty is dropped and the T2 trip is added once; then every trip now in T1 is taken out of
        /// T2 and TMinusT1. The add sits inside the inner loop, so it happens only while T1 has
        /// entries.
        /// </summary>
        private void ActualizeSets(List<VDATrip> T1, List<VDATrip> TMinusT1, List<VDATrip> T2, List<VDATrip> T)
        {
            for (int i = 0; i < T2.Count; i++)
            {
                for (int j = 0; j < T1.Count; j++)
                {
                    if (T2[i].VehicleDuty == T1[j].VehicleDuty)
                    {
                        T1.Remove(T1[j]);
                    }

                    if (!T1.Contains(T2[i]))
                    {
                        T1.Add(T2[i]);
                    }
                }
            }

            // The loop enumerates T1 and removes only from other lists, so the foreach stays
            // valid.
            foreach (VDATrip x in T1)
            {
                if (T2.Contains(x))
                {
                    T2.Remove(x);
                }
            }

            foreach (VDATrip x in T1)
            {
                if (TMinusT1.Contains(x))
                {
                    TMinusT1.Remove(x);
                }
            }
        }

        /// <summary>
        /// The assignment vectors are 1-based, which is why every index has 1 subtracted; entry i
        /// pairs T1 trip assignedRow[i] with T2 trip assignedColumn[i]. Each pair is checked again
        /// against its cost, time compatibility and common vehicle types before anything is
        /// changed.
        /// </summary>
        private void AssignTrips(Matrix<double> cost, List<VDATrip> T, List<VDATrip> T1, List<VDATrip> T2, int[] assignedRow, int[] assignedColumn)
        {
            for (int i = 0; i < assignedRow.Length; i++)
            {
                VDATrip trip2 = T2[assignedColumn[i] - 1];
                VDATrip trip1 = T1[assignedRow[i] - 1];
                VDAVehicleDuty vehicleDuty = trip1.VehicleDuty;
                int countCommonFeasibleVehicleTypes = _vehiclesDutiesConstructor.CountCommonFeasibleVehicleTypes(trip2, trip1);

                // An unplaced trip2 either joins trip1's duty or, when any check fails, starts a
                // new duty numbered by the current duty count.
                if (trip2.VehicleDuty == null)
                {
                    if (cost[assignedRow[i] - 1, assignedColumn[i] - 1] < double.MaxValue &&
                        _vehiclesDutiesConstructor.AreTripsTimeCompatible(trip2, trip1) == true &&
                        trip2.VehicleDuty == null &&
                        countCommonFeasibleVehicleTypes > 0)
                    {
                        vehicleDuty.AddTrip(trip2);
                        trip2.SetVehicleDuty(vehicleDuty);

                        foreach (VDATrip t in T)
                        {
                            if (t == trip2)
                            {
                                t.SetVehicleDuty(trip2.VehicleDuty);
                            }
                        }

                        _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(trip2, trip1);
                    }
                    else
                    {
                        _vehiclesDutiesConstructor.BeginNewVehicleDuty(_data.VehicleDuties.Count, trip2, T);
                    }
                }
                else
                {
                    // An already placed trip2 leads to a merge when the duties are equal or
                    // trip1's duty has no colour: each trip of trip1's duty is detached and added
                    // to trip2's duty, and trip1's duty is then removed from the duty list. When a
                    // check fails, both duties stay as they were.
                    if (cost[assignedRow[i] - 1, assignedColumn[i] - 1] < double.MaxValue &&
                        _vehiclesDutiesConstructor.AreTripsTimeCompatible(trip2, trip1) == true &&
                        countCommonFeasibleVehicleTypes > 0)
                    {
                        if (trip2.VehicleDuty.Equals(vehicleDuty) || vehicleDuty.Color == null)
                        {
                            for (int j = 0; j < vehicleDuty.Trips.Count; j++)
                            {
                                vehicleDuty.Trips[j].ClearVehicleDuty();
                                trip2.VehicleDuty.AddTrip(vehicleDuty.Trips[j]);
                            }

                            _data.VehicleDuties.Remove(vehicleDuty);
                            _vehiclesDutiesConstructor.SetMinimumCostCommonFeasibleVehicleType(trip2, trip1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The preallocated arrays are replaced by the solver's out results. A non-square matrix
        /// first has its vectors shrunk to the counted non-null assignments, and any T2 trip still
        /// without a duty after the pairs are applied starts its own duty and joins T1. When no
        /// feasible assignment exists, every unplaced T2 trip does that instead.
        /// </summary>
        private void AssignT1ToT2(List<VDATrip> T, List<VDATrip> T1, List<VDATrip> T2, Matrix<double> costs)
        {
            int[] assignedRow = new int[costs.RowCount];
            int[] assignedColumn = new int[costs.RowCount];

            _vehiclesDutiesConstructor.HungarianAlgorithm(costs, out assignedRow, out assignedColumn);

            if (_vehiclesDutiesConstructor.AreThereFeasibleAssignments(assignedRow, assignedColumn, costs) == true)
            {
                if (costs.RowCount != costs.ColumnCount)
                {
                    int arraySize = _vehiclesDutiesConstructor.CountNonNullAssignments(assignedRow, assignedColumn);
                    int[] assignedRowConv = new int[arraySize];
                    int[] assignedColumnConv = new int[arraySize];
                    _vehiclesDutiesConstructor.RedimensionAssignmentVectors(assignedRow, assignedColumn, arraySize, out assignedRowConv, out assignedColumnConv);

                    AssignTrips(costs, T, T1, T2, assignedRowConv, assignedColumnConv);

                    foreach (VDATrip t in T2)
                    {
                        if (t.VehicleDuty == null)
                        {
                            _vehiclesDutiesConstructor.BeginNewVehicleDuty(_data.VehicleDuties.Count, t, T);
                            T1.Add(t);
                        }
                    }
                }
                else
                {
                    // A square matrix has its pairs applied exactly as returned.
                    AssignTrips(costs, T, T1, T2, assignedRow, assignedColumn);
                }
            }
            else
            {
                //Begin Vehicle Duty
                foreach (VDATrip t in T2)
                {
                    if (t.VehicleDuty == null)
                    {
                        _vehiclesDutiesConstructor.BeginNewVehicleDuty(_data.VehicleDuties.Count, t, T);
                        T1.Add(t);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps one trip per duty in T1: a trip is dropped if a later trip has an equal duty, and
        /// i-- makes the element that slid into its slot the next one checked. [A(d1), B(d2),
        /// C(d1)] becomes [B, C]. Trips without a duty are kept.
        /// </summary>
        private static void MatchTripsInT1InTheSameVehicleDuty(List<VDATrip> T1)
        {
            if (T1.Count > 1)
            {
                for (int i = 0; i < T1.Count - 1; i++)
                {
                    if (T1[i].VehicleDuty != null)
                    {
                        for (int j = i + 1; j < T1.Count; j++)
                        {
                            if (T1[i].VehicleDuty.Equals(T1[j].VehicleDuty))
                            {
                                T1.Remove(T1[i]);
                                i--;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Settles T2 trips that already belong to a duty before any pricing. While T2 has such a
        /// trip, each one that shares a duty with a T1 trip replaces that T1 trip and leaves both
        /// T2 and TMinusT1. If that empties T2 while trips remain, a new layer is drawn from
        /// TMinusT1; if several trips are left, a T2 trip sharing its duty with a later T2 trip is
        /// dropped. T2 and the remainder are passed by ref because drawing a new layer replaces the
        /// list objects, and Generate must see the new ones.
        /// </summary>
        private void AssignAssignedTrips(List<VDATrip> T1, List<VDATrip> TMinusT1, ref List<VDATrip> T2, ref List<VDATrip> TMinusT1MinusT2)
        {
            bool noVehicleDuty = FindAssignedTripsInT2(T2);

            while (noVehicleDuty == false)
            {
                for (int i = 0; i < T2.Count; i++)
                {
                    if (T2[i].VehicleDuty != null)
                    {
                        bool found = MatchTripsInT2WithAssignedVehicleDuty(T1, TMinusT1, T2, ref i);

                        // The flag follows the last call: a trip with no matching duty in T1 sets
                        // it to true, which ends the while loop after this pass.
                        noVehicleDuty = ActualizeNoVehicleDuty(T2, noVehicleDuty, found);
                    }
                }

                if (T2.Count == 0 && TMinusT1.Count > 0)
                {
                        SelectFirstTripsFromASet(TMinusT1, out T2, out TMinusT1MinusT2);
                        noVehicleDuty = FindAssignedTripsInT2(T2);
                }
                else if (T2.Count > 1)
                {
                    for (int j = 0; j < T2.Count - 1; j++)
                    {
                        bool found = MatchTripsInT2InTheSameVehicleDuty(TMinusT1, T2, j);
                        noVehicleDuty = ActualizeNoVehicleDuty(T2, noVehicleDuty, found);
                    }
                }
            }
        }

        /// <summary>
        /// Drops T2[i] from T2 and TMinusT1 when a later T2 trip has an equal duty, so the later
        /// trip stays; a trip without a duty is never dropped.
        /// </summary>
        private static bool MatchTripsInT2InTheSameVehicleDuty(List<VDATrip> TMinusT1, List<VDATrip> T2, int i)
        {
            bool found = false;

            if (T2[i].VehicleDuty != null)
            {
                for (int j = i + 1; j < T2.Count; j++)
                {
                    if (T2[i].VehicleDuty.Equals(T2[j].VehicleDuty))
                    {
                        found = true;
                        TMinusT1.Remove(T2[i]);
                        T2.Remove(T2[i]);
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// After a miss the result is true. After a hit it is recomputed from T2, so it is false
        /// while any T2 trip still has a duty.
        /// </summary>
        private static bool ActualizeNoVehicleDuty(List<VDATrip> T2, bool noVehicleDuty, bool found)
        {
            if (found == false)
            {
                noVehicleDuty = true;
            }
            else
            {
                noVehicleDuty = FindAssignedTripsInT2(T2);
            }

            return noVehicleDuty;
        }

        /// <summary>
        /// Looks in T1 for a trip with an equal duty. On a hit that T1 trip is swapped for T2[i],
        /// which then leaves TMinusT1 and T2, and i is set to -1 so that the caller's i++ restarts
        /// the scan of the shortened T2 at index 0.
        /// </summary>
        private static bool MatchTripsInT2WithAssignedVehicleDuty(List<VDATrip> T1, List<VDATrip> TMinusT1, List<VDATrip> T2, ref int i)
        {
            bool found = false;

            for (int j = 0; j < T1.Count; j++)
            {
                if (T2[i].VehicleDuty.Equals(T1[j].VehicleDuty))
                {
                    T1.Remove(T1[j]);
                    T1.Add(T2[i]);

                    for (int k = 0; k < TMinusT1.Count; k++)
                    {
                        if (TMinusT1[k].Equals(T2[i]))
                        {
                            TMinusT1.Remove(TMinusT1[k]);
                        }
                    }

                    T2.Remove(T2[i]);
                    found = true;
                    i = -1;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// True when no trip in T2 has a duty, including when T2 is empty.
        /// </summary>
        private static bool FindAssignedTripsInT2(List<VDATrip> T2)
        {
            bool noVehicleDuty = true;

            foreach (VDATrip t in T2)
            {
                if (t.VehicleDuty != null)
                {
                    noVehicleDuty = false;
                    break;
                }
            }
            return noVehicleDuty;
        }

        /// <summary>
        /// Does work only when the constructor counts some trip as still unassigned; otherwise it
        /// just returns the constructor's Data. Trips are copied into AllTrips so that ordering
        /// does not reorder _data.Trips. The first layer, cut down to one trip per duty, gets a
        /// duty per trip; each pass then draws the next layer, settles pre-assigned trips, prices
        /// and assigns the rest, and advances the frontier until TMinusT1 is empty. Vehicle types,
        /// costs, durations and depot connections are set once at the end.
        /// </summary>
        public object Generate()
        {
            List<VDATrip> AllTrips;
            List<VDATrip> T1;
            List<VDATrip> TMinusT1;
            List<VDATrip> T2;
            List<VDATrip> TMinusT1MinusT2;

            Matrix<double> cost;

            int j;

            Console.WriteLine("Inicio de Geração");

            int cont = _vehiclesDutiesConstructor.CountAssignedTrips(_data.Trips);

            if (cont < _data.Trips.Count)
            {
                AllTrips = new List<VDATrip>();
                T1 = new List<VDATrip>();
                TMinusT1 = new List<VDATrip>();
                T2 = new List<VDATrip>();
                TMinusT1MinusT2 = new List<VDATrip>();

                foreach (VDATrip x in _data.Trips)
                {
                    AllTrips.Add(x);
                }

                _vehiclesDutiesConstructor.OrderTrips(AllTrips);

                Console.WriteLine("Inicio de Geração - Passo 1");
                SelectFirstTripsFromASet(AllTrips, out T1, out TMinusT1);

                MatchTripsInT1InTheSameVehicleDuty(T1);

                Console.WriteLine("Inicio de Geração - Passo 1");

                for (j = 0; j < T1.Count; j++)
                {
                    _vehiclesDutiesConstructor.AssignsTripToNewVehicleDuty(AllTrips, T1, j, _data.VehicleDuties);
                }

                // k counts passes and rises even when a pass has no T2 trips left to price; only
                // pass 1 uses the simpler cost matrix.
                int k = 1;

                while (TMinusT1.Count > 0)
                {
                    SelectFirstTripsFromASet(TMinusT1, out T2, out TMinusT1MinusT2);

                    AssignAssignedTrips(T1, TMinusT1, ref T2, ref TMinusT1MinusT2);

                    // AssignAssignedTrips may already have moved every layer trip into T1, leaving
                    // nothing to price.
                    if (T2.Count > 0)
                    {
                        cost = DefineFirstsTripsCostMatrix(T1, T2, k);

                        AssignT1ToT2(AllTrips, T1, T2, cost);

                        ActualizeSets(T1, TMinusT1, T2, AllTrips);
                    }

                    k++;
                }

                _vehiclesDutiesConstructor.SetVehicleTypes(_data.VehicleDuties);
                _vehiclesDutiesConstructor.SetVehicleDutiesCost();
                _vehiclesDutiesConstructor.SetVehicleDutiesDuration();
                _vehiclesDutiesConstructor.SetDepotConnections();
            }
            // The result comes from the constructor's Data, replacing the data given at
            // construction.
            Data = _vehiclesDutiesConstructor.Data;
            return Data;
        }
    }
}
