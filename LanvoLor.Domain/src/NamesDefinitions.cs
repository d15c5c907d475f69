/*
 * Central string constants that name the element types of the model, the relations from the
 * document root, the fields of each element type, and the registered enums and their items. Code
 * resolves fields by these strings, as VehicleType does with EntityType.GetIndex. It then raises
 * property-change notices with the same strings, so one constant names both the model field and
 * the bound property. Because these are const, their values are copied into each caller at compile
 * time, and a changed value only reaches other assemblies after those are rebuilt.
 */
namespace LanvoLor.Domain
{
    public class NamesDefinitions
    {
        #region Elements

        /// <summary>
        /// Element type names. Each equals the name of its constant except NodeVehiclesCapacity,
        /// which maps to "NodeCapacity", so code must use the constant and not the identifier text.
        /// </summary>
        public const string GlDocument = "GlDocument",

                            Graphic = "Graphic",

                            Network = "Network",

                            Schedule = "Schedule",

                            Trip = "Trip",

                            PassingTime = "PassingTime",

                            VehicleType = "VehicleType",

                            Line = "Line",

                            LinePath = "LinePath",

                            Path = "Path",

                            PathNode = "PathNode",

                            CrewTravelTime = "CrewTravelTime",

                            Node = "Node",

                            NodeVehiclesCapacity = "NodeCapacity",

                            InformationPoint = "InformationPoint",

                            WorkBlock = "WorkBlock",

                            VehicleDuty = "VehicleDuty",

                            DriverDuty = "DriverDuty",

                            DriverDutyRun = "DriverDutyRun",

                            DriverDutyType = "DriverDutyType",

                            ParameterValue = "ParameterValue",

                            Parameter = "Parameter",

                            ParameterEnumerator = "ParameterEnumerator",

                            LevelHeight = "LevelHeight",

                            TripLineStyle = "TripLineStyle",

                            Config = "Config";

        #endregion

        #region Relations

        /// <summary>
        /// Relation names, each formed from GlDocument and the element type it links to: Graphic,
        /// Network, Schedule or Config.
        /// </summary>
        public const string GlDocumentGraphic = "GlDocumentGraphic",

                            GlDocumentNetwork = "GlDocumentNetwork",

                            GlDocumentSchedule = "GlDocumentSchedule",

                            GlDocumentConfig = "GlDocumentConfig";

        #endregion

        #region Graphic Fields

        /// <summary>
        /// Field constants follow the pattern element name plus field name, and the value is the
        /// field name alone. For example, GraphicNumberHours is "NumberHours". Every Graphic
        /// constant drops the "Graphic" prefix in this way.
        /// </summary>
        public const string GraphicIsTripsLineStyleNormal = "IsTripsLineStyleNormal",
                            GraphicIsTripsControlExpanded = "IsTripsControlExpanded",
                            GraphicTripsControlHeight = "TripsControlHeight",
                            GraphicTripsNodeHeights = "TripsNodeHeights",
                            GraphicIsVehicleDutyControlExpanded = "IsVehicleDutyControlExpanded",
                            GraphicVehicleDutyControlHeight = "VehicleDutyControlHeight",
                            GraphicVehicleDutiesLevelsHeights = "VehicleDutiesLevelsHeights",
                            GraphicIsVehicleDutyWorkBlockEdgesVisible = "IsVehicleDutyWorkBlockEdgesVisible",
                            GraphicIsDriverDutyControlExpanded = "IsDriverDutyControlExpanded",
                            GraphicDriverDutyControlHeight = "DriverDutyControlHeight",
                            GraphicDriverDutiesLevelsHeights = "DriverDutiesLevelsHeights",
                            GraphicIsDriverDutyWorkBlockEdgesVisible = "IsDriverDutyWorkBlockEdgesVisible",
                            GraphicFilteredLines = "FilteredLines",
                            GraphicFilteredVehicleDuties = "FilteredVehicleDuties",
                            GraphicNumberHours = "NumberHours";

