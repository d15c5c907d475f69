using System.Collections;
using System.Windows;
using System.Windows.Media;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.Reports.Base;

namespace LanvoLor.ReportSelector
{
    public class NodeSelector : Dradetro.Reports.Base.ReportSelector
    {
        public NodeSelector()
            : base("NodeSelector", "NodeSelector", "LanvoLor.ReportSelector")
        { 
        }

        #region ReportSelector override methods
        /// <summary>
        /// Shows the selection window and returns the chosen elements (Sobrecarrega do Método da Classe Base)
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="title">The title.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="style">The style.</param>
        /// <param name="icon">The icon.</param>
        /// <returns></returns>
        public override IList Select(object input, string title, Window owner, Style style, ImageSource icon)
        {
            var wdwSelect = new SelectByEntityTypeWindow
            {
                Elements = GetElements((GlWorld)input),
                ElementTypeName = Utils.GetElementTypeResource("elementType_nodes"),
                EntityType = Node.EntityType,
                BreakPageLabel = Utils.GetResource("cbkBreakPage_Node_Line"),
                Owner = owner,
                Icon = icon,
                Title = title,
                Style = style
            };
            wdwSelect.ShowDialog();
            Config = wdwSelect.Config;
            return wdwSelect.SelectedElements;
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
            return glWorld.GlDocument.Network.Nodes;
        }
        #endregion
    }
}
