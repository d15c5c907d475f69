/*
 * Formats a boxed double as text with exactly MaxDoublePlaces digits after a dot. Extra digits are
 * padded with zeros or cut off without rounding, and ConvertBack hands the value back unchanged,
 * so the binding only works one way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dradetro.FieldValues.Gui
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleConverter : IValueConverter
    {
        /// <summary>
        /// Number of digits kept after the decimal mark; zero or a negative value leaves the
        /// number's default text as it is, apart from the comma-to-dot swap.
        /// </summary>
        private int _maxDoublePlaces;
        public int MaxDoublePlaces { get { return _maxDoublePlaces; } set { _maxDoublePlaces = value; } }

        public DoubleConverter(int maxDoublePlaces)
        {
            _maxDoublePlaces = maxDoublePlaces;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed double passes; any other runtime type, including a boxed int, raises an
            // exception.
            if (value.GetType() != typeof(double))
            {
                throw new Exception("The value type is not valid.");
            }

            // ToString uses the current culture, so a comma decimal mark is turned into a dot
            // before the dot is searched for.
            string stringValue = ((double)value).ToString().Replace(",", ".");
            int decimalMark = stringValue.IndexOf(".");

            if (decimalMark != -1 && _maxDoublePlaces > 0)
            {
                // Digits after the mark. With MaxDoublePlaces 2, 2.5 gives 1 and is padded to
                // "2.50", while 3.14159 gives 5 and is cut by Substring(0, 1 + 2 + 1) to "3.14".
                int lastDecimals = stringValue.Length - decimalMark - 1;

                if (lastDecimals <= _maxDoublePlaces)
                {
                    for (int i = lastDecimals; i < _maxDoublePlaces; i++)
                    {
                        stringValue = stringValue + "0";
                    }
                }
                else
                {
                    stringValue = stringValue.Substring(0, decimalMark + _maxDoublePlaces + 1);
                }
            } 
            else if (decimalMark == -1 && _maxDoublePlaces > 0)
            {
                // A whole number such as 7 has no mark, so a dot is added and padded, giving
                // "7.00" for two places.
                stringValue += ".";
                for (int i = 0; i < _maxDoublePlaces; i++)
                {
                    stringValue += "0";
                }
            }

            return stringValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
