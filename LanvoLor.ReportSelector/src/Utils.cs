using System;
using System.Windows;

namespace LanvoLor.ReportSelector
{
    /// <summary>
    /// Some utilities for the report selectors
    /// </summary>
    public static class Utils
    {
        #region Utils methods
        /// <summary>
        /// Gets the element type resource.
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns></returns>
        internal static String GetElementTypeResource(String resourceKey)
        {
            // Element type names come from the same dictionary as any other resource.
            return GetResource(resourceKey);
        }

        /// <summary>
        /// Gets the generic Resource.
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns></returns>
        internal static string GetResource(string resourceKey)
        {
            // A new dictionary is loaded from the XAML on every call; the key must exist, or the
            // ToString call throws.
            var resdic = new ResourceDictionary();
            resdic.Source = new Uri(@"/LanvoLor.ReportSelector;component/Resources/GenericResources.xaml",
                                        UriKind.Relative);

            return resdic[resourceKey].ToString();
        }

        /// <summary>
        /// Sets the status text.
        /// </summary>
        /// <param name="totalItems">The total items.</param>
        /// <param name="selectedItems">The selected items.</param>
        /// <param name="resources">The resources holding the status text.</param>
        /// <returns></returns>
        internal static string SetStatus(int totalItems, int selectedItems, ResourceDictionary resources)
        {
            // "statusItem" is a format string: {0} is the item total and {1} the selected count,
            // so 12 items with 3 chosen fill 12 and 3.
            return string.Format(resources["statusItem"].ToString(), totalItems, selectedItems);
        }
        #endregion
    }
}
