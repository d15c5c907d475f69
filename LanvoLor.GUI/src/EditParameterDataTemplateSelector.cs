namespace LanvoLor.GUI
{
    using System.Windows;
    using System.Windows.Controls;
    using LanvoLor.Domain.Schedule;

    /// <summary>
    /// A Template selector for the ParameterType ParameterValue object
    /// </summary>
    public class EditParameterDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Select the template for the item of item-type ParameterValue
        /// </summary>
        /// <param name="item">the item</param>
        /// <param name="container">the container for the item</param>
        /// <returns>the selected datatemplate</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            
            if (element != null)
            {
                if (item != null && item is ParameterValue)
                {
                    ParameterValue parameterValue = item as ParameterValue;

                    // Checked before IsTime, so a parameter with UseType 5 gets the enumerator
                    // template even when IsTime is also set.
                    if (parameterValue.Parameter.UseType == (int)LanvoLor.Domain.ParameterUseType.Enumerator && parameterValue.Parameter.UseType != null)
                    {
                        return element.FindResource("editEnumeratorParameterTemplate") as DataTemplate;
                    }
                    else if (parameterValue.Parameter.IsTime)
                    {
                        return element.FindResource("editTimeParameterTemplate") as DataTemplate;
                    }
                }

                // Reached for null items, items that are not a ParameterValue, and parameters
                // matching neither case, so any item in a FrameworkElement container gets a
                // template.
                return element.FindResource("editNormalParameterTemplate") as DataTemplate;
            }

            // Without a FrameworkElement there is nothing to look resources up from, so null is
            // returned.
            return null;
        }
    }
}
