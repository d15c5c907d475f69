/*
 * Builds a data schema for a transit scheduling document. It registers several enums with FT, then
 * creates every ElementType, then gives each type its fields and named views, and registers each
 * one with AddElementType. GlDocument is the home type and holds one Graphic, Network, Schedule
 * and Config; all other types hang below those through element, list and collection fields. Fields
 * name other types through the ElementType objects held in this class's readonly fields, so those
 * objects are all created before any field is added. Callers read the finished types through the
 * getters.
 */
using System.Collections.Generic;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Models
{
    /// <summary>
    /// The constructor sets all of this object's content. By the time it returns, every type
    /// exposed by the getters has had its fields and views added and has been passed to
    /// AddElementType.
    /// </summary>
    public class GlModel100 : DomainModel
    {
        #region elements
        /// <summary>
        /// Each field holds one element type. They are readonly, so only the constructor sets them.
        /// It first creates them all and later writes each back after configuring it.
        /// </summary>
        private readonly ElementType _glDocumentType;
        private readonly ElementType _networkType;
        private readonly ElementType _crewTravelTimeType;
        private readonly ElementType _informationPointType;
        private readonly ElementType _pathNodeType;
        private readonly ElementType _pathType;
        private readonly ElementType _vehicleTypeType;
        private readonly ElementType _lineType;
        private readonly ElementType _nodeType;
        private readonly ElementType _nodeCapacityType;
        private readonly ElementType _scheduleType;
        private readonly ElementType _workBlockType;
        private readonly ElementType _driverDutyRunType;
        private readonly ElementType _driverDutyType;
        private readonly ElementType _driverDutyTypeType;
        private readonly ElementType _tripType;
        private readonly ElementType _passingTimeType;
        private readonly ElementType _vehicleDutyType;
        private readonly ElementType _parameterValueType;
        private readonly ElementType _configType;
        private readonly ElementType _parameterType;
        private readonly ElementType _graphicType;
        private readonly ElementType _levelHeightType;
        private readonly ElementType _tripLineStyleType;
        private readonly ElementType _linePathType;
        #endregion

        #region Field names

        /// <summary>
        /// These strings serve as field names. The first three are also the names under which the
        /// enums are registered with FT and looked up again by FT.Enum. Keeping one string per
        /// concept keeps the field, the enum and the view lists from drifting apart.
        /// </summary>
        public const string DriverDutyTypeAssignmentOfCrewTravelTimes = "AssignmentOfCrewTravelTimes";
        public const string DriverDutyTypeMealsToValidate = "MealsToValidate";
        public const string DriverDutyTypeDepots = "Depots";
        /// <summary>
        /// The value "IsReliefPonint" is the field name that the PassingTime views list, while
        /// "IsReliefPoint" is passed only as the second argument. Views in this file always name a
        /// field by its first argument, so any lookup of this field must use this constant.
        /// </summary>
        public const string PassingTimeIsReliefPoint = "IsReliefPonint";
        /// <summary>
        /// Serves as both the first and the second argument of Graphic's trip line style field, and
        /// is public so other code can name that field without repeating the string.
        /// </summary>
        public const string GraphicTripsLineStyle = "TripsLineStyle";

        #endregion

        /// <summary>
        /// Order matters here: enums first, then every type object, then each type's fields, views
        /// and registration in turn.
        /// </summary>
        public GlModel100()
        {
            // Trip, LinePath and Parameter later refer to the Orientation, ParameterUseType,
            // ParameterScope and ParameterGroup enums by string through FT.Enum. These calls
            // therefore run before any field is added.
            Enums.Orientation();
            // Registers the three enums defined at the bottom of this class under the constant
            // names. The DriverDutyType fields look them up again with FT.Enum.
            AssignmentOfCrewTravelTimes();
            MealsToValidate();
            Depots();
            Enums.ParameterUseType();
            Enums.ParameterScope();
            Enums.ParameterGroup();

            // Every type is created before any AddField call. This lets a field name a type whose
            // own fields come later, or one that points back. For example, Trip.PassingTimes lists
            // PassingTime, whose Trip field points at Trip, and Parameter.DimensionParameter
            // points at Parameter itself. Each constructor takes an internal name, then a singular
            // key and a plural key.
            _glDocumentType = new ElementType("GlDocument", "GISTLight Document", "GISTLight Documents")
                                  {IsHomeType = true};
            _graphicType = new ElementType("Graphic", "elementTypeName_Graphic", "elementTypeName_Graphics");
            _networkType = new ElementType("Network", "elementTypeName_Network", "elementTypeName_Networks");
            _scheduleType = new ElementType("Schedule", "elementTypeName_Schedule", "elementTypeName_Schedules");
            _tripType = new ElementType("Trip", "elementTypeName_Trip", "elementTypeName_Trips");
            _passingTimeType = new ElementType("PassingTime", "elementTypeName_PassingTime", "elementTypeName_PassingTime");
            _vehicleTypeType = new ElementType("VehicleType", "elementTypeName_VehicleType", "elementTypeName_VehicleTypes");
            _lineType = new ElementType("Line", "elementTypeName_Line", "elementTypeName_Lines");
            _linePathType = new ElementType("LinePath", "elementTypeName_LinePath", "elementTypeName_LinePaths");
            _pathType = new ElementType("Path", "elementTypeName_Path", "elementTypeName_Paths");
            _pathNodeType = new ElementType("PathNode", "elementTypeName_PathNode", "elementTypeName_PathNodes");
            _crewTravelTimeType = new ElementType("CrewTravelTime", "elementTypeName_CrewTravelTime",
                                                  "elementTypeName_CrewTravelTimes");
            _nodeType = new ElementType("Node", "elementTypeName_Node", "elementTypeName_Nodes");
            _nodeCapacityType = new ElementType("NodeCapacity", "elementTypeName_NodeCapacity",
                                                "elementTypeName_NodesCapacities");
            _informationPointType = new ElementType("InformationPoint", "elementTypeName_InformationPoint",
                                                    "elementTypeName_InformationPoints");
            _workBlockType = new ElementType("WorkBlock", "elementTypeName_WorkBlock", "elementTypeName_WorkBlocks");
            _vehicleDutyType = new ElementType("VehicleDuty", "elementTypeName_VehicleDuty",
                                               "elementTypeName_VehicleDuties");
            _driverDutyType = new ElementType("DriverDuty", "elementTypeName_DriverDuty", "elementTypeName_DriverDuties");
            _driverDutyRunType = new ElementType("DriverDutyRun", "elementTypeName_DriverDutyRun",
                                                 "elementTypeName_DriverDutyRuns");
            _driverDutyTypeType = new ElementType("DriverDutyType", "elementTypeName_DriverDutyType",
                                                  "elementTypeName_DriverDutyTypes");
            _parameterValueType = new ElementType("ParameterValue", "elementTypeName_ParameterValue",
                                                  "elementTypeName_ParametersValues");
            _parameterType = new ElementType("Parameter", "elementTypeName_Parameter", "elementTypeName_Parameters");
            _levelHeightType = new ElementType("LevelHeight", "elementTypeName_LevelHeight",
                                               "elementTypeName_LevelHeights");
            _tripLineStyleType = new ElementType("TripLineStyle", "elementTypeName_TripLineStyle",
                                                 "elementTypeName_TripsLineStyle");
            _configType = new ElementType("Config", "elementTypeName_Config", "elementTypeName_Configs");

            #region GLDocument
            // Each of the home type's four fields holds one child element: Graphic, Network,
            // Schedule or Config. These use the four-argument Field form with an empty label and
            // the type's name key as the last argument.
            var e = _glDocumentType;
            e.IsHomeType = true;
            e.AddField(new Field("GlDocumentGraphic", FT.Element(_graphicType, "c+"), string.Empty,
                                 "elementTypeName_Graphic"));
            e.AddField(new Field("GlDocumentNetwork", FT.Element(_networkType, "c+"), string.Empty, "elementTypeName_Network"));
            e.AddField(new Field("GlDocumentSchedule", FT.Element(_scheduleType, "c+"), string.Empty, "elementTypeName_Schedule"));
            e.AddField(new Field("GlDocumentConfig", FT.Element(_configType, "c+"), string.Empty, "elementTypeName_Config"));
            _glDocumentType = e;

            #endregion

            // Each type is registered only after its fields and views are added. The same pattern
            // repeats in every region below.
            AddElementType(_glDocumentType);

            #region Graphic

            e = _graphicType;

            // Graphic stores layout state for three panels: trips, vehicle duties and driver
            // duties. Each panel has an expanded flag, a height and a list of level heights.
            e.AddField(new Field("IsTripsControlExpanded", "IsTripsControlExpanded", FT.Bool(),
                                 "Is Trips Control Expanded*", "Graphic_IsTripsControlExpanded"));
            // The bounds 0 and double.MaxValue admit any non-negative height; -10 would fall below
            // the lower bound.
            e.AddField(new Field("TripsControlHeight", "TripsControlHeight", FT.Double(0, double.MaxValue),
                                 "Trips Control Height*", "Graphic_TripsControlHeight"));
            // All three level-height lists use _levelHeightType with "c+". Each LevelHeight pairs
            // an int LevelId with a double Value.
            e.AddField(new Field("TripsNodeHeights", "TripsNodeHeights", FT.List(_levelHeightType, "c+"),
                                 "Trips Nodes Heights*", "Graphic_TripsNodesHeights"));
            // Each TripLineStyle in this list pairs an int TripId with a bool Value.
            e.AddField(new Field(GraphicTripsLineStyle, GraphicTripsLineStyle, FT.List(_tripLineStyleType, "c+"),
                                 "Trips Line Style*", "Graphic_TripsLineStyçe"));

            e.AddField(new Field("IsVehicleDutyControlExpanded", "IsVehicleDutyControlExpanded", FT.Bool(),
                                 "Is Vehicles Duties Control Expanded*", "Graphic_IsVehicleDutyControlExpanded"));
            e.AddField(new Field("VehicleDutyControlHeight", "VehicleDutyControlHeight", FT.Double(0, double.MaxValue),
                                 "Vehicles Duties Control Height*", "Graphic_VehicleDutyControlHeight"));
            e.AddField(new Field("VehicleDutiesLevelsHeights", "VehicleDutiesLevelsHeights",
                                 FT.List(_levelHeightType, "c+"), "Vehicles Duties Nodes Heights*",
                                 "Graphic_VehicleDutyNodesHeights"));

            e.AddField(new Field("IsDriverDutyControlExpanded", "IsDriverDutyControlExpanded", FT.Bool(),
                                 "Is Drivers Duties Control Expanded*", "Graphic_IsDriverDutyControlExpanded"));
            e.AddField(new Field("DriverDutyControlHeight", "DriverDutyControlHeight", FT.Double(0, double.MaxValue),
                                 "Drivers Duties Control Height*", "Graphic_DriverDutyControlHeight"));
            e.AddField(new Field("DriverDutiesLevelsHeights", "DriverDutiesLevelsHeights",
                                 FT.List(_levelHeightType, "c+"), "Drivers Duties Nodes Heights*",
                                 "Graphic_DriverDutyNodesHeights"));

            // The filter lists use "c-". Across this file, "c-" appears on fields that point at
            // elements which another type lists with "c+"; here those are Network.Lines and
            // Schedule.VehicleDuties.
            e.AddField(new Field("FilteredLines", "FilteredLines", FT.List(_lineType, "c-"), "Filtered Lines*",
                                 "Graphic_FilteredLines"));
            // The first argument, FilteredVehicleDuties, differs from the second, VehicleDuties.
            // Views name fields by the first one.
            e.AddField(new Field("FilteredVehicleDuties", "VehicleDuties", FT.List(_vehicleDutyType, "c-"),
                                 "Filtered Vehicle Duties*", "Graphic_FilteredVehicleDuties"));

            _graphicType = e;

            #endregion

            AddElementType(_graphicType);

            #region Network

            e = _networkType;
            // Network holds the four top-level collections. References such as Trip.Line,
            // WorkBlock.StartNode and NodeCapacity.VehicleType point at elements held here.
            e.AddField(new Field("VehicleTypes", FT.Collection(_vehicleTypeType, "c+"), string.Empty,
                                 "elementTypeName_VehicleTypes"));
            e.AddField(new Field("Lines", FT.Collection(_lineType, "c+"), string.Empty, "elementTypeName_Lines"));
            e.AddField(new Field("Paths", FT.Collection(_pathType, "c+"), string.Empty, "elementTypeName_Paths"));
            e.AddField(new Field("Nodes", FT.Collection(_nodeType, "c+"), string.Empty, "elementTypeName_Nodes"));
            _networkType = e;

            #endregion

            AddElementType(_networkType);

            #region Schedule

            e = _scheduleType;
            // Schedule holds trips, work blocks, both kinds of duty and the duty types as
            // collections. It also holds an ordered list of global parameter values, the only
            // four-argument field in this file with a non-empty label.
            e.AddField(new Field("Trips", FT.Collection(_tripType, "c+"), string.Empty, "elementTypeName_Trips"));
            e.AddField(new Field("WorkBlocks", FT.Collection(_workBlockType, "c+"), string.Empty, "elementTypeName_WorkBlocks"));
            e.AddField(new Field("VehicleDuties", FT.Collection(_vehicleDutyType, "c+"), string.Empty, "elementTypeName_VehicleDuties"));
            e.AddField(new Field("DriverDuties", FT.Collection(_driverDutyType, "c+"), string.Empty,
                                 "elementTypeName_DriverDuties"));
            e.AddField(new Field("DriverDutyTypes", FT.Collection(_driverDutyTypeType, "c+"), string.Empty,
                                 "elementTypeName_DriverDutyTypes"));
            e.AddField(new Field("ParametersValues", FT.List(_parameterValueType, "c+"), "Global Parameters*",
                                 "elementTypeName_ParametersValues"));
            _scheduleType = e;

            #endregion

            AddElementType(_scheduleType);

            #region Config

            e = _configType;
            // Config holds the parameter definitions. ParameterValue.Parameter points at these.
            e.AddField(new Field("Parameters", FT.Collection(_parameterType, "c+"), string.Empty, "elementTypeName_Parameters"));
            _configType = e;

            #endregion

            AddElementType(_configType);
            
            #region VehicleDutyType

            e = _vehicleDutyType;

            // VehicleDuty takes its work blocks as a "c-" List, whereas DriverDuty and
            // DriverDutyRun take theirs as a "c-" Collection.
            e.AddField(new Field("Name", "Name", FT.String(40), "Name*", "VehicleDuty_Name"));
            e.AddField(new Field("Color", "Color", FT.SolidColorBrush(), "Color*", "VehicleDuty_Color"));
            e.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "VehicleDuty_Notes"));
            e.AddField(new Field("WorkBlocks", "WorkBlocks", FT.List(_workBlockType, "c-"), "Work Blocks*", "VehicleDuty_WorkBlocks"));

            // "default" shows name, color and notes, while "viewNameForList" drops notes. The
            // WorkBlocks field appears in neither view.
            var visibleElementsList = new List<string> { "Name", "Color", "Notes" };
            e.AddView("default", visibleElementsList);

            var visibleElementsViewName = new List<string> { "Name", "Color" };
            e.AddView("viewNameForList", visibleElementsViewName);

            _vehicleDutyType = e;

            #endregion

            AddElementType(_vehicleDutyType);

            #region DriverDutyType

            e = _driverDutyType;

            e.AddField(new Field("Name", "Name", FT.String(40), "Name*", "DriverDuty_Name"));
            e.AddField(new Field("Color", "Color", FT.SolidColorBrush(), "Color*", "DriverDuty_Color"));
            // The type and this field share the name DriverDutyType. The second argument reads the
            // referenced type's Name, and the flag is "n-".
            e.AddField(new Field("DriverDutyType", "DriverDutyType.Name", FT.Element(_driverDutyTypeType, "c-"), "n-",
                                 "Driver Duty Type*", "DriverDuty_DriverDutyType"));
            e.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "DriverDuty_Notes"));
            e.AddField(new Field("WorkBlocks", "WorkBlocks", FT.Collection(_workBlockType, "c-"), "Work Blocks*",
                                 "DriverDuty_WorkBlocks"));
            // A driver duty lists its runs with "c+". Each run carries a Number and its own "c-"
            // reference to work blocks.
            e.AddField(new Field("Runs", "Runs", FT.Collection(_driverDutyRunType, "c+"), "Runs*", "DriverDuty_Runs"));
            e.AddField(new Field("ParametersValues", "ParametersValues", FT.List(_parameterValueType, "c+"), "Parameters Values*", "DriverDuty_ParametersValues"));

            // Both views show DriverDutyType. Notes is left out of the list view; Runs, WorkBlocks
            // and ParametersValues are in neither view.
            visibleElementsList = new List<string> { "Name", "Color", "DriverDutyType", "Notes" };
            e.AddView("default", visibleElementsList);

            visibleElementsViewName = new List<string> { "Name", "Color", "DriverDutyType" };
            e.AddView("viewNameForList", visibleElementsViewName);

            _driverDutyType = e;

            #endregion

            AddElementType(_driverDutyType);

            #region DriverDutyRunType

            e = _driverDutyRunType;

            e.AddField(new Field("Number", "Number", FT.Int(), "Number*", "DriverDutyRun_Number"));
            e.AddField(new Field("WorkBlocks", "WorkBlocks", FT.Collection(_workBlockType, "c-"), "Work Blocks*", "DriverDutyRun_WorkBlocks"));

            // Only Number is shown; a run's work blocks are not part of any view.
            visibleElementsList = new List<string> { "Number" };
            e.AddView("default", visibleElementsList);

            _driverDutyRunType = e;

            #endregion

            AddElementType(_driverDutyRunType);

            #region DriverDutyTypeType

            e = _driverDutyTypeType;

            // Names here accept FT.String(100), unlike the FT.String(40) used for other names.
            e.AddField(new Field("Name", "Name", FT.String(100), "Name*", "DriverDutyType_Name"));
            e.AddField(new Field("ParametersValues", "ParametersValues", FT.List(_parameterValueType, "c+"), "Parameters Values*", "DriverDutyType_ParametersValues"));
            // For each enum field, the same constant is the field name, the second argument and
            // the FT.Enum lookup key. The field therefore depends on the matching static method
            // having registered the enum earlier in the constructor.
            e.AddField(new Field(DriverDutyTypeAssignmentOfCrewTravelTimes, DriverDutyTypeAssignmentOfCrewTravelTimes,
                                 FT.Enum(DriverDutyTypeAssignmentOfCrewTravelTimes), "AssignmentOfCrewTravelTimes*",
                                 "T_AssignmentOfCrewTravelTimes"));
            e.AddField(new Field(DriverDutyTypeMealsToValidate, DriverDutyTypeMealsToValidate,
                                 FT.Enum(DriverDutyTypeMealsToValidate), "MealsToValidate*", "T_MealsToValidate"));
            e.AddField(new Field(DriverDutyTypeDepots, DriverDutyTypeDepots, FT.Enum(DriverDutyTypeDepots), "Depots*",
                                 "T_Depots"));

            // The default view refers to the enum fields through the constants, so renaming one
            // constant keeps the field and the view in step.
            visibleElementsList = new List<string>
                                      {
                                          "Name", DriverDutyTypeAssignmentOfCrewTravelTimes, DriverDutyTypeMealsToValidate,
                                          DriverDutyTypeDepots
                                      };
            e.AddView("default", visibleElementsList);

            visibleElementsViewName = new List<string> { "Name" };
            e.AddView("viewNameForList", visibleElementsViewName);

            _driverDutyTypeType = e;

            #endregion

            AddElementType(_driverDutyTypeType);

            #region WorkBlock

            e = _workBlockType;

            // Work block times use FT.IntTime, while Trip start and end times further down are
            // FT.String(10) fields.
            e.AddField(new Field("StartTime", "StartTime", FT.IntTime(), "Start Time*", "WorkBlock_StartTime"));
            e.AddField(new Field("EndTime", "EndTime", FT.IntTime(), "End Time*", "WorkBlock_EndTime"));
            // Start and end nodes point with "c-" at Network's nodes. The second argument reads
            // the node's Name.
            e.AddField(new Field("StartNode", "StartNode.Name", FT.Element(_nodeType, "c-"), "n+", "Start Node*",
                                 "WorkBlock_StartNode"));
            e.AddField(new Field("EndNode", "EndNode.Name", FT.Element(_nodeType, "c-"), "n+", "End Node*",
                                 "WorkBlock_EndNode"));
            e.AddField(new Field("Trips", "Trips", FT.Collection(_tripType, "c-"), "Trips*", "WorkBlock_Trips"));
            // These pair, in the other direction, with VehicleDuty.WorkBlocks and
            // DriverDuty.WorkBlocks. They carry "p-w-", as does Trip.WorkBlocks.
            e.AddField(new Field("VehicleDuties", "VehicleDuties", FT.Collection(_vehicleDutyType, "c-"), "p-w-",
                                 "Vehicle Duties*", "WorkBlock_VehicleDuties"));
            e.AddField(new Field("DriverDuties", "DriverDuties", FT.Collection(_driverDutyType, "c-"), "p-w-",
                                 "Driver Duties*", "WorkBlock_DriverDuties"));
            e.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "WorkBlock_Notes"));
            e.AddField(new Field("IsCrewTravelTime", "IsCrewTravelTime", FT.Bool(), "IsCrewTravelTime*", "WorkBlock_IsCrewTravelTime"));
            e.AddField(new Field("IsActive", "IsActive", FT.Bool(), "Is Active?*", "WorkBlock_IsActive"));
            
            // All six WorkBlock views start with the four time and node fields. Driver-duty views
            // may add IsCrewTravelTime and vehicle-duty views IsActive; the two list views drop
            // Notes. The Trips and duty fields appear in no view.
            visibleElementsList = new List<string> { "StartTime", "EndTime", "StartNode", "EndNode", "Notes", "IsActive"};
            e.AddView("default", visibleElementsList);

            var visibleElementsViewNameDriver = new List<string>
                                                    {
                                                        "StartTime", "EndTime", "StartNode", "EndNode", "Notes", "IsCrewTravelTime"
                                                    };
            e.AddView("viewNameDriverDuties", visibleElementsViewNameDriver);

            var visibleElementsViewNameDriverWithTrips = new List<string>
                                                             {
                                                                 "StartTime", "EndTime", "StartNode", "EndNode", "Notes"
                                                             };
            e.AddView("viewNameDriverDutiesWithTrips", visibleElementsViewNameDriverWithTrips);

            var visibleElementsViewNameVehicleWithTrips = new List<string>
                                                              {
                                                                  "StartTime", "EndTime", "StartNode", "EndNode", "Notes", "IsActive"
                                                              };
            // This list matches the default view field for field.
            e.AddView("viewNameVehicleDutiesWithTrips", visibleElementsViewNameVehicleWithTrips);

            var visibleElementsList1 = new List<string> { "StartTime", "EndTime", "StartNode", "EndNode"};
            var visibleElementsList2 = new List<string> { "StartTime", "EndTime", "StartNode", "EndNode", "IsCrewTravelTime" };
            e.AddView("viewNameForVehicleDutiesList", visibleElementsList1);
            e.AddView("viewNameForDriverDutiesList", visibleElementsList2);

            _workBlockType = e;

            #endregion

            AddElementType(_workBlockType);

            #region TripType

            e = _tripType;

            // IsEmpty and Orientation also exist on Path and LinePath. Nothing in this file keeps
            // the Trip values in line with those.
            e.AddField(new Field("IsEmpty", "IsEmpty", FT.Bool(), "Empty*", "Trip_IsEmpty"));
            e.AddField(new Field("Orientation", "Orientation", FT.Enum("Orientation"), "Orientation*",
                                 "Trip_Orientation"));
            // Line is an element reference with no "c" flag and "n+", while Path carries "n-".
            // Path reads the referenced path's Description.
            e.AddField(new Field("Line", "Line.Name", FT.Element(_lineType), "n+", "Line*", "Trip_Line"));
            e.AddField(new Field("Path", "Path.Description", FT.Element(_pathType), "n-", "Path*", "Trip_Path"));
            e.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "Trip_Notes"));
            // Passing times are an ordered "c+" list under their trip, and each PassingTime points
            // back through its Trip field.
            e.AddField(new Field("PassingTimes", "PassingTimes", FT.List(_passingTimeType, "c+"), "Passing Times*",
                                 "Trip_PassingTimeList"));
            // The allowed, denied and feasible vehicle types all point with "c-" at Network's
            // vehicle types. Only the feasible set also carries "p-".
            e.AddField(new Field("AllowedVehicleTypes", "AllowedVehicleTypes",
                                 FT.Collection(_vehicleTypeType, "c-"), "Allowed Vehicle Types*",
                                 "Trip_AllowedVehicleTypes"));
            e.AddField(new Field("DeniedVehicleTypes", "DeniedVehicleTypes",
                                 FT.Collection(_vehicleTypeType, "c-"), "Denied Vehicle Types*",
                                 "Trip_DeniedVehicleTypes"));
            e.AddField(new Field("FeasibleVehicleTypes", "FeasibleVehicleTypes",
                                 FT.Collection(_vehicleTypeType, "c-"), "p-", "Feasible Vehicle Types*",
                                 "Trip_FeasibleVehicleTypes"));
            // Start and end times and the duty names are plain string fields flagged "s-p-". They
            // are not the element collections that WorkBlock uses for duties.
            e.AddField(new Field("StartTime", "StartTime", FT.String(10), "s-p-", "Start Time*", "Trip_StartTime"));
            e.AddField(new Field("EndTime", "EndTime", FT.String(10), "s-p-", "End Time*", "Trip_EndTime"));
            e.AddField(new Field("DriverDuties", "DriverDuties", FT.String(), "s-p-", "Driver Duties*",
                                 "Trip_DriverDuties"));
            e.AddField(new Field("VehicleDuties", "VehicleDuties", FT.String(), "s-p-", "Vehicle Duties*",
                                 "Trip_VehicleDuties"));
            e.AddField(new Field("IsGenerated", "IsGenerated", FT.Bool(), "Generated by Algorithm*", "Trip_IsGenerated"));
            e.AddField(new Field("WorkBlocks", "WorkBlocks", FT.Collection(_workBlockType, "c-"), "p-w-",
                                 "Work Blocks*", "Trip_WorkBlocks"));

            visibleElementsList = new List<string> { "IsEmpty", "Orientation", "Notes" };
            e.AddView("default", visibleElementsList);

            // The list view shows nine fields, including the four "s-p-" string fields. The
            // default view shows only IsEmpty, Orientation and Notes.
            var visibleElementsListForList = new List<string>
                                                 {
                                                     "Line", "Path", "IsEmpty", "Orientation", "StartTime", "EndTime",
                                                     "IsGenerated", "VehicleDuties", "DriverDuties"
                                                 };
            e.AddView("viewNameForList", visibleElementsListForList);

            visibleElementsViewName = new List<string> { "StartTime", "EndTime", "Line", "IsEmpty", "Orientation"
                                                                 , "Notes"};
            e.AddView("viewNameForPathsUsedBy", visibleElementsViewName);

            // A view holding only Orientation, alongside a filter view over Line, Path, IsEmpty,
            // Orientation and Notes.
            var visibleElementsViewNameForOrientation = new List<string> { "Orientation" };
            e.AddView("viewNameForOrientation", visibleElementsViewNameForOrientation);

            visibleElementsViewName = new List<string> { "Line", "Path", "IsEmpty", "Orientation", "Notes" };
            e.AddView("viewNamesForFilter", visibleElementsViewName);

            _tripType = e;

            #endregion

            AddElementType(_tripType);

            #region PassingTimeType

            e = _passingTimeType;

            // Time is an IntTime even though its key is PassingTime_Hour. Node points at a Network
            // node with "n-".
            e.AddField(new Field("Time", "Time", FT.IntTime(), "n+", "Time*", "PassingTime_Hour"));
            e.AddField(new Field("Trip", "Trip.Name", FT.Element(_tripType), "Trip*", "PassingTime_Trip"));
            e.AddField(new Field("Node", "Node.Name", FT.Element(_nodeType), "n-", "Node Name*", "PassingTime_NodeName"));
            e.AddField(new Field("IsUsed", "IsUsed", FT.Bool(), "Used*", "PassingTime_IsUsed"));
            // The first argument is the constant, so this field is found as "IsReliefPonint". The
            // node-level flag is the separate Node.IsReliefPoint field.
            e.AddField(new Field(PassingTimeIsReliefPoint, "IsReliefPoint", FT.Bool(), "Relief Point*", "PassingTime_IsReliefPoint"));
            
            visibleElementsList = new List<string> { "Time", "Node", "IsUsed", PassingTimeIsReliefPoint };
            e.AddView("default", visibleElementsList);

            // The break view shows just time and node. The nodes-used-by view swaps Node for the
            // owning Trip, since it is shown from a node's side.
            var visibleElementsViewNameListBrokenWorkBlock = new List<string>
                                                                 {
                                                                     "Time", "Node"
                                                                 };
            e.AddView("viewNameForListBreakWorkBlock", visibleElementsViewNameListBrokenWorkBlock);

            visibleElementsViewName = new List<string>
                                          {
                                              "Time", "IsUsed", PassingTimeIsReliefPoint, "Trip"
                                          };
            e.AddView("viewNameForNodesUsedBy", visibleElementsViewName);

            _passingTimeType = e;

            #endregion

            AddElementType(_passingTimeType);

            #region VehicleTypeType

            e = _vehicleTypeType;

            // Autonomy and Cost are nullable ints with "n+", so a vehicle type may leave either
            // unset.
            e.AddField(new Field("Name", "Name", FT.String(40), "Name*", "VehicleType_Name"));
            e.AddField(new Field("Autonomy", "Autonomy", FT.IntNullable(), "n+", "Autonomy*", "VehicleType_Autonomy"));
            e.AddField(new Field("Cost", "Cost", FT.IntNullable(), "n+", "Cost*", "VehicleType_Cost"));

            visibleElementsList = new List<string> { "Name", "Autonomy", "Cost" };
            e.AddView("default", visibleElementsList);

            _vehicleTypeType = e;

            #endregion

            AddElementType(_vehicleTypeType);

            #region LineType

            e = _lineType;

            e.AddField(new Field("Name", "Name", FT.String(40), "Name*", "Line_Name"));
            e.AddField(new Field("Color", "Color", FT.SolidColorBrush(), "Color*", "Line_Color"));
            e.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "Line_Notes"));
            // A line holds an ordered "c+" list of LinePaths. Each LinePath points at a Path with
            // "c-" and adds its own Orientation.
            e.AddField(new Field("LinePaths", "LinePaths", FT.List(_linePathType, "c+"), "Line Paths*", "Line_LinePaths"));

            visibleElementsList = new List<string> { "Name", "Color", "Notes" };
            e.AddView("default", visibleElementsList);

            // Three views narrow in steps: the default adds Notes to the list view, and the simple
            // view keeps only Name.
            var visibleElementsViewNameForList = new List<string> { "Name", "Color" };
            e.AddView("viewNameForList", visibleElementsViewNameForList);

            var visibleElementsViewNameSimple = new List<string> { "Name" };
            e.AddView("viewNameForListSimple", visibleElementsViewNameSimple);

            _lineType = e;

            #endregion

            AddElementType(_lineType);

            #region LinePathType

            e = _linePathType;

            e.AddField(new Field("Path", "Path.Description", FT.Element(_pathType, "c-"), "n-", "Path Name*", "LinePath_PathName"));
            e.AddField(new Field("Orientation", "Orientation", FT.Enum("Orientation"), "Orientation*", "LinePath_Orientation"));
            
            visibleElementsList = new List<string> { "Path", "Orientation" };
            e.AddView("default", visibleElementsList);

            _linePathType = e;

            #endregion

            AddElementType(_linePathType);

            #region PathType

            e = _pathType;

            // Description carries "w-". The start and end nodes carry "s-w-", and both totals
            // carry "s-p-w-"; all four flags sit next to each other in the default view.
            e.AddField(new Field("Description", "Description", FT.String(), "w-", "Description*", "Path_Description"));
            e.AddField(new Field("IsEmpty", "IsEmpty", FT.Bool(), "Is Empty*", "Path_IsEmpty"));
            e.AddField(new Field("StartNode", "StartNode.Name", FT.Element(_nodeType, "c-"), "s-w-", "Start Node*", "Path_StartNode"));
            e.AddField(new Field("EndNode", "EndNode.Name", FT.Element(_nodeType, "c-"), "s-w-", "End Node*", "Path_EndNode"));
            // The path's stops are an ordered "c+" list of PathNodes. Each one names a node and
            // holds a Duration and a nullable Distance.
            e.AddField(new Field("PathNodes", "PathNodes", FT.List(_pathNodeType, "c+"), "Path Nodes*", "Path_PathNodes"));
            e.AddField(new Field("TotalDuration", "TotalDuration", FT.IntTime(), "s-p-w-", "Total Duration*", "Path_TotalDuration"));
            e.AddField(new Field("TotalDistance", "TotalDistance", FT.IntNullable(), "s-p-w-", "Total Distance*", "Path_TotalDistance"));

            visibleElementsList = new List<string> { "Description", "IsEmpty", "StartNode", "EndNode", "TotalDuration", "TotalDistance" };
            e.AddView("default", visibleElementsList);

            _pathType = e;

            #endregion

            AddElementType(_pathType);

            #region PathNodeType

            e = _pathNodeType;

            e.AddField(new Field("Node", "Node.Name", FT.Element(_nodeType, "c-"), "n-", "Node Name*", "PathNode_NodeName"));
            e.AddField(new Field("Duration", "Duration", FT.IntTime(), "n+", "Duration*", "PathNode_Duration"));
            e.AddField(new Field("Distance", "Distance", FT.IntNullable(), "n+", "Distance*", "PathNode_Distance"));

            visibleElementsList = new List<string> { "Node", "Duration", "Distance" };
            e.AddView("default", visibleElementsList);

            var visibleElementsViewNodeOnly = new List<string> { "Node" };
            // A view with only the node reference, for places that list a path's stops by name.
            e.AddView("viewNodesOnly", visibleElementsViewNodeOnly);

            _pathNodeType = e;

            #endregion

            AddElementType(_pathNodeType);

            #region NodeType

            e = _nodeType;

            e.AddField(new Field("Name", "Name", FT.String(40), "Name*", "Node_Name"));
            // The bounds match degree ranges for coordinates. A latitude of 95 or a longitude of
            // -181 falls outside them, and both may stay null under "n+".
            e.AddField(new Field("Latitude", "Latitude", FT.DecimalNullable(-90, 90), "n+", "Latitude*", "Node_Latitude"));
            e.AddField(new Field("Longitude", "Longitude", FT.DecimalNullable(-180, 180), "n+", "Longitude*", "Node_Longitude"));
            e.AddField(new Field("ShortName", "ShortName", FT.String(10), "Short Name*", "Node_ShortName"));
            e.AddField(new Field("IsDepot", "IsDepot", FT.Bool(), "Is Depot?*", "Node_IsDepot"));
            e.AddField(new Field("IsReliefPoint", "IsReliefPoint", FT.Bool(), "Is Relief Point?*", "Node_IsReliefPoint"));
            e.AddField(new Field("MaxStopTime", "MaxStopTime", FT.IntTime(), "n+", "Max Stop Time*", "Node_MaxStopTime"));
            // The field name is NodeCapacity, but the second argument is VehiclesCapacity; the
            // default view lists it by the first. It is distinct from Capacities, which is a list
            // of NodeCapacity elements added with no "c" flag.
            e.AddField(new Field("NodeCapacity", "VehiclesCapacity", FT.IntNullable(), "n+", "VehiclesCapacity*", "Node_VehiclesCapacity"));
            e.AddField(new Field("Capacities", "VehicleCapacities", FT.List(_nodeCapacityType),
                                 "VehicleCapacities*", "Node_VehicleCapacities"));
            // Information points and crew travel times are "c+" lists owned by the node. Each crew
            // travel time names another node and a duration.
            e.AddField(new Field("InformationPoints", "InformationPoints", FT.List(_informationPointType, "c+"),
                                 "InformationPoints*", "Node_InformationPoints"));
            e.AddField(new Field("CrewTravelTimes", "CrewTravelTimes", FT.List(_crewTravelTimeType, "c+"),
                                 "Crew Travel Times*", "Node_CrewTravelTimes"));

            // The default view covers the scalar fields only; the three lists held by a node
            // appear in no view.
            visibleElementsList = new List<string>
                                      {
                                          "Name", "ShortName", "Latitude", "Longitude", "MaxStopTime",
                                          "NodeCapacity", "IsDepot", "IsReliefPoint"
                                      };
            e.AddView("default", visibleElementsList);

            visibleElementsViewName = new List<string> { "Name" };
            e.AddView("viewNamesNodeName", visibleElementsViewName);

            _nodeType = e;

            #endregion

            AddElementType(_nodeType);

            #region NodeCapacityType

            e = _nodeCapacityType;

            // A capacity pairs an int Value with a VehicleType reference. Here the second argument
            // is the plain name, not a dotted path.
            e.AddField(new Field("Value", "Value", FT.Int(), "Value*", "NodeCapacity_Value"));
            e.AddField(new Field("VehicleType", "VehicleType", FT.Element(_vehicleTypeType), "VehicleType*", "NodeCapacity_VehicleType"));

            visibleElementsList = new List<string> { "Value", "VehicleType" };
            e.AddView("default", visibleElementsList);

            _nodeCapacityType = e;

            #endregion

            AddElementType(_nodeCapacityType);

            #region CrewTravelTimeType

            e = _crewTravelTimeType;

            // Node points at a Network node with "c-" and "n-", and Duration is an IntTime that
            // may be null under "n+".
            e.AddField(new Field("Node", "Node.Name", FT.Element(_nodeType, "c-"), "n-", "Node*", "CrewTravelTimes_Node"));
            e.AddField(new Field("Duration", "Duration", FT.IntTime(), "n+", "Duration*", "CrewTravelTimes_Duration"));

            visibleElementsList = new List<string> { "Node", "Duration" };
            e.AddView("default", visibleElementsList);

            _crewTravelTimeType = e;

            #endregion

            AddElementType(_crewTravelTimeType);

            #region InformationPointType

            e = _informationPointType;

            // The point keeps an IntTime Time alongside separate int Hour and Min fields. Both
            // views show only Time and Description, so they list the same two fields.
            e.AddField(new Field("Description", "Description", FT.String(500, true), "Description*", "InformationPoint_Description"));
            e.AddField(new Field("Time", "Time", FT.IntTime(), "Time*", "InformationPoint_Time"));
            e.AddField(new Field("Hour", "Hour", FT.Int(), "Hour*", "InformationPoint_Hour"));
            e.AddField(new Field("Min", "Min", FT.Int(), "Min*", "InformationPoint_Min"));

            visibleElementsList = new List<string> { "Time", "Description" };
            e.AddView("default", visibleElementsList);

            var visibleElementsViewNameList = new List<string>
                                                  {
                                                      "Time", "Description"
                                                  };

            e.AddView("viewNameForList", visibleElementsViewNameList);

            _informationPointType = e;

            #endregion

            AddElementType(_informationPointType);
    
            #region ParameterType

            e = _parameterType;

            e.AddField(new Field("Name", "Name", FT.String(50), "Name*", "Parameter_Name"));
            e.AddField(new Field("Title", "Title", FT.String(200), "Title*", "Parameter_Title"));
            e.AddField(new Field("Description", "Description", FT.String(500, true), "Description*", "Parameter_Description"));
            // UseType, Scope and Group rely on the enums registered through Enums at the top of
            // the constructor.
            e.AddField(new Field("UseType", "UseType", FT.Enum("ParameterUseType"), "Type*", "Parameter_UseType"));
            e.AddField(new Field("Dimension", "Dimension", FT.IntNullable(), "n+", "Dimension*", "Parameter_Dimension"));
            // The dimension may come from another parameter of this same type. This self-reference
            // is possible because _parameterType already exists when the field is added.
            e.AddField(new Field("DimensionParameter", "DimensionParameter.Name", FT.Element(_parameterType, "c-"), "n+", "Dimension Parameter*", "Parameter_DimensionParameter"));
            e.AddField(new Field("DimensionParameterDelta", "DimensionParameterDelta", FT.IntNullable(), "n+", "Dimension Parameter Delta*", "Parameter_DimensionParameterDelta"));
            // Min, Max and DefaultValue are independent nullable doubles. Nothing in this file
            // requires Min to be at most Max or the default to lie between them.
            e.AddField(new Field("Min", "Min", FT.DoubleNullable(), "n+", "Min*", "Parameter_Min"));
            e.AddField(new Field("Max", "Max", FT.DoubleNullable(), "n+", "Max*", "Parameter_Max"));
            e.AddField(new Field("DefaultValue", "DefaultValue", FT.DoubleNullable(), "n+", "Default Value*", "Parameter_DefaultValue"));
            e.AddField(new Field("Procedure", "Procedure", FT.String(500), "Procedure*", "Parameter_Procedure"));
            e.AddField(new Field("Scope", "Scope", FT.Enum("ParameterScope"), "Scope*", "Parameter_Scope"));
            e.AddField(new Field("IsTime", "IsTime", FT.Bool(), "Is Time*", "Parameter_IsTime"));
            e.AddField(new Field("Message", "Message", FT.String(500), "Message*", "Parameter_Message"));
            e.AddField(new Field("IsBaseParameter", "IsBaseParameter", FT.Bool(), "Is Base Parameter?*", "Parameter_IsBaseParameter"));
            e.AddField(new Field("Group", "Group", FT.Enum("ParameterGroup"), "Group*", "Parameter_Group"));
            e.AddField(new Field("Notes", "Notes", FT.String(500, true), "Notes*", "Parameter_Notes"));

            // Parameter gets five views: the default, a list view that adds dimension and bounds,
            // a name-and-title view, and two one-field views for Message and Group.
            visibleElementsList = new List<string>
                                      {
                                          "Scope", "Name", "Title", "Description", "UseType", "Notes"
                                      };
            e.AddView("default", visibleElementsList);

            visibleElementsViewNameList = new List<string>
                                              {
                                                  "Scope", "Name", "Title", "UseType", "Dimension", "Min", "Max"
                                              };
            e.AddView("viewNameForList", visibleElementsViewNameList);

            visibleElementsViewName = new List<string>
                                          {
                                              "Name", "Title"
                                          };
            e.AddView("viewNamesProcedureParameters", visibleElementsViewName);

            var visibleElementsViewNameMessages = new List<string>
                                                      {
                                                          "Message"
                                                      };

            e.AddView("viewNamesMessages", visibleElementsViewNameMessages);

            var visibleElementsViewNameGroup = new List<string>
                                              {
                                                  "Group"
                                              };
            e.AddView("viewNamesGroup", visibleElementsViewNameGroup);

            _parameterType = e;

            #endregion

            AddElementType(_parameterType);

            #region ParameterValueType

            e = _parameterValueType;

            // The Index field is passed VectorIndex as its second argument, while views list it as
            // "Index". Parameter is a reference with no flags to a definition under Config.
            e.AddField(new Field("Value", "Value", FT.DoubleNullable(), "n+", "Value*", "ParameterValue_Value"));
            e.AddField(new Field("Index", "VectorIndex", FT.IntNullable(), "n+", "Vector Index*", "ParameterValue_Index"));
            e.AddField(new Field("Parameter", "Parameter", FT.Element(_parameterType), "Parameter*", "ParameterValue_Parameter"));

            visibleElementsList = new List<string> { "Value", "Index" };
            e.AddView("default", visibleElementsList);

            // The list view shows the same two fields as the default; the Parameter reference is
            // in neither.
            visibleElementsViewNameForList = new List<string> { "Value", "Index" };
            e.AddView("viewNameForList", visibleElementsViewNameForList);

            _parameterValueType = e;

            #endregion

            AddElementType(_parameterValueType);

            #region LevelHeightType

            e = _levelHeightType;

            // Unlike the other types, LevelHeight and TripLineStyle get no AddView call at all.
            e.AddField(new Field("LevelId", "LevelId", FT.Int(), "LevelId*", "LevelHeight_LevelId"));
            e.AddField(new Field("Value", "Value", FT.Double(), "Value*", "LevelHeight_Value"));

            _levelHeightType = e;

            #endregion

            AddElementType(_levelHeightType);

            #region TripLineStyleType

            e = _tripLineStyleType;

            e.AddField(new Field("TripId", "TripId", FT.Int(), "TripId*", "TripLineStyle_TripId"));
            e.AddField(new Field("Value", "Value", FT.Bool(), "Value*", "TripLineStyle_Value"));

            _tripLineStyleType = e;

            #endregion

            AddElementType(_tripLineStyleType);
        }

        #region Element Types get

        /// <summary>
        /// Each getter returns the type as left by the constructor; none of them changes it.
        /// </summary>
        public ElementType CrewTravelTimeType
        {
            get { return _crewTravelTimeType; }
        }

        public ElementType DriverDutyType
        {
            get { return _driverDutyType; }
        }

        public ElementType DriverDutyRunType
        {
            get { return _driverDutyRunType; }
        }

        public ElementType ParameterValueType
        {
            get { return _parameterValueType; }
        }

        public ElementType DriverDutyTypeType
        {
            get { return _driverDutyTypeType; }
        }

        public ElementType GLDocumentType
        {
            get { return _glDocumentType; }
        }

        public ElementType GraphicType
        {
            get { return _graphicType; }
        }

        public ElementType InformationPointType
        {
            get { return _informationPointType; }
        }

        public ElementType TripLineStyleType
        {
            get { return _tripLineStyleType; }
        }

        public ElementType LevelHeightType
        {
            get { return _levelHeightType; }
        }

        public ElementType LinePathType
        {
            get { return _linePathType; }
        }

        public ElementType LineType
        {
            get { return _lineType; }
        }

        public ElementType NetworkType
        {
            get { return _networkType; }
        }

        public ElementType NodeType
        {
            get { return _nodeType; }
        }

        public ElementType NodeCapacityType
        {
            get { return _nodeCapacityType; }
        }

        public ElementType ParameterType
        {
            get { return _parameterType; }
        }

        public ElementType PassingTimeType
        {
            get { return _passingTimeType; }
        }

        public ElementType PathNodeType
        {
            get { return _pathNodeType; }
        }

        public ElementType PathType
        {
            get { return _pathType; }
        }

        public ElementType ScheduleType
        {
            get { return _scheduleType; }
        }

        public ElementType ConfigType
        {
            get { return _configType; }
        }

        public ElementType TripType
        {
            get { return _tripType; }
        }

        public ElementType VehicleDutyType
        {
            get { return _vehicleDutyType; }
        }

        public ElementType VehicleTypeType
        {
            get { return _vehicleTypeType; }
        }

        public ElementType WorkBlockType
        {
            get { return _workBlockType; }
        }

        #endregion

        #region Aux Methods

        /// <summary>
        /// The enum is reached through FT's static calls, so its registry lives beyond this object.
        /// The EnumsContains check keeps a second GlModel100 from adding the same name twice. Each
        /// AddItem gives a name, a numeric value, a label and a key, so a stored 2 maps to
        /// InTheEnd.
        /// </summary>
        private static void AssignmentOfCrewTravelTimes()
        {
            if (!FT.EnumsContains(DriverDutyTypeAssignmentOfCrewTravelTimes))
            {
                var e = new FTEnum(DriverDutyTypeAssignmentOfCrewTravelTimes);

                e.AddItem("DoNotSet", 0, "DoNotSet*", "AssignmentOfCrewTravelTimes_DoNotSet");
                e.AddItem("InTheBeginning", 1, "InTheBeginning*", "AssignmentOfCrewTravelTimes_InTheBeginning");
                e.AddItem("InTheEnd", 2, "InTheEnd*", "AssignmentOfCrewTravelTimes_InTheEnd");
                e.AddItem("StartEndValid", 3, "StartEndValid*", "AssignmentOfCrewTravelTimes_StartEndValid");

                FT.AddEnum(e);
            }
        }
        /// <summary>
        /// Values run from 0 to 7. A stored 0 means LunchAndDinner, while having no meal to
        /// validate is 4, None; values 5 to 7 are the in-break variants of the first four meal
        /// cases.
        /// </summary>
        private static void MealsToValidate()
        {
            if (!FT.EnumsContains(DriverDutyTypeMealsToValidate))
            {
                var e = new FTEnum(DriverDutyTypeMealsToValidate);

                e.AddItem("LunchAndDinner", 0, "LunchAndDinner*", "MealsToValidate_LunchAndDinner");
                e.AddItem("Lunch", 1, "Lunch*", "MealsToValidate_Lunch");
                e.AddItem("Dinner", 2, "Dinner*", "MealsToValidate_Dinner");
                e.AddItem("LunchOrDinner", 3, "LunchOrDinner*", "MealsToValidate_LunchOrDinner");
                e.AddItem("None", 4, "None*", "MealsToValidate_None");
                e.AddItem("LunchInBreak", 5, "LunchInBreak*", "MealsToValidate_LunchInBreak");
                e.AddItem("DinnerInBreak", 6, "DinnerInBreak*", "MealsToValidate_DinnerInBreak");
                e.AddItem("LunchOrDinnerInBreak", 7, "LunchOrDinnerInBreak*", "MealsToValidate_LunchOrDinnerInBreak");

                FT.AddEnum(e);
            }
        }
        /// <summary>
        /// Values run from 0 to 4. A stored 0 means StartAndEnd and 1 means NotNecessary, so the
        /// default int value asks for a depot at both ends.
        /// </summary>
        private static void Depots()
        {
            if (!FT.EnumsContains(DriverDutyTypeDepots))
            {
                var e = new FTEnum(DriverDutyTypeDepots);

                e.AddItem("StartAndEnd", 0, "StartAndEnd*", "Depots_StartAndEnd");
                e.AddItem("NotNecessary", 1, "NotNecessary*", "Depots_NotNecessary");
                e.AddItem("Start", 2, "Start*", "Depots_Start");
                e.AddItem("End", 3, "End*", "Depots_End");
                e.AddItem("StartOrEnd", 4, "StartOrEnd*", "Depots_StartOrEnd");

                FT.AddEnum(e);
            }
        }

        #endregion
    }
}
