/*
 * Lets the user create, edit or view a vehicle duty, together with its dynamic parameter values,
 * its trips, its work blocks and the driver duties linked to each work block. The constructor only
 * stores its inputs and wires the Closing, Closed and Escape handlers; Window_Loaded then runs
 * once to pick or build the duty, bind the fields editor and choose between the read-only and the
 * editable tabs. In the editable tabs, each button hands the change to an action object or a child
 * window and then reloads the affected lists, so the lists are always rebuilt from the duty rather
 * than patched. btnOkClick validates, writes the working parameter values back into the duty and,
 * for a first-level window, confirms the world's changes. Window_Closing, reached by Cancel,
 * Escape or the title bar, compares the duty against the snapshots taken in Window_Loaded and
 * either asks for confirmation or cancels the world's pending changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Dradetro.WPF.UI.Controls;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Forms.DynamicParameters;
using LanvoLor.GUI.Forms.DriverDuties;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.GUI.Help;
using Dradetro.GraphicElements.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.WPF.UI;

namespace LanvoLor.GUI.Forms.VehicleDuties
{
    /// <summary>
    /// Interaction logic for EditVehicleDutyWindow.xaml
    /// </summary>
    public partial class EditVehicleDutyWindow
    {
        // Data fields.
        private readonly GlElements _glElements;
        /// <summary>
        /// Duty being edited. It is null for the create constructors until Window_Loaded builds
        /// one, and btnOkClick may swap it for the instance returned by GetLastVehicleDuty.
        /// </summary>
        private VehicleDuty _vehicleDuty;
        /// <summary>
        /// Gates the two read-only double-click handlers; while false, double-clicking a read-only
        /// trip or work block opens nothing.
        /// </summary>
        public bool ShowTrips { get; set; }
        /// <summary>
        /// When true, Window_Loaded hides the trip and work block tabs so that only the fields and
        /// parameters remain visible.
        /// </summary>
        private readonly bool _isToCreateFromGraphic;
        /// <summary>
        /// Both auto-adjust flags are handed to VehicleDutyAction.RemoveTrip and to the
        /// EditDriverDutyWindow opened for a driver duty preview.
        /// </summary>
        private readonly bool _isAutoAdjustVehicleDuties;
        private readonly bool _isAutoAdjustDriverDuties;
        private bool _isReadOnly;
        /// <summary>
        /// Guards Window_Loaded so that its setup runs only once, even if Loaded is raised again.
        /// The labels get their trailing colon in that setup, so running it twice would append a
        /// second one.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Filled by reference, first by the parameter validation and then by GetMessageErrors, and
        /// cleared at the start of every OK click.
        /// </summary>
        private List<string> _fieldsWithErrors;
        /// <summary>
        /// Created in Window_Loaded; btnOkClick uses it to add a new duty to the schedule when the
        /// window is not first-level.
        /// </summary>
        private VehicleDutyAction _vehicleDutyAction;
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Color captured at load time. Window_Closing compares the duty's current color with it to
        /// tell whether a new duty's color was edited.
        /// </summary>
        private SolidColorBrush _startupColorValue;
        private string _startupName;
        /// <summary>
        /// Parameter Id to value, captured once at load. Window_Closing compares it with
        /// _parametersValues to detect parameter edits.
        /// </summary>
        private OrderedDictionary _previousParametersValues;
        /// <summary>
        /// Working parameter values shown by dynamicParametersListControl; Window_Loaded replaces
        /// this list, and btnOkClick validates it and copies it into the duty.
        /// </summary>
        private BindingList<ParameterValue> _parametersValues = new BindingList<ParameterValue>();

        #region Properties

        /// <summary>
        ///  Gets or sets a value that indicates whether is read only.
        /// </summary>        
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                // The setter touches btnOk and btnCancel, so it only works after
                // InitializeComponent, meaning after construction. Window_Loaded and
                // SetFieldsEditor read the flag at load time, so setting it later changes only the
                // buttons, not the tabs.
                _isReadOnly = value;

                if (_isReadOnly)
                {
                    btnOk.Visibility = Visibility.Collapsed;
                    // With no OK button, the remaining button becomes a plain Close; it still goes
                    // through Window_Closing.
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
        /// Gets the created vehicle duty.
        /// </summary>
        public VehicleDuty VehicleDuty
        {
            get
            {
                // After OK on a new duty in a window that is not first-level, this returns the
                // duty fetched back from the schedule, not the temporary one built at load.
                return _vehicleDuty;
            }
        }

        public bool AutoAdjust { get; set; }

        /// <summary>
        /// Decides whether a new duty is created directly in the schedule or under a temporary id,
        /// whether OK confirms world changes, and what ConfirmExitWindow is told on close.
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }

        /// <summary>
        /// In btnOkClick, makes every working parameter value a new one. In Window_Closing, it
        /// excludes the color state from the change check and uses the startup color comparison
        /// instead.
        /// </summary>
        public bool IsNew { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EditVehicleDutyWindow class with no
        /// specified VehicleDuty element. This is used to create a new
        /// vehicleDuty element and add it to the VehicleDuties list when btnOk is clicked.
        /// </summary>
        public EditVehicleDutyWindow(GlElements glElements, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
            : this(glElements, null, isAutoAdjustVehicleDuties, isAutoAdjustDriverDuties)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EditVehicleDutyWindow class to edit the provided
        /// element.
        /// </summary>
        /// <param name="vehicleDuty">Element to edit.</param>
        public EditVehicleDutyWindow(GlElements glElements, VehicleDuty vehicleDuty, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
            : this(glElements, vehicleDuty, false, isAutoAdjustVehicleDuties, isAutoAdjustDriverDuties)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EditVehicleDutyWindow class to create an element
        /// from the graphic area.
        /// </summary>
        /// <param name="isToCreateFromGraphic">Indicate whether the edit window was started from graphic area and need, at the end, to associate the work block to the vehicle duty.</param>
        public EditVehicleDutyWindow(GlElements glElements, bool isToCreateFromGraphic, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
            : this(glElements, null, isToCreateFromGraphic, isAutoAdjustVehicleDuties, isAutoAdjustDriverDuties)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EditVehicleDutyWindow class to edit the provided
        /// element
        /// </summary>
        /// <param name="vehicleDuty">Element to edit.</param>
        /// <param name="isToCreateFromGraphic">Indicate whether the edit window was started from graphic area and need, at the end, to associate the work block to the vehicle duty.</param>
        public EditVehicleDutyWindow(GlElements glElements, VehicleDuty vehicleDuty, bool isToCreateFromGraphic, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties)
        {
            // Must come first: every later step and handler reaches into controls created here.
            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.VehicleDuties);

            _isCreated = false;
            _fieldsWithErrors = new List<string>();
            // glElements is dereferenced here, so every constructor chain requires it to be
            // non-null.
            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;
            _vehicleDuty = vehicleDuty;
            _isToCreateFromGraphic = isToCreateFromGraphic;
            _isAutoAdjustVehicleDuties = isAutoAdjustVehicleDuties;
            _isAutoAdjustDriverDuties = isAutoAdjustDriverDuties;

            Closing += Window_Closing;
            // SetFvListViewDriverDuties puts a filter on the default view of the schedule's driver
            // duty collection, and that view is shared with any other list bound to the same
            // collection. Clearing the filter on close stops it from hiding items elsewhere and
            // from keeping a reference to this window's list.
            Closed += (s, args) =>
            {
                if (fvListViewDriverDuties.ItemsSource != null)
                {
                    ICollectionView view = CollectionViewSource.GetDefaultView(fvListViewDriverDuties.ItemsSource);
                    if (view != null)
                    {
                        view.Filter = null;
                    }
                }
            };

            // This local deliberately reuses the button's name. Escape runs btnCancelClick, which
            // calls Close, so the unsaved-changes check in Window_Closing also covers Escape.
            RoutedCommand btnCancel = new RoutedCommand();
            KeyGesture keyGestureBtnCancel = new KeyGesture(Key.Escape);
            btnCancel.InputGestures.Add(keyGestureBtnCancel);
            CommandBindings.Add(new CommandBinding(btnCancel, btnCancelClick));
        }

        #endregion

        #region Events

        /// <summary>
        /// Set the fields editor properties.
        /// </summary>
        private void SetFieldsEditor()
        {
            // Element must already be the final _vehicleDuty, which is why Window_Loaded calls
            // this only after the duty is chosen or built.
            fieldsEditor.EntityType = VehicleDuty.EntityType;
            fieldsEditor.Element = _vehicleDuty;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            // Two-way binding with LostFocus pushes an edit into the duty only when its control
            // loses focus. btnOkClick and Window_Closing therefore move focus to a button before
            // they read anything.
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            // Copies the flag as it is at load time; a later change to IsReadOnly does not reach
            // the editor.
            fieldsEditor.IsReadOnly = _isReadOnly;
        }

        /// <summary>
        ///  Filter the driver duties.
        /// </summary>
        private bool FilterDriverDuties(object param)
        {
            // Filter predicate for the available driver duties: it hides duties already linked to
            // the selected work block. With no work block selected it hides every duty, so the
            // list is empty.
            WorkBlock wb = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (wb == null)
            {
                return false;
            }

            // The cast assumes the view only holds DriverDuty items, which holds because the
            // source is the schedule's DriverDuties.
            return !wb.DriverDuties.Contains((DriverDuty)param);
        }

        /// <summary>
        ///  Updates the fv list view driver duties.
        /// </summary>
        private void SetFvListViewDriverDuties()
        {
            // The source is the live schedule collection, so the filter below is the only thing
            // that separates available duties from already linked ones.
            fvListViewDriverDuties.ItemsSource = _glDocument.Schedule.DriverDuties;

            ICollectionView view = CollectionViewSource.GetDefaultView(fvListViewDriverDuties.ItemsSource);

            if (view != null)
            {
                // Filter is assigned again on every call, so the predicate is applied again for
                // whichever work block is selected now.
                if (fvListViewDriverDuties.ItemsSource != null)
                {
                    // The filter is set on the schedule's default view, so it applies to every
                    // list that shows that collection through the default view until this
                    // window closes.
                    view.Filter = FilterDriverDuties;
                }
                else
                {
                    view.Filter = null;
                }
            }

            // Clearing the selection keeps a duty chosen for the previous work block from staying
            // selected against the new one.
            fvListViewDriverDuties.SelectedItem = null;
        }

        /// <summary>
        ///  Updates the fv list view driver duties selected.
        /// </summary>
        private void SetFvListViewDriverDutiesSelected(WorkBlock wb)
        {
            if (wb == null)
            {
                // With no work block there are no linked duties to show, so the linked list is
                // emptied rather than left on the previous block.
                fvListViewDriverDutiesSelected.ItemsSource = null;
            }
            else
            {
                fvListViewDriverDutiesSelected.ItemsSource = wb.DriverDuties;
            }

            fvListViewDriverDutiesSelected.SelectedItem = null;
        }

        /// <summary>
        /// Sets the group box for driver duties.
        /// </summary>
        private void SetGroupBoxForDriverDuties()
        {
            // The driver duty group box is usable only while a work block is selected, because
            // both associate buttons act on that selection.
            WorkBlock wb = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (wb != null)
            {
                groupBoxDriverDuties.IsEnabled = true;
            }
            else
            {
                groupBoxDriverDuties.IsEnabled = false;
            }

            // Both driver duty lists are rebuilt after every work block selection or reload, since
            // their contents depend on the selected block.
            LoadListViewDriverDutiesItemsSource(wb);
        }

        /// <summary>
        /// Load data to driver duties list view.
        /// </summary>
        private void LoadListViewDriverDutiesItemsSource(WorkBlock wb)
        {
            // Fields FVListView DriverDutiesSelected;
            SetFvListViewDriverDutiesSelected(wb);

            // FVListView Driver Duties
            SetFvListViewDriverDuties();
        }

        /// <summary>
        /// Load data to work blocks list view.
        /// </summary>
        private void LoadListViewWorkBlocksItemsSource()
        {
            // The work blocks are copied into a new list, so the sort below never reorders the
            // duty's own collection. Each call also gives the list view a fresh source.
            List<WorkBlock> items = new List<WorkBlock>();

            foreach (WorkBlock workBlock in _vehicleDuty.WorkBlocks)
            {
                items.Add(workBlock);
            }

            // Sort workBlocks by start time.
            items.Sort(delegate(WorkBlock wb1, WorkBlock wb2) { return wb1.StartTime.Value - wb2.StartTime.Value; });

            fvListViewWorkBlocks.ItemsSource = items;

            // Set the group box for driver duties when loading.
            SetGroupBoxForDriverDuties();
        }

        /// <summary>
        /// Loads the data to work trips contained in work blocks list view.
        /// </summary>
        private void LoadListViewCurrentTripsItemsSource()
        {
            // Flattens the trips of the ordered work blocks into one list. A trip shared by two
            // blocks is listed once: blocks A{t1,t2} and B{t2,t3} give t1, t2, t3.
            List<Trip> items = new List<Trip>();

            foreach (WorkBlock wb in _vehicleDuty.OrderedWorkBlocks)
            {
                foreach (Trip trip in wb.OrderedTrips)
                {
                    if (!items.Contains(trip))
                    {
                        items.Add(trip);
                    }
                }
            }

            fvListViewCurrentTrips.ItemsSource = items;

            // A List source gets a ListCollectionView as its default view, which is what makes
            // this cast hold.
            ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(fvListViewCurrentTrips.ItemsSource);
            if (view != null)
            {
                // Each reload creates a new list and so a new view, so the sort last chosen
                // through a header click has to be set on that view again here.
                view.CustomSort = fvListViewCurrentTrips.CustomSort;
                view.Refresh();
            }
        }

        /// <summary>
        /// Loads the data to available trips list view.
        /// </summary>
        private void LoadListViewAvailableTripsItemsSource()
        {
            // All trips of the schedule are bound, and FilterTripsInVehicleDuties narrows them to
            // the trips no vehicle duty uses yet.
            fvListViewAvailableTrips.ItemsSource = _glDocument.Schedule.OrderedTrips;

            ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(fvListViewAvailableTrips.ItemsSource);
            if (view != null)
            {
                view.Filter = FilterTripsInVehicleDuties;
                view.CustomSort = fvListViewAvailableTrips.CustomSort;
                view.Refresh();
            }
        }

        /// <summary>
        /// A trip is available only if none of its work blocks belongs to any vehicle duty,
        /// including this one. A trip with no work blocks is always available, and a trip just
        /// added here drops out of the list on the next reload.
        /// </summary>
        private bool FilterTripsInVehicleDuties(object obj)
        {
            Trip trip = (Trip)obj;
            foreach (WorkBlock workBlock in trip.WorkBlocks)
            {
                if (workBlock.VehicleDuties.Count > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Filters the driver duties to verify those associated with the current
        /// work block.
        /// </summary>
        /// <param name="workBlock">Work block.</param>
        private void FilterDriverDuties(WorkBlock workBlock)
        {
            List<DriverDuty> availableDriverDuties = new List<DriverDuty>();
            List<DriverDuty> usedDriverDuties = new List<DriverDuty>();

            foreach (DriverDuty driverDuty in _glDocument.Schedule.DriverDuties)
            {
                bool found = false;

                foreach (DriverDuty driverDutyWB in workBlock.DriverDuties)
                {
                    if (driverDutyWB.Id == driverDuty.Id)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    usedDriverDuties.Add(driverDuty);
                }
                else
                {
                    availableDriverDuties.Add(driverDuty);
                }
            }

            fvListViewDriverDutiesSelected.ItemsSource = usedDriverDuties;
            fvListViewDriverDuties.ItemsSource = availableDriverDuties;
        }

        /// <summary>
        /// Select the work block element passed by parameter in the fv list view
        /// work blocks.
        /// </summary>
        private void SelectWorkBlock(WorkBlock workBlock)
        {
            // Used after creating or editing a work block, so the changed block is highlighted and
            // the driver duty lists follow it through the selection handler.
            fvListViewWorkBlocks.SelectElement(workBlock);
        }

        /// <summary>
        ///  Preview the selected trip
        /// </summary>
        private void PreviewTrip(Object sender)
        {
            // Shared by both trip lists: opens a read-only trip window for exactly one selected
            // trip, and does nothing when none or several are selected. Exceptions are reported
            // through GistErrors.GenericError instead of escaping the event handler.
            try
            {
                var listView = ((FVListView)sender);

                if (listView.SelectedItem == null || listView.SelectedItems.Count > 1)
                {
                    return;
                }

                Trip selTrip = (Trip)listView.SelectedItem;

                EditTripWindow editTripWindow = new EditTripWindow(_glElements, selTrip)
                                        {
                                            Title = selTrip.Name,
                                            IsReadOnly = true,
                                            Owner = this
                                        };

                editTripWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Create custom headers with filter.
        /// </summary>
        private void CreateHeadersFilters()
        {
            GridView grid = (GridView)fvListViewWorkBlocks.View;

            GridViewColumn column = grid.Columns[0];

            object header = column.Header;

            column.HeaderContainerStyle.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));

            StackPanel headerContainer = new StackPanel();
            headerContainer.Orientation = Orientation.Vertical;

            Label clientLabel = new Label();
            clientLabel.Content = header;
            headerContainer.Children.Add(clientLabel);

            StackPanel filterContainer = new StackPanel();
            filterContainer.Orientation = Orientation.Horizontal;
            filterContainer.Width = double.NaN;

            MaskedTextBox txtFilterWorkBlock = new MaskedTextBox();
            txtFilterWorkBlock.MinWidth = 20;
            txtFilterWorkBlock.Width = column.Width - 50;

            Button btnFilter = new Button();
            btnFilter.Background = new SolidColorBrush(Colors.Transparent);
            btnFilter.BorderBrush = new SolidColorBrush(Colors.Transparent);
            Image labelFilter = (Image)FindResource("imgFilter");
            btnFilter.Content = labelFilter;

            filterContainer.Children.Add(txtFilterWorkBlock);
            filterContainer.Children.Add(btnFilter);

            headerContainer.Children.Add(filterContainer);

            column.Header = headerContainer;
        }

        /// <summary>
        /// Window loaded.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">RoutedEvenArgs.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once, so the whole setup is done only on the first
            // call.
            if (!_isCreated)
            {
                _vehicleDutyAction = new VehicleDutyAction(_glDocument);

                // A null duty means one of the create constructors was used.
                if(_vehicleDuty == null)
                {
					if (IsFirstLevelWindow)
					{
						// A first-level window creates the duty in the schedule right away. Its
						// color comes from GetNewColor, which is given the colors of the duties
						// that already exist.
						_vehicleDuty = _glDocument.Schedule.CreateVehicleDuty();

						List<Color> vehicleDutiesColor = _glDocument.Schedule.VehicleDuties.Select(vehicleDuty => vehicleDuty.
				       	                                                                           	Color.Color).ToList();
						_vehicleDuty.Color = new SolidColorBrush(Dradetro.WPF.UI.Controls.Utils.GetNewColor(vehicleDutiesColor));		
					}
					else
					{
						// A nested window builds a standalone duty under a temporary id;
						// btnOkClick later adds it to the schedule through
						// _vehicleDutyAction.Edit.
						_vehicleDuty =
					    new VehicleDuty(_glDocument.GetTemporaryNextNewId("VehicleDuty"))
					    {
						    Color = new SolidColorBrush(Dradetro.WPF.UI.Controls.Utils.GetNewColor())
					    };
					}
					// Both kinds of new duty start with Depots set to 0.
					_vehicleDuty.Depots = 0;
				}

                // A new brush is built from the Color value, so later changes to the duty's brush
                // do not change this snapshot.
                _startupColorValue = new SolidColorBrush(_vehicleDuty.Color.Color);
                _startupName = _vehicleDuty.Name;

                 SetFieldsEditor();

                var dynamicParametersUtils = new DynamicParametersUtils(_glDocument, ParameterScope.VehicleDuty);
                // The duty's parameter values are passed ordered by Id. The list that comes back
                // is the working set that the control edits and that OK writes back.
                _parametersValues =
                    dynamicParametersUtils.SetParametersValues(this,
                                         _vehicleDuty.ParametersValues.OrderBy(
                                             parameterValue => parameterValue.Id).ToList(),
                                             dynamicParametersListControl);

                // Window_Closing removes this handler again in its cancel branches.
                dynamicParametersListControl.OnParameterValueChanged +=
                    DynamicVectorSizeParameterChanged;

                // Read-only mode removes the editable tabs and fills plain lists straight from the
                // duty's trips and work blocks. Neither of these lists is sorted or filtered here.
                if (IsReadOnly)
				{
					tabControl.Items.Remove(tabItemVehicleDutyTrips);
					tabControl.Items.Remove(tabItemVehicleDutyWorkBlocks);

					fvListViewCurrentTripsReadOnly.CreateColumns(Trip.EntityType, "viewNameForList");
					fvListViewCurrentTripsReadOnly.ItemsSource = _vehicleDuty.Trips;

					fvListViewWorkBlocksReadOnly.CreateColumns(WorkBlock.EntityType, "viewNameForVehicleDutiesList");
					fvListViewWorkBlocksReadOnly.ItemsSource = _vehicleDuty.WorkBlocks;

                    fvListViewCurrentTripsReadOnly.OnGridViewColumnHeaderClickedHandlerEventDelegate += FvListViewCurrentTripsReadOnlyColumnHeaderClicked;
				}
				else
				{
					// The ErrorProvider validates against the duty; btnOkClick later reads its
					// errors through GetMessageErrors.
					ErrorProvider.DataContext = _vehicleDuty;

					tabControl.Items.Remove(tabItemVehicleDutyTripsReadOnly);
					tabControl.Items.Remove(tabItemVehicleDutyWorkBlocksReadOnly);

					// Fields FVListView DriverDuties
					fvListViewDriverDuties.CreateColumns(DriverDuty.EntityType, "viewNameForList");

					// Fields FVListView DriverDutiesSelected
					fvListViewDriverDutiesSelected.CreateColumns(DriverDuty.EntityType, "viewNameForList");

					// Fields FVListView WorkBlocks
					fvListViewWorkBlocks.CreateColumns(WorkBlock.EntityType, "viewNameForVehicleDutiesList");
					// Columns are created before each source is loaded. Loading the work blocks
					// also fills both driver duty lists through SetGroupBoxForDriverDuties.
					LoadListViewWorkBlocksItemsSource();

					// Fields FVListView Trips
					fvListViewCurrentTrips.CreateColumns(Trip.EntityType, "viewNameForList");
					LoadListViewCurrentTripsItemsSource();

					// Fields FVListView Available Trips
					fvListViewAvailableTrips.CreateColumns(Trip.EntityType, "viewNameForList");
					LoadListViewAvailableTripsItemsSource();

					// Labels
					lblDriverDuties.Content = string.Format("{0}:", lblDriverDuties.Content);
					lblCurrentTrip.Content = string.Format("{0}:", lblCurrentTrip.Content);
					lblAvailableTrips.Content = string.Format("{0}:", lblAvailableTrips.Content);

                    // Header clicks store a TripsCustomSort on the list, and the Load methods
                    // apply it on the next reload.
                    fvListViewAvailableTrips.OnGridViewColumnHeaderClickedHandlerEventDelegate += FvListViewAvailableTripsColumnHeaderClicked;
                    fvListViewCurrentTrips.OnGridViewColumnHeaderClickedHandlerEventDelegate += FvListViewCurrentTripsColumnHeaderClicked;
				}

				// The tabs are hidden rather than removed, so the fields and parameters remain the
				// only visible editing surface.
				if (_isToCreateFromGraphic)
				{					
					tabItemVehicleDutyTrips.Visibility = Visibility.Hidden;
					tabItemVehicleDutyTripsReadOnly.Visibility = Visibility.Hidden;
					tabItemVehicleDutyWorkBlocks.Visibility = Visibility.Hidden;
					tabItemVehicleDutyWorkBlocksReadOnly.Visibility = Visibility.Hidden;					
				}

				// Window definitions are applied after the parameter list has been filled, because
				// the parameters are passed in.
				GLWindowDefinitions.ApplyGLWindowDefinitions("editVehicleDuty", this,  dynamicParametersListControl.Parameters);

				_isCreated = true;

				//Save the previous parameters
                _previousParametersValues = new OrderedDictionary(_vehicleDuty.ParametersValues.Count());
                foreach (var parameterValue in _vehicleDuty.ParametersValues)
                {
                    // OrderedDictionary.Add throws ArgumentException on a duplicate key, so each
                    // parameter value Id is expected to be unique.
                    _previousParametersValues.Add(parameterValue.Id, parameterValue.Value);
                }
			}
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The ErrorProvider is started and focus is set only after the content has rendered,
            // when the editor controls exist.
            ErrorProvider.ErrorProviderLoaded(sender, null);
            fieldsEditor.SetFirstControlFocused();                        

            // When the Color editor is a ColorButton, its extra palette gets the color of every
            // duty in the schedule, which includes this duty when it was created first-level.
            Control control = fieldsEditor.GetFieldEditor("Color").ControlChild;
            if (control is ColorButton)
            {
                ColorButton button = (ColorButton)control;
                foreach (VehicleDuty vehicleDuty in _glDocument.Schedule.VehicleDuties)
                {
                    button.OtherColorList.Add(vehicleDuty.Color.Color);
                }
            }
        }

        /// <summary>
        /// Ok button clicked
        /// </summary>
        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // To force the focus on the current control
                btnOk.Focus();

                _fieldsWithErrors.Clear();

                string stringErrors = string.Empty;

                // Appends parameter error text to stringErrors and the names of the failing fields
                // to _fieldsWithErrors.
                dynamicParametersListControl.Validate(_parametersValues, ref stringErrors, ref _fieldsWithErrors);

                // Check all fields if they have errors.
                if (!stringErrors.Equals(string.Empty))
                {
                    bool question;

                    // The singular or plural message is chosen by the number of failing fields.
                    // The resource text holds literal \n sequences, which are turned into real
                    // line breaks.
                    if (_fieldsWithErrors.Count == 1)
                    {
                        question = Messages.ShowYesNoWithDetails(this, Title,
                                                                 string.Format(
                                                                     Application.Current.Resources[
                                                                         "driverDuty_editDriverDutyHasErrorContinue"].ToString(),
                                                                     Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace("\\n", Environment.NewLine),
                                                                 stringErrors);
                    }
                    else
                    {
                        question = Messages.ShowYesNoWithDetails(this, Title,
                                                                 string.Format(
                                                                     Application.Current.Resources[
                                                                         "driverDuty_editDriverDutyHasErrorsContinue"].ToString(),
                                                                     Utils.GetFieldsErrorMessage(_fieldsWithErrors)).Replace("\\n", Environment.NewLine),
                                                                 stringErrors);
                    }

                    // Parameter errors are not blocking: the user may continue, and answering No
                    // leaves the window open with nothing saved.
                    if (!question)
                    {
                        return;
                    }
                }

                // stringErrors is rebuilt from the ErrorProvider's field errors, replacing the
                // parameter text. Unlike parameter errors, these block saving.
                stringErrors = MessageErrors.GetMessageErrors(Application.Current.Resources, ErrorProvider,
                                                              ref _fieldsWithErrors);

                // Check all fields if they have errors.
                if (!stringErrors.Equals(string.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                    {
                        // the field {0} has error
                        Messages.ShowInfoWithDetails(this, Title,
                                            string.Format(Application.Current.Resources["vehicleDuty_editVehicleDutyHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)),
                                            stringErrors);
                    }
                    else
                    {
                        // the fields {0} has errors
                        Messages.ShowInfoWithDetails(this, Title,
                                            string.Format(
                                                Application.Current.Resources["vehicleDuty_editVehicleDutyHasErrors"].
                                                    ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), stringErrors);
                    }
                    // After showing the field errors the window stays open, and nothing has been
                    // written to the duty's parameters.
                    return;
                }


                // For a nested window, Edit puts the temporary duty into the schedule, and the
                // duty is then read back with GetLastVehicleDuty. This relies on the added duty
                // being the last one. A first-level duty is already in the schedule.
                if (IsNew)
                {
                    if (!IsFirstLevelWindow)
                    {
                        // To add the created element to the list of elements.
                        _vehicleDutyAction.Edit(_vehicleDuty);
                        _vehicleDuty = _glDocument.Schedule.GetLastVehicleDuty();
                    }
                    // A new duty has no stored parameter values, so every working value is copied
                    // into a freshly created one.
                    foreach (ParameterValue parameterValue in _parametersValues)
                    {
                        ParameterValue newItem = _vehicleDuty.CreateParameterValue();
                        newItem.Parameter = parameterValue.Parameter;
                        newItem.Index = parameterValue.Index;
                        newItem.Value = parameterValue.Value;
                    }
                }
                else
                {
                    foreach (ParameterValue parameterValue in _parametersValues)
                    {
                        // A working value that has a World already exists in the duty and is
                        // overwritten by Id; one without a World was added in this window and is
                        // created. First throws InvalidOperationException when no Id matches, and
                        // the catch below reports it.
                        if(parameterValue.World != null)
                        {
                            var paramValueId = parameterValue.Id;
                            ParameterValue editParameterValue =
                                _vehicleDuty.ParametersValues.First(pv => pv.Id == paramValueId);
                            if (editParameterValue != null)
                            {
                                editParameterValue.Parameter = parameterValue.Parameter;
                                editParameterValue.Index = parameterValue.Index;
                                editParameterValue.Value = parameterValue.Value;
                            }
                        }
                        else
                        {
                            ParameterValue newItem = _vehicleDuty.CreateParameterValue();
                            newItem.Parameter = parameterValue.Parameter;
                            newItem.Index = parameterValue.Index;
                            newItem.Value = parameterValue.Value;
                        }
                    }
                }


                // Only a first-level window confirms world changes; a nested window leaves that to
                // the window that opened it.
                if(IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                // DialogResult is set before Close, so Window_Closing skips its unsaved-changes
                // check.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Cancel button clicked
        /// </summary>
        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            // Closing decides what happens next: it either asks for confirmation or cancels the
            // pending changes.
            Close();
        }

        /// <summary>
        ///  Associate driver duty with work block
        /// </summary>
        private void BtnAssociateDriverDutyClick(object sender, RoutedEventArgs e)
        {
            // Associating needs both a duty selected in the available list and a work block
            // selected; otherwise an error is shown and nothing changes.
            DriverDuty driverDuty = (DriverDuty)fvListViewDriverDuties.SelectedItem;

            if (driverDuty == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["vehicleDuty_tabWorkBlock_SelectDriverDuty"].ToString());
                return;
            }

            WorkBlock workBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (workBlock == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                return;
            }

            // The link is stored on the driver duty. Reloading the work blocks then rebuilds both
            // driver duty lists, so the duty moves from the available list to the linked list.
            driverDuty.AddWorkBlock(workBlock);
            LoadListViewWorkBlocksItemsSource();
        }

        private void BtnDesassociateDriverDutyClick(object sender, RoutedEventArgs e)
        {
            // Mirrors the associate handler, but takes the duty from the linked list.
            DriverDuty driverDuty = (DriverDuty)fvListViewDriverDutiesSelected.SelectedItem;

            if (driverDuty == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["vehicleDuty_tabWorkBlock_SelectDriverDuty"].ToString());
                return;
            }

            WorkBlock workBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            if (workBlock == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                return;
            }

            // Once unlinked, the duty no longer matches FilterDriverDuties and shows up again
            // among the available duties after the reload.
            driverDuty.RemoveWorkBlock(workBlock);
            LoadListViewWorkBlocksItemsSource();
        }

        private void fvListViewDriverDuties_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FVListView listView = (FVListView)sender;

            // The double-click is ignored when it lands on a column header or on scroll bar,
            // rectangle or border elements, identified by the type name of the original source.
            // Only clicks on a row open the preview.
            if (!listView.IsHeaderClick && e.OriginalSource != null && e.OriginalSource.ToString() != "System.Windows.Shapes.Rectangle" && e.OriginalSource.ToString() != "System.Windows.Controls.ScrollViewer" && e.OriginalSource.ToString() != "Microsoft.Windows.Themes.ScrollChrome" && e.OriginalSource.ToString() != "System.Windows.Controls.Border")
            {
                DriverDuty selDriverDuty = (DriverDuty)listView.SelectedItem;
                if (selDriverDuty != null)
                {
                    // The driver duty opens read-only and receives this window's auto-adjust
                    // flags.
                    EditDriverDutyWindow editDriverDutyWindow = new EditDriverDutyWindow(_glElements, selDriverDuty, _isAutoAdjustVehicleDuties, _isAutoAdjustDriverDuties)
                                            {
                                                Title = selDriverDuty.Name,
                                                IsReadOnly = true,
                                                Owner = this
                                            };

                    editDriverDutyWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Add trips to vehicle duty.
        /// </summary>        
        private void BtnAddTripsClick(object sender, RoutedEventArgs e)
        {
            // The view's selected items; the loop below works from a copy of them.
            IList selectedTrips = fvListViewAvailableTrips.SelectedItems;

            if (selectedTrips == null || selectedTrips.Count == 0)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["vehicleDuty_tabTrips_SelectTrip"].ToString());
                return;
            }

            // The selection is copied first because each added trip reloads the list source, which
            // would otherwise change SelectedItems while it is being enumerated.
            List<Trip> selectedTripsList = selectedTrips.Cast<Trip>().ToList();

            foreach (Trip trip in selectedTripsList)
            {
                // Each trip is checked against the duty's current work blocks; a trip that fails
                // the check is skipped here and the loop goes on.
                if (DutiesValidationEngine.IsTripOperationValid(_vehicleDuty.WorkBlocks, trip, TripsOperations.AddTrip, true))
                {
                    VehicleDutyAction vehicleDutyAction = new VehicleDutyAction(_glDocument);
                    List<SelectedWorkBlock> selectedWorkBlocks = new List<SelectedWorkBlock>();
                    // The selected work blocks list is created only to satisfy the ref parameter.
                    // The three lists are then reloaded after every trip, so the next trip's check
                    // sees the new work blocks.
                    vehicleDutyAction.AddTrip(_vehicleDuty, trip, ref selectedWorkBlocks);
                    LoadListViewCurrentTripsItemsSource();
                    LoadListViewAvailableTripsItemsSource();
                    LoadListViewWorkBlocksItemsSource();
                }
            }
        }

        /// <summary>
        /// Remove trips to vehicle duty.
        /// </summary>        
        private void BtnRemoveTripsClick(object sender, RoutedEventArgs e)
        {
            IList selectedTrips = fvListViewCurrentTrips.SelectedItems;

            if (selectedTrips == null || selectedTrips.Count == 0)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["vehicleDuty_tabTrips_SelectTrip"].ToString());
                return;
            }

            // Copied for the same reason as in BtnAddTripsClick: the reloads replace the list's
            // source.
            List<Trip> selectedTripsList = selectedTrips.Cast<Trip>().ToList();

            foreach (Trip trip in selectedTripsList)
            {
                if (DutiesValidationEngine.IsTripOperationValid(_vehicleDuty.WorkBlocks, trip, TripsOperations.RemoveTrip, true))
                {
                    VehicleDutyAction vehicleDutyAction = new VehicleDutyAction(_glDocument);
                    // The auto-adjust flags go to RemoveTrip. The lists are reloaded only when it
                    // reports success.
                    if (vehicleDutyAction.RemoveTrip(_vehicleDuty, trip, _isAutoAdjustVehicleDuties, _isAutoAdjustDriverDuties))
                    {
                        LoadListViewCurrentTripsItemsSource();
                        LoadListViewAvailableTripsItemsSource();
                        LoadListViewWorkBlocksItemsSource();
                    }
                }
            }
        }

        private void fvListViewCurrentTrips_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!fvListViewCurrentTrips.IsHeaderClick && e.OriginalSource != null && e.OriginalSource.ToString() != "System.Windows.Shapes.Rectangle" && e.OriginalSource.ToString() != "System.Windows.Controls.ScrollViewer" && e.OriginalSource.ToString() != "Microsoft.Windows.Themes.ScrollChrome" && e.OriginalSource.ToString() != "System.Windows.Controls.Border")
            {
                PreviewTrip(sender);
            }
        }

        private void fvListViewAvailableTrips_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!fvListViewAvailableTrips.IsHeaderClick && e.OriginalSource != null && e.OriginalSource.ToString() != "System.Windows.Shapes.Rectangle" && e.OriginalSource.ToString() != "System.Windows.Controls.ScrollViewer" && e.OriginalSource.ToString() != "Microsoft.Windows.Themes.ScrollChrome" && e.OriginalSource.ToString() != "System.Windows.Controls.Border")
            {
                PreviewTrip(sender);
            }
        }

        /// <summary>
        /// Event raised when selection has changed in fvListViewWorkBlocks.
        /// </summary>
        private void fvListViewWorkBlocks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as happens after a source reload, is ignored, so the group box
            // keeps the state that the reload set.
            if (fvListViewWorkBlocks.SelectedItem == null)
            {
                return;
            }

            // Both buttons stay off until a driver duty is picked in one of the two lists, since
            // the selection handlers of those lists turn them on.
            btnAssociateDriverDuty.IsEnabled = false;
            btnDesassociateDriverDuty.IsEnabled = false;

            SetGroupBoxForDriverDuties();
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Create work block click.
        /// </summary>
        private void btnCreateWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The new block gets a temporary id. The child window receives this duty and is
                // responsible for putting the block into it.
                var newId = _glDocument.GetTemporaryNextNewId("WorkBlock");
                WorkBlock newWorkBlock = new WorkBlock(newId);
                EditWorkBlockWindow editWorkBlock = new EditWorkBlockWindow(_glElements, newWorkBlock, _vehicleDuty)
                {
                    Title = Application.Current.Resources["workBlock_createWorkBlockWindowTitle"].ToString(),
                    Owner = this,
                    IsNew = true,
                    IsFirstLevelWindow = false
                };

                bool? result = editWorkBlock.ShowDialog();

                if (result == true)
                {
                    // A reload and selection happen only when the duty actually has blocks. The
                    // last block is taken to be the one just created.
                    if (_vehicleDuty.WorkBlocks.Count > 0)
                    {
                        LoadListViewWorkBlocksItemsSource();
                        SelectWorkBlock(_vehicleDuty.GetLastWorkBlock());
                    }
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Edit work block.
        /// </summary>
        private void btnEditWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If list is empty or control + a was pressed
                if (fvListViewWorkBlocks.SelectedItem == null || fvListViewWorkBlocks.SelectedItems.Count > 1)
                {
                    Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                    return;
                }

                // Get the selected work block.
                WorkBlock workBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItem;

                WorkBlockAction workBlockAction = new WorkBlockAction(_glDocument);

                // The child window edits a copy, so Cancel leaves the original block untouched. On
                // OK, CopyWithoutReferences writes the copy's values into the original.
                WorkBlock workBlockCopy = workBlockAction.Copy(workBlock);

                EditWorkBlockWindow editWorkBlock = new EditWorkBlockWindow(_glElements, workBlockCopy, _vehicleDuty)
                {
                    Title = string.Format("{0} - {1}", Application.Current.Resources["workBlock_editWorkBlockWindowTitle"],
                                                       workBlock.Name),
                    Owner = this,
                    IsNew = false,
                    IsFirstLevelWindow = false
                };                
                   
                bool? result = editWorkBlock.ShowDialog();

                if (result == true)
                {
                    workBlockAction.CopyWithoutReferences(workBlockCopy, workBlock);
                    SelectWorkBlock(workBlock);
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Delete work block click.
        /// </summary>
        private void btnDeleteWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            DeleteDialog<WorkBlockAction, WorkBlock> deleteDialog = new DeleteDialog<WorkBlockAction, WorkBlock>();

            // DeleteDialog does the selection check, the confirmation and the deletion, using the
            // resource keys for each message. "Name" is the property it shows for each block.
            bool resultDeletion = deleteDialog.Show(this, fvListViewWorkBlocks, _glDocument, _vehicleDuty, Title, "Name",
                                                     "workBlock_SelectAnyWorkBlock",
                                                     "workBlock_CannotDeleteWorkBlock",
                                                     "workBlock_CannotDeleteWorkBlocks",
                                                     "workBlock_QuestionDeleteOthersWorkBlocks",
                                                     "workBlock_QuestionDeleteWorkBlock",
                                                     "workBlock_QuestionDeleteWorkBlocks");

            if (resultDeletion)
            {
                // Deleting blocks can free trips, so the available and current trip lists are
                // reloaded along with the blocks.
                LoadListViewWorkBlocksItemsSource();
                LoadListViewAvailableTripsItemsSource();
                LoadListViewCurrentTripsItemsSource();
            }
        }

        /// <summary>
        /// Break work block.
        /// </summary>        
        private void btnBreakWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            // Verify if the correct work block to be broken was selected
            if ((fvListViewWorkBlocks.SelectedItems != null && fvListViewWorkBlocks.SelectedItems.Count > 1) || fvListViewWorkBlocks.SelectedItem == null)
            {
                Messages.ShowError(this, Title, Application.Current.Resources["workBlock_SelectOneWorkBlock"].ToString());
                return;
            }

            // Exactly one block has been selected at this point. BreakWorkBlockWindow performs the
            // split on this duty, and only the block list is reloaded.
            WorkBlock workBlockToBreak = (WorkBlock)fvListViewWorkBlocks.SelectedItem;
            BreakWorkBlockWindow breakWorkBlock = new BreakWorkBlockWindow(_glDocument, _vehicleDuty, workBlockToBreak) { Owner = this };

            bool? breakResult = breakWorkBlock.ShowDialog();

            // If cut happened, update work blocks listview and driver duties listview
            if (breakResult == true)
            {
                LoadListViewWorkBlocksItemsSource();
            }
        }

        /// <summary>
        /// Join two work blocks into one.
        /// </summary>
        private void btnJoinWorkBlock_Click(object sender, RoutedEventArgs e)
        {
            // Verify if the correct work blocks to be joined was selected
            if (fvListViewWorkBlocks.SelectedItems == null || fvListViewWorkBlocks.SelectedItems.Count != 2)
            {
                Messages.ShowError(this, Application.Current.Resources["Message_JoinWorkBlocks_Error_WindowTitle"].ToString(),
                    Application.Current.Resources["WorkBlockJoinTwoWorkBlock_Error"].ToString());
                return;
            }

            // Confirm that the work blocks is joinable
            if (Messages.ShowYesNo(this, Application.Current.Resources["Message_JoinWorkBlocks_Confirm_WindowTitle"].ToString(),
                 Application.Current.Resources["Message_JoinWorkBlocks_Confirm_Message"].ToString()))
            {
                // The blocks are taken in the order of SelectedItems. JoinWorkBlocks returns null
                // or empty on success, or otherwise the resource key of the error message to show.
                WorkBlock workBlock1 = (WorkBlock)fvListViewWorkBlocks.SelectedItems[0];
                WorkBlock workBlock2 = (WorkBlock)fvListViewWorkBlocks.SelectedItems[1];

                WorkBlockAction workBlockAction = new WorkBlockAction(_glDocument);
                var result = workBlockAction.JoinWorkBlocks(_vehicleDuty, workBlock1, workBlock2);

                if (!String.IsNullOrEmpty(result))
                {
                    Messages.ShowError(this, Title, Application.Current.Resources[result].ToString());
                    return;
                }

                LoadListViewWorkBlocksItemsSource();
            }
        }

        /// <summary>
        /// Preview mouse double click on the work bolck read only.
        /// </summary>
        private void fvListViewWorkBlocksReadOnly_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Read-only previews of work blocks open only when ShowTrips is set.
                if (ShowTrips)
                {
                    // If list is empty or control + a was pressed
                    if (fvListViewWorkBlocksReadOnly.SelectedItem == null ||
                        fvListViewWorkBlocksReadOnly.SelectedItems.Count > 1)
                    {
                        return;
                    }

                    // Get the selected work block.
                    WorkBlock workBlock = (WorkBlock)fvListViewWorkBlocksReadOnly.SelectedItem;


                    // The original block is passed because this window is read-only; editing it
                    // uses a copy instead.
                    EditWorkBlockWindow editWorkBlock = new EditWorkBlockWindow(_glElements, workBlock, _vehicleDuty)
                                                            {
                                                                Title = string.Format("{0} - {1}", Application.Current.Resources["workBlock_editWorkBlockWindowTitle"], workBlock.Name), 
                                                                Owner = this,
                                                                IsNew = false, 
                                                                IsReadOnly = true, 
                                                                IsFirstLevelWindow = false
                                                            };

                    editWorkBlock.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>
        /// Preview mouse double click on the trips read only.
        /// </summary>
        private void fvListViewCurrentTripsReadOnly_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same ShowTrips gate as the read-only work block list; this preview opens the
                // trip as a first-level, read-only window.
                if (ShowTrips)
                {
                    if (fvListViewCurrentTripsReadOnly.SelectedItem == null ||
                        fvListViewCurrentTripsReadOnly.SelectedItems.Count > 1)
                    {
                        return;
                    }

                    // Get the selected trip.
                    Trip trip = (Trip)fvListViewCurrentTripsReadOnly.SelectedItem;


                    EditTripWindow editTripWindow = new EditTripWindow(_glElements, trip)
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
        /// Event raised when a column header is clicked on fvListViewAvailableTrips.
        /// </summary>
        private void FvListViewAvailableTripsColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            // Only the sort order is stored here. LoadListViewAvailableTripsItemsSource puts it on
            // the view at the next reload.
            fvListViewAvailableTrips.CustomSort = new TripsCustomSort(fvListViewAvailableTrips.SortBy, fvListViewAvailableTrips.Direction);
        }

        /// <summary>
        /// Event raised when a column header is clicked on fvListViewCurrentTrips.
        /// </summary>
        private void FvListViewCurrentTripsColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            fvListViewCurrentTrips.CustomSort = new TripsCustomSort(fvListViewCurrentTrips.SortBy, fvListViewCurrentTrips.Direction);
        }

        /// <summary>
        /// Event raised when a column header is clicked on fvListViewCurrentTripsReadOnly.
        /// </summary>
        private void FvListViewCurrentTripsReadOnlyColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            fvListViewCurrentTripsReadOnly.CustomSort = new TripsCustomSort(fvListViewCurrentTripsReadOnly.SortBy, fvListViewCurrentTripsReadOnly.Direction);
        }

        private void fvListViewDriverDuties_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing an available duty enables only Associate and clears the linked list's
            // selection. That clearing raises the other handler with a null item, which it
            // ignores, so the two handlers do not undo each other.
            if (fvListViewDriverDuties.SelectedItem != null)
            {
                btnAssociateDriverDuty.IsEnabled = true;
                btnDesassociateDriverDuty.IsEnabled = false;

                fvListViewDriverDutiesSelected.SelectedItem = null;
            }
        }

        private void fvListViewDriverDutiesSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The mirror case: choosing a linked duty enables only the remove button and clears
            // the available list's selection.
            if (fvListViewDriverDutiesSelected.SelectedItem != null)
            {
                btnAssociateDriverDuty.IsEnabled = false;
                btnDesassociateDriverDuty.IsEnabled = true;

                fvListViewDriverDuties.SelectedItem = null;
            }
        }

        /// <summary>
        /// Window closing
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Only cancel event if the window isn't closing after a successful OK.
            if (DialogResult != true)
            {
                // To confirm the editing of last control.
                btnCancel.Focus();

                bool changed = false;
                bool isStateChanged = false;
                foreach (var changeable in _vehicleDuty.Changeables)
                {
                    if (changeable is State)
                    {
                        State stateChanegable = (State) changeable;
                        var values = stateChanegable.GetValues();

                        for (int i = 0; i < stateChanegable.StateValues.Length; i++)
                        {
                            // For a new duty the color state is skipped, because Window_Loaded
                            // assigned a color that would always count as a change. The color is
                            // compared with the startup snapshot below instead.
                            if (!IsNew || i != VehicleDuty.ColorFieldIndex)
                            {
                                StateValue stateValue = stateChanegable.StateValues[i];
                                if(stateValue.IsChanged())
                                {
                                    isStateChanged = true;
                                    break;
                                }
                            }
                        }

                        // changed holds only the result of the last State checked. It counts
                        // solely for new duties, as IsNew && changed below; for example, a new
                        // duty whose only edit is its color gives isStateChanged false but changed
                        // true, so the prompt still appears.
                        var newColorValue = (SolidColorBrush) values[VehicleDuty.ColorFieldIndex];
                        changed = newColorValue.Color != _startupColorValue.Color;
                    }
                }

                var dynamicParametersChanged = false;

                // A different count means parameter values were added or removed since load.
                if (_previousParametersValues.Count != _parametersValues.Count)
                {
                    dynamicParametersChanged = true;
                }
                else
                {
                    if(_vehicleDuty.ParametersValues.Count > 0)
                    {
                        //Check if the values has changed
                        for (int i = 0; i < _parametersValues.Count; i++)
                        {
                            // Values are paired by position, and a difference counts only when the
                            // working Id is among the stored keys. For example, stored {7:1.5,
                            // 9:2.0} against working [7:1.5, 9:3.0] differs at position 1, where
                            // Id 9 is found, so it counts as a change.
                            var wasFound =
                                _previousParametersValues.Contains(_parametersValues[i].Id);
                            var newValue = _parametersValues[i].Value;
                            // The cast assumes the stored values are nullable doubles.
                            var previousValue = (double?)_previousParametersValues[i];
                            if(newValue != previousValue)
                            {
                                if(wasFound)
                                {
                                    dynamicParametersChanged = true;
                                }
                            }
                        }
                    }
                }
                // Name is left out of the field editor comparison, so editing only the name does
                // not by itself trigger the prompt.
                var fieldEditorsExcluded = new List<string> { "Name" };
                bool isFieldChanged = fieldsEditor.IsChanged(fieldEditorsExcluded);

                isFieldChanged = isFieldChanged || dynamicParametersChanged;

                // An edited work block also counts, because this window changes blocks directly
                // through its action objects and child windows.
                foreach (WorkBlock workBlock in _vehicleDuty.WorkBlocks)
                {
                    if (workBlock.IsChanged())
                    {
                        isFieldChanged = true;
                        break;
                    }
                }


                if ((IsNew && changed) || isStateChanged || isFieldChanged)
                {
                    // ConfirmExitWindow returns whether closing must be cancelled; the handler is
                    // unsubscribed only when the window really closes.
                    e.Cancel = _glElements.ConfirmExitWindow(this, Title, _vehicleDuty, IsFirstLevelWindow, isFieldChanged);
                    if (!e.Cancel)
                    {
                        // Unsubscribe from the parameter value changed event.
                        dynamicParametersListControl.OnParameterValueChanged -= DynamicVectorSizeParameterChanged;
                    }
                }
                else
                {
                    // Unsubscribe from the parameter value changed event.
                    dynamicParametersListControl.OnParameterValueChanged -= DynamicVectorSizeParameterChanged;

                    // With no detected change, the world's pending changes are cancelled. This
                    // includes a duty that a first-level window created in the schedule at load.
                    _glElements.GlWorld.CancelChanges();
                }
            }
        }

        private void DynamicVectorSizeParameterChanged(ParameterValue parameterValue)
        {
            // Forwards a parameter change to the list control, together with the configured
            // parameters and the working list, so the control can resize dynamic vector
            // parameters.
            dynamicParametersListControl.DynamicVectorSizeParameterChanged(parameterValue, _glDocument.Config.Parameters, 4,
                _parametersValues);
        }

        #endregion
    }
}
