/*
 * Edits several trips at once through one scratch Trip that holds the values they all share and is
 * bound to the fields editor. On first load, the shared orientation and vehicle-type lists are
 * copied into the scratch trip. A differing orientation is disabled instead, and differing
 * vehicle-type lists are cleared on every trip. The vehicle-type buttons write straight into each
 * listed trip and the scratch trip, then refilter the available types and recompute which buttons
 * are enabled. OK applies the orientation through TripAction and confirms the world's changes; any
 * other close may ask for confirmation first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.Domain;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;

namespace LanvoLor.GUI.Forms.Trips
{
    /// <summary>
    /// Interação lógica para EditTripsPropertiesWindow.xaml
    /// </summary>
    public partial class EditTripsPropertiesWindow : Window
    {
        /// <summary>
        /// Trips being edited; every element is cast to Trip, and Window_Loaded reads index 0, so
        /// the list must hold at least one trip.
        /// </summary>
        IList _trips;
        /// <summary>
        /// Scratch trip holding the values common to all of _trips; it is what the fields editor
        /// and the allowed and denied list views show.
        /// </summary>
        Trip _trip;
        /// <summary>
        /// Guards Window_Loaded so the setup runs only once, even if Loaded is raised again.
        /// </summary>
        private bool _isCreated;
        private readonly GlDocument _glDocument;
        private readonly GlElements _glElements;
        private readonly TripAction _tripAction;
        /// <summary>
        /// Orientation of the first trip at load time; Window_Closing compares the scratch trip
        /// against it to tell whether the orientation was changed.
        /// </summary>
        private int _initialOrientation;

        /// <summary>
        /// Construtor da classe EditTripsPropertiesWindow.
        /// </summary>
        /// <param name="glElements">Elementos gráficos da janela.</param>
        /// <param name="trips">Lista de viagens.</param>
        public EditTripsPropertiesWindow(GlElements glElements, IList trips)
        {
            InitializeComponent();
            _trips = trips;
            _trip = new Trip(1);
            _glDocument = glElements.GlWorld.GlDocument;
            _glElements = glElements;
            _isCreated = false;
            _tripAction = new TripAction(_glDocument);
            // Binds the Escape key to the same handler as the Cancel button, so Escape closes the
            // window the same way.
            var escapeCommand = new RoutedCommand();
            var keyGesture = new KeyGesture(Key.Escape);
            escapeCommand.InputGestures.Add(keyGesture);
            this.CommandBindings.Add(new CommandBinding(escapeCommand, btnCancelClick));
            Closing += Window_Closing;
        }

        /// <summary>
        /// Propriedade que indica se a janela pai era de primeiro nível.
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }

        /// <summary>
        /// Sets up the editor and the vehicle-type lists from _trips, then enables the buttons to
        /// match.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                fieldsEditor.EntityType = Trip.EntityType;
                fieldsEditor.ViewName = "viewNameForOrientation";
                fieldsEditor.Element = _trip;
                fieldsEditor.AllowBinding = true;
                fieldsEditor.AllowNull = false;
                // Edits reach _trip only when a field loses focus, which is why Window_Closing
                // moves focus before reading the orientation.
                fieldsEditor.UpdateSourceTrigger = 

System.Windows.Data.UpdateSourceTrigger.LostFocus;
                fieldsEditor.BindingMode = System.Windows.Data.BindingMode.TwoWay;
                fieldsEditor.IsReadOnly = false;
                SetVehicleTypeTab();
                // If any trip's orientation differs from the first, the scratch trip shows 0 and
                // the Orientation field is disabled, so OK will not change orientations; for
                // example, orientations 1, 1, 2 give 0 and a disabled field.
                _initialOrientation = ((Trip)_trips[0]).Orientation;
                _trip.Orientation = _initialOrientation;
                for (int i = 1; i < _trips.Count; i++)
                {
                    var trip = (Trip)_trips[i];
                    if (trip.Orientation != _initialOrientation)
                    {
                        _trip.Orientation = 0;
                        fieldsEditor.FieldsDisabled.Add("Orientation");
                        break;
                    }
                }
                // The trips count as matching only if every trip has the same allowed and denied
                // counts as the first, and every type it holds is in the first trip's lists. For
                // example, {A, B} against {A, C} has equal counts, but C is missing from the first
                // list, so they differ.
                bool diferentAllowedvehicleTypesFlag = false;
                var allowedVehicleTypes = ((Trip)_trips[0]).AllowedVehicleTypes;
                var deniedVehicleTypes = ((Trip)_trips[0]).DeniedVehicleTypes;
            
                for (int i = 1; i < _trips.Count; i++)
                {
                    var trip = (Trip)_trips[i];
                    if (trip.AllowedVehicleTypes.Count != allowedVehicleTypes.Count)
                    {
                        diferentAllowedvehicleTypesFlag = true;
                        break;
                    }
                
                    if (trip.DeniedVehicleTypes.Count != deniedVehicleTypes.Count)
                    {
                        diferentAllowedvehicleTypesFlag = true;
                        break;
                    }
                    foreach (var vehicleType in trip.AllowedVehicleTypes)
                    {
                        if (!allowedVehicleTypes.Contains(vehicleType))
                        {
                            diferentAllowedvehicleTypesFlag = true;
                            break;
                        }
                    }
                    foreach (var vehicleType in trip.DeniedVehicleTypes)
                    {
                        if (!deniedVehicleTypes.Contains(vehicleType))
                        {
                            diferentAllowedvehicleTypesFlag = true;
                            break;
                        }
                    }
                }
                // When the lists differ, every trip's allowed and denied lists are emptied right
                // away, so editing starts from no vehicle types for all of them.
                if (diferentAllowedvehicleTypesFlag)
                {
                    foreach (Trip trip in _trips)
                    {
                        trip.ClearAllowedVehicleTypes();
                        trip.ClearDeniedVehicleTypes();
                    }
                }
                else
                {
                    // When they match, the first trip's lists become the scratch trip's, and the
                    // list views are bound to them.
                    foreach (var vehicleType in allowedVehicleTypes)
                    {
                        _trip.AddAllowedVehicleType(vehicleType);
                    }
                    LoadListViewAllowedVehicleTypesItemsSource();
                    foreach (var vehicleType in deniedVehicleTypes)
                    {
                        _trip.AddDeniedVehicleType(vehicleType);
                    }
                    LoadListViewDeniedVehicleTypesItemsSource();
                }
                UpdateSelections();
                _isCreated = true;
            }
        }

        private void fvListViewAvailableVehicleTypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateButtonsEnabled();
        }

        private void fvListViewAllowedVehicleTypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateButtonsEnabled();
        }

        private void fvListViewDeniedVehicleTypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateButtonsEnabled();
        }

        /// <summary>
        /// Hides from the available list every vehicle type already allowed or denied on the
        /// scratch trip; it must run again after each change to those lists.
        /// </summary>
        private void FilterAvailableVehicleTypes()
        {
            System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(fvListViewAvailableVehicleTypes.ItemsSource);
            view.Filter = FilterSelectedVehicleTypes;
        }

        /// <summary>
        /// Matches by Id rather than by reference, so a type is hidden even when the scratch list
        /// holds a different VehicleType object with the same Id.
        /// </summary>
        private bool FilterSelectedVehicleTypes(object obj)
        {
            int id = ((VehicleType)obj).Id;
            foreach (var vehicleType in _trip.AllowedVehicleTypes)
            {
                if (vehicleType.Id == id)
                {
                    return false;
                }
            }
            foreach (var vehicleType in _trip.DeniedVehicleTypes)
            {
                if (vehicleType.Id == id)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Binds the available list to every vehicle type in the network and the other two lists to
        /// the scratch trip, then applies the filter and the button states.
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

        private void LoadListViewDeniedVehicleTypesItemsSource()
        {
            fvListViewDeniedVehicleTypes.ItemsSource = _trip.DeniedVehicleTypes;
        }

        private void LoadListViewAllowedVehicleTypesItemsSource()
        {
            fvListViewAllowedVehicleTypes.ItemsSource = _trip.AllowedVehicleTypes;
        }

        private void UpdateButtonsEnabled()
        {
            SetBtnSelectAllowEnable();
            SetBtnDeselectAllowEnable();
            SetBtnSelectDenyEnable();
            SetBtnDeselectDenyEnable();
        }

        /// <summary>
        /// Allowing is enabled only while the denied list is empty, and denying only while the
        /// allowed list is empty (below), so the trips get either an allowed list or a denied list,
        /// never both.
        /// </summary>
        private void SetBtnSelectAllowEnable()
        {
            btnSelectAllow.IsEnabled = fvListViewAvailableVehicleTypes.SelectedItems.Count > 0 
                                        && fvListViewDeniedVehicleTypes.Items.Count==0;
        }

        private void SetBtnDeselectAllowEnable()
        {
            btnDeselectAllow.IsEnabled = fvListViewAllowedVehicleTypes.SelectedItems.Count > 0;
        }

        private void SetBtnSelectDenyEnable()
        {
            btnSelectDeny.IsEnabled = fvListViewAvailableVehicleTypes.SelectedItems.Count > 0
                                        && fvListViewAllowedVehicleTypes.Items.Count==0;
        }

        private void SetBtnDeselectDenyEnable()
        {
            btnDeselectDeny.IsEnabled = fvListViewDeniedVehicleTypes.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Adds each selected type to every trip that lacks it and to the scratch trip. The real
        /// trips change at once, not on OK. The refilter then removes the moved types from the
        /// available list.
        /// </summary>
        private void btnSelectAllow_Click(object sender, RoutedEventArgs e)
        {
            foreach (var selection in fvListViewAvailableVehicleTypes.SelectedItems)
            {
                foreach (Trip trip in _trips)
                {
                    if (!trip.AllowedVehicleTypes.Contains((VehicleType)selection))
                    {
                        trip.AddAllowedVehicleType((VehicleType)selection);
                    }
                }
                _trip.AddAllowedVehicleType((VehicleType)selection);
            }
            UpdateSelections();
            LoadListViewAllowedVehicleTypesItemsSource();
        }

        private void btnDeselectAllow_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first so that removing types from the bound list does not
            // alter SelectedItems while it is being enumerated.
            var remove = new ArrayList();
            foreach (var item in fvListViewAllowedVehicleTypes.SelectedItems)
            {
                remove.Add(item);
            }
            foreach (var selection in remove)
            {
                foreach (Trip trip in _trips)
                {
                    if (trip.AllowedVehicleTypes.Contains((VehicleType)selection))
                    {
                        trip.RemoveAllowedVehicleType((VehicleType)selection);
                    }
                }
                _trip.RemoveAllowedVehicleType((VehicleType)selection);
            }
            UpdateSelections();
            LoadListViewAllowedVehicleTypesItemsSource();
        }

        /// <summary>
        /// Same as allowing, but for the denied lists; the button state keeps this reachable only
        /// while the allowed list is empty.
        /// </summary>
        private void btnSelectDeny_Click(object sender, RoutedEventArgs e)
        {
            foreach (var selection in fvListViewAvailableVehicleTypes.SelectedItems)
            {
                foreach (Trip trip in _trips)
                {
                    if (!trip.DeniedVehicleTypes.Contains((VehicleType)selection))
                    {
                        trip.AddDeniedVehicleType((VehicleType)selection);
                    }
                }
                _trip.AddDeniedVehicleType((VehicleType)selection);
            }
            UpdateSelections();
            LoadListViewDeniedVehicleTypesItemsSource();
        }

        /// <summary>
        /// Same copy-then-remove approach as btnDeselectAllow_Click, applied to the denied lists of
        /// every trip and the scratch trip.
        /// </summary>
        private void btnDeselectDeny_Click(object sender, RoutedEventArgs e)
        {
            var remove = new ArrayList();
            foreach (var item in fvListViewDeniedVehicleTypes.SelectedItems)
            {
                remove.Add(item);
            }
            foreach (var selection in remove)
            {
                foreach (Trip trip in _trips)
                {
                    if (trip.DeniedVehicleTypes.Contains((VehicleType)selection))
                    {
                        trip.RemoveDeniedVehicleType((VehicleType)selection);
                    }
                }
                _trip.RemoveDeniedVehicleType((VehicleType)selection);
            }
            UpdateSelections();
            LoadListViewDeniedVehicleTypesItemsSource();
        }

        private void UpdateSelections()
        {
            FilterAvailableVehicleTypes();
            UpdateButtonsEnabled();
        }

        /// <summary>
        /// Orientation is written through TripAction only when it was editable, that is, when all
        /// trips started with the same value. Vehicle-type changes were already applied by the
        /// buttons, so ConfirmChanges then commits everything. DialogResult true marks the close as
        /// accepted for Window_Closing.
        /// </summary>
        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (!fieldsEditor.FieldsDisabled.Contains("Orientation"))
            {
                _tripAction.ChangeOrientation(_trips, _trip.Orientation);
            }
            _glElements.GlWorld.ConfirmChanges();
            DialogResult = true;
            Close();
        }

        void btnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            // DialogResult is true only when closing through OK, so every other close path
            // (Cancel, Escape, the title bar) counts as a cancel.
            if (DialogResult != true)
            {
                // Moving focus to Cancel makes the fields editor lose focus, so a pending
                // orientation edit is written to _trip before the comparison below.
                btnCancel.Focus();
                if (_trip.Orientation != _initialOrientation)
                {
                    // The close is asked about only when the orientation differs from its starting
                    // value. ConfirmExitWindow's answer decides whether the close is cancelled.
                    e.Cancel = _glElements.ConfirmExitWindow(this, Title, _trip, IsFirstLevelWindow);
                }
            }
        }
    }
}
