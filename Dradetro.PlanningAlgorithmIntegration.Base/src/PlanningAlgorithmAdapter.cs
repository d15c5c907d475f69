/*
 * Base for add-ins that wrap a planning algorithm. It stores descriptive strings, resources and an
 * IAlgorithmParameters set, and leaves every conversion, configuration, serialization and UI step
 * abstract for subclasses. Data moves through the abstract pair InputToAlgorithm and
 * AlgorithmToOutput, while configuration and arbitrary objects are carried as strings through
 * their paired methods. Only Parameters and AlgorithmName are marked DataMember, so a data
 * contract serializer writes just those two.
 */
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using Dradetro.AddinFramework;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    [DataContract(Name = "PlanningAlgorithmAdapter", Namespace = "Dradetro.PlanningAlgorithmIntegration.Base")]
    public abstract class PlanningAlgorithmAdapter : Addin, IPlanningAlgorithmAdapter
    {
       #region Event Handlers
        public virtual event ProgressChangedEventHandler ProgressChanged;

         #endregion

        #region Private Fields

        private ResourceDictionary _resources;
        private IAlgorithmParameters _parameters;
        private string _applicationName;
        private string _algorithmName;
        private string _algorithmSmallImageResource;
        private string _algorithmLargeImageResource;
        private string _algorithmLabel;
        private string _algorithmGroupNameLabel;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes all three arguments unchanged to the Addin base; the properties below start as
        /// null.
        /// </summary>
        public PlanningAlgorithmAdapter(string name, string description, string addinNamespace)
            : base(name, description, addinNamespace)
        {
        }

        #endregion

        #region Public Members

        public ResourceDictionary Resources
        {
            get { return _resources; }
            set { _resources = value; }
        }

        /// <summary>
        /// Declared as an interface type, so a data contract serializer can handle the object only
        /// if its runtime type, such as DriverDutiesBasicAlgorithmParameters, is a known type.
        /// </summary>
        [DataMember]
        public IAlgorithmParameters Parameters
        {
          get { return _parameters; }
          set { _parameters = value; }
        }

       public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

       [DataMember]
       public string AlgorithmName
       {
           get { return _algorithmName; }
           set { _algorithmName = value; }
       }

       /// <summary>
       /// Holds a resource name as a string; nothing in this class turns it into an image.
       /// </summary>
       public string AlgorithmSmallImageSource
       {
           get { return _algorithmSmallImageResource; }
           set { _algorithmSmallImageResource = value; }
       }

       public string AlgorithmLargeImageSource
       {
           get { return _algorithmLargeImageResource; }
           set { _algorithmLargeImageResource = value; }
       }

       public string AlgorithmLabel
       {
           get { return _algorithmLabel; }
           set { _algorithmLabel = value; }
       }

       public string AlgorithmGroupNameLabel
       {
           get { return _algorithmGroupNameLabel; }
           set { _algorithmGroupNameLabel = value; }
       }

        #endregion
        #region IPlanningAlgorithmAdapter Members

        public abstract object InputToAlgorithm(object input);

        public abstract object AlgorithmToOutput(object algorithmOutput, object destination);

        public abstract void StartConfigurationUI(Window owner, Style windowStyle, ImageSource icon, object world);

        /// <summary>
        /// Paired by signature with StringToConfiguration, which takes the same string form back.
        /// </summary>
        public abstract string ConfigurationToString();

        public abstract void StringToConfiguration(string configuration);

        public abstract ImageSource GetImageSource(string resourceName);

        /// <summary>
        /// Implementations must assign output before every normal return, as C# requires for out
        /// parameters.
        /// </summary>
        public abstract bool ShowUIGeneration(Window owner,
                                              Style style,
                                              ImageSource icon,
                                              ResourceDictionary resources,
                                              IPlanningAlgorithm planningAlgorithm,
                                              object world,
                                              bool runAlgorithm,
                                              out object output);

        public abstract void ResetParemeters();

        /// <summary>
        /// Mirrors DeserializeFromString: one produces a string from an object, the other an object
        /// from a string.
        /// </summary>
        public abstract string SerializeToString(object input);

        public abstract object DeserializeFromString(string input);

        #endregion
    }
}