        #endregion

        #region Network Fields

        /// <summary>
        /// The four Network fields use plain plurals, and "Paths" and "Nodes" reappear in other
        /// element types' field names only as parts of longer names such as "PathNodes".
        /// </summary>
        public const string NetworkVehicleTypes = "VehicleTypes",
                            NetworkLines = "Lines",
                            NetworkPaths = "Paths",
                            NetworkNodes = "Nodes";

        #endregion

        #region Schedule Fields

        /// <summary>
        /// Schedule fields. "ParametersValues" also names fields on VehicleType, VehicleDuty,
        /// DriverDuty and DriverDutyType, and each is resolved against its own element type.
        /// </summary>
        public const string ScheduleTrips = "Trips",
                            ScheduleWorkBlocks = "WorkBlocks",
                            ScheduleVehicleDuties = "VehicleDuties",
                            ScheduleDriverDuties = "DriverDuties",
                            ScheduleDriverDutyTypes = "DriverDutyTypes",
                            ScheduleParametersValues = "ParametersValues";

        #endregion

        #region Config Fields

        /// <summary>
        /// Config has one field, "Parameters". Parameter values live in the ParametersValues fields
        /// of Schedule and of the vehicle and duty types.
        /// </summary>
        public const string ConfigParameters = "Parameters";

        #endregion

        #region Trip Fields

        /// <summary>
        /// Trip fields. "WorkBlocks", "VehicleDuties" and "DriverDuties" repeat on WorkBlock and
        /// Schedule, which is fine because lookups such as EntityType.GetIndex work on one element
        /// type at a time.
        /// </summary>
        public const string TripIsEmpty = "IsEmpty",
                            TripIsGenerated = "IsGenerated",
                            TripOrientation = "Orientation",
                            TripLine = "Line",
                            TripPath = "Path",
                            TripNotes = "Notes",
                            TripPassingTimes = "PassingTimes",
                            TripAllowedVehicleTypes = "AllowedVehicleTypes",
                            TripDeniedVehicleTypes = "DeniedVehicleTypes",
                            TripFeasibleVehicleTypes = "FeasibleVehicleTypes",
                            TripWorkBlocks = "WorkBlocks",
                            TripVehicleDuties = "VehicleDuties",
                            TripDriverDuties = "DriverDuties",
                            TripStartTime = "StartTime",
                            TripEndTime = "EndTime";

        #endregion

        #region PassingTime Fields

        /// <summary>
        /// PassingTime fields name its Trip and Node references and its Time. "IsReliefPoint" is
        /// also a Node field under the same string.
        /// </summary>
        public const string PassingTimeTime = "Time",
                            PassingTimeTrip = "Trip",
                            PassingTimeNode = "Node",
                            PassingTimeIsUsed = "IsUsed",
                            PassingTimeIsReliefPoint = "IsReliefPoint";

        #endregion

        #region VehicleType Fields

        /// <summary>
        /// VehicleType fields. VehicleType reads these through indexes cached in its static
        /// constructor, and reads "ParametersValues" by name as well.
        /// </summary>
        public const string VehicleTypeName = "Name",
                            VehicleTypeAutonomy = "Autonomy",
                            VehicleTypeCost = "Cost",
                            VehicleTypeAverageSpeed = "AverageSpeed",
                            VehicleTypeEnergySource = "EnergySource",
                            VehicleTypeConsumption = "Consumption",
                            VehicleTypeEmissions = "Emissions",
                            VehicleTypeParametersValues = "ParametersValues";

        #endregion

        #region Line Fields

        /// <summary>
        /// Line fields. "Name" and "Notes" recur on several element types with the same strings.
        /// </summary>
        public const string LineName = "Name",
                            LineColor = "Color",
                            LineNotes = "Notes",
                            LineLinePaths = "LinePaths";

        #endregion

        #region LinePath Fields

