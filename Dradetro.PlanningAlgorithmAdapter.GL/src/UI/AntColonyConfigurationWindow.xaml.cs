/*
 * Dialog that lets the user edit ACS algorithm parameters through bound field editors. The
 * constructor gets the working object from ACSAlgorithmParametersAction, either new from
 * CreateParameters or from EditParameters when an existing object is given, and the Parameters
 * property exposes that working object. On first load the field editors and the error provider are
 * bound to it, and once content is rendered the error provider is told to run validation. OK
 * collects validation errors; if there are none, it asks the action to commit through
 * UpdateParameters and closes with DialogResult true. Cancel closes with false and never calls
 * UpdateParameters.
 */
using System.Windows;
using System.Collections.Generic;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Gui;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.WPF.UI.Controls;

namespace Dradetro.PlanningAlgorithmAdapter.GL.UI
{
    /// <summary>
    /// ACS Algorithm Configuration Window
    /// </summary>
    public partial class AntColonyConfigurationWindow : Window
    {
        private string _algorithmWindowLabel;
        /// <summary>
        /// Guards Window_Loaded so setup runs once, since WPF can raise Loaded more than once for
        /// the same window.
        /// </summary>
        private bool _isCreated;

        private ACSAlgorithmParameter _parameters;
        private ACSAlgorithmParametersAction _action;
        /// <summary>
        /// Filled by MessageErrors.GetMessageErrors through a ref argument, and cleared before each
        /// OK attempt.
        /// </summary>
        private List<string> _fieldsWithErrors;
        private int _leftMargin;
        /// <summary>
        /// Collects the configured editors in the order CreateFieldsEditor sets them up.
        /// </summary>
        private List<FieldEditor> _fieldEditorList;

        /// <summary>
        /// Create an AntColonyConfigurationWindow
        /// </summary>
        public AntColonyConfigurationWindow(ACSAlgorithmParameter parameters)
        {
            InitializeComponent();

            _fieldsWithErrors = new List<string>();
            _fieldEditorList = new List<FieldEditor>();

            _isCreated = false;

            // Shared by every editor except AllowDutyCompletion, which is given 5.
            _leftMargin = 230;

            _action = new ACSAlgorithmParametersAction();

            // Makes the window's own resource entries visible to lookups on
            // Application.Current.Resources, as used for the title and the error text; this
            // happens on every construction.
            Application.Current.Resources.MergedDictionaries.Add(this.Resources);

            // With no object to edit, the window works on a fresh object from CreateParameters
            // instead of calling EditParameters.
            if (parameters == null)
            {
                _parameters = _action.CreateParameters();
            }
            else
            {
                _parameters = _action.EditParameters(parameters); // EditParameters returns an parameters object copy
            }
        }

        /// <summary>
        /// Window title
        /// </summary>
        public string AlgorithmWindowLabel
        {
            get { return _algorithmWindowLabel; }
            set { _algorithmWindowLabel = value; }
        }

        /// <summary>
        /// Get ACS Algorithm Parameters
        /// </summary>
        public ACSAlgorithmParameter Parameters
        {
            get
            {
                return _parameters;
            }
        }

        /// <summary>
        /// Create parameters fields editors
        /// </summary>
        private void CreateFieldsEditor()
        {
            // Allow Empty Trips Between Terminus
            fieldEditorAllowEmptyTripsBetweenTerminus.Field = ACSAlgorithmParameter.EntityType.GetField(ACSAlgorithmParameter.AllowEmptyTripsBetweenTerminusFieldIndex);
            fieldEditorAllowEmptyTripsBetweenTerminus.Element = _parameters;
            fieldEditorAllowEmptyTripsBetweenTerminus.IsReadOnly = false;
            fieldEditorAllowEmptyTripsBetweenTerminus.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorAllowEmptyTripsBetweenTerminus);

            // Duty cost
            fieldEditorDutyCost.Field = ACSAlgorithmParameter.EntityType.GetField(ACSAlgorithmParameter.DutyCostFieldIndex);
            fieldEditorDutyCost.Element = _parameters;
            fieldEditorDutyCost.IsReadOnly = false;
            fieldEditorDutyCost.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorDutyCost);

