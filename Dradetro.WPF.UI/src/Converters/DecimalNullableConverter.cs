using System;
using System.Globalization;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Shows a decimal (or decimal?) as text with '.' as decimal mark, as DecimalValidationRule
    /// reads it; an empty text converts back to null.
    /// </summary>
    [ValueConversion(typeof(decimal?), typeof(string))]
    public class DecimalNullableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            return ((decimal)value).ToString(CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || ((string)value).Trim() == string.Empty)
                return null;
            return decimal.Parse((string)value, CultureInfo.InvariantCulture);
        }
    }
}