        /// <summary>
        /// LinePath's "Orientation" field, like TripOrientation, has the same string as the
        /// Orientation enum registered in Enums.
        /// </summary>
        public const string LinePathPath = "Path",
                            LinePathOrientation = "Orientation";

        #endregion

        #region Path Fields

        /// <summary>
        /// Path fields. "StartNode" and "EndNode" are the same strings as WorkBlock's start and end
        /// node fields, and "Description" is shared with InformationPoint and Parameter.
        /// </summary>
        public const string PathDescription = "Description",
                            PathIsEmpty = "IsEmpty",
                            PathStartNode = "StartNode",
                            PathEndNode = "EndNode",
                            PathPathNodes = "PathNodes",
                            PathTotalDuration = "TotalDuration",
                            PathTotalDistance = "TotalDistance";

        #endregion

        #region PathNode Fields

        /// <summary>
        /// PathNode shares "Node" and "Duration" with CrewTravelTime. "Distance" appears only here,
        /// since Path uses "TotalDistance".
        /// </summary>
        public const string PathNodeNode = "Node",
                            PathNodeDuration = "Duration",
                            PathNodeDistance = "Distance";

        #endregion

        #region Node Fields

        /// <summary>
        /// Node fields. NodeVehiclesCapacities maps to "Capacities", not to a name built from the
        /// constant.
        /// </summary>
        public const string NodeName = "Name",
                            NodeLatitude = "Latitude",
                            NodeLongitude = "Longitude",
                            NodeShortName = "ShortName",
                            NodeIsDepot = "IsDepot",
                            NodeIsReliefPoint = "IsReliefPoint",
                            NodeMaxStopTime = "MaxStopTime",
                            NodeVehiclesCapacities = "Capacities",
                            NodeInformationPoints = "InformationPoints",
                            NodeCrewTravelTimes = "CrewTravelTimes";

        #endregion

        #region NodeVehiclesCapacity Fields

        /// <summary>
        /// Fields of the element type named "NodeCapacity": a value and a vehicle type.
        /// </summary>
        public const string NodeCapacityValue = "Value",
                            NodeCapacityVehicleType = "VehicleType";

        #endregion

        #region InformationPoint Fields

        /// <summary>
        /// InformationPoint has a Time field and, under distinct strings, separate Hour and Min
        /// fields.
        /// </summary>
        public const string InformationPointDescription = "Description",
                            InformationPointTime = "Time",
                            InformationPointHour = "Hour",
                            InformationPointMin = "Min";

        #endregion

        #region CrewTravelTime Fields

        public const string CrewTravelTimeNode = "Node",
                            CrewTravelTimeDuration = "Duration";

        #endregion

        #region WorkBlock Fields

        /// <summary>
        /// WorkBlock fields. Trips, VehicleDuties and DriverDuties use the same plural strings as
        /// the matching fields of Schedule and Trip.
        /// </summary>
        public const string WorkBlockStartTime = "StartTime",
                            WorkBlockStartNode = "StartNode",
                            WorkBlockEndTime = "EndTime",
                            WorkBlockEndNode = "EndNode",
                            WorkBlockTrips = "Trips",
                            WorkBlockVehicleDuties = "VehicleDuties",
                            WorkBlockDriverDuties = "DriverDuties",
                            WorkBlockNotes = "Notes",
                            WorkBlockIsCrewTravelTime = "IsCrewTravelTime",
                            WorkBlockIsActive = "IsActive";

        #endregion

        #region VehicleDuty Fields

        /// <summary>
        /// VehicleDuty's "Depots" field has the same string as the Depots enum name registered by
        /// Enums.VehicleDutyDepots.
        /// </summary>
        public const string VehicleDutyName = "Name",
                            VehicleDutyColor = "Color",
                            VehicleDutyDepots = "Depots",
                            VehicleDutyNotes = "Notes",
                            VehicleDutyWorkBlocks = "WorkBlocks",
                            VehicleDutyParametersValues = "ParametersValues";

