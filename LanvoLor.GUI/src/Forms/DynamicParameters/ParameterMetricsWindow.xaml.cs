/*
 * Shows a window that lists duty-scoped parameters and, for the selected one, works out its min,
 * max, average, sum, median, mode and range over the schedule's driver duties. On first load it
 * builds the list, selects the first row, binds three read-only field editors to the selected
 * parameter and applies the stored window layout. Closing stores that layout again under the same
 * key. Each selection change reads the parameter's value per duty through DynamicVisualValidation.
 * It gets min, max, average and sum from an MTParser expression built from those values, computes
 * median, mode and range locally, and formats time parameters as hh:mm.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using MTPARSERCOMLib;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;
using LanvoLor.Import;
using LanvoLor.ImportExport.Interfaces;
using LanvoLor.GUI.Help;
using Dradetro.Reports.Base;
using Dradetro.WPF.UI;
using Dradetro.WPF.UI.Converters;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Mouse = System.Windows.Input.Mouse;

#endregion

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    ///<summary>
    ///  Interaction logic for ParameterMetricsWindow.xaml
    ///</summary>
    public partial class ParameterMetricsWindow : Window
    {
        #region Variables

        /// <summary>
        /// Makes the Loaded setup run only once, because WPF can raise Loaded again for the same
        /// window.
        /// </summary>
        private bool _isCreated;
        private GlElements _glElements;
        private GlDocument _glDocument;
        /// <summary>
        /// Currently selected parameter; it is only assigned in the selection handler and is read
        /// by WindowLoaded to bind the field editors.
        /// </summary>
        private Parameter _parameter;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize the ParameterMetricsWindow
        /// </summary>
        public ParameterMetricsWindow()
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.DynamicParametersMetrics);
        }

        /// <summary>
        /// Initialize the ParameterMetricsWindow
        /// </summary>
        /// <param name="glElements">GlElements</param>
        public ParameterMetricsWindow(GlElements glElements)
            : this()
        {
            _glElements = glElements;
            // The document supplies the model, the schedule and the config that the other methods
            // read.
            _glDocument = _glElements.GlWorld.GlDocument;
        }

        #endregion

        #region Methods

        #region MainWindowEvents
        /// <summary>
        /// Window Loaded event
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                fvListView.CreateColumns((EntityType)_glDocument.World.Model.GetElementType("Parameter"), "viewNamesProcedureParameters");
                LoadListViewItemSource();
                
                fvListView.Focus();
                // Selecting the first row raises the selection handler, which assigns _parameter
                // and fills the metrics; the field editor setup below depends on that having
                // happened first.
                fvListView.SelectedIndex = 0;
                fvListView.ScrollIntoView(fvListView.SelectedItem);

                feParameterName.Field = _parameter.ElementType.GetField("Name");
                feParameterName.Element = _parameter;
                feParameterName.IsReadOnly = true;
                feParameterName.LeftMargin = 100;
                feParameterName.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                feParameterDescription.Field = _parameter.ElementType.GetField("Description");
                feParameterDescription.Element = _parameter;
                feParameterDescription.IsReadOnly = true;
                feParameterDescription.LeftMargin = 100;
                feParameterDescription.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                // Only the description goes through a converter; name and title show the raw field
                // value.
                feParameterDescription.Converter = new ParameterResourceConverter();

                feParameterTitle.Field = _parameter.ElementType.GetField("Title");
                feParameterTitle.Element = _parameter;
                feParameterTitle.IsReadOnly = true;
                feParameterTitle.LeftMargin = 100;
                feParameterTitle.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                MetricsLeftColumn.Width = new GridLength(95);

                // Restores the stored layout under "dynamicParameterMetrics"; Window_Closing saves
                // under the same key, so the two must stay identical.
                GLWindowDefinitions.ApplyGLWindowDefinitions("dynamicParameterMetrics", this, fvListView);

                _isCreated = true;
            }
        }

        /// <summary>
        /// Window is rendered, the window is loaded and initialized
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Pins the list to its first rendered size so that later content or window changes do
            // not resize it.
            fvListView.MinWidth = fvListView.ActualWidth;
            fvListView.MaxWidth = fvListView.ActualWidth;
            fvListView.MinHeight = fvListView.ActualHeight;
            fvListView.MaxHeight = fvListView.ActualHeight;
        }

        /// <summary>
        /// Window_Closing event
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GLWindowDefinitions.UpdateGLWindowDefinitions("dynamicParameterMetrics", this, fvListView);
        }

        #region Button events

        /// <summary>
        /// Close button click event
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = null;
            Close();
        }

        #endregion
        #endregion

        /// <summary>
        /// Calculates the metrics of the selected parameter over all driver duties
        ///  - values are shown as time if parameter datatype is time
        /// </summary>
        private void FVListViewSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (fvListView.SelectedItem != null)
            {
                // The wait cursor is set both app-wide and on the window and is cleared at the end
                // of this handler.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                _parameter = (Parameter)fvListView.SelectedItem;

                feParameterName.Element = _parameter;
                feParameterDescription.Element = _parameter;
                feParameterTitle.Element = _parameter;

                // formelString and allValues receive the same values in the same order; the parser
                // uses the string and the local statistics use the list.
                var mp = new MTParserClass();
                StringBuilder formelString = new StringBuilder("(");
                List<double> allValues = new List<double>();
                var valid = new DynamicVisualValidation(Application.Current.Resources, _glDocument);

                foreach (DriverDuty driverDuty in _glDocument.Schedule.DriverDuties)
                {
                    // Duties without work blocks add no value to any metric.
                    if (driverDuty.WorkBlocks.Count <= 0)
                        continue;
                    
                    // The validator reads the duty type from this field, so it must be set before
                    // each GetVariable call.
                    valid._driverDutyType = driverDuty.DriverDutyType;
                    var value = valid.GetVariable(_parameter.Name, driverDuty.Id, null);
                    if (value != null)
                    {
                        // Invariant culture keeps '.' as the decimal separator so the comma stays
                        // an argument separator, e.g. 7.5 is written as "7.5," rather than "7,5,".
                        formelString.Append(value.Value.ToString(CultureInfo.InvariantCulture));
                        formelString.Append(",");

                        allValues.Add(value.Value);
                    }
                }

                // Drops the trailing comma: "(3,5," becomes "(3,5" and then "(3,5)". With no
                // values the lone "(" is removed, leaving ")".
                formelString.Length -= 1;
                formelString.Append(")");

                // Length exceeds 2 only when at least one value was appended, e.g. one value gives
                // "(4)" with length 3, no values gives ")".
                if (formelString.Length > 2)
                {
                    double? mode = null;
                    double median;
                    double range;
                    // With a single value, the else branch uses that value as both median and mode
                    // and sets the range to 0.
                    if (allValues.Count > 1)
                    {
                        allValues.Sort((v1, v2) => v1.CompareTo(v2));

                        // For an even count, the median is the mean of the two middle values, e.g.
                        // [1,3,5,9] gives center 2 and (5+3)/2 = 4. For an odd count, the floor
                        // picks the middle, e.g. [1,3,5] gives index 1 and the value 3.
                        if ((allValues.Count%2) == 0)
                        {
                            int center = allValues.Count/2;
                            median = (allValues[center] + allValues[center - 1])/2;
                        }
                        else
                        {
                            int center = Convert.ToInt32(Math.Floor(allValues.Count/2.0));
                            median = allValues[center];
                        }
                        // The list is sorted, so the last minus the first is max minus min.
                        range = allValues[allValues.Count - 1] - allValues[0];

                        // A value becomes mode only on a repeat, so when all values are distinct
                        // the mode stays null and the "undetermined" text is shown.
                        Dictionary<double, int> numberOfDuplicates = new Dictionary<double, int>();
                        int highestNumberOfDuplicate = 0;
                        foreach (double t in allValues)
                        {
                            double value = t;
                            if (numberOfDuplicates.ContainsKey(value))
                            {
                                numberOfDuplicates[value]++;
                                // The strict > keeps the first value to reach the top count.
                                // Because the list is sorted, ties go to the smallest, e.g.
                                // [2,2,5,5] gives 2.
                                if (mode == null || numberOfDuplicates[value] > highestNumberOfDuplicate)
                                {
                                    mode = value;
                                    highestNumberOfDuplicate = numberOfDuplicates[value];
                                }
                            }
                            else
                                numberOfDuplicates.Add(value, 1);
                        }
                    }
                    else
                    {
                        median = allValues[0];
                        mode = allValues[0];
                        range = 0;
                    }

                    // The parser evaluates function calls such as "min(3,5)"; min, max, avg and
                    // sum all use the same argument list.
                    double min = mp.evaluate(string.Format("min{0}", formelString));
                    double max = mp.evaluate(string.Format("max{0}", formelString));
                    double avg = mp.evaluate(string.Format("avg{0}", formelString));
                    double sum = mp.evaluate(string.Format("sum{0}", formelString));

                    if(_parameter.IsTime)
                    {
                        // Convert.ToInt32 rounds to the nearest integer, with halves going to
                        // even, before formatting as hh:mm, e.g. an average of 7.5 becomes 8 and
                        // 6.5 becomes 6.
                        IntTimeConverter intTimeConverter = new IntTimeConverter();
                        txtMin.Text = intTimeConverter.ConvertIntToTime(Convert.ToInt32(min), "hh:mm");
                        txtMax.Text = intTimeConverter.ConvertIntToTime(Convert.ToInt32(max), "hh:mm");
                        txtMedian.Text = intTimeConverter.ConvertIntToTime(Convert.ToInt32(median), "hh:mm");
                        txtAverage.Text = intTimeConverter.ConvertIntToTime(Convert.ToInt32(avg), "hh:mm");
                        txtSum.Text = intTimeConverter.ConvertIntToTime(Convert.ToInt32(sum), "hh:mm");
                        txtMode.Text = mode != null ? intTimeConverter.ConvertIntToTime(Convert.ToInt32(mode), "hh:mm") : Application.Current.Resources["DynamicParametersMetrics_ModeUndetermined"].ToString();
                        txtRange.Text = intTimeConverter.ConvertIntToTime(Convert.ToInt32(range), "hh:mm");
                    }
                    else
                    {
                        // Non-time values are formatted with the current culture.
                        txtMin.Text = min.ToString();
                        txtMax.Text = max.ToString();
                        txtMedian.Text = median.ToString();
                        txtAverage.Text = avg.ToString();
                        txtSum.Text = sum.ToString();
                        txtMode.Text = mode != null ? mode.ToString() : Application.Current.Resources["DynamicParametersMetrics_ModeUndetermined"].ToString();
                        txtRange.Text = range.ToString();
                    }
                }
                else
                {
                    // Reached when no duty produced a value for the selected parameter.
                    txtMin.Text = string.Empty;
                    txtMax.Text = string.Empty;
                    txtMedian.Text = string.Empty;
                    txtAverage.Text = string.Empty;
                    txtSum.Text = string.Empty;
                }
                Mouse.OverrideCursor = null;
                Cursor = null;
            }
        }

        /// <summary>
        /// Fills the list with the system parameters first, then the configured parameters that
        /// have duty scope and pass the use-type filter.
        /// </summary>
        public void LoadListViewItemSource()
        {
            List<Parameter> itemSource = new List<Parameter>();
            itemSource.AddRange(DutyParameters.GetSystemParameters(true));

            foreach (var customParameter in _glDocument.Config.Parameters)
            {
                // Only includes parameters with duty scope
                if (customParameter.Scope != (int)ParameterScope.Duty)
                    continue;

                // && binds tighter than ||, so this reads as (InputWithSetOptions with neither
                // Dimension nor DimensionParameter) or InputLimited; an InputLimited parameter is
                // added whatever its dimension.
                if(customParameter.UseType == (int)ParameterUseType.InputWithSetOptions &&
                   (customParameter.Dimension == null && customParameter.DimensionParameter == null)  || 
                    customParameter.UseType == (int)ParameterUseType.InputLimited)
                    itemSource.Add(customParameter);
            }

            // Order matters here: index 0, selected on load, is the first system parameter
            // whenever any exist.
            fvListView.ItemsSource = itemSource;
        }
        #endregion
    }
}
