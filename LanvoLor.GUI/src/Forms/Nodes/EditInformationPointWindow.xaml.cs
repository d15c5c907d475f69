/*
 * Edits one information point of a network node in a dialog whose fields are bound two-way to the
 * point and update the point when a field loses focus. On first load it creates the point on the
 * node if none was passed, then binds the fields editor, error provider and main grid to that
 * point. OK first gathers binding errors. It then validates either the new point, or, for an
 * existing point, applies the edit action and validates the whole node. Only a first-level window
 * confirms the world's changes, and every other close goes through a confirmation that rolls world
 * changes back.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Bennedik.Validation.Integration.WPF;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Dradetro.FieldValues.Changes;
using LanvoLor.GUI.Help;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.WPF.UI.Controls;

#endregion Using Directives

namespace LanvoLor.GUI.Forms.Nodes
{
    public partial class EditInformationPointWindow
    {
        #region Attributes

        /// <summary>
        /// Owner of the point. It is required when no point is passed, because loading creates the
        /// point on it.
        /// </summary>
        private Node _node;
        /// <summary>
        /// Set only by the four-argument constructor. When true, the Description field gets focus
        /// after rendering.
        /// </summary>
        private readonly bool _isTimeSet;
        private InformationPoint _informationPoint;
        private bool _isReadOnly;
        private bool _isCreated;
        /// <summary>
        /// Set just before OK closes the window, so Window_Closing skips its confirmation and
        /// rollback.
        /// </summary>
        private bool _isClosingFromOk;
        /// <summary>
        /// Field names that the error helpers collect through ref. ShowErrors reads them to pick a
        /// singular or plural message, and each OK click starts with this list cleared.
        /// </summary>
        private List<string> _fieldsWithErrors;
        /// <summary>
        /// Created on first load against the document, and used only to apply edits to an existing
        /// point.
        /// </summary>
        private InformationPointAction _informationPointAction;
        private readonly GlDocument _glDocument;
        private readonly GlElements _glElements;

        #endregion Attributes

        #region Constructors

        public EditInformationPointWindow(GlElements glElements)
            : this(glElements, null, null)
        {
        }

        public EditInformationPointWindow(GlElements glElements, InformationPoint informationPoint, Node node)
            : this(glElements, informationPoint, node, false)
        {
        }

        public EditInformationPointWindow(GlElements glElements, InformationPoint informationPoint, Node node, bool isTimeSet)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.InformationPoints);
            _node = node;
            _isTimeSet = isTimeSet;
            _informationPoint = informationPoint;
            // Runs the setter so the buttons start in edit mode. The setter touches controls, so
            // it must follow InitializeComponent.
            IsReadOnly = false;
            _isCreated = false;
            _fieldsWithErrors = new List<string>();
            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;

            Closing += Window_Closing;

            // Escape is routed to the Cancel handler, so it also closes through Window_Closing
            // with its confirmation.
            var cancelAndRevert = new RoutedCommand();
            var keyGestureEscape = new KeyGesture( Key.Escape );
            cancelAndRevert.InputGestures.Add( keyGestureEscape );
            CommandBindings.Add( new CommandBinding( cancelAndRevert, btnCancelClick ) );
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Changing this swaps OK's visibility and Cancel's caption. The fields editor reads the
        /// value only once, on first load, so callers must set it before the window is shown.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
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

        public bool IsFirstLevelWindow { get; set; }

        public bool IsNew { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Binds the editor to the current point two-way with LostFocus updates, so a typed value
        /// reaches the point only when focus leaves its control. Null values are not allowed.
        /// </summary>
        private void SetFieldsEditor()
        {
            fieldsEditor.EntityType = InformationPoint.EntityType;

            fieldsEditor.Element = _informationPoint;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;
        }

        #endregion Methods

        #region Events

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once; the guard keeps the point and the bindings from
            // being created again.
            if (!_isCreated)
            {
                _informationPointAction = new InformationPointAction(_glDocument);

                if (_informationPoint == null)
                {
                    // With no point passed, a new one is created on the node right away, so the
                    // bindings have a point while editing.
                    _informationPoint = _node.CreateInformationPoint(null, string.Empty);
                }

                SetFieldsEditor();

                errorProvider.DataContext = _informationPoint;

                // The grid's DataContext is bound to the point, so child bindings resolve against
                // it.
                var bindingContext = new Binding {Source = _informationPoint};
                gridMain.SetBinding(DataContextProperty, bindingContext);

                _isCreated = true;
            }
        }

        /// <summary>
        /// _isClosingFromOk signals a close from btnOkClick, which skips the confirmation. Every
        /// other close asks first and rolls back world changes if the user agrees.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!_isClosingFromOk)
            {
                // Moving focus to Cancel fires LostFocus on the edited control, which commits its
                // value before the confirmation runs.
                btnCancel.Focus();

                // ConfirmExitWindow's result becomes Cancel. True keeps the window open; false
                // lets it close and discards the world's changes.
                e.Cancel = _glElements.ConfirmExitWindow(this, Title, _informationPoint, IsFirstLevelWindow);

                if (!e.Cancel)
                {
                    _glElements.GlWorld.CancelChanges();    
                }
            }            
        }

        private void WindowContentRendered(object sender, EventArgs e)
        {
            // Focuses the first field, then moves focus to Description when the window was opened
            // with a time set.
            fieldsEditor.SetFirstControlFocused();
            errorProvider.ErrorProviderLoaded(sender, null);
            if (_isTimeSet)
            {
                fieldsEditor.SetControlFocused("Description");
            }
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus on OK commits the LostFocus bindings before validation.
                btnOk.Focus();
                _fieldsWithErrors.Clear();

                // Reads errors from the bound controls first. Any such error stops OK before
                // business validation runs.
                var errorMessages = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref _fieldsWithErrors);

                if (ShowErrors(errorMessages))
                {
                    return;
                }

                if (IsNew)
                {
                    string errorFields = string.Empty;

                    // A new point is validated on its own. It was already created on the node at
                    // load, so no edit action runs for it.
                    var result = Validation.Validate(_informationPoint);

                    if (!result.IsValid)
                    {
                        MessageErrors.GetMessageErrors(Application.Current.Resources, result, ref _fieldsWithErrors, ref errorFields);
                    }

                    // An invalid new point stays on the node and the window stays open; cancelling
                    // reverts it.
                    if (ShowErrors(errorFields))
                    {
                        return;
                    }
                }
                else
                {
                    // An existing point is written back to the node first. A false result becomes
                    // an exception, which the catch below reports while the window stays open.
                    if (!_informationPointAction.Edit(_informationPoint, _node))
                    {
                        throw new Exception(Application.Current.Resources["nodes_editInformationPointEditActionHasError"].ToString());
                    }

                    string errorFields = string.Empty;

                    // After the edit, validation covers the whole node rather than the point
                    // alone.
                    var result = Validation.Validate(_node);

                    if (!result.IsValid)
                    {
                        MessageErrors.GetMessageErrors(Application.Current.Resources, result, ref _fieldsWithErrors, ref errorFields);
                    }

                    if (ShowErrors(errorFields))
                    {
                        return;
                    }
                }

                // Only the outermost window commits; a nested window leaves the world uncommitted.
                if (IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                // Must be set before Close, so Window_Closing skips the prompt and the rollback.
                _isClosingFromOk = true;
                DialogResult = true;
                Close();
            }
            catch (Exception exception)
            {
                // Any failure, including a failed edit action, is shown to the user and the window
                // stays open.
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Returns false for an empty error text. Otherwise it shows one message, worded singular
        /// when exactly one field is listed and plural otherwise, and returns true.
        /// </summary>
        private bool ShowErrors(string errors)
        {
            if (!errors.Equals(string.Empty))
            {
                if(_fieldsWithErrors.Count == 1)
                {
                    Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["nodes_editInformationPointHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errors);    
                }
                else
                {
                    Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["nodes_editInformationPointHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errors);
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closing here still passes through Window_Closing, which asks before discarding changes.
        /// </summary>
        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion Events
    }
}
