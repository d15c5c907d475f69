/*
 * Hosts a WPF data grid of parameter values for a GlDocument and keeps it in step with vector-size
 * parameters. Start must run first: it binds the grid to the given list, records the current size
 * of each vector-size parameter and subscribes to their value changes, which are passed on through
 * OnParameterValueChanged. DynamicVectorSizeParameterChanged then adds or removes rows of each
 * value parameter whose DimensionParameter is the changed one, and stores the new sizes in
 * ParameterVectorSize. Grid event handlers give keyboard and single-click editing, blank repeated
 * cells, and show the selected parameter's name and description, while Validate builds min/max
 * error text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI;
using Dradetro.WPF.UI.Converters;
using DataGrid = Microsoft.Windows.Controls.DataGrid;
using DataGridCell = Microsoft.Windows.Controls.DataGridCell;
using DataGridRow = Microsoft.Windows.Controls.DataGridRow;
using DataGridRowEventArgs = Microsoft.Windows.Controls.DataGridRowEventArgs;
using DataGridSelectionUnit = Microsoft.Windows.Controls.DataGridSelectionUnit;

namespace LanvoLor.GUI.Forms.DynamicParameters {
    public partial class DynamicParametersListControl : UserControl {
        
        public delegate void ParameterValueChangedDelegate(ParameterValue sender);

        /// <summary>
        /// Raised from ParamaterValue_PropertyChanged only for ParameterValue objects of
        /// vector-size parameters that Start subscribed to, and only when their Value property
        /// changes.
        /// </summary>
        public event ParameterValueChangedDelegate OnParameterValueChanged;

        private GlDocument _glDocument;
        private Window _windowOwner;

        /// <summary>
        /// Filled by DataGridParameters_OnLoadingRow with each loaded row whose parameter id equals
        /// that of the row loaded just before it; RemoveDuplicatedParametersTexts blanks these
        /// rows.
        /// </summary>
        public List<DataGridRow> RowsToClear { get; set; }
        public DataGrid Parameters {get {return DataGridParameters;}}
        /// <summary>
        /// Id of the parameter in the most recently loaded row, starting at -1 before any row has
        /// loaded.
        /// </summary>
        private int _lastParamId = -1;

        /// <summary>
        /// Size last applied for each vector-size parameter, seeded by Start from non-null values
        /// and replaced at the end of each DynamicVectorSizeParameterChanged call.
        /// </summary>
        public Dictionary<Parameter, int> ParameterVectorSize = new Dictionary<Parameter, int>();
        /// <summary>
        /// Sizes staged during DynamicVectorSizeParameterChanged before they replace
        /// ParameterVectorSize; it is not cleared there, so entries staged in earlier calls carry
        /// over.
        /// </summary>
        private Dictionary<Parameter, int> _parameterVectorSizeNew = new Dictionary<Parameter, int>();

        public DynamicParametersListControl() {
            InitializeComponent();
            RowsToClear = new List<DataGridRow>();
        }

        /// <summary>
        /// Appends one line to errors and one name to fieldsWithErrors for each bound that a
        /// non-null value breaks; null values and null bounds are skipped, and nothing is cleared
        /// first, so results add to what the caller passed in.
        /// </summary>
        public void Validate(BindingList<ParameterValue> parametersValues, ref string errors,
                                    ref List<string> fieldsWithErrors) {
            foreach (ParameterValue pv in parametersValues) {
                if (pv.Value != null) {
                    var parameter = pv.Parameter;
                    var min = parameter.Min;
                    var max = parameter.Max;

                    if (min != null) {
                        if (pv.Value < min) {
                            AddMinMaxValidationError(parameter, "Domain_ParameterValue_ValueErrorMin",
                                                     parameter.IsTime, min, ref errors, ref fieldsWithErrors);
                        }
                    }

                    if (max != null) {
                        if (pv.Value > max) {
                            AddMinMaxValidationError(parameter, "Domain_ParameterValue_ValueErrorMax",
                                                     parameter.IsTime, max, ref errors, ref fieldsWithErrors);
                        }
                    }
                }
            }
        }

        public void RemoveDuplicatedParametersTexts() {
            foreach (var row in RowsToClear) {
                var cells = Dradetro.WPF.UI.Utils.FindAllChild<DataGridCell>(row);
                // Only rows with exactly three cells are touched, and the first cell's content is
                // emptied so a repeated parameter's text shows on its first row alone.
                if (cells.Count == 3) {
                    var cell = cells[0];
                    cell.Content = string.Empty;
                }
            }
        }

        /// <summary>
        /// Must run before the grid is used, since it sets the document and owner window that the
        /// procedure button relies on.
        /// </summary>
        public void Start(GlDocument glDocument, Window owner,
                                 BindingList<ParameterValue> parametersValues) {
            _glDocument = glDocument;
            _windowOwner = owner;

            foreach (ParameterValue pv in parametersValues) {
                // Only vector-size parameters are watched, and a parameter already in
                // ParameterVectorSize keeps its first recorded size, so duplicates do not throw.
                if (pv.Parameter.UseType == (int)ParameterUseType.VectorSize) {
                    pv.PropertyChanged += ParamaterValue_PropertyChanged;

                    if (pv.Value != null)
                        if (!ParameterVectorSize.ContainsKey(pv.Parameter))
                            ParameterVectorSize.Add(pv.Parameter, (int)pv.Value);
                }
            }

            // Binding the list itself as ItemsSource lets rows added or removed by
            // DynamicVectorSizeParameterChanged show up in the grid.
            var b = new Binding(".") {
                Source = parametersValues,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay
            };
            DataGridParameters.SetBinding(ItemsControl.ItemsSourceProperty, b);

            var bindingIndex = new Binding("Index") {
                Converter = new NormalizeIndexConverter()
            };
            columnIndex.Binding = bindingIndex;
        }

        private void ParamaterValue_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            //If the value of parameter changed we will call the event that has been signed by parent control where parameter will change your values
            //This is necessary to dynamic parameters where thealtion must be has been vectorized automatically
            if (e.PropertyName == "Value" && OnParameterValueChanged != null) {
                if(sender is ParameterValue)
                    OnParameterValueChanged((ParameterValue) sender);
            }
        }

        private void AddMinMaxValidationError (Parameter parameter, string message,
                                                       bool isTime, double? comparedValue, ref string errors,
                                                       ref List<string> fieldsWithErrors) {
            // Base parameters store a resource key as their name, so the shown name is looked up
            // in the application resources; other parameters use their name as is.
            var name = parameter.IsBaseParameter
                ? Application.Current.Resources[parameter.Name].ToString()
                : parameter.Name;
            // Time bounds are stored as integers and shown as "hh:mm"; other bounds use their
            // plain ToString text.
            var value = isTime
                            ? new IntTimeConverter().ConvertIntToTime (Convert.ToInt32 (comparedValue.Value), "hh:mm")
                            : comparedValue.ToString();
            // The message resource is formatted with the parameter name and the bound as its first
            // two arguments.
            var error = string.Format (Application.Current.Resources[message].ToString(), name, value);
            fieldsWithErrors.Add (name);
            errors += error + Environment.NewLine;
        }

        #region DataGrid's Events

        private void DataGridCell_PreviewKeyDown(object sender, KeyEventArgs e) {

            // Down and Return both move one row down, Up moves one row up; any other key leaves
            // the default handling alone.
            int multiplier = 0;
            if (e.Key == Key.Down || e.Key == Key.Return)
                multiplier = 1;
            else if (e.Key == Key.Up)
                multiplier = -1;

            if (multiplier == 0)
                return;

            var dataGridCell = sender as DataGridCell;
            if (dataGridCell != null && !dataGridCell.IsReadOnly) {
                var parent = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(dataGridCell);
                var parentRow = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(dataGridCell);

                var rows = Dradetro.WPF.UI.Utils.FindAllChild<DataGridRow>(parent);

                if (parentRow != null)
                    for (var i = 0; i < rows.Count; i++) {
                        var row = rows[i];
                        if (row == parentRow) {
                            // At the first or last row the move would leave the grid, so the
                            // handler returns without ending the current edit.
                            if (i + multiplier >= rows.Count || i + multiplier < 0)
                                return;

                            var cells = Dradetro.WPF.UI.Utils.FindAllChild<DataGridCell>(parentRow);
                            // Editing is switched on the third cell of a three-cell row; the
                            // current row's edit ends before the next row's begins.
                            if (cells.Count == 3) {
                                var cell = cells[2];
                                cell.IsEditing = false;
                            }

                            var nextRow = rows[i + multiplier];
                            var nextCells = Dradetro.WPF.UI.Utils.FindAllChild<DataGridCell>(nextRow);
                            // If the target row does not have three cells, the current edit has
                            // already ended but no new edit starts.
                            if (nextCells.Count != 3)
                                break;

                            var nextCell = nextCells[2];
                            nextCell.IsEditing = true;
                            // The grid selection follows the edited row, which also fires
                            // LvParameters_OnSelectionChanged to refresh the name and description
                            // boxes.
                            parent.SelectedIndex = i + multiplier;
                            break;
                        }
                    }
            }
        }

        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var dataGridCell = sender as DataGridCell;
            // Focuses and selects an editable cell on the first click so it does not take a
            // separate click to select it before editing.
            if (dataGridCell != null && !dataGridCell.IsEditing && !dataGridCell.IsReadOnly) {
                if (!dataGridCell.IsFocused) {
                    dataGridCell.Focus();
                }
                var dataGrid = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(dataGridCell);
                if (dataGrid != null) {
                    // With full-row selection the whole row is selected; otherwise just the
                    // clicked cell.
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow) {
                        if (!dataGridCell.IsSelected)
                            dataGridCell.IsSelected = true;
                    } else {
                        var row = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(dataGridCell);
                        if (row != null && !row.IsSelected) {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        private void DataGridParameters_OnLoadingRow(object sender, DataGridRowEventArgs e) {
            var currentRow = e.Row;
            var parameterValue = currentRow.Item;
            if (parameterValue is ParameterValue) {
                var id = ((ParameterValue) parameterValue).Parameter.Id;
                // Consecutive rows of the same parameter, such as the indexed entries of a vector,
                // are caught here because rows load in list order.
                if (id == _lastParamId)
                    RowsToClear.Add(currentRow);
                _lastParamId = id;
            }
        }

        private void LvParameters_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (sender is DataGrid) {
                var dataGrid = (DataGrid)sender;
                if (dataGrid.SelectedItem != null && dataGrid.SelectedItem is ParameterValue)
                    SetCurrentParameterValues((ParameterValue)dataGrid.SelectedItem);
            }
        }

        /// <summary>
        /// One-way bindings to the selected ParameterValue keep the name and description boxes
        /// current while that row stays selected; the converter handles parameter resource lookups.
        /// </summary>
        private void SetCurrentParameterValues(ParameterValue parameterValue) {
            var nameBinding = new Binding("Parameter.Name") {
                Source = parameterValue,
                Mode = BindingMode.OneWay,
                Converter = new ParameterResourceConverter()
            };
            txtCurrentParameterName.SetBinding(TextBox.TextProperty, nameBinding);
            var descriptionBinding = new Binding("Parameter.Description") {
                Source = parameterValue,
                Mode = BindingMode.OneWay,
                Converter = new ParameterResourceConverter()
            };
            txtCurrentParameterDescription.SetBinding(TextBox.TextProperty, descriptionBinding);
        }

        private void TextBoxValue_Initialized(object sender, EventArgs e) {
            var textBox = (TextBox)sender;
            // Focuses the value text box as soon as it is created, so typing goes straight into
            // the cell being edited.
            textBox.Focus();
        }

        private void cbxEnumerator_Loaded(object sender, RoutedEventArgs e) {
            var comboBox = (ComboBox)sender;
            // The parameter comes from the grid's selected row, and the shared enumeratorConverter
            // resource is pointed at it before converting the stored value.
            var parameterValue = (ParameterValue)DataGridParameters.SelectedItem;
            var parameter = parameterValue.Parameter;
            var c = FindResource("enumeratorConverter") as EnumeratorConverter;
            c.Parameter = parameter;

            // The list starts with an empty entry followed by each enumerator name in the
            // parameter's order.
            comboBox.Items.Add(string.Empty);

            foreach (ParameterEnumerator item in parameter.Enumerators) {
                comboBox.Items.Add(item.Name);
            }

            // The converter turns the stored numeric value into an item text, which selects the
            // matching entry.
            comboBox.SelectedItem = c.Convert(parameterValue.Value, typeof(int), null, null);
        }

        private void cbxEnumerator_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var comboBox = (ComboBox)sender;
            var parameterValue = (ParameterValue)DataGridParameters.SelectedItem;
        }

        #endregion

        /// <summary>
        /// Method that will be called whenever the value of a parameter will change.
        /// If the altered parameter is dynamic with variable size, it will adjust
        /// the values parameters meters, adding or removing items parameters.
        /// </summary>
        /// <param name="parameterValue">Parameter value which is altered</param>
        /// <param name="inputParameters">List of metaphase or combined application to the action</param>
        /// <param name="scope">stage of metaphase or combined in which the action applies</param>
        public void DynamicVectorSizeParameterChanged(ParameterValue parameterValue, IEnumerable<Parameter> inputParameters, int scope,  IList<ParameterValue> parametersValues) {

            // Negative sizes are clamped to zero before any rows are computed.
            if (parameterValue.Value < 0)
               parameterValue.Value = 0;

            var currentParameter = parameterValue.Parameter;

            //List ordered by paramater's id to allways keep the same parameters order 
            foreach (var parameter in inputParameters.OrderBy(p => p.Id)) {
                if (parameter.Scope == scope && parameter.UseType == (int)ParameterUseType.Value 
                    && parameter.DimensionParameter == currentParameter) {
                    var containsKeyParameter = false;
                    var value = parameterValue.Value;
                    // A delta is applied only when it keeps the size non-negative; for example
                    // value 3 with delta -1 gives 2 rows, but value 0 with delta -1 leaves value
                    // at 0 and containsKeyParameter false.
                    if (parameter.DimensionParameterDelta != null) {
                        if (parameterValue.Value + parameter.DimensionParameterDelta >= 0) {
                            value = parameterValue.Value + parameter.DimensionParameterDelta;
                            containsKeyParameter = true;
                        }

                    }

                    if (value == null)
                        value = 0;
                    int pSize = 0;
                    if (ParameterVectorSize.ContainsKey(currentParameter)) {
                        pSize = ParameterVectorSize[currentParameter];
                        // With a delta, the recorded size is shifted by the same delta so it
                        // compares against the shifted value, while the stored size stays the raw
                        // value; e.g. recorded 3, new value 5, delta -1 gives pSize 2 and value 4,
                        // so rows with Index 2 and 3 are added and 5 is staged.
                        if (containsKeyParameter) {
                            if (pSize > 0)
                                pSize = pSize + (int)parameter.DimensionParameterDelta;
                            _parameterVectorSizeNew[currentParameter] = (int)parameterValue.Value;
                        } else {
                            _parameterVectorSizeNew[currentParameter] = (int)value;
                        }

                        // Equal sizes need no change unless both are zero, in which case every row
                        // of this parameter is removed.
                        if (value == pSize) {
                            if (value != 0)
                                continue;

                            var paramsRemove = parametersValues.Where(paramValue => paramValue.Parameter == parameter).ToList();
                            foreach (var p in paramsRemove) {
                                parametersValues.Remove(p);
                            }
                        } else if (value < pSize) {
                            // For example recorded 5 and new value 2 give toRemove 3; each pass
                            // scans from the end down to position 1 and removes the last matching
                            // row it finds.
                            var toRemove = pSize - (int)value;
                            for (var i = 0; i < toRemove; i++) {
                                for (var j = parametersValues.Count - 1; j > 0; j--) {
                                    var paramValue = parametersValues[j];
                                    if (paramValue.Parameter == parameter) {
                                        parametersValues.Remove(paramValue);
                                        break;                                        
                                    }
                                }
                            }                                                        
                        }
                    } else {
                        // A dimension parameter without a recorded size gets one staged with its
                        // own value (sizes are kept without the delta), and pSize stays 0, so all
                        // rows from index 0 up to the value are added below.
                        if (!_parameterVectorSizeNew.ContainsKey(currentParameter))
                            _parameterVectorSizeNew.Add(parameterValue.Parameter, (int) (containsKeyParameter ? parameterValue.Value : value));
                    }

                    // New rows start at the old size and run up to value minus one, with a null
                    // Value; when value is not above pSize the loop adds nothing.
                    if (value > 0 && pSize >= 0) {
                        for (var i = pSize; i < value; i++) {
                            var pv = new ParameterValue(0) {Parameter = parameter, Index = i, Value = null};
                            parametersValues.Add(pv);
                        }
                    }
                }
            }


            // Re-sorting by Index groups entries of equal index together; OrderBy is stable, so
            // rows with the same index keep their relative order, which the Id ordering above
            // keeps consistent.
            var paramsValuesSorted = parametersValues.OrderBy(pv => pv.Index).ToList();
            parametersValues.Clear();
            foreach (var pv in paramsValuesSorted) {
                parametersValues.Add(pv);
            }

            // Sizes of parameters not touched in this call are copied over so ParameterVectorSize
            // keeps them after it is rebuilt from the staged sizes.
            foreach (var pv in ParameterVectorSize) {
                if (!_parameterVectorSizeNew.ContainsKey(pv.Key))
                    _parameterVectorSizeNew.Add(pv.Key, pv.Value);
            }
            ParameterVectorSize.Clear();
            foreach (var pv in _parameterVectorSizeNew) {
                ParameterVectorSize.Add(pv.Key, pv.Value);
            }
        }

        private void BtnLanchProcedureControlWindow_OnClick(object sender, RoutedEventArgs e) {
            var selectedValue = DataGridParameters.SelectedItem as ParameterValue;
            // Passes null when no ParameterValue row is selected, and opens the window modally
            // over the owner set in Start.
            var procedureWindow = new EditParameterProcedureWindow(_glDocument, selectedValue != null ? selectedValue.Parameter : null) {
                Owner = _windowOwner
            };
            procedureWindow.ShowDialog();
        }

    }
}
