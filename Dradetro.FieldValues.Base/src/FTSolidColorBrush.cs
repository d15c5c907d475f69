using System.Windows.Media;
using System;

namespace Dradetro.FieldValues.Base
{
    /// <summary>
    /// Field type for colors represented by SolidColorBrush class.
    /// </summary>
    [Serializable]
    public class FTSolidColorBrush : IFieldType
    {
        /// <summary>
        /// A brush is a reference object, so the one default instance is returned to every caller
        /// of Default.
        /// </summary>
        private SolidColorBrush _default;

        /// <summary>
        /// Constructor
        /// </summary>
        public FTSolidColorBrush()
        {
            // Black is set first and the other constructor then replaces it; passing null there
            // makes the default null.
            _default = new SolidColorBrush( Colors.Black );
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="defaultColor">default color value</param>
        public FTSolidColorBrush( SolidColorBrush defaultColor )
            : this()
        {
            _default = defaultColor;
        }

        #region "IFieldType"
        /// <summary>
        /// Returns the name this field type.
        /// </summary>
        public string Name
        {
            get 
            {
                return "solidColorBrush";
            }
        }


        /// <summary>
        /// Returns the .NET type used as a placeholder for the field type.
        /// </summary>
        public Type Type
        {
            get 
            { 
                // Only WPF brushes are described here, not System.Drawing colours.
                return typeof( System.Windows.Media.SolidColorBrush );
            }
        }


        /// <summary>
        /// Default value of the field type.
        /// </summary>
        public object Default
        {
            get 
            { 
                return _default;
            }
        }


        /// <summary>
        /// If the field is a reference.
        /// </summary>
        public bool IsReference  => false;

        /// <summary>
        /// If the field is an enumeration.
        /// </summary>
        public bool IsEnum  => false;

        /// <summary>
        /// Checks a value.
        /// </summary>
        public void Validate( object value )
        {
            // The cast is the only check: a value of another type throws InvalidCastException,
            // while null passes.
            SolidColorBrush brush = (SolidColorBrush)value;
        }
        #endregion
    }
}
