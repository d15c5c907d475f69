namespace Dradetro.PlanningAlgorithmIntegration.Interfaces
{
    /// <summary>
    /// Marks the parameter sets an algorithm adapter holds and serializes.
    /// </summary>
    public interface IAlgorithmParameters
    {
    }
}
