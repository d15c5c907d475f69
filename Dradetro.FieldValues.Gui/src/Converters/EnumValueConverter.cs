/*
 * Converts between an enum item's integer value and its display label, which is looked up in a
 * resource dictionary by the item's label key.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dradetro.FieldValues.Gui.Converters
{
    public class EnumValueConverter : IValueConverter
    {
        private readonly IEnum _enu;
        private readonly ResourceDictionary _dictionary;

        public EnumValueConverter(IEnum enu, ResourceDictionary dictionary)
        {
            _enu = enu;
            _dictionary = dictionary;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-int input, including null, yields null.
            if (value is int)
            {
                var enuItem = _enu.GetItem((int) value);
                return _dictionary[enuItem.LabelKey];
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                // Linear search over the items, where the first item whose label resource equals
                // the string wins.
                foreach (IEnumItem enuItem in _enu.EnumItems)
                {
                    if (Equals(_dictionary[enuItem.LabelKey], value))
                    {
                        return enuItem.Value;
                    }
                }
            }

            // Reached for a non-string value or when no label matches.
            return String.Empty;
        }
    }
}
