/*
 * Builds a fixed schema of element types for a domain model on the Dradetro field-value base: a
 * document with graphic settings, a network, a schedule of trips and duties, and a configuration
 * of parameters. The constructor calls the Enums setup methods first. It then creates every
 * ElementType instance. Only after that does it give each type its fields and named views and
 * register it with AddElementType. Creating all instances before any AddField call is what lets a
 * field point at a type defined further down, or at its own type. Each finished type is kept in a
 * readonly field and exposed through a getter, so the schema cannot change after construction.
 */
using System;
using System.Collections.Generic;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using FT = Dradetro.FieldValues.Base.FT;

namespace LanvoLor.Domain {
	/// <summary>
	/// Holds the 26 element types built here; each one has a private readonly field, a getter, a
	/// creation line in the first block and exactly one AddElementType call. Adding a type means
	/// making all four of those edits.
	/// </summary>
	public class GlModel: DomainModel {

		/// <summary>
		/// Runs in three phases, and their order matters. First the enum setup calls. Then every
		/// ElementType is created. Then each type is filled with fields and views and registered.
		/// Moving a type's creation below a block that refers to it would leave that block working
		/// with the field's unassigned value.
		/// </summary>
		public GlModel() : base("world", "1.0.2") {
			// These calls run before any field is built, so they come ahead of every FT.Enum call
			// in this constructor. Those calls name "Orientation", "ParameterUseType",
			// "ParameterScope", "ParameterGroup" and "Depots".
			Enums.Orientation();
			Enums.ParameterUseType();
			Enums.ParameterScope();
			Enums.ParameterGroup();
			Enums.VehicleDutyDepots();
			// Each ElementType gets an id plus singular and plural name strings. GlDocument alone
			// passes literal words rather than "elementTypeName_" keys, and it is the only type
			// flagged IsHomeType.
			this._glDocumentType = new ElementType("GlDocument", "GISTLight Document", "GISTLight Documents") { IsHomeType = true };
			this._graphicType = new ElementType("Graphic", "elementTypeName_Graphic", "elementTypeName_Graphics");
			this._networkType = new ElementType("Network", "elementTypeName_Network", "elementTypeName_Networks");
			this._scheduleType = new ElementType("Schedule", "elementTypeName_Schedule", "elementTypeName_Schedules");
			this._tripType = new ElementType("Trip", "elementTypeName_Trip", "elementTypeName_Trips");
			this._passingTimeType = new ElementType("PassingTime", "elementTypeName_PassingTime", "elementTypeName_PassingTime");
			this._vehicleTypeType = new ElementType("VehicleType", "elementTypeName_VehicleType", "elementTypeName_VehicleTypes");
			this._lineType = new ElementType("Line", "elementTypeName_Line", "elementTypeName_Lines");
			this._linePathType = new ElementType("LinePath", "elementTypeName_LinePath", "elementTypeName_LinePaths");
			this._pathType = new ElementType("Path", "elementTypeName_Path", "elementTypeName_Paths");
			this._pathNodeType = new ElementType("PathNode", "elementTypeName_PathNode", "elementTypeName_PathNodes");
			this._crewTravelTimeType = new ElementType("CrewTravelTime", "elementTypeName_CrewTravelTime", "elementTypeName_CrewTravelTimes");
			this._nodeType = new ElementType("Node", "elementTypeName_Node", "elementTypeName_Nodes");
			this._nodeCapacityType = new ElementType("NodeCapacity", "elementTypeName_NodeCapacity", "elementTypeName_NodesCapacities");
			this._informationPointType = new ElementType("InformationPoint", "elementTypeName_InformationPoint", "elementTypeName_InformationPoints");
			this._workBlockType = new ElementType("WorkBlock", "elementTypeName_WorkBlock", "elementTypeName_WorkBlocks");
			this._vehicleDutyType = new ElementType("VehicleDuty", "elementTypeName_VehicleDuty", "elementTypeName_VehicleDuties");
			this._driverDutyType = new ElementType("DriverDuty", "elementTypeName_DriverDuty", "elementTypeName_DriverDuties");
			this._driverDutyRunType = new ElementType("DriverDutyRun", "elementTypeName_DriverDutyRun", "elementTypeName_DriverDutyRuns");
			this._driverDutyTypeType = new ElementType("DriverDutyType", "elementTypeName_DriverDutyType", "elementTypeName_DriverDutyTypes");
			this._parameterValueType = new ElementType("ParameterValue", "elementTypeName_ParameterValue", "elementTypeName_ParametersValues");
			this._parameterType = new ElementType("Parameter", "elementTypeName_Parameter", "elementTypeName_Parameters");
			this._parameterEnumeratorType = new ElementType("ParameterEnumerator", "elementTypeName_ParameterEnumerator", "elementTypeName_ParameterEnumerators");

			// LevelHeight and TripLineStyle are created here with the others, although their
			// fields come last. Graphic's three height lists refer to LevelHeight long before its
			// block runs.
			this._levelHeightType = new ElementType("LevelHeight", "elementTypeName_LevelHeight", "elementTypeName_LevelHeights");
			this._tripLineStyleType = new ElementType("TripLineStyle", "elementTypeName_TripLineStyle", "elementTypeName_TripsLineStyle");

			// Config is created last, yet GlDocument refers to it below. This only works because
			// every instance already exists before the first AddField.
			this._configType = new ElementType("Config", "elementTypeName_Config", "elementTypeName_Configs");

			// Every block below follows the same sequence. It loads a type into et, adds its
			// fields and optional views, stores et back into the readonly field and then registers
			// it. The store-back assignment is legal only because this is the constructor.
			ElementType et;
			//GLDocument
			et = this._glDocumentType;
			// Repeats the flag already set in the object initializer, so the home type keeps
			// IsHomeType true whichever line runs last.
			et.IsHomeType = true;
			// This four-argument Field overload takes name, type, label and key. The document's
			// four fields pass an empty label and reach Graphic, Network, Schedule and Config,
			// which form the top of the schema.
			et.AddField(new Field("GlDocumentGraphic", FT.Element(this._graphicType, "c+"), String.Empty, "elementTypeName_Graphic"));
			et.AddField(new Field("GlDocumentNetwork", FT.Element(this._networkType, "c+"), String.Empty, "elementTypeName_Network"));
			et.AddField(new Field("GlDocumentSchedule", FT.Element(this._scheduleType, "c+"), String.Empty, "elementTypeName_Schedule"));
			et.AddField(new Field("GlDocumentConfig", FT.Element(this._configType, "c+"), String.Empty, "elementTypeName_Config"));
			this._glDocumentType = et;
			// Types are registered one by one as soon as their own fields are in place. Graphic is
			// registered before LevelHeight, Line and VehicleDuty, which its fields point at.
			this.AddElementType(this._glDocumentType);
			//Graphic
			et = this._graphicType;
			// Graphic uses the five-argument overload: field name, a second string, type, label
			// and key. In every Graphic field except FilteredVehicleDuties the second string
			// equals the name.
			et.AddField(new Field("IsTripsLineStyleNormal", "IsTripsLineStyleNormal", FT.Bool(), "IsTripsLineStyleNormal*", "Graphic_IsTripsLineStyleNormal"));
			et.AddField(new Field("IsTripsControlExpanded", "IsTripsControlExpanded", FT.Bool(), "Is Trips Control Expanded*", "Graphic_IsTripsControlExpanded"));
			// The bounds 0 and Double.MaxValue are handed to FT.Double. The same pair is used for
			// the vehicle duty and driver duty control heights.
			et.AddField(new Field("TripsControlHeight", "TripsControlHeight", FT.Double(0, Double.MaxValue), "Trips Control Height*", "Graphic_TripsControlHeight"));
			// Three parallel lists of LevelHeight elements follow, one each for the trips, vehicle
			// duties and driver duties panels. All of them use the "c+" flag.
			et.AddField(new Field("TripsNodeHeights", "TripsNodeHeights", FT.List(this._levelHeightType, "c+"), "Trips Nodes Heights*", "Graphic_TripsNodesHeights"));
			et.AddField(new Field("IsVehicleDutyControlExpanded", "IsVehicleDutyControlExpanded", FT.Bool(), "Is Vehicles Duties Control Expanded*", "Graphic_IsVehicleDutyControlExpanded"));
			et.AddField(new Field("VehicleDutyControlHeight", "VehicleDutyControlHeight", FT.Double(0, Double.MaxValue), "Vehicles Duties Control Height*", "Graphic_VehicleDutyControlHeight"));
			et.AddField(new Field("VehicleDutiesLevelsHeights", "VehicleDutiesLevelsHeights", FT.List(this._levelHeightType, "c+"), "Vehicles Duties Nodes Heights*", "Graphic_VehicleDutyNodesHeights"));
			et.AddField(new Field("IsVehicleDutyWorkBlockEdgesVisible", "IsVehicleDutyWorkBlockEdgesVisible", FT.Bool(), "IsVehicleDutyWorkBlockEdgesVisible*", "Graphic_VehicleDutyWorkBlockEdgesVisible"));
			et.AddField(new Field("IsDriverDutyControlExpanded", "IsDriverDutyControlExpanded", FT.Bool(), "Is Drivers Duties Control Expanded*", "Graphic_IsDriverDutyControlExpanded"));
			et.AddField(new Field("DriverDutyControlHeight", "DriverDutyControlHeight", FT.Double(0, Double.MaxValue), "Drivers Duties Control Height*", "Graphic_DriverDutyControlHeight"));
			et.AddField(new Field("DriverDutiesLevelsHeights", "DriverDutiesLevelsHeights", FT.List(this._levelHeightType, "c+"), "Drivers Duties Nodes Heights*", "Graphic_DriverDutyNodesHeights"));
			et.AddField(new Field("IsDriverDutyWorkBlockEdgesVisible", "IsDriverDutyWorkBlockEdgesVisible", FT.Bool(), "IsDriverDutyWorkBlockEdgesVisible*", "Graphic_DriverDutyWorkBlockEdgesVisible"));
			// The filter lists point at Line and VehicleDuty with "c-". Network and Schedule hold
			// those same types with "c+", so the same elements are reached through two differently
			// flagged fields.
			et.AddField(new Field("FilteredLines", "FilteredLines", FT.List(this._lineType, "c-"), "Filtered Lines*", "Graphic_FilteredLines"));
			// The field name is "FilteredVehicleDuties" but the second string is "VehicleDuties".
			// Views in this file always name fields by the first string, so only a rename of the
			// first string would have to be carried into view lists.
			et.AddField(new Field("FilteredVehicleDuties", "VehicleDuties", FT.List(this._vehicleDutyType, "c-"), "Filtered Vehicle Duties*", "Graphic_FilteredVehicleDuties"));
			// Nullable integer with bounds 0 and 120 passed to FT.IntNullable. The other
			// IntNullable fields in this file pass no bounds, except NodeCapacity.
			et.AddField(new Field("NumberHours", "NumberHours", FT.IntNullable(0, 120), "Number of Hours*", "Graphic_NumberHours"));
			this._graphicType = et;
			this.AddElementType(this._graphicType);
			//Network
			et = this._networkType;
			// Network uses FT.Collection for its four member kinds, while Schedule below uses
			// FT.List. Changing one kind into the other changes the field type that FT produces.
			et.AddField(new Field("VehicleTypes", FT.Collection(this._vehicleTypeType, "c+"), String.Empty, "elementTypeName_VehicleTypes"));
			et.AddField(new Field("Lines", FT.Collection(this._lineType, "c+"), String.Empty, "elementTypeName_Lines"));
			et.AddField(new Field("Paths", FT.Collection(this._pathType, "c+"), String.Empty, "elementTypeName_Paths"));
			et.AddField(new Field("Nodes", FT.Collection(this._nodeType, "c+"), String.Empty, "elementTypeName_Nodes"));

			this._networkType = et;
			this.AddElementType(this._networkType);
			//Schedule
			et = this._scheduleType;
			// The schedule's six lists all carry "c+". Trips, work blocks and duties are reached
			// again from other types through "c-" fields.
			et.AddField(new Field("Trips", FT.List(this._tripType, "c+"), String.Empty, "elementTypeName_Trips"));
			et.AddField(new Field("WorkBlocks", FT.List(this._workBlockType, "c+"), String.Empty, "elementTypeName_WorkBlocks"));
			et.AddField(new Field("VehicleDuties", FT.List(this._vehicleDutyType, "c+"), String.Empty, "elementTypeName_VehicleDuties"));
			et.AddField(new Field("DriverDuties", FT.List(this._driverDutyType, "c+"), String.Empty, "elementTypeName_DriverDuties"));
			et.AddField(new Field("DriverDutyTypes", FT.List(this._driverDutyTypeType, "c+"), String.Empty, "elementTypeName_DriverDutyTypes"));
			// This is the only Schedule field given a non-empty label. It holds ParameterValue
			// elements, the same type that VehicleDuty, DriverDuty, DriverDutyType and VehicleType
			// also list.
			et.AddField(new Field("ParametersValues", FT.List(this._parameterValueType, "c+"), "Global Parameters*", "elementTypeName_ParametersValues"));
			this._scheduleType = et;
			this.AddElementType(this._scheduleType);
			//Config
			et = this._configType;
			// Config has a single list of Parameter definitions. The ParameterValue lists
			// elsewhere point back at these through their Parameter field.
			et.AddField(new Field("Parameters", FT.List(this._parameterType, "c+"), String.Empty, "elementTypeName_Parameters"));
			this._configType = et;
			this.AddElementType(this._configType);
			//VehicleDuty
			et = this._vehicleDutyType;
			// The duty name passes 40 to FT.String, the same value used by vehicle type, line and
			// node names.
			et.AddField(new Field("Name", "Name", FT.String(40), "Name*", "VehicleDuty_Name"));
			et.AddField(new Field("Color", "Color", FT.SolidColorBrush(), "Color*", "VehicleDuty_Color"));
			et.AddField(new Field("Depots", "Depots", FT.Enum("Depots"), "Depots*", "VehicleDuty_Depots"));
			// The six-argument overload puts a flag string ("n+" here) between the type and the
			// label. FT.String(500, true) is the form used for every Notes field in this file.
			et.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "VehicleDuty_Notes"));
			// A VehicleDuty points at its work blocks through a "c-" list.
			// WorkBlock.VehicleDuties, defined later, points the other way with the extra "p-w-"
			// flags.
			et.AddField(new Field("WorkBlocks", "WorkBlocks", FT.List(this._workBlockType, "c-"), "Work Blocks*", "VehicleDuty_WorkBlocks"));
			et.AddField(new Field("ParametersValues", "ParametersValues", FT.List(this._parameterValueType, "c+"), "Parameters Values*", "VehicleDuty_ParametersValues"));
			// Views are registered under a name with a list of field names taken from the first
			// Field argument. Here "default" and "viewNameForList" carry the same four fields.
			et.AddView("default", new List<String>() { "Name", "Color", "Depots", "Notes"});
			et.AddView("viewNameForList", new List<String>() { "Name", "Color", "Depots", "Notes" });

