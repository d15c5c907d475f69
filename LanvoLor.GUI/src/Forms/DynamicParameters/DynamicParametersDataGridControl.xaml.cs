/*
 * Binds a list of parameter values to a data grid and keeps the grid and the list in step. Start
 * hooks change events on vector-size values and binds the list as the grid's items. A change to
 * such a value's Value is forwarded through OnParameterValueChanged.
 * DynamicVectorSizeParameterChanged adds or removes the values of dependent vector parameters,
 * sorts the list by Index, and records sizes in ParameterVectorSize for the next call. While rows
 * load, rows that repeat the previous row's parameter are queued in RowsToClear, and
 * RemoveDuplicatedParametersTexts, run after loading, blanks their name cell. Keyboard, mouse and
 * min/max validation handlers make up the rest.
 */
namespace LanvoLor.GUI.Forms.DynamicParameters
{
    using System.ComponentModel;
    using System.Linq;
    using LanvoLor.Domain;
    using LanvoLor.Domain.Config;
    using LanvoLor.Domain.Schedule;
    using Dradetro.WPF.UI;
    using Dradetro.WPF.UI.Controls;
    using Dradetro.WPF.UI.Converters;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using Microsoft.Windows.Controls;
    using DataGrid = Microsoft.Windows.Controls.DataGrid;
    using DataGridCell = Microsoft.Windows.Controls.DataGridCell;
    using DataGridRow = Microsoft.Windows.Controls.DataGridRow;
    using DataGridRowEventArgs = Microsoft.Windows.Controls.DataGridRowEventArgs;
    using DataGridSelectionUnit = Microsoft.Windows.Controls.DataGridSelectionUnit;
    using Utils = Dradetro.WPF.UI.Utils;

    public partial class DynamicParametersDataGridControl
    {
        /// <summary>
        /// Signature of OnParameterValueChanged; the argument is the ParameterValue whose Value
        /// changed.
        /// </summary>
        public delegate void ParameterValueChangedDelegate(ParameterValue sender);

        /// <summary>
        /// Parameter Id of the most recently loaded row, compared by LvParameters_OnLoadingRow; it
        /// starts at -1 and is never reset, so it carries over between row loads.
        /// </summary>
        private int _lastParamId = -1;

        /// <summary>
        /// Baseline size per vector-size parameter, read as the previous size by
        /// DynamicVectorSizeParameterChanged and replaced with the staged sizes at the end of each
        /// call.
        /// </summary>
        public Dictionary<Parameter, int> ParameterVectorSize = new Dictionary<Parameter, int>();
        /// <summary>
        /// Sizes staged during DynamicVectorSizeParameterChanged; this dictionary is never cleared,
        /// so entries from earlier calls stay and are copied into the baseline again.
        /// </summary>
        Dictionary<Parameter, int> _parameterVectorSizeNew = new Dictionary<Parameter, int>();

        public DynamicParametersDataGridControl()
        {
            InitializeComponent();
            // Created here so LvParameters_OnLoadingRow can add rows without a null check.
            RowsToClear = new List<DataGridRow>();
        }

        public List<DataGridRow> RowsToClear { get; set; }

        public event ParameterValueChangedDelegate OnParameterValueChanged;

        /// <summary>
        /// Empties the first cell of each queued row, so consecutive rows of one parameter show its
        /// name once; rows whose visual tree does not yield exactly three cells are skipped, and
        /// the queue itself is left as is.
        /// </summary>
        public void RemoveDuplicatedParametersTexts()
        {
            foreach (var row in RowsToClear)
            {
                List<DataGridCell> cells = Utils.FindAllChild<DataGridCell>(row);
                if (cells.Count == 3)
                {
                    cells[0].Content = string.Empty;
                }
            }
        }

