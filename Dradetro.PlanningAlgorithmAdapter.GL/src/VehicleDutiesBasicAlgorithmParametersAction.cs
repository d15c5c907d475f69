/*
 * Provides edit-on-a-copy handling for VehicleDutiesBasicAlgorithmParameters. EditParameters
 * remembers the caller's object and returns a separate copy of its fourteen values to edit.
 * UpdateParameters writes those fourteen values back onto the remembered object. Abandoning an
 * edit simply means never calling UpdateParameters. EditParameters must come first, or
 * UpdateParameters throws NullReferenceException on the null fields.
 */
using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    public class VehicleDutiesBasicAlgorithmParametersAction
    {
        /// <summary>
        /// Holds the object passed to the latest EditParameters call; each call replaces it.
        /// </summary>
        public VehicleDutiesBasicAlgorithmParameters _originalParameters;

        /// <summary>
        /// The copy callers edit; it is independent of _originalParameters until UpdateParameters
        /// copies values across.
        /// </summary>
        public VehicleDutiesBasicAlgorithmParameters _copyParameters;

        public VehicleDutiesBasicAlgorithmParametersAction()
        {

        }

        public VehicleDutiesBasicAlgorithmParameters EditParameters(VehicleDutiesBasicAlgorithmParameters parameters)
        {
            _originalParameters = parameters;
            // A null argument throws inside CopyParameters, after _originalParameters has already
            // been set to null.
            _copyParameters = CopyParameters(parameters);
            return _copyParameters;
        }

        public VehicleDutiesBasicAlgorithmParameters CreateParameters()
        {
            // Returns a fresh default object and leaves both fields untouched.
            return new VehicleDutiesBasicAlgorithmParameters();
        }

        /// <summary>
        /// Copies only the fourteen listed properties. This list and the one in UpdateParameters
        /// must name the same properties, or an edit to an unlisted one is silently dropped.
        /// </summary>
        private VehicleDutiesBasicAlgorithmParameters CopyParameters(VehicleDutiesBasicAlgorithmParameters parameters)
        {
            return new VehicleDutiesBasicAlgorithmParameters()
            {
                MaxShiftDuration = parameters.MaxShiftDuration,
                MinTerminusStopTime = parameters.MinTerminusStopTime,
                MaxTerminusStopTime = parameters.MaxTerminusStopTime,
                MinDepotStopTime = parameters.MinDepotStopTime,
                MaxDepotStopTime = parameters.MaxDepotStopTime,
                MaxDelayTime = parameters.MaxDelayTime,
                ShiftCost = parameters.ShiftCost,
                LineChangePenalty = parameters.LineChangePenalty,
                EmptyTripPenalty = parameters.EmptyTripPenalty,
                TerminusStopTimePenalty = parameters.TerminusStopTimePenalty,
                DepotStopTimePenalty = parameters.DepotStopTimePenalty,
                DelayTimePenalty = parameters.DelayTimePenalty,
                DroppedTripPenalty = parameters.DroppedTripPenalty,
                MaxSubPaths = parameters.MaxSubPaths
            };
        }

        public VehicleDutiesBasicAlgorithmParameters UpdateParameters()
        {
            // Writes into the instance the caller originally passed, so every holder of that
            // reference sees the new values. Calling again with no further edits rewrites the same
            // values.
            _originalParameters.MaxShiftDuration = _copyParameters.MaxShiftDuration;
            _originalParameters.MinTerminusStopTime = _copyParameters.MinTerminusStopTime;
            _originalParameters.MaxTerminusStopTime = _copyParameters.MaxTerminusStopTime;
            _originalParameters.MinDepotStopTime = _copyParameters.MinDepotStopTime;
            _originalParameters.MaxDepotStopTime = _copyParameters.MaxDepotStopTime;
            _originalParameters.MaxDelayTime = _copyParameters.MaxDelayTime;
            _originalParameters.ShiftCost = _copyParameters.ShiftCost;
            _originalParameters.LineChangePenalty = _copyParameters.LineChangePenalty;
            _originalParameters.EmptyTripPenalty = _copyParameters.EmptyTripPenalty;
            _originalParameters.TerminusStopTimePenalty = _copyParameters.TerminusStopTimePenalty;
            _originalParameters.DepotStopTimePenalty = _copyParameters.DepotStopTimePenalty;
            _originalParameters.DelayTimePenalty = _copyParameters.DelayTimePenalty;
            _originalParameters.DroppedTripPenalty = _copyParameters.DroppedTripPenalty;
            _originalParameters.MaxSubPaths = _copyParameters.MaxSubPaths;

            return _originalParameters;
        }

    }
}
