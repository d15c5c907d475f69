/*
 * Connects the GenT driver duties algorithm to the planning host. The constructor sets up the
 * converter, default parameters, resources and menu identity. After that the host calls dialogs,
 * conversions and serialization on this one instance. The basic and advanced dialogs both edit the
 * shared Parameters object. InputToAlgorithm turns a GlWorld plus those parameters into algorithm
 * input and reports IsFirstRun only on the first conversion, while AlgorithmToOutput converts
 * results back. Parameters and HtxSchedule results are round-tripped as XML strings.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LanvoLor.Domain;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithmAdapter.GL.Adapters;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using LanvoLor.BusinessLogic;
using Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain;

namespace Dradetro.PlanningAlgorithmAdapter.GL.Adapters
{
    public class PlanningAlgorithmAdapterForGenT : Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter
    {
        /// <summary>
        /// One converter instance serves both InputToAlgorithm and AlgorithmToOutput for the
        /// adapter's whole lifetime.
        /// </summary>
        private DriverDutiesConvertForGL _converter;

        public override event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Passed to the converter on every InputToAlgorithm call. It starts true and is cleared
        /// after the first successful conversion, so later calls pass false unless a caller sets it
        /// back.
        /// </summary>
        public bool IsFirstRun { get; set; }

        public PlanningAlgorithmAdapterForGenT()
            : base("Planning Algorithm Adapter : GenT", "Planning Algorithm Adapter : GenT", "Dradetro.PlanningAlgorithmAdapter.GL")
        {
            //Parmeters is needed later in ConfigurationToString() and StringToConfiguration()
            _converter = new DriverDutiesConvertForGL();
            // Must be set here because ConfigurationToString and the dialogs cast Parameters to
            // this type.
            Parameters = new DriverDutiesGenTAlgorithmParameters();
            Utils.SetResources();
            //ApplicationName is used for identifying right object, do not change it!
            ApplicationName = "GISTLight";
            //AlgorithmName is used for identifying the right menu item, do not change it!
            AlgorithmName = "Driver Duties Algorithm: GenT";
            // A missing resource key yields null from the dictionary, so ToString throws
            // NullReferenceException.
            AlgorithmLabel = Application.Current.Resources["GenT_AlgorithmLabel"].ToString();
            AlgorithmSmallImageSource = "GenT_32";
            AlgorithmLargeImageSource = "GenT_64";
            AlgorithmGroupNameLabel = "Driver_GroupName";

            // Static, so the resources assigned here are shared by every converter instance, not
            // just _converter.
            DriverDutiesConvertForGL.Resources = Resources;

            IsActive = true;
            IsFirstRun = true;

        }

        public override ImageSource GetImageSource(string resourceName)
        {
            ResourceDictionary imageResources = Utils.GetImageResources();
            // A missing key gives null, and an entry that is not an ImageSource throws
            // InvalidCastException.
            return ((ImageSource)imageResources[resourceName]);
        }
        

        /// <summary>
        /// Show UI Generation Window
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="style"></param>
        /// <param name="icon"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public override bool ShowUIGeneration(Window owner, Style style, ImageSource icon,ResourceDictionary resources, IPlanningAlgorithm planningAlgorithm, object world, Boolean runAlgorithm, out object output)
        {
            // The fallback object is not assigned back to Parameters. A Parameters value of
            // another type throws InvalidCastException.
            DriverDutiesGenTAlgorithmParameters algorithmParameters = (DriverDutiesGenTAlgorithmParameters)(Parameters ?? new DriverDutiesGenTAlgorithmParameters());
            
            // world must be a GlWorld or null; any other type throws InvalidCastException before
            // the window opens.
            DriverDutiesAlgGenTBasicConfigWindow configWindow = new DriverDutiesAlgGenTBasicConfigWindow(algorithmParameters,this,planningAlgorithm,(GlWorld)world)
                {
                    Owner = owner,
                    Style = style,
                    Icon = icon,
                    RunAlgorithm = runAlgorithm,
                    Title=Application.Current.Resources["GenT_AlgorithmName"].ToString()
                };

            // ShowDialog returns bool?, so only an explicit true counts. False or null (window
            // closed) sets output to null and returns false.
            if (configWindow.ShowDialog() == true)
            {
                output = configWindow.GlWorld;
                return true;
            }
            output = null;
            return false;
        }

        /// <summary>
        /// Reset Paremeter
        /// </summary>
        public override void ResetParemeters()
        {
            Parameters = new DriverDutiesGenTAlgorithmParameters();
        }

        /// <summary>
        /// Serialize final schedules to string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override string SerializeToString(object input)
        {
            // null passes through as null; an object that is not an HtxSchedule throws
            // InvalidCastException.
            return input == null ? null : ObjectXMLSerializer<HtxSchedule>.SaveToString((HtxSchedule)input);
        }

        /// <summary>
        /// Deserialize schedules from string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override object DeserializeFromString(string input)
        {
            return ObjectXMLSerializer<HtxSchedule>.LoadFromString(input);
        }

        /// <summary>
        /// Convert GlWorld to internal object
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override object InputToAlgorithm(object input)
        {
            // This is an exact type comparison, so a subclass of GlWorld is rejected. A null input
            // throws NullReferenceException from GetType.
            if (input.GetType() != typeof(GlWorld))
            {
                throw new NotSupportedException("The type is not supported.");
            }

            object returnObject = _converter.Convert(input, (DriverDutiesGenTAlgorithmParameters)Parameters, null, IsFirstRun);
            // This runs only after Convert returns, so if Convert throws, the next call still
            // passes true.
            IsFirstRun = false;

            return returnObject;
        }

        /// <summary>
        /// Convert schedules to GlWorld
        /// </summary>
        /// <param name="algorithmOutput"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public override object AlgorithmToOutput(object algorithmOutput, object destination)
        {
            // destination is handed to the converter unchanged, and whatever the converter returns
            // is the result.
            return _converter.ConvertBack(algorithmOutput, destination);
        }

        /// <summary>
        /// DriverDutiesGenTAlgorithmParameters to string
        /// </summary>
        /// <returns></returns>
        public override string ConfigurationToString()
        {
            return ObjectXMLSerializer<DriverDutiesGenTAlgorithmParameters>.SaveToString((DriverDutiesGenTAlgorithmParameters)this.Parameters);
        }

        /// <summary>
        /// String to DriverDutiesGenTAlgorithmParameters
        /// </summary>
        /// <param name="configuration"></param>
        public override void StringToConfiguration(string configuration)
        {
            // This replaces the Parameters reference instead of updating it, so a window still
            // holding the old object keeps its old values.
            Parameters = ObjectXMLSerializer<DriverDutiesGenTAlgorithmParameters>.LoadFromString(configuration);
        }

        public override void StartConfigurationUI(Window owner, Style windowStyle, ImageSource icon, object world)
        {
            // The window receives the live Parameters object, not a copy.
            DriverDutiesAlgGenTAdvancedConfigWindow configWindow = new DriverDutiesAlgGenTAdvancedConfigWindow((DriverDutiesGenTAlgorithmParameters)Parameters, (GlWorld)world)
            {
                Owner = owner,
                Style = windowStyle,
                Icon = icon,
                AlgorithmName = AlgorithmName
            };

            // The dialog result is ignored, so nothing here undoes changes the window made to
            // Parameters.
            configWindow.ShowDialog();
        }

        public void OnProgressChanged(string progress)
        {
            // When there are no subscribers the event is null, and reporting progress does
            // nothing.
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(progress));
            }
        }

    }
}
