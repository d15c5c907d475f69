/*
 * Dialog that edits the time settings of a GlGlobalParameters object through a working copy. The
 * constructor copies the passed object, and on the first Loaded event the text boxes are bound
 * two-way to that copy, so typing never changes the original. OK commits the focused box, asks the
 * error provider for field errors and, only if there are none, writes the copy back with Copy and
 * closes with DialogResult true. Cancel closes with false and discards the copy.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

using LanvoLor.Domain;
using Dradetro.WPF.UI.Converters;
using Dradetro.WPF.UI.Controls;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.GUI.Help;
using System.Windows.Controls;

namespace LanvoLor.GUI.Forms.GlobalParameters
{
    /// <summary>
    /// Interaction logic for GlobalTimeParametersWindow.xaml
    /// </summary>
    public partial class GlobalTimeParametersWindow : Window
    {
        private readonly GlGlobalParameters _globalParameters;
        /// <summary>
        /// Never null: when the window is built with null, the copy keeps the values of a new
        /// GlGlobalParameters.
        /// </summary>
        private readonly GlGlobalParameters _globalParametersCopy;
        /// <summary>
        /// Guards Window_Loaded so that data contexts and bindings are set only once, since Loaded
        /// can fire more than once for a window.
        /// </summary>
        private bool _isCreated = false;

        public GlobalTimeParametersWindow(GlGlobalParameters globalParameters)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.GlobalParameters);

            this._globalParameters = globalParameters;
            this._globalParametersCopy = new GlGlobalParameters();
            if (globalParameters != null)
            {
                this._globalParametersCopy.Copy(globalParameters);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving focus to OK makes the box being edited lose focus, which pushes its text
                // into the copy through the LostFocus bindings before errors are read.
                btnOk.Focus();
                List<string> errorFieldsList = new List<string>();
                // errorFieldsList is filled with the failing fields; an empty message means there
                // are no errors.
                string fieldsErrorMessage = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref errorFieldsList);

                if (!fieldsErrorMessage.Equals(String.Empty))
                { 
                    // The singular or plural resource text is chosen by the number of failing
                    // fields, and the window stays open for correction.
                    if (errorFieldsList.Count == 1)
                        Dradetro.WPF.UI.Controls.Messages.ShowInfoWithDetails(this, this.Title,
                            String.Format(Application.Current.Resources["GlobalParametersWindow_HasError"].ToString(),
                            Utils.GetFieldsErrorMessage(errorFieldsList)),
                            fieldsErrorMessage);
                    else
                        Dradetro.WPF.UI.Controls.Messages.ShowInfoWithDetails(this, this.Title,
                            String.Format(Application.Current.Resources["GlobalParametersWindow_HasErrors"].ToString(),
                            Utils.GetFieldsErrorMessage(errorFieldsList)),
                            fieldsErrorMessage);
                    return;
                }
                // Only reached with no field errors. When the window was built with null there is
                // no original to update, so the copy is not written back.
                if (this._globalParameters != null)
                    this._globalParameters.Copy(this._globalParametersCopy);
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                // Any exception goes to the generic error handler; the dialog stays open without a
                // DialogResult.
                GistErrors.GenericError(this, ex);
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The error provider is started only after the window content has rendered.
            errorProvider.ErrorProviderLoaded(sender, null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext points to the original object, but each binding sets its own Source to
            // the copy, and that explicit Source is what these boxes use.
            if (!_isCreated)
            {
                errorProvider.DataContext = _globalParameters;
                this.DataContext = _globalParameters;
                this.SetBindings();
                _isCreated = true;
            }
        }

        /// <summary>
        /// Binds six time fields and the column count, all with the copy as their source.
        /// </summary>
        private void SetBindings()
        {
            SetMtbxOverlap();
            SetMtbxTimeReliefPoints();
            SetTbxNumberofColumns();
            SetTxtFirstMealInferiorLimit();
            SetTxtFirstMealSuperiorLimit();
            SetTxtSecondMealInferiorLimit();
            SetTxtSecondMealSuperiorLimit();
        }

        /// <summary>
        /// Each time box follows this pattern: a two-way binding to one property of the copy,
        /// written back on LostFocus, with IntTimeConverter and the "hh:mm" parameter converting
        /// between the stored value and the text.
        /// </summary>
        private void SetMtbxOverlap()
        {
            GlGlobalParameters source = this._globalParametersCopy;
            Binding binding = new Binding("OverlapTime");
            binding.Source = source;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            binding.Converter = new IntTimeConverter();
            binding.ConverterParameter = "hh:mm";
            binding.Mode = BindingMode.TwoWay;
            mtbxOverlap.SetBinding(TextBox.TextProperty, binding);
        }

        /// <summary>
        /// Same pattern as SetMtbxOverlap, for TimeBetweenReliefPoints.
        /// </summary>
        private void SetMtbxTimeReliefPoints()
        {
            GlGlobalParameters source = this._globalParametersCopy;
            Binding binding = new Binding("TimeBetweenReliefPoints");
            binding.Source = source;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            binding.Converter = new IntTimeConverter();
            binding.ConverterParameter = "hh:mm";
            binding.Mode = BindingMode.TwoWay;
            mtbxTimeReliefPoints.SetBinding(TextBox.TextProperty, binding);
        }

        /// <summary>
        /// NumberHours uses IntNullableConverter, so this box has no time format.
        /// </summary>
        private void SetTbxNumberofColumns()
        {
            GlGlobalParameters source = this._globalParametersCopy;
            Binding binding = new Binding("NumberHours");
            binding.Source = source;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            binding.Converter = new IntNullableConverter();
            binding.Mode = BindingMode.TwoWay;
            tbxNumberofColumns.SetBinding(TextBox.TextProperty, binding);
        }

        /// <summary>
        /// The four meal limit boxes repeat the time pattern for their own properties of the copy.
        /// </summary>
        private void SetTxtFirstMealInferiorLimit()
        {
            GlGlobalParameters source = this._globalParametersCopy;
            Binding binding = new Binding("FirstMealInferiorLimit");
            binding.Source = source;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            binding.Converter = new IntTimeConverter();
            binding.ConverterParameter = "hh:mm";
            binding.Mode = BindingMode.TwoWay;
            txtFirstMealInferiorLimit.SetBinding(TextBox.TextProperty, binding);
        }

        private void SetTxtFirstMealSuperiorLimit()
        {
            GlGlobalParameters source = this._globalParametersCopy;
            Binding binding = new Binding("FirstMealSuperiorLimit");
            binding.Source = source;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            binding.Converter = new IntTimeConverter();
            binding.ConverterParameter = "hh:mm";
            binding.Mode = BindingMode.TwoWay;
            txtFirstMealSuperiorLimit.SetBinding(TextBox.TextProperty, binding);
        }

        private void SetTxtSecondMealInferiorLimit()
        {
            GlGlobalParameters source = this._globalParametersCopy;
            Binding binding = new Binding("SecondMealInferiorLimit");
            binding.Source = source;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            binding.Converter = new IntTimeConverter();
            binding.ConverterParameter = "hh:mm";
            binding.Mode = BindingMode.TwoWay;
            txtSecondMealInferiorLimit.SetBinding(TextBox.TextProperty, binding);
        }

        private void SetTxtSecondMealSuperiorLimit()
        {
            GlGlobalParameters source = this._globalParametersCopy;
            Binding binding = new Binding("SecondMealSuperiorLimit");
            binding.Source = source;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            binding.Converter = new IntTimeConverter();
            binding.ConverterParameter = "hh:mm";
            binding.Mode = BindingMode.TwoWay;
            txtSecondMealSuperiorLimit.SetBinding(TextBox.TextProperty, binding);
        }
    }
}
