using System;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Shows an int (or int?) as text; an empty text converts back to null.
    /// </summary>
    [ValueConversion(typeof(int?), typeof(string))]
    public class IntNullableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || ((string)value).Trim() == string.Empty)
                return null;
            return int.Parse((string)value);
        }
    }
}
