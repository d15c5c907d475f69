using System;
using System.Globalization;
using System.Windows.Data;

namespace Dradetro.FieldValues.Helpers
{
    /// <summary>
    /// Shows a multi-line string on one line (each line break becomes a space), as FVListView
    /// does for multi-line string columns.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class StringNewLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            return ((string)value).Replace("\r\n", " ").Replace("\n", " ");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // List cells are read-only; the text is returned as it stands.
            return value;
        }
    }
}
