/*
 * Modal dialog for editing VehicleDutiesMultiAlgorithmParameters. The constructor gets a working
 * parameters object from a VehicleDutiesMultiAlgorithmParametersAction: a new one when none is
 * passed, otherwise an edit of the given one. On first load it sets the title, binds four field
 * editors to that object and gives the object to the error provider as its data context. OK
 * collects validation errors from the error provider; if there are any, it shows them and keeps
 * the dialog open, and otherwise it calls UpdateParameters on the action and closes with
 * DialogResult true. Cancel closes with DialogResult false.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Dradetro.FieldValues.Gui;
using Dradetro.PlanningAlgorithmAdapter.GL.UI;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.WPF.UI.Controls;

namespace Dradetro.PlanningAlgorithmAdapter.GL.UI {

    /// <summary>
    /// Interaction logic for ConfigurationWindow.xaml
    /// </summary>
    public partial class ConfigurationWindow : Window {

        #region Attributes

        private string _algorithmWindowLabel;
        private bool _isCreated;
        private VehicleDutiesMultiAlgorithmParameters _parameters;
        private VehicleDutiesMultiAlgorithmParametersAction _action;
        private List<string> _fieldsWithErrors;
        /// <summary>
        /// Set to 230 in the constructor and used for three of the editors; the first editor uses 5
        /// instead.
        /// </summary>
        private int _leftMargin;
        private List<FieldEditor> _fieldEditorList;

        #endregion

        #region Constructor(s)

        public ConfigurationWindow(VehicleDutiesMultiAlgorithmParameters parameters) {
            InitializeComponent();

            _fieldsWithErrors = new List<string>();
            _fieldEditorList = new List<FieldEditor>();
            _isCreated = false;
            _leftMargin = 230;
            _action = new VehicleDutiesMultiAlgorithmParametersAction();

            //Set potential colision between local styles and global styles in config window
            Application.Current.Resources.MergedDictionaries.Add(this.Resources);

            // Null means fresh parameters; Parameters then exposes whatever object the action
            // returned, not necessarily the argument.
            if(parameters == null) {
                _parameters = _action.CreateParameters();
            } else {
                _parameters = _action.EditParameters(parameters);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Must be set before the window loads, because Window_Loaded builds Title from it once;
        /// later changes do not update the title.
        /// </summary>
        public string AlgorithmWindowLabel {
            get {
                return _algorithmWindowLabel;
            }
            set {
                _algorithmWindowLabel = value;
            }
        }

        /// <summary>
        /// Read-only; callers read it after the dialog closes to get the edited object.
        /// </summary>
        public VehicleDutiesMultiAlgorithmParameters Parameters {
            get {
                return _parameters;
            }
        }

        #endregion

        #region Methods

        ///Creates the fields editor
        private void CreateFieldsEditor() {
            //allowEmptyTripsBetweenTerminus
            fieldEditorAllowEmptyTripsBetweenTerminus.Field = VehicleDutiesMultiAlgorithmParameters.EntityType.GetField(VehicleDutiesMultiAlgorithmParameters.AllowEmptyTripsBetweenTerminusFieldIndex);
            // Each editor receives its field metadata by index and the same _parameters object, so
            // all four edit one shared instance.
            fieldEditorAllowEmptyTripsBetweenTerminus.Element = _parameters;
            fieldEditorAllowEmptyTripsBetweenTerminus.IsReadOnly = false;
            fieldEditorAllowEmptyTripsBetweenTerminus.LeftMargin = 5;
            _fieldEditorList.Add(fieldEditorAllowEmptyTripsBetweenTerminus);

            //dutyCost
            fieldEditorDutyCost.Field = VehicleDutiesMultiAlgorithmParameters.EntityType.GetField(VehicleDutiesMultiAlgorithmParameters.DutyCostFieldIndex);
            fieldEditorDutyCost.Element = _parameters;
            fieldEditorDutyCost.IsReadOnly = false;
            fieldEditorDutyCost.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorDutyCost);

            //emptyTravelPenalty
            fieldEditorEmptyTravelPenalty.Field = VehicleDutiesMultiAlgorithmParameters.EntityType.GetField(VehicleDutiesMultiAlgorithmParameters.EmptyTravelPenaltyFieldIndex);
            fieldEditorEmptyTravelPenalty.Element = _parameters;
            fieldEditorEmptyTravelPenalty.IsReadOnly = false;
            fieldEditorEmptyTravelPenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorEmptyTravelPenalty);

            //waitingTimePenalty
            fieldEditorWaitingTimePenalty.Field = VehicleDutiesMultiAlgorithmParameters.EntityType.GetField(VehicleDutiesMultiAlgorithmParameters.WaitingTimePenaltyFieldIndex);
            fieldEditorWaitingTimePenalty.Element = _parameters;
            fieldEditorWaitingTimePenalty.IsReadOnly = false;
            fieldEditorWaitingTimePenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorWaitingTimePenalty);
        }

        ///Window event that occurs there was binded data
        private void Window_ContentRendered(object sender, EventArgs e) {
            // The sender is passed on with null event arguments.
            errorProvider.ErrorProviderLoaded(sender, null);
        }

        /// Occurs after instantiation.
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The guard keeps a repeated Loaded event from binding the editors again and adding
            // them to _fieldEditorList twice.
            if(!_isCreated) {
                // For example, a label "X" with a configurationLabel resource "Configuration"
                // gives "X - Configuration"; a missing resource formats as empty, giving "X - ".
                Title = string.Format("{0} - {1}", _algorithmWindowLabel, Application.Current.Resources["configurationLabel"]).ToString();
                CreateFieldsEditor();
                errorProvider.DataContext = _parameters;
                _isCreated = true;
            }
        }

        /// It saves the settings made by user.
        private void btnOk_Click(object sender, RoutedEventArgs e) {
            try {
                Cursor = System.Windows.Input.Cursors.Wait;
                // Cleared because GetMessageErrors fills it by reference, so the list reflects
                // only this click's validation.
                _fieldsWithErrors.Clear();
                String messageErrors = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref _fieldsWithErrors);
                // An empty message means the error provider reported no errors.
                if(!messageErrors.Equals(String.Empty)) {
                    if(_fieldsWithErrors.Count == 1) {
                        Messages.ShowInfoWithDetails(this,
                                                    Title,
                                                    String.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, Resources)),
                                                    messageErrors);
                    } else {
                        Messages.ShowInfoWithDetails(this,
                                                    Title,
                                                    String.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, Resources)),
                                                    messageErrors);
                    }
                    // The cursor is restored and the method returns without setting DialogResult,
                    // so the dialog stays open for corrections.
                    Cursor = null;
                    return;
                } else {
                    // If UpdateParameters throws, the catch below shows the message and the dialog
                    // stays open.
                    _action.UpdateParameters();
                }

                DialogResult = true;
                Close();
            } catch(Exception ex) {
                // The wait cursor must be reset here, because an exception skips the normal path
                // that restores it.
                Cursor = null;
                Messages.ShowError(this, Title, ex.Message);
            }
        }

        /// Cancel settings.
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // UpdateParameters is not called on this path.
            DialogResult = false;
            Close();
        }

        #endregion
    }
}
