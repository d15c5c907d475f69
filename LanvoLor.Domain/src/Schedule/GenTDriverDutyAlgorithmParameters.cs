/*
 * Flat set of driver-duty rules, namely penalties, desired durations, minimums and maximums,
 * marked for data-contract serialization. The DriverDutyType constructor reads each value from the
 * type's ParametersValues by a "T_"-prefixed name, and a missing or null value becomes 0. The four
 * per-run lists are filled to exactly MaxNumberRuns entries from indexed values. The 1-based
 * per-run accessors return 0 for any run number outside the list, so 0 means either "not given" or
 * a real zero.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.Domain.Schedule
{
    [Serializable]
    [DataContract(Name = "GenTDriverDutyAlgorithmParameters", Namespace = "LanvoLor.Domain.Schedule")]
    public class GenTDriverDutyAlgorithmParameters
    {
        /// <summary>
        /// Each member is serialized under its property name by DataContractSerializer.
        /// </summary>
        [DataMember]
        public int VehicleChangePenalty { get; set; }
        [DataMember]
        public int TotalWorkTimeDesiredDeviationPenalty { get; set; }
        [DataMember]
        public int ReliefOutsideDepotPenalty { get; set; }
        [DataMember]
        public int NormalWorkTimeDesiredDeviationPenalty { get; set; }
        [DataMember]
        public int SmallInterruptionPenalty { get; set; }
        [DataMember]
        public int DutyTypePenalty { get; set; }
        [DataMember]
        public int NormalWorkTimeDesiredDuration { get; set; }
        [DataMember]
        public int TotalWorkTimeDesiredDuration { get; set; }
        [DataMember]
        public int TotalBreakMinimumDuration { get; set; }
        [DataMember]
        public int TotalBreakMaximumDuration { get; set; }
        [DataMember]
        public int MaxDurationSmallInterruption { get; set; }
        [DataMember]
        public int MinNumberRuns { get; set; }
        [DataMember]
        public int MaxNumberRuns { get; set; }

        /// <summary>
        /// The backing list starts empty when the object is built with a constructor. The setter
        /// replaces the list instance outright.
        /// </summary>
        [DataMember]
        public List<int> MinRunDurations
        {
            get { return _minRunDurations; }
            set { _minRunDurations = value; }
        }

        /// <summary>
        /// runNo is 1-based. With [30, 45], runNo 2 gives 45, while runNo 0 or 3 gives 0 instead of
        /// throwing.
        /// </summary>
        public int MinRunDuration(int runNo)
        {
            if (runNo > 0 && runNo <= MinRunDurations.Count)
                return MinRunDurations[runNo - 1];
            return 0;
        }

        [DataMember]
        public List<int> MaxRunDurations
        {
            get { return _maxRunDurations; }
            set { _maxRunDurations = value; }
        }

        /// <summary>
        /// Same 1-based rule as MinRunDuration, applied to MaxRunDurations.
        /// </summary>
        public int MaxRunDuration(int runNo)
        {
            if (runNo > 0 && runNo <= MaxRunDurations.Count)
                return MaxRunDurations[runNo - 1];
            return 0;
        }

        [DataMember]
        public List<int> MinBreakDurations
        {
            get { return _minBreakDurations; }
            set { _minBreakDurations = value; }
        }

        /// <summary>
        /// Same 1-based rule, applied to the per-run minimum break list.
        /// </summary>
        public int MinBreakDuration(int runNo)
        {
            if (runNo > 0 && runNo <= MinBreakDurations.Count)
                return MinBreakDurations[runNo - 1];
            return 0;
        }

        [DataMember]
        public List<int> MaxBreakDurations
        {
            get { return _maxBreakDurations; }
            set { _maxBreakDurations = value; }
        }

        /// <summary>
        /// Same 1-based rule, applied to the per-run maximum break list.
        /// </summary>
        public int MaxBreakDuration(int runNo)
        {
            if (runNo > 0 && runNo <= MaxBreakDurations.Count)
                return MaxBreakDurations[runNo - 1];
            return 0;
        }

        [DataMember]
        public int MinAmplitude { get; set; }
        [DataMember]
        public int MaxAmplitude { get; set; }
        [DataMember]
        public int MinDriveTime { get; set; }
        [DataMember]
        public int MaxDriveTime { get; set; }
        [DataMember]
        public int MinConsecutiveDriveTime { get; set; }
        [DataMember]
        public int MaxConsecutiveDriveTime { get; set; }
        [DataMember]
        public int MinMealTime { get; set; }
        /// <summary>
        /// Filled from the "T_MinimumDurationBeforeVehicleChange" key, which does not share this
        /// property's name.
        /// </summary>
        [DataMember]
        public int DurMinAntesMudViat { get; set; }
        [DataMember]
        public int MinNormalWorkTime { get; set; }
        [DataMember]
        public int MaxNormalWorkTime { get; set; }
        [DataMember]
        public int MaxOvertimeWorkTime { get; set; }
        [DataMember]
        public int MaxNumberSmallInterruptions { get; set; }
        [DataMember]
        public int MaxNumberSmallInterruptionsByRun { get; set; }
        [DataMember]
        public int MaxNumberVehicleChanges { get; set; }
        [DataMember]
        public int MaxNumberVehicleChangesbyRun { get; set; }

        [DataMember]
        public int NightShiftStartTime { get; set; }
        [DataMember]
        public int NightShiftEndTime { get; set; }

        private List<int> _minRunDurations = new List<int>();
        private List<int> _maxRunDurations = new List<int>();
        private List<int> _minBreakDurations = new List<int>();
        private List<int> _maxBreakDurations = new List<int>();

        /// <summary>
        /// Leaves every scalar at 0 and every per-run list empty.
        /// </summary>
        public GenTDriverDutyAlgorithmParameters()
        {
        }

        /// <summary>
        /// Takes a list snapshot of the duty type's values once, so each lookup below rescans the
        /// same list.
        /// </summary>
        public GenTDriverDutyAlgorithmParameters(DriverDutyType ddt)
        {
            var parametersValues = ddt.ParametersValues.ToList();

            VehicleChangePenalty = GetParameterValue(parametersValues, "T_VehicleChangePenalty");
            TotalWorkTimeDesiredDeviationPenalty = GetParameterValue(parametersValues, "T_TotalWorkTimeDesiredDeviationPenalty");
            ReliefOutsideDepotPenalty = GetParameterValue(parametersValues, "T_ReliefOutsideDepotPenalty");
            NormalWorkTimeDesiredDeviationPenalty = GetParameterValue(parametersValues, "T_NormalWorkTimeDesiredDeviationPenalty");
            SmallInterruptionPenalty = GetParameterValue(parametersValues, "T_SmallInterruptionPenalty");
            DutyTypePenalty = GetParameterValue(parametersValues, "T_DutyTypePenalty");
            NormalWorkTimeDesiredDuration = GetParameterValue(parametersValues, "T_NormalWorkTimeDesiredDuration");
            TotalWorkTimeDesiredDuration = GetParameterValue(parametersValues, "T_TotalWorkTimeDesiredDuration");
            TotalBreakMinimumDuration = GetParameterValue(parametersValues, "T_TotalBreakMinimumDuration");
            TotalBreakMaximumDuration = GetParameterValue(parametersValues, "T_TotalBreakMaximumDuration");
            MaxDurationSmallInterruption = GetParameterValue(parametersValues, "T_MaxDurationSmallInterruption");
            MinNumberRuns = GetParameterValue(parametersValues, "T_MinNumberRuns");
            MaxNumberRuns = GetParameterValue(parametersValues, "T_MaxNumberRuns");

            // Must come after MaxNumberRuns is read, because it sizes every per-run list. A
            // MaxNumberRuns of 0 or less leaves all four lists empty.
            int runs = MaxNumberRuns;

            FillRunsParameters(parametersValues, runs, "T_MinRunDuration", MinRunDurations);
            FillRunsParameters(parametersValues, runs, "T_MaxRunDuration", MaxRunDurations);
            FillRunsParameters(parametersValues, runs, "T_MinBreakDuration", MinBreakDurations);
            FillRunsParameters(parametersValues, runs, "T_MaxBreakDuration", MaxBreakDurations);

            MinAmplitude = GetParameterValue(parametersValues, "T_MinAmplitude");
            MaxAmplitude = GetParameterValue(parametersValues, "T_MaxAmplitude");
            MinDriveTime = GetParameterValue(parametersValues, "T_MinDriveTime");
            MaxDriveTime = GetParameterValue(parametersValues, "T_MaxDriveTime");
            MinConsecutiveDriveTime = GetParameterValue(parametersValues, "T_MinConsecutiveDriveTime");
            MaxConsecutiveDriveTime = GetParameterValue(parametersValues, "T_MaxConsecutiveDriveTime");
            MinMealTime = GetParameterValue(parametersValues, "T_MinMealTime");
            DurMinAntesMudViat = GetParameterValue(parametersValues, "T_MinimumDurationBeforeVehicleChange");
            MinNormalWorkTime = GetParameterValue(parametersValues, "T_MinNormalWorkTime");
            MaxNormalWorkTime = GetParameterValue(parametersValues, "T_MaxNormalWorkTime");
            MaxOvertimeWorkTime = GetParameterValue(parametersValues, "T_MaxOvertimeWorkTime");
            MaxNumberSmallInterruptions = GetParameterValue(parametersValues, "T_MaxNumberSmallInterruptions");
            MaxNumberSmallInterruptionsByRun = GetParameterValue(parametersValues, "T_MaxNumberSmallInterruptionsByRun");
            MaxNumberVehicleChanges = GetParameterValue(parametersValues, "T_MaxNumberVehicleChanges");
            MaxNumberVehicleChangesbyRun = GetParameterValue(parametersValues, "T_MaxNumberVehicleChangesByRun");
            NightShiftStartTime = GetParameterValue(parametersValues, "T_NightShiftStartTime");
            NightShiftEndTime = GetParameterValue(parametersValues, "T_NightShiftEndTime");           
        }

        /// <summary>
        /// Appends one entry per run without clearing the list first. Run i uses the first value
        /// with this name, Index i - 1 and a non-null Value; if there is none, it appends 0. For
        /// example, runs = 3 with values at Index 0 = 20 and Index 2 = 40 gives [20, 0, 40].
        /// Indices at or beyond runs are never read.
        /// </summary>
        private void FillRunsParameters(List<ParameterValue> parametersValues, int runs, string parameterName, List<int> list)
        {
            for (var i = 1; i <= runs; ++i)
            {
                var found = false;

                foreach (var pv in parametersValues)
                {
                    if (pv.Parameter.Name == parameterName && pv.Index == (i - 1) && pv.Value != null)
                    {
                        list.Add((int)pv.Value);
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    list.Add(0);
                }
            }
        }

        /// <summary>
        /// Stops at the first entry with a matching name. If that entry's Value is null it returns
        /// 0 without checking later entries of the same name. Index is not looked at, so for an
        /// indexed name the first one in list order wins.
        /// </summary>
        private int GetParameterValue(List<ParameterValue> parametersValues, string parameterName)
        {
            foreach (var parameterValue in parametersValues)
            {
                if (parameterValue.Parameter.Name == parameterName)
                {
                    if (parameterValue.Value != null)
                        return (int)parameterValue.Value;
                    break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Writes to the first entry whose parameter name matches and stops there. If no name
        /// matches, nothing is changed.
        /// </summary>
        private void SetParameterValue(IEnumerable<ParameterValue> parametersValues, string parameterName, int parameterValue)
        {
            foreach (var item in parametersValues)
            {
                if (item.Parameter.Name == parameterName)
                {
                    item.Value = parameterValue;
                    break;
                }
            }
        }
    }
}
