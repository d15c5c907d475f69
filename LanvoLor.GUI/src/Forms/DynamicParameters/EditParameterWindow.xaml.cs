/*
 * Lets the user create or edit one configured Parameter and keeps the parameter values stored for
 * it in step with its size and scope. The constructor wires a picker for the size-source parameter
 * and binds Escape to Cancel. WindowLoaded makes a new parameter when none was passed, sets the
 * checkboxes and tabs from the stored use type and dimension, binds every editor to the parameter
 * and records its starting Dimension, Scope and UseType. WindowContentRendered then hooks the
 * Name, Scope and UseType controls, whose handlers filter the use-type list and show the matching
 * tabs. btnOkClick writes the form back into the parameter, validates it, adds or removes
 * parameter values across the schedule or network to match the new size, and closes with
 * DialogResult true. Any other close goes through WindowClosing, which compares the change states
 * and either asks the user or cancels the pending world changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using Bennedik.Validation.Integration.WPF;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic.Config;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Converters;
using Dradetro.WPF.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dradetro.FieldValues.Gui;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Data;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    public partial class EditParameterWindow
    {
        #region Variables

        /// <summary>
        /// Parameter being edited. It is null when the window was built through the one-argument
        /// constructor; WindowLoaded then fills it with a fresh parameter from the document
        /// configuration, and every later handler assumes it is set.
        /// </summary>
        private Parameter _parameter;
        /// <summary>
        /// Backing value of IsReadOnly. SetFieldsEditor copies it into every field editor once,
        /// during WindowLoaded, so it must be set before the window loads to reach the editors.
        /// </summary>
        private bool _isReadOnly;
        /// <summary>
        /// Guards WindowLoaded so its setup (creating the parameter, subscribing to
        /// PropertyChanged, building the bindings) runs only on the first Loaded event; a second
        /// run would add a second subscription and a second set of bindings.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Display names of the fields that failed validation. btnOkClick clears and refills it on
        /// each check; ShowErrors reads its count to pick the singular or plural headline.
        /// </summary>
        private List<string> _fieldsWithErrors;
        /// <summary>
        /// Created in WindowLoaded from the document; btnEnumeratorRemove_Click uses it to ask
        /// whether an enumerator is in use before removing it.
        /// </summary>
        private ParameterAction _parameterAction;
        /// <summary>
        /// Document reached through glElements.GlWorld in the constructor. It supplies the
        /// configured parameters, the schedule (global values, driver duties, duty types, vehicle
        /// duties) and the network vehicle types, all of which hold parameter values.
        /// </summary>
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Kept for ConfirmExitWindow and for cancelling its world's changes when the window closes
        /// without OK.
        /// </summary>
        private readonly GlElements _glElements;

        #endregion

        #region Properties

        /// <summary>
        /// The setter changes the buttons at once, so InitializeComponent must already have run;
        /// the field editors only pick the value up when SetFieldsEditor runs in WindowLoaded.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }

            set
            {
                _isReadOnly = value;

                // Read-only mode hides OK and relabels Cancel with the close text from the
                // application resources; switching back restores the cancel text and shows OK
                // again.
                if (_isReadOnly)
                {
                    btnOk.Visibility = Visibility.Hidden;
                    btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
                }
                else
                {
                    btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
                    btnOk.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// True if this is the first level windows
        /// False if this is not the first level windows
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }

        /// <summary>
        /// If is new
        /// </summary>
        public bool IsNew { get; set; }

        #endregion

        #region Create / Edit

        /// <summary>
        /// New Form
        /// </summary>
        /// <param name="glElements"></param>
        public EditParameterWindow(GlElements glElements)
            : this(glElements, null)
        {
        }

        /// <summary>
        /// Dimension the parameter had when the window loaded; WindowLoaded overwrites this 0, and
        /// btnOkClick compares it with the saved Dimension to know how many parameter values to add
        /// or remove.
        /// </summary>
        private int? _startDimension = 0;
        /// <summary>
        /// Use type and scope as read at the end of WindowLoaded (both -1 until then);
        /// WindowClosing compares them with the current values to decide whether a new parameter
        /// was altered.
        /// </summary>
        private int? _startUpUseType = -1;
        private int? _startUpScope = -1;

        /// <summary>
        /// Edit Form
        /// </summary>
        /// <param name="glElements"></param>
        /// <param name="parameter"></param>
        public EditParameterWindow(GlElements glElements, Parameter parameter)
        {
            // Must come first: the IsReadOnly setter below touches btnOk and btnCancel, which
            // exist only once the XAML has been loaded.
            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.DynamicParameters);

            // A null parameter means create mode; the instance itself is only made in
            // WindowLoaded, where it is also bound to the editors.
            _parameter = parameter;
            IsReadOnly = false;

            _isCreated = false;
            _fieldsWithErrors = new List<string>();

            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;

            // The picker takes its list from GetAllDimensionParameters, so only VectorSize
            // parameters can be chosen as the size source of a vector.
            var picker = new ReferencePicker();

            picker.GetElementsCallback += GetAllDimensionParameters;
            
            // The picker is set on the field type reached through the static Parameter.EntityType,
            // not on the edited instance.
            var fieldDimension = (FTReference)Parameter.EntityType.GetField("DimensionParameter").FieldType;
            fieldDimension.Picker = picker;

            // Escape runs the same handler as the Cancel button, so closing by key also goes
            // through WindowClosing and its unsaved-change check.
            var cmd = new RoutedCommand();

            var k = new KeyGesture(Key.Escape);
            cmd.InputGestures.Add(k);

            CommandBindings.Add(new CommandBinding(
                cmd,
                btnCancelClick));       
        }

        /// <summary>
        /// Candidate list for the DimensionParameter picker: every configured parameter whose
        /// UseType is VectorSize, and, once _parameter exists, only those whose Scope equals its
        /// Scope. A parameter with a null UseType never equals the enum value and is left out.
        /// Example: with VectorSize parameters in the Global and DriverDuty scopes, a DriverDuty
        /// parameter being edited is offered only the DriverDuty one. The element and fieldname
        /// arguments are not read.
        /// </summary>
        private IEnumerable<IFieldValues> GetAllDimensionParameters(IFieldValues element, string fieldname)
        {
            Collection<IFieldValues> chilren = new Collection<IFieldValues>();

            // _parameter is null only before WindowLoaded creates it, so this unfiltered branch
            // applies only when the picker asks before the window has loaded.
            if (_parameter == null)
            {
                foreach (Parameter parameter in _glDocument.Config.Parameters)
                {
                    #region Parameter UseType VectorSize
                    
                    if (parameter.UseType == (int)ParameterUseType.VectorSize && parameter.UseType.HasValue)
                        chilren.Add(parameter);

                    #endregion
                }
            }
            else
            {
                foreach (Parameter parameter in _glDocument.Config.Parameters)
                {
                    #region Parameter UseType VectorSize and same Scope
                    
                    // Scopes are compared as nullable ints, so two parameters with a null Scope
                    // also count as the same scope.
                    if (parameter.UseType == (int)ParameterUseType.VectorSize && parameter.UseType.HasValue && 
                        parameter.Scope == _parameter.Scope)
                        chilren.Add(parameter);

                    #endregion
                }
            }

            return chilren;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Binds every editor on the form to _parameter, so it must run after WindowLoaded has set
        /// that field. Most editors write back on LostFocus; the two dimension-reference editors
        /// write on PropertyChanged, so a picked reference reaches the parameter at once.
        /// </summary>
        private void SetFieldsEditor()
        {
            #region Dimension Parameters Editors
            
            // feDimension picks the parameter whose default value gives the vector length and
            // feDimensionDelta an offset added to it, as computed in btnOkClick; both use a 180
            // left margin so their labels line up.
            feDimension.Field = _parameter.ElementType.GetField("DimensionParameter");
            feDimension.Element = _parameter;
            feDimension.IsReadOnly = _isReadOnly;
            feDimension.LeftMargin = 180;
            feDimension.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            
            feDimensionDelta.Field = _parameter.ElementType.GetField("DimensionParameterDelta");
            feDimensionDelta.Element = _parameter;
            feDimensionDelta.IsReadOnly = _isReadOnly;
            feDimensionDelta.LeftMargin = 180;
            feDimensionDelta.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            
            #endregion

            #region Editors
            
            // The three editors show different views of the same Parameter entity: the default
            // view and the views named viewNamesMessages and viewNamesGroup. All three bind
            // two-way, write on LostFocus and do not allow null.
            fieldsEditor.EntityType = Parameter.EntityType;
            fieldsEditor.Element = _parameter;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;

            fieldsEditorMessage.EntityType = Parameter.EntityType;
            fieldsEditorMessage.ViewName = "viewNamesMessages";
            fieldsEditorMessage.Element = _parameter;
            fieldsEditorMessage.AllowBinding = true;
            fieldsEditorMessage.AllowNull = false;
            fieldsEditorMessage.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditorMessage.BindingMode = BindingMode.TwoWay;
            fieldsEditorMessage.IsReadOnly = _isReadOnly;

            fieldsEditorGroup.EntityType = Parameter.EntityType;
            fieldsEditorGroup.ViewName = "viewNamesGroup";
            fieldsEditorGroup.Element = _parameter;
            fieldsEditorGroup.AllowBinding = true;
            fieldsEditorGroup.AllowNull = false;
            fieldsEditorGroup.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditorGroup.BindingMode = BindingMode.TwoWay;
            fieldsEditorGroup.IsReadOnly = _isReadOnly;

            #endregion

            #region Bindings

            // Min, Max and DefaultValue each get one binding, which is then attached either to the
            // masked time boxes or to the numeric up-down text, never to both.
            Binding bindingMin = new Binding("Min")
            {
                Source = _parameter,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay
            };

            Binding bindingMax = new Binding("Max")
            {
                Source = _parameter,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay
            };

            Binding bindingDefaultValue = new Binding("DefaultValue")
            {
                Source = _parameter,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay
            };

            #region Time

            // If the parameter is Time
            if (_parameter.IsTime)
            {
                // The converter shows the stored integer as hh:mm text and turns the text back
                // into an integer when the box loses focus; all three bindings use the same format
                // string.
                bindingMin.Converter = new IntTimeConverter();
                bindingMin.ConverterParameter = "hh:mm";
                bindingMax.Converter = new IntTimeConverter();
                bindingMax.ConverterParameter = "hh:mm";
                bindingDefaultValue.Converter = new IntTimeConverter();
                bindingDefaultValue.ConverterParameter = "hh:mm";

                maskedTextBoxTimeDefaultValue.SetBinding(TextBox.TextProperty, bindingDefaultValue);
                maskedTextBoxTimeMin.SetBinding(TextBox.TextProperty, bindingMin);
                maskedTextBoxTimeMax.SetBinding(TextBox.TextProperty, bindingMax);

                // A time parameter of type Calculation records its time flag in
                // cbIntTimeCalculation. Any other time parameter checks cbIntTime and calls its
                // click handler by hand, because setting IsChecked from code does not raise Click,
                // so the time grid would otherwise stay hidden.
                if (_parameter.UseType == (int)ParameterUseType.Calculation && _parameter.UseType.HasValue)
                {
                    cbIntTimeCalculation.IsChecked = true;
                }
                else
                {
                    cbIntTime.IsChecked = true;
                    cbIntTime_Click(cbIntTime, null);
                }
            }
            else
            {
                // Non-time parameters edit the same three values through the inner text boxes of
                // the numeric up-down controls.
                nudMin.TextValue.SetBinding(TextBox.TextProperty, bindingMin);
                nudMax.TextValue.SetBinding(TextBox.TextProperty, bindingMax);
                nudDefaultValue.TextValue.SetBinding(TextBox.TextProperty, bindingDefaultValue);

                cbIntTime.IsChecked = false;
            }

            #endregion

            #region Dimension

            // Dimension is bound two-way to the numeric control's text; btnOkClick still sets
            // Dimension from the vector checkboxes and nudDimension.Value when saving, so the
            // saved value follows the chosen layout.
            var bindingDimension = new Binding("Dimension")
            {
                Source = _parameter,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay
            };

            nudDimension.TextValue.SetBinding(TextBox.TextProperty, bindingDimension);

            #endregion

            var bindingIntTime = new Binding("IsTime")
            {
                Source = _parameter,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay
            };

            // SetBinding replaces the IsChecked value assigned above, so from here the checkbox
            // follows the parameter's IsTime and writes it back on LostFocus.
            cbIntTime.SetBinding(ToggleButton.IsCheckedProperty, bindingIntTime);

            #endregion
        }

        /// <summary>
        /// Create parameters when needed (Dimension > 1)
        /// </summary>
        /// <param name="dim"></param>
        private void CreateParametersValues(int dim)
        {
            // Used where every owner in the scope must get values, including owners that hold none
            // yet: a new vector parameter, or an existing fixed dimension that grew.
            CreateParametersValues(dim, true);
        }

        /// <summary>
        /// Create parameters when needed (Dimension > 1)
        /// </summary>
        /// <param name="dim"></param>
        /// <param name="isToStartCreation"></param>
        private void CreateParametersValues(int dim, bool isToStartCreation)
        {
            // Dimension can't have values inferior to 1
            if (dim < 1)
                return;

            // For each owner the scope covers (the schedule itself for Global, each driver duty,
            // duty type and vehicle duty of the schedule, each vehicle type of the network) dim
            // values are appended, indexed after the ones already there and holding the
            // parameter's DefaultValue. When isToStartCreation is false an owner with no values is
            // skipped, so only vectors that already exist grow. A scope outside the five cases
            // changes nothing.
            switch (_parameter.Scope)
            {
                case (int)ParameterScope.Global:
                    {
                        var existPvs = _glDocument.Schedule.GetParameterValueCount(_parameter);

                        // If IsToStartCreation or existsPvs != 0 then create correct number of parameters
                        if (isToStartCreation || existPvs != 0)
                        {
                            // A single existing value is the scalar form with a null index; giving
                            // it index 0 makes it the first vector element before the new ones are
                            // numbered from 1. Example: one value and dim 2 leave indexes 0, 1 and
                            // 2, three values in all.
                            if (existPvs == 1)
                            {
                                // Puts the non dimensioned parameter value with index == null
                                var pvs = _glDocument.Schedule.GetParametersValues(_parameter);
                                pvs[0].Index = 0;
                            }

                            // Creates the necessary parameter values (with correct index)
                            for (int i = existPvs; i < (dim + existPvs); ++i)
                            {
                                // Example: three existing values and dim 2 create indexes 3 and 4;
                                // the bound dim + existPvs keeps the number of new values equal to
                                // dim.
                                var pv = _glDocument.Schedule.CreateParameterValue();
                                pv.Parameter = _parameter;
                                pv.Index = i;
                                pv.Value = _parameter.DefaultValue;
                            }
                        }
                    }
                    break;

                // The same steps as the Global case, run for each driver duty with its own
                // existing count.
                case (int)ParameterScope.DriverDuty:
                    foreach (var driverDuty in _glDocument.Schedule.DriverDuties)
                    {
                        var existPvs = driverDuty.GetParameterValueCount(_parameter);

                        // If IsToStartCreation or existsPvs != 0 then create correct number of parameters
                        if (isToStartCreation || existPvs != 0)
                        {
                            if (existPvs == 1)
                            {
                                // Puts the non dimensioned parameter value with index == null
                                var pvs = driverDuty.GetParametersValues(_parameter);
                                pvs[0].Index = 0;
                            }

                            // Creates the necessary parameter values (with correct index)
                            for (int i = existPvs; i < (dim + existPvs); ++i)
                            {
                                var pv = driverDuty.CreateParameterValue();
                                pv.Parameter = _parameter;
                                pv.Index = i;
                                pv.Value = _parameter.DefaultValue;
                            }
                        }
                    }
                    break;

                // The same steps for each duty type of the schedule.
                case (int)ParameterScope.DutyType:
                    foreach (var driverDutyType in _glDocument.Schedule.DriverDutyTypes)
                    {
                        var existPvs = driverDutyType.GetParameterValueCount(_parameter);

                        // If IsToStartCreation or existsPvs != 0 then create correct number of parameters
                        if (isToStartCreation || existPvs != 0)
                        {
                            if (existPvs == 1)
                            {
                                // Puts the non dimensioned parameter value with index == null
                                var pvs = driverDutyType.GetParametersValues(_parameter);
                                pvs[0].Index = 0;
                            }

                            // Creates the necessary parameter values (with correct index)
                            for (int i = existPvs; i < (dim + existPvs); ++i)
                            {
                                var pv = driverDutyType.CreateParameterValue();
                                pv.Parameter = _parameter;
                                pv.Index = i;
                                pv.Value = _parameter.DefaultValue;
                            }
                        }
                    }
                    break;

                // The same steps for each vehicle duty of the schedule.
                case (int)ParameterScope.VehicleDuty:
                    foreach (var vehicleDuty in _glDocument.Schedule.VehicleDuties)
                    {
                        var existPvs = vehicleDuty.GetParameterValueCount(_parameter);

                        // If IsToStartCreation or existsPvs != 0 then create correct number of parameters
                        if (isToStartCreation || existPvs != 0)
                        {
                            if (existPvs == 1)
                            {
                                // Puts the non dimensioned parameter value with index == null
                                var pvs = vehicleDuty.GetParametersValues(_parameter);
                                pvs[0].Index = 0;
                            }

                            // Creates the necessary parameter values (with correct index)
                            for (int i = existPvs; i < (dim + existPvs); ++i)
                            {
                                var pv = vehicleDuty.CreateParameterValue();
                                pv.Parameter = _parameter;
                                pv.Index = i;
                                pv.Value = _parameter.DefaultValue;
                            }
                        }
                    }
                    break;
            
                // The same steps for each vehicle type, which live in the network rather than in
                // the schedule.
                case (int)ParameterScope.VehicleType:
                    foreach (var vehicleType in _glDocument.Network.VehicleTypes)
                    {
                        var existPvs = vehicleType.GetParameterValueCount(_parameter);

                        // If IsToStartCreation or existsPvs != 0 then create correct number of parameters
                        if (isToStartCreation || existPvs != 0)
                        {
                            if (existPvs == 1)
                            {
                                // Puts the non dimensioned parameter value with index == null
                                var pvs = vehicleType.GetParametersValues(_parameter);
                                pvs[0].Index = 0;
                            }

                            // Creates the necessary parameter values (with correct index)
                            for (int i = existPvs; i < (dim + existPvs); ++i)
                            {
                                var pv = vehicleType.CreateParameterValue();
                                pv.Parameter = _parameter;
                                pv.Index = i;
                                pv.Value = _parameter.DefaultValue;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Delete parameter values
        /// </summary>
        /// <param name="numberElementsToDelete"></param>
        private void DeleteParametersValues(int numberElementsToDelete)
        {
            // Mirror of CreateParametersValues: each owner in the scope loses its last
            // numberElementsToDelete values, and if exactly one is left its index is set back to
            // null, returning it to the scalar form. Example: three values with two removed leave
            // one value with a null index. Owners are asked to remove that many times whatever
            // they hold.
            switch (_parameter.Scope)
            {
                case (int)ParameterScope.Global:
                    for (int i = 0; i < numberElementsToDelete; ++i)
                    {
                        _glDocument.Schedule.RemoveLastParameterValue(_parameter);
                    }

                    // existPvs is declared in this first case and reused by the later cases, which
                    // share the switch block's scope.
                    int existPvs = _glDocument.Schedule.GetParameterValueCount(_parameter);

                    if (existPvs == 1)
                    {
                        var pvs = _glDocument.Schedule.GetParametersValues(_parameter);
                        pvs[0].Index = null;
                    }

                    break;
                // The other scopes repeat the Global steps for each of their owners, with the same
                // null-index rule for a lone remaining value.
                case (int)ParameterScope.DriverDuty:
                    foreach (var driverDuty in _glDocument.Schedule.DriverDuties)
                    {
                        for (int i = 0; i < numberElementsToDelete; ++i)
                        {
                            driverDuty.RemoveLastParameterValue(_parameter);
                        }

                        existPvs = driverDuty.GetParameterValueCount(_parameter);
                        if (existPvs == 1)
                        {
                            var pvs = driverDuty.GetParametersValues(_parameter);
                            pvs[0].Index = null;
                        }
                    }
                    break;
                case (int)ParameterScope.DutyType:
                    foreach (var driverDutyType in _glDocument.Schedule.DriverDutyTypes)
                    {
                        for (int i = 0; i < numberElementsToDelete; ++i)
                        {
                            driverDutyType.RemoveLastParameterValue(_parameter);
                        }

                        existPvs = driverDutyType.GetParameterValueCount(_parameter);
                        if (existPvs == 1)
                        {
                            var pvs = driverDutyType.GetParametersValues(_parameter);
                            pvs[0].Index = null;
                        }
                    }
                    break;
                case (int)ParameterScope.VehicleDuty:
                    foreach (var vehicleDuty in _glDocument.Schedule.VehicleDuties)
                    {
                        for (int i = 0; i < numberElementsToDelete; ++i)
                        {
                            vehicleDuty.RemoveLastParameterValue(_parameter);
                        }

                        existPvs = vehicleDuty.GetParameterValueCount(_parameter);
                        if (existPvs == 1)
                        {
                            var pvs = vehicleDuty.GetParametersValues(_parameter);
                            pvs[0].Index = null;
                        }
                    }
                    break;
                case (int)ParameterScope.VehicleType:
                    foreach (var vehicleType in _glDocument.Network.VehicleTypes)
                    {
                        for (int i = 0; i < numberElementsToDelete; ++i)
                        {
                            vehicleType.RemoveLastParameterValue(_parameter);
                        }

                        existPvs = vehicleType.GetParameterValueCount(_parameter);
                        if (existPvs == 1)
                        {
                            var pvs = vehicleType.GetParametersValues(_parameter);
                            pvs[0].Index = null;
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Events

        #region Windows

        /// <summary>
        /// Shows the collected errors and tells the caller to stop. An empty string returns false;
        /// any other text opens an info dialog and returns true. The headline uses the singular
        /// resource when _fieldsWithErrors holds exactly one field and the plural one otherwise,
        /// filled with the field names, and the full error text goes into the details. errors must
        /// not be null, since Equals is called on it.
        /// </summary>
        private bool ShowErrors(string errors)
        {
            // If errors not empty
            if (!errors.Equals(string.Empty))
            {
                if (_fieldsWithErrors.Count == 1)
                {
                    Messages.ShowInfoWithDetails(
                       this,
                       Title,
                       string.Format(
                           Application.Current.Resources["parameter_editParameterHasError"].ToString(),
                           Utils.GetFieldsErrorMessage(_fieldsWithErrors)),
                           errors);
                }
                else
                {
                    Messages.ShowInfoWithDetails(
                       this,
                       Title,
                       string.Format(
                           Application.Current.Resources["parameter_editParameterHasErrors"].ToString(),
                           Utils.GetFieldsErrorMessage(_fieldsWithErrors)),
                           errors);
                }
                return true;
            }

            return false;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // The setup below runs only on the first Loaded event.
            if (!_isCreated)
            {
                // The four numeric controls share the LabelForegroundBrush resource; nudDimension
                // is set to whole numbers because it holds a vector length.
                var numericUpDownControlLabelForeground = (Brush)Application.Current.Resources["LabelForegroundBrush"];
                nudDefaultValue.LabelForeground = numericUpDownControlLabelForeground;
                nudMin.LabelForeground = numericUpDownControlLabelForeground;
                nudMax.LabelForeground = numericUpDownControlLabelForeground;
                nudDimension.LabelForeground = numericUpDownControlLabelForeground;
                nudDimension.IsDecimal = false;

                _parameterAction = new ParameterAction(_glDocument);
                
                // Create mode: the dimension control starts at 2 with 2 as its minimum, and a new
                // parameter is made in the document configuration; Scope and UseType stay
                // editable.
                if (_parameter == null)
                {
                    nudDimension.Value = 2;
                    nudDimension.MinValue = 2;
                    
                    _parameter = _glDocument.Config.CreateParameter();
                }
                else
                {
                    // For an existing Value parameter the stored Dimension chooses the checkboxes:
                    // null means a vector sized from another parameter, 1 a plain value with
                    // nudDimension primed to 2 for when a vector is turned on, and anything larger
                    // a vector of that fixed size.
                    if (_parameter.UseType == (int)ParameterUseType.Value)
                    {
                        #region Dimension

                        if (_parameter.Dimension == (int?)null)
                        {
                            cbVector.IsChecked = true;
                            cbFixedSize.IsChecked = false;
                        }
                        else if (_parameter.Dimension == 1)
                        {
                            cbVector.IsChecked = false;
                            cbFixedSize.IsChecked = true;
                            nudDimension.Value = 2;
                        }
                        else
                        {
                            cbSizeFromParameter.IsChecked = false;
                            cbVector.IsChecked = cbFixedSize.IsChecked = true;
                            nudDimension.Value = _parameter.Dimension.Value;
                        }

                        // The three click handlers are called by hand with null arguments because
                        // setting IsChecked from code does not raise Click; they set the panels'
                        // enabled state and visibility to match. cbSizeFromParameter_Click runs
                        // last, so its setting of nudDimension wins.
                        cbVector_Click(null, null);
                        cbFixedSize_Click(null, null);
                        cbSizeFromParameter_Click(null, null);
                        #endregion
                    }
                    else 
                    {
                        // Other use types hide the value tab. VectorSize also hides the vector
                        // group; Enumerator shows its own tab in place of the procedure tab, with
                        // the grid on the parameter's enumerators.
                        tabItemValue.Visibility = Visibility.Collapsed;
                        tabItemProcedure.Visibility = Visibility.Visible;

                        switch (_parameter.UseType)
                        {
                            case (int)ParameterUseType.VectorSize:
                                groupBoxVector.Visibility = Visibility.Collapsed;
                                break;
                            case (int)ParameterUseType.Enumerator:
                                tabItemProcedure.Visibility = Visibility.Collapsed;
                                tabItemEnumerator.Visibility = Visibility.Visible;
                                dataGridEnumItems.ItemsSource = _parameter.Enumerators;
                                break;
                        }
                    }

                    // An existing parameter keeps its Scope and UseType; ScopeSelectionChanged
                    // checks this list before it enables the use-type combo.
                    fieldsEditor.FieldsDisabled.Add("Scope");
                    fieldsEditor.FieldsDisabled.Add("UseType");
                }
                #region Binding

                // Lets the DimensionParameter picker refresh when Scope changes, since
                // GetAllDimensionParameters filters by scope.
                _parameter.PropertyChanged += Parameter_PropertyChanged;

                #endregion

                // Recorded before the editors are bound, so it holds the Dimension the parameter
                // had on opening.
                _startDimension = _parameter.Dimension;

                SetFieldsEditor();
                // procedureControl gets the document, the parameter and this window to edit the
                // Procedure text; btnOkClick later calls its Validate and reads its Procedure.
                procedureControl.Start(_glDocument, _parameter, this);

                // errorProvider and gridMain both take the parameter as data context, so the
                // errors MessageErrors reads in btnOkClick come from these bindings.
                errorProvider.DataContext = _parameter;

                Binding bindingDatacontext = new Binding() { Source = _parameter };
                gridMain.SetBinding(DataContextProperty, bindingDatacontext);

                _isCreated = true;

                // If base parameter
                if (_parameter != null && _parameter.IsBaseParameter)
                {
                    // A base parameter keeps its title, name, description, use type and group, and
                    // the whole spValue panel is disabled.
                    fieldsEditor.FieldsDisabled.Add("Title");
                    fieldsEditor.FieldsDisabled.Add("Name");
                    fieldsEditor.FieldsDisabled.Add("Description");
                    fieldsEditor.FieldsDisabled.Add("UseType");
                    fieldsEditorGroup.FieldsDisabled.Add("Group");

                    spValue.IsEnabled = false;
                }

                // Captured last, once the parameter exists and the editors are bound;
                // WindowClosing compares these with the current Scope and UseType.
                _startUpScope = _parameter.Scope;
                _startUpUseType = _parameter.UseType;
            }
        }

        /// <summary>
        /// Hooks the inner controls of the Name, Scope and UseType editors, reached through their
        /// ControlChild, sets up the use-type list and evens out the numeric label widths.
        /// </summary>
        private void WindowContentRendered(object sender, EventArgs e)
        {
            fieldsEditor.SetFirstControlFocused();
            errorProvider.ErrorProviderLoaded(sender, null);

            var fieldName = fieldsEditor.GetFieldEditor("Name");

            // Only a TextBox gets the space-stripping handler; any other control leaves Name as
            // typed.
            if (fieldName.ControlChild is TextBox)
            {
                ((TextBox)fieldName.ControlChild).TextChanged += TxtName_TextChanged;
            }

            var cbScope = fieldsEditor.GetFieldEditor("Scope");

            // The scope combo's handler resets the use type and swaps the use-type filter whenever
            // the user picks another scope.
            if (cbScope.ControlChild is ComboBox)
            {
                ((ComboBox)cbScope.ControlChild).SelectionChanged += cbScope_SelectionChanged;
            }

            var fieldUseType = fieldsEditor.GetFieldEditor("UseType");
            if (fieldUseType.ControlChild is ComboBox)
            {
                var cbValues = (ComboBox)fieldUseType.ControlChild;

                cbValues.SelectionChanged += CbUseTypeSelectionChanged;

                // A new parameter starts with the DriverDuty filter on the use-type list. An
                // existing one replays the scope handler without resetting the selection (false)
                // and the use-type handler, so the filter and the visible tabs match the stored
                // values.
                if (IsNew)
                {
                    ICollectionView cv = CollectionViewSource.GetDefaultView(cbValues.Items);
                    cv.Filter = FilterDutyUseType;
                }
                else
                {
                    ScopeSelectionChanged((ComboBox)cbScope.ControlChild, false);
                    UseTypeSelectionChanged(cbValues);
                }
            }

            // Assign to all numericUpDown the biggest LabelWidth of the three NumericUpDown Controls
            double labelWidth = nudDefaultValue.LabelWidth;

            // Example: label widths 80 (default), 95 (max) and 70 (min) give all three a width of
            // 95, so their inputs line up.
            if (nudMax.LabelWidth > labelWidth)
            {
                labelWidth = nudMax.LabelWidth;
            }

            if (nudMin.LabelWidth > labelWidth)
            {
                labelWidth = nudMin.LabelWidth;
            }

            nudDefaultValue.LabelWidth = labelWidth;
            nudMin.LabelWidth = labelWidth;
            nudMax.LabelWidth = labelWidth;
        }

        /// <summary>
        /// Removes every space from the name as it is typed and puts the caret at the end of the
        /// text, even when the edit was in the middle. Example: typing "a b" leaves "ab".
        /// </summary>
        private void TxtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox txt = (TextBox)sender;
                txt.Text = txt.Text.Replace(" ", string.Empty);
                txt.CaretIndex = txt.Text.Length;
            }
        }

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // DialogResult tells an OK-driven close apart from every other close, because
            // btnOkClick sets it to true before it calls Close.
            if (DialogResult != true) // Check if btnOk was pressed
            {
                // Moving focus to Cancel makes the control that held it lose focus, which pushes
                // any pending LostFocus binding into the parameter before the changes are checked.
                btnCancel.Focus();

                bool isToShowUndoMessage = false;
                bool hasChanges = false;

                // Verify if the FieldsEditor had changes
                foreach (IChangeable ch in _parameter.Changeables)
                {
                    // Only State changeables are inspected; GetValues is called on each before its
                    // StateValues are read.
                    if (ch is State)
                    {
                        var state = (State)ch;

                        state.GetValues();

                        for (int i = 0; i < state.StateValues.Length; ++i)
                        {
                            // Check changes only if !isNew or (IsNew and the changes are not on scope or userType)
                            if (!IsNew || !(i == Parameter.ScopeFieldIndex || i == Parameter.UseTypeFieldIndex))
                            {

                                // A new parameter skips the Scope and UseType slots here, because
                                // their changes are judged against the start-up values below; an
                                // existing parameter checks every slot.
                                StateValue sv = state.StateValues[i];

                                // A field counts as changed only if IsChanged reports it and the
                                // old and current values really differ: one null and the other
                                // not, or both set and not Equals. An edit that ends on the
                                // starting value is not counted.
                                if (sv != null && sv.IsChanged())
                                {
                                    object oldValue = sv.GetOld<object>();
                                    object currentValue = sv.Get<object>();

                                    // If one of the values is null and the other isn't or
                                    // If they're not null and not equals
                                    if (((oldValue == null && currentValue != null) ||
                                         (oldValue != null && currentValue == null)) ||
                                        (oldValue != null && currentValue != null && (!oldValue.Equals(currentValue))))
                                    {
                                        hasChanges = true;
                                        // break leaves only the field loop; the remaining State
                                        // changeables are still visited.
                                        break;
                                    }
                                }
                            } // end check changes
                        }

                        // Show undo message if the initial values of UseType and Scope are not the same
                        isToShowUndoMessage = !_startUpUseType.Equals(_parameter.UseType) || !_startUpScope.Equals(_parameter.Scope);
                    }
                }

                // Show undo message if the values were modified
                if ((IsNew && isToShowUndoMessage) || hasChanges)
                {
                    // Asks the user, through ConfirmExitWindow, when a new parameter's scope or
                    // use type moved from the loaded values or any field really changed; its
                    // result becomes e.Cancel and so decides whether the window stays open.
                    e.Cancel = _glElements.ConfirmExitWindow(this, Title, _parameter, IsFirstLevelWindow);
                }
                else
                {
                    // With nothing worth keeping, the world's pending changes are cancelled
                    // without asking.
                    _glElements.GlWorld.CancelChanges();
                }
            }
        }

        /// <summary>
        /// Change Scope Binding with dimension parameter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Parameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A scope change refreshes feDimension's references, so the picker list follows the
            // new scope.
            if (e.PropertyName == "Scope")
            {
                feDimension.UpdateReferences();
            }
        }

        /// <summary>
        /// Shows the controls that fit the selected use type. The selected value is turned back
        /// into an enum item through the application resources. Value and VectorSize use the value
        /// tab, Enumerator the enumerator tab, and every other type the procedure tab. Nothing
        /// changes while no value is selected.
        /// </summary>
        private void UseTypeSelectionChanged(ComboBox cb)
        {
            object selected = cb.SelectedValue;

            EntityType type = Parameter.EntityType;

            FTEnum ft = (FTEnum)type.GetField("UseType").FieldType;

            if (selected != null)
            {
                IEnumItem item = ft.GetItem(Application.Current.Resources, selected.ToString());

                // Enum values are compared as nullable ints, so an item with a null Value matches
                // none of the three flags and falls to the procedure branch.
                bool isValue = (item.Value == (int?)ParameterUseType.Value);
                bool isVectorSize = (item.Value == (int?)ParameterUseType.VectorSize);
                bool isEnumerator = (item.Value == (int?)ParameterUseType.Enumerator);

                if (isValue || isVectorSize)
                {
                    tabItemProcedure.Visibility = Visibility.Collapsed;
                    tabItemValue.Visibility = Visibility.Visible;
                    tabItemEnumerator.Visibility = Visibility.Collapsed;

                    groupBoxMessage.Visibility = Visibility.Collapsed;

                    // VectorSize also hides the time checkbox and the default value, since
                    // btnOkClick saves it as a plain number with no default from the form.
                    if (isVectorSize)
                    {
                        cbIntTime.Visibility = Visibility.Collapsed;
                        groupBoxVector.Visibility = Visibility.Collapsed;

                        nudDefaultValue.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        cbIntTime.Visibility = Visibility.Visible;
                        groupBoxVector.Visibility = Visibility.Visible;

                        nudDefaultValue.Visibility = Visibility.Visible;
                    }

                    // The calculation-only checkboxes are hidden for both value-tab types.
                    cbIsVectorCalculation.Visibility = Visibility.Collapsed;
                    cbIntTimeCalculation.Visibility = Visibility.Collapsed;
                }
                else 
                if (isEnumerator)
                {
                    groupBoxMessage.Visibility = Visibility.Collapsed;

                    tabItemValue.Visibility = Visibility.Collapsed;
                    tabItemProcedure.Visibility = Visibility.Collapsed;
                    tabItemEnumerator.Visibility = Visibility.Visible;

                    groupBoxMessage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Among the procedure types, Calculation shows the two calculation checkboxes
                    // and Validation shows the message group.
                    cbIsVectorCalculation.Visibility = cbIntTimeCalculation.Visibility = (item.Value == (int?)ParameterUseType.Calculation) ? Visibility.Visible : Visibility.Collapsed;
                    groupBoxMessage.Visibility = (item.Value == (int?)ParameterUseType.Validation) ? Visibility.Visible : System.Windows.Visibility.Collapsed;

                    tabItemProcedure.Visibility = Visibility.Visible;
                    tabItemValue.Visibility = Visibility.Collapsed;

                    tabItemEnumerator.Visibility = Visibility.Collapsed;

                    cbIntTime.Visibility = Visibility.Visible;
                }

                // Applied after every branch, so the vector group is hidden for VectorSize only
                // and shown for all other types, including Enumerator and the procedure types.
                groupBoxVector.Visibility = isVectorSize ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void CbUseTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // User changes of the use-type combo go through the shared method;
            // WindowContentRendered calls it directly for an existing parameter.
            ComboBox cbUseTypes = (ComboBox)sender;

            UseTypeSelectionChanged(cbUseTypes);
        }

        /// <summary>
        /// The selected scope is read as the combo index plus one, so index 0 is taken as
        /// ParameterScope value 1. For each scope the use-type combo is enabled unless UseType is
        /// in FieldsDisabled, its selection is reset to the first entry when isToSetSelectedIndex
        /// is true, and its list view gets that scope's filter. The group editor is visible only
        /// for Global. An index matching no case changes nothing.
        /// </summary>
        private void ScopeSelectionChanged(ComboBox scopeComboBox, bool isToSetSelectedIndex)
        {
            FieldEditor useTypeField = fieldsEditor.GetFieldEditor("UseType");
            ComboBox cbUseTypes = (ComboBox)useTypeField.ControlChild;

            ICollectionView cv = CollectionViewSource.GetDefaultView(cbUseTypes.Items);
                                            
            switch((ParameterScope)scopeComboBox.SelectedIndex + 1)
            {
                case ParameterScope.DriverDuty:
                    {
                        if (!fieldsEditor.FieldsDisabled.Contains("UseType"))
                        {
                            cbUseTypes.IsEnabled = true;
                        }

                        if (isToSetSelectedIndex)
                        {
                            // Needed in case of the ParameterUseType is Value
                            // select first Element from options
                            cbUseTypes.SelectedIndex = 0;
                        }

                        // DriverDuty admits Value, Calculation, Validation, VectorSize and
                        // Enumerator.
                        cv.Filter = FilterDutyUseType;
                        fieldsEditorGroup.Visibility = Visibility.Collapsed;
                    }
                    break;
                case ParameterScope.DutyType:
                    {
                        if (!fieldsEditor.FieldsDisabled.Contains("UseType"))
                        {
                            cbUseTypes.IsEnabled = true;
                        }
                        
                        if (isToSetSelectedIndex)
                        {
                            // Needed in case of the ParameterUseType is Value
                            // select first Element from options
                            cbUseTypes.SelectedIndex = 0;
                        }

                        // DutyType admits only Value, VectorSize and Enumerator.
                        cv.Filter = FilterDutyTypeUseType;
                        fieldsEditorGroup.Visibility = Visibility.Collapsed;
                    }
                    break;
                case ParameterScope.Global:
                    {
                        if (!fieldsEditor.FieldsDisabled.Contains("UseType"))
                        {
                            cbUseTypes.IsEnabled = true;
                        }

                        if (isToSetSelectedIndex)
                        {
                            // Needed in case of the ParameterUseType is Value
                            // select first Element from options
                            cbUseTypes.SelectedIndex = 0;
                        }
                        
                        // Global admits the DutyType set and is the only scope that shows the
                        // group editor, matching btnOkClick, which keeps Group only for Global.
                        cv.Filter = FilterGlobalUseType;
                        fieldsEditorGroup.Visibility = Visibility.Visible;
                    }
                    break;
                case ParameterScope.VehicleDuty:
                    {
                        if (!fieldsEditor.FieldsDisabled.Contains("UseType"))
                        {
                            cbUseTypes.IsEnabled = true;
                        }

                        if (isToSetSelectedIndex)
                        {
                            // Needed in case of the ParameterUseType is Value
                            // select first Element from options
                            cbUseTypes.SelectedIndex = 0;
                        }
                        
                        // VehicleDuty admits the same five use types as DriverDuty.
                        cv.Filter = FilterVehicleDutyUseType;
                        fieldsEditorGroup.Visibility = Visibility.Collapsed;
                    }
                    break;
                case ParameterScope.VehicleType:
                    {
                        if (!fieldsEditor.FieldsDisabled.Contains("UseType"))
                        {
                            cbUseTypes.IsEnabled = true;
                        }

                        if (isToSetSelectedIndex)
                        {
                            // Needed in case of the ParameterUseType is Value
                            // select first Element from options
                            cbUseTypes.SelectedIndex = 0;
                        }
                        
                        // VehicleType admits the same five use types as DriverDuty.
                        cv.Filter = FilterVehicleTypeUseType;
                        fieldsEditorGroup.Visibility = Visibility.Collapsed;
                    }
                    break;
            }
        }

        private void cbScope_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbScope = (ComboBox)sender;

            // A scope change by the user also resets the use type to the first entry (true).
            ScopeSelectionChanged(cbScope, true);
        }

        #region Filters

        /// <summary>
        /// Filter DriverDutyTypes
        /// </summary>
        private bool FilterDutyTypeUseType(object obj)
        {
            // The combo items are compared with the label resources themselves: each enum item's
            // LabelKey is looked up in the application resources and compared with == on object,
            // which compares references, so an item matches only if it is that very resource
            // object. Items whose label matches no enum item are hidden. DutyType admits Value,
            // VectorSize and Enumerator.
            FTEnum fT = (FTEnum)FT.Enum("ParameterUseType");
            foreach (var itemAux in fT.EnumItems)
            {
                var item = Application.Current.Resources[itemAux.LabelKey];

                if (item != null && item == obj)
                {
                    switch (itemAux.Name)
                    {
                        case "Value":
                        case "VectorSize":
                        case "Enumerator":
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Filter DriverDuties
        /// </summary>
        private bool FilterDutyUseType(object obj)
        {
            // Same matching as FilterDutyTypeUseType, also admitting Calculation and Validation.
            FTEnum fT = (FTEnum)FT.Enum("ParameterUseType");
            foreach (var itemAux in fT.EnumItems)
            {
                var item = Application.Current.Resources[itemAux.LabelKey];

                if (item != null && item == obj)
                {
                    switch (itemAux.Name)
                    {
                        case "Value":
                        case "Calculation":
                        case "Validation":
                        case "VectorSize":
                        case "Enumerator":
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Filter Global scope 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterGlobalUseType(object obj)
        {
            // Global scope admits exactly the DutyType set.
            return FilterDutyTypeUseType(obj);
        }

        /// <summary>
        /// Filter VehicleDuty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterVehicleDutyUseType(object obj)
        {
            // Same matching and the same five use types as FilterDutyUseType.
            FTEnum fT = (FTEnum)FT.Enum("ParameterUseType");
            foreach (var itemAux in fT.EnumItems)
            {
                var item = Application.Current.Resources[itemAux.LabelKey];

                if (item != null && item == obj)
                {
                    switch (itemAux.Name)
                    {
                        case "Value":
                        case "Calculation":
                        case "Validation":
                        case "VectorSize":
                        case "Enumerator":
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Filter VehicleType
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterVehicleTypeUseType(object obj)
        {
            // Same matching and the same five use types as FilterDutyUseType.
            FTEnum fT = (FTEnum)FT.Enum("ParameterUseType");
            foreach (var itemAux in fT.EnumItems)
            {
                var item = Application.Current.Resources[itemAux.LabelKey];

                if (item != null && item == obj)
                {
                    switch (itemAux.Name)
                    {
                        case "Value":
                        case "Calculation":
                        case "Validation":
                        case "VectorSize":
                        case "Enumerator":
                            return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #endregion
        
        #region Button OK / Cancel

        /// <summary>
        /// Try to save the parameter when button Ok is clicked
        /// </summary>
        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            // Writes the form into the parameter for its use type, validates it, aligns the stored
            // parameter values with the new size and closes with DialogResult true. Any early
            // return leaves the window open with the values already written on the parameter; any
            // exception is shown by GistErrors.GenericError and the window stays open.
            try
            {
                // Taking focus pushes the last LostFocus binding into the parameter before its
                // values are read.
                btnOk.Focus();

                // Get the old DimensionParameterDelta value
                int? oldDimensionParamenterDeltaValue = _parameter.DimensionParameterDelta;

                // Each branch sets the fields its use type needs and clears several it does not
                // use.
                switch (_parameter.UseType)
                {
                    #region Value

                    case (int)ParameterUseType.Value:
                        
                        {
                            #region Global

                            // Only Global parameters keep a group; every other scope is saved with
                            // Group 0.
                            if (_parameter.Scope != (int?)ParameterScope.Global)
                                _parameter.Group = 0;

                            #endregion

                            // Time values are read from the masked boxes as hh:mm and stored as
                            // integers through IntTimeConverter, the same conversion the bindings
                            // use; otherwise the numeric controls' values are taken.
                            if (cbIntTime.IsChecked == true)
                            {
                                IntTimeConverter itConverter = new IntTimeConverter();

                                _parameter.DefaultValue = itConverter.ConvertTimeToInt(maskedTextBoxTimeDefaultValue.Text, "hh:mm");
                                _parameter.Min = itConverter.ConvertTimeToInt(maskedTextBoxTimeMin.Text, "hh:mm");
                                _parameter.Max = itConverter.ConvertTimeToInt(maskedTextBoxTimeMax.Text, "hh:mm");

                                _parameter.IsTime = true;
                            }
                            else
                            {
                                _parameter.DefaultValue = nudDefaultValue.Value;
                                _parameter.Min = nudMin.Value;
                                _parameter.Max = nudMax.Value;
                                _parameter.IsTime = false;
                            }

                            #region Dimension

                            // Three layouts: a vector sized from another parameter stores
                            // Dimension null with the delta from feDimensionDelta, while
                            // DimensionParameter is already set by its PropertyChanged-bound
                            // editor; a fixed-size vector stores nudDimension's value and drops
                            // both size references; no vector stores Dimension 1.
                            if (cbVector.IsChecked == true)
                            {
                                if (cbSizeFromParameter.IsChecked == true)
                                {
                                    string value = feDimensionDelta.GetValue().ToString();

                                    // An empty delta keeps the DimensionParameterDelta the
                                    // parameter already had.
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        _parameter.DimensionParameterDelta = Convert.ToInt32(value);
                                    }

                                    _parameter.Dimension = null;
                                }
                                else
                                {
                                    if (nudDimension.Value != null)
                                    {
                                        // The cast to int drops any fraction; WindowLoaded sets
                                        // nudDimension to whole numbers. A null Value leaves
                                        // Dimension as it was.
                                        _parameter.Dimension = (int)nudDimension.Value.Value;
                                    }
                                    _parameter.DimensionParameter = null;
                                    _parameter.DimensionParameterDelta = null;
                                }
                            }
                            else
                            {
                                _parameter.Dimension = 1;
                            }
                            #endregion

                            _parameter.Procedure = string.Empty;
                        }
                        break;

                    #endregion

                    #region VectorSize

                    // A VectorSize parameter is saved as a single number: never time, Dimension 1
                    // and no procedure.
                    case (int)ParameterUseType.VectorSize:
                        {
                            #region Global

                            if (_parameter.Scope != (int?)ParameterScope.Global)
                                _parameter.Group = 0;

                            #endregion

                            _parameter.DefaultValue = nudDefaultValue.Value;
                            _parameter.Min = nudMin.Value;
                            _parameter.Max = nudMax.Value;
                            _parameter.IsTime = false;
                            _parameter.Dimension = 1;
                            _parameter.Procedure = string.Empty;
                        }
                        break;

                    #endregion
                    
                    #region Enumerator

                    case (int)ParameterUseType.Enumerator:
                        {
                            // An enumerator parameter needs at least one item; without one the
                            // window shows a message and stays open, before any validation runs.
                            if (_parameter.Enumerators.Count == 0)
                            {
                                Messages.ShowInfo(this, Title, Application.Current.Resources["parameter_Enumerator_EnumeratorsEmpty"].ToString());
                                return; // can t create a parameter of enumerator type without enumerators
                            }
                            else
                            {
                                // Enumerator parameters keep no range, size, procedure or group.
                                _parameter.Min = null;
                                _parameter.Max = null;
                                _parameter.Dimension = null;
                                _parameter.DimensionParameter = null;
                                _parameter.DimensionParameterDelta = null;
                                _parameter.Procedure = string.Empty;
                                _parameter.Group = 0;                                
                            }
                        }
                        break;

                    #endregion

                    #region Procedure

                    default:
                        {

                            // Only Calculation takes its time flag from cbIntTimeCalculation;
                            // other procedure types keep IsTime as it is.
                            if (_parameter.UseType == (int)ParameterUseType.Calculation)
                                _parameter.IsTime = (bool)cbIntTimeCalculation.IsChecked;

                            // Procedure types keep only the procedure text; values, range,
                            // Dimension and group are cleared.
                            _parameter.DefaultValue = null;
                            _parameter.Min = null;
                            _parameter.Max = null;
                            _parameter.Dimension = null;
                            _parameter.Group = 0;

                            // If procedureControl.Validate fails the window stays open without the
                            // rest of the validation.
                            if (procedureControl.Validate())
                            {
                                _parameter.Procedure = procedureControl.Procedure;
                            }
                            else
                            {
                                return;
                            }
                        }
                        break;

                    #endregion
                }

                #region Validation

                // Two passes: binding errors from errorProvider are shown and stopped on first;
                // then the Enterprise Library validation of the parameter and the duplicate-name
                // check are gathered into one message.
                _fieldsWithErrors.Clear();
                string fieldsErrors = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref _fieldsWithErrors);

                if (ShowErrors(fieldsErrors))
                {
                    return;
                }
                
                string errosString = string.Empty;

                // The validation attributes on Parameter are checked against the values just
                // written above.
                ValidationResults results = Microsoft.Practices.EnterpriseLibrary.Validation.Validation.Validate(_parameter);

                if (!results.IsValid)
                {
                    MessageErrors.GetMessageErrors(Application.Current.Resources, results, ref _fieldsWithErrors, ref errosString);
                }

                #region CheckParameters
                // Two parameters may share a name only across different scopes; each clash in the
                // same scope appends the message and the Name field once more.
                foreach (var parameter in _glDocument.Config.Parameters)
                {
                    if (parameter != _parameter)
                    {
                        if (parameter.Name == _parameter.Name && parameter.Scope == _parameter.Scope)
                        {
                            errosString += Application.Current.Resources["Domain_Parameter_Name_ExistsInScope"].ToString();
                            _fieldsWithErrors.Add(MessageErrors.GetFieldName(_parameter, "Name", Application.Current.Resources));
                        }
                    }
                }
                #endregion

                if (ShowErrors(errosString))
                {
                    return;
                }

                #endregion

                #region Save
                
                #region Update ParameterValues
                // Parameter values are aligned only after validation has passed. A fixed Dimension
                // is handled here with CreateParametersValues or DeleteParametersValues; a vector
                // sized by DimensionParameter is handled in the else branch.
                if (_parameter.Dimension != (int?)null)
                {
                    if (IsNew)
                    {
                        // A new scalar parameter gets exactly one value with a null index per
                        // owner in its scope, holding DefaultValue; a null Scope creates nothing.
                        if (_parameter.Dimension == 1)
                        {
                            if (((ParameterScope?)_parameter.Scope) != null)
                            {
                                switch ((ParameterScope)_parameter.Scope)
                                {
                                    case ParameterScope.Global:
                                        var pv = _glDocument.Schedule.CreateParameterValue();
                                        pv.Parameter = _parameter;
                                        pv.Index = null;
                                        pv.Value = _parameter.DefaultValue;
                                        break;

                                    case ParameterScope.DriverDuty:
                                        foreach (var driverDuty in _glDocument.Schedule.DriverDuties)
                                        {
                                            var driverPv = driverDuty.CreateParameterValue();
                                            driverPv.Parameter = _parameter;
                                            driverPv.Index = null;
                                            driverPv.Value = _parameter.DefaultValue;
                                        }
                                        break;

                                    case ParameterScope.DutyType:
                                        foreach (var driverDutyType in _glDocument.Schedule.DriverDutyTypes)
                                        {
                                            var driverTypePv = driverDutyType.CreateParameterValue();
                                            driverTypePv.Parameter = _parameter;
                                            driverTypePv.Index = null;
                                            driverTypePv.Value = _parameter.DefaultValue;
                                        }
                                        break;

                                    case ParameterScope.VehicleDuty:
                                        foreach (var vehicleDuty in _glDocument.Schedule.VehicleDuties)
                                        {
                                            var vehiclePv = vehicleDuty.CreateParameterValue();
                                            vehiclePv.Parameter = _parameter;
                                            vehiclePv.Index = null;
                                            vehiclePv.Value = _parameter.DefaultValue;
                                        }
                                        break;

                                    case ParameterScope.VehicleType:
                                        foreach (var vehicleType in _glDocument.Network.VehicleTypes)
                                        {
                                            var vehicleTypePv = vehicleType.CreateParameterValue();
                                            vehicleTypePv.Parameter = _parameter;
                                            vehicleTypePv.Index = null;
                                            vehicleTypePv.Value = _parameter.DefaultValue;
                                        }
                                        break;
                                }
                            }
                        }
                        else if (_parameter.Dimension > 1)
                        {
                            // A new fixed-size vector gets Dimension values per owner, indexed
                            // from 0 to Dimension - 1.
                            CreateParametersValues((int)_parameter.Dimension);
                        }
                    }
                    else
                    {
                        // Check if the dimension changed
                        if (_parameter.Dimension != _startDimension && _startDimension.HasValue)
                        {
                            // Only the size difference is added or removed. Example: going from 1
                            // to 3 gives a difference of 2, so the scalar value gets index 0 and
                            // indexes 1 and 2 are added; going from 3 back to 1 removes two and
                            // sets the remaining index to null. When the parameter opened with a
                            // null Dimension nothing is added or removed here.
                            var dimensionDiff = Math.Abs((int)_startDimension - (int)_parameter.Dimension);

                            if (_parameter.Dimension < _startDimension)
                            {
                                DeleteParametersValues(dimensionDiff);
                            }
                            else
                            {
                                CreateParametersValues(dimensionDiff);
                            }
                        }
                    }
                }
                else 
                    if (_parameter.DimensionParameter != null)
                    {
                        if (IsNew)
                        {
                            // A new parameter gets values only when its size parameter has the
                            // same scope. The length is the size parameter's DefaultValue,
                            // converted to int, plus the delta (0 when null), computed only when
                            // both default values are set. Example: a default of 4 and a delta of
                            // 1 give five values per owner. Convert.ToInt32 rounds a fraction to
                            // the nearest integer and a tie to the even one, so 2.5 gives 2.
                            if (_parameter.DimensionParameter.Scope == _parameter.Scope)
                            {
                                int? oldDimensionValue = null;

                                if (_parameter.DimensionParameter != null && _parameter.DefaultValue != null &&
                                        _parameter.DimensionParameter.DefaultValue != null)
                                {
                                    int oldDimensionParameterDeltaValue = _parameter.DimensionParameterDelta ?? 0;
                                    oldDimensionValue = Convert.ToInt32((double)_parameter.DimensionParameter.DefaultValue) + oldDimensionParameterDeltaValue;
                                }

                                if (oldDimensionValue != null)
                                    CreateParametersValues((int)oldDimensionValue);
                            }
                        }
                        else
                        {
                            // Check if the value of the dimension changed
                            if (oldDimensionParamenterDeltaValue != (int?)null 
                                || !(_parameter.DimensionParameterDelta > 0))
                            {
                                // For an existing parameter only a change of the delta is applied.
                                // Example: a delta raised from 1 to 3 adds two values, but only to
                                // owners that already hold values (false); lowered from 3 to 1 it
                                // removes two from each owner.
                                if (oldDimensionParamenterDeltaValue != _parameter.DimensionParameterDelta)
                                {
                                    var deltaDiff = Math.Abs((int)oldDimensionParamenterDeltaValue - (int)_parameter.DimensionParameterDelta);

                                    if (_parameter.DimensionParameterDelta < oldDimensionParamenterDeltaValue)
                                    {
                                        DeleteParametersValues(deltaDiff);
                                    }
                                    else
                                    {
                                        CreateParametersValues(deltaDiff, false);
                                    }
                                }
                            }
                        }
                    }
                #endregion

                // Only a first-level window confirms the world's changes here; a nested window
                // leaves that to the window that opened it.
                if (IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                // DialogResult true marks the close as saved, so WindowClosing skips its change
                // check.
                DialogResult = true;
                Close();
                #endregion
            }
            catch (Exception ex)
            {
                // Errors from any step above are reported with this window as owner.
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// When button Cancel is clicked
        /// </summary>
        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            // The close goes through WindowClosing, which asks about or cancels the unsaved
            // changes.
            Close();
        }
       
        #endregion

        #region Vector
        
        /// <summary>
        /// Enable the vector panel when the checkbox is chacked. 
        /// Otherwise it is disabled.
        /// </summary>
        private void cbVector_Click(object sender, RoutedEventArgs e)
        {
            // WindowLoaded calls this with null arguments, so it reads the checkbox directly
            // rather than the sender; IsChecked.Value needs a non-null check state.
            vectorPanel.IsEnabled = cbVector.IsChecked.Value;
        }

        /// <summary>
        /// Enable the numericUpDown when the checkbox is chacked. 
        /// Otherwise it is disabled.
        /// </summary>
        private void cbFixedSize_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the fixed-size option; cbSizeFromParameter_Click can re-enable
            // nudDimension afterwards.
            nudDimension.IsEnabled = cbFixedSize.IsChecked.Value;
        }

        /// <summary>
        /// To focus MaskedTextBox 
        /// </summary>
        private void MaskedTextBoxTime_Initialized(object sender, EventArgs e)
        {
            // Each masked time box takes focus as soon as it is initialized.
            TextBox txt = (TextBox)sender;
            txt.Focus();
        }

        #endregion

       
        #region Time
        /// <summary>
        /// Enabled or disable the fields that are default, min and max when IsTime is checkec or not
        /// </summary>
        private void cbIntTime_Click(object sender, RoutedEventArgs e)
        {
            // Also called by hand from SetFieldsEditor. Checking swaps the numeric controls for
            // the time grid; when the default box is empty all three boxes get the empty mask text
            // "__:__", and only the default box is tested.
            if (cbIntTime.IsChecked == true)
            {
                if (maskedTextBoxTimeDefaultValue.Text == string.Empty)
                {
                    maskedTextBoxTimeDefaultValue.Text = "__:__";
                    maskedTextBoxTimeMin.Text = "__:__";
                    maskedTextBoxTimeMax.Text = "__:__";
                }

                gridIntTime.Visibility = Visibility.Visible;

                nudDefaultValue.Visibility = Visibility.Collapsed;
                nudMin.Visibility = Visibility.Collapsed;
                nudMax.Visibility = Visibility.Collapsed;

            }
            else
            {
                gridIntTime.Visibility = Visibility.Collapsed;

                nudDefaultValue.Visibility = Visibility.Visible;
                nudMin.Visibility = Visibility.Visible;
                nudMax.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Setting of size

        /// <summary>
        /// Enabled or disable feDimensions when sizeFromParameter is checkec or not
        /// </summary>
        private void cbSizeFromParameter_Click(object sender, RoutedEventArgs e)
        {
            // Size from parameter swaps nudDimension for the two reference editors. Unchecking
            // also enables nudDimension, overriding cbFixedSize_Click when WindowLoaded calls the
            // two in order.
            if (cbSizeFromParameter.IsChecked == true)
            {
                nudDimension.Visibility = Visibility.Collapsed;

                feDimension.Visibility = Visibility.Visible;
                feDimensionDelta.Visibility = Visibility.Visible;
            }
            else
            {
                nudDimension.Visibility = Visibility.Visible;
                nudDimension.IsEnabled = true;

                feDimension.Visibility = Visibility.Collapsed;
                feDimensionDelta.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        private void tabItemProcedure_GotFocus(object sender, RoutedEventArgs e)
        {
            // The procedure tab passes focus on to the procedure text box.
            procedureControl.txtProcedure.Focus();
        }

        /// <summary>
        /// Add a new enumerator
        /// </summary>
        private void btnEnumeratorAdd_Click(object sender, RoutedEventArgs e)
        {
            // An empty name adds nothing. The new enumerator gets its value from GetNextValue
            // after it is created and before its Value is set; reassigning ItemsSource refreshes
            // the grid, and the name box is cleared for the next entry.
            if (!string.IsNullOrEmpty(txtEnumeratorName.Text))
            {
                var parameterEnumerator = _parameter.CreateParameterEnumerator();
                parameterEnumerator.Name = txtEnumeratorName.Text;
                parameterEnumerator.Value = GetNextValue(_parameter);

                dataGridEnumItems.ItemsSource = _parameter.Enumerators;

                txtEnumeratorName.Text = string.Empty;
            }
        }

        /// <summary>
        /// Remove a enumerator
        /// </summary>
        private void btnEnumeratorRemove_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a selection. For a saved parameter an enumerator that
            // ParameterAction reports as used is kept, and the message names it.
            if (dataGridEnumItems.SelectedIndex != -1)
            {
                var parameterEnumerator = (ParameterEnumerator)dataGridEnumItems.SelectedValue;

                if (!_parameter.IsNew && _parameterAction.IsUsed(_parameter, parameterEnumerator))
                {
                    Messages.ShowInfo(this, Title, String.Format(Application.Current.Resources["parameterEnumerator_CannotDeleteEnumItem"].ToString(), parameterEnumerator.Name));
                    return;
                }

                _parameter.RemoveParameterEnumerator(parameterEnumerator);

                dataGridEnumItems.ItemsSource = _parameter.Enumerators;
            }

        }
        #endregion

        #region Private

        /// <summary>
        /// Finds a value for a new enumerator by walking the items in order with an expected value
        /// starting at 1. A null value counts as the expected one, and the first item above the
        /// expected value returns that value; otherwise the last value seen is returned. Examples:
        /// values 1, 3, null return 2; values 1, 2, null return 3; an empty list returns 0. The
        /// argument hides the _parameter field of the same name.
        /// </summary>
        private int GetNextValue(Parameter _parameter)
        {
            int lastValue = 0;
            int nextValue = 1;

            foreach (ParameterEnumerator parameterEnumerator in _parameter.Enumerators)
            {
                if (parameterEnumerator.Value != null)
                {
                    lastValue = (int)parameterEnumerator.Value;
                }
                else // can only exist one null
                {
                   lastValue = nextValue;
                }

                if (lastValue > nextValue)
                {
                    return nextValue;
                }

                nextValue++;
            }

            return lastValue; // last + 1
        }
        #endregion
    }
}
