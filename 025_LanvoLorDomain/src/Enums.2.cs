namespace LanvoLor.Domain
{
    public enum AddTripOperations
    {
        None,
        Create,
        AddToNext,
        AddToPrevious,
        AddToPreviousAndNext,
        AddToPreviousAndCoverRemaining,
        AddToNextAndCoverRemaining,
        BreakPartiallyDriverDutyCovered,
        BreakPartiallyVehicleDutyCovered,
        BreakFullyDriverDutyCovered,
        BreakFullyVehicleDutyCovered,
        AddMultiDriverDuty,
        AddMultiVehicleDuty,
        FullyDriverDutyCoveredMultiWorkBlocks,
        FullyVehicleDutyCoveredMultiWorkBlocks,
        CopyFromVehicleDuty,
        CoverRemainingIfNecessary,
        CopyFromDriverDutyAndCoverRemaining
    }

    public enum AddedNodes
    {
        None,
        Start,
        End,
        Both
    }

    /// <summary>
    /// Stored as int in the T_AssignmentOfCrewTravelTimes parameter; StartEndValid is the default
    /// when that parameter is absent.
    /// </summary>
    public enum AssignmentOfCrewTravelTimes
    {
        DoNotSet,
        InTheBeginning,
        InTheEnd,
        StartEndValid
    }

    public enum Covers
    {
        TripFullyCovered,
        TripFullyCoveredMultiWorkBlocks,
        TripPartiallyCovered,
        NotCovered,
        TripEndsInside,
        TripStartsInside,
        WorkBlockFullyCovered
    }

    public enum DeleteWorkBlock
    {
        RemoveTrips,
        RemoveRelatedWorkBlocks,
        None
    }

    /// <summary>
    /// Values are stored as ints in T_Depots, so the member order fixes the stored numbers:
    /// StartAndEnd is 0 and NotNecessary is 1.
    /// </summary>
    public enum Depots
    {
        StartAndEnd,
        NotNecessary,
        Start,
        End,
        StartOrEnd
    }

    public enum GlobalOfficeColors
    {
        Blue,
        Silver,
        Black
    }

    /// <summary>
    /// Stored as ints in T_MealsToValidate; None (0) is the default when the parameter is absent.
    /// </summary>
    public enum MealsToValidate
    {
        None,
        LunchAndDinner,
        Lunch,
        Dinner
    }

    public enum OperationScope
    {
        All,
        Duties,
        Trips
    }

    public enum Operations
    {
        Create,
        Update,
        Delete
    }

    /// <summary>
    /// Undefined (0) is rejected for globally scoped parameters.
    /// </summary>
    public enum ParameterGroup
    {
        Undefined,
        Driver,
        Vehicle
    }

    /// <summary>
    /// Numbered from 1 so a stored zero matches no scope.
    /// </summary>
    public enum ParameterScope
    {
        Duty = 1,
        DutyType = 2,
        Global = 3,
        VehicleDuty = 4,
        VehicleType = 5
    }

    /// <summary>
    /// Numbered from 1; compared as int against Parameter.UseType.
    /// </summary>
    public enum ParameterUseType
    {
        Value = 1,
        Calculation = 2,
        Validation = 3,
        VectorSize = 4,
        Enumerator = 5
    }

    public enum PassingTimesPropagate
    {
        DoNotPropagate,
        AllShiftMaintainProportion,
        AllShiftAndPathMaintainPropotion,
        AllShiftAndPathIgnorePropotion
    }

    public enum PassingTimesRecalculate
    {
        DoNotRecalculate,
        RecalculateOther,
        RecalculateOtherIntermediate
    }

    public enum PathOrientation
    {
        Indeterminate,
        Go,
        Return,
        Round
    }

    public enum PropagationOrientation
    {
        AllTrips,
        PreviousTrips,
        LaterTrips,
        DoNotPropagate
    }

    public enum States
    {
        Green,
        Yellow,
        Red
    }

    public enum TripsColors
    {
        DriverDuty,
        VehicleDuty,
        Lines,
        None
    }

    public enum TripsOperations
    {
        AddTrip = 0,
        RemoveTrip = 1,
        EditTripPassingTimes = 2,
        MergeTrips = 3,
        AddWorkBlock = 4,
        EditWorkBlock = 5
    }

    public enum UpdateInterface
    {
        All,
        Nodes,
        Trips,
        TripsControl,
        WorkBlocks,
        VehicleDuties,
        DriverDuties,
        VehicleDutiesWorkBlocks,
        DriverDutiesWorkBlocks
    }

    public enum VehicleDutyDepots
    {
        StartEnd,
        Ignore
    }
}
