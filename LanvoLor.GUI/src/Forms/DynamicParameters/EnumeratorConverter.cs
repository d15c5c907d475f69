/*
 * Converts between a parameter's stored integer values and the names of its enumerators, for WPF
 * bindings. Convert turns null into an empty string and otherwise returns the Name of the first
 * enumerator whose Value matches, while ConvertBack maps a Name to its Value. With no Parameter
 * set, or no match, Convert returns the value unchanged, and ConvertBack does the same except that
 * an empty string becomes null.
 */
using System;
using System.Windows.Data;
using LanvoLor.Domain.Config;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    public class EnumeratorConverter : IValueConverter
    {
        /// <summary>
        /// Set from outside before binding; while it is null both directions leave values
        /// unconverted.
        /// </summary>
        public Parameter Parameter { get; set; }
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return string.Empty;

            if (Parameter != null)
            {
                foreach (ParameterEnumerator pe in Parameter.Enumerators)
                {
                    // The incoming value is parsed as an int on every comparison; a non-numeric
                    // value matches no enumerator and is shown as it is.
                    int parsed;
                    if (int.TryParse(value.ToString(), out parsed) && pe.Value == parsed)
                        return pe.Name;
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Parameter != null)
            {
                foreach (ParameterEnumerator pe in Parameter.Enumerators)
                {
                    if (pe.Name == value.ToString())
                    {
                        return pe.Value;
                    }
                }
            }

            // Turning an empty string into null lets a cleared field store no value instead of an
            // empty string.
            return value.ToString() == string.Empty ? null : value;
        }

        #endregion
    }
}
