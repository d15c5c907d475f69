/*
 * Loads the localized WPF resource dictionary for a culture name. "pt-PT" gets the Portuguese
 * file, and every other name, including "en-US", gets the English one. Callers index the returned
 * dictionary by key to obtain progress and error texts.
 */
using System;
using System.Windows;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2
{
    public class Utils
    {
        /// <summary>
        /// The URIs are relative pack paths into this assembly's resources, resolved when Source is
        /// assigned.
        /// </summary>
        internal static ResourceDictionary GetResources(string language)
        {
            ResourceDictionary dict = new ResourceDictionary();
            switch (language)
            {
                case "pt-PT":
                    dict.Source = new Uri("/Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2;component/Culture/pt-PT/Resources.xaml",
                                          UriKind.Relative);
                    break;
                case "en-US":
                    dict.Source = new Uri("/Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2;component/Culture/en-US/Resources.xaml",
                                          UriKind.Relative);
                    break;
                default:
                    dict.Source = new Uri("/Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2;component/Culture/en-US/Resources.xaml",
                                          UriKind.Relative);
                    break;
            }
            return dict;
        }
    }
}
