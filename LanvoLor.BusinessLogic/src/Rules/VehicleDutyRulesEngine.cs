/*
 * Decides which AddTripOperations value applies when a trip is added to a vehicle duty. A trip
 * already in a vehicle duty gets Unknown. A trip already in driver duties is classified by how
 * those duties cover it. For any other trip, the neighbouring trips are found in the duty's
 * ordered trips. The gap is then classified by three things: whether those neighbours belong to
 * driver duties, how their work blocks cover the new trip, and whether the trips meet at the same
 * node within MaxIntervalTimeBetweenTrips.
 */
using System;
using System.Collections.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;


namespace LanvoLor.BusinessLogic.Rules
{
    /// <summary>
    /// Decision rules for editing vehicleduties
    /// </summary>
    public class VehicleDutyRulesEngine
    {

        /// <summary>
        /// This is the largest gap, in the same integer units as StartTimeInt and EndTimeInt, that
        /// still counts as connecting two trips meeting at one node. Being static, it is shared by
        /// every caller. At its default of 0, only gaps of zero or less qualify.
        /// </summary>
        public static int MaxIntervalTimeBetweenTrips { get; set; }

        /// <summary>
        /// The out parameters are passed by position, so latestTrip receives the previous trip and
        /// earliestTrip receives the next one. Both are null on the already-assigned and
        /// driver-duty paths.
        /// </summary>
        public static AddTripOperations GetOperation(VehicleDuty vehicleDuty, Trip tripToAdd, out Trip latestTrip, out Trip earliestTrip)
        {
            //Rule 1
            if (tripToAdd.IsAddedToAnyVehicleDuty)
            {
                latestTrip = null;
                earliestTrip = null;
                return AddTripOperations.Unknown;
            }

            //Rule 4
            if (tripToAdd.IsAddedToAnyDriverDuty)
            {
                latestTrip = null;
                earliestTrip = null;
                return GetOperationTripInAnyDriverDuty(tripToAdd);
            }

            return GetOperationTripNotInAnyDriverDuty(vehicleDuty, tripToAdd, out latestTrip, out earliestTrip);
        }
        #region Rule 4

        /// <summary>
        /// With one driver duty, that duty's cover picks overtime, pull time or a duty break; any
        /// other cover value gives Nothing.
        /// </summary>
        private static AddTripOperations GetOperationTripInAnyDriverDuty(Trip trip)
        {
            List<DriverDuty> driverDuties = trip.GetDriverDuties();

            if (driverDuties.Count == 0)
            {
                return AddTripOperations.Nothing;
            }
            if (driverDuties.Count == 1)
            {

                Covers covers = driverDuties[0].TripCovered(trip);
                switch (covers)
                {
                    //Rule 4.1
                    case Covers.Nothing:
                        return AddTripOperations.DriverOvertime;

                    //Rule 4.2
                    case Covers.Start:
                        return AddTripOperations.DriverPulltime;

                    //Rule 4.3
                    case Covers.Pull:
                        return AddTripOperations.DriverDutyBreak;

                    default:
                        return AddTripOperations.Nothing;
                }
            }


            #region E se ele tiver mais de um driver duty
            //Rule 4.4
            foreach (DriverDuty driverDuty in driverDuties)
            {
                // With several duties, the first duty that covers nothing, or only the trip's
                // start, decides the result. If every duty covers the trip some other way, the
                // result is DriverDutiesBreak. Example: duties covering Pull and then Start give
                // DriverPulltime.
                Covers covers = driverDuty.TripCovered(trip);
                switch (covers)
                {
                    case Covers.Nothing:
                        return AddTripOperations.DriverOvertime;

                    case Covers.Start:
                        return AddTripOperations.DriverPulltime;

                }
            }

            return AddTripOperations.DriverDutiesBreak;
            #endregion
        }
        #endregion

