/*
 * A modal WPF window for creating, editing or viewing one driver duty: its fields, its dynamic
 * parameter values, its trips, its work blocks and the vehicle duties linked to each work block.
 * Window_Loaded gets the duty ready, creating one in the schedule when none was passed. It then
 * binds the fields editor and the lists and takes a snapshot of the starting color and parameter
 * values. ContentRendered fills the color choices and, for a new duty, presets the remembered duty
 * type. The trip, work-block and vehicle-duty buttons change the duty's model directly and reload
 * the affected lists after each change. OK validates, writes the parameter values back and, in a
 * first-level window, confirms the world's changes; any other close compares against the snapshots
 * and then either asks for confirmation or cancels the world's changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.GUI.Forms.DynamicParameters;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Forms.VehicleDuties;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.GUI.Help;
using Dradetro.GraphicElements.Controls.Duties;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.DriverDuties
{
    /// <summary>
    ///   Interaction logic for EditDriverDutyWindow.xaml
    /// </summary>
    public partial class EditDriverDutyWindow
    {
        #region Variables

        /// <summary>
        /// Passed on to every child dialog, and used here for the exit confirmation and for
        /// cancelling the world's changes.
        /// </summary>
        private readonly GlElements _glElements;
        /// <summary>
        /// The duty being edited. It stays null until Window_Loaded when the window has to create a
        /// new one, and btnOkClick replaces it when a new duty is saved from a nested window.
        /// </summary>
        private DriverDuty _driverDuty;
        /// <summary>
        /// When true, Window_Loaded hides every tab except the general fields tab.
        /// </summary>
        private readonly bool _isToCreateFromGraphic;
        /// <summary>
        /// This flag and the next one are read only to pass them on to EditVehicleDutyWindow when a
        /// vehicle duty is opened from the list.
        /// </summary>
        private readonly bool _isAutoAdjustVehicleDuties;
        private readonly bool _isAutoAdjustDriverDuties;
        /// <summary>
        /// Backing field of IsReadOnly. SetFieldsEditor and Window_Loaded also read it, so it must
        /// be set before the window loads for the read-only layout to apply.
        /// </summary>
        private bool _isReadOnly;
        /// <summary>
        /// Set at the end of the first Window_Loaded so the setup there runs only once, even if
        /// Loaded is raised again.
        /// </summary>
        private bool _isCreated;

        /// <summary>
        /// Labels of the fields in error. It is cleared and refilled on each OK, and its count
        /// picks the singular or the plural error message.
        /// </summary>
        private List<string> _fieldsWithErrors;

        /// <summary>
        /// Created in Window_Loaded for this window's document. It adds trips and inserts a new
        /// duty saved from a nested window.
        /// </summary>
        private DriverDutyAction _driverDutyAction;
        private GlDocument _glDocument;
        /// <summary>
        /// Copy of the duty's color taken at load. Window_Closing compares the current color
        /// against it to detect a user color change on a new duty.
        /// </summary>
        private SolidColorBrush _startupColorValue;
        /// <summary>
        /// Replaced in Window_Loaded by the list the parameter grid edits. btnOkClick copies these
        /// values onto the duty.
        /// </summary>
        private BindingList<ParameterValue> _parametersValues = new BindingList<ParameterValue>();
        /// <summary>
        /// Parameter value Id to value, captured once at load, so Window_Closing can tell whether
        /// any parameter was edited.
        /// </summary>
        private OrderedDictionary _previousParametersValues;

        #endregion

        #region Constructor

        /// <summary>
        /// Chains with no duty, so Window_Loaded creates a new one, and with graphic creation off.
        /// </summary>
        public EditDriverDutyWindow(GlElements glElements, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
            : this(glElements, null, isAutoAdjustVehicleDuties, isAutoAdjustDriverDuties)
        {
        }

        /// <summary>
        /// Opens an existing duty, or creates one when driverDuty is null, with graphic creation
        /// off.
        /// </summary>
        public EditDriverDutyWindow(GlElements glElements, DriverDuty driverDuty, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
            : this(glElements, driverDuty, false, isAutoAdjustVehicleDuties, isAutoAdjustDriverDuties)
        {
        }

        /// <summary>
        /// Creates a new duty; isToCreateFromGraphic decides whether only the general fields tab
        /// stays visible.
        /// </summary>
        public EditDriverDutyWindow(GlElements glElements, bool isToCreateFromGraphic, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
            : this(glElements, null, isToCreateFromGraphic, isAutoAdjustVehicleDuties, isAutoAdjustDriverDuties)
        {
        }

        public EditDriverDutyWindow(GlElements glElements, DriverDuty driverDuty, bool isToCreateFromGraphic, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
        {
            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.DriverDuties);

            _isCreated = false;
            _fieldsWithErrors = new List<string>();

            _glDocument = glElements.GlWorld.GlDocument;

            _glElements = glElements;
            _driverDuty = driverDuty;
            _isToCreateFromGraphic = isToCreateFromGraphic;
            _isAutoAdjustVehicleDuties = isAutoAdjustVehicleDuties;
            _isAutoAdjustDriverDuties = isAutoAdjustDriverDuties;

            // The reference picker for the DriverDutyType field lists the types of this window's
            // document through GetAllDriverDutyTypes.
            var referencePicker = new ReferencePicker();

            referencePicker.GetElementsCallback += GetAllDriverDutyTypes;

            ((FTReference)DriverDuty.EntityType.GetField("DriverDutyType").FieldType).Picker = referencePicker;

            // Escape runs the same handler as Cancel, so pressing it still goes through
            // Window_Closing's change check and layout save.
            var cmdEsc = new RoutedCommand();
            var kg = new KeyGesture(Key.Escape);
            cmdEsc.InputGestures.Add(kg);
            CommandBindings.Add(new CommandBinding(cmdEsc, btnCancelClick));
        }

        #endregion

        #region Properties

        public bool ShowTrips { get; set; }

        /// <summary>
        /// The setter switches the buttons at once, but the tab layout and the editor's read-only
        /// state are chosen when the window loads, so callers set it before ShowDialog.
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

        /// <summary>
        /// After OK on a new duty in a nested window, this returns the duty fetched back from the
        /// schedule, not the one created at load.
        /// </summary>
        public DriverDuty DriverDuty
        {
            get { return _driverDuty; }
        }

        public bool AutoAdjust { get; set; }

        /// <summary>
        /// When true, OK confirms the world's changes and the value is also passed to the exit
        /// confirmation; nested windows leave confirming to their owner.
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }

        /// <summary>
        /// Set by the caller and independent of whether a duty was passed. It drives the type
        /// preset, the color handling on close and the save path on OK.
        /// </summary>
        public bool IsNew { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Copies every DriverDutyType of the schedule, in the schedule's order, into a new
        /// collection on each call, so the picker always sees the current types. Both arguments are
        /// ignored.
        /// </summary>
        public virtual IEnumerable<IFieldValues> GetAllDriverDutyTypes(IFieldValues element, string fieldName)
        {
            var collection = new Collection<IFieldValues>();

            foreach (DriverDutyType driverDutyType in _glDocument.Schedule.DriverDutyTypes)
            {
                collection.Add(driverDutyType);
            }

            return collection;
        }

        /// <summary>
        /// TwoWay binding with a LostFocus trigger writes edits straight into _driverDuty, but only
        /// when the editing control loses focus. This is why OK and closing move the focus before
        /// they read the duty.
        /// </summary>
        private void SetFieldsEditor()
        {
            fieldsEditor.EntityType = DriverDuty.EntityType;
            fieldsEditor.Element = _driverDuty;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;
        }

        /// <summary>
        /// Filter predicate for the available vehicle duties. A duty is shown only if the selected
        /// work block does not already hold it. For example, with a block holding A, A is hidden
        /// and B is shown; with no block selected, every duty is hidden.
        /// </summary>
        private bool FilterVehicleDuties(object param)
        {
            var wb = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (wb == null)
                return false;
            var vd = (VehicleDuty)param;
            if (!wb.VehicleDuties.Contains(vd))
                return true;

            return false;
        }

        /// <summary>
        /// Lists every vehicle duty of the schedule and filters it through the default collection
        /// view, which WPF shares among all bindings to the same collection.
        /// </summary>
        private void SetFvListViewVehicleDuties()
        {
            fvListViewVehicleDuties.ItemsSource = _glDocument.Schedule.VehicleDuties;
            var dataView = CollectionViewSource.GetDefaultView(fvListViewVehicleDuties.ItemsSource);
            if (dataView != null)
            {
                // The filter is set only when a source exists; otherwise any filter on the view is
                // cleared.
                if (fvListViewVehicleDuties.ItemsSource != null)
                    dataView.Filter = new Predicate<object>(FilterVehicleDuties);
                else
                    dataView.Filter = null;
            }

            // Clears the selection so Associate acts only on a new choice.
            fvListViewVehicleDuties.SelectedItem = null;
        }

        private void SetFvListViewVehicleDutiesSelected(WorkBlock wb)
        {
            // A null work block empties the list of associated vehicle duties.
            fvListViewVehicleDutiesSelected.ItemsSource = wb == null ? null : wb.VehicleDuties;
            fvListViewVehicleDutiesSelected.SelectedItem = null;
        }

        /// <summary>
        /// Vehicle duties can be linked only to a selected ordinary work block. With a crew travel
        /// time block or no selection, the group is disabled and both lists are emptied.
        /// </summary>
        private void SetGroupBoxForVehicleDuties()
        {
            var wb = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (wb != null && !wb.IsCrewTravelTime)
            {
                groupBoxVehicleDuties.IsEnabled = true;
                LoadListViewVehicleDutiesItemsSource(wb);
            }
            else
            {
                fvListViewVehicleDuties.ItemsSource = null;
                fvListViewVehicleDutiesSelected.ItemsSource = null;
                groupBoxVehicleDuties.IsEnabled = false;
            }
        }

        private void LoadListViewVehicleDutiesItemsSource(WorkBlock wb)
        {
            SetFvListViewVehicleDuties();
            SetFvListViewVehicleDutiesSelected(wb);
            // The available list is enabled only while the block has no vehicle duty. Once one is
            // associated it stays locked until that duty is disassociated, so this screen links at
            // most one vehicle duty to a block.
            fvListViewVehicleDuties.IsEnabled = wb != null && wb.VehicleDuties.Count == 0;
        }

        /// <summary>
        /// Copies the duty's work blocks into a new list so that sorting does not reorder the
        /// duty's own collection, then refreshes the vehicle duty group for the current selection.
        /// </summary>
        private void LoadListViewWorkBlocksItemsSource()
        {
            var newList = new List<WorkBlock>();

            foreach (WorkBlock wb in _driverDuty.WorkBlocks)
            {
                newList.Add(wb);
            }

            // The blocks are ordered by ascending StartTime through the sign of the difference.
            // For example, blocks starting at 480 and 300 give +180, so the block at 300 comes
            // first.
            newList.Sort(delegate(WorkBlock wb1, WorkBlock wb2) { return (int)(wb1.StartTime - wb2.StartTime); });

            fvListViewWorkBlocks.ItemsSource = newList;

            SetGroupBoxForVehicleDuties();
        }

        /// <summary>
        /// Flattens the trips in work block order and then in trip order inside each block. A trip
        /// shared by two blocks is listed only once, at its first position.
        /// </summary>
        private void LoadListViewCurrentTripsItemsSource()
        {
            var newList = new List<Trip>();

            foreach (WorkBlock workBlock in _driverDuty.OrderedWorkBlocks)
            {
                foreach (Trip trip in workBlock.OrderedTrips)
                {
                    if (!newList.Contains(trip))
                    {
                        newList.Add(trip);
                    }
                }
            }

            fvListViewCurrentTrips.ItemsSource = newList;

            // Reapplies the list's stored custom sort to the new view, so a column sort the user
            // chose survives every reload.
            var dataView = CollectionViewSource.GetDefaultView(fvListViewCurrentTrips.ItemsSource);
            if (dataView != null)
            {
                ((ListCollectionView)dataView).CustomSort = fvListViewCurrentTrips.CustomSort;

                dataView.Refresh();
            }
        }

        /// <summary>
        /// Shows every trip of the schedule except those already in this duty, with the list's
        /// stored custom sort applied.
        /// </summary>
        private void LoadListViewAvailableTripsItemsSource()
        {
            fvListViewAvailableTrips.ItemsSource = _glDocument.Schedule.OrderedTrips;

            var dataView = CollectionViewSource.GetDefaultView(fvListViewAvailableTrips.ItemsSource);
            if (dataView != null)
            {
                // The filter is placed on the default view of the schedule's OrderedTrips, which
                // WPF shares among all bindings to that collection.
                dataView.Filter = FilterTripsInUse;

                ((ListCollectionView)dataView).CustomSort = fvListViewAvailableTrips.CustomSort;

                dataView.Refresh();
            }
        }

        /// <summary>
        /// Keeps a trip only when no duty reached through its work blocks has this duty's Id. A
        /// trip in no work block gives All over an empty sequence, which is true, so it stays
        /// available.
        /// </summary>
        private bool FilterTripsInUse(object obj)
        {
            var trip = (Trip)obj;

            return trip.WorkBlocks.SelectMany(workBlock => workBlock.DriverDuties).All(driverDuty => driverDuty.Id != _driverDuty.Id);
        }

        /// <summary>
        /// Splits the schedule's vehicle duties by Id into those linked to the block and the rest,
        /// and binds both lists to these new lists, which carry no filter.
        /// </summary>
        private void FilterVehicleDuties(WorkBlock workBlock)
        {
            var workBlockVehicleDuties = new List<VehicleDuty>();
            var vehicleDutiesSelectedList = new List<VehicleDuty>();

            bool isInSelectedList;

            foreach (VehicleDuty vehicleDuty in _glDocument.Schedule.VehicleDuties)
            {
                isInSelectedList = false;

                foreach (VehicleDuty vd in workBlock.VehicleDuties)
                {
                    if (vd.Id == vehicleDuty.Id)
                    {
                        isInSelectedList = true;
                        break;
                    }
                }

                if (isInSelectedList)
                    vehicleDutiesSelectedList.Add(vehicleDuty);
                else
                    workBlockVehicleDuties.Add(vehicleDuty);
            }

            fvListViewVehicleDutiesSelected.ItemsSource = vehicleDutiesSelectedList;
            fvListViewVehicleDuties.ItemsSource = workBlockVehicleDuties;
        }

        /// <summary>
        /// Selects the block through FVListView, which fires fvListViewWorkBlocks_SelectionChanged
        /// and refreshes the vehicle duty group.
        /// </summary>
        private void SelectWorkBlock(WorkBlock workBlock)
        {
            fvListViewWorkBlocks.SelectElement(workBlock);
        }

        /// <summary>
        /// Opens the selected trip in a read-only trip window owned by this one. It does nothing
        /// when no trip or several trips are selected, and any exception is reported instead of
        /// being thrown.
        /// </summary>
        private void PreviewTrip(object sender)
        {
            try
            {
                var view = (FVListView)sender;

                // Only one selection detected
                if (view.SelectedItem == null || view.SelectedItems.Count > 1)
                {
                    return;
                }

                var trip = (Trip)view.SelectedItem;

                var editTripWindow = new EditTripWindow(_glElements, trip);

                editTripWindow.Title = trip.Name;
                editTripWindow.IsReadOnly = true;
                editTripWindow.Owner = this;
                editTripWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        #endregion

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The whole setup is guarded so that it runs only on the first Loaded.
            if (!_isCreated)
            {
                _driverDutyAction = new DriverDutyAction(_glDocument);

                if (_driverDuty == null)
                {
                    // A new duty is created in the schedule right away, so it is part of the
                    // world's pending changes while the window is open.
                    _driverDuty = _glDocument.Schedule.CreateDriverDuty();

                    // The colors of the schedule's duties are passed to GetNewColor to pick the
                    // new duty's color.
                    List<Color> usedColors = _glDocument.Schedule.DriverDuties.Select(driverDuty => driverDuty.Color.Color).ToList();

                    _driverDuty.Color = new SolidColorBrush(Dradetro.WPF.UI.Controls.Utils.GetNewColor(usedColors));
                    // Validated properties are shown only for a duty that existed before the
                    // window opened.
                    tabItemValidatedProperties.Visibility = Visibility.Hidden;
                }
                else
                {
                    tabItemValidatedProperties.Visibility = Visibility.Visible;
                }

                // A separate brush is made, so later changes to the duty's color do not alter this
                // snapshot.
                _startupColorValue = new SolidColorBrush(_driverDuty.Color.Color);

                SetFieldsEditor();

                //ParameterList
                var dynamicParametersUtils = new DynamicParametersUtils(_glDocument, ParameterScope.DriverDuty);

                // The duty's parameter values, ordered by Id, go to the helper, which fills the
                // grid and returns the list the window edits from then on.
                _parametersValues = dynamicParametersUtils.SetParametersValues(this, _driverDuty.ParametersValues.OrderBy(parameterValue => parameterValue.Id).ToList(), dynamicParametersListControl);

                // This handler is removed in Window_Closing only once the window really closes.
                dynamicParametersListControl.OnParameterValueChanged +=
                    DynamicVectorSizeParameterChanged;

                // Read-only mode removes the editable trip and work block tabs and binds the
                // read-only lists straight to the duty's collections.
                if (IsReadOnly)
                {
                    tabControl.Items.Remove(tabItemDriverDutyTrips);
                    tabControl.Items.Remove(tabItemDriverDutyWorkBlocks);

                    fvListViewWorkBlocksReadOnly.CreateColumns(WorkBlock.EntityType, "viewNameForDriverDutiesList");
                    fvListViewWorkBlocksReadOnly.ItemsSource = _driverDuty.WorkBlocks;

                    fvListViewCurrentTripsReadOnly.CreateColumns(Trip.EntityType, "viewNameForList");
                    fvListViewCurrentTripsReadOnly.ItemsSource = _driverDuty.Trips;

                    fvListViewCurrentTripsReadOnly.OnGridViewColumnHeaderClickedHandlerEventDelegate += FvListViewCurrentTripsReadOnlyColumnHeaderClicked;
                }
                else
                {
                    // The error provider checks the duty's fields only in editable mode;
                    // btnOkClick reads its errors.
                    ErrorProvider.DataContext = _driverDuty;

                    tabControl.Items.Remove(tabItemDriverDutyTripsReadOnly);
                    tabControl.Items.Remove(tabItemDriverDutyWorkBlocksReadOnly);

                    // The vehicle duty columns are created first because
                    // LoadListViewWorkBlocksItemsSource ends by filling the vehicle duty lists.
                    fvListViewVehicleDuties.CreateColumns(VehicleDuty.EntityType, "viewNameForList");
                    fvListViewVehicleDutiesSelected.CreateColumns(VehicleDuty.EntityType, "viewNameForList");
                    fvListViewWorkBlocks.CreateColumns(WorkBlock.EntityType, "viewNameForDriverDutiesList");
                    LoadListViewWorkBlocksItemsSource();

                    fvListViewCurrentTrips.CreateColumns(Trip.EntityType, "viewNameForList");
                    LoadListViewCurrentTripsItemsSource();

                    fvListViewAvailableTrips.CreateColumns(Trip.EntityType, "viewNameForList");
                    LoadListViewAvailableTripsItemsSource();

                    // Appends a colon to the two list captions.
                    lblCurrentTrip.Content += ":";
                    lblAvailableTrips.Content += ":";

                    fvListViewAvailableTrips.OnGridViewColumnHeaderClickedHandlerEventDelegate += FvListViewAvailableTripsColumnHeaderClicked;
                    fvListViewCurrentTrips.OnGridViewColumnHeaderClickedHandlerEventDelegate += FvListViewCurrentTripsColumnHeaderClicked;
                }

                // Applies the saved layout for this window; Window_Closing writes it back in
                // editable mode.
                GLWindowDefinitions.ApplyGLWindowDefinitions("editDriverDuty", this, dynamicParametersListControl.Parameters);

                _isCreated = true;
                // The parameter snapshot is taken after the grid is set up and is keyed by
                // parameter value Id.
                _previousParametersValues = new OrderedDictionary(_driverDuty.ParametersValues.Count());

                foreach (ParameterValue parameterValue in _driverDuty.ParametersValues)
                {
                    _previousParametersValues.Add(parameterValue.Id, parameterValue.Value);
                }

                // When the duty is created from the graphic, every tab except the general fields
                // is hidden.
                if (_isToCreateFromGraphic)
                {
                    tabItemDriverDutyTrips.Visibility = Visibility.Hidden;
                    tabItemDriverDutyTripsReadOnly.Visibility = Visibility.Hidden;

                    tabItemDriverDutyWorkBlocks.Visibility = Visibility.Hidden;
                    tabItemDriverDutyWorkBlocksReadOnly.Visibility = Visibility.Hidden;

                    tabItemParameterValues.Visibility = Visibility.Hidden;
                    tabItemValidatedProperties.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Replaces the header of the first work block column with a vertical stack: the old header
        /// as a label, above a masked text box and a transparent button showing the imgFilter
        /// image. The box is 50 narrower than the column, so a 150 wide column gives a 100 wide
        /// box, with a minimum width of 20.
        /// </summary>
        private void CreateHeadersFilters()
        {
            var gridView = (GridView)fvListViewWorkBlocks.View;
            GridViewColumn column = gridView.Columns[0];

            object header = column.Header;

            // The column must already have a HeaderContainerStyle; a setter is added to left-align
            // the header content.
            column.HeaderContainerStyle.Setters.Add(new Setter(HorizontalContentAlignmentProperty, HorizontalAlignment.Left));

            var stack = new StackPanel { Orientation = Orientation.Vertical };

            var label = new Label { Content = header };
            stack.Children.Add(label);

            var stackPanel = new StackPanel { Orientation = Orientation.Horizontal, Width = double.NaN };
            var maskedTextBox = new MaskedTextBox
                                    {
                                        MinWidth = 20,
                                        Width = column.Width - 50,
                                    };
            var button = new Button { Background = new SolidColorBrush(Colors.Transparent), BorderBrush = new SolidColorBrush(Colors.Transparent) };
            var image = (System.Windows.Controls.Image)FindResource("imgFilter");
            button.Content = image;

            stackPanel.Children.Add(maskedTextBox);
            stackPanel.Children.Add(button);

            stack.Children.Add(stackPanel);

            column.Header = stack;
        }

        /// <summary>
        /// Runs after Loaded, once the fields editor has built its controls, so the color and type
        /// editors can be reached.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Every duty's color is offered to the color button as another color.
            Control control = fieldsEditor.GetFieldEditor("Color").ControlChild;

            if (control is ColorButton)
            {
                var colorButon = (ColorButton)control;
                foreach (DriverDuty driverDuty in _glDocument.Schedule.DriverDuties)
                {
                    colorButon.OtherColorList.Add(driverDuty.Color.Color);
                }
            }

            // For a new duty, the type is preset from the last type chosen in any driver duty
            // window.
            if (IsNew)
            {
                FieldEditor fieldDriverDutyType = fieldsEditor.GetFieldEditor("DriverDutyType");

                if (fieldDriverDutyType.ControlChild is ComboBox)
                {
                    var comboBox = (ComboBox)fieldDriverDutyType.ControlChild;
                    // The handler is attached before the type is assigned so that later user
                    // choices are remembered.
                    comboBox.SelectionChanged += DriverDutyType_SelectionChanged;

                    try
                    {
                        // With nothing remembered and exactly two items, item 1 is taken and
                        // remembered. Otherwise the remembered Id is looked up in the schedule.
                        // Any exception while resolving it leaves the duty without a type.
                        if (lastSelectedDriverDutyTypeId == null && comboBox.Items.Count == 2)
                        {
                            _driverDuty.DriverDutyType = (DriverDutyType)comboBox.Items[1];
                            lastSelectedDriverDutyTypeId = _driverDuty.DriverDutyType.Id;
                        }
                        else if (lastSelectedDriverDutyTypeId != null)
                        {
                            _driverDuty.DriverDutyType = _glElements.GlWorld.GlDocument.Schedule.GetDriverDutyType((int)lastSelectedDriverDutyTypeId);
                        }
                    }
                    catch
                    {
                        _driverDuty.DriverDutyType = null;
                    }
                }
            }

            // Starts the error provider, then focuses the first field.
            ErrorProvider.ErrorProviderLoaded(sender, null);
            fieldsEditor.SetFirstControlFocused();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saves the grid and list layout only in editable mode, because read-only mode removed
            // the tabs holding those lists.
            if (!IsReadOnly)
            {
                var fvListViews = new List<FVListView>
                                      {
                                          fvListViewAvailableTrips,
                                          fvListViewCurrentTrips,
                                          fvListViewWorkBlocks
                                      };

                GLWindowDefinitions.UpdateGLWindowDefinitions("editDriverDuty", this, new List<Microsoft.Windows.Controls.DataGrid> { dynamicParametersListControl.Parameters }, fvListViews);
            }

            // A successful OK sets DialogResult before it closes, so this branch runs only for
            // Cancel, Escape or the window's own close. Moving the focus to Cancel makes the field
            // being edited commit its value, because fields update their source on LostFocus.
            if (DialogResult != true)
            {
                btnCancel.Focus();

                bool isStateChanged = false;
                bool isStateValuesChanged = false;

                // Scans the duty's State changeables. A change in any state value, except the
                // color of a new duty, sets isStateValuesChanged; the color itself is compared
                // separately against the snapshot.
                foreach (IChangeable changeable in _driverDuty.Changeables)
                {
                    if (changeable is State)
                    {
                        var state = (State)changeable;

                        System.Collections.IList values = state.GetValues();

                        for (int i = 0; i < state.StateValues.Length; i++)
                        {
                            StateValue stateValue = state.StateValues[i];

                            // A new duty's color was assigned by Window_Loaded itself, so its
                            // color state value is skipped here; only a color that differs from
                            // the snapshot counts, and only for new duties.
                            if (IsNew && i == DriverDuty.ColorFieldIndex)
                                continue;

                            if (stateValue.IsChanged())
                            {
                                isStateValuesChanged = true;
                                break;
                            }
                        }

                        var colorObject = values[DriverDuty.ColorFieldIndex];

                        isStateChanged = ((SolidColorBrush)colorObject).Color != _startupColorValue.Color;
                    }
                }

                var isParameterValueChanged = false;

                // A different count of parameter values counts as a change. Otherwise each value
                // is compared with the snapshot, and a difference counts only when the value's Id
                // was in the snapshot.
                if (_previousParametersValues.Count != _parametersValues.Count)
                {
                    isParameterValueChanged = true;
                }
                else if (_driverDuty.ParametersValues.Count != 0) // there are parameters
                {
                    for (int i = 0; i < _parametersValues.Count; i++)
                    {
                        bool isParameterValueInPreviousList =
                            _previousParametersValues.Contains(_parametersValues[i].Id);

                        double? parameterValueValue = _parametersValues[i].Value;
                        double? previousParameterValue = (double?)_previousParametersValues[i];

                        if (parameterValueValue != previousParameterValue)
                            if (isParameterValueInPreviousList)
                                isParameterValueChanged = true;
                    }
                }

                // Name is the only field the editor is asked about. Parameter changes and changed
                // work blocks are folded into the same flag, which is handed to the exit
                // confirmation.
                var fieldsNames = new List<string> { "Name" };

                bool isNameChanged = fieldsEditor.IsChanged(fieldsNames);

                isNameChanged = isNameChanged || isParameterValueChanged;

                foreach (WorkBlock wb in _driverDuty.WorkBlocks)
                {
                    if (wb.IsChanged())
                    {
                        isNameChanged = true;
                        break;
                    }
                }

                // When anything changed, ConfirmExitWindow decides, and its result becomes
                // e.Cancel, so the window can stay open. The parameter handler is removed only if
                // closing goes ahead.
                if ((IsNew && isStateChanged) || isStateValuesChanged || isNameChanged)
                {
                    e.Cancel = _glElements.ConfirmExitWindow(this, Title, _driverDuty, IsFirstLevelWindow, isNameChanged);


                    if (!e.Cancel)
                        dynamicParametersListControl.OnParameterValueChanged -=
                            DynamicVectorSizeParameterChanged;
                }
                else
                {
                    // With no change, the world's pending changes are discarded without asking,
                    // including a duty created in Window_Loaded.
                    _glElements.GlWorld.CancelChanges();
                    dynamicParametersListControl.OnParameterValueChanged -=
                        DynamicVectorSizeParameterChanged;
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance in the process and the next new-duty window
        /// starts with the last type chosen.
        /// </summary>
        private static int ? lastSelectedDriverDutyTypeId = null;

        /// <summary>
        /// Remembers the chosen type's Id; choosing the EmptyItem clears it.
        /// </summary>
        private void DriverDutyType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            if (!(comboBox.SelectedItem is EmptyItem))
            {
                lastSelectedDriverDutyTypeId = ((DriverDutyType)comboBox.SelectedItem).Id;
            }
            else
            {
                lastSelectedDriverDutyTypeId = null;
            }
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving the focus commits the field being edited, since fields update their
                // source on LostFocus.
                btnOk.Focus();

                _fieldsWithErrors.Clear();

                string msgError = string.Empty;
                // Parameter errors are only warnings: the user can choose to continue or return to
                // the window.
                dynamicParametersListControl.Validate(_parametersValues, ref msgError, ref _fieldsWithErrors);

                if (!msgError.Equals(string.Empty))
                {
                    bool proceed;
                    if (_fieldsWithErrors.Count == 1)
                    {
                        proceed = Messages.ShowYesNoWithDetails(this, Title,
                            string.Format(Application.Current.Resources["driverDuty_editDriverDutyHasErrorContinue"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace(@"\n", Environment.NewLine), msgError);
                    }
                    else
                    {
                        proceed = Messages.ShowYesNoWithDetails(this, Title,
                            string.Format(Application.Current.Resources["driverDuty_editDriverDutyHasErrorsContinue"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace(@"\n", Environment.NewLine), msgError);
                    }
                    if (!proceed)
                        return;
                }

                // msgError is reassigned here, so only field errors and the duplicate name check
                // below can stop the save.
                msgError = MessageErrors.GetMessageErrors(Application.Current.Resources, ErrorProvider, ref _fieldsWithErrors);

                // Looks for another duty with exactly the same name. The first match adds the
                // message, adds the Name field's label once if it is not already listed, and ends
                // the search.
                foreach (DriverDuty driverDuty in _glDocument.Schedule.DriverDuties)
                {
                    if (driverDuty.Id != _driverDuty.Id && driverDuty.Name == _driverDuty.Name)
                    {
                        msgError += String.Format("{0}\n", Application.Current.Resources["Domain_DriverDuty_Name_Existing"]);

                        foreach (IField field in _driverDuty.ElementType.Fields)
                        {
                            if (field.Name == "Name")
                            {
                                var fieldName = MessageErrors.GetResource(field.LabelKey, Application.Current.Resources);

                                if (_fieldsWithErrors.Contains(fieldName))
                                {
                                    break;
                                }

                                _fieldsWithErrors.Add(fieldName);
                                break;
                            }
                        }
                        break;
                    }
                }

                // Any error shows an information message and keeps the window open.
                if (!msgError.Equals(string.Empty))
                {

                    if (_fieldsWithErrors.Count == 1)
                    {
                        Messages.ShowInfoWithDetails(this, Title, String.Format(Application.Current.Resources["driverDuty_editDriverDutyHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), msgError);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, String.Format(Application.Current.Resources["driverDuty_editDriverDutyHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), msgError);
                    }

                    return;
                }

                if (IsNew)
                {
                    // In a nested window the duty is inserted through Edit, and _driverDuty is
                    // then switched to the schedule's last duty, so the parameter values below are
                    // created on that one.
                    if (!IsFirstLevelWindow)
                    {
                        _driverDutyAction.Edit(_driverDuty);
                        _driverDuty = _glDocument.Schedule.GetLastDriverDuty();
                    }

                    // Each edited value is copied onto the duty as a new parameter value.
                    foreach (ParameterValue parameterValue in _parametersValues)
                    {
                        ParameterValue newParameterValue = _driverDuty.CreateParameterValue();

                        newParameterValue.Parameter = parameterValue.Parameter;
                        newParameterValue.Index = parameterValue.Index;
                        newParameterValue.Value = parameterValue.Value;
                    }
                }
                else
                {
                    // Values that have a World already exist and are updated in place, matched by
                    // Id. Values without a World were added in the grid and are created on the
                    // duty.
                    foreach (ParameterValue parameterValue in _parametersValues)
                    {
                        if (parameterValue.World != null)
                        {
                            int paramValueId = parameterValue.Id;
                            ParameterValue existingParameterValue = _driverDuty.ParametersValues.First(pv => pv.Id == paramValueId);
                            
                            if (existingParameterValue != null)
                            {
                                existingParameterValue.Parameter = parameterValue.Parameter;
                                existingParameterValue.Index = parameterValue.Index;
                                existingParameterValue.Value = parameterValue.Value;
                            }
                        }
                        else
                        {
                            ParameterValue newParameterValue = _driverDuty.CreateParameterValue();

                            newParameterValue.Parameter = parameterValue.Parameter;
                            newParameterValue.Index = parameterValue.Index;
                            newParameterValue.Value = parameterValue.Value;
                        }
                    }
                }

                // Only a first-level window confirms the world's changes; a nested one leaves that
                // to its owner.
                if (IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                // DialogResult is set before Close, so Window_Closing skips its change check and
                // does not cancel anything.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Closing goes through Window_Closing, which checks for changes; Escape is bound here too.
        /// </summary>
        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Links the selected available vehicle duty to the selected work block, reloads both
        /// lists, which locks the available list, and selects the moved duty in the associated
        /// list.
        /// </summary>
        private void BtnAssociateVehicleDutyClick(object sender, RoutedEventArgs e)
        {
            var selectedVehicleDuty = (VehicleDuty)fvListViewVehicleDuties.SelectedItem;
            if (selectedVehicleDuty == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["driverDuty_tabWorkBlock_SelectDriverDuty"].ToString());
                return;
            }

            var workBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (workBlock == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                return;
            }

            selectedVehicleDuty.AddWorkBlock(workBlock);

            LoadListViewVehicleDutiesItemsSource(workBlock);

            fvListViewVehicleDutiesSelected.Focus();

            fvListViewVehicleDutiesSelected.ScrollIntoView(selectedVehicleDuty);
            fvListViewVehicleDutiesSelected.SelectedItem = selectedVehicleDuty;
        }

        /// <summary>
        /// Unlinks the selected associated vehicle duty from the selected work block, reloads the
        /// lists and selects the duty again in the available list.
        /// </summary>
        private void BtnDesassociateVehicleDutyClick(object sender, RoutedEventArgs e)
        {
            var selectedVehicleDuty = (VehicleDuty)fvListViewVehicleDutiesSelected.SelectedItem;
            if (selectedVehicleDuty == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["driverDuty_tabWorkBlock_SelectVehicleDuty"].ToString());
                return;
            }

            var workBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (workBlock == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                return;
            }
            selectedVehicleDuty.RemoveWorkBlock(workBlock);

            LoadListViewVehicleDutiesItemsSource(workBlock);

            fvListViewVehicleDuties.Focus();

            fvListViewVehicleDuties.ScrollIntoView(selectedVehicleDuty);
            fvListViewVehicleDuties.SelectedItem = selectedVehicleDuty;
        }

        /// <summary>
        /// Ignores header clicks and clicks whose source, compared by type name, is a rectangle,
        /// scroll viewer, scroll chrome or border, so only a click on a row opens the vehicle duty,
        /// read-only.
        /// </summary>
        private void fvListViewVehicleDuties_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (fvListViewVehicleDuties.IsHeaderClick
                || e.OriginalSource == null
                || e.OriginalSource.ToString() == "System.Windows.Shapes.Rectangle"
                || e.OriginalSource.ToString() == "System.Windows.Controls.ScrollViewer"
                || e.OriginalSource.ToString() == "Microsoft.Windows.Themes.ScrollChrome"
                || e.OriginalSource.ToString() == "System.Windows.Controls.Border")
            {
                return;
            }

            var vehicleDuty = (VehicleDuty)fvListViewVehicleDuties.SelectedItem;

            if (vehicleDuty == null)
            {
                return;
            }

            var editVehicleDutyWindow = new EditVehicleDutyWindow(_glElements, vehicleDuty, _isAutoAdjustVehicleDuties, _isAutoAdjustDriverDuties);

            editVehicleDutyWindow.Title = vehicleDuty.Name;
            editVehicleDutyWindow.IsReadOnly = true;
            editVehicleDutyWindow.Owner = this;

            editVehicleDutyWindow.ShowDialog();
        }

        /// <summary>
        /// Adds the selected available trips one by one. A trip that fails DutiesValidationEngine
        /// is skipped without a message.
        /// </summary>
        private void BtnAddTripsClick(object sender, RoutedEventArgs e)
        {
            var selectedTrips = fvListViewAvailableTrips.SelectedItems;

            if (selectedTrips == null || selectedTrips.Count == 0)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["driverDuty_tabTrips_SelectTrip"].ToString());
                return;
            }

            // The selection is copied first, because reloading the lists inside the loop changes
            // SelectedItems.
            List<Trip> selectedTripsList = selectedTrips.Cast<Trip>().ToList();

            foreach (Trip trip in selectedTripsList)
            {
                if (DutiesValidationEngine.IsTripOperationValid(_driverDuty.WorkBlocks, trip, TripsOperations.Add, false))
                {
                    var newWorkBlocks = new List<WorkBlock>();
                    var workBlocksToRemove = new List<SelectedWorkBlock>();
                    var workBlocksToAdd = new List<SelectedWorkBlock>();
                    var vehicleDutiesToRemove = new List<VehicleDuty>();

                    // AddTrip may create or adjust work blocks, so all three lists are reloaded
                    // after each added trip.
                    _driverDutyAction.AddTrip(_driverDuty, trip, ref newWorkBlocks, ref workBlocksToRemove, ref workBlocksToAdd, ref vehicleDutiesToRemove);

                    LoadListViewCurrentTripsItemsSource();
                    LoadListViewAvailableTripsItemsSource();
                    LoadListViewWorkBlocksItemsSource();
                }
            }
        }

        private void BtnRemoveTripsClick(object sender, RoutedEventArgs e)
        {
            var selectedTrips = fvListViewCurrentTrips.SelectedItems;

            if (selectedTrips == null || selectedTrips.Count == 0)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["driverDuty_tabTrips_SelectTrip"].ToString());
                return;
            }

            List<Trip> selectedTripsList = selectedTrips.Cast<Trip>().ToList();

            foreach (Trip trip in selectedTripsList)
            {
                // RemoveTrip runs only after the validation passes, and the lists reload only when
                // it reports success.
                if (DutiesValidationEngine.IsTripOperationValid(_driverDuty.WorkBlocks, trip, TripsOperations.RemoveTrip, false) && _driverDuty.RemoveTrip(trip))
                {
                    LoadListViewCurrentTripsItemsSource();
                    LoadListViewAvailableTripsItemsSource();
                    LoadListViewWorkBlocksItemsSource();
                }
            }
        }

        /// <summary>
        /// Uses the same click filter as the vehicle duty list, then shows the trip read-only.
        /// </summary>
        private void fvListViewCurrentTrips_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (fvListViewCurrentTrips.IsHeaderClick
                || e.OriginalSource == null
                || e.OriginalSource.ToString() == "System.Windows.Shapes.Rectangle"
                || e.OriginalSource.ToString() == "System.Windows.Controls.ScrollViewer"
                || e.OriginalSource.ToString() == "Microsoft.Windows.Themes.ScrollChrome"
                || e.OriginalSource.ToString() == "System.Windows.Controls.Border")
            {
                return;
            }

            PreviewTrip(sender);
        }

        /// <summary>
        /// Uses the same click filter, then shows the available trip read-only.
        /// </summary>
        private void fvListViewAvailableTrips_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (fvListViewAvailableTrips.IsHeaderClick
                || e.OriginalSource == null
                || e.OriginalSource.ToString() == "System.Windows.Shapes.Rectangle"
                || e.OriginalSource.ToString() == "System.Windows.Controls.ScrollViewer"
                || e.OriginalSource.ToString() == "Microsoft.Windows.Themes.ScrollChrome"
                || e.OriginalSource.ToString() == "System.Windows.Controls.Border")
            {
                return;
            }

            PreviewTrip(sender);
        }

        /// <summary>
        /// Creates a block with a temporary Id from the document and edits it as new against this
        /// duty. The list reloads and selects the duty's last block only after OK, and only when
        /// the duty then has at least one block.
        /// </summary>
        private void btnCreateWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int newId = _glDocument.GetTemporaryNextNewId("WorkBlock");
                var newWorkBlock = new WorkBlock(newId);

                var editWorkBlockWindow = new EditWorkBlockWindow(_glElements, newWorkBlock, _driverDuty)
                {
                    Title = Application.Current.Resources["workBlock_createWorkBlockWindowTitle"].ToString(),
                    Owner = this,
                    IsNew = true,
                    IsFirstLevelWindow = false
                };

                bool? result = editWorkBlockWindow.ShowDialog();
                if (result != null && ((bool)result && _driverDuty.WorkBlocks.Count > 0))
                {
                    LoadListViewWorkBlocksItemsSource();
                    SelectWorkBlock(_driverDuty.GetLastWorkBlock());
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Edits a copy of the single selected block, so Cancel leaves the original untouched. On
        /// OK, CopyWithoutReferences is given the edited copy and the original, and the original is
        /// selected again.
        /// </summary>
        private void btnEditWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one selection detected
                if (fvListViewWorkBlocks.SelectedItem == null || fvListViewWorkBlocks.SelectedItems.Count > 1)
                {
                    Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                    return;
                }

                var oldWorkBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItem;

                var workBlockAction = new WorkBlockAction(_glDocument);

                WorkBlock newWorkBlock = workBlockAction.Copy(oldWorkBlock);

                var editWorkBlockWindow = new EditWorkBlockWindow(_glElements, newWorkBlock, _driverDuty)
                {
                    Title = string.Format("{0} - {1}", Application.Current.Resources["workBlock_editWorkBlockWindowTitle"], oldWorkBlock.Name),
                    Owner = this,
                    IsNew = false,
                    IsFirstLevelWindow = false
                };

                bool? result = editWorkBlockWindow.ShowDialog();

                if (result != null && ((bool)result))
                {
                    workBlockAction.CopyWithoutReferences(newWorkBlock, oldWorkBlock);
                    SelectWorkBlock(oldWorkBlock);
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// DeleteDialog asks and deletes. On success, crew travel times left unused by each
        /// selected block are removed, and all three lists reload, since the trips of deleted
        /// blocks become available again.
        /// </summary>
        private void btnDeleteWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            var dialogWindow = new DeleteDialog<WorkBlockAction, WorkBlock>();

            if (dialogWindow.Show(this, fvListViewWorkBlocks, _glDocument, _driverDuty,
                Title, "Name", "workBlock_SelectAnyWorkBlock", "workBlock_CannotDeleteWorkBlock",
                "workBlock_CannotDeleteWorkBlocks", "workBlock_QuestionDeleteOthersWorkBlocks",
                "workBlock_QuestionDeleteWorkBlock", "workBlock_QuestionDeleteWorkBlocks"))
            {
                foreach (WorkBlock selecteWorkBlock in fvListViewWorkBlocks.SelectedItems)
                {
                    _driverDuty.RemoveUnusedCrewTravelTimes(selecteWorkBlock);
                }

                LoadListViewWorkBlocksItemsSource();
                LoadListViewAvailableTripsItemsSource();
                LoadListViewCurrentTripsItemsSource();
            }
        }

        /// <summary>
        /// If any selected block is crew travel time, Break and Join are disabled. The flag stops a
        /// later ordinary block from enabling them again: for example, the selections crew then
        /// normal, or normal then crew, both end disabled.
        /// </summary>
        private void fvListViewWorkBlocks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fvListViewWorkBlocks.SelectedItem == null)
            {
                return;
            }

            System.Collections.IList selectedItems = fvListViewWorkBlocks.SelectedItems;

            bool crewTravelTimeFlag = false;
            foreach (WorkBlock workBlock in selectedItems)
            {
                if (workBlock.IsCrewTravelTime)
                {
                    btnBreakWorkBlock.IsEnabled = false;
                    btnJoinWorkBlock.IsEnabled = false;
                    crewTravelTimeFlag = true;
                }
                else if(!crewTravelTimeFlag)
                {
                    btnBreakWorkBlock.IsEnabled = true;
                    btnJoinWorkBlock.IsEnabled = true;
                }
            }

            // Associate and Disassociate stay disabled until a vehicle duty is selected in one of
            // the two lists.
            btnAssociateVehicleDuty.IsEnabled = false;
            btnDesassociateVehicleDuty.IsEnabled = false;

            SetGroupBoxForVehicleDuties();
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selections inside the tab's controls
        /// also reach this handler; Start runs each time it arrives while the validated properties
        /// tab is selected.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabItemValidatedProperties.IsSelected)
            {
                tabItemValidatedProperties.Focus();
                validatedPropertiesUserControl.Start(_glElements, DriverDuty);
            }
        }

        /// <summary>
        /// Needs exactly one selected block. The list reloads only after the break dialog returns
        /// OK.
        /// </summary>
        private void btnBreakWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            if ((fvListViewWorkBlocks.SelectedItems != null &&
                fvListViewWorkBlocks.SelectedItems.Count > 1) ||
                fvListViewWorkBlocks.SelectedItem == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                return;
            }

            var workBlockToBreak = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            var breakWorkBlockWindow = new BreakWorkBlockWindow(_glDocument, _driverDuty, workBlockToBreak);

            breakWorkBlockWindow.Owner = this;
            bool? result = breakWorkBlockWindow.ShowDialog();

            if (result != null && ((bool)result))
            {
                LoadListViewWorkBlocksItemsSource();
            }
        }

        /// <summary>
        /// Needs exactly two selected blocks, neither of them crew travel time, and a confirmation.
        /// JoinWorkBlocks returns an empty string on success, or else a resource key for the error
        /// to show.
        /// </summary>
        private void btnJoinWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            if (fvListViewWorkBlocks.SelectedItems == null ||
                fvListViewWorkBlocks.SelectedItems.Count != 2)
            {
                Messages.ShowError(this, Application.Current.Resources["Message_JoinWorkBlocks_Error_WindowTitle"].ToString(),
                    Application.Current.Resources["WorkBlockJoinTwoWorkBlock_Error"].ToString());
                return;
            }

            var firstWorkBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItems[0];
            var secondWorkBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItems[1];

            if (firstWorkBlock.IsCrewTravelTime || secondWorkBlock.IsCrewTravelTime)
            {
                Messages.ShowError(this, (string)Application.Current.Resources["Message_JoinWorkBlocks_Error_WindowTitle"],
                    (string)Application.Current.Resources["Message_JoinWorkBlocks_CrewTravelTime_WindowMessage"]);
                return;
            }

            if (Messages.ShowYesNo(this, Application.Current.Resources["Message_JoinWorkBlocks_Confirm_WindowTitle"].ToString(),
                    Application.Current.Resources["Message_JoinWorkBlocks_Confirm_Message"].ToString()))
            {
                var workBlockAction = new WorkBlockAction(_glDocument);
                string result = workBlockAction.JoinWorkBlocks(_driverDuty, firstWorkBlock, secondWorkBlock);

                if (!string.IsNullOrEmpty(result))
                {
                    Messages.ShowError(this, Title, Application.Current.Resources[result].ToString());
                    return;
                }

                LoadListViewWorkBlocksItemsSource();
            }
        }

        /// <summary>
        /// Only when ShowTrips is set, opens a single selected block read-only in a nested window.
        /// </summary>
        private void fvListViewWorkBlocksReadOnly_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (ShowTrips)
                {
                    if (fvListViewWorkBlocksReadOnly.SelectedItem == null ||
                        fvListViewWorkBlocksReadOnly.SelectedItems.Count > 1)
                    {
                        return;
                    }

                    var selectedWorkBlock = (WorkBlock)fvListViewWorkBlocksReadOnly.SelectedItem;

                    var editWorkBlockWindow = new EditWorkBlockWindow(_glElements, selectedWorkBlock, _driverDuty)
                    {
                        Title = string.Format("{0} - {1}", Application.Current.Resources["workBlock_editWorkBlockWindowTitle"], selectedWorkBlock.Name),
                        Owner = this,
                        IsNew = false,
                        IsReadOnly = true,
                        IsFirstLevelWindow = false
                    };
                    editWorkBlockWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Only when ShowTrips is set, opens a single selected trip read-only; this trip window is
        /// marked first-level.
        /// </summary>
        private void fvListViewCurrentTripsReadOnly_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (ShowTrips)
                {
                    if (fvListViewCurrentTripsReadOnly.SelectedItem == null ||
                        fvListViewCurrentTripsReadOnly.SelectedItems.Count > 1)
                    {
                        return;
                    }

                    var selectedTrip = (Trip)fvListViewCurrentTripsReadOnly.SelectedItem;

                    var editTripWindow = new EditTripWindow(_glElements, selectedTrip)
                                            {
                                                Title = Application.Current.Resources["trip_editTripWindowTitle"].ToString(),
                                                Owner = this,
                                                IsNew = false,
                                                IsReadOnly = true,
                                                IsFirstLevelWindow = true
                                            };

                    editTripWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Stores a sort built from the list's current column and direction; the load methods apply
        /// it to the view on the next reload.
        /// </summary>
        private void FvListViewAvailableTripsColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            fvListViewAvailableTrips.CustomSort = new TripsCustomSort(fvListViewAvailableTrips.SortBy,
                                                                      fvListViewAvailableTrips.Direction);
        }

        /// <summary>
        /// Same as for the available trips: the stored sort is applied by
        /// LoadListViewCurrentTripsItemsSource.
        /// </summary>
        private void FvListViewCurrentTripsColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            fvListViewCurrentTrips.CustomSort = new TripsCustomSort(fvListViewCurrentTrips.SortBy,
                                                                    fvListViewCurrentTrips.Direction);
        }

        /// <summary>
        /// Builds a TripsCustomSort from the read-only list's current sort column and direction and
        /// stores it on that list.
        /// </summary>
        private void FvListViewCurrentTripsReadOnlyColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            fvListViewCurrentTripsReadOnly.CustomSort = new TripsCustomSort(fvListViewCurrentTripsReadOnly.SortBy,
                                                                    fvListViewCurrentTripsReadOnly.Direction);
        }

        /// <summary>
        /// Selecting in one vehicle duty list clears the other list's selection, so only the button
        /// that matches the chosen list is enabled.
        /// </summary>
        private void fvListViewVehicleDuties_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fvListViewVehicleDuties.SelectedItem != null)
            {
                btnAssociateVehicleDuty.IsEnabled = true;
                btnDesassociateVehicleDuty.IsEnabled = false;
                fvListViewVehicleDutiesSelected.SelectedItem = null;
            }
        }

        /// <summary>
        /// The reverse of the handler above: a choice among associated duties enables only
        /// Disassociate.
        /// </summary>
        private void fvListViewVehicleDutiesSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fvListViewVehicleDutiesSelected.SelectedItem != null)
            {
                btnAssociateVehicleDuty.IsEnabled = false;
                btnDesassociateVehicleDuty.IsEnabled = true;
                fvListViewVehicleDuties.SelectedItem = null;
            }
        }

        /// <summary>
        /// Forwards the changed value to the grid together with the configured parameters, the
        /// driver duty scope and the edited list, so the grid can resize vector-sized parameters.
        /// </summary>
        private void DynamicVectorSizeParameterChanged(ParameterValue parameterValue)
        {
            dynamicParametersListControl.DynamicVectorSizeParameterChanged(parameterValue,
                _glDocument.Config.Parameters, (int)ParameterScope.DriverDuty, _parametersValues);
        }

        #endregion
    }
}
