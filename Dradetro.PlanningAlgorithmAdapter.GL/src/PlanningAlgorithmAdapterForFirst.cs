/*
 * Plugs the "Firsts" vehicle-duties algorithm into the host planning framework. The Parameters
 * object is shared state between the other members, and it is always a
 * VehicleDutiesMultiAlgorithmParameters. The configuration window edits it, ConfigurationToString
 * and StringToConfiguration save and restore it as XML, and InputToAlgorithm passes it with the
 * input to a ConvertForGL converter. ConvertBack on the same converter maps the algorithm's output
 * back onto a destination. Generation runs through a modal VehiclesAlgorithmsWindow, VDAData
 * payloads have their own XML round trip, and progress text reaches listeners through
 * ProgressChanged.
 */
namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Media;
    using LanvoLor.BusinessLogic;
    using LanvoLor.Domain;
    using Dradetro.PlanningAlgorithmAdapter.GL.UI;
    using Dradetro.PlanningAlgorithmIntegration.Base;
    using Dradetro.PlanningAlgorithmIntegration.Interfaces;
    using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain;
#pragma warning disable 1591
    /// <summary>
    /// DataContractSerializer matches types by this name and namespace, so data written under them
    /// can only be read back while they stay unchanged.
    /// </summary>
    [DataContract(Name = "PlanningAlgorithmAdapterForFirst", Namespace = "Dradetro.PlanningAlgorithmAdapter.GL")]
    public class PlanningAlgorithmAdapterForFirst : PlanningAlgorithmAdapter
    {
        /// <summary>
        /// One converter per adapter, used by both InputToAlgorithm and AlgorithmToOutput.
        /// </summary>
        private ConvertForGL _converter;

        public PlanningAlgorithmAdapterForFirst()
            : base("Planning Algorithm Adapter : Firsts", "Planning Algorithm Adapter : Firsts", "Dradetro.PlanningAlgorithmAdapter.GL")
        {
            IsActive = false;
            _converter = new ConvertForGL();
            Parameters = new VehicleDutiesMultiAlgorithmParameters();
            // This must run before the label lookup below, so that the adapter's culture
            // dictionary is already merged into Application.Current.Resources when it is read.
            Utils.SetResources();
            ApplicationName = "GISTLight";
            AlgorithmName = "Vehicle Duties Algorithm: Firsts";
            AlgorithmLabel = Application.Current.Resources["First_AlgorithmLabel"].ToString();
            AlgorithmSmallImageSource = "Firsts_32";
            AlgorithmLargeImageSource = "Firsts_64";
            AlgorithmGroupNameLabel = "Vehicle_GroupName";
            // ConvertForGL.Resources is static, so every converter sees the Resources of the most
            // recently constructed adapter.
            ConvertForGL.Resources = Resources;
        }

        public override ImageSource GetImageSource(string resourceName)
        {
            ResourceDictionary resources = Utils.GetImageResources();
            return (ImageSource)resources[resourceName];
        }

        public override bool ShowUIGeneration(Window owner, Style style, ImageSource icon, ResourceDictionary resources, IPlanningAlgorithm planningAlgorithm, object world, bool runAlgorithm, out object output)
        {
            // The world is cast to GlWorld, so any other world type throws InvalidCastException
            // here.
            var vehicleAlgorithmsWindow = new VehiclesAlgorithmsWindow(this, planningAlgorithm, (GlWorld)world)
                {
                    Owner = owner,
                    Style = style,
                    Icon = icon,
                    RunAlgorithm = runAlgorithm
                };

            // ShowDialog returns a nullable bool. Only true counts as success; false or null
            // leaves output null and returns false.
            if (vehicleAlgorithmsWindow.ShowDialog() == true)
            {
                output = vehicleAlgorithmsWindow.GlWorld;

                return true;
            }
            output =null ;
            return false;
        }

        public override void ResetParemeters()
        {
            Parameters = new VehicleDutiesMultiAlgorithmParameters();
        }

        public override object InputToAlgorithm(object input)
        {
            // The cast holds because every assignment to Parameters in this class creates or loads
            // a VehicleDutiesMultiAlgorithmParameters.
            return _converter.Convert(input, (VehicleDutiesMultiAlgorithmParameters)Parameters);
        }

        public override object AlgorithmToOutput(object algorithmOutput, object destination)
        {
            return _converter.ConvertBack(algorithmOutput, destination);
        }

        public override string ConfigurationToString()
        {
            return ObjectXMLSerializer<VehicleDutiesMultiAlgorithmParameters>.SaveToString((VehicleDutiesMultiAlgorithmParameters)Parameters);
        }

        public override void StringToConfiguration(string configuration)
        {
                    // The loaded object replaces Parameters outright instead of being merged into
                    // it. This is the inverse of ConfigurationToString.
                    Parameters = ObjectXMLSerializer<VehicleDutiesMultiAlgorithmParameters>.LoadFromString(configuration);
        }

        public override void StartConfigurationUI(Window owner, Style windowStyle, ImageSource icon, object world)
        {
            // The window receives the current Parameters object, so it must be built after any
            // StringToConfiguration or ResetParemeters call it should reflect.
            var configurationWindow = new ConfigurationWindow((VehicleDutiesMultiAlgorithmParameters)Parameters)
            {
                Owner = owner,
                Style = windowStyle,
                Icon = icon,
                AlgorithmWindowLabel = Application.Current.Resources["Firsts_AlgorithmName"].ToString()
            };

            configurationWindow.ShowDialog();
        }

        public override object DeserializeFromString(string input)
        {
            return ObjectXMLSerializer<VDAData>.LoadFromString(input);
        }

        public override string SerializeToString(object input)
        {
            // A null payload yields null instead of an XML string. Any other object must be a
            // VDAData, or the cast throws.
            return input != null?ObjectXMLSerializer<VDAData>.SaveToString((VDAData)input):null;
        }

        public override event ProgressChangedEventHandler ProgressChanged;

        public void OnProgressChanged(string progress)
        {
            // The event is null when no handler is attached, so the check keeps a raise with no
            // listeners from throwing.
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(progress));
            }
        }
    }
#pragma warning restore 1591
}
