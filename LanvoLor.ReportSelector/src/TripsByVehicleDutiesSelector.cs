using System.Collections;
using System.Windows;
using System.Windows.Media;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using Dradetro.Reports.Base;

namespace LanvoLor.ReportSelector
{
    /// <summary>
    /// Selector for trips grouped by vehicle duty; the page break check box is hidden, so Config
    /// keeps its default BreakNewPage.
    /// </summary>
    public class TripsByVehicleDutiesSelector : Dradetro.Reports.Base.ReportSelector
    {
        public TripsByVehicleDutiesSelector()
            : base("TripsByVehicleDutiesSelector", "TripsByVehicleDutiesSelector", "LanvoLor.ReportSelector")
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
            // With ShowLabelForBreak Hidden the check box cannot be clicked, so BreakNewPage is
            // never toggled, and no BreakPageLabel is set.
            var wdwSelect = new SelectByEntityTypeWindow
                            {
                                Elements = GetElements((GlWorld)input),
                                ElementTypeName = Utils.GetElementTypeResource("elementType_vehicleDuties"),
                                EntityType = VehicleDuty.EntityType,
                                Owner = owner,
                                ShowLabelForBreak = Visibility.Hidden,
                                Icon = icon,
                                Title = title,
                                Style = style
                            };
            // Blocks until the window closes.
            wdwSelect.ShowDialog();
            // Config comes back with its defaults, since the break check box cannot be used here.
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
            return glWorld.GlDocument.Schedule.VehicleDuties;
        }
        #endregion

        
    }
}
