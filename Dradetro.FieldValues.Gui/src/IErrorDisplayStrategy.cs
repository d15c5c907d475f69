using System.Windows;

namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Defines the contract that the GUI components use 
    /// to display an error message.
    /// </summary>
    /// <remarks>
    /// This was created to encapsulate in an external class the error displaying behavior.
    /// </remarks>
    public interface IErrorDisplayStrategy
    {
        /// <summary>
        /// Tells whether this strategy can show errors for the element, so callers can check before
        /// DisplayError or ClearError.
        /// </summary>
        bool CanDisplayForElement(FrameworkElement element);

        /// <summary>
        /// Displays the error message for the specified element.
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="errorMessage">errorMessage</param>
        void DisplayError(FrameworkElement element, string errorMessage);

        /// <summary>
        /// Removes the error message for the specified element.
        /// </summary>
        /// <param name="element">element</param>
        void ClearError(FrameworkElement element);
    }
}