        /// <summary>
        /// Only vector-size values get the handler, because only their changes resize other
        /// parameters; calling Start twice on the same values attaches the handler twice, so each
        /// change is then reported twice.
        /// </summary>
        public void Start(BindingList<ParameterValue> parametersValues)
        {
            // hook parameter values change events
            foreach (ParameterValue parameterValue in parametersValues)
            {
                if (parameterValue.Parameter.UseType == (int)ParameterUseType.VectorSize)
                    parameterValue.PropertyChanged += ParamaterValue_PropertyChanged;
            }

            var binding = new Binding(".")
            {
                Source = parametersValues,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay
            };
            lvParameters.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            // The Index column is bound through NormalizeIndexConverter rather than showing the
            // raw Index.
            var bindingIndex = new Binding("Index") { Converter = new NormalizeIndexConverter() };
            columnIndex.Binding = bindingIndex;
        }

        void ParamaterValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored, and nothing is raised when no one has subscribed.
            if (e.PropertyName == "Value" && OnParameterValueChanged != null && sender is ParameterValue)
                OnParameterValueChanged((ParameterValue)sender);
        }

        /// <summary>
        /// Down or Return moves editing to the third cell of the next row, Up to the previous row;
        /// other keys return at once, and e.Handled is never set, so the grid's own key handling
        /// still runs.
        /// </summary>
        private void DataGridCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int deltaPos = 0;
            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                // move down one cell
                deltaPos = 1;
            }
            else if (e.Key == Key.Up)
            {
                // move up one cell
                deltaPos = -1;
            }

            if (deltaPos == 0)
                return;

            DataGridCell dataGridCell = sender as DataGridCell;
            if (dataGridCell != null && !dataGridCell.IsReadOnly)
            {
                var dataGrid = Utils.FindVisualParent<DataGrid>(dataGridCell);
                var dataGridRow = Utils.FindVisualParent<DataGridRow>(dataGridCell);
                // Rows are collected from the grid's visual children, so the position i is a
                // position among displayed rows and is also used as SelectedIndex.
                List<DataGridRow> dataGridRows = Utils.FindAllChild<DataGridRow>(dataGrid);
                if (dataGridRow != null)
                {
                    for (int i = 0; i < dataGridRows.Count; i++)
                    {
                        DataGridRow row = dataGridRows[i];

                        if (row == dataGridRow)
                        {
                            // On the first row with Up, or the last row with Down or Return, it
                            // returns with the current cell still editing; e.g. with 5 rows, i = 4
                            // and Down gives 5, which is out of range.
                            if (i + deltaPos >= dataGridRows.Count || i + deltaPos < 0)
                                return;
                            List<DataGridCell> cells = Utils.FindAllChild<DataGridCell>(dataGridRow);
                            if (cells.Count == 3)
                            {
                                var secondDataGridCell = cells[2];
                                // The current row's third cell leaves edit mode before the target
                                // row's cell enters it.
                                secondDataGridCell.IsEditing = false;
                            }

                            DataGridRow nextItem = dataGridRows[i + deltaPos];
                            List<DataGridCell> cells2 = Utils.FindAllChild<DataGridCell>(nextItem);
                            // If the target row lacks three cells, the current edit has already
                            // ended, and the selection is left unchanged.
                            if (cells2.Count != 3)
                                break;

                            var secondDataGridCell2 = cells2[2];
                            // E.g. i = 2 with Down: row 2's value cell stops editing, row 3's
                            // starts, and SelectedIndex becomes 3.
                            secondDataGridCell2.IsEditing = true;
                            dataGrid.SelectedIndex = i + deltaPos;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One click on an editable cell that is not already editing focuses it and selects either
        /// the cell or its whole row, depending on the grid's SelectionUnit.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }

                var dataGrid = Utils.FindVisualParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                        {
                            cell.IsSelected = true;
                        }
                    }
                    else
                    {
                        DataGridRow row = Utils.FindVisualParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs as each row is generated; if its parameter Id equals the previous row's, the row is
        /// queued for name blanking. E.g. Ids 4, 4, 7 queue only the second row. This relies on
        /// rows loading in list order.
        /// </summary>
        private void LvParameters_OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            var dataRow = e.Row;
            var itemParameterValue = dataRow.Item;

            if (itemParameterValue is ParameterValue)
            {
                int paramValueId = ((ParameterValue) itemParameterValue).Parameter.Id;
                bool namesAreEqual = paramValueId == _lastParamId;
                if (namesAreEqual)
                {
                    RowsToClear.Add(dataRow);
                }
                _lastParamId = paramValueId;
            }
        }

        private void LvParameters_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DataGrid)
            {
                DataGrid dataGrid = (DataGrid) sender;
                // The item comes from the grid's CurrentCell, not from the event's added items.
                var selectedItem = dataGrid.CurrentCell.Item;
                if (selectedItem != null && ((selectedItem)) is ParameterValue)
                {
                    SetCurrentParameterValues((ParameterValue) selectedItem);
                }
            }
        }

        private void SetCurrentParameterValues(ParameterValue parameterValue)
        {
            var bindingNameDescription = new Binding("Parameter.Name")
                                             {
                                                 Source = parameterValue,
                                                 Mode = BindingMode.OneWay,
                                                 Converter = new ParameterResourceConverter()
                                             };

            var bindingDescription = new Binding("Parameter.Description")
                                         {
                                             Source = parameterValue,
                                             Mode = BindingMode.OneWay,
                                             Converter = new ParameterResourceConverter()
                                         };
        }

        /// <summary>
        /// Gives keyboard focus to the value TextBox as soon as it is created, so typing goes
        /// straight into the new editor.
        /// </summary>
        private void TextBoxValue_Initialized(object sender, EventArgs e)
        {
            TextBox textBoxValue = (TextBox)sender;
            textBoxValue.Focus();
        }

        /// <summary>
        /// Values that are null are skipped, and Min and Max are checked on their own. Each failure
        /// appends one line to errors and one name to fieldsWithErrors, after anything already
        /// there. E.g. Min 1 and value 0.5 add the Min message.
        /// </summary>
        public void Validate(BindingList<ParameterValue> parametersValues, ref string errors, ref List<string> fieldsWithErrors)
        {
            foreach (ParameterValue parameterValue in parametersValues)
            {
                double? value = parameterValue.Value;

                if (value != null)
                {
                    Parameter parameter = parameterValue.Parameter;
                    double? parameterMin = parameter.Min;
                    double? parameterMax = parameter.Max;

                    if (parameterMin != null)
                    {
                        if (value < parameterMin && value != null && parameterMin != null)
                        {
                            AddMinMaxValidationError(parameter, "Domain_ParameterValue_ValueErrorMin", parameterMin, ref errors, ref fieldsWithErrors);
                        }
                    }

                    if (parameterMax != null)
                    {
                        if (value > parameterMax && value != null && parameterMax != null)
                        {
                            AddMinMaxValidationError(parameter, "Domain_ParameterValue_ValueErrorMax", parameterMax, ref errors, ref fieldsWithErrors);
                        }
                    }
                }
            }
        }

        private void AddMinMaxValidationError(Parameter parameter, string message, double? comparedValue, ref string errors, ref List<string> fieldsWithErrors)
        {
            // Base parameters keep a resource key in Name, which is looked up for display; other
            // names are used as they are. Both keys must exist in the application resources, since
            // ToString is called on the lookup result.
            string parameterName = parameter.IsBaseParameter ? Application.Current.Resources[parameter.Name].ToString() : parameter.Name;
            // The message resource is a format string that receives the name as {0} and the
            // breached bound as {1}.
            string errorMessage = string.Format(Application.Current.Resources[message].ToString(), parameterName, comparedValue);

            fieldsWithErrors.Add(parameterName);
            errors += errorMessage + Environment.NewLine;
        }

        /// <summary>
        /// Negative sizes are clamped to 0 first. Each Value-use parameter in the given scope whose
        /// DimensionParameter is this size parameter gets newSize = size + delta when a delta is
        /// set and the sum is positive, otherwise newSize = size. E.g. size 3 with delta -1 gives
        /// 2, but size 1 with delta -1 gives 1.
        /// </summary>
        public void DynamicVectorSizeParameterChanged(ParameterValue parameterValue, IEnumerable<Parameter> parameters, int scope, IList<ParameterValue> parametersValues, int nextParameterValueId)
        {
            if (parameterValue.Value < 0)
            {
                parameterValue.Value = 0;
            }

            Parameter dynamicVectorSizeParameter = parameterValue.Parameter;

            foreach (Parameter parameter in parameters)
            {
                if (parameter.Scope == scope)
                {
                    if (parameter.UseType == (int)ParameterUseType.Value && parameter.DimensionParameter == dynamicVectorSizeParameter)
                    {
                        var deltaOccurred = false;
                        double? newSize;
                        if (parameter.DimensionParameterDelta != null && parameterValue.Value + parameter.DimensionParameterDelta > 0)
                        {
                            newSize = parameterValue.Value + parameter.DimensionParameterDelta;
                            deltaOccurred = true;
                        }
                        else
                        {
                            newSize = parameterValue.Value;
                        }
                        int lastSize = 0;
                        // The recorded size gets the same delta, so both sides are compared on one
                        // scale. E.g. recorded 3, delta 2, new value 4: lastSize 5, newSize 6, and
                        // one value with Index 5 is added.
                        if (ParameterVectorSize.ContainsKey(dynamicVectorSizeParameter))
                        {
                            lastSize = ParameterVectorSize[dynamicVectorSizeParameter];
                            if (deltaOccurred)
                            {
                                lastSize = lastSize + (int)parameter.DimensionParameterDelta;
                            }
                            else
                            {
                                _parameterVectorSizeNew[dynamicVectorSizeParameter] = (int)newSize;
                            }

                            if (newSize == lastSize)
                                continue;

                            if (newSize < lastSize)
                            {
                                // E.g. lastSize 5 and newSize 2 give 3 removals. Each removal
                                // scans from the end and removes the last entry of this parameter
                                // it finds.
                                double difference = lastSize - (double)newSize;
                                for (int i = 0; i < difference; i++)
                                {
                                    for (int index = parametersValues.Count - 1; index > 0; index--)
                                    {
                                        var item = parametersValues[index];

                                        if (item.Parameter == parameter)
                                        {
                                            parametersValues.Remove(item);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no recorded size, lastSize stays 0, so values are appended from
                            // index 0 up to newSize - 1.
                            if (!_parameterVectorSizeNew.ContainsKey(dynamicVectorSizeParameter))
                            {
                                _parameterVectorSizeNew.Add(parameterValue.Parameter, (int)newSize);
                            }
                        }

                        // Adds values with a null Value for indices lastSize to newSize - 1, e.g.
                        // lastSize 2 and newSize 4 add indices 2 and 3. When the vector shrank,
                        // this loop does nothing.
                        for (int i = lastSize; i < newSize; i++)
                        {
                            // create new value for this Parameter
                            var newParameterValue = new ParameterValue(0)
                            {
                                Parameter = parameter,
                                Index = i,
                                Value = null
                            };
                            parametersValues.Add(newParameterValue);
                        }
                    }
                }
            }


            // order change collection by Index ASC
            var sortedList = parametersValues.OrderBy(pv => pv.Index).ToList();
            // The same list instance is refilled, not replaced, so whatever holds it sees the new
            // order. OrderBy is stable, so entries with equal Index keep their relative order.
            parametersValues.Clear();
            foreach (var parameterValue1 in sortedList)
            {
                parametersValues.Add(parameterValue1);
            }

            // The staged sizes become the baseline that the next call compares against.
            ParameterVectorSize.Clear();
            foreach (var keyValuePair in _parameterVectorSizeNew)
            {
                ParameterVectorSize.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }
    }
}
