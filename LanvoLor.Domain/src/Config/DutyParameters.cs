/*
 * Holds one duty's values under fixed "D_" names and serves them to name-driven validation.
 * GetParameter reads a value by its exact name. IsSystemParameterTime tells whether a name carries
 * a time or duration. GetSystemParameters builds the Parameter descriptors that give each value a
 * name, a title, a time flag and a size. Scalars are ints or nullable ints, and per-run, per-trip
 * and per-portion values are int lists. The descriptor builder reads its titles from the WPF
 * application resources, so it needs a running Application with those keys. None of the three
 * methods can reach the [Obsolete] totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.Domain.Config
{
    /// <summary>
    /// The duty parameters.
    /// </summary>
    public class DutyParameters : IDutyParameters
    {
        /// <summary>
        /// D_WorkBlocksStartTime  Начало рабочего дня самого первого рабочего блока
        /// </summary>
        public int D_WorkBlocksStartTime { get; set; }
        /// <summary>
        /// D_WorkBlocksEndTime  Конец рабочего дня самого последнего рабочего блока
        /// </summary>
        public int D_WorkBlocksEndTime { get; set; }
        /// <summary>
        /// D_NumberRuns  Количество прогонов
        /// </summary>
        public int D_NumberRuns { get; set; }
        /// <summary>
        /// D_RunsStartTimes[i]  Начало рабочего дня каждого прогона
        /// </summary>
        public List<int> D_RunsStartTimes { get; set; }
        /// <summary>
        /// D_RunsEndTimes[i]  Конец рабочего дня каждого прогона
        /// </summary>
        public List<int> D_RunsEndTimes { get; set; }
        /// <summary>        
        /// D_RunsDurations[i]  Длительность каждого прогона
        /// </summary>
        public List<int> D_RunsDurations { get; set; }
        /// <summary>
        /// D_BreaksDurations[i]  Длительность каждого перерыва между прогоами
        /// </summary>
        public List<int> D_BreaksDurations { get; set; }
        /// <summary>
        /// D_NumberSmallInterruptions  Количество перерывов на отдых по всем прогонам вместе
        /// </summary>
        public int D_NumberSmallInterruptions { get; set; }
        /// <summary>
        /// D_NumberSmallInterruptionsByRun[i]  Количество перерывов на отдых по каждому прогону
        /// </summary>
        public List<int> D_NumberSmallInterruptionsByRun { get; set; }
        /// <summary>
        /// D_NumberVehicleChanges  Количество пересменок по всем прогонам
        /// </summary>
        public int D_NumberVehicleChanges { get; set; }
        /// <summary>
        /// D_NumberVehicleChangesByRun  Количество пересменок по каждому прогону
        /// </summary>
        public List<int> D_NumberVehicleChangesByRun { get; set; }
        /// <summary>
        /// D_MealsDurations[i]  Продолжительность питания (обед+ужин) (предполагается, что только два приема пищи, в том числе разгон и однодневных bc)
        /// </summary>
        public List<int> D_MealsDurations { get; set; }
        /// <summary>
        /// D_LunchDurations[i]  Продолжительность обеда (в том числе разгон и однодневных bc)
        /// </summary>
        public List<int> D_LunchDurations { get; set; }
        /// <summary>
        /// D_DinnerDurations[i]  Продолжительность ужина (в том числе разгон и однодневных bc)
        /// </summary>
        public List<int> D_DinnerDurations { get; set; }
        /// <summary>
        /// D_SmallInterruptionsDurations[i]  Продолжительность перерывов на отдых
        /// </summary>
        public List<int> D_SmallInterruptionsDurations { get; set; }
        /// <summary>
        /// D_OvertimeWorkTimeStartTime  Время начала сверхурочного времени
        /// </summary>
        public int? D_OvertimeWorkTimeStartTime { get; set; }
        /// <summary>
        /// D_NightNormalWorkTime  Ночное нормальное время
        /// </summary>
        [Obsolete("Use GetVariable method from DynamicVisualValidation")]
        public int D_NightNormalWorkTime { get; set; }
        /// <summary>
        /// D_NightOvertimeWorkTime  Ночное сверхурочное время
        /// </summary>
        [Obsolete("Use GetVariable method from DynamicVisualValidation")]
        public int D_NightOvertimeWorkTime { get; set; }
        /// <summary>
        /// D_DriveTime  Время езды
        /// </summary>
        [Obsolete("Use GetVariable method from DynamicVisualValidation")]
        public int D_DriveTime { get; set; }
        /// <summary>
        /// D_NormalWorkTime Нормальное время работы
        /// </summary>
        [Obsolete("Use GetVariable method from DynamicVisualValidation")]
        public int D_NormalWorkTime { get; set; }
        /// <summary>
        /// D_OvertimeWorkTime Сверхурочное время работы
        /// </summary>        
        [Obsolete("Use GetVariable method from DynamicVisualValidation")]
        public int D_OvertimeWorkTime { get; set; }
        /// <summary>
        /// D_CommercialDistance Коммерческий пробег
        /// </summary>
        public int? D_CommercialDistance { get; set; }
        /// <summary>
        /// D_EmptyDistance Порожний пробег
        /// </summary>
        public int? D_EmptyDistance { get; set; }
        /// <summary>
        /// D_TripsStartTimes[i] Массив времен начал рейсов
        /// </summary>
        public List<int> D_TripsStartTimes { get; set; }
        /// <summary>
        /// D_TripsEndTimes[i] Массив времен концов рейсов
        /// </summary>
        public List<int> D_TripsEndTimes { get; set; }
        /// <summary>
        /// D_CommercialTripsStartTimes[i] Массив времен начал коммерческих рейсов
        /// </summary>
        public List<int> D_CommercialTripsStartTimes { get; set; }
        /// <summary>
        /// D_CommercialTripsEndTimes[i] Массив времен концов коммерческих рейсов
        /// </summary>
        public List<int> D_CommercialTripsEndTimes { get; set; }
        /// <summary>
        /// D_EmptyTripStartTimes[i] Массив времен начал порожних рейсов
        /// </summary>
        public List<int> D_EmptyTripsStartTimes { get; set; }
        /// <summary>
        /// D_EmptyTripEndTimes[i] Массив времен концов порожних рейсов
        /// </summary>
        public List<int> D_EmptyTripsEndTimes { get; set; }
        /// <summary>
        /// D_TripsPortions[i] Массив соответствия рейсу буквы варианта перерыва 
        /// </summary>
        public List<int> D_TripsPortions { get; set; }
        /// <summary>
        /// D_TripsRuns[i] Массив соответствия рейсу прогона
        /// </summary>
        public List<int> D_TripsRuns { get; set; }
        /// <summary>
        /// D_PortionsStartTimes[i] Начала всех портионов всех прогонов по дежурству
        /// </summary>
        public List<int> D_PortionsStartTimes { get; set; }
        /// <summary>
        /// D_PortionsEndTimes[i] Концы всех портионов всех прогонов по дежурству
        /// </summary>
        public List<int> D_PortionsEndTimes { get; set; }
        /// <summary>
        /// D_PortionsRuns[i] Массив соответствия Массив соответствия прогону портиона
        /// </summary>
        public List<int> D_PortionsRuns { get; set; }
        /// <summary>
        /// D_VehiclePortionsStartTimes[i] Начала всех портионов всех прогонов по дежурству
        /// </summary>
        public List<int> D_VehiclePortionsStartTimes { get; set; }
        /// <summary>
        /// D_VehiclePortionsEndTimes[i] Концы всех портионов всех прогонов по дежурству
        /// </summary>
        public List<int> D_VehiclePortionsEndTimes { get; set; }
        /// <summary>
        /// D_VehiclePortionsRuns[i] Массив соответствия Массив соответствия прогону портиона
        /// </summary>
        public List<int> D_VehiclePortionsRuns { get; set; }


        /// <summary>
        /// Get parameter by name
        /// </summary>
        public object GetParameter(string variable)
        {
            // Matches the name exactly and case-sensitively against the bare property names.
            // GetSystemParameters puts an "[i]" suffix on list descriptors, so passing a
            // descriptor's Name such as "D_RunsDurations[i]" unchanged falls through to null; the
            // suffix must be removed first. Int values come back boxed. Lists come back as the
            // same instance the property holds, so changes made through the result change this
            // object.
            switch (variable)
            {
                // Scalar int properties such as this one box to a non-null object even while they
                // are still at their default of 0.
                case "D_WorkBlocksStartTime":
                    return D_WorkBlocksStartTime;
                case "D_WorkBlocksEndTime":
                    return D_WorkBlocksEndTime;
                case "D_NumberRuns":
                    return D_NumberRuns;
                case "D_RunsDurations":
                    return D_RunsDurations;
                case "D_RunsStartTimes":
                    return D_RunsStartTimes;
                case "D_RunsEndTimes":
                    return D_RunsEndTimes;
                case "D_BreaksDurations":
                    return D_BreaksDurations;
                case "D_NumberSmallInterruptions":
                    return D_NumberSmallInterruptions;
                case "D_NumberSmallInterruptionsByRun":
                    return D_NumberSmallInterruptionsByRun;
                case "D_NumberVehicleChanges":
                    return D_NumberVehicleChanges;
                case "D_NumberVehicleChangesByRun":
                    return D_NumberVehicleChangesByRun;
                case "D_MealsDurations":
                    return D_MealsDurations;
                case "D_LunchDurations":
                    return D_LunchDurations;
                case "D_DinnerDurations":
                    return D_DinnerDurations;
                case "D_SmallInterruptionsDurations":
                    return D_SmallInterruptionsDurations;
                // Nullable properties box to null when they have no value. A null result from this
                // case, D_CommercialDistance or D_EmptyDistance therefore cannot be told apart
                // from an unknown name.
                case "D_OvertimeWorkTimeStartTime":
                    return D_OvertimeWorkTimeStartTime;
                case "D_CommercialDistance":
                    return D_CommercialDistance;
                case "D_EmptyDistance":
                    return D_EmptyDistance;
                // A list property that was never assigned is null, and that also reaches the
                // caller as null.
                case "D_TripsStartTimes":
                    return D_TripsStartTimes;
                case "D_TripsEndTimes":
                    return D_TripsEndTimes;
                case "D_CommercialTripsStartTimes":
                    return D_CommercialTripsStartTimes;
                case "D_CommercialTripsEndTimes":
                    return D_CommercialTripsEndTimes;
                case "D_EmptyTripsStartTimes":
                    return D_EmptyTripsStartTimes;
                case "D_EmptyTripsEndTimes":
                    return D_EmptyTripsEndTimes;
                case "D_TripsPortions":
                    return D_TripsPortions;
                case "D_TripsRuns":
                    return D_TripsRuns;
                case "D_PortionsStartTimes":
                    return D_PortionsStartTimes;
                case "D_PortionsEndTimes":
                    return D_PortionsEndTimes;
                case "D_PortionsRuns":
                    return D_PortionsRuns;
                case "D_VehiclePortionsStartTimes":
                    return D_VehiclePortionsStartTimes;
                case "D_VehiclePortionsEndTimes":
                    return D_VehiclePortionsEndTimes;
                case "D_VehiclePortionsRuns":
                    return D_VehiclePortionsRuns;
                // Any name not listed ends here with null. That includes a null name, the
                // [Obsolete] totals such as D_DriveTime, and the names IsSystemParameterTime
                // accepts that have no property in this class.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Проверяет, является ли параметр по имени временным
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        public static bool IsSystemParameterTime(string parameterName)
        {
            // Returns true for names whose values are times or durations, matched exactly and
            // without the "[i]" suffix. Counts, distances and the index lists (D_TripsPortions,
            // D_TripsRuns, D_PortionsRuns, D_VehiclePortionsRuns) are not listed and give false.
            // This agrees with the IsTime flags that GetSystemParameters sets.
            switch (parameterName)
            {
                case "D_OvertimeWorkTimeStartTime":
                // D_WorkStartTime, D_TotalDriveTime and D_WorkTimesByRun count as times here but
                // have no property in this class, so GetParameter returns null for them.
                case "D_WorkStartTime":
                case "D_WorkBlocksStartTime":
                case "D_WorkBlocksEndTime":
                case "D_RunsDurations":
                case "D_RunsStartTimes":
                case "D_RunsEndTimes":
                case "D_BreaksDurations":
                case "D_TotalDriveTime":
                case "D_MealsDurations":
                case "D_LunchDurations":
                case "D_DinnerDurations":
                case "D_WorkTimesByRun":
                case "D_SmallInterruptionsDurations":
                case "D_TripsStartTimes":
                case "D_TripsEndTimes":
                case "D_CommercialTripsStartTimes":
                case "D_CommercialTripsEndTimes":
                // Both the singular D_EmptyTripsStartTime/D_EmptyTripsEndTime and the plural names
                // are accepted. Only the plural ones have properties and descriptors in this
                // class.
                case "D_EmptyTripsStartTime":
                case "D_EmptyTripsEndTime":
                case "D_EmptyTripsStartTimes":
                case "D_EmptyTripsEndTimes":
                case "D_PortionsStartTimes":
                case "D_PortionsEndTimes":
                case "D_VehiclePortionsStartTimes":
                case "D_VehiclePortionsEndTimes":
                    return true;
                // A null or unknown name lands here and gives false rather than throwing.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get System parameter list for Server Validation
        /// </summary>
        /// <returns></returns>
        public static List<Parameter> GetSystemParameters()
        {
            // Passing false keeps the full set of 32 descriptors, list-valued ones included.
            return GetSystemParameters(false);
        }

        /// <summary>
        /// Get System parameter list for Server Validation
        /// </summary>
        /// <returns></returns>
        public static List<Parameter> GetSystemParameters(bool isForMetrics)
        {
            // Builds fresh Parameter objects in a fixed order on every call. With isForMetrics
            // false it yields 32 entries. With true it yields only the 8 scalars, in the same
            // relative order: work-block start and end, run count, the two totals, overtime start
            // and the two distances. Each title comes from Application.Current.Resources followed
            // by ToString, so the call throws if Application.Current is null or a key is absent.
            var retlist = new List<Parameter>();

            //WorkBlocks
            retlist.Add(new Parameter
            {
                Name = "D_WorkBlocksStartTime",
                Title = Application.Current.Resources["D_WorkBlocksStartTime"].ToString(),
                Description = "D_WorkBlocksStartTime",
                IsTime = true
            });
            retlist.Add(new Parameter
            {
                Name = "D_WorkBlocksEndTime",
                Title = Application.Current.Resources["D_WorkBlocksEndTime"].ToString(),
                Description = "D_WorkBlocksEndTime",
                IsTime = true
            });
            // Kept in a variable because the per-run descriptors below point to this same object
            // as their DimensionParameter. This links them by reference rather than by name.
            var dimParameter = new Parameter
            {
                Name = "D_NumberRuns",
                Title = Application.Current.Resources["D_NumberRuns"].ToString(),
                Description = "D_NumberRuns"
            };
            // Added before any entry that refers to it, and also kept in metrics mode, so every
            // per-run entry points at a descriptor that is in the list.
            retlist.Add(dimParameter);
            //Runs
            if (!isForMetrics)
            {
                // Per-run lists carry "[i]" in Name, while Description and the resource key keep
                // the bare name. Every list-valued entry is skipped in metrics mode, not only this
                // one.
                retlist.Add(new Parameter
                {
                    Name = "D_RunsDurations[i]",
                    Title = Application.Current.Resources["D_RunsDurations"].ToString(),
                    Description = "D_RunsDurations",
                    IsTime = true,
                    DimensionParameter = dimParameter,
                });
            }
            if (!isForMetrics)
            {
                // Run start and end times are separate lists, both linked to the shared
                // dimParameter and both flagged as times.
                retlist.Add(new Parameter
                {
                    Name = "D_RunsStartTimes[i]",
                    Title = Application.Current.Resources["D_RunsStartTimes"].ToString(),
                    Description = "D_RunsStartTimes",
                    IsTime = true,
                    DimensionParameter = dimParameter
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_RunsEndTimes[i]",
                    Title = Application.Current.Resources["D_RunsEndTimes"].ToString(),
                    Description = "D_RunsEndTimes",
                    IsTime = true,
                    DimensionParameter = dimParameter
                });
            }
            if (!isForMetrics)
            {
                // The only entry with DimensionParameterDelta, set to -1 relative to D_NumberRuns.
                // Its property comment places breaks between runs, and 3 runs leave 2 gaps between
                // them.
                retlist.Add(new Parameter
                {
                    Name = "D_BreaksDurations[i]",
                    Title = Application.Current.Resources["D_BreaksDurations"].ToString(),
                    Description = "D_BreaksDurations",
                    IsTime = true,
                    DimensionParameter = dimParameter,
                    DimensionParameterDelta = -1
                });
            }
            // The totals across all runs are scalars and stay in the metrics list. Their per-run
            // counterparts are dropped for metrics.
            retlist.Add(new Parameter
            {
                Name = "D_NumberSmallInterruptions",
                Title = Application.Current.Resources["D_NumberSmallInterruptions"].ToString(),
                Description = "D_NumberSmallInterruptions",
            });
            if (!isForMetrics)
            {
                // Per-run interruption and vehicle-change counts set no IsTime, which matches
                // IsSystemParameterTime leaving them out.
                retlist.Add(new Parameter
                {
                    Name = "D_NumberSmallInterruptionsByRun[i]",
                    Title = Application.Current.Resources["D_NumberSmallInterruptionsByRun"].ToString(),
                    Description = "D_NumberSmallInterruptionsByRun",
                    DimensionParameter = dimParameter,
                });
            }
            retlist.Add(new Parameter
            {
                Name = "D_NumberVehicleChanges",
                Title = Application.Current.Resources["D_NumberVehicleChanges"].ToString(),
                Description = "D_NumberVehicleChanges",
            });
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_NumberVehicleChangesByRun[i]",
                    Title = Application.Current.Resources["D_NumberVehicleChangesByRun"].ToString(),
                    Description = "D_NumberVehicleChangesByRun",
                    DimensionParameter = dimParameter,
                });
            }
            // Meal lengths use a fixed Dimension of 4 instead of a link to D_NumberRuns, so their
            // size does not depend on the run count.
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_MealsDurations[i]",
                    Title = Application.Current.Resources["D_MealsDurations"].ToString(),
                    Description = "D_MealsDurations",
                    IsTime = true,
                    Dimension = 4
                });
            }
            if (!isForMetrics)
            {
                // Lunch and dinner are marked IsHidden, while the combined meal entry above stays
                // visible. All three share the fixed Dimension of 4.
                retlist.Add(new Parameter
                {
                    Name = "D_LunchDurations[i]",
                    Title = Application.Current.Resources["D_LunchDurations"].ToString(),
                    Description = "D_LunchDurations",
                    IsTime = true,
                    Dimension = 4,
                    IsHidden = true
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_DinnerDurations[i]",
                    Title = Application.Current.Resources["D_DinnerDurations"].ToString(),
                    Description = "D_DinnerDurations",
                    IsTime = true,
                    Dimension = 4,
                    IsHidden = true
                });
            }
            if (!isForMetrics)
            {
                // Linked to D_NumberRuns like the other per-run lists, not to
                // D_NumberSmallInterruptions.
                retlist.Add(new Parameter
                {
                    Name = "D_SmallInterruptionsDurations[i]",
                    Title = Application.Current.Resources["D_SmallInterruptionsDurations"].ToString(),
                    Description = "D_SmallInterruptionsDurations",
                    IsTime = true,
                    DimensionParameter = dimParameter
                });
            }
            // Besides the work-block start and end, this is the only time value kept in metrics
            // mode.
            retlist.Add(new Parameter
            {
                Name = "D_OvertimeWorkTimeStartTime",
                Title = Application.Current.Resources["D_OvertimeWorkTimeStartTime"].ToString(),
                Description = "D_OvertimeWorkTimeStartTime",
                IsTime = true,
            });
            // The two distances use "D_CommercialDistanceDescription" and
            // "D_EmptyDistanceDescription" as Description, unlike the other entries, where
            // Description equals the bare name. Neither sets IsTime.
            retlist.Add(new Parameter
            {
                Name = "D_CommercialDistance",
                Title = Application.Current.Resources["D_CommercialDistance"].ToString(),
                Description = "D_CommercialDistanceDescription",
            });
            retlist.Add(new Parameter
            {
                Name = "D_EmptyDistance",
                Title = Application.Current.Resources["D_EmptyDistance"].ToString(),
                Description = "D_EmptyDistanceDescription",
            });
            if (!isForMetrics)
            {
                // Trip-level lists are hidden and get a fixed Dimension of 1 instead of a
                // dimension parameter.
                retlist.Add(new Parameter
                {
                    Name = "D_TripsStartTimes[i]",
                    Title = Application.Current.Resources["D_TripsStartTimes"].ToString(),
                    Description = "D_TripsStartTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_TripsEndTimes[i]",
                    Title = Application.Current.Resources["D_TripsEndTimes"].ToString(),
                    Description = "D_TripsEndTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_CommercialTripsStartTimes[i]",
                    Title = Application.Current.Resources["D_CommercialTripsStartTimes"].ToString(),
                    Description = "D_CommercialTripsStartTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_CommercialTripsEndTimes[i]",
                    Title = Application.Current.Resources["D_CommercialTripsEndTimes"].ToString(),
                    Description = "D_CommercialTripsEndTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_EmptyTripsStartTimes[i]",
                    Title = Application.Current.Resources["D_EmptyTripsStartTimes"].ToString(),
                    Description = "D_EmptyTripsStartTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_EmptyTripsEndTimes[i]",
                    Title = Application.Current.Resources["D_EmptyTripsEndTimes"].ToString(),
                    Description = "D_EmptyTripsEndTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                // Index lists such as this one set IsTime false explicitly, which matches
                // IsSystemParameterTime not listing them.
                retlist.Add(new Parameter
                {
                    Name = "D_TripsPortions[i]",
                    Title = Application.Current.Resources["D_TripsPortions"].ToString(),
                    Description = "D_TripsPortions",
                    IsTime = false,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_TripsRuns[i]",
                    Title = Application.Current.Resources["D_TripsRuns"].ToString(),
                    Description = "D_TripsRuns",
                    IsTime = false,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                // Portion start and end are hidden times with Dimension 1. The run index that
                // follows is hidden and not a time.
                retlist.Add(new Parameter
                {
                    Name = "D_PortionsStartTimes[i]",
                    Title = Application.Current.Resources["D_PortionsStartTimes"].ToString(),
                    Description = "D_PortionsStartTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_PortionsEndTimes[i]",
                    Title = Application.Current.Resources["D_PortionsEndTimes"].ToString(),
                    Description = "D_PortionsEndTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_PortionsRuns[i]",
                    Title = Application.Current.Resources["D_PortionsRuns"].ToString(),
                    Description = "D_PortionsRuns",
                    IsTime = false,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            // The vehicle-portion entries follow the same pattern as the portion entries: times
            // for start and end, not a time for the run index.
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_VehiclePortionsStartTimes[i]",
                    Title = Application.Current.Resources["D_VehiclePortionsStartTimes"].ToString(),
                    Description = "D_VehiclePortionsStartTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_VehiclePortionsEndTimes[i]",
                    Title = Application.Current.Resources["D_VehiclePortionsEndTimes"].ToString(),
                    Description = "D_VehiclePortionsEndTimes",
                    IsTime = true,
                    IsHidden = true,
                    Dimension = 1
                });
            }
            if (!isForMetrics)
            {
                retlist.Add(new Parameter
                {
                    Name = "D_VehiclePortionsRuns[i]",
                    Title = Application.Current.Resources["D_VehiclePortionsRuns"].ToString(),
                    Description = "D_VehiclePortionsRuns",
                    IsTime = false,
                    IsHidden = true,
                    Dimension = 1
                });
            }

            // The caller gets a new list each time, so changing it or its Parameter objects has no
            // effect on later calls.
            return retlist;
        }
    }
}
