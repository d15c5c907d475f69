/*
 * Turns an Int32 bound value into a label. It finds the item in Enum.EnumItems whose Value matches
 * and returns the resource under its LabelKey, or its Label when the dictionary has no such entry
 * or the lookup throws. With no Enum set, or with no matching item, the number itself is returned
 * unchanged; ConvertBack passes every value straight through.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Dradetro.FieldValues.Base;
namespace Dradetro.FieldValues.Gui.Converters
{
    /// <summary>
    /// Convert values of Enum to strings according to Enum. 
    /// Resources keys that containe the value labels are in the ResourceDictionary, if the key exists retrieve it, otherwise retrieves the label defined in the Enum.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class EnumConverter : IValueConverter
    {
        #region Properties
        public IEnum Enum { get; set; }
        public ResourceDictionary ResourceDictionary { get; set; }
        #endregion
        #region Constructors
        public EnumConverter()
        {
            Enum = null;
        }
        public EnumConverter(IEnum enumItems)
            : this(enumItems, null)
        {
        }
        public EnumConverter(IEnum enumItems, ResourceDictionary resourceDictionary)
        {
            Enum = enumItems;
            ResourceDictionary = resourceDictionary;
        }
        #endregion
        #region Methods
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed Int32 passes: a boxed enum or long throws here, and a null value fails
            // on the GetType call before the comparison.
            if (value.GetType() != typeof(Int32)) throw new Exception("Type is not valid.");

            if (Enum == null)
            {
                return value;
            }

            object result;
            // The first item with a matching Value wins, so later items with the same Value are
            // never reached.
            foreach (IEnumItem item in Enum.EnumItems)
            {
                if ((Int32)value == item.Value)
                {
                    try
                    {
                        // A null ResourceDictionary makes the indexer throw, and the catch then
                        // falls back to item.Label; a key that is absent or mapped to null falls
                        // back through ??.
                        result = ResourceDictionary[item.LabelKey] ?? item.Label;
                    }
                    catch
                    {
                        result = item.Label;
                    }
                    return result;
                }
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
