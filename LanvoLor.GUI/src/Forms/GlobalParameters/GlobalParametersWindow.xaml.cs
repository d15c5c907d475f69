/*
 * Lets the user edit global scheduling settings and the driver and vehicle parameter values of the
 * open document, then writes them back only when OK is accepted. The constructor copies the
 * incoming global parameters, and Window_Loaded binds the form to that copy, fills the two
 * parameter grids through SetBindings and takes a snapshot of the starting values. btnOk_Click
 * validates both grids and the window's error provider, copies the edited settings back and syncs
 * the schedule's parameter values with the grids. Window_Closing compares the current values with
 * the snapshot to decide whether to ask before discarding changes or to cancel the world's pending
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Rules;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.DynamicParameters;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;
using Application = System.Windows.Application;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using Key = System.Windows.Input.Key;
using KeyGesture = System.Windows.Input.KeyGesture;
using Mouse = System.Windows.Input.Mouse;

namespace LanvoLor.GUI.Forms.GlobalParameters
{
    public partial class GlobalParametersWindow
    {
        /// <summary>
        /// When true, a successful OK also calls ConfirmChanges on the document's world after the
        /// values are written.
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }
        private readonly GlDocument _glDocument;
        private readonly GlGlobalParameters _glGlobalParameters;
        /// <summary>
        /// Working copy that the form binds to; it reaches _glGlobalParameters only through the
        /// Copy call in btnOk_Click, so Cancel leaves the original untouched.
        /// </summary>
        private readonly GlGlobalParameters _glGlobalParametersCopy;
        /// <summary>
        /// NumberHours as read in the constructor; Window_Closing compares it with
        /// _startUpNumberHours.
        /// </summary>
        private int _initialNumberHours;
        /// <summary>
        /// Guards Window_Loaded so bindings, handler subscriptions and the snapshot are set up once
        /// even if Loaded fires again.
        /// </summary>
        private bool _isCreated;
        private readonly GlElements _glElements;
        /// <summary>
        /// Grid rows for the driver group; SetBindings fills this list and then replaces it with
        /// the list returned by SetParametersValues.
        /// </summary>
        private BindingList<ParameterValue> _parametersValuesDriver = new BindingList<ParameterValue>();
        private BindingList<ParameterValue> _parametersValuesVehicle = new BindingList<ParameterValue>();
        /// <summary>
        /// Keyed by parameter value and holding the old value from its first recorded change, so
        /// later edits of the same vector-size parameter keep the earliest old value.
        /// </summary>
        private readonly Dictionary<ParameterValue, double?> _changedVectorSizeParameter = new Dictionary<ParameterValue, double?>();
        /// <summary>
        /// Snapshots from Window_Loaded mapping parameter value Id to Value in grid order, so
        /// Window_Closing can compare by position and by Id.
        /// </summary>
        private OrderedDictionary _startUpDriverParametersValues;
        private OrderedDictionary _startUpVehicleParametersValues;
        private int? _startUpOverlapTime;
        private int? _startUpNumberHours;
        private int? _startUpMaxIntervalTimeBetweenWorkBlocks;
        private int _startUpCriterionToAddTripsToVehicleDuty;

        /// <summary>
        /// Resolves the document through glElements and keeps the caller's parameters; a null
        /// glGlobalParameters leaves the copy at its defaults.
        /// </summary>
        public GlobalParametersWindow(GlElements glElements, GlGlobalParameters glGlobalParameters)
        {
            InitializeComponent();

            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;

            _glGlobalParameters = glGlobalParameters;
            _glGlobalParametersCopy = new GlGlobalParameters();
            // Reading .Value on the nullable NumberHours throws InvalidOperationException when the
            // graphic has no value.
            _initialNumberHours = _glDocument.Graphic.NumberHours.Value;
            if (glGlobalParameters != null)
            {
                _glGlobalParametersCopy.Copy(glGlobalParameters);
            }

            GLHelp.SetGLHelp(this, GLHelp.PageType.GlobalParameters);

            // Routes the Escape key to the Cancel handler, so Esc closes the window through the
            // same Window_Closing check as Cancel.
            var escClose = new System.Windows.Input.RoutedCommand();
            var kg = new KeyGesture(Key.Escape);
            escClose.InputGestures.Add(kg);
            CommandBindings.Add(new System.Windows.Input.CommandBinding(escClose, btnCancelClick));
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs three gates in order: the grids' own validation, which the user may override; the
        /// window's error provider, which always blocks; and then the write back. Every early
        /// return re-subscribes the grid handlers removed below.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setar foco para o botão "btnOk", para atualizar os valores dos MTBReader (TimeSpan) que estão no modo "Edit" e não foram atualizados.
                btnOk.Focus();

                // Chained assignment sets the application-wide override and this window's cursor
                // to the wait cursor; the finally block clears both.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                // Unsubscribed so that validation and the writes below do not raise vector-size
                // change handling; they must be re-added on any path that keeps the window open.
                dynamicParametersListControlDriver.OnParameterValueChanged -= DynamicVectorSizeParameterChangedDriver;
                dynamicParametersListControlVehicle.OnParameterValueChanged -= DynamicVectorSizeParameterChangedVehicle;

                var woCollectors = new List<string>();
                string errors = string.Empty;
                // Both calls append to the same errors text and woCollectors list, so the message
                // below covers driver and vehicle problems together.
                dynamicParametersListControlDriver.Validate(_parametersValuesDriver, ref errors, ref woCollectors);
                dynamicParametersListControlVehicle.Validate(_parametersValuesVehicle, ref errors, ref woCollectors);

                if (!errors.Equals(string.Empty))
                {
                    bool confirmOk;
                    // One collected field selects the singular resource text, any other count the
                    // plural one; the literal \n sequences in the resource are turned into real
                    // line breaks.
                    if (woCollectors.Count == 1)
                    {
                        confirmOk = Messages.ShowYesNoWithDetails(this, Title,
                            string.Format(Application.Current.Resources["GlobalParametersWindow_HasErrorContinue"].ToString(), Utils.GetFieldsErrorMessage(woCollectors)).Replace("\\n", Environment.NewLine),
                            errors);
                    }
                    else
                    {
                        confirmOk = Messages.ShowYesNoWithDetails(this, Title,
                            string.Format(Application.Current.Resources["GlobalParametersWindow_HasErrorsContinue"].ToString(), Utils.GetFieldsErrorMessage(woCollectors)).Replace("\\n", Environment.NewLine),
                            errors);
                    }

                    // Declining leaves the window open with the handlers restored; accepting goes
                    // on to the error-provider check.
                    if (!confirmOk)
                    {
                        dynamicParametersListControlDriver.OnParameterValueChanged += DynamicVectorSizeParameterChangedDriver;
                        dynamicParametersListControlVehicle.OnParameterValueChanged += DynamicVectorSizeParameterChangedVehicle;
                        return;
                    }
                }

                // Cleared before the next message box so the wait cursor does not show while it is
                // open.
                Mouse.OverrideCursor = Cursor = null;

                // woCollectors is passed again by ref, so it may still hold the fields gathered by
                // the grid validation when the singular or plural text is chosen.
                errors = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref woCollectors); // Verifica se existe algum erro na Window.
                if (!errors.Equals(string.Empty))
                {
                    if (woCollectors.Count == 1)
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["GlobalParametersWindow_HasError"].ToString(), Utils.GetFieldsErrorMessage(woCollectors)), errors);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["GlobalParametersWindow_HasErrors"].ToString(), Utils.GetFieldsErrorMessage(woCollectors)), errors);
                    }

                    dynamicParametersListControlDriver.OnParameterValueChanged += DynamicVectorSizeParameterChangedDriver;
                    dynamicParametersListControlVehicle.OnParameterValueChanged += DynamicVectorSizeParameterChangedVehicle;
                    return;
                }

                // Commits the edited settings to the caller's object; everything after this point
                // writes into the document.
                _glGlobalParameters.Copy(_glGlobalParametersCopy);
                try
                {
                    // Syncs the schedule with the grids: rows whose Id already exists get their
                    // Value updated, other rows become new schedule entries, and each Id seen is
                    // kept so that schedule entries missing from both grids are removed
                    // afterwards.
                    var worldParametersValues = _glDocument.Schedule.ParametersValues;

                    var currentListIds = new List<int>();

                    foreach (var parameterValueDriver in _parametersValuesDriver)
                    {
                        if (worldParametersValues.Any(pv => pv.Id == parameterValueDriver.Id))
                        {
                            worldParametersValues.First(pv => pv.Id == parameterValueDriver.Id).Value = parameterValueDriver.Value;
                            currentListIds.Add(parameterValueDriver.Id);
                        }
                        else
                        {
                            // Rows without a matching Id are created through the schedule, and the
                            // new entry's Id is recorded so the removal pass keeps it.
                            var newParameterValue = _glDocument.Schedule.CreateParameterValue();
                            newParameterValue.Parameter = parameterValueDriver.Parameter;
                            newParameterValue.Index = parameterValueDriver.Index;
                            newParameterValue.Value = parameterValueDriver.Value;
                            currentListIds.Add(newParameterValue.Id);
                        }
                    }

                    foreach (var parameterValueVehicle in _parametersValuesVehicle)
                    {
                        if (worldParametersValues.Any(pv => pv.Id == parameterValueVehicle.Id))
                        {
                            worldParametersValues.First(pv => pv.Id == parameterValueVehicle.Id).Value = parameterValueVehicle.Value;
                            currentListIds.Add(parameterValueVehicle.Id);
                        }
                        else
                        {
                            var newParameterValue = _glDocument.Schedule.CreateParameterValue();
                            newParameterValue.Parameter = parameterValueVehicle.Parameter;
                            newParameterValue.Index = parameterValueVehicle.Index;
                            newParameterValue.Value = parameterValueVehicle.Value;
                            currentListIds.Add(newParameterValue.Id);
                        }
                    }

                    // ToList takes the list before any RemoveParameterValue call changes the
                    // collection being filtered.
                    var worldParameterValuesToRemove = worldParametersValues.Where(worldParameterValue => !currentListIds.Contains(worldParameterValue.Id)).ToList();
                    foreach (var parameterValueToRemove in worldParameterValuesToRemove)
                    {
                        _glDocument.Schedule.RemoveParameterValue(parameterValueToRemove);
                    }

                    // First throws InvalidOperationException when no parameter named
                    // G_MaxDelayTime exists; the catch below only resets the cursor, so the
                    // criterion and rules-engine updates are skipped while the window still goes
                    // on to confirm and close.
                    var overlapTimeParameterValue = _glDocument.Schedule.ParametersValues.First(pv => pv.Parameter != null && pv.Parameter.Name == "G_MaxDelayTime");
                    // A null value gives 0 and any fraction is truncated, so 45.7 becomes an
                    // OverlapTime of 45.
                    _glGlobalParameters.OverlapTime = overlapTimeParameterValue.Value.HasValue ? (int)overlapTimeParameterValue.Value.Value : 0;

                    // The combo box index is stored directly as the criterion, so the order of its
                    // items sets the stored numbers.
                    _glGlobalParameters.CriterionToAddTripsToVehicleDuty = cbCriterionToAddTripsToVehicleDuty.SelectedIndex;

                    // Both rules engines get the same limit: int.MaxValue when no interval is set
                    // or the criterion is 0, otherwise the interval. For example, criterion 1 with
                    // an interval of 90 sets both to 90.
                    if (_glGlobalParameters.MaxIntervalTimeBetweenTrips.HasValue)
                    {
                        if (_glGlobalParameters.CriterionToAddTripsToVehicleDuty == 0)
                        {
                            VehicleDutyRulesEngine.MaxIntervalTimeBetweenTrips = int.MaxValue;
                            DriverDutyRulesEngine.MaxIntervalTimeBetweenTrips = int.MaxValue;
                        }
                        else
                        {
                            VehicleDutyRulesEngine.MaxIntervalTimeBetweenTrips = _glGlobalParameters.MaxIntervalTimeBetweenTrips.Value;
                            DriverDutyRulesEngine.MaxIntervalTimeBetweenTrips = _glGlobalParameters.MaxIntervalTimeBetweenTrips.Value;
                        }
                    }
                    else
                    {
                        VehicleDutyRulesEngine.MaxIntervalTimeBetweenTrips = int.MaxValue;
                        DriverDutyRulesEngine.MaxIntervalTimeBetweenTrips = int.MaxValue;
                    }
                }
                catch (InvalidOperationException)
                {
                    Mouse.OverrideCursor = Cursor = null;
                }

                // Only a first-level window confirms the world's changes here.
                if (IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                // Setting DialogResult to true before Close makes Window_Closing skip the
                // unsaved-change comparison.
                DialogResult = true;

                Close();
            }
            catch (Exception ex)
            {
                // Any other failure is reported through GistErrors and the window stays open.
                Mouse.OverrideCursor = Cursor = null;
                GistErrors.GenericError(this, ex);
            }
            finally
            {
                Mouse.OverrideCursor = Cursor = null;
            }
        }

        /// <summary>
        /// Lets the error provider start once the window content has rendered.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            errorProvider.ErrorProviderLoaded(sender, null);
        }

        /// <summary>
        /// The snapshot is taken after SetBindings, so it records the lists as SetParametersValues
        /// returned them and not the raw schedule entries.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // The form and its error provider bind to the copy and not to the caller's object.
                errorProvider.DataContext = _glGlobalParametersCopy;
                DataContext = _glGlobalParametersCopy;

                SetBindings();

                // Loads the stored criterion into the combo box; btnOk_Click reads SelectedIndex
                // back.
                cbCriterionToAddTripsToVehicleDuty.SelectedIndex = _glGlobalParametersCopy.CriterionToAddTripsToVehicleDuty;

                dynamicParametersListControlDriver.OnParameterValueChanged += DynamicVectorSizeParameterChangedDriver;
                dynamicParametersListControlVehicle.OnParameterValueChanged += DynamicVectorSizeParameterChangedVehicle;

                // Restores saved preferences for the window and both grids under the
                // globalParameters key; Window_Closing saves them under the same key.
                var dataGridsToSetPreferences = new List<Microsoft.Windows.Controls.DataGrid> { dynamicParametersListControlDriver.Parameters, dynamicParametersListControlVehicle.Parameters };
                GLWindowDefinitions.ApplyGLWindowDefinitions("globalParameters", this, dataGridsToSetPreferences);

                _isCreated = true;

                // OrderedDictionary keeps insertion order, so Window_Closing can read the stored
                // value at the same position as the current grid row.
                _startUpDriverParametersValues = new OrderedDictionary(_parametersValuesDriver.Count());
                foreach (var parameterValue in _parametersValuesDriver)
                {
                    _startUpDriverParametersValues.Add(parameterValue.Id, parameterValue.Value);
                }

                _startUpVehicleParametersValues = new OrderedDictionary(_parametersValuesVehicle.Count());
                foreach (var parameterValue in _parametersValuesVehicle)
                {
                    _startUpVehicleParametersValues.Add(parameterValue.Id, parameterValue.Value);
                }

                // The remaining start-up values come from the document's graphic and the caller's
                // parameters, which match the copy at this point when the caller passed a non-null
                // object.
                _startUpNumberHours = _glDocument.Graphic.NumberHours;
                _startUpMaxIntervalTimeBetweenWorkBlocks = _glGlobalParameters.MaxIntervalTimeBetweenTrips;
                _startUpCriterionToAddTripsToVehicleDuty = _glGlobalParameters.CriterionToAddTripsToVehicleDuty;
                _startUpOverlapTime = _glGlobalParameters.OverlapTime;
            }
        }

        /// <summary>
        /// Lets the grid control handle a changed vector-size parameter against the configured
        /// parameters in Global scope, then records the old value.
        /// </summary>
        private void DynamicVectorSizeParameterChangedDriver(ParameterValue parameterValue)
        {
            dynamicParametersListControlDriver.DynamicVectorSizeParameterChanged(parameterValue, _glDocument.Config.Parameters, (int)ParameterScope.Global, _parametersValuesDriver);
            AddChangedParameterValue(parameterValue);
        }

        private void DynamicVectorSizeParameterChangedVehicle(ParameterValue parameterValue)
        {
            dynamicParametersListControlVehicle.DynamicVectorSizeParameterChanged(parameterValue, _glDocument.Config.Parameters, (int)ParameterScope.Global, _parametersValuesVehicle);
            AddChangedParameterValue(parameterValue);
        }

        /// <summary>
        /// Only VectorSize parameters are recorded, and only the first change of each parameter
        /// value, because later changes are skipped by the ContainsKey test.
        /// </summary>
        private void AddChangedParameterValue(ParameterValue parameterValue)
        {
            // Reads the previous value held in the change tracking for the Value field.
            var oldValue = parameterValue.GetOld<double?>("Value");
            var useType = parameterValue.Parameter.UseType;
            if (useType == (int)ParameterUseType.VectorSize && !_changedVectorSizeParameter.ContainsKey(parameterValue) && useType != null)
            {
                _changedVectorSizeParameter.Add(parameterValue, oldValue);
            }
        }

        /// <summary>
        /// Window preferences are saved on every close; the change comparison runs only when OK did
        /// not set DialogResult to true.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var dataGridsToUpdate = new List<Microsoft.Windows.Controls.DataGrid> { dynamicParametersListControlDriver.Parameters, dynamicParametersListControlVehicle.Parameters };
            GLWindowDefinitions.UpdateGLWindowDefinitions("globalParameters", this, dataGridsToUpdate);

            // When OK closes the window, DialogResult is true, so the unsaved-change check is
            // skipped. Any other close (Cancel, Esc, title bar) goes through the comparison below.
            if (DialogResult != true)
            {
                // Moving focus to Cancel pushes any text still being edited through the LostFocus
                // bindings before the values are compared.
                btnCancel.Focus();

                var isSameParameterValuesDriver = true;
                var isSameParameterValuesVehicle = true;
                var isSameGlobalParameters = true;

                // A different row count marks the driver group as changed without comparing any
                // values.
                if (_parametersValuesDriver.Count() != _startUpDriverParametersValues.Count)
                {
                    isSameParameterValuesDriver = false;
                }
                else
                {
                    for (var position = 0; position < _parametersValuesDriver.Count(); position++)
                    {
                        var containsId = _startUpDriverParametersValues.Contains(_parametersValuesDriver[position].Id);
                        var nowValue = _parametersValuesDriver[position].Value;
                        // The int position uses OrderedDictionary's index overload, so row N is
                        // compared with the Nth snapshot entry.
                        var storedValue = (double?)_startUpDriverParametersValues[position];
                        if (nowValue != storedValue)
                        {
                            // A changed value counts only when the current row's Id is one of the
                            // snapshot keys. For example, rows Ids 1 and 2 with values 5 and 7,
                            // where the second is edited to 8, compare 8 with 7, and because Id 2
                            // is in the snapshot the group is marked changed.
                            if (containsId) isSameParameterValuesDriver = false;
                        }
                    }
                }

                if (_parametersValuesVehicle.Count() != _startUpVehicleParametersValues.Count)
                {
                    isSameParameterValuesVehicle = false;
                }
                else
                {
                    for (var position = 0; position < _parametersValuesVehicle.Count(); position++)
                    {
                        var containsId = _startUpVehicleParametersValues.Contains(_parametersValuesVehicle[position].Id);
                        var nowValue = _parametersValuesVehicle[position].Value;
                        var storedValue = (double?)_startUpVehicleParametersValues[position];
                        if (nowValue != storedValue)
                        {
                            if (containsId) isSameParameterValuesVehicle = false;
                        }
                    }
                }

                // Compares the working copy's interval, criterion and overlap time, and the two
                // recorded NumberHours values, with the start-up snapshot.
                if (_glGlobalParametersCopy.MaxIntervalTimeBetweenTrips != _startUpMaxIntervalTimeBetweenWorkBlocks
                    || _glGlobalParametersCopy.CriterionToAddTripsToVehicleDuty != _startUpCriterionToAddTripsToVehicleDuty
                    || _initialNumberHours != _startUpNumberHours
                    || _glGlobalParametersCopy.OverlapTime != _startUpOverlapTime)
                {
                    isSameGlobalParameters = false;
                }

                if (!isSameParameterValuesDriver || !isSameParameterValuesVehicle || !isSameGlobalParameters)
                {
                    // If anything differs, ConfirmExitWindow's result becomes e.Cancel, so true
                    // keeps the window open.
                    e.Cancel = _glElements.ConfirmExitWindow(this, Title);
                }
                else
                {
                    // If nothing differs, the world's pending changes are cancelled and the window
                    // closes.
                    _glElements.GlWorld.CancelChanges();
                }
            }
        }

        /// <summary>
        /// Must run before the grids are shown: it splits the schedule's parameter values into the
        /// two groups, registers vector sizes in each control, and then installs the two direct
        /// bindings.
        /// </summary>
        private void SetBindings()
        {
            var worldParametersValues = _glDocument.Schedule.ParametersValues;

            // Values whose parameter group is neither Driver nor Vehicle are left out of both
            // grids.
            foreach (var parameterValue in worldParametersValues)
            {
                if (parameterValue.Parameter.Group == (int)ParameterGroup.Driver)
                    _parametersValuesDriver.Add(parameterValue);

                if (parameterValue.Parameter.Group == (int)ParameterGroup.Vehicle)
                    _parametersValuesVehicle.Add(parameterValue);

                // useType is nullable; a VectorSize parameter with a non-null value records its
                // size, truncated to int, in the control of its group.
                var useType = parameterValue.Parameter.UseType;
                var isVector = (useType == (int)ParameterUseType.VectorSize && useType != null);
                if (isVector)
                {
                    if (parameterValue.Value != null)
                    {
                        if (parameterValue.Parameter.Group == (int)ParameterGroup.Driver)
                            dynamicParametersListControlDriver.ParameterVectorSize.Add(parameterValue.Parameter, (int)parameterValue.Value.Value);

                        if (parameterValue.Parameter.Group == (int)ParameterGroup.Vehicle)
                            dynamicParametersListControlVehicle.ParameterVectorSize.Add(parameterValue.Parameter, (int)parameterValue.Value.Value);
                    }
                }
            }

            var dynamicParametersUtils = new DynamicParametersUtils(_glDocument, ParameterScope.Global);

            // Both lists are replaced by what SetParametersValues returns, vehicle first, then
            // driver; the snapshot and the OK sync work on these returned lists.
            _parametersValuesVehicle = dynamicParametersUtils.SetParametersValues(this, _parametersValuesVehicle, dynamicParametersListControlVehicle, ParameterGroup.Vehicle, _glDocument.Schedule);
            _parametersValuesDriver = dynamicParametersUtils.SetParametersValues(this, _parametersValuesDriver, dynamicParametersListControlDriver, ParameterGroup.Driver, _glDocument.Schedule);

            SetMtbxMaxIntervalTimeBetweenWorkBlocks();
            SetTbxNumberofColumns();
        }

        /// <summary>
        /// Binds the interval text box two-way to the working copy, shown through IntTimeConverter
        /// with the hh:mm format.
        /// </summary>
        private void SetMtbxMaxIntervalTimeBetweenWorkBlocks()
        {
            // LostFocus updating is why btnOk_Click and Window_Closing move focus before they read
            // values.
            var binding = new Binding("MaxIntervalTimeBetweenTrips")
            {
                Source = _glGlobalParametersCopy,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Converter = new IntTimeConverter(),
                ConverterParameter = "hh:mm"
            };

            mtbxMaxIntervalTimeBetweenWorkBlocks.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
        }

        /// <summary>
        /// Binds the column count text box to the document's graphic itself, not to the working
        /// copy, so an edit reaches the document when the box loses focus and is not written back
        /// by Copy on OK.
        /// </summary>
        private void SetTbxNumberofColumns()
        {
            // IntNullableConverter converts between the text and the nullable NumberHours.
            var binding = new Binding("NumberHours")
            {
                Source = _glDocument.Graphic,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Converter = new IntNullableConverter()
            };

            tbxNumberofColumns.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
        }
    }
}
