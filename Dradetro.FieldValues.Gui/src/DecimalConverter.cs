/*
 * Formats a decimal as text with a fixed number of decimal places and always uses '.' as the
 * separator. Convert pads with zeros or cuts off extra digits without rounding, up to
 * MaxDecimalPlaces. ConvertBack passes the text back unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dradetro.FieldValues.Gui
{
    [ValueConversion(typeof(decimal), typeof(string))]
    public class DecimalConverter : IValueConverter
    {
        /// <summary>
        /// With zero or a negative count, the digits are left as they are and only ',' is swapped
        /// for '.'.
        /// </summary>
        private int _maxDecimalPlaces;

        public int MaxDecimalPlaces
        {
            get { return _maxDecimalPlaces; }
            set { _maxDecimalPlaces = value; }
        }

        public DecimalConverter(int maxDecimalPlaces)
        {
            _maxDecimalPlaces = maxDecimalPlaces;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a decimal throws, including a boxed int.
            if (value.GetType() != typeof(decimal))
            {
                throw new Exception("The value type is not valid.");
            }
            
            // ToString formats with the current culture, not the culture argument. Replacing ','
            // with '.' makes the output the same under cultures that use a comma as the decimal
            // separator.
            string valueReturn = value.ToString().Replace(",", ".");

            //Verifica quantas casas decimais é que tem
            int indexOfPoint = valueReturn.IndexOf(".");
            if (indexOfPoint != -1 && _maxDecimalPlaces > 0)
            {
                int numberOfCharsAfterPoint = valueReturn.Length - indexOfPoint - 1;

                // For example, "1.5" with 3 places becomes "1.500", and "1.23456" with 2 places
                // becomes "1.23" because the extra digits are cut off.
                if (numberOfCharsAfterPoint <= _maxDecimalPlaces)
                {
                    for (int i = numberOfCharsAfterPoint; i < _maxDecimalPlaces; i++)
                    {
                        valueReturn += "0";
                    }
                }
                else
                {
                    valueReturn = valueReturn.Substring(0, indexOfPoint + 1 + _maxDecimalPlaces);
                }
            }
            else if (indexOfPoint == -1 && _maxDecimalPlaces > 0)
            {
                // A whole number gets a point and zeros, so "7" with 2 places becomes "7.00".
                valueReturn += ".";
                for (int i = 0; i < _maxDecimalPlaces; i++)
                {
                    valueReturn += "0";
                }
            }

            return valueReturn;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the edited text itself, not a decimal.
            return value;
        }
    }
}
