using System.Windows;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.GUI.Forms.WorkBlocks
{
    /// <summary>
    /// Breaks one work block of the vehicle or driver duty being edited in two at the time the
    /// user gives (EditVehicleDutyWindow and EditDriverDutyWindow open it for the selected block).
    /// </summary>
    public partial class BreakWorkBlockWindow
    {
        #region "Private/protected vars"

        private readonly GlDocument _glDocument;
        private readonly WorkBlock _workBlock;
        private readonly VehicleDuty _vehicleDuty;
        private readonly DriverDuty _driverDuty;
        private readonly IntTimeConverter _intTimeConverter = new IntTimeConverter();
        #endregion

        #region "Constructors"

        public BreakWorkBlockWindow(GlDocument glDocument, VehicleDuty vehicleDuty, WorkBlock workBlock) : this(glDocument, workBlock)
        {
            _vehicleDuty = vehicleDuty;
        }

        public BreakWorkBlockWindow(GlDocument glDocument, DriverDuty driverDuty, WorkBlock workBlock) : this(glDocument, workBlock)
        {
            _driverDuty = driverDuty;
        }

        private BreakWorkBlockWindow(GlDocument glDocument, WorkBlock workBlock)
        {
            _glDocument = glDocument;
            _workBlock = workBlock;

            InitializeComponent();

            txtTime.Mask = "00:00";
            txtTime.Style = (Style)Application.Current.Resources["styleMaskedTextBox"];
            // The middle of the block is offered as the break time.
            txtTime.Text = _intTimeConverter.ConvertIntToTime((workBlock.StartTime + workBlock.EndTime) / 2, "hh:mm");
        }
        #endregion

        #region "events"
        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// WorkBlockAction.BreakWorkBlock finds the break node from the trips and refuses a break
        /// that leaves either part shorter than a minute; then the window stays open.
        /// </summary>
        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            int? breakTime = _intTimeConverter.ConvertTimeToInt(txtTime.Text, "hh:mm");
            WorkBlock newWorkBlock = null;
            if (breakTime != null)
            {
                var workBlockAction = new WorkBlockAction(_glDocument);
                newWorkBlock = _vehicleDuty != null
                    ? workBlockAction.BreakWorkBlock(_vehicleDuty, _workBlock, breakTime.Value, null)
                    : workBlockAction.BreakWorkBlock(_driverDuty, _workBlock, breakTime.Value, null);
            }
            if (newWorkBlock == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["BreakWorkBlockWindow_InvalidBreakTime"].ToString());
                return;
            }
            DialogResult = true;
            Close();
        }
        #endregion
    }
}
