using System;
using System.Windows;

namespace Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms
{
    /// <summary>
    /// Utils for Vehicle Duties Algorithm: Basic
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Resources for Vehicle Duties Algorithm: Basic
        /// </summary>
        /// <param name="language">String containing the language information (Portuguese or English)</param>
        internal static ResourceDictionary GetResources(String language)
        {
            ResourceDictionary toReturn = new ResourceDictionary();
            // The match is exact and case-sensitive, so "pt-pt" or "pt-BR" get the English
            // resources.
            switch (language)
            {
                case "pt-PT":
                    // The pack URI needs the assembly name, which must match the library that
                    // embeds the XAML.
                    toReturn.Source = new Uri(@"/Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms;component/Culture/pt-PT/Resources.xaml", UriKind.Relative);
                    break;
                case "en-US":
                    toReturn.Source = new Uri(@"/Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms;component/Culture/en-US/Resources.xaml", UriKind.Relative);
                    break;
                // Any other or null language falls back to the en-US dictionary, so a resource
                // file is always set.
                default:
                    toReturn.Source = new Uri(@"/Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms;component/Culture/en-US/Resources.xaml", UriKind.Relative);
                    break;
            }
            return toReturn;
        }
    }
}