            // Empty travel penalty
            fieldEditorEmptyTravelPenalty.Field = ACSAlgorithmParameter.EntityType.GetField(ACSAlgorithmParameter.EmptyTravelPenaltyFieldIndex);
            fieldEditorEmptyTravelPenalty.Element = _parameters;
            fieldEditorEmptyTravelPenalty.IsReadOnly = false;
            fieldEditorEmptyTravelPenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorEmptyTravelPenalty);

            // Waiting time penalty
            fieldEditorWaitingTimePenalty.Field = ACSAlgorithmParameter.EntityType.GetField(ACSAlgorithmParameter.WaitingTimePenaltyFieldIndex);
            fieldEditorWaitingTimePenalty.Element = _parameters;
            fieldEditorWaitingTimePenalty.IsReadOnly = false;
            fieldEditorWaitingTimePenalty.LeftMargin = _leftMargin;
            _fieldEditorList.Add(fieldEditorWaitingTimePenalty);


            // Allow duty completion 
            fieldEditorAllowDutyCompletion.Field = ACSAlgorithmParameter.EntityType.GetField(ACSAlgorithmParameter.AllowDutyCompletionFieldIndex);
            fieldEditorAllowDutyCompletion.Element = _parameters;
            fieldEditorAllowDutyCompletion.IsReadOnly = false;
            fieldEditorAllowDutyCompletion.LeftMargin = 5;
            _fieldEditorList.Add(fieldEditorAllowDutyCompletion);

            // Iterations
            fieldEditorIterations.Field = ACSAlgorithmParameter.EntityType.GetField(ACSAlgorithmParameter.IterationsFieldIndex);
            fieldEditorIterations.Element = _parameters;
            fieldEditorIterations.IsReadOnly = false;
            fieldEditorIterations.LeftMargin = _leftMargin; 
            _fieldEditorList.Add(fieldEditorIterations);

            // Ant Colony Size
            fieldEditorColonySize.Field = ACSAlgorithmParameter.EntityType.GetField(ACSAlgorithmParameter.ColonySizeFieldIndex);
            fieldEditorColonySize.Element = _parameters;
            fieldEditorColonySize.IsReadOnly = false;
            fieldEditorColonySize.LeftMargin = _leftMargin; 
            _fieldEditorList.Add(fieldEditorColonySize);
        }

        #region Event Handlers

        /// <summary>
        /// Runs after the content is first rendered, so the editors are already bound to
        /// _parameters when the error provider evaluates them.
        /// </summary>
        private void Window_ContentRendered(object sender, System.EventArgs e) // Force window to proccess validation rules
        {
            this.errorProvider.ErrorProviderLoaded(sender, null);
        }

        /// <summary>
        ///  Load parameters to be edited by user
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // For example, a label "ACS" and a configurationLabel resource "Configuration"
                // give the title "ACS - Configuration"; a null label leaves the title starting
                // with " - ".
                this.Title = string.Format("{0} - {1}", _algorithmWindowLabel, Application.Current.Resources["configurationLabel"]).ToString();
                CreateFieldsEditor();
                // Set after the editors are bound, so validation reads the same object the editors
                // change.
                this.errorProvider.DataContext = _parameters;
                _isCreated = true;
            }
        }

        /// <summary>
        /// Update parameters and close the window
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;

                // Without this, names from an earlier failed attempt would stay in the list and be
                // reported again.
                _fieldsWithErrors.Clear();

                // An empty return string means no field has an error; otherwise it holds the
                // detail text, and _fieldsWithErrors holds the affected field names.
                string errorsDetails = MessageErrors.GetMessageErrors(Application.Current.Resources, this.errorProvider, ref _fieldsWithErrors);

                if (!errorsDetails.Equals(string.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                        Messages.ShowInfoWithDetails(this, this.Title, string.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, this.Resources)), errorsDetails);
                    else
                        Messages.ShowInfoWithDetails(this, this.Title, string.Format(Application.Current.Resources["Parameters_editParametersHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors, this.Resources)), errorsDetails);
                    // The cursor is reset here because this early return leaves the try block
                    // without reaching the catch, and the window stays open for corrections.
                    this.Cursor = null;
                    return;
                }

                // Reached only when validation reported no errors; the action, not this window,
                // writes the edited values back.
                _action.UpdateParameters();

                // WPF allows DialogResult only on a window shown with ShowDialog; otherwise it
                // throws InvalidOperationException, which the catch below reports.
                this.DialogResult = true;

                this.Close();
            }
            catch (System.Exception ex)
            {
                // Any exception leaves the window open with DialogResult unset, after the wait
                // cursor is cleared and the message is shown.
                this.Cursor = null;
                Messages.ShowError(this, this.Title, ex.Message);
            }
        }

        /// <summary>
        /// Close the window without update the parameters
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // UpdateParameters is never called on this path, so the action is not asked to commit
            // the edits.
            this.DialogResult = false;
            this.Close();
        }

        #endregion
    }
}
