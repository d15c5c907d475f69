namespace LanvoLor.GUI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;

    using Dradetro.GraphicElements.Controls;

    using Mouse = System.Windows.Input.Mouse;
    using Dradetro.GraphicElements.Controls.Duties;
    using System.Windows.Controls.Primitives;
    using LanvoLor.Domain.Config;
    using Dradetro.WPF.UI.Converters;
    using LanvoLor.Domain;
    using Dradetro.WPF.UI.Controls;
    using Dradetro.FieldValues.Changes;
    using LanvoLor.BusinessLogic.Schedule;
    using LanvoLor.BusinessLogic.Generic;
    using LanvoLor.Domain.Schedule;
    using Dradetro.GraphicElements.Controls.Duties.Levels;

    /// <summary>
    /// Holds no state of its own; every member is static, and all state lives in the GlWorld,
    /// ScheduleContainer, MainWindow or undo lists passed in. Most UI helpers cast the owner Window
    /// to MainWindow, so any other Window makes that cast throw. Inside the try blocks that
    /// exception goes to GistErrors.GenericError.
    /// </summary>
    public class MainWindowClass
    {
        /// <summary>
        /// Convenience overload that always builds the three duty-type enumerator parameters as
        /// well. To leave them out, call the two-argument overload with false.
        /// </summary>
        public static void SetBaseParameters(GlWorld glWorld)
        {
            SetBaseParameters(glWorld, true);
        }

        // Parameters required by the graphical editor
        public static void SetBaseParameters(GlWorld glWorld, bool isToCreateDriverDutyTypeParameters)
        {
            // Every parameter below comes from glDocument.Config.CreateParameter and is then
            // filled in field by field. The Global-scope ones also get a ParameterValue from
            // glDocument.Schedule.CreateParameterValue, linked through its Parameter property.
            // DutyType, DriverDuty and VehicleDuty parameters get no ParameterValue in this
            // method. Each Title is looked up in Application.Current.Resources by the parameter's
            // key, so the running application must define every key. A missing key makes the
            // indexer return null, ToString then throws, and the method stops part-way with the
            // earlier parameters already created.
            GlDocument glDocument = glWorld.GlDocument;

            // Group: 1

            // Parameters

            Parameter g_FirstMealStartTime = glDocument.Config.CreateParameter();
            // Sets the pattern for the four meal-window times. Each is a Global, single-valued
            // (Dimension 1) time parameter flagged as a base parameter in Group 1. None gets a
            // DefaultValue, and its ParameterValue is created without a Value.
            g_FirstMealStartTime.Name = "G_FirstMealStartTime";
            // The resource key is the same string as Name. Description stores the plain key rather
            // than looked-up text, unlike Title.
            g_FirstMealStartTime.Title = Application.Current.Resources["G_FirstMealStartTime"].ToString();
            g_FirstMealStartTime.Description = "G_FirstMealStartTime";
            // Scope and UseType hold the enum's numeric value through an int cast. Any code that
            // compares these fields must cast the same LanvoLor.Domain enum member to match.
            g_FirstMealStartTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_FirstMealStartTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            // IsTime separates time values from plain numbers. The costs, counts and penalties
            // further down set it to false.
            g_FirstMealStartTime.IsTime = true;
            g_FirstMealStartTime.IsBaseParameter = true;
            g_FirstMealStartTime.Dimension = 1;
            g_FirstMealStartTime.Group = 1;
            // The value object comes from the Schedule, not the Config, and is tied to its
            // definition only through the Parameter property. No Value is assigned, so this
            // meal-window time stays unset until other code gives it one.
            LanvoLor.Domain.Schedule.ParameterValue pv_FirstMealStartTime = glDocument.Schedule.CreateParameterValue();
            pv_FirstMealStartTime.Parameter = g_FirstMealStartTime;

            // Same shape as the start time. The end of the first meal window is left without a
            // default or a value.
            Parameter g_FirstMealEndTime = glDocument.Config.CreateParameter();
            g_FirstMealEndTime.Name = "G_FirstMealEndTime";
            g_FirstMealEndTime.Title = Application.Current.Resources["G_FirstMealEndTime"].ToString();
            g_FirstMealEndTime.Description = "G_FirstMealEndTime";
            g_FirstMealEndTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_FirstMealEndTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_FirstMealEndTime.IsTime = true;
            g_FirstMealEndTime.IsBaseParameter = true;
            g_FirstMealEndTime.Dimension = 1;
            g_FirstMealEndTime.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_FirstMealEndTime = glDocument.Schedule.CreateParameterValue();
            pv_FirstMealEndTime.Parameter = g_FirstMealEndTime;

            // Second meal window, built exactly like the first pair: Global, Group 1, time, no
            // value assigned.
            Parameter g_SecondMealStartTime = glDocument.Config.CreateParameter();
            g_SecondMealStartTime.Name = "G_SecondMealStartTime";
            g_SecondMealStartTime.Title = Application.Current.Resources["G_SecondMealStartTime"].ToString();
            g_SecondMealStartTime.Description = "G_SecondMealStartTime";
            g_SecondMealStartTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_SecondMealStartTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_SecondMealStartTime.IsTime = true;
            g_SecondMealStartTime.IsBaseParameter = true;
            g_SecondMealStartTime.Dimension = 1;
            g_SecondMealStartTime.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_SecondMealStartTime = glDocument.Schedule.CreateParameterValue();
            pv_SecondMealStartTime.Parameter = g_SecondMealStartTime;

            // Closes the second meal window. Together with the three blocks above, these are the
            // only Global time parameters whose ParameterValue is never given a Value.
            Parameter g_SecondMealEndTime = glDocument.Config.CreateParameter();
            g_SecondMealEndTime.Name = "G_SecondMealEndTime";
            g_SecondMealEndTime.Title = Application.Current.Resources["G_SecondMealEndTime"].ToString();
            g_SecondMealEndTime.Description = "G_SecondMealEndTime";
            g_SecondMealEndTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_SecondMealEndTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_SecondMealEndTime.IsTime = true;
            g_SecondMealEndTime.IsBaseParameter = true;
            g_SecondMealEndTime.Dimension = 1;
            g_SecondMealEndTime.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_SecondMealEndTime = glDocument.Schedule.CreateParameterValue();
            pv_SecondMealEndTime.Parameter = g_SecondMealEndTime;

            Parameter s_NightShiftStartTime = glDocument.Config.CreateParameter();
            // These two names are read by the D_NightOvertimeWorkTime and D_NightNormalWorkTime
            // formulas further down. A second pair with the same names but DutyType scope is
            // created later, so each name exists once per scope, and renaming either breaks those
            // expressions.
            s_NightShiftStartTime.Name = "S_NightShiftStartTime";
            s_NightShiftStartTime.Title = Application.Current.Resources["S_NightShiftStartTime"].ToString();
            s_NightShiftStartTime.Description = "S_NightShiftStartTime";
            s_NightShiftStartTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            s_NightShiftStartTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            s_NightShiftStartTime.IsTime = true;
            s_NightShiftStartTime.IsBaseParameter = true;
            s_NightShiftStartTime.Dimension = 1;
            // DefaultValue is set to null explicitly here and on the end time. The meal times
            // never touch it.
            s_NightShiftStartTime.DefaultValue = null;
            s_NightShiftStartTime.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_NightShiftStartTime = glDocument.Schedule.CreateParameterValue();
            pv_s_NightShiftStartTime.Parameter = s_NightShiftStartTime;

            // End of the global night window. The night formulas count a work portion as night
            // work where it starts before this time or ends after the start time above.
            Parameter s_NightShiftEndTime = glDocument.Config.CreateParameter();
            s_NightShiftEndTime.Name = "S_NightShiftEndTime";
            s_NightShiftEndTime.Title = Application.Current.Resources["S_NightShiftEndTime"].ToString();
            s_NightShiftEndTime.Description = "S_NightShiftEndTime";
            s_NightShiftEndTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            s_NightShiftEndTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            s_NightShiftEndTime.IsTime = true;
            s_NightShiftEndTime.IsBaseParameter = true;
            s_NightShiftEndTime.Dimension = 1;
            s_NightShiftEndTime.Group = 1;
            s_NightShiftEndTime.DefaultValue = null;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_NightShiftEndTime = glDocument.Schedule.CreateParameterValue();
            pv_s_NightShiftEndTime.Parameter = s_NightShiftEndTime;

            // G_MaxDayOvertime is the first global whose ParameterValue is seeded. The value is
            // copied from DefaultValue, so a new document starts at 0.
            Parameter G_MaxDayOvertime = glDocument.Config.CreateParameter();
            G_MaxDayOvertime.Name = "G_MaxDayOvertime";
            G_MaxDayOvertime.Title = Application.Current.Resources["G_MaxDayOvertime"].ToString();
            G_MaxDayOvertime.Description = "G_MaxDayOvertime";
            G_MaxDayOvertime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            G_MaxDayOvertime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            G_MaxDayOvertime.IsTime = true;
            G_MaxDayOvertime.IsBaseParameter = true;
            G_MaxDayOvertime.Dimension = 1;
            G_MaxDayOvertime.Group = 1;
            G_MaxDayOvertime.DefaultValue = 0;
            LanvoLor.Domain.Schedule.ParameterValue pv_G_MaxDayOvertime = glDocument.Schedule.CreateParameterValue();
            pv_G_MaxDayOvertime.Parameter = G_MaxDayOvertime;
            // Copying DefaultValue instead of repeating the literal keeps the seeded value and the
            // definition's default equal if the default is ever edited.
            pv_G_MaxDayOvertime.Value = G_MaxDayOvertime.DefaultValue;

            // NightHour

            Parameter G_MaxNightOvertime = glDocument.Config.CreateParameter();
            G_MaxNightOvertime.Name = "G_MaxNightOvertime";
            G_MaxNightOvertime.Title = Application.Current.Resources["G_MaxNightOvertime"].ToString();
            G_MaxNightOvertime.Description = "G_MaxNightOvertime";
            G_MaxNightOvertime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            G_MaxNightOvertime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            G_MaxNightOvertime.IsTime = true;
            G_MaxNightOvertime.IsBaseParameter = true;
            G_MaxNightOvertime.Dimension = 1;
            G_MaxNightOvertime.Group = 1;
            G_MaxNightOvertime.DefaultValue = 0;
            LanvoLor.Domain.Schedule.ParameterValue pv_G_MaxNightOvertime = glDocument.Schedule.CreateParameterValue();
            pv_G_MaxNightOvertime.Parameter = G_MaxNightOvertime;
            pv_G_MaxNightOvertime.Value = G_MaxNightOvertime.DefaultValue;

            // Daily meal balances

            Parameter G_LunchCost = glDocument.Config.CreateParameter();
            G_LunchCost.Name = "G_LunchCost";
            G_LunchCost.Title = Application.Current.Resources["G_LunchCost"].ToString();
            G_LunchCost.Description = "G_LunchCost";
            G_LunchCost.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            G_LunchCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            G_LunchCost.IsTime = false;
            G_LunchCost.IsBaseParameter = true;
            G_LunchCost.Dimension = 1;
            // Null DimensionParameter and DimensionParameterDelta mark a plain scalar, not a
            // vector sized by another parameter.
            G_LunchCost.DimensionParameter = null;
            G_LunchCost.DimensionParameterDelta = null;
            G_LunchCost.DefaultValue = 0;
            G_LunchCost.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_g_LunchCost = glDocument.Schedule.CreateParameterValue();
            pv_g_LunchCost.Parameter = G_LunchCost;
            // D_MealsCost reads these by name. Under the seeded values, one qualifying lunch plus
            // one qualifying dinner adds 5 + 10 = 15 to a duty's cost.
            pv_g_LunchCost.Value = 5;

            Parameter G_DinnerCost = glDocument.Config.CreateParameter();
            G_DinnerCost.Name = "G_DinnerCost";
            G_DinnerCost.Title = Application.Current.Resources["G_DinnerCost"].ToString();
            G_DinnerCost.Description = "G_DinnerCost";
            G_DinnerCost.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            G_DinnerCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            G_DinnerCost.IsTime = false;
            G_DinnerCost.IsBaseParameter = true;
            G_DinnerCost.Dimension = 1;
            G_DinnerCost.DimensionParameter = null;
            G_DinnerCost.DimensionParameterDelta = null;
            G_DinnerCost.DefaultValue = 0;
            G_DinnerCost.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_g_DinnerCost = glDocument.Schedule.CreateParameterValue();
            pv_g_DinnerCost.Parameter = G_DinnerCost;
            pv_g_DinnerCost.Value = 10;

            // Daily fix cost
            Parameter S_DriverFixCost = glDocument.Config.CreateParameter();
            // S_DriverFixCost is the first term of D_TotalCost. With the seeded values, a duty
            // with no qualifying meals, no overtime and no night work costs exactly 1000.
            S_DriverFixCost.Name = "S_DriverFixCost";
            S_DriverFixCost.Title = Application.Current.Resources["S_DriverFixCost"].ToString();
            // One of the few parameters whose Description uses a separate "...Description" key
            // rather than repeating the Name.
            S_DriverFixCost.Description = "S_DriverFixCostDescription";
            S_DriverFixCost.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            S_DriverFixCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            S_DriverFixCost.IsTime = false;
            S_DriverFixCost.IsBaseParameter = true;
            S_DriverFixCost.Dimension = 1;
            S_DriverFixCost.DimensionParameter = null;
            S_DriverFixCost.DimensionParameterDelta = null;
            S_DriverFixCost.DefaultValue = 0;
            S_DriverFixCost.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_DriverFixCost = glDocument.Schedule.CreateParameterValue();
            pv_s_DriverFixCost.Parameter = S_DriverFixCost;
            pv_s_DriverFixCost.Value = 1000;

            Parameter S_AdditionalCostNormalNocturnalWorkHour = glDocument.Config.CreateParameter();
            // A per-hour rate: D_NightNormalPeriodCost divides D_NightNormalWorkTime by 3600 and
            // multiplies by it. For example, a rate of 10 and 5400 of night time give 1.5 × 10 =
            // 15. It is seeded at 0, so night work adds nothing until the rate is set.
            S_AdditionalCostNormalNocturnalWorkHour.Name = "S_AdditionalCostNormalNocturnalWorkHour";
            S_AdditionalCostNormalNocturnalWorkHour.Title = Application.Current.Resources["S_AdditionalCostNormalNocturnalWorkHour"].ToString();
            S_AdditionalCostNormalNocturnalWorkHour.Description = "S_AdditionalCostNormalNocturnalWorkHour";
            S_AdditionalCostNormalNocturnalWorkHour.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            S_AdditionalCostNormalNocturnalWorkHour.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            S_AdditionalCostNormalNocturnalWorkHour.IsTime = false;
            S_AdditionalCostNormalNocturnalWorkHour.IsBaseParameter = true;
            S_AdditionalCostNormalNocturnalWorkHour.Dimension = 1;
            S_AdditionalCostNormalNocturnalWorkHour.DimensionParameter = null;
            S_AdditionalCostNormalNocturnalWorkHour.DimensionParameterDelta = null;
            S_AdditionalCostNormalNocturnalWorkHour.DefaultValue = 0;
            S_AdditionalCostNormalNocturnalWorkHour.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_AdditionalCostNormalNocturnalWorkHour = glDocument.Schedule.CreateParameterValue();
            pv_s_AdditionalCostNormalNocturnalWorkHour.Parameter = S_AdditionalCostNormalNocturnalWorkHour;
            pv_s_AdditionalCostNormalNocturnalWorkHour.Value = 0;

            Parameter S_AdditionalCostOvertimeNocturnalWorkHour = glDocument.Config.CreateParameter();
            // The overtime counterpart, used by D_NightOvertimeWorkTimeCost with the same
            // divide-by-3600 arithmetic, and also seeded at 0.
            S_AdditionalCostOvertimeNocturnalWorkHour.Name = "S_AdditionalCostOvertimeNocturnalWorkHour";
            S_AdditionalCostOvertimeNocturnalWorkHour.Title = Application.Current.Resources["S_AdditionalCostOvertimeNocturnalWorkHour"].ToString();
            S_AdditionalCostOvertimeNocturnalWorkHour.Description = "S_AdditionalCostOvertimeNocturnalWorkHour";
            S_AdditionalCostOvertimeNocturnalWorkHour.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            S_AdditionalCostOvertimeNocturnalWorkHour.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            S_AdditionalCostOvertimeNocturnalWorkHour.IsTime = false;
            S_AdditionalCostOvertimeNocturnalWorkHour.IsBaseParameter = true;
            S_AdditionalCostOvertimeNocturnalWorkHour.Dimension = 1;
            S_AdditionalCostOvertimeNocturnalWorkHour.DimensionParameter = null;
            S_AdditionalCostOvertimeNocturnalWorkHour.DimensionParameterDelta = null;
            S_AdditionalCostOvertimeNocturnalWorkHour.DefaultValue = 0;
            S_AdditionalCostOvertimeNocturnalWorkHour.Group = 1;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_AdditionalCostOvertimeNocturnalWorkHour = glDocument.Schedule.CreateParameterValue();
            pv_s_AdditionalCostOvertimeNocturnalWorkHour.Parameter = S_AdditionalCostOvertimeNocturnalWorkHour;
            pv_s_AdditionalCostOvertimeNocturnalWorkHour.Value = 0;

            Parameter S_OvertimeNumberOfPeriods = glDocument.Config.CreateParameter();
            // S_OvertimeNumberOfPeriods has UseType VectorSize and Dimension null. Its value is a
            // count, and the next two parameters name it as their DimensionParameter. Both its
            // default and its seeded value are 2.
            S_OvertimeNumberOfPeriods.Name = "S_OvertimeNumberOfPeriods";
            S_OvertimeNumberOfPeriods.Title = Application.Current.Resources["S_OvertimeNumberOfPeriods"].ToString();
            S_OvertimeNumberOfPeriods.Description = "S_OvertimeNumberOfPeriods";
            S_OvertimeNumberOfPeriods.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            S_OvertimeNumberOfPeriods.UseType = (int)LanvoLor.Domain.ParameterUseType.VectorSize;
            S_OvertimeNumberOfPeriods.IsTime = false;
            S_OvertimeNumberOfPeriods.IsBaseParameter = true;
            S_OvertimeNumberOfPeriods.Dimension = null;
            S_OvertimeNumberOfPeriods.Group = 1;
            S_OvertimeNumberOfPeriods.DefaultValue = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_OvertimeNumberOfPeriods = glDocument.Schedule.CreateParameterValue();
            pv_s_OvertimeNumberOfPeriods.Parameter = S_OvertimeNumberOfPeriods;
            pv_s_OvertimeNumberOfPeriods.Value = 2;

            Parameter S_MaxDurationOfOvertimePeriods = glDocument.Config.CreateParameter();
            S_MaxDurationOfOvertimePeriods.Name = "S_MaxDurationOfOvertimePeriods";
            S_MaxDurationOfOvertimePeriods.Title = Application.Current.Resources["S_MaxDurationOfOvertimePeriods"].ToString();
            S_MaxDurationOfOvertimePeriods.Description = "S_MaxDurationOfOvertimePeriods";
            S_MaxDurationOfOvertimePeriods.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            S_MaxDurationOfOvertimePeriods.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            S_MaxDurationOfOvertimePeriods.IsTime = true;
            S_MaxDurationOfOvertimePeriods.IsBaseParameter = true;
            // Sized by the period count with a delta of -1. With the count at 2, only one indexed
            // value is created below (Index 0), against two for S_CostOfOvertimePeriods, which has
            // no delta.
            S_MaxDurationOfOvertimePeriods.DimensionParameter = S_OvertimeNumberOfPeriods;
            S_MaxDurationOfOvertimePeriods.DimensionParameterDelta = -1;
            S_MaxDurationOfOvertimePeriods.Group = 1;
            S_MaxDurationOfOvertimePeriods.DefaultValue = 0;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_MaxDurationOfOvertimePeriods = glDocument.Schedule.CreateParameterValue();
            pv_s_MaxDurationOfOvertimePeriods.Parameter = S_MaxDurationOfOvertimePeriods;
            pv_s_MaxDurationOfOvertimePeriods.Value = S_MaxDurationOfOvertimePeriods.DefaultValue;
            // Index selects which element of the vector this ParameterValue holds. Vector
            // parameters need one ParameterValue per element.
            pv_s_MaxDurationOfOvertimePeriods.Index = 0;

            Parameter S_CostOfOvertimePeriods = glDocument.Config.CreateParameter();
            S_CostOfOvertimePeriods.Name = "S_CostOfOvertimePeriods";
            S_CostOfOvertimePeriods.Title = Application.Current.Resources["S_CostOfOvertimePeriods"].ToString();
            S_CostOfOvertimePeriods.Description = "S_CostOfOvertimePeriods";
            S_CostOfOvertimePeriods.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            S_CostOfOvertimePeriods.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            S_CostOfOvertimePeriods.IsTime = false;
            S_CostOfOvertimePeriods.IsBaseParameter = true;
            S_CostOfOvertimePeriods.Dimension = null;
            // No DimensionParameterDelta, so this vector has as many elements as the period count.
            // The two ParameterValues below, at Index 0 and 1, match the seeded count of 2. A
            // third period would need another ParameterValue at Index 2.
            S_CostOfOvertimePeriods.DimensionParameter = S_OvertimeNumberOfPeriods;
            S_CostOfOvertimePeriods.Group = 1;
            S_CostOfOvertimePeriods.DefaultValue = 0;
            LanvoLor.Domain.Schedule.ParameterValue pv_s_CostOfOvertimePeriods = glDocument.Schedule.CreateParameterValue();
            pv_s_CostOfOvertimePeriods.Parameter = S_CostOfOvertimePeriods;
            pv_s_CostOfOvertimePeriods.Value = 0;
            pv_s_CostOfOvertimePeriods.Index = 0;
            // Second element of the per-period cost vector, also seeded at 0.
            // D_OvertimePeriodsCost pairs it with element 1 of D_DayOvertimeWorkTimePeriods.
            LanvoLor.Domain.Schedule.ParameterValue pv_s_CostOfOvertimePeriods2 = glDocument.Schedule.CreateParameterValue();
            pv_s_CostOfOvertimePeriods2.Parameter = S_CostOfOvertimePeriods;
            pv_s_CostOfOvertimePeriods2.Value = 0;
            pv_s_CostOfOvertimePeriods2.Index = 1;

            // Runs between the Group 1 and Group 2 parameters. SetMaxDelayTime first looks for an
            // existing G_MaxDelayTime, so on a Config that already has one this call adds nothing.
            SetMaxDelayTime(glDocument);

            // Complement the default visualization
            Parameter g_MaxShiftDuration = glDocument.Config.CreateParameter();
            // First of the Group 2 parameters, whose seeded values are copied from DefaultValue.
            g_MaxShiftDuration.Name = "G_MaxShiftDuration";
            g_MaxShiftDuration.Title = Application.Current.Resources["G_MaxShiftDuration"].ToString();
            g_MaxShiftDuration.Description = "G_MaxShiftDuration";
            g_MaxShiftDuration.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_MaxShiftDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_MaxShiftDuration.IsTime = true;
            g_MaxShiftDuration.IsBaseParameter = true;
            g_MaxShiftDuration.Dimension = 1;
            // 60 * 60 * 24 = 86400. The cost formulas divide time values by 3600 to get hours, so
            // on that scale this is 24 hours.
            g_MaxShiftDuration.DefaultValue = 60 * 60 * 24;
            g_MaxShiftDuration.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_g_MaxShiftDuration = glDocument.Schedule.CreateParameterValue();
            pv_g_MaxShiftDuration.Parameter = g_MaxShiftDuration;
            pv_g_MaxShiftDuration.Value = g_MaxShiftDuration.DefaultValue;

            // Minimum and maximum stop times at a terminus. Their defaults, 0 and 1800, are copied
            // into the seeded values.
            Parameter g_MinTerminusStopTime = glDocument.Config.CreateParameter();
            g_MinTerminusStopTime.Name = "G_MinTerminusStopTime";
            g_MinTerminusStopTime.Title = Application.Current.Resources["G_MinTerminusStopTime"].ToString();
            g_MinTerminusStopTime.Description = "G_MinTerminusStopTime";
            g_MinTerminusStopTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_MinTerminusStopTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_MinTerminusStopTime.IsTime = true;
            g_MinTerminusStopTime.IsBaseParameter = true;
            g_MinTerminusStopTime.Dimension = 1;
            g_MinTerminusStopTime.DefaultValue = 0;
            g_MinTerminusStopTime.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_g_MinTerminusStopTime = glDocument.Schedule.CreateParameterValue();
            pv_g_MinTerminusStopTime.Parameter = g_MinTerminusStopTime;
            pv_g_MinTerminusStopTime.Value = g_MinTerminusStopTime.DefaultValue;

            Parameter g_MaxTerminusStopTime = glDocument.Config.CreateParameter();
            g_MaxTerminusStopTime.Name = "G_MaxTerminusStopTime";
            g_MaxTerminusStopTime.Title = Application.Current.Resources["G_MaxTerminusStopTime"].ToString();
            g_MaxTerminusStopTime.Description = "G_MaxTerminusStopTime";
            g_MaxTerminusStopTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_MaxTerminusStopTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_MaxTerminusStopTime.IsTime = true;
            g_MaxTerminusStopTime.IsBaseParameter = true;
            g_MaxTerminusStopTime.Dimension = 1;
            // 60 * 30 = 1800, half an hour on the same scale as the other time values.
            g_MaxTerminusStopTime.DefaultValue = 60 * 30;
            g_MaxTerminusStopTime.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_g_MaxTerminusStopTime = glDocument.Schedule.CreateParameterValue();
            pv_g_MaxTerminusStopTime.Parameter = g_MaxTerminusStopTime;
            pv_g_MaxTerminusStopTime.Value = g_MaxTerminusStopTime.DefaultValue;

            // Depot stop limits follow the terminus pair, with the maximum at the full 86400
            // rather than 1800.
            Parameter g_MinDepotStopTime = glDocument.Config.CreateParameter();
            g_MinDepotStopTime.Name = "G_MinDepotStopTime";
            g_MinDepotStopTime.Title = Application.Current.Resources["G_MinDepotStopTime"].ToString();
            g_MinDepotStopTime.Description = "G_MinDepotStopTime";
            g_MinDepotStopTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_MinDepotStopTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_MinDepotStopTime.IsTime = true;
            g_MinDepotStopTime.IsBaseParameter = true;
            g_MinDepotStopTime.Dimension = 1;
            g_MinDepotStopTime.DefaultValue = 0;
            g_MinDepotStopTime.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_g_MinDepotStopTime = glDocument.Schedule.CreateParameterValue();
            pv_g_MinDepotStopTime.Parameter = g_MinDepotStopTime;
            pv_g_MinDepotStopTime.Value = g_MinDepotStopTime.DefaultValue;

            Parameter g_MaxDepotStopTime = glDocument.Config.CreateParameter();
            g_MaxDepotStopTime.Name = "G_MaxDepotStopTime";
            g_MaxDepotStopTime.Title = Application.Current.Resources["G_MaxDepotStopTime"].ToString();
            g_MaxDepotStopTime.Description = "G_MaxDepotStopTime";
            g_MaxDepotStopTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_MaxDepotStopTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_MaxDepotStopTime.IsTime = true;
            g_MaxDepotStopTime.IsBaseParameter = true;
            g_MaxDepotStopTime.Dimension = 1;
            g_MaxDepotStopTime.DefaultValue = 60 * 60 * 24;
            g_MaxDepotStopTime.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_g_MaxDepotStopTime = glDocument.Schedule.CreateParameterValue();
            pv_g_MaxDepotStopTime.Parameter = g_MaxDepotStopTime;
            pv_g_MaxDepotStopTime.Value = g_MaxDepotStopTime.DefaultValue;

            // The four energy-source costs get DefaultValue 0 but a seeded Value of null instead
            // of a copy of the default. A new document therefore starts with them unset.
            Parameter g_DieselCost = glDocument.Config.CreateParameter();
            g_DieselCost.Name = "G_DieselCost";
            g_DieselCost.Title = Application.Current.Resources["G_DieselCost"].ToString();
            g_DieselCost.Description = "G_DieselCostDescription";
            g_DieselCost.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_DieselCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_DieselCost.IsTime = false;
            g_DieselCost.IsBaseParameter = true;
            g_DieselCost.Dimension = 1;
            g_DieselCost.DimensionParameter = null;
            g_DieselCost.DimensionParameterDelta = null;
            g_DieselCost.DefaultValue = 0;
            g_DieselCost.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_G_DieselCost = glDocument.Schedule.CreateParameterValue();
            pv_G_DieselCost.Parameter = g_DieselCost;
            pv_G_DieselCost.Value = null; // Pedir ao utilizador

            // Gasoline cost, built the same way as diesel: Global, Group 2, non-time, default 0,
            // value left null.
            Parameter g_GasolineCost = glDocument.Config.CreateParameter();
            g_GasolineCost.Name = "G_GasolineCost";
            g_GasolineCost.Title = Application.Current.Resources["G_GasolineCost"].ToString();
            g_GasolineCost.Description = "G_GasolineCostDescription";
            g_GasolineCost.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_GasolineCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_GasolineCost.IsTime = false;
            g_GasolineCost.IsBaseParameter = true;
            g_GasolineCost.Dimension = 1;
            g_GasolineCost.DimensionParameter = null;
            g_GasolineCost.DimensionParameterDelta = null;
            g_GasolineCost.DefaultValue = 0;
            g_GasolineCost.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_G_GasolineCost = glDocument.Schedule.CreateParameterValue();
            pv_G_GasolineCost.Parameter = g_GasolineCost;
            pv_G_GasolineCost.Value = null; // Pedir ao utilizador

            // LGP cost, built the same way, with its Description taken from a separate
            // "...Description" key.
            Parameter g_LGPCost = glDocument.Config.CreateParameter();
            g_LGPCost.Name = "G_LGPCost";
            g_LGPCost.Title = Application.Current.Resources["G_LGPCost"].ToString();
            g_LGPCost.Description = "G_LGPCostDescription";
            g_LGPCost.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_LGPCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_LGPCost.IsTime = false;
            g_LGPCost.IsBaseParameter = true;
            g_LGPCost.Dimension = 1;
            g_LGPCost.DimensionParameter = null;
            g_LGPCost.DimensionParameterDelta = null;
            g_LGPCost.DefaultValue = 0;
            g_LGPCost.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_G_LGPCost = glDocument.Schedule.CreateParameterValue();
            pv_G_LGPCost.Parameter = g_LGPCost;
            pv_G_LGPCost.Value = null; // Pedir ao utilizador

            // Last of the energy costs. It closes Group 2 before the DutyType section begins.
            Parameter g_HydrogenCost = glDocument.Config.CreateParameter();
            g_HydrogenCost.Name = "G_HydrogenCost";
            g_HydrogenCost.Title = Application.Current.Resources["G_HydrogenCost"].ToString();
            g_HydrogenCost.Description = "G_HydrogenCostDescription";
            g_HydrogenCost.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
            g_HydrogenCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            g_HydrogenCost.IsTime = false;
            g_HydrogenCost.IsBaseParameter = true;
            g_HydrogenCost.Dimension = 1;
            g_HydrogenCost.DimensionParameter = null;
            g_HydrogenCost.DimensionParameterDelta = null;
            g_HydrogenCost.DefaultValue = 0;
            g_HydrogenCost.Group = 2;
            LanvoLor.Domain.Schedule.ParameterValue pv_G_HydrogenCost = glDocument.Schedule.CreateParameterValue();
            pv_G_HydrogenCost.Parameter = g_HydrogenCost;
            pv_G_HydrogenCost.Value = null; // Pedir ao utilizador

            // Planning restrictions not edited by the graphical editor

            Parameter t_MaxDurationSmallInterruption = glDocument.Config.CreateParameter();
            // From here to the validation block, parameters have DutyType scope and no
            // ParameterValue. Most leave DefaultValue null and Group unset, so each duty type must
            // supply its own values.
            t_MaxDurationSmallInterruption.Name = "T_MaxDurationSmallInterruption";
            t_MaxDurationSmallInterruption.Title = Application.Current.Resources["T_MaxDurationSmallInterruption"].ToString();
            t_MaxDurationSmallInterruption.Description = "T_MaxDurationSmallInterruption";
            t_MaxDurationSmallInterruption.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxDurationSmallInterruption.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxDurationSmallInterruption.IsTime = true;
            t_MaxDurationSmallInterruption.IsBaseParameter = true;
            t_MaxDurationSmallInterruption.Dimension = 1;
            t_MaxDurationSmallInterruption.DefaultValue = 0;

            // A count, not a time. Min 1 and Max 10 bound it, and T_MaxNumberRuns uses the same
            // range.
            Parameter t_MinNumberRuns = glDocument.Config.CreateParameter();
            t_MinNumberRuns.Name = "T_MinNumberRuns";
            t_MinNumberRuns.Title = Application.Current.Resources["T_MinNumberRuns"].ToString();
            t_MinNumberRuns.Description = "T_MinNumberRuns";
            t_MinNumberRuns.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinNumberRuns.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinNumberRuns.IsTime = false;
            t_MinNumberRuns.IsBaseParameter = true;
            t_MinNumberRuns.Dimension = 1;
            t_MinNumberRuns.DefaultValue = null;
            t_MinNumberRuns.Min = 1;
            t_MinNumberRuns.Max = 10;

            Parameter t_MaxNumberRuns = glDocument.Config.CreateParameter();
            t_MaxNumberRuns.Name = "T_MaxNumberRuns";
            t_MaxNumberRuns.Title = Application.Current.Resources["T_MaxNumberRuns"].ToString();
            t_MaxNumberRuns.Description = "T_MaxNumberRuns";
            t_MaxNumberRuns.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            // T_MaxNumberRuns is a VectorSize, so the run and break duration limits below are
            // vectors sized by it. With a value of 3, the run limits have 3 elements, and the
            // break limits, which carry a delta of -1, have 2.
            t_MaxNumberRuns.UseType = (int)LanvoLor.Domain.ParameterUseType.VectorSize;
            t_MaxNumberRuns.IsTime = false;
            t_MaxNumberRuns.IsBaseParameter = true;
            t_MaxNumberRuns.Dimension = null;
            t_MaxNumberRuns.DefaultValue = null;
            t_MaxNumberRuns.Min = 1;
            t_MaxNumberRuns.Max = 10;

            // Per-run minimum duration. It is a vector through T_MaxNumberRuns, and
            // D_ValidateMinRunDuration checks it against each element of D_RunsDurations.
            Parameter t_MinRunDuration = glDocument.Config.CreateParameter();
            t_MinRunDuration.Name = "T_MinRunDuration";
            t_MinRunDuration.Title = Application.Current.Resources["T_MinRunDuration"].ToString();
            t_MinRunDuration.Description = "T_MinRunDuration";
            t_MinRunDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinRunDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinRunDuration.IsTime = true;
            t_MinRunDuration.IsBaseParameter = true;
            t_MinRunDuration.Dimension = null;
            // Dimension stays null because the size comes from T_MaxNumberRuns at run time rather
            // than from a fixed number.
            t_MinRunDuration.DimensionParameter = t_MaxNumberRuns;
            t_MinRunDuration.DefaultValue = null;
            t_MinRunDuration.Min = 0;

            Parameter t_MaxRunDuration = glDocument.Config.CreateParameter();
            t_MaxRunDuration.Name = "T_MaxRunDuration";
            t_MaxRunDuration.Title = Application.Current.Resources["T_MaxRunDuration"].ToString();
            t_MaxRunDuration.Description = "T_MaxRunDuration";
            t_MaxRunDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxRunDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxRunDuration.IsTime = true;
            t_MaxRunDuration.IsBaseParameter = true;
            t_MaxRunDuration.Dimension = null;
            t_MaxRunDuration.DimensionParameter = t_MaxNumberRuns;
            t_MaxRunDuration.DefaultValue = null;
            t_MaxRunDuration.Min = 0;

            // Break limits use a delta of -1. With runs set to 3, each break vector has two
            // elements.
            Parameter t_MinBreakDuration = glDocument.Config.CreateParameter();
            t_MinBreakDuration.Name = "T_MinBreakDuration";
            t_MinBreakDuration.Title = Application.Current.Resources["T_MinBreakDuration"].ToString();
            t_MinBreakDuration.Description = "T_MinBreakDuration";
            t_MinBreakDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinBreakDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinBreakDuration.IsTime = true;
            t_MinBreakDuration.IsBaseParameter = true;
            t_MinBreakDuration.Dimension = null;
            t_MinBreakDuration.DimensionParameter = t_MaxNumberRuns;
            t_MinBreakDuration.DimensionParameterDelta = -1;
            t_MinBreakDuration.DefaultValue = null;
            t_MinBreakDuration.Min = 0;

            Parameter t_MaxBreakDuration = glDocument.Config.CreateParameter();
            t_MaxBreakDuration.Name = "T_MaxBreakDuration";
            t_MaxBreakDuration.Title = Application.Current.Resources["T_MaxBreakDuration"].ToString();
            t_MaxBreakDuration.Description = "T_MaxBreakDuration";
            t_MaxBreakDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxBreakDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxBreakDuration.IsTime = true;
            t_MaxBreakDuration.IsBaseParameter = true;
            t_MaxBreakDuration.Dimension = null;
            t_MaxBreakDuration.DimensionParameter = t_MaxNumberRuns;
            t_MaxBreakDuration.DimensionParameterDelta = -1;
            t_MaxBreakDuration.DefaultValue = null;
            t_MaxBreakDuration.Min = 0;

            // Amplitude limits are scalars (Dimension 1). D_ValidateMinAmplitude and
            // D_ValidateMaxAmplitude compare them with the calculated D_Amplitude.
            Parameter t_MinAmplitude = glDocument.Config.CreateParameter();
            t_MinAmplitude.Name = "T_MinAmplitude";
            t_MinAmplitude.Title = Application.Current.Resources["T_MinAmplitude"].ToString();
            t_MinAmplitude.Description = "T_MinAmplitude";
            t_MinAmplitude.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinAmplitude.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinAmplitude.IsTime = true;
            t_MinAmplitude.IsBaseParameter = true;
            t_MinAmplitude.Dimension = 1;
            t_MinAmplitude.DimensionParameter = null;
            t_MinAmplitude.DimensionParameterDelta = null;
            t_MinAmplitude.DefaultValue = null;
            t_MinAmplitude.Min = 0;

            Parameter t_MaxAmplitude = glDocument.Config.CreateParameter();
            t_MaxAmplitude.Name = "T_MaxAmplitude";
            t_MaxAmplitude.Title = Application.Current.Resources["T_MaxAmplitude"].ToString();
            t_MaxAmplitude.Description = "T_MaxAmplitude";
            t_MaxAmplitude.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxAmplitude.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxAmplitude.IsTime = true;
            t_MaxAmplitude.IsBaseParameter = true;
            t_MaxAmplitude.Dimension = 1;
            t_MaxAmplitude.DimensionParameter = null;
            t_MaxAmplitude.DimensionParameterDelta = null;
            t_MaxAmplitude.DefaultValue = null;
            t_MaxAmplitude.Min = 0;

            // Total driving limits, checked against D_DrivingDuration, the sum of all vehicle
            // portion lengths in a duty.
            Parameter t_MinDriveTime = glDocument.Config.CreateParameter();
            t_MinDriveTime.Name = "T_MinDriveTime";
            t_MinDriveTime.Title = Application.Current.Resources["T_MinDriveTime"].ToString();
            t_MinDriveTime.Description = "T_MinDriveTime";
            t_MinDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinDriveTime.IsTime = true;
            t_MinDriveTime.IsBaseParameter = true;
            t_MinDriveTime.Dimension = 1;
            t_MinDriveTime.DimensionParameter = null;
            t_MinDriveTime.DimensionParameterDelta = null;
            t_MinDriveTime.DefaultValue = null;
            t_MinDriveTime.Min = 0;

            Parameter t_MaxDriveTime = glDocument.Config.CreateParameter();
            t_MaxDriveTime.Name = "T_MaxDriveTime";
            t_MaxDriveTime.Title = Application.Current.Resources["T_MaxDriveTime"].ToString();
            t_MaxDriveTime.Description = "T_MaxDriveTime";
            t_MaxDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxDriveTime.IsTime = true;
            t_MaxDriveTime.IsBaseParameter = true;
            t_MaxDriveTime.Dimension = 1;
            t_MaxDriveTime.DimensionParameter = null;
            t_MaxDriveTime.DimensionParameterDelta = null;
            t_MaxDriveTime.DefaultValue = null;
            t_MaxDriveTime.Min = 0;

            // Consecutive driving limits. The validations compare them with
            // D_MinConsecutiveDriveTime and D_MaxConsecutiveDriveTime, the shortest and longest
            // single vehicle portion.
            Parameter t_MinConsecutiveDriveTime = glDocument.Config.CreateParameter();
            t_MinConsecutiveDriveTime.Name = "T_MinConsecutiveDriveTime";
            t_MinConsecutiveDriveTime.Title = Application.Current.Resources["T_MinConsecutiveDriveTime"].ToString();
            t_MinConsecutiveDriveTime.Description = "T_MinConsecutiveDriveTime";
            t_MinConsecutiveDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinConsecutiveDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinConsecutiveDriveTime.IsTime = true;
            t_MinConsecutiveDriveTime.IsBaseParameter = true;
            t_MinConsecutiveDriveTime.Dimension = 1;
            t_MinConsecutiveDriveTime.DimensionParameter = null;
            t_MinConsecutiveDriveTime.DimensionParameterDelta = null;
            t_MinConsecutiveDriveTime.DefaultValue = null;
            t_MinConsecutiveDriveTime.Min = 0;

            Parameter t_MaxConsecutiveDriveTime = glDocument.Config.CreateParameter();
            t_MaxConsecutiveDriveTime.Name = "T_MaxConsecutiveDriveTime";
            t_MaxConsecutiveDriveTime.Title = Application.Current.Resources["T_MaxConsecutiveDriveTime"].ToString();
            t_MaxConsecutiveDriveTime.Description = "T_MaxConsecutiveDriveTime";
            t_MaxConsecutiveDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxConsecutiveDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxConsecutiveDriveTime.IsTime = true;
            t_MaxConsecutiveDriveTime.IsBaseParameter = true;
            t_MaxConsecutiveDriveTime.Dimension = 1;
            t_MaxConsecutiveDriveTime.DimensionParameter = null;
            t_MaxConsecutiveDriveTime.DimensionParameterDelta = null;
            t_MaxConsecutiveDriveTime.DefaultValue = null;
            t_MaxConsecutiveDriveTime.Min = 0;

            // T_MinMealTime is shared by the lunch and dinner validations and by D_MealsCost, so
            // changing it affects both whether a duty is valid and what it costs.
            Parameter t_MinMealTime= glDocument.Config.CreateParameter();
            t_MinMealTime.Name = "T_MinMealTime";
            t_MinMealTime.Title = Application.Current.Resources["T_MinMealTime"].ToString();
            t_MinMealTime.Description = "T_MinMealTime";
            t_MinMealTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinMealTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinMealTime.IsTime = true;
            t_MinMealTime.IsBaseParameter = true;
            t_MinMealTime.Dimension = 1;
            t_MinMealTime.DimensionParameter = null;
            t_MinMealTime.DimensionParameterDelta = null;
            t_MinMealTime.DefaultValue = null;
            t_MinMealTime.Min = 0;

            // Minimum normal work time, checked by D_ValidateMinNormalWorkTime against
            // D_NormalWorkTime.
            Parameter t_MinNormalWorkTime = glDocument.Config.CreateParameter();
            t_MinNormalWorkTime.Name = "T_MinNormalWorkTime";
            t_MinNormalWorkTime.Title = Application.Current.Resources["T_MinNormalWorkTime"].ToString();
            t_MinNormalWorkTime.Description = "T_MinNormalWorkTime";
            t_MinNormalWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinNormalWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinNormalWorkTime.IsTime = true;
            t_MinNormalWorkTime.IsBaseParameter = true;
            t_MinNormalWorkTime.Dimension = 1;
            t_MinNormalWorkTime.DimensionParameter = null;
            t_MinNormalWorkTime.DimensionParameterDelta = null;
            t_MinNormalWorkTime.DefaultValue = null;
            t_MinNormalWorkTime.Min = 0;

            // T_MaxNormalWorkTime also drives D_OvertimeWorkTime: everything above it counts as
            // overtime. With a limit of 28800 and 30600 of total work, 1800 becomes overtime.
            Parameter t_MaxNormalWorkTime = glDocument.Config.CreateParameter();
            t_MaxNormalWorkTime.Name = "T_MaxNormalWorkTime";
            t_MaxNormalWorkTime.Title = Application.Current.Resources["T_MaxNormalWorkTime"].ToString();
            t_MaxNormalWorkTime.Description = "T_MaxNormalWorkTimeDescription";
            t_MaxNormalWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxNormalWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxNormalWorkTime.IsTime = true;
            t_MaxNormalWorkTime.IsBaseParameter = true;
            t_MaxNormalWorkTime.Dimension = 1;
            t_MaxNormalWorkTime.DimensionParameter = null;
            t_MaxNormalWorkTime.DimensionParameterDelta = null;
            t_MaxNormalWorkTime.DefaultValue = null;
            t_MaxNormalWorkTime.Min = 0;

            // Limit on D_OvertimeWorkTime, checked by D_ValidateMaxOvertimeWorkTime.
            Parameter t_MaxOvertimeWorkTime = glDocument.Config.CreateParameter();
            t_MaxOvertimeWorkTime.Name = "T_MaxOvertimeWorkTime";
            t_MaxOvertimeWorkTime.Title = Application.Current.Resources["T_MaxOvertimeWorkTime"].ToString();
            t_MaxOvertimeWorkTime.Description = "T_MaxOvertimeWorkTime";
            t_MaxOvertimeWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxOvertimeWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxOvertimeWorkTime.IsTime = true;
            t_MaxOvertimeWorkTime.IsBaseParameter = true;
            t_MaxOvertimeWorkTime.Dimension = 1;
            t_MaxOvertimeWorkTime.DimensionParameter = null;
            t_MaxOvertimeWorkTime.DimensionParameterDelta = null;
            t_MaxOvertimeWorkTime.DefaultValue = null;
            t_MaxOvertimeWorkTime.Min = 0;

            // A count with Min 0 and no Max.
            Parameter t_MaxNumberSmallInterruptions = glDocument.Config.CreateParameter();
            t_MaxNumberSmallInterruptions.Name = "T_MaxNumberSmallInterruptions";
            t_MaxNumberSmallInterruptions.Title = Application.Current.Resources["T_MaxNumberSmallInterruptions"].ToString();
            t_MaxNumberSmallInterruptions.Description = "T_MaxNumberSmallInterruptions";
            t_MaxNumberSmallInterruptions.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxNumberSmallInterruptions.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxNumberSmallInterruptions.IsTime = false;
            t_MaxNumberSmallInterruptions.IsBaseParameter = true;
            t_MaxNumberSmallInterruptions.Dimension = 1;
            t_MaxNumberSmallInterruptions.DefaultValue = null;
            t_MaxNumberSmallInterruptions.Min = 0;

            // Per-run counterpart of the small-interruption count. Its validation compares element
            // [i] on both sides.
            Parameter t_MaxNumberSmallInterruptionsByRun = glDocument.Config.CreateParameter();
            t_MaxNumberSmallInterruptionsByRun.Name = "T_MaxNumberSmallInterruptionsByRun";
            t_MaxNumberSmallInterruptionsByRun.Title = Application.Current.Resources["T_MaxNumberSmallInterruptionsByRun"].ToString();
            t_MaxNumberSmallInterruptionsByRun.Description = "T_MaxNumberSmallInterruptionsByRun";
            t_MaxNumberSmallInterruptionsByRun.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxNumberSmallInterruptionsByRun.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxNumberSmallInterruptionsByRun.IsTime = false;
            t_MaxNumberSmallInterruptionsByRun.IsBaseParameter = true;
            t_MaxNumberSmallInterruptionsByRun.Dimension = 1;
            t_MaxNumberSmallInterruptionsByRun.DimensionParameter = null;
            t_MaxNumberSmallInterruptionsByRun.DefaultValue = null;
            t_MaxNumberSmallInterruptionsByRun.Min = 0;

            // Vehicle-change counts are bounded from 0 to 9. The by-run variant below uses the
            // same range.
            Parameter t_MaxNumberVehicleChanges = glDocument.Config.CreateParameter();
            t_MaxNumberVehicleChanges.Name = "T_MaxNumberVehicleChanges";
            t_MaxNumberVehicleChanges.Title = Application.Current.Resources["T_MaxNumberVehicleChanges"].ToString();
            t_MaxNumberVehicleChanges.Description = "T_MaxNumberVehicleChanges";
            t_MaxNumberVehicleChanges.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxNumberVehicleChanges.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxNumberVehicleChanges.IsTime = false;
            t_MaxNumberVehicleChanges.IsBaseParameter = true;
            t_MaxNumberVehicleChanges.Dimension = 1;
            t_MaxNumberVehicleChanges.DefaultValue = null;
            t_MaxNumberVehicleChanges.Min = 0;
            t_MaxNumberVehicleChanges.Max = 9;

            // Per-run limit on vehicle changes, compared index by index with
            // D_NumberVehicleChangesByRun.
            Parameter t_MaxNumberVehicleChangesByRun = glDocument.Config.CreateParameter();
            t_MaxNumberVehicleChangesByRun.Name = "T_MaxNumberVehicleChangesByRun";
            t_MaxNumberVehicleChangesByRun.Title = Application.Current.Resources["T_MaxNumberVehicleChangesByRun"].ToString();
            t_MaxNumberVehicleChangesByRun.Description = "T_MaxNumberVehicleChangesByRun";
            t_MaxNumberVehicleChangesByRun.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MaxNumberVehicleChangesByRun.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MaxNumberVehicleChangesByRun.IsTime = false;
            t_MaxNumberVehicleChangesByRun.IsBaseParameter = true;
            t_MaxNumberVehicleChangesByRun.Dimension = 1;
            t_MaxNumberVehicleChangesByRun.DimensionParameter = null;
            t_MaxNumberVehicleChangesByRun.DefaultValue = null;
            t_MaxNumberVehicleChangesByRun.Min = 0;
            t_MaxNumberVehicleChangesByRun.Max = 9;


            // Day starts (used only to show night shift in Schedule Container)

            // NightHourStart
            Parameter userNightShiftStartTime = glDocument.Config.CreateParameter();
            // Same Name as the Global S_NightShiftStartTime, but with DutyType scope and no
            // ParameterValue. A lookup by Name alone, like the FirstOrDefault in SetMaxDelayTime,
            // finds whichever of the two comes first.
            userNightShiftStartTime.Name = "S_NightShiftStartTime";
            userNightShiftStartTime.Title = Application.Current.Resources["S_NightShiftStartTime"].ToString();
            userNightShiftStartTime.Description = "S_NightShiftStartTime";
            userNightShiftStartTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            userNightShiftStartTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            userNightShiftStartTime.IsTime = true;
            userNightShiftStartTime.IsBaseParameter = true;
            userNightShiftStartTime.Dimension = 1;
            userNightShiftStartTime.DefaultValue = null;

            // NightHourEnd
            Parameter userNightShiftEndTime = glDocument.Config.CreateParameter();
            // DutyType end of the night window, paired with the start above. DefaultValue is null
            // and no value is seeded.
            userNightShiftEndTime.Name = "S_NightShiftEndTime";
            userNightShiftEndTime.Title = Application.Current.Resources["S_NightShiftEndTime"].ToString();
            userNightShiftEndTime.Description = "S_NightShiftEndTime";
            userNightShiftEndTime.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            userNightShiftEndTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            userNightShiftEndTime.IsTime = true;
            userNightShiftEndTime.IsBaseParameter = true;
            userNightShiftEndTime.Dimension = 1;
            userNightShiftEndTime.DefaultValue = null;

            // DutyType copies of the Group 1 cost globals, with the same names and Group but
            // DefaultValue null, so each duty type can override the global rate.
            Parameter s_AdditionalCostNormalNocturnalWorkHour = glDocument.Config.CreateParameter();
            s_AdditionalCostNormalNocturnalWorkHour.Name = "S_AdditionalCostNormalNocturnalWorkHour";
            s_AdditionalCostNormalNocturnalWorkHour.Title = Application.Current.Resources["S_AdditionalCostNormalNocturnalWorkHour"].ToString();
            s_AdditionalCostNormalNocturnalWorkHour.Description = "S_AdditionalCostNormalNocturnalWorkHour";
            s_AdditionalCostNormalNocturnalWorkHour.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            s_AdditionalCostNormalNocturnalWorkHour.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            s_AdditionalCostNormalNocturnalWorkHour.IsTime = false;
            s_AdditionalCostNormalNocturnalWorkHour.IsBaseParameter = true;
            s_AdditionalCostNormalNocturnalWorkHour.Dimension = 1;
            s_AdditionalCostNormalNocturnalWorkHour.DimensionParameter = null;
            s_AdditionalCostNormalNocturnalWorkHour.DimensionParameterDelta = null;
            s_AdditionalCostNormalNocturnalWorkHour.DefaultValue = null;
            s_AdditionalCostNormalNocturnalWorkHour.Group = 1;

            Parameter s_AdditionalCostOvertimeNocturnalWorkHour = glDocument.Config.CreateParameter();
            s_AdditionalCostOvertimeNocturnalWorkHour.Name = "S_AdditionalCostOvertimeNocturnalWorkHour";
            s_AdditionalCostOvertimeNocturnalWorkHour.Title = Application.Current.Resources["S_AdditionalCostOvertimeNocturnalWorkHour"].ToString();
            s_AdditionalCostOvertimeNocturnalWorkHour.Description = "S_AdditionalCostOvertimeNocturnalWorkHour";
            s_AdditionalCostOvertimeNocturnalWorkHour.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            s_AdditionalCostOvertimeNocturnalWorkHour.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            s_AdditionalCostOvertimeNocturnalWorkHour.IsTime = false;
            s_AdditionalCostOvertimeNocturnalWorkHour.IsBaseParameter = true;
            s_AdditionalCostOvertimeNocturnalWorkHour.Dimension = 1;
            s_AdditionalCostOvertimeNocturnalWorkHour.DimensionParameter = null;
            s_AdditionalCostOvertimeNocturnalWorkHour.DimensionParameterDelta = null;
            s_AdditionalCostOvertimeNocturnalWorkHour.DefaultValue = null;
            s_AdditionalCostOvertimeNocturnalWorkHour.Group = 1;

            // DutyType copy of S_DriverFixCost. The global one is seeded with 1000; this one has
            // no default.
            Parameter s_DriverFixCost = glDocument.Config.CreateParameter();
            s_DriverFixCost.Name = "S_DriverFixCost";
            s_DriverFixCost.Title = Application.Current.Resources["S_DriverFixCost"].ToString();
            s_DriverFixCost.Description = "S_DriverFixCostDescription";
            s_DriverFixCost.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            s_DriverFixCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            s_DriverFixCost.IsTime = false;
            s_DriverFixCost.IsBaseParameter = true;
            s_DriverFixCost.Dimension = 1;
            s_DriverFixCost.DimensionParameter = null;
            s_DriverFixCost.DimensionParameterDelta = null;
            s_DriverFixCost.DefaultValue = null;
            s_DriverFixCost.Group = 1;

            // Limits on total break time per duty, as scalars rather than the per-break vectors
            // above.
            Parameter t_TotalBreakMinimumDuration = glDocument.Config.CreateParameter();
            t_TotalBreakMinimumDuration.Name = "T_TotalBreakMinimumDuration";
            t_TotalBreakMinimumDuration.Title = Application.Current.Resources["T_TotalBreakMinimumDuration"].ToString();
            t_TotalBreakMinimumDuration.Description = "T_TotalBreakMinimumDuration";
            t_TotalBreakMinimumDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_TotalBreakMinimumDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_TotalBreakMinimumDuration.IsTime = true;
            t_TotalBreakMinimumDuration.IsBaseParameter = true;
            t_TotalBreakMinimumDuration.Dimension = 1;
            t_TotalBreakMinimumDuration.DefaultValue = null;

            Parameter t_TotalBreakMaximumDuration = glDocument.Config.CreateParameter();
            t_TotalBreakMaximumDuration.Name = "T_TotalBreakMaximumDuration";
            t_TotalBreakMaximumDuration.Title = Application.Current.Resources["T_TotalBreakMaximumDuration"].ToString();
            t_TotalBreakMaximumDuration.Description = "T_TotalBreakMaximumDuration";
            t_TotalBreakMaximumDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_TotalBreakMaximumDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_TotalBreakMaximumDuration.IsTime = true;
            t_TotalBreakMaximumDuration.IsBaseParameter = true;
            t_TotalBreakMaximumDuration.Dimension = 1;
            t_TotalBreakMaximumDuration.DefaultValue = null;

            // Target durations that pair with the deviation penalties below, whose default weight
            // is 50. Min 0 keeps them non-negative.
            Parameter t_NormalWorkTimeDesiredDuration = glDocument.Config.CreateParameter();
            t_NormalWorkTimeDesiredDuration.Name = "T_NormalWorkTimeDesiredDuration";
            t_NormalWorkTimeDesiredDuration.Title = Application.Current.Resources["T_NormalWorkTimeDesiredDuration"].ToString();
            t_NormalWorkTimeDesiredDuration.Description = "T_NormalWorkTimeDesiredDurationDescription";
            t_NormalWorkTimeDesiredDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_NormalWorkTimeDesiredDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_NormalWorkTimeDesiredDuration.IsTime = true;
            t_NormalWorkTimeDesiredDuration.IsBaseParameter = true;
            t_NormalWorkTimeDesiredDuration.Dimension = 1;
            t_NormalWorkTimeDesiredDuration.DimensionParameter = null;
            t_NormalWorkTimeDesiredDuration.DimensionParameterDelta = null;
            t_NormalWorkTimeDesiredDuration.DefaultValue = null;
            t_NormalWorkTimeDesiredDuration.Min = 0;

            Parameter t_TotalWorkTimeDesiredDuration = glDocument.Config.CreateParameter();
            t_TotalWorkTimeDesiredDuration.Name = "T_TotalWorkTimeDesiredDuration";
            t_TotalWorkTimeDesiredDuration.Title = Application.Current.Resources["T_TotalWorkTimeDesiredDuration"].ToString();
            t_TotalWorkTimeDesiredDuration.Description = "T_TotalWorkTimeDesiredDurationDescription";
            t_TotalWorkTimeDesiredDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_TotalWorkTimeDesiredDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_TotalWorkTimeDesiredDuration.IsTime = true;
            t_TotalWorkTimeDesiredDuration.IsBaseParameter = true;
            t_TotalWorkTimeDesiredDuration.Dimension = 1;
            t_TotalWorkTimeDesiredDuration.DimensionParameter = null;
            t_TotalWorkTimeDesiredDuration.DimensionParameterDelta = null;
            t_TotalWorkTimeDesiredDuration.DefaultValue = null;
            t_TotalWorkTimeDesiredDuration.Min = 0;

            // One of the few DutyType parameters with a numeric default (0) instead of null.
            Parameter t_MinimumDurationBeforeVehicleChange = glDocument.Config.CreateParameter();
            t_MinimumDurationBeforeVehicleChange.Name = "T_MinimumDurationBeforeVehicleChange";
            t_MinimumDurationBeforeVehicleChange.Title = Application.Current.Resources["T_MinimumDurationBeforeVehicleChange"].ToString();
            t_MinimumDurationBeforeVehicleChange.Description = "T_MinimumDurationBeforeVehicleChangeDescription";
            t_MinimumDurationBeforeVehicleChange.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MinimumDurationBeforeVehicleChange.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_MinimumDurationBeforeVehicleChange.IsTime = true;
            t_MinimumDurationBeforeVehicleChange.IsBaseParameter = true;
            t_MinimumDurationBeforeVehicleChange.Dimension = 1;
            t_MinimumDurationBeforeVehicleChange.DefaultValue = 0;

            // Penalty weights are plain numbers with a Max of 9999 and no Min. T_DutyTypePenalty
            // defaults to 0, the deviation penalties to 50, and the vehicle-change and
            // small-interruption penalties to 500.
            Parameter t_DutyTypePenalty = glDocument.Config.CreateParameter();
            t_DutyTypePenalty.Name = "T_DutyTypePenalty";
            t_DutyTypePenalty.Title = Application.Current.Resources["T_DutyTypePenalty"].ToString();
            t_DutyTypePenalty.Description = "T_DutyTypePenalty";
            t_DutyTypePenalty.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_DutyTypePenalty.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_DutyTypePenalty.IsTime = false;
            t_DutyTypePenalty.IsBaseParameter = true;
            t_DutyTypePenalty.Dimension = 1;
            t_DutyTypePenalty.DimensionParameter = null;
            t_DutyTypePenalty.DimensionParameterDelta = null;
            t_DutyTypePenalty.DefaultValue = 0;
            t_DutyTypePenalty.Max = 9999;

            // Weight for deviating from T_NormalWorkTimeDesiredDuration, defaulting to 50 and
            // capped at 9999.
            Parameter t_NormalWorkTimeDesiredDeviationPenalty = glDocument.Config.CreateParameter();
            t_NormalWorkTimeDesiredDeviationPenalty.Name = "T_NormalWorkTimeDesiredDeviationPenalty";
            t_NormalWorkTimeDesiredDeviationPenalty.Title = Application.Current.Resources["T_NormalWorkTimeDesiredDeviationPenalty"].ToString();
            t_NormalWorkTimeDesiredDeviationPenalty.Description = "T_NormalWorkTimeDesiredDeviationPenalty";
            t_NormalWorkTimeDesiredDeviationPenalty.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_NormalWorkTimeDesiredDeviationPenalty.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_NormalWorkTimeDesiredDeviationPenalty.IsTime = false;
            t_NormalWorkTimeDesiredDeviationPenalty.IsBaseParameter = true;
            t_NormalWorkTimeDesiredDeviationPenalty.Dimension = 1;
            t_NormalWorkTimeDesiredDeviationPenalty.DimensionParameter = null;
            t_NormalWorkTimeDesiredDeviationPenalty.DimensionParameterDelta = null;
            t_NormalWorkTimeDesiredDeviationPenalty.DefaultValue = 50;
            t_NormalWorkTimeDesiredDeviationPenalty.Max = 9999;

            // Same weight for the total-work-time target, also 50.
            Parameter t_TotalWorkTimeDesiredDeviationPenalty = glDocument.Config.CreateParameter();
            t_TotalWorkTimeDesiredDeviationPenalty.Name = "T_TotalWorkTimeDesiredDeviationPenalty";
            t_TotalWorkTimeDesiredDeviationPenalty.Title = Application.Current.Resources["T_TotalWorkTimeDesiredDeviationPenalty"].ToString();
            t_TotalWorkTimeDesiredDeviationPenalty.Description = "T_TotalWorkTimeDesiredDeviationPenalty";
            t_TotalWorkTimeDesiredDeviationPenalty.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_TotalWorkTimeDesiredDeviationPenalty.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_TotalWorkTimeDesiredDeviationPenalty.IsTime = false;
            t_TotalWorkTimeDesiredDeviationPenalty.IsBaseParameter = true;
            t_TotalWorkTimeDesiredDeviationPenalty.Dimension = 1;
            t_TotalWorkTimeDesiredDeviationPenalty.DimensionParameter = null;
            t_TotalWorkTimeDesiredDeviationPenalty.DimensionParameterDelta = null;
            t_TotalWorkTimeDesiredDeviationPenalty.DefaultValue = 50;
            t_TotalWorkTimeDesiredDeviationPenalty.Max = 9999;

            // Vehicle changes and small interruptions share a default weight of 500, ten times the
            // work-time deviation weights.
            Parameter t_VehicleChangePenalty = glDocument.Config.CreateParameter();
            t_VehicleChangePenalty.Name = "T_VehicleChangePenalty";
            t_VehicleChangePenalty.Title = Application.Current.Resources["T_VehicleChangePenalty"].ToString();
            t_VehicleChangePenalty.Description = "T_VehicleChangePenaltyDescription";
            t_VehicleChangePenalty.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_VehicleChangePenalty.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_VehicleChangePenalty.IsTime = false;
            t_VehicleChangePenalty.IsBaseParameter = true;
            t_VehicleChangePenalty.Dimension = 1;
            t_VehicleChangePenalty.DimensionParameter = null;
            t_VehicleChangePenalty.DimensionParameterDelta = null;
            t_VehicleChangePenalty.DefaultValue = 500;
            t_VehicleChangePenalty.Max = 9999;

            Parameter t_SmallInterruptionPenalty = glDocument.Config.CreateParameter();
            t_SmallInterruptionPenalty.Name = "T_SmallInterruptionPenalty";
            t_SmallInterruptionPenalty.Title = Application.Current.Resources["T_SmallInterruptionPenalty"].ToString();
            t_SmallInterruptionPenalty.Description = "T_SmallInterruptionPenaltyDescription";
            t_SmallInterruptionPenalty.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_SmallInterruptionPenalty.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_SmallInterruptionPenalty.IsTime = false;
            t_SmallInterruptionPenalty.IsBaseParameter = true;
            t_SmallInterruptionPenalty.Dimension = 1;
            t_SmallInterruptionPenalty.DimensionParameter = null;
            t_SmallInterruptionPenalty.DimensionParameterDelta = null;
            t_SmallInterruptionPenalty.DefaultValue = 500;
            t_SmallInterruptionPenalty.Max = 9999;

            // Relief-outside-depot penalty. It starts at 0, so it has no effect until a duty type
            // sets it.
            Parameter t_ReliefOutsideDepotPenalty = glDocument.Config.CreateParameter();
            t_ReliefOutsideDepotPenalty.Name = "T_ReliefOutsideDepotPenalty";
            t_ReliefOutsideDepotPenalty.Title = Application.Current.Resources["T_ReliefOutsideDepotPenalty"].ToString();
            t_ReliefOutsideDepotPenalty.Description = "T_ReliefOutsideDepotPenaltyDescription";
            t_ReliefOutsideDepotPenalty.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_ReliefOutsideDepotPenalty.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            t_ReliefOutsideDepotPenalty.IsTime = false;
            t_ReliefOutsideDepotPenalty.IsBaseParameter = true;
            t_ReliefOutsideDepotPenalty.Dimension = 1;
            t_ReliefOutsideDepotPenalty.DimensionParameter = null;
            t_ReliefOutsideDepotPenalty.DimensionParameterDelta = null;
            t_ReliefOutsideDepotPenalty.DefaultValue = 0;
            t_ReliefOutsideDepotPenalty.Max = 9999;


            // The only place the flag is read. CreateDriverDutyTypeEnumerators builds its
            // parameters through the Config and also returns them in a list, which this call
            // ignores.
            if (isToCreateDriverDutyTypeParameters)
            {
                // Same Config as glDocument.Config, reached through glWorld.
                CreateDriverDutyTypeEnumerators(glWorld.GlDocument.Config);
            }
            
            // Overtime at the end of day

            Parameter s_OvertimeNumberOfPeriods = glDocument.Config.CreateParameter();
            // DutyType copy of the overtime period count with no default. The
            // D_DayOvertimeWorkTimePeriods calculation below takes this one, not the Global one,
            // as its DimensionParameter.
            s_OvertimeNumberOfPeriods.Name = "S_OvertimeNumberOfPeriods";
            s_OvertimeNumberOfPeriods.Title = Application.Current.Resources["S_OvertimeNumberOfPeriods"].ToString();
            s_OvertimeNumberOfPeriods.Description = "S_OvertimeNumberOfPeriods";
            s_OvertimeNumberOfPeriods.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            s_OvertimeNumberOfPeriods.UseType = (int)LanvoLor.Domain.ParameterUseType.VectorSize;
            s_OvertimeNumberOfPeriods.IsTime = false;
            s_OvertimeNumberOfPeriods.IsBaseParameter = true;
            s_OvertimeNumberOfPeriods.Dimension = null;
            s_OvertimeNumberOfPeriods.Group = 1;
            s_OvertimeNumberOfPeriods.DefaultValue = null;


            // Linked to the DutyType count with a delta of -1, matching the Global pair's shape,
            // but it gets no indexed ParameterValues.
            Parameter s_MaxDurationOfOvertimePeriods = glDocument.Config.CreateParameter();
            s_MaxDurationOfOvertimePeriods.Name = "S_MaxDurationOfOvertimePeriods";
            s_MaxDurationOfOvertimePeriods.Title = Application.Current.Resources["S_MaxDurationOfOvertimePeriods"].ToString();
            s_MaxDurationOfOvertimePeriods.Description = "S_MaxDurationOfOvertimePeriods";
            s_MaxDurationOfOvertimePeriods.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            s_MaxDurationOfOvertimePeriods.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            s_MaxDurationOfOvertimePeriods.IsTime = true;
            s_MaxDurationOfOvertimePeriods.IsBaseParameter = true;
            s_MaxDurationOfOvertimePeriods.DimensionParameter = s_OvertimeNumberOfPeriods;
            s_MaxDurationOfOvertimePeriods.DimensionParameterDelta = -1;
            s_MaxDurationOfOvertimePeriods.Group = 1;
            s_MaxDurationOfOvertimePeriods.DefaultValue = 0;


            // DutyType per-period cost vector, sized by the DutyType count with no delta.
            Parameter s_CostOfOvertimePeriods = glDocument.Config.CreateParameter();
            s_CostOfOvertimePeriods.Name = "S_CostOfOvertimePeriods";
            s_CostOfOvertimePeriods.Title = Application.Current.Resources["S_CostOfOvertimePeriods"].ToString();
            s_CostOfOvertimePeriods.Description = "S_CostOfOvertimePeriods";
            s_CostOfOvertimePeriods.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            s_CostOfOvertimePeriods.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
            s_CostOfOvertimePeriods.IsTime = false;
            s_CostOfOvertimePeriods.IsBaseParameter = true;
            s_CostOfOvertimePeriods.Dimension = null;
            s_CostOfOvertimePeriods.DimensionParameter = s_OvertimeNumberOfPeriods;
            s_CostOfOvertimePeriods.Group = 1;
            s_CostOfOvertimePeriods.DefaultValue = 0;

            // Parameters for daily planning evaluation
            // Constraints: driving, driving (consecutive), break, break (consecutive), total driving, total break, amplitude
            Parameter d_ValidateMinNumberRuns = glDocument.Config.CreateParameter();
            // Validation parameters have DriverDuty scope and UseType Validation. Procedure is a
            // comparison over D_ calculations and T_ limits, and Message holds a resource-style
            // key. None of them sets IsTime.
            d_ValidateMinNumberRuns.Name = "D_ValidateMinNumberRuns";
            d_ValidateMinNumberRuns.Title = Application.Current.Resources["D_ValidateMinNumberRuns"].ToString();
            d_ValidateMinNumberRuns.Description = "D_ValidateMinNumberRuns";
            d_ValidateMinNumberRuns.Message = "Validation_MinNumberRuns";
            d_ValidateMinNumberRuns.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinNumberRuns.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinNumberRuns.IsBaseParameter = true;
            // The expression refers to other parameters only by Name, so the strings must match
            // the Name fields exactly, including case.
            d_ValidateMinNumberRuns.Procedure = "D_NumberRuns >= T_MinNumberRuns";

            Parameter d_ValidateMaxNumberRuns = glDocument.Config.CreateParameter();
            d_ValidateMaxNumberRuns.Name = "D_ValidateMaxNumberRuns";
            d_ValidateMaxNumberRuns.Title = Application.Current.Resources["D_ValidateMaxNumberRuns"].ToString();
            d_ValidateMaxNumberRuns.Description = "D_ValidateMaxNumberRuns";
            d_ValidateMaxNumberRuns.Message = "Validation_MaxNumberRuns";
            d_ValidateMaxNumberRuns.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxNumberRuns.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxNumberRuns.IsBaseParameter = true;
            d_ValidateMaxNumberRuns.Procedure = "D_NumberRuns <= T_MaxNumberRuns";

            Parameter d_ValidateMinRunDuration = glDocument.Config.CreateParameter();
            d_ValidateMinRunDuration.Name = "D_ValidateMinRunDuration";
            d_ValidateMinRunDuration.Title = Application.Current.Resources["D_ValidateMinRunDuration"].ToString();
            d_ValidateMinRunDuration.Description = "D_ValidateMinRunDuration";
            d_ValidateMinRunDuration.Message = "Validation_MinRunDuration";
            d_ValidateMinRunDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinRunDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinRunDuration.IsBaseParameter = true;
            // The [i] suffix marks an expression applied to each element of the D_RunsDurations
            // vector.
            d_ValidateMinRunDuration.Procedure = "T_MinRunDuration <= D_RunsDurations[i]";

            Parameter d_ValidateMaxRunDuration = glDocument.Config.CreateParameter();
            d_ValidateMaxRunDuration.Name = "D_ValidateMaxRunDuration";
            d_ValidateMaxRunDuration.Title = Application.Current.Resources["D_ValidateMaxRunDuration"].ToString();
            d_ValidateMaxRunDuration.Description = "D_ValidateMaxRunDuration";
            d_ValidateMaxRunDuration.Message = "Validation_MaxRunDuration";
            d_ValidateMaxRunDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxRunDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxRunDuration.IsBaseParameter = true;
            d_ValidateMaxRunDuration.Procedure = "T_MaxRunDuration >= D_RunsDurations[i]";

            Parameter d_ValidateMinBreakDuration = glDocument.Config.CreateParameter();
            d_ValidateMinBreakDuration.Name = "D_ValidateMinBreakDuration";
            d_ValidateMinBreakDuration.Title = Application.Current.Resources["D_ValidateMinBreakDuration"].ToString();
            d_ValidateMinBreakDuration.Description = "D_ValidateMinBreakDuration";
            d_ValidateMinBreakDuration.Message = "Validation_MinBreakDuration";
            d_ValidateMinBreakDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinBreakDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinBreakDuration.IsBaseParameter = true;
            // Breaks are checked per element, like runs. The break limits have one element fewer
            // than the run limits.
            d_ValidateMinBreakDuration.Procedure = "T_MinBreakDuration <= D_BreaksDurations[i]";

            Parameter d_ValidateMaxBreakDuration = glDocument.Config.CreateParameter();
            d_ValidateMaxBreakDuration.Name = "D_ValidateMaxBreakDuration";
            d_ValidateMaxBreakDuration.Title = Application.Current.Resources["D_ValidateMaxBreakDuration"].ToString();
            d_ValidateMaxBreakDuration.Description = "D_ValidateMaxBreakDuration";
            d_ValidateMaxBreakDuration.Message = "Validation_MaxBreakDuration";
            d_ValidateMaxBreakDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxBreakDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxBreakDuration.IsBaseParameter = true;
            d_ValidateMaxBreakDuration.Procedure = "T_MaxBreakDuration >= D_BreaksDurations[i]";

            Parameter d_ValidateMaxSmallInterruptionDuration = glDocument.Config.CreateParameter();
            d_ValidateMaxSmallInterruptionDuration.Name = "D_ValidateMaxSmallInterruptionDuration";
            d_ValidateMaxSmallInterruptionDuration.Title = Application.Current.Resources["D_ValidateMaxSmallInterruptionDuration"].ToString();
            d_ValidateMaxSmallInterruptionDuration.Description = "D_ValidateMaxSmallInterruptionDuration";
            d_ValidateMaxSmallInterruptionDuration.Message = "Validation_MaxSmallInterruptionDuration";
            d_ValidateMaxSmallInterruptionDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxSmallInterruptionDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxSmallInterruptionDuration.IsBaseParameter = true;
            // A scalar limit compared with each small-interruption duration.
            d_ValidateMaxSmallInterruptionDuration.Procedure = "T_MaxDurationSmallInterruption >= D_SmallInterruptionsDurations[i]";

            // A Calculation rather than a Validation. Amplitude is the span from work start to
            // work end: starting at 21600 and ending at 55800 gives 34200.
            Parameter d_Amplitude = glDocument.Config.CreateParameter();
            d_Amplitude.Name = "D_Amplitude";
            d_Amplitude.Title = Application.Current.Resources["D_Amplitude"].ToString();
            d_Amplitude.Description = "D_Amplitude";
            d_Amplitude.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_Amplitude.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_Amplitude.IsBaseParameter = true;
            d_Amplitude.IsTime = true;
            d_Amplitude.Procedure = "D_WorkBlocksEndTime - D_WorkBlocksStartTime";

            Parameter d_ValidateMinAmplitude = glDocument.Config.CreateParameter();
            d_ValidateMinAmplitude.Name = "D_ValidateMinAmplitude";
            d_ValidateMinAmplitude.Title = Application.Current.Resources["D_ValidateMinAmplitude"].ToString();
            d_ValidateMinAmplitude.Description = "D_ValidateMinAmplitude";
            d_ValidateMinAmplitude.Message = "Validation_MinAmplitude";
            d_ValidateMinAmplitude.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinAmplitude.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinAmplitude.IsBaseParameter = true;
            // Reads D_Amplitude by name, so the calculation above must exist for this check to
            // have a value.
            d_ValidateMinAmplitude.Procedure = "D_Amplitude >= T_MinAmplitude";

            Parameter d_ValidateMaxAmplitude = glDocument.Config.CreateParameter();
            d_ValidateMaxAmplitude.Name = "D_ValidateMaxAmplitude";
            d_ValidateMaxAmplitude.Title = Application.Current.Resources["D_ValidateMaxAmplitude"].ToString();
            d_ValidateMaxAmplitude.Description = "D_ValidateMaxAmplitude";
            d_ValidateMaxAmplitude.Message = "Validation_MaxAmplitude";
            d_ValidateMaxAmplitude.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxAmplitude.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxAmplitude.IsBaseParameter = true;
            d_ValidateMaxAmplitude.Procedure = "D_Amplitude <= T_MaxAmplitude";

            Parameter d_ValidateMinDriveTime = glDocument.Config.CreateParameter();
            d_ValidateMinDriveTime.Name = "D_ValidateMinDriveTime";
            d_ValidateMinDriveTime.Title = Application.Current.Resources["D_ValidateMinDriveTime"].ToString();
            d_ValidateMinDriveTime.Description = "D_ValidateMinDriveTime";
            d_ValidateMinDriveTime.Message = "Validation_MinDriveTime";
            d_ValidateMinDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinDriveTime.IsBaseParameter = true;
            // Compares total driving, D_DrivingDuration, with the duty type's limits.
            d_ValidateMinDriveTime.Procedure = "D_DrivingDuration >= T_MinDriveTime";

            Parameter d_ValidateMaxDriveTime = glDocument.Config.CreateParameter();
            d_ValidateMaxDriveTime.Name = "D_ValidateMaxDriveTime";
            d_ValidateMaxDriveTime.Title = Application.Current.Resources["D_ValidateMaxDriveTime"].ToString();
            d_ValidateMaxDriveTime.Description = "D_ValidateMaxDriveTime";
            d_ValidateMaxDriveTime.Message = "Validation_MaxDriveTime";
            d_ValidateMaxDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxDriveTime.IsBaseParameter = true;
            d_ValidateMaxDriveTime.Procedure = "D_DrivingDuration <= T_MaxDriveTime";

            Parameter d_ValidateMinConsecutiveDriveTime = glDocument.Config.CreateParameter();
            d_ValidateMinConsecutiveDriveTime.Name = "D_ValidateMinConsecutiveDriveTime";
            d_ValidateMinConsecutiveDriveTime.Title = Application.Current.Resources["D_ValidateMinConsecutiveDriveTime"].ToString();
            d_ValidateMinConsecutiveDriveTime.Description = "D_ValidateMinConsecutiveDriveTime";
            d_ValidateMinConsecutiveDriveTime.Message = "Validation_MinConsecutiveDriveTime";
            d_ValidateMinConsecutiveDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinConsecutiveDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinConsecutiveDriveTime.IsBaseParameter = true;
            // The shortest vehicle portion must reach the minimum. A single short portion fails
            // the whole duty.
            d_ValidateMinConsecutiveDriveTime.Procedure = "D_MinConsecutiveDriveTime >= T_MinConsecutiveDriveTime";

            Parameter d_ValidateMaxConsecutiveDriveTime = glDocument.Config.CreateParameter();
            d_ValidateMaxConsecutiveDriveTime.Name = "D_ValidateMaxConsecutiveDriveTime";
            d_ValidateMaxConsecutiveDriveTime.Title = Application.Current.Resources["D_ValidateMaxConsecutiveDriveTime"].ToString();
            d_ValidateMaxConsecutiveDriveTime.Description = "D_ValidateMaxConsecutiveDriveTime";
            d_ValidateMaxConsecutiveDriveTime.Message = "Validation_MaxConsecutiveDriveTime";
            d_ValidateMaxConsecutiveDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxConsecutiveDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxConsecutiveDriveTime.IsBaseParameter = true;
            d_ValidateMaxConsecutiveDriveTime.Procedure = "D_MaxConsecutiveDriveTime <= T_MaxConsecutiveDriveTime";

            Parameter d_ValidateMinLunchTime = glDocument.Config.CreateParameter();
            d_ValidateMinLunchTime.Name = "D_ValidateMinLunchTime";
            d_ValidateMinLunchTime.Title = Application.Current.Resources["D_ValidateMinLunchTime"].ToString();
            d_ValidateMinLunchTime.Description = "D_ValidateMinLunchTime";
            d_ValidateMinLunchTime.Message = "Validation_MinLunchTime";
            d_ValidateMinLunchTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinLunchTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinLunchTime.IsBaseParameter = true;
            // Lunch and dinner durations pass when equal to T_MinMealTime (>=). D_MealsCost counts
            // only meals strictly longer (>), so a 1800 lunch with a 1800 minimum is valid but
            // adds no cost.
            d_ValidateMinLunchTime.Procedure = "D_LunchDurations[i] >= T_MinMealTime";

            Parameter d_ValidateMinDinnerTime = glDocument.Config.CreateParameter();
            d_ValidateMinDinnerTime.Name = "D_ValidateMinDinnerTime";
            d_ValidateMinDinnerTime.Title = Application.Current.Resources["D_ValidateMinDinnerTime"].ToString();
            d_ValidateMinDinnerTime.Description = "D_ValidateMinDinnerTime";
            d_ValidateMinDinnerTime.Message = "ValidateMinDinnerTime";
            d_ValidateMinDinnerTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinDinnerTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinDinnerTime.IsBaseParameter = true;
            d_ValidateMinDinnerTime.Procedure = "D_DinnerDurations[i] >= T_MinMealTime";

            Parameter d_ValidateMinNormalWorkTime = glDocument.Config.CreateParameter();
            d_ValidateMinNormalWorkTime.Name = "D_ValidateMinNormalWorkTime";
            d_ValidateMinNormalWorkTime.Title = Application.Current.Resources["D_ValidateMinNormalWorkTime"].ToString();
            d_ValidateMinNormalWorkTime.Description = "D_ValidateMinNormalWorkTime";
            d_ValidateMinNormalWorkTime.Message = "Validation_MinNormalWorkTime";
            d_ValidateMinNormalWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMinNormalWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMinNormalWorkTime.IsBaseParameter = true;
            // Normal and overtime work checks compare the calculated D_NormalWorkTime and
            // D_OvertimeWorkTime with the duty type's limits.
            d_ValidateMinNormalWorkTime.Procedure = "D_NormalWorkTime >= T_MinNormalWorkTime";

            Parameter d_ValidateMaxNormalWorkTime = glDocument.Config.CreateParameter();
            d_ValidateMaxNormalWorkTime.Name = "D_ValidateMaxNormalWorkTime";
            d_ValidateMaxNormalWorkTime.Title = Application.Current.Resources["D_ValidateMaxNormalWorkTime"].ToString();
            d_ValidateMaxNormalWorkTime.Description = "D_ValidateMaxNormalWorkTime";
            d_ValidateMaxNormalWorkTime.Message = "Validation_MaxNormalWorkTime";
            d_ValidateMaxNormalWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxNormalWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxNormalWorkTime.IsBaseParameter = true;
            d_ValidateMaxNormalWorkTime.Procedure = "D_NormalWorkTime <= T_MaxNormalWorkTime";

            Parameter d_ValidateMaxOvertimeWorkTime = glDocument.Config.CreateParameter();
            d_ValidateMaxOvertimeWorkTime.Name = "D_ValidateMaxOvertimeWorkTime";
            d_ValidateMaxOvertimeWorkTime.Title = Application.Current.Resources["D_ValidateMaxOvertimeWorkTime"].ToString();
            d_ValidateMaxOvertimeWorkTime.Description = "D_ValidateMaxOvertimeWorkTime";
            d_ValidateMaxOvertimeWorkTime.Message = "Validation_MaxOvertimeWorkTime";
            d_ValidateMaxOvertimeWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxOvertimeWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxOvertimeWorkTime.IsBaseParameter = true;
            d_ValidateMaxOvertimeWorkTime.Procedure = "D_OvertimeWorkTime <= T_MaxOvertimeWorkTime";

            Parameter d_ValidateMaxNumberSmallInterruptions = glDocument.Config.CreateParameter();
            d_ValidateMaxNumberSmallInterruptions.Name = "D_ValidateMaxNumberSmallInterruptions";
            d_ValidateMaxNumberSmallInterruptions.Title = Application.Current.Resources["D_ValidateMaxNumberSmallInterruptions"].ToString();
            d_ValidateMaxNumberSmallInterruptions.Description = "D_ValidateMaxNumberSmallInterruptions";
            d_ValidateMaxNumberSmallInterruptions.Message = "Validation_MaxNumberSmallInterruptions";
            d_ValidateMaxNumberSmallInterruptions.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxNumberSmallInterruptions.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxNumberSmallInterruptions.IsBaseParameter = true;
            d_ValidateMaxNumberSmallInterruptions.Procedure = "D_NumberSmallInterruptions <= T_MaxNumberSmallInterruptions";

            Parameter d_ValidateMaxNumberSmallInterruptionsByRun = glDocument.Config.CreateParameter();
            d_ValidateMaxNumberSmallInterruptionsByRun.Name = "D_ValidateMaxNumberSmallInterruptionsByRun";
            d_ValidateMaxNumberSmallInterruptionsByRun.Title = Application.Current.Resources["D_ValidateMaxNumberSmallInterruptionsByRun"].ToString();
            d_ValidateMaxNumberSmallInterruptionsByRun.Description = "D_ValidateMaxNumberSmallInterruptionsByRun";
            d_ValidateMaxNumberSmallInterruptionsByRun.Message = "Validation_MaxNumberSmallInterruptionsByRun";
            d_ValidateMaxNumberSmallInterruptionsByRun.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxNumberSmallInterruptionsByRun.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxNumberSmallInterruptionsByRun.IsBaseParameter = true;
            // The per-run checks index both sides with [i], so they compare element by element.
            d_ValidateMaxNumberSmallInterruptionsByRun.Procedure = "D_NumberSmallInterruptionsByRun[i] <= T_MaxNumberSmallInterruptionsByRun[i]";

            Parameter d_ValidateMaxNumberVehicleChanges = glDocument.Config.CreateParameter();
            d_ValidateMaxNumberVehicleChanges.Name = "D_ValidateMaxNumberVehicleChanges";
            d_ValidateMaxNumberVehicleChanges.Title = Application.Current.Resources["D_ValidateMaxNumberVehicleChanges"].ToString();
            d_ValidateMaxNumberVehicleChanges.Description = "D_ValidateMaxNumberVehicleChanges";
            d_ValidateMaxNumberVehicleChanges.Message = "Validation_MaxNumberVehicleChanges";
            d_ValidateMaxNumberVehicleChanges.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxNumberVehicleChanges.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxNumberVehicleChanges.IsBaseParameter = true;
            // Total vehicle changes per duty against T_MaxNumberVehicleChanges.
            d_ValidateMaxNumberVehicleChanges.Procedure = "D_NumberVehicleChanges <= T_MaxNumberVehicleChanges";

            Parameter d_ValidateMaxNumberVehicleChangesByRun = glDocument.Config.CreateParameter();
            d_ValidateMaxNumberVehicleChangesByRun.Name = "D_ValidateMaxNumberVehicleChangesByRun";
            d_ValidateMaxNumberVehicleChangesByRun.Title = Application.Current.Resources["D_ValidateMaxNumberVehicleChangesByRun"].ToString();
            d_ValidateMaxNumberVehicleChangesByRun.Description = "D_ValidateMaxNumberVehicleChangesByRun";
            d_ValidateMaxNumberVehicleChangesByRun.Message = "Validation_MaxNumberVehicleChangesByRun";
            d_ValidateMaxNumberVehicleChangesByRun.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_ValidateMaxNumberVehicleChangesByRun.UseType = (int)LanvoLor.Domain.ParameterUseType.Validation;
            d_ValidateMaxNumberVehicleChangesByRun.IsBaseParameter = true;
            d_ValidateMaxNumberVehicleChangesByRun.Procedure = "D_NumberVehicleChangesByRun[i] <= T_MaxNumberVehicleChangesByRun[i]";

            ///////// Other Parameters for daily planning evaluation
            // General

            // TotalDistance
            Parameter d_TotalDistance = glDocument.Config.CreateParameter();
            d_TotalDistance.Name = "D_TotalDistance";
            d_TotalDistance.Title = Application.Current.Resources["D_TotalDistance"].ToString();
            d_TotalDistance.Description = "D_TotalDistanceDescription";
            d_TotalDistance.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_TotalDistance.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_TotalDistance.IsBaseParameter = true;
            d_TotalDistance.IsTime = false;
            // Sums the two distance figures. The commercial and empty distances are read by name
            // from the duty.
            d_TotalDistance.Procedure = "D_CommercialDistance + D_EmptyDistance";

            // CommercialDuration
            Parameter d_CommercialDuration = glDocument.Config.CreateParameter();
            d_CommercialDuration.Name = "D_CommercialDuration";
            d_CommercialDuration.Title = Application.Current.Resources["D_CommercialDuration"].ToString();
            d_CommercialDuration.Description = "D_CommercialDurationDescription";
            d_CommercialDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_CommercialDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_CommercialDuration.IsBaseParameter = true;
            d_CommercialDuration.IsTime = true;
            // Adds end minus start over every commercial trip: trips of 3000 and 2400 give 5400.
            d_CommercialDuration.Procedure = "sum(D_CommercialTripsEndTimes[i] - D_CommercialTripsStartTimes[i])";

            // EmptyDuration
            Parameter d_EmptyDuration = glDocument.Config.CreateParameter();
            d_EmptyDuration.Name = "D_EmptyDuration";
            d_EmptyDuration.Title = Application.Current.Resources["D_EmptyDuration"].ToString();
            d_EmptyDuration.Description = "D_EmptyDurationDescription";
            d_EmptyDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_EmptyDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_EmptyDuration.IsBaseParameter = true;
            d_EmptyDuration.IsTime = true;
            // Same per-trip sum for empty trips.
            d_EmptyDuration.Procedure = "sum(D_EmptyTripsEndTimes[i] - D_EmptyTripsStartTimes[i])";

            // InTripDuration
            Parameter d_InTripDuration = glDocument.Config.CreateParameter();
            d_InTripDuration.Name = "D_InTripDuration";
            d_InTripDuration.Title = Application.Current.Resources["D_InTripDuration"].ToString();
            d_InTripDuration.Description = "D_InTripDurationDescription";
            d_InTripDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_InTripDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_InTripDuration.IsBaseParameter = true;
            d_InTripDuration.IsTime = true;
            // Time spent in trips, built from the two calculations above rather than from the raw
            // trip times.
            d_InTripDuration.Procedure = "D_CommercialDuration + D_EmptyDuration";

            // DrivingDuration
            Parameter d_DrivingDuration = glDocument.Config.CreateParameter();
            d_DrivingDuration.Name = "D_DrivingDuration";
            d_DrivingDuration.Title = Application.Current.Resources["D_DrivingDuration"].ToString();
            d_DrivingDuration.Description = "D_DrivingDurationDescription";
            d_DrivingDuration.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_DrivingDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_DrivingDuration.IsBaseParameter = true;
            d_DrivingDuration.IsTime = true;
            // Sums the lengths of vehicle portions. The min and max calculations below use the
            // same differences: portions of 7200 and 5400 give driving 12600, min 5400 and max
            // 7200.
            d_DrivingDuration.Procedure = "sum(D_VehiclePortionsEndTimes[i]-D_VehiclePortionsStartTimes[i])";

            // MinConsecutiveDriveTime
            Parameter d_MinConsecutiveDriveTime = glDocument.Config.CreateParameter();
            d_MinConsecutiveDriveTime.Name = "D_MinConsecutiveDriveTime";
            d_MinConsecutiveDriveTime.Title = Application.Current.Resources["D_MinConsecutiveDriveTime"].ToString();
            d_MinConsecutiveDriveTime.Description = "D_MinConsecutiveDriveTimeDescription";
            d_MinConsecutiveDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_MinConsecutiveDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_MinConsecutiveDriveTime.IsBaseParameter = true;
            d_MinConsecutiveDriveTime.IsTime = true;
            // Shortest single vehicle portion, compared with T_MinConsecutiveDriveTime.
            d_MinConsecutiveDriveTime.Procedure = "min(D_VehiclePortionsEndTimes[i]-D_VehiclePortionsStartTimes[i])";

            // MaxConsecutiveDriveTime
            Parameter d_MaxConsecutiveDriveTime = glDocument.Config.CreateParameter();
            d_MaxConsecutiveDriveTime.Name = "D_MaxConsecutiveDriveTime";
            d_MaxConsecutiveDriveTime.Title = Application.Current.Resources["D_MaxConsecutiveDriveTime"].ToString();
            d_MaxConsecutiveDriveTime.Description = "D_MaxConsecutiveDriveTimeDescription";
            d_MaxConsecutiveDriveTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_MaxConsecutiveDriveTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_MaxConsecutiveDriveTime.IsBaseParameter = true;
            d_MaxConsecutiveDriveTime.IsTime = true;
            // Longest single vehicle portion, compared with T_MaxConsecutiveDriveTime.
            d_MaxConsecutiveDriveTime.Procedure = "max(D_VehiclePortionsEndTimes[i]-D_VehiclePortionsStartTimes[i])";

            // NormalWorkTime
            Parameter d_NormalWorkTime = glDocument.Config.CreateParameter();
            d_NormalWorkTime.Name = "D_NormalWorkTime";
            d_NormalWorkTime.Title = Application.Current.Resources["D_NormalWorkTime"].ToString();
            d_NormalWorkTime.Description = "D_NormalWorkTime";
            d_NormalWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_NormalWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_NormalWorkTime.IsBaseParameter = true;
            d_NormalWorkTime.IsTime = true;
            // Normal time is whatever is not overtime. With total 30600 and overtime 1800, it is
            // 28800.
            d_NormalWorkTime.Procedure = "D_TotalWorkTime-D_OvertimeWorkTime";

            // DayOvertimeWorkTime
            Parameter d_DayOvertimeWorkTime = glDocument.Config.CreateParameter();
            d_DayOvertimeWorkTime.Name = "D_DayOvertimeWorkTime";
            d_DayOvertimeWorkTime.Title = Application.Current.Resources["D_DayOvertimeWorkTime"].ToString();
            d_DayOvertimeWorkTime.Description = "D_DayOvertimeWorkTimeDescription";
            d_DayOvertimeWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_DayOvertimeWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_DayOvertimeWorkTime.IsBaseParameter = true;
            d_DayOvertimeWorkTime.IsTime = true;
            // Splits overtime into day and night parts. Whatever D_NightOvertimeWorkTime does not
            // claim counts as day overtime.
            d_DayOvertimeWorkTime.Procedure = "D_OvertimeWorkTime-D_NightOvertimeWorkTime";

            // NightOvertimeWorkTime
            Parameter d_NightOvertimeWorkTime = glDocument.Config.CreateParameter();
            d_NightOvertimeWorkTime.Name = "D_NightOvertimeWorkTime";
            d_NightOvertimeWorkTime.Title = Application.Current.Resources["D_NightOvertimeWorkTime"].ToString();
            d_NightOvertimeWorkTime.Description = "D_NightOvertimeWorkTime";
            d_NightOvertimeWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_NightOvertimeWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_NightOvertimeWorkTime.IsBaseParameter = true;
            d_NightOvertimeWorkTime.IsTime = true;
            // Two sums over work portions, joined by + (the \r\n and spaces become part of the
            // expression text). The first takes the part after D_OvertimeWorkTimeStartTime and
            // before S_NightShiftEndTime. The second takes the part ending after
            // S_NightShiftStartTime, from the latest of portion start, overtime start and night
            // start. For overtime from 82800, a portion from 79200 to 86400 and night from 79200,
            // the second sum gives 86400 − 82800 = 3600.
            d_NightOvertimeWorkTime.Procedure = "sum(if(D_PortionsEndTimes[i]>D_OvertimeWorkTimeStartTime&D_PortionsStartTimes[i]<S_NightShiftEndTime&D_OvertimeWorkTimeStartTime<S_NightShiftEndTime,min(D_PortionsEndTimes[i],S_NightShiftEndTime)-max(D_PortionsStartTimes[i],D_OvertimeWorkTimeStartTime),0))+\r\n" +
                                                "                                                       sum(if(D_PortionsEndTimes[i]>D_OvertimeWorkTimeStartTime&D_PortionsEndTimes[i]>S_NightShiftStartTime,max(D_PortionsEndTimes[i],D_OvertimeWorkTimeStartTime)-max(D_PortionsStartTimes[i],D_OvertimeWorkTimeStartTime,S_NightShiftStartTime),0))";

            // NightNormalWorkTime
            Parameter d_NightNormalWorkTime = glDocument.Config.CreateParameter();
            d_NightNormalWorkTime.Name = "D_NightNormalWorkTime";
            d_NightNormalWorkTime.Title = Application.Current.Resources["D_NightNormalWorkTime"].ToString();
            d_NightNormalWorkTime.Description = "D_NightNormalWorkTime";
            d_NightNormalWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_NightNormalWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_NightNormalWorkTime.IsBaseParameter = true;
            d_NightNormalWorkTime.IsTime = true;
            // Night work before overtime. The first sum takes portions starting before
            // S_NightShiftEndTime, clipped there and at the overtime start. The second takes
            // portions ending after S_NightShiftStartTime. isNaN switches on whether there is an
            // overtime start. With no overtime and night ending at 21600, a portion from 18000 to
            // 28800 contributes 21600 − 18000 = 3600.
            d_NightNormalWorkTime.Procedure = "sum(if(D_PortionsStartTimes[i]<S_NightShiftEndTime,if(isNaN(D_OvertimeWorkTimeStartTime),min(D_PortionsEndTimes[i],S_NightShiftEndTime)-D_PortionsStartTimes[i],min(D_PortionsEndTimes[i],S_NightShiftEndTime,D_OvertimeWorkTimeStartTime)-D_PortionsStartTimes[i]),0))" +
                                              "+sum(if(D_PortionsEndTimes[i]>S_NightShiftStartTime,if(isNaN(D_OvertimeWorkTimeStartTime),D_PortionsEndTimes[i]-max(S_NightShiftStartTime,D_PortionsStartTimes[i]),if(D_OvertimeWorkTimeStartTime>S_NightShiftStartTime,min(D_OvertimeWorkTimeStartTime,D_PortionsEndTimes[i])-max(S_NightShiftStartTime,D_PortionsStartTimes[i]),0)),0))";

            // OvertimeWorkTime
            Parameter d_OvertimeWorkTime = glDocument.Config.CreateParameter();
            d_OvertimeWorkTime.Name = "D_OvertimeWorkTime";
            d_OvertimeWorkTime.Title = Application.Current.Resources["D_OvertimeWorkTime"].ToString();
            d_OvertimeWorkTime.Description = "D_OvertimeWorkTime";
            d_OvertimeWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_OvertimeWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_OvertimeWorkTime.IsBaseParameter = true;
            d_OvertimeWorkTime.IsTime = true;
            // Overtime is the excess over T_MaxNormalWorkTime, floored at 0. With total 30600 and
            // a limit of 28800 it is 1800. With total 27000 it is 0.
            d_OvertimeWorkTime.Procedure = "if(D_TotalWorkTime>T_MaxNormalWorkTime,D_TotalWorkTime-T_MaxNormalWorkTime,0)";

            // TotalWorkTime
            Parameter d_TotalWorkTime = glDocument.Config.CreateParameter();
            d_TotalWorkTime.Name = "D_TotalWorkTime";
            d_TotalWorkTime.Title = Application.Current.Resources["D_TotalWorkTime"].ToString();
            d_TotalWorkTime.Description = "D_TotalWorkTimeDescription";
            d_TotalWorkTime.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_TotalWorkTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_TotalWorkTime.IsBaseParameter = true;
            d_TotalWorkTime.IsTime = true;
            // Total work is the sum of run durations, and the normal/overtime split starts from
            // it.
            d_TotalWorkTime.Procedure = "sum(D_RunsDurations[i])";

            // DayOvertimeWorkTimePeriods
            Parameter d_DayOvertimeWorkTimePeriods = glDocument.Config.CreateParameter();
            d_DayOvertimeWorkTimePeriods.Name = "D_DayOvertimeWorkTimePeriods";
            d_DayOvertimeWorkTimePeriods.Title = Application.Current.Resources["D_DayOvertimeWorkTimePeriods"].ToString();
            d_DayOvertimeWorkTimePeriods.Description = "D_DayOvertimeWorkTimePeriodsDescription";
            d_DayOvertimeWorkTimePeriods.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_DayOvertimeWorkTimePeriods.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_DayOvertimeWorkTimePeriods.IsBaseParameter = true;
            // The vector is sized by the DutyType S_OvertimeNumberOfPeriods, so its length follows
            // each duty type's count.
            d_DayOvertimeWorkTimePeriods.DimensionParameter = s_OvertimeNumberOfPeriods;
            d_DayOvertimeWorkTimePeriods.IsTime = true;
            d_DayOvertimeWorkTimePeriods.IsHidden = false;
            // Element 0 caps day overtime at S_MaxDurationOfOvertimePeriods[0]: 5400 of overtime
            // with a first-period maximum of 3600 gives 3600. Later elements refer to earlier
            // elements of this same vector through vop(...,0,[i-1],+), so elements must be
            // evaluated in index order.
            d_DayOvertimeWorkTimePeriods.Procedure = "if([i]==0,if(D_DayOvertimeWorkTime>"
                                                        + "S_MaxDurationOfOvertimePeriods[0],S_MaxDurationOfOvertimePeriods[0],D_DayOvertimeWorkTime),"
                                                       + "if(D_DayOvertimeWorkTime>S_MaxDurationOfOvertimePeriods[i]+val(vop(D_DayOvertimeWorkTimePeriods,0,[i-1],+),0),val(S_MaxDurationOfOvertimePeriods[i],D_DayOvertimeWorkTime),D_DayOvertimeWorkTime-val(vop(D_DayOvertimeWorkTimePeriods,0,[i-1],+),0)))";
            
            // NightNormalPeriodCost
            Parameter d_NightNormalPeriodCost = glDocument.Config.CreateParameter();
            d_NightNormalPeriodCost.Name = "D_NightNormalPeriodCost";
            d_NightNormalPeriodCost.Title = Application.Current.Resources["D_NightNormalPeriodCost"].ToString();
            d_NightNormalPeriodCost.Description = "D_NightNormalPeriodCost";
            d_NightNormalPeriodCost.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_NightNormalPeriodCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_NightNormalPeriodCost.IsBaseParameter = true;
            d_NightNormalPeriodCost.IsTime = false;
            // Converts night normal time to hours and multiplies by the hourly surcharge.
            // val(...,0) treats a missing night time as 0: 5400 at a rate of 10 gives 15.
            d_NightNormalPeriodCost.Procedure = "((val(D_NightNormalWorkTime,0)/3600)*S_AdditionalCostNormalNocturnalWorkHour)";
    
            // NightOvertimeWorkTimeCost
            Parameter d_NightOvertimeWorkTimeCost = glDocument.Config.CreateParameter();
            d_NightOvertimeWorkTimeCost.Name = "D_NightOvertimeWorkTimeCost";
            d_NightOvertimeWorkTimeCost.Title = Application.Current.Resources["D_NightOvertimeWorkTimeCost"].ToString();
            d_NightOvertimeWorkTimeCost.Description = "D_NightOvertimeWorkTimeCost";
            d_NightOvertimeWorkTimeCost.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_NightOvertimeWorkTimeCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_NightOvertimeWorkTimeCost.IsBaseParameter = true;
            d_NightOvertimeWorkTimeCost.IsTime = false;
            // Same arithmetic for night overtime with the overtime night rate.
            d_NightOvertimeWorkTimeCost.Procedure = "((val(D_NightOvertimeWorkTime,0)/3600)*S_AdditionalCostOvertimeNocturnalWorkHour)";
    
            // OvertimePeriodsCost
            Parameter d_OvertimePeriodsCost = glDocument.Config.CreateParameter();
            d_OvertimePeriodsCost.Name = "D_OvertimePeriodsCost";
            d_OvertimePeriodsCost.Title = Application.Current.Resources["D_OvertimePeriodsCost"].ToString();
            d_OvertimePeriodsCost.Description = "D_OvertimePeriodsCost";
            d_OvertimePeriodsCost.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_OvertimePeriodsCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_OvertimePeriodsCost.IsBaseParameter = true;
            d_OvertimePeriodsCost.IsTime = false;
            // Each period's hours times that period's cost, plus the night overtime cost. Periods
            // of 3600 and 1800 at costs 12 and 15 give 12 + 7.5 = 19.5 before the night part.
            d_OvertimePeriodsCost.Procedure = "val(sum((D_DayOvertimeWorkTimePeriods[i]/3600)*S_CostOfOvertimePeriods[i])+D_NightOvertimeWorkTimeCost,0)";
    
            // MealsCost
            Parameter d_MealsCost = glDocument.Config.CreateParameter();
            d_MealsCost.Name = "D_MealsCost";
            d_MealsCost.Title = Application.Current.Resources["D_MealsCost"].ToString();
            d_MealsCost.Description = "D_MealsCostDescription";
            d_MealsCost.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_MealsCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_MealsCost.IsBaseParameter = true;
            d_MealsCost.IsTime = false;
            // Adds G_LunchCost for each lunch and G_DinnerCost for each dinner longer than
            // T_MinMealTime. With the seeded 5 and 10, one of each gives 15.
            d_MealsCost.Procedure = "val(sum(if(D_LunchDurations[i]>T_MinMealTime,G_LunchCost,0))+sum(if(D_DinnerDurations[i]>T_MinMealTime,G_DinnerCost,0)),0)";

            // TotalCost
            Parameter d_TotalCost = glDocument.Config.CreateParameter();
            d_TotalCost.Name = "D_TotalCost";
            d_TotalCost.Title = Application.Current.Resources["D_TotalCost"].ToString();
            d_TotalCost.Description = "D_TotalCostDescription";
            d_TotalCost.Scope = (int)LanvoLor.Domain.ParameterScope.DriverDuty;
            d_TotalCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            d_TotalCost.IsBaseParameter = true;
            d_TotalCost.IsTime = false;
            // Fixed cost plus meals, overtime periods and night normal cost. Under the seeded
            // globals a duty with one qualifying lunch and dinner and no night work or overtime
            // costs 1000 + 15 + 0 + 0 = 1015.
            d_TotalCost.Procedure = "S_DriverFixCost + D_MealsCost + val(D_OvertimePeriodsCost,0) + D_NightNormalPeriodCost";


            // Parameters by vehicle

            // TotalDistance
            Parameter v_TotalDistance = glDocument.Config.CreateParameter();
            // Vehicle-duty calculations follow. They have VehicleDuty scope and read V_ inputs
            // such as V_Consumption, V_Emissions and V_FixedCost by name.
            v_TotalDistance.Name = "V_TotalDistance";
            v_TotalDistance.Title = Application.Current.Resources["V_TotalDistance"].ToString();
            v_TotalDistance.Description = "V_TotalDistanceDescription";
            v_TotalDistance.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_TotalDistance.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_TotalDistance.IsBaseParameter = true;
            v_TotalDistance.IsTime = false;
            v_TotalDistance.Procedure = "V_CommercialDistance+V_EmptyDistance";

            // CommercialDuration
            Parameter v_CommercialDuration = glDocument.Config.CreateParameter();
            v_CommercialDuration.Name = "V_CommercialDuration";
            v_CommercialDuration.Title = Application.Current.Resources["V_CommercialDuration"].ToString();
            v_CommercialDuration.Description = "V_CommercialDurationDescription";
            v_CommercialDuration.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_CommercialDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_CommercialDuration.IsBaseParameter = true;
            v_CommercialDuration.IsTime = true;
            // Sums the commercial trip durations of the vehicle duty, like D_CommercialDuration
            // does for a driver duty.
            v_CommercialDuration.Procedure = "sum(V_CommercialTripsEndTimes[i]-V_CommercialTripsStartTimes[i])";

            // EmptyDuration
            Parameter v_EmptyDuration = glDocument.Config.CreateParameter();
            v_EmptyDuration.Name = "V_EmptyDuration";
            v_EmptyDuration.Title = Application.Current.Resources["V_EmptyDuration"].ToString();
            v_EmptyDuration.Description = "V_EmptyDurationDescription";
            v_EmptyDuration.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_EmptyDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_EmptyDuration.IsBaseParameter = true;
            v_EmptyDuration.IsTime = true;
            // Same per-trip sum for empty trips.
            v_EmptyDuration.Procedure = "sum(V_EmptyTripsEndTimes[i]-V_EmptyTripsStartTimes[i])";

            // ~SupportDuration
            Parameter v_SupportDuration = glDocument.Config.CreateParameter();
            v_SupportDuration.Name = "V_SupportDuration";
            v_SupportDuration.Title = Application.Current.Resources["V_SupportDuration"].ToString();
            v_SupportDuration.Description = "V_SupportDurationDescription";
            v_SupportDuration.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_SupportDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_SupportDuration.IsBaseParameter = true;
            v_SupportDuration.IsTime = true;
            // Adds the gap between a trip and the one before it when both lie in the same portion.
            // Trips ending at 30000 and starting again at 30600 in one portion add 600. Gaps
            // across portions are skipped.
            v_SupportDuration.Procedure = "sum(if(V_TripsPortions[i-1]==V_TripsPortions[i],V_TripsStartTimes[i]-V_TripsEndTimes[i-1],0))";

            // V_TotalDuration
            Parameter v_TotalDuration = glDocument.Config.CreateParameter();
            v_TotalDuration.Name = "V_TotalDuration";
            v_TotalDuration.Title = Application.Current.Resources["V_TotalDuration"].ToString();
            v_TotalDuration.Description = "V_TotalDurationDescription";
            v_TotalDuration.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_TotalDuration.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_TotalDuration.IsBaseParameter = true;
            v_TotalDuration.IsTime = true;
            // Total vehicle time is commercial plus empty plus the in-portion gaps from
            // V_SupportDuration.
            v_TotalDuration.Procedure = "V_CommercialDuration+V_EmptyDuration+V_SupportDuration";

            // V_CommercialConsumption
            Parameter v_CommercialConsumption = glDocument.Config.CreateParameter();
            v_CommercialConsumption.Name = "V_CommercialConsumption";
            v_CommercialConsumption.Title = Application.Current.Resources["V_CommercialConsumption"].ToString();
            v_CommercialConsumption.Description = "V_CommercialConsumptionDescription";
            v_CommercialConsumption.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_CommercialConsumption.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_CommercialConsumption.IsBaseParameter = true;
            v_CommercialConsumption.IsTime = false;
            // Consumption is V_Consumption per hundred times the distance divided by 1000. A rate
            // of 40 over 150000 gives 0.4 × 150 = 60.
            v_CommercialConsumption.Procedure = "(V_Consumption/100)*(V_CommercialDistance/1000.0)";

            // V_EmptyConsumption
            Parameter v_EmptyConsumption = glDocument.Config.CreateParameter();
            v_EmptyConsumption.Name = "V_EmptyConsumption";
            v_EmptyConsumption.Title = Application.Current.Resources["V_EmptyConsumption"].ToString();
            v_EmptyConsumption.Description = "V_EmptyConsumptionDescription";
            v_EmptyConsumption.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_EmptyConsumption.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_EmptyConsumption.IsBaseParameter = true;
            v_EmptyConsumption.IsTime = false;
            // Same formula applied to empty distance.
            v_EmptyConsumption.Procedure = "(V_Consumption/100)*(V_EmptyDistance/1000.0)";

            // V_TotalEmissions
            Parameter v_TotalEmissions = glDocument.Config.CreateParameter();
            v_TotalEmissions.Name = "V_TotalEmissions";
            v_TotalEmissions.Title = Application.Current.Resources["V_TotalEmissions"].ToString();
            v_TotalEmissions.Description = "V_TotalEmissionsDescription";
            v_TotalEmissions.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_TotalEmissions.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_TotalEmissions.IsBaseParameter = true;
            v_TotalEmissions.IsTime = false;
            // Emissions per thousand distance units times total distance: 1.2 over 200000 gives
            // 240.
            v_TotalEmissions.Procedure = "V_Emissions*(V_TotalDistance/1000.0)";

            // V_CommercialSpeed
            Parameter v_CommercialSpeed = glDocument.Config.CreateParameter();
            v_CommercialSpeed.Name = "V_CommercialSpeed";
            v_CommercialSpeed.Title = Application.Current.Resources["V_CommercialSpeed"].ToString();
            v_CommercialSpeed.Description = "V_CommercialSpeedDescription";
            v_CommercialSpeed.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_CommercialSpeed.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_CommercialSpeed.IsBaseParameter = true;
            v_CommercialSpeed.IsTime = false;
            // Distance over duration scaled by 3600: 150000 over 10800 gives 150 × 3600 / 10800 =
            // 50.
            v_CommercialSpeed.Procedure = "((V_CommercialDistance/1000.0)*3600)/V_CommercialDuration";

            // V_EmptySpeed
            Parameter v_EmptySpeed = glDocument.Config.CreateParameter();
            v_EmptySpeed.Name = "V_EmptySpeed";
            v_EmptySpeed.Title = Application.Current.Resources["V_EmptySpeed"].ToString();
            v_EmptySpeed.Description = "V_EmptySpeedDescription";
            v_EmptySpeed.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_EmptySpeed.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_EmptySpeed.IsBaseParameter = true;
            v_EmptySpeed.IsTime = false;
            // Same scaling for empty trips.
            v_EmptySpeed.Procedure = "((V_EmptyDistance/1000.0)*3600)/V_EmptyDuration";

            // V_AverageSpeed
            Parameter v_AverageSpeed = glDocument.Config.CreateParameter();
            v_AverageSpeed.Name = "V_AverageSpeed";
            v_AverageSpeed.Title = Application.Current.Resources["V_AverageSpeed"].ToString();
            v_AverageSpeed.Description = "V_AverageSpeedDescription";
            v_AverageSpeed.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_AverageSpeed.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_AverageSpeed.IsBaseParameter = true;
            v_AverageSpeed.IsTime = false;
            // A distance-weighted mean of the two speeds. 50 over 150000 and 30 over 50000 give
            // (7,500,000 + 1,500,000) / 200000 = 45.
            v_AverageSpeed.Procedure = "(V_CommercialSpeed*V_CommercialDistance+V_EmptySpeed*V_EmptyDistance)/(V_CommercialDistance + V_EmptyDistance)";

            // V_CommercialCost
            Parameter v_CommercialCost = glDocument.Config.CreateParameter();
            v_CommercialCost.Name = "V_CommercialCost";
            v_CommercialCost.Title = Application.Current.Resources["V_CommercialCost"].ToString();
            v_CommercialCost.Description = "V_CommercialCostDescription";
            v_CommercialCost.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_CommercialCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_CommercialCost.IsBaseParameter = true;
            v_CommercialCost.IsTime = false;
            // Energy cost times consumption. The empty variant below uses the same formula.
            v_CommercialCost.Procedure = "V_EnergySourceCost*V_CommercialConsumption";

            // V_EmptyCost
            Parameter v_EmptyCost = glDocument.Config.CreateParameter();
            v_EmptyCost.Name = "V_EmptyCost";
            v_EmptyCost.Title = Application.Current.Resources["V_EmptyCost"].ToString();
            v_EmptyCost.Description = "V_EmptyCostDescription";
            v_EmptyCost.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_EmptyCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_EmptyCost.IsBaseParameter = true;
            v_EmptyCost.IsTime = false;
            // Cost of empty running: energy cost times empty consumption.
            v_EmptyCost.Procedure = "V_EnergySourceCost*V_EmptyConsumption";

            // V_TotalCost
            Parameter v_TotalCost = glDocument.Config.CreateParameter();
            v_TotalCost.Name = "V_TotalCost";
            v_TotalCost.Title = Application.Current.Resources["V_TotalCost"].ToString();
            v_TotalCost.Description = "V_TotalCostDescription";
            v_TotalCost.Scope = (int)LanvoLor.Domain.ParameterScope.VehicleDuty;
            v_TotalCost.UseType = (int)LanvoLor.Domain.ParameterUseType.Calculation;
            v_TotalCost.IsBaseParameter = true;
            v_TotalCost.IsTime = false;
            // Sums V_FixedCost with the two energy costs.
            v_TotalCost.Procedure = "V_FixedCost + V_CommercialCost + V_EmptyCost";
        }

        /// <summary>
        /// Adds G_MaxDelayTime as a Global, Group 2 time parameter with default and seeded value 0,
        /// but only when no parameter of that Name exists yet. It is internal so other code in the
        /// assembly can call it on its own, apart from SetBaseParameters.
        /// </summary>
        internal static void SetMaxDelayTime(GlDocument glDocument)
        {
            // Matches on Name only, across all scopes. Any parameter called G_MaxDelayTime,
            // whatever its Scope, prevents creation.
            if (glDocument.Config.Parameters.FirstOrDefault(p => p.Name == "G_MaxDelayTime") == null)
            {
                Parameter g_MaxDelayTime = glDocument.Config.CreateParameter();
                g_MaxDelayTime.Name = "G_MaxDelayTime";
                g_MaxDelayTime.Title = Application.Current.Resources["G_MaxDelayTime"].ToString();
                g_MaxDelayTime.Description = "G_MaxDelayTime";
                g_MaxDelayTime.Scope = (int)LanvoLor.Domain.ParameterScope.Global;
                g_MaxDelayTime.UseType = (int)LanvoLor.Domain.ParameterUseType.Value;
                g_MaxDelayTime.IsTime = true;
                g_MaxDelayTime.IsBaseParameter = true;
                g_MaxDelayTime.Dimension = 1;
                g_MaxDelayTime.DefaultValue = 0;
                g_MaxDelayTime.Group = 2;
                LanvoLor.Domain.Schedule.ParameterValue pv_MaxDelayTime = glDocument.Schedule.CreateParameterValue();
                pv_MaxDelayTime.Parameter = g_MaxDelayTime;
                pv_MaxDelayTime.Value = g_MaxDelayTime.DefaultValue;
            }
        }


        /// <summary>
        /// Builds three DutyType parameters of UseType Enumerator, each with numbered choices whose
        /// display names come from application resources. Returns them in creation order. They are
        /// created through the given Config, so ignoring the list still leaves them there.
        /// </summary>
        public static List<Parameter> CreateDriverDutyTypeEnumerators(LanvoLor.Domain.Config.Config config)
        {
            List<Parameter> parameters = new List<Parameter>();

            Parameter t_AssignmentOfCrewTravelTimes = config.CreateParameter();
            t_AssignmentOfCrewTravelTimes.Name = "T_AssignmentOfCrewTravelTimes";
            t_AssignmentOfCrewTravelTimes.Title = Application.Current.Resources["T_AssignmentOfCrewTravelTimes"].ToString();
            t_AssignmentOfCrewTravelTimes.Description = "T_AssignmentOfCrewTravelTimes";
            t_AssignmentOfCrewTravelTimes.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_AssignmentOfCrewTravelTimes.UseType = (int)LanvoLor.Domain.ParameterUseType.Enumerator;
            t_AssignmentOfCrewTravelTimes.IsBaseParameter = true;
            // Enumerator Name holds the looked-up resource text, not a key, so it follows the
            // application's language when created. Value is the numeric code: 0 to 3 here.
            ParameterEnumerator t_AssignmentOfCrewTravelTimesEnumerator01 = t_AssignmentOfCrewTravelTimes.CreateParameterEnumerator();
            t_AssignmentOfCrewTravelTimesEnumerator01.Name = Application.Current.Resources["AssignmentOfCrewTravelTimes_DoNotSet"].ToString();
            t_AssignmentOfCrewTravelTimesEnumerator01.Value = 0;
            ParameterEnumerator t_AssignmentOfCrewTravelTimesEnumerator02 = t_AssignmentOfCrewTravelTimes.CreateParameterEnumerator();
            t_AssignmentOfCrewTravelTimesEnumerator02.Name = Application.Current.Resources["AssignmentOfCrewTravelTimes_InTheBeginning"].ToString();
            t_AssignmentOfCrewTravelTimesEnumerator02.Value = 1;
            ParameterEnumerator t_AssignmentOfCrewTravelTimesEnumerator03 = t_AssignmentOfCrewTravelTimes.CreateParameterEnumerator();
            t_AssignmentOfCrewTravelTimesEnumerator03.Name = Application.Current.Resources["AssignmentOfCrewTravelTimes_InTheEnd"].ToString();
            t_AssignmentOfCrewTravelTimesEnumerator03.Value = 2;
            ParameterEnumerator t_AssignmentOfCrewTravelTimesEnumerator04 = t_AssignmentOfCrewTravelTimes.CreateParameterEnumerator();
            t_AssignmentOfCrewTravelTimesEnumerator04.Name = Application.Current.Resources["AssignmentOfCrewTravelTimes_StartEndValid"].ToString();
            t_AssignmentOfCrewTravelTimesEnumerator04.Value = 3;
            // Default is the fourth choice, converted from Value to double: 3.
            t_AssignmentOfCrewTravelTimes.DefaultValue = Convert.ToDouble(t_AssignmentOfCrewTravelTimesEnumerator04.Value);


            Parameter t_MealsToValidate = config.CreateParameter();
            t_MealsToValidate.Name = "T_MealsToValidate";
            t_MealsToValidate.Title = Application.Current.Resources["T_MealsToValidate"].ToString();
            t_MealsToValidate.Description = "T_MealsToValidate";
            t_MealsToValidate.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
            t_MealsToValidate.UseType = (int)LanvoLor.Domain.ParameterUseType.Enumerator;
            t_MealsToValidate.IsBaseParameter = true;
             // Choices for which meals to validate, coded 0 to 3.
             ParameterEnumerator t_MealsToValidateEnumerator01 = t_MealsToValidate.CreateParameterEnumerator();
             t_MealsToValidateEnumerator01.Name = Application.Current.Resources["MealsToValidate_None"].ToString();
             t_MealsToValidateEnumerator01.Value = 0;
             ParameterEnumerator t_MealsToValidateEnumerator02 = t_MealsToValidate.CreateParameterEnumerator();
             t_MealsToValidateEnumerator02.Name = Application.Current.Resources["MealsToValidate_LunchAndDinner"].ToString();
             t_MealsToValidateEnumerator02.Value = 1;
             ParameterEnumerator t_MealsToValidateEnumerator03 = t_MealsToValidate.CreateParameterEnumerator();
             t_MealsToValidateEnumerator03.Name = Application.Current.Resources["MealsToValidate_Lunch"].ToString();
             t_MealsToValidateEnumerator03.Value = 2;
             ParameterEnumerator t_MealsToValidateEnumerator04 = t_MealsToValidate.CreateParameterEnumerator();
             t_MealsToValidateEnumerator04.Name = Application.Current.Resources["MealsToValidate_Dinner"].ToString();
             t_MealsToValidateEnumerator04.Value = 3;
             // Default is the first choice, 0.
             t_MealsToValidate.DefaultValue = Convert.ToDouble(t_MealsToValidateEnumerator01.Value);


             Parameter t_Depots = config.CreateParameter();
             t_Depots.Name = "T_Depots";
             t_Depots.Title = Application.Current.Resources["T_Depots"].ToString();
             t_Depots.Description = "T_Depots";
             t_Depots.Scope = (int)LanvoLor.Domain.ParameterScope.DutyType;
             t_Depots.UseType = (int)LanvoLor.Domain.ParameterUseType.Enumerator;
             t_Depots.IsBaseParameter = true;
             // Five depot choices, coded 0 to 4.
             ParameterEnumerator t_DepotsEnumerator01 = t_Depots.CreateParameterEnumerator();
             t_DepotsEnumerator01.Name = Application.Current.Resources["Depots_StartAndEnd"].ToString();
             t_DepotsEnumerator01.Value = 0;
             ParameterEnumerator t_DepotsEnumerator02 = t_Depots.CreateParameterEnumerator();
             t_DepotsEnumerator02.Name = Application.Current.Resources["Depots_NotNecessary"].ToString();
             t_DepotsEnumerator02.Value = 1;
             ParameterEnumerator t_DepotsEnumerator03 = t_Depots.CreateParameterEnumerator();
             t_DepotsEnumerator03.Name = Application.Current.Resources["Depots_Start"].ToString();
             t_DepotsEnumerator03.Value = 2;
             ParameterEnumerator t_DepotsEnumerator04 = t_Depots.CreateParameterEnumerator();
             t_DepotsEnumerator04.Name = Application.Current.Resources["Depots_End"].ToString();
             t_DepotsEnumerator04.Value = 3;
             ParameterEnumerator t_DepotsEnumerator05 = t_Depots.CreateParameterEnumerator();
             t_DepotsEnumerator05.Name = Application.Current.Resources["Depots_StartOrEnd"].ToString();
             t_DepotsEnumerator05.Value = 4;
             // Default is the second choice (code 1), not the first.
             t_Depots.DefaultValue = Convert.ToDouble(t_DepotsEnumerator02.Value);

             // The list order is the creation order: crew travel times, meals, depots.
             parameters.Add(t_AssignmentOfCrewTravelTimes);
             parameters.Add(t_MealsToValidate);
             parameters.Add(t_Depots);

             return parameters;
        }

        /// <summary>
        /// A dutyId of -1 means "use the current selection rather than a whole duty". Every
        /// overload but the nine-argument one passes isToForceJoin as false.
        /// </summary>
        public static bool DutiesJoinWorkBlocks(Window owner, ScheduleContainer scheduleContainer, ResourceDictionary resources, GlElements glElements)
        {
            return DutiesJoinWorkBlocks(owner, scheduleContainer, resources, glElements, -1);
        }

        /// <summary>
        /// A real dutyId makes the nine-argument form join all work blocks of that duty in the
        /// active view.
        /// </summary>
        public static bool DutiesJoinWorkBlocks(Window owner, ScheduleContainer scheduleContainer, ResourceDictionary resources, GlElements glElements, int dutyId)
        {
            return DutiesJoinWorkBlocks(owner, scheduleContainer, resources, glElements, dutyId, false);
        }

        /// <summary>
        /// isToProceedIfError skips non-adjacent or conflicting pairs without asking and keeps
        /// going.
        /// </summary>
        public static bool DutiesJoinWorkBlocks(Window owner, ScheduleContainer scheduleContainer, ResourceDictionary resources, GlElements glElements, bool isToProceedIfError)
        {
            return DutiesJoinWorkBlocks(owner, scheduleContainer, resources, glElements, -1, isToProceedIfError);
        }

        /// <summary>
        /// Reads both selection lists from the container. The nine-argument form may clear and
        /// refill one of them.
        /// </summary>
        public static bool DutiesJoinWorkBlocks(Window owner, ScheduleContainer scheduleContainer, ResourceDictionary resources, GlElements glElements, int dutyId, bool isToProceedIfError)
        {
            List<SelectedWorkBlock> driverDutiesSelectedWorkBlocks = scheduleContainer.GetDriverDutiesSelectedWorkBlocks();
            List<SelectedWorkBlock> vehicleDutiesSelectedWorkBlocks = scheduleContainer.GetVehicleDutiesSelectedWorkBlocks();

            return DutiesJoinWorkBlocks(owner, scheduleContainer, resources, glElements, dutyId, isToProceedIfError, driverDutiesSelectedWorkBlocks, vehicleDutiesSelectedWorkBlocks, false);
        }

        /// <summary>
        /// Joins work blocks in the view named by LastSelectedScheduleControl. Blocks are walked in
        /// order, and each is joined onto the previous one when they share a duty and one ends
        /// exactly where the next starts. Other pairs are asked about, skipped or forced according
        /// to the flags. On success the world's changes are confirmed and the view updated. A join
        /// error cancels them. Returns true only when changes were confirmed.
        /// </summary>
        public static bool DutiesJoinWorkBlocks(Window owner, ScheduleContainer scheduleContainer, ResourceDictionary resources, GlElements glElements, int dutyId, bool isToProceedIfError, List<SelectedWorkBlock> driverDutiesSelectedWorkBlocks, List<SelectedWorkBlock> vehicleDutiesSelectedWorkBlocks, bool isToForceJoin) //GL_GUI_CHANGE
        {
            // Gives up at once only when both selection lists are null or empty and no dutyId was
            // given.
            if (vehicleDutiesSelectedWorkBlocks == null || vehicleDutiesSelectedWorkBlocks.Count == 0)
            {
                if (driverDutiesSelectedWorkBlocks == null || driverDutiesSelectedWorkBlocks.Count == 0)
                {
                    if (dutyId == -1)
                    {
                        return false;
                    }
                }
            }

            GlWorld glWorld = glElements.GlWorld;
            GlDocument glDocument = glWorld.GlDocument;
            Schedule schedule = glDocument.Schedule;

            // firstDuty set to -1 and previousWorkBlock set to null mean no block has been taken
            // yet. Afterwards firstDuty holds the duty id of the block the next one joins onto.
            int firstDuty = -1;
            bool isChanged = false;

            // Kept across pairs, so a YesToAll, NoToAll or Cancel answer applies to later pairs
            // without another dialog.
            Answer decisionForMultiple = 0;

            // Only the vehicle and driver duty views are handled. Any other value falls through
            // and returns false.
            switch (scheduleContainer.LastSelectedScheduleControl)
            {
                case ScheduleControlTypes.VehicleDuties:

                    List<WorkBlock> workBlocksToJoin = new List<WorkBlock>();
                    // With a dutyId, the caller's vehicle selection list is cleared and rebuilt
                    // from that duty's blocks. These blocks are taken in the order
                    // GetWorkBlocksByDutyId returns and are not sorted.
                    if (dutyId != -1)
                    {
                        List<global::Dradetro.GraphicElements.Controls.Duties.Model.WorkBlock> workBlocksToBeJoined = scheduleContainer.VehicleDutyScheduleControl.DutyControl.GetWorkBlocksByDutyId(dutyId);
                        vehicleDutiesSelectedWorkBlocks.Clear();
                        foreach (global::Dradetro.GraphicElements.Controls.Duties.Model.WorkBlock workBlockToBeJoined in workBlocksToBeJoined)
                        {
                            workBlocksToJoin.Add(schedule.GetWorkBlock(workBlockToBeJoined.Id));
                            SelectedWorkBlock selectedWorkBlock = new SelectedWorkBlock();
                            selectedWorkBlock.DutyId = workBlockToBeJoined.GraphicParentDutyId;
                            selectedWorkBlock.WorkBlockId = workBlockToBeJoined.Id;
                            selectedWorkBlock.IsActive = workBlockToBeJoined.IsActive;
                            vehicleDutiesSelectedWorkBlocks.Add(selectedWorkBlock);
                        }
                    }
                    else
                    {
                        workBlocksToJoin = new List<WorkBlock>();
                        foreach (SelectedWorkBlock selectedWorkBlock in vehicleDutiesSelectedWorkBlocks)
                        {
                            workBlocksToJoin.Add(schedule.GetWorkBlock(selectedWorkBlock.WorkBlockId));
                        }
                        // Sorting by StartTime (cast to int) makes each pair in the loop
                        // neighbours in time. Blocks starting at 3600 and 1800 are taken 1800
                        // first.
                        workBlocksToJoin.Sort((vd1, vd2) =>
                        {
                            return ((int)vd1.StartTime).CompareTo((int)vd2.StartTime);
                        });
                    }

                    // Counted before the loop and decremented by every prompt, so each dialog can
                    // tell the user how many non-adjacent pairs remain.
                    int numberNotAdjacentWorkBlockPairs = WorkBlockPairsNotAdjacent(workBlocksToJoin).Count;
                    if (workBlocksToJoin.Count > 0)
                    {
                        WorkBlock previousWorkBlock = null;

                        // Set when a pair that is not adjacent or has a conflict reaches the
                        // prompt. It decides whether the "not adjacent" error is shown when
                        // nothing was joined.
                        bool isChangedInternal = false;
                        // GL_GUI_CHANGE
                        List<UpdateVehicleDutyWorkBlocks> newWorkBlocksPerVehicleDuties = new List<UpdateVehicleDutyWorkBlocks>();
                        // GL_GUI_CHANGE
                        List<UpdateVehicleDutyWorkBlocks> oldWorkBlocksPerVehicleDuties = new List<UpdateVehicleDutyWorkBlocks>();

                        foreach (WorkBlock workBlock in workBlocksToJoin)
                        {
                            // Each block needs a matching selection entry for its duty id. If one
                            // is missing, the method returns false without confirming or
                            // cancelling.
                            SelectedWorkBlock selectedWorkBlock = vehicleDutiesSelectedWorkBlocks.Find(wb => wb.WorkBlockId == workBlock.Id);

                            if (selectedWorkBlock != null)
                            {
                                // The first block only starts a run: it becomes the left side of
                                // the next join and gets its own entry in the new-blocks list.
                                if ((firstDuty < 0) || (previousWorkBlock == null))
                                {
                                    firstDuty = selectedWorkBlock.DutyId;
                                    previousWorkBlock = workBlock;

                                    //GL_GUI_CHANGE
                                    UpdateVehicleDutyWorkBlocks uvdw = new UpdateVehicleDutyWorkBlocks
                                    {
                                        VehicleDutyId = firstDuty,
                                        WorkBlocks = new List<WorkBlock>() { previousWorkBlock },
                                        DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                    };
                                    newWorkBlocksPerVehicleDuties.Add(uvdw);
                                }
                                else
                                {
                                    WorkBlock firstWorkBlock = previousWorkBlock;
                                    // A null result means the two blocks' duties allow the join.
                                    // Any string is a conflict description.
                                    string joinConflictDetails = WorkBlockAction.CheckWorkBlocksDuties(firstWorkBlock, workBlock);

                                    // Straight to the join only when the duty matches, the
                                    // previous EndTime equals this StartTime, and there is no
                                    // conflict. For example, 28800–32400 followed by 32400–36000
                                    // in one duty joins without a prompt.
                                    if (!(firstDuty == selectedWorkBlock.DutyId && previousWorkBlock.EndTime == workBlock.StartTime && joinConflictDetails == null))
                                    {
                                        firstDuty = selectedWorkBlock.DutyId;

                                        if (previousWorkBlock.EndTime != workBlock.StartTime || joinConflictDetails != null)
                                        {
                                            // When proceeding past errors, the pair is skipped
                                            // silently. The current block starts a new run and
                                            // gets a fresh entry.
                                            if (isToProceedIfError)
                                            {
                                                previousWorkBlock = workBlock;

                                                UpdateVehicleDutyWorkBlocks uvdw = new UpdateVehicleDutyWorkBlocks
                                                {
                                                    VehicleDutyId = firstDuty,
                                                    WorkBlocks = new List<WorkBlock>() { previousWorkBlock },
                                                    DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                                };
                                                newWorkBlocksPerVehicleDuties.Add(uvdw);

                                                continue;
                                            }

                                            // Forcing a join answers Yes for every pair without a
                                            // dialog.
                                            if (!isToForceJoin)
                                            {
                                                decisionForMultiple = GetDecisionForMultipleWorkBlocksJoining(previousWorkBlock, workBlock, owner, resources, decisionForMultiple, ref numberNotAdjacentWorkBlockPairs);
                                            }
                                            else
                                            {
                                                decisionForMultiple = Answer.Yes;
                                            }

                                            // On a negative answer the pair is not joined. The
                                            // current block becomes the next left side and is
                                            // added to the new-blocks entry of firstDuty, which is
                                            // created if missing.
                                            if (decisionForMultiple == Answer.No || decisionForMultiple == Answer.NoToAll || decisionForMultiple == Answer.Cancel)
                                            {
                                                previousWorkBlock = workBlock;

                                                UpdateVehicleDutyWorkBlocks uvdw = newWorkBlocksPerVehicleDuties.Find(x => x.VehicleDutyId == firstDuty);
                                                if (uvdw != null)
                                                {
                                                    uvdw.WorkBlocks.Add(workBlock);
                                                    foreach (DriverDuty driverDuty in workBlock.DriverDuties)
                                                    {
                                                        if (!uvdw.DriverDutyIds.Contains(driverDuty.Id))
                                                        {
                                                            uvdw.DriverDutyIds.Add(driverDuty.Id);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    UpdateVehicleDutyWorkBlocks uvdwNew = new UpdateVehicleDutyWorkBlocks
                                                    {
                                                        VehicleDutyId = firstDuty,
                                                        WorkBlocks = new List<WorkBlock>() { workBlock },
                                                        DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                                    };
                                                    newWorkBlocksPerVehicleDuties.Add(uvdwNew);
                                                }
                                            }
                                            // Set for every pair that reached the prompt or the
                                            // forced Yes, whatever the answer.
                                            isChangedInternal = true;
                                        }
                                        // A negative decision skips the join step below for this
                                        // pair.
                                        if (decisionForMultiple == Answer.No || decisionForMultiple == Answer.NoToAll || decisionForMultiple == Answer.Cancel)
                                            continue;
                                    }

                                    //GL_GUI_CHANGE
                                    UpdateVehicleDutyWorkBlocks uvdwVehicle = oldWorkBlocksPerVehicleDuties.Find(x => x.VehicleDutyId == firstDuty);
                                    // The old-blocks list records, per duty, the blocks that are
                                    // about to be absorbed. It is later passed to
                                    // JoinDutyWorkBlock together with the new-blocks list.
                                    if (uvdwVehicle != null)
                                    {
                                        uvdwVehicle.WorkBlocks.Add(workBlock);
                                        foreach (DriverDuty driverDuty in workBlock.DriverDuties)
                                        {
                                            if (!uvdwVehicle.DriverDutyIds.Contains(driverDuty.Id))
                                            {
                                                uvdwVehicle.DriverDutyIds.Add(driverDuty.Id);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        UpdateVehicleDutyWorkBlocks uvdwNew = new UpdateVehicleDutyWorkBlocks
                                        {
                                            VehicleDutyId = firstDuty,
                                            WorkBlocks = new List<WorkBlock>() { workBlock },
                                            DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                        };
                                        oldWorkBlocksPerVehicleDuties.Add(uvdwNew);
                                    }

                                    // The vehicle duty is found by id. Only the first match is
                                    // used, because of the break below.
                                    firstDuty = selectedWorkBlock.DutyId;
                                    previousWorkBlock = workBlock;
                                    foreach (VehicleDuty vd in schedule.VehicleDuties)
                                    {
                                        if (vd.Id == firstDuty)
                                        {
                                            WorkBlockAction wba = new WorkBlockAction(glElements.GlWorld.GlDocument);
                                            string message = null;
                                            // By operator precedence this reads (proceed && no
                                            // conflict) || !proceed. The join runs unless errors
                                            // are being skipped and the pair has a conflict.
                                            if (isToProceedIfError && String.IsNullOrEmpty(joinConflictDetails) || !isToProceedIfError)
                                            {
                                                message = wba.JoinWorkBlocks(vd, firstWorkBlock, workBlock, true);
                                                // After a join the first block stays the left side,
                                                // so a third adjacent block is checked against the
                                                // joined block's EndTime.
                                                previousWorkBlock = firstWorkBlock;
                                            }
                                            if (!String.IsNullOrEmpty(message) && !isToProceedIfError)
                                            {
                                                // The cursor is reset before the dialog so it does
                                                // not stay in a wait state over the message.
                                                owner.Cursor = Mouse.OverrideCursor = null;
                                                Messages.ShowError(owner, resources["workBlocks_Join_ErrorWindowTitle"].ToString(), resources[message].ToString());
                                                // ConfirmChanges has not run yet, so cancelling
                                                // drops every join made earlier in this call as
                                                // well.
                                                glElements.GlWorld.CancelChanges();
                                                return false;
                                            }

                                            // Set whether or not the join above ran, so the
                                            // confirm step runs once any pair reached this point.
                                            isChanged = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        // Joins made: confirm, then hand both lists to the graphic layer. Nothing
                        // joined but pairs were skipped: show the "not adjacent" error unless the
                        // user chose Cancel. Otherwise fall through to false.
                        if (isChanged)
                        {
                            // Changes are confirmed before JoinDutyWorkBlock updates the drawing,
                            // so the drawing reflects the saved state.
                            glElements.GlWorld.ConfirmChanges();
                            //GL_GUI_CHANGE
                            glElements.JoinDutyWorkBlock(newWorkBlocksPerVehicleDuties, oldWorkBlocksPerVehicleDuties, true);
                            return true;
                        }
                        else if (isChangedInternal && decisionForMultiple != Answer.Cancel)
                        {
                            Dradetro.WPF.UI.Controls.Messages.ShowError(owner, (string)resources["Message_JoinWorkBlocks_Error_WindowTitle"], (string)resources["Message_JoinWorkBlocks_NotAdjacent"]);
                            return false;
                        }
                    }
                    break;
                // Mirrors the vehicle branch on driver duties. Entries are matched through
                // DriverDutyIds instead of VehicleDutyId, and crew travel blocks stop the join.
                case ScheduleControlTypes.DriverDuties:

                    List<WorkBlock> workBlocksToJoinDriver = new List<WorkBlock>();
                    // With a dutyId, the caller's driver selection list is cleared and rebuilt
                    // from that duty's blocks, which are not sorted.
                    if (dutyId != -1)
                    {
                        List<global::Dradetro.GraphicElements.Controls.Duties.Model.WorkBlock> workBlocksToBeJoined = scheduleContainer.DriverDutyScheduleControl.DutyControl.GetWorkBlocksByDutyId(dutyId);
                        driverDutiesSelectedWorkBlocks.Clear();
                        foreach (global::Dradetro.GraphicElements.Controls.Duties.Model.WorkBlock workBlockToBeJoined in workBlocksToBeJoined)
                        {
                            workBlocksToJoinDriver.Add(schedule.GetWorkBlock(workBlockToBeJoined.Id));
                            SelectedWorkBlock selectedWorkBlock = new SelectedWorkBlock();
                            selectedWorkBlock.DutyId = workBlockToBeJoined.GraphicParentDutyId;
                            selectedWorkBlock.WorkBlockId = workBlockToBeJoined.Id;
                            selectedWorkBlock.IsActive = workBlockToBeJoined.IsActive;
                            driverDutiesSelectedWorkBlocks.Add(selectedWorkBlock);
                        }
                    }
                    else
                    {
                        workBlocksToJoinDriver = new List<WorkBlock>();
                        foreach (SelectedWorkBlock selectedWorkBlock in driverDutiesSelectedWorkBlocks)
                        {
                            workBlocksToJoinDriver.Add(schedule.GetWorkBlock(selectedWorkBlock.WorkBlockId));
                        }
                        // Same StartTime ordering as in the vehicle view, so adjacency checks
                        // compare neighbours in time.
                        workBlocksToJoinDriver.Sort((vd1, vd2) =>
                        {
                            return ((int)vd1.StartTime).CompareTo((int)vd2.StartTime);
                        });
                    }

                    // Separate counter for this branch's dialogs, passed by ref and decremented by
                    // each prompt.
                    int numberNotAdjacentWorkBlockPairsDriver = WorkBlockPairsNotAdjacent(workBlocksToJoinDriver).Count;
                    if (workBlocksToJoinDriver.Count > 0)
                    {
                        WorkBlock previousWorkBlock = null;

                        bool isChangedInternal = false;

                        //GL_GUI_CHANGE
                         List<UpdateVehicleDutyWorkBlocks> newWorkBlocksPerVehicleDuties = new List<UpdateVehicleDutyWorkBlocks>();
                         List<UpdateVehicleDutyWorkBlocks> oldWorkBlocksPerVehicleDuties = new List<UpdateVehicleDutyWorkBlocks>();

                        foreach (WorkBlock workBlock in workBlocksToJoinDriver)
                        {
                            SelectedWorkBlock selectedWorkBlock = driverDutiesSelectedWorkBlocks.Find(wb => wb.WorkBlockId == workBlock.Id);

                            if (selectedWorkBlock != null)
                            {
                                // The first block starts the run. Its record carries the id of the
                                // block's first vehicle duty, or -1 when the block has none.
                                if ((firstDuty < 0) || (previousWorkBlock == null))
                                {
                                    firstDuty = selectedWorkBlock.DutyId;
                                    previousWorkBlock = workBlock;

                                    //GL_GUI_CHANGE
                                    UpdateVehicleDutyWorkBlocks uvdw = new UpdateVehicleDutyWorkBlocks
                                    {
                                        VehicleDutyId = (workBlock.VehicleDuties.Count > 0) ? workBlock.VehicleDuties.First().Id : -1,
                                        WorkBlocks = new List<WorkBlock>() { previousWorkBlock },
                                        DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                    };
                                    newWorkBlocksPerVehicleDuties.Add(uvdw);
                                }
                                else
                                {
                                    WorkBlock firstWorkBlock = previousWorkBlock;
                                    string joinConflictDetails = WorkBlockAction.CheckWorkBlocksDuties(firstWorkBlock, workBlock);

                                    // Unlike the vehicle branch, this test leaves out the conflict
                                    // check. A same-duty adjacent pair with a conflict skips the
                                    // prompt and goes straight to the join step.
                                    if (!(firstDuty == selectedWorkBlock.DutyId && previousWorkBlock.EndTime == workBlock.StartTime))
                                    {
                                        firstDuty = selectedWorkBlock.DutyId;

                                        if (previousWorkBlock.EndTime != workBlock.StartTime || joinConflictDetails != null)
                                        {
                                            // Errors are skipped silently here too, and the
                                            // current block starts a new record keyed with
                                            // firstDuty.
                                            if (isToProceedIfError)
                                            {
                                                previousWorkBlock = workBlock;

                                                //GL_GUI_CHANGE
                                                UpdateVehicleDutyWorkBlocks uvdw = new UpdateVehicleDutyWorkBlocks
                                                {
                                                    VehicleDutyId = firstDuty,
                                                    WorkBlocks = new List<WorkBlock>() { previousWorkBlock },
                                                    DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                                };
                                                newWorkBlocksPerVehicleDuties.Add(uvdw);

                                                continue;
                                            }

                                            if (!isToForceJoin)
                                            {
                                                decisionForMultiple = GetDecisionForMultipleWorkBlocksJoining(previousWorkBlock, workBlock, owner, resources, decisionForMultiple, ref numberNotAdjacentWorkBlockPairsDriver);
                                            }
                                            else
                                            {
                                                decisionForMultiple = Answer.Yes;
                                            }

                                            if (decisionForMultiple == Answer.No || decisionForMultiple == Answer.NoToAll || decisionForMultiple == Answer.Cancel)
                                            {
                                                previousWorkBlock = workBlock;

                                                //GL_GUI_CHANGE
                                                // find driver duty update
                                                UpdateVehicleDutyWorkBlocks uvdw = newWorkBlocksPerVehicleDuties.Find(x => x.DriverDutyIds.Contains(firstDuty));
                                                // The record is found by whether its DriverDutyIds
                                                // contain firstDuty, because driver duty ids, not
                                                // vehicle duty ids, identify runs in this view.
                                                if (uvdw != null)
                                                {
                                                    uvdw.WorkBlocks.Add(workBlock);
                                                    foreach (DriverDuty driverDuty in workBlock.DriverDuties)
                                                    {
                                                        if (!uvdw.DriverDutyIds.Contains(driverDuty.Id))
                                                        {
                                                            uvdw.DriverDutyIds.Add(driverDuty.Id);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    UpdateVehicleDutyWorkBlocks uvdwNew = new UpdateVehicleDutyWorkBlocks
                                                    {
                                                        VehicleDutyId = (workBlock.VehicleDuties.Count > 0) ? workBlock.VehicleDuties.First().Id : -1,
                                                        WorkBlocks = new List<WorkBlock>() { workBlock },
                                                        DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                                    };
                                                    newWorkBlocksPerVehicleDuties.Add(uvdwNew);
                                                }

                                                // In this branch the flag is set only for negative
                                                // answers, not for every prompt.
                                                isChangedInternal = true;
                                            }
                                        }
                                        // As in the vehicle branch, a negative carried decision
                                        // skips the join for this pair.
                                        if (decisionForMultiple == Answer.No || decisionForMultiple == Answer.NoToAll || decisionForMultiple == Answer.Cancel)
                                            continue;
                                    }

                                    //GL_GUI_CHANGE
                                    // find driver duty update
                                    UpdateVehicleDutyWorkBlocks uvdwDriverDuty = oldWorkBlocksPerVehicleDuties.Find(x => x.DriverDutyIds.Contains(firstDuty));
                                    // Records the block being absorbed under the driver duty. A
                                    // new record stores firstDuty in VehicleDutyId.
                                    if (uvdwDriverDuty != null)
                                    {
                                        uvdwDriverDuty.WorkBlocks.Add(workBlock);
                                        foreach (DriverDuty driverDuty in workBlock.DriverDuties)
                                        {
                                            if (!uvdwDriverDuty.DriverDutyIds.Contains(driverDuty.Id))
                                            {
                                                uvdwDriverDuty.DriverDutyIds.Add(driverDuty.Id);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        UpdateVehicleDutyWorkBlocks uvdwNew = new UpdateVehicleDutyWorkBlocks
                                        {
                                            VehicleDutyId = firstDuty,
                                            WorkBlocks = new List<WorkBlock>() { workBlock },
                                            DriverDutyIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList(),
                                        };
                                        oldWorkBlocksPerVehicleDuties.Add(uvdwNew);
                                    }

                                    // Set before the crew travel check, so the current block is
                                    // the left side if the loop were to go on.
                                    previousWorkBlock = workBlock;

                                    // Crew travel time blocks cannot be joined in the driver view.
                                    // Meeting one cancels the pending changes, including pairs
                                    // already joined in this call, and returns false.
                                    if (firstWorkBlock.IsCrewTravelTime || workBlock.IsCrewTravelTime)
                                    {
                                        Dradetro.WPF.UI.Controls.Messages.ShowError(owner, (string)resources["Message_JoinWorkBlocks_Error_WindowTitle"], (string)resources["Message_JoinWorkBlocks_CrewTravelTime_WindowMessage"]);
                                        glElements.GlWorld.CancelChanges();
                                        return false;
                                    }

                                    // Walks every driver duty without breaking, joining for each
                                    // duty whose id matches firstDuty.
                                    foreach (DriverDuty dd in schedule.DriverDuties)
                                    {
                                        if (dd.Id == firstDuty)
                                        {
                                            WorkBlockAction wba = new WorkBlockAction(glElements.GlWorld.GlDocument);
                                            string messageWorkBlockAction = null;
                                            // Same precedence as in the vehicle branch: the join
                                            // is skipped only when errors are being skipped and
                                            // the pair has a conflict.
                                            if (isToProceedIfError && String.IsNullOrEmpty(joinConflictDetails) || !isToProceedIfError)
                                            {
                                                messageWorkBlockAction = wba.JoinWorkBlocks(dd, firstWorkBlock, workBlock, true);
                                                previousWorkBlock = firstWorkBlock;
                                            }
                                            // A join message ends the call: the error is shown,
                                            // all pending changes are cancelled and false is
                                            // returned. Unlike the vehicle branch, the cursor is
                                            // not reset here.
                                            if (!String.IsNullOrEmpty(messageWorkBlockAction) && !isToProceedIfError)
                                            {
                                                Messages.ShowError(owner, resources["workBlocks_Join_ErrorWindowTitle"].ToString(), resources[messageWorkBlockAction].ToString());
                                                glElements.GlWorld.CancelChanges();
                                                return false;
                                            }

                                            // Set for every matching duty, even when the join
                                            // above was skipped.
                                            isChanged = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        if (isChanged)
                        {
                            // This branch confirms and then redraws all duties with
                            // RefreshDuties(true), instead of passing the change lists to
                            // JoinDutyWorkBlock.
                            glElements.GlWorld.ConfirmChanges();
                            //GL_GUI_CHANGE
                            glElements.RefreshDuties(true);
                            return true;
                        }
                        else if (isChangedInternal && decisionForMultiple != Answer.Cancel)
                        {
                            Dradetro.WPF.UI.Controls.Messages.ShowError(owner, (string)resources["Message_JoinWorkBlocks_Error_WindowTitle"], (string)resources["Message_JoinWorkBlocks_NotAdjacent"]);
                            return false;
                        }
                    }
                    break;
            }

            return false;
        }

        // Mostra mensagem para confirmar o join de atividades nãoe adjacentes
        private static Answer GetDecisionForMultipleWorkBlocksJoining(WorkBlock previousWorkBlock, WorkBlock currentWorkBlock, Window owner, ResourceDictionary resources, Answer decisionForMultiple, ref int numberNotAdjacentWorkBlockPairs)
        {
            // Asks whether to join a non-adjacent pair, unless an earlier answer already covers
            // all pairs. Returns the decision to carry to the next pair.
            Answer answer = 0;
            // YesToAll, NoToAll and Cancel are sticky: once given, no further dialog appears.
            if (decisionForMultiple != Answer.YesToAll && decisionForMultiple != Answer.NoToAll && decisionForMultiple != Answer.Cancel)
            {
                IntTimeConverter intTimeConverter = new IntTimeConverter();
                // Both start times are formatted as "hh:mm" for the message text.
                string previousWorkBlockStartTime = intTimeConverter.ConvertIntToTime(previousWorkBlock.StartTime, "hh:mm");
                string currentWorkBlockStartTime = intTimeConverter.ConvertIntToTime(currentWorkBlock.StartTime, "hh:mm");

                // The count shown excludes the current pair. With 3 non-adjacent pairs, the first
                // dialog offers to apply the answer to the next 2.
                answer = Messages.ShowYesNoAll(owner, (string)resources["Message_JoinWorkBlocksNotAdjacentTitle"],
                    string.Format(resources["Message_JoinWorkBlocksNotAdjacentMessage"].ToString(), previousWorkBlockStartTime, currentWorkBlockStartTime),
                    string.Format(resources["Message_DoTheSameForTheNext"].ToString(), numberNotAdjacentWorkBlockPairs - 1),
                    numberNotAdjacentWorkBlockPairs - 1);
                // Decrements through ref, so the caller's counter falls with each dialog and the
                // next prompt shows one fewer.
                numberNotAdjacentWorkBlockPairs--;
            }
            // Only a real answer replaces the carried decision. Answer.None leaves it as it was.
            if (answer != Answer.None)
            {
                decisionForMultiple = answer;
            }

            return decisionForMultiple;
        }

        // Mostra mensagem para confirmar o overlap de atividades
        public static Answer GetDecisionForOverlapBlocks(WorkBlock workBlockOverlapped, Window owner, System.Collections.IDictionary resources)
        {
            IntTimeConverter intTimeConverter = new IntTimeConverter();
            string workBlockOverlappedStartTime = intTimeConverter.ConvertIntToTime(workBlockOverlapped.StartTime, "hh:mm");

            // Clears the wait cursor first, because this may be called in the middle of a longer
            // operation.
            owner.Cursor = Mouse.OverrideCursor = null;
            return Messages.ShowDecisionForOverlap(owner, (string)resources["Message_DecisionForWorkBlocksOverlapTitle"],
                string.Format(resources["Message_DecisionForWorkBlocksOverlapMessage"].ToString(), workBlockOverlappedStartTime));
        }

        /// <summary>
        /// Returns the neighbouring pairs whose EndTime and StartTime differ, keyed by the index of
        /// the first block. Blocks 28800–32400, 32400–36000 and 37800–39600 give one entry, at key
        /// 1. Callers use only Count.
        /// </summary>
        private static OrderedDictionary WorkBlockPairsNotAdjacent(IList<WorkBlock> workBlocksToJoin)
        {
            OrderedDictionary pairs = new OrderedDictionary();
            for (int i = 0; i < workBlocksToJoin.Count; i++)
            {
                WorkBlock currentWorkBlock = workBlocksToJoin[i];
                WorkBlock nextWorkBlock = null;
                // The last block has no successor and is never a pair's first member, so n blocks
                // give at most n − 1 entries.
                if (workBlocksToJoin.Count > i + 1)
                    nextWorkBlock = workBlocksToJoin[i + 1];
                if (nextWorkBlock != null)
                {
                    if (currentWorkBlock.EndTime != nextWorkBlock.StartTime)
                        pairs.Add(i, new List<WorkBlock>() { currentWorkBlock, nextWorkBlock });
                }
            }
            return pairs;
        }

        /// <summary>
        /// Fits the used time range into the trips control's visible width and applies the same
        /// hour width to all three views through the container. The wait cursor is set for the
        /// duration and reset at the end.
        /// </summary>
        public static void ViewFitWidthCommand_Executed(Window owner, ScheduleContainer scheduleContainer)
        {
            try
            {
                Mouse.OverrideCursor = owner.Cursor = Cursors.Wait;
                // Available width is the trips control's width minus the levels panel and a
                // further 17.
                double width = scheduleContainer.TripsScheduleControl.ActualWidth - scheduleContainer.TripsScheduleControl.ScheduleControl.GridLevelsPanel.ActualWidth - 17;
                
                int firstTime;
                int lastTime;

                // A first or last time of -1 means no range. All hour columns are then fitted.
                scheduleContainer.GetFirstAndLastTimeAndHours(out firstTime, out lastTime);
                int totalNumberOfHours = scheduleContainer.TripsScheduleControl.ScheduleControl.GridHoursPanel.ColumnDefinitions.Count;
                int limit = 0;
                // With first 5 and last 23 the range spans 18 columns. Without a range, limit is
                // the column count minus 1.
                if (firstTime != -1 && lastTime != -1)
                    limit = lastTime - firstTime;
                else
                    limit = totalNumberOfHours - 1;
                
                // width is a double, so a limit of 0 gives infinity rather than an exception.
                double hourWidth = width / limit;

                List<double> columnWidths = new List<double>();
                int i;
                // Every column, including those outside the used range, gets the same width. For
                // width 1200 and 18 hours, each is about 66.67.
                for (i = 0; i < totalNumberOfHours; i++)
                {
                    columnWidths.Add(hourWidth);
                }

                // The order matters: widths are applied first, then the thumbs are brought
                // forward, then the zoom flags are updated from the new widths, and only then are
                // the buttons refreshed.
                scheduleContainer.SetHoursWidth(columnWidths);

                scheduleContainer.BringThumbsToFront();
                scheduleContainer.TripsScheduleControl.ScheduleControl.IsHoursMinOrMaxZoom(columnWidths);
                UpdateZoomButtonsState(owner, scheduleContainer);

                // Scrolls so the first used hour sits at the left edge. For first 5 and width
                // 66.67, the offset is about 333.3.
                if (firstTime != -1)
                {
                    scheduleContainer.SetHorizontalScroll(firstTime * hourWidth);
                }
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }
            // Outside the try, so it runs after normal completion and after a handled exception
            // alike.
            owner.Cursor = Mouse.OverrideCursor = null;
        }


        /// <summary>
        /// Fits width and then each view's height. Every callee has its own try/catch. The final
        /// UpdateZoomButtonsState passes no control type.
        /// </summary>
        public static void ViewFitBestCommand_Executed(Window owner, ScheduleContainer scheduleContainer)
        {
            try
            {
                ViewFitWidthCommand_Executed(owner, scheduleContainer);
                ViewDriverDutiesFitHeightCommand_Executed(owner, scheduleContainer);
                ViewVehicleDutiesFitHeightCommand_Executed(owner, scheduleContainer);
                ViewTripsFitHeightCommand_Executed(owner, scheduleContainer);
                UpdateZoomButtonsState(owner, scheduleContainer);
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            

            }
        }

        /// <summary>
        /// Fits the height of the view the pointer was last over (LastOverScheduleControl), not the
        /// one last selected.
        /// </summary>
        public static void ViewFitLastVerticallyCommand_Executed(Window owner, ScheduleContainer scheduleContainer)
        {
            ScheduleControlTypes scheduleControlType = scheduleContainer.LastOverScheduleControl;
            switch (scheduleControlType)
            {
                case ScheduleControlTypes.Trips:
                    ViewTripsFitHeightCommand_Executed(owner, scheduleContainer);
                    break;
                case ScheduleControlTypes.VehicleDuties:
                    ViewVehicleDutiesFitHeightCommand_Executed(owner, scheduleContainer);
                    break;
                case ScheduleControlTypes.DriverDuties:
                    ViewDriverDutiesFitHeightCommand_Executed(owner, scheduleContainer);
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Gives every trip level the same height so all fit the visible area, but never below
        /// RowMinHeight. It does nothing when TripsNodesHeights is null.
        /// </summary>
        public static void ViewTripsFitHeightCommand_Executed(Window owner, ScheduleContainer scheduleContainer)
        {
            try
            {
                if (scheduleContainer.TripsScheduleControl.TripsNodesHeights != null)
                {
                    // Visible height is the control's height minus the hours header and a further
                    // 17.
                    double height = scheduleContainer.TripsScheduleControl.ScheduleControl.ActualHeight - scheduleContainer.TripsScheduleControl.ScheduleControl.GridHoursPanel.ActualHeight - 17;
                    int numberOfLines = scheduleContainer.TripsScheduleControl.TripsNodesHeights.Count;
                    double lineHeight = height / numberOfLines;
                    int rowMinHeight = scheduleContainer.TripsScheduleControl.ScheduleControl.RowMinHeight;
                    // For 600 of height and 40 lines, lineHeight is 15. With RowMinHeight 20 it
                    // becomes 20 and the rows overflow. With 0 lines the division gives infinity.
                    lineHeight = lineHeight < rowMinHeight ? rowMinHeight : lineHeight;

                    OrderedDictionary dictionaryVisuals = new OrderedDictionary();

                    foreach (DictionaryEntry nhge in scheduleContainer.TripsScheduleControl.TripsNodesHeights)
                    {
                        // Keys keep the order of TripsNodesHeights. Every value is the same boxed
                        // double, as dictionaryToListDouble requires.
                        dictionaryVisuals.Add(nhge.Key, lineHeight);
                    }

                    // Heights are applied, then element positions recomputed, then the thumbs
                    // brought forward, before the zoom flags and buttons are updated.
                    scheduleContainer.SetTripsLevelsVisuals(dictionaryVisuals);

                    scheduleContainer.UpdateTripsElementsPositions();

                    scheduleContainer.BringThumbsToFront();
                    scheduleContainer.TripsScheduleControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(dictionaryVisuals));
                    UpdateZoomButtonsState(owner, scheduleContainer, ScheduleControlTypes.Trips);
                }
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }

        }

        /// <summary>
        /// Sets trip level heights the same way as ViewTripsFitHeightCommand_Executed, then fits
        /// the width. When TripsNodesHeights is null, only the width changes and the zoom check
        /// gets an empty list.
        /// </summary>
        public static void ViewTripsFitBestCommand_Executed(Window owner, ScheduleContainer scheduleContainer, GlElements glElements)
        {
            try
            {
                OrderedDictionary dictionaryVisuals = new OrderedDictionary();

                if (scheduleContainer.TripsScheduleControl.TripsNodesHeights != null)
                {
                    double height = scheduleContainer.TripsScheduleControl.ScheduleControl.ActualHeight - scheduleContainer.TripsScheduleControl.ScheduleControl.GridHoursPanel.ActualHeight - 17;
                    int numberOfLines = scheduleContainer.TripsScheduleControl.TripsNodesHeights.Count;
                    double lineHeight = height / numberOfLines;
                    int rowMinHeight = scheduleContainer.TripsScheduleControl.ScheduleControl.RowMinHeight;
                    lineHeight = lineHeight < rowMinHeight ? rowMinHeight : lineHeight;

                    foreach (DictionaryEntry nhge in scheduleContainer.TripsScheduleControl.TripsNodesHeights)
                    {
                        dictionaryVisuals.Add(nhge.Key, lineHeight);
                    }

                    scheduleContainer.SetTripsLevelsVisuals(dictionaryVisuals);
                }

                // Fitting the width also runs UpdateZoomButtonsState with no type. The call below
                // then refreshes the trips-specific buttons.
                ViewFitWidthCommand_Executed(owner, scheduleContainer);

                scheduleContainer.BringThumbsToFront();
                scheduleContainer.TripsScheduleControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(dictionaryVisuals));
                UpdateZoomButtonsState(owner, scheduleContainer, ScheduleControlTypes.Trips);
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }
        }

        /// <summary>
        /// Fits vehicle duty levels to the visible height. The divisor is the number of duties, and
        /// every level key from GetLevelsHeight gets the result, with RowMinHeight as the floor.
        /// </summary>
        public static void ViewVehicleDutiesFitHeightCommand_Executed(Window owner, ScheduleContainer scheduleContainer)
        {
            try
            {
                double height = scheduleContainer.VehicleDutyScheduleControl.ScheduleControl.ActualHeight - scheduleContainer.VehicleDutyScheduleControl.ScheduleControl.GridHoursPanel.ActualHeight - 17;
                int numberOfLines = scheduleContainer.VehicleDutyScheduleControl.Duties.Count;
                double lineHeight = height / numberOfLines;
                int rowMinHeight = scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.RowMinHeight;
                lineHeight = lineHeight < rowMinHeight ? rowMinHeight : lineHeight;

                OrderedDictionary dictionaryVisuals = new OrderedDictionary();

                foreach (DictionaryEntry nhge in scheduleContainer.VehicleDutyScheduleControl.DutyControl.GetLevelsHeight())
                {
                    dictionaryVisuals.Add(nhge.Key, lineHeight);
                }

                scheduleContainer.SetVehicleDutiesLevelsVisuals(dictionaryVisuals);
                // UpdateLevels(true) follows SetVehicleDutiesLevelsVisuals so the control lays out
                // the new heights before the zoom limits are checked.
                scheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateLevels(true);
                scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(dictionaryVisuals));
                UpdateZoomButtonsState(owner, scheduleContainer, ScheduleControlTypes.VehicleDuties);
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(owner, ex);
            }
        }

        /// <summary>
        /// Vehicle duty heights plus a full width fit. Unlike the height-only variant, it does not
        /// call UpdateLevels.
        /// </summary>
        public static void ViewVehicleDutiesFitBestCommand_Executed(Window owner, ScheduleContainer scheduleContainer, GlElements glElements)
        {
            try
            {
                double height = scheduleContainer.VehicleDutyScheduleControl.ScheduleControl.ActualHeight - scheduleContainer.VehicleDutyScheduleControl.ScheduleControl.GridHoursPanel.ActualHeight - 17;
                int numberOfLines = scheduleContainer.VehicleDutyScheduleControl.Duties.Count;
                double lineHeight = height / numberOfLines;
                int rowMinHeight = scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.RowMinHeight;
                lineHeight = lineHeight < rowMinHeight ? rowMinHeight : lineHeight;

                OrderedDictionary dictionaryVisuals = new OrderedDictionary();

                foreach (DictionaryEntry nhge in scheduleContainer.VehicleDutyScheduleControl.DutyControl.GetLevelsHeight())
                {
                    dictionaryVisuals.Add(nhge.Key, lineHeight);
                }

                scheduleContainer.SetVehicleDutiesLevelsVisuals(dictionaryVisuals);
                ViewFitWidthCommand_Executed(owner, scheduleContainer);

                scheduleContainer.BringThumbsToFront();
                scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(dictionaryVisuals));
                UpdateZoomButtonsState(owner, scheduleContainer, ScheduleControlTypes.VehicleDuties);
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }
        }


        /// <summary>
        /// Same height fit for the driver duty view. The line count comes from
        /// DriverDutyScheduleControl.Duties.
        /// </summary>
        public static void ViewDriverDutiesFitHeightCommand_Executed(Window owner, ScheduleContainer scheduleContainer)
        {
            try
            {
                double height = scheduleContainer.DriverDutyScheduleControl.ScheduleControl.ActualHeight - scheduleContainer.DriverDutyScheduleControl.ScheduleControl.GridHoursPanel.ActualHeight - 17;
                int numberOfLines = scheduleContainer.DriverDutyScheduleControl.Duties.Count;
                double lineHeight = height / numberOfLines;
                int rowMinHeight = scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.RowMinHeight;
                lineHeight = lineHeight < rowMinHeight ? rowMinHeight : lineHeight;
                OrderedDictionary dictionaryVisuals = new OrderedDictionary();
                foreach (DictionaryEntry nhge in scheduleContainer.DriverDutyScheduleControl.DutyControl.GetLevelsHeight())
                {
                    dictionaryVisuals.Add(nhge.Key, lineHeight);
                }

                scheduleContainer.SetDriverDutiesLevelsVisuals(dictionaryVisuals);
                scheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateLevels(true);
                scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(dictionaryVisuals));            
                UpdateZoomButtonsState(owner, scheduleContainer, ScheduleControlTypes.DriverDuties);
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }

        }

        /// <summary>
        /// Driver duty heights followed by a width fit. The width fit's own button refresh is then
        /// narrowed to the driver duties type.
        /// </summary>
        public static void ViewDriverDutiesFitBestCommand_Executed(Window owner, ScheduleContainer scheduleContainer, GlElements glElements)
        {
            try
            {
                double height = scheduleContainer.DriverDutyScheduleControl.ScheduleControl.ActualHeight - scheduleContainer.DriverDutyScheduleControl.ScheduleControl.GridHoursPanel.ActualHeight - 17;
                int numberOfLines = scheduleContainer.DriverDutyScheduleControl.Duties.Count;
                double lineHeight = height / numberOfLines;
                int rowMinHeight = scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.RowMinHeight;
                lineHeight = lineHeight < rowMinHeight ? rowMinHeight : lineHeight;
                OrderedDictionary dictionaryVisuals = new OrderedDictionary();
                foreach (DictionaryEntry nhge in scheduleContainer.DriverDutyScheduleControl.DutyControl.GetLevelsHeight())
                {
                    dictionaryVisuals.Add(nhge.Key, lineHeight);
                }

                scheduleContainer.SetDriverDutiesLevelsVisuals(dictionaryVisuals);              
                ViewFitWidthCommand_Executed(owner, scheduleContainer);

                scheduleContainer.BringThumbsToFront();
                scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(dictionaryVisuals));
                UpdateZoomButtonsState(owner, scheduleContainer, ScheduleControlTypes.DriverDuties);
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }
        }

        /// <summary>
        /// Refreshes button state for all views: a null type counts as disabled only when
        /// everything is disabled.
        /// </summary>
        public static void UpdateZoomButtonsState(Window owner, ScheduleContainer scheduleContainer)
        {
            UpdateZoomButtonsState(owner, scheduleContainer, null);
        }

        /// <summary>
        /// Undoes a disable for the given view and re-enables what its state allows. A null type
        /// counts as disabled only in the All state and selects the duty-view branches of the
        /// helpers.
        /// </summary>
        public static void UpdateZoomButtonsState(Window owner, ScheduleContainer scheduleContainer, ScheduleControlTypes? scheduleControlType)
        {
            try
            {
                // Runs first so every later check sees the state after this view has been removed
                // from the disabled set.
                RemoveFromDisabledList(owner, scheduleControlType);

                // In the Maximized state both hour zoom buttons are switched on here.
                // SetZoomButtonsStateMaxMin below may switch one off again at a zoom limit.
                if (((MainWindow)owner).ScheduleControlsZoomDisabled == ScheduleControlsDisabled.Maximized)
                {
                    ((MainWindow)owner).HoursZoomIn.IsEnabled = true;
                    ((MainWindow)owner).HoursZoomOut.IsEnabled = true;
                }

                // Re-enables the grid splitters. The hours-panel splitters are re-enabled only if
                // the view is not still disabled.
                SetGridSplittersState(owner, true, scheduleControlType);

                // Command bindings come back only when the view is not disabled, and
                // AddCommandBindings adds them only once.
                if (!IsDisabled(owner, scheduleControlType))
                {
                    AddCommandBindings(owner);
                }

                SetViewButtonsState(owner, true, scheduleControlType);

                // Done after the buttons are enabled, so the min/max check has the last word on
                // the four zoom buttons.
                SetZoomButtonsStateMaxMin(owner, scheduleContainer, scheduleControlType);

                // Only the trips view has a context menu to restore. The duty views have nothing
                // extra.
                switch (scheduleControlType)
                {
                    case ScheduleControlTypes.Trips:
                        ((MainWindow)owner).scheduleContainer.TripsScheduleControl.IsContextMenuEnabled = true;
                        break;
                }
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }
  
        }

        /// <summary>
        /// Turns zoom buttons off at their limits. The hour buttons are handled only when the view
        /// is enabled. The level buttons for the given type, or for both duty views when the type
        /// is not Trips, are always set.
        /// </summary>
        private static void SetZoomButtonsStateMaxMin(Window owner, ScheduleContainer scheduleContainer, ScheduleControlTypes? scheduleControlType)
        {
            #region ScheduleControl HoursZoomIn/HoursZoomOut
            // Hour zoom state comes from the trips control alone, since all views share its hour
            // widths.
            if (!IsDisabled(owner, scheduleControlType))
            {
                if (scheduleContainer.TripsScheduleControl.ScheduleControl.IsZoomInMax)
                    ((MainWindow)owner).HoursZoomIn.IsEnabled = false;
                else
                    ((MainWindow)owner).HoursZoomIn.IsEnabled = true;

                if (scheduleContainer.TripsScheduleControl.ScheduleControl.IsZoomOutMin)
                    ((MainWindow)owner).HoursZoomOut.IsEnabled = false;
                else
                    ((MainWindow)owner).HoursZoomOut.IsEnabled = true;
            }
            #endregion
            #region Trips/Driver/Vechicle ScheduleControl Levels
            // A null or duty type takes the default branch, which sets the buttons of both duty
            // views.
            switch (scheduleControlType)
            {
                case ScheduleControlTypes.Trips:
                    #region Trips Levels
                    if (scheduleContainer.TripsScheduleControl.ScheduleControl.IsLevelsZoomInMax)
                        ((MainWindow)owner).LevelsZoomIn.IsEnabled = false;
                    else
                        ((MainWindow)owner).LevelsZoomIn.IsEnabled = true;

                    if (scheduleContainer.TripsScheduleControl.ScheduleControl.IsLevelsZoomOutMin)
                        ((MainWindow)owner).LevelsZoomOut.IsEnabled = false;
                    else
                        ((MainWindow)owner).LevelsZoomOut.IsEnabled = true;
                    #endregion
                    break;
                default:
                    #region Vechicle Duties Levels
                    if (scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsZoomInMax)
                        ((MainWindow)owner).VehicleDutiesLevelsZoomIn.IsEnabled = false;
                    else
                        ((MainWindow)owner).VehicleDutiesLevelsZoomIn.IsEnabled = true;

                    if (scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsZoomOutMin)
                        ((MainWindow)owner).VehicleDutiesLevelsZoomOut.IsEnabled = false;
                    else
                        ((MainWindow)owner).VehicleDutiesLevelsZoomOut.IsEnabled = true;
                    #endregion
                    #region Driver Duties Levels
                    if (scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsZoomInMax)
                        ((MainWindow)owner).DriverDutiesLevelsZoomIn.IsEnabled = false;
                    else
                        ((MainWindow)owner).DriverDutiesLevelsZoomIn.IsEnabled = true;

                    if (scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsZoomOutMin)
                        ((MainWindow)owner).DriverDutiesLevelsZoomOut.IsEnabled = false;
                    else
                        ((MainWindow)owner).DriverDutiesLevelsZoomOut.IsEnabled = true;
                    #endregion
                    break;
            }
            #endregion
        }

        /// <summary>
        /// True only for the All state, for Trips queried while Trips is disabled, or for a duty
        /// view queried while ScheduleControls is disabled. Maximized and null count as enabled,
        /// and a null type is caught only by All.
        /// </summary>
        public static bool IsDisabled(Window owner, ScheduleControlTypes? scheduleControlType)
        {
            if (((MainWindow)owner).ScheduleControlsZoomDisabled == ScheduleControlsDisabled.All
                || (scheduleControlType == ScheduleControlTypes.Trips && ((MainWindow)owner).ScheduleControlsZoomDisabled == ScheduleControlsDisabled.Trips)
                || ((scheduleControlType == ScheduleControlTypes.DriverDuties || scheduleControlType == ScheduleControlTypes.VehicleDuties)
                    && ((MainWindow)owner).ScheduleControlsZoomDisabled == ScheduleControlsDisabled.ScheduleControls))
                return true;
            else
                return false;
        }


        /// <summary>
        /// Switches the fit and resize buttons and each view's sort and adjust buttons on or off.
        /// </summary>
        private static void SetViewButtonsState(Window owner, bool isToEnable, ScheduleControlTypes? scheduleControlType)
        {
            // Disabling always applies. Enabling applies when this view is not disabled or when no
            // disabled state is set at all.
            if (isToEnable && !IsDisabled(owner, scheduleControlType) || ((isToEnable && ((MainWindow)owner).ScheduleControlsZoomDisabled == null) || (!isToEnable)))
            {
                ((MainWindow)owner).btnFitWidth.IsEnabled = isToEnable;
                ((MainWindow)owner).btnFitBest.IsEnabled = isToEnable;
                ((MainWindow)owner).cbxHoursResize.IsEnabled = isToEnable;

                ((MainWindow)owner).btnDriverDutiesFitBest.IsEnabled = isToEnable;
                ((MainWindow)owner).btnVehicleDutiesFitBest.IsEnabled = isToEnable;
                ((MainWindow)owner).btnTripsFitBest.IsEnabled = isToEnable;
            }
            // The per-view buttons follow isToEnable without the disabled check. A null type
            // updates the duty-view buttons.
            switch (scheduleControlType)
            {
                case ScheduleControlTypes.Trips:
                    ((MainWindow)owner).LevelsAutoSort.IsEnabled = isToEnable;
                    ((MainWindow)owner).LevelsSort.IsEnabled = isToEnable;

                    ((MainWindow)owner).AdjustTripsButton.IsEnabled = isToEnable;
                    
                    break;
                default:
                    ((MainWindow)owner).AdjustVehicleDutiesButton.IsEnabled = isToEnable;
                    ((MainWindow)owner).VehicleDutiesLevelsSort.IsEnabled = isToEnable;

                    ((MainWindow)owner).AdjustDriverDutiesButton.IsEnabled = isToEnable;
                    ((MainWindow)owner).DriverDutiesLevelsSort.IsEnabled = isToEnable;
                    break;
            }
        }

        /// <summary>
        /// Adds the seven zoom command bindings to the window.
        /// </summary>
        private static void AddCommandBindings(Window owner)
        {
            // ZoomInHoursCommandBinding is tested as a marker for all seven bindings, so the seven
            // must always be added and removed together or duplicates can appear.
            if (!owner.CommandBindings.Contains(((MainWindow)owner).ZoomInHoursCommandBinding))
            {
                owner.CommandBindings.Add(((MainWindow)owner).ZoomInCommandBinding);
                owner.CommandBindings.Add(((MainWindow)owner).ZoomOutCommandBinding);
                owner.CommandBindings.Add(((MainWindow)owner).ZoomInHoursCommandBinding);
                owner.CommandBindings.Add(((MainWindow)owner).ZoomOutHoursCommandBinding);
                owner.CommandBindings.Add(((MainWindow)owner).ZoomAdjustBestCommandBinding);
                owner.CommandBindings.Add(((MainWindow)owner).ZoomAdjustLastVerticallyCommandBinding);
                owner.CommandBindings.Add(((MainWindow)owner).ZoomAdjustWidthCommandBinding);
            }
        }

        /// <summary>
        /// Removes the seven zoom command bindings, unconditionally.
        /// </summary>
        private static void RemoveCommandBindings(Window owner)
        {
            owner.CommandBindings.Remove(((MainWindow)owner).ZoomInCommandBinding);
            owner.CommandBindings.Remove(((MainWindow)owner).ZoomOutCommandBinding);
            owner.CommandBindings.Remove(((MainWindow)owner).ZoomInHoursCommandBinding);
            owner.CommandBindings.Remove(((MainWindow)owner).ZoomOutHoursCommandBinding);
            owner.CommandBindings.Remove(((MainWindow)owner).ZoomAdjustBestCommandBinding);
            owner.CommandBindings.Remove(((MainWindow)owner).ZoomAdjustLastVerticallyCommandBinding);
            owner.CommandBindings.Remove(((MainWindow)owner).ZoomAdjustWidthCommandBinding);
        }

        /// <summary>
        /// Enables or disables the splitters and level controls in the schedule grids.
        /// </summary>
        private static void SetGridSplittersState(Window owner, bool isEnable, ScheduleControlTypes? scheduleControlType)
        {
            // Same rule as SetViewButtonsState. The hours-panel splitters of all three views
            // change when disabling, or when enabling while this view is not disabled or no state
            // is set.
            if (isEnable && !IsDisabled(owner, scheduleControlType) || ((isEnable && ((MainWindow)owner).ScheduleControlsZoomDisabled == null) || (!isEnable)))
            {
                foreach (object child in ((MainWindow)owner).scheduleContainer.TripsScheduleControl.ScheduleControl.GridHoursPanel.Children)
                {
                    if (child is GridSplitter) ((GridSplitter)child).IsEnabled = isEnable;
                }
                foreach (object child in ((MainWindow)owner).scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.GridHoursPanel.Children)
                {
                    if (child is GridSplitter) ((GridSplitter)child).IsEnabled = isEnable;
                }
                foreach (object child in ((MainWindow)owner).scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.GridHoursPanel.Children)
                {
                    if (child is GridSplitter) ((GridSplitter)child).IsEnabled = isEnable;
                }
            }
            // Level panels are switched only for the given view. Trips toggles its splitters and
            // labels. Any other type toggles splitters and DutyLevelControls in both duty views.
            switch (scheduleControlType)
            {
                case ScheduleControlTypes.Trips:
                    foreach (object child in ((MainWindow)owner).scheduleContainer.TripsScheduleControl.ScheduleControl.GridLevelsPanel.Children)
                    {
                        if (child is GridSplitter) ((GridSplitter)child).IsEnabled = isEnable;
                    }
                    foreach (object child in ((MainWindow)owner).scheduleContainer.TripsScheduleControl.ScheduleControl.GridLevelsPanel.Children)
                    {
                        if (child is Label) ((Label)child).IsEnabled = isEnable;
                    }
                    break;
                default:
                    foreach (object child in ((MainWindow)owner).scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.GridLevelsPanel.Children)
                    {
                        if (child is GridSplitter) ((GridSplitter)child).IsEnabled = isEnable;
                    }
                    foreach (object child in ((MainWindow)owner).scheduleContainer.DriverDutyScheduleControl.ScheduleControl.GridLevelsPanel.Children)
                    {
                        if (child is DutyLevelControl) ((DutyLevelControl)child).IsEnabled = isEnable;
                    }
                    foreach (object child in ((MainWindow)owner).scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.GridLevelsPanel.Children)
                    {
                        if (child is GridSplitter) ((GridSplitter)child).IsEnabled = isEnable;
                    }
                    foreach (object child in ((MainWindow)owner).scheduleContainer.VehicleDutyScheduleControl.ScheduleControl.GridLevelsPanel.Children)
                    {
                        if (child is DutyLevelControl) ((DutyLevelControl)child).IsEnabled = isEnable;
                    }
                    break;
            }
        }

        /// <summary>
        /// Records the view as disabled, then turns off its fit buttons, splitters, command
        /// bindings and level zoom buttons, plus the hour zoom buttons.
        /// </summary>
        public static void disableZoomButtonsStatus(Window owner, ScheduleContainer scheduleContainer, ScheduleControlTypes scheduleControlType)
        {
            try
            {
                // Updates the state first. The helpers below are all called with false, so they
                // apply whatever the state is.
                AddToDisabledList(owner, scheduleControlType);

                ((MainWindow)owner).btnDriverDutiesFitBest.IsEnabled = false;
                ((MainWindow)owner).btnVehicleDutiesFitBest.IsEnabled = false;
                ((MainWindow)owner).btnTripsFitBest.IsEnabled = false;

                // Removing the bindings disables the zoom commands for the whole window, not just
                // for this view.
                SetGridSplittersState(owner, false, scheduleControlType);
                RemoveCommandBindings(owner);

                SetViewButtonsState(owner, false, scheduleControlType);

                switch (scheduleControlType)
                {
                    case ScheduleControlTypes.Trips:
                        ((MainWindow)owner).scheduleContainer.TripsScheduleControl.IsContextMenuEnabled = false;
                        ((MainWindow)owner).LevelsZoomIn.IsEnabled = false;
                        ((MainWindow)owner).LevelsZoomOut.IsEnabled = false;
                        break;
                    default:
                        ((MainWindow)owner).DriverDutiesLevelsZoomIn.IsEnabled = false;
                        ((MainWindow)owner).DriverDutiesLevelsZoomOut.IsEnabled = false;
                        ((MainWindow)owner).VehicleDutiesLevelsZoomIn.IsEnabled = false;
                        ((MainWindow)owner).VehicleDutiesLevelsZoomOut.IsEnabled = false;
                        break;
                }
                ((MainWindow)owner).HoursZoomIn.IsEnabled = false;
                ((MainWindow)owner).HoursZoomOut.IsEnabled = false;
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }
            
        }

        /// <summary>
        /// Moves the disabled state forward. From Maximized, Trips leads to Trips and a duty view
        /// to ScheduleControls. The other group's disable then leads to All. Disabling Trips from
        /// Maximized and then VehicleDuties ends in All.
        /// </summary>
        private static void AddToDisabledList(Window owner, ScheduleControlTypes scheduleControlType)
        {
            // Any other starting value, including null, is left unchanged.
            if (((MainWindow)owner).ScheduleControlsZoomDisabled == ScheduleControlsDisabled.Maximized)
            {
                if (scheduleControlType == ScheduleControlTypes.Trips)
                {
                    ((MainWindow)owner).ScheduleControlsZoomDisabled = ScheduleControlsDisabled.Trips;
                }
                else
                {
                    ((MainWindow)owner).ScheduleControlsZoomDisabled = ScheduleControlsDisabled.ScheduleControls;
                }
            }
            else if ((((MainWindow)owner).ScheduleControlsZoomDisabled == ScheduleControlsDisabled.Trips && (scheduleControlType == ScheduleControlTypes.DriverDuties
                                                                                                                   || scheduleControlType == ScheduleControlTypes.VehicleDuties))
                || (((MainWindow)owner).ScheduleControlsZoomDisabled == ScheduleControlsDisabled.ScheduleControls && scheduleControlType == ScheduleControlTypes.Trips))
            {
                ((MainWindow)owner).ScheduleControlsZoomDisabled = ScheduleControlsDisabled.All;
            }
        }

        /// <summary>
        /// The reverse of AddToDisabledList. From All, re-enabling Trips leaves ScheduleControls
        /// and anything else leaves Trips. From ScheduleControls a duty view, and from Trips the
        /// trips view, return to Maximized. Re-enabling Trips from All still leaves the duty views
        /// disabled.
        /// </summary>
        private static void RemoveFromDisabledList(Window owner, ScheduleControlTypes? scheduleControlType)
        {
            switch (((MainWindow)owner).ScheduleControlsZoomDisabled)
            {
                case ScheduleControlsDisabled.All:
                    if (scheduleControlType == ScheduleControlTypes.Trips)
                    {
                        ((MainWindow)owner).ScheduleControlsZoomDisabled = ScheduleControlsDisabled.ScheduleControls;
                    }
                    else
                    {
                        ((MainWindow)owner).ScheduleControlsZoomDisabled = ScheduleControlsDisabled.Trips;
                    }
                    break;
                case ScheduleControlsDisabled.ScheduleControls:
                    if (scheduleControlType == ScheduleControlTypes.DriverDuties
                        || scheduleControlType == ScheduleControlTypes.VehicleDuties)
                    {
                        ((MainWindow)owner).ScheduleControlsZoomDisabled = ScheduleControlsDisabled.Maximized;
                    }
                break;
                case ScheduleControlsDisabled.Trips:
                if (scheduleControlType == ScheduleControlTypes.Trips)
                {
                    ((MainWindow)owner).ScheduleControlsZoomDisabled = ScheduleControlsDisabled.Maximized;
                }
                break;
            }
        }

        /// <summary>
        /// Recomputes the zoom limit flags from the current layout without changing any sizes: hour
        /// widths first, then level heights.
        /// </summary>
        public static void SetAllZoomButtonsStatus(Window owner, ScheduleContainer scheduleContainer)
        {
            try
            {
                // Uses each hour column's ActualWidth, so the layout must already have been
                // measured.
                List<double> hoursWidth = new List<double>();
                foreach (ColumnDefinition columnDefinition in scheduleContainer.TripsScheduleControl.ScheduleControl.GridHoursPanel.ColumnDefinitions)
                {
                    hoursWidth.Add(columnDefinition.ActualWidth);
                }

                scheduleContainer.TripsScheduleControl.ScheduleControl.IsHoursMinOrMaxZoom(hoursWidth);

                OrderedDictionary tripsDictionaryVisuals = new OrderedDictionary();
                // tripsDictionaryVisuals is filled from the driver duty control. The next two
                // passes, driverDictionaryVisuals and vehicleDictionaryVisuals, both read the
                // vehicle duty control.
                foreach (DictionaryEntry nhge in scheduleContainer.DriverDutyScheduleControl.DutyControl.GetLevelsHeight())
                {
                    tripsDictionaryVisuals.Add(nhge.Key, nhge.Value);
                }
                scheduleContainer.DriverDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(tripsDictionaryVisuals));


                OrderedDictionary driverDictionaryVisuals = new OrderedDictionary();
                foreach (DictionaryEntry nhge in scheduleContainer.VehicleDutyScheduleControl.DutyControl.GetLevelsHeight())
                {
                    driverDictionaryVisuals.Add(nhge.Key, nhge.Value);
                }
                scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(driverDictionaryVisuals));

                OrderedDictionary vehicleDictionaryVisuals = new OrderedDictionary();
                foreach (DictionaryEntry nhge in scheduleContainer.VehicleDutyScheduleControl.DutyControl.GetLevelsHeight())
                {
                    vehicleDictionaryVisuals.Add(nhge.Key, nhge.Value);
                }
                scheduleContainer.VehicleDutyScheduleControl.DutyControl.ScheduleControl.IsLevelsMinOrMaxZoom(dictionaryToListDouble(vehicleDictionaryVisuals));
            }
            catch (Exception ex)
            {

                GistErrors.GenericError(owner, ex);
            }
        }

        /// <summary>
        /// Copies the dictionary values in order. Each value must be a boxed double: a boxed int
        /// would fail the unboxing cast and throw.
        /// </summary>
        public static List<double> dictionaryToListDouble(OrderedDictionary dictionary)
        {
            List<double> list = new List<double>();
            foreach (DictionaryEntry nhge in dictionary)
            {
                list.Add((double)nhge.Value);
            }

            return list;
        }

        /// <summary>
        /// This overload clears the undo history first, so afterwards the list holds only the
        /// current snapshot.
        /// </summary>
        public static void SaveUndo(List<byte[]> undos, List<byte[]> redos, GlWorld glWorld)
        {
            SaveUndo(true, undos, redos, glWorld);
        }

        /// <summary>
        /// Adds a serialized snapshot of glWorld as the newest undo entry. Any new save makes the
        /// redo list empty.
        /// </summary>
        public static void SaveUndo(bool isToClearUndos, List<byte[]> undos, List<byte[]> redos, GlWorld glWorld)
        {
            if (isToClearUndos)
            {
                undos.Clear();
            }
            redos.Clear();
            // Caps the history at 10. With 10 entries the oldest is removed before adding, so the
            // count stays at 10.
            if (undos.Count >= 10)
            {
                undos.RemoveAt(0);
            }
            // The last undo entry is always the current state, which is why Undo needs at least
            // two entries.
            undos.Add(DomainUtils.SaveXMLToMemoryStream(glWorld));
        }

        /// <summary>
        /// Builds a fresh GlWorld from the second-to-last snapshot and moves the last snapshot to
        /// redos. Returns null when there is nothing earlier to go back to.
        /// </summary>
        public static GlWorld Undo(List<byte[]> undos, List<byte[]> redos)
        {
            if (undos.Count > 1)
            {
                GlWorld glWorld = new GlWorld(false);
                // With entries [a, b, c], the world loads b, c moves to redos, and undos becomes
                // [a, b].
                byte[] secondToLastData = undos[undos.Count - 2];
                byte[] lastData = undos[undos.Count - 1];
                DomainUtils.OpenXML(glWorld, secondToLastData);
                redos.Add(lastData);

                // Removed only after loading, so if OpenXML throws, both lists stay unchanged
                // apart from nothing being added to redos.
                undos.RemoveAt(undos.Count - 1);

                return glWorld;
            }
            return null;
        }

        /// <summary>
        /// Reloads the most recent redo snapshot into a new GlWorld and makes it the newest undo
        /// entry. Returns null when there is nothing to redo.
        /// </summary>
        public static GlWorld Redo(List<byte[]> undos, List<byte[]> redos)
        {
            if (redos.Count > 0)
            {
                GlWorld glWorld = new GlWorld(false);
                byte[] lastData = redos[redos.Count - 1];
                DomainUtils.OpenXML(glWorld, lastData);
                // Appending to undos here does not apply SaveUndo's cap of 10, and the redo list
                // is not cleared.
                undos.Add(lastData);
                redos.RemoveAt(redos.Count - 1);
                return glWorld;
            }
            return null;
        }
    }
}
