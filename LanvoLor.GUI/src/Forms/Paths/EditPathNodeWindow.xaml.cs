/*
 * Dialog that edits or creates a PathNode within a Path, offering every network node in the Node
 * picker. WindowLoaded builds the node if needed and binds it to the field editor and the error
 * provider. For the first node of a path it also clears and locks Distance and Duration. OK
 * commits the focused field and gathers errors through GetErrors; with none, it hands the node to
 * PathNodeAction.Edit and closes with DialogResult true. Cancel and Escape only call Close, so the
 * confirmation in Window_Closing decides whether the window really shuts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.Paths
{
    /// <summary>
    /// Interaction logic for EditPathNodeWindow.xaml
    /// </summary>
    public partial class EditPathNodeWindow
    {
        #region Private/Protected Vars
        private Path _path;
        private PathNode _pathNode;
        private bool _isReadOnly;
        private bool _isCreated;
        private readonly List<string> _fieldsWithErrors;
        private BusinessLogic.Network.PathNodeAction _pathNodeAction;
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Supplies the document and the exit confirmation used when closing.
        /// </summary>
        private readonly GlElements _glElements;

        #endregion

        #region Public Vars
        /// <summary>
        /// Read-only hides OK and turns Cancel into Close. The setter needs the buttons built by
        /// InitializeComponent. The flag is copied into the field editor only by SetFieldsEditor on
        /// first load.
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
        /// When true, WindowLoaded sets Distance and Duration to null and disables both fields in
        /// the editor.
        /// </summary>
        public bool FirstPathNode { get; set; }
        /// <summary>
        /// Passed to ConfirmExitWindow when the window closes without a successful OK.
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }
        #endregion

        #region Constructors

        public EditPathNodeWindow(GlElements glElements) : this(glElements, null, null)
        {
            
        }

        public EditPathNodeWindow(GlElements glElements, PathNode pathNode, Path path)
        {
            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.Paths);

            _path = path;
            _pathNode = pathNode;
            IsReadOnly = false;
            _isCreated = false;
            _fieldsWithErrors = new List<string>();
            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;


            // Attached through the static PathNode.EntityType, so the Node field lists what
            // GetAvailableNodes returns.
            ReferencePicker vehicleTypesPicker = new ReferencePicker();
            vehicleTypesPicker.GetElementsCallback += GetAvailableNodes;
            ((FTReference)PathNode.EntityType.GetField("Node").FieldType).Picker = vehicleTypesPicker;


            // Binds Escape to the cancel handler, which only closes the window and leaves
            // confirmation to Window_Closing.
            RoutedCommand addPageCommand = new RoutedCommand();
            KeyGesture newKeyGesture = new KeyGesture(Key.Escape);
            addPageCommand.InputGestures.Add(newKeyGesture);
            CommandBindings.Add(new CommandBinding(addPageCommand, btnCancelClick));


        }

        /// <summary>
        /// Returns every node in the network without filtering; element and fieldName are not used.
        /// </summary>
        public virtual IEnumerable<IFieldValues> GetAvailableNodes(IFieldValues element, string fieldName)
        {
            var nodes = new System.Collections.ObjectModel.Collection<IFieldValues>();
            foreach (Node node in _glDocument.Network.Nodes)
            {
                nodes.Add(node);
            }
            return nodes;
        }

                
        private void SetFieldsEditor()
        {
            fieldsEditor.EntityType = PathNode.EntityType;
            fieldsEditor.Element = _pathNode;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;
            ErrorProvider.DataContext = _pathNode;
        }

        /// <summary>
        /// Builds the error text shown on OK and fills _fieldsWithErrors, which decides the message
        /// choice. Only Node and Duration are recorded as field names, while the text comes from
        /// all ErrorProvider messages, one per line. Example: an error only on Node gives a count
        /// of one and the singular message. Messages with no recorded field give a count of zero
        /// and the plural message. An empty string means no errors were found.
        /// </summary>
        private string GetErrors()
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (fieldsEditor.HasErrors())
            {
                if (fieldsEditor.HasErrors(PathNode.EntityType.GetField(PathNode.NodeFieldIndex).Name))
                {
                    _fieldsWithErrors.Add(PathNode.EntityType.GetField(PathNode.NodeFieldIndex).Name);
                }

                if (fieldsEditor.HasErrors(PathNode.EntityType.GetField(PathNode.DurationFieldIndex).Name))
                {
                    _fieldsWithErrors.Add(PathNode.EntityType.GetField(PathNode.DurationFieldIndex).Name);
                }
            }

            // On failure, focus moves to the first invalid element so the user lands on it.
            bool isWindowValid = ErrorProvider.Validate();
            if (!isWindowValid)
            {
                ErrorProvider.GetFirstInvalidElement().Focus();
            }

            List<string> errorMessages = ErrorProvider.ErrorMessages;
            foreach (string errorMessage in errorMessages)
                stringBuilder.AppendLine(errorMessage);

            return stringBuilder.ToString();
        }


        #endregion

        #region Events

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                _pathNodeAction = new BusinessLogic.Network.PathNodeAction(_glDocument);
                if (_pathNode == null)
                {
                    // A missing node is created with a temporary id that the document issues for
                    // this type name.
                    _pathNode = new PathNode(_glDocument.GetTemporaryNextNewId(typeof(PathNode).Name));
                }
                SetFieldsEditor();

                if (FirstPathNode)
                {
                    _pathNode.Distance = null;
                    _pathNode.Duration = null;
                    fieldsEditor.FieldsDisabled.Add("Distance");
                    fieldsEditor.FieldsDisabled.Add("Duration");
                }

                _isCreated = true;
            }
        }

        private void WindowContentRendered(object sender, EventArgs e)
        {
            fieldsEditor.SetFirstControlFocused();
            ErrorProvider.ErrorProviderLoaded(sender, null);
        }
        void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focusing OK commits the edit in the focused control, because the bindings update
                // on LostFocus.
                btnOk.Focus();
                // The list is reused between clicks, so it is emptied before GetErrors adds to it.
                _fieldsWithErrors.Clear();
                string messageErrors = GetErrors();

                if (!messageErrors.Equals(String.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["paths_editPathNodeHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageErrors);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["paths_editPathNodeHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageErrors);
                    }

                    return;
                }

                // Copies are not passed to the edit action. A false result throws, is reported by
                // the catch and leaves the dialog open.
                if (!_pathNode.IsCopy && !_pathNodeAction.Edit(_pathNode, _path))
                {
                    throw new Exception(Application.Current.Resources["paths_editPathNodeEditActionHasError"].ToString());
                }

                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                BusinessLogic.Generic.GistErrors.GenericError(this, ex);
            }
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A successful OK sets DialogResult, so a close caused by OK skips the
            // unsaved-changes confirmation; any other close asks and may be cancelled.
            if (DialogResult != true)
            {
                // Moving focus first commits any pending edit, so ConfirmExitWindow receives the
                // node with its current values.
                btnCancel.Focus();
                // The return value of ConfirmExitWindow becomes e.Cancel, so true keeps the window
                // open.
                e.Cancel = _glElements.ConfirmExitWindow(this, Title, _pathNode, IsFirstLevelWindow);
            }
        }
        #endregion

    }
}
