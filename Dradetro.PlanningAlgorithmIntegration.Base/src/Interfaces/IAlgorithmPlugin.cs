using System.Collections.Generic;

namespace Dradetro.PlanningAlgorithmIntegration.Interfaces
{
    /// <summary>
    /// The host's access to the planning algorithms and their adapters loaded as add-ins, and to
    /// the adapters' parameters.
    /// </summary>
    public interface IAlgorithmPlugin
    {
        IList<IPlanningAlgorithm> Algorithms { get; set; }

        IList<IPlanningAlgorithmAdapter> Adapters { get; set; }

        void Initialize();

        void Shutdown();

        void SyncParameters(Dictionary<string, string> addInParameters);

        Dictionary<string, string> GetParameters();

        void ResetParemeters();
    }
}