        #endregion

        #region DriverDuty Fields

        /// <summary>
        /// DriverDuty fields. "DriverDutyType" equals the DriverDutyType element name.
        /// </summary>
        public const string DriverDutyName = "Name",
                            DriverDutyColor = "Color",
                            DriverDutyDriverDutyType = "DriverDutyType",
                            DriverDutyNotes = "Notes",
                            DriverDutyWorkBlocks = "WorkBlocks",
                            DriverDutyRuns = "Runs",
                            DriverDutyParametersValues = "ParametersValues";

        #endregion

        #region DriverDutyType Fields
        /// <summary>
        /// Besides the DriverDutyType fields, this block holds DriverDutyTypes ("Types") and the
        /// DriverDutyRun fields "Number" and "WorkBlocks", told apart only by their constant
        /// prefixes. Most limits come as Min/Max pairs. MinMealTime, MaxDurationSmallInterruptions
        /// and the Max counts of small interruptions and vehicle changes, overall and by run, have
        /// no partner.
        /// </summary>
        public const string DriverDutyTypes = "Types",
                            DriverDutyRunNumber = "Number",
                            DriverDutyRunWorkBlocks = "WorkBlocks",
                            DriverDutyTypeName = "Name",
                            DriverDutyTypeParametersValues = "ParametersValues",
                            DriverDutyTypeMinNumberRuns = "MinNumberRuns",
                            DriverDutyTypeMaxNumberRuns = "MaxNumberRuns",
                            DriverDutyTypeMinDurationAmplitude = "MinDurationAmplitude",
                            DriverDutyTypeMaxDurationAmplitude = "MaxDurationAmplitude",
                            DriverDutyTypeMaxNumberSmallInterruptions = "MaxNumberSmallInterruptions",
                            DriverDutyTypeMaxNumberSmallInterruptionsByRun = "MaxNumberSmallInterruptionsByRun",
                            DriverDutyTypeMaxNumberVehicleChanges = "MaxNumberVehicleChanges",
                            DriverDutyTypeMaxNumberVehicleChangesByRun = "MaxNumberVehicleChangesByRun",
                            DriverDutyTypeMinDurationWorkTime = "MinDurationWorkTime",
                            DriverDutyTypeMaxDurationWorkTime = "MaxDurationWorkTime",
                            DriverDutyTypeMinMealTime = "MinMealTime",
                            DriverDutyTypeMinDurationRuns = "MinDurationRuns",
                            DriverDutyTypeMaxDurationRuns = "MaxDurationRuns",
                            DriverDutyTypeMinDurationBreaks = "MinDurationBreaks",
                            DriverDutyTypeMaxDurationBreaks = "MaxDurationBreaks",
                            DriverDutyTypeMaxDurationSmallInterruptions = "MaxDurationSmallInterruptions",
                            DriverDutyTypeMinDurationDriveTime = "MinDurationDriveTime",
                            DriverDutyTypeMaxDurationDriveTime = "MaxDurationDriveTime",
                            DriverDutyTypeMinDurationConsecutiveDriveTime = "MinDurationConsecutiveDriveTime",
                            DriverDutyTypeMaxDurationConsecutiveDriveTime = "MaxDurationConsecutiveDriveTime";

        #endregion

        #region Parameter Fields

        /// <summary>
        /// Parameter fields. "Procedure" is shared with ParameterValue, and "Min" is shared with
        /// InformationPoint.
        /// </summary>
        public const string ParameterName = "Name",
                            ParameterTitle = "Title",
                            ParameterDescription = "Description",
                            ParameterUseType = "UseType",
                            ParameterDimension = "Dimension",
                            ParameterDimensionParameter = "DimensionParameter",
                            ParameterDimensionParameterDelta = "DimensionParameterDelta",
                            ParameterMin = "Min",
                            ParameterMax = "Max",
                            ParameterDefaultValue = "DefaultValue",
                            ParameterProcedure = "Procedure",
                            ParameterScope = "Scope",
                            ParameterIsTime = "IsTime",
                            ParameterMessage = "Message",
                            ParameterIsBaseParameter = "IsBaseParameter",
                            ParameterGroup = "Group",
                            ParameterEnumerators = "Enumerators",
                            ParameterNotes = "Notes",
                            ParameterIsHidden = "IsHidden";

