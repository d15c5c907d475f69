/*
 * Dialog that edits or creates one LinePath belonging to a parent Line. The constructor wires a
 * picker so the Path field offers only paths the parent line does not already use. WindowLoaded
 * then creates the LinePath if none was given and binds it to the field editor and the error
 * provider. On OK, focus is moved to commit pending input and the error provider is checked; only
 * a valid element is passed to LinePathAction.Edit before the dialog closes with DialogResult
 * true.
 */
using System; 
using System.Collections.Generic;
using System.Windows;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.WPF.UI.Controls;
using LanvoLor.GUI.Help;

namespace LanvoLor.GUI.Forms.Lines
{
    /// <summary>
    /// Interaction logic for EditLinePathWindow.xaml
    /// </summary>
    public partial class EditLinePathWindow
    {
        #region Private/Protected Vars
        private readonly Line _parentLine;
        private LinePath _linePath;
        private bool _isReadOnly;
        private bool _isCreated;
        private bool _isNew;
        private List<string> _fieldsWithErrors;
        private BusinessLogic.Network.LinePathAction _linePathAction;
        private readonly GlDocument _glDocument;

        #endregion

        #region Public Vars

        /// <summary>
        /// Read-only hides OK and relabels Cancel as Close. The setter touches btnOk and btnCancel,
        /// so it only works after InitializeComponent. The value reaches the field editor only when
        /// SetFieldsEditor runs on the first Loaded.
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
        /// When false, GetAvailablePaths also offers the path the edited LinePath already has.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
            }
        }

        #endregion

        #region Constructors

        public EditLinePathWindow(GlDocument glDocument) : this(glDocument, null, null)
        {
            
        }

        public EditLinePathWindow(GlDocument glDocument, LinePath linePath, Line parentLine)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.LinePaths);
            _parentLine = parentLine;
            _linePath = linePath;
            IsReadOnly = false;
            _isCreated = false;
            _fieldsWithErrors = new List<string>();
            _glDocument = glDocument;


            // The picker is attached through the static LinePath.EntityType, so the Path field's
            // choice list comes from this window's GetAvailablePaths.
            ReferencePicker pathsPicker = new ReferencePicker();
            pathsPicker.GetElementsCallback += GetAvailablePaths;
            ((FTReference)LinePath.EntityType.GetField("Path").FieldType).Picker = pathsPicker;
        }

        /// <summary>
        /// Returns the network paths the parent line does not already use. When editing an existing
        /// LinePath, its current path, matched by Id, is included too. Example: the line uses A and
        /// B and the network has A, B and C; editing the LinePath on B returns B and C, while a new
        /// LinePath gets only C.
        /// </summary>
        public virtual IEnumerable<IFieldValues> GetAvailablePaths(IFieldValues element, string fieldName)
        {
            List<Path> linePaths = new List<Path>();
            foreach (LinePath lP in _parentLine.LinePathList)
            {
                linePaths.Add(lP.Path);
            }

            var paths = new System.Collections.ObjectModel.Collection<IFieldValues>();
            foreach (Path path in _glDocument.Network.Paths)
            {
                if ((!linePaths.Contains(path) || (!_isNew && path.Id == _linePath.Path.Id)))
                {
                    paths.Add(path);
                }
            }
            return paths;
        }
        #endregion


        #region Private methods 
        private void SetFieldsEditor()
        {
            fieldsEditor.EntityType = Domain.Network.LinePath.EntityType;
            fieldsEditor.Element = _linePath;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            fieldsEditor.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = System.Windows.Data.BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;
        }
        #endregion

        #region Events
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                // The _isCreated guard runs this setup once even if Loaded is raised again, so a
                // created LinePath and its bindings are not replaced.
                _linePathAction = new BusinessLogic.Network.LinePathAction(_glDocument);
                if (_linePath == null)
                {
                    // With no LinePath supplied, a new one gets a temporary id that the document
                    // issues for this type name.
                    _linePath = new LinePath(_glDocument.GetTemporaryNextNewId(typeof(LinePath).Name));

                }
                SetFieldsEditor();
                // The error provider validates the same object the editor binds to.
                errorProvider.DataContext = _linePath;


                _isCreated = true;
            }
        }

        private void WindowContentRendered(object sender, EventArgs e)
        {
            fieldsEditor.SetFirstControlFocused();
            errorProvider.ErrorProviderLoaded(sender, null);
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The editor updates its source on LostFocus, so taking focus here commits the
                // value being typed into _linePath before validation.
                btnOk.Focus();
                _fieldsWithErrors.Clear();
                // GetMessageErrors refills _fieldsWithErrors by ref; an empty result means no
                // field reported an error.
                string messageErrors = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref _fieldsWithErrors);

                if (!messageErrors.Equals(String.Empty))
                {
                    // A single error field picks the singular message and any other count picks
                    // the plural one; the window stays open for correction.
                    if (_fieldsWithErrors.Count == 1)
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["lines_editLinePathHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageErrors);
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["lines_editLinePathHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageErrors);
                    }
                    return;
                }

                // Copies skip the edit action. A failed Edit throws, so the catch reports it and
                // the dialog remains open.
                if (!_linePath.IsCopy && !_linePathAction.Edit(_linePath, _parentLine))
                {
                    throw new Exception(Application.Current.Resources["paths_editLinePathEditActionHasError"].ToString());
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
            DialogResult = false;
            Close();
        }
        #endregion
    }
}
