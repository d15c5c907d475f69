/*
 * Builds a read-only grid of evaluated parameter values for one driver duty. Start stores the
 * context and calls LoadData. LoadData clears the grid and gathers the system parameters plus the
 * document's duty-scoped parameters that are neither Value nor VectorSize use types. It evaluates
 * them through a DynamicVisualValidation prepared for this duty. AddValueRow appends each value
 * row and advances the row counter that LoadData shares with it by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.GUI.Forms.DriverDuties
{
    /// <summary>
    /// Interaction logic for ValidatedPropertiesUserControl.xaml
    /// </summary>
    public partial class ValidatedPropertiesUserControl : UserControl
    {
        /// <summary>
        /// These fields are set only by Start, which must run before LoadData.
        /// </summary>
        private GlElements _glElements;
        private int _driverDutyId;
        private DriverDuty _driverDuty;
        private GlDocument _glDocument;

        public ValidatedPropertiesUserControl()
        {
            InitializeComponent();
        }

        public void Start(GlElements glElements, DriverDuty driverDuty)
        {
            _glElements = glElements;
            _driverDuty = driverDuty;
            _driverDutyId = driverDuty.Id;
            _glDocument = _glElements.GlWorld.GlDocument;

            LoadData();
        }

        private void LoadData()
        {
            var lsParameters = new List<Parameter>();

            // Clearing children and row definitions lets Start be called again without duplicating
            // rows.
            gridMain.Children.Clear();
            gridMain.RowDefinitions.Clear();

            lsParameters.AddRange(DutyParameters.GetSystemParameters());
            lsParameters.AddRange(_glDocument.Config.Parameters
                .Where(parameter => parameter.Scope == (int)ParameterScope.DriverDuty &&
                                       (parameter.UseType != (int)ParameterUseType.Value &&
                                        parameter.UseType != (int)ParameterUseType.VectorSize)));

            // The validator is tied to this duty, and its duty type and meal-time structure are
            // set before any variable is read in the loop below.
            var jsonScheduleValidation = new DynamicVisualValidation(Application.Current.Resources, _glDocument, true, _driverDuty);
            jsonScheduleValidation._driverDutyType = _driverDuty.DriverDutyType;

            jsonScheduleValidation.LoadMealsTimesStructure(_driverDuty);

            var intTimeConverter = new IntTimeConverter();

            int rowIndex = 0;
            foreach (Parameter item in lsParameters)
            {
                if (!item.IsHidden)
                {
                    // Underscores are doubled because a WPF Label treats a single underscore as an
                    // access-key marker.
                    var label = new Label
                    {
                        Content = string.Format("{0}", item.Title.Replace("_", "__")),
                        ToolTip = item.Name,
                    };
                    label.SetValue(Grid.ColumnProperty, 0);
                    // The title goes on the parameter's first value row and occupies only that
                    // row.
                    label.SetValue(Grid.RowProperty, rowIndex);
                    gridMain.Children.Add(label);

                    // An explicit Dimension of 1 counts as a scalar. Otherwise the dimension
                    // parameter's evaluated value plus the delta is used: a value of 3 with a
                    // delta of -1 gives 2 entries. A null or NaN result leaves the parameter
                    // scalar.
                    int? dimension = null;
                    if (item.Dimension.HasValue)
                    {
                        if (item.Dimension != 1)
                            dimension = item.Dimension;
                    }
                    else if (item.DimensionParameter != null)
                    {
                        double? valueDimension = jsonScheduleValidation.GetVariable(item.DimensionParameter.Name, _driverDutyId, null);
                        if (valueDimension != null && !double.IsNaN(valueDimension.Value))
                        {
                            if (item.DimensionParameterDelta != null)
                                valueDimension += (double)item.DimensionParameterDelta;
                            dimension = Convert.ToInt32(valueDimension);
                        }
                    }

                    if (dimension == null)
                    {
                        double? value = jsonScheduleValidation.GetVariable(item.Name, _driverDutyId, null);
                        // A null or NaN value shows as empty text, time parameters are formatted
                        // as hh:mm, and other values use their default string form.
                        string sValue = (value == null || double.IsNaN(value.Value) ? string.Empty : (item.IsTime ? intTimeConverter.ConvertIntToTime(Convert.ToInt32(value), "hh:mm") : value.ToString()));
                        AddValueRow(ref rowIndex, sValue, null);
                    }
                    else
                    {
                        // Indices are read from 0 upward, but the row label uses the value after
                        // the increment, so labels start at 1. The first entry is always shown
                        // even if it is null, and reading stops at the first null or after
                        // dimension entries. Example: with dimension 3 and a null at index 1, only
                        // row 1 appears.
                        int valueItem = 0;
                        double? value;
                        do
                        {
                            value = jsonScheduleValidation.GetVariable(item.Name, _driverDutyId, valueItem++);
                            string sValue = (value == null || double.IsNaN(value.Value) ? string.Empty : (item.IsTime ? intTimeConverter.ConvertIntToTime(Convert.ToInt32(value), "hh:mm") : value.ToString()));
                            if (value != null || valueItem == 1)
                                AddValueRow(ref rowIndex, sValue, valueItem);
                        } while (value != null && valueItem < dimension);
                    }
                }
            }
        }

        /// <summary>
        /// Column 1 gets the index label when one is given, column 2 a read-only text box, and a
        /// disabled 2-pixel splitter acts as the separator for columns 0 and 1. Incrementing
        /// rowIndex by reference tells the caller which row is free next.
        /// </summary>
        private void AddValueRow(ref int rowIndex, string value, int? parameterValueIndex)
        {
            if (parameterValueIndex != null)
            {
                var labelItemIndex = new Label
                {
                    Content = parameterValueIndex.ToString(),
                    ToolTip = parameterValueIndex.ToString(),
                };
                labelItemIndex.SetValue(Grid.ColumnProperty, 1);
                labelItemIndex.SetValue(Grid.RowProperty, rowIndex);
                gridMain.Children.Add(labelItemIndex);
            }

            var valueTextbox = new TextBox
            {
                Text = value,
                IsReadOnly = true,
                Style = (Style)Application.Current.Resources["styleTextBox"],
            };
            valueTextbox.SetValue(Grid.ColumnProperty, 2);
            valueTextbox.SetValue(Grid.RowProperty, rowIndex);
            gridMain.Children.Add(valueTextbox);

            var gridSplitter = new GridSplitter
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Bottom,
                IsEnabled = false,
                Height = 2,
                Background = (System.Windows.Media.Brush)Application.Current.Resources["GridSplitterBackgroundBrushValidatedParameters"],
            };

            gridSplitter.SetValue(Grid.RowProperty, rowIndex);
            gridSplitter.SetValue(Grid.ColumnSpanProperty, 2);
            gridMain.Children.Add(gridSplitter);

            // One row definition is added per value row, so the grid's row count always matches
            // rowIndex.
            gridMain.RowDefinitions.Add(new RowDefinition());
            rowIndex++;
        }
    }
}
