/*
 * Converts a value to display text for WPF bindings, translating it through a shared
 * ResourceDictionary when one is set.
 */
namespace LanvoLor.GUI.Forms
{
    #region using

    using System;
    using System.Windows;
    using System.Windows.Data;
    using LanvoLor.Domain.Config;

    #endregion using

    public class ParameterResourceConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Static, so one dictionary serves every converter instance; while it is null, a Parameter
        /// shows its Name and other values pass through.
        /// </summary>
        public static ResourceDictionary Resources { get; set; }

        #endregion Properties

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return String.Empty;
            }

            if (Resources != null)
            {
                if (value is Parameter)
                {
                    Parameter param = (Parameter)value;

                    // A Parameter is translated only if it is a base parameter whose Name is a
                    // key; otherwise it falls through to its Name.
                    if (param.IsBaseParameter && Resources.Contains(param.Name))
                    {
                        return Resources[param.Name];
                    }
                }
                else if (value is string && Resources.Contains(value))
                {
                    return Resources[value];
                }
            }

            if (value is Parameter)
            {
                return ((Parameter)value).Name;
            }

            return value;
        }

        /// <summary>
        /// Returns the value unchanged, so edits are not mapped back to a Parameter or a resource
        /// key.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion IValueConverter Members
    }
}
