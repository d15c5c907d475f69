/*
 * Exposes named vehicle scheduling parameters from a document's schedule as integer properties.
 * The constructor stores the schedule's ParametersValues sequence, and each property getter
 * searches that sequence by a fixed parameter name on every read.
 */
using System;
using System.Collections.Generic;

namespace LanvoLor.Domain.Schedule
{
    [Serializable]
    public class BasicVehicleAlgorithmParameters
    {
        private readonly IEnumerable<ParameterValue> _parametersValues;

        /// <summary>
        /// Gets the max shif duration.
        /// </summary>
        /// <value>The max shif duration.</value>
        public int MaxShifDuration
        {
             get { return GetParameterValue("G_MaxShiftDuration"); }
        }

        public int MinTerminusStopTime
        {
            get { return GetParameterValue("G_MinTerminusStopTime"); }
        }

        public int MaxTerminusStopTime
        {
            get { return GetParameterValue("G_MaxTerminusStopTime"); }
        }

        public int MinDepotStopTime
        {
            get { return GetParameterValue("G_MinDepotStopTime"); }
        }

        public int MaxDepotStopTime
        {
            get { return GetParameterValue("G_MaxDepotStopTime"); }
        }

        public int MaxDelayTime
        {
            get { return GetParameterValue("G_MaxDelayTime"); }
        }

        /// <summary>
        /// Scans the entries in order and stops at the first one whose parameter name matches, so
        /// any later entries with the same name are never read. It returns 0 when the matching
        /// entry's value is null or when no entry matches. Otherwise the value is cast to int, so a
        /// missing "G_MaxDelayTime" reads the same as one set to 0.
        /// </summary>
        private int GetParameterValue(string parameterName)
        {
            foreach (ParameterValue value in _parametersValues)
            {
                if (value.Parameter.Name == parameterName)
                {
                    if (value.Value == null) break;
                    return (int) value.Value;
                }
            }
            return 0;
        }

        public BasicVehicleAlgorithmParameters(GlDocument glDocument)
        {
            _parametersValues = glDocument.Schedule.ParametersValues;
        }
    }
}
