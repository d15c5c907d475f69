/*
 * Lets vehicle duty parameters be edited without touching the original until the edit is
 * committed. EditParameters keeps a reference to the original and returns a new copy of its six
 * values for the caller to change. UpdateParameters copies those six values back onto the original
 * and returns it; if it is never called, the original keeps its values. UpdateParameters needs an
 * earlier EditParameters call, because both public fields stay null until then.
 */
using System.Windows;
using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    public class VehicleDutiesMultiAlgorithmParametersAction
    {
        /// <summary>
        /// The first field is the caller's object, and the second is the copy handed out for
        /// editing.
        /// </summary>
        public VehicleDutiesMultiAlgorithmParameters _originalParameters, _copyParamters;

        public VehicleDutiesMultiAlgorithmParametersAction()
        {

        }

        /// <summary>
        /// Each call replaces both fields, so a later UpdateParameters writes to the object from
        /// the most recent call.
        /// </summary>
        public VehicleDutiesMultiAlgorithmParameters EditParameters(VehicleDutiesMultiAlgorithmParameters parameters)
        {
            _originalParameters = parameters;
            _copyParamters = CopyParameters(parameters);
            return _copyParamters;
        }

        /// <summary>
        /// Returns a new parameters object with its default values and leaves the two fields
        /// untouched.
        /// </summary>
        public VehicleDutiesMultiAlgorithmParameters CreateParameters()
        {
            return new VehicleDutiesMultiAlgorithmParameters();
        }

        /// <summary>
        /// Only these six values are carried over; any other member of the type keeps its default
        /// in the copy.
        /// </summary>
        private VehicleDutiesMultiAlgorithmParameters CopyParameters(VehicleDutiesMultiAlgorithmParameters parameters)
        {
            return new VehicleDutiesMultiAlgorithmParameters
            {
                DutyCost = parameters.DutyCost,
                EmptyTravelPenalty = parameters.EmptyTravelPenalty,
                MaxDepotStop = parameters.MaxDepotStop,
                MaxStop = parameters.MaxStop,
                WaitingTimePenalty = parameters.WaitingTimePenalty,
                AllowEmptyTripsBetweenTerminus = parameters.AllowEmptyTripsBetweenTerminus
            };
        }

        /// <summary>
        /// Example: after EditParameters(p), setting MaxStop to 5 on the returned copy and then
        /// calling this method makes p.MaxStop 5 and returns p itself.
        /// </summary>
        public VehicleDutiesMultiAlgorithmParameters UpdateParameters()
        {
            _originalParameters.DutyCost = _copyParamters.DutyCost;
            _originalParameters.EmptyTravelPenalty = _copyParamters.EmptyTravelPenalty;
            _originalParameters.MaxDepotStop = _copyParamters.MaxDepotStop;
            _originalParameters.MaxStop = _copyParamters.MaxStop;
            _originalParameters.WaitingTimePenalty = _copyParamters.WaitingTimePenalty;
            _originalParameters.AllowEmptyTripsBetweenTerminus = _copyParamters.AllowEmptyTripsBetweenTerminus;
            return _originalParameters;
        }
    }
}
