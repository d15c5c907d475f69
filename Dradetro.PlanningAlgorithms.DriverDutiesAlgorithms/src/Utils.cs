/*
 * Chooses the WPF resource dictionary for a language: "pt-PT" loads the Portuguese Resources.xaml,
 * while "en-US", null or any other value loads the English one.
 */
namespace Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms
{
    using System;
    using System.Windows;

    public class Utils
    {
        internal static ResourceDictionary GetResources(string language)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            string str = language;
            if (str != null)
            {
                if (str == "pt-PT")
                {
                    // The "/assembly;component/path" form points at a XAML resource compiled into
                    // this assembly.
                    dictionary.Source = new Uri("/Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms;component/Culture/pt-PT/Resources.xaml", UriKind.Relative);
                    return dictionary;
                }
                if (str == "en-US")
                {
                    dictionary.Source = new Uri("/Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms;component/Culture/en-US/Resources.xaml", UriKind.Relative);
                    return dictionary;
                }
            }
            // Fallback for null and unknown languages; the comparison is case-sensitive, so
            // "pt-pt" also gets English.
            dictionary.Source = new Uri("/Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms;component/Culture/en-US/Resources.xaml", UriKind.Relative);
            return dictionary;
        }
    }
}
