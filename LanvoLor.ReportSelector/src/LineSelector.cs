using System.Collections;
using System.Windows;
using System.Windows.Media;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.Reports.Base;

namespace LanvoLor.ReportSelector
{
    /// <summary>
    /// Line selector; it returns a LineSelection carrying the chosen lines plus the empty trips
    /// flag.
    /// </summary>
    public class LineSelector : Dradetro.Reports.Base.ReportSelector
    {

        public LineSelector()
            : base("LineSelector", "LineSelector", "LanvoLor.ReportSelector")
        {
        }

        #region ReportSelector override methods
        /// <summary>
        /// Shows the selection window and returns the chosen lines (Sobrecarrega do Método da Classe Base)
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="title">The title.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="style">The style.</param>
        /// <param name="icon">The icon.</param>
        /// <returns></returns>
        public override IList Select(object input, string title, Window owner, Style style, ImageSource icon)
        {
            // Uses LineSelectorWindow, which adds the empty trips check box.
            var wdwSelect = new LineSelectorWindow
            {
                Elements = GetElements((GlWorld)input),
                ElementTypeName = Utils.GetElementTypeResource("elementType_lines"),
                EntityType = Line.EntityType,
                BreakPageLabel = Utils.GetResource("cbkBreakPage_Line"),
                Owner = owner,
                Icon = icon,
                Title = title,
                Style = style
            };
            // Blocks until the window closes.
            wdwSelect.ShowDialog();
            Config = wdwSelect.Config;
            // LineSelection is built when read, after the dialog has closed, from the selection
            // left in the list.
            return wdwSelect.LineSelection;
        }
        #endregion

        #region Get methods
        /// <summary>
        /// Gets the elements.
        /// </summary>
        /// <param name="glWorld">The gl world.</param>
        /// <returns></returns>
        private IEnumerable GetElements(GlWorld glWorld)
        {
            // Every line in the network is offered.
            return glWorld.GlDocument.Network.Lines;
        }
        #endregion

        
    }
}
