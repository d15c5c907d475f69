using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Dradetro.Reports.Interface
{
    /// <summary>
    /// A report selector add-in: lets the user choose the elements a report is made of.
    /// Implemented by Dradetro.Reports.Base.ReportSelector.
    /// </summary>
    public interface IReportSelector
    {
        /// <summary>
        /// Select reports from input object.
        /// </summary>
        /// <param name="input">The input object for the report selection algorithm.</param>
        /// <param name="title">A title for the message boxes shown to the user.</param>
        /// <param name="owner">The window used for child windows to be startup centered relative to.</param>
        /// <param name="style">Style applied to title.</param>
        /// <param name="icon">Image source used to specify the icon to be shown on the title.</param>
        /// <returns>An IList interface with the instances of the selected reports.</returns>
        IList Select(object input, string title, Window owner, Style style, ImageSource icon);
    }
}
