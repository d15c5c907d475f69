using System;
using System.Windows.Data;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    /// <summary>
    /// Shows the zero-based index of a vector parameter value counted from one (index 0 is shown
    /// as 1); a value without index (a single value) shows nothing.
    /// </summary>
    public class NormalizeIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return string.Empty;
            return (System.Convert.ToInt32(value) + 1).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int index;
            if (value == null || !int.TryParse(value.ToString(), out index)) return null;
            return index - 1;
        }
    }
}
