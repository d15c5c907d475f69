/*
 * Edits driver-duty parameters through a copy. EditParameters keeps the given object in
 * _originalParameters and returns a new one that carries only WorkBlockBreakTime. UpdateParameters
 * copies that one value back and returns the original.
 */
using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    public class DriverDutiesBasicAlgorithmParametersAction
    {
        public DriverDutiesBasicAlgorithmParameters _originalParameters;
        public DriverDutiesBasicAlgorithmParameters _copyParamters;

        public DriverDutiesBasicAlgorithmParametersAction()
        {
        }

        public DriverDutiesBasicAlgorithmParameters EditParameters(DriverDutiesBasicAlgorithmParameters parameters)
        {
            _originalParameters = parameters;
            _copyParamters = CopyParameters(parameters);
            return _copyParamters;
        }

        public DriverDutiesBasicAlgorithmParameters CreateParameters()
        {
            return new DriverDutiesBasicAlgorithmParameters();
        }

        private DriverDutiesBasicAlgorithmParameters CopyParameters(DriverDutiesBasicAlgorithmParameters parameters)
        {
            DriverDutiesBasicAlgorithmParameters newParameters = new DriverDutiesBasicAlgorithmParameters();
            newParameters.WorkBlockBreakTime = parameters.WorkBlockBreakTime;
            return newParameters;
        }

        /// <summary>
        /// Must follow EditParameters: after only the constructor or CreateParameters,
        /// _originalParameters is null and this throws NullReferenceException.
        /// </summary>
        public DriverDutiesBasicAlgorithmParameters UpdateParameters()
        {
            _originalParameters.WorkBlockBreakTime = _copyParamters.WorkBlockBreakTime;
            return _originalParameters;
        }

    }
}
