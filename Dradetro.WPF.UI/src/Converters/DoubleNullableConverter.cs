using System;
using System.Globalization;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Shows a double (or double?) as text with '.' as decimal mark, as DoubleValidationRule
    /// reads it; an empty text converts back to null.
    /// </summary>
    [ValueConversion(typeof(double?), typeof(string))]
    public class DoubleNullableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            return ((double)value).ToString(CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || ((string)value).Trim() == string.Empty)
                return null;
            return double.Parse((string)value, CultureInfo.InvariantCulture);
        }
    }
}
