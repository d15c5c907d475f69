/*
 * Builds, repairs and prices vehicle duties over the nodes, paths, trips and vehicle types held by
 * the VDAData object assigned through Data; each duty is a list of trips kept in start-time order.
 * Compatibility tests decide whether one trip can follow another in time and place and whether the
 * two share a vehicle type. Local moves such as SwitchTrip, SwapTrips and SwapTripsIfProfitable
 * then move trips between duties and patch the empty connecting legs and depot legs around them.
 * SetDepotConnections adds pull-out and pull-in legs by solving a trip-to-depot assignment with a
 * Hungarian state machine over a MathNet matrix, then fills gaps inside duties with empty legs.
 * The Trips, Paths and VehicleDuties lists belong to the data object and are changed in place by
 * the move, connection and merge methods. Data must be set first, and vehicle types must be
 * assigned before the cost methods run, because they read each trip's VehicleType.Cost.
 */
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2
{
    /// <summary>
    ///     The vehicle duty construction.
    /// </summary>
    public class VehicleDutiesConstructor
    {
        /// <summary>
        /// Holds every list the class works on. It stays null until Data is set, and each property
        /// below dereferences it, so any call before that throws a NullReferenceException.
        /// </summary>
        private VDAData _data;

        /// <summary>
        /// These properties hand out the data object's own list instances, so an Add or Remove made
        /// here through Trips, Paths or VehicleDuties also changes the lists the caller sees in
        /// Data.
        /// </summary>
        internal ACSAlgorithmParameter Parameters
        {
            get { return _data.Parameters; }
        }

        internal List<VDANode> Nodes{
            get { return _data.Nodes; }
        }

        internal List<VDAPath> Paths{
            get { return _data.Paths; }
        }

        internal List<VDATrip> Trips{
            get { return _data.Trips; }
        }

        /// <summary>
        ///     Gets the Lines.
        /// </summary>
        public List<VDALine> Lines
        {
            get { return _data.Lines; }
        }

        internal List<VDAVehicleType> VehicleTypes
        {
            get { return _data.VehicleTypes; }
        }

        internal List<VDAVehicleDuty> VehicleDuties
        {
            get { return _data.VehicleDuties; }
        }

        /// <summary>
        ///     Gets or sets the data.
        ///     Exposed to csharp inheritance client.
        /// </summary>
        public VDAData Data
        {
            get { return _data; }

            set
            {
                _data = value;
                // Runs on every assignment. A new data object gets a default vehicle type when it
                // has none, and its trips get feasible types before any compatibility test reads
                // them. Assigning null fails inside this call.
                DefineVehicleTypes();
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="VehicleDutiesConstructor" /> class.
        ///     Exposed to csharp inheritance client.
        /// </summary>
        public VehicleDutiesConstructor()
        {
        }

        /// <summary>
        ///     Orders the trips with following keys: Line, StartTime
        ///     Exposed to csharp inheritance client.
        /// </summary>
        public void OrderTripsWithLine(List<VDATrip> tripList)
        {
            // Sorts by line name, with trips that have no line keyed as the string "1", then by
            // start time truncated to int. OrderBy is stable, so trips with equal keys keep their
            // input order.
            var orderedList = tripList.OrderBy(t1 => t1.Line == null ? "1" : t1.Line.Name).ThenBy(t1 => (int) t1.StartTime).ToList();

            // The sorted copy is written back into the same list object instead of being returned,
            // so every holder of tripList, such as a duty's Trips, sees the new order.
            tripList.Clear();

            foreach (var trip in orderedList)
            {
                tripList.Add(trip);
            }
        }

        /// <summary>
        ///     Orders the trips with StartTime.
        ///     Exposed to csharp inheritance client.
        /// </summary>
        public void OrderTrips(List<VDATrip> tripList)
        {
            // Compares start times after truncating them to int, so 480.2 and 480.9 count as
            // equal. List.Sort is not stable, so the relative order of such ties is not kept.
            tripList.Sort((t1, t2) => (int) t1.StartTime - (int) t2.StartTime);
        }

        private void SwapTripInList(int i, int j, List<VDATrip> tripList)
        {
            VDATrip t = tripList[i];
            tripList[i] = tripList[j];
            tripList[j] = t;
        }

        /// <summary>
        /// Orders duties by the start time of their first trip: it sorts those first trips and maps
        /// each one back through its VehicleDuty reference. Each duty needs at least one trip, and
        /// its first trip must point back to it; otherwise that slot of the result holds another
        /// duty or null. Example: duties whose first trips start at 600, 420 and 510 come back in
        /// the order 420, 510, 600.
        /// </summary>
        internal List<VDAVehicleDuty> OrderVehicleDuties(List<VDAVehicleDuty> vdList)
        {
            List<VDAVehicleDuty> orderedVBD = new List<VDAVehicleDuty>();

            List<VDATrip> firstTrips = new List<VDATrip>();
            foreach (VDAVehicleDuty vd in vdList)
            {
                firstTrips.Add(vd.Trips[0]);
            }

            OrderTrips(firstTrips);

            foreach (VDATrip t in firstTrips)
            {
                orderedVBD.Add(t.VehicleDuty);
            }

            return orderedVBD;
        }

        /// <summary>
        /// Counts the trips of bd that trip1 could follow, calling AreTripsTimeCompatible with
        /// trip1 as the later trip in each test.
        /// </summary>
        internal int CountTimeCompatibleTripsInVehicleDuty(VDATrip trip1,VDAVehicleDuty bd)
        {
            int count = 0;
            
            foreach (VDATrip trip in bd.Trips)
            {
                if(AreTripsTimeCompatible(trip1,trip))
                {
                    count++;
                }
            }
            return count;
        }

        internal bool AreAllTripsInVehicleDutyCompatible(VDATrip trip1, VDAVehicleDuty bd)
        {
            // True when trip1 can follow every trip in bd. An empty duty gives 0 == 0 and so
            // counts as compatible.
            if(CountTimeCompatibleTripsInVehicleDuty(trip1,bd) == bd.Trips.Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether trip1 can run after trip2 on the same vehicle. trip2 is the earlier trip
        /// and trip1 the later one, so argument order matters. A trip that starts at or after the
        /// other's end at the same node is always accepted, even when empty trips are disallowed.
        /// </summary>
        internal bool AreTripsTimeCompatible(VDATrip trip1, VDATrip trip2)
        {

            //Temporal Compatibility
            if (trip1.StartTime >= trip2.EndTime && trip2.EndNode == trip1.StartNode)
            {
                 return true;
            }

            // With AllowEmptyTripsBetweenTerminus at zero, trips at different nodes cannot be
            // linked, and neither can a trip at the same node that starts too early.
            if (Parameters.AllowEmptyTripsBetweenTerminus == 0)
            {
                return false;
            }

            // The time argument is passed along, but FindPath matches on start and end node alone.
            VDAPath path = FindPath(trip2.EndNode, trip1.StartNode, trip2.EndTime);
            if (path != null)
            {
                double duration = path.Duration;
                // The gap must strictly exceed the path duration. Example: trip2 ends at 500 and
                // the path lasts 20, so trip1 starting at 521 passes and trip1 starting at 520
                // fails. The second test repeats the same-node case from above.
                if ((trip1.StartTime - trip2.EndTime) > duration || (trip1.StartTime >= trip2.EndTime && trip1.StartNode == trip2.EndNode))
                {
                    return true;
                }

                return false;
            }

            
            // With no stored path between the two nodes, any strictly positive time gap is
            // accepted, whatever its length.
            if (trip1.StartTime > trip2.EndTime)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares vehicle types by Name, not by reference, so two distinct objects with the same
        /// name match. The scan stops at the first hit.
        /// </summary>
        internal bool IsVehicleTypeFeasible(VDATrip trip, VDAVehicleType VehicleType)
        {
            bool found = false;
            foreach (VDAVehicleType bt in trip.FeasibleVehicleTypes)
            {
                if (bt.Name == VehicleType.Name)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
        
        /// <summary>
        /// The same name-based membership test as IsVehicleTypeFeasible, but against any given list
        /// instead of a trip's feasible types.
        /// </summary>
        internal bool IsInVehicleTypeList(VDAVehicleType bt, List<VDAVehicleType> VehicleTypeList)
        {
            bool found = false;
            foreach (VDAVehicleType vt in VehicleTypeList)
            {
                if (bt.Name == vt.Name)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Combines the time-and-place test, with trip1 as the later trip, with the need for at
        /// least one shared vehicle type by name. The type count is computed only when the time
        /// test passes.
        /// </summary>
        internal bool IsCompatibleTo(VDATrip trip1, VDATrip trip2)
        {
            bool compatible = false;
            if (AreTripsTimeCompatible(trip1, trip2))
            {
                int common = CountCommonFeasibleVehicleTypes(trip1, trip2);
                if (common > 0)
                {
                    compatible = true;
                }
            }
            return compatible;
        }
        
        /// <summary>
        /// Counts trip2's feasible types whose name also appears in trip1's list, so a name listed
        /// twice in trip2 is counted twice. Example: trip1 {A, B} and trip2 {B, C} give 1.
        /// </summary>
        internal int CountCommonFeasibleVehicleTypes(VDATrip trip1, VDATrip trip2)
        {
            int count = 0;

            foreach (VDAVehicleType trip2VT in trip2.FeasibleVehicleTypes)
            {
                if (IsVehicleTypeFeasible(trip1, trip2VT))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Gives both trips the cheapest vehicle type they have in common, taken from trip2's list,
        /// so the two trips end up holding the same type object.
        /// </summary>
        internal void SetMinimumCostCommonFeasibleVehicleType(VDATrip trip1, VDATrip trip2)
        {
            List<VDAVehicleType> intersection = new List<VDAVehicleType>();

            if (CountCommonFeasibleVehicleTypes(trip1,trip2) == 0)
            {
                // A plain Exception is thrown when the trips share no type. Because this happens
                // before the intersection is built, the read of index 0 below always has an
                // element.
                throw new Exception();
            }

            foreach (VDAVehicleType trip2VT in trip2.FeasibleVehicleTypes)
            {
                if (IsVehicleTypeFeasible(trip1, trip2VT))
                {
                    intersection.Add(trip2VT);
                }
            }

            VDAVehicleType p_vtype = intersection[0];
            
            // Strict less-than keeps the earliest of several equally cheap types in trip2's order.
            // Example: costs 3, 1, 1 pick the second entry.
            for(int n = 1; n < intersection.Count; n++)
            {
                if(intersection[n].Cost < p_vtype.Cost)
                {
                    p_vtype = intersection[n];
                }
            }

            trip1.VehicleType = p_vtype;
            trip2.VehicleType = p_vtype;
            
        }
        
        /// <summary>
        /// Reports whether trip could be taken out of its duty with the duty still connected. It
        /// walks the duty with a window of three consecutive trips and, when the middle one is
        /// trip, checks that a bridging leg can be built across the gap. A trip in first or last
        /// position is never the middle of a window, so the method returns false for it, as it does
        /// for a trip not in the duty.
        /// </summary>
        private bool TripCanBeRemoved(VDATrip trip)
        {
            VDATrip previousTrip = null;
            VDATrip actualTrip = null;

            foreach (VDATrip p_trip in trip.VehicleDuty.Trips)
            {
                if (previousTrip == null)
                {
                    previousTrip = p_trip;
                }
                else if (actualTrip == null)
                {
                    actualTrip = p_trip;
                }
                else
                {
                    // p_trip is the trip after actualTrip, and previousTrip is the one before it.
                    if (actualTrip == trip)
                    {
                        // When the leg before trip is a depot leg, a bridge from that leg's start
                        // node is needed. If the next trip is also a depot leg, the answer is true
                        // at once. If it is an empty leg, the bridge runs to its end node unless
                        // that node already matches. Otherwise the bridge runs to the next trip's
                        // start. CreateConnectionTrip returns null when no stored path exists,
                        // which gives false.
                        if (previousTrip.IsEmptyToDepot)
                        {
                            if (p_trip.IsEmptyToDepot)
                            {
                                return true;
                            }
                            if (p_trip.IsEmpty)
                            {
                                if (previousTrip.EndNode != p_trip.EndNode)
                                {
                                    VDATrip newConnection = CreateConnectionTrip(previousTrip.StartNode, p_trip.EndNode, previousTrip.StartTime);
                                    if (newConnection != null)
                                    {
                                        return true;
                                    }
                                    return false;
                                }
                                return true;
                            }
                            VDATrip newConnection2 = CreateConnectionTrip(previousTrip.StartNode, p_trip.StartNode, previousTrip.StartTime);
                            if (newConnection2 != null)
                            {
                                return true;
                            }
                            return false;
                        }
                        // An empty leg before trip is bridged from its own start node and start
                        // time, because that leg itself would be replaced.
                        if (previousTrip.IsEmpty)
                        {
                            if (p_trip.IsEmptyToDepot)
                            {
                                VDATrip newConnection3 = CreateConnectionTrip(previousTrip.StartNode, p_trip.EndNode, previousTrip.StartTime);
                                if (newConnection3 != null)
                                {
                                    return true;
                                }
                                return false;
                            }
                            if (p_trip.IsEmpty)
                            {
                                VDATrip newConnection4 = CreateConnectionTrip(previousTrip.StartNode, p_trip.EndNode, previousTrip.StartTime);
                                if (newConnection4 != null)
                                {
                                    return true;
                                }
                                return false;
                            }
                            VDATrip newConnection5 = CreateConnectionTrip(previousTrip.StartNode, p_trip.StartNode, previousTrip.StartTime);
                            if (newConnection5 != null)
                            {
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            // Before a service trip, the bridge starts where and when that trip
                            // ends, since the service trip stays in the duty.
                            if (p_trip.IsEmptyToDepot)
                            {
                                VDATrip newConnection6 = CreateConnectionTrip(previousTrip.EndNode, p_trip.EndNode, previousTrip.EndTime);
                                if (newConnection6 != null)
                                {
                                    return true;
                                }
                                return false;
                            }
                            if (p_trip.IsEmpty)
                            {
                                VDATrip newConnection7 = CreateConnectionTrip(previousTrip.EndNode, p_trip.EndNode, previousTrip.EndTime);
                                if (newConnection7 != null)
                                {
                                    return true;
                                }
                                return false;
                            }
                            VDATrip newConnection8 = CreateConnectionTrip(previousTrip.EndNode, p_trip.StartNode, previousTrip.EndTime);
                            if (newConnection8 != null)
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                    else
                    {
                        previousTrip = actualTrip;
                        actualTrip = p_trip;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for the first gap between two consecutive trips of duty that trip fits into, as
        /// judged by DoesTripFitBetweenTrips. A duty with fewer than two trips has no gap and gives
        /// false.
        /// </summary>
        private bool IsTripCompatibleWithDuty(VDATrip trip, VDAVehicleDuty duty)
        {
            VDATrip previousTrip = null;
            foreach (VDATrip actualTrip in duty.Trips)
            {
                // This uses List.Contains on the type objects, not the name-based tests used
                // elsewhere. It covers only the trips visited before a fitting gap is found.
                if (!trip.FeasibleVehicleTypes.Contains(actualTrip.VehicleType))
                {
                    return false;
                }

                if (previousTrip == null)
                {
                    previousTrip = actualTrip;
                }
                else
                {
                    if (DoesTripFitBetweenTrips(previousTrip, trip, actualTrip))
                    {
                        return true;
                    }

                    previousTrip = actualTrip;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks both sides of a proposed insertion of trip between prevTrip and nextTrip,
        /// treating each neighbour by its kind. A depot leg only needs a stored path, an empty leg
        /// is judged as if it were rebuilt, and a service trip needs time order and a usable link.
        /// Both sides must pass for the result to be true.
        /// </summary>
        private bool DoesTripFitBetweenTrips(VDATrip prevTrip, VDATrip trip, VDATrip nextTrip)
        {
            if (prevTrip.IsEmptyToDepot)
            {
                // prevTrip is a depot leg, so a path from its start node to trip's start must
                // exist. Timing is not checked in this branch.
                VDAPath path = FindPath(prevTrip.StartNode, trip.StartNode, 0);
                if (path == null)
                {
                    return false;
                }
            }
            else if (prevTrip.IsEmpty)
            {
                // An empty leg before trip would be rebuilt from its own start node and start
                // time, so the time from that start to trip's start must cover the path. Example:
                // the leg starts at 400, the path lasts 30 and trip starts at 425; 25 < 30 gives
                // false.
                VDAPath path = FindPath(prevTrip.StartNode, trip.StartNode, prevTrip.StartTime);
                if (path != null)
                {
                    double duration = path.Duration;
                    if ((trip.StartTime - prevTrip.StartTime) < duration)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A service trip before trip must end by trip's start. If the two trips meet at
                // different nodes, AreTripsCompatible, with trip as the later trip, must accept
                // the link, and the two must share a type by name.
                if (prevTrip.EndTime > trip.StartTime)
                {
                    return false;
                }
                if (prevTrip.EndNode != trip.StartNode)
                {
                    if (!AreTripsCompatible(trip, prevTrip) || CountCommonFeasibleVehicleTypes(trip, prevTrip) == 0)
                    {
                        return false;
                    }
                }
            }

            // The same three cases are checked on the far side, now from trip's end. A depot leg
            // needs a path from trip's end to the leg's end node, with no timing check.
            if (nextTrip.IsEmptyToDepot)
            {
                VDAPath path = FindPath(trip.EndNode, nextTrip.EndNode, 0);
                if (path == null)
                {
                    return false;
                }
            }
            else if (nextTrip.IsEmpty)
            {
                // An empty leg after trip would be rebuilt from trip's end to the leg's end node,
                // so the time from trip's end to the leg's old end must cover that path.
                VDAPath path = FindPath(trip.EndNode, nextTrip.EndNode, trip.EndTime);
                if (path != null)
                {
                    double duration = path.Duration;
                    if ((nextTrip.EndTime - trip.EndTime) < duration)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A service trip after trip must start no earlier than trip ends. Differing nodes
                // need an accepted link and a shared type.
                if (nextTrip.StartTime < trip.EndTime)
                {
                    return false;
                }
                if (nextTrip.StartNode != trip.EndNode)
                {
                    if (!AreTripsCompatible(nextTrip, trip) || CountCommonFeasibleVehicleTypes(nextTrip, trip) == 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Scans duty for a service trip that swapTrip could replace, using a three-trip window.
        /// The middle trip must not be empty, swapTrip must fit between its neighbours, and the
        /// middle trip must in turn fit in swapTrip's slot in swapTrip's own duty. It returns the
        /// first such trip or null, and trips in first or last position are never candidates.
        /// </summary>
        private VDATrip FindSwapableTrip(VDATrip swapTrip, VDAVehicleDuty duty)
        {
            VDATrip prevTrip = null;
            VDATrip actualTrip = null;

            foreach (VDATrip trip in duty.Trips)
            {
                if (prevTrip == null)
                {
                    prevTrip = trip;
                }
                else if (actualTrip == null)
                {
                    actualTrip = trip;
                }
                else
                {
                    if (!actualTrip.IsEmpty && DoesTripFitBetweenTrips(prevTrip, swapTrip, trip) && CanReplace(actualTrip, swapTrip))
                    {
                        return actualTrip;
                    }

                    prevTrip = actualTrip;
                    actualTrip = trip;
                }
            }
            return null;
        }

        /// <summary>
        /// Tests whether replaceTrip fits into actualTrip's place in actualTrip's own duty, between
        /// the trips before and after it. It returns false when actualTrip is first or last in its
        /// duty or is not found there.
        /// </summary>
        private bool CanReplace(VDATrip replaceTrip, VDATrip actualTrip)
        {
            VDATrip prevTrip = null;
            VDATrip nextTrip = null;

            foreach (var trip in actualTrip.VehicleDuty.Trips)
            {
                if (prevTrip == null)
                {
                    prevTrip = trip;
                }
                else if (nextTrip == null)
                {
                    nextTrip = trip;
                }
                else
                {
                    if (nextTrip == actualTrip)
                    {
                        if (DoesTripFitBetweenTrips(prevTrip, replaceTrip, trip))
                        {
                            return true;
                        }
                        return false;
                    }

                    prevTrip = nextTrip;
                    nextTrip = trip;
                }
            }
            return false;
        }

        /// <summary>
        /// Exchanges trip1 and trip2 between their duties, then re-sorts both lists by start time
        /// so the added legs take their places in time order. The second call sees trip1 after the
        /// first call has already put trip2 into duty1, so the two calls work on different states
        /// and their order matters.
        /// </summary>
        public void SwapTrips(VDATrip trip1, VDAVehicleDuty duty1, VDATrip trip2, VDAVehicleDuty duty2)
        {
            Console.WriteLine("Swap Trip: " + trip1.Name + " Duty: " + duty1.Id + " with Trip: " + trip2.Name + " Duty: " + duty2.Id);
            SwapInVehicleDuty(duty1, trip1, trip2);
            SwapInVehicleDuty(duty2, trip2, trip1);
            OrderTrips(duty1.Trips);
            OrderTrips(duty2.Trips);            
        }

        /// <summary>
        /// Replaces trip1 in duty1 with trip2 and repairs the legs on each side. A three-trip
        /// window is used, so trip1 is found only when it has a trip before and after it; otherwise
        /// nothing changes. All edits happen after the match and the method returns at once, so the
        /// foreach never advances over the changed list.
        /// </summary>
        private void SwapInVehicleDuty(VDAVehicleDuty duty1, VDATrip trip1, VDATrip trip2)
        {
            VDATrip prevTrip = null;
            VDATrip actualTrip = null;
            foreach (VDATrip trip in duty1.Trips)
            {
                if (prevTrip == null)
                {
                    prevTrip = trip;
                }
                else if (actualTrip == null)
                {
                    actualTrip = trip;
                }
                else
                {
                    if (actualTrip == trip1)
                    {
                        if (duty1 != trip1.VehicleDuty)  // Trip 1 is from another duty.
                        {

                            duty1.Trips.Remove(trip1);
                        }
                        else
                        {
                            duty1.RemoveTrip(trip1);
                        }

                        // An empty leg before trip1 pointed at trip1's start, so it is rebuilt to
                        // reach trip2's start instead.
                        if (prevTrip.IsEmpty)
                        {
                            if (prevTrip.IsEmptyToDepot)
                            {
                                // A depot pull-out is rebuilt as a new leg from the same start
                                // node into trip2. CreateEmptyTripToDepot may already have added
                                // that leg to Trips, which is why Contains is checked before
                                // adding it.
                                VDATrip newTrip = CreateEmptyTripToDepot(trip2, prevTrip.StartNode, true);
                                newTrip.VehicleType = prevTrip.VehicleType;
                                duty1.RemoveTrip(prevTrip);
                                Trips.Remove(prevTrip);
                                duty1.AddTrip(newTrip);
                                if (!Trips.Contains(newTrip))
                                {
                                    Trips.Add(newTrip);
                                }
                            }
                            else
                            {
                                // A plain empty leg is rebuilt from its start node and start time
                                // to trip2's start. It is dropped instead when it already starts
                                // there, since trip2 then follows the previous stop directly.
                                if (prevTrip.StartNode != trip2.StartNode)
                                {
                                    VDATrip newTrip = CreateConnectionTrip(prevTrip.StartNode, trip2.StartNode, prevTrip.StartTime);
                                    newTrip.IsEmptyToDepot = false;
                                    newTrip.VehicleType = prevTrip.VehicleType;
                                    duty1.RemoveTrip(prevTrip);
                                    Trips.Remove(prevTrip);
                                    duty1.AddTrip(newTrip);
                                    Trips.Add(newTrip);
                                }
                                else
                                {
                                    duty1.RemoveTrip(prevTrip);
                                    Trips.Remove(prevTrip);
                                }
                            }
                        }
                        else
                        {
                            // After a service trip, the old leg stays, and a new connection is
                            // added only when trip2 starts somewhere other than where that trip
                            // ends.
                            if (prevTrip.EndNode != trip2.StartNode)
                            {
                                VDATrip newTrip = CreateConnectionTrip(prevTrip.EndNode,trip2.StartNode,prevTrip.EndTime);
                                newTrip.VehicleType = prevTrip.VehicleType;
                                duty1.AddTrip(newTrip);
                                Trips.Add(newTrip);
                            }
                        }

                        trip2.VehicleDuty = null;
                        duty1.AddTrip(trip2);

                        // trip is the one after trip1. An empty leg there is rebuilt from trip2's
                        // end to its old end node, keeping its depot flag, and the old leg is
                        // removed. Before a service trip, a connection is added only when trip2
                        // ends elsewhere.
                        if (trip.IsEmpty)
                        {
                            if (trip2.EndNode != trip.EndNode)
                            {
                                VDATrip newTrip = CreateConnectionTrip(trip2.EndNode, trip.EndNode, trip2.EndTime);
                                newTrip.IsEmptyToDepot = trip.IsEmptyToDepot;
                                newTrip.VehicleType = trip.VehicleType;
                                duty1.AddTrip(newTrip);
                                Trips.Add(newTrip);
                            }
                            duty1.RemoveTrip(trip);
                            Trips.Remove(trip);
                        }
                        else
                        {
                            if (trip2.EndNode != trip.StartNode)
                            {
                                VDATrip newTrip = CreateConnectionTrip(trip2.EndNode, trip.StartNode, trip2.EndTime);
                                newTrip.VehicleType = trip.VehicleType;
                                duty1.AddTrip(newTrip);
                                Trips.Add(newTrip);
                            }
                        }
                        return;
                    }
                    prevTrip = actualTrip;
                    actualTrip = trip;
                }
            }
        }
        
        /// <summary>
        /// Builds a detached empty trip along the stored path from start to end, starting at
        /// startTime and ending path.Duration later. It gets no vehicle type, feasible types or
        /// depot flag, and it is not added to Trips. Null means there is no stored path, and
        /// callers that set VehicleType on the result need that path to exist. Example: a 15-long
        /// path starting at 600 gives a trip from 600 to 615.
        /// </summary>
        private VDATrip CreateConnectionTrip(VDANode start, VDANode end, double startTime)
        {
            VDAPath path = FindPath(start, end, startTime);

            if (path != null)
            {
                return new VDATrip
                {
                    Path = path,
                    IsNew = true,
                    IsEmpty = true,
                    StartTime = startTime,
                    EndTime = startTime + path.Duration,
                    Name = start.Name + " to " + end.Name
                };
            }
            return null;
        }

        /// <summary>
        ///     Switch this trip from vehicle duty 1 to vehicle duty 2.
        ///     Exposed to csharp inheritance client.
        /// </summary>
        public void SwitchTrip(VDATrip trip, VDAVehicleDuty oldVD, VDAVehicleDuty newVD)
        {
            Console.WriteLine("Trip: " + trip.Name + " Old VD: " + oldVD.Id + " New VD: " + newVD.Id);

            // Walks consecutive pairs of newVD and moves trip into the first gap where it fits:
            // trip is unlinked from oldVD with its neighbouring legs mended, then inserted with
            // new legs around it. When no gap fits, nothing moves, though both duties are still
            // re-sorted.
            VDATrip prevTrip = null;
            foreach (VDATrip actualTrip in newVD.Trips)
            {
                if (prevTrip == null)
                {
                    prevTrip = actualTrip;
                }
                else
                {
                    if (DoesTripFitBetweenTrips(prevTrip, trip, actualTrip))
                    {
                        RemoveTripFromDuty(trip, oldVD);
                        InsertTripInDuty(prevTrip, trip, actualTrip, newVD);
                        break;
                    }
                    prevTrip = actualTrip;
                }
            }
            // Sorting puts the legs added by the repair steps back into start-time order.
            OrderTrips(oldVD.Trips);
            OrderTrips(newVD.Trips);
        }

        /// <summary>
        /// Takes trip out of oldVD and mends the gap between the trips before and after it,
        /// choosing the bridging leg by each neighbour's kind: depot leg, empty leg or service
        /// trip. It acts only when trip sits between two trips, and it returns straight after
        /// editing so the enumeration does not continue.
        /// </summary>
        private void RemoveTripFromDuty(VDATrip trip, VDAVehicleDuty oldVD)
        {
            Console.WriteLine("Remove Trip " + trip.Name + " From duty " + oldVD.Id);

            VDATrip prevTrip = null;
            VDATrip actualTrip = null;
            foreach (VDATrip trip1 in oldVD.Trips)
            {
                if (prevTrip == null)
                {
                    prevTrip = trip1;
                }
                else if (actualTrip == null)
                {
                    actualTrip = trip1;
                }
                else
                {
                    if (actualTrip == trip)
                    {
                        // trip is removed first; prevTrip and trip1 are the trips before and after
                        // it.
                        oldVD.RemoveTrip(trip);
                        if (prevTrip.IsEmptyToDepot)
                        {
                            if (trip1.IsEmptyToDepot)
                            {
                                // With depot legs on both sides of trip, a count of 2 after
                                // removing trip means only those two legs remain, so the whole
                                // duty is dropped from VehicleDuties. Otherwise both legs are
                                // removed from the duty and from Trips.
                                if (oldVD.Trips.Count == 2)
                                {
                                    VehicleDuties.Remove(oldVD);
                                }
                                else
                                {
                                    oldVD.RemoveTrip(prevTrip);
                                    Trips.Remove(prevTrip);
                                    oldVD.RemoveTrip(trip1);
                                    Trips.Remove(trip1);
                                }
                                return;
                            }
                            // For a depot leg before trip and an empty leg after it, a new depot
                            // leg from the first leg's start to the second leg's end replaces the
                            // first when their end nodes differ. The second leg is removed in
                            // either case.
                            if (trip1.IsEmpty)
                            {
                                if (prevTrip.EndNode != trip1.EndNode)
                                {
                                    VDATrip newTrip = CreateConnectionTrip(prevTrip.StartNode, trip1.EndNode,
                                        prevTrip.StartTime);
                                    newTrip.VehicleType = prevTrip.VehicleType;
                                    newTrip.IsEmptyToDepot = true;
                                    oldVD.AddTrip(newTrip);
                                    oldVD.RemoveTrip(prevTrip);
                                    Trips.Remove(prevTrip);
                                }
                                oldVD.RemoveTrip(trip1);
                                Trips.Remove(trip1);
                                return;
                            }
                            // For a depot leg before a service trip, the leg is rebuilt as a
                            // pull-out from its start node into the next trip when its end differs
                            // from that trip's start.
                            if (prevTrip.EndNode != trip1.StartNode)
                            {
                                VDATrip newTrip = CreateEmptyTripToDepot(trip1, prevTrip.StartNode,true);
                                oldVD.RemoveTrip(prevTrip);
                                Trips.Remove(prevTrip);
                                oldVD.AddTrip(newTrip);
                            }
                            return;
                        }
                        // For an empty leg before trip, the branches below rebuild it from its own
                        // start node and time toward what follows, or merge it with the leg after
                        // trip.
                        if (prevTrip.IsEmpty)
                        {
                            if (trip1.IsEmptyToDepot)
                            {
                                if (prevTrip.StartNode != trip1.StartNode)
                                {
                                    VDATrip newTrip = CreateConnectionTrip(prevTrip.StartNode, trip1.EndNode,
                                        prevTrip.StartTime);
                                    newTrip.VehicleType = prevTrip.VehicleType;
                                    newTrip.IsEmptyToDepot = true;
                                    oldVD.AddTrip(newTrip);
                                    oldVD.RemoveTrip(trip1);
                                    Trips.Remove(trip1);
                                }
                                oldVD.RemoveTrip(prevTrip);
                                Trips.Remove(prevTrip);
                                return;
                            }
                            // For two empty legs, both are dropped when the first starts where the
                            // second ends. Only the first is dropped when both start at the same
                            // node. Otherwise one new leg from the first leg's start to the second
                            // leg's end replaces both. These removals go straight to oldVD.Trips
                            // instead of RemoveTrip.
                            if (trip1.IsEmpty)
                            {
                                if (prevTrip.StartNode != trip1.EndNode)
                                {
                                    if (trip1.StartNode != prevTrip.StartNode)
                                    {
                                        VDATrip newTrip = CreateConnectionTrip(prevTrip.StartNode, trip1.EndNode,
                                        prevTrip.StartTime);
                                        newTrip.VehicleType = prevTrip.VehicleType;
                                        oldVD.AddTrip(newTrip);
                                        oldVD.Trips.Remove(trip1);
                                        Trips.Remove(trip1);
                                        oldVD.Trips.Remove(prevTrip);
                                        Trips.Remove(prevTrip);
                                    }
                                    else
                                    {
                                        oldVD.Trips.Remove(prevTrip);
                                        Trips.Remove(prevTrip);
                                    }
                                }
                                else
                                {
                                    oldVD.Trips.Remove(trip1);
                                    Trips.Remove(trip1);
                                    oldVD.Trips.Remove(prevTrip);
                                    Trips.Remove(prevTrip);
                                }
                                return;
                            }
                            // Before a service trip, the empty leg is replaced by a direct
                            // connection from its start node only when neither its end nor its
                            // start already equals the next trip's start.
                            if (prevTrip.EndNode != trip1.StartNode && prevTrip.StartNode != trip1.StartNode)
                            {
                                VDATrip newTrip = CreateConnectionTrip(prevTrip.StartNode, trip1.StartNode,
                                    prevTrip.StartTime);
                                newTrip.VehicleType = prevTrip.VehicleType;
                                oldVD.AddTrip(newTrip);
                                oldVD.Trips.Remove(prevTrip);
                                Trips.Remove(prevTrip);
                            }
                            return;
                        }

                        // For a service trip before trip and a depot leg after it, a new pull-in
                        // from the service trip's end to the depot is added when the end points
                        // differ, and the old leg is removed.
                        if (trip1.IsEmptyToDepot)
                        {
                            if (prevTrip.EndNode != trip1.EndNode)
                            {
                                VDATrip newTrip = CreateEmptyTripToDepot(prevTrip, trip1.EndNode,false);
                                oldVD.AddTrip(newTrip);
                            }
                            oldVD.RemoveTrip(trip1);
                            Trips.Remove(trip1);
                            return;
                        }
                        // For a service trip followed by an empty leg, a connection from the
                        // service trip's end to the leg's end node is added when those nodes
                        // differ, and the old leg is removed in either case.
                        if (trip1.IsEmpty)
                        {
                            if (prevTrip.EndNode != trip1.EndNode)
                            {
                                VDATrip newTrip = CreateConnectionTrip(prevTrip.EndNode, trip1.EndNode,
                                    prevTrip.EndTime);
                                newTrip.VehicleType = prevTrip.VehicleType;
                                oldVD.AddTrip(newTrip);
                            }
                            oldVD.RemoveTrip(trip1);
                            Trips.Remove(trip1);
                            return;
                        }
                        // For two service trips meeting at different nodes, a connection is added;
                        // if no stored path exists, the gap is left as it is.
                        if (prevTrip.EndNode != trip1.StartNode)
                        {
                            VDATrip newTrip = CreateConnectionTrip(prevTrip.EndNode,trip1.StartNode,prevTrip.EndTime);
                            if (newTrip == null)
                            {
                                return;
                            }
                            newTrip.VehicleType = prevTrip.VehicleType;
                            oldVD.AddTrip(newTrip);                        
                        }
                        return;
                    }
                    prevTrip = actualTrip;
                    actualTrip = trip1;
                }
            }
        }

        /// <summary>
        /// Puts trip between prevTrip and nextTrip in newVD and rebuilds the legs on each side by
        /// the neighbour's kind, in the same manner as SwapInVehicleDuty. The caller must have
        /// checked the fit with DoesTripFitBetweenTrips, because the connection steps rely on
        /// stored paths existing.
        /// </summary>
        private void InsertTripInDuty(VDATrip prevTrip, VDATrip trip, VDATrip nextTrip, VDAVehicleDuty newVD)
        {
            //inserir emptyTrips nos novos pontos
            if (prevTrip.IsEmptyToDepot)
            {
                // A depot pull-out before the gap is replaced by a new pull-out from the same
                // start node into trip.
                VDATrip newTrip = CreateEmptyTripToDepot(trip,prevTrip.StartNode, true);
                newVD.RemoveTrip(prevTrip);
                Trips.Remove(prevTrip);
                newVD.AddTrip(newTrip);
            }
            else if (prevTrip.IsEmpty)
            {
                // An empty leg before the gap is rebuilt from its own start node and start time to
                // trip's start when it does not already end there; otherwise it is kept unchanged.
                if (prevTrip.EndNode != trip.StartNode)
                {
                    VDATrip newTrip = CreateConnectionTrip(prevTrip.StartNode, trip.StartNode, prevTrip.StartTime);

                    newTrip.VehicleType = prevTrip.VehicleType;
                    newVD.RemoveTrip(prevTrip);
                    Trips.Remove(prevTrip);
                    newVD.AddTrip(newTrip);
                }
                
            }
            else
            {
                // After a service trip, a connection is added when that trip ends somewhere other
                // than trip's start, and the service trip stays in place.
                if (prevTrip.EndNode != trip.StartNode)
                {
                    VDATrip newTrip = CreateConnectionTrip(prevTrip.EndNode, trip.StartNode, prevTrip.EndTime);

                    newTrip.VehicleType = prevTrip.VehicleType;
                    newVD.AddTrip(newTrip);
                }
                
            }
            newVD.AddTrip(trip);
            // The leg after the gap is handled the same way from trip's end. A depot pull-in is
            // rebuilt from trip to the depot. An empty leg is rebuilt to its old end node when it
            // no longer starts at trip's end. A service trip gets a connection when the nodes
            // differ.
            if (nextTrip.IsEmptyToDepot)
            {
                VDATrip newTrip = CreateEmptyTripToDepot(trip,nextTrip.EndNode, false);
                newVD.RemoveTrip(nextTrip);
                Trips.Remove(nextTrip);
                newVD.AddTrip(newTrip);
            }
            else if (nextTrip.IsEmpty)
            {
                if (nextTrip.StartNode != trip.EndNode)
                {
                    VDATrip newTrip = CreateConnectionTrip(trip.EndNode, nextTrip.EndNode,trip.EndTime);

                    newTrip.VehicleType = nextTrip.VehicleType;
                    newVD.RemoveTrip(nextTrip);
                    Trips.Remove(nextTrip);
                    newVD.AddTrip(newTrip);
                }
            }
            else
            {
                if (nextTrip.StartNode != trip.EndNode)
                {
                    VDATrip newTrip = CreateConnectionTrip(trip.EndNode, nextTrip.StartNode,trip.EndTime);
                    newTrip.VehicleType = nextTrip.VehicleType;
                    newVD.AddTrip(newTrip);
                }
            }
        }
        
        /// <summary>
        /// Applies the same rule as AreTripsTimeCompatible with trip1 as the later trip, except
        /// that a pair with no stored path gives false instead of accepting any positive gap.
        /// </summary>
        internal bool AreTripsCompatible(VDATrip trip1, VDATrip trip2)
        {
            bool compatible = false;

            if (trip1.StartTime >= trip2.EndTime && trip2.EndNode == trip1.StartNode)
            {
                return true;
            }

            if (Parameters.AllowEmptyTripsBetweenTerminus == 0)
            {
                return false;
            }

            VDAPath path = FindPath(trip2.EndNode, trip1.StartNode, trip2.EndTime);
            if (path != null)
            {
                double duration = path.Duration;
                if ((trip1.StartTime - trip2.EndTime) > duration || (trip1.StartTime >= trip2.EndTime && trip1.StartNode == trip2.EndNode))
                {
                    compatible = true;
                }
            }
            return compatible;
        }

        /// <summary>
        /// Builds the empty leg that would link trip2, the earlier trip, to trip1, the later one,
        /// starting when trip2 ends. It returns null when the nodes differ and no stored path
        /// exists. The result is not added to Trips or to any duty.
        /// </summary>
        internal VDATrip CreateEmptyTrip(VDATrip trip1, VDATrip trip2)
        {
            

            VDATrip newTrip = new VDATrip();

            // The lookup passes trip2's start time, but FindPath matches nodes only.
            VDAPath path = FindPath(trip2.EndNode, trip1.StartNode, trip2.StartTime);
            
            // At a shared node, a new path is made whose duration is the idle gap, so the leg ends
            // exactly when trip1 starts. Example: trip2 ends at 500 at node A and trip1 starts at
            // 560 at A, giving a 60-long leg from 500 to 560. A negative gap gives a negative
            // duration.
            if (trip2.EndNode == trip1.StartNode)
            {
                path = new VDAPath();
                path.StartNode = trip2.EndNode;
                path.EndNode = trip1.StartNode;
                path.Duration = trip1.StartTime - trip2.EndTime;
                newTrip.IsEmpty = true;
            }
            else
            {
                if (path == null)
                {
                    return null;
                }

                newTrip.IsEmpty = path.IsEmpty;
            }
            
            newTrip.Path = path;

            newTrip.Name = path.Name;

            // This overrides the values set in either branch, so every leg built here is flagged
            // as empty.
            newTrip.IsEmpty = true;
            
            newTrip.StartTime = trip2.EndTime;
            
            // Between different nodes, the leg lasts the stored path duration. Example: trip2 ends
            // at 500 and the path lasts 20, giving a leg from 500 to 520; the rest of the gap
            // before trip1 remains as a stop.
            newTrip.EndTime = newTrip.StartTime + path.Duration;

            // Every known vehicle type may run the leg, and it takes trip1's type, which is null
            // if trip1 has none yet.
            foreach (VDAVehicleType v in VehicleTypes)
            {
                newTrip.FeasibleVehicleTypes.Add(v);
            }
            
            newTrip.VehicleType = trip1.VehicleType;

            return newTrip;
        }

        /// <summary>
        /// Makes sure at least one vehicle type exists and, when no trip carries any feasible type,
        /// gives each trip every known type. The Data setter calls it.
        /// </summary>
        internal void DefineVehicleTypes()
        {
            // With an empty type list, a single placeholder type is added with Id 1 and cost 1, so
            // the cost formulas that multiply by a type cost have a value to use.
            if (VehicleTypes.Count == 0)
            {

                VDAVehicleType newVT = new VDAVehicleType();

                newVT.Name = "X";
                newVT.Id = VehicleTypes.Count + 1;
                newVT.Cost = 1;
            
                VehicleTypes.Add(newVT);
            }

            // feasible stays true only when no trip in Trips has any feasible type; a single trip
            // with types means no trip gets filled.
            bool feasible = true;

            foreach (VDATrip t in Trips)
            {
                if (t.FeasibleVehicleTypes.Count > 0)
                {
                    feasible = false;
                }
            }

            if (feasible) // Dont have any feasible vehicle type in List.
            {
                // Trips is used when it has entries; only when it is empty are the trips inside
                // VehicleDuties filled instead.
                if (Trips.Count > 0)
                {
                    foreach (VDATrip t in Trips)
                    {
                        if (t.FeasibleVehicleTypes.Count == 0)
                        {
                            foreach (VDAVehicleType v in VehicleTypes)
                            {
                                t.FeasibleVehicleTypes.Add(v);
                            }
                        }
                    }
                }
                else
                {
                    foreach (VDAVehicleDuty vd in VehicleDuties)
                    {
                        foreach (VDATrip t in vd.Trips)
                        {
                            if (t.FeasibleVehicleTypes.Count == 0)
                            {
                                foreach (VDAVehicleType v in VehicleTypes)
                                {
                                    t.FeasibleVehicleTypes.Add(v);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each duty the cheapest vehicle type that all its trips can use. It throws if any
        /// pair of trips, or the duty's trips all together, have no type in common, and it fails on
        /// an empty duty or on a trip with no feasible types.
        /// </summary>
        internal void SetVehicleTypes(List<VDAVehicleDuty> bdList)
        {

            // Each duty needs at least one trip and each trip at least one feasible type, since
            // the code reads index 0 of those lists without checking.
            foreach (VDAVehicleDuty dv in bdList)
            {

                // a data has only 1 trip.
                if (dv.Trips.Count == 1)
                {
                    // A lone trip simply takes its cheapest feasible type, the first one on a tie.
                    foreach (VDATrip trip in dv.Trips)
                    {
                        VDAVehicleType min = trip.FeasibleVehicleTypes[0];
                        for (int j = 1; j < trip.FeasibleVehicleTypes.Count; j++)
                        {
                            if (trip.FeasibleVehicleTypes[j].Cost < min.Cost)
                            {
                                min = trip.FeasibleVehicleTypes[j];
                            }
                        }
                        trip.VehicleType = min;
                    }
                    continue;
                }

                // more then 1 trip.

                // verification if there's any trip with feasible vehicletype
                for (int i = 0; i < dv.Trips.Count; i++)
                {                    
                    // Every ordered pair must share a type, including each trip paired with
                    // itself, so a trip whose type list is empty throws here. The check costs on
                    // the order of n squared list scans for n trips.
                    for (int j = 0; j < dv.Trips.Count; j++)
                    {
                        if (CountCommonFeasibleVehicleTypes(dv.Trips[j], dv.Trips[i]) == 0)
                        {
                            throw new Exception();
                        }
                    }
                }

                // pick least value
                List<VDAVehicleType> common = SetCommonVehicleTypesList(dv.Trips[0].FeasibleVehicleTypes, dv.Trips[1]);

                // Folds the running intersection across the remaining trips, keeping trip 0's
                // order and objects. Example: trips with {A, B, C}, {B, C} and {C, A} leave {C}.
                for (int k = 2; k < dv.Trips.Count; k++)
                {
                    common = SetCommonVehicleTypesList(common, dv.Trips[k]);
                }

                // Overlap between every pair does not guarantee one type shared by the whole duty,
                // which is why an empty intersection is checked separately. Example: {A, B}, {B,
                // C} and {A, C} overlap in pairs yet share nothing.
                if (common.Count == 0)
                {
                    throw new Exception();
                }

                List<VDAVehicleType> commonTyeps2 = common;

                // The cheapest common type, first on ties, is set on every trip of the duty, depot
                // and empty legs included.
                VDAVehicleType min2 = commonTyeps2[0];
                for (int l = 1; l < commonTyeps2.Count; l++)
                {                    
                    if (commonTyeps2[l].Cost < min2.Cost)
                    {
                        min2 = commonTyeps2[l];                        
                    }
                }

                foreach (VDATrip t in dv.Trips)
                {
                    t.VehicleType = min2;
                }

            }
        }

        /// <summary>
        /// Returns the entries of the given list whose name occurs among trip2's feasible types,
        /// keeping that list's order and objects.
        /// </summary>
        private List<VDAVehicleType> SetCommonVehicleTypesList(List<VDAVehicleType> trip1FeasibleVehicleTypes, VDATrip trip2)
        {
            List<VDAVehicleType> intersection = new List<VDAVehicleType>();            

            foreach (VDAVehicleType trip1VT in trip1FeasibleVehicleTypes)
            {
                if (IsVehicleTypeFeasible(trip2, trip1VT))
                {
                    intersection.Add(trip1VT);
                }
            }
            return intersection;
        }
        
        /// <summary>
        /// Opens a new duty flagged IsNew, appends it to the given list and places the trip in it.
        /// The Id is left for the caller to set.
        /// </summary>
        internal void CreateNewVehicleDutyForIncompatibleTrip(List<VDAVehicleDuty> VehicleDutiesList, VDATrip tripToAssign)
        {
            VDAVehicleDuty newVBD = new VDAVehicleDuty();
            newVBD.IsNew = true;
            VehicleDutiesList.Add(newVBD);
            newVBD.AddTrip(tripToAssign);
        }

        /// <summary>
        /// Acts only when subList[k] has no duty yet. The new duty's Id is its 1-based position,
        /// the list count after the append.
        /// </summary>
        internal void AssignsTripToNewVehicleDuty(List<VDATrip> allTrips, List<VDATrip> subList, int k, List<VDAVehicleDuty> bdList)
        {
            if (subList[k].VehicleDuty == null)
            {
                CreateNewVehicleDutyForIncompatibleTrip(bdList, subList[k]);

                bdList[bdList.Count - 1].Id = bdList.Count;

                // The loop matches by reference, so it reaches the same object as subList[k] and
                // gives it the duty it already holds.
                foreach (VDATrip t1 in allTrips)
                {
                    if (t1 == subList[k])
                    {
                        t1.SetVehicleDuty(subList[k].VehicleDuty);
                    }
                }
            }
        }
        
        /// <summary>
        /// Starts a duty for tripToAssign in VehicleDuties. q must be the index the new duty lands
        /// at, which is the count before the call, because the Id and the duty handed to the trip
        /// are both read from position q. Example: with 4 duties, q = 4 gives the new duty Id 5.
        /// </summary>
        internal void BeginNewVehicleDuty(int q, VDATrip tripToAssign, List<VDATrip> T)
        {

            CreateNewVehicleDutyForIncompatibleTrip(VehicleDuties, tripToAssign);

            VehicleDuties[q].Id = q + 1;

            tripToAssign.SetVehicleDuty(VehicleDuties[q]);
            
            foreach (VDATrip pt in T)
            {
                if (pt == tripToAssign)
                {
                    pt.SetVehicleDuty(tripToAssign.VehicleDuty);
                }
            }
        }
        
        /// <summary>
        /// Counts the trips that have a duty; an empty list gives 0.
        /// </summary>
        internal int CountAssignedTrips(List<VDATrip> tripList)
        {
            int count = 0;
            foreach (VDATrip pt in tripList)
            {
                if (pt.VehicleDuty != null)
                {
                    count++;
                }
            }
            return count;
        }
        
        /// <summary>
        /// Returns the first stored path whose start and end are the same node objects, or null.
        /// The time argument is not read, so a path does not vary by time of day here, and when
        /// several paths exist for a pair the earliest in Paths wins. The scan is linear in the
        /// number of paths.
        /// </summary>
        internal VDAPath FindPath(VDANode startNode, VDANode endNode, double timePeriodOfDay)
        {
            VDAPath path = null;

            for (int i = 0; i < Paths.Count; i++)
            {
                if (Paths[i].StartNode == startNode && Paths[i].EndNode == endNode)
                {
                    path = Paths[i];
                    break;
                }
                
            }

            return path;
        }
        
        /// <summary>
        /// Builds a depot leg for trip. With fromDepot true, it runs from the depot to trip's start
        /// and ends as trip starts; otherwise it runs from trip's end to the depot and starts as
        /// trip ends. The leg gets a new path object carrying the stored path's duration.
        /// </summary>
        internal VDATrip CreateEmptyTripToDepot(VDATrip trip, VDANode depot, bool fromDepot)
        {
            VDAPath newPath = new VDAPath();
            
            double startTime;
            if (fromDepot) // Ida
            {
                newPath.StartNode = depot;
                newPath.EndNode = trip.StartNode;
                startTime = trip.StartTime;
                newPath.Name = depot.Name + "_to_" + trip.Name;
            }
            else // Volta
            {
                newPath.StartNode = trip.EndNode;
                newPath.EndNode = depot;
                startTime = trip.EndTime;
                newPath.Name = trip.Name + "_to_" + depot.Name;
            }


            VDAPath p = FindPath(newPath.StartNode, newPath.EndNode, startTime);

            // No stored path gives double.MaxValue, which callers test for as the mark of an
            // unusable leg; a pull-out's start time then becomes trip.StartTime minus MaxValue.
            newPath.Duration = p != null ? p.Duration : double.MaxValue;

            VDATrip newTrip = new VDATrip();

            newTrip.Path = newPath;

            if (fromDepot)
            {
                // Example: trip starts at 480 and the depot path lasts 15, so the pull-out runs
                // from 465 to 480.
                newTrip.StartTime = trip.StartTime - newPath.Duration;
                newTrip.EndTime = trip.StartTime;
            }
            else
            {
                newTrip.StartTime = trip.EndTime;
                newTrip.EndTime = newTrip.StartTime + newPath.Duration;
            }

            newTrip.IsEmpty = true;

            newTrip.Name = newPath.Name;
            
            foreach(VDAVehicleType v in VehicleTypes)
            {
                newTrip.FeasibleVehicleTypes.Add(v);
            }

            newTrip.VehicleType = trip.VehicleType;

            // Only legs with a positive, finite duration are added to Trips, so a zero-length leg
            // or one with no path stays out of the list. Each call with a usable path adds a new
            // leg, even if the caller then discards it.
            if (newPath.Duration > 0 && newPath.Duration < double.MaxValue)
            {
                Trips.Add(newTrip);
            }

            // The depot flag is set after the Trips check and does not affect it. Callers should
            // check Contains before adding the returned leg to Trips, because it may already be
            // there.
            newTrip.IsEmptyToDepot = true;
            
            return newTrip;
        }
        
        /// <summary>
        /// Collects the first trip of each duty when that trip does not start at a depot, which
        /// marks the duties that still need a pull-out. Each duty must hold at least one trip.
        /// </summary>
        internal void CreateFirstTripsList(out List<VDATrip> firstTrips)
        {
            firstTrips = new List<VDATrip>();
            foreach (VDAVehicleDuty vd in VehicleDuties)
            {
                VDATrip firstTrip = vd.Trips[0];
                
                if (!firstTrip.StartNode.IsDepot)
                {
                    firstTrips.Add(firstTrip);
                }
            }
        }

        /// <summary>
        /// Collects the last trip of each duty when it does not end at a depot, which marks the
        /// duties that still need a pull-in.
        /// </summary>
        internal void CreateLastTripsList(out List<VDATrip> lastTrips)
        {
            lastTrips = new List<VDATrip>();
            foreach (VDAVehicleDuty vd in VehicleDuties)
            {
                VDATrip lastTrip = vd.Trips[vd.Trips.Count - 1];
                
                if (!lastTrip.EndNode.IsDepot)
                {
                    lastTrips.Add(lastTrip);
                }
            }
        }

        /// <summary>
        /// Builds the candidate depot list by appending every depot node once for each trip in
        /// tripList. With 3 trips and 2 depots the list holds 6 entries and the cost matrix gets 6
        /// columns; an empty tripList gives an empty list.
        /// </summary>
        internal void CreateDepotList(List<VDATrip> tripList, out List<VDANode> depots)
        {
            depots = new List<VDANode>();
            foreach (VDATrip pt in tripList)
            {
                foreach (VDANode node in Nodes)
                {
                    if (node.IsDepot)
                    {
                        depots.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Applies an assignment. Each entry pairs a 1-based row, a trip in firstTrips, with a
        /// 1-based column, a node in depotList; the depot leg between them is built and added to
        /// the trip's duty. An entry of 0 would index -1, so unmatched pairs must be filtered out
        /// first, as ConnectToDepot does for non-square matrices.
        /// </summary>
        internal void AssignTripToDepot(List<VDATrip> firstTrips, List<VDANode> depotList, int[] assignedRow, int[] assignedColumn, bool fromDepot)
        {
            for (int i = 0; i < assignedRow.Length; i++)
            {
                VDANode depot = depotList[assignedColumn[i] - 1];
                VDATrip trip = firstTrips[assignedRow[i] - 1];

                VDAVehicleDuty vd = trip.VehicleDuty;

                VDATrip newTrip = CreateEmptyTripToDepot(trip, depot, fromDepot);

                // Zero-length legs, where the trip already touches the depot, are skipped, and so
                // are legs with no path.
                if (newTrip.Path.Duration > 0 && newTrip.Path.Duration < double.MaxValue) // Exists a previous trip and there are depots available
                {
                    if (newTrip.VehicleDuty == null)
                    {
                        vd.AddTrip(newTrip);
                        newTrip.SetVehicleDuty(vd);
                        newTrip.VehicleType = trip.VehicleType;
                    }
                    newTrip.IsNew = true;
                    // The duty's running cost and duration grow by the leg's own cost and length;
                    // SetVehicleDutiesCost later recomputes Cost from scratch.
                    vd.Cost += CalculateTripCost(newTrip);
                    vd.Duration += CalculateTripDuration(newTrip);
                }
            }
        }

        /// <summary>
        /// Solves two assignment problems with the Hungarian method, each minimising the summed leg
        /// cost: first last trips to depots for pull-ins, then first trips to depots for pull-outs.
        /// Each part runs only when it has both trips and depots.
        /// </summary>
        internal void ConnectToDepot(List<VDATrip> firstTrips, List<VDATrip> lastTrips, List<VDANode> depotsIn, List<VDANode> depotsOut)
        {
            if (lastTrips.Count > 0 && depotsIn.Count > 0)
            {
                Matrix<double> costInBase100 = DefineTripToDepotCostMatrix(lastTrips, depotsIn, false);

                int[] assignment_row = new int[costInBase100.RowCount];
                int[] assignment_column = new int[costInBase100.RowCount];

                // The arrays allocated just above are replaced by the out parameters, which have
                // one entry per row of the cost matrix.
                HungarianAlgorithm(costInBase100, out assignment_row, out assignment_column);

                // When the matrix is not square, padding can leave rows unmatched with 0 entries,
                // so the vectors are compacted to the real pairs before use. Example: 2 trips and
                // 6 depot columns give 2 pairs, while 4 trips and 2 columns leave 2 rows at 0 and
                // keep 2 pairs.
                if (costInBase100.RowCount != costInBase100.ColumnCount)
                {
                    int nullAssignments = CountNonNullAssignments(assignment_row, assignment_column);

                    int[] oA_row = new int[nullAssignments];
                    int[] oA_column = new int[nullAssignments];
                    RedimensionAssignmentVectors(assignment_row, assignment_column, nullAssignments, out oA_row, out oA_column);
                    AssignTripToDepot(lastTrips, depotsIn, oA_row, oA_column, false);
                }
                else
                {
                    AssignTripToDepot(lastTrips, depotsIn, assignment_row, assignment_column, false);
                }                                
            }

            if (firstTrips.Count > 0 && depotsOut.Count > 0)
            {

                Matrix<double> costOutBase100 = DefineTripToDepotCostMatrix(firstTrips, depotsOut, true);

                int[] assignment_row = new int[costOutBase100.RowCount];
                int[] assignment_column = new int[costOutBase100.RowCount];

                HungarianAlgorithm(costOutBase100, out assignment_row, out assignment_column);

                if (costOutBase100.RowCount != costOutBase100.ColumnCount)
                {
                    int nullAssignments = CountNonNullAssignments(assignment_row, assignment_column);

                    int[] oA_row = new int[nullAssignments];
                    int[] oA_column = new int[nullAssignments];
                    RedimensionAssignmentVectors(assignment_row, assignment_column, nullAssignments, out oA_row, out oA_column);
                    AssignTripToDepot(firstTrips, depotsOut, oA_row, oA_column, true);
                }
                else
                {
                    AssignTripToDepot(firstTrips, depotsOut, assignment_row, assignment_column, true);
                }
            }

        }
        
        /// <summary>
        /// Sorts each duty, adds depot pull-outs and pull-ins where a duty's first or last trip is
        /// away from a depot, and then fills gaps inside each duty with empty legs.
        /// SwapTripsIfProfitable calls it last, after types and costs are set.
        /// </summary>
        internal void SetDepotConnections()
        {
            //Connect from depot to first trip and connect last trip to depot
            List<VDANode> depotsIn, depotsOut;
            List<VDATrip> lastTrips, firstTrips;

            // Order VehicleDuties
            foreach (VDAVehicleDuty v in VehicleDuties)
            {
                // Sorting first makes index 0 the earliest trip and the last index the latest,
                // which the first and last trip lists rely on.
                if (v.Trips.Count > 1)
                {
                    OrderTrips(v.Trips);
                }
            }

            CreateLastTripsList(out lastTrips);
            CreateFirstTripsList(out firstTrips);


            // ConnectToDepot is reached when either side has trips, and it skips the side that has
            // none.
            if (lastTrips.Count > 0 || firstTrips.Count > 0)
            {

                CreateDepotList(lastTrips, out depotsIn);
                CreateDepotList(firstTrips, out depotsOut);
                
                if (depotsIn.Count > 0 || depotsOut.Count > 0)
                {
                    ConnectToDepot(firstTrips, lastTrips, depotsIn, depotsOut);
                }
            }
            // Connect all empty trips
            foreach (VDAVehicleDuty v1 in VehicleDuties)
            {
                if (v1.Trips.Count > 1)
                {
                    OrderTrips(v1.Trips);
                }

                // The bound is read again on each pass, so inserted legs extend the loop.
                for (int k = 0; k < v1.Trips.Count - 1; k++)
                {
                    // A gap is filled only when consecutive trips meet at different nodes, the
                    // first ends strictly before the second starts, and their start times differ.
                    if (!v1.Trips[k].EndNode.Equals(v1.Trips[k + 1].StartNode) && v1.Trips[k].EndTime < v1.Trips[k + 1].StartTime && v1.Trips[k].StartTime != v1.Trips[k + 1].StartTime)
                    {
                        VDATrip emptyTrip = CreateEmptyTrip(v1.Trips[k + 1], v1.Trips[k]);
                        if (emptyTrip != null)
                        {
                            emptyTrip.IsNew = true;
                            emptyTrip.SetVehicleDuty(v1);
                            v1.Trips.Add(emptyTrip);
                            Trips.Add(emptyTrip);
                            OrderTrips(v1.Trips);
                            // With the re-sort placing the new leg between the two trips, the old
                            // next trip moves to k + 2. This extra step, together with the loop's
                            // own, resumes at that trip and skips the new leg, which already ends
                            // at the next trip's start node.
                            k++;
                        }
                    }
                }

            }
        }
        
        /// <summary>
        ///     Calculate the total costs.
        /// </summary>
        public double CalculateTotalCosts()
        {
            // Sums CalculateVehicleDutyCost over all duties. Unlike the Cost stored by
            // SetVehicleDutiesCost, this total leaves out the fixed DutyCost charge per duty.
            double total = 0;

            foreach (VDAVehicleDuty v in VehicleDuties)
            {
                total += CalculateVehicleDutyCost(v);
            }

            return total;
        }

        
        /// <summary>
        ///     Calculates the trip time.
        /// </summary>
        internal double CalculateTripDuration(VDATrip trip)
        {
            // A null trip, such as a link that CreateEmptyTrip could not build, counts as
            // double.MaxValue long, so sums do not treat it as free.
            if (trip == null)
            {
                return double.MaxValue;
            }
            return trip.EndTime - trip.StartTime;
        }

        /// <summary>
        ///     Calculate trip cost.
        /// </summary>
        internal double CalculateTripCost(VDATrip trip)
        {
            if (trip == null)
            {
                return double.MaxValue;                    
            }
            // The base cost is duration times the vehicle type's cost, or the bare duration when
            // no type is set. Example: a 30-long trip with type cost 2 gives 60.
            double cost = CalculateTripDuration(trip);
            if (trip.VehicleType != null)
            {
                cost  = CalculateTripDuration(trip) * trip.VehicleType.Cost;
            }

            // Service trips pay the base cost; empty legs pay it times a penalty factor.
            if (!trip.IsEmpty)
            {
                return cost;
            }

            // An empty leg that starts and ends at one node is waiting time and uses
            // WaitingTimePenalty; any other empty leg is travel and uses EmptyTravelPenalty.
            // Example: a base of 60 with EmptyTravelPenalty 1.5 gives 90.
            if (trip.StartNode == trip.EndNode)
            {
                return cost * Convert.ToDouble(Parameters.WaitingTimePenalty);
            }

            return cost * Convert.ToDouble(Parameters.EmptyTravelPenalty);
        }

        /// <summary>
        ///     Calculates the cost of 2 trips that are in sequence (trip1 precedes trip2).
        /// </summary>
        internal double CalculateTripAssignmentCost(VDATrip trip1, VDATrip trip2)
        {
            // Prices running trip1 and then trip2 on one vehicle: both trips' own costs plus the
            // link between them. The result is double.MaxValue when the link is impossible or too
            // costly, and trip1 must have a vehicle type.
            double cost;
            VDATrip emptyTrip = new VDATrip();
            // CreateEmptyTrip takes the later trip first, so trip2 is passed first here.
            emptyTrip = CreateEmptyTrip(trip2, trip1);
            if (emptyTrip == null)
            {
                return double.MaxValue;
            }

            emptyTrip.VehicleType = trip1.VehicleType;

            // A stop at a depot, where the link starts and ends at that node, is limited by
            // MaxDepotStop; any other stop is limited by MaxStop.
            double maxStop = Convert.ToDouble(Parameters.MaxStop);

            if (emptyTrip.StartNode == emptyTrip.EndNode && emptyTrip.StartNode.IsDepot)
            {
                maxStop = Convert.ToDouble(Parameters.MaxDepotStop);
            }

            // A same-node link already ends when trip2 starts, so its stop is 0 and the wait is
            // priced as the link itself. For a travel link, the stop is the slack after arrival.
            // Example: trip1 ends at 500, the path lasts 20 and trip2 starts at 560, giving a stop
            // of 40.
            double stopTime = trip2.StartTime - emptyTrip.EndTime;

            // A limit of zero or less turns the stop check off.
            if (stopTime > maxStop && maxStop > 0)
            {
                return double.MaxValue;
            }

            double stopPenalty = stopTime * Convert.ToDouble(Parameters.WaitingTimePenalty);

            double empty = CalculateTripCost(emptyTrip) + stopPenalty;

            // A link dearer than the fixed cost of a new duty for trip1's type is priced as
            // impossible. Example: DutyCost 500 with type cost 2 allows link costs up to 1000.
            if (empty > Convert.ToDouble(Parameters.DutyCost) * trip1.VehicleType.Cost)
            {
                return double.MaxValue;
            }

            cost = CalculateTripCost(trip1) + empty + CalculateTripCost(trip2);

            return cost;
        }

        /// <summary>
        ///     Calculates the vehicle duty cost.
        /// </summary>
        internal double CalculateVehicleDutyCost(VDAVehicleDuty vd)
        {
            // Sums the pair cost of each consecutive pair of trips and then adds the last trip's
            // own cost once more. A one-trip duty costs just that trip, an empty duty fails on
            // index -1, and one impossible pair makes the sum double.MaxValue or more.
            double vehicleDutyCost = 0;

            for (int i = 0; i < vd.Trips.Count - 1; i++)
            {
                vehicleDutyCost += CalculateTripAssignmentCost(vd.Trips[i], vd.Trips[i + 1]);
                
            }

            vehicleDutyCost += CalculateTripCost(vd.Trips[vd.Trips.Count - 1]);

            return vehicleDutyCost;
        }

        /// <summary>
        ///     Calculates the vehicle duty time.
        /// </summary>
        internal double CalculateVehicleDutyDuration(VDAVehicleDuty vd)
        {
            // Adds each trip's duration and the length of the link that CreateEmptyTrip builds to
            // the next trip, then the last trip's own duration. A link that cannot be built adds
            // double.MaxValue.
            double vehicleDutyDuration = 0;

            for (int i = 0; i < vd.Trips.Count - 1; i++)
            {
                vehicleDutyDuration += CalculateTripDuration(vd.Trips[i]) + CalculateTripDuration(CreateEmptyTrip(vd.Trips[i + 1], vd.Trips[i]));

            }

            vehicleDutyDuration += CalculateTripDuration(vd.Trips[vd.Trips.Count - 1]);

            return vehicleDutyDuration;
        }
        
        /// <summary>
        ///     Defines the trip to depot cost matrix.
        /// </summary>
        internal Matrix<double> DefineTripToDepotCostMatrix(List<VDATrip> lastTrips, List<VDANode> depotList, bool fromDepot)
        {
            // Builds the rows-by-columns matrix of depot leg costs for the Hungarian step. Row i
            // is a trip and column j a depot; with fromDepot set the leg runs from the depot to
            // the trip's start, otherwise from the trip's end to the depot.
            int rows = lastTrips.Count;
            int cols = depotList.Count;

            // A zeroed dense matrix is turned into jagged arrays so cells can be written directly,
            // and it is rebuilt into a matrix at the end.
            double[][] costM = Matrix<double>.Build.Dense(rows, cols).ToRowArrays();

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    VDAPath path = new VDAPath();
                    // path only records the two end points used in the lookups below; it is never
                    // stored.
                    path.IsEmpty = true;

                    VDAPath emptyBackPath = new VDAPath();
                    if (fromDepot)
                    {
                        path.StartNode = depotList[j];
                        path.EndNode = lastTrips[i].StartNode;

                        emptyBackPath = FindPath(path.StartNode, path.EndNode, lastTrips[i].StartTime);
                    }
                    else
                    {
                        path.StartNode = lastTrips[i].EndNode;
                        path.EndNode = depotList[j];

                        emptyBackPath = FindPath(path.StartNode, path.EndNode, lastTrips[i].EndTime);
                    }


                    // With no stored path, or a zero-length one, the leg is estimated as a path
                    // from the trip's start node plus the trip's own duration. If that path does
                    // not exist either, the cell becomes double.MaxValue times the type cost,
                    // which is positive infinity for a cost above 1.
                    if (emptyBackPath == null || emptyBackPath.Duration == 0)
                    {
                        emptyBackPath = new VDAPath();

                        VDAPath p1 = FindPath(lastTrips[i].StartNode, path.EndNode, lastTrips[i].EndTime);
                        if (p1 != null)
                        {
                            emptyBackPath.Duration = p1.Duration + CalculateTripDuration(lastTrips[i]);
                        }
                        else
                        {
                            emptyBackPath.Duration = double.MaxValue;
                        }
                    }

                    // A trip that already starts (pull-out) or ends (pull-in) at this depot costs nothing.
                    if (depotList[j] == (fromDepot ? lastTrips[i].StartNode : lastTrips[i].EndNode))
                    {
                        emptyBackPath.Duration = 0;
                    }

                    // Example: a 20-long leg for a trip with type cost 3 costs 60. Every trip in
                    // the list needs a vehicle type.
                    costM[i][j] = emptyBackPath.Duration * lastTrips[i].VehicleType.Cost;
                }
            }

            return Matrix<double>.Build.DenseOfRowArrays(costM);
        }

        internal void SetVehicleDutiesCost()
        {
            foreach (VDAVehicleDuty v in VehicleDuties)
            {
                // The stored duty cost is the trip-based cost plus DutyCost scaled by the first
                // trip's type cost, so SetVehicleTypes must run first. Example: trips costing 300,
                // DutyCost 500 and type cost 2 give 1300.
                v.Cost = CalculateVehicleDutyCost(v) + Convert.ToDouble(Parameters.DutyCost) * v.Trips[0].VehicleType.Cost;
            }
        }

        /// <summary>
        /// Stores CalculateVehicleDutyDuration on each duty, replacing any running total that
        /// AssignTripToDepot built up.
        /// </summary>
        internal void SetVehicleDutiesDuration()
        {
            foreach (VDAVehicleDuty v in VehicleDuties)
            {
                v.Duration = CalculateVehicleDutyDuration(v);                    
            }
        }

        /// <summary>
        /// Returns the larger side, which is the size of the square padded matrix that Copy builds.
        /// </summary>
        internal int FindMaxMatrixDim(Matrix<double> m)
        {
            int dim = m.RowCount;

            if (m.RowCount <= m.ColumnCount)
            {
                dim = m.ColumnCount;
            }

            return dim;
        }

        /// <summary>
        /// Hungarian step 1 subtracts each row's minimum from that row, so every row holds a zero.
        /// Example: row 5, 3, 7 becomes 2, 0, 4. The incoming step value is overwritten and 2 is
        /// returned.
        /// </summary>
        internal int DoStep1(Matrix<double> cost, int step)
        {
            for (int i = 0; i < cost.RowCount; i++)
            {
                double minimum = cost[i, 0];
                for (int j = 0; j < cost.ColumnCount; j++)
                {
                    if (cost[i, j] < minimum)
                    {
                        minimum = cost[i, j];
                    }
                }

                for (int j = 0; j < cost.ColumnCount; j++)
                {
                    cost[i, j] = cost[i, j] - minimum;
                }
            }

            step = 2;

            return step;
        }

        /// <summary>
        /// Step 2 does the same for each column, so every column also holds a zero, and returns 3.
        /// </summary>
        internal int DoStep2(Matrix<double> cost, int step)
        {
            for (int j = 0; j < cost.ColumnCount; j++)
            {
                double minimum = cost[0, j];
                for (int i = 0; i < cost.RowCount; i++)
                {
                    if (cost[i, j] < minimum)
                    {
                        minimum = cost[i, j];
                    }
                }

                for (int i = 0; i < cost.RowCount; i++)
                {
                    cost[i, j] = cost[i, j] - minimum;
                }
            }

            step = 3;

            return step;
        }

        /// <summary>
        /// Resets both cover vectors to 0; a cover value of 1 means covered.
        /// </summary>
        internal void ClearCovers(Vector<double> rowCover, Vector<double> columnCover)
        {
            for (int i = 0; i < rowCover.Count; i++)
            {
                rowCover[i] = 0;
            }

            for (int i = 0; i < columnCover.Count; i++)
            {
                columnCover[i] = 0;
            }
        }

        /// <summary>
        /// Step 3 stars each zero, writing 1 in markedZeros, when no starred zero exists yet in its
        /// row or column, scanning row by row. The covers only track that during the scan and are
        /// cleared afterwards, and 4 is returned.
        /// </summary>
        internal int DoStep3(Matrix<double> cost, Vector<double> rowCover, Vector<double> columnCover, Matrix<double> markedZeros, int step)
        {
            for (int i = 0; i < cost.RowCount; i++)
            {
                for (int j = 0; j < cost.ColumnCount; j++)
                {
                    if (cost[i, j] == 0 && columnCover[j] == 0 && rowCover[i] == 0)
                    {
                        markedZeros[i, j] = 1;
                        columnCover[j] = 1;
                        rowCover[i] = 1;
                    }

                }
            }
            ClearCovers(rowCover, columnCover);

            step = 4;

            return step;
        }

        /// <summary>
        /// Step 4 covers every column that holds a star and counts them. N covered columns mean a
        /// full assignment, and step 8 ends the loop; fewer send work to step 5. The count is
        /// compared with RowCount, which equals the column count on the padded square matrix.
        /// </summary>
        internal int DoStep4(Matrix<double> markedZeros, Vector<double> columnCover, int step)
        {
            double countColumnCover = 0;

            for (int i = 0; i < markedZeros.RowCount; i++)
            {
                for (int j = 0; j < markedZeros.ColumnCount; j++)
                {
                    if (markedZeros[i, j] == 1)
                    {
                        columnCover[j] = 1;
                    }
                }
            }

            for (int j = 0; j < columnCover.Count; j++)
            {
                countColumnCover += columnCover[j];
            }

            if (countColumnCover < markedZeros.RowCount)
            {
                step = 5;
            }
            else
            {
                step = 8;
            }

            return step;
        }

        /// <summary>
        /// Returns, as row and column, an uncovered zero from the first row that has one; within
        /// that row the last matching column wins, since the inner loop does not break. Row -1
        /// means there is none, and the matrix must have at least one row.
        /// </summary>
        internal int[] FindUncoveredZero(Matrix<double> cost, Vector<double> rowCover, Vector<double> columnCover)
        {
            int[] position = new int[2];

            position[0] = -1;
            position[1] = 0;

            int i = 0;
            bool done = false;

            while (!done)
            {
                for (int j = 0; j < cost.ColumnCount; j++)
                {
                    if (cost[i, j] == 0 && rowCover[i] == 0 && columnCover[j] == 0)
                    {
                        position[0] = i;
                        position[1] = j;
                        done = true;
                    }
                }
                i++;
                if (i >= cost.RowCount)
                {
                    done = true;
                }
            }

            return position;
        }

        /// <summary>
        /// Step 5 primes an uncovered zero, writing 2 in markedZeros. If the prime's row holds a
        /// star, that row is covered, the star's column uncovered and the search repeats. Otherwise
        /// the prime starts an augmenting path and step 6 follows. With no uncovered zero left,
        /// step 7 adjusts the costs.
        /// </summary>
        internal int DoStep5(Matrix<double> cost, Vector<double> rowCover, Vector<double> columnCover, Matrix<double> markedZeros, int[] starredZeroPosition, int step)
        {
            int[] position = new int[2];

            bool done = false;
            while (!done)
            {
                position = FindUncoveredZero(cost, rowCover, columnCover);
                if (position[0] == -1)
                {
                    done = true;
                    step = 7;
                }
                else
                {
                    markedZeros[position[0], position[1]] = 2;
                    bool star = false;
                    for (int j = 0; j < markedZeros.ColumnCount; j++)
                    {
                        if (markedZeros[position[0], j] == 1)
                        {
                            star = true;
                            position[1] = j;
                        }
                    }

                    if (star)
                    {
                        rowCover[position[0]] = 1;
                        columnCover[position[1]] = 0;
                    }
                    else
                    {
                        starredZeroPosition[0] = position[0];
                        starredZeroPosition[1] = position[1];
                        done = true;
                        step = 6;
                    }
                }
            }
            return step;
        }

        /// <summary>
        /// Returns the row of the last entry equal to 1, a star, in the given column, or -1.
        /// </summary>
        internal int FindMarkedZeroInColumn(Matrix<double> markedZeros, int col)
        {
            int row = -1;

            for (int i = 0; i < markedZeros.RowCount; i++)
            {
                if (markedZeros[i, col] == 1)
                {
                    row = i;
                }
            }

            return row;
        }

        /// <summary>
        /// Returns the column of the last entry equal to 2, a prime, in the given row, or -1.
        /// </summary>
        internal int FindStarredZeroInRow(Matrix<double> markedZeros, int row)
        {
            int col = -1;

            for (int j = 0; j < markedZeros.ColumnCount; j++)
            {
                if (markedZeros[row, j] == 2)
                {
                    col = j;
                }
            }

            return col;
        }

        /// <summary>
        /// Flips each cell on the path: stars, held as 1, become 0 and primes become 1, which
        /// leaves one star more than before.
        /// </summary>
        internal void ConvertPath(Matrix<double> markedZeros, int[] pathRow, int[] pathColumn, int count)
        {
            for (int i = 0; i <= count; i++)
            {
                if (markedZeros[pathRow[i], pathColumn[i]] == 1)
                {
                    markedZeros[pathRow[i], pathColumn[i]] = 0;
                }
                else
                {
                    markedZeros[pathRow[i], pathColumn[i]] = 1;
                }
            }
        }

        /// <summary>
        /// Clears every prime, held as 2, back to 0 and leaves stars in place.
        /// </summary>
        internal void EraseStars(Matrix<double> markedZeros)
        {
            for (int i = 0; i < markedZeros.RowCount; i++)
            {
                for (int j = 0; j < markedZeros.ColumnCount; j++)
                {
                    if (markedZeros[i, j] == 2)
                    {
                        markedZeros[i, j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Step 6 builds the alternating path from the prime found in step 5: the star in its
        /// column, then the prime in that star's row, and so on until a column has no star.
        /// Flipping the path adds one star; covers and primes are then cleared and step 4 runs
        /// again.
        /// </summary>
        internal int DoStep6(Vector<double> rowCover, Vector<double> columnCover, Matrix<double> markedZeros, int[] starredZeroPosition, int step)
        {
            int count = 0;
            // A path cannot be longer than the number of cells, so arrays of rows times columns
            // have room for it.
            int[] pathRow = new int[markedZeros.ColumnCount * markedZeros.RowCount];
            int[] pathColumn = new int[markedZeros.ColumnCount * markedZeros.RowCount];

            pathRow[count] = starredZeroPosition[0];
            pathColumn[count] = starredZeroPosition[1];

            bool done = false;
            while (!done)
            {
                int resRow = FindMarkedZeroInColumn(markedZeros, pathColumn[count]);
                if (resRow >= 0)
                {
                    count++;
                    pathRow[count] = resRow;
                    pathColumn[count] = pathColumn[count - 1];
                }
                else done = true;

                if (done == false)
                {
                    int resCol = FindStarredZeroInRow(markedZeros, pathRow[count]);
                    count++;
                    pathRow[count] = pathRow[count - 1];
                    pathColumn[count] = resCol;
                }
            }

            ConvertPath(markedZeros, pathRow, pathColumn, count);
            ClearCovers(rowCover, columnCover);
            EraseStars(markedZeros);

            step = 4;

            return step;
        }

        /// <summary>
        /// Finds the smallest value in cells whose row and column are both uncovered, starting from
        /// maxCost, so the result is at most the largest entry.
        /// </summary>
        internal double FindSmallest(Matrix<double> cost, Vector<double> rowCover, Vector<double> columnCover, double maxCost)
        {
            double minValue = maxCost;

            for (int i = 0; i < cost.RowCount; i++)
            {
                for (int j = 0; j < cost.ColumnCount; j++)
                {
                    if ((rowCover[i] == 0) && (columnCover[j] == 0) && (minValue > cost[i, j]))
                    {
                        minValue = cost[i, j];
                    }
                }
            }

            return minValue;
        }

        /// <summary>
        /// Returns the largest entry, or 0 for an empty matrix or one with no positive entry.
        /// </summary>
        internal double FindLargest(Matrix<double> m)
        {
            double max = 0;
            for (int i = 0; i < m.RowCount; i++)
            {
                for (int j = 0; j < m.ColumnCount; j++)
                {
                    if (m[i, j] > max)
                    {
                        max = m[i, j];
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Step 7 takes the smallest uncovered value m, adds it to covered rows and subtracts it
        /// from uncovered columns. Cells covered twice rise by m, uncovered cells fall by m and
        /// give a new zero, and cells covered once stay the same. It returns 5.
        /// </summary>
        internal int DoStep7(Matrix<double> cost, Vector<double> rowCover, Vector<double> columnCover, int step)
        {

            double maxCost = FindLargest(cost);

            double minVal = FindSmallest(cost, rowCover, columnCover, maxCost);


            // Example: with m = 2, an uncovered 5 becomes 3, and a 4 in a covered row and covered
            // column becomes 6.
            for (int i = 0; i < rowCover.Count; i++)
            {
                for (int j = 0; j < columnCover.Count; j++)
                {
                    if (rowCover[i] == 1)
                    {
                        cost[i, j] = cost[i, j] + minVal;
                    }
                    if (columnCover[j] == 0)
                    {
                        cost[i, j] = cost[i, j] - minVal;
                    }
                }
            }

            step = 5;

            return step;
        }


        /// <summary>
        /// Reads the stars inside the original matrix's bounds into 1-based row and column vectors,
        /// one slot per original row. A row whose star lies in a padding column keeps 0 in both
        /// slots, which marks it as unmatched. Only the matrix's dimensions are read, not its
        /// values.
        /// </summary>
        internal void Assign(Matrix<double> cost, Matrix<double> markedZeros, out int[] assignedRow, out int[] assignedColumn)
        {
            assignedRow = new int[cost.RowCount];
            assignedColumn = new int[cost.RowCount];

            for (int i = 0; i < cost.RowCount; i++)
            {
                for (int j = 0; j < cost.ColumnCount; j++)
                {
                    if (markedZeros[i, j] == 1)
                    {
                        assignedRow[i] = i + 1;
                        assignedColumn[i] = j + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Counts slots with both indices set. Assign always sets the two together, so this equals
        /// the number of matched rows.
        /// </summary>
        internal int CountNonNullAssignments(int[] assignedRow, int[] assignedColumn)
        {
            int count = 0;

            for (int i = 0; i < assignedRow.Length; i++)
            {
                if (assignedRow[i] != 0 && assignedColumn[i] != 0)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// True when at least one matched pair has a cost below double.MaxValue. The indices are
        /// 1-based, so 1 is subtracted before reading the matrix.
        /// </summary>
        internal bool AreThereFeasibleAssignments(int[] assignedRow, int[] assignedColumn, Matrix<double> cost)
        {
            int count = 0;

            for (int i = 0; i < assignedRow.Length; i++)
            {
                if (assignedRow[i] != 0 || assignedColumn[i] != 0)
                {
                    if (cost[(assignedRow[i] - 1), (assignedColumn[i] - 1)] < double.MaxValue)
                    {
                        count++;
                    }
                }
            }

            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the matched pairs, those with a non-zero index, into vectors of length k, keeping
        /// their order; k must equal the number of such pairs. When k equals the input length, the
        /// vectors are copied whole.
        /// </summary>
        internal void RedimensionAssignmentVectors(int[] assignedRow, int[] assignedColumn, int k, out int[] aRow, out int[] aCol)
        {

            aRow = new int[k];
            aCol = new int[k];
            if (k == assignedRow.Length)
            {
                for (int i = 0; i < k; i++)
                {
                    aRow[i] = assignedRow[i];
                    aCol[i] = assignedColumn[i];
                }
                return;
            }

            int count = 0;
            for (int i = 0; i < assignedRow.Length; i++)
            {
                if (assignedRow[i] != 0 || assignedColumn[i] != 0)
                {
                    aRow[count] = assignedRow[i];
                    aCol[count] = assignedColumn[i];
                    count++;
                }
            }


        }

        /// <summary>
        /// Returns an N by N copy, N being the larger side, with the extra rows or columns set to
        /// 0. Zero-cost padding lets dummy rows or columns take unmatched trips or depots without
        /// changing the optimum. Example: a 2 by 3 matrix gains a third row of zeros.
        /// </summary>
        internal Matrix<double> Copy(Matrix<double> costMatrix)
        {
            int N = FindMaxMatrixDim(costMatrix);

            double[][] matrix = Matrix<double>.Build.Dense(N, N).ToRowArrays();

            if (costMatrix.ColumnCount == costMatrix.RowCount)
            {
                for (int i = 0; i < costMatrix.RowCount; i++)
                {
                    for (int j = 0; j < costMatrix.ColumnCount; j++)
                    {
                        matrix[i][j] = costMatrix[i, j];
                    }
                }
            }

            if (costMatrix.RowCount < costMatrix.ColumnCount)
            {
                for (int j = 0; j < costMatrix.ColumnCount; j++)
                {
                    for (int i = 0; i < costMatrix.RowCount; i++)
                    {
                        matrix[i][j] = costMatrix[i, j];
                    }
                    for (int i = costMatrix.RowCount; i < costMatrix.ColumnCount; i++)
                    {
                        matrix[i][j] = 0;
                    }
                }
            }

            if (costMatrix.RowCount > costMatrix.ColumnCount)
            {
                for (int i = 0; i < costMatrix.RowCount; i++)
                {
                    for (int j = 0; j < costMatrix.ColumnCount; j++)
                    {
                        matrix[i][j] = costMatrix[i, j];
                    }
                    for (int j = costMatrix.ColumnCount; j < costMatrix.RowCount; j++)
                    {
                        matrix[i][j] = 0;
                    }
                }
            }

            return Matrix<double>.Build.DenseOfRowArrays(matrix);

        }

        /// <summary>
        ///     This function performs the Hungarian Algorithm.
        ///     Exposed to csharp inheritance client.
        /// </summary>
        public void HungarianAlgorithm(Matrix<double> costMatrix, out int[] assignmentRow, out int[] assignmentColumn)
        {


            // Works on a padded copy, so the row and column reductions do not change the caller's
            // matrix.
            Matrix<double> cost = Copy(costMatrix);

            Vector<double> rowCover = Vector<double>.Build.Dense(cost.RowCount);
            Vector<double> columnCover = Vector<double>.Build.Dense(cost.ColumnCount);
            Matrix<double> markedZeros = Matrix<double>.Build.Dense(cost.RowCount, cost.ColumnCount);
            int[] starredZeroPosition = new int[2];

            assignmentRow = new int[cost.RowCount];
            assignmentColumn = new int[cost.RowCount];

            // The steps run as a state machine: each step method returns the number of the next
            // step, and step 8 ends the loop. Example: for [[4, 1], [2, 3]], steps 1 and 2 give
            // [[3, 0], [0, 1]], step 3 stars both zeros, and step 4 counts 2 covered columns and
            // ends. The result pairs row 1 with column 2 and row 2 with column 1.
            int step = 1;

            bool finished = false;
            while (!finished)
            {
                switch (step)
                {
                    case 1:
                        step = DoStep1(cost, step);
                        break;
                    case 2:
                        step = DoStep2(cost, step);
                        break;
                    case 3:
                        step = DoStep3(cost, rowCover, columnCover, markedZeros, step);
                        break;
                    case 4:
                        step = DoStep4(markedZeros, columnCover, step);
                        break;
                    case 5:
                        step = DoStep5(cost, rowCover, columnCover, markedZeros, starredZeroPosition, step);
                        break;
                    case 6:
                        step = DoStep6(rowCover, columnCover, markedZeros, starredZeroPosition, step);
                        break;
                    case 7:
                        step = DoStep7(cost, rowCover, columnCover, step);
                        break;
                    case 8:
                        finished = true;
                        break;
                }
            }

            // Assign receives the original matrix, so the output vectors cover only real rows and
            // columns.
            Assign(costMatrix, markedZeros, out assignmentRow, out assignmentColumn);
        }

        
        /// <summary>
        /// Compares linking lastTripI directly to firstTripJ against sending lastTripI to its
        /// cheapest depot, bringing firstTripJ from its cheapest depot and paying DutyCost for the
        /// extra duty. It is true when the direct link is cheaper, and at least one depot node must
        /// exist.
        /// </summary>
        private bool IsMoreProfitable(VDATrip firstTripJ, VDATrip lastTripI)
        {
            VDATrip emptyTrip = CreateEmptyTrip(firstTripJ,lastTripI);

            List<VDANode> depots = new List<VDANode>();

            foreach (VDANode n in Nodes)
            {
                if (n.IsDepot)
                {
                    depots.Add(n);
                }
            }

            double emptyTripCost = CalculateTripCost(emptyTrip);

            // Each CreateEmptyTripToDepot call with a finite, positive duration also adds its leg
            // to Trips, so this comparison changes Trips as a side effect.
            VDATrip emptyToDepot1 = CreateEmptyTripToDepot(lastTripI,depots[0], false);
            for (int i = 1; i < depots.Count; i++)
            {
                if (CalculateTripCost(CreateEmptyTripToDepot(lastTripI, depots[i], false)) < CalculateTripCost(emptyToDepot1))
                {
                    emptyToDepot1 = CreateEmptyTripToDepot(lastTripI, depots[i],false);
                }
            }
            
            double e1Cost = CalculateTripCost(emptyToDepot1);

            VDATrip emptyToDepot2 = CreateEmptyTripToDepot(firstTripJ, depots[0],true);
            for (int i = 1; i < depots.Count; i++)
            {
                if (CalculateTripCost(CreateEmptyTripToDepot(firstTripJ, depots[i], true)) < CalculateTripCost(emptyToDepot2))
                {
                    emptyToDepot2 = CreateEmptyTripToDepot(firstTripJ, depots[i], true);
                }
            }

            double e2Cost = CalculateTripCost(emptyToDepot2);

            double maxStop = Convert.ToDouble(Parameters.MaxStop);
            if (firstTripJ.StartNode.IsDepot)
            {
                maxStop = Convert.ToDouble(Parameters.MaxDepotStop);
            }

            if (emptyTripCost < e1Cost + e2Cost + Convert.ToDouble(Parameters.DutyCost))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves every trip of bdJ into bdI, clearing each trip's duty link first, and removes bdJ
        /// from bdList. The trips are not re-sorted here.
        /// </summary>
        private void VehicleDutiesMerge(VDAVehicleDuty bdI, VDAVehicleDuty bdJ, List<VDAVehicleDuty> bdList)
        {
            foreach (VDATrip t in bdJ.Trips)
            {
                t.ClearVehicleDuty();
                bdI.AddTrip(t);
            }
            bdList.Remove(bdJ);
        }

        /// <summary>
        /// Tries at most one move per call. For a duty with more than two trips whose second-last
        /// trip t1 belongs to a duty flagged IsNew, it weighs moving t1 to the start of a later
        /// duty, ahead of that duty's second trip and in place of its first leg, against leaving t1
        /// where it is. The comparison counts the depot legs each arrangement needs. Afterwards it
        /// re-sorts, re-types, re-prices and reconnects every duty in VehicleDuties, whatever
        /// bdList was passed.
        /// </summary>
        internal void SwapTripsIfProfitable(List<VDAVehicleDuty> bdList)
        {
            bool done = true;
            // done turns false after the first duty that gets evaluated, so the outer loop ends
            // after that pass over j. The last duty in bdList is never taken as the source.
            for (int i = 0; done && i < bdList.Count - 1; i++)
            {
                VDAVehicleDuty swapTo = null;

                for (int j = 0; j < bdList.Count - 1; j++)
                {
                    VDAVehicleDuty bd = bdList[j];

                    if (bd.Trips.Count > 2)
                    {
                        // t1 is the trip that may move, and t2 is the trip it now follows.
                        VDATrip lastTrip = bd.Trips[bd.Trips.Count - 1];
                        VDATrip t1 = bd.Trips[bd.Trips.Count - 2];
                        VDATrip t2 = bd.Trips[bd.Trips.Count - 3];

                        // lastTrip is taken to be the pull-in leg and beginK the other duty's
                        // pull-out leg. Each is deleted when a move is made, if it is a depot leg.
                        if (t1.VehicleDuty.IsNew)
                        {
                            List<VDANode> depots = new List<VDANode>();
                            foreach (VDANode n in Nodes)
                            {
                                if (n.IsDepot)
                                {
                                    depots.Add(n);
                                }
                            }

                            VDAPath depot_t2_k1 = new VDAPath();
                            VDAPath depot_t1_k2 = new VDAPath();

                            // depot_t2_k1 ends up as the shortest stored path between t2's end and
                            // any depot, in either direction; it prices the pull-in that bd would
                            // need once t1 has gone.
                            if (depots.Count > 0)
                            {
                                depot_t2_k1 = FindPath(t2.EndNode, depots[0], t2.EndTime);

                                VDAPath depot_k1_t2 = FindPath(depots[0], t2.EndNode, t2.EndTime);
                                bool newPath = false;

                                // With no path either way for the first depot, a synthetic path is
                                // estimated from t2's start node plus t2's duration and added to
                                // Paths, so later FindPath calls for that pair return it; in that
                                // case no other depot is tried.
                                if (depot_t2_k1 == null && depot_k1_t2 == null)
                                {
                                    depot_t2_k1 = new VDAPath();
                                    newPath = true;

                                    depot_t2_k1.Name = t2.Name + "_to_" + depots[0].Name;
                                    depot_t2_k1.StartNode = t2.StartNode;
                                    depot_t2_k1.EndNode = depots[0];
                                    depot_t2_k1.IsEmpty = true;


                                    VDAPath p1 = FindPath(t2.StartNode, depots[0], t2.StartTime);
                                    VDAPath p2 = FindPath(depots[0], t2.StartNode, t2.StartTime);
                                    if (p1 != null)
                                    {
                                        depot_t2_k1.Duration = p1.Duration + CalculateTripDuration(t2);
                                    }
                                    else if (p1 == null && p2 != null)
                                    {
                                        depot_t2_k1.Duration = p2.Duration + CalculateTripDuration(t2);
                                    }
                                    else
                                    {
                                        depot_t2_k1.Duration = double.MaxValue;
                                    }

                                    Paths.Add(depot_t2_k1);
                                }
                                else if (depot_t2_k1 == null && depot_k1_t2 != null)
                                {
                                    depot_t2_k1 = depot_k1_t2;
                                }

                                if (!newPath)
                                {
                                    foreach (VDANode depot in depots)
                                    {
                                        VDAPath path = FindPath(t2.EndNode, depot, t2.EndTime);
                                        VDAPath path2 = FindPath(depot, t2.EndNode, t2.EndTime);

                                        if (path != null && path != depot_t2_k1 && path.Duration < depot_t2_k1.Duration)
                                        {
                                            depot_t2_k1 = path;
                                        }

                                        if (path2 != null && path2 != depot_t2_k1 && path2.Duration < depot_t2_k1.Duration)
                                        {
                                            depot_t2_k1 = path2;
                                        }

                                    }
                                }
                            }


                            // Only duties after j are candidates, and each needs at least two
                            // trips: the first is taken as its pull-out leg and the second as the
                            // trip t1 would come before.
                            for (int k = j + 1; k < bdList.Count; k++)
                            {
                                VDAVehicleDuty bd2 = bdList[k];
                                if (bd2.Trips.Count > 1)
                                {
                                    VDATrip beginK = bd2.Trips[0];

                                    VDATrip endK = bd2.Trips[1];

                                    bool isFeasibleVehicleType = false;

                                    // The name-based type check runs over all of t1's types
                                    // without stopping at the first match.
                                    foreach (VDAVehicleType v in t1.FeasibleVehicleTypes)
                                    {
                                        if (IsVehicleTypeFeasible(endK, v))
                                        {
                                            isFeasibleVehicleType = true;
                                        }
                                    }

                                    // endK must be able to follow t1; endK is the later trip in
                                    // this call.
                                    if (AreTripsTimeCompatible(endK, t1))
                                    {

                                        if (isFeasibleVehicleType)
                                        {
                                            // depot_t1_k2 is found the same way, as the shortest
                                            // path between a depot and t1's start; it prices the
                                            // pull-out t1 would need in its new duty.
                                            if (depots.Count > 0)
                                            {
                                                depot_t1_k2 = FindPath(depots[0], t1.StartNode, t1.StartTime);
                                                VDAPath depot_k2_t1 = FindPath(t1.StartNode, depots[0], t1.StartTime);

                                                bool newPath2 = false;

                                                if (depot_t1_k2 == null && depot_k2_t1 == null)
                                                {
                                                    depot_t1_k2 = new VDAPath();
                                                    newPath2 = true;
                                                    depot_t1_k2.Name = depots[0].Name + "_to_" + t1.Name;
                                                    depot_t1_k2.StartNode = depots[0];
                                                    depot_t1_k2.EndNode = t1.StartNode;
                                                    depot_t1_k2.IsEmpty = true;

                                                    VDAPath p1 = FindPath(t1.EndNode, depots[0], t1.EndTime);
                                                    VDAPath p2 = FindPath(depots[0], t1.EndNode, t1.EndTime);

                                                    if (p1 != null)
                                                    {
                                                        depot_t1_k2.Duration = p1.Duration + CalculateTripDuration(t1);
                                                    }
                                                    else if (p1 == null && p2 != null)
                                                    {
                                                        depot_t1_k2.Duration = p2.Duration + CalculateTripDuration(t1);
                                                    }
                                                    else
                                                    {
                                                        depot_t1_k2.Duration = double.MaxValue;
                                                    }
                                                    Paths.Add(depot_t1_k2);
                                                }
                                                else if (depot_t1_k2 == null && depot_k2_t1 != null)
                                                {
                                                    depot_t1_k2 = depot_k2_t1;
                                                }

                                                if (!newPath2)
                                                {
                                                    foreach (VDANode depot in depots)
                                                    {
                                                        VDAPath path = FindPath(t1.StartNode, depot, t1.StartTime);
                                                        VDAPath path2 = FindPath(depot, t1.StartNode, t1.StartTime);

                                                        if (path != null && path != depot_t1_k2 && path.Duration < depot_t1_k2.Duration)
                                                        {
                                                            depot_t1_k2 = path;
                                                        }

                                                        if (path2 != null && path2 != depot_t1_k2 && path2.Duration < depot_t1_k2.Duration)
                                                        {
                                                            depot_t1_k2 = path2;
                                                        }

                                                    }
                                                }


                                            }
                                            else
                                            {
                                                // With no depots, both estimates are zero, so only
                                                // the trip links decide.
                                                depot_t2_k1.Duration = 0;
                                                depot_t1_k2.Duration = 0;
                                            }

                                            // custo antes do pivot
                                            double previous = CalculateTripAssignmentCost(t2, t1) - CalculateTripCost(t2) + CalculateTripCost(t1);

                                            // previous works out to the t2-to-t1 link plus t1's
                                            // own cost counted twice, since the t2 term cancels.
                                            // t1 is priced with endK's type for the new link and
                                            // then given its own type back, so the comparison
                                            // leaves no change behind.
                                            VDAVehicleType oldType = endK.VehicleType;
                                            VDAVehicleType nextType = t1.VehicleType;

                                            t1.VehicleType = oldType;

                                            double newCost = CalculateTripAssignmentCost(t1, endK);
                                            t1.VehicleType = nextType;
                                            // The current depot legs are priced as empty travel
                                            // from the durations of lastTrip and beginK, with t1's
                                            // type and endK's type; the new ones use the path
                                            // estimates found above. Example: a 20-long lastTrip
                                            // with type cost 2 and penalty 1.5 costs 60.
                                            double costToDepot = CalculateTripDuration(lastTrip) * nextType.Cost * Convert.ToDouble(Parameters.EmptyTravelPenalty);
                                            double costFromDepot = CalculateTripDuration(beginK) * oldType.Cost * Convert.ToDouble(Parameters.EmptyTravelPenalty);

                                            double total = previous + costToDepot + costFromDepot;

                                            double newTotal = newCost + depot_t2_k1.Duration * nextType.Cost * Convert.ToDouble(Parameters.EmptyTravelPenalty) +
                                                                    depot_t1_k2.Duration * oldType.Cost * Convert.ToDouble(Parameters.EmptyTravelPenalty);

                                            // canMerge requires t1 to share a type by name with
                                            // every trip of endK's duty, since after the move they
                                            // will run under one type.
                                            bool canMerge = true;
                                            foreach (VDATrip t20 in endK.VehicleDuty.Trips)
                                            {
                                                if (CountCommonFeasibleVehicleTypes(t1, t20) == 0)
                                                {
                                                    canMerge = false;
                                                }
                                            }

                                            // total is rebuilt for each k, so swapTo ends up
                                            // holding the last later duty that passes these tests.
                                            if (newTotal < total)
                                            {
                                                if (canMerge)
                                                {
                                                    total = newTotal;
                                                    swapTo = bd2;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The move takes t1 out of bd and adds it to swapTo with the type of
                            // swapTo's second trip. bd's pull-in and swapTo's pull-out are deleted
                            // from their duties and from Trips when they are depot legs.
                            if (swapTo != null)
                            {
                                VDATrip k1Begin = swapTo.Trips[0];
                                bd.RemoveTrip(t1);
                                t1.ClearVehicleDuty();
                                swapTo.AddTrip(t1);
                                t1.VehicleType = swapTo.Trips[1].VehicleType;
                                if (lastTrip.IsEmptyToDepot)
                                {
                                    bd.RemoveTrip(lastTrip);
                                    lastTrip.ClearVehicleDuty();
                                    Trips.Remove(lastTrip);
                                }
                                if (k1Begin.IsEmptyToDepot)
                                {
                                    swapTo.RemoveTrip(k1Begin);
                                    k1Begin.ClearVehicleDuty();
                                    Trips.Remove(k1Begin);
                                }
                                done = false;
                                break;
                            }
                            done = false;
                        }

                    }
                }
            }

            // This final pass covers VehicleDuties, not bdList. Each duty is re-sorted and its
            // running cost and duration reset; types, costs, durations and depot connections are
            // then rebuilt in that order. SetVehicleTypes throws if a move left a duty with no
            // common type.
            foreach (VDAVehicleDuty v1 in VehicleDuties)
            {
                // ordenação dos trips das vehicleduties
                if (v1.Trips.Count > 1)
                {
                    OrderTrips(v1.Trips);
                }
                v1.Cost = 0;
                v1.Duration = 0;
            }

            SetVehicleTypes(VehicleDuties);
            SetVehicleDutiesCost();
            SetVehicleDutiesDuration();
            SetDepotConnections();
        }

        /// <summary>
        ///     Writes the assignment matrix.
        /// </summary>
        internal void WriteMatrix(Matrix<double> cost, int step)
        {
            // Prints the matrix row by row, showing double.MaxValue and positive infinity as inf.
            for (int i = 0; i < cost.RowCount; i++)
            {
                for (int j = 0; j < cost.ColumnCount; j++)
                {
                    if (cost[i, j] < double.MaxValue)
                    {
                        Console.Write("   {0}   ", cost[i, j]);
                    }
                    else
                    {
                        Console.Write("  inf  ");
                    }

                }
               Console.WriteLine();
            }
        }

        /// <summary>
        ///     Writes the assignment vectors.
        /// </summary>
        internal void WriteAssignment(int[] vRow, int[] vCol)
        {
            // Prints each 1-based row and column pair on its own line, with 0 for an unmatched
            // slot.
            Console.WriteLine();
            for (int i = 0; i < vRow.Length; i++)
            {
                Console.WriteLine("linha {0} --- coluna {1}", vRow[i], vCol[i]);
            }
            Console.WriteLine();
        }

        internal void WriteSolution(List<string> results)
        {
            // Sums the stored Cost and Duration of each duty, so SetVehicleDutiesCost and
            // SetVehicleDutiesDuration must have run for the figures to be current.
            double sumCosts = 0;
            double sumDuration = 0;

            foreach (VDAVehicleDuty v in VehicleDuties)
            {
                sumCosts += v.Cost;
                sumDuration += v.Duration;
            }

            // Appends four fields, each ending in a semicolon: vehicle type count, duty count,
            // total cost and total duration. The numbers are formatted with the current culture.
            results.Add(VehicleTypes.Count + ";");
            results.Add(VehicleDuties.Count + ";");
            results.Add(sumCosts + ";");
            results.Add(sumDuration + ";");
        }



        
    }


}
