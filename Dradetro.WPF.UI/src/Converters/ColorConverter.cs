/*
 * Converts between colors and text of the fixed form "RGB(rrr,ggg,bbb)", with each channel padded
 * to three digits. Convert accepts a System.Drawing or WPF color and formats it through ArgColor,
 * so alpha is dropped. ConvertBack reads the digits back at fixed offsets through GetRBG and
 * returns a WPF color.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Dradetro.WPF.UI.Converters
{
    [ValueConversion(typeof(Color), typeof(string))]
    public class ColorConverter : IValueConverter
    {
        /// <summary>
        /// Reads one channel from fixed positions, so the text must follow the padded layout: in
        /// "RGB(005,128,255)" offsets 4, 8 and 12 give 5, 128 and 255. Text without "RGB" or "rgb"
        /// yields 0 for every channel. An arg other than "r", "g" or "b" throws.
        /// </summary>
        private int GetRBG(string color, string arg)
        {
            if (color.Contains("RGB") || color.Contains("rgb"))
            {
                switch (arg)
                {
                    case "r": return int.Parse(color.Substring(4, 3));
                    case "g": return int.Parse(color.Substring(8, 3));
                    case "b": return int.Parse(color.Substring(12, 3));
                }
                throw new Exception();
            }
            return 0;
        }
        /// <summary>
        /// Left-pads a channel's decimal text with zeros to three characters, so "5" becomes "005"
        /// and GetRBG's fixed offsets line up. Any other length gives "000".
        /// </summary>
        private string ArgColor(string color)
        {
            if (color.Length == 1)
                return "00" + color;
            if (color.Length == 2)
                return "0" + color;
            if (color.Length == 3)
                return color;
            return "000";
        }
        private string ConvertColorToRBG(Color color)
        {
            return "RGB(" + ArgColor(color.R.ToString()) + "," + ArgColor(color.G.ToString()) + "," + ArgColor(color.B.ToString()) + ")";
        }
        /// <summary>
        /// The three-channel FromArgb sets alpha to 255, so the returned color is opaque. It also
        /// throws when a parsed channel lies outside 0 to 255.
        /// </summary>
        private Color ConvertRBGToColor(string colorRGB)
        {
            System.Drawing.Color color = System.Drawing.Color.FromArgb(GetRBG(colorRGB, "r"), GetRBG(colorRGB, "g"), GetRBG(colorRGB, "b"));
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Media.Color _color = System.Windows.Media.Colors.Black;
            if (value.GetType() == typeof(System.Drawing.Color))
            {
                System.Drawing.Color c = (System.Drawing.Color)value;
                _color = System.Windows.Media.Color.FromArgb(c.A, ((System.Drawing.Color)value).R, ((System.Drawing.Color)value).G, ((System.Drawing.Color)value).B);
            }
            else if (value.GetType() != typeof(Color))
                throw new Exception("Type is not valid.");

            // A WPF Color input leaves _color at Black after the checks above, and this step
            // copies the input in.
            if (_color == Colors.Black && value.GetType() != typeof(System.Drawing.Color))
                _color = (Color)value;
            return ConvertColorToRBG(_color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.GetType() != typeof(string))
                throw new Exception("Type is not valid.");
            string str = (string)value;
            return ConvertRBGToColor(str);
        }
    }
}
