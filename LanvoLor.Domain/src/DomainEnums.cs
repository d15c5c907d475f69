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
        CopyFromDriverDutyAndCoverRemaining,
        // Outcomes of the duty rules engines and the duty actions (LanvoLor.BusinessLogic).
        AddDeconnect,
        AddDeconnectToPrevious,
        AddExchangeRe,
        AddExchangeRePrevNext,
        AddExchangeReToNext,
        AddExchangeReToPrevious,
        AddReconnect,
        AddReconnectToNext,
        AddToDutyWithSplitBeginningAndCreateCoverLastWorkblock,
        AddToDutyWithSplitBeginningAndCreateCoverLastWorkblockAndVehicleDutyWorkblocksInsideTrip,
        AddToDutyWithSplitBeginningAndCreateCoverVehicleDutyWorkblock,
        AddToDutyWithSplitBeginningAndEndAndVehicleDutyWorkblocksInsideTrip,
        AddToDutyWithSplitBeginningOnVehicleDutyWorkblocksInsideTrip,
        AddToDutyWithSplitEndAndCreateCoverVehicleDutyWorkblock,
        AddToDutyWithSplitInTheBeginningAfterLastWorkblock,
        AddToDutyWithSplitInTheBeginningAndEnd,
        AddToDutyWithSplitInTheEndBeforeFirstWorkblock,
        AddToDutyWithoutSplit,
        AddTripToDriverDuty,
        AddVehicleDutyWithSplitBeginningAndEndCreateCoverWorkblock,
        AddVehicleDutyWithSplitBeginningAndEndCreateCoverWorkblockAndOnVehicleDutyWorkblocksInsideTrip,
        BreakInBetweenAndParts,
        BreakInBetweenAndPartsToNext,
        CantAdd,
        DeadheadPulltime,
        Deadheadtime,
        DoNothing,
        DriverCoveredBreak,
        DriverCoveredParts,
        DriverCoveredRightBreak,
        DriverDutiesBreak,
        DriverDutyBreak,
        DriverOvertime,
        DriverPulltime,
        Error,
        ImpossibleAdd,
        InBreakToNext,
        MoveToDuty,
        Normal,
        Nothing,
        NothingToAdd,
        Overtime,
        RemoveTripAddExchangeRe,
        RightBreakToNext,
        RightBreakToPrevious,
        SameDriverCoveredAsPrevious,
        Unknown,
        VehicleOvertime,
        VehiclePulltime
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
        WorkBlockFullyCovered,
        // Names the rules engines and duty actions use for the relations above: "not covered",
        // the trip covered fully or in part (CoversTrip, TripCovered) and the overlaps of
        // GetTimeIntersected. IsDepartureCover and Pull (a trip in a duty break) have no counterpart.
        IsDepartureCover,
        Pull,
        None = NotCovered,
        No = NotCovered,
        Nothing = NotCovered,
        IsTotalCover = TripFullyCovered,
        Equals = TripFullyCovered,
        Perfectly = TripFullyCovered,
        StartEnd = TripFullyCovered,
        IsArrivalCover = TripPartiallyCovered,
        Intersects = TripPartiallyCovered,
        Start = TripPartiallyCovered,
        Wraps = TripPartiallyCovered,
        Contained_Inside_Start = TripEndsInside,
        Contained_Inside_End = TripStartsInside,
        Contains = WorkBlockFullyCovered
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

    /// <summary>
    /// The meals choices (T_MealsToValidate) under the names the dynamic validation uses.
    /// </summary>
    public enum MealsValidation
    {
        ValidateBothLunch = MealsToValidate.LunchAndDinner,
        OnlyValidateLunch = MealsToValidate.Lunch,
        OnlyValidateDinner = MealsToValidate.Dinner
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
        Vehicle,
        // Appended: the group the vehicle type window lists as energy sources (no counterpart).
        EnergySource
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
        VehicleType = 5,
        // The driver duty scope ("Duty") under the name the callers use.
        DriverDuty = Duty,
        // Appended: the scope the vehicle type window reads energy sources from (no counterpart).
        Network = 6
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
        Enumerator = 5,
        // The dimensioned value use type ("Value") under the name the callers use.
        List = Value,
        // Appended: use types the parameter screens test for and have no counterpart above.
        Location = 7,
        Float = 8,
        InputWithSetOptions = 9,
        InputLimited = 10,
        Bizbus = 11,
        Bsl = 12
    }

    /// <summary>
    /// The parameter use types under the names the dynamic validation uses: a static parameter
    /// holds values, a dynamic one is a calculation; compared as int against Parameter.UseType.
    /// Input has no counterpart among the use types, so it matches none.
    /// </summary>
    public enum ParameterType
    {
        Static = ParameterUseType.Value,
        Dynamic = ParameterUseType.Calculation,
        Validation = ParameterUseType.Validation,
        Input = 0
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
        Red,
        // The same traffic light under the names the visual validation uses (Validation_Green,
        // Validation_Yellow, Validation_Red).
        Correct = Green,
        Note = Yellow,
        Invalid = Red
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
        EditWorkBlock = 5,
        // Names the duties validation uses: adding trips to a work block is validated as AddTrip.
        Add = AddTrip,
        DeleteTrip = RemoveTrip,
        EditPassingTime = EditTripPassingTimes,
        Splitting = 6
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
