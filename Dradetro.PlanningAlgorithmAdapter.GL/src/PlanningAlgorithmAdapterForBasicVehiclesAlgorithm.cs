/*
 * Plugs the basic vehicle duties algorithm into the planning algorithm framework for GlWorld
 * documents. The constructor creates a BasicVehicleDutiesAlgorithmConvertForGL, relays its
 * progress messages through this adapter's ProgressChanged event, and sets default parameters and
 * display metadata. InputToAlgorithm hands the world to the converter to write the input files,
 * and AlgorithmToOutput reads the results back into the destination world. Parameters are saved
 * and loaded as XML and edited in a configuration window.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LanvoLor.BusinessLogic;
using LanvoLor.Domain;
using Dradetro.PlanningAlgorithmAdapter.GL.UI;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using System.Linq.Expressions;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    public class PlanningAlgorithmAdapterForBasicVehiclesAlgorithm : Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter
    {
        /// <summary>
        /// A single converter serves both the input and the output step, and its fields carry the
        /// world between the two calls.
        /// </summary>
        private BasicVehicleDutiesAlgorithmConvertForGL _converter;

        public PlanningAlgorithmAdapterForBasicVehiclesAlgorithm()
            :
            base("Planning Algorithm Adapter : Basic Vehicle Algorithm", "Planning Algorithm Adapter : Basic Vehicle Algorithm", "Dradetro.PlanningAlgorithmAdapter.GL")
        {
            this._converter = new BasicVehicleDutiesAlgorithmConvertForGL();
            // Subscribed once here, so converter messages reach the listeners of this adapter.
            this._converter.ProgressChanged += new ProgressChangedEventHandler(_converter_ProgressChanged);

            Parameters = new VehicleDutiesBasicAlgorithmParameters();
            Utils.SetResources();

            ApplicationName = "GISTLight";
            AlgorithmName = "Vehicle Duties Algorithm: Basic";
            // The resource lookup returns null for a missing "Basic_AlgorithmLabel" key, and
            // calling ToString on it then throws.
            AlgorithmLabel = Application.Current.Resources["Basic_AlgorithmLabel"].ToString();
            AlgorithmSmallImageSource = "BasicVehicleDuties_32";
            AlgorithmLargeImageSource = "BasicVehicleDuties_64";
            AlgorithmGroupNameLabel = "Vehicle_GroupName";
            IsActive = true;
        }

        public override ImageSource GetImageSource(string resourceName)
        {
            ResourceDictionary resources = Utils.GetImageResources();
            // An unknown name yields null from the dictionary, and the cast passes that null
            // through.
            return (ImageSource)resources[resourceName];
        }

        public override bool ShowUIGeneration(Window owner, Style style, ImageSource icon, ResourceDictionary resources, IPlanningAlgorithm planningAlgorithm, object world, bool runAlgorithm, out object output)
        {
            // Throws InvalidCastException if world is not a GlWorld.
            VehiclesAlgorithmsWindow window = new VehiclesAlgorithmsWindow(this, planningAlgorithm, (GlWorld)world){
                Owner = owner,
                Style = style,
                Icon = icon,
                RunAlgorithm = runAlgorithm
            };

            // ShowDialog returns a nullable bool, and only an explicit true hands back the
            // window's world.
            if (window.ShowDialog() == true)
            {
                output = window.GlWorld;
                return true;
            }

            output = null;
            return false;
        }

        public override object InputToAlgorithm(object input)
        {
            if (input.GetType() != typeof(GlWorld))
            {
                throw new NotSupportedException("The type is not supported.");
            }
            // The current Parameters object is passed in, so Convert can overwrite its duty limits
            // from the document before writing them.
            return _converter.Convert(input, (VehicleDutiesBasicAlgorithmParameters)Parameters);
        }

        public override object AlgorithmToOutput(object algorithmOutput, object destination)
        {
            // A null algorithm output is accepted, because the results are read from files into
            // destination and not from algorithmOutput.
            if (algorithmOutput != null && !(algorithmOutput is GlWorld))
            {
                throw new NotSupportedException("The type is not supported.");
            }
            return this._converter.ConvertBack(destination);
        }

        // -----------------------------------------------

        public override string ConfigurationToString()
        {
            // Produces the XML text of the current parameters; StringToConfiguration turns it back
            // into an object.
            return ObjectXMLSerializer<VehicleDutiesBasicAlgorithmParameters>.SaveToString((VehicleDutiesBasicAlgorithmParameters)this.Parameters);
        }

        public override void StringToConfiguration(string configuration)
        {
            this.Parameters = ObjectXMLSerializer<VehicleDutiesBasicAlgorithmParameters>.LoadFromString(configuration);
        }

        // -----------------------------------------------

        public override void StartConfigurationUI(System.Windows.Window owner, System.Windows.Style windowStyle, System.Windows.Media.ImageSource icon, Object world)
        {
            BasicVehicleDutiesConfigWindow window = new BasicVehicleDutiesConfigWindow((VehicleDutiesBasicAlgorithmParameters)this.Parameters) { Owner = owner, Style = windowStyle, Icon = icon };
            // The dialog edits the Parameters object in place, and its result is not read.
            window.ShowDialog();
        }

        #region ProgressChanged

        /// <summary>
        /// Re-raises converter messages with this adapter as the sender.
        /// </summary>
        void _converter_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnProgressChanged(e.Progress);
        }

        public override event ProgressChangedEventHandler ProgressChanged;

        public void OnProgressChanged(String progress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(progress));
            }
        }

        #endregion

        public override void ResetParemeters()
        {
            // Replaces the current parameters with a new default object, dropping any edits.
            this.Parameters = new VehicleDutiesBasicAlgorithmParameters();
        }

        public override string SerializeToString(object input)
        {
            return null;
        }

        public override object DeserializeFromString(string input)
        {
            throw new NotImplementedException();
        }


    }
}
