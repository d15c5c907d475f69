/*
 * Formats a DateTime as text for a binding and parses text back. When a parameter is given, it
 * must be a DateTimeTypeConverter value, and that value picks the format.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.GetType() != typeof(DateTime))
                throw new Exception("Type is not valid.");
            DateTime dt = (DateTime)value;

            // With no parameter, the full date and time is formatted with the current thread's UI
            // culture. The named formats below use the current culture instead. Date and
            // ofDatePickerString give the same text as ShortDate.
            if (parameter == null)
                return dt.ToString(Thread.CurrentThread.CurrentUICulture);
            switch ((DateTimeTypeConverter)parameter)
            {
                case DateTimeTypeConverter.LongDate: return dt.ToLongDateString();
                case DateTimeTypeConverter.LongTime: return dt.ToLongTimeString();
                case DateTimeTypeConverter.ShortDate: return dt.ToShortDateString();
                case DateTimeTypeConverter.ShortTime: return dt.ToShortTimeString();
                case DateTimeTypeConverter.Date: return dt.ToShortDateString();
                case DateTimeTypeConverter.ofDatePickerString: return dt.ToShortDateString();
                default: return dt.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value passes through as null instead of failing the type check.
            if (value == null)
                return null;

            if (value.GetType() != typeof(string))
                throw new Exception("Type is not valid.");

            // TryParse reads the text with the current culture, not the culture argument.
            DateTime dt;
            // Unparsable text yields DependencyProperty.UnsetValue, so the binding reports a
            // conversion error.
            if (!DateTime.TryParse(((string)value), out dt))
                return DependencyProperty.UnsetValue;
            return dt;
        }
    }
}
