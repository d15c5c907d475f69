using System.Collections;
using System.Windows;
using System.Windows.Media;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using Dradetro.Reports.Base;

namespace LanvoLor.ReportSelector
{
    /// <summary>
    /// Report selector for vehicle duties; the window's break-page choice is handed back through
    /// Config along with the selected duties.
    /// </summary>
    public class VehicleDutySelector : Dradetro.Reports.Base.ReportSelector
    {
        public VehicleDutySelector()
            : base("VehicleDutySelector", "VehicleDutySelector", "LanvoLor.ReportSelector")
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
            // The window reads Elements, EntityType and ElementTypeName only on Loaded, so all
            // must be set here before ShowDialog.
            var wdwSelect = new SelectByEntityTypeWindow
                                {
                                    Elements = GetElements((GlWorld)input),
                                    ElementTypeName = Utils.GetElementTypeResource("elementType_vehicleDuties"),
                                    EntityType = VehicleDuty.EntityType,
                                    BreakPageLabel = Utils.GetResource("cbkBreakPage_Duties"),
                                    Owner = owner,
                                    Title = title,
                                    Icon = icon,
                                    Style = style
                                };
            // ShowDialog blocks until the window closes, so Config and the selection read below
            // are final.
            wdwSelect.ShowDialog();
            // Config is copied even when the user closes without generating; in that case the
            // selection below is empty.
            Config = wdwSelect.Config;
            // This is the list view's live SelectedItems; Close empties it, so an empty list means
            // no report was requested.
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
            // Every vehicle duty of the current schedule is offered, in the schedule's own order.
            return glWorld.GlDocument.Schedule.VehicleDuties;
        }
        #endregion



    }

    /// <summary>
    /// Report selector for driver duties; same flow as the vehicle duty selector, but fed from the
    /// schedule's driver duties.
    /// </summary>
    public class DriverDutySelector : Dradetro.Reports.Base.ReportSelector
    {
        public DriverDutySelector()
            : base("DriverDutySelector", "DriverDutySelector", "LanvoLor.ReportSelector")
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
            // Shares the "cbkBreakPage_Duties" label with the vehicle duty selector.
            var wdwSelect = new SelectByEntityTypeWindow
            {
                Elements = GetElements((GlWorld)input),
                ElementTypeName = Utils.GetElementTypeResource("elementType_driverDuties"),
                EntityType = DriverDuty.EntityType,
                BreakPageLabel = Utils.GetResource("cbkBreakPage_Duties"),
                Owner = owner,
                Icon = icon,
                Title = title,
                Style = style
            };
            // Blocks until the window closes; Config and the selection are read only afterwards.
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
            return glWorld.GlDocument.Schedule.DriverDuties;
        }
        #endregion



    }
}
