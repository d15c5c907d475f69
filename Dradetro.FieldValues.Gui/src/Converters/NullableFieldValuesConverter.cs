/*
 * Passes values to the view unchanged and, on the way back to the source, maps null, the empty
 * string and an EmptyItem whose Name is empty to null, so a cleared editor stores null instead of
 * an empty placeholder.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui.Converters
{
    /// <summary>
    /// Convert empty IFieldValue to Null
    /// </summary>
    [ValueConversion(typeof(IFieldValues), typeof(string))]
    public class NullableFieldValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if (value.GetType() == typeof(System.String) && (string)value == String.Empty)
            {
                return null;
            }
            // An EmptyItem with a non-empty Name is returned as it is, like any other value.
            if (value is EmptyItem)
            {
                EmptyItem e = (EmptyItem)value;
                if (e.Name == string.Empty)
                {
                    return null;
                }
            }
            return value;
        }
    }
}
