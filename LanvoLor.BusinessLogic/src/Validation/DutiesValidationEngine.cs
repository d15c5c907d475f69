using System;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.BusinessLogic.Validation
{
    public class DutiesValidationEngine
    {
        /// <summary>
        /// Minutes of tolerance used by AreTripsOverlapping. With 0, any time overlap between two
        /// trips is reported; a non-zero value also lets trips that only touch within this margin
        /// pass when their end and start nodes match.
        /// </summary>
        public static int Overlap = 0;

        #region Public methods

        /// <summary>
        /// Validates a vehicle duty and returns a list of errors.
        /// </summary>
        /// <param name="vehicleDuty">Modified vehicle duty</param>
        /// <param name="currentWorkBlock">
        /// Current work block. Used to validated if its start and end times don't overlap
        /// with those of other work blocks. If null, this validation will not be done.
        /// </param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetVehicleDutyValidation(VehicleDuty vehicleDuty, WorkBlock currentWorkBlock)
        {
            return GetVehicleDutyValidation(vehicleDuty, currentWorkBlock, null);
        }

        /// <summary>
        /// Validates a vehicle duty and returns a list of errors.
        /// </summary>
        /// <param name="vehicleDuty">Modified vehicle duty</param>
        /// <param name="currentWorkBlock">
        /// Current work block. Used to validated if its start and end times don't overlap
        /// with those of other work blocks. If null, this validation will not be done.
        /// </param>
        /// <param name="trip">
        /// Current trip. Used to validated if its relief points match with the work blocks relief points.
        /// If null, this validation will not be done.
        /// </param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetVehicleDutyValidation(VehicleDuty vehicleDuty, 
            WorkBlock currentWorkBlock, Trip trip)
        {
            var errors = new List<FieldError>();
            // When a current work block is given, its overlap result replaces the empty list, so
            // this step has to come before any AddRange.
            if (currentWorkBlock != null)
                errors = GetDutyWorkBlockOverlappingValidation(null, vehicleDuty, currentWorkBlock);

            if (trip != null)
            {
                List<FieldError> reliefErrors = GetDutyTripReliefPointsMatchWorkblockValidation(trip);
                if (reliefErrors.Count > 0)
                    errors.AddRange(reliefErrors);
            }

            foreach (WorkBlock wb in vehicleDuty.WorkBlocks)
            {
                // The current block was already checked above, so it is skipped here. The loop
                // stops at the first other block that overlaps, because a single overlap error is
                // enough to report.
                if (currentWorkBlock == null || wb != currentWorkBlock)
                {
                    List<FieldError> fieldErrors = GetDutyWorkBlockOverlappingValidation(null, vehicleDuty, wb);
                    if (fieldErrors.Count > 0)
                    {
                        errors.AddRange(fieldErrors);
                        return errors;
                    }
                }
            }

            // Reached only when no work block overlaps. Ordered collections are required, because
            // the trip coverage check compares each block with the one before it.
            errors.AddRange(GetVehicleDutyTripsWorkBlocksValidation(vehicleDuty.OrderedTrips, vehicleDuty.OrderedWorkBlocks));

            return errors;
        }

        /// <summary>
        /// Validates a driver duty and returns a list of errors.
        /// </summary>
        /// <param name="driverDuty">Modified driver duty</param>
        /// <param name="currentWorkBlock">
        /// Current work block. Used to validated if its start and end times don't overlap
        /// with those of other work blocks. If null, this validation will not be done.
        /// </param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetDriverDutyValidation(DriverDuty driverDuty, WorkBlock currentWorkBlock)
        {
            return GetDriverDutyValidation(driverDuty, currentWorkBlock, null);
        }

        /// <summary>
        /// Validates a driver duty and returns a list of errors.
        /// </summary>
        /// <param name="driverDuty">Modified driver duty</param>
        /// <param name="currentWorkBlock">
        /// Current work block. Used to validated if its start and end times don't overlap
        /// with those of other work blocks. If null, this validation will not be done.
        /// </param>
        /// <param name="trip">
        /// Current trip. Used to validated if its relief points match with the work blocks relief points.
        /// If null, this validation will not be done.
        /// </param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetDriverDutyValidation(DriverDuty driverDuty, WorkBlock currentWorkBlock, Trip trip)
        {
            var errors = new List<FieldError>();
            if (currentWorkBlock != null)
            {
                errors = GetDutyWorkBlockOverlappingValidation(driverDuty, null, currentWorkBlock);

                // A crew travel time block may not carry trips. The field name says VehicleDuty
                // although this is the driver path, so the error shows on the same field as the
                // overlap errors.
                if (currentWorkBlock.Trips.Count > 0 && currentWorkBlock.IsCrewTravelTime)
                    errors.Add(new FieldError{ FieldName = "VehicleDuty_WorkBlocks", 
                        ErrorMessage = "Domain_WorkBlock_CrewTravelTime_Invalid" });
            }

            if (trip != null)
            {
                List<FieldError> reliefErrors = GetDutyTripReliefPointsMatchWorkblockValidation(trip);
                if (reliefErrors.Count > 0)
                    errors.AddRange(reliefErrors);
            }
            // Unlike the vehicle path, driver duties get no check that trips fall inside work
            // blocks.
            foreach (WorkBlock wb in driverDuty.WorkBlocks)
            {
                if (currentWorkBlock == null || currentWorkBlock != wb)
                {
                    List<FieldError> fieldErrors = GetDutyWorkBlockOverlappingValidation(driverDuty, null, wb);
                    if (fieldErrors.Count > 0)
                    {
                        errors.AddRange(fieldErrors);
                        return errors;
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Validates the work blocks of a vehicle or driver duty and returns a list of errors.
        /// </summary>
        /// <param name="driverDuty">
        /// Driver duty. 
        /// </param>
        /// <param name="vehicleDuty">
        /// Vehicle duty.
        /// </param>
        /// <param name="currentWorkBlock">
        /// Current work block. Used to validated if its start and end times don't overlap
        /// with those of other work blocks. 
        /// </param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetDutyWorkBlockOverlappingValidation(DriverDuty driverDuty, VehicleDuty vehicleDuty,
            WorkBlock currentWorkBlock)
        {
            var errors = new List<FieldError>();
            // When both duties are given, only the vehicle duty is checked. When both are null,
            // the list stays empty.
            if (vehicleDuty != null)
                CheckWorkBlocksOverlap(vehicleDuty.WorkBlocks, currentWorkBlock, errors);
            else if (driverDuty != null)
                CheckWorkBlocksOverlap(driverDuty.WorkBlocks, currentWorkBlock, errors);

            return errors;
        }


        /// <summary>
        /// Validates the relief points of a trip and its work blocks.
        /// </summary>
        /// <param name="trip">
        /// Trip to validate.
        /// </param>
        /// <returns>
        /// List of errors. If no errors occur, an empty list is returned.
        /// </returns>
        public static List<FieldError> GetDutyTripReliefPointsMatchWorkblockValidation(Trip trip)
        {
            var errors = new List<FieldError>();
            CheckWorkBlocksTripReliefPoints(trip.WorkBlocks, trip, errors);

            return errors;
        }

        #endregion

        #region Private methods
        

        /// <summary>
        /// Returns the validity only. A null error list makes the check record nothing.
        /// </summary>
        internal static bool CheckWorkBlocksTripReliefPoints(IEnumerable<WorkBlock> workBlocks, Trip trip)
        {
            return CheckWorkBlocksTripReliefPoints(workBlocks, trip, null);
        }

        #region Check Work Blocks Trip Relief Points

        private static bool CheckWorkBlocksTripReliefPoints(IEnumerable<WorkBlock> workBlocks, Trip trip, List<FieldError> errors)
        {
            bool isValid = true;
            int tripStartTime = trip.StartTimeInt;
            int tripEndTime = trip.EndTimeInt;
            foreach (WorkBlock block in workBlocks)
            {
                if (block.Trips.Contains(trip))
                {
                    // A block edge that falls on the trip's own start or end time is always valid.
                    // Only an edge strictly inside the trip needs to match a passing time, and
                    // that passing time is where the handover happens.
                    if (block.StartTime != tripStartTime && block.StartTime != tripEndTime)
                    {
                        // The block starts after the trip has started, so the handover happens
                        // mid-trip. Example: trip 08:00–09:00 and block starting at 08:30 require
                        // a passing time of 08:30.
                        if (tripStartTime < block.StartTime)
                        {
                            var pTimesValid = false;
                            foreach (PassingTime pTime in trip.OrderedPassingTimes)
                            {
                                if (pTime.Time == block.StartTime)
                                {
                                    pTimesValid = true;
                                    break;
                                }
                            }
                            if (!pTimesValid)
                            {
                                if (errors != null)
                                    errors.Add(new FieldError { FieldName = "WorkBlock_Trips", ErrorMessage = "Domain_Trip_ReliefPoints" });
                                isValid = false;
                                // Stops at the first mismatch, so at most one relief point error
                                // is reported per call.
                                break;
                            }
                        }
                    }
                    if (block.EndTime != tripStartTime && block.EndTime != tripEndTime)
                    {
                        // Mirrors the start check: the block ends before the trip does, so the
                        // block end must be one of the trip's passing times.
                        if (tripEndTime > block.EndTime)
                        {
                            var pTimesValid = false;
                            foreach (PassingTime pTime in trip.OrderedPassingTimes)
                            {
                                if (pTime.Time == block.EndTime)
                                {
                                    pTimesValid = true;
                                    break;
                                }
                            }
                            if (!pTimesValid)
                            {
                                if (errors != null)
                                    errors.Add(new FieldError { FieldName = "WorkBlock_Trips", ErrorMessage = "Domain_Trip_ReliefPoints" });
                                isValid = false;
                                break;
                            }
                        }
                    }
                }
            }
            return isValid;
        }

        #endregion

        #region Check Work Blocks Overlap
        
        private static void CheckWorkBlocksOverlap(IEnumerable<WorkBlock> workBlocks, WorkBlock currentWorkBlock, List<FieldError> errors)
        {
            // Blocks are matched by key, not by reference. This way the current block is not
            // compared with its own stored copy.
            string currentKey = currentWorkBlock.GetKey();
            foreach (WorkBlock wb in workBlocks)
            {
                if (wb.GetKey() != currentKey)
                {
                    // The check runs both ways because IsInside only tests whether the second
                    // block's edges fall strictly inside the first. A block that fully contains
                    // the other is caught only by the reverse call.
                    if (IsInside(wb, currentWorkBlock) || IsInside(currentWorkBlock, wb))
                    {
                        var converter = new IntTimeConverter();
                        string wbStartTime = converter.ConvertIntToTime(wb.StartTime, "hh:mm");
                        errors.Add(new FieldError
                        {
                            FieldName = "VehicleDuty_WorkBlocks",
                            ErrorMessage = "Domain_WorkBlock_Overlap", 
                            IsFinalErrorMessage = true,
                            ExtraInformation = new[] { wbStartTime }
                        });
                        // Reports only the first block that overlaps. Its start time, in hh:mm, is
                        // passed along for the message.
                        break;
                    }
                }
            }
        }
        private static bool IsInside(WorkBlock workBlock1, WorkBlock workBlock2)
        {
            // Edges use strict comparisons, so blocks that just touch (one ends at 10:00 and the
            // next starts at 10:00) do not count as overlapping. Identical intervals are caught by
            // the third test.
            if (workBlock2.StartTime > workBlock1.StartTime
                && workBlock2.StartTime < workBlock1.EndTime)
            {
                return true;
            }

            if (workBlock2.EndTime > workBlock1.StartTime
                && workBlock2.EndTime < workBlock1.EndTime)
            {
                return true;
            }

            if (workBlock1.StartTime == workBlock2.StartTime
                && workBlock1.EndTime == workBlock2.EndTime)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Vehicle or Driver duty Trips/Workblock validation

        private static List<FieldError> GetVehicleDutyTripsWorkBlocksValidation(IEnumerable<Trip> trips, 
            IEnumerable<WorkBlock> workBlocks)
        {
            var errors = new List<FieldError>();
            foreach (var trip in trips)
            {
                int tripStartTime = trip.StartTimeInt;
                int tripEndTime = trip.EndTimeInt;
                bool isInsideWorkBlocks = false;
                // These track the previous block so that a trip can span back-to-back blocks.
                // Example: blocks 8–10 and 10–12 accept a trip from 9 to 11.
                int previousWorkBlockStartTime = -1;
                int previousWorkBlockEndTime = -1;
                int previousWorkblockTripStartTime = -1;
                bool inNextWorkBlocks = true;
                foreach (WorkBlock workBlock in workBlocks)
                {
                    if (tripStartTime >= workBlock.StartTime && tripEndTime <= workBlock.EndTime)
                    {
                        isInsideWorkBlocks = true;
                        break;
                    }
                    // Blocks chain only when the previous end equals this start exactly. Any gap
                    // resets the chain.
                    if (previousWorkBlockEndTime == workBlock.StartTime)
                    {
                        if (inNextWorkBlocks && tripStartTime >= previousWorkBlockStartTime ||
                            !inNextWorkBlocks && tripStartTime >= previousWorkblockTripStartTime)
                        {
                            if (tripEndTime <= workBlock.EndTime)
                            {
                                isInsideWorkBlocks = true;
                                break;
                            }
                        }
                        // Once a chained block contains the trip, the start bound is fixed at the
                        // start of the block before it, and later links in the chain measure from
                        // there.
                        if (inNextWorkBlocks && workBlock.Trips.Contains(trip)) 
                        {
                            previousWorkblockTripStartTime = previousWorkBlockStartTime;
                            inNextWorkBlocks = false;
                        }
                    }
                    else
                    {
                        previousWorkblockTripStartTime = -1;
                        inNextWorkBlocks = true;
                    }
                    // This uses .Value, so a block with a null StartTime or EndTime throws here.
                    previousWorkBlockEndTime = workBlock.EndTime.Value;
                    previousWorkBlockStartTime = workBlock.StartTime.Value;
                }
                if (!isInsideWorkBlocks)
                {
                    errors.Add(new FieldError { FieldName = "WorkBlock_Trips", ErrorMessage = "Domain_VehicleDuty_TripsOuside" });
                    // Stops at the first trip found outside the blocks, so at most one such error
                    // is returned.
                    break;
                }
            }
            return errors;
        }
        #endregion

        #region Trip Operation Validation

        /// <summary>
        /// Validates if a trip operation (add new trip, edit passing time) is valid and returns a list of errors.
        /// This validation will be apply to driver and vehicle duties.
        /// </summary>
        /// <param name="vehicleDuties">Vehicle duties</param>
        /// <param name="driverDuties">Driver duties</param>
        /// <param name="trip">Trip</param>
        /// <param name="operation">Trip operation</param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetTripOperationValidation(IEnumerable<VehicleDuty> vehicleDuties,
                                       IEnumerable<DriverDuty> driverDuties, 
                                       Trip trip, TripsOperations operation)
        {
            var errors = new List<FieldError>();
            
            bool isVehicleDutyTrip;
            foreach (var vehicleDuty in vehicleDuties)
            {
                isVehicleDutyTrip = false;
                var tripsList = vehicleDuty.Trips;
                foreach (var nTrip in tripsList)
                {
                    if (nTrip.Id == trip.Id)
                    {
                        isVehicleDutyTrip = true;
                        break;
                    }
                }

                // Only the blocks the trip belongs to that are also in this duty. Blocks of other
                // duties are not revalidated here.
                var workBlocks = GetCommonWorkBlocks(trip, vehicleDuty.WorkBlocks);

                if (isVehicleDutyTrip)
                {
                    errors.AddRange(GetTripOperationValidation(workBlocks, trip, operation, true));
                    // Returns at the first error, so the driver duties are never checked once a
                    // vehicle duty fails.
                    if (errors.Count > 0)
                        return errors;
                }
                foreach (var workBlock in workBlocks)
                {
                    // Revalidates each affected block against the rest of the duty. This overload
                    // skips the relief point check.
                    errors.AddRange(GetVehicleDutyValidation(vehicleDuty, workBlock));
                    if (errors.Count > 0)
                        return errors;
                }
            }

            bool isDriverDutyTrip;
            foreach (var driverDuty in driverDuties)
            {
                isDriverDutyTrip = false;
                foreach (var nTrip in driverDuty.Trips)
                {
                    if (nTrip.Id == trip.Id)
                    {
                        isDriverDutyTrip = true;
                        break;
                    }
                }

                var workBlocks = GetCommonWorkBlocks(trip, driverDuty.WorkBlocks);
                if (isDriverDutyTrip)
                {
                    errors.AddRange(GetTripOperationValidation(workBlocks, trip, operation, false));
                    if (errors.Count > 0)
                        return errors;
                }

                foreach (var workBlock in workBlocks)
                {
                    errors.AddRange(GetDriverDutyValidation(driverDuty, workBlock));

                    if (errors.Count > 0)
                        return errors;
                }
            }
            return errors;
        }

        /// <summary>
        /// Validates if a trip operation is valid and returns a list of errors.
        /// </summary>
        /// <param name="workBlocks">Work blocks</param>
        /// <param name="trips">Trips</param>
        /// <param name="operation">Trip operation</param>
        /// <param name="isVehicleDutyTrip">true if the trips belong to a vehicle duty</param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetTripOperationValidation(ICollection<WorkBlock> workBlocks, 
            ICollection<Trip> trips, TripsOperations operation, bool isVehicleDutyTrip)
        {
            var errors = new List<FieldError>();
            foreach (var trip in trips)
                errors.AddRange(GetTripOperationValidation(workBlocks, trip, operation, isVehicleDutyTrip));

            return errors;
        }

        /// <summary>
        /// Validates if a trip operation is valid and returns a list of errors.
        /// </summary>
        /// <param name="workBlocks">Work blocks</param>
        /// <param name="trip">Trip</param>
        /// <param name="operation">Trip operation</param>
        /// <param name="isVehicleDutyTrip">true if the trip belongs to a vehicle duty</param>
        /// <returns>List of errors. If no errors occur, an empty list is returned.</returns>
        public static List<FieldError> GetTripOperationValidation(ICollection<WorkBlock> workBlocks, Trip trip,
            TripsOperations operation, bool isVehicleDutyTrip)
        {
            var errors = new List<FieldError>();

            switch (operation)
            {
                case TripsOperations.AddTrip:
                case TripsOperations.Splitting:
                    GetAddTripValidation(workBlocks, trip, errors, isVehicleDutyTrip);
                    break;
                case TripsOperations.EditPassingTime:
                    ValidateEditTripPassingTime(workBlocks, trip, errors, isVehicleDutyTrip); 
                    break;
                // Deleting a trip cannot create an overlap, so nothing is checked.
                case TripsOperations.DeleteTrip:
                    break;
                default: 
                    throw new ArgumentOutOfRangeException("operation");
            }
            return errors;
        }

        private static void GetAddTripValidation(IEnumerable<WorkBlock> workBlocks, Trip newTrip,
            IList<FieldError> errors, bool isVehicleDutyTrip)
        {
            foreach (var workBlock in workBlocks)
            {
                foreach (var trip in workBlock.Trips)
                {
                    if (newTrip.Id != trip.Id)
                    {
                        if (isVehicleDutyTrip)
                        {
                            // The reverse check runs only while the list is still empty, so one
                            // pair adds at most one error. An error left over from an earlier pair
                            // also suppresses the reverse check for every later pair.
                            AreTripsOverlapping(newTrip, trip, errors);
                            if (errors.Count == 0)
                                AreTripsOverlapping(trip, newTrip, errors);
                        }
                        else 
                        {
                            // For driver duties, an overlap is dropped again when the work block
                            // lies entirely before or after the new trip. The short-circuit
                            // ensures only one error was added, so RemoveAt removes exactly that
                            // one.
                            if (AreTripsOverlapping(newTrip, trip, errors) || AreTripsOverlapping(trip, newTrip, errors))
                            {
                                if ((workBlock.StartTime < newTrip.StartTimeInt && workBlock.EndTime <= newTrip.StartTimeInt)
                                    || (workBlock.StartTime >= newTrip.EndTimeInt))
                                    errors.RemoveAt(errors.Count - 1);
                            }
                        }
                    }
                }
            }
        }

        private static void ValidateEditTripPassingTime(IEnumerable<WorkBlock> workBlocks, Trip trip, 
            List<FieldError> errors, bool isVehicleDutyTrip)
        {
            if (isVehicleDutyTrip)
            {
                // A vehicle duty trip that was moved by editing must still lie within its work
                // blocks. Driver duties skip this check.
                errors.AddRange(GetVehicleDutyTripsWorkBlocksValidation(new List<Trip> { trip }, workBlocks));
            }
            if (errors.Count == 0)
            {
                foreach (var workBlock in workBlocks)
                {
                    foreach (var workBlockTrip in workBlock.Trips)
                    {
                        if (trip.Id != workBlockTrip.Id)
                        {
                            AreTripsOverlapping(trip, workBlockTrip, errors);
                            if (errors.Count == 0)
                                AreTripsOverlapping(workBlockTrip, trip, errors);
                        }
                    }
                }
            }
        }

        private static bool AreTripsOverlapping(Trip trip, Trip workBlockTrip, ICollection<FieldError> errors)
        {
            // Narrowing the trip by Overlap at both ends leaves a core period. Only that core, or
            // a node change at the touching boundary, makes an overlap count.
            int startTimeWithOverlap = trip.StartTimeInt + Overlap;
            int endTimeWithOverlap = trip.EndTimeInt - Overlap;
            // Half-open test, so a trip that starts exactly when the other ends is not flagged.
            // Each call tests only the first trip's edges, which is why callers also check the
            // reverse order.
            if ((trip.StartTimeInt >= workBlockTrip.StartTimeInt
                && trip.StartTimeInt < workBlockTrip.EndTimeInt)
                || (trip.EndTimeInt > workBlockTrip.StartTimeInt
                && trip.EndTimeInt <= workBlockTrip.EndTimeInt))
            {
                if (Overlap == 0
                    || ((trip.StartTimeInt >= workBlockTrip.EndTimeInt
                    && trip.StartNode != workBlockTrip.EndNode)
                    || (trip.EndTimeInt <= workBlockTrip.StartTimeInt
                    && trip.EndNode != workBlockTrip.StartNode)
                    || ((startTimeWithOverlap > workBlockTrip.StartTimeInt
                    && startTimeWithOverlap < workBlockTrip.EndTimeInt)
                    || (endTimeWithOverlap > workBlockTrip.StartTimeInt
                    && endTimeWithOverlap < workBlockTrip.EndTimeInt))))
                {
                    errors.Add(new FieldError { FieldName = "WorkBlock_Trips", ErrorMessage = "Domain_Duties_TripsOverlap" });
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Validates if a trip operation (add new trip, edit passing time) is valid.
        /// This validation is apply to driver and vehicle duties.
        /// </summary>
        /// <param name="workBlocks">Work blocks</param>
        /// <param name="newTrip">Trip</param>
        /// <param name="operation">Trip operation</param>
        /// <param name="isVehicleDutyTrip">true if the trip belongs to a vehicle duty</param>
        /// <returns>true if no errors occur</returns>
        public static bool IsTripOperationValid(ICollection<WorkBlock> workBlocks,
            Trip newTrip, TripsOperations operation, bool isVehicleDutyTrip)
        {
            return GetTripOperationValidation(workBlocks, newTrip, operation, isVehicleDutyTrip).Count == 0;
        }

        /// <summary>
        /// Validates if a trip operation is valid.
        /// </summary>
        /// <param name="workBlocks">Work blocks</param>
        /// <param name="trips">Trips</param>
        /// <param name="operation">Trip operation</param>
        /// <param name="isVehicleDutyTrip">true if the trips belong to a vehicle duty</param>
        /// <returns>true if no errors occur</returns>
        public static bool IsTripOperationValid(ICollection<WorkBlock> workBlocks,
            ICollection<Trip> trips, TripsOperations operation, bool isVehicleDutyTrip)
        {
            return GetTripOperationValidation(workBlocks, trips, operation, isVehicleDutyTrip).Count == 0;
        }

        private static List<WorkBlock> GetCommonWorkBlocks(Trip trip, ICollection<WorkBlock> dutyWorkBlocks)
        {
            var workBlocks = new List<WorkBlock>();
            // Returns the trip's own work block objects, not the duty's, matched by Id.
            foreach (WorkBlock tripWorkBlock in trip.WorkBlocks)
            {
                foreach (var wb in dutyWorkBlocks)
                {
                    if (wb.Id == tripWorkBlock.Id)
                    {
                        workBlocks.Add(tripWorkBlock);
                        break;
                    }
                }
            }
            return workBlocks;
        }


        #endregion

        #endregion
    }
}
