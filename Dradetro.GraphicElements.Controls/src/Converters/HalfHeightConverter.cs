using System;
using System.Windows;
using System.Windows.Data;

namespace Dradetro.GraphicElements.Controls.Converters
{
    /// <summary>
    /// Converts a double value which represents a height into a double - the half of the height without "padding".
    /// </summary>
    [ValueConversion(typeof(GridLength), typeof(Thickness))]
    public class HalfHeightConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any input that is not a GridLength, including null, gives a zero top margin.
            double halfHeight = 0;

            // A height of 50 gives 50 / 2 - 7 = 18. Heights under 14 give a negative top margin.
            if (value is GridLength)
                halfHeight = ((GridLength)value).Value / 2 - 7;

            return new Thickness(0, halfHeight, 0, 0);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Builds a pixel GridLength from the Left side of the thickness, while Convert writes
            // only the Top side.
            return new GridLength(((Thickness)value).Left);
        }
        #endregion
    }
}
