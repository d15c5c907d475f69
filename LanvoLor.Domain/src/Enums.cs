/*
 * Registers five named enumerations with the FT registry, one per static method, and each method
 * first checks the name so that a second call adds nothing. Each method builds an FTEnum, adds its
 * items, then passes it to FT.AddEnum. Every item gets a name, a numeric value and two further
 * strings. The methods share no state except FT, so they can run in any order.
 */
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
namespace LanvoLor.Domain
{
    public class Enums
    {
        public static void Orientation()
        {
            if (!FT.EnumsContains("Orientation"))
            {
                FTEnum enumType = new FTEnum("Orientation");
                // Orientation numbers its items from 0, with Indeterminate as the zero item, and
                // ParameterGroup does the same with Undefined.
                enumType.AddItem("Indeterminate", 0, "Indeterminate*", "Orientation_Indeterminate");
                enumType.AddItem("Go", 1, "Go*", "Orientation_Go");
                enumType.AddItem("Return", 2, "Return*", "Orientation_Return");
                enumType.AddItem("Round", 3, "Round*", "Orientation_Round");
                FT.AddEnum(enumType);
            }
        }

        public static void ParameterUseType()
        {
            if (!FT.EnumsContains("ParameterUseType"))
            {
                FTEnum enumType = new FTEnum("ParameterUseType");
                // ParameterUseType and ParameterScope start at 1 and have no item with value 0.
                enumType.AddItem("Value", 1, "Value*", "ParameterUseType_Value");
                enumType.AddItem("Calculation", 2, "Calculation*", "ParameterUseType_Calculation");
                enumType.AddItem("Validation", 3, "Validation*", "ParameterUseType_Validation");
                enumType.AddItem("VectorSize", 4, "Vector Size*", "ParameterUseType_VectorSize");
                enumType.AddItem("Enumerator", 5, "Enumerator*", "ParameterUseType_Enumerator");
                FT.AddEnum(enumType);
            }
        }

        public static void ParameterScope()
        {
            if (!FT.EnumsContains("ParameterScope"))
            {
                FTEnum enumType = new FTEnum("ParameterScope");
                enumType.AddItem("Duty", 1, "Duty*", "ParameterScope_Duty");
                enumType.AddItem("DutyType", 2, "Duty Type*", "ParameterScope_DutyType");
                enumType.AddItem("Global", 3, "Global*", "ParameterScope_Global");
                enumType.AddItem("VehicleDuty", 4, "Vehicle Duty*", "ParameterScope_VehicleDuty");
                enumType.AddItem("VehicleType", 5, "Vehicle Type*", "ParameterScope_VehicleType");
                FT.AddEnum(enumType);
            }
        }

        public static void ParameterGroup()
        {
            if (!FT.EnumsContains("ParameterGroup"))
            {
                FTEnum enumType = new FTEnum("ParameterGroup");
                enumType.AddItem("Undefined", 0, "Undefined*", "ParameterGroup_Undefined");
                enumType.AddItem("Driver", 1, "Driver*", "ParameterGroup_Driver");
                enumType.AddItem("Vehicle", 2, "Vehicle*", "ParameterGroup_Vehicle");
                FT.AddEnum(enumType);
            }
        }

        public static void VehicleDutyDepots()
        {
            // The registry name here is "Depots", not the method name, so lookups must use that
            // string, which is the value of NamesDefinitions.EnumVehicleDutyDepots.
            if (!FT.EnumsContains("Depots"))
            {
                FTEnum enumType = new FTEnum("Depots");
                // The third argument can differ from the item name, as "Start and End*" does for
                // StartEnd. The fourth argument, in every method here, joins the method name and
                // the item name with an underscore.
                enumType.AddItem("StartEnd", 0, "Start and End*", "VehicleDutyDepots_StartEnd");
                enumType.AddItem("Ignore", 1, "Ignore*", "VehicleDutyDepots_Ignore");
                FT.AddEnum(enumType);
            }
        }
    }
}
