/*
 * Exception carrying only a message, handed unchanged to the Exception base.
 */
using System;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    public class GenerationException : Exception
    {
        public GenerationException(string ex) : base(ex)
            {

            }
    }
}
