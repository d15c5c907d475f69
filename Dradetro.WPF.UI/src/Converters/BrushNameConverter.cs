/*
 * Turns a SolidColorBrush into whatever ColorConverter produces for its Color, and turns a string
 * back into a brush through the same ColorConverter. Each call creates its own ColorConverter, so
 * no state is kept between conversions.
 */
using System;
using System.Text;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    [ValueConversion(typeof(System.Windows.Media.SolidColorBrush), typeof(string))]
    public class BrushNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is System.Windows.Media.SolidColorBrush)
            {
                System.Windows.Media.SolidColorBrush currentBrush = (System.Windows.Media.SolidColorBrush)value;

                ColorConverter converter = new ColorConverter();

                // The brush's Color is passed on with null parameter and culture, and
                // ColorConverter's result is returned as it is.
                return converter.Convert(currentBrush.Color, typeof(System.Windows.Media.Color), null, null);
            }

            // Null and every non-SolidColorBrush value, gradient brushes included, get this fixed
            // placeholder instead of an exception.
            return "RGB(,,)";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                ColorConverter converter = new ColorConverter();

                // A Color from ColorConverter.ConvertBack is wrapped in a SolidColorBrush; anything else is returned as produced.
                object color = converter.ConvertBack(value, typeof(System.Windows.Media.Color), null, null);
                if (color is System.Windows.Media.Color)
                {
                    return new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)color);
                }
                return color;
            }

            // Non-string input, null included, yields a new brush from the parameterless
            // constructor rather than an error.
            return new System.Windows.Media.SolidColorBrush();
        }
    }
}
