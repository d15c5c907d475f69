using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Passes a brush on as a SolidColorBrush (as a colour button's background); a brush that is
    /// not solid gives null.
    /// </summary>
    [ValueConversion(typeof(Brush), typeof(SolidColorBrush))]
    public class BrushToSolidConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value as SolidColorBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value as SolidColorBrush;
        }
    }
}
