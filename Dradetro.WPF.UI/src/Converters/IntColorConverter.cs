/*
 * Maps a SolidColorBrush to a packed 32-bit ARGB integer and back, using System.Drawing.Color for
 * the packing. Any other input type throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Converters
{
    [ValueConversion(typeof(SolidColorBrush), typeof(int))]
    public class IntColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.GetType() == typeof(SolidColorBrush))
            {
                SolidColorBrush brush = (SolidColorBrush)value;
                // Opaque red (A 255, R 255, G 0, B 0) packs to 0xFFFF0000, which as an int is
                // -65536.
                return System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B).ToArgb();
            }
            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only R, G and B are read from the integer, and alpha keeps Black's 255. So -65536
            // comes back as opaque red, and a translucent source comes back opaque.
            Color cl = Colors.Black;
            int white = 0;

            if (value.GetType() == typeof(Int32) || value.GetType() == typeof(int))
            {
                white = (int)value;
                cl.R = System.Drawing.Color.FromArgb(white).R;
                cl.G = System.Drawing.Color.FromArgb(white).G;
                cl.B = System.Drawing.Color.FromArgb(white).B;
                return new SolidColorBrush(cl);
            }
            throw new NotSupportedException();
        }
    }
}
