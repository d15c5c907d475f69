/*
 * Dialog for creating or editing a driver duty type's fields and its dynamic parameter values. The
 * constructor only stores state. WindowLoaded runs its setup once: it creates the action object,
 * makes a temporary-id entity when none was passed, binds the fields editor and the parameter list
 * control, and snapshots the current parameter values. Window_Closing compares current values with
 * that snapshot to decide whether to ask before discarding. The OK handler validates warnings and
 * then errors before writing anything. It then either adds a new entity and copies the on-screen
 * parameter values onto it, or synchronises an existing entity's values by adding, updating and
 * removing. Only a first-level window confirms the world changes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.WPF.UI.Controls;
using System.Windows;
using System.Windows.Data;
using LanvoLor.Domain.Schedule;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using System.ComponentModel;
using Dradetro.FieldValues;
using LanvoLor.Domain;
using System.Collections.Specialized;
using LanvoLor.GUI.Forms.DynamicParameters;
using LanvoLor.GUI.Help;
namespace LanvoLor.GUI.Forms.DriverDutyTypes
{
    /// <summary>
    /// Interaction logic for EditDriverDutyTypeWindow.xaml
    /// </summary>
    public partial class EditDriverDutyTypeWindow : Window
    {
        /// <summary>
        /// Stays null when the window is built without an entity until WindowLoaded creates one.
        /// For a new item it is replaced after saving by the schedule's last driver duty type.
        /// </summary>
        private DriverDutyType _driverDutyType;
        private bool _isReadOnly;
        /// <summary>
        /// Guards WindowLoaded so its setup, including the event subscription and the snapshot,
        /// runs once even if Loaded fires again.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Shared by ref with both validation passes in the OK handler and cleared at the start of
        /// each attempt.
        /// </summary>
        private List<string> _fieldsWithErrors;
        private DriverDutyTypeAction _driverDutyTypeAction;
        private readonly GlDocument _glDocument;
        private readonly GlElements _glElements;
        private string _previousName;
        /// <summary>
        /// Keyed by parameter value Id, holding each value as it was at load time; Window_Closing
        /// reads it to detect edits.
        /// </summary>
        private OrderedDictionary _previousParametersValues;

        #region IsReadOnly Property
        /// <summary>
        /// Determines if the window is read-only
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                // The fields editor copies _isReadOnly only in SetFieldsEditor, so its read-only
                // state follows the value held when the window loads. This setter itself only
                // switches the buttons.
                _isReadOnly = value;

                if (_isReadOnly)
                {
                    // Read-only mode hides OK and relabels Cancel with the resource text for
                    // Close.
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
        #endregion

        #region DriverDutyType Property
        /// <summary>
        /// Gets the DriverDutyType
        /// </summary>
        public DriverDutyType DriverDutyType
        {
            get
            {
                return _driverDutyType;
            }
        }
        #endregion

        #region IsFirstLevelWindow Property
        /// <summary>
        /// Determines if it is the first level window
        /// </summary>
        public bool IsFirstLevelWindow
        {
            get;
            set;
        }
        #endregion

        #region IsNew Property
        /// <summary>
        /// Determines if it is a new driver duty type
        /// </summary>
        public bool IsNew
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Ctor
        /// </summary>
        public EditDriverDutyTypeWindow(GlElements glElements) :
            this(glElements, null)
        {
        }

        /// <summary>
        /// WindowLoaded replaces this list with the one returned by SetParametersValues. The Allow
        /// and Raise settings made in the constructor apply to this initial list.
        /// </summary>
        private BindingList<ParameterValue> _parametersValues = new BindingList<ParameterValue>();
        /// <summary>
        /// Filled by DynamicVectorSizeParameterChanged.
        /// </summary>
        private Dictionary<ParameterValue, double?> _changedVectorSizeParameter = new Dictionary<ParameterValue, double?>();

        /// <summary>
        /// driverDutyType may be null; an entity is then created in WindowLoaded. glElements is
        /// dereferenced at once to reach the document.
        /// </summary>
        public EditDriverDutyTypeWindow(GlElements glElements, DriverDutyType driverDutyType)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.DriverDutyTypes);

            _driverDutyType = driverDutyType;
            IsReadOnly = false;
            _isCreated = false;
            _fieldsWithErrors = new List<string>();
            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;

            _parametersValues.AllowEdit = true;
            _parametersValues.AllowNew = true;
            _parametersValues.AllowRemove = true;
            _parametersValues.RaiseListChangedEvents = true;

            // Escape is routed to btnCancelClick, so it closes through Close and gets the same
            // discard check in Window_Closing.
            var escPressed = new System.Windows.Input.RoutedCommand();
            var gestureEscPressed = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Escape);
            escPressed.InputGestures.Add(gestureEscPressed);
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(escPressed, btnCancelClick));
        }
        #endregion

        #region SetFieldsEditor
        /// <summary>
        /// Sets the driver duty type controls
        /// </summary>
        private void SetFieldsEditor()
        {
            // Binding is TwoWay with LostFocus updates, so an edit reaches the entity only when
            // its control loses focus. The OK handler and Window_Closing move focus first for this
            // reason.
            this.fieldsEditorDriverDutyType.EntityType = DriverDutyType.EntityType;
            this.fieldsEditorDriverDutyType.Element = _driverDutyType;
            this.fieldsEditorDriverDutyType.AllowBinding = true;
            this.fieldsEditorDriverDutyType.AllowNull = false;
            this.fieldsEditorDriverDutyType.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            this.fieldsEditorDriverDutyType.BindingMode = BindingMode.TwoWay;
            this.fieldsEditorDriverDutyType.IsReadOnly = _isReadOnly;
        }

        #endregion

        #region Events

        #region Window_Loaded

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                _driverDutyTypeAction = new DriverDutyTypeAction(_glDocument);

                // The new entity gets a temporary id from the document. IsNew is not set here; the
                // OK handler chooses between adding and updating from IsNew alone.
                if (_driverDutyType == null)
                {
                    int tempId = _glDocument.GetTemporaryNextNewId("DriverDutyType");
                    _driverDutyType = new DriverDutyType(tempId);
                }

                SetFieldsEditor();

                DynamicParametersUtils dynamicParametersUtils = new DynamicParametersUtils(_glDocument, ParameterScope.DutyType);
                // Stored values are passed in Id order. The returned list is the working set that
                // the OK handler writes back to the entity.
                _parametersValues = dynamicParametersUtils.SetParametersValues(this, _driverDutyType.ParametersValues.OrderBy(parameterValue => parameterValue.Id).ToList(), this.dynamicParametersListControl);
                // This handler is removed in Window_Closing only when a close without OK is not
                // cancelled.
                this.dynamicParametersListControl.OnParameterValueChanged += DynamicVectorSizeParameterChanged;

                this.errorProvider.DataContext = _driverDutyType;

                // Layout is applied under the key "editDriverDutyType", and Window_Closing saves
                // it under the same key.
                GLWindowDefinitions.ApplyGLWindowDefinitions("editDriverDutyType", this, this.dynamicParametersListControl.Parameters);

                _previousName = _driverDutyType.Name;
                // Capacity comes from the current count. OrderedDictionary.Add throws on a
                // duplicate Id, so every stored value must have a distinct Id.
                _previousParametersValues = new OrderedDictionary(_driverDutyType.ParametersValues.Count());

                foreach (ParameterValue parameterValue in _driverDutyType.ParametersValues)
                {
                    _previousParametersValues.Add(parameterValue.Id, parameterValue.Value);
                }

                _isCreated = true;
            }
        }

        #endregion

        #region Window_ContentRendered

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Runs after rendering, so the first control can take focus and the error provider
            // sees the built controls.
            this.fieldsEditorDriverDutyType.SetFirstControlFocused();
            this.errorProvider.ErrorProviderLoaded(sender, null);
        }

        #endregion

        #region Window_Closing

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Window definitions are saved on every close attempt, including OK and closes the
            // user later cancels.
            GLWindowDefinitions.UpdateGLWindowDefinitions("editDriverDutyType", this, this.dynamicParametersListControl.Parameters);

            // btnOkClick sets DialogResult before closing, so a confirmed save skips the discard
            // prompt. Moving focus to btnCancel commits a pending LostFocus edit before IsChanged
            // is checked.
            if (DialogResult != true)
            {
                btnCancel.Focus();

                Boolean parameterValueChanged = false;

                // A count difference alone marks a change. For example, three values loaded and
                // one added on screen gives 4 against 3.
                if (_parametersValues.Count != _previousParametersValues.Count)
                {
                    parameterValueChanged = true;
                }
                else
                {
                    // With equal counts, the entity's own values are compared with the snapshot.
                    // The OrderedDictionary indexer yields null for an unknown Id, and that case
                    // is ignored through parameterValueElemExists. For example, Id 7 loaded as 2.0
                    // and now 3.0 counts as a change.
                    foreach (ParameterValue parameterValue in _driverDutyType.ParametersValues)
                    {
                        Boolean parameterValueElemExists = _previousParametersValues.Contains(parameterValue.Id);
                        double? newValue = parameterValue.Value;
                        double? oldValue = (double?)_previousParametersValues[(object)parameterValue.Id];

                        if (newValue != oldValue)
                        {
                            if (parameterValueElemExists)
                            {
                                parameterValueChanged = true;
                            }
                        }
                    }
                }

                Boolean hasChanged = false;

                // Name is excluded from the fields editor's change check, so a Name-only edit does
                // not by itself trigger the prompt.
                List<string> fieldsExceptions = new List<string> { "Name" };
                hasChanged = this.fieldsEditorDriverDutyType.IsChanged(fieldsExceptions);

                hasChanged = hasChanged || parameterValueChanged;

                // ConfirmExitWindow's answer becomes e.Cancel; true keeps the window open.
                e.Cancel = _glElements.ConfirmExitWindow(this, Title, DriverDutyType,
                    IsFirstLevelWindow, hasChanged);

                if (!e.Cancel)
                {
                    this.dynamicParametersListControl.OnParameterValueChanged -= DynamicVectorSizeParameterChanged;
                }
            }
        }

        #endregion

        #region btnOkClick

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving focus commits any pending LostFocus edit before validation reads the
                // values.
                btnOk.Focus();

                _fieldsWithErrors.Clear();

                //Fields validation for showing fields warnings
                string messageDetailFields = string.Empty;
                // The first pass collects warnings on the working parameter values; the user may
                // choose to save anyway. The singular or plural resource is chosen from the number
                // of fields, and literal \n sequences in the resource become real newlines.
                this.dynamicParametersListControl.Validate(_parametersValues, ref messageDetailFields, ref _fieldsWithErrors);

                if (!messageDetailFields.Equals(string.Empty))
                {
                    bool shouldContinue;
                    if (_fieldsWithErrors.Count == 1)
                    {
                        shouldContinue = Messages.ShowYesNoWithDetails(this,
                            Title, string.Format(Application.Current.Resources["driverDutyType_editDriverDutyTypeHasErrorContinue"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace(@"\n", Environment.NewLine), messageDetailFields);
                    }
                    else
                    {
                        shouldContinue = Messages.ShowYesNoWithDetails(this,
                            Title, string.Format(Application.Current.Resources["driverDutyType_editDriverDutyTypeHasErrorsContinue"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace(@"\n", Environment.NewLine), messageDetailFields);
                    }

                    if (!shouldContinue)
                    {
                        return;
                    }
                }

                //Fields validation for showing fields errors
                messageDetailFields = MessageErrors.GetMessageErrors(Application.Current.Resources, this.errorProvider, ref _fieldsWithErrors);

                if (!messageDetailFields.Equals(string.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["driverDutyType_editDriverDutyTypeHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageDetailFields);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["driverDutyType_editDriverDutyTypeHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageDetailFields);
                    }

                    return;
                }

                if (IsNew)
                {
                    // After Edit, _driverDutyType is re-pointed to what GetLastDriverDutyType
                    // returns. Parameter values are then created on that object, not on the
                    // temporary one.
                    _driverDutyTypeAction.Edit(_driverDutyType);
                    _driverDutyType = _glDocument.Schedule.GetLastDriverDutyType();

                    foreach (ParameterValue parameterValue in _parametersValues)
                    {
                        // Each working value is copied field by field (Parameter, Index, Value)
                        // into a value the entity creates.
                        ParameterValue parameterValueAux = _driverDutyType.CreateParameterValue();
                        parameterValueAux.Parameter = parameterValue.Parameter;
                        parameterValueAux.Index = parameterValue.Index;
                        parameterValueAux.Value = parameterValue.Value;
                    }
                }
                else
                {
                    //New _parametersValues
                    foreach (ParameterValue parameterValue in _parametersValues)
                    {
                        // A working value with no World is treated as not yet attached and is
                        // recreated on the entity.
                        if (parameterValue.World == null)
                        {
                            ParameterValue parameterValueAux = _driverDutyType.CreateParameterValue();
                            parameterValueAux.Parameter = parameterValue.Parameter;
                            parameterValueAux.Index = parameterValue.Index;
                            parameterValueAux.Value = parameterValue.Value;
                        }
                    }

                    //Update or remove _parametersValues
                    List<ParameterValue> parameterValueList = new List<ParameterValue>();
                    // Stored values are matched to working values by Index plus Parameter.Name.
                    // For example, a stored value with Index 2 and name "X" takes the Value of the
                    // working value with Index 2 and name "X". Stored values with no match are
                    // collected for removal.
                    foreach (ParameterValue parameterValue in _driverDutyType.ParametersValues)
                    {
                        Boolean exists = false;
                        Int32? parameterValueIndex = parameterValue.Index;
                        string parameterValueParameterName = parameterValue.Parameter.Name;

                        //Compare for updating
                        foreach (ParameterValue parameterValueScreen in _parametersValues)
                        {
                            if (parameterValueScreen.Index == parameterValueIndex &&
                                parameterValueScreen.Parameter.Name == parameterValueParameterName)
                            {
                                if (parameterValueScreen.Value != parameterValue.Value)
                                {
                                    parameterValue.Value = parameterValueScreen.Value;
                                }

                                exists = true;
                                break;
                            }
                        }

                        if (!exists)
                        {
                            parameterValueList.Add(parameterValue);
                        }
                    }

                    // Removal happens in a separate loop, so ParametersValues is not modified
                    // while the matching loop enumerates it.
                    foreach (ParameterValue parameterValue in parameterValueList)
                    {
                        _driverDutyType.RemoveParameterValue(parameterValue);
                    }
                }

                // A nested window leaves confirming the world changes to whatever opened it.
                if (IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                this.DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                // Any exception while saving is reported through GistErrors, and the window stays
                // open.
                GistErrors.GenericError(this, ex);
            }
        }

        #endregion

        #region btnCancelClick

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            // Goes through Window_Closing, so unsaved changes still get the confirmation prompt.
            Close();
        }

        #endregion

        #endregion

        #region DynamicVectorSizeParameterChanged

        private void DynamicVectorSizeParameterChanged(ParameterValue parameterValue)
        {
            // Only vector-size parameter values are recorded, keyed by instance. The first old
            // value is kept, and later changes do not overwrite it.
            this.dynamicParametersListControl.DynamicVectorSizeParameterChanged(parameterValue, _glDocument.Config.Parameters, (int)ParameterScope.DutyType, _parametersValues);

            double? oldParameterValue = parameterValue.GetOld<double?>("Value");

            if (parameterValue.Parameter.UseType == (int)ParameterUseType.VectorSize && !this._changedVectorSizeParameter.ContainsKey(parameterValue))
            {
                this._changedVectorSizeParameter.Add(parameterValue, oldParameterValue);
            }
        }

        #endregion
    }
}
