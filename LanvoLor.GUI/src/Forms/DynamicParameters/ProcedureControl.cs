using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using Dradetro.WPF.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    /// <summary>
    /// Interaction logic for ProcedureControl.xaml
    /// </summary>
    public partial class ProcedureControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Null until Start runs; Start must come before Loaded, because the Loaded handler binds
        /// to _parameter and Validate reads _glDocument and _parameter.Name.
        /// </summary>
        private GlDocument _glDocument = null;
        private Parameter _parameter = null;
        private Window _owner = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the procedure.
        /// </summary>
        /// <value>
        /// The procedure.
        /// </value>
        public string Procedure
        {
            // Reads the raw text box rather than the bound parameter, so it also holds edits not
            // yet pushed back by the LostFocus binding.
            get { return this.txtProcedure.Text; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureControl"/> class.
        /// </summary>
        public ProcedureControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Handles the Loaded event of the ProcedureControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ProcedureControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The source is the parameter given to Start, so Start has to run before the control
            // loads. With LostFocus the typed formula reaches Parameter.Procedure only when the
            // text box loses focus, not on every keystroke.
            var procedureBinding = new Binding("Procedure") { Source = _parameter, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus, Mode = BindingMode.TwoWay };
            this.txtProcedure.SetBinding(TextBox.TextProperty, procedureBinding);
        }

        /// <summary>
        /// Handles the TextChanged event of the TxtProcedure control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void txtProcedure_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the Operators control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Operators_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var mtOperator = (MTParserObject)((ListBoxItem)sender).Tag;

            var placeCaretPosition = this.txtProcedure.CaretIndex;
            // Work out the caret target from the old caret before Text is replaced. Setting Text
            // resets the caret, so reading it afterwards would be wrong. Example: caret 4, symbol
            // "+" gives 5.
            placeCaretPosition += mtOperator.Symbol.Length;

            // Assigning the whole Text raises TextChanged once and does not update the bound
            // parameter until focus leaves the box.
            this.txtProcedure.Text = this.txtProcedure.Text.Insert(this.txtProcedure.CaretIndex, mtOperator.Symbol);
            this.txtProcedure.CaretIndex = placeCaretPosition;

            // Scroll so the caret line stays visible in the multi-line, wrapping box after a long
            // insertion.
            var lineIndex = this.txtProcedure.GetLineIndexFromCharacterIndex(this.txtProcedure.CaretIndex);
            this.txtProcedure.ScrollToLine(lineIndex);
        }

        /// <summary>
        /// Handles the GotFocus event of the Operators control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Operators_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps at most one operator selected, so the focused item is the only
            // highlighted one.
            this.lbxProcedure.SelectedItem = null;
            ((ListBoxItem)sender).IsSelected = true;
            // Focus goes straight back to the formula box, so the caret position stays the
            // insertion point for the next double-click.
            this.txtProcedure.Focus();
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the Functions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Functions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same insertion as the operators list, but takes the function's symbol from the item
            // Tag set in Start.
            var mtOperator = (MTParserObject)((ListBoxItem)sender).Tag;

            var placeCaretPosition = this.txtProcedure.CaretIndex;
            placeCaretPosition += mtOperator.Symbol.Length;

            this.txtProcedure.Text = this.txtProcedure.Text.Insert(this.txtProcedure.CaretIndex, mtOperator.Symbol);
            this.txtProcedure.CaretIndex = placeCaretPosition;

            var lineIndex = this.txtProcedure.GetLineIndexFromCharacterIndex(this.txtProcedure.CaretIndex);
            this.txtProcedure.ScrollToLine(lineIndex);
        }

        /// <summary>
        /// Handles the GotFocus event of the Functions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Functions_GotFocus(object sender, RoutedEventArgs e)
        {
            this.lbxFunctions.SelectedItem = null;
            ((ListBoxItem)sender).IsSelected = true;
            this.txtProcedure.Focus();
        }

        /// <summary>
        /// Inserts the parameter's Name, which is the identifier the validation checks for unknown
        /// and circular references.
        /// </summary>
        private void ExistingParameter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Content holds the Parameter object itself (Start sets both Content and Tag to it),
            // so the cast is valid only for items built there.
            var namedParameter = (Parameter)((ListViewItem)sender).Content;

            // First we place the caret correctly and the move it at the position of the parameter
            var placeCaretPosition = this.txtProcedure.CaretIndex;
            placeCaretPosition += namedParameter.Name.Length;

            this.txtProcedure.Text = this.txtProcedure.Text.Insert(this.txtProcedure.CaretIndex, namedParameter.Name);
            this.txtProcedure.CaretIndex = placeCaretPosition;
            var lineIndex = this.txtProcedure.GetLineIndexFromCharacterIndex(this.txtProcedure.CaretIndex);

            // The character index may not map to a line, for example before layout, in which case
            // the returned index is negative and scrolling is skipped.
            if (lineIndex >= 0)
                this.txtProcedure.ScrollToLine(lineIndex);
        }

        /// <summary>
        /// Handles the GotFocus event of the ExistingParameter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ExistingParameter_GotFocus(object sender, RoutedEventArgs e)
        {
            // A ListView can multi-select, so all items are cleared to leave only the focused one
            // selected.
            this.lvExistingParameters.SelectedItems.Clear();
            ((ListViewItem)sender).IsSelected = true;
            this.txtProcedure.Focus();
        }

        #endregion

        /// <summary>
        /// Starts the specified gl value.
        /// </summary>
        /// <param name="glDocument">The gl value.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="owner">The owner.</param>
        public void Start(GlDocument glDocument, Parameter parameter, Window owner)
        {
            _glDocument = glDocument;
            _parameter = parameter;
            _owner = owner;

            // Columns must exist before items are added so each Parameter is shown in them.
            this.lvExistingParameters.CreateColumns(Parameter.EntityType, "viewNamesProcedureParameters");

            // Parameters with no UseType are kept. Those whose UseType is Bizbus or Bsl are left
            // out of the list.
            var parameters = _glDocument.Config.Parameters.ToList().FindAll(p => !p.UseType.HasValue || (p.UseType != (int)ParameterUseType.Bizbus && p.UseType != (int)ParameterUseType.Bsl));
            // System parameters are added after the configured ones, so they appear at the end of
            // the list.
            parameters.AddRange(DutyParameters.GetSystemParameters());
            foreach (var namedParameter in parameters)
            {
                var lboxItem = new ListViewItem() { Content = namedParameter, Tag = namedParameter };
                lboxItem.MouseDoubleClick += new MouseButtonEventHandler(ExistingParameter_MouseDoubleClick);
                lboxItem.Focusable = true;
                lboxItem.GotFocus += new RoutedEventHandler(ExistingParameter_GotFocus);

                this.lvExistingParameters.Items.Add(lboxItem);
            }

            // Operators and functions use the same list of parser objects the validator uses, so
            // any symbol inserted here is one the parser knows.
            foreach (var mtObject in DynamicVisualValidation.GetAllOperators())
            {
                var lboxItem = new ListBoxItem() { Content = mtObject.Symbol, Tag = mtObject };
                lboxItem.ToolTip = ParserManager.GetDescriptionResource(mtObject);
                lboxItem.MouseDoubleClick += new MouseButtonEventHandler(Operators_MouseDoubleClick);
                lboxItem.Focusable = true;
                lboxItem.GotFocus += new RoutedEventHandler(Operators_GotFocus);
                this.lbxProcedure.Items.Add(lboxItem);
            }

            foreach (var mtObject in DynamicVisualValidation.GetAllFunctions())
            {
                var lboxItem = new ListBoxItem() { Content = mtObject.Symbol, Tag = mtObject };
                lboxItem.ToolTip = ParserManager.GetDescriptionResource(mtObject);
                lboxItem.MouseDoubleClick += new MouseButtonEventHandler(Functions_MouseDoubleClick);
                lboxItem.Focusable = true;
                lboxItem.GotFocus += new RoutedEventHandler(Functions_GotFocus);
                this.lbxFunctions.Items.Add(lboxItem);
            }

            // The lists themselves never take focus. Only their items do, and those hand focus on
            // to the formula box.
            this.lvExistingParameters.Focusable = false;
            this.lbxFunctions.Focusable = false;
            this.lbxProcedure.Focusable = false;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>The result of the validation</returns>
        public bool Validate()
        {
            // Checks run in order and stop at the first failure. Val and Vop transforms rewrite
            // parserString in place, so later checks see the transformed formula, not the raw
            // text.
            var dynamicVal = new DynamicVisualValidation(_glDocument);
            var parserString = txtProcedure.Text;

            if (!dynamicVal.TransformVal(ref parserString))
                return false;

            if (!dynamicVal.TransformVop(ref parserString, null))
                return false;

            // The visited list starts with the edited parameter's own name, so a formula that
            // leads back to it is reported as circular.
            if (!dynamicVal.CheckCircularReference(_parameter.Name, parserString, new List<string>() { _parameter.Name }))
            {
                Messages.ShowError(this._owner, Application.Current.Resources[LanvoLor.GUI.Constants.ResourceDictStrings.parameter_CircularReference_WindowTitle].ToString(), string.Format(Application.Current.Resources[LanvoLor.GUI.Constants.ResourceDictStrings.parameter_CircularReference_WindowMessage].ToString(), dynamicVal.CircularInvalidParameter));
                return false;
            }

            // Every unknown name is collected and shown in one details dialog rather than one
            // message per name.
            var invalidParameters = dynamicVal.GetInvalidParameters(parserString);
            if (invalidParameters.Count > 0)
            {
                Messages.ShowErrorWithDetails(this._owner, Application.Current.Resources[LanvoLor.GUI.Constants.ResourceDictStrings.parameter_InvalidParameter_WindowTitle].ToString(), Application.Current.Resources[LanvoLor.GUI.Constants.ResourceDictStrings.parameter_InvalidParameter_WindowMessage].ToString(), Utils.GetDetails(invalidParameters));
                return false;
            }

            return true;
        }
    }
}
