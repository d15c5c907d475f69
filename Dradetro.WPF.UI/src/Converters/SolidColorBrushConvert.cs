/*
 * Builds a SolidColorBrush from a System.Drawing color, a WPF color or an existing brush. A
 * "ForeColor" parameter returns white or black to contrast with the color, as judged by
 * GetBrightness. "BackColor", no parameter or any other string returns a brush of the color
 * itself. ConvertBack hands back the brush's color.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Converters
{
    [ValueConversion(typeof(Color), typeof(SolidColorBrush))]
    public class SolidColorBrushConvert : IValueConverter
    {
        /// <summary>
        /// Returns System.Drawing's HSL lightness, which is (max+min)/2 of the channels scaled to
        /// 0..1 and ignores alpha. Navy (0,0,128) gives about 0.25.
        /// </summary>
        private double GetBrightness(Color color)
        {
            System.Drawing.Color c = new System.Drawing.Color();
            c = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            return c.GetBrightness();
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gives a default brush rather than an exception.
            if (value == null)
                return new SolidColorBrush();
            System.Windows.Media.Color _color = System.Windows.Media.Colors.Black;
            if (value.GetType() == typeof(System.Drawing.Color))
            {
                System.Drawing.Color c = (System.Drawing.Color)value;
                _color = System.Windows.Media.Color.FromArgb(((System.Drawing.Color)value).A, ((System.Drawing.Color)value).R, ((System.Drawing.Color)value).G, ((System.Drawing.Color)value).B);
            }
            else if (value.GetType() == typeof(SolidColorBrush))
                _color = ((SolidColorBrush)value).Color;
            else if (value.GetType() != typeof(Color))
                throw new Exception("Type is not valid.");

            // A WPF Color input leaves _color at Black after the checks above, and this step
            // copies the input color in.
            if (_color == Colors.Black && value.GetType() != typeof(System.Drawing.Color))
                _color = value is SolidColorBrush ? ((SolidColorBrush)value).Color : (Color)value;
            if (parameter == null)
                return new SolidColorBrush(_color);
            switch ((string)parameter)
            {
                case "BackColor": return new SolidColorBrush(_color);
                case "ForeColor":
                    // Colors below 0.5 get white text. Navy at 0.25 yields a white brush, while
                    // yellow (255,255,0) sits at exactly 0.5 and yields black.
                    if (GetBrightness(_color) < 0.5)
                        return new SolidColorBrush(Colors.White);
                    return new SolidColorBrush(Colors.Black);
            }
            return new SolidColorBrush(_color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Colors.Black;
            if (value.GetType() != typeof(SolidColorBrush))
                throw new Exception("Type is not valid.");
            return ((SolidColorBrush)value).Color;
        }
    }
}
