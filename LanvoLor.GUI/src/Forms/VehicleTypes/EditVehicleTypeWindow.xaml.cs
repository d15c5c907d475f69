/*
 * Edits one vehicle type in a modal dialog made of a generic fields editor bound two-way to the
 * entity, an energy-source combo box, and a list of dynamic parameter values. On the first load it
 * creates a vehicle type if none was given, wires the editors and bindings, and snapshots the
 * parameter values by Id. OK validates in two stages and then writes the working parameter values
 * back into the entity, creating new ones or overwriting existing ones, and confirms world changes
 * when the window is first-level. Cancel, Escape and any other close without a true DialogResult
 * compare the working list with the snapshot and with the fields editor, then let
 * ConfirmExitWindow decide whether the window may close. IsNew, IsFirstLevelWindow and IsReadOnly
 * should be set before the window is shown, because the load, OK and closing paths read them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.GUI.Forms.DynamicParameters;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.VehicleTypes {
    public partial class EditVehicleTypeWindow : Window {
        #region Atributos

        /// <summary>
        /// When the constructor receives null this stays null until WindowLoaded creates a new
        /// vehicle type. On OK for a new window that is not first-level, it is replaced by the
        /// network's last vehicle type.
        /// </summary>
        private VehicleType _vehicleType;

        private bool _isReadOnly;
        private bool _isCreated;
        /// <summary>
        /// Filled by the validators, which receive it by ref, with the names of fields in error. It
        /// is cleared at the start of each OK, and its count selects the singular or plural
        /// message.
        /// </summary>
        private List<string> _fieldsWithErrors;

        private VehicleTypeAction _vehicleTypeAction;

        private readonly GlDocument _glDocument;

        private readonly GlElements _glElements;

        /// <summary>
        /// Replaced in WindowLoaded by the list returned from SetParametersValues. That list is the
        /// working copy edited in the UI and is only copied into the entity on OK.
        /// </summary>
        private BindingList<ParameterValue> _parametersValues = new BindingList<ParameterValue>();

        /// <summary>
        /// Maps each parameter value Id to its value as loaded. Window_Closing reads it both by key
        /// and by position.
        /// </summary>
        private OrderedDictionary _previousParametersValues;
        #endregion

        #region Propriedades

        public bool IsReadOnly {
            get { return _isReadOnly; }
            // Only the buttons react here: OK is hidden and Cancel is relabelled as Close.
            // fieldsEditor receives the flag only in SetFieldsEditor during load, so changing it
            // after load leaves the fields editable.
            set {
                _isReadOnly = value;

                if (_isReadOnly) {
                    btnOk.Visibility = Visibility.Hidden;
                    btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
                }
                else {
                    btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
                    btnOk.Visibility = Visibility.Visible;
                }
            }
        }

        public VehicleType VehicleType {
            get { return _vehicleType; }
        }

        public bool IsFirstLevelWindow { get; set; }

        public bool IsNew { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Passing null makes WindowLoaded create a new vehicle type on the network.
        /// </summary>
        public EditVehicleTypeWindow(GlElements glElements)
            : this(glElements, null) {
        }

        public EditVehicleTypeWindow(GlElements glElements, VehicleType vehicleType) {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.VehicleTypes);

            _vehicleType = vehicleType;

            // Going through the setter rather than the field gives the buttons their localized
            // labels at construction.
            IsReadOnly = false;

            _isCreated = false;

            _fieldsWithErrors = new List<string>();

            _glDocument = glElements.GlWorld.GlDocument;

            _glElements = glElements;

            Closing += Window_Closing;

            //setting escape key closing even if it isn't the last visible window
            RoutedCommand routedCommand = new RoutedCommand();
            KeyGesture keyGesture = new KeyGesture(Key.Escape);
            routedCommand.InputGestures.Add(keyGesture);
            // Escape is routed to btnCancelClick, so it takes the same path as the Cancel button,
            // including the rollback of first-level changes. This works regardless of which window
            // is focused last.
            CommandBindings.Add(new CommandBinding(routedCommand, btnCancelClick));
        }

        #endregion

        #region Metodos

        #region Gerais

        private void SetFieldsEditor() {
            fieldsEditor.EntityType = VehicleType.EntityType;
            fieldsEditor.Element = _vehicleType;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            // With LostFocus as the trigger, an edit reaches the entity only when its control
            // loses focus, which is why OK and Closing move focus to a button before reading the
            // values.
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;
        }

        #endregion

        #region Eventos

        private void WindowLoaded(object sender, RoutedEventArgs e) {
            if (!_isCreated) {
                _vehicleTypeAction = new VehicleTypeAction(_glDocument);

                if (_vehicleType == null) {
                    _vehicleType = _glDocument.Network.CreateVehicleType();
                }

                // Fields Editor
                SetFieldsEditor();

                DynamicParametersUtils dynamicParametersUtils = new DynamicParametersUtils(_glDocument, ParameterScope.VehicleType);
                // The entity's parameter values are passed sorted by Id, and the list built from
                // them becomes the working copy.
                _parametersValues = dynamicParametersUtils.SetParametersValues(this, _vehicleType.ParametersValues.OrderBy(parameterValue => parameterValue.Id).ToList(), dynamicParametersListControl);


                //Setting datacontext for the validator
                ErrorProvider.DataContext = _vehicleType;
                Binding binding = new Binding { Source = _vehicleType };
                gridMain.SetBinding(DataContextProperty, binding);

                _isCreated = true;

                // An empty first entry is added once, and only if at least one parameter
                // qualifies, so a choice of no energy source is offered. If none qualify, the
                // combo box stays empty.
                bool firstTime = true;

                //get all parameters that are in the leftmost drop down
                foreach (Domain.Config.Parameter parameter in _glDocument.Config.Parameters) {
                    // A parameter qualifies only if it has network scope, is in the energy-source
                    // group, has float use type and is not a time parameter.
                    if (parameter.Scope == (int)ParameterScope.Network && parameter.Group == (int)ParameterGroup.EnergySource
                        && parameter.UseType == (int)ParameterUseType.Float && !parameter.IsTime) {
                        if (firstTime) {
                            cbEnergySource.Items.Add(string.Empty);
                            firstTime = false;
                        }
                        cbEnergySource.Items.Add(parameter);
                    }
                }

                cbEnergySource.DisplayMemberPath = "Title";
                cbEnergySource.SelectedValuePath = "Id";
                // SelectedItem is bound two-way to EnergySource through EnergySourceConverter,
                // with the document passed as the converter parameter, and updates on lost focus
                // like the fields editor.
                Binding bindingSelectedItem = new Binding("EnergySource") { Source = _vehicleType, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, Mode = BindingMode.TwoWay, Converter = new EnergySourceConverter(), ConverterParameter = _glDocument };
                cbEnergySource.SetBinding(Selector.SelectedItemProperty, bindingSelectedItem);

                //used to check if parameters values were changed
                _previousParametersValues = new OrderedDictionary();
                // The snapshot is taken in the entity's own order, not sorted by Id.
                // Window_Closing compares it by position with the working list.
                foreach (ParameterValue parameterValue in _vehicleType.ParametersValues) {
                    _previousParametersValues.Add(parameterValue.Id, parameterValue.Value);
                }
            }
        }

        private void WindowContentRendered(object sender, EventArgs e) {
            fieldsEditor.SetFirstControlFocused();
            // The label column is sized to the fields editor's left margin so the two line up.
            labelColumn.Width = new GridLength(fieldsEditor.LeftMargin);

            ErrorProvider.ErrorProviderLoaded(sender, null);
        }

        private void btnOkClick(object sender, RoutedEventArgs e) {
            try {
                // Hack for error provider validates late bindings
                btnOk.Focus();

                //Validate Light Params for the UI
                _fieldsWithErrors.Clear();
                string errorMessage = string.Empty;
                dynamicParametersListControl.Validate(_parametersValues, ref errorMessage, ref _fieldsWithErrors);

                // The first stage checks the dynamic parameters. Errors there only warn, and a No
                // answer aborts the OK while Yes continues to the binding check.
                if (!errorMessage.Equals(string.Empty)) {
                    // Some Fields has errors
                    bool showMessage;
                    if (_fieldsWithErrors.Count == 1) {
                        // The resource text contains a literal backslash-n sequence, which is
                        // turned into a real line break for the message box.
                        showMessage = Messages.ShowYesNoWithDetails(this, Title, string.Format(Application.Current.Resources["driverDuty_editDriverDutyHasErrorContinue"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace("\\n", Environment.NewLine), errorMessage);
                    }
                    else {
                        showMessage = Messages.ShowYesNoWithDetails(this, Title, string.Format(Application.Current.Resources["driverDuty_editDriverDutyHasErrorsContinue"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace("\\n", Environment.NewLine), errorMessage);
                    }
                    if (!showMessage) {
                        return;
                    }
                }

                #region GistValidationMessage
                // The second stage reads binding errors from ErrorProvider. These block saving
                // entirely: an information message is shown and the window stays open.
                errorMessage = MessageErrors.GetMessageErrors(Application.Current.Resources, ErrorProvider, ref _fieldsWithErrors);
                if (!errorMessage.Equals(string.Empty)) {
                    if (_fieldsWithErrors.Count == 1) {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["vehicleType_editVehicleTypeHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errorMessage);
                    }
                    else {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["vehicleType_editVehicleTypeHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errorMessage);
                    }

                    return;
                }
                #endregion

                if (IsNew) {
                    // For a new vehicle type in a window that is not first-level, the entity is
                    // passed through VehicleTypeAction.Edit and then re-read as the network's last
                    // vehicle type, so the parameter values below are attached to that instance.
                    if (!IsFirstLevelWindow) {
                        _vehicleTypeAction.Edit(_vehicleType);
                        _vehicleType = _glDocument.Network.GetLastVehicleType();
                    }

                    //add light params values to the back end
                    foreach (ParameterValue parameterValue in _parametersValues) {
                        ParameterValue newParameterValue = _vehicleType.CreateParameterValue();
                        newParameterValue.Parameter = parameterValue.Parameter;
                        newParameterValue.Index = parameterValue.Index;
                        newParameterValue.Value = parameterValue.Value;
                    }
                }
                else {
                    foreach (ParameterValue parameterValue in _parametersValues) {
                        // An item with a World already belongs to the entity, so the value with
                        // the same Id is found and overwritten. An item without a World was added
                        // in this dialog, so a new value is created. For example, a working item
                        // with Id 7 and a World updates the entity's value with Id 7.
                        if (parameterValue.World != null) {
                            int paramValueId = parameterValue.Id;
                            ParameterValue paramValue = _vehicleType.ParametersValues.First(pv => pv.Id == paramValueId);
                            if (paramValue != null) {
                                paramValue.Parameter = parameterValue.Parameter;
                                paramValue.Index = parameterValue.Index;
                                paramValue.Value = parameterValue.Value;
                            }
                        }
                        else {
                            ParameterValue paramValue = _vehicleType.CreateParameterValue();
                            paramValue.Parameter = parameterValue.Parameter;
                            paramValue.Index = parameterValue.Index;
                            paramValue.Value = parameterValue.Value;
                        }
                    }
                }
                // Only a first-level window confirms the world changes here.
                if (IsFirstLevelWindow) {
                    _glDocument.World.ConfirmChanges();
                }

                // DialogResult is set to true before Close so that Window_Closing skips the
                // unsaved-changes prompt.
                DialogResult = true;
                Close();
            }
            catch (Exception exception) {
                // Any exception is reported through GistErrors, and the window stays open.
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Cancel closes, which still runs the unsaved-changes check in Window_Closing, and then
        /// rolls back world changes only on a first-level window that really closed.
        /// </summary>
        private void btnCancelClick(object sender, RoutedEventArgs e) {
            Close();

            if (IsFirstLevelWindow && !IsVisible) {
                _glDocument.World.CancelChanges();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            //Hack for error provider validates late bindings
            if (DialogResult != true) {
                // Check it any of the controls was changed
                bool isChanged = false;

                //first check if some parameter value was added or removed
                if (_previousParametersValues.Count != _parametersValues.Count) {
                    isChanged = true;
                }
                else if (_vehicleType.ParametersValues.Count != 0) {
                    //check for every parameter if its value was modified, if it is a new parameter, we don't count it as modified
                    for (int i = 0; i < _parametersValues.Count; i++) {
                        bool parameterValueExists = _previousParametersValues.Contains(_parametersValues[i].Id);
                        double? previousValue = _parametersValues[i].Value;

                        //the explicit convertion is necessary in the case of the value being -1
                        double? newValue = (double?)_previousParametersValues[i];

                        if (previousValue != newValue) {
                            if (parameterValueExists) {
                                isChanged = true;
                            }
                        }
                    }
                }

                // These field names are left out of the fields editor's change check.
                List<string> excludeList = new List<string>() { "Name", "Autonomy", "Cost", "AverageSpeed", "Consumption", "Emissions", "EnergySource" };
                isChanged |= fieldsEditor.IsChanged(excludeList);
                // Moving focus pushes any pending LostFocus binding before the exit confirmation
                // looks at the entity.
                btnCancel.Focus();
                // When ConfirmExitWindow returns true, the close is cancelled and the window stays
                // open. btnCancelClick then sees it still visible and does not roll back.
                e.Cancel = _glElements.ConfirmExitWindow(this, Title, _vehicleType, IsFirstLevelWindow, isChanged);
                if (!e.Cancel) {
                    // The handler is detached from the parameter list control only when the close
                    // actually goes ahead.
                    dynamicParametersListControl.OnParameterValueChanged -= DynamicVectorSizeParameterChanged;
                }
            }
        }

        private void DynamicVectorSizeParameterChanged(ParameterValue parameterValue) {
            // Passes the changed value, the config parameters, the vehicle-type scope and the
            // working list to the list control's method of the same name, which may update the
            // working list.
            dynamicParametersListControl.DynamicVectorSizeParameterChanged(parameterValue, _glDocument.Config.Parameters, (int)ParameterScope.VehicleType, _parametersValues);
        }

    #endregion

    #endregion
  }

	
}
