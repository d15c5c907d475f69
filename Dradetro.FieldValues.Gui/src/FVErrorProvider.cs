using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Error display placed beside the editing controls (FTControl, FieldEditor,
    /// FieldEditorComposed): shows an element's error as its tool tip and a red border.
    /// </summary>
    public class FVErrorProvider : FrameworkElement, IErrorDisplayStrategy
    {
        public bool CanDisplayForElement(FrameworkElement element)
        {
            return element is Control;
        }

        public void DisplayError(FrameworkElement element, string errorMessage)
        {
            element.ToolTip = errorMessage;
            ((Control)element).BorderBrush = Brushes.Red;
        }

        public void ClearError(FrameworkElement element)
        {
            element.ClearValue(FrameworkElement.ToolTipProperty);
            ((Control)element).ClearValue(Control.BorderBrushProperty);
        }
    }
}
