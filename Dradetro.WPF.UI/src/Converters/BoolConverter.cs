using System;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Converter that formats boolean values
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class BoolConverter : IValueConverter
    {
        /// <summary>
        /// The displayed texts are plain fields, so changing them after binding does not refresh
        /// values that are already shown.
        /// </summary>
        private string _trueValue, _falseValue;

        /// <summary>
        /// Value if variable is true
        /// </summary>
        public string TrueValue { get { return this._trueValue; } set { this._trueValue = value; } }

        /// <summary>
        /// Value if variable is false
        /// </summary>
        public string FalseValue { get { return this._falseValue; } set { this._falseValue = value; } }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BoolConverter class
        /// </summary>
        public BoolConverter()
        {
            // By default true shows as "X" and false as an empty string, which suits check-mark
            // style columns.
            this._trueValue = "X";
            this._falseValue = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the BoolConverter class
        /// </summary>
        /// <param name="trueValue">Value if variable is true</param>
        public BoolConverter(string trueValue)
        {
            this._trueValue = trueValue;
            // With only a true text given, false shows as an empty string.
            this._falseValue = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the BoolConverter class
        /// </summary>
        /// <param name="trueValue">Value if variable is true</param>
        /// <param name="falseValue">Value if variable is false</param>
        public BoolConverter(string trueValue, string falseValue)
        {
            this._trueValue = trueValue;
            this._falseValue = falseValue;
        }

        #endregion Constructors

        #region IValueConverter Members

        /// <summary>
        /// Converts a boolean value to a string
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The target type (must be a string)</param>
        /// <param name="parameter">Custom parameters (not used)</param>
        /// <param name="culture">Information about the culture (not used)</param>
        /// <returns>The converted value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a non-null boxed bool; null makes GetType throw, and any other
            // type throws "Type is not valid.".
            if (value.GetType() != typeof(System.Boolean))
                throw new Exception("Type is not valid.");

            // Return the "false value" if value is false, vice versa
            if (!(bool)value)
                return this._falseValue;

            return this._trueValue;
        }

        /// <summary>
        /// Returns the value unchanged
        /// </summary>
        /// <param name="value">The value to return</param>
        /// <param name="targetType">The target type (not used)</param>
        /// <param name="parameter">Custom parameters (not used)</param>
        /// <param name="culture">Information about the culture (not used)</param>
        /// <returns>The unchanged value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The display text is returned as it stands and is never mapped back to a bool, so a
            // two-way binding would write a string to the source.
            return value;
        }

        #endregion IValueConverter Members
    }

    /// <summary>
    /// Describes the type of the displayed date/time string
    /// </summary>
    public enum DateTimeTypeConverter
    {
        /// <summary>
        /// Long date (18-12-2011)
        /// </summary>
        LongDate = 0,

        /// <summary>
        /// Long time (1:11:46 PM)
        /// </summary>
        LongTime = 1,

        /// <summary>
        /// Short date (18-12)
        /// </summary>
        ShortDate = 2,

        /// <summary>
        /// Short time (1:11 PM)
        /// </summary>
        ShortTime = 3,

        /// <summary>
        /// The date alone, without the time (18-12-2011)
        /// </summary>
        Date = 4,

        /// <summary>
        /// The date as a date picker shows it in its short format (18-12-2011)
        /// </summary>
        ofDatePickerString = 5
    }
}