			this._vehicleDutyType = et;
			this.AddElementType(this._vehicleDutyType);
			//DriverDuty
			et = this._driverDutyType;
			et.AddField(new Field("Name", "Name", FT.String(40), "Name*", "DriverDuty_Name"));
			et.AddField(new Field("Color", "Color", FT.SolidColorBrush(), "Color*", "DriverDuty_Color"));
			// Refers to a DriverDutyType element with "c-"; its second string is the dotted
			// "DriverDutyType.Name". Other element references in this file use the same dotted
			// form, such as "Line.Name" and "StartNode.Name".
			et.AddField(new Field("DriverDutyType", "DriverDutyType.Name", FT.Element(this._driverDutyTypeType, "c-"), "n+", "Driver Duty Type*", "DriverDuty_DriverDutyType"));
			et.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "DriverDuty_Notes"));
			// Unlike VehicleDuty, which uses FT.List, DriverDuty holds its work blocks through
			// FT.Collection. The Runs field below holds DriverDutyRun elements, each of which
			// again lists work blocks.
			et.AddField(new Field("WorkBlocks", "WorkBlocks", FT.Collection(this._workBlockType, "c-"), "Work Blocks*", "DriverDuty_WorkBlocks"));
			// Runs is the only "c+" reference to DriverDutyRun in this file. The run type itself
			// carries an Int number and its own "c-" collection of work blocks.
			et.AddField(new Field("Runs", "Runs", FT.Collection(this._driverDutyRunType, "c+"), "Runs*", "DriverDuty_Runs"));
			et.AddField(new Field("ParametersValues", "ParametersValues", FT.List(this._parameterValueType, "c+"), "Parameters Values*", "DriverDuty_ParametersValues"));
			et.AddView("default", new List<String>() { "Name", "Color", "DriverDutyType", "Notes" });
			et.AddView("viewNameForList", new List<String>() { "Name", "Color", "DriverDutyType"});
			this._driverDutyType = et;
			this.AddElementType(this._driverDutyType);

			//DriverDutyRun
			et = this._driverDutyRunType;
			et.AddField(new Field("Number", "Number", FT.Int(), "Number*", "DriverDutyRun_Number"));
			et.AddField(new Field("WorkBlocks", "WorkBlocks", FT.Collection(this._workBlockType, "c-"), "Work Blocks*", "DriverDutyRun_WorkBlocks"));
			et.AddView("default", new List<String>() { "Number" });
			this._driverDutyRunType = et;
			this.AddElementType(this._driverDutyRunType);
			//DriverDutyType
			et = this._driverDutyTypeType;
			// Duty type names pass 100 to FT.String, whereas duty names pass 40. The type also
			// keeps its own ParameterValue list.
			et.AddField(new Field("Name", "Name", FT.String(100), "Name*", "DriverDutyType_Name"));
			et.AddField(new Field("ParametersValues", "ParametersValues", FT.List(this._parameterValueType, "c+"), "Parameters Values*", "DriverDutyType_ParametersValues"));
			et.AddView("default", new List<String>() { "Name" });
			this._driverDutyTypeType = et;
			this.AddElementType(this._driverDutyTypeType);
			//WorkBlock
			et = this._workBlockType;
			// Work block start and end use FT.IntTime. Trip's StartTime and EndTime below are
			// 10-character strings instead, so the two types do not share a time field type.
			et.AddField(new Field("StartTime", "StartTime", FT.IntTime(), "Start Time*", "WorkBlock_StartTime"));
			et.AddField(new Field("EndTime", "EndTime", FT.IntTime(), "End Time*", "WorkBlock_EndTime"));
			// The start and end nodes point at Node with "c-" and the "n+" flag. Their second
			// strings follow the dotted "StartNode.Name" form.
			et.AddField(new Field("StartNode", "StartNode.Name", FT.Element(this._nodeType, "c-"), "n+", "Start Node*", "WorkBlock_StartNode"));
			et.AddField(new Field("EndNode", "EndNode.Name", FT.Element(this._nodeType, "c-"), "n+", "End Node*", "WorkBlock_EndNode"));
			et.AddField(new Field("Trips", "Trips", FT.Collection(this._tripType, "c-"), "Trips*", "WorkBlock_Trips"));
			// These two back-references to duties, and Trip.WorkBlocks, are the only fields
			// flagged "p-w-". Each pairs with a forward "c-" field on VehicleDuty, DriverDuty or
			// WorkBlock.
			et.AddField(new Field("VehicleDuties", "VehicleDuties", FT.Collection(this._vehicleDutyType, "c-"), "p-w-", "Vehicle Duties*", "WorkBlock_VehicleDuties"));
			et.AddField(new Field("DriverDuties", "DriverDuties", FT.Collection(this._driverDutyType, "c-"), "p-w-", "Driver Duties*", "WorkBlock_DriverDuties"));
			et.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "WorkBlock_Notes"));
			et.AddField(new Field("IsCrewTravelTime", "IsCrewTravelTime", FT.Bool(), "IsCrewTravelTime*", "WorkBlock_IsCrewTravelTime"));
			et.AddField(new Field("IsActive", "IsActive", FT.Bool(), "Is Active?*", "WorkBlock_IsActive"));
			// Six views share the same four leading fields. They differ only in whether Notes,
			// IsActive or IsCrewTravelTime follows.
			et.AddView("default", new List<String>() { "StartTime", "EndTime", "StartNode", "EndNode", "Notes", "IsActive" });
			et.AddView("viewNameDriverDuties", new List<String>() { "StartTime", "EndTime", "StartNode", "EndNode", "Notes", "IsCrewTravelTime" });
			et.AddView("viewNameDriverDutiesWithTrips", new List<String>() { "StartTime", "EndTime", "StartNode", "EndNode", "Notes" });
			et.AddView("viewNameVehicleDutiesWithTrips", new List<String>() { "StartTime", "EndTime", "StartNode", "EndNode", "Notes", "IsActive" });
			et.AddView("viewNameForVehicleDutiesList", new List<String>() { "StartTime", "EndTime", "StartNode", "EndNode"});
			et.AddView("viewNameForDriverDutiesList", new List<String>() { "StartTime", "EndTime", "StartNode", "EndNode", "IsCrewTravelTime" });
			this._workBlockType = et;
			this.AddElementType(this._workBlockType);
			//Trip
			et = this._tripType;
			// Trip combines editable data, such as empty flag, orientation, line, path and notes,
			// with several fields flagged "s-p-" or "p-". Those flagged fields are not in the
			// "default" view.
			et.AddField(new Field("IsEmpty", "IsEmpty", FT.Bool(), "Empty*", "Trip_IsEmpty"));
			et.AddField(new Field("Orientation", "Orientation", FT.Enum("Orientation"), "Orientation*", "Trip_Orientation"));
			// FT.Element is called here without a flag string, unlike most element references. The
			// flag passed to Field differs too: "n+" for Line and "n-" for Path.
			et.AddField(new Field("Line", "Line.Name", FT.Element(this._lineType), "n+", "Line*", "Trip_Line"));
			et.AddField(new Field("Path", "Path.Description", FT.Element(this._pathType), "n-", "Path*", "Trip_Path"));
			et.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "Trip_Notes"));
			// Holds PassingTime elements with "c+". Each PassingTime points back through its Trip
			// field, so the two types refer to each other.
			et.AddField(new Field("PassingTimes", "PassingTimes", FT.List(this._passingTimeType, "c+"), "Passing Times*", "Trip_PassingTimeList"));
			// Three collections of VehicleType, all "c-". Only FeasibleVehicleTypes also carries
			// "p-", and it is not in any Trip view.
			et.AddField(new Field("AllowedVehicleTypes", "AllowedVehicleTypes", FT.Collection(this._vehicleTypeType, "c-"), "Allowed Vehicle Types*", "Trip_AllowedVehicleTypes"));
			et.AddField(new Field("DeniedVehicleTypes", "DeniedVehicleTypes", FT.Collection(this._vehicleTypeType, "c-"), "Denied Vehicle Types*", "Trip_DeniedVehicleTypes"));
			et.AddField(new Field("FeasibleVehicleTypes", "FeasibleVehicleTypes", FT.Collection(this._vehicleTypeType, "c-"), "p-", "Feasible Vehicle Types*", "Trip_FeasibleVehicleTypes"));
			// Start and end times are 10-character strings flagged "s-p-". They appear in the list
			// and paths-used-by views but not in "default".
			et.AddField(new Field("StartTime", "StartTime", FT.String(10), "s-p-", "Start Time*", "Trip_StartTime"));
			et.AddField(new Field("EndTime", "EndTime", FT.String(10), "s-p-", "End Time*", "Trip_EndTime"));
			// Duty names on a trip are plain unbounded strings flagged "s-p-", not element
			// references. The "viewNameForList" view shows them next to StartTime and EndTime.
			et.AddField(new Field("DriverDuties", "DriverDuties", FT.String(), "s-p-", "Driver Duties*", "Trip_DriverDuties"));
			et.AddField(new Field("VehicleDuties", "VehicleDuties", FT.String(), "s-p-", "Vehicle Duties*", "Trip_VehicleDuties"));
			et.AddField(new Field("IsGenerated", "IsGenerated", FT.Bool(), "Generated by Algorithm*", "Trip_IsGenerated"));
			et.AddField(new Field("WorkBlocks", "WorkBlocks", FT.Collection(this._workBlockType, "c-"), "p-w-", "Work Blocks*", "Trip_WorkBlocks"));

			// Five views are defined. "viewNameForOrientation" carries a single field, and
			// "viewNamesForFilter" is the only view besides the list view that shows Line and Path
			// together.
			et.AddView("default", new List<String>() { "IsEmpty", "Orientation", "Notes" });
			et.AddView("viewNameForList", new List<String>() { "Line", "Path", "IsEmpty", "Orientation", "StartTime", "EndTime", "IsGenerated", "VehicleDuties", "DriverDuties" });
			et.AddView("viewNameForPathsUsedBy", new List<String>() { "StartTime", "EndTime", "Line", "IsEmpty", "Orientation", "Notes" });
			et.AddView("viewNameForOrientation", new List<String>() { "Orientation" });
			et.AddView("viewNamesForFilter", new List<String>() { "Line", "Path", "IsEmpty", "Orientation", "Notes" });
			this._tripType = et;
			this.AddElementType(this._tripType);
			//PassingTime
			et = this._passingTimeType;
			// The time uses FT.IntTime with "n+". Its key, "PassingTime_Hour", does not follow the
			// field name.
			et.AddField(new Field("Time", "Time", FT.IntTime(), "n+", "Time*", "PassingTime_Hour"));
			et.AddField(new Field("Trip", "Trip.Name", FT.Element(this._tripType), "Trip*", "PassingTime_Trip"));
			// The node reference passes "n-", as the Path, LinePath, PathNode and CrewTravelTime
			// node references do.
			et.AddField(new Field("Node", "Node.Name", FT.Element(this._nodeType), "n-", "Node Name*", "PassingTime_NodeName"));
			et.AddField(new Field("IsUsed", "IsUsed", FT.Bool(), "Used*", "PassingTime_IsUsed"));
			et.AddField(new Field("IsReliefPoint", "IsReliefPoint", FT.Bool(), "Relief Point*", "PassingTime_IsReliefPoint"));
			// Three views are defined. "viewNameForNodesUsedBy" is the one that exposes the owning
			// Trip.
			et.AddView("default", new List<String>() { "Time", "Node", "IsUsed", "IsReliefPoint" });
			et.AddView("viewNameForListBreakWorkBlock", new List<String>() { "Time", "Node" });
			et.AddView("viewNameForNodesUsedBy", new List<String>() { "Time", "IsUsed", "IsReliefPoint", "Trip" });

			this._passingTimeType = et;
			this.AddElementType(this._passingTimeType);
			//VehicleType
			et = this._vehicleTypeType;
			// Apart from the name and parameter list, every VehicleType field is a nullable number
			// flagged "n+". No bounds are passed to them.
			et.AddField(new Field("Name", "Name", FT.String(40), "Name*", "VehicleType_Name"));
			et.AddField(new Field("Autonomy", "Autonomy", FT.IntNullable(), "n+", "Autonomy*", "VehicleType_Autonomy"));
			et.AddField(new Field("Cost", "Cost", FT.IntNullable(), "n+", "Cost*", "VehicleType_Cost"));
			et.AddField(new Field("AverageSpeed", "AverageSpeed", FT.IntNullable(), "n+", "AverageSpeed*", "VehicleType_AverageSpeed"));
			et.AddField(new Field("EnergySource", "EnergySource", FT.IntNullable(), "n+", "EnergySource*", "VehicleType_EnergySource"));
			et.AddField(new Field("Consumption", "Consumption", FT.DoubleNullable(), "n+", "Consumption*", "VehicleType_Consumption"));
			et.AddField(new Field("Emissions", "Emissions", FT.IntNullable(), "n+", "Emissions*", "VehicleType_Emissions"));
			et.AddField(new Field("ParametersValues", "ParametersValues", FT.List(this._parameterValueType, "c+"), "Parameters Values*", "VehicleType_ParametersValues"));
			// The view lists Autonomy last, although it is the first numeric field added.
			// EnergySource is left out of the view.
			et.AddView("default", new List<String>() { "Name", "Cost", "AverageSpeed", "Consumption", "Emissions", "Autonomy"});
			this._vehicleTypeType = et;
			this.AddElementType(this._vehicleTypeType);
			//Line
			et = this._lineType;
			et.AddField(new Field("Name", "Name", FT.String(40), "Name*", "Line_Name"));
			et.AddField(new Field("Color", "Color", FT.SolidColorBrush(), "Color*", "Line_Color"));
			et.AddField(new Field("Notes", "Notes", FT.String(500, true), "n+", "Notes*", "Line_Notes"));
			// A Line holds LinePath elements with "c+". Each LinePath pairs a "c-" Path reference
			// with an Orientation enum.
			et.AddField(new Field("LinePaths", "LinePaths", FT.List(this._linePathType, "c+"), "Line Paths*", "Line_LinePaths"));
			et.AddView("default", new List<String>() { "Name", "Color", "Notes" });
			et.AddView("viewNameForList", new List<String>() { "Name", "Color" });
			et.AddView("viewNameForListSimple", new List<String>() { "Name" });
			this._lineType = et;
			this.AddElementType(this._lineType);
			//LinePath
			et = this._linePathType;
			et.AddField(new Field("Path", "Path.Description", FT.Element(this._pathType, "c-"), "n-", "Path Name*", "LinePath_PathName"));
			et.AddField(new Field("Orientation", "Orientation", FT.Enum("Orientation"), "Orientation*", "LinePath_Orientation"));
			et.AddView("default", new List<String>() { "Path", "Orientation" });
			this._linePathType = et;
			this.AddElementType(this._linePathType);
			//Path
			et = this._pathType;
			// The description is an unbounded string flagged "w-". Trip and LinePath show paths
			// through the dotted "Path.Description".
			et.AddField(new Field("Description", "Description", FT.String(), "w-", "Description*", "Path_Description"));
			et.AddField(new Field("IsEmpty", "IsEmpty", FT.Bool(), "Is Empty*", "Path_IsEmpty"));
			// The start and end node references are flagged "s-w-". The total duration and
			// distance below add "p-" as well.
			et.AddField(new Field("StartNode", "StartNode.Name", FT.Element(this._nodeType, "c-"), "s-w-", "Start Node*", "Path_StartNode"));
			et.AddField(new Field("EndNode", "EndNode.Name", FT.Element(this._nodeType, "c-"), "s-w-", "End Node*", "Path_EndNode"));
			// The ordered PathNode list is held with "c+". Each PathNode carries its own node,
			// IntTime duration and nullable distance.
			et.AddField(new Field("PathNodes", "PathNodes", FT.List(this._pathNodeType, "c+"), "Path Nodes*", "Path_PathNodes"));
			et.AddField(new Field("TotalDuration", "TotalDuration", FT.IntTime(), "s-p-w-", "Total Duration*", "Path_TotalDuration"));
			et.AddField(new Field("TotalDistance", "TotalDistance", FT.IntNullable(), "s-p-w-", "Total Distance*", "Path_TotalDistance"));
			et.AddView("default", new List<String>() { "Description", "IsEmpty", "StartNode", "EndNode", "TotalDuration", "TotalDistance" });

			this._pathType = et;
			this.AddElementType(this._pathType);
			//PathNode
			et = this._pathNodeType;
			et.AddField(new Field("Node", "Node.Name", FT.Element(this._nodeType, "c-"), "n-", "Node Name*", "PathNode_NodeName"));
			et.AddField(new Field("Duration", "Duration", FT.IntTime(), "n+", "Duration*", "PathNode_Duration"));
			et.AddField(new Field("Distance", "Distance", FT.IntNullable(), "n+", "Distance*", "PathNode_Distance"));
			et.AddView("default", new List<String>() { "Node", "Duration", "Distance" });
			// The "viewNodesOnly" view narrows a path node down to its Node field.
			et.AddView("viewNodesOnly", new List<String>() { "Node" });
			this._pathNodeType = et;
			this.AddElementType(this._pathNodeType);
			//Node
			et = this._nodeType;
			et.AddField(new Field("Name", "Name", FT.String(40), "Name*", "Node_Name"));
			// The nullable decimal bounds are -90 to 90 for latitude and -180 to 180 for
			// longitude.
			et.AddField(new Field("Latitude", "Latitude", FT.DecimalNullable(-90, 90), "n+", "Latitude*", "Node_Latitude"));
			et.AddField(new Field("Longitude", "Longitude", FT.DecimalNullable(-180, 180), "n+", "Longitude*", "Node_Longitude"));
			et.AddField(new Field("ShortName", "ShortName", FT.String(10), "Short Name*", "Node_ShortName"));
			et.AddField(new Field("IsDepot", "IsDepot", FT.Bool(), "Is Depot?*", "Node_IsDepot"));
			et.AddField(new Field("IsReliefPoint", "IsReliefPoint", FT.Bool(), "Is Relief Point?*", "Node_IsReliefPoint"));
			et.AddField(new Field("MaxStopTime", "MaxStopTime", FT.IntTime(), "n+", "Max Stop Time*", "Node_MaxStopTime"));
			// The field name "NodeCapacity" differs from its second string "VehiclesCapacity", and
			// the default view uses the name. The bounds passed are -1 and 999999999.
			et.AddField(new Field("NodeCapacity", "VehiclesCapacity", FT.IntNullable(-1, 999999999), "n+", "VehiclesCapacity*", "Node_VehiclesCapacity"));
			// FT.List is called here without a flag string, unlike the other Node lists. The field
			// name "Capacities" differs from its second string "VehicleCapacities".
			et.AddField(new Field("Capacities", "VehicleCapacities", FT.List(this._nodeCapacityType), "VehicleCapacities*", "Node_VehicleCapacities"));
			et.AddField(new Field("InformationPoints", "InformationPoints", FT.List(this._informationPointType, "c+"), "InformationPoints*", "Node_InformationPoints"));
			// Each CrewTravelTime holds a "c-" reference to a Node plus an IntTime duration. The
			// node field's label reads "Start Node*".
			et.AddField(new Field("CrewTravelTimes", "CrewTravelTimes", FT.List(this._crewTravelTimeType, "c+"), "Crew Travel Times*", "Node_CrewTravelTimes"));
			et.AddView("default", new List<String>() { "Name", "ShortName", "Latitude", "Longitude", "MaxStopTime", "NodeCapacity", "IsDepot", "IsReliefPoint" });
			et.AddView("viewNamesNodeName", new List<String>() { "Name" });

			this._nodeType = et;
			this.AddElementType(this._nodeType);
			//NodeCapacity
			et = this._nodeCapacityType;
			// NodeCapacity pairs an Int value with a VehicleType element. Its second string is the
			// plain "VehicleType", not a dotted ".Name" path.
			et.AddField(new Field("Value", "Value", FT.Int(), "Value*", "NodeCapacity_Value"));
			et.AddField(new Field("VehicleType", "VehicleType", FT.Element(this._vehicleTypeType), "VehicleType*", "NodeCapacity_VehicleType"));
			et.AddView("default", new List<String>() { "Value", "VehicleType" });
			this._nodeCapacityType = et;
			this.AddElementType(this._nodeCapacityType);
			//CrewTravelTime
			et = this._crewTravelTimeType;
			et.AddField(new Field("Node", "Node.Name", FT.Element(this._nodeType, "c-"), "n-", "Start Node*", "CrewTravelTimes_Node"));
			et.AddField(new Field("Duration", "Duration", FT.IntTime(), "n+", "Duration*", "CrewTravelTimes_Duration"));
			et.AddView("default", new List<String>() { "Node", "Duration" });
			this._crewTravelTimeType = et;
			this.AddElementType(this._crewTravelTimeType);
			//InformationPoint
			et = this._informationPointType;
			// InformationPoint stores an IntTime value alongside separate Int Hour and Min fields.
			// Neither view shows Hour or Min.
			et.AddField(new Field("Description", "Description", FT.String(500, true), "Description*", "InformationPoint_Description"));
			et.AddField(new Field("Time", "Time", FT.IntTime(), "Time*", "InformationPoint_Time"));
			et.AddField(new Field("Hour", "Hour", FT.Int(), "Hour*", "InformationPoint_Hour"));
			et.AddField(new Field("Min", "Min", FT.Int(), "Min*", "InformationPoint_Min"));
			et.AddView("default", new List<String>() { "Time", "Description" });
			et.AddView("viewNameForList", new List<String>() { "Time", "Description" });
			this._informationPointType = et;
			this.AddElementType(this._informationPointType);
			//Parameter
			et = this._parameterType;
			// Parameter is the largest type here, with 19 fields. Its string fields pass several
			// lengths: 50, 200, 500 and 2000.
			et.AddField(new Field("Name", "Name", FT.String(50), "Name*", "Parameter_Name"));
			et.AddField(new Field("Title", "Title", FT.String(200), "Title*", "Parameter_Title"));
			et.AddField(new Field("Description", "Description", FT.String(500, true), "Description*", "Parameter_Description"));
			et.AddField(new Field("UseType", "UseType", FT.Enum("ParameterUseType"), "Type*", "Parameter_UseType"));
			et.AddField(new Field("Dimension", "Dimension", FT.IntNullable(), "n+", "Dimension*", "Parameter_Dimension"));
			// Points at the Parameter type itself, with "c-". This works only because
			// _parameterType already exists when this block runs.
			et.AddField(new Field("DimensionParameter", "DimensionParameter.Name", FT.Element(this._parameterType, "c-"), "n+", "Dimension Parameter*", "Parameter_DimensionParameter"));
			et.AddField(new Field("DimensionParameterDelta", "DimensionParameterDelta", FT.IntNullable(), "n+", "Dimension Parameter Delta*", "Parameter_DimensionParameterDelta"));
			// Min, Max and DefaultValue are independent nullable doubles flagged "n+". Nothing in
			// this schema ties them to one another.
			et.AddField(new Field("Min", "Min", FT.DoubleNullable(), "n+", "Min*", "Parameter_Min"));
			et.AddField(new Field("Max", "Max", FT.DoubleNullable(), "n+", "Max*", "Parameter_Max"));
			et.AddField(new Field("DefaultValue", "DefaultValue", FT.DoubleNullable(), "n+", "Default Value*", "Parameter_DefaultValue"));
			et.AddField(new Field("Procedure", "Procedure", FT.String(2000), "Procedure*", "Parameter_Procedure"));
			et.AddField(new Field("Scope", "Scope", FT.Enum("ParameterScope"), "Scope*", "Parameter_Scope"));
			et.AddField(new Field("IsTime", "IsTime", FT.Bool(), "Is Time*", "Parameter_IsTime"));
			et.AddField(new Field("Message", "Message", FT.String(500), "Message*", "Parameter_Message"));
			et.AddField(new Field("IsBaseParameter", "IsBaseParameter", FT.Bool(), "Is Base Parameter?*", "Parameter_IsBaseParameter"));
			et.AddField(new Field("Group", "Group", FT.Enum("ParameterGroup"), "Group*", "Parameter_Group"));
			// Each parameter holds its ParameterEnumerator list with "c+". An enumerator carries a
			// name, a nullable value and an IsDefaultValue flag marked "s-".
			et.AddField(new Field("Enumerators", "Enumerators", FT.List(this._parameterEnumeratorType, "c+"), "Enumerators*", "Parameter_Enumerators"));
			et.AddField(new Field("Notes", "Notes", FT.String(500, true), "Notes*", "Parameter_Notes"));
			et.AddField(new Field("IsHidden", "IsHidden", FT.Bool(), "Is Hidden*", "Parameter_IsHidden"));
			// Five views are defined. "viewNamesMessages" and "viewNamesGroup" each expose a
			// single field.
			et.AddView("default", new List<String>() { "Scope", "Name", "Title", "Description", "UseType", "Notes" });
			et.AddView("viewNameForList", new List<String>() { "Scope", "Title", "Name", "UseType", "Dimension", "Min", "Max" });
			et.AddView("viewNamesProcedureParameters", new List<String>() { "Title", "Name" });
			et.AddView("viewNamesMessages", new List<String>() { "Message" });
			et.AddView("viewNamesGroup", new List<String>() { "Group" });
			this._parameterType = et;
			this.AddElementType(this._parameterType);
			//ParameterEnumerator
			et = this._parameterEnumeratorType;
			et.AddField(new Field("Name", "Name", FT.String(100), "Name*", "ParameterEnumerator_Name"));
			et.AddField(new Field("Value", "Value", FT.IntNullable(), "Value*", "ParameterEnumerator_Value"));
			// IsDefaultValue is the only ParameterEnumerator field with a flag string ("s-"), and
			// it is not in the view.
			et.AddField(new Field("IsDefaultValue", "IsDefaultValue", FT.Bool(), "s-", "IsDefaultValue*", "ParameterEnumerator_IsDefaultValue"));
			et.AddView("default", new List<String>() { "Name", "Value" });
			this._parameterEnumeratorType = et;
			this.AddElementType(this._parameterEnumeratorType);
			//ParameterValue
			et = this._parameterValueType;
			// A ParameterValue holds a nullable value, a nullable index and a procedure string,
			// all flagged "n+". It also holds a Parameter reference with no flag argument.
			et.AddField(new Field("Value", "Value", FT.DoubleNullable(), "n+", "Value*", "ParameterValue_Value"));
			// The field name "Index" differs from its second string "VectorIndex". Both views use
			// "Index".
			et.AddField(new Field("Index", "VectorIndex", FT.IntNullable(), "n+", "Vector Index*", "ParameterValue_Index"));
			et.AddField(new Field("Procedure", "Procedure", FT.String(), "n+", "Procedure*", "ParameterValue_Procedure"));
			et.AddField(new Field("Parameter", "Parameter", FT.Element(this._parameterType), "Parameter*", "ParameterValue_Parameter"));
			et.AddView("default", new List<String>() { "Value", "Index" });
			et.AddView("viewNameForList", new List<String>() { "Value", "Index" });
			this._parameterValueType = et;
			this.AddElementType(this._parameterValueType);
			//LevelHeight
			et = this._levelHeightType;
			// LevelHeight pairs an Int level id with a Double value. It gets no views and is used
			// only by Graphic's three height lists.
			et.AddField(new Field("LevelId", "LevelId", FT.Int(), "LevelId*", "LevelHeight_LevelId"));
			et.AddField(new Field("Value", "Value", FT.Double(), "Value*", "LevelHeight_Value"));
			this._levelHeightType = et;
			this.AddElementType(this._levelHeightType);
			// TripsLineStyle
			et = this._tripLineStyleType;
			// TripLineStyle pairs an Int trip id with a Bool value and gets no views. Its block is
			// the last one to register a type.
			et.AddField(new Field("TripId", "TripId", FT.Int(), "TripId*", "TripLineStyle_TripId"));
			et.AddField(new Field("Value", "Value", FT.Bool(), "Value*", "TripLineStyle_Value"));
			this._tripLineStyleType = et;
			this.AddElementType(this._tripLineStyleType);

		}

		#region ElementType Properties

		/// <summary>
		/// Each getter returns the instance built in the constructor. Callers get the same
		/// registered objects, in the state left once the constructor finished.
		/// </summary>
		public ElementType CrewTravelTimeType { get { return this._crewTravelTimeType; } }
		public ElementType DriverDutyType { get { return this._driverDutyType; } }
		public ElementType DriverDutyRunType { get { return this._driverDutyRunType; } }
		public ElementType ParameterValueType { get { return this._parameterValueType; } }
		public ElementType DriverDutyTypeType { get { return this._driverDutyTypeType; } }
		public ElementType GLDocumentType { get { return this._glDocumentType; } }
		public ElementType GraphicType { get { return this._graphicType; } }
		public ElementType InformationPointType { get { return this._informationPointType; } }
		public ElementType TripLineStyleType { get { return this._tripLineStyleType; } }
		public ElementType LevelHeightType { get { return this._levelHeightType; } }
		public ElementType LinePathType { get { return this._linePathType; } }
		public ElementType LineType { get { return this._lineType; } }
		public ElementType NetworkType { get { return this._networkType; } }
		public ElementType NodeType { get { return this._nodeType; } }
		public ElementType NodeCapacityType { get { return this._nodeCapacityType; } }
		public ElementType ParameterType { get { return this._parameterType; } }
		public ElementType ParameterEnumeratorType { get { return this._parameterEnumeratorType; } }
		public ElementType PassingTimeType { get { return this._passingTimeType; } }
		public ElementType PathNodeType { get { return this._pathNodeType; } }
		public ElementType PathType { get { return this._pathType; } }
		public ElementType ScheduleType { get { return this._scheduleType; } }
		public ElementType ConfigType { get { return this._configType; } }
		public ElementType TripType { get { return this._tripType; } }
		public ElementType VehicleDutyType { get { return this._vehicleDutyType; } }
		public ElementType VehicleTypeType { get { return this._vehicleTypeType; } }
		public ElementType WorkBlockType { get { return this._workBlockType; } }

		#endregion ElementType Properties

		#region Element Types

		/// <summary>
		/// Readonly, so each of these can be assigned only inside the constructor, which is where
		/// the et store-back lines write them.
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
		private readonly ElementType _parameterEnumeratorType;
		private readonly ElementType _graphicType;
		private readonly ElementType _levelHeightType;
		private readonly ElementType _tripLineStyleType;
		private readonly ElementType _linePathType;

		#endregion Element Types
	}
}
