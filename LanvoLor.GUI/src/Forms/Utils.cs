/*
 * Shared static helpers for the GUI forms. They map a colour-scheme name to style resource URIs,
 * format status and error text, check a grid's controls for validation errors, and look up
 * planning algorithms or adapters by name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using LogicalTreeHelper=System.Windows.LogicalTreeHelper;

namespace LanvoLor.GUI.Forms
{
    static class Utils
    {
        public static ResourceDictionary GetResourceDictionaryByColorScheme()
        {
            // Uses the colour scheme saved in the application settings, through GetSource.
            return new ResourceDictionary {Source = GetSource(Properties.Settings.Default.ColorScheme)};
        }
        /// <summary>
        /// Returns the ribbon theme matching the scheme name. Any unknown or null name falls back
        /// to the Blue theme.
        /// </summary>
        public static Uri GetRibbonResource(string colorScheme)
        {
            switch (colorScheme)
            {
                case "Blue":
                    return new Uri("/RibbonControlsLibrary;component/Themes/Office2007Blue.xaml", UriKind.Relative);
                case "Silver":
                    return new Uri("/RibbonControlsLibrary;component/Themes/Office2007Silver.xaml", UriKind.Relative);
                case "Black":
                    return new Uri("/RibbonControlsLibrary;component/Themes/Office2007Black.xaml", UriKind.Relative);
                default:
                    return new Uri("/RibbonControlsLibrary;component/Themes/Office2007Blue.xaml", UriKind.Relative);
            }
        }
        /// <summary>
        /// Returns the general style dictionary matching the scheme name. Any unknown name falls
        /// back to Blue, the same as GetRibbonResource.
        /// </summary>
        public static Uri GetSource(string colorScheme)
        {
            switch (colorScheme)
            {
                case "Blue":
                    return new Uri("/Style/GeneralStyleBlue.xaml", UriKind.Relative);
                case "Silver":
                    return new Uri("/Style/GeneralStyleSilver.xaml", UriKind.Relative);
                case "Black":
                    return new Uri("/Style/GeneralStyleBlack.xaml", UriKind.Relative);
                default:
                    return new Uri("/Style/GeneralStyleBlue.xaml", UriKind.Relative);
            }
        }
        /// <summary>
        /// Returns resource keys, not display text, in the same Blue, Silver, Black order. A new
        /// list is created on each access.
        /// </summary>
        public static List<string> GlobalOfficeColors
        {
            get { return new List<string> {"optionsWindow_ColorSchemeBlue", "optionsWindow_ColorSchemeSilver", "optionsWindow_ColorSchemeBlack"}; }
        }
        /// <summary>
        /// Fills the "statusItem" resource format with {0} as the total and {1} as the selected
        /// count.
        /// </summary>
        internal static string SetStatus(int totalItems, int selectedItems)
        {
            return string.Format(Application.Current.Resources["statusItem"].ToString(),
                                 totalItems, selectedItems);
        }
        /// <summary>
        /// Puts a newline before each field name, so ["A","B"] gives "\nA\nB", and an empty list
        /// gives "".
        /// </summary>
        internal static string GetFieldsErrorMessage(List<string> fieldsWithError)
        {
            var fieldsErrorMessage = new StringBuilder();
            foreach (string fieldWithError in fieldsWithError)
            {
                fieldsErrorMessage.AppendFormat("\n{0}", fieldWithError);
            }
            return fieldsErrorMessage.ToString();
        }
        /// <summary>
        /// Writes one line per error content, each ending with a line terminator, including the
        /// last.
        /// </summary>
        internal static string GetErrorMessage(System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError> errors)
        {
            var builder = new StringBuilder();
            foreach (ValidationError error in errors)
            {
                builder.AppendLine(error.ErrorContent.ToString());
            }
            return builder.ToString();
        }
        /// <summary>
        /// Checks only the grid's direct logical children that are Controls. Controls nested inside
        /// panels are not visited, and the loop stops at the first error found.
        /// </summary>
        internal static bool HasErrors(Grid infoContainer)
        {
            bool hasErrors = false;
            foreach (Object o in LogicalTreeHelper.GetChildren(infoContainer))
            {
                var control = o as Control;
                if (control != null && Validation.GetHasError(control))
                {
                    hasErrors = true;
                    break;
                }
            }
            return hasErrors;
        }
        internal static bool HasErrors(FieldsEditor fieldsEditor, FTControl ftControl)
        {
            return false;
        }
        /// <summary>
        /// Returns the first adapter whose AlgorithmName matches exactly, using ordinal comparison.
        /// If there is no match, it throws a plain Exception.
        /// </summary>
        public static IPlanningAlgorithmAdapter GetAdapterByAlgorithmName(IList<IPlanningAlgorithmAdapter> adapters, string algorithmName)
        {
            foreach (var adapter in adapters)
            {
                if (adapter.AlgorithmName == algorithmName)
                {
                    return adapter;
                }
            }
            throw new Exception("Cannot found the adapter.");
        }
        /// <summary>
        /// Works like GetAdapterByAlgorithmName, but matches on algorithm Name.
        /// </summary>
        public static IPlanningAlgorithm GetPlanningAlgorithm(IList<IPlanningAlgorithm> algorithms, string selectedAlgorithm)
        {
            foreach (var algorithm in algorithms)
            {
                if (algorithm.Name == selectedAlgorithm)
                {
                    return algorithm;
                }
            }
            throw new Exception("Cannont find the Planning Algorithm");
        }
        /// <summary>
        /// Joins the details with "\n" only between items, so ["a","b"] gives "a\nb", and an empty
        /// list gives "".
        /// </summary>
        internal static string GetDetails(List<string> details)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < details.Count; i++)
            {
                var detail = details[i];
                builder.Append(detail);
                if (i+1 < details.Count)
                {
                    builder.Append("\n");
                }
            }
            return builder.ToString();
        }
    }
}
