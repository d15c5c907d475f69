/*
 * Plugs the ant colony vehicle duties algorithm into the planning algorithm integration base. The
 * constructor sets display names, image keys and a default ACSAlgorithmParameter, and subscribes
 * once to the converter's progress event so that the converter's reports are re-raised from this
 * adapter. Input reaches the algorithm through InputToAlgorithm, which hands the current
 * parameters to the converter, and results come back through AlgorithmToOutput. Parameters
 * round-trip as XML through ConfigurationToString and StringToConfiguration, and algorithm data as
 * VDAData XML through SerializeToString and DeserializeFromString. Two modal windows let the user
 * edit parameters or run generation on a GlWorld.
 */
using System.Windows;
using System.Windows.Media;

using Dradetro.PlanningAlgorithmAdapter.GL.UI;
using Dradetro.PlanningAlgorithmIntegration.Base;
using LanvoLor.BusinessLogic;
using LanvoLor.Domain;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;

namespace Dradetro.PlanningAlgorithmAdapter.GL.Adapters {

    public class PlanningAlgorithmAdapterForAntColony : Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter {
        
        #region Atributos
        /// <summary>
        /// One converter instance is shared by every conversion this adapter makes, so its single
        /// progress subscription covers all of them.
        /// </summary>
        private Multi2ConverterForGL _converter;
        #endregion

        #region Construtor(s)
        public PlanningAlgorithmAdapterForAntColony(): base("Planning Algorithm Adapter : Ant Colony System", "Planning Algorithm Adapter : Ant Colony System", "Dradetro.PlanningAlgorithmAdapter.GL") {
            IsActive = true;
            _converter = new Multi2ConverterForGL();
            _converter.ProgressChanged += new ProgressChangedEventHandler(converter_ProgressChanged);
            Parameters = new ACSAlgorithmParameter();

            // Runs before the AntColony_AlgorithmLabel lookup below; if that key is absent, the
            // indexer yields null and ToString throws NullReferenceException.
            Utils.SetResources();

            ApplicationName = "GISTLight";
            AlgorithmName = "Vehicle Duties Algorithm: Ant Colony System";
            AlgorithmLabel = Application.Current.Resources["AntColony_AlgorithmLabel"].ToString();
            AlgorithmSmallImageSource = "AntColonyVehicleDuties_32";
            AlgorithmLargeImageSource = "AntColonyVehicleDuties_64";
            AlgorithmGroupNameLabel = "Vehicle_GroupName";
        }

        #endregion

        #region Métodos herdados
        /// <summary>
        /// Looks the key up in the image dictionary from Utils: a missing key returns null, and an
        /// entry that is not an ImageSource throws InvalidCastException.
        /// </summary>
        public override ImageSource GetImageSource(string resourceName) {
            ResourceDictionary resources = Utils.GetImageResources();
            return (ImageSource)resources[resourceName];
        }

        /// <summary>
        /// The world must be a GlWorld or the cast throws. Output carries the window's GlWorld only
        /// when the dialog returns true; false or a null result gives null output and false.
        /// </summary>
        public override bool ShowUIGeneration(Window owner, Style style, ImageSource icon, ResourceDictionary resources, Dradetro.PlanningAlgorithmIntegration.Interfaces.IPlanningAlgorithm planningAlgorithm, object world, bool runAlgorithm, out object output) {
            VehiclesAlgorithmsWindow window = new VehiclesAlgorithmsWindow(this, planningAlgorithm, (GlWorld)world);
            window.Owner = owner;
            window.Style = style;
            window.Icon = icon;
            window.RunAlgorithm = runAlgorithm;
            bool? result = window.ShowDialog();
            if(result.GetValueOrDefault() && result.HasValue) {
                output = window.GlWorld;
                return true;
            } else {
                output = null;
                return false;
            }
        }

        /// <summary>
        /// Discards any edited or loaded values by building a fresh default ACSAlgorithmParameter.
        /// </summary>
        public override void ResetParemeters() {
            Parameters = new ACSAlgorithmParameter();
        }

        public override object InputToAlgorithm(object input) {
            // Resources goes into a static converter property before each conversion, so every
            // converter instance sees the resources of the adapter that converted last.
            Multi2ConverterForGL.Resources = Resources;
            // Parameters must hold an ACSAlgorithmParameter here, including after
            // StringToConfiguration replaced it, or the cast throws.
            return _converter.Convert(input, (ACSAlgorithmParameter)Parameters);
        }

        public override object AlgorithmToOutput(object algorithmOutput, object destination) {
            return _converter.ConvertBack(algorithmOutput, destination);
        }

        public override string ConfigurationToString() {
            return ObjectXMLSerializer<ACSAlgorithmParameter>.SaveToString((ACSAlgorithmParameter)Parameters);
        }

        /// <summary>
        /// Replaces Parameters wholesale with the object read from XML of the form
        /// ConfigurationToString writes.
        /// </summary>
        public override void StringToConfiguration(string configuration) {
            Parameters = ObjectXMLSerializer<ACSAlgorithmParameter>.LoadFromString(configuration);
        }

        public override void StartConfigurationUI(Window owner, Style windowStyle, ImageSource icon, object world) {
            // The window receives the current Parameters instance, and the dialog's result is not
            // used here.
            AntColonyConfigurationWindow window = new AntColonyConfigurationWindow((ACSAlgorithmParameter)Parameters);
            window.Owner = owner;
            window.Style = windowStyle;
            window.Icon = icon;
            window.AlgorithmWindowLabel = Application.Current.Resources["ACS_AlgorithmName"].ToString();
            window.ShowDialog();
        }

        #endregion

        #region Métodos de ligação

        public void OnProgressChanged(string progress) {
            // Raised only when there are subscribers, with the adapter rather than the converter
            // as sender.
            if(ProgressChanged != null) {
                ProgressChanged(this, new ProgressChangedEventArgs(progress));
            }
        }

        private void converter_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            OnProgressChanged(e.Progress);
        }

        #endregion

        #region Métodos e Atributos de interface

        public override event ProgressChangedEventHandler ProgressChanged;

        #endregion

        #region Serialize / Deserialize

        public override string SerializeToString(object input) {
            // A null input yields a null string without serializing; any non-null input that is
            // not a VDAData throws InvalidCastException.
            return (input != null) ? ObjectXMLSerializer<VDAData>.SaveToString((VDAData)input) : null;
        }

        public override object DeserializeFromString(string input) {
            return ObjectXMLSerializer<VDAData>.LoadFromString(input);
        }

        #endregion
    }
}
