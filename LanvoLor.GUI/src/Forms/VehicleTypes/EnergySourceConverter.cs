/*
 * Converts between an integer parameter id and the Parameter object that a GlDocument's
 * configuration returns for it, with the document passed in as the binding's converter parameter.
 */
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.GUI.Forms.VehicleTypes;
using LanvoLor.GUI.Properties;
using System;
using System.Windows.Data;

namespace LanvoLor.GUI.Forms.VehicleTypes
{
    [ValueConversion(typeof(Parameter), typeof(int))]
    public class EnergySourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value other than an int id paired with a GlDocument parameter converts to null.
            if (value is int && parameter is GlDocument)
            {
                GlDocument currentDoc = (GlDocument)parameter;
                return currentDoc.Config.GetParameter((int) value);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not a Parameter convert back to -1.
            if (value is Parameter)
            {
                return ((Parameter) value).Id;
            }
            return -1;
        }
    }
}
