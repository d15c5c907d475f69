using System;
using System.Windows.Data;

namespace Dradetro.WPF.UI.Converters
{
    /// <summary>
    /// Converter that formats and parses integers to time (and reverse) (that is customized for list views)
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class FVListViewIntTimeConverter : IntTimeConverter
    {
        /// <summary>
        /// Converts a number in seconds to a time string
        /// </summary>
        /// <param name="intTime">The number in seconds to convert</param>
        /// <param name="parameter">The parameter format of the time string (ss, mm:ss, hh:mm:ss or hh:mm)</param>
        /// <returns>The converted time string</returns>
        public override string ConvertIntToTime(int? intTime, string parameter)
        {
            // The base class always formats through this virtual method, so this override also
            // applies when the converter is used through IValueConverter.
            string result = base.ConvertIntToTime(intTime, parameter);

            // Only the two-part placeholder is blanked; an unset hh:mm:ss value still shows
            // "__:__:__".
            if (result == "__:__")
                result = String.Empty;

            return result;
        }
    }
}
