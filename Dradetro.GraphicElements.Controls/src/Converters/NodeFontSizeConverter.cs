/*
 * Turns a GridLength into a font size in three bands: values below 15 give 9, below 20 give 10,
 * and anything else gives 11; input that is not a GridLength gives null. ConvertBack wraps a
 * double in a pixel GridLength and returns the default GridLength for anything else.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dradetro.GraphicElements.Controls.Converters
{
    [ValueConversion(typeof(GridLength), typeof(double))]
    public class NodeFontSizeConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GridLength)
            {
                GridLength val = ((GridLength)value);

                // Only the numeric Value is checked, not the unit type; for example, 17 fails this
                // test and passes the next, giving 10.
                if (val.Value < 15)
                {
                    return 9d;
                }
                else if (val.Value < 20)
                {
                    return 10d;
                }
                else
                {
                    return 11d;
                }
                
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (!(value is double)) ? default(GridLength) : new GridLength((double)value);
        }

        #endregion
    }
}
