/*
 * WPF value converter that sets display titles on parameters, for a single Parameter or a sequence
 * of them. A base parameter whose Name is a key in the static Resources dictionary gets that
 * resource's text as its Title; any other keeps its Title. Convert changes the objects in place
 * and returns the same value, and ConvertBack passes values through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Linq;
using System.Windows;
using LanvoLor.Domain.Config;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    public class ParameterNameTitleResourceConverter : IValueConverter
    {
        /// <summary>
        /// Must be assigned before Convert meets a base parameter, since Contains is called on it
        /// directly.
        /// </summary>
        public static ResourceDictionary Resources { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IEnumerable<Parameter>)
            {
                IEnumerable<Parameter> parameters = (IEnumerable<Parameter>)value;

                foreach (Parameter parameterInfo in parameters)
                {
                    parameterInfo.Title = GetParameterInfoTitle(parameterInfo);
                }
            }
            else if (value is Parameter)
            {
                Parameter parameterInfo = (Parameter)value;
                parameterInfo.Title = GetParameterInfoTitle(parameterInfo);
            }

            // Values of any other type pass through untouched.
            return value;
        }

        private string GetParameterInfoTitle(Parameter parameterInfo)
        {
            if (parameterInfo.IsBaseParameter && Resources.Contains(parameterInfo.Name))
            {
                return Resources[parameterInfo.Name].ToString();
            }

            return parameterInfo.Title;
        }

       public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
