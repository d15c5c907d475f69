/*
 * Plugs the clusters vehicle duties algorithm into the planning framework through a ConvertForGL
 * converter and VehicleDutiesMultiAlgorithmParameters, and leaves the adapter inactive. Before
 * converting input, it copies this adapter's Resources into the converter's static Resources. On
 * output, it passes both the algorithm output and the destination to ConvertBack. VDAData and the
 * parameters are stored as XML strings, and converter progress messages are relayed through this
 * adapter's ProgressChanged event.
 */
using System.Windows;
using System.Windows.Media;
using LanvoLor.BusinessLogic;
using LanvoLor.Domain;
using Dradetro.PlanningAlgorithmAdapter.GL.UI;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain;
using System.Linq.Expressions;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using System.Runtime.Serialization;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    /// <summary>
    /// The contract name and namespace are fixed here, so the serialized name does not follow the
    /// class name.
    /// </summary>
    [DataContract(Name = "PlanningAlgorithmAdapterForClusters", Namespace = "Dradetro.PlanningAlgorithmAdapter.GL")]
    public class PlanningAlgorithmAdapterForClusters : Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter
    {
        private ConvertForGL _converter;

        /// <summary>
        /// Sets up the converter and the progress relay, default parameters and display metadata,
        /// and leaves the adapter inactive.
        /// </summary>
        public PlanningAlgorithmAdapterForClusters()
            :
            base("Planning Algorithm Adapter : Clusters", "Planning Algorithm Adapter : Clusters", "Dradetro.PlanningAlgorithmAdapter.GL")
        {
            IsActive = false;
            this._converter = new ConvertForGL();
            this._converter.ProgressChanged += new ProgressChangedEventHandler(converter_ProgressChanged);
            Utils.SetResources();
            Parameters = new VehicleDutiesMultiAlgorithmParameters();

            ApplicationName = "GISTLight";
            AlgorithmName = "Vehicle Duties Algorithm: Clusters";
            // The resource lookup returns null for a missing "Cluster_AlgorithmLabel" key, and
            // calling ToString on it then throws.
            AlgorithmLabel = Application.Current.Resources["Cluster_AlgorithmLabel"].ToString();
            AlgorithmSmallImageSource = "Clusters_32";
            AlgorithmLargeImageSource = "Clusters_64";
            AlgorithmGroupNameLabel = "Vehicle_GroupName";
            IsActive = false;
        }

        public override ImageSource GetImageSource(string resourceName)
        {
            ResourceDictionary resources = Utils.GetImageResources();
            return (ImageSource)resources[resourceName];
        }

        public override bool ShowUIGeneration(Window owner, Style style, ImageSource icon, ResourceDictionary resources, IPlanningAlgorithm planningAlgorithm, object world, bool runAlgorithm, out object output)
        {

            // Throws InvalidCastException if world is not a GlWorld.
            VehiclesAlgorithmsWindow window = new VehiclesAlgorithmsWindow(this, planningAlgorithm, (GlWorld)world)
            {
                Owner = owner,
                Style = style,
                Icon = icon,
                RunAlgorithm = runAlgorithm
            };

            // Only an explicit true from the dialog hands back the window's world; any other
            // result gives null output and false.
            if (window.ShowDialog() == true)
            {
                output = window.GlWorld;
                return true;
            }

            output = null;
            return false;
        }

        public override void ResetParemeters()
        {
            Parameters = new VehicleDutiesMultiAlgorithmParameters();
        }

        public override string SerializeToString(object input)
        {
            // A null input gives null; any other input must be a VDAData, or the cast throws.
            return (input == null) ? null : ObjectXMLSerializer<VDAData>.SaveToString((VDAData)input);
        }

        public override object DeserializeFromString(string input)
        {
            // Reverses SerializeToString by rebuilding a VDAData from its XML text.
            return ObjectXMLSerializer<VDAData>.LoadFromString(input);
        }

        public override object InputToAlgorithm(object input)
        {
            // Set on every call before converting, because the field is static and shared by all
            // ConvertForGL instances.
            ConvertForGL.Resources = Resources;

            return _converter.Convert(input, (VehicleDutiesMultiAlgorithmParameters)Parameters);
        }

        public override object AlgorithmToOutput(object algorithmOutput, object destination)
        {
            // Unlike the basic adapter, this one passes on the algorithm output itself as well as
            // the destination.
            return _converter.ConvertBack(algorithmOutput, destination);
        }

        // -----------------------------------------------

        public override string ConfigurationToString()
        {
            // XML text of the current multi-algorithm parameters; StringToConfiguration reads the
            // same format back.
            return ObjectXMLSerializer<VehicleDutiesMultiAlgorithmParameters>.SaveToString((VehicleDutiesMultiAlgorithmParameters)this.Parameters);
        }

        public override void StringToConfiguration(string configuration)
        {
            this.Parameters = ObjectXMLSerializer<VehicleDutiesMultiAlgorithmParameters>.LoadFromString(configuration);
        }

        // -----------------------------------------------

        public override void StartConfigurationUI(System.Windows.Window owner, System.Windows.Style windowStyle, System.Windows.Media.ImageSource icon, object world)
        {
            // The window title comes from the "Clusters_AlgorithmName" resource, and the dialog
            // edits the Parameters object in place.
            ConfigurationWindow window = new ConfigurationWindow((VehicleDutiesMultiAlgorithmParameters)this.Parameters) { Owner = owner, Style = windowStyle, Icon = icon, AlgorithmWindowLabel = Application.Current.Resources["Clusters_AlgorithmName"].ToString() };
            window.ShowDialog();
        }

        #region ProgressChanged

        public override event ProgressChangedEventHandler ProgressChanged;

        public void OnProgressChanged(string progress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(progress));
            }
        }

        /// <summary>
        /// Re-raises converter messages with this adapter as the sender.
        /// </summary>
        private void converter_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnProgressChanged(e.Progress);
        }

        #endregion
    }
}
