using System;
using System.Windows;
using System.Windows.Data;
using Dradetro.GraphicElements.Controls.Duties;

namespace Dradetro.GraphicElements.Controls.Converters
{
    /// <summary>
    /// Converts a GridLength to a double value - the value of the GridLength, but at least the minimum size of a work block control.
    /// </summary>
    [ValueConversion(typeof(GridLength), typeof(double))]
    public class GridLengthToDoubleConverter : IValueConverter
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
            // The cast throws if the value is not a GridLength, including null.
            var target = (GridLength)value;

            // Only the number is compared; the unit type (pixel, star, auto) is ignored. The value
            // is clamped from below: with a minimum of 20, a length of 12 gives 20 and a length of
            // 35 gives 35.
            if (target.Value < DutyControlVisualLayer.WorkBlockControlMinSize)
                return DutyControlVisualLayer.WorkBlockControlMinSize;
            return ((GridLength)value).Value;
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
            // Always builds a pixel GridLength, and the minimum is not applied again. The cast
            // throws unless the value is a boxed double.
            return new GridLength((double)value);
        }
        #endregion
    }
}
