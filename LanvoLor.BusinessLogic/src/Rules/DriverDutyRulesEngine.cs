/*
 * Decides which operation adding a trip to a driver duty calls for, returning an AddTripOperations
 * value and, in some cases, the neighbouring trips through out parameters. A trip already in a
 * vehicle duty is judged only by how its vehicle duties cover it. Otherwise its neighbours among
 * the duty's ordered trips are found, and each neighbour is judged either by that neighbour's
 * workblock in the duty when it is in a vehicle duty, or by a same-node, short-gap test against
 * the shared static MaxIntervalTimeBetweenTrips, which is 0 until assigned. A trip already held by
 * a driver duty is not added again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.BusinessLogic.Rules {
    /// <summary>
    /// Motor de regras de conflito de viagens numa conjunto de vagas
    /// </summary>
    public class DriverDutyRulesEngine {

        /// <summary>
        /// Tempo maximo de intervalo (entre noS iguais) para fazer cover
        /// </summary>
        public static int MaxIntervalTimeBetweenTrips { get; set; }

        /// <summary>
        /// Obtem uma operaçao possivel de acordo com as viagens e workblocks existentes na vaga
        /// </summary>
        /// <param name="previousTrip">Viagem anterior a trip</param>
        /// <param name="nextTrip">Viagem seguinte a trip</param>
        public static AddTripOperations GetOperation(DriverDuty driverDuty, Trip tripToAdd, out Trip previousTrip, out Trip nextTrip) {
            // In this branch the neighbours are never looked up, so both out values are null and
            // the result depends on the trip alone.
            if(tripToAdd.IsAddedToAnyVehicleDuty) {
                previousTrip = null;
                nextTrip = null;
                return GetOperationTripInAnyVehicleDuty(tripToAdd);
            }
            return GetOperationTripNotInAnyVehicleDuty(driverDuty, tripToAdd, out previousTrip, out nextTrip);
        }

        #region TripInAnyVehicleDuty

        private static AddTripOperations GetOperationTripInAnyVehicleDuty(Trip trip) {
            List<VehicleDuty> vehicleDuties = trip.GetVehicleDuties();

            // With exactly one vehicle duty, its cover kind maps straight to an operation; any
            // Covers value not listed falls through to None at the end.
            if(vehicleDuties.Count == 1) {
                Covers cover = vehicleDuties[0].TripCovered(trip);
                switch (cover) {
                    case Covers.IsArrivalCover:
                        return AddTripOperations.AddReconnect;
                    case Covers.IsDepartureCover:
                        return AddTripOperations.AddDeconnect;
                    case Covers.IsTotalCover:
                        return AddTripOperations.AddExchangeRe;
                    case Covers.None:
                        return AddTripOperations.None;
                }
            } else {
                // With zero or several vehicle duties, only a total cover by one of them matters;
                // zero duties skips the loop and gives None.
                foreach(VehicleDuty vd in vehicleDuties) {
                    if(vd.TripCovered(trip) == Covers.IsTotalCover) {
                        return AddTripOperations.RemoveTripAddExchangeRe;
                    }
                }
            }
            return AddTripOperations.None;
        }
        #endregion


        #region TripNotInAnyVehicleDuty

        private static AddTripOperations GetOperationTripNotInAnyVehicleDuty(DriverDuty driverDuty, Trip tripToAdd, out Trip previousTrip, out Trip nextTrip) {
            previousTrip = null;
            nextTrip = null;
         
            var orderedTrips = driverDuty.OrderedTrips;

            // A trip counts as already in a driver duty if it is in any, not only this one.
            bool isAddedToDriverDuty = tripToAdd.DriverDutyList.Count() != 0;


            if(!isAddedToDriverDuty && orderedTrips.Count == 0) {
                return AddTripOperations.AddTripToDriverDuty;
            }

            if(!isAddedToDriverDuty) {
                previousTrip = GetPreviousTripBeforeTrip(tripToAdd, orderedTrips);
                nextTrip = GetNextTripAfterTrip(tripToAdd, orderedTrips);

                var previousTripExists = previousTrip != null;
                var nextTripExists = nextTrip != null;
              
                // Both neighbours can be missing even in a non-empty duty: if the trip runs 600 to
                // 600 and the duty's only trip starts at 600, the previous search stops at once
                // and the next search finds no start after 600.
                if(!previousTripExists && !nextTripExists) {
                    return AddTripOperations.None;
                }

                if(previousTripExists && nextTripExists) {
                    bool previousAddedToVehicleDuty = previousTrip.IsAddedToAnyVehicleDuty;
                    bool nextAddedToVehicleDuty = nextTrip.IsAddedToAnyVehicleDuty;

                    // When both neighbours are in vehicle duties, the previous neighbour's last
                    // workblock in this duty is tried first, and the next neighbour's first
                    // workblock only when that gives None; a departure cover or any other value
                    // throws.
                    if(previousAddedToVehicleDuty) {
                        if(nextAddedToVehicleDuty) {
                            var lastWorkBlockForTrip = driverDuty.GetTripLastWorkBlock(previousTrip);
                            var coversPreviousTrip = lastWorkBlockForTrip.CoversTrip(tripToAdd, false);

                            switch (coversPreviousTrip) {
                                case Covers.IsArrivalCover:
                                    return AddTripOperations.AddExchangeReToPrevious;
                                case Covers.IsTotalCover:
                                    return AddTripOperations.AddDeconnectToPrevious;
                                case Covers.None:
                                    return GetNextTripExistingWorkBlockCover(driverDuty, tripToAdd, nextTrip);
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        } else {
                            // Previous neighbour in a vehicle duty but next not: only the next
                            // neighbour's node and gap are tested.
                            return ShortTimeSameNodesOfNextTrip(tripToAdd, nextTrip);
                        }
                    }
                    if(nextAddedToVehicleDuty) {
                        return ShortTimeSameNodesOfPreviousTrip(tripToAdd, previousTrip);
                    }
                    // Neither neighbour is in a vehicle duty: both gap tests run; two matches give
                    // AddExchangeRePrevNext, one match returns that side, none returns
                    // AddTripToDriverDuty through ret2.
                    var ret = ShortTimeSameNodesOfPreviousTrip(tripToAdd, previousTrip);
                    var ret2 = ShortTimeSameNodesOfNextTrip(tripToAdd, nextTrip);
                    if(ret != AddTripOperations.AddTripToDriverDuty) {
                        if (ret2 != AddTripOperations.AddTripToDriverDuty) {
                            return AddTripOperations.AddExchangeRePrevNext;
                        }
                        return ret;
                    }
                    return ret2;
                }
                // Only a previous neighbour exists: its last workblock decides when it is in a
                // vehicle duty, and the gap test decides otherwise.
                if(previousTripExists) {
                    if(previousTrip.IsAddedToAnyVehicleDuty) {
                        var lastWorkBlockForTrip = driverDuty.GetTripLastWorkBlock(previousTrip);
                        var coversPreviousTrip = lastWorkBlockForTrip.CoversTrip(tripToAdd, false);
                        switch (coversPreviousTrip) {
                            case Covers.IsArrivalCover:
                                return AddTripOperations.AddExchangeReToPrevious;
                            case Covers.IsTotalCover:
                                return AddTripOperations.AddDeconnectToPrevious;
                            case Covers.None:
                                return AddTripOperations.AddTripToDriverDuty;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    return ShortTimeSameNodesOfPreviousTrip(tripToAdd, previousTrip);
                }
                // Only a next neighbour exists here, since the case with neither returned earlier.
                if(nextTrip.IsAddedToAnyVehicleDuty) {
                    return GetNextTripExistingWorkBlockCover(driverDuty, tripToAdd, nextTrip);
                }
                return ShortTimeSameNodesOfNextTrip(tripToAdd, nextTrip);
            }
            var driverDutyList = tripToAdd.DriverDutyList.ToList();
            // The trip is already held: NothingToAdd when its single driver duty is this one by
            // Id, ImpossibleAdd when it is in another duty or in several.
            if(driverDutyList.Count == 1 && driverDutyList[0].Id == driverDuty.Id) {
                return AddTripOperations.NothingToAdd;
            }
            return AddTripOperations.ImpossibleAdd;
        }

       

        /// <summary>
        /// Obtem a viagem previa de uma vaga seguindo as regras de conflito sem ter viagem associada
        /// </summary>       
        public static Trip GetPreviousTripBeforeTrip(Trip trip, IList<Trip> tripsList) {
            // Relies on the list being in start-time order, because the scan stops at the first
            // trip starting at or after the new trip's end; for a trip running 600 to 660 and
            // starts 500, 700, it returns the 500 trip, or null if the first trip already starts
            // at 660 or later.
            Trip previousTrip = null;
            int endTimeTrip = trip.EndTimeInt;

            for(int i = 0; i < tripsList.Count; i++) {
                int tripStartTime = tripsList[i].StartTimeInt;

                if(tripStartTime >= endTimeTrip) {
                    break;
                }

                previousTrip = tripsList[i];
            }
            return previousTrip;
        }

        /// <summary>
        /// Obtem a viagem seguinte de uma vaga seguindo as regras de conflito sem ter viagem associada
        /// </summary>        
        public static Trip GetNextTripAfterTrip(Trip trip, IList<Trip> tripsList) {
            Trip nextTrip = null;

            // Returns the first trip whose start is strictly later than the new trip's start; for
            // a start of 600 and starts 500, 700, this is the 700 trip, and an equal start of 600
            // is skipped.
            for (int i = 0; i < tripsList.Count; i++) {
                if (tripsList[i].StartTimeInt > trip.StartTimeInt) {
                    return tripsList[i];
                }             
            }
            return nextTrip;
        }

      
        /// <summary>
        /// Metodo para obter a cover de uma trip com uma trip a seguir
        /// </summary>       
        private static AddTripOperations ShortTimeSameNodesOfNextTrip(Trip tripToAdd, Trip nextTrip) {
            // Matches only when the next trip leaves from the node where the new trip ends and the
            // gap is strictly below the threshold: with the threshold at 15, an end at 660 and a
            // next start at 670 give 10 and match, but a start at 675 gives 15 and does not; a
            // negative gap from overlapping trips also passes the test.
            if(tripToAdd.EndNode.Id == nextTrip.StartNode.Id) {
                if(nextTrip.StartTimeInt - tripToAdd.EndTimeInt < MaxIntervalTimeBetweenTrips) {
                    return AddTripOperations.AddExchangeReToNext;
                }
            }
            return AddTripOperations.AddTripToDriverDuty;
        }
        /// <summary>
        /// Metodo para obter a cover de uma trip com uma trip anterior
        /// </summary>       
        private static AddTripOperations ShortTimeSameNodesOfPreviousTrip(Trip tripToAdd, Trip previousTrip) {
            // Mirror of the next-trip test: the new trip must start at the previous trip's end
            // node within the same strict gap limit, so an end at 590 and a start at 600 match
            // with a threshold of 15.
            if(tripToAdd.StartNode.Id == previousTrip.EndNode.Id) {
                if(tripToAdd.StartTimeInt - previousTrip.EndTimeInt < MaxIntervalTimeBetweenTrips) {
                    return AddTripOperations.AddExchangeReToPrevious;
                }
            }
            return AddTripOperations.AddTripToDriverDuty;
        }
        /// <summary>
        /// Metodo para obter a cover de uma trip com uma trip a seguir que tem workblocks já existentes
        /// </summary>        
        private static AddTripOperations GetNextTripExistingWorkBlockCover(DriverDuty driverDuty, Trip tripToAdd, Trip nextTrip) {
            // Uses the next neighbour's first workblock in this duty and the single-argument
            // CoversTrip; a departure cover or any unlisted value throws
            // ArgumentOutOfRangeException.
            var nextTripFirstWorkBlock = driverDuty.GetTripFirstWorkBlock(nextTrip);
            Covers coversNextTrip = nextTripFirstWorkBlock.CoversTrip(tripToAdd);
            switch (coversNextTrip) {
                case Covers.IsArrivalCover:
                    return AddTripOperations.AddExchangeReToNext;
                case Covers.IsTotalCover:
                    return AddTripOperations.AddReconnectToNext;
                case Covers.None:
                    return AddTripOperations.AddTripToDriverDuty;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