        #region Rule 1 2 3 4
        private static AddTripOperations GetOperationTripNotInAnyDriverDuty(VehicleDuty vehicleDuty, Trip tripToAdd, out Trip previousTrip, out Trip nextTrip)
        {
            // Both neighbour searches below stop at the first trip past the new one, so they
            // depend on this list being in ascending start-time order.
            List<Trip> orderedTrips = vehicleDuty.OrderedTrips;

            if (orderedTrips.Count == 0)
            {


                previousTrip = null;
                nextTrip = null;
                // An empty duty makes the trip its first one, reported as Overtime with both
                // neighbours null.
                return AddTripOperations.Overtime;
            }


            previousTrip = GetPreviousTripBeforeTrip(tripToAdd, orderedTrips);
            nextTrip = GetNextTripAfterTrip(tripToAdd, orderedTrips);

            bool previousTripExists = (previousTrip != null);
            bool nextTripExists = (nextTrip != null);

            // This arises only when no trip starts before the new trip's end and none starts after
            // its start.
            if (!previousTripExists && !nextTripExists)
            {

                return AddTripOperations.Nothing;
            }



            if (previousTripExists && nextTripExists)
            {
                bool previousTripAddedToDriverDuty = previousTrip.IsAddedToAnyDriverDuty;
                bool nextTripAddedToDriverDuty = nextTrip.IsAddedToAnyDriverDuty;

                // When both neighbours are in driver duties, the last work block holding the
                // previous trip decides. If that block covers the new trip from start to end, the
                // next trip's first work block decides instead.
                if (previousTripAddedToDriverDuty && nextTripAddedToDriverDuty)
                {
                    WorkBlock workBlockFromPreviousTrip = vehicleDuty.GetTripLastWorkBlock(previousTrip);
                    Covers previousTripCoversTrip = workBlockFromPreviousTrip.CoversTrip(tripToAdd, false);

                    switch (previousTripCoversTrip)
                    {
                        //Rule 1.7
                        case Covers.Nothing:
                            return AddTripOperations.VehicleOvertime;

                        //Rule 1.9    
                        case Covers.TripPartiallyCovered:
                            return AddTripOperations.VehiclePulltime;

                        //Rule 2.1
                        case Covers.StartEnd:
                            return GetNextExistingWorkBlockCover(vehicleDuty, tripToAdd, nextTrip);

                        default:
                            // Cover values other than the three handled throw.
                            throw new ArgumentOutOfRangeException();



                    }
                }
                else
                {
                    if (nextTripAddedToDriverDuty)
                    {

                        // Only the next trip is in a driver duty, so the link to the previous trip
                        // decides.
                        return ShortTimeSameNodesPreviousTrip(tripToAdd, previousTrip);
                    }
                    else
                    {

                        if (previousTripAddedToDriverDuty)
                        {
                            return ShortTimeSameNodesNextTrip(tripToAdd, nextTrip);
                        }
                        else //Rule 1.1.4.5
                        {
                            // When neither neighbour is in a driver duty, both links are tested
                            // and whichever is not Overtime wins. If both link, the result is
                            // Error; if neither links, it is Overtime. Example: previous gives
                            // Overtime and next gives Deadheadtime, so the result is Deadheadtime.
                            AddTripOperations previousTripOperation = ShortTimeSameNodesPreviousTrip(tripToAdd, previousTrip);
                            AddTripOperations nextTripOperation = ShortTimeSameNodesNextTrip(tripToAdd, nextTrip);

                            if (previousTripOperation == AddTripOperations.Overtime)
                            {
                                return nextTripOperation;
                            }

                            if (nextTripOperation == AddTripOperations.Overtime)
                            {
                                return previousTripOperation;
                            }

                            return AddTripOperations.Error;
                        }
                    }
                }

            }
            // Reached only when exactly one neighbour exists, because every path of the
            // both-exists branch returns.
            if (previousTripExists)
            {
                bool previousTripAddedToDriverDuty = previousTrip.IsAddedToAnyDriverDuty;

                //Rule 1.6 and 1.8
                if (previousTripAddedToDriverDuty)
                {
                    WorkBlock workBlockFromPreviousTrip = vehicleDuty.GetTripLastWorkBlock(previousTrip);
                    Covers previousTripCoversTrip = workBlockFromPreviousTrip.CoversTrip(tripToAdd, false);

                    switch (previousTripCoversTrip)
                    {
                        //Rule 1.6
                        case Covers.Nothing:
                            return AddTripOperations.VehicleOvertime;

                        //Rule 1.8
                        case Covers.TripPartiallyCovered:
                            return AddTripOperations.VehiclePulltime;

                        //Rule 2.2
                        case Covers.StartEnd:
                            // Fully covered by the previous trip's block with no next trip gives
                            // plain Overtime.
                            return AddTripOperations.Overtime;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                //Rule 1.1.1.3.1
                return ShortTimeSameNodesPreviousTrip(tripToAdd, previousTrip);



            }
            else
            {
                // Only the next trip exists here.
                bool nextTripAddedToDriverDuty = nextTrip.IsAddedToAnyDriverDuty;

                //Rule 2.1
                if (nextTripAddedToDriverDuty)
                {
                    return GetNextExistingWorkBlockCover(vehicleDuty, tripToAdd, nextTrip);
                }
                else                        //Rule 1.1.2.3.2
                {
                    return ShortTimeSameNodesNextTrip(tripToAdd, nextTrip);
                }
            }

        }

        #endregion

        #region Functions for Rule 1 2 3 4
        /// <summary>
        /// Returns the last trip that starts before the new trip's end. Example: starts of 100, 300
        /// and 500 with a new trip ending at 400 give the trip at 300. A trip overlapping the new
        /// one therefore counts as previous.
        /// </summary>
        public static Trip GetPreviousTripBeforeTrip(Trip trip, IList<Trip> tripsList)
        {
            Trip previousTrip = null;

            int endTime = trip.EndTimeInt;

            for (int i = 0; i < tripsList.Count; i++)
            {
                int startTime = tripsList[i].StartTimeInt;

                if (startTime >= endTime)
                {
                    break;
                }

                previousTrip = tripsList[i];
            }

            return previousTrip;
        }

        /// <summary>
        /// Returns the first trip starting strictly after the new trip's start, so a trip with the
        /// same start is skipped. Because this compares start with start while the previous search
        /// compares start with end, one overlapping trip can be both. Example: a new trip from 200
        /// to 400 and an existing trip starting at 300 give that trip for both neighbours.
        /// </summary>
        public static Trip GetNextTripAfterTrip(Trip trip, IList<Trip> tripsList)
        {
            Trip nextTrip = null;

            for (int i = 0; i < tripsList.Count; i++)
            {
                if (tripsList[i].StartTimeInt > trip.StartTimeInt)
                {
                    return tripsList[i];
                }

            }

            return nextTrip;
        }

        /// <summary>
        /// Depot ends at both trips are checked first and force Overtime even when the nodes and
        /// times would link. Otherwise the link counts as Deadheadtime. Example: the new trip ends
        /// at 600, the next starts at 615 on the same node, and the limit is 20; 15 &lt;= 20, so
        /// the result is Deadheadtime.
        /// </summary>
        private static AddTripOperations ShortTimeSameNodesNextTrip(Trip tripToAdd, Trip nextTrip)
        {
            //trip can be added?
            if (tripToAdd.EndNode.IsDepot && nextTrip.StartNode.IsDepot)
            {
                return AddTripOperations.Overtime;
            }
            //same node?
            if (tripToAdd.EndNode.Id == nextTrip.StartNode.Id && nextTrip.StartTimeInt - tripToAdd.EndTimeInt <= MaxIntervalTimeBetweenTrips)
            {
                return AddTripOperations.Deadheadtime;
            }
            return AddTripOperations.Overtime;
        }

        /// <summary>
        /// Mirrors the next-trip check, linking the previous trip's end to the new trip's start,
        /// but a link here yields VehicleOvertime.
        /// </summary>
        private static AddTripOperations ShortTimeSameNodesPreviousTrip(Trip tripToAdd, Trip previousTrip)
        {
            //trip can be added?
            if (previousTrip.EndNode.IsDepot && tripToAdd.StartNode.IsDepot)
            {
                return AddTripOperations.Overtime;
            }
            //same node?
            if (tripToAdd.StartNode.Id == previousTrip.EndNode.Id && tripToAdd.StartTimeInt - previousTrip.EndTimeInt <= MaxIntervalTimeBetweenTrips)
            {
                return AddTripOperations.VehicleOvertime;
            }
            return AddTripOperations.Overtime;
        }

        /// <summary>
        /// Uses the next trip's first work block and the single-argument CoversTrip, unlike the
        /// previous-trip checks.
        /// </summary>
        private static AddTripOperations GetNextExistingWorkBlockCover(VehicleDuty vehicleDuty, Trip tripToAdd, Trip nextTrip)
        {
            WorkBlock workBlockFromNextTrip = vehicleDuty.GetTripFirstWorkBlock(nextTrip);
            Covers nextTripCoversTrip = workBlockFromNextTrip.CoversTrip(tripToAdd);

            switch (nextTripCoversTrip)
            {
                case Covers.Nothing:
                    return AddTripOperations.Deadheadtime;

                case Covers.TripPartiallyCovered:
                    return AddTripOperations.DeadheadPulltime;

                case Covers.StartEnd:
                    return AddTripOperations.Overtime;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion








    }


}
