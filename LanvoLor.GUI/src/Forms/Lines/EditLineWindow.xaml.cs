/*
 * A WPF dialog for editing a transit Line: its own fields and the ordered set of network paths it
 * contains. Window_Loaded runs once to obtain or create the line, bind the fields editor and fill
 * the two lists. The available list shows network paths, filtered through its default collection
 * view to hide paths already on the line and, optionally, by emptiness or association. Select and
 * unselect handlers add or remove LinePath entries, reapply the filter and refresh button states.
 * Closing without OK compares current state values and color with what the line held at start,
 * then either asks for confirmation or cancels world changes; OK validates through the
 * ErrorProvider first.
 */
namespace LanvoLor.GUI.Forms.Lines
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Dradetro.FieldValues;
    using Dradetro.FieldValues.Base;
    using Dradetro.FieldValues.Changes;
    using Dradetro.FieldValues.Gui;
    using BusinessLogic;
    using BusinessLogic.Generic;
    using BusinessLogic.Network;
    using Bennedik.Validation.Integration.WPF;
    using Domain;
    using Domain.Network;
    using Domain.Schedule;
    using Help;
    using Dradetro.WPF.UI.Controls;
    using Utils = LanvoLor.GUI.Forms.Utils;

    public partial class EditLineWindow : Window
    {
        /// <summary>
        /// The line being edited; it stays null until Window_Loaded when the one-argument
        /// constructor is used.
        /// </summary>
        private Line _line;
        /// <summary>
        /// Snapshot of the line color taken in Window_ContentRendered, which Window_Closing
        /// compares against to detect a color change.
        /// </summary>
        private System.Windows.Media.SolidColorBrush _startupColorValue;
        private bool _isReadOnly;
        /// <summary>
        /// Guards Window_Loaded so its setup runs only once, even if Loaded is raised again.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Names of fields failing validation, filled by MessageErrors.GetMessageErrors through a
        /// ref argument in btnOkClick.
        /// </summary>
        private List<string> _fieldsWithErrors; 
        private LineAction _lineAction;
        private readonly GlDocument _glDocument;
        private readonly GlElements _glElements;

        /// <summary>
        /// Window_Loaded reads this to choose which path tab to keep, so set it before the window
        /// is shown.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this._isReadOnly;
            }
            set
            {
                // Setting true hides OK, relabels Cancel as Close and disables the editor and
                // grid; setting false only restores the buttons and leaves both controls'
                // IsEnabled as they are.
                this._isReadOnly = value;
                if (this._isReadOnly == true)
                {
                    this.btnOk.Visibility = Visibility.Hidden;
                    this.btnCancel.Content = System.Windows.Application.Current.Resources["btnClose"].ToString();
                    this.fieldsEditor.IsEnabled = false;
                    this.dataGridSelectedElements.IsEnabled = false;
                }
                else
                {
                    this.btnCancel.Content = System.Windows.Application.Current.Resources["btnCancel"].ToString();
                    this.btnOk.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Chooses how a missing line is created in Window_Loaded, whether OK confirms world
        /// changes, and is passed to ConfirmExitWindow on close.
        /// </summary>
        public bool IsFirstLevelWindow
        {
            get;
            set;
        }

        /// <summary>
        /// When true, Window_Closing leaves the color out of the state-value scan and treats a
        /// color change as a change on its own.
        /// </summary>
        public bool IsNew
        {
            get;
            set;
        }

        /// <summary>
        /// Passes a null line, so Window_Loaded creates one.
        /// </summary>
        public EditLineWindow(GlElements glElements)
            : this(glElements, null)
        {
        }

        /// <summary>
        /// glElements is dereferenced at once to reach the document, so it must not be null.
        /// </summary>
        public EditLineWindow(GlElements glElements, Line line)
        {
            this.InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.Lines);
            _line = line;
            // Goes through the setter, which touches buttons, so it must come after
            // InitializeComponent.
            this.IsReadOnly = false;
            _isCreated = false;
            _fieldsWithErrors = new List<string>();
            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;
            this.Closing += Window_Closing;
            // Binds Escape to btnCancelClick, so Escape closes through the same Window_Closing
            // change check as Cancel.
            var command = new RoutedCommand();
            var keyGesture = new KeyGesture(Key.Escape);
            command.InputGestures.Add(keyGesture);
            this.CommandBindings.Add(new CommandBinding(command, btnCancelClick));
        }

        /// <summary>
        /// Two-way binding with a LostFocus trigger writes edits to _line only when a control loses
        /// focus, which is why the OK and closing paths move focus first. Requires _line to be
        /// non-null.
        /// </summary>
        private void SetFieldsEditor()
        {
            this.fieldsEditor.EntityType = Line.EntityType;
            this.fieldsEditor.Element = _line;
            this.fieldsEditor.AllowBinding = true;
            this.fieldsEditor.AllowNull = false;
            this.fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            this.fieldsEditor.BindingMode = BindingMode.TwoWay;
            this.fieldsEditor.IsReadOnly = _isReadOnly;
        }

        /// <summary>
        /// Available list gets every network path; the grid gets the line's own LinePath list.
        /// Filtering is applied afterwards on the default view.
        /// </summary>
        private void LoadListviewItemsSource()
        {
            this.fvListViewAvailableElements.ItemsSource = _glDocument.Network.Paths;
            this.dataGridSelectedElements.ItemsSource = _line.LinePathList;
        }

        /// <summary>
        /// Sets the filter on the default collection view of the available list's source. WPF
        /// shares that default view among all controls bound to the same collection. The view is
        /// null while ItemsSource is unset, as in read-only mode, and the call then does nothing.
        /// </summary>
        public void ApplyFilterToAvailableElements(Predicate<Object> filter)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(this.fvListViewAvailableElements.ItemsSource);
            if (view != null) 
            { 
                view.Filter = filter; 
            }
        }
        
        /// <summary>
        /// Reapplies the filter that matches the checked radio button; assigning Filter again
        /// re-evaluates every path, so paths just added to or removed from the line move in or out
        /// of view. With no button checked it falls back to AvailablePathsFilter.
        /// </summary>
        private void ApplyFilterToAvailableElements()
        {
            if (this.rbtnNormalPaths.IsChecked == true)
            {
                this.ApplyFilterToAvailableElements(NormalPathsFilter);
            }
            else if (this.rbtnEmptyPaths.IsChecked == true)
            {
                this.ApplyFilterToAvailableElements(EmptyPathsFilter);
            }
            else if (this.rbtnPathsWithoutAssociation.IsChecked == true)
            {
                this.ApplyFilterToAvailableElements(PathsWithoutAssociationFilter);
            }
            else if (this.rbtnAllPaths.IsChecked == true)
            {
                this.ApplyFilterToAvailableElements(AvailablePathsFilter);
            }
            else
            {
                this.ApplyFilterToAvailableElements(AvailablePathsFilter);        
            }
        }
        
        /// <summary>
        /// Non-empty paths not already on the line. Like the other filters it casts the item to
        /// Path.
        /// </summary>
        private bool NormalPathsFilter(Object param)
        {
            return 
                !((Path)param).IsEmpty && 
                AvailablePathsFilter(param);
        }

        private bool EmptyPathsFilter(Object param)
        {
            return 
                ((Path)param).IsEmpty && 
                AvailablePathsFilter(param);
        }

        /// <summary>
        /// Builds a PathAction for every path evaluated and keeps only paths it reports as unused,
        /// still excluding those on the line.
        /// </summary>
        private bool PathsWithoutAssociationFilter(Object param)
        {
            var pathAction = new PathAction(_glDocument);
            return 
                !pathAction.IsUsed((Path)param) && 
                AvailablePathsFilter(param);
        }

        /// <summary>
        /// Scans the whole LinePathList for each path, comparing Path references, so a refresh
        /// costs paths times line paths comparisons.
        /// </summary>
        private bool AvailablePathsFilter(Object param)
        {
            Path path = (Path)param;
            return
                !_line.LinePathList.ToList().Any<LinePath>(lp => lp.Path == path);
        }

        /// <summary>
        /// Order matters: the line must exist before SetFieldsEditor and the list bindings, and
        /// _isCreated is set before button states are computed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                _lineAction = new LineAction(_glDocument);
                
                if (_line == null)
                {
                    if (IsFirstLevelWindow)
                    {
                        // First-level windows create the line through the network and give it a
                        // newly generated color.
                        _line = _glDocument.Network.CreateLine();
                        _line.Color = new System.Windows.Media.SolidColorBrush(Dradetro.WPF.UI.Controls.Utils.GetNewColor());
                    }
                    else
                    {
                        // Nested windows build a Line with a temporary id from the document
                        // instead of creating it through the network.
                        _line = new Line(_glDocument.GetTemporaryNextNewId("Line"))
                        {
                            Color = new System.Windows.Media.SolidColorBrush(Dradetro.WPF.UI.Controls.Utils.GetNewColor())
                        };
                    }
                }
     
                this.SetFieldsEditor();
                
                if (this.IsReadOnly)
                {
                    // Read-only mode drops the editable tab and shows a plain list; the available
                    // list is never bound in this branch.
                    this.tabControl.Items.Remove(this.tabItemLinePaths);
                    this.fvListViewLinePathsReadOnly.CreateColumns(LinePath.EntityType);
                    this.fvListViewLinePathsReadOnly.ItemsSource = _line.LinePathList;
                }
                else
                {
                    // The ErrorProvider validates the line object; btnOkClick reads its errors.
                    this.ErrorProvider.DataContext = _line;
                    this.tabControl.Items.Remove(this.tabItemLinePathsReadOnly);
                    this.fvListViewAvailableElements.CreateColumns(Path.EntityType);
                    this.LoadListviewItemsSource();
                    this.fvListViewAvailableElements.Focus();
                    // Selects and scrolls to the first available path so keyboard selection can
                    // start at once.
                    this.fvListViewAvailableElements.SelectedIndex = 0;
                    this.fvListViewAvailableElements.ScrollIntoView(this.fvListViewAvailableElements.SelectedItem);
                }

                // Set again outside the branch so the grid is also bound in read-only mode.
                this.dataGridSelectedElements.ItemsSource = _line.LinePathList;
              
                this.datagridTextColumnPathDescription.Header = System.Windows.Application.Current.Resources[Path.EntityType.GetField(Path.DescriptionFieldIndex).LabelKey];
                
                this.dataGridComboBoxColumnOrientation.Header = System.Windows.Application.Current.Resources[LinePath.EntityType.GetField(LinePath.OrientationFieldIndex).LabelKey];
                // Orientation combo items use the localized resource when the enum item's LabelKey
                // exists, else the item's own Label, in EnumItems order.
                FTEnum type = (FTEnum)FT.Enum("Orientation");
                List<string> itemSource = new List<string>();
                
                foreach (var enumItem in type.EnumItems)
                {
                    itemSource.Add(System.Windows.Application.Current.Resources.Contains(enumItem.LabelKey) ?
                        System.Windows.Application.Current.Resources[enumItem.LabelKey].ToString() :
                        enumItem.Label);
                }

                this.dataGridComboBoxColumnOrientation.ItemsSource = itemSource;

                // Starts with the plain availability filter whatever radio button the XAML has
                // checked.
                this.ApplyFilterToAvailableElements(AvailablePathsFilter);

                _isCreated = true;
   
                this.enableOrDisableButtons();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Widens the read-only column by the overflow plus 10; for example Width 800 and
            // ActualWidth 850 add 60 to the column.
            if (this.ActualWidth > this.Width)
            {
                double resizeValue = this.ActualWidth - this.Width + 10;
                this.columnLinePathsForReadOnly.Width = new GridLength(this.columnLinePathsForReadOnly.Width.Value + resizeValue);
            }

            this.ErrorProvider.ErrorProviderLoaded(sender, null);
            this.fieldsEditor.SetFirstControlFocused();
            // A new brush around the current Color, so the snapshot holds the value at this
            // moment.
            _startupColorValue = new System.Windows.Media.SolidColorBrush(_line.Color.Color);
            
        }

        /// <summary>
        /// Runs on every close path except OK. btnOkClick sets DialogResult before calling Close,
        /// so a confirmed save skips this check. Cancel, Escape and the title-bar close button all
        /// arrive here.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Covers both null and false results.
            if (this.DialogResult != true) 
            {
                // Moving focus commits any pending LostFocus binding so the checks below see the
                // latest edits.
                this.btnCancel.Focus();

                bool colorChanged = false, fieldsValueChanged = false;

                // Only State entries are inspected; colorChanged is reassigned per State, so the
                // last State decides it.
                foreach (IChangeable changeable in _line.Changeables)
                {
                    if (changeable is State)
                    {
                        var state = (State)changeable;
                        var value = state.GetValues();

                        for (int i = 0; i < state.StateValues.Length; i++) 
                        {
                            // A new line got a generated color at load, which would always look
                            // changed, so color is judged separately below.
                            if (this.IsNew && i == Line.ColorFieldIndex) { continue; }

                            StateValue stateValue = state.StateValues[i];
                            if (stateValue.IsChanged())
                            {
                                fieldsValueChanged = true;
                                // Leaves only the inner loop; one changed value is enough.
                                break;
                            }
                        }
                        var colorStateValue = value[Line.ColorFieldIndex];
                        // Compares Color values, not brush references, against the snapshot from
                        // Window_ContentRendered.
                        colorChanged = !(((System.Windows.Media.SolidColorBrush)colorStateValue).Color == _startupColorValue.Color);
                    }                        
                }

                bool isFirstLevelWindowFieldsChanged = this.fieldsEditor.IsChanged(new List<string> { "Name" });
                // For existing lines a color edit is caught by the state-value scan instead of
                // colorChanged.
                if ((this.IsNew && colorChanged != false) ||
                    (fieldsValueChanged) || (isFirstLevelWindowFieldsChanged))
                {
                    // ConfirmExitWindow's result becomes e.Cancel; true keeps the window open.
                    e.Cancel = _glElements.ConfirmExitWindow(this, this.Title, _line, this.IsFirstLevelWindow, isFirstLevelWindowFieldsChanged);
                }
                else
                {
                    // With nothing detected as changed, the world's pending changes are cancelled
                    // instead of asking.
                    _glElements.GlWorld.CancelChanges();
                }
            }
        }
        
        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focusing OK commits LostFocus bindings before validation.
                this.btnOk.Focus();

                // Cleared first so names from an earlier failed attempt are not reported again.
                _fieldsWithErrors.Clear();
                string error = MessageErrors.GetMessageErrors(System.Windows.Application.Current.Resources, this.ErrorProvider, ref _fieldsWithErrors);
                // A non-empty message means validation failed; the window stays open and nothing
                // is confirmed.
                if (!error.Equals(string.Empty))
                {
                    // Chooses the singular or plural resource text; both format the field names
                    // into placeholder {0}.
                    if (_fieldsWithErrors.Count == 1)
                    {
                        string fieldString = Utils.GetFieldsErrorMessage(_fieldsWithErrors);

                        Messages.ShowInfoWithDetails(this,
                                this.Title,
                                string.Format(System.Windows.Application.Current.Resources["line_editLineHasError"].ToString(), fieldString),
                                error);
                    }
                    else
                    {
                        string fieldsString = Utils.GetFieldsErrorMessage(_fieldsWithErrors);

                        Messages.ShowInfoWithDetails(this,
                                this.Title,
                                string.Format(System.Windows.Application.Current.Resources["line_editLineHasErrors"].ToString(), fieldsString),
                                error);
                    }
                    return;
                }

                // Only a first-level window confirms world changes; a nested window leaves that to
                // its caller.
                if (this.IsFirstLevelWindow == true)
                {    
                    _glDocument.World.ConfirmChanges();
                }

                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                // Any exception while validating or closing is reported and the window stays open.
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Also the Escape handler; Close leads to Window_Closing, which checks for unsaved
        /// changes.
        /// </summary>
        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Requires exactly one selected line path, then opens it in a modal EditLinePathWindow
        /// that inherits this window's read-only flag; a null Path gives an empty title
        /// description.
        /// </summary>
        private void fvListViewLinePathsReadOnly_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.fvListViewLinePathsReadOnly.SelectedItem == null || this.fvListViewLinePathsReadOnly.SelectedItems.Count > 1)
                {
                    Messages.ShowError(Window.GetWindow(this), this.Title, System.Windows.Application.Current.Resources["line_SelectOneLine"].ToString());
                    return;
                }

                LinePath linePath = (LinePath)this.fvListViewLinePathsReadOnly.SelectedItem;
                Path path = ((LinePath)this.fvListViewLinePathsReadOnly.SelectedItem).Path;
                string description = path != null? path.Description : String.Empty;
                EditLinePathWindow editLinePathWindow = new EditLinePathWindow(_glDocument, linePath, _line)
                {
                    Title = string.Format("{0} - {1}", System.Windows.Application.Current.Resources["lines_viewLinePathWindowTitle"], description),
                    Owner = this,
                    IsReadOnly = _isReadOnly,
                    IsNew = false
                };
                editLinePathWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Snapshots the selection before adding each path as a new LinePath with second argument
        /// 0, then refilters so added paths leave the available list, rebinds the grid and updates
        /// buttons.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            List<Path> selectedElements = this.fvListViewAvailableElements.SelectedItems.Cast<Path>().ToList();
            foreach (var element in selectedElements)
            {
                _line.CreateLinePath(element, 0);
            }
            this.ApplyFilterToAvailableElements();
            this.dataGridSelectedElements.ItemsSource = _line.LinePathList;
            this.enableOrDisableButtons();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Uses Items, the filtered view, so only paths currently shown are added.
            List<Path> selectedElements = this.fvListViewAvailableElements.Items.Cast<Path>().ToList();
            foreach (var element in selectedElements)
            {
                _line.CreateLinePath(element, 0);
            }
            this.ApplyFilterToAvailableElements();
            this.dataGridSelectedElements.ItemsSource = _line.LinePathList;
            this.enableOrDisableButtons();            
        }

        /// <summary>
        /// A path used by trips is removed only if at least one of them has no line or another
        /// line. Example: trips on this line and on another line, removed; trips only on this line,
        /// silently kept.
        /// </summary>
        private void btnUnSelect_Click(object sender, RoutedEventArgs e)
        {
            List<LinePath> selectedElements = this.dataGridSelectedElements.SelectedItems.Cast<LinePath>().ToList();
            foreach (var element in selectedElements)
            {
                // A new PathAction is built for each selected entry.
                PathAction action = new PathAction(_glDocument);
                IList usedTrips = action.UsedByTrips(element.Path);
                if (usedTrips.Count > 0)
                {
                    var canRemove = false;
                    foreach (Trip trip in usedTrips)
                    {
                        if (trip.Line == null || trip.Line.Id != _line.Id)
                        {
                            canRemove = true;
                            break;
                        }
                    }

                    if (!canRemove)
                    {
                        continue;
                    }
                }
                _line.RemoveLinePath(element);
            }
            this.ApplyFilterToAvailableElements();
            this.dataGridSelectedElements.ItemsSource = _line.LinePathList;
            this.enableOrDisableButtons();
        }

        /// <summary>
        /// Same removal rule as btnUnSelect_Click, applied to every entry in the grid.
        /// </summary>
        private void btnUnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            List<LinePath> selectedElements = this.dataGridSelectedElements.Items.Cast<LinePath>().ToList();
            foreach (var element in selectedElements)
            {
                PathAction action = new PathAction(_glDocument);
                IList usedTrips = action.UsedByTrips(element.Path);
                if (usedTrips.Count > 0)
                {
                    var canRemove = false;
                    foreach (Trip trip in usedTrips)
                    {
                        if (trip.Line == null || trip.Line.Id != _line.Id)
                        {
                            canRemove = true;
                            break;
                        }
                    }

                    if (!canRemove)
                    {
                        continue;
                    }
                }
                _line.RemoveLinePath(element);
            }
            this.ApplyFilterToAvailableElements();
            this.dataGridSelectedElements.ItemsSource = _line.LinePathList;
            this.enableOrDisableButtons();
        }

        /// <summary>
        /// Unselect buttons are enabled when at least one line path is unused by trips, or used by
        /// a trip on a different, non-null line. Unlike the unselect handlers, a trip with a null
        /// Line does not count here.
        /// </summary>
        private void enableOrDisableButtons()
        {
            if (this.dataGridSelectedElements.Items.Cast<LinePath>().ToList().Count == 0)
            {
                this.btnUnSelectAll.IsEnabled = false;
                this.btnUnSelect.IsEnabled = false;
            }
            else
            {
                var canRemove = false;
                PathAction action;
                IList usedTrips;

                // canRemove only ever turns true; the inner break leaves just the trip loop, while
                // an unused path ends the scan at once.
                foreach (LinePath element in this.dataGridSelectedElements.Items.Cast<LinePath>().ToList())
                {
                    action = new PathAction(_glDocument);
                    usedTrips = action.UsedByTrips(element.Path);
                    if (usedTrips.Count > 0)
                    {
                        foreach (Trip trip in usedTrips)
                        {
                            if (trip.Line != null && trip.Line.Id != _line.Id)
                            {
                                canRemove = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        canRemove = true;
                        break;
                    }
                }

                if (canRemove)
                {
                    this.btnUnSelectAll.IsEnabled = true;
                    this.btnUnSelect.IsEnabled = true;
                }
                else
                {
                    this.btnUnSelectAll.IsEnabled = false;
                    this.btnUnSelect.IsEnabled = false;
                }
            }

            // Select buttons follow the filtered view, so they disable when the current filter
            // hides every path.
            if (this.fvListViewAvailableElements.Items.Cast<Path>().ToList().Count == 0)
            {
                this.btnSelectAll.IsEnabled = false;
                this.btnSelect.IsEnabled = false;
            }
            else
            {
                this.btnSelectAll.IsEnabled = true;
                this.btnSelect.IsEnabled = true;
            }
        }
        
        /// <summary>
        /// Each radio handler applies its filter directly, matching the mapping in the
        /// parameterless ApplyFilterToAvailableElements.
        /// </summary>
        private void rbtnNormal_Checked(object sender, RoutedEventArgs e)
        {
            this.ApplyFilterToAvailableElements(NormalPathsFilter);
        }

        private void rbtnEmpty_Checked(object sender, RoutedEventArgs e)
        {
            this.ApplyFilterToAvailableElements(EmptyPathsFilter);
        }

        private void rbtnPathsWithoutAssociation_Checked(object sender, RoutedEventArgs e)
        {
            this.ApplyFilterToAvailableElements(PathsWithoutAssociationFilter);
        }

        private void rbtnAllPaths_Checked(object sender, RoutedEventArgs e)
        {
            this.ApplyFilterToAvailableElements(AvailablePathsFilter);
        }
    }
}
