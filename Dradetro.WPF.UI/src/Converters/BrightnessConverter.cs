using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Converts a background brush to a text brush that contrasts with it: white on dark colours
    /// (HSL lightness under 0.5), black otherwise. Missing from the shipped sources; written from
    /// its callers in Dradetro.GraphicElements.Controls (duty rectangles and work block labels).
    /// </summary>
    [ValueConversion(typeof(Brush), typeof(SolidColorBrush))]
    public class BrightnessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush solidColorBrush = value as SolidColorBrush;
            if (solidColorBrush != null)
            {
                Color c = solidColorBrush.Color;
                double max = Math.Max(c.R, Math.Max(c.G, c.B)) / 255d;
                double min = Math.Min(c.R, Math.Min(c.G, c.B)) / 255d;
                double brightness = (max + min) / 2;
                return brightness < 0.5 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Colors.Black);
            }
            return new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// One-way converter; converting back always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
