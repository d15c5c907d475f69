/*
 * Builds a serializable, flat set of global schedule settings by reading integer entries from a
 * document's schedule parameter list. The GlDocument constructor copies that list once and fills
 * each property through a name lookup, with the overtime cost and duration values also matched on
 * an entry index. A missing name or a null value yields 0 rather than an error, so an absent
 * setting and a real zero look the same. SetParameterValue follows the same matching rule, in the
 * other direction, to overwrite a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Dradetro.FieldValues.Base;

namespace LanvoLor.Domain.Schedule
{
    /// <summary>
    /// The explicit DataContract name and namespace keep the serialized contract stable even if the
    /// CLR type or namespace is renamed.
    /// </summary>
    [Serializable]
    [DataContract(Name = "GenTGlobalParameters", Namespace = "LanvoLor.Domain.Schedule")]
    public class GenTGlobalParameters
    {
        #region Properties

        /// <summary>
        /// Most properties take the value of the parameter named after them with a "G_" prefix, and
        /// the overtime ones read indexed "S_" entries instead.
        /// </summary>
        [DataMember]
        public int FirstMealStartTime { get; set; }

        [DataMember]
        public int FirstMealEndTime { get; set; }

        [DataMember]
        public int SecondMealStartTime { get; set; }

        [DataMember]
        public int SecondMealEndTime { get; set; }

        [DataMember]
        public int MaxShiftDuration { get; set; }

        [DataMember]
        public int MinTerminusStopTime { get; set; }

        [DataMember]
        public int MaxTerminusStopTime { get; set; }

        [DataMember]
        public int MinDepotStopTime { get; set; }

        [DataMember]
        public int MaxDepotStopTime { get; set; }

        [DataMember]
        public int MaxDelayTime { get; set; }

        [DataMember]
        public int NightShiftStartTime { get; set; }

        [DataMember]
        public int NightShiftEndTime { get; set; }

        [DataMember]
        public int LunchCost { get; set; }

        [DataMember]
        public int DinnerCost { get; set; }

        [DataMember]
        public int AdditionalHourMealCost { get; set; }

        [DataMember]
        public int AdditionalCostExtraNocturnalWorkHour { get; set; }

        [DataMember]
        public int DriverFixCost { get; set; }

        [DataMember]
        public int AdditionalCostNormalNocturnalWorkHour { get; set; }

        /// <summary>
        /// Filled from index 0 of S_CostOfOvertimePeriods, and the next property from index 1 of
        /// the same parameter.
        /// </summary>
        [DataMember]
        public int ExtraHourCostFirstOverTimeDayPeriod1 { get; set; }

        [DataMember]
        public int ExtraHourCostFirstOverTimeDayPeriod2 { get; set; }

        [DataMember]
        public int MaxDurationOfOvertimePeriod { get; set; }

        [DataMember]
        public int MaxDayOvertime { get; set; }

        [DataMember]
        public int MaxNightOvertime { get; set; }
    

        #endregion Properties

        #region Methods
        /// <summary>
        /// Scans in order and takes the first entry whose name matches exactly, case included,
        /// whatever its Index; later entries with the same name are never consulted.
        /// </summary>
        private int GetParameterValue(List<ParameterValue> parametersValues, string parameterName)
        {
            foreach (ParameterValue parameterValue in parametersValues)
            {
                if (parameterValue.Parameter.Name == parameterName)
                {
                    // Break rather than continue: a null value on the first match ends the search
                    // with 0, even if a later duplicate holds a value.
                    if (parameterValue.Value == null) break;
                    return (int)parameterValue.Value;
                }
            }
            // Reached both when no entry has the name and after a null value.
            return 0;
        }

        /// <summary>
        /// Matches on name and Index together, e.g. name "S_CostOfOvertimePeriods" with index 1
        /// selects the second period's cost; no match or a null value gives 0.
        /// </summary>
        private int GetParameterValue(List<ParameterValue> parametersValues, string parameterName, int index)
        {
            foreach (ParameterValue parameterValue in parametersValues)
            {
                if (parameterValue.Parameter.Name == parameterName && parameterValue.Index == index)
                {
                    if (parameterValue.Value == null) break;
                    return (int)parameterValue.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Writes to the first entry with the matching name only, ignoring Index, so indexed
        /// parameters can only have their first entry set this way; if no name matches the list is
        /// left unchanged without any signal.
        /// </summary>
        private void SetParameterValue(List<ParameterValue> parametersValues, string parameterName, int parameterValue)
        {
            foreach (ParameterValue pv in parametersValues)
            {
                if (pv.Parameter.Name == parameterName)
                {
                    pv.Value = parameterValue;
                    break;
                }
            }
        }


        #endregion Methods

        /// <summary>
        /// Leaves every property at 0.
        /// </summary>
        public GenTGlobalParameters()
        {
        }

        public GenTGlobalParameters(GlDocument glDocument)
        {
            // Materializes the schedule's parameter collection once so the 23 lookups below all
            // scan the same list instead of re-enumerating the source.
            List<ParameterValue> parametersValues = glDocument.Schedule.ParametersValues.ToList();
            this.FirstMealStartTime = GetParameterValue(parametersValues, "G_FirstMealStartTime");
            this.FirstMealEndTime = GetParameterValue(parametersValues, "G_FirstMealEndTime");
            this.SecondMealStartTime = GetParameterValue(parametersValues, "G_SecondMealStartTime");
            this.SecondMealEndTime = GetParameterValue(parametersValues, "G_SecondMealEndTime");
            this.MaxShiftDuration = GetParameterValue(parametersValues, "G_MaxShiftDuration");
            this.MinTerminusStopTime = GetParameterValue(parametersValues, "G_MinTerminusStopTime");
            this.MaxTerminusStopTime = GetParameterValue(parametersValues, "G_MaxTerminusStopTime");
            this.MinDepotStopTime = GetParameterValue(parametersValues, "G_MinDepotStopTime");
            this.MaxDepotStopTime = GetParameterValue(parametersValues, "G_MaxDepotStopTime");
            this.MaxDelayTime = GetParameterValue(parametersValues, "G_MaxDelayTime");
            this.NightShiftStartTime = GetParameterValue(parametersValues, "G_NightShiftStartTime");
            this.NightShiftEndTime = GetParameterValue(parametersValues, "G_NightShiftEndTime");
            this.LunchCost = GetParameterValue(parametersValues, "G_LunchCost");
            this.DinnerCost = GetParameterValue(parametersValues, "G_DinnerCost");
            this.AdditionalHourMealCost = GetParameterValue(parametersValues, "G_AdditionalHourMealCost");
            this.AdditionalCostExtraNocturnalWorkHour = GetParameterValue(parametersValues, "G_AdditionalCostExtraNocturnalWorkHour");
            this.DriverFixCost = GetParameterValue(parametersValues, "G_DriverFixCost");
            this.AdditionalCostNormalNocturnalWorkHour = GetParameterValue(parametersValues, "G_AdditionalCostNormalNocturnalWorkHour");
            // Indices 0 and 1 pick the first two overtime period costs; an entry at any higher
            // index is not read.
            this.ExtraHourCostFirstOverTimeDayPeriod1 = GetParameterValue(parametersValues, "S_CostOfOvertimePeriods", 0);
            this.ExtraHourCostFirstOverTimeDayPeriod2 = GetParameterValue(parametersValues, "S_CostOfOvertimePeriods", 1);
            // Only the first period's maximum duration is kept, even though the parameter is
            // indexed.
            this.MaxDurationOfOvertimePeriod = GetParameterValue(parametersValues, "S_MaxDurationOfOvertimePeriods", 0);
            this.MaxDayOvertime = GetParameterValue(parametersValues, "G_MaxDayOvertime");
            this.MaxNightOvertime = GetParameterValue(parametersValues, "G_MaxNightOvertime");
        }

    }
}