        #endregion

        #region ParameterEnumerator Fields

        /// <summary>
        /// ParameterEnumerator fields. "Value" is the same string used by ParameterValue,
        /// NodeCapacity, LevelHeight and TripLineStyle.
        /// </summary>
        public const string ParameterEnumeratorName = "Name",
                            ParameterEnumeratorValue = "Value",
                            ParameterEnumeratorIsDefaultValue = "IsDefaultValue";

        #endregion

        #region ParameterValue Fields

        /// <summary>
        /// ParameterValue fields. Value and Index match members of ParameterValueSerializable,
        /// which has a Parameter member but no Procedure member.
        /// </summary>
        public const string ParameterValueValue = "Value",
                            ParameterValueIndex = "Index",
                            ParameterValueProcedure = "Procedure",
                            ParameterValueParameter = "Parameter";

        #endregion

        #region LevelHeight Fields

        /// <summary>
        /// LevelHeight and TripLineStyle each pair an id field with a "Value" field.
        /// </summary>
        public const string LevelHeightLevelId = "LevelId",
                            LevelHeightValue = "Value";

        #endregion

        #region TripLineStyle Fields

        public const string TripLineStyleTripId = "TripId",
                            TripLineStyleValue = "Value";

        #endregion

        #region Enums

        #region ParameterUseType

        /// <summary>
        /// Enum names and item names, equal to the strings that Enums passes to FTEnum and AddItem.
        /// For example, EnumParameterUseTypeVectorSize is "VectorSize", the item with value 4.
        /// </summary>
        public const string EnumParameterUseType = "ParameterUseType",
                            EnumParameterUseTypeValue = "Value",
                            EnumParameterUseTypeCalculation = "Calculation",
                            EnumParameterUseTypeValidation = "Validation",
                            EnumParameterUseTypeVectorSize = "VectorSize",
                            EnumParameterUseTypeEnumerator = "Enumerator";

        #endregion

        #region ParameterScope

        /// <summary>
        /// ParameterScope items. Enums gives them the values 1 (Duty) through 5 (VehicleType).
        /// </summary>
        public const string EnumParameterScope = "ParameterScope",
                            EnumParameterScopeDuty = "Duty",
                            EnumParameterScopeDutyType = "DutyType",
                            EnumParameterScopeGlobal = "Global",
                            EnumParameterScopeVehicleDuty = "VehicleDuty",
                            EnumParameterScopeVehicleType = "VehicleType";

        #endregion

        #region ParameterGroup

        /// <summary>
        /// ParameterGroup items. They are listed here as Vehicle, Driver, Undefined, while Enums
        /// numbers them Undefined 0, Driver 1, Vehicle 2, so the order here carries no value.
        /// </summary>
        public const string EnumParameterGroup = "ParameterGroup",
                            EnumParameterGroupVehicle = "Vehicle",
                            EnumParameterGroupDriver = "Driver",
                            EnumParameterGroupUndefined = "Undefined";

        #endregion

        #region VehicleDutyDepots

        /// <summary>
        /// The enum name is "Depots", the same string as the VehicleDutyDepots field, and Enums
        /// gives StartEnd 0 and Ignore 1.
        /// </summary>
        public const string EnumVehicleDutyDepots = "Depots",
                            EnumVehicleDutyDepotsIgnore = "Ignore",
                            EnumVehicleDutyDepotsStartEnd = "StartEnd";

        #endregion

        #endregion
    }
}
