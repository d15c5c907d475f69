using System;
using System.Linq;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Converter that formats and parses integers to time (and reverse)
    /// </summary>
    [ValueConversion(typeof(int?), typeof(string))]
    public class IntTimeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a number in seconds to a time string
        /// </summary>
        /// <param name="intTime">The number in seconds to convert</param>
        /// <param name="parameter">The parameter format of the time string (ss, mm:ss, hh:mm:ss or hh:mm)</param>
        /// <returns>The converted time string</returns>
        public virtual string ConvertIntToTime(int? intTime, string parameter)
        {
            // An empty parameter falls back to hours, minutes and seconds; the IValueConverter
            // entry points turn a null parameter into an empty one, so a binding without a
            // parameter lands here too.
            if (parameter == String.Empty)
                parameter = "hh:mm:ss";

            int hour, min, sec;

            switch (parameter)
            {
                case "ss":
                    // A null input gives an empty string here, not a placeholder, because no
                    // underscore mask is defined for this format.
                    return intTime.ToString();
                case "mm:ss":
                    if (!intTime.HasValue)
                        return "__:__";
                    // Minutes are not capped at 59, so 3725 seconds gives "62:05".
                    min = (intTime / 60).Value;
                    sec = (intTime % 60).Value;
                    return min.ToString("d2") + ":" + sec.ToString("d2");
                case "hh:mm:ss":
                    if (!intTime.HasValue)
                        return "__:__:__";
                    sec = (intTime % 60).Value;
                    hour = (intTime / 3600).Value;
                    // Minutes are taken as what is left after whole hours, so 3725 seconds gives
                    // 01:02:05.
                    min = (intTime / 60).Value - hour * 60;
                    return hour.ToString("d2") + ":" + min.ToString("d2") + ":" + sec.ToString("d2");
                case "hh:mm":
                    if (!intTime.HasValue)
                        return "__:__";
                    hour = (intTime / 3600).Value;
                    min = (intTime / 60).Value - hour * 60;
                    // This rounds to the nearest minute, half a minute rounding up, so 3690
                    // seconds (01:01:30) shows as "01:02".
                    if ((intTime % 60) >= 30)
                        min = min + 1;
                    // Rounding can push the minutes to 60; they are carried into the hour so 7170
                    // seconds shows as "02:00", not "01:60".
                    if (min == 60)
                    {
                        min = 0;
                        hour = hour + 1;
                    }
                    return hour.ToString("d2") + ":" + min.ToString("d2");
                default:
                    // Any format other than the four listed throws, including a parameter with
                    // different case or spacing.
                    throw new Exception("Parameter is not valid.");
            }
        }

        /// <summary>
        /// Converts a time string to a number in seconds
        /// </summary>
        /// <param name="value">The time string to convert</param>
        /// <param name="parameter">The parameter format of the time string (ss, mm:ss, hh:mm:ss or hh:mm)</param>
        /// <returns>The converted number of seconds</returns>
        public int? ConvertTimeToInt(string value, string parameter)
        {
            if (parameter == String.Empty)
                parameter = "hh:mm:ss";

            int? result;
            int hour, min, sec;

            // The mm:ss and hh:mm placeholder and the empty string both mean no value. The
            // hh:mm:ss placeholder "__:__:__" is not caught here and goes on to the parsing below.
            if (value == "__:__" || value.Equals(String.Empty))
                return null;

            switch (parameter)
            {
                case "ss":
                    if (value.Contains(':'))
                        throw new Exception("Cannot convert the value.");
                    return int.Parse(value);
                case "mm:ss":
                    // Exactly one colon is required; a missing or second colon throws, but a
                    // number that fails to parse only yields null.
                    if (!value.Contains(':') || value.IndexOf(':') != value.LastIndexOf(':'))
                        throw new Exception("Cannot convert the value.");
                    try
                    {
                        min = int.Parse(value.Substring(0, value.IndexOf(':')));
                        sec = int.Parse(value.Substring(value.IndexOf(':') + 1));
                        // Seconds are not limited to 59, so "01:75" gives 135.
                        result = min * 60 + sec;
                    }
                    catch(Exception)
                    {
                        result = null;
                    }
                    return result;
                case "hh:mm:ss":
                    // The two colons must be exactly three characters apart, which forces a
                    // two-character minute field, as in "1:05:09". Any other spacing throws.
                    if (!value.Contains(':') || value.IndexOf(':') + 3 != value.LastIndexOf(':'))
                        throw new Exception("Cannot convert the value.");
                    try
                    {
                        hour = int.Parse(value.Substring(0, value.IndexOf(':')));
                        // The minutes are read as the two characters right after the first colon,
                        // which the colon-spacing check above makes sure are there.
                        min = int.Parse(value.Substring(value.IndexOf(':') + 1, 2));
                        sec = int.Parse(value.Substring(value.LastIndexOf(':') + 1));
                        result = hour * 3600 + min * 60 + sec;
                    }
                    catch (Exception)
                    {
                        result = null;
                    }
                    return result;
                case "hh:mm":
                    if (!value.Contains(':') || value.IndexOf(':') != value.LastIndexOf(':'))
                        throw new Exception("Cannot convert the value.");
                    try
                    {
                        // A partly typed masked value such as "1_:3_" counts as no value rather
                        // than a parse failure.
                        if (value.Contains("_"))
                        {
                            result = null;
                        }
                        else
                        {
                            hour = int.Parse(value.Substring(0, value.IndexOf(':')));
                            min = int.Parse(value.Substring(value.IndexOf(':') + 1));
                            // Seconds are never stored in this format, so the rounding done when
                            // formatting is lost on the way back: 3690 seconds becomes "01:02" and
                            // then 3720.
                            result = hour * 3600 + min * 60;
                        }
                    }
                    catch (Exception)
                    {
                        result = null;
                    }
                    return result;
                default:
                    throw new Exception("Parameter is not valid.");
            }
        }

        #region IValueConverter Members

        /// <summary>
        /// A null parameter becomes the empty string, which the conversion methods treat as
        /// hh:mm:ss; a non-string parameter makes the cast throw.
        /// </summary>
        private string ConvertParameter(object parameter)
        {
            string converterParameter = String.Empty;

            if(parameter != null)
                converterParameter = (string)parameter;

            return converterParameter;
        }

        /// <summary>
        /// Converts a number in seconds to a time string
        /// </summary>
        /// <param name="value">The number in seconds to convert</param>
        /// <param name="targetType">The target type (must be a string)</param>
        /// <param name="parameter">The parameter format of the time string (ss, mm:ss, hh:mm:ss or hh:mm)</param>
        /// <param name="culture">Information about the culture</param>
        /// <returns>The converted time string</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only boxed int, decimal and double are accepted. A null value passes through and is
            // formatted as the empty or placeholder text.
            if (value != null)
                if (value.GetType() != typeof(int) && value.GetType() != typeof(decimal) && value.GetType() != typeof(double))
                    throw new Exception("Type is not valid.");

            if (value != null)
                if (value is decimal)
                    return this.ConvertIntToTime((int?)((decimal)value), this.ConvertParameter(parameter));
                else if (value is double)
                    return this.ConvertIntToTime((int?)((double)value), this.ConvertParameter(parameter));

            return this.ConvertIntToTime((int?)value, this.ConvertParameter(parameter));
        }

        /// <summary>
        /// Converts a time string to a number in seconds
        /// </summary>
        /// <param name="value">The time string to convert</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter format of the time string (ss, mm:ss, hh:mm:ss or hh:mm)</param>
        /// <param name="culture">Information about the culture</param>
        /// <returns>The converted number of seconds</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value makes GetType throw here, so callers must always pass a string.
            if (value.GetType() != typeof(string))
                throw new Exception("Type is not valid.");

            // This catches the mask placeholder early so the target-type checks below apply to it.
            if ((string)value == "__:__")
                value = String.Empty;

            // Nullable decimal and double targets get null for an empty field.
            if ((string)value == String.Empty && (targetType == typeof(decimal?) || targetType == typeof(double?)))
                return null;

            // Non-nullable decimal and double targets get 0, boxed as the target type. Other
            // values fall through; decimal and double targets receive the seconds in their own
            // type, other targets an int? from ConvertTimeToInt.
            if ((string)value == String.Empty && (targetType == typeof(decimal) || targetType == typeof(double)))
                return System.Convert.ChangeType(0, targetType);

            int? seconds = this.ConvertTimeToInt((string)value, this.ConvertParameter(parameter));
            if (seconds.HasValue && targetType != null)
            {
                Type underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;
                if (underlyingType == typeof(decimal) || underlyingType == typeof(double))
                    return System.Convert.ChangeType(seconds.Value, underlyingType);
            }

            return seconds;
        }

        #endregion IValueConverter Members
    }
}
