/*
 * A window lists the document's configuration parameters, ordered by Id, and lets the user narrow,
 * create, edit, delete and reset them. The list's items come from a LINQ query over
 * `_glDocument.Config.Parameters`, so every reload gives WPF a new default collection view. Each
 * reload must therefore subscribe `CollectionViewCollectionChanged` again and re-apply the filter
 * chosen in `cbxView`. `CollectionViewCollectionChanged` keeps the combo box in step with filters
 * set from outside, such as the one built in `FVFilterWindow` from the shared `_filter`. Reset
 * records every stored parameter value by name, rebuilds the parameter list from the base set, and
 * writes back the values whose names still exist.
 */
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Config;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Data;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    /// <summary>
    /// Interaction logic for DynamicParametersWindow.xaml
    /// </summary>
    public partial class DynamicParametersWindow : Window
    {
        #region "Constructor"
        public DynamicParametersWindow()
            : base()
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.DynamicParameters);

            // The same `MultiFilter` instance is handed to every `FVFilterWindow`. Its `Filters`
            // count tells `CollectionViewCollectionChanged` whether a custom filter still exists.
            _filter = new MultiFilter();
        }

        /// <summary>
        /// Class Constructor
        /// </summary>
        public DynamicParametersWindow(GlElements glElements)
            : this()
        {
            // Every load, edit, delete and reset below reads and writes through these two
            // references.
            _glElements = glElements;
            _glDocument = _glElements.GlWorld.GlDocument;

            // With an alternation count of 2, the rows alternate between two looks under this
            // style.
            fvListView.ItemContainerStyle = (Style) Application.Current.Resources["alternatingListViewItemStyle"];
            fvListView.AlternationCount = 2;
        }
        #endregion

        #region "Public methods"

        /// <summary>
        /// This method loads the ListView items control's source with the parameters ordered by id.
        /// </summary>
        public void LoadListViewItemSource()
        {
            // A new query object means WPF builds a new default view, which has no filter and no
            // handlers. The steps below restore both on that new view.
            fvListView.ItemsSource = _glDocument.Config.Parameters.OrderBy(parameter => parameter.Id);
            // During the first load `_isCreated` is still false. `WindowLoaded` subscribes the
            // handler itself, so the handler is not attached twice.
            if (_isCreated)
            {
                CollectionViewSource.GetDefaultView(fvListView.ItemsSource).CollectionChanged += CollectionViewCollectionChanged;
                // The handler ignores both arguments, so passing null re-applies the current combo
                // selection to the new view.
                CbxViewSelectionChanged(cbxView, null);
            }
        }
        #endregion

        #region "Events Handlers"

        /// <summary>
        /// Occurs when the window is rendered.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // The guard makes sure the columns and handlers are set up only on the first Loaded
            // event.
            if (!_isCreated)
            {
                // The columns are built from the "Parameter" entity type's metadata, using the
                // "viewNameForList" setting.
                fvListView.CreateColumns((EntityType)_glDocument.World.Model.GetElementType("Parameter"), "viewNameForList");
                LoadListViewItemSource();

                fvListView.Focus();
                fvListView.SelectedIndex = 0; //Select the first
                fvListView.ScrollIntoView(fvListView.SelectedItem);

                var cv = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                // The list starts unfiltered.
                cv.Filter = null;
                cv.CollectionChanged += CollectionViewCollectionChanged;

                // This "custom filter" entry is created once. `CollectionViewCollectionChanged`
                // then adds it to the combo box or removes it as filters come and go.
                _cbxItem = new ComboBoxItem
                {
                    Content = Application.Current.Resources["customFilter"].ToString()
                };
                // The entry is always appended after the items defined in XAML, so its index
                // equals their count. `CbxViewSelectionChanged` treats index 8 as the custom
                // filter, which lines up when the XAML list holds the eight entries of cases 0–7.
                _cbxItemCustomFilterPosition = cbxView.Items.Count;

                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
                // This is set last, so from now on `LoadListViewItemSource` takes care of
                // re-subscribing and re-filtering.
                _isCreated = true;
            }
        }

        /// <summary>
        /// Manage the fvListView minimun and maximun height according to it's actual height. 
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Pinning the minimum and maximum to the first rendered size stops the list from
            // resizing with its content.
            fvListView.MinWidth = fvListView.ActualWidth;
            fvListView.MaxWidth = fvListView.ActualWidth;

            // The size and position are stored and restored under the key "dynamicParameter", the
            // same key that `Window_Closing` saves to.
            fvListView.MinHeight = fvListView.ActualHeight;
            fvListView.MaxHeight = fvListView.ActualHeight;

            // tamaño y posicion de ventana
            GLWindowDefinitions.ApplyGLWindowDefinitions("dynamicParameter", this, fvListView);
        }

        /// <summary>
        /// Event raised when the content of the collection changes
        /// </summary>
        private void CollectionViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This reads the filter of whichever view raised the change, which is the list's
            // current view.
            var filter = ((ICollectionView)sender).Filter;
            // The predefined predicates are instance methods of this window, so their delegate
            // `Target` is this window. Any other target marks a filter set from outside, such as
            // one made by `FVFilterWindow`.
            if (filter != null && filter.Target != this)
            {
                // If the filter came from outside but `_filter` holds no criteria, the custom
                // filter was cleared. The combo box goes back to "All" and the custom entry is
                // dropped.
                if (_filter.Filters.Count == 0)
                {
                    if (cbxView.SelectedIndex != 0)
                    {
                        cbxView.SelectedIndex = 0;
                    }

                    cbxView.Items.Remove(_cbxItem);
                }
                else
                {
                    // The predicate is kept so that choosing the custom entry later can apply it
                    // again.
                    _customFilter = filter;
                    // The check makes sure the entry is added only once.
                    if (!cbxView.Items.Contains(_cbxItem))
                    {
                        cbxView.Items.Add(_cbxItem);
                    }

                    // Skipping a redundant assignment avoids running `CbxViewSelectionChanged`
                    // again for the same index.
                    if (cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
                    {
                        cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
                    }
                }

                // After filtering, `Items.Count` is the number of visible rows, not the total.
                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
            else 
            {
                // This branch covers no filter at all, or one of this window's own predicates.
                if (_filter.Filters.Count == 0)
                {
                    cbxView.Items.Remove(_cbxItem);
                }
                // No filter means every parameter is shown, so the combo box is put back on "All".
                if (filter == null)
                {
                    if (cbxView.SelectedIndex != 0)
                    {
                        cbxView.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Adjust the size of row definition for fits with the size of its components.
        /// </summary>
        private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The row heights are summed. For absolute rows `Height.Value` is in pixels; for star
            // or Auto rows it is only the factor.
            var height = 0d;
            foreach (var rowDefinition in gridButtons.RowDefinitions)
            {
                height += rowDefinition.Height.Value;
            }
            // The list row gets the same minimum as the button grid, so it never becomes shorter
            // than the buttons.
            gridButtons.MinHeight = height;
            rowFvListView.MinHeight = height;
        }
        /// <summary>
        /// Disable delete button when any of the selected parameters is a base parameter
        /// </summary>
        private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            // The button is enabled first and then disabled if the rule below applies. For
            // example, selecting three parameters where one is a base parameter leaves it
            // disabled. An empty selection leaves it enabled.
            btnDelete.IsEnabled = true;


            // The cast assumes every selected item is a `Parameter`.
            if (fvListView.SelectedItems.Cast<Parameter>().Any(parameter => parameter.IsBaseParameter))
                btnDelete.IsEnabled = false;
        }

        /// <summary>
        /// Select the filter type
        /// </summary>
        private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before the first load there is no source and no view to filter, so nothing happens.
            if (fvListView.ItemsSource != null)
            {
                var cv = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                // An index outside 0–8, such as -1 when nothing is selected, leaves the current
                // filter in place.
                switch (cbxView.SelectedIndex)
                {
                    case 0: //All Parameters
                        cv.Filter = null;
                        break;
                    case 1: //Parameters relative to "Can remove"
                        cv.Filter = FilterParametersToRemove;
                        break;
                    case 2: //Parameters relative to DutyParameter
                        cv.Filter = FilterParametersScopeDuty;
                        break;
                    case 3: //Parameters relative to TypeOfDutyParameter
                        cv.Filter = FilterParametersScopeDutyType;
                        break;
                    case 4: //Parameters relative to GlobalParameter
                        cv.Filter = FilterParametersGlobal;
                        break;
                    case 5: //Parameters relative to value
                        cv.Filter = FilterParametersValue;
                        break;
                    case 6: //Parameters relative to calculation
                        cv.Filter = FilterParametersCalculation;
                        break;
                    case 7: //Parameters relative to validation
                        cv.Filter = FilterParametersValidation;
                        break;
                    case 8: // Custom Filter
                        cv.Filter = _customFilter;
                        break;
                }

                // The status text is refreshed so it reflects the count after the filter change.
                statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
            }
        }

        /// <summary>
        /// Event raised when the create button is clicked by the user.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Se crea una nueva instancia de la ventana Create y se muestra
                var createWindow = new EditParameterWindow(_glElements)
                {
                    Title = Application.Current.Resources["parameter_createParameterWindowTitle"].ToString(),
                    Owner = this,
                    IsNew = true,
                    IsFirstLevelWindow = true
                };
                // Only a confirmed dialog (`true`) changes the list. A cancelled or closed dialog
                // leaves it as it was.
                if (createWindow.ShowDialog() == true)
                {
                    if (_glDocument.Config.GetCount("Parameters") > 0)
                    {
                        // The list is reloaded before selecting, so the search runs over the new
                        // items, which include the new parameter.
                        LoadListViewItemSource();
                        // The parameter returned by `GetLastParameter` is the one that gets
                        // selected.
                        var last = _glDocument.Config.GetLastParameter();

                        _glElements.RefreshDriverDutiesLevels(true, true);
                        SelectElement(last);
                    }
                }
            }
            catch (Exception exc)
            {
                GistErrors.GenericError(this, exc);
            }
        }

        /// <summary>
        /// Event raised when the edit button is clicked by the user.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // From the button, selecting zero or several parameters shows an error. A double click
            // passes false and ignores such cases silently.
            EditParameter(true);
        }

        /// <summary>
        /// Event raised when the mouse has been double clicked
        /// </summary>
        private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on a column header does not open the edit window.
            if (!fvListView.IsHeaderClick)
            {
                EditParameter(false);
            }
        }

        /// <summary>
        /// Event raised when the delete button is clicked by the user.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the list, the document and the resource keys for its prompts and
            // errors. It returns true only when something was deleted, and only then is the list
            // reloaded.
            var deleteWindow = new DeleteDialog<ParameterAction, Parameter>();
            if (deleteWindow.Show(this, fvListView, _glDocument, null, Title, "Name", "parameter_SelectAnyParameter", "parameter_CannotDeleteParameter", "parameter_CannotDeleteParameters", "parameter_QuestionDeleteOthersParameters", "parameter_QuestionDeleteParameter", "parameter_QuestionDeleteParameters"))
            {
                //Actualizamos la lista:
                LoadListViewItemSource();
            }
        }

        /// <summary>
        /// Event raised when the Filter button is clicked by the user.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection is cleared first, so afterwards it holds only the items that
                // `FVFilterWindow` reports through `WinSelectItem`.
                if (fvListView.SelectedItems.Count > 0)
                    fvListView.SelectedItems.Clear();

                //Se crea una nueva instancia de la ventana de la consulta y se muestra:
                var fvFilterWindow = new FVFilterWindow
                {
                    Owner = this,
                    EntityType = (EntityType)_glDocument.World.Model.GetElementType("Parameter")
                };
                // Each item the filter window reports is added to the list's selection.
                fvFilterWindow.SelectItem += WinSelectItem;

                var cv = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
                // This subscription makes sure filter changes made by the filter window reach
                // `CollectionViewCollectionChanged`, so the combo box follows them.
                cv.CollectionChanged += CollectionViewCollectionChanged;

                // The filter window filters the same view the list shows, using the shared
                // `_filter` to hold its criteria.
                fvFilterWindow.CollectionView = cv;
                fvFilterWindow.Filter = _filter;

                fvFilterWindow.Style = Style;
                fvFilterWindow.Icon = Icon;

                // The filter window is given the color-scheme resources so it matches the current
                // scheme.
                fvFilterWindow.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());

                fvFilterWindow.ShowDialog();

                // Focus returns to the list after the modal filter window closes.
                fvListView.Focus();
            }
            catch (Exception exc)
            {
                GistErrors.GenericError(this, exc);
            }
        }

        /// <summary>
        /// Event raised when the reset button is clicked by the user.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is changed unless the user answers Yes.
            if (Messages.ShowYesNo(this, Application.Current.Resources["DynamicParameters_ResetWindowTitle"].ToString(), Application.Current.Resources["DynamicParameters_ResetWindowMessage"].ToString()))
            {
                // Clear parameters that don't belong to base parameters
                var parameterNameValueIndexList = new List<ParameterNameValueIndex>();

                // The parameter definitions are removed here. Stored values are recorded by
                // parameter name below, because the base parameters re-added later are different
                // objects.
                _glDocument.Config.ClearParameters();

                // Global values are recorded with a null owner Id before they are cleared.
                foreach (var parameterValue in _glDocument.Schedule.ParametersValues)
                {
                    parameterNameValueIndexList.Add(new ParameterNameValueIndex(null, parameterValue.Parameter.Name, parameterValue.Index, parameterValue.Value, ParameterScope.Global));
                }
                _glDocument.Schedule.ClearParameterValues();

                // Each driver duty's values are recorded with the duty's Id, then cleared. Vehicle
                // duties, duty types and vehicle types follow the same pattern below.
                foreach (var driverDuty in _glDocument.Schedule.DriverDuties)
                {
                    foreach (var parameterValue in driverDuty.ParametersValues)
                    {
                        parameterNameValueIndexList.Add(new ParameterNameValueIndex(driverDuty.Id, parameterValue.Parameter.Name, parameterValue.Index, parameterValue.Value, ParameterScope.DriverDuty));
                    }
                    driverDuty.ClearParameterValues();
                }

                foreach (var driverDutyType in _glDocument.Schedule.DriverDutyTypes)
                {
                    foreach (var parameterValue in driverDutyType.ParametersValues)
                    {
                        parameterNameValueIndexList.Add(new ParameterNameValueIndex(driverDutyType.Id, parameterValue.Parameter.Name, parameterValue.Index, parameterValue.Value, ParameterScope.DutyType));
                    }
                    driverDutyType.ClearParameterValues();
                }

                foreach (var vehicleDuty in _glDocument.Schedule.VehicleDuties)
                {
                    foreach (var parameterValue in vehicleDuty.ParametersValues)
                    {
                        parameterNameValueIndexList.Add(new ParameterNameValueIndex(vehicleDuty.Id, parameterValue.Parameter.Name, parameterValue.Index, parameterValue.Value, ParameterScope.VehicleDuty));
                    }
                    vehicleDuty.ClearParameterValues();
                }

                foreach (var vehicleType in _glDocument.Network.VehicleTypes)
                {
                    foreach (var parameterValue in vehicleType.ParametersValues)
                    {
                        parameterNameValueIndexList.Add(new ParameterNameValueIndex(vehicleType.Id, parameterValue.Parameter.Name, parameterValue.Index, parameterValue.Value, ParameterScope.VehicleType));
                    }
                    vehicleType.ClearParameterValues();
                }

                // Add Parameters by default
                MainWindowClass.SetBaseParameters(_glElements.GlWorld);

                // Give the base parameters back the values recorded above; values of the other
                // parameters are dropped with their definitions.
                foreach (var parameterNameValueIndex in parameterNameValueIndexList)
                {
                    // The record is matched by name against the rebuilt list. For example, a
                    // user-defined parameter with no base counterpart finds nothing and is
                    // skipped.
                    var parameter = _glDocument.Config.Parameters.FirstOrDefault(parameter2 => parameter2.Name == parameterNameValueIndex.ParameterName);
                    if (parameter == null)
                        continue;

                    LanvoLor.Domain.Schedule.ParameterValue parameterValue;
                    // Owners were only cleared, not removed, so `First` finds the owner again by
                    // the Id recorded above.
                    switch (parameterNameValueIndex.Scope)
                    {
                        case ParameterScope.DriverDuty:
                            // The owner's `CreateParameterValue` supplies a new value attached to
                            // that owner, and the lines below fill it in.
                            parameterValue = _glDocument.Schedule.DriverDuties.First(driverDuty => driverDuty.Id == parameterNameValueIndex.Id).CreateParameterValue();
                            break;
                        case ParameterScope.DutyType:
                            parameterValue = _glDocument.Schedule.DriverDutyTypes.First(driverDutyType => driverDutyType.Id == parameterNameValueIndex.Id).CreateParameterValue();
                            break;
                        case ParameterScope.VehicleDuty:
                            parameterValue = _glDocument.Schedule.VehicleDuties.First(vehicleDuty => vehicleDuty.Id == parameterNameValueIndex.Id).CreateParameterValue();
                            break;
                        case ParameterScope.VehicleType:
                            parameterValue = _glDocument.Network.VehicleTypes.First(vehicleType => vehicleType.Id == parameterNameValueIndex.Id).CreateParameterValue();
                            break;
                        default:
                            // The global values were seeded again with their defaults; overwrite
                            // the seeded value of the same index instead of adding a second one.
                            parameterValue = _glDocument.Schedule.ParametersValues.FirstOrDefault(parameterValue2 => parameterValue2.Parameter == parameter && parameterValue2.Index == parameterNameValueIndex.Index)
                                             ?? _glDocument.Schedule.CreateParameterValue();
                            break;
                    }

                    // The recorded index and value are copied onto the value, now linked to the
                    // new parameter object.
                    parameterValue.Parameter = parameter;
                    parameterValue.Index = parameterNameValueIndex.Index;
                    parameterValue.Value = parameterNameValueIndex.Value;
                }
                // The changes are confirmed once, after every value has been written back.
                _glElements.GlWorld.ConfirmChanges();
                LoadListViewItemSource();
                // `Refresh` makes the rows display again from the reloaded source.
                fvListView.Items.Refresh();
            }
        }

        /// <summary>
        /// Event raised when the export button is clicked by the user.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Event raised when the close button is clicked by the user.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing through this button leaves the window without a dialog result.
            DialogResult = null;
            Close();
        }

        /// <summary>
        /// Event before closing
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // actualizar definiciones de ventana
            GLWindowDefinitions.UpdateGLWindowDefinitions("dynamicParameter", this, fvListView);
        }
        #endregion

        #region "Private Methods"

        /// <summary>
        /// Select the element on listView
        /// </summary>
        private void SelectElement(Parameter parameter)
        {
            // The search and selection are done by the list control's own `SelectElement`.
            fvListView.SelectElement(parameter);
        }

        /// <summary>
        /// Filter to parameters that can be removed
        /// </summary>
        private bool FilterParametersToRemove(object param)
        {
            // A new `ParameterAction` is built for each item the view tests. "Can remove" means
            // the parameter is not reported as used.
            var parameterAction = new ParameterAction(_glDocument);
            return !parameterAction.IsUsed((Parameter)param);
        }

        /// <summary>
        /// Filter to parameters relative to DutyParameter
        /// </summary>
        private bool FilterParametersScopeDuty(object param)
        {
            // `Scope` is stored as an int, so it is compared with the enum value cast to int. The
            // other scope filters work the same way.
            return (((Parameter)param).Scope == (int)ParameterScope.DriverDuty);
        }

        /// <summary>
        /// Filter to parameters relative to TypeOfDutyParameter
        /// </summary>
        private bool FilterParametersScopeDutyType(object param)
        {
            return (((Parameter)param).Scope == (int)ParameterScope.DutyType);
        }

        /// <summary>
        /// Filter to parameters relative to GlobalParameter
        /// </summary>
        private bool FilterParametersGlobal(object param)
        {
            return (((Parameter)param).Scope == (int)ParameterScope.Global);
        }

        /// <summary>
        /// Filter to parameters with value
        /// </summary>
        private bool FilterParametersValue(object param)
        {
            // `UseType` is also an int, compared with the cast `ParameterUseType` value. The
            // validation and calculation filters follow the same pattern.
            return (((Parameter)param).UseType == (int)ParameterUseType.Value);
        }

        /// <summary>
        /// Filter to parameters with validations
        /// </summary>
        private bool FilterParametersValidation(object param)
        {
            return (((Parameter)param).UseType == (int)ParameterUseType.Validation);
        }

        /// <summary>
        /// Filter to parameters with calculations
        /// </summary>
        private bool FilterParametersCalculation(object param)
        {
            return (((Parameter)param).UseType == (int)ParameterUseType.Calculation);
        }

        /// <summary>
        /// This method refresh the trip conections and changes list
        /// </summary>
        private void RefreshTripSchedule()
        {
            // The wait cursor is set on the window and for the whole application while trips
            // refresh. Both are cleared afterwards.
            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            _glElements.RefreshTripsControl(true);
            Cursor = null;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Add the FieldValue to the ListView control's selected items collection
        /// </summary>
        private void WinSelectItem(IFieldValues element)
        {
            // The element is added to the selection. The list must already contain it for it to
            // show as selected.
            fvListView.SelectedItems.Add(element);
        }

        /// <summary>
        /// Edits a parameter
        /// </summary>
        private void EditParameter(bool showError)
        {
            try
            {
                // Editing needs exactly one selected parameter. Zero or several falls into the
                // error branch.
                if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
                {
                    if (showError)
                        Messages.ShowError(GetWindow(this), Title, Application.Current.Resources["parameter_SelectOneParameter"].ToString());
                }
                else
                {
                    // The parameter is captured before the dialog opens, so the same object is
                    // selected again afterwards.
                    var selectedParameter = (Parameter) fvListView.SelectedItem;
                    var editWindow = new EditParameterWindow(_glElements, selectedParameter)
                    {
                        Title = string.Format("{0} - {1}", Application.Current.Resources["parameter_editParameterWindowTitle"], ((Parameter)fvListView.SelectedItem).Name),
                        Owner = this,
                        IsNew = false,
                        IsFirstLevelWindow = true
                    };

                    if (editWindow.ShowDialog() == true)
                    {
                        SelectElement(selectedParameter);
                        _glElements.RefreshDriverDutiesLevels(true, true);
                    }
                    // The list is reloaded whether the dialog was confirmed or cancelled.
                    LoadListViewItemSource();
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Each instance holds one recorded parameter value during reset, keyed by parameter name,
        /// index, scope and owner Id.
        /// </summary>
        private class ParameterNameValueIndex
        {
            public ParameterNameValueIndex(int? id, string parameterName, int? index, double? value, ParameterScope scope)
            {
                Id = id;
                ParameterName = parameterName;
                Index = index;
                Value = value;
                Scope = scope;
            }

            /// <summary>
            /// `Id` is the owner's Id. It is null for global values.
            /// </summary>
            public int? Id { get; set; }
            public string ParameterName { get; set; }
            public double? Value { get; set; }
            public int? Index { get; set; }
            public ParameterScope Scope { get; set; }

        }
        #endregion

        /// <summary>
        /// `_cbxItem` is the custom filter entry for the combo box. It exists only after the first
        /// Loaded event.
        /// </summary>
        private ComboBoxItem _cbxItem;
        private int _cbxItemCustomFilterPosition;

        /// <summary>
        /// `_isCreated` is false until the first `WindowLoaded` finishes. It decides whether
        /// `LoadListViewItemSource` re-subscribes and re-filters.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// `_customFilter` is the last filter applied from outside while `_filter` had criteria.
        /// Combo index 8 applies it again.
        /// </summary>
        private Predicate<object> _customFilter;

        private readonly MultiFilter _filter;
        private readonly GlDocument _glDocument;
        private readonly GlElements _glElements;
    }
}
