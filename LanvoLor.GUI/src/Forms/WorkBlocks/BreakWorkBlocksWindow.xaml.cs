/*
 * Dialog that asks for a minimum duration in hh:mm and calls BreakWorkBlock with it, either for
 * one duty or for every vehicle duty. The masked text box is bound through IntTimeConverter to a
 * WorkBlockMinDur, which serves as binding source and as the object the error provider validates.
 * OK validates first. It then picks the driver or vehicle duty action from the schedule control
 * last selected, or loops over all vehicle duties when no single duty was given, and closes with
 * DialogResult true.
 */
using System.Collections.Generic;
using System.Windows;
using System;
using System.Windows.Data;
using System.Windows.Input;
using Bennedik.Validation.Integration.WPF;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using Dradetro.GraphicElements.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.GUI.Forms.WorkBlocks
{
    /// <summary>
    /// Interaction logic for BreakWorkBlocksWindow.xaml
    /// </summary>
    public partial class BreakWorkBlocksWindow
    {
        #region "Private/protected vars"

        // duty id: -1 means apply to all duty
        private int _dutyId;
        private readonly GlDocument _glDocument;
        private readonly GlElements   _glElements;
        /// <summary>
        /// Binding source for txtTime and DataContext of the error provider; its Duration is what
        /// the validators check.
        /// </summary>
        private WorkBlockMinDur _workBlockMinDur;
        #endregion


        #region "Constructors"

        /// <summary>
        /// Without a duty id the dialog acts on all vehicle duties.
        /// </summary>
        public BreakWorkBlocksWindow(GlElements glElements) : this(glElements, -1)
        {
        }

        /// <param name="dutyId"> -1 means applies to all duty</param>
        public BreakWorkBlocksWindow(GlElements glElements, int dutyId)
        {
            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;
            _dutyId = dutyId;

            InitializeComponent();

            _workBlockMinDur = new WorkBlockMinDur();
            
            txtTime.HorizontalAlignment = HorizontalAlignment.Left;
            // The mask and the converter format must agree: the box accepts 00:00, and
            // IntTimeConverter reads it back as hh:mm into Duration on LostFocus.
            txtTime.Mask = "00:00";
            txtTime.Height = txtTime.Height - 5;
            txtTime.Style = (Style)Application.Current.Resources["styleMaskedTextBox"];

            IntTimeConverter intTimeConverter = new IntTimeConverter();
            Binding binding = new Binding("Duration") {Source = _workBlockMinDur, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, Mode = BindingMode.TwoWay, Converter = intTimeConverter, ConverterParameter = "hh:mm"};
            txtTime.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
        }
        #endregion

        #region "events"
        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focusing OK commits the typed time into _workBlockMinDur before the error
                // provider is queried.
                btnOk.Focus();
                List<string> fieldsWithErrors = new List<string>();
                string messageErrors = MessageErrors.GetMessageErrors(Application.Current.Resources, ErrorProvider, ref fieldsWithErrors);

                if (!messageErrors.Equals(String.Empty))
                {
                    if (fieldsWithErrors.Count == 1)
                    {
                        // With one error, the message names the duration field from resources
                        // instead of the collected list. Literal backslash-n sequences in the
                        // resource text are turned into real line breaks.
                        string fieldsWithErrorsmessage = Application.Current.Resources["BreakWorkBlocksWindowHasError"].ToString();
                        string fieldWithErrors = Application.Current.Resources["BreakWorkBlocksMinDuration"].ToString();
                        string mssage = string.Format(fieldsWithErrorsmessage, fieldWithErrors).Replace("\\n", Environment.NewLine);
                        Messages.ShowInfoWithDetails(this, Title, mssage, messageErrors);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["BreakWorkBlocksWindowHasErrors"].ToString(), Utils.GetFieldsErrorMessage(fieldsWithErrors)), messageErrors);
                    }

                    return;
                }

                // Sets the wait cursor both on the window and as the application-wide override
                // while duties are processed.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                VehicleDutyAction vdAction = new VehicleDutyAction(_glDocument);
                DriverDutyAction ddAction = new DriverDutyAction(_glDocument);
                IntTimeConverter intTimeConverter = new IntTimeConverter();
                // The minimum is converted again from the text box rather than read from
                // _workBlockMinDur; the nullable result is passed on as is.
                int? minDuration = intTimeConverter.ConvertTimeToInt(txtTime.Text, "hh:mm");
                // The same list instance is handed to each BreakWorkBlock call made by this click.
                List<int> calculatedDutyIds = new List<int>();

                if (_dutyId != -1)
                {
                    // The schedule control last selected decides whether _dutyId is looked up as a
                    // driver or a vehicle duty. Any other control type matches no case, so no duty
                    // is processed and the dialog still closes with true.
                    switch (_glElements.ScheduleContainer.LastSelectedScheduleControl)
                    {
                        case ScheduleControlTypes.DriverDuties:
                            var driverDuty = _glElements.GlWorld.GlDocument.Schedule.GetDriverDuty(_dutyId);
                            ddAction.BreakWorkBlock(driverDuty, minDuration, calculatedDutyIds);
                            break;
                        case ScheduleControlTypes.VehicleDuties:
                            var vehicleDuty = _glElements.GlWorld.GlDocument.Schedule.GetVehicleDuty(_dutyId);
                            vdAction.BreakWorkBlock(vehicleDuty, minDuration, calculatedDutyIds);
                            break;
                    }
                }
                else
                {
                    // The all-duties case iterates only vehicle duties; driver duties are not
                    // visited.
                    foreach (var vehicleDuty in _glDocument.Schedule.VehicleDuties)
                    {
                        vdAction.BreakWorkBlock(vehicleDuty, minDuration, calculatedDutyIds);
                    }
                }

                // Clears both cursors set above before closing.
                this.Cursor = Mouse.OverrideCursor = null;
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            ErrorProvider.DataContext = _workBlockMinDur;
        }

        private void WindowContentRendered(object sender, EventArgs e)
        {
            ErrorProvider.ErrorProviderLoaded(sender, null);
        }
        #endregion

    }

    #region for Validations purpose only

    /// <summary>
    /// Validation model bound to txtTime. Duration must be present, above 0 and at most 359940 in
    /// the converter's integer units.
    /// </summary>
    public class WorkBlockMinDur
    {
        [NotNullValidator(MessageTemplate = "0$BreakWorkBlocksWindow_MinDuration_Empty")]
        [RangeValidator(0, RangeBoundaryType.Exclusive, 359940, RangeBoundaryType.Inclusive, MessageTemplate = "1$BreakWorkBlocksWindow_MinDuration_Empty")]
        public int Duration { get; set; }
    }
    #endregion
}
