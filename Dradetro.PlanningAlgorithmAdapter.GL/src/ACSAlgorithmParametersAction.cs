/*
 * Lets a caller edit algorithm parameters on a separate copy and then commit the edits.
 * EditParameters remembers the given object and hands out a field-by-field copy, and
 * UpdateParameters later writes the copy's values back onto the remembered object.
 * UpdateParameters relies on EditParameters having run first, because both fields are only set
 * there.
 */
using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    public class ACSAlgorithmParametersAction
    {
        public ACSAlgorithmParameter _originalParameters;
        public ACSAlgorithmParameter _copyParamters;
        public ACSAlgorithmParametersAction()
        {
        }

        public ACSAlgorithmParameter EditParameters(ACSAlgorithmParameter parameters)
        {
            this._originalParameters = parameters;
            // The copy is a new object, so changes to it leave the original untouched until
            // UpdateParameters runs; dropping the copy abandons the edits.
            this._copyParamters = CopyParameters(parameters);
            return this._copyParamters;
        }

        public ACSAlgorithmParameter CreateParameters()
        {
            return new ACSAlgorithmParameter();
        }

        /// <summary>
        /// Copies the nine listed settings one by one; any setting not named here keeps its default
        /// in the copy.
        /// </summary>
        private ACSAlgorithmParameter CopyParameters(ACSAlgorithmParameter parameters)
        {
            return new ACSAlgorithmParameter()
            {
                DutyCost = parameters.DutyCost,
                EmptyTravelPenalty = parameters.EmptyTravelPenalty,
                MaxDepotStop = parameters.MaxDepotStop,
                MaxStop = parameters.MaxStop,
                WaitingTimePenalty = parameters.WaitingTimePenalty,
                AllowEmptyTripsBetweenTerminus = parameters.AllowEmptyTripsBetweenTerminus,
                AllowDutyCompletion = parameters.AllowDutyCompletion,
                ColonySize = parameters.ColonySize,
                Iterations = parameters.Iterations
            };
        }

        public ACSAlgorithmParameter UpdateParameters()
        {
            // Writes back the same nine settings that CopyParameters copied, into the very
            // instance the caller passed in, so references held elsewhere see the new values.
            this._originalParameters.DutyCost = this._copyParamters.DutyCost;
            this._originalParameters.EmptyTravelPenalty = this._copyParamters.EmptyTravelPenalty;
            this._originalParameters.MaxDepotStop = this._copyParamters.MaxDepotStop;
            this._originalParameters.MaxStop = this._copyParamters.MaxStop;
            this._originalParameters.WaitingTimePenalty = this._copyParamters.WaitingTimePenalty;
            this._originalParameters.AllowEmptyTripsBetweenTerminus = this._copyParamters.AllowEmptyTripsBetweenTerminus;
            this._originalParameters.ColonySize = this._copyParamters.ColonySize;
            this._originalParameters.Iterations = this._copyParamters.Iterations;
            this._originalParameters.AllowDutyCompletion = this._copyParamters.AllowDutyCompletion;
            return this._originalParameters;
        }
    }
}
