/*
 * Lets the user view, create or edit a Trip: its line and path, one passing time per path node,
 * and its allowed or denied vehicle types. The constructors only store their inputs. WindowLoaded
 * does the setup once: it builds a Trip when none was given, wires the combos, tabs and grids, and
 * snapshots the start-up line, path, times and vehicle types. The grid binds to the working
 * collection _passingTimes; choosing a path for a new trip rebuilds it, and the calculate button
 * fills in missing times from path node durations. btnOkClick copies that collection into the
 * trip, validates and saves, while Window_Closing compares against the snapshot to ask about
 * unsaved changes or cancel them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Windows.Controls;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using Dradetro.FieldValues.Gui.Converters;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.DriverDuties;
using LanvoLor.GUI.Forms.VehicleDuties;
using LanvoLor.GUI.Forms.VehicleTypes;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI;
using Dradetro.WPF.UI.Controls;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Path = LanvoLor.Domain.Network.Path;
using PassingTime = LanvoLor.Domain.Network.PassingTime;
using DataGrid = Microsoft.Windows.Controls.DataGrid;
using DataGridCell = Microsoft.Windows.Controls.DataGridCell;
using DataGridRow = Microsoft.Windows.Controls.DataGridRow;
using DataGridSelectionUnit = Microsoft.Windows.Controls.DataGridSelectionUnit;
using Validation = Microsoft.Practices.EnterpriseLibrary.Validation.Validation;

namespace LanvoLor.GUI.Forms.Trips
{
    /// <summary>
    /// Interaction logic for EditTripWindow.xaml
    /// </summary>
    public partial class EditTripWindow : Window
    {
        /// <summary>
        /// These list views and data grids go as a pair to GLWindowDefinitions under
        /// "editTripWindowDefinition". They are applied in Window_ContentRendered and written back
        /// in Window_Closing, both times only when the window is not read-only.
        /// </summary>
        private readonly List<FVListView> _fVListViewList;
        private readonly List<DataGrid> _dataGridList;
        private readonly GlElements _glElements;
        /// <summary>
        /// _trip stays null until WindowLoaded when the window is opened without a trip. Nearly
        /// every later method reads it, so any setup that touches _trip must run after WindowLoaded
        /// has created it.
        /// </summary>
        private Trip _trip;
        /// <summary>
        /// _isCreated makes WindowLoaded run its setup only once. cbxPath_SelectionChanged also
        /// reads it and leaves the orientation combo alone while SetComboBoxs is still making the
        /// first selections.
        /// </summary>
        private bool _isReadOnly, _isCreated;
        /// <summary>
        /// Filled by MessageErrors.GetMessageErrors in btnOkClick and cleared at the start of every
        /// OK attempt. Its count decides between the singular and the plural error message.
        /// </summary>
        private List<string> _fieldsWithErrors;
        /// <summary>
        /// Created in WindowLoaded from the document. btnOkClick uses it for the duplicate check
        /// and for saving a new trip.
        /// </summary>
        private TripAction _tripAction;
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Header check boxes built in SetPassingTimesTab. They stay null in read-only mode, which
        /// is why IsUsedAllChecked and IsReliefPointAllChecked test them for null.
        /// </summary>
        private CheckBox _cbxIsUsedSelectAll, _cbxIsReliefPointSelectAll;
        /// <summary>
        /// Working list of passing times that the grid shows. For an existing trip it starts with
        /// the trip's passing times. For a new trip it is rebuilt each time a path is chosen, and
        /// only btnOkClick pushes it into the trip.
        /// </summary>
        private readonly ObservableCollection<PassingTime> _passingTimes;
        /// <summary>
        /// Start-up snapshot taken at the end of WindowLoaded. Window_Closing compares against it
        /// to decide whether to ask before discarding changes.
        /// </summary>
        private int? _startUpPathId;
        private int? _startUpLineId;
        private List<int?> _startUpPassingTimes, _startUpAllowedVehicleTypes, _startUpDeniedVehicleTypes;
        /// <summary>
        /// _linesList, _pathsList and _subPathsIdList are supplied only through the graphic-control
        /// constructor and are null otherwise. A non-null _pathsList turns on path filtering, and
        /// it also needs a non-null _subPathsIdList, because FilterPathComboByPathList loops over
        /// that list.
        /// </summary>
        private readonly List<Line> _linesList;
        private readonly List<Path> _pathsList;
        private readonly List<int> _subPathsIdList;
        /// <summary>
        /// Null unless a caller supplies it. When it is set, Window_ContentRendered locks the
        /// IsEmpty field to it, and btnOkClick writes it to a new trip created from the graphic
        /// control.
        /// </summary>
        private readonly bool? _isEmpty;
        /// <summary>
        /// Start and end node with their times. cbxPath_SelectionChanged uses them to mark the used
        /// span of the chosen path and, during graphic-control creation, to seed the passing times.
        /// </summary>
        private readonly Node _tripStartNode;
        private readonly int? _tripNodeStartTime;
        private readonly Node _tripEndNode;
        private readonly int? _tripNodeEndTime;
        /// <summary>
        /// True only when the graphic-control constructor is used. It is set after the chained
        /// constructor returns, which works because nothing reads it before WindowLoaded.
        /// </summary>
        private readonly bool _isCreatingInGraphicControl;

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            // Switches the whole form between viewing and editing. Read-only hides OK and disables
            // the general, vehicle-type and passing-time areas with no grid row selected; editable
            // does the opposite and selects the first row.
            set
            {
                _isReadOnly = value;
                if (_isReadOnly)
                {
                    btnOk.Visibility = Visibility.Hidden;
                    // With OK hidden, the cancel button is relabelled with the close text from the
                    // application resources.
                    btnCancel.Content = Application.Current.Resources["btnClose"].ToString();

                    GridGeneral.IsEnabled = gridVehicleTypes.IsEnabled = dataGridPassingTimes.IsEnabled = false;
                    dataGridPassingTimes.SelectedIndex = -1;
                }
                else
                {
                    btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();

                    btnOk.Visibility = Visibility.Visible;
                    GridGeneral.IsEnabled = gridVehicleTypes.IsEnabled = dataGridPassingTimes.IsEnabled = true;
                    dataGridPassingTimes.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Returns the edited or newly built trip. For a window opened without a trip, it is null
        /// until WindowLoaded has run.
        /// </summary>
        public Trip Trip
        {
            get { return _trip; }
        }

        /// <summary>
        /// When true, a successful OK confirms the world's changes. Window_Closing also passes the
        /// flag on to ConfirmExitWindow.
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }
        /// <summary>
        /// Must be set by the caller before the window loads. It decides whether the line and path
        /// combos stay enabled, whether selecting them rebuilds the passing times, and whether OK
        /// saves through TripAction.Edit.
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// Paths whose PathDescription got a trailing "*" in FilterPathComboByPathList.
        /// Window_Closing sets their PathDescription back to null unless the close is cancelled. A
        /// path may be added more than once when the filter runs again, which only repeats the
        /// reset.
        /// </summary>
        private List<Path> _pathsToReset = new List<Path>();

        /// <summary>
        /// Opens the window without a trip; WindowLoaded then creates a new one.
        /// </summary>
        public EditTripWindow(GlElements glElements)
            : this(glElements, null)
        {
        }

        /// <summary>
        /// Opens the window on an existing trip, or on a new one when trip is null, with none of
        /// the graphic-control inputs.
        /// </summary>
        public EditTripWindow(GlElements glElements, Trip trip)
            : this(glElements, trip, null, null, null, null, null, null, null, null)
        {
        }

        /// <summary>
        /// Used when a trip is created from the graphic control. The caller supplies the candidate
        /// lines and paths, the ids of sub-paths to mark, whether the trip is empty, and the start
        /// and end nodes with their times.
        /// </summary>
        public EditTripWindow(GlElements glElements, List<Line> linesList, List<Path> pathsList, List<int> subPathsIdList, bool isEmpty,
                              Node tripStartNode, int? tripNodeStartTime, Node tripEndNode, int? tripNodeEndTime)
            : this(glElements, null, linesList, pathsList, subPathsIdList, isEmpty, tripStartNode, tripNodeStartTime, tripEndNode, tripNodeEndTime)
        {
            _isCreatingInGraphicControl = true;
        }

        /// <summary>
        /// Stores the inputs and prepares the parts of the window that do not depend on the trip.
        /// Everything that needs _trip waits for WindowLoaded, because _trip may still be null
        /// here.
        /// </summary>
        public EditTripWindow(GlElements glElements, Trip trip, List<Line> linesList, List<Path> pathsList, List<int> subPathsIdList, bool? isEmpty,
                              Node tripStartNode, int? tripNodeStartTime, Node tripEndNode, int? tripNodeEndTime)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.Trips);
            _glElements = glElements;
            _trip = trip;
            // Runs the IsReadOnly setter with the current value, false at this point, so the
            // buttons and grids start in their editable state.
            IsReadOnly = IsReadOnly;
            _isCreated = false;

            _fieldsWithErrors = new List<string>();
            _passingTimes = new ObservableCollection<PassingTime>();

            // An existing trip's passing times seed the grid. A new trip starts with an empty grid
            // until a path is picked.
            if (trip != null)
            {
                foreach (var pt in trip.PassingTimes)
                {
                    _passingTimes.Add(pt);
                }
            }

            _glDocument = glElements.GlWorld.GlDocument;
            _linesList = linesList;
            _pathsList = pathsList;
            _subPathsIdList = subPathsIdList;
            _isEmpty = isEmpty;
            _tripStartNode = tripStartNode;
            _tripEndNode = tripEndNode;
            _tripNodeStartTime = tripNodeStartTime;
            _tripNodeEndTime = tripNodeEndTime;

            _fVListViewList = new List<FVListView>();
            _fVListViewList.Add(fvListViewAllowedVehicleTypes);
            _fVListViewList.Add(fvListViewDeniedVehicleTypes);
            _fVListViewList.Add(fvListViewAvailableVehicleTypes);

            _dataGridList = new List<DataGrid>();
            _dataGridList.Add(dataGridPassingTimes);

            // Escape runs the same handler as the cancel button. The window therefore closes with
            // DialogResult false and goes through the change check in Window_Closing.
            var cmdClose = new RoutedCommand();
            cmdClose.InputGestures.Add(new KeyGesture(Key.Escape));
            CommandBindings.Add(new CommandBinding(cmdClose, btnCancelClick));
        }

        /// <summary>
        /// Binds the generic fields editor to _trip two-way. Values reach the trip only when a
        /// field loses focus, which is why btnOkClick and Window_Closing move focus first. This
        /// method must run after _trip is set.
        /// </summary>
        private void SetFieldsEditor()
        {
            fieldsEditor.EntityType = Trip.EntityType;
            fieldsEditor.Element = _trip;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;

            ErrorProvider.DataContext = _trip;
        }

        /// <summary>
        /// Fills and binds the line and path combos. For a new trip, the first selections fire the
        /// SelectionChanged handlers, so this call can already build _passingTimes.
        /// </summary>
        private void SetComboBoxs()
        {
            //Path
            cbxPath.Style = (Style)Application.Current.Resources["styleComboBox"];
            cbxLine.Style = (Style)Application.Current.Resources["styleComboBox"];

            // Paths are displayed by PathDescription but sorted by Description, so the "*" mark
            // added to sub-paths does not change their order.
            cbxPath.ItemsSource = _glDocument.Network.Paths;
            cbxPath.DisplayMemberPath = "PathDescription";

            ICollectionView pathView = CollectionViewSource.GetDefaultView(cbxPath.ItemsSource);
            // GetDefaultView returns one shared view for the network's path collection, so any
            // filter left on it by an earlier use is cleared before the filters below are chosen.
            pathView.Filter = null;
            pathView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Ascending));

            //Line
            if (!_isCreatingInGraphicControl)
            {
                cbxLine.Items.Add(string.Empty);
            }

            foreach (Line line in _glDocument.Network.Lines)
            {
                cbxLine.Items.Add(line);
            }

            cbxLine.DisplayMemberPath = "Name";

            ICollectionView lineView = CollectionViewSource.GetDefaultView(cbxLine.Items);
            lineView.Filter = null;

            // TwoWay with PropertyChanged, so picking a line writes Trip.Line at once rather than
            // on lost focus.
            Binding line_binding = new Binding("Line")
                                       {
                                           Source = _trip,
                                           UpdateSourceTrigger =
                                               UpdateSourceTrigger.PropertyChanged,
                                           Mode = BindingMode.TwoWay,
                                           Converter = new NullableFieldValuesConverter()
                                       };

            cbxLine.SetBinding(Selector.SelectedValueProperty, line_binding);

            // A new trip without a line is first offered only empty paths, the same filter that
            // choosing the blank line applies later.
            if (_trip.Line == null)
            {
                if (IsNew) pathView.Filter = FilterPathComboShowEmptyPaths;
            }

            Binding pathBinding = new Binding("Path")
                                      {
                                          Source = _trip,
                                          UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                          Mode = BindingMode.TwoWay
                                      };

            cbxPath.SetBinding(Selector.SelectedValueProperty, pathBinding);

            // In graphic-control creation, the line list is narrowed to the lines passed in.
            if (_isCreatingInGraphicControl)
            {
                lineView.Filter = FilterLinesUsingLineList;
            }

            // Has no effect unless _pathsList was supplied.
            FilterPathComboByPathList();

            // Selecting the first entries fires the SelectionChanged handlers. For a new trip, the
            // path selection builds the passing times from that path.
            if (_isCreatingInGraphicControl)
            {
                cbxLine.SelectedIndex = 0;
                cbxPath.SelectedIndex = 0;
                cbxPath.SelectedIndex = 0;
            }

            // An existing trip keeps its line and path; only a new trip may change them.
            if (!IsNew)
            {
                cbxPath.IsEnabled = false;
                cbxLine.IsEnabled = false;
            }
        }

        /// <summary>
        /// Narrows the path combo to _pathsList, or further to the selected line's paths when a
        /// line is chosen, then marks the visible sub-paths. It runs only when _pathsList is given.
        /// </summary>
        private void FilterPathComboByPathList()
        {
            if (_pathsList != null)
            {
                ICollectionView pathView = CollectionViewSource.GetDefaultView(cbxPath.ItemsSource);
                pathView.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Ascending));

                // The direct cast to Line works in graphic-control mode because no blank string
                // entry is added there.
                var line = (Line)cbxLine.SelectedValue;

                if (line != null)
                {
                    pathView.Filter = obj => FilterPathComboBySelectedLine(obj, line.LinePathList);
                }
                else
                {
                    pathView.Filter = FilterPathComboByPathList;
                }

                // cbxPath.Items enumerates the filtered view, so only paths still visible get the
                // mark. Example: a visible path with Description "P" whose Id is in
                // _subPathsIdList is shown as "P*"; one whose Description already ends in "*"
                // keeps that text.
                foreach (object item in cbxPath.Items)
                {
                    foreach (int subPathId in _subPathsIdList)
                    {
                        Path path = (Path)item;

                        if (path.Id == subPathId)
                        {
                            path.PathDescription = !path.Description.EndsWith("*") ? string.Format("{0}*", path.Description) : path.Description;
                            _pathsToReset.Add(path);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Re-filters the available list and re-evaluates the four move buttons. Call it after any
        /// change to the allowed or denied types.
        /// </summary>
        private void UpdateSelections()
        {
            FilterAvailableVehicleTypes();
            UpdateButtonsEnabled();
        }

        private void UpdateButtonsEnabled()
        {
            SetBtnSelectAllowEnable();
            SetBtnDeselectAllowEnable();
            SetBtnSelectDenyEnable();
            SetBtnDeselectDenyEnable();
        }

        private void SetBtnSelectAllowEnable()
        {
            // Allowed and denied types exclude each other. A type can be moved to the allowed list
            // only while the denied list is empty, and SetBtnSelectDenyEnable applies the reverse
            // rule.
            btnSelectAllow.IsEnabled = fvListViewAvailableVehicleTypes.SelectedItems.Count > 0 && fvListViewDeniedVehicleTypes.Items.Count == 0;
        }

        private void SetBtnDeselectAllowEnable()
        {
            // Each deselect button needs at least one selected item in its own list.
            btnDeselectAllow.IsEnabled = fvListViewAllowedVehicleTypes.SelectedItems.Count > 0;
        }

        private void SetBtnSelectDenyEnable()
        {
            btnSelectDeny.IsEnabled = fvListViewAvailableVehicleTypes.SelectedItems.Count > 0 && fvListViewAllowedVehicleTypes.Items.Count == 0;
        }

        private void SetBtnDeselectDenyEnable()
        {
            btnDeselectDeny.IsEnabled = fvListViewDeniedVehicleTypes.SelectedItems.Count > 0;
        }

        private void FilterAvailableVehicleTypes()
        {
            // Re-applies the filter on the default view of the network's vehicle types, so types
            // that are already allowed or denied drop out of the available list.
            ICollectionView view = CollectionViewSource.GetDefaultView(fvListViewAvailableVehicleTypes.ItemsSource);
            view.Filter = FilterSelectedVehicleTypes;
        }

        /// <summary>
        /// Matches by Id, not by reference, and rejects a type as soon as it appears in either
        /// list. Example: with allowed ids {3} and no denied types, type 3 is hidden and type 4 is
        /// shown.
        /// </summary>
        private bool FilterSelectedVehicleTypes(object obj)
        {
            int vehicleTypeId = ((VehicleType)obj).Id;

            foreach (VehicleType allowedVehicleType in _trip.AllowedVehicleTypes)
            {
                if (allowedVehicleType.Id == vehicleTypeId)
                {
                    return false;
                }
            }

            foreach (VehicleType deniedVehicleType in _trip.DeniedVehicleTypes)
            {
                if (deniedVehicleType.Id == vehicleTypeId)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Keeps lines that are in _linesList, plus the blank string entry; any other item is
        /// dropped.
        /// </summary>
        private bool FilterLinesUsingLineList(Object obj)
        {
            if (obj is Line)
            {
                return _linesList.Contains((Line)obj);
            }
            if (obj is String)
            {
                return ((String)obj == "");
            }
            return false;
        }

        /// <summary>
        /// Same rule as the one-argument overload, but against a list built at call time.
        /// cbxPath_SelectionChanged uses it to show only the lines whose LinePathList contains the
        /// chosen path.
        /// </summary>
        private bool FilterLinesUsingLineList(Object obj, ICollection<Line> linesList)
        {
            if (obj is Line)
            {
                return linesList.Contains((Line)obj);
            }
            if (obj is String)
            {
                return ((String)obj == "");
            }
            return false;
        }

        /// <summary>
        /// Keeps only paths flagged IsEmpty. It is used for a new trip that has no line.
        /// </summary>
        private static bool FilterPathComboShowEmptyPaths(object param)
        {
            return ((Path)param).IsEmpty;
        }

        /// <summary>
        /// A path passes when one of the line's LinePath entries refers to a path with the same Id
        /// and, if _pathsList was supplied, the path itself is in that list. Example: a line
        /// holding paths 5 and 7, with _pathsList holding only 7, lets path 7 through.
        /// </summary>
        private bool FilterPathComboBySelectedLine(Object param, IEnumerable<LinePath> linePaths)
        {
            int pathId = ((Path)param).Id;
            foreach (LinePath linePath in linePaths)
            {
                if (pathId == linePath.Path.Id)
                {
                    if (_pathsList == null)
                    {
                        return true;
                    }

                    if (_pathsList.Contains((Path)param))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Used in graphic-control mode when no line is selected. Items that are not a Path are
        /// dropped.
        /// </summary>
        private bool FilterPathComboByPathList(Object obj)
        {
            return (obj is Path) && _pathsList.Contains((Path)obj);
        }

        /// <summary>
        /// Binds to the collection itself through path ".". The grid therefore shows the same
        /// PassingTime objects that the calculate and clear buttons change, and, since the source
        /// is an ObservableCollection, it follows the Clear and Add calls in
        /// cbxPath_SelectionChanged.
        /// </summary>
        private Binding CreateDatagridBinding()
        {
            Binding source = new Binding(".")
            {
                Source = _passingTimes,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            return source;
        }

        /// <summary>
        /// Counts rows from the start up to the first unused one. The header box is checked only
        /// when that count equals the total and the list is not empty. Example: rows used, unused,
        /// used stop the count at 1 of 3, so the box is cleared; an empty list also clears it.
        /// </summary>
        private void IsUsedAllChecked()
        {
            int count = _passingTimes.Count;
            int countChecked = 0;

            foreach (PassingTime pt in _passingTimes)
            {
                if (!pt.IsUsed)
                {
                    break;
                }

                countChecked++;
            }

            if (_cbxIsUsedSelectAll != null)
            {
                _cbxIsUsedSelectAll.IsChecked = countChecked == count && count > 0;
            }
        }

        /// <summary>
        /// Same rule as IsUsedAllChecked, applied to the relief-point flags and their header box.
        /// </summary>
        private void IsReliefPointAllChecked()
        {
            int count = _passingTimes.Count;
            int countChecked = 0;

            foreach (PassingTime pt in _passingTimes)
            {
                if (!pt.IsReliefPoint)
                {
                    break;
                }

                countChecked++;
            }

            if (_cbxIsReliefPointSelectAll != null)
            {
                _cbxIsReliefPointSelectAll.IsChecked = countChecked == count && count > 0;
            }
        }
        
        private void LoadListViewDeniedVehicleTypesItemsSource()
        {
            // Both list views read the trip's own collections, so the move buttons rebind them
            // after each change.
            fvListViewDeniedVehicleTypes.ItemsSource = _trip.DeniedVehicleTypes;
        }

        private void LoadListViewAllowedVehicleTypesItemsSource()
        {
            fvListViewAllowedVehicleTypes.ItemsSource = _trip.AllowedVehicleTypes;
        }

        /// <summary>
        /// Lists the trip's vehicle and driver duties with the "viewNameForList" column layout.
        /// Double-clicking a single entry opens it read-only.
        /// </summary>
        private void SetInformationsTab()
        {
            fvListViewVehicleDuties.CreateColumns(VehicleDuty.EntityType, "viewNameForList");
            fvListViewVehicleDuties.ItemsSource = _trip.VehicleDutyList;

            fvListViewDriverDuties.CreateColumns(DriverDuty.EntityType, "viewNameForList");
            fvListViewDriverDuties.ItemsSource = _trip.DriverDutyList;
        }

        /// <summary>
        /// The available types come from the whole network and are then filtered against the trip's
        /// allowed and denied lists.
        /// </summary>
        private void SetVehicleTypeTab()
        {
            fvListViewAvailableVehicleTypes.CreateColumns(VehicleType.EntityType);
            fvListViewAvailableVehicleTypes.ItemsSource = _glDocument.Network.VehicleTypes;

            fvListViewAllowedVehicleTypes.CreateColumns(VehicleType.EntityType);
            LoadListViewAllowedVehicleTypesItemsSource();
            fvListViewDeniedVehicleTypes.CreateColumns(VehicleType.EntityType);
            LoadListViewDeniedVehicleTypesItemsSource();

            FilterAvailableVehicleTypes();
            UpdateSelections();
        }

        /// <summary>
        /// Column headers take their text from resources keyed by the PassingTime field labels. The
        /// used and relief-point headers each combine a label with a select-all check box, and
        /// clicking either part switches every row.
        /// </summary>
        private void SetPassingTimesTab()
        {
            // Header
            datagridTextColumnName.Header = Application.Current.Resources[PassingTime.EntityType.GetField(PassingTime.NodeFieldIndex).LabelKey];
            datagridTextColumnTime.Header = Application.Current.Resources[PassingTime.EntityType.GetField(PassingTime.TimeFieldIndex).LabelKey];
            
            _cbxIsUsedSelectAll = new CheckBox
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            
            _cbxIsUsedSelectAll.Click += CbxIsUsedSelectAllClicked;
            _cbxIsUsedSelectAll.IsEnabled = !_isReadOnly;

            var spUsed = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            var txtBlcUsed = new TextBlock { Text = Application.Current.Resources[PassingTime.EntityType.GetField(PassingTime.IsUsedFieldIndex).LabelKey].ToString() };
            txtBlcUsed.MouseLeftButtonDown += TxtBlcHeaderIsUsedAllMouseLeftButtonDown;

            spUsed.Children.Add(txtBlcUsed);
            spUsed.Children.Add(_cbxIsUsedSelectAll);
            
            datagridTextColumnUsed.Header = spUsed;

            _cbxIsReliefPointSelectAll = new CheckBox
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };

            _cbxIsReliefPointSelectAll.Click += CbxIsReliefPointSelectAllClicked;
            _cbxIsReliefPointSelectAll.IsEnabled = !_isReadOnly;

            var spReli = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            var txtBlcReli = new TextBlock { Text = Application.Current.Resources[PassingTime.EntityType.GetField(PassingTime.IsReliefPointFieldIndex).LabelKey].ToString() };
            txtBlcReli.MouseLeftButtonDown += TxtBlcHeaderIsReliefPointAllMouseLeftButtonDown;

            spReli.Children.Add(txtBlcReli);
            spReli.Children.Add(_cbxIsReliefPointSelectAll);

            datagridTextColumnReliefPoint.Header = spReli;

            // The header boxes exist by now, so the two calls below can set their first state from
            // the current rows.
            dataGridPassingTimes.SetBinding(ItemsControl.ItemsSourceProperty, CreateDatagridBinding());

            IsUsedAllChecked();
            IsReliefPointAllChecked();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            //If Loaded event is called more than one time ...
            if (!_isCreated)
            {
                // Created on load rather than in the constructor. It serves the duplicate check
                // and the save in btnOkClick.
                _tripAction = new TripAction(_glDocument);

                // A window opened without a trip gets a new Trip with a temporary id from the
                // document, and its information tab is hidden.
                if (_trip == null)
                {
                    _trip = new Trip(_glDocument.GetTemporaryNextNewId("Trip"));
                    tabItemTripInformation.Visibility = Visibility.Hidden;
                }

                // Both calls need _trip, so they follow its creation. SetComboBoxs may already
                // fill _passingTimes through the path selection handler.
                SetFieldsEditor();
                SetComboBoxs();

                // Read-only mode removes the editable passing-time and vehicle-type tabs and shows
                // the trip's feasible vehicle types and ordered passing times in plain lists
                // instead. Edit mode removes those read-only tabs.
                if (IsReadOnly)
                {
                    cbxLine.IsReadOnly = true;
                    cbxPath.IsReadOnly = true;

                    tabControl.Items.Remove(tabItemTripPassingTimes);
                    tabControl.Items.Remove(tabItemTripVehicleTypes);

                    SetInformationsTab();

                    lblFeasibleVehicleTypes.Content += ":";
                    fvListViewTripVehicleTypesReadOnly.CreateColumns(VehicleType.EntityType);
                    fvListViewTripVehicleTypesReadOnly.ItemsSource = _trip.FeasibleVehicleTypes;

                    fvListViewTripPassingTimesReadOnly.CreateColumns(PassingTime.EntityType, "viewNameForListBreakWorkBlock");
                    fvListViewTripPassingTimesReadOnly.ItemsSource = _trip.OrderedPassingTimes;
                }
                else
                {
                    tabControl.Items.Remove(tabItemTripPassingTimesReadOnly);
                    tabControl.Items.Remove(tabItemTripVehicleTypesReadOnly);

                    SetInformationsTab();

                    SetVehicleTypeTab();
                    SetPassingTimesTab();
                }

                // From this point on, cbxPath_SelectionChanged may also set the orientation combo.
                _isCreated = true;

                // Closing is hooked only now because Window_Closing reads the snapshot lists that
                // are filled just below.
                Closing += Window_Closing;

                // The snapshot is taken after SetComboBoxs may already have rebuilt the passing
                // times, so those first generated times count as the starting state.
                _startUpLineId = _trip.Line != null ? _trip.Line.Id : null;
                _startUpPathId = _trip.Path != null ? _trip.Path.Id : null;

                _startUpPassingTimes = new List<int?>();

                foreach (PassingTime pt in _passingTimes)
                {
                    _startUpPassingTimes.Add(pt.Time);
                }

                _startUpAllowedVehicleTypes = new List<int?>();

                foreach (var vt in _trip.AllowedVehicleTypes)
                {
                    _startUpAllowedVehicleTypes.Add(vt.Id);
                }

                _startUpDeniedVehicleTypes = new List<int?>();

                foreach (var vt in _trip.DeniedVehicleTypes)
                {
                    _startUpDeniedVehicleTypes.Add(vt.Id);
                }
            }
        }

        /// <summary>
        /// Click is raised after the box toggles, so IsChecked already holds the new value. That
        /// value is then written to every row in the grid's collection.
        /// </summary>
        private void CbxIsUsedSelectAllClicked(object sender, RoutedEventArgs e)
        {
            if (_cbxIsUsedSelectAll.IsChecked.Value)
            {
                foreach (PassingTime pt in _passingTimes)
                {
                    pt.IsUsed = true;
                }
            }
            else
            {
                foreach (PassingTime pt in _passingTimes)
                {
                    pt.IsUsed = false;
                }
            }
        }

        private void CbxIsReliefPointSelectAllClicked(object sender, RoutedEventArgs e)
        {
            if (_cbxIsReliefPointSelectAll.IsChecked.Value)
            {
                foreach (PassingTime pt in _passingTimes)
                {
                    pt.IsReliefPoint = true;
                }
            }
            else
            {
                foreach (PassingTime pt in _passingTimes)
                {
                    pt.IsReliefPoint = false;
                }
            }
        }

        /// <summary>
        /// Clicking the header label works like clicking the box: it flips the box and applies the
        /// result to each passing time in the trip's PassingTimes list.
        /// </summary>
        private void TxtBlcHeaderIsUsedAllMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (_cbxIsUsedSelectAll.IsChecked.Value)
            {
                _cbxIsUsedSelectAll.IsChecked = false;

                foreach (PassingTime pt in _trip.PassingTimes)
                {
                    pt.IsUsed = false;
                }
            }
            else
            {
                _cbxIsUsedSelectAll.IsChecked = true;

                foreach (PassingTime pt in _trip.PassingTimes)
                {
                    pt.IsUsed = true;
                }
            }
        }

        private void TxtBlcHeaderIsReliefPointAllMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (_cbxIsReliefPointSelectAll.IsChecked.Value)
            {
                _cbxIsReliefPointSelectAll.IsChecked = false;

                foreach (PassingTime pt in _trip.PassingTimes)
                {
                    pt.IsReliefPoint = false;
                }
            }
            else
            {
                _cbxIsReliefPointSelectAll.IsChecked = true;

                foreach (PassingTime pt in _trip.PassingTimes)
                {
                    pt.IsReliefPoint = true;
                }
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The calculate button appears only on the editable passing-time tab.
            btnCalculatePassingTimes.Visibility = tabControl.SelectedItem == tabItemTripPassingTimes ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Fills in passing times from the known ones; a row counts as known when it is used and
        /// has a time. Rows before the first known one are projected backwards and rows after the
        /// last known one forwards, rows between two known ones are interpolated in proportion to
        /// duration, and finally every time is rounded to a multiple of 60.
        /// </summary>
        private void btnCalculatePassingTimes_Click(object sender, RoutedEventArgs e)
        {
            int count = _passingTimes.Count;

            // list holds the same PassingTime objects as _passingTimes, so times written below are
            // seen by the later FindIndex searches.
            var list = new List<PassingTime>();

            for (int i = 0; i < count; i++)
            {
                PassingTime specificTime = _passingTimes[i];
                list.Add(specificTime);
            }

            int indexOfFirstStopTime = list.FindIndex(0, t => t.IsUsed && t.Time != null);

            // It is a IsEmpty Trip
            if (indexOfFirstStopTime == -1)
            {
                Messages.ShowError(this, Application.Current.Resources["trip_CalculatePassingTimesTitle"].ToString(), Application.Current.Resources["trip_CalculatePassingTimesEmptyMessage"].ToString());
                return;
            }

            var path = cbxPath.SelectedValue as Path;

            if (path == null)
            {
                return;
            }

            // Passing time i and path node i are taken as the same stop, and the duration of path
            // node i as the step from stop i-1 to stop i.
            IList<IElement> pathNodes = path.GetList("PathNodes");

            // Example: the first known time is 3600 at index 2, and nodes 2 and 1 have durations
            // 300 and 240. Index 1 then gets 3300 and index 0 gets 3060. Earlier rows are
            // overwritten whatever their IsUsed flag.
            if (indexOfFirstStopTime > 0) // There are passing times before!
            {
                PassingTime firstStopTime = list[indexOfFirstStopTime];
                int? nodeTime = firstStopTime.Time;
                int totalDuration = 0;

                for (int i = indexOfFirstStopTime; i > 0; --i)
                {
                    totalDuration += ((PathNode)pathNodes[i]).Duration.Value;
                    _passingTimes[i - 1].Time = nodeTime - totalDuration;
                }
            }

            // Example: the last known time is 1000 at index 3 of 6 rows, and nodes 4 and 5 have
            // durations 120 and 60. Index 4 then gets 1120 and index 5 gets 1180.
            int indexOfLastStopTime = list.FindLastIndex(t => t.IsUsed && t.Time != null);

            if (indexOfLastStopTime > -1 && indexOfLastStopTime < count - 1) // There are passingTimes after!
            {
                PassingTime lastStopTime = list[indexOfLastStopTime];
                int? nodeTime = lastStopTime.Time;
                int totalDuration = 0;

                for (int i = indexOfLastStopTime; i < count - 1; ++i)
                {
                    totalDuration += ((PathNode)pathNodes[i + 1]).Duration.Value;
                    _passingTimes[i + 1].Time = nodeTime + totalDuration;
                }
            }

            // where found index is not equal to the index of the last stop
            int indexOfNextStopTime = list.FindIndex(indexOfFirstStopTime + 1, t => t.IsUsed && t.Time != null);
            int currentIndex = indexOfFirstStopTime;
            var totalPath = 0.0;

            // Walks each pair of neighbouring known rows up to the last one. segParam sums the
            // durations from one known row to the next, and each row between them gets start +
            // (running duration / segParam) * (end time - start time), truncated to int. Example:
            // known 0 at index 0 and 600 at index 3, with node durations 100, 100 and 200, give
            // segParam 400, index 1 gets 150 and index 2 gets 300.
            while (indexOfNextStopTime != -1 && indexOfNextStopTime <= indexOfLastStopTime)
            {
                double? segParam = 0; // is the sum of the duration of the nodes of a turno
                totalPath = 0.0;

                #region Calculate j

                for (int j = currentIndex + 1; j < indexOfNextStopTime + 1; j++)
                {
                    segParam = segParam + ((PathNode)pathNodes[j]).Duration;
                }

                #endregion

                for (int j = currentIndex; j < indexOfNextStopTime - 1; j++)
                {
                    var totalTimeofSegment = _passingTimes[indexOfNextStopTime].Time.Value - _passingTimes[currentIndex].Time.Value;
                    totalPath = totalPath + ((PathNode)pathNodes[j + 1]).Duration.Value;
                    double? newTime = _passingTimes[currentIndex].Time + ((totalPath / segParam) * (totalTimeofSegment));
                    _passingTimes[j + 1].Time = (int?)newTime;
                }

                currentIndex = indexOfNextStopTime;

                indexOfNextStopTime = list.FindIndex(currentIndex + 1, t => t.IsUsed && t.Time != null);

                if (indexOfNextStopTime == -1)
                {
                    break;
                }
            }

            // Math.Round uses its default to-even rule on halves. Example: 150 becomes 120, 90
            // becomes 120 and 170 becomes 180.
            foreach (PassingTime time in _passingTimes)
            {
                if (time.Time != null)
                {
                    time.Time = (int)Math.Round(Convert.ToDouble(time.Time.Value)/60)*60;
                }
            }
        }

        /// <summary>
        /// Clears every time in the grid but keeps the IsUsed and relief-point flags.
        /// </summary>
        private void btnClearPassingTimes_Click(object sender, RoutedEventArgs e)
        {
            foreach (PassingTime pt in _passingTimes)
            {
                pt.Time = null;
            }
        }

        /// <summary>
        /// Commits the grid into the trip, validates, checks for duplicates and, for a new trip,
        /// saves it. Any exception is reported through GistErrors and leaves the window open.
        /// </summary>
        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                //Give focus to current field
                btnOk.Focus();
                // Errors from an earlier attempt are dropped so that the count below reflects this
                // attempt only.
                _fieldsWithErrors.Clear();

                if (IsNew)
                {
                    // A new trip's passing times are replaced wholesale by the grid rows, each
                    // given the trip's IsCopy flag. The orientation is read from the fields
                    // editor's combo as an index.
                    _trip.ClearPassingTimes();

                    foreach (PassingTime pt in _passingTimes)
                    {
                        pt.IsCopy = _trip.IsCopy;
                        _trip.AddPassingTime(pt);
                    }

                    FieldEditor fieldEditorOrientation = fieldsEditor.GetFieldEditor("Orientation");
                    var cbxOrientation = (ComboBox)fieldEditorOrientation.ControlChild;
                    _trip.Orientation = cbxOrientation.SelectedIndex;
                }
                else
                {
                    // For an existing trip, each stored passing time takes Time, IsUsed and
                    // IsReliefPoint from the grid row with the same Id. Time is rounded to a
                    // multiple of 60 the same way as in btnCalculatePassingTimes_Click, and a null
                    // time stays null.
                    IList<IElement> list = _trip.GetList("PassingTimes");

                    foreach (IElement element in list)
                    {
                        var pTime = (PassingTime)element;
                        bool found = false;

                        foreach (PassingTime newPTime in _passingTimes)
                        {
                            if (newPTime.Id == pTime.Id)
                            {
                                pTime.Time = newPTime.Time != null ? (int)Math.Round(Convert.ToDouble(newPTime.Time.Value)/60)*60 : null;
                                pTime.IsUsed = newPTime.IsUsed;
                                pTime.IsReliefPoint = newPTime.IsReliefPoint;
                                found = true;
                            }
                        }

                        if (!found)
                        {
                            _trip.AddPassingTime(pTime);
                        }
                    }
                }

                string errors = string.Empty;
                // The whole trip is checked with the Enterprise Library validator.
                // GetMessageErrors fills both the field list and the detail text, and any detail
                // text stops the save.
                ValidationResults validationResults = Validation.Validate(_trip);

                if (!validationResults.IsValid)
                    MessageErrors.GetMessageErrors(Application.Current.Resources, validationResults, ref _fieldsWithErrors, ref errors);

                if (!errors.Equals(string.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["trip_editTripHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errors);
                    else
                        Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["trip_editTripHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errors);
                    return;
                }

                //Check if Trip Exists
                bool createTrip = false;

                // A trip that TripAction reports as a duplicate is kept only if the user answers
                // yes. Answering no returns and leaves the window open.
                if (_tripAction.ExistsTripDuplicate(_trip))
                {
                    if (Messages.ShowYesNo(this, Title, Application.Current.Resources["Domain_Trips_Duplicated_Description"].ToString()))
                    {
                        createTrip = true;
                    }
                }
                else
                {
                    createTrip = true;
                }

                if (!createTrip)
                    return;

                // Only new trips go through TripAction.Edit here. An existing trip has already
                // received its changes through the bindings and the passing-time copy above.
                if (IsNew)
                {
                    if (_isCreatingInGraphicControl)
                    {
                        if (_isEmpty != null) _trip.IsEmpty = _isEmpty.Value;
                    }

                    _tripAction.Edit(_trip);
                }

                // Only a first-level window confirms the world's changes here.
                if (IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                // DialogResult true makes Window_Closing skip the unsaved-changes check.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            // DialogResult false keeps the change check in Window_Closing, which then either asks
            // the user or cancels the world's changes.
            DialogResult = false;
            Close();
        }

        private void btnSelectAllow_Click(object sender, RoutedEventArgs e)
        {
            // Adds each selected available type to the allowed list, then refreshes the filter and
            // buttons before rebinding the allowed list view to the trip's collection.
            foreach (VehicleType vt in fvListViewAvailableVehicleTypes.SelectedItems)
            {
                _trip.AddAllowedVehicleType(vt);
            }

            UpdateSelections();
            LoadListViewAllowedVehicleTypesItemsSource();
        }

        private void btnDeselectAllow_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first because removing a type from the trip can change
            // SelectedItems while it is being enumerated.
            ArrayList vehicleTypes = new ArrayList();

            foreach (VehicleType vt in fvListViewAllowedVehicleTypes.SelectedItems)
            {
                vehicleTypes.Add(vt);
            }

            foreach (VehicleType vt in vehicleTypes)
            {
                _trip.RemoveAllowedVehicleType(vt);
            }

            UpdateSelections();
            LoadListViewAllowedVehicleTypesItemsSource();
        }

        private void btnSelectDeny_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of btnSelectAllow_Click for the denied list.
            foreach (VehicleType vt in fvListViewAvailableVehicleTypes.SelectedItems)
            {
                _trip.AddDeniedVehicleType(vt);
            }

            UpdateSelections();
            LoadListViewDeniedVehicleTypesItemsSource();
        }

        private void btnDeselectDeny_Click(object sender, RoutedEventArgs e)
        {
            // Copied first for the same reason as in btnDeselectAllow_Click.
            ArrayList vehicleTypes = new ArrayList();

            foreach (VehicleType vt in fvListViewDeniedVehicleTypes.SelectedItems)
            {
                vehicleTypes.Add(vt);
            }

            foreach (VehicleType vt in vehicleTypes)
            {
                _trip.RemoveDeniedVehicleType(vt);
            }

            UpdateSelections();
            LoadListViewDeniedVehicleTypesItemsSource();
        }

        private void fvListViewAvailableVehicleTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change in any of the three lists re-evaluates all four move buttons.
            UpdateButtonsEnabled();
        }

        private void fvListViewAllowedVehicleTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonsEnabled();
        }

        private void fvListViewDeniedVehicleTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonsEnabled();
        }

        private void cbxLine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a new trip reacts. Outside graphic-control mode a line change also drops the
            // current passing times, since they were built for the previous path.
            if (IsNew)
            {
                if (!_isCreatingInGraphicControl)
                {
                    _passingTimes.Clear();
                }

                if (cbxPath.ItemsSource != null)
                {
                    ICollectionView view = CollectionViewSource.GetDefaultView(cbxPath.ItemsSource);
                    view.SortDescriptions.Add(new SortDescription("Description", ListSortDirection.Ascending));

                    if (_isCreatingInGraphicControl)
                    {
                        FilterPathComboByPathList();
                    }
                    else
                    {
                        // Index 0 is the blank entry added in SetComboBoxs, so choosing it offers
                        // only empty paths. Any real line restricts the paths to those in its
                        // LinePathList.
                        int selectedLineIndex = cbxLine.SelectedIndex;

                        //Case First line selected - filter to show all empty paths
                        if (selectedLineIndex == 0)
                        {
                            view.Filter = FilterPathComboShowEmptyPaths;
                        }
                        else if ((cbxLine.SelectedValue is string) && ((string)cbxLine.SelectedValue == string.Empty))
                        {
                            //Case null is selected - do nothing
                        }
                        else // Filter only the right paths
                        {
                            var line = (Line)cbxLine.SelectedValue;
                            view.Filter = obj => FilterPathComboBySelectedLine(obj, line.LinePathList);
                        }
                    }
                }
            }
        }

        private void cbxPath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For a new trip, rebuilds the passing times from the chosen path, one per path node,
            // marked used from the trip's start node up to and including its end node. In
            // graphic-control mode it also narrows the line list and seeds times, and once the
            // window has loaded it syncs the orientation combo with the line.
            if (IsNew)
            {
                bool foundFirstPath = false;
                bool foundEndPath = false;

                if (cbxPath.SelectedValue is Path)
                {
                    Path pathSelected = cbxPath.SelectedValue as Path;

                    if (pathSelected != null)
                    {
                        // If is creating in Graphic Control and the user has selected a path and no line => get all the lines of the selected path
                        if (_isCreatingInGraphicControl && cbxLine.SelectedIndex < 0)
                        {
                            // The filter is cleared first so the scan below sees every line, not
                            // only those the earlier filter let through. No blank entry exists in
                            // this mode, so each item casts to Line.
                            ICollectionView lineView = CollectionViewSource.GetDefaultView(cbxLine.Items);
                            lineView.Filter = null;

                            var lineList = new List<Line>();

                            if (cbxLine.Items.Count > 0)
                            {
                                foreach (Line lineItem in cbxLine.Items)
                                {
                                    foreach (LinePath linePath in lineItem.LinePathList)
                                    {
                                        // Paths are compared by reference here, while the path
                                        // filters compare by Id.
                                        if (linePath.Path == pathSelected)
                                        {
                                            lineList.Add(lineItem);
                                        }
                                    }
                                }
                            }

                            lineView = CollectionViewSource.GetDefaultView(cbxLine.Items);
                            lineView.Filter = obj => FilterLinesUsingLineList(obj, lineList);
                        }

                        // The grid's rows are replaced in place, and the ObservableCollection
                        // passes the change on to the bound grid.
                        _passingTimes.Clear();
                        int firstOccurrenceOfStartNode = -1;
                        int firstOccurrenceOfEndNode = -1;
                        int totalNodesDuration = 0;

                        IList<IElement> pathNodes = pathSelected.GetList("PathNodes");
                        int pathNodeCount = pathNodes.Count;

                        // When the start and end node are the same, checkStart stops further start
                        // matches once the start is found. A later visit to that node can then be
                        // taken as the end.
                        bool checkStart = true;

                        // Example: nodes A, B, C, D, E with start B and end D give used flags
                        // false, true, true, true, false; D is still used because foundEndPath is
                        // set only after its row is added. With start and end both A on A, B, C,
                        // A, the first A opens the span and the last A closes it. With no start
                        // node every row is used, since the end match needs a recorded start
                        // index.
                        for (int i = 0; i < pathNodeCount; ++i)
                        {
                            var pathNode = (PathNode)pathNodes[i];
                            
                            if (!foundFirstPath)
                            {
                                if (checkStart && _tripStartNode != null && pathNode.Node.Id == _tripStartNode.Id)
                                {
                                    if (firstOccurrenceOfStartNode == -1 || (firstOccurrenceOfEndNode != -1 && firstOccurrenceOfStartNode < firstOccurrenceOfEndNode))
                                    {
                                        foundFirstPath = true;
                                        firstOccurrenceOfStartNode = i;
                                    }
                                }
                            }

                            if (_tripStartNode == null)
                            {
                                if (!foundFirstPath)
                                {
                                    foundFirstPath = true;
                                }
                            }

                            // Each new row gets a temporary id offset by its node index and starts
                            // with the node's own relief-point flag.
                            var newPassingTime = new PassingTime(_glDocument.GetTemporaryNextNewId("PassingTime") + i)
                                                     {
                                                         Node = pathNode.Node,
                                                         IsReliefPoint = pathNode.Node.IsReliefPoint
                                                     };

                            if (foundFirstPath && !foundEndPath)
                            {
                                newPassingTime.IsUsed = true;
                            }
                            else
                            {
                                newPassingTime.IsUsed = false;
                            }

                            _passingTimes.Add(newPassingTime);

                            if (pathNode.Duration != null)
                            {
                                totalNodesDuration += pathNode.Duration.Value;
                            }

                            if (checkStart && firstOccurrenceOfStartNode != -1 && _tripStartNode != null && _tripEndNode.Id == _tripStartNode.Id)
                            {
                                checkStart = false;
                            }
                            else if (!foundEndPath && _tripEndNode != null && pathNode.Node.Id == _tripEndNode.Id
                                     && firstOccurrenceOfEndNode == -1 && firstOccurrenceOfStartNode != -1)
                            {
                                foundEndPath = true;
                                firstOccurrenceOfEndNode = i;
                            }
                        }

                        // The header boxes follow the new rows.
                        IsUsedAllChecked();
                        IsReliefPointAllChecked();
                        
                        // Seeds the start and end rows with the given times and spreads the time
                        // between them. Example: a start of 1000, an end of 2000, durations
                        // summing to 500 over the whole path, and a node of duration 100 inside
                        // the span: that row gets the previous row's time plus 100 * 1000 / 500 =
                        // 200. The divisions are integer, and the total covers every node of the
                        // path.
                        if (_isCreatingInGraphicControl)
                        {
                            if (_tripNodeStartTime != null)
                            {
                                if (firstOccurrenceOfStartNode > -1)
                                {
                                    _passingTimes[firstOccurrenceOfStartNode].Time = _tripNodeStartTime;
                                }
                            }

                            if (totalNodesDuration > 0)
                            {
                                if (_tripNodeStartTime != null && _tripNodeEndTime != null)
                                {
                                    // CREATE TIMES

                                    int? tripTime = _tripNodeEndTime - _tripNodeStartTime;
                                    var totalDuration = tripTime.Value;

                                    for (int i = firstOccurrenceOfStartNode + 1; i < firstOccurrenceOfEndNode; i++)
                                    {
                                        int? duration = ((PathNode)pathNodes[i]).Duration;
                                        int? nTime = duration*totalDuration;
                                        int divider = totalNodesDuration;
                                        int? newTime = nTime/divider;
                                        _passingTimes[i].Time = _passingTimes[i - 1].Time + newTime;
                                    }
                                }
                            }

                            if (_tripNodeEndTime != null)
                            {
                                if (firstOccurrenceOfEndNode > -1)
                                {
                                    _passingTimes[firstOccurrenceOfEndNode].Time = _tripNodeEndTime;
                                }
                            }
                        }

                        // After load, a path picked under a real line sets the orientation combo
                        // to that LinePath's orientation. The loop stops at the first LinePath
                        // whose path is the selected one.
                        if (_isCreated && cbxLine.SelectedValue is Line)
                        {
                            // CHANGE ORIENTATION COMBO WITH SELECTED PATH
                            FieldEditor fie = fieldsEditor.GetFieldEditor("Orientation");
                            var cbxOrientation = (ComboBox)fie.ControlChild;

                            var line = (Line)cbxLine.SelectedValue;

                            foreach (LinePath linePath in line.LinePathList)
                            {
                                if (linePath.Path != pathSelected)
                                {
                                    continue;
                                }

                                cbxOrientation.SelectedIndex = linePath.Orientation;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void cbxIsUsed_Click(object sender, RoutedEventArgs e)
        {
            // A click on a row's check box re-derives the header box state.
            IsUsedAllChecked();
        }

        private void cbxIsReliefPoint_Click(object sender, RoutedEventArgs e)
        {
            // Same as cbxIsUsed_Click, for the relief-point column.
            IsReliefPointAllChecked();
        }

        /// <summary>
        /// Final setup after the content is first rendered: it fixes the IsEmpty field, sets the
        /// orientation for graphic-control creation, starts the error provider, widens columns and
        /// applies the stored layout.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (_isEmpty != null)
            {
                // A supplied _isEmpty fixes the IsEmpty field: its control is disabled and, when
                // it is a check box, checked to match.
                FieldEditor fie = fieldsEditor.GetFieldEditor("IsEmpty");
                fie.ControlChild.IsEnabled = false;

                if (fie.ControlChild is CheckBox)
                {
                    ((CheckBox)fie.ControlChild).IsChecked = _isEmpty;
                }
            }

            // CHANGE ORIENTATION COMBO WITH SELECTED PATH
            if (_isCreatingInGraphicControl && cbxLine.SelectedValue != null && cbxPath.SelectedValue != null)
            {
                // Looks up the orientation of the selected path within the selected line by path
                // Id. It then selects the combo entry of the Orientation enum item with that
                // value, matched through its resource label, and stores the value on the trip. If
                // the path is not in the line, orientation stays -1 and only an item with that
                // value would be selected.
                var line = (Line)cbxLine.SelectedValue;
                var path = (Path)cbxPath.SelectedValue;
                FieldEditor fie = fieldsEditor.GetFieldEditor("Orientation");

                if (fie.ControlChild is ComboBox)
                {
                    int orientation = -1;

                    foreach (LinePath linePath in line.LinePathList)
                    {
                        if (linePath.Path.Id != path.Id)
                        {
                            continue;
                        }

                        orientation = linePath.Orientation;
                        break;
                    }

                    var fte = (FTEnum) FT.Enum("Orientation");
                    
                    foreach (FTEnumItem fi in fte.EnumItems)
                    {
                        if (fi.Value != orientation)
                        {
                            continue;
                        }

                        object obj = Application.Current.Resources[fi.LabelKey];
                        ((ComboBox) fie.ControlChild).SelectedValue = obj;
                        _trip.Orientation = fi.Value;
                        break;
                    }
                }
            }

            ErrorProvider.ErrorProviderLoaded(sender, null);

            {
                if (ActualWidth > Width)
                {
                    // If the window ends up wider than its set Width, the surplus plus 10 goes to
                    // the list columns: single-list columns take all of it, paired columns half
                    // each. Example: Width 800 and ActualWidth 850 give 60 to the passing-time and
                    // feasible-type columns and 30 to each paired column.
                    double dif = ActualWidth - Width + 10;

                    columnTripPassingTimesForReadOnly.Width = new GridLength(columnTripPassingTimesForReadOnly.Width.Value + dif);
                    columnTripPassingTimes.Width = new GridLength(columnTripPassingTimes.Width.Value + dif);

                    columnFeasibleVehicleTypes.Width = new GridLength(columnFeasibleVehicleTypes.Width.Value + dif);
                    columnVehicleTypes.Width = new GridLength(columnVehicleTypes.Width.Value + (dif / 2));
                    columnVehicleTypesAvailable.Width = new GridLength(columnVehicleTypesAvailable.Width.Value + (dif / 2));

                    columnVehicleDuties.Width = new GridLength(columnVehicleDuties.Width.Value + (dif / 2));
                    columnDriverDuties.Width = new GridLength(columnDriverDuties.Width.Value + (dif / 2));
                }

                if (!IsReadOnly)
                {
                    // The stored layout is applied only when the window is editable, matching the
                    // save in Window_Closing.
                    GLWindowDefinitions.ApplyGLWindowDefinitions("editTripWindowDefinition", this, _dataGridList, _fVListViewList);
                }
            }
        }

        /// <summary>
        /// Moves editing up or down the passing-time grid: Down or Return goes to the next row, Up
        /// to the previous one. Any other key, a read-only cell, or a move past the first or last
        /// row does nothing here.
        /// </summary>
        private void DataGridCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int direction = 0;

            if (e.Key == Key.Down || e.Key == Key.Return)
            {
                direction = 1;
            }
            else if (e.Key == Key.Up)
            {
                direction = -1;
            }

            if (direction == 0)
            {
                return;
            }

            if (sender is DataGridCell)
            {
                var dataGridCell = (DataGridCell)sender;

                if (dataGridCell.IsReadOnly)
                {
                    return;
                }

                DataGrid parentGrid = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(dataGridCell);
                DataGridRow dataGridRow = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(dataGridCell);
                // Rows are gathered from the grid's visual tree, and the current row's position in
                // that list picks its neighbour.
                List<DataGridRow> dataGridRowList = Dradetro.WPF.UI.Utils.FindAllChild<DataGridRow>(parentGrid);

                if (dataGridRow != null)
                {
                    for (int i = 0; i < dataGridRowList.Count; i++)
                    {
                        DataGridRow dataGridRowItem = dataGridRowList[i];

                        if (dataGridRowItem == dataGridRow)
                        {
                            if (i + direction >= dataGridRowList.Count || i + direction < 0)
                            {
                                return;
                            }

                            DataGridRow dataGridRowDown = dataGridRowList[i + direction];
                            List<DataGridCell> dataGridCellList =
                                Dradetro.WPF.UI.Utils.FindAllChild<DataGridCell>(dataGridRowDown);

                            // The target row must show exactly four cells. Its second cell is put
                            // into edit mode and its row becomes the grid's selection.
                            if (dataGridCellList.Count != 4)
                            {
                                break;
                            }

                            DataGridCell dataGridCellColumn = dataGridCellList[1];
                            dataGridCellColumn.IsEditing = true;
                            parentGrid.SelectedIndex = i + direction;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a click into an editable cell that is not already editing, focuses the cell and
        /// selects it, or its whole row when the grid selects full rows.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataGridCell)) return;
            var cell = sender as DataGridCell;

            if (cell.IsEditing || cell.IsReadOnly) return;
            if (!cell.IsFocused) cell.Focus();
                
            var dataGrid = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(cell);

            if (dataGrid == null) return;

            if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
            {
                if (!cell.IsSelected)
                    cell.IsSelected = true;
            }
            else
            {
                var row = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(cell);

                if (row == null) return;

                if (!row.IsSelected)
                {
                    row.IsSelected = true;
                }
            }
        }

        private void MaskedTextBoxTime_Initialized(object sender, EventArgs e)
        {
            // The time text box takes keyboard focus as soon as it is initialised.
            var mtb = (TextBox)sender;
            mtb.Focus();
        }

        #region Mouse Double Click (GO TO XXX)

        private void fvListViewVehicleDuties_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a single vehicle duty opens it read-only in a dialog owned by this
            // window. An empty or multiple selection is ignored, and any error is reported through
            // GistErrors.
            try
            {
                if (fvListViewVehicleDuties.SelectedItem == null || fvListViewVehicleDuties.SelectedItems.Count > 1)
                {
                    return;
                }

                var vehicleDuty = (VehicleDuty)fvListViewVehicleDuties.SelectedItem;

                // VehicleDuty
                var newVehicleDutyWindow = new EditVehicleDutyWindow(_glElements, vehicleDuty, false, false)
                                               {
                                                   Title = string.Format("{0} - {1}", Application.Current.Resources["vehicleDuty_viewVehicleDutyWindowTitle"], vehicleDuty.Name),
                                                   Owner = this,
                                                   IsNew = false,
                                                   IsReadOnly = true,
                                                   IsFirstLevelWindow = true
                                               };

                newVehicleDutyWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void fvListViewDriverDuties_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same as the vehicle duty handler, opening the selected driver duty read-only.
            try
            {
                if (fvListViewDriverDuties.SelectedItem == null || fvListViewDriverDuties.SelectedItems.Count > 1)
                {
                    return;
                }

                var driverDuty = (DriverDuty)fvListViewDriverDuties.SelectedItem;

                // DriverDuty
                var newDriverDutyWindow = new EditDriverDutyWindow(_glElements, driverDuty, false, false)
                                              {
                                                  Title = Application.Current.Resources["driverDuty_viewDriverDutyWindowTitle"].ToString(),
                                                  Owner = this,
                                                  IsNew = false,
                                                  IsReadOnly = true,
                                                  IsFirstLevelWindow = true
                                              };

                newDriverDutyWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void fvListViewTripVehicleTypesReadOnly_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same pattern for a feasible vehicle type in the read-only view, opened in its own
            // read-only window.
            try
            {
                if (fvListViewTripVehicleTypesReadOnly.SelectedItem == null || fvListViewTripVehicleTypesReadOnly.SelectedItems.Count > 1)
                {
                    return;
                }

                var vehicleType = (VehicleType)fvListViewTripVehicleTypesReadOnly.SelectedItem;

                // VehicleType
                var newVehicleTypeWindow = new EditVehicleTypeWindow(_glElements, vehicleType)
                                               {
                                                   Title = string.Format("{0} - {1}", Application.Current.Resources["vehicleType_viewVehicleTypeWindowTitle"], ((VehicleType)fvListViewTripVehicleTypesReadOnly.SelectedItem).Name),
                                                   Owner = this,
                                                   IsNew = true,
                                                   IsReadOnly = true,
                                                   IsFirstLevelWindow = true
                                               };

                newVehicleTypeWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        #endregion

        /// <summary>
        /// Saves the layout. Unless OK closed the window, it then decides whether anything changed
        /// since the start-up snapshot: if so, ConfirmExitWindow may cancel the close; if not, the
        /// world's changes are cancelled outright. If the close goes ahead, the "*" marks on
        /// sub-paths are removed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!IsReadOnly)
            {
                GLWindowDefinitions.UpdateGLWindowDefinitions("editTripWindowDefinition", this, _dataGridList, _fVListViewList);
            }

            // A DialogResult of true means the close comes from btnOkClick after a successful
            // save, so there is no change check.
            if (DialogResult == true) return;
            
            // Moving focus to the cancel button pushes any pending lost-focus edit into the trip
            // before it is inspected.
            btnCancel.Focus();

            bool changes = false;
            bool contains = false;

            // Each State changeable is asked for its values, and contains is set by the first
            // changed value whose old and new values differ by object.Equals. For a new trip the
            // line, path and passing-time fields are not counted here.
            foreach (IChangeable change in _trip.Changeables)
            {
                if (!(change is State)) continue;

                var state = (State)change;
                state.GetValues();

                for (int i = 0; i < state.StateValues.Length; i++)
                {
                    if (IsNew && (i == Trip.LineFieldIndex || i == Trip.PathFieldIndex || i == Trip.PassingTimesFieldIndex)) continue;
                    
                    StateValue stateValue = state.StateValues[i];

                    if (stateValue == null || !stateValue.IsChanged()) continue;

                    var objValue = stateValue.GetOld<object>();
                    var objValueNew = stateValue.Get<object>();

                    if (object.Equals(objValue, objValueNew)) continue;

                    contains = true;
                    break;
                }
                
                // These checks sit inside the State loop, so they run once per State. A time or
                // type id counts as changed only when it is missing from its start-up list; order
                // and count are not compared. Example: start-up times 60, 120 and current times
                // 120, 60 count as unchanged.
                bool isEqual = true;

                foreach (PassingTime pt in _passingTimes)
                {
                    if (!_startUpPassingTimes.Contains(pt.Time))
                    {
                        isEqual = false;
                    }
                }

                changes |= !isEqual;
                isEqual = true;

                foreach (VehicleType vt in _trip.AllowedVehicleTypes)
                {
                    if (!_startUpAllowedVehicleTypes.Contains(vt.Id))
                    {
                        isEqual = false;
                    }
                }

                changes |= !isEqual;
                isEqual = true;

                foreach (VehicleType vt in _trip.DeniedVehicleTypes)
                {
                    if (!_startUpDeniedVehicleTypes.Contains(vt.Id))
                    {
                        isEqual = false;
                    }
                }

                changes |= !isEqual;

                // Line and path are compared by id: null both at start-up and now is unchanged,
                // while a newly set or different id is a change.
                if (_trip.Line == null)
                {
                    changes |= _startUpLineId != null;
                }
                else
                {
                    changes |= (_startUpLineId != _trip.Line.Id || _startUpLineId == null);
                }

                if (_trip.Path == null)
                {
                    changes |= _startUpPathId != null;
                }
                else
                {
                    changes |= (_startUpPathId != _trip.Path.Id || _startUpPathId == null);
                }
            }

            // If anything changed, ConfirmExitWindow asks the user and its result becomes
            // e.Cancel. If nothing changed, the world's pending changes are cancelled without
            // asking.
            if (IsNew && changes || contains || changes)
            {
                e.Cancel = _glElements.ConfirmExitWindow(this, Title, _trip, IsFirstLevelWindow, changes);
            }
            else
            {
                _glElements.GlWorld.CancelChanges();
            }

            // Paths keep their "*" description while the window stays open and are reset only when
            // it really closes.
            if (!e.Cancel)
            {
                foreach (Path resetPath in _pathsToReset)
                {
                    resetPath.PathDescription = null;
                }
            }
        }
    }
}
