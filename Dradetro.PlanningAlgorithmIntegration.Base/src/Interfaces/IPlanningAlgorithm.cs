using Dradetro.AddinFramework;
using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithmIntegration.Interfaces
{
    /// <summary>
    /// A pluggable planning algorithm as the host finds it among the add-ins.
    /// </summary>
    public interface IPlanningAlgorithm : IAddin
    {
        object Generate(object input);

        void Break(object input);

        void Clean(object input);

        string AlgorithmGroupName { get; set; }

        string AlgorithmWindowLabel { get; set; }

        event ProgressChangedEventHandler ProgressChanged;
    }
}
