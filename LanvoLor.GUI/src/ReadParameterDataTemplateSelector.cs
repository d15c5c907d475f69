/*
 * Picks the display template for a read-only parameter value. Enumerator parameters get the
 * enumerator template after the enumerator converter resource is given the item's parameter. Time
 * parameters get the time template. Everything else, including null or non-ParameterValue items,
 * gets the normal template. Returns null when the container is not a FrameworkElement, since
 * resource lookup needs one.
 */
namespace LanvoLor.GUI
{
    using System.Windows;
    using System.Windows.Controls;
    using LanvoLor.Domain.Schedule;
    using LanvoLor.GUI.Forms.DynamicParameters;

    /// <summary>
    /// A Template selector for the ParameterType ParameterValue object
    /// </summary>
    public class ReadParameterDataTemplateSelector : DataTemplateSelector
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

                    // The enumerator check comes first, so a parameter that is both an enumerator
                    // and a time parameter gets the enumerator template.
                    if (parameterValue.Parameter.UseType == (int)LanvoLor.Domain.ParameterUseType.Enumerator && parameterValue.Parameter.UseType != null)
                    {
                        EnumeratorConverter enumeratorConverter = element.FindResource("enumeratorConverter") as EnumeratorConverter;

                        // If the converter resource is missing, this step is skipped and the
                        // enumerator template is still returned.
                        if (enumeratorConverter != null)
                        {
                            enumeratorConverter.Parameter = ((ParameterValue)item).Parameter;
                        }

                        return element.FindResource("readEnumeratorParameterTemplate") as DataTemplate;
                    }
                    else if (parameterValue.Parameter.IsTime)
                    {
                        return element.FindResource("readTimeParameterTemplate") as DataTemplate;
                    }
                }

                return element.FindResource("readNormalParameterTemplate") as DataTemplate;
            }

            return null;
        }
    }
}
