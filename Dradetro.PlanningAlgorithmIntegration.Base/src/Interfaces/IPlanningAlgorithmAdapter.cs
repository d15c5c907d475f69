/*
 * Declares, without implementing, the members an add-in exposes for one planning algorithm:
 * strings naming and labelling it and its images, two conversions typed as object, string round
 * trips for its configuration and for any object, and calls that open its configuration and
 * generation windows. Because the conversions and serialization use object, callers have to cast
 * each result to whatever concrete type the implementation returns.
 */
using System.Windows;
using System.Windows.Media;
using Dradetro.AddinFramework;
using Dradetro.PlanningAlgorithmIntegration.Base;

namespace Dradetro.PlanningAlgorithmIntegration.Interfaces
{
    /// <summary>
    /// Joins a planning algorithm to the host: converts its data both ways, shows its windows and
    /// keeps its configuration.
    /// </summary>
    public interface IPlanningAlgorithmAdapter : IAddin
    {
        event ProgressChangedEventHandler ProgressChanged;

        ResourceDictionary Resources { get; set; }

        IAlgorithmParameters Parameters { get; set; }

        string ApplicationName { get; set; }

        string AlgorithmName { get; set; }

        string AlgorithmSmallImageSource { get; set; }

        string AlgorithmLargeImageSource { get; set; }

        string AlgorithmLabel { get; set; }

        string AlgorithmGroupNameLabel { get; set; }

        object InputToAlgorithm(object input);

        object AlgorithmToOutput(object algorithmOutput, object destination);

        void StartConfigurationUI(Window owner, Style windowStyle, ImageSource icon, object world);

        string ConfigurationToString();

        void StringToConfiguration(string configuration);

        ImageSource GetImageSource(string resourceName);

        /// <summary>
        /// Being an out parameter, output has to be assigned by every implementation before it
        /// returns, whatever bool it gives back.
        /// </summary>
        bool ShowUIGeneration(Window owner, Style style, ImageSource icon, ResourceDictionary resources,
                              IPlanningAlgorithm planningAlgorithm, object world, bool runAlgorithm, out object output);

        void ResetParemeters();

        string SerializeToString(object input);

        object DeserializeFromString(string input);
    }
}
