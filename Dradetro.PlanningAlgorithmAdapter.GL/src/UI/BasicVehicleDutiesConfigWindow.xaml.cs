/*
 * Dialog for editing basic vehicle-duty algorithm parameters. The constructor gets the object to
 * edit from a VehicleDutiesBasicAlgorithmParametersAction, using a new one when none is passed.
 * The first Loaded event binds eight field editors and the error provider to that object. OK
 * checks it in two validation passes, then calls the action's UpdateParameters and closes with
 * DialogResult true. Cancel closes with DialogResult false without that call, and Parameters
 * exposes the edited object to the caller.
 */
using Bennedik.Validation.Integration.WPFa;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.WPF.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Dradetro.PlanningAlgorithmAdapter.GL.UI
{
    /// <summary>
    /// Interaction logic for BasicVehicleDutiesConfigWindow.xaml
    /// </summary>
    public partial class BasicVehicleDutiesConfigWindow : Window
    {
        private string _algorithmWindowLabel;
        /// <summary>
        /// Guards Window_Loaded so the editors are bound only once, even if Loaded is raised more
        /// than once.
        /// </summary>
        private bool _isCreated;
        private VehicleDutiesBasicAlgorithmParameters _parameters;
        private VehicleDutiesBasicAlgorithmParametersAction _action;
        /// <summary>
        /// Field names that failed validation, filled by reference through MessageErrors and kept
        /// between OK clicks.
        /// </summary>
        private List<string> _fieldsWithErrors;
        /// <summary>
        /// Left margin given to every field editor in CreateFieldsEditor.
        /// </summary>
        private int _leftMargin;
        private List<FieldEditor> _fieldEditorList;

        public BasicVehicleDutiesConfigWindow(VehicleDutiesBasicAlgorithmParameters parameters)
        {
            InitializeComponent();
            _fieldsWithErrors = new List<string>();
            _fieldEditorList = new List<FieldEditor>();
            _isCreated = false;
            _leftMargin = 220;
            _action = new VehicleDutiesBasicAlgorithmParametersAction();
            // Keys defined in this window's resources can then be found through
            // Application.Current.Resources, which the title and error messages below read.
            Application.Current.Resources.MergedDictionaries.Add(this.Resources);
            // _parameters is the object the editors, the error provider and validation all work
            // on: a fresh one when none is passed, otherwise whatever EditParameters returns.
            if (parameters == null)
                _parameters = _action.CreateParameters();
            else
                _parameters = _action.EditParameters(parameters);
        }

        public string AlgorithmWindowLabel
        {
            get 
            {
                return _algorithmWindowLabel;
            }
            set
            {
                _algorithmWindowLabel = value;
            }
        }

        public VehicleDutiesBasicAlgorithmParameters Parameters 
        {
            get 
            {
                return _parameters;
            }
        }

        /// <summary>
        /// Binds each editor to one field of _parameters, picked by its field index in the entity
        /// type, and makes it editable with the shared margin. It reads _parameters, so it has to
        /// run after the constructor.
        /// </summary>
        private void CreateFieldsEditor() 
        {
            fieldEditorTerminusStopTimePenalty.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.TerminusStopTimePenaltyFieldIndex);
            fieldEditorTerminusStopTimePenalty.Element = _parameters;
            fieldEditorTerminusStopTimePenalty.IsReadOnly = false;
            fieldEditorTerminusStopTimePenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorTerminusStopTimePenalty);

            fieldEditorDepotStopTimePenalty.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.DepotStopTimePenaltyFieldIndex);
            fieldEditorDepotStopTimePenalty.Element = _parameters;
            fieldEditorDepotStopTimePenalty.IsReadOnly = false;
            fieldEditorDepotStopTimePenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorDepotStopTimePenalty);

            fieldEditorDelayTimePenalty.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.DelayTimePenaltyFieldIndex);
            fieldEditorDelayTimePenalty.Element = _parameters;
            fieldEditorDelayTimePenalty.IsReadOnly = false;
            fieldEditorDelayTimePenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorDelayTimePenalty);

            fieldEditorShiftCost.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.ShiftCostFieldIndex);
            fieldEditorShiftCost.Element = _parameters;
            fieldEditorShiftCost.IsReadOnly = false;
            fieldEditorShiftCost.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorShiftCost);

            fieldEditorEmptyTripPenalty.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.EmptyTripPenaltyFieldIndex);
            fieldEditorEmptyTripPenalty.Element = _parameters;
            fieldEditorEmptyTripPenalty.IsReadOnly = false;
            fieldEditorEmptyTripPenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorEmptyTripPenalty);

            fieldEditorDroppedTripPenalty.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.DroppedTripPenaltyFieldIndex);
            fieldEditorDroppedTripPenalty.Element = _parameters;
            fieldEditorDroppedTripPenalty.IsReadOnly = false;
            fieldEditorDroppedTripPenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorDroppedTripPenalty);

            fieldEditorLineChangePenalty.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.LineChangePenaltyFieldIndex);
            fieldEditorLineChangePenalty.Element = _parameters;
            fieldEditorLineChangePenalty.IsReadOnly = false;
            fieldEditorLineChangePenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorLineChangePenalty);

            fieldEditorMaxSubPaths.Field = VehicleDutiesBasicAlgorithmParameters.EntityType.GetField(VehicleDutiesBasicAlgorithmParameters.MaxSubPathsFieldIndex);
            fieldEditorMaxSubPaths.Element = _parameters;
            fieldEditorMaxSubPaths.IsReadOnly = false;
            fieldEditorMaxSubPaths.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorMaxSubPaths);
        }

        #region Event Handlers

        /// <summary>
        /// Raised after the content is rendered, later than Window_Loaded. It passes the error
        /// provider its loaded notification with null event args.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            errorProvider.ErrorProviderLoaded(sender, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // The title is built from two resource strings in the form "name - label".
                this.Title = string.Format("{0} - {1}", Application.Current.Resources["Basic_AlgorithmName"].ToString(), Application.Current.Resources["configurationLabel"]).ToString();
                CreateFieldsEditor();
                // Set after the editors are bound, so the error provider watches the same object
                // they edit.
                errorProvider.DataContext = this._parameters;
                _isCreated = true;

            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string errorMessage = string.Empty;
            // First pass: Enterprise Library validation of _parameters against its declared rules.
            ValidationResults results = Microsoft.Practices.EnterpriseLibrary.Validation.Validation.Validate<VehicleDutiesBasicAlgorithmParameters>(_parameters);
            if (!results.IsValid)
            {
                MessageErrors.GetMessageErrors(Application.Current.Resources, results, ref _fieldsWithErrors, ref errorMessage);
                // Only a non-empty message keeps the window open; invalid results that produce no
                // message fall through to the second pass.
                if (!errorMessage.Equals(string.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, Resources)), errorMessage);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, Resources)), errorMessage);
                    }
                    this.Cursor = null;
                    return;
                }
            }

            try
            {
                this.Cursor = Cursors.Wait;
                // Second pass: the error provider's current errors for the bound fields, collected
                // into the cleared list.
                _fieldsWithErrors.Clear();
                errorMessage = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref _fieldsWithErrors);
                if (!errorMessage.Equals(string.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, Resources)), errorMessage);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, Resources)), errorMessage);
                    }

                    this.Cursor = null;
                    return;
                }
                // Reached only when neither pass produced a message. An exception raised anywhere
                // in this try is shown by the catch below, and the window stays open.
                _action.UpdateParameters();
                // This is the result a ShowDialog caller receives before reading Parameters.
                DialogResult = true;
                this.Close();
            }
            catch (Exception exception)
            {
                // Restores the cursor that was set to Wait at the top of the try.
                this.Cursor = null;
                Messages.ShowError(this, Title, exception.Message);
            }
        }

        /// <summary>
        /// Closes without calling UpdateParameters, so the action's update step never runs.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        #endregion
    }
}
